// Stands in for Google Play Games' saved-games service: the signed-in player's saves, in memory.
using System;
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.SavedGame
{
    internal class SavedGameClient : ISavedGameClient
    {
        private PlayGamesLocalUser _user;
        private Dictionary<string, byte[]> _saves = new Dictionary<string, byte[]>();
        private Dictionary<string, TimeSpan> _playedTimes = new Dictionary<string, TimeSpan>();

        public SavedGameClient(PlayGamesLocalUser user)
        {
            _user = user;
        }

        /// <summary>
        /// Answers at once on the caller's thread and ignores source, where the real service
        /// answers later through the callback.
        /// </summary>
        public void FetchAllSavedGames(DataSource source,
            Action<SavedGameRequestStatus, List<ISavedGameMetadata>> callback)
        {
            if (SignedOut(callback))
            {
                return;
            }

            List<ISavedGameMetadata> games = new List<ISavedGameMetadata>();
            foreach (string filename in _saves.Keys)
            {
                games.Add(Metadata(filename));
            }

            callback(SavedGameRequestStatus.Success, games);
        }

        // Opening a name that has no save yet creates an empty one.
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source,
            ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            // The resolution strategy is ignored, since only one version of each save is kept and
            // no conflict can arise.
            if (SignedOut(callback))
            {
                return;
            }

            if (!_saves.ContainsKey(filename))
            {
                _saves[filename] = new byte[0];
            }

            callback(SavedGameRequestStatus.Success, Metadata(filename));
        }

        public void ReadBinaryData(ISavedGameMetadata metadata,
            Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            if (SignedOut(completedCallback))
            {
                return;
            }

            // The metadata need not be open here, though the real client requires it to be.
            completedCallback(SavedGameRequestStatus.Success, _saves[metadata.Filename]);
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata,
            byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (SignedOut(callback))
            {
                return;
            }

            _saves[metadata.Filename] = updatedBinaryData;
            if (updateForMetadata.UpdatedPlayedTime.HasValue)
            {
                _playedTimes[metadata.Filename] = updateForMetadata.UpdatedPlayedTime.Value;
            }
            callback(SavedGameRequestStatus.Success, Metadata(metadata.Filename));
        }

        private SavedGameMetadata Metadata(string filename)
        {
            TimeSpan playedTime;
            _playedTimes.TryGetValue(filename, out playedTime);
            return new SavedGameMetadata(filename, playedTime);
        }

        // With no player signed in, answers AuthenticationError.
        private bool SignedOut<R>(Action<SavedGameRequestStatus, R> callback)
        {
            if (!_user.authenticated)
            {
                callback(SavedGameRequestStatus.AuthenticationError, default(R));
            }

            return !_user.authenticated;
        }
    }
}
