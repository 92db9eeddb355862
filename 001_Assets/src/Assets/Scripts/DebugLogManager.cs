using System;

/// <summary>
/// 调试日志
/// </summary>
public static class DebugLogManager {
    public static void DebugInfo(string info) {
        throw new NotImplementedException("see issue 3");
    }

    public static void DebugErrorInfo(string info) {
        throw new NotImplementedException("see issue 3");
    }
}
