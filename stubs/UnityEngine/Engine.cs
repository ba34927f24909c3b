// Stands in for Unity's Time, Application, Screen, Debug and Gizmos; not Unity itself.
using System;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float unscaledTime { get; internal set; }
    }

    public static class Application
    {
        public static bool isPlaying { get; internal set; }
    }

    // 0 is no orientation set, as on a desktop window.
    public enum ScreenOrientation
    {
        Portrait = 1
    }

    public enum FullScreenMode
    {
        Windowed
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
        public static ScreenOrientation orientation { get; set; }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);

        // Kept for duration seconds among the host's drawn lines.
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) =>
            Host.lines.Add((start, start + dir, color, Time.unscaledTime + duration));
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        // Gizmos are drawn anew each frame, so a line lasts until the next one.
        public static void DrawLine(Vector3 from, Vector3 to) => Host.lines.Add((from, to, color, Time.unscaledTime));
    }
}
