using System.Windows.Forms;
using LibM5DriverInstall;

namespace M5FlashLib
{
    public static class Module1
    {
        /// <summary>
        /// Shows an error report in a top-most box without waiting for OK, so the flashing thread
        /// that reports it goes on.
        /// </summary>
        public static void MsgErr(string s)
        {
            ClassMessageBoxOkNonBloccante.Show(s, "M5FlashLib", MessageBoxIcon.Error);
        }
    }
}
