using System;


namespace ChefWars {

  /// <summary>
  /// A quiz question record.
  /// </summary>
  [Serializable]
  public class QuizQuestion {

    public string id;
  }

}
