using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

using Wellador;


namespace ChefWars {

  /// <summary>
  /// The player's save, on the Game object. It saves itself as its own JSON under
  /// SaveList.PLAYER, locally and, while signed in, in the cloud.
  /// </summary>
  public class Player : MonoBehaviour {

    public List<string> unlockedRecipes = new List<string>();
    public List<string> unlockedIngredients = new List<string>();
    public List<string> unlockedChefs = new List<string>();
    public List<string> unlockedTrinkets = new List<string>();
    public List<string> purchasedQuizSets = new List<string>();
    public List<string> finishedQuizSets = new List<string>();
    public List<string> finishedTutorials = new List<string>();

    // Dates of the login streak.
    public List<string> loginDateStrings = new List<string>();

    public string currentActiveTheme = "default";
    public int currentFameLevel = 1;
    public int currentFameCount;
    public int currentGemCount;

    public GameOptions gameOptions = new GameOptions();

    public List<OngoingQuest> ongoingQuests = new List<OngoingQuest>();

    // Chef id to skin id; saved through _equippedChefSkins, as dictionaries aren't serialized.
    public Dictionary<string, string> equippedChefSkins = new Dictionary<string, string>();
    [SerializeField]
    List<PurchasedSkin> _equippedChefSkins = new List<PurchasedSkin>();

    public List<PurchasedSkin> purchasedChefSkins = new List<PurchasedSkin>();


    public static void Save(Player player, bool performEncryption = true) {

      string saveId = SaveList.PLAYER.ToString();

      player._equippedChefSkins = new List<PurchasedSkin>();
      foreach (var equippedChefSkin in player.equippedChefSkins) {
        player._equippedChefSkins.Add(new PurchasedSkin(equippedChefSkin.Key, equippedChefSkin.Value));
      }

      var saveFile = SaveManager.Save<string>(saveId, JsonUtility.ToJson(player), performEncryption);

      if (SocialManager.IsLoggedIn()) {
        CloudSaveManagerAndroid.SaveGameData<string>(saveId, saveFile);
      }
    }


    // Reads the local save onto the player, then the cloud save when it is newer.
    public static void Load(Player player, UnityAction toCallOnDone) {

      string saveId = SaveList.PLAYER.ToString();

      var saveFile = SaveManager.Load<string>(saveId);
      if (saveFile != null) {
        player.ReadSave(saveFile.data);
      }

      // Calls back with null when signed out or there is no cloud save.
      CloudSaveManagerAndroid.LoadGameData<string>(saveId, (cloudSaveFile) => {

        if (cloudSaveFile != null && cloudSaveFile.data != null
          && (saveFile == null || DateTime.Parse(cloudSaveFile.dateSaved) > DateTime.Parse(saveFile.dateSaved))
        ) {
          DebugOverlay.Log("Player: Took the newer cloud save.", enabled: true, DebugOverlayImportance.INFO);
          player.ReadSave(cloudSaveFile.data);
        }

        toCallOnDone();
      });
    }


    void ReadSave(string json) {

      JsonUtility.FromJsonOverwrite(json, this);

      equippedChefSkins = new Dictionary<string, string>();
      foreach (var equippedChefSkin in _equippedChefSkins) {
        equippedChefSkins[equippedChefSkin.chefId] = equippedChefSkin.skinId;
      }
    }


    // Readies the loaded player.
    public void Initialize(JsonRecord<StoreItem> storeRecords) {
      gameOptions.Initialize();
    }


    public void ClearAllSaves(UnityAction toCallOnDone) {

      string[] saveIds = {
        SaveList.PLAYER.ToString(),
        SaveList.QUIZZES.ToString()
      };

      foreach (var saveId in saveIds) {
        SaveManager.ClearSave(saveId);
      }
      CloudSaveManagerAndroid.ClearCloudSaves(saveIds);

      toCallOnDone();
    }
  }

}
