namespace ChefWars {

  // The names of the preloaded sound clips.
  public static class SfxList {
    public const string BUTTON_CHOOSE = "button_choose";
    public const string BUTTON_CLOSE = "button_close";
  }

}
