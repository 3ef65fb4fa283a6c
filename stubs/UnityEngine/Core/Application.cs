// Stand-in of the Unity engine (UnityEngine): Application, Time, Screen and their enums.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork,
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>
        /// Defaults to 30 in this stub, while Unity starts at -1, which means the platform's
        /// default rate.
        /// </summary>
        public static int targetFrameRate { get; set; } = 30;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string streamingAssetsPath { get; set; } = "";
        public static string persistentDataPath { get; set; } = "";
        public static string dataPath { get; set; } = "";

        // The urls OpenURL was asked to open, in order (the host has no browser).
        public static readonly List<string> openedUrls = new List<string>();
        public static bool quitRequested { get; private set; }

        public static void OpenURL(string url)
        {
            openedUrls.Add(url);
            Console.WriteLine("OpenURL: " + url);
        }

        /// <summary>
        /// Only sets quitRequested and prints a line; unlike Unity, the program keeps running.
        /// </summary>
        public static void Quit()
        {
            quitRequested = true;
            Console.WriteLine("Application.Quit");
        }

        // The stack trace is taken only when someone listens.
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace ?? Environment.StackTrace, type);
        }

        internal static void ResetState()
        {
            logMessageReceived = null;
            targetFrameRate = 30;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            openedUrls.Clear();
            quitRequested = false;
        }
    }

    public static class Time
    {
        /// <summary>
        /// A fixed step of one over targetFrameRate (30 when that is zero or below), not the
        /// measured frame time that Unity gives.
        /// </summary>
        public static float deltaTime => 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        internal static void ResetState()
        {
            width = 1280;
            height = 720;
            sleepTimeout = SleepTimeout.SystemSetting;
        }
    }
}
