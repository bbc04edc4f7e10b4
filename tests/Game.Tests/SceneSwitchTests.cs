/*
 * Tests SceneSwitcher and SceneManager: pushing a scene over the base scene, loading one in its
 * place, which asset bundles load and unload around each switch, and the queueing of postcards.
 * Probe is registered under a scene name and records the parameters that scene was opened with, so
 * a test can read what a switch passed. Most switches need Engine.RunUntilIdle before the new
 * scene becomes the topmost one.
 */
using System;

using UnityEngine;

using ChefWars;
using Wellador;

using Xunit;

namespace Game.Tests {

  // Stands for a scene that is not in this code: keeps the parameters it was opened with.
  public class Probe : SceneComponent {

    /// <summary>
    /// The last Probe to receive parameters. It is shared by every probe scene, so Get reads the
    /// most recently opened one and throws if none has opened yet.
    /// </summary>
    static Probe _last;
    SceneParameters _received;

    public static void Open(string scene) {
      // Registers a scene whose construction creates a GameObject named after the scene, carrying
      // a Probe.
      Engine.RegisterScene(scene, () => new GameObject(scene).AddComponent<Probe>());
    }

    public static T Get<T>(string name) {
      return _last.GetSceneParameter<T>(name, _last._received);
    }

    /// <summary>
    /// Runs when the scene opens; remembering this instance is what lets the static Get reach it.
    /// </summary>
    public override void ReceiveSceneParameters(SceneParameters sceneParameters) {
      _last = this;
      _received = sceneParameters;
    }
  }

  // Scene switches (SceneSwitcher, SceneManager).
  public class SceneSwitchTests : GameTest {

    static bool Loaded(string bundle) {
      return Game<AssetBundleManager>().HasLoadedAssetBundle(bundle);
    }

    static string Top() {
      return Wellador.SceneManager.GetTopmostScene();
    }

    void ToBaseScene() {
      StartGame();
      Input("click Button1");
    }

    [Fact]
    public void PushStacksOverTheBaseScene_LoadReplacesItAndSwapsTheBundles() {
      ToBaseScene();
      // A push is queued: the topmost scene counting pending ones is TrinketsScene, but BaseScene
      // stays on top until the engine runs.
      SceneSwitcher.SwitchToTrinketsScene();
      Assert.Equal("TrinketsScene", Wellador.SceneManager.GetTopmostScene(true));
      Assert.Equal("BaseScene", Top());
      Engine.RunUntilIdle();
      Assert.Equal("TrinketsScene", Top());
      // A pushed scene stacks, so the base scene is still on screen beneath it.
      Assert.Contains("== BaseScene", Host.Program.Screen());

      Input("call SceneManager.UnloadScene TrinketsScene");
      Assert.Equal("BaseScene", Top());

      Player.finishedTutorials.Add(TutorialId.QUIZ_FIRST_TIME);
      // Loading the quiz list replaces the base scene and frees both base bundles.
      Assert.DoesNotContain("== BaseScene", Input("call SceneSwitcher.SwitchToQuizListScene"));
      Assert.Equal("QuizListScene", Top());
      Assert.True(Loaded("quiz_list_bundle"));
      Assert.False(Loaded("base_default_bundle"));
      Assert.False(Loaded("base_scene_bundle"));
    }

    [Fact]
    public void EverySwitchOpensItsSceneOnceItsBundlesLoad() {
      ToBaseScene();
      // Each pair is a scene name and the switch expected to open it.
      var switches = new (string, Action)[] {
        ("ItemStoreScene", () => SceneSwitcher.SwitchToItemStoreScene()),
        ("AlbumScene", () => SceneSwitcher.SwitchToAlbumScene()),
        ("ChefPackingScene", () => SceneSwitcher.SwitchToChefPackingScene(null)),
        ("RecipesScene", () => SceneSwitcher.SwitchToRecipesScene(false))
      };
      foreach (var (scene, open) in switches) {
        open();
        // A scene opens only once its bundles have loaded.
        Engine.RunUntilIdle();
        Assert.Equal(scene, Top());
      }
    }

    [Fact]
    public void BaseSceneLoadsEachChefInItsSkin_AndTheMusicUntilItIsSetUp() {
      StartGame();
      // Chefs and skins are set before the base scene opens, because it picks each chef's bundle
      // from the equipped skin.
      Player.unlockedChefs.AddRange(new[] { "ana", "marco" });
      SkinManager.PurchaseSkin("ana", "red");
      SkinManager.EquipSkinForChef("ana", "red");

      Input("click Button1");
      Assert.True(Loaded("chef_spine_ana_red_bundle"));
      Assert.True(Loaded("chef_spine_marco_bundle"));
      // Ana's plain bundle stays unloaded because her red skin is equipped.
      Assert.False(Loaded("chef_spine_ana_bundle"));
      Assert.True(BGMManager.isSetup);
      Assert.True(Game<AudioSource>().isPlaying);

      // Once the music is set up, a further base scene switch frees the music bundle.
      Input("call SceneSwitcher.SwitchToBaseScene");
      Assert.False(Loaded("audio_bgm_bundle"));
    }

    [Fact]
    public void QuizSceneTakesTheBundlesOfItsTypeAndFreesTheQuizListOnceLoaded() {
      ToBaseScene();
      Probe.Open("QuizScene");
      // Each case is a quiz type string, the QuizType the scene should receive and the bundle it
      // should load; a null type gives DISH.
      var cases = new (string, QuizType, string)[] {
        ("trivia", QuizType.TRIVIA, "quiz_trivia_bundle"),
        ("ingredient", QuizType.INGREDIENT, "ingredients_bundle"),
        (null, QuizType.DISH, "dishes_bundle")
      };
      foreach (var (type, quizType, bundle) in cases) {
        // The previous round freed the quiz list bundle, so it is loaded again each time.
        Game<AssetBundleManager>().LoadAssetBundle("quiz_list_bundle");
        Engine.RunUntilIdle();

        SceneSwitcher.SwitchToQuizScene(null, "q1", type);
        // The quiz list bundle is kept until the quiz scene has loaded, and is freed after that.
        Assert.True(Loaded("quiz_list_bundle"));
        Engine.RunUntilIdle();
        Assert.False(Loaded("quiz_list_bundle"));
        Assert.True(Loaded(bundle));
        Assert.Equal(quizType, Probe.Get<QuizType>("quizType"));
      }
    }

    [Fact]
    public void MainSceneFreesItsBundlesOnceLoaded_OnlyThatOnce() {
      ToBaseScene();
      SceneSwitcher.SwitchToMainScene();
      // Steps at most 100 frames until MainScene is on top; at that point its bundles have already
      // been freed.
      for (int frame = 0; frame < 100 && Top() != "MainScene"; frame++) {
        Engine.Step();
      }
      Assert.False(Loaded("ingredients_bundle"));
      Assert.False(Loaded("chef_icons_bundle"));

      // MainScene then moves on to the base scene, which loads these bundles again, so the freeing
      // happens only the once.
      Engine.RunUntilIdle();
      Assert.Equal("BaseScene", Top());
      Assert.True(Loaded("ingredients_bundle"));
      Assert.True(Loaded("chef_icons_bundle"));
    }

    [Fact]
    public void PostcardsQueueUntilTheOneBeforeIsClosed() {
      ToBaseScene();
      Probe.Open("PostcardScene");
      // The second postcard waits while the first is open.
      SceneSwitcher.ShowPostcardScene(null, null, null, "ana");
      SceneSwitcher.ShowPostcardScene(null, null, null, "marco");
      Engine.RunUntilIdle();
      Assert.Equal("ana", Probe.Get<string>("chefId"));

      // Closing the first postcard opens the queued one.
      Input("call SceneManager.UnloadScene PostcardScene");
      Assert.Equal("marco", Probe.Get<string>("chefId"));
      Assert.Equal("PostcardScene", Top());

      Input("call SceneManager.UnloadScene PostcardScene");
      Assert.Equal("BaseScene", Top());
    }
  }

}
