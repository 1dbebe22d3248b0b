using System;
using System.IO;

namespace PrideNex
{
    /// <summary>
    /// Appends timestamped lines to a log file, making its folder where it is missing.
    /// </summary>
    public static class LogFile
    {
        private static readonly object locker = new object();

        #region WriteLog
        public static void WriteLog(string path, string message)
        {
            // The callers name the folder with a backslash, which is no separator on Unix.
            path = path.Replace('\\', Path.DirectorySeparatorChar);
            lock (locker)
            {
                string folder = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                File.AppendAllText(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
            }
        }
        #endregion
    }
}
