using System;
using System.IO;
using MonkeyCache.FileStore;

namespace WelveRex.Mobile.Fensatro.Tests
{
    /// <summary>
    /// What the Android head does before the app runs, reduced to what the core services need;
    /// the app's files (settings, cache, documents) go to a folder of this test run.
    /// </summary>
    static class TestEnvironment
    {
        static readonly string DataFolder = Directory.CreateTempSubdirectory("fensatro-data-").FullName;

        public static void Init()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
            Environment.SetEnvironmentVariable("HOME", DataFolder);
            // A phone has a Documents folder, where the app writes the documents that it opens.
            Directory.CreateDirectory(Path.Combine(DataFolder, "Documents"));
            FormsHost.Host.Init(typeof(Settings).Assembly);
            Barrel.ApplicationId = "WelveRex.Mobile.Fensatro";
        }

        /// <summary>
        /// Empties the cache, as on a phone where the app was just installed.
        /// </summary>
        public static void ClearCache()
        {
            string cache = Path.Combine(DataFolder, Barrel.ApplicationId, "MonkeyCache");
            if (Directory.Exists(cache))
                foreach (string file in Directory.GetFiles(cache))
                    File.Delete(file);
        }
    }
}
