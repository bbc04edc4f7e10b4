using System;


namespace ChefWars {

  // A quest the player is on, kept in the save.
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
