using System;
using System.Windows.Forms;
using Microsoft.VisualBasic;

namespace Renrorix
{
    public partial class usrRenrorix : System.Windows.Forms.UserControl
    {
        //Controllo eseguito nel thread della form che ha creato il control
        private void _AddTxtCmd(string cmd, LibM5.ClassM5Dut M5Dut, bool enter)
        {
            try
            {
                if (RichTextBox1.InvokeRequired)
                {
                    // Called from another thread, the call is re-run on the thread that owns the
                    // box. The same pattern is used in AppendText and PrintMcpiTx.
                    RichTextBox1.Invoke(new _AddTxtCmdDel(_AddTxtCmd), new object[] { cmd, M5Dut, enter });
                }
                else
                {
                    cmd = cmd.Trim();
                    if (RichTextBox1.Lines.Length > 0)
                    {
                        // Text goes on the current line when that line is blank or is exactly the
                        // bare "MCPI>" prompt. Any other last line gets a line break first, so the
                        // command never joins a previous response.
                        if (string.Compare(RichTextBox1.Lines[RichTextBox1.Lines.Length - 1].Trim(), "", false) == 0)
                        {
                            RichTextBox1.AppendText(cmd);
                        }
                        else if (string.Compare(RichTextBox1.Lines[RichTextBox1.Lines.Length - 1].Trim(), "MCPI>", false) == 0)
                        {
                            RichTextBox1.AppendText(cmd);
                        }
                        else
                        {
                            RichTextBox1.AppendText("\r\n");
                            RichTextBox1.AppendText(cmd);
                        }
                    }
                    else
                    {
                        RichTextBox1.AppendText(cmd);
                    }
                }
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// 4/12/2024 returns true if no communication error occurred
        /// Eseguito nel thread che ha creato il control
        /// </summary>
        public bool AddTxtCmd(string cmd, LibM5.ClassM5Dut M5Dut, bool enter, ref string rx)
        {
            try
            {
                bool isok = false;
                string excep = "";
                string cmdsend = "";
                LibM5.Safe.Control.Text(cmd, txtCmdRenrorix);
                if (enter)
                {
                    lastCmdSended.Add(cmd);
                    PrintMcpiTx(cmd);
                    // Only cmdsend goes to the device. The unmodified cmd is what gets logged,
                    // printed and checked by RestartComm.
                    cmdsend = LibM5.ClassAcode.AccodaPwdIfNoL0(cmd);
                    isok = M5Dut.SendAsyncWait(cmdsend, ref rx, ledCmdAsync, ref excep);
                    // The response is passed through TogliRxOkAcode with the same cmdsend before
                    // display, so it matches what was sent.
                    rx = LibM5.ClassAcode.TogliRxOkAcode(cmdsend, rx);
                    // RestartComm runs after the reply, so a restart or disconnect is only armed
                    // once the command has been answered.
                    RestartComm(cmd, isok, M5Dut);
                    AppendText(rx);
                }
                else
                {
                    // With enter false, nothing is sent. The command is just placed in the input
                    // box and the call counts as success.
                    LibM5.Safe.Textbox.SelectionLength0(txtCmdRenrorix);
                    isok = true;
                }
                return isok;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "usrRenrorix.AddTxtCmd", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
        }

        public bool AddTxtCmdFunction(string cmd, LibM5.ClassM5Dut M5Dut, bool enter, ref string rx)
        {
            try
            {
                bool isok = false;
                string excep = "";
                LibM5.Safe.Control.Text(cmd, txtCmdRenrorix);
                if (enter)
                {
                    lastCmdSended.Add(cmd);
                    PrintMcpiTx(cmd);
                    // Unlike AddTxtCmd, cmd is sent exactly as given, and rx is shown without
                    // TogliRxOkAcode.
                    isok = M5Dut.SendAsyncWait(cmd, ref rx, ledCmdAsync, ref excep);
                    RestartComm(cmd, isok, M5Dut);
                    AppendText(rx);
                }
                else
                {
                    LibM5.Safe.Textbox.SelectionLength0(txtCmdRenrorix);
                    isok = true;
                }
                return isok;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "usrRenrorix.AddTxtCmd", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
        }

        //Chiude la comunicazione se il file inviato all'avvio era un aggiornamento software o uno restart
        public void RestartComm(string lastCmd, bool esito, LibM5.ClassM5Dut M5Dut)
        {
            try
            {
                // Nothing is done when the send failed.
                if (esito)
                {
                    // Matching is case-insensitive and by substring anywhere in the command.
                    // FWUPD=LOADER is tested first, so a line that also contains ATSIC or SSTBY
                    // takes this branch.
                    if (lastCmd.Trim().ToUpper().IndexOf("FWUPD=LOADER") >= 0)
                    {
                        // The entry is keyed by the full command text. This branch stores false
                        // and also starts a disconnect with 1000; the other two only store true.
                        M5Dut.RasDut["RestartComm: " + lastCmd.ToString()] = false;
                        M5Dut.RasDut.StartDisconnectRas(1000, "usrRenrorix.RestartComm");
                    }
                    else if (lastCmd.Trim().ToUpper().IndexOf("ATSIC") >= 0)
                    {
                        M5Dut.RasDut["RestartComm: " + lastCmd.ToString()] = true;
                    }
                    else if (lastCmd.Trim().ToUpper().IndexOf("SSTBY") >= 0)
                    {
                        M5Dut.RasDut["RestartComm: " + lastCmd.ToString()] = true;
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "usrRenrorix.RestartComm", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Takes its argument as object and blocks while polling, so it is meant to run on a worker
        /// thread, not the UI thread.
        /// </summary>
        public void _thStartCommWaitDisconnect(object o)
        {
            try
            {
                classDataRestart data = (classDataRestart)o;
                System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
                sw.Reset();
                sw.Start();
                // Polls every 100 and gives up after MaxSec seconds. For example, with MaxSec 5
                // that is about 50 checks.
                while (data.M5Dut.RasDut.IsConnected == true)
                {
                    System.Threading.Thread.Sleep(100);
                    System.TimeSpan ts = sw.Elapsed;
                    if (ts.TotalSeconds > data.MaxSec)
                    {
                        break;
                    }
                }
                // Runs whether the loop ended by disconnecting or by timing out.
                data.M5Dut.StartWaitRestartRas(0);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "usrRenrorix._thestartComm", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        public void SendTypedTxt(LibM5.ClassM5Dut M5Dut)
        {
            try
            {
                // btnSetClock is disabled for the whole send and re-enabled in finally, even when
                // the send throws.
                LibM5.Safe.Control.Enabled(false, btnSetClock);
                bool isok = false;
                string txSendig = "";
                string rx = "";
                string excep = "";
                string cmdsend = "";
                txSendig = txtCmdRenrorix.Text.Trim();
                // An empty or all-blank input sends nothing and leaves the counters unchanged.
                if (string.Compare(txSendig, "", false) != 0)
                {
                    lastCmdSended.Add(txSendig);
                    PrintMcpiTx(txSendig);
                    cmdsend = LibM5.ClassAcode.AccodaPwdIfNoL0(txSendig);
                    isok = M5Dut.SendAsyncWait(cmdsend, ref rx, ledCmdAsync, ref excep);
                    rx = LibM5.ClassAcode.TogliRxOkAcode(cmdsend, rx);
                    RestartComm(txSendig, isok, M5Dut);
                    AppendText(rx);
                    // The rx count is taken after TogliRxOkAcode, so it is the length of the
                    // displayed response.
                    LibM5.Safe.Control.Text("last  tx: " + txSendig.Length.ToString() + " char, last  rx: " + rx.Length.ToString() + " char", lblcharRx);
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "usrRenrorix.SendTyped", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            finally
            {
                LibM5.Safe.Control.Enabled(true, btnSetClock);
            }
        }

        private void AppendTextNew(string testo)
        {
            ClassSafeTxt _classSafeTxt = new ClassSafeTxt();
            _classSafeTxt.AddAppend(testo, RichTextBox1);
        }

        public static void PrependText(System.Windows.Forms.TextBoxBase textBox, string text)
        {
            // don't do anything if the text is empty
            if (text.Length > 0)
            {
                // remember the old selection positions to restore them later
                var selectionStart = textBox.SelectionStart;
                var selectionLength = textBox.SelectionLength;

                try
                {
                    // move cursor to the beginning
                    textBox.Select(0, 0);

                    // insert the text
                    textBox.SelectedText = text;

                }
                finally
                {
                    // The old selection is put back only when the box has zero width or height.
                    // Otherwise the caret stays just after the inserted text.
                    if (textBox.Width == 0 || textBox.Height == 0)
                    {
                        textBox.Select(selectionStart, selectionLength);
                    }
                }
            }
        }

        //Visualizza la stringa ricevuta, aggiunge a capo in fondo
        private void AppendText(string testo)
        {
            try
            {
                if (RichTextBox1.InvokeRequired)
                {
                    RichTextBox1.Invoke(new AppendTextDel(AppendText), new object[] { testo });
                }
                else
                {
                    // Each response starts on a fresh line. lenTesto is where the response begins,
                    // so only the response gets the error color.
                    RichTextBox1.AppendText("\r");
                    int lenTesto = RichTextBox1.SelectionStart;
                    RichTextBox1.AppendText(testo + "\r\n");
                    RichTextBox1.ScrollToCaret();

                    RichTextBox1.SelectionStart = RichTextBox1.TextLength;
                    if (RichTextBox1.TextLength - lenTesto >= 0)
                    {
                        RichTextBox1.SelectionStart = lenTesto;
                    }
                    else
                    {
                        RichTextBox1.SelectionStart = 0;
                    }
                    // The selection runs from the start of the response to the end of the box,
                    // including the trailing "\r\n".
                    RichTextBox1.SelectionLength = RichTextBox1.TextLength - lenTesto;
                    RichTextBox1.SelectionColor = LibM5.ClassRenrorixError.TextColorError(testo);
                    // Collapse the selection at the end and reset the color to black, so later
                    // appends and typing don't inherit the error color.
                    RichTextBox1.SelectionStart = RichTextBox1.TextLength;
                    RichTextBox1.SelectionColor = System.Drawing.Color.Black;
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "usrRenrorix.AppendText", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void PrintMcpiTx(string tx)
        {
            try
            {
                if (RichTextBox1.InvokeRequired)
                {
                    RichTextBox1.Invoke(new PrintMcpiTxDel(PrintMcpiTx), new object[] { tx });
                }
                else
                {
                    // The box shows the text after MascheraAcode, never the raw tx.
                    tx = LibM5.ClassAcode.MascheraAcode(tx);

                    // The prompt always starts on a new line. Its five characters are then
                    // selected and grayed, and the caret is put back at the end in black before
                    // the command text is written.
                    RichTextBox1.AppendText("\r\nMCPI>");
                    RichTextBox1.ScrollToCaret();
                    RichTextBox1.SelectionStart = RichTextBox1.TextLength;
                    // Steps back over just the "MCPI>" just appended. Only the prompt is grayed,
                    // not earlier text.
                    RichTextBox1.SelectionStart = RichTextBox1.SelectionStart - "MCPI>".Length;
                    RichTextBox1.SelectionLength = "MCPI>".Length;
                    RichTextBox1.SelectionColor = System.Drawing.Color.DarkGray;
                    RichTextBox1.BackColor = System.Drawing.Color.LightGray;
                    RichTextBox1.SelectionStart = RichTextBox1.TextLength;
                    RichTextBox1.SelectionLength = 0;
                    RichTextBox1.ScrollToCaret();
                    RichTextBox1.SelectionColor = System.Drawing.Color.Black;
                    RichTextBox1.BackColor = System.Drawing.Color.White;
                    // A single space separates the prompt from the command.
                    RichTextBox1.AppendText(" " + tx);
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "usrRenrorix.PrintMcpi", MessageBoxButtons.OK, MessageBoxIcon.Hand);

            }
        }

        private void RichTextBox1_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                // Focus is only moved when nothing is selected, so selecting output text to copy
                // it is not disturbed.
                if (RichTextBox1.SelectionLength <= 0)
                {
                    setFocus(enumCtrActive.txtRenrorix);
                }
            }
            catch (System.Exception ex)
            {
            }
        }
        private void RichTextBox1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {

        }

        private void RichTextBox1_MouseEnter(object sender, System.EventArgs e)
        {

        }

        #region "Gestione eventi attivazione focus"

        private void TabControlFlist_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            setFocus(enumCtrActive.listRenrorix);
        }

        private void UsrM5Display1_DisplayMouseClick()
        {
            setFocus(enumCtrActive.Display);
        }

        private void UsrM5Display1_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            setFocus(enumCtrActive.Display);
        }

        private void UsrM5Display1_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
        } 
        #endregion


        private void btnRestartRas_Click(object sender, System.EventArgs e)
        {
            ButtonRestartRasEvent?.Invoke();
        }

        private void btnClose_Click_1(object sender, System.EventArgs e)
        {
            ButtonDisconnectRasEvent?.Invoke();
        }


        private void btnStartDownload_Click(object sender, System.EventArgs e)
        {
            try
            {
                //Esegue la funzione di download
                string srnum = "";
                srnum = M5Dut.ConnM5.srnum;
                UsrDownload1.SaveSetting();
                upDownLoadFile.StartDownloadFiles(pbarDownloadUpload, lblProgBarDownUpload, ledupDwnLoad, btnStartDownload, btnStartUpload, btnStopDwn, null, lblFtsta, srnum, UsrBarDownMulti1, UsrDownload1.chkevent2.Checked, lblNbyteAvalable, lestDebusStato, true); //thread downl
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                // Re-enabled here only when StartDownloadFiles throws. Otherwise the button's
                // state is left to that call, which receives btnStartDownload.
                LibM5.Safe.Control.Enabled(true, btnStartDownload);
            }

        }
        private void btnStartUpload_Click(object sender, System.EventArgs e)
        {
            try
            {
                DialogSelectUpload dlg = new DialogSelectUpload();
                string nameFile = "";
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // The name is trimmed; an empty name is refused before any upload starts.
                    nameFile = dlg.TextBox1.Text.Trim();
                    if (string.Compare(nameFile, "", false) != 0)
                    {
                        upDownLoadFile.StartUpLoadFile(nameFile, pbarDownloadUpload, lblProgBarDownUpload, ledupDwnLoad, btnStartUpload, btnStartDownload, btnStopDwn, null, true, lblNbyteAvalable); //thread upl
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("File name not valid!", "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                // As with download, re-enabled only when StartUpLoadFile throws.
                LibM5.Safe.Control.Enabled(true, btnStartUpload);
            }
        }
        private void btnStopDwn_Click(object sender, System.EventArgs e)
        {
            try
            {
                upDownLoadFile.StopDownloadFile();
            }
            catch (System.Exception ex)
            {

            }
        }


        //==============================Pulsanti======================================
        private bool DividiDtime(string rx, ref string formato, ref string dtime, ref string rtcalc, ref string srnum)
        {
            string[] aSplit;
            bool DividiDtime = default;
            try
            {
                // Needs at least one ';' and four fields. Fields past the fourth are ignored; for
                // example, "a;b;c;d;e" gives formato "a" and srnum "d". On failure the ref
                // arguments keep their values and false is returned.
                if (rx != null && rx.IndexOf(';') >= 0)
                {
                    aSplit = rx.Split(';');
                    if (aSplit != null && aSplit.Length >= 4)
                    {
                        formato = aSplit[0];
                        dtime = aSplit[1];
                        rtcalc = aSplit[2];
                        srnum = aSplit[3];
                        DividiDtime = true;
                    }
                }
            }
            catch (System.Exception ex)
            {

            }
            return DividiDtime;
        }
        private bool Readcmdate(string cmd, LibM5.ClassM5Dut M5Dut, bool enter, ref string rx)
        {
            string excep;
            string cmdsend;
            bool Readcmdate = default;
            try
            {
                excep = "";
                cmdsend = "";
                // Same send and strip sequence as AddTxtCmd, but nothing is logged or printed and
                // RestartComm is not called.
                cmdsend = LibM5.ClassAcode.AccodaPwdIfNoL0(cmd);
                var isok = M5Dut.SendAsyncWait(cmdsend, ref rx, ledCmdAsync, ref excep);
                rx = LibM5.ClassAcode.TogliRxOkAcode(cmdsend, rx);
                return isok;
            }
            catch (System.Exception ex)
            {

            }
            return Readcmdate;
        }
        private void btnSetClock_Click(object sender, System.EventArgs e)
        {
            try
            {
                string rx = "";
                string yyyy;
                string mm;
                string hh;
                string dd;
                string mmin;
                string ss;
                string dtime1;
                string dtime2;
                string formato = "";
                string dtime = "";
                string rtcalc = "";
                string srnum = "";
                string cmd = "";
                btnSetClock.Enabled = false;
                if (M5Dut != null)
                {
                    if (M5Dut.RasDut.IsConnected)
                    {
                        // Four values are read in one line. Their ';'-separated reply is what
                        // DividiDtime expects.
                        cmd = "DTIME=?;DTIME?;RTCAC?;SRNUM?";
                        if (AddTxtCmd(cmd, M5Dut, true, ref rx)) //rx
                        {
                            // An access-level refusal is checked case-insensitively. A refusal or
                            // an unparsable reply ends the click with no message.
                            if (rx.ToUpper().IndexOf("MCPI ACCESS LEVEL NOT VALID") < 0 && DividiDtime(rx, ref formato, ref dtime, ref rtcalc, ref srnum))
                            {

                                // formato must contain '-': the date half is before it and the
                                // time half after it. Splitting first keeps the date's "MM"
                                // (month) apart from the time's "mm" (minutes).
                                dtime1 = formato.Split('-')[0];
                                dtime2 = formato.Split('-')[1];

                                // The clock is read once, so all six fields come from the same
                                // instant and can't straddle a minute or day boundary.
                                System.DateTime Date = DateAndTime.Now;

                                yyyy = Strings.Format(Date, "yyyy");
                                mm = Strings.Format(Date, "MM");
                                dd = Strings.Format(Date, "dd");
                                // HH is 24-hour. Replace is case-sensitive, so only the exact
                                // YYYY/MM/DD and hh/mm/ss placeholders are filled. For example, a
                                // time half "hh:mm:ss" at 09:05:07 becomes "09:05:07".
                                hh = Strings.Format(Date, "HH");
                                mmin = Strings.Format(Date, "mm");
                                ss = Strings.Format(Date, "ss");
                                dtime1 = dtime1.Replace("YYYY", yyyy);
                                dtime1 = dtime1.Replace("MM", mm);
                                dtime1 = dtime1.Replace("DD", dd);
                                dtime2 = dtime2.Replace("hh", hh);
                                dtime2 = dtime2.Replace("mm", mmin);
                                dtime2 = dtime2.Replace("ss", ss);
                                string dtimenow = dtime1 + "-" + dtime2;

                                cmd = "DTIME=" + dtimenow;
                                // The same DTIME assignment is sent twice in one line. rx is
                                // overwritten by this reply.
                                if (AddTxtCmd(cmd + ";" + cmd, M5Dut, true, ref rx))
                                {

                                    // 5.1.16 Valuta se è necessario attivare anche l' RTCAC x aggiungere piccolo offset d tempo
                                    string rxret = "";
                                    // RTCAC is sent only when AggiustaTRtc returns true, using the
                                    // value it places in rxret.
                                    if (classRtc.AggiustaTRtc(srnum, formato, dtime, dtimenow, Date, rtcalc, ref rxret))
                                    {
                                        cmd = "RTCAC=" + rxret;
                                        if (AddTxtCmd(cmd, M5Dut, true, ref rx))
                                        {

                                        }
                                        else
                                        {
                                            System.Windows.Forms.MessageBox.Show(cmd + " error!", "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                        }
                                    }
                                }
                                else
                                {
                                    System.Windows.Forms.MessageBox.Show(cmd + " error!", "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                }
                            }
                        }
                        else
                        {
                            System.Windows.Forms.MessageBox.Show(cmd + " error!", "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }
                    }
                    else
                    {
                        MessageBox.Show("Device not connected!", "", MessageBoxButtons.OK);
                    }
                }
            }
            catch (System.Exception ex)
            {

            }
            finally
            {
                // Runs even after the silent catch, so the button and focus are always restored.
                btnSetClock.Enabled = true;
                setFocus(ctrActive);
            }
        }

        private void btnClearText_Click(object sender, System.EventArgs e)
        {
            try
            {
                btnClearText.Enabled = false;
                LibM5.Safe.RichTexbox.TextClear(RichTextBox1);
                LibM5.Safe.Control.Text("", txtCmdRenrorix);
            }
            catch (System.Exception ex)
            {
            }
            finally
            {
                btnClearText.Enabled = true;
                setFocus(ctrActive);
            }
        }

        /// <summary>
        /// HideCaret is reapplied on each of these events, since the control can show the caret
        /// again after clicks, selection, text changes or focus.
        /// </summary>
        private void RichTextBox_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                System.Windows.Forms.RichTextBox RichTextBox1 = (System.Windows.Forms.RichTextBox)sender;
                if (_hideCaret)
                    HideCaret(RichTextBox1.Handle);
            }
            catch (System.Exception ex)
            {
            }
        }

        private void RichTextBox_Enter(object sender, System.EventArgs e)
        {
            try
            {
                System.Windows.Forms.RichTextBox RichTextBox1 = (System.Windows.Forms.RichTextBox)sender;
                if (_hideCaret)
                    HideCaret(RichTextBox1.Handle);
            }
            catch (System.Exception ex)
            {
            }
        }

        private void RichTextBox_SelectionChanged(object sender, System.EventArgs e)
        {
            try
            {
                System.Windows.Forms.RichTextBox RichTextBox1 = (System.Windows.Forms.RichTextBox)sender;
                if (_hideCaret)
                    HideCaret(RichTextBox1.Handle);
            }
            catch (System.Exception ex)
            {
            }
        }

        private void RichTextBox_TextChanged(object sender, System.EventArgs e)
        {
            try
            {
                System.Windows.Forms.RichTextBox RichTextBox1 = (System.Windows.Forms.RichTextBox)sender;
                if (_hideCaret)
                    HideCaret(RichTextBox1.Handle);
            }
            catch (System.Exception ex)
            {
            }
        }

        private void RichTextBox_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                System.Windows.Forms.RichTextBox RichTextBox1 = (System.Windows.Forms.RichTextBox)sender;
                if (_hideCaret)
                    HideCaret(RichTextBox1.Handle);
            }
            catch (System.Exception ex)
            {
            }
        }


        #region "EveCont"

        private void txtRenrorix_ContextMenuStripChanged(object sender, System.EventArgs e)
        {
            MessageBox.Show(e.ToString());
        }

        private void txtRenrorix_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            setFocus(enumCtrActive.txtRenrorix);
        }

        private void Label4_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            setFocus(enumCtrActive.txtRenrorix);
        }

        private void GroupBox5_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            setFocus(enumCtrActive.txtRenrorix);
        }
        #endregion


        #region "RTXBOX"



        //Forza lo scroll in fondo alla nuova aggiunta di contenuto...
        private void RichTextBox1_SizeChanged(object sender, System.EventArgs e)
        {
            try
            {
                RichTextBox1.ScrollToCaret();
            }
            catch (System.Exception ex)
            {
            }
        }
        #endregion




        #region "Split"
        private void SplitContainer1_SplitterMoved(object sender, System.Windows.Forms.SplitterEventArgs e)
        {
        }

        private void SplitContainer2_SplitterMoved(object sender, System.Windows.Forms.SplitterEventArgs e)
        {
        }
        #endregion


        #region "image"
        private void Button1_Click(object sender, System.EventArgs e)
        {
            try
            {
                Button1.Enabled = false;
                // Convert.ToInt32 rounds each decimal Value to the nearest integer, with halves
                // going to the even number.
                UsrM5Display1.SaveImage(Convert.ToInt32(bx.Value), Convert.ToInt32(by.Value), Convert.ToInt32(nudW.Value), Convert.ToInt32(nudH.Value));
            }
            catch (System.Exception ex)
            {
            }
            finally
            {
                Button1.Enabled = true;
            }
        }
        #endregion
        public void CmdDTIMEActive(bool onOff)
        {
            try
            {
                LibM5.Safe.Control.Visible(onOff, btnSetClock);
                // The clock button and the download area are shown or hidden together.
                ShowDownloadFiles(onOff);
            }
            catch (System.Exception ex)
            {

            }
        }

        private void UsrCflst1_HwsetSended()
        {
            try
            {
                HwsetChangedEvent?.Invoke();
            }
            catch (System.Exception ex)
            {

            }
        }

        private void Button2_Click(object sender, System.EventArgs e)
        {
            M5Dut.RasDut.ReleaseHandles();
        }

        private void M5Flash1_RestartComm()
        {
            doRetstartEvent?.Invoke();
        }

        private void txtRenrorix_TextChanged(object sender, System.EventArgs e)
        {
            try
            {
                // Counts the characters in txtCmdRenrorix, whichever box raised the event.
                lblcharTx.Text = txtCmdRenrorix.TextLength.ToString() + " char";

            }
            catch (System.Exception ex)
            {
            }
        }



        #region "usrConfigFile"
        //Salva la configurazione sul firmware e o file 
        private void UsrConfigFile1_BtnSaveConf(Button btn, string path, bool show)
        {
            Renrorix.ClassConfigFiles.StartConfFile(btn, path, M5Dut, show);
        }

        private void UsrConfigFile1_BtnShowHiddenConf(Button btn)
        {
            Renrorix.ClassConfigFiles.StartHiddenConfFile(btn, M5Dut);
        }

        //Salva la lista dei comandi su comandi su file
        private void UsrConfigFile1_BtnSaveFuncList(Button btn, string path, bool show)
        {
            Renrorix.ClassConfigFiles.StartFuncList(btn, path, M5Dut, show);
        }

        private void UsrConfigFile1_BtnSaveQuickStartFuncList(Button btn, string path, bool show)
        {
            Renrorix.ClassConfigFiles.StartQuickFuncList(btn, path, M5Dut, show);
        }


        private void UsrConfigFile1_BtnLoadFile(Button btn, string filename, bool show)
        {
            Renrorix.ClassConfigFiles.StartLoadFile(btn, filename, M5Dut, this, show, UsrConfigFile1.pbarTot, UsrConfigFile1.lblcmdTot);
        }
        #endregion

        #region "Change Aspect"
        private void Button3_Click(object sender, System.EventArgs e)
        {
            LoadAspectEvent?.Invoke();
        }

        public static void ChangeAspect(LibM5.ClassFormAspect.enumType newtipo, usrRenrorix usrMcpx)
        {

            try
            {
                // The shared tipo is updated before the layout changes. A value not listed below
                // still updates tipo but leaves both split panels as they are.
                LibM5.ClassFormAspect.tipo = newtipo;
                switch (newtipo)
                {
                    case LibM5.ClassFormAspect.enumType.SoloDisplay:
                        usrMcpx.SplitUpDown.Panel2Collapsed = true;
                        usrMcpx.SpliRenrorixDisplay.Panel1Collapsed = true;
                        break;
                    case LibM5.ClassFormAspect.enumType.DisplayEConsolRenrorix:
                        usrMcpx.SplitUpDown.Panel2Collapsed = true;
                        usrMcpx.SpliRenrorixDisplay.Panel1Collapsed = false;
                        break;
                    case LibM5.ClassFormAspect.enumType.All:
                        usrMcpx.SplitUpDown.Panel2Collapsed = false;
                        usrMcpx.SpliRenrorixDisplay.Panel1Collapsed = false;
                        break;
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "ClassFormAspect.ChangeAspect", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }

        }

        private void Button5_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (M5Dut.ConnM5 != null)
                {
                    M5Dut.ConnM5.CloseSocket();
                }
            }
            catch (System.Exception ex)
            {
            }
        }
        #endregion



        private void Panel4_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
        }

        private void UsrConfigFile1_Load(object sender, System.EventArgs e)
        {
        }
    }
}
