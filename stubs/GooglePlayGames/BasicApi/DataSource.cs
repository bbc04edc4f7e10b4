// Stands in for Google Play Games' DataSource: where a request may read from.
namespace GooglePlayGames.BasicApi
{
    public enum DataSource
    {
        ReadCacheOrNetwork
    }
}
