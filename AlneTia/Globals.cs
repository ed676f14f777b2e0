/*
 * Holds app-wide constants, the shared cancellation source for harvesting work, and helpers that
 * build the per-user application data paths. The static constructor derives DB_CONNSTRING once
 * from the company and app names. GetAppDataPath and CreateAppDataPath both point at the same
 * ApplicationData\valtevia\Vidpush PRO folder.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Threading;

namespace AlneTia
{
    /// <summary>
    /// Class that contains some constants used across the app.
    /// </summary>
    public class Globals
    {
        /// <summary>
        /// The token below is taken from this source during static initialization, so cancelling
        /// this source signals every holder of that token.
        /// </summary>
        public static CancellationTokenSource HarvestThreadCancellationTokenSource = new CancellationTokenSource();
        public static CancellationToken HarvestThreadCancellationToken = HarvestThreadCancellationTokenSource.Token;
        public const string DATA_PATH = "\\data\\" + "\\database.db";
        public const string DB_NAME = "videojeet.mdb";
        public static readonly string DB_CONNSTRING;
        public const int SEARCH_GAP = 3;
        public const string VARIANT = "PRO";
        public const string BITLY_USERNAME = "sample_user";
        public const string BITLY_API_KEY = "YOUR_BITLY_API_KEY";

        public const string COMPANY_NAME = "valtevia";
        public const string APP_NAME = "Vidpush PRO";
        public const string APP_CODE = "vidpush";
        public const int DATABASE_VERSION = 3;

        static Globals()
        {
            // Built in two steps: first the full file path, for example ...\valtevia\Vidpush
            // PRO\videojeet.mdb, then the Jet OLEDB provider prefix placed in front of it.
            DB_CONNSTRING = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + COMPANY_NAME + "\\" + APP_NAME + "\\" + DB_NAME;
            DB_CONNSTRING = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + DB_CONNSTRING;
        }

        public static string GetAppDataPath()
        {
            // Writes out the same folder names as COMPANY_NAME and APP_NAME as literals, so
            // renaming either constant means changing this string as well.
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\valtevia\\Vidpush PRO";
        }
        public static string GetAppDir()
        {
            return Path.GetDirectoryName(Application.ExecutablePath);
        }

        public static void CreateAppDataPath()
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            // The company folder is created before the app folder inside it. The Exists checks
            // make repeated calls do nothing.
            if (!Directory.Exists(folder + "\\" + COMPANY_NAME))
            {
                Directory.CreateDirectory(folder + "\\" + COMPANY_NAME);
            }//if
            if (!Directory.Exists(folder + "\\" + COMPANY_NAME + "\\" + APP_NAME))
            {
                Directory.CreateDirectory(folder + "\\" + COMPANY_NAME + "\\" + APP_NAME);
            }//if
        }//CreateAppDataPath

    }//Class
}
