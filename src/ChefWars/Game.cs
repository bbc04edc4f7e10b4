using System;
using System.Collections.Generic;

using RSG;

using UnityEngine;

using Wellador;
using Debug = Wellador.Debug;


namespace ChefWars {

  /// <summary>
  /// A persistent singleton that holds every loaded record table, the global config and the loading
  /// overlay, and sets up the player save.
  /// </summary>
  public class Game : MonoBehaviour {

    public string buildVersion = "0.1";

    // Is set to <true> once the very first Game's Awake is called.
    // <Game> is a Singleton, so multiple copies will only be destroyed.
    private static bool _isSetup = false;


    // ###########
    // Records
    //

    // Holds the list of Postcards.
    public JsonRecord<Postcard> postcardJsonRecords;

    // Holds the list of Ingredients.
    public JsonRecord<Ingredient> ingredientJsonRecords;

    // Holds the list of Recipes.
    public JsonRecord<Recipe> recipeJsonRecords;


    // Holds global configuration values normally set by the developer.
    public GlobalConfig globalConfig;

    // Holds the list of all Fame Levels.
    public JsonRecord<FameLevel> fameLevelRecords;

    // Holds the list of all Store Items.
    public JsonRecord<StoreItem> storeRecords;

    // Holds the list of all Album contents.
    public JsonRecord<Album> albumRecords;

    // Holds the list of all Trinkets.
    public JsonRecord<Trinket> trinketRecords;

    // Holds the list of all Chefs.
    public JsonRecord<Chef> chefRecords;

    public JsonRecord<LiveOps> liveOpsRecords;

    // Singleton instance.
    public static Game instance = null;


    // ###########
    // UI
    // ###########
    //

    // Used for showing the loading screen while waiting for things to setup.
    public LoadingOverlay loadingOverlay;


    // ###########
    // Commons
    //

    // Quickly get a <Component> of Game.
    public static new T GetComponent<T>() {

      // Return <null> if things are still loading, so nothing happens until then.
      if (instance == null || instance.gameObject == null) {
        // Callers must expect null, or default for value types, until Awake has assigned the
        // instance.
        return default;
      }

      return instance.gameObject.GetComponent<T>();
    }


    // ###########
    // Startup Management
    // ###########
    //

    // Call this when you only need a loading overlay.
    public void SetupLoadingOverlay() {

      DebugOverlay.Log("Game: Setting up Loading Overlay.", enabled: true, DebugOverlayImportance.INFO);

      // Localize the texts in the loading overlay.
      var localizationManager = GetComponent<LocalizationManager>();
      var assetManager = GetComponent<AssetBundleManager>();

      localizationManager.GetLocalizedText(

          "UI_LOADING",
          assetManager,
          null

      ).Then((str) => {

        // Set the loading text.
        loadingOverlay.SetText(str);

        DebugOverlay.Log("Game: Finished setting up Loading Overlay.", enabled: true, DebugOverlayImportance.INFO);
      });

    }


    // To get called once the script instance is being loaded.
    void Awake() {

      DebugOverlay.Log("Game: Awaking...", enabled: true, DebugOverlayImportance.INFO);

      // If there's already an instance of this object, destroy the newly created one.
      if (_isSetup is true) {
        // Later copies are only deactivated, not destroyed, and they return before the instance is
        // reassigned.
        gameObject.SetActive(false);
        return;
      }

      // Prevent Game from being destroyed when going to another scene.
      if (_isSetup is false) {

        // Don't destroy this game object when switching scenes.
        DontDestroyOnLoad(gameObject);

        // Stop new instances of Game from being created.
        _isSetup = true;
      }

      // REQUIRED FIELDS CHECK
      // ---
      string[] requiredFields = {
        nameof(loadingOverlay)
      };
      MiscUtils.AssertIfNullFields(instance: this, fieldNames: requiredFields);
      // ---

      // Setup the game instance.
      instance = this;
    }


    // To get called when instance is loaded and method is active.
    private void Start() {

    }


    // Call this once game is launched.
    public void SetupPlayer(UnityEngine.Events.UnityAction toCallOnDone) {

      // Just in case it has updated, due to multiple GameObjects
      // existing at the same time.
      DontDestroyOnLoad(this.loadingOverlay);

      // Hide the loading overlay.
      this.loadingOverlay.Hide();

      // Get the player data.
      var player = this.gameObject.GetComponent<Player>();

      // Check if there's an existing save.
      if (SaveManager.HasExistingSave<Player>(SaveList.PLAYER.ToString(), true) is true) {

        // An existing save is read and, per the call, toCallOnDone is handed to Player.Load to run
        // when loading ends.
        DebugOverlay.Log("########### HAS EXISTING SAVE", enabled: true, DebugOverlayImportance.INFO);

        // Load it.
        Player.Load(player, toCallOnDone);
      }

      // Otherwise, setup everything first.
      else {

        DebugOverlay.Log("########### NO EXISTING SAVE", enabled: true, DebugOverlayImportance.INFO);

        // Create a save on storage.
        Player.Save(player, performEncryption: true);

        // Finished setup, go to next scene.
        toCallOnDone();
      }
    }


    /// <summary>
    /// Deletes only the player and quiz saves; the running game state stays in memory until the app
    /// restarts.
    /// </summary>
    public void ClearSaves() {

      // Clear save files associated with the player.
      SaveManager.ClearSave(SaveList.PLAYER.ToString());

      // Clear save files associated with quizzes.
      SaveManager.ClearSave(SaveList.QUIZZES.ToString());

      DebugOverlay.Log("Saves has been cleared. Restart the app.", enabled: true, DebugOverlayImportance.INFO);
    }



    public IPromise LoadFameLevelsRecord(AssetBundleManager assetManager) {
      fameLevelRecords = new JsonRecord<FameLevel>();
      return fameLevelRecords.LoadAllRecordsFromFile(
        BundleType.PRE_SETUP_BUNDLE, "fame_levels", assetManager, true
      );
    }



    public IPromise LoadAlbumRecords() {

      albumRecords = new JsonRecord<Album>();
      var fields = new string[] {
        nameof(Album.aspFlavorTalk1),
        nameof(Album.aspFlavorTalk2),
        nameof(Album.aspFlavorTalk3)
      };

      // Only the fields named here are replaced with localized text; all other fields keep their
      // raw JSON values.
      return LoadFromRecord<Album>(
        records: albumRecords,
        BundleType.PRE_SETUP_BUNDLE,
        fileName: "album",
        fieldIds: fields
      );
    }


    public IPromise LoadTrinketRecords() {

      trinketRecords = new JsonRecord<Trinket>();
      var fields = new string[] {
        nameof(Trinket.description),
      };

      return LoadFromRecord<Trinket>(
        records: trinketRecords,
        bundleId: BundleType.PRE_SETUP_BUNDLE,
        fileName: "trinkets",
        fieldIds: fields
      );
    }


    public IPromise LoadStoreRecords() {

      storeRecords = new JsonRecord<StoreItem>();
      var fields = new string[] {
        nameof(StoreItem.name),
        nameof(StoreItem.description),
      };

      return LoadFromRecord<StoreItem>(
        records: storeRecords,
        BundleType.PRE_SETUP_BUNDLE,
        fileName: "store",
        fieldIds: fields
      );
    }


    public IPromise LoadIngredientRecord() {

      ingredientJsonRecords = new JsonRecord<Ingredient>();
      var fields = new string[] {
        nameof(Ingredient.name),
        nameof(Ingredient.description),
      };

      return LoadFromRecord<Ingredient>(
        records: ingredientJsonRecords,
        bundleId: BundleType.BASE_SCENE_BUNDLE,
        fileName: "ingredients",
        fieldIds: fields
      );
    }


    public IPromise LoadRecipeRecord() {

      recipeJsonRecords = new JsonRecord<Recipe>();
      var fields = new string[] {
        nameof(Recipe.recipeName),
        nameof(Recipe.descriptiveName),
        nameof(Recipe.description),
      };

      return LoadFromRecord<Recipe>(
        records: recipeJsonRecords,
        bundleId: BundleType.BASE_SCENE_BUNDLE,
        fileName: "recipes",
        fieldIds: fields
      );

    }



    public IPromise LoadPostcardRecord() {

      postcardJsonRecords = new JsonRecord<Postcard>();
      var fields = new string[] {
        nameof(Postcard.country),
        nameof(Postcard.name),
      };

      return LoadFromRecord<Postcard>(
        records: postcardJsonRecords,
        bundleId: BundleType.BASE_SCENE_BUNDLE,
        fileName: "postcards",
        fieldIds: fields
      );

    }


    public IPromise LoadChefsRecord() {

      chefRecords = new JsonRecord<Chef>();
      var fields = new string[] {
        nameof(Chef.name),
        nameof(Chef.title),
        nameof(Chef.biography),
      };

      return LoadFromRecord<Chef>(
        records: chefRecords,
        bundleId: BundleType.PRE_SETUP_BUNDLE,
        fileName: "chefs",
        fieldIds: fields
      );

    }


    public IPromise LoadLiveOpsRecord() {

      liveOpsRecords = new JsonRecord<LiveOps>();
      var fields = new string[] {
        nameof(LiveOps.title),
        nameof(LiveOps.description),
      };

      return LoadFromRecord<LiveOps>(
        records: liveOpsRecords,
        bundleId: BundleType.PRE_SETUP_BUNDLE,
        fileName: "live_ops",
        fieldIds: fields
      );
    }


    // Load configurations.
    public void LoadGlobalConfig(UnityEngine.TextAsset textAsset) {

      // Get the JSON.
      var json = SimpleJSON.JSON.Parse(textAsset.text);

      // Create a <GlobalConfig> from it.
      this.globalConfig = JsonUtils.SerializeJson<GlobalConfig>(json);
    }


    // Retrieve current date in case we need to use DateTime for something.
    public static DateTime GetCurrentDate() {

      // Retrieve current date.
      var currentDate = DateTime.Now;

      // Check if the debug mode is enabled.
      var debugConfig = instance.gameObject.GetComponent<DebugConfig>();
      // A DebugConfig component shifts the reported date by dayOffset days, e.g. 2 moves the date
      // two days ahead.
      if (debugConfig != null) {

        // And change it if debugging.
        currentDate = currentDate.AddDays(debugConfig.dayOffset);
      }

      return currentDate;
    }


    // Debugging function to simply include everything.
    public void CheatAddAllRecipes() {

      List<Recipe> recipes = new List<Recipe>();

      // Get all available recipes.
      recipeJsonRecords.GetAllRecords()
      .MatchSome(
        (tRecipes) => {
          recipes = tRecipes;
        }
      );

      // Do nothing if there's none.
      if (recipes.Count <= 0) {
        return;
      }

      // Get the player data.
      var player = gameObject.GetComponent<Player>();

      // Include all missing recipes.
      foreach (var recipe in recipes) {
        if (player.unlockedRecipes.Contains(recipe.id) is false) {
          player.unlockedRecipes.Add(recipe.id);
        }
      }

      // This cheat writes the save without encryption, unlike the first-run save.
      Player.Save(player, performEncryption: false);
    }


    // ###########
    // Reusable Components
    // ###########
    //

    IPromise LoadFromRecord<T>(
      JsonRecord<T> records,
      string bundleId,
      string fileName,
      string[] fieldIds
    ) {

      // Aliases.
      var localizationManager = GetComponent<LocalizationManager>();
      var assetManager = GetComponent<AssetBundleManager>();

      // Wraps the two-step chain in one promise, so the caller sees a single resolve after
      // localization or one rejection from either step.
      var promise = new Promise();

      records.LoadAllRecordsFromFile(
        bundleId,
        fileName,
        assetManager,
        true
      ).Then(
        () => {

          DebugOverlay.Log(
            "Successfully loaded record " + bundleId + " from file " + fileName,
            enabled: true,
            importance: DebugOverlayImportance.SUCCESS
          );

          // Localization runs only after the file has loaded, because it rewrites fields of the
          // loaded records.
          return localizationManager.LocalizeRecords<T>(
            record: records,
            fieldIds,
            assetManager
          );

        }
      ).Then(() => {

        promise.Resolve();

      }).Catch(exception => {

        promise.Reject(exception);

      });

      return promise;
    }

  }


}
