using System;


namespace ChefWars {

  /// <summary>
  /// An item of the store.
  /// </summary>
  [Serializable]
  public class StoreItem {

    public string id;
    public string name;
    public string description;
    public string category;
  }

}
