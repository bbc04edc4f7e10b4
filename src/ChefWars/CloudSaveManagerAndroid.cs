namespace ChefWars
{
    using Wellador;
    using GooglePlayGames;
    using GooglePlayGames.BasicApi;
    using GooglePlayGames.BasicApi.SavedGame;
    using UnityEngine;
    using UnityEngine.Events;
    using System;
    using UnityEngine.SocialPlatforms;
    using UnityEngine.SocialPlatforms.GameCenter;

    /// <summary>
    /// Saves through the Google Play Games saved games client. Every operation reports its result
    /// through a callback rather than a return value.
    /// </summary>
    public class CloudSaveManagerAndroid : CloudSaveManager
    {
        #region Static Members

        private static ISavedGameMetadata _currentCloudSave;
        private static byte[] _currentCloudData;
        /// <summary>
        /// Starts at 0, so the first save in a session adds all the time since app start to the
        /// played time.
        /// </summary>
        private static float _lastSaveTime;

        // we used the GooglePlayGames plugin's implementation
        // of cloud saves because the Unity Cloud Save's api integration
        // was on the back-burner and has extremely minimal documentation
        // available.
        //
        // implementation link found at:
        // https://developers.google.com/games/services/common/concepts/savedgames

        public static void TestCloudSave()
        {
            DebugOverlay.Log("CloudSaveManagerAndroid: Testing cloud saves disabled.");
        }

        /// <summary>
        /// Each id is saved with null data, which becomes an empty byte array. LoadGameData treats
        /// empty data as no save.
        /// </summary>
        public static void ClearCloudSaves(string[] saveIds)
        {
            DebugOverlay.Log("CloudSaveManagerAndroid: Attempting to clear cloud saves.",
                true, 3);

            foreach(var toClear in saveIds) {
                // clears cloud save by assigning null to the savefile
                // NOTE: assignment of null to savedata is checked for in SaveGameData
                SaveFile<string> nullSaveFile = new SaveFile<string>();
                nullSaveFile.data = null;
                SaveGameData(toClear, nullSaveFile);
            }

            DebugOverlay.Log("CloudSaveManagerAndroid: Finished clearing cloud saves.",
                true, 1);
        }

        public static bool IsConnected()
        {
            return SocialManager.IsLoggedIn();
        }

        /// <summary>
        /// toCallOnLoaded gets null when not logged in, when the save is absent, when the data is
        /// empty, or when the read fails.
        /// </summary>
        public static void LoadGameData<O>(string saveId, UnityAction<SaveFile<O>>
            toCallOnLoaded)
        {
            if (!SocialManager.IsLoggedIn())
            {
                toCallOnLoaded(null);
                return;
            }

            // createIfMissing is false, so loading never creates a slot.
            OpenSavedGame(saveId, false, game =>
            {
                // cloud save does not exist, but will be created on save
                if (game == null)
                {
                    toCallOnLoaded(null);
                    return;
                }

                // read save game at subject
                ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
                savedGameClient.ReadBinaryData(game, (status, data) =>
                {
                    // cloud save data is empty
                    if (data == null || data.Length <= 0)
                    {
                        toCallOnLoaded(null);
                        return;
                    }

                    // The empty-data check above runs before the status check, so an empty read
                    // yields null whatever the status is.
                    if (status == SavedGameRequestStatus.Success)
                    {
                        DebugOverlay.Log("CloudSaveManagerAndroid: Successfully opened game data of " + 
                            saveId + " for reading. " + status.ToString(), true, 2);

                        SaveFile<O> saveFile =
                            ConvertByteArrayToSaveFile<O>(data);

                        DebugOverlay.Log("CloudSaveManagerAndroid: Successfully converted save file of " +
                            saveId + " to byte array.", true, 1);

                        // we parse the data in a separate method to avoid error
                        // NOTE: SavedGameClient.ReadBinaryData expects a 'union saveGameCallback'
                        //       in its 'onDone' parameter, which returns void.
                        // NOTE: We cannot have SavedGameClient.ReadBinaryData return a UniRx IObservable<SaveFile>
                        // because iOS compilation fails due to AOT compilation issues.

                        toCallOnLoaded(saveFile);
                    }
                    else
                    {
                        DebugOverlay.LogError("CloudSaveManagerAndroid: Error opening game data of " +
                            saveId + " for reading. " + status.ToString(), true);

                        toCallOnLoaded(null);
                    }
                });
            });
        }

        /// <summary>
        /// Opens with createIfMissing true, so the first save creates the slot. There is no
        /// completion callback, and the result is only logged.
        /// </summary>
        public static void SaveGameData<O>(string saveId, SaveFile<O> saveFile)
        {
            DebugOverlay.Log("CloudSaveManagerAndroid: Saving game data " + saveId,
                true, 3);

            OpenSavedGame(saveId, true, game =>
            {
                // If the open fails, the save is dropped without any notice to the caller.
                if (game == null) return;

                DebugOverlay.Log("CloudSaveManagerAndroid: Successfully opened saved game for "
                    + saveId, true, 3);

                byte[] savedData = ConvertSaveFileToByteArray(saveFile);
                
                DebugOverlay.Log("CloudSaveManagerAndroid: Converted the savedData for "
                    + saveId, true, 3);

                // get screenshot to pass along to saved game update
                Texture2D screenshot = GetScreenshot();
                
                // totalTimePlayed is how much time the game "adds" to get
                // to that total amount of time played by the player.
                TimeSpan totalTimePlayed = game.TotalTimePlayed +
                    TimeSpan.FromSeconds(Time.realtimeSinceStartup - _lastSaveTime);
                // For example, 10 minutes already recorded plus 90 seconds since the last save is
                // committed as 11.5 minutes. Resetting the mark makes the next save add only the
                // time since this one.
                _lastSaveTime = Time.realtimeSinceStartup;

                ISavedGameClient savedGameClient =
                    PlayGamesPlatform.Instance.SavedGame;

                // build out our save update params
                SavedGameMetadataUpdate.Builder builder = new 
                    SavedGameMetadataUpdate.Builder();

                builder = builder
                        .WithUpdatedPlayedTime(totalTimePlayed)
                        .WithUpdatedDescription("Saved game at " + DateTime.Now);

                // add screenshot
                if (screenshot != null)
                {
                    byte[] pngData = screenshot.EncodeToPNG();
                    builder = builder.WithUpdatedPngCoverImage(pngData);
                    // GetScreenshot hands ownership of the texture to the caller, so it is
                    // destroyed once its PNG bytes are taken.
                    UnityEngine.Object.Destroy(screenshot);
                }

                // commit cloud save
                SavedGameMetadataUpdate updatedMetadata = builder.Build();
                savedGameClient.CommitUpdate(game,
                    updatedMetadata, savedData, (status, tGame) =>
                    {
                        if (status == SavedGameRequestStatus.Success)
                        {
                            DebugOverlay.Log("CloudSaveManagerAndroid: Success writign game for "
                                + saveId, true, 1);
                        }
                        else
                        {
                            DebugOverlay.Log("CloudSaveManagerAndroid: Failed writing game for "
                                + saveId, true, 1);
                        }
                    });

            });
        }

        /// <summary>
        /// Reports false when unauthenticated, when there is no client, when the fetch fails, or
        /// when no filename matches. Matching is an exact, case-sensitive string comparison.
        /// </summary>
        private static void DoesSaveExist(string saveId, UnityAction<bool> toCallOnDone)
        {
            // local user is not authenticated -- we have no account to open our cloud save
            if (!PlayGamesPlatform.Instance.IsAuthenticated())
            {
                toCallOnDone(false);
                return;
            }

            ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;

            // when all else fails
            if (savedGameClient == null)
            {
                toCallOnDone(false);
                return;
            }

            savedGameClient.FetchAllSavedGames(DataSource.ReadCacheOrNetwork,
            (status, saves) =>
            {
                if (status != SavedGameRequestStatus.Success)
                {
                    DebugOverlay.Log("CloudSaveManagerAndroid: Unsuccesful in fetching the saved games.",
                        true, 1);
                    toCallOnDone(false);
                    return;
                }

                foreach (var save in saves)
                {
                    // The listing may come from the cache (ReadCacheOrNetwork), so a save made
                    // very recently elsewhere might not appear yet.
                    if (save.Filename == saveId)
                    {
                        // fetched saved game file successfully
                        toCallOnDone(true);
                        return;
                    }
                }

                DebugOverlay.Log("CloudSaveManagerAndroid: Save file " + saveId +
                    " cannot be found!", true, 1);

                toCallOnDone(false);
                return;
            });
        }

        /// <summary>
        /// Calls back with the opened metadata, or with null on any failure. When a conflict
        /// occurs, the version with the longest playtime wins, which is why SaveGameData keeps
        /// TotalTimePlayed growing.
        /// </summary>
        private static void OpenSavedGame(string filename, bool createIfMissing,
            UnityAction<ISavedGameMetadata> toCallOnOpened)
        {
            // local user is not authenticated -- we have no account to open our cloud save
            if (!PlayGamesPlatform.Instance.IsAuthenticated())
            {
                toCallOnOpened(null);
                return;
            }

            ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;

            if (savedGameClient == null)
            {
                toCallOnOpened(null);
                return;
            }

            // The existence check is what lets createIfMissing=false return null without opening a
            // slot that isn't there.
            DoesSaveExist(filename, isExisting =>
            {
                if (!isExisting && !createIfMissing)
                {
                    toCallOnOpened(null);
                    return;
                }

                // open saved game using data provided in playgames web console
                savedGameClient.OpenWithAutomaticConflictResolution(filename,
                    DataSource.ReadCacheOrNetwork, GooglePlayGames.BasicApi.SavedGame.ConflictResolutionStrategy.UseLongestPlaytime,
                 (status, game) =>
                 {
                     if (status == SavedGameRequestStatus.Success)
                     {
                         DebugOverlay.Log("CloudSaveManagerAndroid: Opening saved game successful!. " + status.ToString(), true, 1);
                         toCallOnOpened(game);
                     }
                     else
                     {
                         DebugOverlay.LogError("CloudSaveManagerAndroid: Error opening the saved game. " + status.ToString(),
                            true);
                         toCallOnOpened(null);
                     }
                 });
            });


        }

        public static Texture2D GetScreenshot()
        {
            DebugOverlay.Log("CloudSaveManagerAndroid: Trying to get screenshot",
                true, 3);

            // The height is 700/1024 of the screen width, with the multiplication done before the
            // integer division. For example, a width of 1080 gives 756000 / 1024 = 738. The caller
            // must destroy the returned texture.
            var screenshot = new Texture2D(Screen.width, Screen.width * 700 / 1024);

            screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.width * 700 / 1024), 0, 0);

            DebugOverlay.Log("CloudSaveManagerAndroid: Got screenshot", true, 3);

            return screenshot;
        }

        #endregion
    }
}
