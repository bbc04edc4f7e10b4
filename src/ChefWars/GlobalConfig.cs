using System;

using UnityEngine;


namespace ChefWars {
  // Loaded once at the start of the game to contain things configured by the Developer.
  [Serializable]
  public class GlobalConfig {

    public int guessIncorrect;
    public int guessAlmost;
    public int triviaIncorrect;
    public uint scoreMin;
    public uint scoreMax;
    public uint gemCostHint;
    public uint inventFame;

    public int gone5;
    public int gone10;
    public int gone20;
    public int gone50;
    public int gone100;

    public int tutorialGems;

    public int adRewardGems;
    public int adGapMinutes;

    public int noticeStoreMinLevel;
    public int noticeStoreFrequency;

    public int noticeRatingMinLevel;
    public int noticeRatingFrequency;
  }

}
