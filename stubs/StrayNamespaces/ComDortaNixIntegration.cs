// Stand-in for the Com.DortaNix.Integration namespace of DortaNix's integration library (not in the repo): the game only names it in `using Com.DortaNix.Integration;`
// and uses nothing from it, so it holds one empty type that makes the namespace exist.
namespace Com.DortaNix.Integration
{
    /// <summary>Empty: only makes the Com.DortaNix.Integration namespace exist.</summary>
    public static class DortaNixIntegrationStandIn
    {
    }
}
