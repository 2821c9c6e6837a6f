// Stand-in for the Tapjoy SDK helper namespace (not in the repo): the game only names it in `using TapjoySDKHelper;`
// and uses nothing from it, so it holds one empty type that makes the namespace exist.
namespace TapjoySDKHelper
{
    /// <summary>Empty: only makes the TapjoySDKHelper namespace exist.</summary>
    public static class TapjoySDKHelperStandIn
    {
    }
}
