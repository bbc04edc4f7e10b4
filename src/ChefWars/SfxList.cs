namespace ChefWars {

  /// <summary>
  /// The names of the preloaded sound clips.
  /// </summary>
  public static class SfxList {
    public const string BUTTON_CHOOSE = "button_choose";
    public const string BUTTON_CLOSE = "button_close";
  }

}
