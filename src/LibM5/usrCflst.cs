/*
 * Shows and edits the device's configuration list as plain text. Read and Send each disable both
 * buttons and run on a pool thread. Read sends one CFLST request and fills the text box with the
 * parsed reply. Send takes a copy of the text, sends each non-blank line as its own command, and
 * counts the replies. Both finish by updating the label and re-enabling the buttons through
 * classSafe.Esegui, and Send then raises HwsetSended.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using LibClassSafe;

namespace LibM5
{
    /// <summary>
    /// The configuration-list view: Read shows the M5's configuration list (CFLST, one KEY=value
    /// line each); Send sends the lines, edited or not, back to the M5 one frame per line and then
    /// raises HwsetSended. M5Dut is the device it talks to.
    /// </summary>
    public class usrCflst : UserControl
    {
        public delegate void HwsetSendedEventHandler();
        public event HwsetSendedEventHandler HwsetSended;

        public ClassM5Dut M5Dut;

        private readonly TextBox txt = new TextBox { Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 9f) };
        private readonly Button btnRead = new Button { Text = "Read", Width = 80 };
        private readonly Button btnSend = new Button { Text = "Send", Width = 80 };
        private readonly Label lbl = new Label { AutoSize = true, Padding = new Padding(6) };

        public usrCflst()
        {
            var barra = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 32 };
            barra.Controls.AddRange(new Control[] { btnRead, btnSend, lbl });
            Controls.Add(txt);
            Controls.Add(barra);
            btnRead.Click += (s, e) => Avvia(Leggi);
            btnSend.Click += (s, e) => Avvia(Invia);
        }

        /// <summary>
        /// Both buttons stay disabled until the worker's final lambda re-enables them, so a read or
        /// send cannot be started again while one runs. The text is read here, on the click, and
        /// passed as the work item's state, so the worker reads no control directly. Nothing
        /// happens while M5Dut is null.
        /// </summary>
        private void Avvia(WaitCallback lavoro)
        {
            if (M5Dut == null)
                return;
            btnRead.Enabled = false;
            btnSend.Enabled = false;
            ThreadPool.QueueUserWorkItem(lavoro, txt.Text);
        }

        private void Leggi(object o)
        {
            string rx = "";
            string dtms = "";
            string cmd = ClassAcode.AccodaPwdIfNoL0("CFLST");
            bool ok = M5Dut.SendAsyncWait(cmd, ref rx, null, ref dtms);
            rx = ClassAcode.TogliRxOkAcode(cmd, rx);
            classSafe.Esegui(this, () =>
            {
                // The text is replaced only on success. On failure the old text stays, and the
                // label shows the reply instead.
                if (ok)
                    txt.Text = string.Join("\r\n", ClassRENRORIX.CFLST(rx));
                lbl.Text = ok ? "CFLST [" + dtms + "]" : "CFLST: " + rx;
                lbl.ForeColor = ok ? ClassRenrorixError.TextColorError(rx) : Color.Red;
                btnRead.Enabled = true;
                btnSend.Enabled = true;
            });
        }

        private void Invia(object o)
        {
            int nOk = 0;
            int nErr = 0;
            foreach (string riga in ClassRENRORIX.CFLST(Convert.ToString(o)))
            {
                if (riga.Trim() == "")
                    continue;
                string rx = "";
                string dtms = "";
                string cmd = ClassAcode.AccodaPwdIfNoL0(riga.Trim());
                bool ok = M5Dut.SendAsyncWait(cmd, ref rx, null, ref dtms);
                rx = ClassAcode.TogliRxOkAcode(cmd, rx);
                if (ok)
                {
                    // Every piece of the reply must contain a comma followed by exactly 0:OK:
                    // "X,0:OK" passes, while "X,1:ERR" or a piece with no comma fails the line. A
                    // reply that splits into no pieces leaves ok true.
                    foreach (string f in ClassSplitRenrorix.SplitCmd(rx))
                        ok &= f.IndexOf(',') >= 0 && f.Substring(f.IndexOf(',') + 1) == "0:OK";
                }
                if (ok)
                    nOk++;
                else
                    nErr++;
            }
            // The summary is green only with zero errors.
            classSafe.Esegui(this, () =>
            {
                lbl.Text = "Sent: " + nOk + " ok, " + nErr + " errors";
                lbl.ForeColor = nErr == 0 ? Color.Green : Color.Red;
                btnRead.Enabled = true;
                btnSend.Enabled = true;
                // Raised after every Send, including one where some lines failed.
                HwsetSended?.Invoke();
            });
        }
    }
}
