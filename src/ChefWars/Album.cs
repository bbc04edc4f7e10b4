using System;
using System.Collections.Generic;


namespace ChefWars {

  // A chef's album record, keyed by the chef id; each talk is a localized text.
  [Serializable]
  public class Album {

    public string id;
    public string aspFlavorTalk1;
    public string aspFlavorTalk2;
    public string aspFlavorTalk3;


    // A talk is one page: the chef in the equipped pose saying the text of the field named talkId.
    public static TutorialPage[] GenerateTutorialPages(string chefId, string talkId) {

      var tutorialPages = new List<TutorialPage>();
      Game.instance.albumRecords.GetRecordById(chefId).MatchSome(
        (album) => {
          var messageText = (string) typeof(Album).GetField(talkId).GetValue(album);
          tutorialPages.Add(new TutorialPage(SkinManager.GetPoseIdForChef(chefId), messageText));
        }
      );

      return tutorialPages.ToArray();
    }
  }

}
