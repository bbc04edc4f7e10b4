/*
 * Checks the quiz list's order, tabs and fame gate, the first-visit tutorial, chef talks, the live
 * event set and back navigation. OpenQuizList starts the game, passes the cloud notice and can
 * mark the first tutorial as done before opening the list. Names pulls set names from the screen
 * dump, and Saved reads the raw player save so facts can check written fields. Player state is
 * edited directly between inputs, and each later tab click rebuilds the list from it.
 */
using System.Linq;

using ChefWars;

using UnityEngine;

using Xunit;

namespace Game.Tests {

  // The quiz list (QuizListScene), tutorials and talks (TutorialScene).
  public class QuizListTests : GameTest {

    // Past the cloud notice to the base scene, then the quiz list.
    string OpenQuizList(bool tutorialDone = true) {
      StartGame();
      Input("click Button1");
      if (tutorialDone) {
        // Marked before switching, so the list opens without its tutorial on top.
        Player.finishedTutorials.Add(TutorialId.QUIZ_FIRST_TIME);
      }
      return Input("call SceneSwitcher.SwitchToQuizListScene");
    }

    // The shown sets' names, top to bottom.
    static string[] Names(string screen) {
      // Substring(10) drops "QuizName: ", which is ten characters long.
      return screen.Split('\n').Select(line => line.Trim())
        .Where(line => line.StartsWith("QuizName: ")).Select(line => line.Substring(10)).ToArray();
    }

    // The player's save as written.
    static string Saved() {
      // The save is loaded as a raw string so facts can search its JSON text.
      return Wellador.SaveManager.Load<string>("PLAYER").data;
    }

    [Fact]
    public void ListShowsLiveThenUnlockedThenGemSets_WithTabsAndFameGate() {
      string screen = OpenQuizList();

      // The order is the live event set, then unlocked sets, then sets bought with gems.
      Assert.Equal(new[] { "Holiday Feast", "French Pastry", "Breakfast Basics", "Chef Secrets" }, Names(screen));
      Assert.Contains("Category: Event", screen);
      Assert.Contains("GemPrice: 30", screen);
      Assert.Contains("GemPrice: 20", screen);
      Assert.Contains("FameLevel: 1", screen);
      Assert.DoesNotContain("FINISHED", screen);
      Assert.DoesNotContain("PlaceholderAvailable", screen);

      // With nothing finished, the Completed tab shows its placeholder and no names.
      screen = Input("click CompletedButton");
      Assert.Empty(Names(screen));
      Assert.Contains("PlaceholderCompleted: No quiz sets completed yet.", screen);

      // A finished set appears only under Completed, marked FINISHED.
      Player.finishedQuizSets.Add("french_pastry");
      screen = Input("click CompletedButton");
      Assert.Equal(new[] { "French Pastry" }, Names(screen));
      Assert.Contains("Finished: FINISHED", screen);
      Assert.DoesNotContain("Placeholder", screen);

      // GainFame brings in the set at 100; the one at 300 stays out.
      Input("call QuizListScene.GainFame");
      // The fame gain is written to the save at once: the count reads 100.
      Assert.Contains("\"currentFameCount\":100,", Saved());
      screen = Input("click AvailableButton");
      // French Pastry, now finished, leaves Available, and Italian Classics, gated at 100, comes
      // in.
      Assert.Equal(new[] { "Holiday Feast", "Breakfast Basics", "Italian Classics", "Chef Secrets" }, Names(screen));
      Assert.DoesNotContain("FINISHED", screen);

      Player.finishedQuizSets.AddRange(new[] { "breakfast_basics", "italian_classics", "chef_secrets" });
      // Bought, the event set falls under its fame gate (200).
      Player.purchasedQuizSets.Add("holiday_feast");
      screen = Input("click AvailableButton");
      // With the other sets finished and the bought event set gated at 200 against fame 100,
      // Available is empty and shows only its own placeholder.
      Assert.Empty(Names(screen));
      Assert.Contains("PlaceholderAvailable: No quiz sets available.", screen);
      Assert.DoesNotContain("PlaceholderCompleted", screen);

      Input("call QuizListScene.GainGem");
      // The gem gain is saved at once as a count of 1.
      Assert.Contains("\"currentGemCount\":1,", Saved());
    }

    [Fact]
    public void FirstVisitPlaysTheTutorialPageByPage_Once() {
      string screen = OpenQuizList(false);
      Assert.Contains("== QuizListScene", screen);
      // The first page shows its own pose and message.
      Assert.Contains("ChefPose: [chef_sylvie_happy]", screen);
      Assert.Contains("Message: Welcome to the quiz list!", screen);

      screen = Input("click NextButton");
      Assert.Contains("ChefPose: [chef_sylvie_neutral]", screen);
      Assert.Contains("Message: Sets marked with gems", screen);
      screen = Input("click NextButton");
      Assert.Contains("ChefPose: [chef_sylvie_thinking]", screen);
      // The tutorial is not recorded as finished while its pages are still being shown.
      Assert.False(Game<TutorialManager>().HasFinishedTutorial(TutorialId.QUIZ_FIRST_TIME));

      // The third click closes the last page: the list shows, the tutorial is recorded, and the
      // loading overlay is hidden.
      screen = Input("click NextButton");
      Assert.DoesNotContain("TutorialScene", screen);
      Assert.Contains("QuizName: French Pastry", screen);
      Assert.True(Game<TutorialManager>().HasFinishedTutorial(TutorialId.QUIZ_FIRST_TIME));
      Assert.False(ChefWars.Game.instance.loadingOverlay.gameObject.activeSelf);

      // Restart keeps the save, so the second visit opens straight to the list.
      Restart();
      screen = OpenQuizList(false);
      Assert.Contains("== QuizListScene", screen);
      Assert.DoesNotContain("TutorialScene", screen);
    }

    [Fact]
    public void TalkShowsTheAlbumLineInTheEquippedPose_ThenCallsBack() {
      StartGame();
      Input("click Button1");
      // Buying and equipping a skin makes the pose name take the skin's suffix, as "_red" below
      // shows.
      SkinManager.PurchaseSkin("ana", "red");
      SkinManager.EquipSkinForChef("ana", "red");
      int calls = 0;
      string endedId = "unset";
      SceneSwitcher.SwitchToConversationScene("ana", "aspFlavorTalk2", (id) => { calls++; endedId = id; });
      Engine.RunUntilIdle();

      string screen = Host.Program.Screen();
      Assert.Contains("ChefPose: [chef_ana_neutral_red]", screen);
      Assert.Contains("Message: My grandmother's ensaymada is still the best.", screen);

      // The talk has one page; closing it returns to the base scene and calls back once with a
      // null id.
      screen = Input("click NextButton");
      Assert.DoesNotContain("TutorialScene", screen);
      Assert.Contains("== BaseScene", screen);
      Assert.Equal(1, calls);
      Assert.Null(endedId);
    }

    [Fact]
    public void WithoutItsPoseAPageStillShowsItsMessage() {
      StartGame();
      Input("click Button1");
      // A skin that has no pose.
      SkinManager.PurchaseSkin("marco", "gold");
      SkinManager.EquipSkinForChef("marco", "gold");
      SceneSwitcher.SwitchToConversationScene("marco", "aspFlavorTalk1", null);
      Engine.RunUntilIdle();
      Assert.Contains("Message: Tomatoes are sunshine you can eat.", Host.Program.Screen());
      Input("click NextButton");

      // With no poses fetched at all, the pages go on one a click.
      Game<Wellador.AssetBundleManager>().UnloadAssetBundle(BundleType.CHEF_POSES_BUNDLE, true);
      ChefWars.Game.instance.loadingOverlay.Show();
      // Pushed with the overlay showing; the first page still appears, and the overlay is hidden
      // once it does.
      Wellador.SceneManager.LoadScene("TutorialScene", new Wellador.SceneParameters(new { tutorialId = TutorialId.QUIZ_FIRST_TIME }), null, Wellador.LoadSceneType.PUSH);
      Engine.RunUntilIdle();
      Assert.Contains("Message: Welcome to the quiz list!", Host.Program.Screen());
      Assert.False(ChefWars.Game.instance.loadingOverlay.gameObject.activeSelf);
      Assert.Contains("Message: Sets marked with gems", Input("click NextButton"));
    }

    [Fact]
    public void LiveEventSetShowsFirstOnlyWhileRunningAndUnbought() {
      // Running and not bought: first, though its fame gate (200) is not reached.
      Assert.Equal("Holiday Feast", Names(OpenQuizList()).First());

      LiveOps holiday = LiveOpsManager.GetByType("quiz").Single();
      string endDate = holiday.endDate;
      // With the end date set in the past, the live set leaves the list. The date is restored
      // afterwards so the later steps see the event running.
      holiday.endDate = "2020-06-01";
      Assert.DoesNotContain("Holiday Feast", Names(Input("click AvailableButton")));
      holiday.endDate = endDate;

      // Bought: an ordinary unlocked set, under the fame gate and with no price.
      Player.purchasedQuizSets.Add("holiday_feast");
      string screen = Input("click AvailableButton");
      Assert.DoesNotContain("Holiday Feast", Names(screen));
      Input("call QuizListScene.GainFame");
      // Two gains take fame from 0 to 200 (100 each), which brings the set in among the unlocked
      // ones without its price of 30.
      Input("call QuizListScene.GainFame");
      screen = Input("click AvailableButton");
      Assert.Equal(new[] { "French Pastry", "Breakfast Basics", "Italian Classics", "Holiday Feast", "Chef Secrets" }, Names(screen));
      Assert.DoesNotContain("GemPrice: 30", screen);
    }

    [Fact]
    public void BackKeyAndButtonWaitForFame2OrFirstQuizEnd_AndNotUnderAnOverlay() {
      OpenQuizList();
      // Before FAME2 or the end of the first quiz is finished, neither the back key nor the Back
      // button leaves the list.
      Assert.Contains("== QuizListScene", Input("key Escape"));
      Assert.Contains("== QuizListScene", Input("click BackButton"));

      // Allowed, but a tutorial on top, loading or open, keeps the key.
      Player.finishedTutorials.Add(TutorialId.QUIZ_FIRST_TIME_END);
      Game<TutorialManager>().StartTutorial(TutorialId.FAME2);
      // The key is released so the next "key Escape" counts as a fresh press.
      Engine.ReleaseKey(KeyCode.Escape);
      Engine.RunUntilIdle();
      // The FAME2 tutorial on top keeps the key, and both scenes stay up.
      string screen = Input("key Escape");
      Assert.Contains("== QuizListScene", screen);
      Assert.Contains("== TutorialScene", screen);
      // Two pages close FAME2, which then counts as finished, so the Back button now returns to
      // the base scene.
      Input("click NextButton");
      Input("click NextButton");
      Assert.Contains("== BaseScene", Input("click BackButton"));

      // FAME2 alone is enough.
      Player.finishedTutorials.Remove(TutorialId.QUIZ_FIRST_TIME_END);
      Assert.Contains("== QuizListScene", Input("call SceneSwitcher.SwitchToQuizListScene"));
      // With QUIZ_FIRST_TIME_END removed, the finished FAME2 is enough for the key to go back.
      Assert.Contains("== BaseScene", Input("key Escape"));
    }
  }

}
