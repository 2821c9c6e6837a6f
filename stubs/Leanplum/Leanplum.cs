// Stand-in for the Leanplum SDK (not in the repo): user attributes are accepted and dropped (nothing goes over the
// network).
using System.Collections.Generic;

namespace LeanplumSDK
{
    /// <summary>The Leanplum calls the game makes.</summary>
    public static class Leanplum
    {
        /// <summary>Sets user attributes on the Leanplum server: does nothing here.</summary>
        public static void SetUserAttributes(IDictionary<string, object> newAttributes)
        {
        }
    }
}
