/*
 * The form only displays what the caller filled in before showing it. Load paints PASS green or
 * FAIL red and prints the sent count; on FAIL it also prints the error count, taken from listTx's
 * length. It then lists each listTx entry beside the listRx entry with the same index.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Renrorix
{
    /// <summary>
    /// The result of sending a list file: PASS when every command answered "n,0:OK", otherwise
    /// FAIL; listTx/listRx are the commands shown with their replies (the failed ones on FAIL),
    /// NumCmdSend the commands sent.
    /// </summary>
    public class DialogRenrorixErr : Form
    {
        public List<string> listTx = new List<string>();
        public List<string> listRx = new List<string>();
        public int NumCmdSend;
        public bool PassFail;

        internal Label lblEsito = new Label { Dock = DockStyle.Top, Height = 40, Font = new Font(FontFamily.GenericSansSerif, 16f, FontStyle.Bold), TextAlign = ContentAlignment.MiddleCenter };
        internal Label lblNum = new Label { Dock = DockStyle.Top, Height = 22, TextAlign = ContentAlignment.MiddleCenter };
        internal ListView ListView1 = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
        internal Button btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom, Height = 30 };

        public DialogRenrorixErr()
        {
            ListView1.Columns.Add("Tx", 300);
            ListView1.Columns.Add("Rx", 240);
            // The Fill list is added first and the Top labels after. WinForms docks the last-added
            // control first, so lblEsito ends up topmost, lblNum below it, and the list fills the
            // remaining space.
            Controls.Add(ListView1);
            Controls.Add(lblNum);
            Controls.Add(lblEsito);
            Controls.Add(btnOK);
            AcceptButton = btnOK;
            ClientSize = new Size(560, 400);
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Send result";
            Load += (s, e) =>
            {
                lblEsito.Text = PassFail ? "PASS" : "FAIL";
                lblEsito.BackColor = PassFail ? Color.LimeGreen : Color.Red;
                // For example, 12 commands sent with 2 failures in listTx gives "N° cmds sent: 12,
                // errors: 2".
                lblNum.Text = "N° cmds sent: " + NumCmdSend + (PassFail ? "" : ", errors: " + listTx.Count);
                // A listTx entry with no listRx entry at the same index gets an empty Rx cell
                // instead of an index error.
                for (int i = 0; i < listTx.Count; i++)
                    ListView1.Items.Add(new ListViewItem(new[] { listTx[i], i < listRx.Count ? listRx[i] : "" }) { ForeColor = PassFail ? Color.Green : Color.Red });
            };
        }
    }
}
