// Stand-in for the Match3 namespace of another product (a match-3 game) (not in the repo): the game only names it in `using Match3;`
// and uses nothing from it, so it holds one empty type that makes the namespace exist.
namespace Match3
{
    /// <summary>Empty: only makes the Match3 namespace exist.</summary>
    public static class Match3StandIn
    {
    }
}
