using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;


namespace ChefWars {

  /// <summary>
  /// Finds the inventory items by their keywords.
  /// </summary>
  public class SearchFilterField : MonoBehaviour {

    InventoryIconData[] _inventoryIcons;

    UnityAction<InventoryIconData[]> _toCallOnSearched;


    public void Setup(InventoryIconData[] inventoryIcons, UnityAction<InventoryIconData[]> toCallOnSearched) {
      _inventoryIcons = inventoryIcons;
      _toCallOnSearched = toCallOnSearched;
    }


    // Calls back with the items having a keyword that holds the text, case aside; null for no text.
    // The search runs at once, whatever the delay; before Setup, it changes nothing.
    public void ManualSearch(string searchText, float delay) {

      if (_toCallOnSearched == null) {
        return;
      }

      if (string.IsNullOrEmpty(searchText)) {
        _toCallOnSearched(null);
        return;
      }

      var results = new List<InventoryIconData>();
      foreach (var inventoryIconData in _inventoryIcons) {
        foreach (var keyword in inventoryIconData.keywords) {
          if (keyword != null && keyword.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0) {
            results.Add(inventoryIconData);
            break;
          }
        }
      }

      _toCallOnSearched(results.ToArray());
    }
  }

}
