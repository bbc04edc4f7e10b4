using System.Collections.Generic;

/// <summary>
/// The on-screen debug log. Keeps the lines whose importance is within the verbosity level (errors
/// always) and mirrors them to the engine's log; Show makes the kept lines visible.
/// </summary>
public static class DebugOverlay
{
    const int MAX_LINES = 100;

    public static bool isShown = false;

    public static List<string> lines = new List<string>();

    private static int _verbosityLevel = DebugOverlayImportance.INFO;

    public static void Log(string message, bool enabled = true, int importance = DebugOverlayImportance.INFO)
    {
        if (!enabled || importance > _verbosityLevel) {
            return;
        }

        AddLine(message);
        UnityEngine.Debug.Log(message);
    }

    public static void LogError(string message, bool enabled = true)
    {
        if (!enabled) {
            return;
        }

        AddLine("ERROR: " + message);
        UnityEngine.Debug.LogError(message);
    }

    public static void Show()
    {
        isShown = true;
        UnityEngine.Debug.Log("DebugOverlay:\n" + string.Join("\n", lines));
    }

    public static void SetVerbosityLevel(int verbosityLevel)
    {
        _verbosityLevel = verbosityLevel;
    }

    private static void AddLine(string line)
    {
        // Only the latest lines fit on the screen.
        if (lines.Count >= MAX_LINES) {
            lines.RemoveAt(0);
        }

        lines.Add(line);
    }
}
