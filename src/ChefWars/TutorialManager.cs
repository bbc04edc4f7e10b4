using System.Collections.Generic;

using RSG;

using UnityEngine;

using Wellador;


namespace ChefWars {

  /// <summary>
  /// Holds the tutorial pages and plays each tutorial once, keeping the finished ones in the save.
  /// </summary>
  public class TutorialManager : MonoBehaviour {

    JsonRecord<Tutorial> _tutorialRecords = new JsonRecord<Tutorial>();


    // Loads the tutorial records from common_bundle, with their dialogue localized.
    public IPromise LoadTutorials() {

      var assetManager = Game.GetComponent<AssetBundleManager>();
      var localizationManager = Game.GetComponent<LocalizationManager>();

      _tutorialRecords = new JsonRecord<Tutorial>();
      var fields = new string[] {
        nameof(Tutorial.dialogue)
      };

      return _tutorialRecords.LoadAllRecordsFromFile(
        "common_bundle", "tutorials", assetManager, true
      ).Then(() => {
        return localizationManager.LocalizeRecords<Tutorial>(_tutorialRecords, fields, assetManager);
      });
    }


    // Plays the tutorial unless it is finished; it counts as finished once it ends.
    public void StartTutorial(string tutorialId) {

      if (HasFinishedTutorial(tutorialId) is true) {
        return;
      }

      SceneSwitcher.SwitchToTutorialScene(tutorialId, (tTutorialId) => {
        var player = Game.GetComponent<Player>();
        player.finishedTutorials.Add(tutorialId);
        Player.Save(player);
      });
    }


    public bool HasFinishedTutorial(string tutorialId) {
      return Game.GetComponent<Player>().finishedTutorials.Contains(tutorialId);
    }


    // The pages of a tutorial, in order.
    public TutorialPage[] GenerateTutorialPages(string tutorialId) {

      var tutorialPages = new List<TutorialPage>();
      _tutorialRecords.GetAllRecords().MatchSome(
        (tutorials) => {
          foreach (var tutorial in tutorials) {
            if (tutorial.tutorialId == tutorialId) {
              tutorialPages.Add(new TutorialPage(tutorial));
            }
          }
        }
      );

      return tutorialPages.ToArray();
    }
  }

}
