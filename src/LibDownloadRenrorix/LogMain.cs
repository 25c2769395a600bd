using System;

namespace LibDownloadRenrorix
{
    /// <summary>
    /// The library's log: lines go to the program's log through Stampa.
    /// </summary>
    public class LogMain
    {
        public delegate void StampaDel(string s);
        public static StampaDel Stampa;

        public static void Print(string s)
        {
            try
            {
                if (Stampa != null)
                    Stampa("LibDownloadRenrorix: " + s);
            }
            catch (Exception)
            {
            }
        }
    }
}
