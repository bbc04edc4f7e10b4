// Stands in for Google Play Games' SavedGameRequestStatus: how a saved-game request went.
namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus
    {
        Success,
        AuthenticationError
    }
}
