using TMPro;

using UnityEngine;


namespace ChefWars {

  /// <summary>
  /// Covers the screen while things load.
  /// </summary>
  public class LoadingOverlay : MonoBehaviour {

    public TMP_Text label;


    // The flag asks for an opaque cover, which scene switches use; both kinds show the same here.
    public void Show(bool isOpaque = false) {
      gameObject.SetActive(true);
    }


    public void Hide() {
      gameObject.SetActive(false);
    }


    public void SetText(string text) {
      label.text = text;
    }
  }

}
