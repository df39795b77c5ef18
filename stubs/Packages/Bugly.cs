// Stand-in for the Bugly crash-reporting agent, a service that cannot be reached here: each call
// logs what it would report.
using UnityEngine;

public enum LogSeverity
{
    LogDebug,
    LogInfo,
    LogWarning,
    LogError,
    LogException
}

public static class BuglyAgent
{
    public static void ConfigDebugMode(bool enable) { Report("ConfigDebugMode", enable); }

    public static void InitWithAppId(string appId) { Report("InitWithAppId", appId); }

    public static void EnableExceptionHandler() { Report("EnableExceptionHandler", true); }

    public static void PrintLog(LogSeverity level, string format, params object[] args)
    {
        Report("PrintLog", level + " " + string.Format(format, args));
    }

    public static void SetUserId(string userId) { Report("SetUserId", userId); }

    public static void SetScene(int sceneId) { Report("SetScene", sceneId); }

    private static void Report(string call, object value)
    {
        Debug.LogFormat("[Bugly] {0} {1}", call, value);
    }
}
