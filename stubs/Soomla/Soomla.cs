// Stand-in for the Soomla namespace (not in the repo): the game only names it in `using Soomla;` and uses nothing
// from it, so it holds one empty type that makes the namespace exist.
namespace Soomla
{
    /// <summary>Empty: only makes the Soomla namespace exist.</summary>
    public static class SoomlaStandIn
    {
    }
}
