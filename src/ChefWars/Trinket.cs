using System;


namespace ChefWars {

  /// <summary>
  /// A trinket record; image names its sprite in trinkets_bundle.
  /// </summary>
  [Serializable]
  public class Trinket {

    public string id;
    public string image;
    public string description;
  }

}
