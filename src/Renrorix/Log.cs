using System;
using System.IO;
using LibPaths;

namespace Renrorix
{
    /// <summary>
    /// The program's log: one file, LogRenrorix.txt, in the app-data folder, started anew by InitLog.
    /// </summary>
    public class Log
    {
        private static readonly object _lock = new object();
        private static string nomefile = "";

        public static void InitLog()
        {
            try
            {
                lock (_lock)
                {
                    nomefile = Path.Combine(ClassPATH.CreaDirAppdataRenrorix(), "LogRenrorix.txt");
                    File.WriteAllText(nomefile, "[" + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + "] InitLog\r\n");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Appends one time-stamped line; nothing is written before InitLog.
        /// </summary>
        public static void printFile(string s)
        {
            try
            {
                lock (_lock)
                {
                    if (nomefile != "")
                        File.AppendAllText(nomefile, "[" + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + "] " + s + "\r\n");
                }
            }
            catch (Exception)
            {
            }
        }

        public static void PrintComRas(string s)
        {
            printFile("ComRas: " + s);
        }
    }
}
