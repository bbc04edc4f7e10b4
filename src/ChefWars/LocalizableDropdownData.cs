namespace ChefWars {

  /// <summary>
  /// An item of a dropdown: the text shown and the id it stands for.
  /// </summary>
  public class LocalizableDropdownData {

    public string text;
    public string id;


    public LocalizableDropdownData(string text, string id) {
      this.text = text;
      this.id = id;
    }
  }

}
