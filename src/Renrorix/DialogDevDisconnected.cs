/*
 * Lets the user pick one row from a list titled Device disconnected. The caller fills the parallel
 * lists lentry and lcom first, and each index i is shown as "lentry[i]: lcom[i]", e.g. "A: COM3".
 * Selecting a row enables OK and stores the matching lentry value in SelectedEntry.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;


namespace Renrorix
{
    public partial class DialogDevDisconnected
    {
        public List<string> lcom;
        public List<string> lentry;
        public string SelectedEntry;
        private void OK_Button_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void Cancel_Button_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
        private void Dialog1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // OK starts disabled and only a selection enables it, so every close is cancelled
            // until a row is chosen.
            if (!OK_Button.Enabled)
            {
                e.Cancel = true;
            }
        }

        private void Dialog1_Load(object sender, EventArgs e)
        {
            try
            {
                Label1.Text = "";
                // If lentry is shorter than lcom, indexing throws and the catch ends the loop with
                // partial rows.
                int loopTo = lcom.Count - 1;
                for (int i = 0; i <= loopTo; i++)
                    ListBox1.Items.Add(lentry[i] + ": " + lcom[i]);
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
        }

        private void ListBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                OK_Button.Enabled = true;
                // A cleared selection gives index -1, so this throws and SelectedEntry keeps its
                // old value, while OK stays enabled.
                SelectedEntry = lentry[ListBox1.SelectedIndex];
                Label1.Text = SelectedEntry;
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
        }

        public DialogDevDisconnected() : base()
        {
            FormClosing += Dialog1_FormClosing;
            Load += Dialog1_Load;
            lcom = new List<string>();
            lentry = new List<string>();
            SelectedEntry = "";
            InitializeComponent();
        }
    }
}
