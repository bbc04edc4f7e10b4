using System;


namespace ChefWars {

  /// <summary>
  /// A chef record.
  /// </summary>
  [Serializable]
  public class Chef {

    public string id;
    public string name;
    public string title;
    public string biography;
  }

}
