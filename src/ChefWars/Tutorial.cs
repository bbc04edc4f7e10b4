using System;


namespace ChefWars {

  // One page of a tutorial; a tutorial's pages are its records in file order.
  [Serializable]
  public class Tutorial {

    public string id;
    public string tutorialId;
    public string sylviePose;
    public string dialogue;
  }

}
