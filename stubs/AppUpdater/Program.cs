/*
 * Stand-in for AppUpdater.exe, the maker's separate updater program, which is not rebuilt here.
 * Main_Shown's Updater writes the hand-off file (ApplicationData\valtevia\jeetupdate.txt, as
 * "URL=...|VERSION=...|PROCID=...") and starts this program; it reads that file and says what it
 * read, and updates nothing.
 */
using System;
using System.IO;

class Program
{
    static int Main()
    {
        string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "valtevia", "jeetupdate.txt");
        if (!File.Exists(path))
        {
            Console.WriteLine("AppUpdater stand-in: no hand-off file at " + path);
            return 1;
        }
        foreach (string part in File.ReadAllText(path).Split('|'))
            Console.WriteLine("AppUpdater stand-in read " + part);
        return 0;
    }
}
