/*
 * Stores each save as one Base64 string in the EPPZ.Cloud key-value store, keyed by the lowercased
 * save ID, using the base class conversion helpers. Loads synchronize before reading, and saves
 * and clears synchronize after writing. Unlike the Android version, loading returns its result
 * directly rather than through a callback.
 */
namespace ChefWars
{
    using EPPZ.Cloud;
    using Wellador;
    using System;
    using UnityEngine;

    public class CloudSaveManagerIOS : CloudSaveManager
    {
        #region Static Members

        public static void Initialize()
        {
            EPPZ.Cloud.Cloud.Initialize();
        }

        /// <summary>
        /// Treats the player as connected only when the "player" key holds a non-empty string; a
        /// missing key and an empty value both return false.
        /// </summary>
        public static bool IsConnected()
        {
            string playerData = EPPZ.Cloud.Cloud.StringForKey("player");
            if (playerData == null || playerData == string.Empty)
            {
                return false;
            }
            return true;
        }

        public static void TestCloudSave()
        {
            EPPZ.Cloud.Cloud.Synchrnonize();
            // If test_str holds "a" and test_num holds 2, the log shows "a_2" and the stored
            // values become "a_2" and 3, so each run lengthens the string.
            int number = EPPZ.Cloud.Cloud.IntForKey("test_num");
            string text = EPPZ.Cloud.Cloud.StringForKey("test_str");
            text = text + "_" + number;
            number++;
            DebugOverlay.Log("TestCloudSave: " + text);
            EPPZ.Cloud.Cloud.SetIntForKey(number, "test_num");
            EPPZ.Cloud.Cloud.SetStringForKey(text, "test_str");
            EPPZ.Cloud.Cloud.Synchrnonize();

            // testing cloudsave with Players
            CloudSave cloudSave = new CloudSave();
            // Builds a sample CloudSave with a list, a dictionary and a nested quiz entry, and
            // only logs its JsonUtility output; nothing from it is written to the cloud.
            cloudSave.unlockedChefs = new System.Collections.Generic.List<string>();
            cloudSave.unlockedChefs.Add("alex");
            cloudSave.dictionaryTest = new System.Collections.Generic.Dictionary<string, string>();
            cloudSave.dictionaryTest.Add("alex", "sam");
            cloudSave.finishedQuizQuestions = new System.Collections.Generic.List<FinishedQuizQuestion>();
            FinishedQuizQuestion testQuestion = new FinishedQuizQuestion();
            testQuestion.quizQuestionId = "test_id";
            testQuestion.fameRewardsEarned = 999U;
            cloudSave.finishedQuizQuestions.Add(testQuestion);

            text = JsonUtility.ToJson(cloudSave);
            DebugOverlay.Log("CloudSaveManagerIOS: Dictionary result is now " + text);
        }

        public static void ClearCloudSaves(string[] saveIds)
        {
            foreach (string str in saveIds)
            {
                // Keys are lowercased here as in load and save, so an ID given in any case clears
                // the same entry; the null value is what LoadGameData then reports as empty.
                EPPZ.Cloud.Cloud.SetStringForKey(null, str.ToLower());
            }
            // One synchronize after all keys are set covers the whole batch.
            EPPZ.Cloud.Cloud.Synchrnonize();
            DebugOverlay.Log("CloudSaveManagerIOS: Cloud saves cleared.");
        }

        public static SaveFile<O> LoadGameData<O>(string saveId) 
        {
            DebugOverlay.Log("CloudSaveManagerIOS: Loading game data " + saveId + "...");

            EPPZ.Cloud.Cloud.Synchrnonize();

            saveId = saveId.ToLower();
            string compRes = EPPZ.Cloud.Cloud.StringForKey(saveId);

            // compressed cloud save data is empty for this cloudId
            if (compRes == null || compRes == String.Empty)
            {
                DebugOverlay.LogError("Saved cloud data for " + saveId
                    + " is empty.");
                // Empty or missing data returns default(SaveFile<O>) instead of attempting to
                // decode an empty string.
                return default(SaveFile<O>);
            }

            DebugOverlay.Log("CloudSaveManagerIOS: Loading game data " + saveId
                + " successful.");

            return ConvertStringToSaveFile<O>(compRes);
        }

        public static void SaveGameData<O>(string saveId, SaveFile<O> saveFile)
        {
            DebugOverlay.Log("CloudSaveManagerIOS: Saving game data " + saveId + "...");

            saveId = saveId.ToLower();
            var compRes = ConvertSaveFileToString(saveFile);

            EPPZ.Cloud.Cloud.SetStringForKey(compRes, saveId);
            EPPZ.Cloud.Cloud.Synchrnonize();

            DebugOverlay.Log("CloudSaveManagerIOS: Saving game data " + saveId
                + " successful.");
        }

        #endregion
    }
}
