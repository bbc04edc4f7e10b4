namespace ChefWars {

  // The ids of the local save files.
  public enum SaveList {
    PLAYER,
    QUIZZES
  }

}
