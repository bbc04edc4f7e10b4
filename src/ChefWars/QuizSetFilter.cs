namespace ChefWars {

  // The tabs of the quiz list.
  public enum QuizSetFilter {
    AVAILABLE,
    COMPLETED
  }

}
