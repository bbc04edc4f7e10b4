namespace ChefWars {

  /// <summary>
  /// The kinds of quiz; each loads its own bundles.
  /// </summary>
  public enum QuizType {
    TRIVIA,
    INGREDIENT,
    DISH
  }

}
