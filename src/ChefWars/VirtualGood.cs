namespace ChefWars {

  /// <summary>
  /// The gem packs on sale; each lower-case name is its product id.
  /// </summary>
  public enum VirtualGood {
    GEMS_10,
    GEMS_50,
    GEMS_100,
    GEMS_500,
    GEMS_999
  }

}
