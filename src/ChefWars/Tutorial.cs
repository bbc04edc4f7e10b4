using System;


namespace ChefWars {

  /// <summary>
  /// One page of a tutorial; a tutorial's pages are its records in file order.
  /// </summary>
  [Serializable]
  public class Tutorial {

    public string id;
    public string tutorialId;
    public string sylviePose;
    public string dialogue;
  }

}
