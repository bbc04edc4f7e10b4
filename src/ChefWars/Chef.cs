using System;


namespace ChefWars {

  // A chef record.
  [Serializable]
  public class Chef {

    public string id;
    public string name;
    public string title;
    public string biography;
  }

}
