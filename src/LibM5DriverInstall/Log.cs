/*
 * Keeps a timestamped text log in the directory returned by
 * LibPaths.ClassPATH.CreaDirAppdataRenrorix. Init must run first. It creates that directory if it
 * is missing, stores the log path in static state and starts a fresh file. Print then appends
 * lines to that file, and until the path is set it writes nothing. All errors are swallowed.
 */
using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;


namespace LibM5DriverInstall
{
    public class Log
    {
        /// <summary>
        /// An empty or null path disables Print, so logging stays off until Init succeeds.
        /// </summary>
        private static string nomefile = "";
        public Log()
        {
        }
        public static void Init()
        {
            try
            {
                string dirname = LibPaths.ClassPATH.CreaDirAppdataRenrorix();
                if (dirname != null)
                {
                    if (!My.MyProject.Computer.FileSystem.DirectoryExists(dirname))
                        My.MyProject.Computer.FileSystem.CreateDirectory(dirname);
                }
                // The path is built from a second call to CreaDirAppdataRenrorix rather than from
                // dirname.
                nomefile = My.MyProject.Computer.FileSystem.CombinePath(LibPaths.ClassPATH.CreaDirAppdataRenrorix(), "LogDriver.txt");
                if (nomefile != null && Operators.CompareString(nomefile, "", false) != 0)
                    My.MyProject.Computer.FileSystem.WriteAllText(nomefile, "[" + FormatNow() + "] Init\r\n", false);
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
        }
        public static string FormatNow()
        {
            string result = default;
            try
            {
                // Seconds use "s" with no padding, so nine seconds and 42 ms after 14:07 gives
                // "14:07:9:042".
                result = Strings.Format(DateAndTime.Now, "dd/MM/yyyy") + " " + Strings.Format(DateAndTime.Now, "HH:mm:s:fff");
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }

            // If formatting fails this returns null, and the caller's string concatenation then
            // treats it as empty.
            return result;
        }

        public static void Print(string s)
        {
            try
            {
                if (nomefile != null && Operators.CompareString(nomefile, "", false) != 0)
                    My.MyProject.Computer.FileSystem.WriteAllText(nomefile, "[" + FormatNow() + "] " + s + "\r\n", true);
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
        }
    }
}
