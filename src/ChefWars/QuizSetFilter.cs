namespace ChefWars {

  /// <summary>
  /// The tabs of the quiz list.
  /// </summary>
  public enum QuizSetFilter {
    AVAILABLE,
    COMPLETED
  }

}
