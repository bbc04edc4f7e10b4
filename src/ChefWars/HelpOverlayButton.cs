using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Wellador;


namespace ChefWars {
  /// <summary>
  /// Toggles a set of overlay elements; the overlay opens on a button click and closes on the next
  /// release anywhere.
  /// </summary>
  public class HelpOverlayButton : MonoBehaviour {

    public Transform[] overlayElements;


    bool _isShown = false;

    public bool isShown {
      get {
        return _isShown;
      }
    }


    bool _isClicked = false;


    // For Unity.
    void Start () {

      string[] requiredFields = {
        nameof(overlayElements),
      };
      MiscUtils.AssertIfNullFields(
        instance: this,
        fieldNames: requiredFields
      );

      HideHelpOverlay();

      // Attach event to the Button.
      var buttonComponent = this.GetComponent<Button>();
      buttonComponent.onClick.AddListener(OnHelpButtonClicked);
    }

    // For Unity.
    void Update () {

      // If it's not yet shown and it's been clicked, show it.
      if (_isShown is false && _isClicked is true) {
        // Showing is deferred to Update, so the same release that clicked the button does not
        // reach the hide branch in that frame.
        ShowHelpOverlay();

        // Reset click.
        _isClicked = false;
      }

      // If it's already shown and player touches anywhere.
      else if (Input.GetMouseButtonUp(0)) {
        // Runs whether or not the overlay is shown, so a hide can happen even while it is already
        // hidden.
        HideHelpOverlay();
      }

    }

    // For UnityEvent.
    void OnHelpButtonClicked() {

      // If it's not shown yet.
      if (_isShown is false) {

        // Register that it's been clicked so it'll show on Update.
        _isClicked = true;
      }
    }

    void HideHelpOverlay() {

      foreach (var transform in overlayElements) {
        transform.gameObject.SetActive(false);
      }

      _isShown = false;

    }

    void ShowHelpOverlay() {

      foreach (var transform in overlayElements) {
        transform.gameObject.SetActive(true);
      }

      _isShown = true;
    }

  }
}
