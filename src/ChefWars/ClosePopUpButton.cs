using UnityEngine;
using UnityEngine.UI;
using Wellador;

namespace ChefWars {
  [RequireComponent(typeof(Button))]
  public class ClosePopUpButton : MonoBehaviour {

    public string currentSceneName;

    public AudioSource audioSource;

    /// <summary>
    /// Unloads the named popup scene on click or on Escape, playing the close sound first.
    /// </summary>
    void Awake () {

      // Attach listener to hide panel.
      var button = gameObject.GetComponent<Button>();
      button.onClick.AddListener(OnClicked);

    }

    void OnClicked() {

      ClosePopUp();
    }

    // Shortcut key to "back" button.
    void Update() {

      // If the ESC button on keyboard is pressed.
      if (Input.GetKeyUp(KeyCode.Escape)) {
        ClosePopUp();
      }
    }

    // Do a close.
    void ClosePopUp() {

      // Setup sound source.
      if (audioSource == null) {
        // Falls back to the Game's audio source when none is assigned in the inspector.
        audioSource = Game.GetComponent<AudioSource>();
      }

      // Play sound.
      var sfx = Game.GetComponent<SfxManager>();
      if (sfx != null) {
        audioSource.PlayOneShot(sfx.GetPreloadedSfx(SfxList.BUTTON_CLOSE));
      }

      // Remove the scene.
      SceneManager.UnloadScene(currentSceneName);
    }
  }
}
