using System;
using System.Collections.Generic;


namespace ChefWars {

  /// <summary>
  /// A chef's album record, keyed by the chef id; each talk is a localized text.
  /// </summary>
  [Serializable]
  public class Album {

    public string id;
    public string aspFlavorTalk1;
    public string aspFlavorTalk2;
    public string aspFlavorTalk3;


    // A talk is one page: the chef in the equipped pose saying the text of the field named talkId.
    // An unknown chef or talk gives no page.
    public static TutorialPage[] GenerateTutorialPages(string chefId, string talkId) {

      var tutorialPages = new List<TutorialPage>();
      var talk = typeof(Album).GetField(talkId);
      Game.instance.albumRecords.GetRecordById(chefId).MatchSome(
        (album) => {
          if (talk != null) {
            tutorialPages.Add(new TutorialPage(SkinManager.GetPoseIdForChef(chefId), (string) talk.GetValue(album)));
          }
        }
      );

      return tutorialPages.ToArray();
    }
  }

}
