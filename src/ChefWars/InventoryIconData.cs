using UnityEngine;


namespace ChefWars {

  /// <summary>
  /// One item of an inventory.
  /// </summary>
  public class InventoryIconData {

    // The item's id.
    public string name;
    public string index2;
    public Sprite image;

    // The words a search finds it by.
    public string[] keywords;
    public bool isProtected;
    public bool isLocked;


    public InventoryIconData(string index, string index2, Sprite image, string[] keywords, bool isItProtected, bool isItLocked) {
      this.name = index;
      this.index2 = index2;
      this.image = image;
      this.keywords = keywords;
      this.isProtected = isItProtected;
      this.isLocked = isItLocked;
    }
  }

}
