using TMPro;

using UnityEngine;


namespace ChefWars {

  /// <summary>
  /// The bar at the top of a scene.
  /// </summary>
  public class TopUI : MonoBehaviour {

    public TMP_Text fameLevelLabel;


    public void UpdateFameLevel(int fameLevel) {
      fameLevelLabel.text = fameLevel.ToString();
    }
  }

}
