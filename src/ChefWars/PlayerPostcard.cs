using System;


namespace ChefWars {

  // A postcard the player has received.
  [Serializable]
  public class PlayerPostcard {

    public string id;
    public string sender;
  }

}
