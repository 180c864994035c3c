/*
 * Wraps the Log, LogWarning and LogError methods of UnityEngine.Debug, returning before logging
 * whenever isDebugBuild is false.
 */
using UnityEngine;

namespace Wellador
{
    /// <summary>
    /// Custom Log functions. For Better performance doesn't execute in release builds.
    /// </summary>
    public class Debug
    {
        public static void Log(object message)
        {
            // In the Unity editor isDebugBuild is true, so messages still appear there.
            if (!UnityEngine.Debug.isDebugBuild) {
                return;
            }
            UnityEngine.Debug.Log(message);
        }

        public static void LogWarning(object message)
        {
            if (!UnityEngine.Debug.isDebugBuild) {
                return;
            }
            UnityEngine.Debug.LogWarning(message);
        }

        public static void LogError(object message)
        {
            if (!UnityEngine.Debug.isDebugBuild) {
                return;
            }
            UnityEngine.Debug.LogError(message);
        }
    }
}
