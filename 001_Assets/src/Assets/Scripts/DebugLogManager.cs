/*
 * Sends the app's log lines to Unity's console: info through Debug.Log, errors through
 * Debug.LogError.
 */
using UnityEngine;

/// <summary>
/// 调试日志
/// </summary>
public static class DebugLogManager {
    public static void DebugInfo(string info) {
        Debug.Log(info);
    }

    public static void DebugErrorInfo(string info) {
        Debug.LogError(info);
    }
}
