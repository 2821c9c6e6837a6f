// Stand-in for the GAUtilExtensions namespace of a GA utility library (not in the repo): the game only names it in `using GAUtilExtensions;`
// and uses nothing from it, so it holds one empty type that makes the namespace exist.
namespace GAUtilExtensions
{
    /// <summary>Empty: only makes the GAUtilExtensions namespace exist.</summary>
    public static class GAUtilExtensionsStandIn
    {
    }
}
