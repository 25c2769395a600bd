/*
 * Wrappers that route control changes through classSafe.Esegui, so they may be called from any
 * thread.
 */
using LibClassSafe;
using WF = System.Windows.Forms;

namespace LibDownloadRenrorix.Safe
{
    /// <summary>
    /// Thread-safe setters for controls; each one hands on to LibClassSafe.classSafe.
    /// </summary>
    public static class Control
    {
        public static void Text(string value, WF.Control ctrl)
        {
            classSafe.ControlText(value, ctrl);
        }

        public static void Visible(bool value, WF.Control ctrl)
        {
            // The wrapper does not wait for the change; from another thread it is only posted.
            classSafe.Esegui(ctrl, () => ctrl.Visible = value);
        }
    }

    public static class Textbox
    {
        public static void AppendText(string value, WF.TextBox ctrl)
        {
            classSafe.Esegui(ctrl, () => ctrl.AppendText(value));
        }
    }
}
