/*
 * When the form loads, it fills a read-only grid made by DialogWrite.CreaGriglia. Each line of
 * nomefile, read as ISO-8859-1 (code page 28591), goes to ClassFuncEdit.ReadLines, and then the
 * grid's selection is cleared. The caller sets nomefile and Title before showing the form.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using LibEditFuncList;

namespace Renrorix
{
    /// <summary>
    /// Shows a saved function list (FSLST) or quick start list (QSLST), one function a row:
    /// code, enabled (white) or not (red), menu, name and description.
    /// </summary>
    public class DialogRead : Form
    {
        public string nomefile = "";
        public string Title = "";

        internal Label lblNomefile = new Label { Dock = DockStyle.Top, Height = 22, TextAlign = ContentAlignment.MiddleLeft };
        internal DataGridView DataGridView1 = DialogWrite.CreaGriglia(false, "Enabled");
        internal Button btnClose = new Button { Text = "Close", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom, Height = 30 };

        public DialogRead()
        {
            DataGridView1.ReadOnly = true;
            Controls.Add(DataGridView1);
            Controls.Add(lblNomefile);
            Controls.Add(btnClose);
            CancelButton = btnClose;
            ClientSize = new Size(640, 420);
            StartPosition = FormStartPosition.CenterScreen;
            Load += DialogRead_Load;
        }

        private void DialogRead_Load(object sender, EventArgs e)
        {
            Text = Title;
            lblNomefile.Text = nomefile;
            try
            {
                // A read error, or a line on which ReadLines throws, stops the filling at that
                // point and is reported in a box titled with the file name. Rows already added
                // stay in the grid.
                foreach (string riga in File.ReadAllLines(nomefile, Encoding.GetEncoding(28591)))
                    ClassFuncEdit.ReadLines(riga, DataGridView1, false);
                ClassFuncEdit.UnselectDgw(DataGridView1);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, nomefile, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
    }
}
