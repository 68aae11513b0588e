using UnityEngine;

/// <summary>
/// The game's log: every script logs through it, and it hands each line to the engine's Debug.
/// </summary>
public class SMDebug
{
    public static void Log(object message)
    {
        Debug.Log(message);
    }

    public static void LogWarning(object message)
    {
        Debug.LogWarning(message);
    }

    public static void LogError(object message)
    {
        Debug.LogError(message);
    }
}

namespace IxroTo.Debug
{
    /// <summary>ServerClientTest2 imports this namespace; the game's log, SMDebug, is global so both parts reach it.</summary>
    internal static class SMDebugNamespace { }
}
