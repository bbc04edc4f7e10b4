using System;


namespace ChefWars {

  /// <summary>
  /// A quest record; questType holds a QuestType name in any case.
  /// </summary>
  [Serializable]
  public class Quest {

    public string id;
    public string questType;
    public string questConditional;
    public int progress;
    public int fameReqMin;
    public int fameReqMax;
  }

}
