/*
 * Checks the game's cloud saves and in-app purchases. StartGame and a click on Button1 bring up a
 * player. Saving that player must write the same JSON and date to the local save and to the
 * Android cloud store. Loading takes the cloud copy only when its date is later, and signing out
 * stops both cloud reads and writes. Further tests cover the byte and text conversions of a
 * SaveFile, which set CloudSaveManager.lastCloudSaveDate, the iOS store and its test keys, and how
 * IAPManager reports purchases that are declined, allowed or made before it is set up.
 */
using System;

using UnityEngine;
using UnityEngine.Purchasing;

using ChefWars;
using Wellador;

using Xunit;

namespace Game.Tests {

  // Cloud saves (CloudSaveManager, ...Android, ...IOS) and purchases (IAPManager).
  public class CloudSaveTests : GameTest {

    /// <summary>
    /// The callback must run before LoadGameData returns, or the assert fails the test; a null save
    /// file is passed back as it is, which the signed-out test relies on.
    /// </summary>
    static SaveFile<string> ReadCloudSave() {
      SaveFile<string> cloudSave = null;
      bool calledBack = false;
      CloudSaveManagerAndroid.LoadGameData<string>("PLAYER", saveFile => {
        cloudSave = saveFile;
        calledBack = true;
      });
      Assert.True(calledBack);
      return cloudSave;
    }

    static SaveFile<string> NewSave(string data, DateTime date) {
      SaveFile<string> saveFile = new SaveFile<string>();
      saveFile.data = data;
      // The "o" format writes an unspecified-kind date as 2020-03-04T05:06:07.0000000, which
      // parses back to an equal DateTime.
      saveFile.dateSaved = date.ToString("o");
      return saveFile;
    }

    [Fact]
    public void PlayerSaveWritesTheCloudSave() {
      StartGame();
      Input("click Button1");

      Player.currentGemCount = 42;
      ChefWars.Player.Save(Player);
      SaveFile<string> local = SaveManager.Load<string>("PLAYER");
      SaveFile<string> cloud = ReadCloudSave();
      // Matching the raw JSON text requires the serializer to write no space after the colon.
      Assert.Contains("\"currentGemCount\":42", cloud.data);
      Assert.Equal(local.data, cloud.data);
      Assert.Equal(local.dateSaved, cloud.dateSaved);
    }

    [Fact]
    public void PlayerLoadTakesTheCloudSaveOnlyWhenItIsNewer() {
      StartGame();
      Input("click Button1");
      Player.currentGemCount = 5;
      ChefWars.Player.Save(Player);
      string data = SaveManager.Load<string>("PLAYER").data;

      // The cloud copy is the local data with the gem count changed to 3 and dated a day back, so
      // Load keeps the local 5; the next copy has 9 and is dated a day ahead, so it wins.
      CloudSaveManagerAndroid.SaveGameData("PLAYER",
        NewSave(data.Replace("\"currentGemCount\":5", "\"currentGemCount\":3"), DateTime.Now.AddDays(-1)));
      bool done = false;
      ChefWars.Player.Load(Player, () => done = true);
      // done must be true before Load returns, so the test expects the callback to run
      // synchronously.
      Assert.True(done);
      Assert.Equal(5, Player.currentGemCount);

      CloudSaveManagerAndroid.SaveGameData("PLAYER",
        NewSave(data.Replace("\"currentGemCount\":5", "\"currentGemCount\":9"), DateTime.Now.AddDays(1)));
      ChefWars.Player.Load(Player, () => { });
      Assert.Equal(9, Player.currentGemCount);

      // Signed out, the local save alone counts.
      SocialManager.Logout();
      ChefWars.Player.Load(Player, () => { });
      // The 9 was loaded into memory but never saved locally, so the local save still holds 5.
      Assert.Equal(5, Player.currentGemCount);
    }

    [Fact]
    public void SignedOutTheCloudSaveIsNeitherWrittenNorRead() {
      StartGame();
      Input("click Button1");
      string before = ReadCloudSave().data;

      SocialManager.Logout();
      Assert.False(CloudSaveManagerAndroid.IsConnected());
      // While the player is signed out, LoadGameData still calls back, but with null.
      Assert.Null(ReadCloudSave());
      Player.currentGemCount = 6;
      ChefWars.Player.Save(Player);
      // The save and the clear made while signed out must leave the cloud alone, as the comparison
      // with before shows once the player signs in again.
      Player.ClearAllSaves(() => { });

      // The Local platform sets authenticated and calls back at once, so the connection is back
      // for the next line.
      Social.localUser.Authenticate(result => { });
      Assert.True(CloudSaveManagerAndroid.IsConnected());
      Assert.Equal(before, ReadCloudSave().data);
    }

    [Fact]
    public void ASaveFileTurnedToBytesOrTextAndBackHoldsTheSameData_AndSetsTheLastCloudSaveDate() {
      DateTime date = new DateTime(2020, 3, 4, 5, 6, 7);
      SaveFile<string> saveFile = NewSave("{\"name\":\"简体中文 é\"}", date);

      SaveFile<string> back = CloudSaveManager.ConvertByteArrayToSaveFile<string>(
        CloudSaveManager.ConvertSaveFileToByteArray(saveFile));
      Assert.Equal(saveFile.data, back.data);
      Assert.Equal(saveFile.dateSaved, back.dateSaved);
      // Converting the bytes back sets lastCloudSaveDate from dateSaved; the text round trip below
      // must move it on by one day.
      Assert.Equal(date, CloudSaveManager.lastCloudSaveDate);

      saveFile.dateSaved = date.AddDays(1).ToString("o");
      back = CloudSaveManager.ConvertStringToSaveFile<string>(CloudSaveManager.ConvertSaveFileToString(saveFile));
      Assert.Equal(saveFile.data, back.data);
      Assert.Equal(date.AddDays(1), CloudSaveManager.lastCloudSaveDate);
    }

    [Fact]
    public void ASaveWithNoDataGivesNoBytes_AndLeavesTheLastCloudSaveDate() {
      SaveFile<string> saveFile = NewSave(null, new DateTime(2020, 1, 1));

      Assert.Empty(CloudSaveManager.ConvertSaveFileToByteArray(saveFile));
      Assert.Equal(string.Empty, CloudSaveManager.ConvertSaveFileToString(saveFile));
      // Neither conversion of an empty save may set the date, so it must still hold its default.
      Assert.Equal(default(DateTime), CloudSaveManager.lastCloudSaveDate);
    }

    [Fact]
    public void IOSKeepsTheSaveUnderTheLowerCaseIdUntilCleared() {
      SaveFile<string> saveFile = NewSave("{\"currentGemCount\":8}", DateTime.Now);

      CloudSaveManagerIOS.SaveGameData("PLAYER", saveFile);
      Assert.True(CloudSaveManagerIOS.IsConnected());
      Assert.Equal(saveFile.data, CloudSaveManagerIOS.LoadGameData<string>("PLAYER").data);

      CloudSaveManagerIOS.ClearCloudSaves(new string[] { "PLAYER", "QUIZZES" });
      // The test expects IsConnected to turn false once the saves are cleared.
      Assert.False(CloudSaveManagerIOS.IsConnected());
      Assert.Null(CloudSaveManagerIOS.LoadGameData<string>("PLAYER"));

      // With count 3, TestCloudSave must leave test_num at 4 and a test_str value that ends in
      // "_3".
      int count = EPPZ.Cloud.Cloud.IntForKey("test_num");
      CloudSaveManagerIOS.TestCloudSave();
      Assert.Equal(count + 1, EPPZ.Cloud.Cloud.IntForKey("test_num"));
      Assert.EndsWith("_" + count, EPPZ.Cloud.Cloud.StringForKey("test_str"));
    }

    [Fact]
    public void APurchaseIsUnpaidUnlessTheTestAllowsOne() {
      StartGame();
      IAPManager iap = Game<IAPManager>();
      foreach (VirtualGood good in Enum.GetValues(typeof(VirtualGood))) {
        // Each product id is its VirtualGood name in lower case, for example GEMS_50 gives
        // "gems_50", which is checked again below.
        Assert.Equal(good.ToString().ToLower(), iap.GetProduct(good).definition.id);
      }

      string failure = null;
      int paid = 0;
      string paidId = null;
      iap.PurchaseProduct(VirtualGood.GEMS_10, (id, product) => paid++, reason => failure = reason);
      // Without AllowNextPurchaseForTest, the purchase is declined: the failure callback gets
      // "PaymentDeclined" and the success callback never runs.
      Assert.Equal("PaymentDeclined", failure);
      Assert.Equal(0, paid);

      failure = null;
      StandardPurchasingModule.AllowNextPurchaseForTest();
      iap.PurchaseProduct(VirtualGood.GEMS_50, (id, product) => { paid++; paidId = id; }, reason => failure = reason);
      Assert.Equal(1, paid);
      Assert.Equal("gems_50", paidId);
      Assert.Null(failure);
    }

    [Fact]
    public void APurchaseBeforeStartFails() {
      // The manager is added to a bare object with no StartGame, so a purchase reaches it before
      // setup and must fail with this message.
      IAPManager iap = new GameObject("Store").AddComponent<IAPManager>();

      string failure = null;
      iap.PurchaseProduct(VirtualGood.GEMS_10, (id, product) => { }, reason => failure = reason);
      Assert.Equal("IAP Manager not initialized.", failure);
    }
  }

}
