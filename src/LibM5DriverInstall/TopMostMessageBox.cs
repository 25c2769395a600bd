using System.Windows.Forms;
using LibM5DriverInstall;

/// <summary>
/// A message box that stays on top of the other windows.
/// </summary>
public class TopMostMessageBox
{
    public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
    {
        using (var owner = new Form { TopMost = true, ShowInTaskbar = false, Size = new System.Drawing.Size(1, 1), StartPosition = FormStartPosition.CenterScreen, Opacity = 0 })
        {
            owner.Show();
            return MessageBox.Show(owner, text, caption, buttons, icon);
        }
    }

    /// <summary>
    /// Returns at once; the OK box is shown on another thread.
    /// </summary>
    public static void ShowNoBlock(string text, string caption = "", MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.None)
    {
        ClassMessageBoxOkNonBloccante.Show(text, caption, icon);
    }
}
