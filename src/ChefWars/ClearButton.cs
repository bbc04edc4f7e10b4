/*
 * Greys out and locks a button, and remembers the Image's first color so that Enable can bring it
 * back.
 */
using UnityEngine;
using UnityEngine.UI;


namespace ChefWars {
  public class ClearButton : MonoBehaviour {

    Color _originalColor;
    bool _hasSetOriginalColor = false;

    void Start () {

    }

    public void Disable() {

      var imageComponent = this.GetComponent<Image>();

      // The color is captured only on the first Disable, so later calls don't store the grey tint
      // as the original.
      if (_hasSetOriginalColor is false) {

        Debug.LogError("HERE11: "+ imageComponent.color.ToString() );

        _originalColor = imageComponent.color;

        _hasSetOriginalColor = true;
      }

      // Make this element look disabled.
      imageComponent.color = new Color(.5f, .5f, .5f, 0.5f);

      var buttonComponent = this.GetComponent<Button>();
      buttonComponent.interactable = false;

    }

    public void Enable() {

      var buttonComponent = this.GetComponent<Button>();
      buttonComponent.interactable = true;

      var imageComponent = this.GetComponent<Image>();
      // This restores only a color that an earlier Disable captured.
      imageComponent.color = _originalColor;

    }

  }

}
