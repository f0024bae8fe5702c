/*
 * Sends log, warning and error messages to the Unity console, with or without a context object.
 * Each public method passes its message to a console helper of matching severity and then to
 * LogIntoWindow. Because of the Conditional attributes, a call to a public method is removed when
 * it is compiled, and so is the evaluation of its arguments. The private helpers are not
 * conditional, so they add a runtime check of their own.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Debug tool that manage logs
/// Calls are compiled only if DEVELOPMENT_BUILD or UNITY_EDITOR is defined
/// </summary>
public class FGLog
{
    [Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
    public static void Log(object log)
    {
        LogIntoConsole(log);
        LogIntoWindow(log);
    }

    [Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
    public static void Log(object log, Object context)
    {
        LogIntoConsole(log, context);
        LogIntoWindow(log);
    }

    [Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
    public static void LogError(object log)
    {
        LogErrorIntoConsole(log);
        LogIntoWindow(log);
    }

    [Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
    public static void LogError(object log, Object context)
    {
        LogErrorIntoConsole(log, context);
        LogIntoWindow(log);
    }

    [Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
    public static void LogWarning(object log)
    {
        LogWarningIntoConsole(log);
        LogIntoWindow(log);
    }

    [Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
    public static void LogWarning(object log, Object context)
    {
        LogWarningIntoConsole(log, context);
        LogIntoWindow(log);
    }

    private static void LogIntoWindow(object message)
    {
    }

    private static void LogIntoConsole(object message)
    {
        // This is a second, runtime gate: even when a call survives compilation, nothing is
        // written unless Unity reports a debug build, which it always does in the editor.
        if (Debug.isDebugBuild)
            Debug.Log(message);
    }

    private static void LogIntoConsole(object message, Object context)
    {
        if (Debug.isDebugBuild)
            Debug.Log(message, context);
    }

    private static void LogErrorIntoConsole(object message)
    {
        if (Debug.isDebugBuild)
            Debug.LogError(message);
    }

    private static void LogErrorIntoConsole(object message, Object context)
    {
        if (Debug.isDebugBuild)
            Debug.LogError(message, context);
    }

    private static void LogWarningIntoConsole(object message)
    {
        if (Debug.isDebugBuild)
            Debug.LogWarning(message);
    }

    private static void LogWarningIntoConsole(object message, Object context)
    {
        if (Debug.isDebugBuild)
            Debug.LogWarning(message, context);
    }
}
