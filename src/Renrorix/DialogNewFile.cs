/*
 * The form builds its four controls in code. Load shows oldFile in the label and its bare file
 * name in the box. On OK, FormClosing turns the typed name into NewFile beside oldFile and refuses
 * to close while the name is blank.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Renrorix
{
    /// <summary>
    /// Asks another name for a file that should not be overwritten: oldFile is the one that exists,
    /// NewFile the new name in the same folder (DialogResult OK).
    /// </summary>
    public class DialogNewFile : Form
    {
        public string oldFile = "";
        public string NewFile = "";

        private Label lblOld = new Label { Location = new Point(12, 10), Size = new Size(370, 30) };
        private TextBox txtNew = new TextBox { Location = new Point(12, 44), Size = new Size(370, 22) };
        private Button btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(226, 76), Size = new Size(75, 26) };
        private Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(307, 76), Size = new Size(75, 26) };

        public DialogNewFile()
        {
            Text = "New file name";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(394, 112);
            Controls.AddRange(new Control[] { lblOld, txtNew, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            // This runs in Load, not in the constructor, because the caller sets oldFile after
            // construction.
            Load += (s, e) =>
            {
                lblOld.Text = oldFile;
                txtNew.Text = Path.GetFileName(oldFile);
            };
            FormClosing += (s, e) =>
            {
                // Cancel or the close box leaves NewFile unchanged, which is empty unless the
                // caller set it.
                if (DialogResult != DialogResult.OK)
                    return;
                string nome = txtNew.Text.Trim();
                if (nome == "")
                {
                    e.Cancel = true;
                    return;
                }
                // For example, oldFile C:\a\x.txt with the name y.txt gives C:\a\y.txt.
                NewFile = Path.Combine(Path.GetDirectoryName(oldFile), nome);
            };
        }
    }
}
