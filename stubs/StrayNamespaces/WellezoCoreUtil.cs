// Stand-in for the Wellezo.Core.Util namespace of Wellezo's core library (not in the repo): the game only names it in `using Wellezo.Core.Util;`
// and uses nothing from it, so it holds one empty type that makes the namespace exist.
namespace Wellezo.Core.Util
{
    /// <summary>Empty: only makes the Wellezo.Core.Util namespace exist.</summary>
    public static class WellezoCoreUtilStandIn
    {
    }
}
