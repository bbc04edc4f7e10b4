using System.Collections.Generic;

using TMPro;

using UnityEngine;
using UnityEngine.Events;


namespace ChefWars {

  /// <summary>
  /// A dropdown whose items carry ids; the label shows the chosen one.
  /// </summary>
  public class LocalizableDropdown : MonoBehaviour {

    public TMP_Text label;

    public List<LocalizableDropdownData> items = new List<LocalizableDropdownData>();

    // Called with the index and the item picked.
    public UnityAction<int, LocalizableDropdownData> onValueChanged;


    public void SetMainData(LocalizableDropdownData data) {
      label.text = data.text;
    }


    public void AddItems(LocalizableDropdownData[] data) {
      items.AddRange(data);
    }


    // Picks an item, as a touch on the open list does.
    public void Select(int index) {
      SetMainData(items[index]);
      onValueChanged(index, items[index]);
    }
  }

}
