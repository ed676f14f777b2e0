/*
 * Holds process-wide state shared by the forms and background tasks: the open windows, the two
 * supervisors, and authentications keyed by app ID. It also has helpers that build paths beside
 * the executable. The methods here change the two dictionaries only while holding objoAuthLock.
 * Starting a supervisor creates a new instance and replaces the static reference.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AlneTia;
using static AlneTia.FBJeetLib;
using System.IO;

namespace ZalvaRia
{
    public class Globals
    {
        public static string APP_NAME = "Vidpush PRO";
        public static Splash Splash;
        public static Authentication lastApp = null;
        /// <summary>
        /// Keyed by each authentication's FBAppID, so it holds at most one entry per app ID.
        /// </summary>
        public static Dictionary<string, Authentication> dictOAuth = new Dictionary<string, Authentication>();
        public static Dictionary<int, int> dictAlreadyposted = new Dictionary<int, int>();

        public const int REGULAR_PAGE_COUNT_ALLOWED = 1;

        public const string VIDPUSH_WEBSITE = "http://www.videoapp.example";
        public const string SCREEN_PATH = "\\screens\\";

        /// <summary>
        /// AddAuth, RemoveAuth and RemovePostedVideo all lock this object, so their edits to both
        /// dictionaries never overlap.
        /// </summary>
        private static object objoAuthLock = new object();
        private static object objoVideoPostLock = new object();

        public static Supervisor Taskchief;

        public const string APP_UPDATER = "AppUpdater.exe";
        public const string ERROR_REPORTER = "ErrorReporter.exe";
        public const string COMPANY_NAME = "valtevia";

        public static bool IsError = false;
        public static bool goFBAPP = false;

        public static Main MainWindow;
        public static Oauth OauthWindow;
        public static AddPage AddPage;
        public static FBAppDetails FBAppDetails;
        public static APPSupervisor Posting;

        public static DateTime MessageTime;
        public static bool FirstMessage = true;

        public static void AddAuth(Authentication auth)
        {
            lock (objoAuthLock)
            {
                // Removing first lets a repeated FBAppID replace the stored entry instead of
                // making Add throw.
                if (dictOAuth.ContainsKey(auth.FBAppID)) dictOAuth.Remove(auth.FBAppID);
                dictOAuth.Add(auth.FBAppID, auth);
            }
        }

        public static void RemovePostedVideo(int videoid)
        {
            lock (objoAuthLock)
            {
                // An ID that is not present is ignored.
                if (dictAlreadyposted.ContainsKey(videoid)) dictAlreadyposted.Remove(videoid);
            }
        }

        public static void RemoveAuth(Authentication auth)
        {
            lock (objoAuthLock)
            {
                if (dictOAuth.ContainsKey(auth.FBAppID)) dictOAuth.Remove(auth.FBAppID);
            }
        }

        public static void StartAutoTasks()
        {
            // Every call makes a new Supervisor and overwrites Taskchief; a previously started one
            // is not stopped here.
            Taskchief = new Supervisor();
            Taskchief.Start();
        }

        public static void StartAutoPostingTasks()
        {
            // The new APPSupervisor's timer fires immediately, and any earlier instance is only
            // dereferenced.
            Posting = new APPSupervisor();
            Posting.Start();
        }

        public static string GetScreenFileText(string filename)
        {
            string AppPath = System.IO.Path.GetDirectoryName(Application.ExecutablePath);
            // The path is plain concatenation; for example, C:\App plus \screens\ plus a.htm gives
            // C:\App\screens\a.htm. A missing file makes ReadAllText throw.
            return File.ReadAllText(AppPath + SCREEN_PATH + filename);
        }


        public static string GetFilePath(string filename)
        {
            string AppPath = System.IO.Path.GetDirectoryName(Application.ExecutablePath);
            // Builds the same path as GetScreenFileText without checking that the file exists.
            return AppPath + SCREEN_PATH + filename;
        }


        public static string GetAppPath()
        {
            string AppPath = System.IO.Path.GetDirectoryName(Application.ExecutablePath);
            return AppPath;
        }
       
    }
}
