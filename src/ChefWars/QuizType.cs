namespace ChefWars {

  public enum QuizType {
    TRIVIA,
    INGREDIENT,
    DISH
  }

}
