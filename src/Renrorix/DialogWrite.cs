/*
 * Lets the user choose which functions of a list are enabled before the list is sent. The caller
 * fills nomefile, listTxCmd and descColEnable, then shows the form. On Load,
 * ClassFuncEdit.ReadLines parses each line into a grid row and returns a classDataWrite, which is
 * kept in righe in the same order. Ticking a box commits at once and recolours the row. Send
 * copies every checkbox back into righe by index, then builds listcmdNew with
 * classDataWrite.getVal. The caller reads listcmdNew after DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LibEditFuncList;

namespace Renrorix
{
    /// <summary>
    /// Edits a function list (FSLST) or quick start list (QSLST) before it is sent: listTxCmd are
    /// the file's lines, one function each; the column descColEnable ("FNESS=" or "QSFNS=") ticks
    /// which are on. OK gives listcmdNew, one "FNESS=code;NAME=0/1" line per function.
    /// </summary>
    public class DialogWrite : Form
    {
        public string nomefile = "";
        public List<string> listTxCmd = new List<string>();
        public string descColEnable = "";
        /// <summary>
        /// Stays empty unless Send is clicked.
        /// </summary>
        public List<string> listcmdNew = new List<string>();

        /// <summary>
        /// btnOK pairs righe[i] with grid row i, so it relies on the entries and the rows being in
        /// the same order.
        /// </summary>
        private readonly List<ClassFuncEdit.classDataWrite> righe = new List<ClassFuncEdit.classDataWrite>();
        internal Label lblNomefile = new Label { Dock = DockStyle.Top, Height = 22, TextAlign = ContentAlignment.MiddleLeft };
        /// <summary>
        /// Built in a field initializer, before the caller can set descColEnable. The column header
        /// is filled in later by DialogWrite_Load.
        /// </summary>
        internal DataGridView DataGridView1 = CreaGriglia(true, "");
        internal Button btnOK = new Button { Text = "Send", DialogResult = DialogResult.OK, Size = new Size(90, 26), Location = new Point(8, 6) };
        internal Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Size = new Size(90, 26), Location = new Point(104, 6) };

        /// <summary>The five columns ClassFuncEdit.ReadLines fills: code, enabled, menu, name, description.</summary>
        internal static DataGridView CreaGriglia(bool colEnableBoolean, string descColEnable)
        {
            // With adding and deleting rows disabled, the grid keeps exactly the rows Load put in,
            // which keeps the index pairing with righe intact.
            var dgv = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells };
            dgv.Columns.Add("Code", "Code");
            // true gives a checkbox column; false gives a plain text column with the same name.
            // This form always passes true.
            if (colEnableBoolean)
                dgv.Columns.Add(new DataGridViewCheckBoxColumn { Name = "Enabled", HeaderText = descColEnable });
            else
                dgv.Columns.Add("Enabled", descColEnable);
            dgv.Columns.Add("Menu", "Menu");
            dgv.Columns.Add("Name", "Name");
            dgv.Columns.Add("Desc", "Description");
            return dgv;
        }

        public DialogWrite()
        {
            var barra = new Panel { Dock = DockStyle.Bottom, Height = 38 };
            barra.Controls.AddRange(new Control[] { btnOK, btnCancel });
            Controls.Add(DataGridView1);
            Controls.Add(lblNomefile);
            Controls.Add(barra);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(640, 420);
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Send function list";
            Load += DialogWrite_Load;
            // A checkbox edit is normally committed only when the cell loses focus. Committing on
            // the dirty state makes CellValueChanged fire on every click.
            DataGridView1.CurrentCellDirtyStateChanged += (s, e) => DataGridView1.CommitEdit(DataGridViewDataErrorContexts.Commit);
            DataGridView1.CellValueChanged += (s, e) =>
            {
                // Column 1 is the Enabled column. A RowIndex of -1 is the header row, so it is
                // skipped.
                if (e.RowIndex >= 0 && e.ColumnIndex == 1)
                    ClassFuncEdit.SetColor(e.RowIndex, Convert.ToBoolean(DataGridView1.Rows[e.RowIndex].Cells[1].Value), DataGridView1);
            };
            btnOK.Click += (s, e) =>
            {
                // Only the checkbox column is copied back; other cell edits do not reach righe.
                for (int i = 0; i < righe.Count; i++)
                    righe[i].enabled = Convert.ToBoolean(DataGridView1.Rows[i].Cells[1].Value);
                listcmdNew = ClassFuncEdit.classDataWrite.getVal(righe);
            };
        }

        private void DialogWrite_Load(object sender, EventArgs e)
        {
            lblNomefile.Text = nomefile;
            // Set here because descColEnable is assigned by the caller after the grid was created.
            DataGridView1.Columns[1].HeaderText = descColEnable;
            foreach (string riga in listTxCmd)
            {
                // Lines for which ReadLines returns null get no entry in righe.
                ClassFuncEdit.classDataWrite d = ClassFuncEdit.ReadLines(riga, DataGridView1, true);
                if (d != null)
                    righe.Add(d);
            }
            // Called once, after all rows are in.
            ClassFuncEdit.UnselectDgw(DataGridView1);
        }
    }
}
