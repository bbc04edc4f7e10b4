namespace ChefWars {

  // The tabs of the item store.
  public enum StoreCategory {
    GEMS,
    ROOMS
  }

}
