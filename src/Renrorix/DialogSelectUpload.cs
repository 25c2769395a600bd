/*
 * A small fixed dialog that asks for the path of a file to upload. TextBox1 is public, so the
 * caller reads the chosen path from it after ShowDialog returns. The constructor preloads the last
 * path saved by classUploadFile. The browse button fills the box from an OpenFileDialog. OK stores
 * the trimmed path back before the dialog closes with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LibM5;

namespace Renrorix
{
    /// <summary>
    /// Asks which PC file to upload to the device: TextBox1 holds its path, the last one chosen
    /// (UploadFiles.ini) to begin with.
    /// </summary>
    public class DialogSelectUpload : Form
    {
        public TextBox TextBox1 = new TextBox { Location = new Point(12, 14), Size = new Size(330, 22) };
        private Button btnBrowse = new Button { Text = "...", Location = new Point(348, 13), Size = new Size(32, 24) };
        private Button btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(224, 48), Size = new Size(75, 26) };
        private Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(305, 48), Size = new Size(75, 26) };
        /// <summary>
        /// Persists the last chosen path. It is read once here in the constructor and written on
        /// OK.
        /// </summary>
        private readonly ClassImpostazioniRenrorix.classUploadFile ini = new ClassImpostazioniRenrorix.classUploadFile();

        public DialogSelectUpload()
        {
            Text = "Upload file";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(392, 84);
            Controls.AddRange(new Control[] { TextBox1, btnBrowse, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            string path = "";
            // When Load returns false, no path was stored and the box stays empty.
            if (ini.Load(ref path))
                TextBox1.Text = path;
            btnBrowse.Click += (s, e) =>
            {
                // The picker starts from whatever is typed in the box. The using block disposes it
                // whether or not a file was chosen.
                using (OpenFileDialog dlg = new OpenFileDialog { FileName = TextBox1.Text })
                {
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                        TextBox1.Text = dlg.FileName;
                }
            };
            // Runs on every OK, including Enter through AcceptButton, before the dialog closes.
            // Only the saved copy is trimmed; TextBox1.Text keeps any spaces. Cancel saves
            // nothing.
            btnOK.Click += (s, e) => ini.Save(TextBox1.Text.Trim());
        }
    }
}
