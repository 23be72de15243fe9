// Stand-in for the Unity engine: Debug, PlayerPrefs, Application, Screen, Resources, TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Write(message == null ? "Null" : message.ToString());
        public static void LogWarning(object message) => Log(message);
        public static void LogError(object message) => Log(message);

        static void Write(string line)
        {
            Console.Out.WriteLine(line);
            lock (StandIn.Logs) StandIn.Logs.Add(line);
        }
    }

    /// <summary>Kept in memory for the run.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> values = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static void DeleteAll() => values.Clear();
    }

    public static class Application
    {
        /// <summary>The Assets folder; the host sets it.</summary>
        public static string dataPath { get; set; }
        /// <summary>The player settings' id, which this project sets as the package of Plugins/Android/AndroidManifest.xml.</summary>
        public static string bundleIdentifier
        {
            get { return XDocument.Load(Path.Combine(dataPath, "Plugins", "Android", "AndroidManifest.xml")).Root.Attribute("package").Value; }
        }

        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    public static class Screen
    {
        public static int width { get; set; } = 720;
        public static int height { get; set; } = 1280;
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Resources
    {
        /// <summary>The TextAsset for path + ".txt" in any folder named Resources under Application.dataPath, or null.</summary>
        public static Object Load(string path)
        {
            var file = Directory.EnumerateDirectories(Application.dataPath, "Resources", SearchOption.AllDirectories)
                .OrderBy(d => d, StringComparer.Ordinal)
                .Select(d => Path.Combine(d, path + ".txt"))
                .FirstOrDefault(File.Exists);
            return file == null ? null : new TextAsset(File.ReadAllText(file));
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; }
        public override string ToString() => text;
    }
}
