// The scenes whose components are in this code: the objects their fields point to, the prefabs
// they instantiate and the button listeners that the scene files would hold.
using TMPro;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using ChefWars;
using Wellador;


namespace Host {

  public static class Scenes {

    /// <summary>
    /// Ties each scene name to the method that builds it. The names must match those passed to
    /// scene loading, as Program.Main does with MainScene right after this call, so Register has to
    /// run before any load.
    /// </summary>
    public static void Register() {
      Engine.RegisterScene("MainScene", BuildMainScene);
      Engine.RegisterScene("BaseScene", BuildBaseScene);
      Engine.RegisterScene("QuizListScene", BuildQuizListScene);
      Engine.RegisterScene("TrinketsScene", BuildTrinketsScene);
      Engine.RegisterScene("OptionsScene", BuildOptionsScene);
      Engine.RegisterScene("NotificationScene", BuildNotificationScene);
      Engine.RegisterScene("TutorialScene", BuildTutorialScene);
    }


    // The first scene: the persistent Game object with its managers, and the start-up labels.
    static void BuildMainScene() {

      // Game is a root of its own, with the loading overlay as a child. Program.Roots and Screen
      // reach this object through Game.instance.gameObject.scene, listing it after the open
      // scenes.
      var game = Node("Game", null);
      var overlay = Node("LoadingOverlay", game.transform).AddComponent<LoadingOverlay>();
      overlay.label = Text("LoadingText", overlay.transform, string.Empty);

      // The managers sit on the same object as Game, as Player's summary says. BaseScene reaches
      // BGMManager through Game.
      game.AddComponent<Game>().loadingOverlay = overlay;
      game.AddComponent<AssetBundleManager>();
      game.AddComponent<LocalizationManager>();
      game.AddComponent<Player>();
      game.AddComponent<TutorialManager>();
      game.AddComponent<QuestManager>();
      // Resources.Load gives null for a clip it can't find, so a missing sound leaves a null entry
      // in the array rather than failing here.
      game.AddComponent<SfxManager>().preloadedSfx = new AudioClip[] {
        Resources.Load<AudioClip>("Audio/" + SfxList.BUTTON_CHOOSE),
        Resources.Load<AudioClip>("Audio/" + SfxList.BUTTON_CLOSE)
      };
      game.AddComponent<BGMManager>().bgmList = new string[] { "bgm_1", "bgm_2", "bgm_3" };
      game.AddComponent<AudioSource>();
      game.AddComponent<SocialManager>();
      game.AddComponent<LowMemoryManager>();
      game.AddComponent<IAPManager>();

      var mainScene = Node("MainScene", null).AddComponent<MainScene>();
      // FrontCanvas is made as a separate root, not as a child of MainScene.
      mainScene.frontCanvas = Node("FrontCanvas", null);
      // Only this label starts with text, so it is the one line of this scene that Screen prints
      // until the others are filled.
      mainScene.loadingLabel = Text("LoadingLabel", mainScene.transform, "Loading");
      mainScene.buildLabel = Text("BuildLabel", mainScene.transform, string.Empty);
      mainScene.loadingDebugLabel = Text("LoadingDebugLabel", mainScene.transform, string.Empty);
    }


    // The hub scene is not in this code: only its component.
    static void BuildBaseScene() {
      Node("BaseScene", null).AddComponent<BaseScene>();
    }


    static void BuildQuizListScene() {

      var scene = Node("QuizListScene", null).AddComponent<QuizListScene>();

      var topUI = Node("TopUICanvas", scene.transform);
      // The fame label is a child of the top canvas, which the scene keeps as a GameObject.
      topUI.AddComponent<TopUI>().fameLevelLabel = Text("FameLevel", topUI.transform, string.Empty);
      scene.topUICanvas = topUI;
      scene.scrollContentContainer = Node("ScrollContent", scene.transform).transform;

      // The labels are made as the prefab's own children, so each copy made with Instantiate
      // carries its own labels, and the container's fields point at the copy's labels.
      var prefab = Engine.MakePrefab(new GameObject("QuizSetContainer"));
      var container = prefab.AddComponent<QuizSetContainer>();
      container.quizNameLabel = Text("QuizName", prefab.transform, string.Empty);
      container.categoryLabel = Text("Category", prefab.transform, string.Empty);
      container.gemPriceLabel = Text("GemPrice", prefab.transform, string.Empty);
      // The finished mark is kept as a GameObject so it can be switched on and off. Its text shows
      // on screen only while it is active.
      container.finishedMark = Text("Finished", prefab.transform, "FINISHED").gameObject;
      scene.quizSetContainerPrefab = prefab;

      // Each text is the Label child that the Button helper makes, found with
      // GetComponentInChildren. The listener is bound to this scene instance.
      scene.availableButtonText = Button("AvailableButton", scene.transform, "AVAILABLE", scene.ShowAvailableQuizSets)
        .GetComponentInChildren<TMP_Text>();
      scene.completedButtonText = Button("CompletedButton", scene.transform, "COMPLETED", scene.ShowCompletedQuizSets)
        .GetComponentInChildren<TMP_Text>();
      scene.placeholderAvailable = Text("PlaceholderAvailable", scene.transform, "No quiz sets available.");
      scene.placeholderCompleted = Text("PlaceholderCompleted", scene.transform, "No quiz sets completed yet.");
      // The back button is not kept in a field; "click BackButton" reaches it by name.
      Button("BackButton", scene.transform, "BACK", scene.SwitchToBaseScene);
    }


    static void BuildTrinketsScene() {

      var scene = Node("TrinketsScene", null).AddComponent<TrinketsScene>();

      scene.sceneTitle = Text("Title", scene.transform, "Trinkets");
      scene.descriptionLabel = Text("Description", scene.transform, string.Empty);
      scene.iconImage = Node("Icon", scene.transform).AddComponent<Image>();
      scene.tooltip = Node("Tooltip", scene.transform).AddComponent<Tooltip>();

      // InventoryContainer.UpdateContents reads an Image and a Button straight off each copy of
      // this prefab, so both must sit on its root. Each copy is renamed after its item, which lets
      // "click" with the item's id press it.
      var iconPrefab = Engine.MakePrefab(new GameObject("TrinketIcon"));
      iconPrefab.AddComponent<Image>();
      iconPrefab.AddComponent<Button>();
      scene.inventoryContainer = Node("Inventory", scene.transform).AddComponent<InventoryContainer>();
      scene.inventoryContainer.iconPrefab = iconPrefab;

      scene.searchFilterField = Node("SearchField", scene.transform).AddComponent<SearchFilterField>();

      var buttonPrefab = Engine.MakePrefab(new GameObject("FilterButton"));
      buttonPrefab.AddComponent<Image>();
      buttonPrefab.AddComponent<Button>();
      Text("Label", buttonPrefab.transform, string.Empty);
      var filter = Node("CategoryFilter", scene.transform);
      filter.AddComponent<GridLayoutGroup>();
      scene.categoryFilter = filter.AddComponent<CategoryFilter>();
      // The field holds the component on the prefab, not the GameObject, so CategoryFilter gets
      // the prefab through its CategoryFilterButton.
      scene.categoryFilter.categoryFilterButtonPrefab = buttonPrefab.AddComponent<CategoryFilterButton>();
      // This listener is made from scene.categoryFilter as it is now, so it must come after the
      // assignment above. With the field still null, making the delegate would throw and building
      // would stop.
      Button("CategoryButton", scene.transform, "CATEGORIES", scene.categoryFilter.OnTriggered);

      // No listener is added here. The object carries a ClosePopUpButton given this scene's name
      // instead.
      Button("CloseButton", scene.transform, "CLOSE", null).gameObject
        .AddComponent<ClosePopUpButton>().currentSceneName = "TrinketsScene";
    }


    static void BuildOptionsScene() {

      var scene = Node("OptionsScene", null).AddComponent<OptionsScene>();

      // The sound button's label starts empty, so nothing of it shows on screen until its text is
      // set.
      scene.soundButton = Button("SoundButton", scene.transform, string.Empty, scene.OnSoundButtonClicked);
      scene.lastCloudSavedLabel = Text("LastCloudSaved", scene.transform, string.Empty);

      // SetMainData writes to the dropdown's label, so the label child must exist before an item
      // is picked.
      var dropdown = Node("LanguageDropdown", scene.transform).AddComponent<LocalizableDropdown>();
      dropdown.label = Text("Language", dropdown.transform, string.Empty);
      scene.languageDropdown = dropdown;

      scene.cloudConnectionIcon = Node("CloudIcon", scene.transform).AddComponent<Image>();
      scene.cloudConnectionIcon2 = Node("CloudIcon2", scene.transform).AddComponent<Image>();
      scene.cloudConnectionLabel = Text("CloudConnection", scene.transform, string.Empty);
      scene.buildVersionLabel = Text("BuildVersion", scene.transform, string.Empty);
      // The connect button gets no listener here; it is only stored on the scene.
      scene.connectButton = Button("ConnectButton", scene.transform, string.Empty, null);
      Button("ClearSavesButton", scene.transform, "CLEAR SAVES", scene.OnClearSavesButtonClicked);
      Button("CloseButton", scene.transform, "CLOSE", scene.OnCloseButtonClicked);
    }


    static void BuildNotificationScene() {

      var scene = Node("NotificationScene", null).AddComponent<NotificationScene>();

      scene.titleLabel = Text("Title", scene.transform, string.Empty);
      scene.mainLabel = Text("Message", scene.transform, string.Empty);
      // Icon is nested under IconFrame, with an Animator on the same object as the Image the scene
      // holds.
      var icon = Node("Icon", Node("IconFrame", scene.transform).transform);
      icon.AddComponent<Animator>();
      scene.iconImage = icon.AddComponent<Image>();
      scene.button1 = Button("Button1", scene.transform, string.Empty, null);
      scene.button2 = Button("Button2", scene.transform, string.Empty, null);
      // Both effects are built and then turned off. Screen and click see only active objects, so
      // these appear once something activates them.
      scene.sunburst = Text("Sunburst", scene.transform, "(sunburst)").gameObject;
      scene.sunburst.SetActive(false);
      scene.confetti = Text("Confetti", scene.transform, "(confetti)").gameObject;
      scene.confetti.SetActive(false);
    }


    static void BuildTutorialScene() {

      var scene = Node("TutorialScene", null).AddComponent<TutorialScene>();

      scene.chefPoseImage = Node("ChefPose", scene.transform).AddComponent<Image>();
      scene.messageLabel = Text("Message", scene.transform, string.Empty);
      // "click NextButton" reaches this scene's OnClickDetected. The button's own label is left
      // empty.
      Button("NextButton", scene.transform, string.Empty, scene.OnClickDetected);
    }


    /// <summary>
    /// With a null parent the new object stays a root, as each scene's component object and
    /// FrontCanvas do. Screen walks those roots.
    /// </summary>
    static GameObject Node(string name, Transform parent) {
      var gameObject = new GameObject(name);
      if (parent != null) {
        gameObject.transform.SetParent(parent);
      }
      return gameObject;
    }


    /// <summary>
    /// Labels are TextMeshProUGUI, a kind of TMP_Text, which Screen prints. An empty string keeps a
    /// label off the screen until code fills it.
    /// </summary>
    static TMP_Text Text(string name, Transform parent, string text) {
      var label = Node(name, parent).AddComponent<TextMeshProUGUI>();
      label.text = text;
      return label;
    }


    // A button with an image and a label; onClick is what the scene file would hold.
    static Button Button(string name, Transform parent, string label, UnityAction onClick) {
      // The label child is always named Label, so buttons differ only by their own name, which is
      // what click matches. A null onClick adds no listener, so invoking it does nothing unless
      // other code adds one.
      var gameObject = Node(name, parent);
      gameObject.AddComponent<Image>();
      var button = gameObject.AddComponent<Button>();
      Text("Label", gameObject.transform, label);
      if (onClick != null) {
        button.onClick.AddListener(onClick);
      }
      return button;
    }
  }

}
