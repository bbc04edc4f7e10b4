using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


namespace ChefWars {

  /// <summary>
  /// A grid of clickable item icons.
  /// </summary>
  public class InventoryContainer : MonoBehaviour {

    // An icon: an Image and a Button.
    public GameObject iconPrefab;


    UnityAction<InventoryIconData> _cbOnClicked;

    InventoryIconData[] _inventoryIcons = new InventoryIconData[0];

    List<GameObject> _icons = new List<GameObject>();


    public void Setup(Tooltip tooltip, UnityAction<InventoryIconData> cbOnClicked, bool tintUnownedItems) {
      _cbOnClicked = cbOnClicked;
    }


    // Sets the items to show at the next UpdateContents.
    public void SetInventoryIcons(InventoryIconData[] inventoryIcons) {
      _inventoryIcons = inventoryIcons;
    }


    // Replaces the icons with one for each item, named after it.
    public void UpdateContents() {

      foreach (var icon in _icons) {
        Destroy(icon);
      }
      _icons.Clear();

      foreach (var inventoryIconData in _inventoryIcons) {

        var icon = Instantiate(iconPrefab);
        icon.name = inventoryIconData.name;
        icon.transform.SetParent(this.transform);
        icon.transform.localScale = new Vector3(1f, 1f, 1f);

        icon.GetComponent<Image>().sprite = inventoryIconData.image;
        icon.GetComponent<Button>().onClick.AddListener(
          () => {
            _cbOnClicked(inventoryIconData);
          }
        );

        _icons.Add(icon);
      }
    }
  }

}
