// Stand-in for the MinigameMajicied namespace of another product (MinigameMajicied) (not in the repo): the game only names it in `using MinigameMajicied;`
// and uses nothing from it, so it holds one empty type that makes the namespace exist.
namespace MinigameMajicied
{
    /// <summary>Empty: only makes the MinigameMajicied namespace exist.</summary>
    public static class MinigameMajiciedStandIn
    {
    }
}
