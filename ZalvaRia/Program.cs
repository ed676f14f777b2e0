using System;
using System.IO;
using System.Windows.Forms;
using AlneTia;

namespace ZalvaRia
{
    public static class Program
    {
        /// <summary>
        /// Prepares the database, shows the splash while the main window loads, then runs the
        /// main window.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            PrepareDatabase();
            Globals.Splash = new Splash();
            Globals.Splash.Show();
            Application.DoEvents();
            Globals.MainWindow = new Main();
            Globals.MainWindow.Shown += delegate { Globals.Splash.Hide(); };
            Application.Run(Globals.MainWindow);
        }

        /// <summary>
        /// Creates the app data folder and, on first start, the database from the shipped schema
        /// beside the program, then brings the database up to date.
        /// </summary>
        public static void PrepareDatabase()
        {
            AlneTia.Globals.CreateAppDataPath();
            Directory.CreateDirectory(AlneTia.Globals.GetAppDataPath() + "\\data");
            if (!File.Exists(AlneTia.Globals.GetAppDataPath() + AlneTia.Globals.DATA_PATH))
                DBManager.ExecuteNonQuery(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql")));
            VideoDB.UpgradeDB();
        }
    }
}
