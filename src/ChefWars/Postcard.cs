using System;


namespace ChefWars {

  // A postcard record.
  [Serializable]
  public class Postcard {

    public string id;
    public string country;
    public string name;
  }

}
