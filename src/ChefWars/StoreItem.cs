using System;


namespace ChefWars {

  // An item of the store.
  [Serializable]
  public class StoreItem {

    public string id;
    public string name;
    public string description;
    public string category;
  }

}
