// Unity stand-in: Application paths. Game data is read from StreamingAssets/ beside the running
// program; persistentDataPath (the save folder) is set by the host or a test.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string streamingAssetsPath {
            get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }

        public static string persistentDataPath { get; internal set; } = Path.Combine(Environment.CurrentDirectory, "saves");
    }
}
