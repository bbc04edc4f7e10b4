namespace ChefWars {

  /// <summary>
  /// The tabs of the item store.
  /// </summary>
  public enum StoreCategory {
    GEMS,
    ROOMS
  }

}
