using System;


namespace ChefWars {

  /// <summary>
  /// A postcard record.
  /// </summary>
  [Serializable]
  public class Postcard {

    public string id;
    public string country;
    public string name;
  }

}
