using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using AlneTia;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Vidpush.Tests
{
    /// <summary>
    /// Makes a fresh database once per run, the way the program's start does, in the app data
    /// folder that XDG_CONFIG_HOME names (the test command sets it; never the user's own).
    /// </summary>
    public static class TestDatabase
    {
        static TestDatabase()
        {
            string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            Assert.False(string.IsNullOrEmpty(Environment.GetEnvironmentVariable("XDG_CONFIG_HOME")), "run the tests through the README's test command");
            string folder = Path.Combine(appData, Globals.COMPANY_NAME, Globals.APP_NAME);
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            ZalvaRia.Program.PrepareDatabase();
        }

        public static void Ensure()
        {
        }

        /// <summary>Waits for the queued workers until the condition holds (a minute at most).</summary>
        public static void WaitFor(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed < TimeSpan.FromMinutes(1), "the workers did not finish in a minute");
                Thread.Sleep(200);
            }
        }
    }
}
