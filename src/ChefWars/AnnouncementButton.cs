using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

using Wellador;
using RSG;


namespace ChefWars {
  /// <summary>
  /// One announcement entry; a click opens the linked quiz list, store category or external URL,
  /// checked in that order.
  /// </summary>
  public class AnnouncementButton : MonoBehaviour {

    public TMP_Text titleLabel;

    public TMP_Text descriptionLabel;


    LiveOps _liveOp;

    // For Unity.
    void Start() {

      // Attach click event.
      var buttonComponent = this.GetComponent<Button>();
      buttonComponent.onClick.AddListener(OnButtonClicked);

    }


    // Setup the content of this prefab.
    public void Setup(LiveOps liveOp, Sprite sprite) {

      // Show the title.
      titleLabel.text = liveOp.title;

      // Show the description.
      descriptionLabel.text = liveOp.description;

      // Keep the liveOp.
      _liveOp = liveOp;

      // Show the image.
      if (sprite != null) {
        this.GetComponent<Image>().sprite = sprite;
      }

    }


    // For UnityEvent.
    void OnButtonClicked() {

      // The content refers to a quiz.
      if (_liveOp.quizId != null && _liveOp.quizId != string.Empty) {
        // Only the quiz list opens; the quiz id itself is not passed on.
        SceneSwitcher.SwitchToQuizListScene();

        // Close this scene.
        CloseScene();
      }

      // The content refers to store items.
      else if (_liveOp.storeCategory != null && _liveOp.storeCategory != string.Empty) {

        // Alias.
        var storeCategoryStr = _liveOp.storeCategory;

        // This value isn't part of the game's enum names, so it always has to be
        // converted upon creation of liveop.
        var actualStoreCategory = StoreCategory.GEMS;

        // Manual conversion here, maybe also via MiscUtils.GetEnumByString, but it
        // does not handle aliases.
        if (storeCategoryStr == "theme") {
          actualStoreCategory = StoreCategory.ROOMS;
        }

        // Anything other than gems is looked up by its enum name.
        else if (storeCategoryStr != "gems") {
          // Any value other than "theme" or "gems" must match a StoreCategory enum name exactly.
          actualStoreCategory = MiscUtils.GetEnumByString<StoreCategory>(storeCategoryStr);
        }

        SceneSwitcher.SwitchToItemStoreScene(actualStoreCategory);

        // Close this scene.
        CloseScene();
      }

      // The content opens an external link
      else if (_liveOp.externalLink != null && _liveOp.externalLink != string.Empty) {
        Application.OpenURL(_liveOp.externalLink);

        // Close this scene.
        CloseScene();
      }
    }


    void CloseScene() {

      // Close this scene.
      SceneManager.UnloadScene("AnnouncementsScene");

    }

  }

}
