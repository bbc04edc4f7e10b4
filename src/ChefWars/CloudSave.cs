using System;
using System.Collections.Generic;


namespace ChefWars {

  /// <summary>
  /// A trial of what a cloud save can hold.
  /// </summary>
  [Serializable]
  public class CloudSave {

    public List<string> unlockedChefs;
    public Dictionary<string, string> dictionaryTest;
    public List<FinishedQuizQuestion> finishedQuizQuestions;
  }

}
