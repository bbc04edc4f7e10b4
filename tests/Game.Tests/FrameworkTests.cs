/*
 * Exercises the game's framework services: asset bundles and their cache, JSON records,
 * localization, social sign-in, touch gestures, music and sound effects, low-memory handling,
 * small UI controls and Game's cheat and save calls. Promises are turned into plain values or
 * thrown errors by Settle, which runs engine frames until nothing is pending, while Step runs an
 * exact number of frames for timing checks. Most facts first call StartGame and then read the
 * game's components through Game<T>; the input, help-overlay and clear-button facts build bare
 * GameObjects instead. The base class restores every static before each fact, so no state leaks
 * between them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using RSG;
using SafetyNet;

using TMPro;

using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

using ChefWars;
using Wellador;

using Xunit;

namespace Game.Tests {

  // Assets, records, sign-in, input, sound, memory, small controls, options and Game's calls.
  public class FrameworkTests : GameTest {

    /// <summary>
    /// Bundle names used as keys. PRE_SETUP holds the JSON record files and the
    /// localized_strings.json that is also read straight from streaming assets below.
    /// </summary>
    const string TRINKETS = "trinkets_bundle";
    const string PRE_SETUP = "pre_setup_bundle";

    /// <summary>
    /// Looked up on each access, so after Restart it returns the new game's manager rather than a
    /// stale one.
    /// </summary>
    AssetBundleManager Assets {
      get { return Game<AssetBundleManager>(); }
    }

    [Fact]
    public void BundleLoadsOnce_AssetsComeInOrderThenFromCache() {
      StartGame();
      // The second load must return the very same bundle object, which shows that a loaded bundle
      // is kept and reused.
      AssetBundle bundle = Settle(Assets.LoadAssetBundle(TRINKETS));
      Assert.Same(bundle, Settle(Assets.LoadAssetBundle(TRINKETS)));
      // Settle rethrows the rejection, so an unknown bundle name surfaces as an exception.
      Assert.ThrowsAny<Exception>(() => Settle(Assets.LoadAssetBundle("nothing")));

      // Names keep their request positions in the result array, so the caller can index it by the
      // order it asked in.
      Sprite[] sprites = Settle(Assets.FetchAssets<Sprite>(TRINKETS, new[] { "sylvie_teapot", "nothing", "ana_whisk" }, true));
      // A name in no bundle keeps its place, as null.
      Assert.Equal(new[] { "sylvie_teapot", null, "ana_whisk" }, sprites.Select(s => s == null ? null : s.name));
      // A hit resolves at once.
      Sprite hit = null;
      // No frames run between the call and the assert, so the cached sprite must be delivered
      // synchronously and be the same object fetched above.
      Assets.FetchAsset<Sprite>(TRINKETS, "ana_whisk").Then(sprite => { hit = sprite; });
      Assert.Same(sprites[2], hit);
    }

    [Fact]
    public void FetchFindingNothingRejectsOrGivesNull() {
      StartGame();
      // Fetching does not load the bundle by itself: asking before LoadAssetBundle rejects.
      Assert.ThrowsAny<Exception>(() => Settle(Assets.FetchAssets<Sprite>(TRINKETS, new[] { "ana_whisk" }, true)));
      Settle(Assets.LoadAssetBundle(TRINKETS));
      Assert.ThrowsAny<Exception>(() => Settle(Assets.FetchAsset<Sprite>(TRINKETS, "nothing")));
      // A name that exists but not as the requested type gives null when the fourth argument is
      // false; left at its default (next line) the fetch rejects.
      Assert.Equal(new TextAsset[] { null }, Settle(Assets.FetchAssets<TextAsset>(TRINKETS, new[] { "ana_whisk" }, true, false)));
      Assert.ThrowsAny<Exception>(() => Settle(Assets.FetchAssets<TextAsset>(TRINKETS, new[] { "ana_whisk" }, true)));
    }

    [Fact]
    public void UnloadWithOrWithoutObjects_AndAll() {
      StartGame();
      Settle(Assets.LoadAssetBundle(TRINKETS));
      Sprite whisk = Settle(Assets.FetchAsset<Sprite>(TRINKETS, "ana_whisk", true));
      // With true, loaded objects are destroyed. The name leaves cachedAssetList, and the held
      // sprite then compares equal to null under Unity's destroyed-object equality.
      Assets.UnloadAssetBundle(TRINKETS, true);
      Assert.False(Assets.HasLoadedAssetBundle(TRINKETS));
      Assert.DoesNotContain("ana_whisk", Assets.cachedAssetList);
      Assert.True(whisk == null);

      Settle(Assets.LoadAssetBundle(TRINKETS));
      whisk = Settle(Assets.FetchAsset<Sprite>(TRINKETS, "ana_whisk", true));
      // With false, the sprite already fetched stays alive and its cache entry remains.
      Assets.UnloadAssetBundle(TRINKETS, false);
      Assert.Contains("ana_whisk", Assets.cachedAssetList);
      Assert.True(whisk != null);

      // What the unloading destroyed is fetched anew, not from the cache.
      Settle(Assets.LoadAssetBundle(TRINKETS));
      Settle(Assets.FetchAsset<Sprite>(TRINKETS, "sylvie_teapot", true));
      Assets.UnloadAllAssetBundles();
      // UnloadAllAssetBundles also drops PRE_SETUP, which the started game had loaded.
      Assert.False(Assets.HasLoadedAssetBundle(PRE_SETUP));
      Settle(Assets.LoadAssetBundle(TRINKETS));
      Assert.True(Settle(Assets.FetchAsset<Sprite>(TRINKETS, "sylvie_teapot", true)) != null);

      // A name with capitals leaves the cache with its bundle.
      string folder = Directory.CreateDirectory(Path.Combine(saveFolder, "capitals_bundle")).FullName;
      // An empty file under a folder in the save area becomes the bundle's only asset. The bundle
      // is loaded by the folder's full path but fetched and unloaded under the folder's name
      // alone.
      File.WriteAllBytes(Path.Combine(folder, "Big_Spoon.png"), new byte[0]);
      Settle(Assets.LoadAssetBundle(folder));
      Settle(Assets.FetchAsset<Sprite>("capitals_bundle", "Big_Spoon", true));
      Assets.UnloadAssetBundle("capitals_bundle", true);
      Assert.DoesNotContain("Big_Spoon", Assets.cachedAssetList);
    }

    [Fact]
    public void RecordsLoadAllOrById_ComeBackByIdIdsOrAll_FileIsKept() {
      StartGame();
      var trinkets = new JsonRecord<Trinket>();
      // The trinkets file holds six records; every one is loaded.
      Settle(trinkets.LoadAllRecordsFromFile(PRE_SETUP, "trinkets", Assets));
      Assert.Equal(6, Some(trinkets.GetAllRecords()).Count);
      // At this point the description holds the localization key, not translated text.
      Assert.Equal("TRINKET_ANA_WHISK_DESC", Some(trinkets.GetRecordById("ana_whisk")).description);

      var chefs = new JsonRecord<Chef>();
      // An id absent from the file ("nobody") is skipped without rejecting; the loaded keys follow
      // the requested order.
      Settle(chefs.LoadRecordsFromFile(new[] { "marco", "sylvie", "nobody" }, PRE_SETUP, "chefs", Assets));
      Assert.Equal(new[] { "marco", "sylvie" }, chefs.GetLoadedRecordKeys());
      // Found records come back in the order asked; "ana", which was never loaded, is skipped.
      // When nothing matches, None is returned instead of an empty list.
      Assert.Equal(new[] { "sylvie", "marco" }, Some(chefs.GetRecordsByIds(new[] { "sylvie", "ana", "marco" })).Select(c => c.id));
      Assert.True(IsNone(chefs.GetRecordsByIds(new[] { "ana" })));
      // A file name not in the bundle rejects the load.
      Assert.ThrowsAny<Exception>(() => Settle(chefs.LoadAllRecordsFromFile(PRE_SETUP, "nothing", Assets)));

      // The parsed file is kept: no fetch, no bundle needed.
      chefs.Dispose();
      // Dispose empties the loaded records.
      Assert.True(IsNone(chefs.GetRecordById("marco")));
      Assets.UnloadAssetBundle(PRE_SETUP, true);
      // The promise is not settled, yet the count is already 3. The load therefore completes
      // synchronously from the kept parse, even with its bundle unloaded.
      chefs.LoadAllRecordsFromFile(PRE_SETUP, "chefs", Assets);
      Assert.Equal(3, chefs.GetRecordsCount());

      // Loads of one file that overlap both succeed.
      Settle(Assets.LoadAssetBundle(PRE_SETUP));
      var albums = new JsonRecord<Album>();
      var allAlbums = new JsonRecord<Album>();
      // All four loads start before any frame runs: two by id into one store, and two full loads
      // of the same file into another.
      IPromise[] loads = {
        albums.LoadRecordFromFile("ana", PRE_SETUP, "album", Assets),
        albums.LoadRecordFromFile("marco", PRE_SETUP, "album", Assets),
        allAlbums.LoadAllRecordsFromFile(PRE_SETUP, "album", Assets),
        allAlbums.LoadAllRecordsFromFile(PRE_SETUP, "album", Assets)
      };
      foreach (IPromise load in loads) {
        Settle(load);
      }
      // Loads by id into one store add to it rather than replacing each other.
      Assert.Equal(new[] { "ana", "marco" }, albums.GetLoadedRecordKeys());
      // The repeated full load does not duplicate records: the count stays at 3.
      Assert.Equal(3, allAlbums.GetRecordsCount());
    }

    [Fact]
    public void LocalizingTakesFirstLanguageWithText_ElseEmpty() {
      // Parsed directly from streaming assets, so no game needs to be started for this fact.
      var strings = SimpleJSON.JSON.Parse(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, PRE_SETUP, "localized_strings.json")));
      var teapot = new Trinket { image = "sylvie_teapot", description = "TRINKET_SYLVIE_TEAPOT_DESC" };
      // "nothing" is not a field and is skipped, and "image" has no entry, so it keeps its value.
      // Languages are tried in order: with no "fr" text, "zhCN" supplies the description. A class
      // instance is changed in place and returned.
      Assert.Same(teapot, JsonUtils.ReplaceWithLocalizedStrings(teapot, new[] { "nothing", "image", "description" }, strings, new[] { "fr", "zhCN", "en" }));
      Assert.Equal("sylvie_teapot", teapot.image);
      Assert.Equal("西尔维的茶壶，总是温热的。", teapot.description);

      var whisk = new Trinket { description = "TRINKET_ANA_WHISK_DESC" };
      // The whisk key has no "fr" text and "fr" is the only language given, so the field becomes
      // empty rather than keeping its key.
      Assert.Equal(string.Empty, JsonUtils.ReplaceWithLocalizedStrings(whisk, new[] { "description" }, strings, "fr").description);

      // A struct keeps its fields past a field that can't be localized.
      var label = new Label { text = "TRINKET_ANA_WHISK_DESC", id = "whisk" };
      // The result must be assigned back, because a struct is passed and returned by value.
      label = JsonUtils.ReplaceWithLocalizedStrings(label, new[] { "text", "id" }, strings, "en");
      Assert.Equal("Ana's favourite whisk, bent from years of meringue.", label.text);
      Assert.Equal("whisk", label.id);
    }

    [Fact]
    public void SignInMarksPlayer_LogoutSignsOut() {
      StartGame();
      // The started game installs the Google Play Games platform as Social.Active.
      Assert.IsType<GooglePlayGames.PlayGamesPlatform>(Social.Active);
      // Signing out first lets the Authenticate call below do a real sign-in.
      SocialManager.Logout();
      Assert.False(SocialManager.IsLoggedIn());

      // Cleared so the assert below can show that a successful sign-in sets it.
      Player.gameOptions.hasLoggedInSocialBefore = false;
      var results = new List<bool>();
      SocialManager.Authenticate(results.Add);
      // 310 frames run past the sign-in timeout traced in the next fact, so the single true also
      // shows that no timeout false follows a success.
      Step(310);
      Assert.Equal(new[] { true }, results);
      Assert.True(Player.gameOptions.hasLoggedInSocialBefore);
      Assert.True(SocialManager.IsLoggedIn());
    }

    [Fact]
    public void UnansweredSignInTimesOut_NoUserGivesFalse() {
      StartGame();
      var results = new List<bool>();
      // Silent is its own local user, so Authenticate reaches it, but the callback is only stored
      // and never answered.
      var silent = new Silent();
      silent.localUser = silent;
      Social.Active = silent;
      SocialManager.Authenticate(results.Add);
      // 295 frames pass with no result, and 10 more bring the timeout's false, so the timeout
      // falls between frame 295 and frame 305.
      Step(295);
      Assert.Empty(results);
      Step(10);
      Assert.Equal(new[] { false }, results);
      // A late answer isn't reported again.
      silent.answer(true);
      Assert.Equal(new[] { false }, results);

      // A fresh Silent has no localUser, and false is reported at once without running any frame.
      Social.Active = new Silent();
      SocialManager.Authenticate(results.Add);
      Assert.Equal(new[] { false, false }, results);
      SocialManager.VerifyLoggedUser();
      // With no local user, VerifyLoggedUser writes this error line to DebugOverlay.
      Assert.Equal("ERROR: SocialManager: There is no localUser yet!", DebugOverlay.lines.Last());
    }

    [Fact]
    public void GestureRunsFromFirstPressToFirstRelease() {
      // No StartGame is needed: a bare InputManager reads the engine's touches on its own.
      var input = new GameObject("Input").AddComponent<InputManager>();
      var events = new List<string>();
      input.onFirstTouchPressed += () => events.Add("+");
      input.onRemainingTouchReleased += () => events.Add("-");

      // An Ended touch with no gesture open fires nothing.
      Touches(Touch(TouchPhase.Ended, 9, 9));
      Touches(Touch(TouchPhase.Began, 0, 0));
      // A second finger beginning while the first is down does not start a new gesture.
      Touches(Touch(TouchPhase.Stationary, 0, 0), Touch(TouchPhase.Began, 50, 50));
      // The first release ends the gesture even though the second finger is still held.
      Touches(Touch(TouchPhase.Ended, 3, 4), Touch(TouchPhase.Stationary, 50, 50));
      Assert.Equal(new[] { "+", "-" }, events);
      // The distance is measured from the first press at (0,0) to the release at (3,4): √(3²+4²) =
      // 5.
      Assert.Equal(5f, input.distanceOfLastTouch, 3);
      // The press came in the first of these three frames and the release in the third, so the
      // gesture spans two frame times.
      Assert.Equal(2 * Engine.frameTime, input.durationOfLastTouch, 3);
      // A press and a release in the same frame open and close a gesture at once, adding "+" and
      // "-".
      Touches(Touch(TouchPhase.Began, 0, 0), Touch(TouchPhase.Ended, 6, 8));
      Assert.Equal(4, events.Count);
      // A touch the system cancels ends the gesture too.
      Touches(Touch(TouchPhase.Began, 0, 0));
      Touches(Touch(TouchPhase.Canceled, 0, 0));
      Assert.Equal(6, events.Count);
    }

    [Fact]
    public void BaseSceneLoadsPlaylist_PlaysClipAfterClip_SoundComesByName() {
      StartGame();
      var bgm = Game<BGMManager>();
      // All three playlist entries must also appear in bgmList.
      Assert.Equal(3, bgm.playlist.Intersect(bgm.bgmList).Count());
      // Before the cloud notice is dismissed, loading the audio clips rejects.
      Assert.ThrowsAny<Exception>(() => Settle(bgm.LoadAudioClips()));

      // Button1 dismisses the first popup and brings up the base scene, which starts the playlist.
      Input("click Button1");
      // The first clip plays even though the BGM bundle is not reported as loaded.
      Assert.False(Assets.HasLoadedAssetBundle(BundleType.AUDIO_BGM_BUNDLE));
      Assert.Equal(bgm.playlist[0], Game<AudioSource>().clip.name);
      // A clip lasts 0.25 s; after the last comes the first.
      foreach (int next in new[] { 1, 2, 0 }) {
        Step(8);
        Assert.Equal(bgm.playlist[next], bgm.currentlyPlaying);
        Assert.True(Game<AudioSource>().isPlaying);
      }
      // Past the notice, the same load now settles without error.
      Settle(bgm.LoadAudioClips());

      Assert.Equal(SfxList.BUTTON_CLOSE, Game<SfxManager>().GetPreloadedSfx(SfxList.BUTTON_CLOSE).name);
      // An unknown sound name gives null rather than throwing.
      Assert.Null(Game<SfxManager>().GetPreloadedSfx("nothing"));
    }

    [Fact]
    public void LowMemoryWaitsForBaseScene_ThenUnloads() {
      StartGame();
      Settle(Assets.LoadAssetBundle(BundleType.CHEF_POSES_BUNDLE));
      // Before the base scene is reached, a low-memory warning leaves the pose bundle loaded.
      LowMemoryKeepsPoses(true);

      Input("click Button1");
      LowMemoryKeepsPoses(false);
      // Once the base scene is up, the warning unloads the poses and records that it has run.
      Assert.True(Game<LowMemoryManager>().hasTriggeredOnce);
      Game<LowMemoryManager>().DebugLoadedBundles();
      // Each loaded bundle's name is followed by "; ", and all of them are joined into one overlay
      // line.
      Assert.Equal(string.Concat(Assets.loadedAssetBundles.Select(b => b.name + "; ")), DebugOverlay.lines.Last());
    }

    [Fact]
    public void LowMemoryKeepsPosesUnderTutorialPopupOrOverlay() {
      StartGame();
      Input("click Button1");
      Settle(Assets.LoadAssetBundle(BundleType.CHEF_POSES_BUNDLE));
      // A visible loading overlay is enough to keep the poses.
      ChefWars.Game.instance.loadingOverlay.Show();
      LowMemoryKeepsPoses(true);
      ChefWars.Game.instance.loadingOverlay.Hide();
      // The scene switch is asynchronous, so frames are run before the warning is raised over the
      // open tutorial.
      SceneSwitcher.SwitchToTutorialScene(TutorialId.QUIZ_FIRST_TIME, null);
      Engine.RunUntilIdle();
      LowMemoryKeepsPoses(true);
      // The popup is shown on top of the still-open tutorial, and the poses still survive the
      // warning.
      NotificationScene.CreateAndShow("T", "M", "OK", isQueued: false);
      Engine.RunUntilIdle();
      LowMemoryKeepsPoses(true);
    }

    [Fact]
    public void HelpOverlayShowsFrameAfterClick_ReleaseHides() {
      var button = new GameObject("Help").AddComponent<Button>();
      var overlay = new GameObject("Overlay");
      button.gameObject.AddComponent<HelpOverlayButton>().overlayElements = new[] { overlay.transform };
      // New GameObjects start active, so the overlay reading false after one frame shows the
      // component hides its elements at start.
      Engine.Step();
      Assert.False(overlay.activeSelf);

      // The click's own release doesn't hide it.
      button.onClick.Invoke();
      Engine.ReleaseMouse(0);
      // The release that completes the click is ignored: the overlay is still shown two frames
      // later.
      Step(2);
      Assert.True(overlay.activeSelf);
      // The next release after that hides it within one frame.
      Engine.ReleaseMouse(0);
      Engine.Step();
      Assert.False(overlay.activeSelf);
    }

    [Fact]
    public void ClearButtonGreysOutThenRestores() {
      var button = new GameObject("Clear").AddComponent<Button>();
      var image = button.gameObject.AddComponent<Image>();
      var clear = button.gameObject.AddComponent<ClearButton>();
      image.color = Color.white;
      clear.Disable();
      // Disabling twice does not compound the effect. White (1,1,1,1) becomes (.5,.5,.5,.5), not
      // (.25,.25,.25,.25).
      clear.Disable();
      Assert.False(button.interactable);
      Assert.Equal(new Color(.5f, .5f, .5f, .5f), image.color);
      // Enable brings back the colour that was held before Disable.
      clear.Enable();
      Assert.True(button.interactable);
      Assert.Equal(Color.white, image.color);
    }

    [Fact]
    public void RecipeCheatUnlocksAllAndSaves_ClearSavesDeletesSaves() {
      StartGame();
      Input("click Button1");
      // Already unlocked before the cheat, omelette stays first and is not added a second time.
      Player.unlockedRecipes.Add("omelette");
      ChefWars.Game.instance.CheatAddAllRecipes();
      string[] all = { "omelette", "gougeres", "ensaymada", "bruschetta", "tomato_rice" };
      Assert.Equal(all, Player.unlockedRecipes);
      // Restart keeps the save folder, so the restarted game loads the full list from the player's
      // save.
      Restart();
      StartGame();
      Assert.Equal(all, Player.unlockedRecipes);

      // An extra save file gives ClearSaves more than the player file to delete.
      SaveManager.Save("QUIZZES", string.Empty);
      ChefWars.Game.instance.ClearSaves();
      Assert.Empty(Directory.GetFiles(saveFolder));
    }

    [Fact]
    public void LoadingTextIsLocalized_SecondGameIsOff() {
      StartGame();
      Input("click Button1");
      var first = ChefWars.Game.instance;
      // After a language change, rebuilding the overlay picks up the label's text in that
      // language.
      Game<LocalizationManager>().ChangeCurrentLanguage("zhCN");
      first.SetupLoadingOverlay();
      Engine.RunUntilIdle();
      Assert.Equal("加载中……", first.loadingOverlay.label.text);

      // Switching to MainScene again must not produce a second live Game or a second MainScene;
      // the first Game stays the only active one.
      SceneSwitcher.SwitchToMainScene();
      Engine.Step();
      Assert.Single(Host.Program.Active<MainScene>());
      Assert.Same(first, Host.Program.Active<ChefWars.Game>().Single());
    }


    void LowMemoryKeepsPoses(bool kept) {
      // Raises the engine's low-memory warning and checks whether the pose bundle survived it.
      Engine.RaiseLowMemory();
      Assert.Equal(kept, Assets.HasLoadedAssetBundle(BundleType.CHEF_POSES_BUNDLE));
    }

    // Runs frames until settled; a rejection is thrown.
    static T Settle<T>(IPromise<T> promise) {
      T value = default(T);
      promise.Then(result => { value = result; });
      Settle(promise.Catch(exception => { throw exception; }));
      return value;
    }

    /// <summary>
    /// The Catch is registered before any frame runs, so a rejection in any frame is captured and
    /// rethrown after the engine goes idle.
    /// </summary>
    static void Settle(IPromise promise) {
      Exception error = null;
      promise.Catch(exception => { error = exception; });
      Engine.RunUntilIdle();
      if (error != null) {
        throw error;
      }
    }

    static void Step(int frames) {
      for (int i = 0; i < frames; i++) {
        Engine.Step();
      }
    }

    /// <summary>
    /// Unwraps an Option, failing the fact with "None" when it holds no value.
    /// </summary>
    static T Some<T>(Option<T> option) {
      T value = default(T);
      option.Match(some => { value = some; }, () => Assert.Fail("None"));
      return value;
    }

    /// <summary>
    /// True unless the Option holds a value.
    /// </summary>
    static bool IsNone<T>(Option<T> option) {
      bool isNone = true;
      option.MatchSome(some => { isNone = false; });
      return isNone;
    }

    /// <summary>
    /// Only phase and position are set; the other touch fields keep their defaults.
    /// </summary>
    static Touch Touch(TouchPhase phase, float x, float y) {
      return new Touch { phase = phase, position = new Vector2(x, y) };
    }

    /// <summary>
    /// Each call sets the touches for exactly one frame and runs that frame.
    /// </summary>
    static void Touches(params Touch[] touches) {
      Engine.SetTouches(touches);
      Engine.Step();
    }

    // A platform whose user, if any, answers a sign-in only when the test does.
    class Silent : ISocialPlatform, ILocalUser {
      public ILocalUser localUser { get; set; }
      public bool authenticated { get; set; }
      public string userName { get; set; }
      public string id { get; set; }
      public bool underage { get; set; }
      /// <summary>
      /// Holds the sign-in callback so the fact can answer late, after the timeout.
      /// </summary>
      public Action<bool> answer;
      public void Authenticate(Action<bool> callback) { answer = callback; }
    }

    /// <summary>
    /// A value type, so the localizer's struct path is covered.
    /// </summary>
    struct Label {
      public string text;
      public string id;
    }
  }

}
