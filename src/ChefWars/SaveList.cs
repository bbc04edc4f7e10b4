namespace ChefWars {

  /// <summary>
  /// The ids of the local save files.
  /// </summary>
  public enum SaveList {
    PLAYER,
    QUIZZES
  }

}
