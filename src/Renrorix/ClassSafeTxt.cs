using System.Windows.Forms;
using LibClassSafe;

namespace Renrorix
{
    /// <summary>
    /// Appends text to a RichTextBox from any thread and keeps the end in view.
    /// </summary>
    public class ClassSafeTxt
    {
        public void AddAppend(string testo, RichTextBox rtx)
        {
            classSafe.Esegui(rtx, () =>
            {
                rtx.AppendText(testo);
                rtx.SelectionStart = rtx.TextLength;
                rtx.ScrollToCaret();
            });
        }
    }
}
