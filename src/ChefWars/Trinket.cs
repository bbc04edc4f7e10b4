using System;


namespace ChefWars {

  // A trinket record; image names its sprite in trinkets_bundle.
  [Serializable]
  public class Trinket {

    public string id;
    public string image;
    public string description;
  }

}
