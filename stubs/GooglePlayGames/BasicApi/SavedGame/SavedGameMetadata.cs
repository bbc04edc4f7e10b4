// Stands in for Google Play Games' saved-game metadata handed to callers.
namespace GooglePlayGames.BasicApi.SavedGame
{
    internal class SavedGameMetadata : ISavedGameMetadata
    {
        public SavedGameMetadata(string filename)
        {
            Filename = filename;
        }

        public string Filename { get; private set; }
    }
}
