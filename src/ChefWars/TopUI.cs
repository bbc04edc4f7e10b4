using TMPro;

using UnityEngine;


namespace ChefWars {

  // The bar at the top of a scene.
  public class TopUI : MonoBehaviour {

    public TMP_Text fameLevelLabel;


    public void UpdateFameLevel(int fameLevel) {
      fameLevelLabel.text = fameLevel.ToString();
    }
  }

}
