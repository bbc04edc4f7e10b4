using System;


namespace ChefWars {

  // A quiz question answered, with the fame it earned.
  [Serializable]
  public class FinishedQuizQuestion {

    public string quizQuestionId;
    public uint fameRewardsEarned;
  }

}
