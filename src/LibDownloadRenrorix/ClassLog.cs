using System;
using System.IO;

namespace LibDownloadRenrorix
{
    /// <summary>
    /// The download log: lines gathered while the files are fetched, saved into the download folder
    /// at the end of the download.
    /// </summary>
    public class ClassLog
    {
        private static string _testo = "";
        private static readonly object _lock = new object();

        public static void Addtext(string s)
        {
            lock (_lock)
                _testo += s;
            LogMain.Print(s.Trim());
        }

        /// <summary>
        /// Writes the gathered lines to the file and starts a new log.
        /// </summary>
        public static void Save(string nomeFile)
        {
            lock (_lock)
            {
                try
                {
                    File.WriteAllText(nomeFile, _testo);
                }
                catch (Exception)
                {
                }
                _testo = "";
            }
        }
    }
}
