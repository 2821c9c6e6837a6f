// Stand-in for Zenmetor's DebugHelper (not in the repo): the game calls only its LogError, which logs an error.
namespace Zenmetor
{
    /// <summary>Zenmetor's logging helper.</summary>
    public static class DebugHelper
    {
        /// <summary>Logs the message as an error.</summary>
        public static void LogError(object message)
        {
            UnityEngine.Debug.LogError(message);
        }
    }
}
