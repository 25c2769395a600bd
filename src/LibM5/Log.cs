using System;

namespace LibM5
{
    /// <summary>
    /// The library's log: lines go to the program's log through Stampa, which the program points
    /// at its own Log.printFile (as it does for usrM5Display.log and LogMain).
    /// </summary>
    public class Log
    {
        public delegate void StampaDel(string s);
        public static StampaDel Stampa;

        public static void printFile(string s)
        {
            try
            {
                if (Stampa != null)
                    Stampa("LibM5: " + s);
            }
            catch (Exception)
            {
            }
        }
    }
}
