/*
 * Stand-in for the Unity engine's UnityEngine assembly, which is not here. It holds only what the
 * library calls: Debug.Log and Debug.LogError, written as lines to standard output and standard
 * error, and an empty MonoBehaviour whose Reset, Awake, Start, FixedUpdate and OnApplicationQuit
 * the host (the example program) calls by name, as Unity does.
 */
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Out.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public class MonoBehaviour
    {
    }
}
