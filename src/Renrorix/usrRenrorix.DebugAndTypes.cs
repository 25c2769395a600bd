using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Renrorix
{
    public partial class usrRenrorix : UserControl
    {

        public delegate void RefreshCflstEventHandler();

        private void Button4_Click(object sender, EventArgs e)
        {
            LibM5.Safe.Control.Enabled(false, btnOpenFolderFtp);
            int vendor = 0;
            // Set before the try so the error box still has a title if building the full URL
            // throws, as it does when M5Dut or RasDut is null.
            string URL = "ftp://MV:";
            try
            {
                vendor = Conversions.ToInteger("0");
                // The vendor number is padded to eight digits and goes in the password part for
                // user MV. For example, 42 becomes "00000042".
                URL = "ftp://MV:" + Strings.Format(vendor, "00000000") + "@" + M5Dut.RasDut.IpAddress;
                System.Diagnostics.Process.Start(URL);
                LibM5.Safe.Control.Enabled(true, btnOpenFolderFtp);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Open folder: " + URL, MessageBoxButtons.OK, MessageBoxIcon.Error);
                LibM5.Safe.Control.Enabled(true, btnOpenFolderFtp);
            }
        }

        private void TabPageDebug_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The flag is set, then shown, then saved. Errors are dropped, so if SaveLterm fails the
        /// new value stays in memory and on the label but is not stored.
        /// </summary>
        private void Button4_Click_1(object sender, EventArgs e)
        {
            try
            {
                M5Dut.ConnType.LtermOnClose = true;
                printLtermOnclose();
                M5Dut.ConnType.SaveLterm();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Same order as Button4_Click_1, with the flag cleared instead of set.
        /// </summary>
        private void Button6_Click(object sender, EventArgs e)
        {
            try
            {
                M5Dut.ConnType.LtermOnClose = false;
                printLtermOnclose();
                M5Dut.ConnType.SaveLterm();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Refreshes the LtermOnClose label every time the control is shown, so changes made while
        /// it was hidden appear. The constructor wires this handler.
        /// </summary>
        private void usrRenrorix_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                if (this.Visible)
                {
                    printLtermOnclose();
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void chkLogRasEnabled_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Nothing reaches the device until the check box has a window handle, so a value
                // set while the form is being built does not overwrite LogRasEnabled.
                if (chkLogRasEnabled.IsHandleCreated)
                {
                    M5Dut.RasDut.LogRasEnabled = chkLogRasEnabled.Checked;
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void txtlinkStat_TextChanged(object sender, EventArgs e)
        {
        }

        private void txtLogRas_TextChanged(object sender, EventArgs e)
        {

        }

        private void Button8_Click(object sender, EventArgs e)
        {
            try
            {
                txtlog.Clear();
            }
            catch (Exception ex)
            {
            }
        }

        private void Button7_Click(object sender, EventArgs e)
        {
            try
            {
                // Clipboard.SetText throws on empty text, so with an empty log this click does
                // nothing.
                My.MyProject.Computer.Clipboard.SetText(txtlog.Text);
            }
            catch (Exception ex)
            {
            }
        }

        private void Button9_Click(object sender, EventArgs e)
        {
            try
            {
                // disposeTh runs on a pool thread, so the UI thread does not wait through the 8000
                // ms (8 s) timeout. tOAL.form is null if the control is not on a form.
                var tOAL = new LibM5.ClassConnRas.dataDispose();
                tOAL.form = this.FindForm();
                tOAL.timeoutms = 8000;
                ThreadPool.QueueUserWorkItem(M5Dut.RasDut.disposeTh, tOAL);
            }
            catch (Exception ex)
            {
            }
        }


        private void lblDeviceIp_Click(System.Object sender, System.EventArgs e)
        {

        }

        private void upDownLoadFile_DownloadFinish(int N)
        {

        }

        public void ImpostaLingua()
        {
            string menuLabel = "#usrRenrorix.ImpostaLingua";
            try
            {
                // GetTraduction takes this box by ref. Whatever it leaves in the local is written
                // back to GroupBoxMenu.
                GroupBox groupBoxMenu = GroupBoxMenu;
                LibM5Language.ClassLingua.GetTraduction(menuLabel, ref groupBoxMenu);
                GroupBoxMenu = groupBoxMenu;
                // Every text is looked up under the same menuLabel key. The first failure skips
                // the remaining controls, including the two child controls.
                LibM5Language.ClassLingua.GetTraduction(menuLabel, labelRenrorixConsole);
                LibM5Language.ClassLingua.GetTraduction(menuLabel, TabPageCongigFiles);
                LibM5Language.ClassLingua.GetTraduction(menuLabel, TabPageDatalogger);
                LibM5Language.ClassLingua.GetTraduction(menuLabel, lblDownload);
                LibM5Language.ClassLingua.GetTraduction(menuLabel, labelStop);
                LibM5Language.ClassLingua.GetTraduction(menuLabel, lblUpload);
                LibM5Language.ClassLingua.GetTraduction(menuLabel, labelOpenFolder);
                LibM5Language.ClassLingua.GetTraduction(menuLabel, ToolTip1, btnSetClock);
                LibM5Language.ClassLingua.GetTraduction(menuLabel, ToolTip1, btnClearText);
                LibM5Language.ClassLingua.GetTraduction(menuLabel, ToolTip1, btnReloadCflst);
                UsrConfigFile1.ImpostaLingua();
                UsrDownload1.ImpostaLingua();
            }
            catch (Exception ex)
            {
            }

        }

        public void ShowHFLST(string modsv)
        {
            try
            {
                LibM5.Safe.Control.Visible(false, UsrConfigFile1.gprxHiddenConfList);
            }
            catch (Exception ex)
            {
            }
        }

        private void btnReloadCflst_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Null while nothing subscribes.
                if (RefreshCflstEvent != null)
                    RefreshCflstEvent();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// History of sent commands, kept in the order they were first sent, with no duplicates.
        /// lastCmdSendedIdx is -1 while the list is empty and equals Count after each new entry.
        /// </summary>
        public class classlastCmdSended
        {
            public List<string> listCmdSended;
            public int lastCmdSendedIdx;

            public classlastCmdSended()
            {
                listCmdSended = new List<string>();
                lastCmdSendedIdx = -1;
            }


            public int n
            {
                get
                {
                    return listCmdSended.Count;
                }
            }

            public void Add(string cmd)
            {
                try
                {
                    // A repeated command keeps its first position and leaves lastCmdSendedIdx
                    // where it was.
                    if (IsInList(cmd) == false)
                    {
                        listCmdSended.Add(cmd);
                        // One past the newest, so the first Up recalls the newest.
                        lastCmdSendedIdx = listCmdSended.Count;
                    }
                }
                catch (Exception ex)
                {


                }
            }

            private bool IsInList(string cmd)
            {
                try
                {
                    int i;
                    // The match is ordinal and case-sensitive, so "dir" and "DIR" are kept as two
                    // entries.
                    for (i = 0; i <= listCmdSended.Count - 1; i++)
                    {
                        if (listCmdSended[i] == cmd)
                        {
                            return true;
                        }
                    }
                    return false;
                }
                catch (Exception ex)
                {

                }
                return false;
            }
        }

        public delegate void AddTxtCmdLastDel(LibM5.ClassM5Dut M5Dut);

        private void txtPhoneBook_TextChanged(object sender, EventArgs e)
        {
        }

        private void Button10_Click(object sender, EventArgs e)
        {
            try
            {
                ClassFlistValue.StartFlistValues(Button10, M5Dut, Flist, false);
            }
            catch (Exception ex)
            {
            }
        }

        private void M5Flash1_Load(object sender, EventArgs e)
        {
        }

        public class classDataRestart
        {
            public string lastCmd;
            public bool esito;
            public LibM5.ClassM5Dut M5Dut;
            public double MaxSec;

            public classDataRestart()
            {
            }
        }

        public delegate void ButtonRestartRasEventHandler();

        public delegate void ButtonDisconnectRasEventHandler();

        public delegate void doRetstartEventHandler();

        public delegate void HwsetChangedEventHandler();


        /// <summary>
        /// Keeps one CSV log per serial number of paired PC and device clock readings. From the
        /// drift between two readings it works out a new RTCAC value.
        /// </summary>
        public class classRtc
        {
            private const string extension = ".csv";

            public classRtc()
            {
            }

            /// <summary>
            /// Reads the integer before the first ':' of RTCALC into RTCALCint; for example,
            /// "-15:3" gives -15. Text without ':' (even a plain "12"), empty text, and a first
            /// part that is not an integer all return false and leave RTCALCint unchanged.
            /// </summary>
            private static bool GetRtcacValue(string RTCALC, ref int RTCALCint)
            {
                try
                {
                    if (RTCALC is null == false && RTCALC.Trim() != "")
                    {
                        if (RTCALC.Trim().IndexOf(':') >= 0)
                        {
                            string[] vals = RTCALC.Trim().Split(Convert.ToChar(":"));
                            if (vals is null == false)
                                RTCALC = vals[0];

                            int rtcalclocint;
                            if (int.TryParse(RTCALC, out rtcalclocint) == true)
                            {
                                RTCALCint = rtcalclocint;
                                return true;
                            }
                            else
                                return false;


                        }
                        else
                            return false;
                    }

                    return false;
                }
                catch (Exception ex)
                {
                }

                return false;
            }

            /// <summary>
            /// Returns d1 minus d2 in whole seconds; the result is positive when d1 is later. On
            /// failure it returns 0.
            /// </summary>
            private static int TimeDifferenceSec(DateTime d1, DateTime d2)
            {
                try
                {
                    // Fractions of a second are dropped before subtracting. So 10:00:05.9 minus
                    // 10:00:00.1 gives 5, not 6.
                    var dn1 = new DateTime(d1.Year, d1.Month, d1.Day, d1.Hour, d1.Minute, d1.Second);
                    var dn2 = new DateTime(d2.Year, d2.Month, d2.Day, d2.Hour, d2.Minute, d2.Second);

                    TimeSpan diff = dn1.Subtract(dn2);
                    return (int)Math.Round(diff.TotalSeconds);
                }
                catch (Exception ex)
                {
                }

                return 0;
            }


            //RTCALC = N+:R-(:Q)   N = number for P/N calculation. R = reverse polarity wide update [-N,+N]. Q = Q =reverse polarity reset value.
            public static bool AggiustaTRtc(string srnum, string dtFormatConv, string dtConvNowStr, string dtPcNowStr, DateTime dtPcNow, string RTCALC, ref string newRTCALC)
            {
                // Returns true, and sets newRTCALC, only when the last logged reading is at least
                // a day old and the drift since then is within 240. Every path that gets a parsed
                // device time appends one log line, and the next call measures from that line's PC
                // time. As a result, calls less than a day apart never adjust.
                try
                {
                    // Each string has the form "format;value" that dataOraStrToDate expects.
                    // formatdtPcNow also fills the first two log columns.
                    string formatdtPcNow = dtFormatConv + ";" + dtPcNowStr;
                    string formatdtConvNowStr = dtFormatConv + ";" + dtConvNowStr;

                    int rtcalcvalue = 0;
                    int delta = 0;               //RTCALC give increment

                    DateTime tempRtc = default(DateTime);
                    if (dataOraStrToDate(formatdtConvNowStr, ref tempRtc))
                    {
                        // Device time minus PC time, in seconds. It is positive when the device is
                        // ahead.
                        int deltaConvPc = TimeDifferenceSec(tempRtc, dtPcNow);
                        DateTime lastDtime = default(DateTime);
                        // A missing file, a file holding only the header, or an unreadable last
                        // line all lead to the else branch. That branch rewrites the file starting
                        // from a fresh header.
                        if (LoadLastDtime(srnum, ref lastDtime))
                        {
                            int deltaCOnvFileSec = TimeDifferenceSec(dtPcNow, lastDtime);
                            // 86400 s, one day.
                            if (deltaCOnvFileSec >= 60 * 60 * 24)
                            {
                                if (GetRtcacValue(RTCALC, ref rtcalcvalue))
                                {
                                    // Drift in parts per million. The double casts avoid integer
                                    // division, and the divisor is at least 86400. For example, 9
                                    // s ahead over 86400 s gives 9 / 86400 * 1e6 = 104.17, rounded
                                    // to 104.
                                    delta = (int)Math.Round((double)(deltaConvPc) / (double)(deltaCOnvFileSec) * 1000000.0d);
                                    // A drift beyond ±240 is not applied. It is logged with adjust
                                    // 0 and new value 0.
                                    if (Math.Abs(delta) <= 240)
                                    {
                                        // For example, RTCAC 50 and drift 104 give -54. The result
                                        // is then clamped to ±240, so -200 - 104 = -304 becomes
                                        // -240.
                                        int newrtc = rtcalcvalue - delta;
                                        if (newrtc > 240)
                                            newrtc = 240;
                                        if (newrtc < -240)
                                            newrtc = -240;

                                        newRTCALC = newrtc.ToString();
                                        // Logs the old RTCAC, the drift and the new value. The PC
                                        // time on this line is where the next measurement starts.
                                        SaveLastDtime(srnum, formatdtPcNow, RTCALC,
                                                dtConvNowStr, dtPcNowStr,
                                                deltaConvPc, deltaCOnvFileSec, delta.ToString(), newRTCALC);
                                        return true;
                                    }
                                    else
                                    {
                                        // The device's clock was just set: the next drift is measured from now.
                                        SaveLastDtime(srnum, formatdtPcNow, RTCALC, dtConvNowStr, dtPcNowStr, deltaConvPc, deltaCOnvFileSec, "0", "0");
                                        return false;
                                    }
                                }
                                else
                                {
                                    // Even when RTCAC cannot be read, the reading is logged, with
                                    // elapsed 0.
                                    MessageBox.Show("RTCAC value error!\r\nRTCAC=" + RTCALC, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    SaveLastDtime(srnum, formatdtPcNow, RTCALC, dtConvNowStr, dtPcNowStr, deltaConvPc, 0, "0", "0");
                                    return false;
                                }
                            }
                            else
                            {
                                // Far aggiornare. The device's clock was just set: the next drift is measured from now.
                                SaveLastDtime(srnum, formatdtPcNow, RTCALC, dtConvNowStr, dtPcNowStr, deltaConvPc, deltaCOnvFileSec, "0", "0");
                                return false;
                            }
                        }
                        else
                        {
                            // Crea file
                            CreateHeader(srnum);
                            SaveLastDtime(srnum, formatdtPcNow, RTCALC, dtConvNowStr, dtPcNowStr, deltaConvPc, 0, "0", "0");
                            return false;
                        }
                    }

                    return false;
                }
                catch (Exception ex)
                {
                }

                return false;
            }


            /// <summary>
            /// Builds RTCAC\Rtcac_&lt;srnum&gt;.csv under the Renrorix appdata folder and creates
            /// the RTCAC folder if needed. On failure it shows a non-blocking message and returns
            /// an empty name.
            /// </summary>
            private static string CreaNomeFile(string srnum)
            {
                string fullname = "";
                string pathappdata = "";
                try
                {
                    pathappdata = My.MyProject.Computer.FileSystem.CombinePath(LibPaths.ClassPATH.CreaDirAppdataRenrorix(), "RTCAC");
                    if (My.MyProject.Computer.FileSystem.DirectoryExists(pathappdata) == false)
                        My.MyProject.Computer.FileSystem.CreateDirectory(pathappdata);

                    fullname = My.MyProject.Computer.FileSystem.CombinePath(pathappdata, "Rtcac_" + srnum + extension);
                }
                catch (Exception ex)
                {
                    TopMostMessageBox.ShowNoBlock(ex.Message, "Srnum: " + srnum, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }

                return fullname;
            }

            /// <summary>
            /// Finds the first format token equal to strsearch and returns the value at the same
            /// index. The match is case-sensitive, which keeps "MM" (month) and "mm" (minutes)
            /// apart. If datest is shorter than formato, the index throws and the method returns
            /// false.
            /// </summary>
            private static bool searchDate(string strsearch, List<string> formato, List<string> datest, ref string val)
            {
                try
                {
                    int itemp = -1;
                    for (int i = 0; i <= formato.Count - 1; i++)
                    {
                        if (formato[i] == strsearch)
                        {
                            itemp = i;
                            break;
                        }
                    }

                    if (itemp >= 0)
                    {
                        val = datest[itemp];
                        return true;
                    }

                    return false;
                }
                catch (Exception ex)
                {
                }

                return false;
            }

            /// <summary>
            /// Takes a "format;value" string and returns, from the part chosen by FormatoOrValue,
            /// the three date fields followed by the three time fields. For example,
            /// "YYYY/MM/DD-hh:mm:ss;..." with true gives YYYY, MM, DD, hh, mm, ss. Date and time
            /// are split on '-', and their fields on '/' and ':'. Fields after the second ';' are
            /// ignored, so a whole log line can be passed in. Any other shape gives an empty list.
            /// An exception, such as a missing value part, gives null.
            /// </summary>
            private static List<string> datetimeTolist(string formatDateTimeStr, bool FormatoOrValue)
            {
                try
                {
                    List<string> datetimeList = new List<string>();

                    string strformatodata = "";
                    string strformatoora = "";
                    if (formatDateTimeStr.IndexOf(';') >= 0)
                    {
                        string[] formstrtrovati = formatDateTimeStr.Split(Convert.ToChar(";"));
                        if (formstrtrovati is null == false && formstrtrovati.Length >= 0)
                        {
                            string temp1 = "";
                            if (FormatoOrValue)
                                temp1 = formstrtrovati[0];
                            else
                                temp1 = formstrtrovati[1];

                            string[] dataoraformattrovati = temp1.Split(Convert.ToChar("-"));
                            if (dataoraformattrovati is null == false && dataoraformattrovati.Length >= 2)
                            {
                                strformatodata = dataoraformattrovati[0];
                                strformatoora = dataoraformattrovati[1];

                                if (strformatodata.IndexOf('/') >= 0 && strformatoora.IndexOf(':') >= 0)
                                {
                                    string[] datatrovati = strformatodata.Split(Convert.ToChar("/"));
                                    string[] oratrovati = strformatoora.Split(Convert.ToChar(":"));

                                    // Each side needs exactly three fields, so "hh:mm" on its own
                                    // gives an empty list.
                                    if (datatrovati is null == false && oratrovati is null == false && datatrovati.Length == 3 && oratrovati.Length == 3)
                                    {
                                        datetimeList.AddRange(datatrovati);
                                        datetimeList.AddRange(oratrovati);
                                    }
                                }
                            }
                        }
                    }
                    return datetimeList;
                }
                catch (Exception ex)
                {
                }

                return null;
            }

            /// <summary>
            /// Tokens are found by name, so the format may put them in any order, for example
            /// "DD/MM/YYYY-hh:mm:ss". A missing token, a value that is not a number, or an
            /// impossible date such as month 13 returns false and leaves dataRtc unchanged.
            /// </summary>
            public static bool dataOraStrToDate(string formatDataOraStr, ref DateTime dataRtc)
            {
                //YYYY/MM/DD hh:mm:ss

                try
                {
                    List<string> lstFormato = new List<string>();
                    List<string> lstData = new List<string>();

                    lstFormato = datetimeTolist(formatDataOraStr, true);
                    lstData = datetimeTolist(formatDataOraStr, false);

                    int Y = 0;
                    int M = 0;
                    int D = 0;
                    int h = 0;
                    int m = 0;
                    int s = 0;

                    string stranno = "";
                    string strmese = "";
                    string strgiorno = "";
                    string strore = "";
                    string strminuti = "";
                    string strsecondi = "";

                    if (searchDate("YYYY", lstFormato, lstData, ref stranno) == true)
                    {
                        if (searchDate("MM", lstFormato, lstData, ref strmese) == true)
                        {
                            if (searchDate("DD", lstFormato, lstData, ref strgiorno) == true)
                            {
                                if (searchDate("hh", lstFormato, lstData, ref strore) == true)
                                {
                                    if (searchDate("mm", lstFormato, lstData, ref strminuti) == true)
                                    {
                                        if (searchDate("ss", lstFormato, lstData, ref strsecondi) == true)
                                        {
                                            Y = Conversions.ToInteger(stranno);
                                            M = Conversions.ToInteger(strmese);
                                            D = Conversions.ToInteger(strgiorno);
                                            h = Conversions.ToInteger(strore);
                                            m = Conversions.ToInteger(strminuti);
                                            s = Conversions.ToInteger(strsecondi);

                                            var newdate = new DateTime(Y, M, D, h, m, s);
                                            dataRtc = newdate;

                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    return false;
                }
                catch (Exception ex)
                {
                }

                return false;
            }

            /// <summary>
            /// Reads the PC time from the newest log line. dataRtc is set to now first, so it holds
            /// now on every false return.
            /// </summary>
            public static bool LoadLastDtime(string srnum, ref DateTime dataRtc)
            {
                try
                {
                    string tempNomeFile = CreaNomeFile(srnum);
                    dataRtc = DateAndTime.Now;
                    if (My.MyProject.Computer.FileSystem.FileExists(tempNomeFile))
                    {
                        List<string> elencoLine = new List<string>();
                        using (var ts = new StreamReader(tempNomeFile))
                        {
                            // ReadLine returns no empty line after the final CRLF, so the last
                            // element is the newest entry.
                            while (ts.EndOfStream == false)
                            {
                                string str = ts.ReadLine();
                                elencoLine.Add(str);
                            }
                        }

                        if (elencoLine is null == false && elencoLine.Count >= 1)
                        {
                            return dataOraStrToDate(elencoLine[elencoLine.Count - 1], ref dataRtc);
                        }
                        else
                            return false;
                    }
                    else
                        return false;
                }
                catch (Exception ex)
                {
                }

                return false;
            }


            /// <summary>
            /// Overwrites any existing log. The nine header columns match one SaveLastDtime line,
            /// where formatdtPcNow fills "Format" and "Date time".
            /// </summary>
            private static bool CreateHeader(string srnum)
            {
                try
                {
                    string tempNomeFile = CreaNomeFile(srnum);

                    string headerline = @"Format;Date time;RTCAC;Dtime conv.;Dtime PC;Delta Conv-PC [Sec];Delta PC-File [Sec];Adjust;New RTCAC" + "\r\n";

                    My.MyProject.Computer.FileSystem.WriteAllText(tempNomeFile, headerline, false);

                    return true;
                }
                catch (Exception ex)
                {
                }

                return false;
            }

            /// <summary>
            /// Appends one line. Its first two fields are what LoadLastDtime later reads back as
            /// the last reading time.
            /// </summary>
            public static bool SaveLastDtime(string srnum, string formatdtPcNow, string Rtcalc, string dtConvNowStr, string dtPcNowStr, int deltaConvPcSec, int deltaPCFileSec, string adjust, string newrtcalc)
            {
                try
                {
                    string tempNomeFile = CreaNomeFile(srnum);

                    My.MyProject.Computer.FileSystem.WriteAllText(tempNomeFile, formatdtPcNow + ";" + Rtcalc + ";" + dtConvNowStr + ";" + dtPcNowStr + ";" + deltaConvPcSec.ToString() + ";" + deltaPCFileSec.ToString() + ";" + adjust + ";" + newrtcalc + "\r\n", true);
                    return true;
                }
                catch (Exception ex)
                {
                }

                return false;
            }

        }


        // Dichiarazione per UI thread
        private delegate void AppendTextDel(string testo);

        private delegate void AggiornaAutocompleteDel(List<string> lst);

        private delegate void PrintMcpiTxDel(string tx);

        private delegate void SendTypedTxtDel(LibM5.ClassM5Dut M5Dut);

        public enum enumShow
        {
            Display = 0,
            Config = 1
        }

        public delegate void LoadAspectEventHandler();

        private delegate void _AddTxtCmdDel(string cmd, LibM5.ClassM5Dut M5Dut, bool enter);

        public enum enumCtrActive
        {
            Display = 0,
            txtRenrorix = 1,
            listRenrorix = 2
        }

        private void cbxDiagnosticMV311_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void cbxDiagnosticMV110_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void cbxDiagnosticMV145MV255_SelectedIndexChanged(object sender, EventArgs e)
        {
        }
    }
}
