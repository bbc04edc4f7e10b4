// Stands in for Google Play Games' ConflictResolutionStrategy: which of two versions to keep.
namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime
    }
}
