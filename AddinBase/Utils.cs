using System;
using System.Diagnostics;
using System.IO;

namespace AddinBase
{
    public static class Utils
    {
        /// <summary>
        /// The folder of the running add-in's assemblies.
        /// </summary>
        public static string AssemblyDirectory
        {
            get { return Path.GetDirectoryName(typeof(Utils).Assembly.Location); }
        }

        private static string LogFile
        {
            get { return Path.Combine(AssemblyDirectory, "addin-log.txt"); }
        }

        public static void Log(string message)
        {
            File.AppendAllText(LogFile, DateTime.Now.ToString("s") + " " + message + Environment.NewLine);
        }

        public static void ClearLog()
        {
            File.WriteAllText(LogFile, "");
        }

        /// <summary>
        /// Opens the page in the user's browser; Mono's Process.Start(url) can't do that on Unix.
        /// </summary>
        public static void OpenUrl(string url)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                Process.Start("xdg-open", url);
            }
            else
            {
                Process.Start(url);
            }
        }
    }
}
