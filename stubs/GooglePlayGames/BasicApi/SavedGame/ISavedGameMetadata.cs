// Stands in for Google Play Games' ISavedGameMetadata: what names a saved game.
namespace GooglePlayGames.BasicApi.SavedGame
{
    public interface ISavedGameMetadata
    {
        string Filename { get; }
    }
}
