// Stand-in for the Tapjoy Unity SDK's Tapjoy class (not in the repo): only its connection state, which is never
// connected here (nothing connects this SDK and nothing goes over the network).
namespace TapjoyUnity
{
    /// <summary>The Tapjoy SDK's connection state.</summary>
    public static class Tapjoy
    {
        /// <summary>Always false: the stand-in SDK is never connected.</summary>
        public static bool IsConnected
        {
            get { return false; }
        }
    }
}
