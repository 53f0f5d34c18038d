// Stand-in for Highlighting, the Highlighting System helper that sets the outline effect up (MyController calls Init once).
/// <summary>Init only records that it ran (IsInitialized is a stand-in-only read-out).</summary>
public static class Highlighting
{
    public static bool IsInitialized { get; private set; }

    public static void Init()
    {
        IsInitialized = true;
    }

    /// <summary>Called by Host.Reset.</summary>
    internal static void HostReset()
    {
        IsInitialized = false;
    }
}
