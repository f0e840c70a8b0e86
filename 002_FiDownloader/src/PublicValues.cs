/*
 * Holds state shared across the app: the logger, temp file paths, command-line flags, the download
 * URI and cookie. It also has helpers that register paths for deletion and end the process.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;

namespace FiDownloader
{
    class PublicValues
    {
        internal static FiLog myFiLoger;

        /// <summary>
        /// The log path is the temp folder plus the executable's name without its extension.
        /// </summary>
        internal static string sPathFiLog = Path.Combine(Path.GetTempPath(),
                               Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().Location));
        internal static string sPathResultFile = Path.Combine(Path.GetTempPath(), "firesultdranenix");

        internal static string sPathCookieFile = Path.Combine(Path.GetTempPath(), "FiCookie");

        public static bool bOnly_Download;
        public static bool bTest_Txt_File;

        public static Uri Uri_Principal { get; internal set; }
        public static string Uri_Cookie { get; internal set; }

        internal static void WritePathToDelete(string inPathToDelete)
        {
            // Appends one path per line to a list file in the local app data temp folder, so
            // repeated runs add duplicate lines.
            string sPathFile = Path.Combine(Environment.GetEnvironmentVariable("LOCALAPPDATA"), "temp\\DralaliaPathToDelete.txt");
            StreamWriter sw = new StreamWriter(sPathFile, true);
            sw.WriteLine(inPathToDelete);
            sw.Close();
        }

        internal static void ExitAppli(FiExitCode error)
        {
            // Environment.Exit ends the process at once, so code after any call to ExitAppli never
            // runs.
            Application.Current.Shutdown((int)error);
            Environment.Exit((int)error);
        }
    }
}
