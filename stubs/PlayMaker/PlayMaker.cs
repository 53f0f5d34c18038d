// Stand-in for the HutongGames.PlayMaker namespace (only imported by StateEnvironnement.cs, nothing in it is used).
namespace HutongGames.PlayMaker
{
    /// <summary>Placeholder so that `using HutongGames.PlayMaker;` compiles.</summary>
    public static class PlayMakerStandIn
    {
    }
}
