/*
 * Tests the game's rule managers against the records the game loads: invention recipe lookup,
 * quest progress and saving, chef skins, the daily login streak, live-op time windows and
 * announcement buttons. The constructor starts each test at the base scene. Scene-opening tests
 * register a Probe under the target scene name and read back the parameters that scene was given.
 * Engine.RunUntilIdle follows each switch or load, so loading has finished before the assertions
 * run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using ChefWars;
using TMPro;
using Wellador;

using Xunit;

namespace Game.Tests {

  // Invention, quests, skins, daily login, live events and announcements.
  public class RulesTests : GameTest {

    /// <summary>
    /// Button1 dismisses the first-start notice, so every test here begins at the base scene with a
    /// saved player.
    /// </summary>
    public RulesTests() {
      StartGame();
      Input("click Button1");
    }

    /// <summary>
    /// Keeps record order, so the assertions check order as well as membership.
    /// </summary>
    static string[] Ids(IEnumerable<Recipe> recipes) {
      return recipes.Select(recipe => recipe.id).ToArray();
    }

    [Fact]
    public void InventionOffersTheRecipesOfTheUnlockedAndSelectedIngredients() {
      // The recipe records load asynchronously; without RunUntilIdle the records below would still
      // be empty.
      ChefWars.Game.instance.LoadRecipeRecord();
      Engine.RunUntilIdle();
      Recipe[] recipes = null;
      // MatchSome runs only when records are present; otherwise recipes stays null.
      ChefWars.Game.instance.recipeJsonRecords.GetAllRecords().MatchSome(list => recipes = list.ToArray());
      // possible asks for at most 10 suggestions for the selected ingredient ids, and exact wraps
      // each id in a SelectedIngredient for the all-ingredients lookup.
      Func<string[], string[]> possible = selected => Ids(InventionManager.GetPossibleRecipes(recipes, selected.ToList(), 10));
      Func<string[], string[]> exact = selected => Ids(InventionManager.GetRecipesWithAllIngredients(recipes,
        selected.Select(id => new SelectedIngredient { ingredient = new Ingredient { id = id } }).ToList()));
      // Suggestions draw on these unlocked ingredients; an id outside this list, such as tomato,
      // yields nothing.
      Player.unlockedIngredients.AddRange(new[] { "flour", "butter", "egg", "cheese", "bread" });

      // With nothing selected, every recipe reachable from the unlocked ingredients comes back, in
      // record order.
      Assert.Equal(new[] { "gougeres", "ensaymada", "omelette" }, possible(new string[0]));
      Assert.Equal(new[] { "gougeres", "omelette" }, possible(new[] { "cheese" }));
      Assert.Empty(possible(new[] { "tomato" }));
      Assert.Equal(1, InventionManager.IngredientCountUnlockedByPlayer(recipes.Last()));

      var egg = new List<string> { "egg" };
      // The same egg search finds three recipes, and countLimit 2 cuts the result to the first
      // two.
      Assert.Equal(2, InventionManager.GetRecipesWithSomeIngredients(recipes, egg, countLimit: 2).Length);
      Assert.Equal(3, InventionManager.GetRecipesWithSomeIngredients(recipes, egg).Length);

      // Only a recipe needing all of egg, butter and flour matches, whatever their order; egg
      // alone completes none.
      Assert.Equal(new[] { "ensaymada" }, exact(new[] { "egg", "butter", "flour" }));
      Assert.Empty(exact(new[] { "egg" }));

      // Once gougeres is unlocked it is no longer suggested, and only omelette is left for cheese.
      Player.unlockedRecipes.Add("gougeres");
      Assert.Equal(new[] { "omelette" }, possible(new[] { "cheese" }));
    }

    [Fact]
    public void QuestsAdvanceByTheirTypeAndConditional_AndAreSavedOnlyWhenTheyDo() {
      // Quest i gets QuestType i and the conditional at index i, so each expected progress value
      // below lines up with the same index.
      string[] conditionals = { null, "pastry", "france", null, "ana", "paris", null, null, null, null };
      Player.ongoingQuests = conditionals.Select((conditional, i) => new OngoingQuest {
        id = "q" + i, questType = (QuestType)i, questConditional = conditional
      }).ToList();
      var quests = Game<QuestManager>();
      quests.HandleInventQuest(new[] {
        new Recipe { type = "pastry", geography = "france" }, new Recipe { type = "main", geography = "france" }, new Recipe()
      });
      quests.HandleTravelQuest(new[] { new PlayerPostcard { id = "paris", sender = "marco" }, new PlayerPostcard { id = "rome", sender = "ana" } });
      quests.HandleQuizQuestionQuest(null);
      quests.HandleQuizSetQuest(null);
      foreach (string category in new[] { "furniture", "skins", "gems" }) {
        quests.HandleStoreQuest(new StoreItem { category = category });
      }
      // Each value counts the calls that fit the quest's type and conditional. For example, q0 has
      // no conditional and counts all three invented recipes, q1 counts only the pastry and q2
      // counts the two French recipes.
      Assert.Equal(new[] { 3, 1, 2, 2, 1, 1, 1, 1, 1, 1 }, Player.ongoingQuests.Select(quest => quest.progress));
      // Advancing quests wrote the player save, which now holds the progress of 3.
      Assert.Contains("\"progress\":3", SaveManager.Load<string>("PLAYER").data);

      // With the save cleared, a gems purchase that advances nothing must not write it again.
      SaveManager.ClearSave("PLAYER");
      quests.HandleStoreQuest(new StoreItem { category = "gems" });
      Assert.False(SaveManager.HasExistingSave<Player>("PLAYER"));

      Assert.True(quests.IsAlreadyOngoing("q2"));
      Assert.Equal(QuestType.INVENT_GEO, QuestManager.ConvertQuestTypeString("invent_geo"));
      // A fame range of 1 to 1 passes, 2 to 2 does not, and a Quest with default fields fails.
      Assert.True(quests.IsWithinFameReq(new OngoingQuest { fameReqMin = 1, fameReqMax = 1 }));
      Assert.False(quests.IsWithinFameReq(new OngoingQuest { fameReqMin = 2, fameReqMax = 2 }));
      Assert.False(quests.IsWithinFameReq(new Quest()));
    }

    [Fact]
    public void SkinsAreEquippedOnlyOnceBought() {
      // The red skin has not been bought, so equipping it leaves the default skeleton and neutral
      // pose ids.
      SkinManager.EquipSkinForChef("ana", "red");
      Assert.Equal("ana_SkeletonData", SkinManager.GetSkeletonDataIdForChef("ana"));
      Assert.Equal("chef_ana_neutral", SkinManager.GetPoseIdForChef("ana"));

      SkinManager.PurchaseSkin("ana", "red");
      // Buying the same skin a second time adds no second entry.
      SkinManager.PurchaseSkin("ana", "red");
      Assert.Single(Player.purchasedChefSkins);
      SkinManager.EquipSkinForChef("ana", "red");
      // Once bought, the ids include the skin name; the pose id joins chef, pose and skin, as in
      // chef_ana_happy_red.
      Assert.Equal("ana_red_SkeletonData", SkinManager.GetSkeletonDataIdForChef("ana"));
      Assert.Equal("chef_ana_happy_red", SkinManager.GetPoseIdForChef("ana", "happy"));

      SkinManager.EquipSkinForChef("ana", "default");
      Assert.Equal("default", SkinManager.GetEquippedSkinForChef("ana"));
    }

    /// <summary>
    /// Local date shifted by the given days, in the yyyy-MM-dd form that login dates are stored in.
    /// Day(-1) is yesterday.
    /// </summary>
    static string Day(int days) {
      return DateTime.Now.AddDays(days).ToString("yyyy-MM-dd");
    }

    // The day that the daily login opens with, after logins the given days ago.
    int DailyLoginDay(params int[] daysAgo) {
      // Replaces the login history, so each call starts from exactly the given days.
      Player.loginDateStrings = daysAgo.Select(days => Day(-days)).ToList();
      DailyLoginManager.ShowDailyLogin(null);
      Engine.RunUntilIdle();
      // The daily login opens as a scene, and it needs RunUntilIdle before it is on top.
      Assert.Equal("DailyLoginScene", Wellador.SceneManager.GetTopmostScene());
      // Unloading lets the next call open the scene afresh. The result is the day number passed to
      // the Probe, so the scene must be registered with Probe.Open first.
      Wellador.SceneManager.UnloadScene("DailyLoginScene");
      return Probe.Get<int>("currentDayNumber");
    }

    [Fact]
    public void DailyLoginOncePerDay_CountsTheStreakAndStartsAgain() {
      Probe.Open("DailyLoginScene");
      // No login recorded yet, so the daily login may show; a login dated today blocks it.
      Assert.True(DailyLoginManager.CanShowDailyLogin());
      Player.loginDateStrings.Add(Day(0));
      Assert.False(DailyLoginManager.CanShowDailyLogin());
      var debugConfig = ChefWars.Game.instance.gameObject.AddComponent<DebugConfig>();
      // A day offset of 1 makes today's login count as yesterday's, so it may show again, as day 2
      // of a streak.
      debugConfig.dayOffset = 1;
      Assert.True(DailyLoginManager.CanShowDailyLogin());
      Assert.Equal(2, DailyLoginDay(0));
      debugConfig.dayOffset = 0;

      Assert.Equal(1, DailyLoginDay());
      // Logins two days and one day ago make an unbroken run, so today is day 3.
      Assert.Equal(3, DailyLoginDay(2, 1));
      // No login yesterday breaks the run, and the count restarts at 1.
      Assert.Equal(1, DailyLoginDay(3, 2));
      // After a full run of seven consecutive days the count starts again at 1.
      Assert.Equal(1, DailyLoginDay(7, 6, 5, 4, 3, 2, 1));
    }

    [Fact]
    public void LiveOpsByTypeAndActiveWindow() {
      // Announcements come back in record order.
      Assert.Equal(new[] { "kitchen_news", "gem_sale" }, LiveOpsManager.GetByType("announcement").Select(op => op.id));
      Assert.True(LiveOpsManager.IsNowActive(LiveOpsManager.GetByType("quiz").Single()));
      // An op that ended yesterday is over, and one starting tomorrow has not begun; a missing end
      // or start date leaves that side open.
      Assert.False(LiveOpsManager.IsNowActive(new LiveOps { startDate = "2020-01-01", endDate = Day(-1) }));
      Assert.False(LiveOpsManager.IsNowActive(new LiveOps { startDate = Day(1) }));
      Assert.True(LiveOpsManager.IsNowActive(new LiveOps { startDate = Day(-1) }));
      Assert.True(LiveOpsManager.IsNowActive(new LiveOps { endDate = Day(1) }));
    }

    /// <summary>
    /// The announcements screen captured after Setup and before the click, for assertions about
    /// what the entry showed.
    /// </summary>
    string _shown;

    /// <summary>
    /// A text label parented under the given object, so the screen dump lists it inside that entry.
    /// </summary>
    static TMP_Text Label(string name, GameObject parent) {
      var label = new GameObject(name).AddComponent<TextMeshProUGUI>();
      label.transform.SetParent(parent.transform);
      return label;
    }

    // Opens the announcements with one entry for the live op and clicks it.
    string ClickAnnouncement(LiveOps liveOp) {
      // The registered scene holds one entry named Announcement, so the click below targets it by
      // name; Image and Button make the entry clickable.
      Engine.RegisterScene("AnnouncementsScene", () => {
        var entry = new GameObject("Announcement");
        entry.AddComponent<Image>();
        entry.AddComponent<Button>();
        var button = entry.AddComponent<AnnouncementButton>();
        button.titleLabel = Label("Title", entry);
        button.descriptionLabel = Label("Description", entry);
      });
      Input("call SceneSwitcher.SwitchToAnnouncementsScene");
      // Fills the only button with the live op and a sprite named banner, which the screen shows
      // as [banner].
      Host.Program.Active<AnnouncementButton>().Single().Setup(liveOp, new Sprite { name = "banner" });
      _shown = Host.Program.Screen();
      string screen = Input("click Announcement");
      // Clicking an entry always closes the announcements scene, whatever the click opens.
      Assert.DoesNotContain("AnnouncementsScene", screen);
      return screen;
    }

    [Fact]
    public void AnnouncementOpensItsQuizListStoreOrLinkAndCloses() {
      Probe.Open("ItemStoreScene");
      LiveOps[] announcements = LiveOpsManager.GetByType("announcement");
      ClickAnnouncement(announcements[1]);
      // The second announcement is the gem sale, and clicking it opens the store on the gems
      // category.
      Assert.Contains("Announcement: [banner]\n  Title: Gem Sale\n  Description: Gems are on sale in the store!", _shown);
      Assert.Equal(StoreCategory.GEMS, Probe.Get<StoreCategory>("storeCategory"));
      // Both theme and ROOMS open the rooms category.
      foreach (string category in new[] { "theme", "ROOMS" }) {
        ClickAnnouncement(new LiveOps { storeCategory = category });
        Assert.Equal(StoreCategory.ROOMS, Probe.Get<StoreCategory>("storeCategory"));
      }

      // The link is seen only as an OpenURL line on the console, so output is captured for that
      // click and then restored.
      TextWriter output = Console.Out, log = new StringWriter();
      Console.SetOut(log);
      ClickAnnouncement(announcements[0]);
      Console.SetOut(output);
      Assert.Contains("OpenURL: https://example.com/news", log.ToString());

      // With the quiz tutorial finished, the quiz announcement opens the quiz list.
      Player.finishedTutorials.Add(TutorialId.QUIZ_FIRST_TIME);
      Assert.Contains("== QuizListScene", ClickAnnouncement(LiveOpsManager.GetByType("quiz")[0]));
    }
  }

}
