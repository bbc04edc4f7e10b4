using System;


namespace ChefWars {

  // An ingredient record.
  [Serializable]
  public class Ingredient {

    public string id;
    public string name;
    public string description;
  }

}
