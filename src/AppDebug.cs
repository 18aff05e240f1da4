/*
 * All three methods accept any message and return without doing anything with it.
 */
using UnityEngine;

public static class AppDebug
{
    public static void Log(object message)
    {
    }

    public static void LogError(object message)
    {
    }

    public static void LogWarning(object message)
    {
    }
}
