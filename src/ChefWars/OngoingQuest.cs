using System;


namespace ChefWars {

  /// <summary>
  /// A quest the player is on, kept in the save.
  /// </summary>
  [Serializable]
  public class OngoingQuest {

    public string id;
    public QuestType questType;
    public string questConditional;
    public int progress;
    public int fameReqMin;
    public int fameReqMax;
  }

}
