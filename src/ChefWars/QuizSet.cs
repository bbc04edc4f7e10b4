using System;


namespace ChefWars {

  /// <summary>
  /// A set of quiz questions in the quiz list.
  /// </summary>
  [Serializable]
  public class QuizSet {

    public string id;
    public string quizId;
    public string category;
    public string quizName;
    public int pointsUnlock;
    public int gemUnlock;
  }

}
