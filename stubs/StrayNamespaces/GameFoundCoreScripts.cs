// Stand-in for the GameFoundCore.Scripts namespace of the GameFoundCore library (not in the repo): the game only names it in `using GameFoundCore.Scripts;`
// and uses nothing from it, so it holds one empty type that makes the namespace exist.
namespace GameFoundCore.Scripts
{
    /// <summary>Empty: only makes the GameFoundCore.Scripts namespace exist.</summary>
    public static class GameFoundCoreScriptsStandIn
    {
    }
}
