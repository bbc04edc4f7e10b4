namespace ChefWars {

  /// <summary>
  /// The tutorials started by name.
  /// </summary>
  public static class TutorialId {
    public const string QUIZ_FIRST_TIME = "QUIZ_FIRST_TIME";
    public const string FAME2 = "FAME2";
    public const string QUIZ_FIRST_TIME_END = "QUIZ_FIRST_TIME_END";
  }

}
