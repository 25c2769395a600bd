using System;
using System.IO;
using LibPaths;

namespace M5FlashLib
{
    public static class Module1
    {
        private static readonly object logLock = new object();

        /// <summary>
        /// Logs an error report, with its time, to LogM5Flash.txt in Renrorix's app-data folder; the
        /// flashing thread that reports it goes on (the user sees the run's own error text).
        /// </summary>
        public static void MsgErr(string s)
        {
            try
            {
                string dir = ClassPATH.CreaDirAppdataRenrorix();
                lock (logLock)
                    File.AppendAllText(Path.Combine(dir, "LogM5Flash.txt"), "[" + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + "] " + s + "\r\n");
            }
            catch (Exception)
            {
            }
        }
    }
}
