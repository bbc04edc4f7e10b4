using System;


namespace ChefWars {

  /// <summary>
  /// An ingredient record.
  /// </summary>
  [Serializable]
  public class Ingredient {

    public string id;
    public string name;
    public string description;
  }

}
