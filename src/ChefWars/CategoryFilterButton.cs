using TMPro;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


namespace ChefWars {
  /// <summary>
  /// Sets a filter button's label and, when a callback is given, a click handler that plays the
  /// choose sound first.
  /// </summary>
  public class CategoryFilterButton : MonoBehaviour {

    public void Setup(string str, UnityAction<string> toCallOnClicked) {

      // Meaning that the button has an interactable function.
      if (toCallOnClicked != null) {

        // Attach listener then call callback with the string.
        var button = gameObject.GetComponentInChildren<Button>();
        button.onClick.AddListener(
          () => {

          var sfx = Game.GetComponent<SfxManager>();
          var audio = Game.GetComponent<AudioSource>();

          // Throws if the Game has no AudioSource or SfxManager, and the callback is then skipped.
          audio.PlayOneShot(sfx.GetPreloadedSfx(SfxList.BUTTON_CHOOSE));



          toCallOnClicked(str);
          });

      }

      // Otherwise just make it show the category.
      var textComponent = gameObject.GetComponentInChildren<TMP_Text>();
      textComponent.text = str;

    }


    // For Unity.
    void Start() {

    }

  }

}
