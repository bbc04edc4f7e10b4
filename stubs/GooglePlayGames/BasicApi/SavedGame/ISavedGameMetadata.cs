// Stands in for Google Play Games' ISavedGameMetadata: what names a saved game, and its played time.
using System;

namespace GooglePlayGames.BasicApi.SavedGame
{
    public interface ISavedGameMetadata
    {
        string Filename { get; }

        TimeSpan TotalTimePlayed { get; }
    }
}
