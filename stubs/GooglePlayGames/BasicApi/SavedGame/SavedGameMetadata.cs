// Stands in for Google Play Games' saved-game metadata handed to callers.
using System;

namespace GooglePlayGames.BasicApi.SavedGame
{
    internal class SavedGameMetadata : ISavedGameMetadata
    {
        public SavedGameMetadata(string filename, TimeSpan totalTimePlayed)
        {
            Filename = filename;
            TotalTimePlayed = totalTimePlayed;
        }

        public string Filename { get; private set; }

        public TimeSpan TotalTimePlayed { get; private set; }
    }
}
