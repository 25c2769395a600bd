using System;
using System.IO;

// The test classes run one after another: Mono's WinForms does not start forms on several UI
// threads at once, and the M5 stand-in's ports and the access code are one per process.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Renrorix.Tests
{
    /// <summary>
    /// Points the program's app-data folder at a folder of this test run, so that tests never touch
    /// the user's own settings.
    /// </summary>
    public static class TestEnv
    {
        public static readonly string AppData = Path.Combine(Path.GetTempPath(), "renrorix-tests-" + Guid.NewGuid().ToString("N"));

        static TestEnv()
        {
            Directory.CreateDirectory(AppData);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", AppData);
        }

        public static void Init()
        {
        }
    }
}
