/// <summary>
/// Importance of a debug overlay line: the lower, the more important. A line is kept while its
/// importance is within the verbosity level.
/// </summary>
public static class DebugOverlayImportance
{
    public const int INFO = 1;

    public const int SUCCESS = 2;
}
