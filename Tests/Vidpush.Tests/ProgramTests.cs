/*
 * Two start-up checks, each run after TestDatabase.Ensure. One moves the process's working folder
 * to the temp folder, runs the updater's check and then restores the folder. The other calls
 * Main's private closing handler by reflection, once with a Windows shutdown and once with a user
 * close.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ZalvaRia;

namespace Vidpush.Tests
{
    /// <summary>
    /// The start's hand-off to the updater and the closing of the main window.
    /// </summary>
    public class ProgramTests
    {
        public ProgramTests()
        {
            TestDatabase.Ensure();
        }

        [Fact]
        public void UpdaterIsStartedFromAnyWorkingFolder()
        {
            string folder = Environment.CurrentDirectory;
            Environment.CurrentDirectory = Path.GetTempPath();
            try
            {
                new Updater("Vidpush.exe").CheckUpdate();
            }
            finally
            {
                // Restoring the folder in finally keeps later tests in their folder even when
                // CheckUpdate throws. The test passes only if it throws nothing.
                Environment.CurrentDirectory = folder;
            }
        }

        [Fact]
        public void ClosingKeepsTheWindowInTheTrayUnlessWindowsEnds()
        {
            using (var main = new Main())
            {
                MethodInfo closing = typeof(Main).GetMethod("Main_FormClosing", BindingFlags.NonPublic | BindingFlags.Instance);
                var shutdown = new FormClosingEventArgs(CloseReason.WindowsShutDown, false);
                // The window is passed as sender, and each call gets fresh args whose Cancel
                // starts false.
                closing.Invoke(main, new object[] { main, shutdown });
                Assert.False(shutdown.Cancel);

                var user = new FormClosingEventArgs(CloseReason.UserClosing, false);
                closing.Invoke(main, new object[] { main, user });
                Assert.True(user.Cancel);
                Assert.Equal(FormWindowState.Minimized, main.WindowState);
            }
        }
    }
}
