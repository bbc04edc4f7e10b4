using System;

using Wellador;


namespace ChefWars {

  /// <summary>
  /// A fame level record, keyed by the level number; what reaching it unlocks.
  /// </summary>
  [Serializable]
  public class FameLevel {

    public string id;
    public string ingredientUnlocked1;
    public string ingredientUnlocked2;
    public string ingredientUnlocked3;
    public string ingredientUnlocked4;
    public string ingredientUnlocked5;
    public string chefUnlocked;


    // The record of that level, or null when there is none.
    public static FameLevel GetFameLevel(JsonRecord<FameLevel> fameLevelRecords, int fameLevel) {

      FameLevel result = null;
      fameLevelRecords.GetRecordById(fameLevel.ToString()).MatchSome(
        (tFameLevel) => {
          result = tFameLevel;
        }
      );

      return result;
    }
  }

}
