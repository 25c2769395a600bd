/*
 * Shows a text in a read-only monospaced box with the file name above it, and can let the user
 * edit that text and write it back to the file. The caller sets Nomefile, Title, Testo and
 * ShowBtnModify before showing the form. The Load handler copies them into the controls, so values
 * set after Load are not shown. btnModify switches the box from viewing to editing, and then to
 * saving.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LibM5;

namespace Renrorix
{
    /// <summary>
    /// Shows a list the device sent (Testo) with the file it was saved to (Nomefile). With
    /// ShowBtnModify the list can be edited and saved back to that file.
    /// </summary>
    public class DialogRichtext : Form
    {
        /// <summary>
        /// Read only in the Load handler; the save in btnModify_Click writes to this path.
        /// </summary>
        public string Nomefile = "";
        public string Title = "";
        public string Testo = "";
        public bool ShowBtnModify = false;

        internal Label lblNomefile = new Label { Dock = DockStyle.Top, Height = 22, TextAlign = ContentAlignment.MiddleLeft };
        /// <summary>
        /// Starts read-only. btnModify_Click uses ReadOnly as its state flag: true means the next
        /// click unlocks the box, false means the next click saves.
        /// </summary>
        internal RichTextBox RichTextBox1 = new RichTextBox { Dock = DockStyle.Fill, ReadOnly = true, WordWrap = false, Font = new Font(FontFamily.GenericMonospace, 9f) };
        internal Button btnModify = new Button { Text = "Modify", Size = new Size(75, 26), Location = new Point(8, 6) };
        internal Button btnClose = new Button { Text = "Close", DialogResult = DialogResult.Cancel, Size = new Size(75, 26), Anchor = AnchorStyles.Top | AnchorStyles.Right };

        public DialogRichtext()
        {
            var barra = new Panel { Dock = DockStyle.Bottom, Height = 38 };
            barra.Controls.AddRange(new Control[] { btnModify, btnClose });
            Controls.Add(RichTextBox1);
            Controls.Add(lblNomefile);
            Controls.Add(barra);
            ClientSize = new Size(560, 480);
            // Placed 83 px left of the bar's width as measured here. The right anchor then keeps
            // that gap when the form is resized.
            btnClose.Location = new Point(barra.Width - 83, 6);
            CancelButton = btnClose;
            StartPosition = FormStartPosition.CenterScreen;
            Load += (s, e) =>
            {
                Text = Title;
                lblNomefile.Text = Nomefile;
                RichTextBox1.Text = Testo;
                btnModify.Visible = ShowBtnModify;
            };
            btnModify.Click += btnModify_Click;
        }

        /// <summary>First click: the list can be edited; second click: it is saved to Nomefile.</summary>
        private void btnModify_Click(object sender, EventArgs e)
        {
            // The first click only unlocks the text and relabels the button; nothing is written.
            if (RichTextBox1.ReadOnly)
            {
                RichTextBox1.ReadOnly = false;
                btnModify.Text = "Save";
                return;
            }
            try
            {
                // The text box breaks lines with "\n", so every break becomes "\r\n" before
                // StringToByte turns the text into bytes. The false argument overwrites the file
                // instead of appending to it.
                My.MyProject.Computer.FileSystem.WriteAllBytes(Nomefile, ClassClientM5.StringToByte(RichTextBox1.Text.Replace("\n", "\r\n")), false);
                RichTextBox1.ReadOnly = true;
                btnModify.Text = "Modify";
            }
            catch (Exception ex)
            {
                // On failure the box stays editable and the button keeps "Save", so the user can
                // correct the path or retry.
                MessageBox.Show(ex.Message, Nomefile, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
    }
}
