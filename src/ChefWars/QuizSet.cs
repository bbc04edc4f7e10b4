using System;


namespace ChefWars {

  // A set of quiz questions in the quiz list.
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
