/*
 * Drives the options screen and the popups through the host's text input, reading the host's
 * screen dump for labels and checking engine and save state. OpenOptions starts the game,
 * dismisses the first popup with Button1 and opens options by a call. Restart between steps keeps
 * the save folder, which shows that sound, language and sign-in choices persist. The facts cover
 * the sound toggle, language change, connect button, clear saves, and popup layout and queuing.
 */
using System.Linq;

using UnityEngine;

using ChefWars;
using Wellador;

using Xunit;

namespace Game.Tests {

  // The options screen (OptionsScene) and the popups (NotificationScene).
  public class OptionsTests : GameTest {

    // A new player, past the cloud notice, with the options screen open.
    string OpenOptions() {
      StartGame();
      Input("click Button1");
      // The screen dump after the last input is returned, so callers can check its labels
      // directly.
      return Input("call SceneSwitcher.SwitchToOptionsScene");
    }

    [Fact]
    public void SoundButtonTurnsTheSoundOffAndOnAndSavesIt_CloseUnloads() {
      string screen = OpenOptions();
      Assert.Contains("== OptionsScene", screen);
      // The build version is shown with the "v." prefix and the application's version.
      Assert.Contains("BuildVersion: v." + Application.version, screen);
      Assert.Contains("Label: ON", screen);

      screen = Input("click SoundButton");
      Assert.Contains("Label: OFF", screen);
      // Sound off is applied by setting the global listener volume to 0.
      Assert.Equal(0f, AudioListener.volume);

      // The choice is in the save: the next start is silent.
      Restart();
      StartGame();
      Assert.False(Player.gameOptions.isSoundOn);
      Assert.Equal(0f, AudioListener.volume);

      Input("call SceneSwitcher.SwitchToOptionsScene");
      screen = Input("click SoundButton");
      Assert.Contains("Label: ON", screen);
      Assert.Equal(1f, AudioListener.volume);

      // Without a language change close only unloads the screen.
      BaseScene baseScene = Host.Program.Active<BaseScene>().Single();
      screen = Input("click CloseButton");
      Assert.DoesNotContain("OptionsScene", screen);
      Assert.Same(baseScene, Host.Program.Active<BaseScene>().Single());
    }

    [Fact]
    public void LocalizedPopupShowsTwoButtonsIconAndEffects_ACallbackRunsAndTheOtherCloses() {
      StartGame();
      Input("click Button1");
      bool called = false;
      // The first four strings are keys for the title, message and two button labels. The second
      // variables entry fills the message's placeholder, and the action belongs to the first
      // button.
      NotificationScene.LocalizeThenCreateAndShow(
        new string[] { "UI_CLOUD_NOTICE_HEADER", "UI_CLOUD_NOTICE_MESSAGE_ANDROID", "UI_OK", "UI_LOADING" },
        new LocalizationVariables[] { null, new LocalizationVariables("the Cloud") },
        () => { called = true; },
        null,
        Resources.Load<Sprite>("Images/gpg_logo"),
        null,
        true,
        true
      );
      // Frames are run so the popup scene finishes loading before the screen is read.
      Engine.RunUntilIdle();

      string screen = Host.Program.Screen();
      Assert.Contains("Title: Cloud Save", screen);
      Assert.Contains("Message: Sign in to the Cloud to keep your progress safe in the cloud.", screen);
      Assert.Contains("Label: OK", screen);
      Assert.Contains("Label: Loading...", screen);
      Assert.Contains("Icon: [gpg_logo]", screen);
      Assert.Contains("Sunburst: (sunburst)", screen);
      Assert.Contains("Confetti: (confetti)", screen);

      // The first button runs its callback instead of closing; the second closes.
      screen = Input("click Button1");
      Assert.True(called);
      Assert.Contains("== NotificationScene", screen);
      screen = Input("click Button2");
      Assert.DoesNotContain("NotificationScene", screen);
    }

    [Fact]
    public void QueuedPopupWaitsUntilTheOneShowingIsClosed() {
      StartGame();
      Input("click Button1");
      // Neither call sets isQueued, and only the first popup appears, so the second waits in a
      // queue.
      NotificationScene.CreateAndShow("First", "One", "OK");
      NotificationScene.CreateAndShow("Second", "Two", "Fine");
      Engine.RunUntilIdle();

      string screen = Host.Program.Screen();
      Assert.Contains("Title: First", screen);
      Assert.DoesNotContain("Second", screen);
      // No second label, no icon: the second button and the icon's frame are hidden.
      Assert.DoesNotContain("Button2", string.Join(" ", Host.Program.Active<UnityEngine.UI.Button>().Select(b => b.name)));
      Assert.DoesNotContain("Icon", string.Join(" ", Host.Program.Active<UnityEngine.UI.Image>().Select(i => i.name)));

      // Closing the first popup brings in the queued one in its place.
      screen = Input("click Button1");
      Assert.Contains("Title: Second", screen);
      Assert.DoesNotContain("First", screen);

      screen = Input("click Button1");
      // With the queue empty, closing leaves no popup behind.
      Assert.DoesNotContain("NotificationScene", screen);
    }

    [Fact]
    public void LanguageChangeIsSavedAndCloseReloadsTheRecordsInItThenGoesToTheBaseScene() {
      string screen = OpenOptions();
      LocalizableDropdown dropdown = Host.Program.Active<LocalizableDropdown>().Single();
      Assert.Contains("Language: English", screen);
      // The dropdown lists languages by their native names, English first.
      Assert.Equal(new string[] { "English", "简体中文" }, dropdown.items.Select(item => item.text));

      // Index 1 picks the second item, which switches both the language code and the font.
      screen = Input("call LocalizableDropdown.Select 1");
      LocalizationManager localizationManager = Game<LocalizationManager>();
      Assert.Equal("zhCN", localizationManager.currentLanguage);
      Assert.Equal("NotoSansSC SDF", localizationManager.currentFont);

      // After a language change, Close does more than unload: it reloads the records in the new
      // language and returns to the base scene.
      screen = Input("click CloseButton");
      Assert.DoesNotContain("OptionsScene", screen);
      Assert.Contains("== BaseScene", screen);
      ChefWars.Game game = ChefWars.Game.instance;
      string store = null, postcard = null;
      // MatchSome leaves the name null when the record is missing, so the asserts below also catch
      // an absent record.
      game.storeRecords.GetRecordById("gems_10").MatchSome(r => store = r.name);
      game.postcardJsonRecords.GetRecordById("paris").MatchSome(r => postcard = r.name);
      Assert.Equal("一把宝石", store);
      Assert.Equal("埃菲尔铁塔", postcard);
      Assert.StartsWith("欢迎", Game<TutorialManager>().GenerateTutorialPages("QUIZ_FIRST_TIME")[0].messageText);

      // The language survives Restart, so it was written to the save.
      Restart();
      StartGame();
      Assert.Equal("zhCN", Game<LocalizationManager>().currentLanguage);
    }

    [Fact]
    public void ConnectButtonSignsOutThenInOneClickAtATime() {
      string screen = OpenOptions();
      Assert.Contains("Label: LOG OUT", screen);
      // While signed in, the last cloud save date is shown and the connection warning is not.
      Assert.Contains("LastCloudSaved: Last saved: " + CloudSaveManager.lastCloudSaveDate, screen);
      Assert.DoesNotContain("CloudConnection:", screen);

      // Each click toggles sign-in once; this one signs out and shows the not-connected line in
      // place of the date.
      screen = Input("click ConnectButton");
      Assert.False(SocialManager.IsLoggedIn());
      Assert.Contains("Label: CONNECT", screen);
      Assert.Contains("CloudConnection: Not connected to Google Play Games.", screen);
      Assert.DoesNotContain("LastCloudSaved", screen);

      screen = Input("click ConnectButton");
      Assert.True(SocialManager.IsLoggedIn());
      Assert.Contains("Label: LOG OUT", screen);
      Assert.Contains("LastCloudSaved: Last saved:", screen);

      screen = Input("click ConnectButton");
      Assert.False(SocialManager.IsLoggedIn());
      Assert.Contains("Label: CONNECT", screen);
    }

    [Fact]
    public void ClearSavesClearsLocalAndCloudSavesAndPlayerPrefsThenQuits() {
      OpenOptions();
      PlayerPrefs.SetString("key", "value");
      SaveFile<string> cloud = null;
      // The callback has run by the next line, so this load reports synchronously; before
      // clearing, a cloud player save exists.
      CloudSaveManagerAndroid.LoadGameData<string>("PLAYER", f => cloud = f);
      Assert.NotNull(cloud);

      // One click clears the local save, the cloud save and PlayerPrefs, then asks the engine to
      // quit.
      Input("click ClearSavesButton");
      Assert.False(SaveManager.HasExistingSave<ChefWars.Player>("PLAYER"));
      CloudSaveManagerAndroid.LoadGameData<string>("PLAYER", f => cloud = f);
      Assert.Null(cloud);
      Assert.Equal(string.Empty, PlayerPrefs.GetString("key"));
      Assert.True(Engine.quitRequested);
    }
  }

}
