namespace ChefWars {

  /// <summary>
  /// What makes a quest progress.
  /// </summary>
  public enum QuestType {
    INVENT_GENERAL,
    INVENT_TYPE,
    INVENT_GEO,
    TRAVEL_GENERAL,
    TRAVEL_CHEF,
    TRAVEL_LOCATION,
    QUIZ_QUESTION,
    QUIZ_QUIZ,
    STORE_FURNITURE,
    STORE_SKIN
  }

}
