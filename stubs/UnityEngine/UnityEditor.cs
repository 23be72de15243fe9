// Stand-in for the Unity editor's player build: BuildPlayer only logs the request, it builds nothing.
using UnityEngine;

namespace UnityEditor
{
    public enum BuildTarget
    {
        Android
    }

    public enum BuildOptions
    {
        None
    }

    public enum AndroidTargetDevice
    {
        FAT,
        ARMv7,
        x86
    }

    public class EditorBuildSettingsScene
    {
        public string path;
    }

    public static class EditorBuildSettings
    {
        /// <summary>The project's scenes; the host lists the ones it can build.</summary>
        public static EditorBuildSettingsScene[] scenes = new EditorBuildSettingsScene[0];
    }

    public static class PlayerSettings
    {
        public static class Android
        {
            public static AndroidTargetDevice targetDevice;
        }
    }

    public static class BuildPipeline
    {
        public static void BuildPlayer(EditorBuildSettingsScene[] levels, string locationPathName, BuildTarget target, BuildOptions options)
        {
            Debug.Log("BuildPlayer " + target + " " + PlayerSettings.Android.targetDevice + " " + levels.Length + " scenes: " + locationPathName);
        }
    }
}
