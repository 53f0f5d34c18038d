// Stand-in for Highlighting, the Highlighting System helper that sets the outline effect up (MyController calls Init once).
/// <summary>Init does nothing (nothing is rendered).</summary>
public static class Highlighting
{
    public static void Init()
    {
    }
}
