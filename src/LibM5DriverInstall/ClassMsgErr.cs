using System;
using System.Windows.Forms;

namespace LibM5DriverInstall
{
    public class ClassMsgErr
    {
        /// <summary>
        /// Writes "class.function: message" to the driver log; with show it also appears in a box
        /// that does not wait for OK.
        /// </summary>
        public static void LogErr(string classe, string funzione, Exception ex, bool show)
        {
            string msg = classe + "." + funzione + ": " + ex.Message;
            Log.Print(msg);
            if (show)
                ClassMessageBoxOkNonBloccante.Show(msg, classe + "." + funzione, MessageBoxIcon.Error);
        }
    }
}
