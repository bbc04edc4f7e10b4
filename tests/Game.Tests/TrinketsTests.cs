/*
 * Tests the trinkets screen through the screen text. It checks the list of owned trinkets, the
 * details of the selected one, category filters, search, missing records or sprites, and closing.
 * Open gets a player to the base scene before any trinkets are added, and then opens the screen.
 * Icons and Count read the screen dump line by line, and Logged captures console output to check
 * which sound played.
 */
using System;
using System.IO;
using System.Linq;

using Xunit;

namespace Game.Tests {

  // The trinkets screen (TrinketsScene, CategoryFilter, CategoryFilterButton, ClosePopUpButton).
  public class TrinketsTests : GameTest {

    // A started game at the base scene whose player owns these trinkets, then the screen opened.
    string Open(params string[] trinketIds) {
      // The trinkets are added after the base scene opens and before the switch, so the screen
      // reads them when it opens.
      StartGame();
      Input("click Button1");
      Player.unlockedTrinkets.AddRange(trinketIds);
      return Input("call SceneSwitcher.SwitchToTrinketsScene");
    }

    // The screen's icons, by name, in order.
    static string[] Icons(string screen) {
      // Keeps lines that contain an underscore and end in ] but are not the details Icon line, and
      // takes the text before the colon. For example, "  sylvie_teapot: [sylvie_teapot]" gives
      // sylvie_teapot. Names without an underscore would be missed.
      return screen.Split('\n')
        .Where(line => line.Contains("_") && line.EndsWith("]") && line.StartsWith("  Icon:") is false)
        .Select(line => line.Trim().Substring(0, line.Trim().IndexOf(':')))
        .ToArray();
    }

    static int Count(string screen, string line) {
      // Counts only exact lines with the two-space indent of a direct child.
      return screen.Split('\n').Count(l => l == "  " + line);
    }

    // The input's log (sounds that aren't found are logged as errors).
    static string Logged(Func<string> input) {
      // The console is restored in finally, even if the input throws.
      TextWriter was = Console.Out;
      var log = new StringWriter();
      Console.SetOut(log);
      try {
        input();
      }
      finally {
        Console.SetOut(was);
      }
      return log.ToString();
    }

    [Fact]
    public void ShowsOwnedTrinkets_DetailsOfAClickedOne_ACategory_AndASearch() {
      string screen = Open("ana_whisk", "general_golden_spoon", "sylvie_teapot", "ana_apron", "general_rolling_pin");

      // The title counts owned trinkets against all records, five of six here.
      Assert.Contains("Title: Trinkets <color=#0E7EECFF>(5/6)", screen);
      Assert.Equal(new[] { "ana_whisk", "general_golden_spoon", "sylvie_teapot", "ana_apron", "general_rolling_pin" }, Icons(screen));
      Assert.Contains("Description: Ana's favourite whisk, bent from years of meringue.", screen);
      // Before any click, the details show the first trinket.
      Assert.Contains("Icon: [ana_whisk]", screen);

      screen = Input("click sylvie_teapot");
      Assert.Contains("Description: Sylvie's teapot, always warm.", screen);
      Assert.Contains("Icon: [sylvie_teapot]", screen);

      // One button a category, each once.
      screen = Input("click CategoryButton");
      Assert.Equal(1, Count(screen, "Label: Ana"));
      Assert.Equal(1, Count(screen, "Label: General"));
      Assert.Equal(1, Count(screen, "Label: Sylvie"));

      // Choosing a category plays the choose sound and leaves only that chef's or the general
      // trinkets; the General label line is gone from the screen.
      string log = Logged(() => screen = Input("click FilterButton-General"));
      Assert.Contains("Playing button_choose once", log);
      Assert.Equal(0, Count(screen, "Label: General"));
      Assert.Equal(new[] { "general_golden_spoon", "general_rolling_pin" }, Icons(screen));

      screen = Input("click CategoryButton");
      screen = Input("click FilterButton-Ana");
      Assert.Equal(new[] { "ana_whisk", "ana_apron" }, Icons(screen));

      // Case aside.
      screen = Input("call SearchFilterField.ManualSearch SPOON 1");
      // The search finds the general spoon even with the Ana filter chosen, so it runs over all
      // owned trinkets.
      Assert.Equal(new[] { "general_golden_spoon" }, Icons(screen));
    }

    [Fact]
    public void ASearchWithNoMatchShowsNone_AndAnEmptyTextBringsAllBack() {
      Open("ana_whisk", "general_golden_spoon", "marco_pasta_roller");

      string screen = Input("call SearchFilterField.ManualSearch zzz 1");
      Assert.Empty(Icons(screen));

      // A null search text brings back every owned trinket in its original order.
      screen = Input("call SearchFilterField.ManualSearch null 1");
      Assert.Equal(new[] { "ana_whisk", "general_golden_spoon", "marco_pasta_roller" }, Icons(screen));
    }

    // The chef's localized name is no part of the trinket ids: its trinkets are found by it all the same.
    [Fact]
    public void InChinese_ACategoryIsTheChefsLocalizedName_AndShowsAllItsTrinkets() {
      StartGame();
      // The language is saved and the game restarted, because it is read at start.
      Player.gameOptions.selectedLanguage = "zhCN";
      ChefWars.Player.Save(Player);
      Restart();
      StartGame();
      Player.unlockedTrinkets.AddRange(new[] { "ana_whisk", "general_golden_spoon", "ana_apron" });
      string screen = Input("call SceneSwitcher.SwitchToTrinketsScene");
      Assert.Contains("Title: 收藏品 <color=#0E7EECFF>(3/6)", screen);

      screen = Input("click CategoryButton");
      // The Ana category is labelled with the localized chef name and still gathers both ana_
      // trinkets.
      Assert.Equal(1, Count(screen, "Label: 安娜"));
      Assert.Equal(1, Count(screen, "Label: General"));

      screen = Input("click FilterButton-安娜");
      Assert.Equal(new[] { "ana_whisk", "ana_apron" }, Icons(screen));
    }

    [Fact]
    public void AnIdWithNoRecordGetsNoIcon_TheOthersShow() {
      // An id with no record gets no icon; the rest show, and the loading overlay is still hidden.
      string screen = Open("nope_thing", "marco_pasta_roller");

      Assert.Equal(new[] { "marco_pasta_roller" }, Icons(screen));
      Assert.Contains("Icon: [marco_pasta_roller]", screen);
      Assert.False(ChefWars.Game.instance.loadingOverlay.gameObject.activeSelf);
    }

    [Fact]
    public void ATrinketWhoseSpriteIsMissingShowsWithoutIt() {
      StartGame();
      Input("click Button1");
      Player.unlockedTrinkets.AddRange(new[] { "ana_whisk", "sylvie_teapot" });
      // Points the loaded record at a sprite name that does not exist; the trinket still lists and
      // shows its description.
      ChefWars.Game.instance.trinketRecords.GetRecordById("ana_whisk").MatchSome(trinket => trinket.image = "nothing");
      string screen = Input("call SceneSwitcher.SwitchToTrinketsScene");

      Assert.Contains("Description: Ana's favourite whisk, bent from years of meringue.", screen);
      Assert.Contains("sylvie_teapot: [sylvie_teapot]", screen);
      Assert.False(ChefWars.Game.instance.loadingOverlay.gameObject.activeSelf);
    }

    [Fact]
    public void NoneOwnedHidesTheDetailsAndTheLoadingOverlay() {
      // With no trinkets, no details are shown and the loading overlay is hidden.
      string screen = Open();

      Assert.Contains("== TrinketsScene", screen);
      Assert.Empty(Icons(screen));
      Assert.DoesNotContain("Description", screen);
      Assert.DoesNotContain("  Icon:", screen);
      Assert.False(ChefWars.Game.instance.loadingOverlay.gameObject.activeSelf);
    }

    [Fact]
    public void CloseButtonAndEscapePlayTheCloseSoundAndUnloadTheScene() {
      Open("ana_whisk");

      string screen = null;
      // The close button plays the close sound and unloads the scene back to the base scene.
      string log = Logged(() => screen = Input("click CloseButton"));
      Assert.Contains("Playing button_close once", log);
      Assert.DoesNotContain("TrinketsScene", screen);
      Assert.Contains("== BaseScene", screen);

      screen = Input("call SceneSwitcher.SwitchToTrinketsScene");
      Assert.Contains("== TrinketsScene", screen);
      // Escape does the same as the close button.
      log = Logged(() => screen = Input("key Escape"));
      Assert.Contains("Playing button_close once", log);
      Assert.DoesNotContain("TrinketsScene", screen);
    }
  }

}
