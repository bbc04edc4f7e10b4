using UnityEngine;

using Wellador;
using Debug = Wellador.Debug;


namespace ChefWars {

  /// <summary>
  /// The hub scene; only what other scripts use of it: it counts as set up once started, hides the
  /// loading overlay and, the first time, loads the records read from its bundle and starts the
  /// music.
  /// </summary>
  public class BaseScene : SceneComponent {

    public static bool _hasBeenSetup = false;


    // The departing chef isn't used here.
    public override void ReceiveSceneParameters(SceneParameters sceneParameters) {}


    void Start() {

      // In the order the options' reload uses; SceneSwitcher.SwitchToBaseScene loads the bundle.
      if (_hasBeenSetup is false) {
        Game.instance.LoadIngredientRecord()
        .Then(() => Game.instance.LoadRecipeRecord())
        .Then(() => Game.instance.LoadPostcardRecord())
        .Catch(exception => Debug.LogError(exception.ToString()));
      }

      _hasBeenSetup = true;

      Game.instance.loadingOverlay.Hide();

      // The music bundle is loaded by SceneSwitcher.SwitchToBaseScene until the clips are in.
      if (BGMManager.isSetup is false) {
        var bgmManager = Game.GetComponent<BGMManager>();
        bgmManager.LoadAudioClips().Then(() => {
          bgmManager.PlayNextBgm();
        });
      }
    }
  }

}
