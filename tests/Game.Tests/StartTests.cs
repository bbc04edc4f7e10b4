/*
 * Starts the game under different conditions and checks what comes first: a new player's notice,
 * the language choice, a low-memory warning and a missing data file. Restart keeps the save
 * folder, so a second StartGame loads what the first one saved.
 */
using System.Globalization;

using UnityEngine;

using Wellador;

using Xunit;

namespace Game.Tests {

  // Starting the game (MainScene).
  public class StartTests : GameTest {

    [Fact]
    public void NewPlayerGetsTheCloudNoticeThenTheBaseScene_AndIsLoadedNextTime() {
      StartGame();

      // A new player is saved as soon as the game starts.
      Assert.True(SaveManager.HasExistingSave<ChefWars.Player>("PLAYER"));
      Assert.Equal("Loading...", ChefWars.Game.instance.loadingOverlay.label.text);
      string screen = Host.Program.Screen();
      Assert.Contains("Title: Cloud Save", screen);
      Assert.Contains("Google Play Games", screen);

      // Button1 closes the cloud save notice and leads to the base scene, with music playing.
      screen = Input("click Button1");
      Assert.Contains("== BaseScene", screen);
      Assert.DoesNotContain("NotificationScene", screen);
      Assert.True(Game<AudioSource>().isPlaying);

      // The same save folder again: straight to the base scene.
      Player.currentGemCount = 7;
      ChefWars.Player.Save(Player);
      Restart();
      StartGame();
      Assert.Contains("== BaseScene", Host.Program.Screen());
      Assert.Equal(7, Player.currentGemCount);
    }

    [Fact]
    public void LanguageIsTheSavedOneElseChineseOnAChineseSystemElseTheDefault() {
      // The UI culture is restored in finally, so later tests keep the system culture.
      CultureInfo culture = CultureInfo.CurrentUICulture;
      try {
        StartGame();
        Assert.Equal("en", Game<LocalizationManager>().currentLanguage);

        // With no saved language, a zh-CN system culture selects zhCN, and the loading overlay
        // text is no longer the English one.
        CultureInfo.CurrentUICulture = new CultureInfo("zh-CN");
        Restart();
        StartGame();
        Assert.Equal("zhCN", Game<LocalizationManager>().currentLanguage);
        Assert.DoesNotContain("Loading...", ChefWars.Game.instance.loadingOverlay.label.text);

        // A saved language overrides the system culture.
        Player.gameOptions.selectedLanguage = "en";
        ChefWars.Player.Save(Player);
        Restart();
        StartGame();
        Assert.Equal("en", Game<LocalizationManager>().currentLanguage);
      }
      finally {
        CultureInfo.CurrentUICulture = culture;
      }
    }

    [Fact]
    public void LowSpecDeviceIsWarnedFirst() {
      // With 512 of system memory, a warning comes before the cloud save notice.
      SystemInfo.systemMemorySize = 512;
      StartGame();

      string screen = Host.Program.Screen();
      Assert.Contains("Title: WARNING", screen);

      screen = Input("click Button1");
      Assert.Contains("Title: Cloud Save", screen);
    }

    [Fact]
    public void BrokenDataShowsTheDebugOverlay() {
      // The fonts data file is removed for this start and written back in finally, so later tests
      // still find it.
      string fonts = System.IO.Path.Combine(Application.streamingAssetsPath, "pre_setup_bundle", "fonts.json");
      string text = System.IO.File.ReadAllText(fonts);
      System.IO.File.Delete(fonts);
      try {
        StartGame();
      }
      finally {
        System.IO.File.WriteAllText(fonts, text);
      }

      Assert.True(DebugOverlay.isShown);
      Assert.DoesNotContain("BaseScene", Host.Program.Screen());
    }
  }

}
