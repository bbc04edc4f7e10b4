using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Wellador;
using Debug = Wellador.Debug;


namespace ChefWars {
  // The dialogue pages to go through in the tutorial.
  public class TutorialPage {

    public string poseId;

    public string messageText;


    public TutorialPage(Tutorial tutorial) {
      this.poseId = tutorial.sylviePose;
      this.messageText = tutorial.dialogue;
    }


    public TutorialPage(string poseId, string messageText) {
      this.poseId = poseId;
      this.messageText = messageText;
    }

  }


  /// <summary>
  /// Plays a list of dialogue pages with a chef pose sprite for each, then unloads itself and
  /// reports the tutorial id.
  /// </summary>
  public class TutorialScene : SceneComponent {

    public Image chefPoseImage;

    public TMP_Text messageLabel;


    private TutorialPage[] _tutorialPages;

    private int _tutorialPageIndex;

    // Before starting, all poses will be preloaded first.
    private Dictionary<string, Sprite> _poseSpritesDict;


    string _tutorialId;

    string _chefId;
    string _talkId;

    UnityEngine.Events.UnityAction<string> _toCallOnSequenceEnded;

    // For Scene Management.
    public override void ReceiveSceneParameters(SceneParameters sceneParameters) {

      _tutorialId = GetSceneParameter<string>(
        name: "tutorialId",
        sceneParameters: sceneParameters,
        throwErrorIfNotFound: true
      );

      _chefId = GetSceneParameter<string>(
        name: "chefId",
        sceneParameters: sceneParameters,
        throwErrorIfNotFound: true
      );
      _talkId = GetSceneParameter<string>(
        name: "talkId",
        sceneParameters: sceneParameters,
        throwErrorIfNotFound: true
      );

      _toCallOnSequenceEnded = GetSceneParameter<UnityEngine.Events.UnityAction<string>>(
        name: "toCallOnSequenceEnded",
        sceneParameters: sceneParameters,
        throwErrorIfNotFound: true
      );
    }


    // For Unity.
    void Start() {

      string[] requiredFields = {
        nameof(chefPoseImage),
        nameof(messageLabel),
      };
      MiscUtils.AssertIfNullFields(
        instance: this,
        fieldNames: requiredFields
      );

      // Generate dialogue info for tutorial.
      if (_tutorialId != null) {
        _tutorialPages = Game.GetComponent<TutorialManager>().GenerateTutorialPages(_tutorialId);
      }

      // Generate dialogue info for talk.
      else if (_chefId != null && _talkId != null) {
        // If neither the tutorial id nor the chef and talk pair is set, the page array stays null
        // and the length read below throws.
        _tutorialPages = Album.GenerateTutorialPages(_chefId, _talkId);
      }

      // Preload all chef poses needed.
      string[] poseIds = new string[_tutorialPages.Length];
      var i = 0;
      foreach (var tutorialPage in _tutorialPages) {
        poseIds[i] = tutorialPage.poseId;
        i++;
      }

      // Aliases.
      var assetManager = Game.GetComponent<AssetBundleManager>();

      // All poses are fetched up front so that page changes never wait on a load; with errorOnNotFound
      // false, missing poses just leave no dictionary entry.
      assetManager.FetchAssets<Sprite>(
        assetBundleName: BundleType.CHEF_POSES_BUNDLE,
        assetNames: poseIds,
        cacheAssets: false,
        errorOnNotFound: false
      ).Then(
        poseSprites => {

          // Create a dictionary of the sprites.
          _poseSpritesDict = MiscUtils.CreateSpriteDictionary<Sprite>(poseSprites);

          // Hide the loading overlay.
          Game.instance.loadingOverlay.Hide();

          // Start the tutorial.
          StartTutorial();

        }
      ).Catch(
        exception => {
          Debug.LogError(exception.ToString());

          // If the poses could not be fetched, the pages still show their messages.
          if (_poseSpritesDict == null) {
            _poseSpritesDict = new Dictionary<string, Sprite>();
            Game.instance.loadingOverlay.Hide();
            StartTutorial();
          }
        }
      );
    }


    // Start the tutorial.
    void StartTutorial() {

      // Show the current tutorial page.
      ShowCurrentPage();
    }


    // Show the current tutorial page's message.
    void ShowCurrentPage() {

      // Alias for the current tutorial.
      var tutorialPage = _tutorialPages[_tutorialPageIndex];

      // The sprite to show for this tutorial step.
      Sprite poseSprite = null;

      // Check if the asset has already been loaded and retrieved.
      if (_poseSpritesDict.ContainsKey(tutorialPage.poseId) is true) {
        poseSprite = _poseSpritesDict[tutorialPage.poseId];
      }

      // If not (maybe some error fetching it), keep the previous pose.
      else {
        poseSprite = chefPoseImage.sprite;
      }

      // Show it.
      chefPoseImage.sprite = poseSprite;

      // Show the message.
      messageLabel.text = tutorialPage.messageText;
    }

    // Close the scene and if there's a method to call on done.
    void CloseScene() {

      // Close this scene.
      SceneManager.UnloadScene("TutorialScene");

      if (_toCallOnSequenceEnded != null) {

        // The callback gets the tutorial id, which can be null when a talk was played instead.
        _toCallOnSequenceEnded(_tutorialId);
      }
    }


    // Called when a click is detected.
    public void OnClickDetected() {

      // Move on to the next panel.
      _tutorialPageIndex++;

      // Close this scene once you ran out of pages.
      if (_tutorialPageIndex >= _tutorialPages.Length) {

        // Close this scene.
        CloseScene();

      } else {

        // Just show the next message.
        ShowCurrentPage();

      }

    }

  }

}
