using System;
using System.Diagnostics;
using System.IO;
using System.Xml.XPath;

namespace ZalvaRia
{
    public class Updater
	{
        const string UPDATE_FILE = "jeetupdate.txt";
        const string UPDATE_INFILE = "versioninfo.xml";

        string procid = Process.GetCurrentProcess().Id.ToString();

        public Updater(string appPath)
        {
            AppPath = appPath;
        }

        public string AppPath { get; set; }

        /// <summary>
        /// Reloads the XML file on every read, so edits to it take effect without a restart.
        /// </summary>
        private string URL
        {
            get
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, UPDATE_INFILE);
                XPathDocument root = new XPathDocument(path);
                XPathNavigator navigator = root.CreateNavigator();
                // The path matches the first appcast element at any depth; InnerXml returns its
                // content, including any markup inside it.
                var url = navigator.SelectSingleNode(".//appcast").InnerXml;
                return url;
            }
        }

        private string VERSION
        {
            get
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, UPDATE_INFILE);
                XPathDocument root = new XPathDocument(path);
                XPathNavigator navigator = root.CreateNavigator();
                var version = navigator.SelectSingleNode(".//version").InnerXml;
                return version;
            }
        }

        /// <summary>
        /// Writes the handoff file, then starts the updater program without waiting for it to exit.
        /// </summary>
        public void CheckUpdate()
        {
            ProcessStartInfo si = new ProcessStartInfo();
            // The updater lies beside the program, whatever the working directory.
            si.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Globals.APP_UPDATER);

            // This must run before Process.Start so the file already holds the current values when
            // the updater begins.
            CreateUpdateFile();

            Process.Start(si);
        }

        private void CreateUpdateFile()
        {
            var appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            var filePath = appData + "\\" + Globals.COMPANY_NAME + "\\" + UPDATE_FILE;

            // The folder is only checked when the file is missing; an existing file is overwritten
            // below.
            if (!File.Exists(filePath))
            {
                string dirPathName = Path.GetDirectoryName(filePath);
                if (!Directory.Exists(dirPathName))
                    Directory.CreateDirectory(dirPathName);
            }
            // The result is pipe-separated key=value pairs, for example
            // "URL=…|VERSION=…|PROCID=4120".
            File.WriteAllText(filePath, "URL=" + URL + "|VERSION=" + VERSION + "|PROCID=" + procid);
        }
    }
}
