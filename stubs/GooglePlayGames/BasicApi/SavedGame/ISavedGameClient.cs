// Stands in for Google Play Games' ISavedGameClient: the player's saved games by file name.
using System;
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>
    /// The real interface has more calls, among them Delete and ShowSelectSavedGameUI.
    /// </summary>
    public interface ISavedGameClient
    {
        void FetchAllSavedGames(DataSource source,
            Action<SavedGameRequestStatus, List<ISavedGameMetadata>> callback);

        void OpenWithAutomaticConflictResolution(string filename, DataSource source,
            ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

        void ReadBinaryData(ISavedGameMetadata metadata,
            Action<SavedGameRequestStatus, byte[]> completedCallback);

        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata,
            byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }
}
