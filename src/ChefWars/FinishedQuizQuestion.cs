using System;


namespace ChefWars {

  /// <summary>
  /// A quiz question answered, with the fame it earned.
  /// </summary>
  [Serializable]
  public class FinishedQuizQuestion {

    public string quizQuestionId;
    public uint fameRewardsEarned;
  }

}
