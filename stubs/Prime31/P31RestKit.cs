// Stand-in for Prime31's P31RestKit namespace (not in the repo): the game only names it in `using P31RestKit;`
// and uses nothing from it, so it holds one empty type that makes the namespace exist.
namespace P31RestKit
{
    /// <summary>Empty: only makes the P31RestKit namespace exist.</summary>
    public static class P31RestKitStandIn
    {
    }
}
