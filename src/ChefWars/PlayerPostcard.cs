using System;


namespace ChefWars {

  /// <summary>
  /// A postcard the player has received.
  /// </summary>
  [Serializable]
  public class PlayerPostcard {

    public string id;
    public string sender;
  }

}
