using System;


namespace ChefWars {

  // A quiz question record.
  [Serializable]
  public class QuizQuestion {

    public string id;
  }

}
