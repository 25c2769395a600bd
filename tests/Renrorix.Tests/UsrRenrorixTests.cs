/*
 * Drives the whole Renrorix program end to end on one shared instance. A lazily built Host starts
 * the M5 device, writes a phonebook entry for the serial rig's port, runs the application on its
 * own STA thread and waits until the form has connected and loaded the function list. Every Fact
 * that reads host.Value shares that running form, its RAS link and the device's settings. Tests
 * talk to the device through Invia and to the controls through Invoke, so settings one test
 * changes are what a later one finds. The History and Rtc Facts build their objects directly and
 * never start the host.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using LibM5;
using LibPaths;
using LibRasBook;
using Xunit;

namespace Renrorix.Tests
{
    /// <summary>
    /// The program as MyApplication starts it: the splash, then FormRenrorix, which connects by
    /// itself over the USB modem (the FTDI and DotRas stand-ins, the machine's phonebook) to the M5
    /// stand-in and loads the function list. The buttons are clicked, the dialogs found and closed.
    /// </summary>
    public class UsrRenrorixTests : IClassFixture<UsrRenrorixTests.Chiusura>
    {
        /// <summary>At the end the form closes, which ends the program's run and its RAS link; the phonebook is put back.</summary>
        public class Chiusura : IDisposable
        {
            /// <summary>
            /// Runs once after the class's last test. If no test ever read host.Value, there is no
            /// form, thread or phonebook change to undo.
            /// </summary>
            public void Dispose()
            {
                if (!host.IsValueCreated)
                    return;
                Host h = host.Value;
                // Close is marshalled to the UI thread. Closing the main form lets the run on that
                // thread return, and the thread then sets Finito.
                h.Form.Invoke(new Action(h.Form.Close));
                // The wait's result is not checked, so a slow shutdown still goes on to the
                // phonebook restore after 30 s.
                h.Finito.Wait(30000);
                // The program hangs up on its way out; the entry is the machine's, as on Windows.
                Attendi(() => h.M5Dut.RasDut.IsClosed(), 20000);
                // Rubrica is null when no phonebook file existed before Apri, so the written file
                // is deleted rather than rewritten.
                if (h.Rubrica == null)
                    File.Delete(ClassRasBook.CreaPathPhonebook());
                else
                    File.WriteAllText(ClassRasBook.CreaPathPhonebook(), h.Rubrica);
            }
        }

        /// <summary>
        /// Holds what the tests share from the one running program: the main form, its usrRenrorix
        /// control, the form's private M5Dut connection, the phonebook text saved before it was
        /// overwritten, and an event set when the UI thread's run returns.
        /// </summary>
        private class Host
        {
            public FormRenrorix Form;
            public usrRenrorix RX;
            public ClassM5Dut M5Dut;
            public string Rubrica;
            public readonly ManualResetEventSlim Finito = new ManualResetEventSlim();

            /// <summary>The program's log lines (LogRenrorix.txt), without the time stamp.</summary>
            public List<string> Log
            {
                // The file is read again on each get, so every access sees lines written since.
                // Only lines containing "] " are kept, each cut just after its first such marker,
                // e.g. "[t] ComChanged: X" gives "ComChanged: X".
                get { return File.ReadAllLines(Path.Combine(ClassPATH.CreaDirAppdataRenrorix(), "LogRenrorix.txt")).Where(l => l.Contains("] ")).Select(l => l.Substring(l.IndexOf("] ") + 2)).ToList(); }
            }
        }

        /// <summary>
        /// Lazy builds the host on the first host.Value and, in its default thread-safe mode, only
        /// once. A failure in Apri is cached and rethrown to every later test.
        /// </summary>
        private static readonly Lazy<Host> host = new Lazy<Host>(Apri);

        /// <summary>
        /// xUnit builds a new instance per test, so TestEnv.Init runs before every test, those
        /// without the host included.
        /// </summary>
        public UsrRenrorixTests()
        {
            TestEnv.Init();
        }

        private static Host Apri()
        {
            // The device is started before the program, which connects by itself as it starts.
            new M5Device.Device().Start(new string[0]);
            var h = new Host();
            // The machine's phonebook text is kept before it is overwritten, so Chiusura can put
            // it back.
            string pbk = ClassRasBook.CreaPathPhonebook();
            if (File.Exists(pbk))
                h.Rubrica = File.ReadAllText(pbk);
            // SerialRig.Init runs before the entry is written, because the entry names
            // SerialRig.Port as the modem's port.
            SerialRig.Init();
            File.WriteAllText(pbk, "[M5 USB]\r\nMEDIA=serial\r\nPort=" + SerialRig.Port + "\r\nDevice=M5 USB Modem\r\nDEVICE=modem\r\nPhoneNumber=*99#\r\n");
            // Application.Run blocks until the program ends, so it runs on its own thread, and
            // Finito is set when it returns.
            var ui = new Thread(() =>
            {
                My.MyProject.Application.Run(new string[0]);
                h.Finito.Set();
            });
            // Windows Forms needs a single-threaded apartment on the thread running its message
            // loop. As a background thread it does not keep the test process alive.
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            // Polls until a visible FormRenrorix appears, assigning it to h.Form inside the
            // condition. ToList takes a snapshot of OpenForms before it is filtered.
            Attendi(() => (h.Form = Application.OpenForms.Cast<Form>().ToList().OfType<FormRenrorix>().FirstOrDefault(f => f.Visible)) != null, 30000);
            h.RX = h.Form.RX;
            // M5Dut is a private field of the form, read by reflection and polled until it is no
            // longer null.
            Attendi(() => (h.M5Dut = (ClassM5Dut)typeof(FormRenrorix).GetField("M5Dut", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(h.Form)) != null, 10000);
            // Ready means the function list is loaded and the command box enabled. Up to 40 s
            // allows for dialling and loading the list.
            Attendi(() => h.RX.Flist != null && h.RX.txtCmdRenrorix.Enabled, 40000);
            // Assigned only once the program is ready, after its automatic start-up has run.
            ClassAcode.Pwd = "2222";
            return h;
        }

        /// <summary>
        /// Checks first, so a condition already true returns without sleeping. Otherwise it checks
        /// every 50 ms and fails the test with "timeout" once timeoutMs has passed.
        /// </summary>
        private static void Attendi(Func<bool> condizione, int timeoutMs)
        {
            var sw = Stopwatch.StartNew();
            while (!condizione())
            {
                Assert.True(sw.ElapsedMilliseconds < timeoutMs, "timeout");
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Sends through the form's own M5Dut connection from the test thread, without the console.
        /// The Assert fails when SendAsyncWait returns false and reports the command and raw reply.
        /// Tests then compare bare values, e.g. "3" for LANGU? or "1;7" for LANGU?;PWRON?.
        /// </summary>
        private static string Invia(Host h, string cmd)
        {
            string rx = "";
            string dtms = "";
            cmd = ClassAcode.AccodaPwdAlways(cmd);
            Assert.True(h.M5Dut.SendAsyncWait(cmd, ref rx, null, ref dtms), cmd + " -> " + rx);
            return ClassAcode.TogliRxOkAcode(cmd, rx);
        }

        /// <summary>
        /// Runs the action on the form's UI thread and waits for it. An exception inside, such as a
        /// failed Assert, comes back to the test through Invoke.
        /// </summary>
        private static void Ui(Host h, Action a)
        {
            h.Form.Invoke(a);
        }

        /// <summary>The button's Click as a click raises it (some sit on tabs not shown).</summary>
        private static void Clicca(Button b)
        {
            // OnClick is protected, hence the reflection. It runs the Click handlers without
            // PerformClick's check that the button can be selected.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(b, new object[] { EventArgs.Empty });
        }

        /// <summary>Waits for the dialog of type T to be shown, from whichever thread opened it.</summary>
        private static T Dialogo<T>(int timeoutMs = 20000) where T : Form
        {
            T f = null;
            var sw = Stopwatch.StartNew();
            while (true)
            {
                // Polling from the test thread means a modal dialog, which blocks the thread that
                // showed it, can still be found and handled here.
                f = Application.OpenForms.Cast<Form>().ToList().OfType<T>().FirstOrDefault(x => x.Visible);
                if (f != null)
                    return f;
                Assert.True(sw.ElapsedMilliseconds < timeoutMs, "no " + typeof(T).Name);
                Thread.Sleep(50);
            }
        }

        private static void Chiudi(Form f)
        {
            // Close runs on the dialog's own thread. The wait accepts a hidden form as well as a
            // disposed one, since a dialog shown modally is hidden, not disposed, when closed.
            f.Invoke(new Action(f.Close));
            Attendi(() => f.IsDisposed || !f.Visible, 5000);
        }

        private static string TestoColore(RichTextBox r, string cerca, out Color colore)
        {
            // The last occurrence is taken, so when text repeats, the newest output is the one
            // checked.
            int i = r.Text.LastIndexOf(cerca, StringComparison.Ordinal);
            Assert.True(i >= 0, cerca + " not in " + r.Text);
            // Moving the selection changes the box, so callers run this on the UI thread inside
            // Ui.
            r.Select(i, cerca.Length);
            colore = r.SelectionColor;
            return r.SelectedText;
        }

        private static string LastCmdFuncList(string nome)
        {
            // The folder under the program's data directory holding the per-load log (CFLST.txt)
            // and the failed commands (LastCmdsErr.txt) that the load tests read.
            return Path.Combine(ClassPATH.CreaDirAppdataRenrorix(), "LastCmdFuncList", nome);
        }

        /// <summary>Drops a file on the window, as the user drags it there.</summary>
        private static void CaricaFile(Host h, string file)
        {
            // A one-file FileDrop list with Copy allowed and chosen. OnDragDrop is protected, so
            // reflection raises it on the usrRenrorix control inside the UI thread.
            var e = new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { file }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);
            Ui(h, () => typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(h.RX, new object[] { e }));
        }

        /// <summary>A key pressed in the command box.</summary>
        private static void Tasto(Host h, Keys k)
        {
            // Only KeyDown is raised, with no KeyPress or KeyUp. Callers run it inside Ui.
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(h.RX.txtCmdRenrorix, new object[] { new KeyEventArgs(k) });
        }

        [Fact]
        public void Start_TheFormConnectsByItselfOverTheUsbModem_AndLoadsTheFunctionList()
        {
            Host h = host.Value;
            // Read once, after start-up has finished, so line order is start-up order.
            List<string> log = h.Log;
            // The modems are polled once the splash has found no other copy running.
            int comChanged = log.FindIndex(l => l.StartsWith("ComChanged: "));
            // Fails whether the process-count line is missing or comes after the port line: a
            // missing one gives -1, below the range.
            Assert.InRange(log.IndexOf("GetListProcessRenrorixActive n=0"), 0, comChanged - 1);
            Assert.Equal("ComChanged: " + SerialRig.Port + " M5 USB", log[comChanged]);
            Assert.True(h.M5Dut.RasDut.IsConnected);
            // This serial recurs in later file names, such as Rtcac_12345678.csv and
            // M5SIM_12345678_CFLST.txt.
            Assert.Equal("12345678", h.M5Dut.ConnM5.srnum);
            Ui(h, () =>
            {
                Assert.Equal("FLIST", h.RX.TabControlFlist.TabPages[0].Text);
                Assert.Contains(h.RX.Flist.sortList, d => d.Cmd == "DTIME");
            });
        }

        [Fact]
        public void DragDrop_AnM5fOpensTheFlashControl_TheViewToggleHidesIt()
        {
            Host h = host.Value;
            string file = Path.Combine(TestEnv.AppData, "drop.M5F");
            CaricaFile(h, file);
            // The menu item is a private field of the form, read by reflection.
            var menu = (ToolStripMenuItem)typeof(FormRenrorix).GetField("menuToggleCflst", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(h.Form);
            Ui(h, () =>
            {
                Assert.Equal(file, h.RX.M5Flash1.PathM5F);
                Assert.True(h.RX.M5Flash1.Visible);
                // Each click flips the view. The item's text names the other view: "Display" while
                // the flash control is hidden, "Config" after the second click.
                menu.PerformClick();
                Assert.False(h.RX.M5Flash1.Visible);
                Assert.Equal("Display", menu.Text);
                menu.PerformClick();
                Assert.Equal("Config", menu.Text);
            });
        }

        [Fact]
        public void Console_TypedCommandAndReplyInTheirColours_HistoryRecallsIt_EmptySendsNothing()
        {
            Host h = host.Value;
            RichTextBox r = h.RX.RichTextBox1;
            Ui(h, () =>
            {
                // Clearing first makes the console begin with this test's echo, which the
                // StartsWith below needs.
                Clicca(h.RX.btnClearText);
                h.RX.txtCmdRenrorix.Text = "LANGU=3;LANGU?";
                Tasto(h, Keys.Enter);
                // A mnemonic the device rejects, which gives the red error line checked below.
                h.RX.txtCmdRenrorix.Text = "XYZZY?";
                Tasto(h, Keys.Enter);
            });
            // Shows the console's LANGU=3 really reached the device.
            Assert.Equal("3", Invia(h, "LANGU?"));
            Ui(h, () =>
            {
                // Line ends are brought to \n before the compare, whichever of \r or \r\n the box
                // holds.
                Assert.StartsWith("\nMCPI> LANGU=3;LANGU?\n1,0:OK;3\n", r.Text.Replace("\r\n", "\n").Replace("\r", "\n"));
                TestoColore(r, "MCPI>", out Color c);
                Assert.Equal(Color.DarkGray.ToArgb(), c.ToArgb());
                TestoColore(r, "1,0:OK;3", out c);
                Assert.Equal(Color.Green.ToArgb(), c.ToArgb());
                TestoColore(r, "1,101:MCPI MNEMONIC CODE NOT VALID", out c);
                Assert.Equal(Color.Red.ToArgb(), c.ToArgb());
                // Lengths of the last command and reply: XYZZY? has 6 characters and "1,101:MCPI
                // MNEMONIC CODE NOT VALID" has 34.
                Assert.Equal("last  tx: 6 char, last  rx: 34 char", h.RX.lblcharRx.Text);

                // Up recalls the newest first, then the older; Down comes back; none is sent.
                h.RX.txtCmdRenrorix.Text = "";
                Tasto(h, Keys.Up);
                Assert.Equal("XYZZY?", h.RX.txtCmdRenrorix.Text);
                Tasto(h, Keys.Up);
                Assert.Equal("LANGU=3;LANGU?", h.RX.txtCmdRenrorix.Text);
                Tasto(h, Keys.Down);
                Assert.Equal("XYZZY?", h.RX.txtCmdRenrorix.Text);
            });

            // An empty command: no send, no echo, no history.
            int nLog = h.Log.Count(s => s.StartsWith("ClassM5Dut.SendAsyncWait: ->"));
            // Assigned inside the Ui lambda. Invoke waits, so it is set before the compare.
            string prima = null;
            Ui(h, () =>
            {
                prima = r.Text;
                // Three spaces count as empty, so blank text does not reach the device.
                h.RX.txtCmdRenrorix.Text = "   ";
                Tasto(h, Keys.Enter);
                Assert.Equal(prima, r.Text);
            });
            Assert.Equal(nLog, h.Log.Count(s => s.StartsWith("ClassM5Dut.SendAsyncWait: ->")));
        }

        [Fact]
        public void SetClock_SendsThePcTime_WritesTheRtcacFile()
        {
            Host h = host.Value;
            // The device clock is first set far in the past, so the set that follows visibly
            // brings it to the PC's time and leaves a large delta in the file.
            Invia(h, "DTIME=2020/01/02-03:04:05");
            Ui(h, () =>
            {
                h.RX.CmdDTIMEActive(true);
                Clicca(h.RX.btnSetClock);
            });
            DateTime dev = DateTime.ParseExact(Invia(h, "DTIME?"), "yyyy/MM/dd-HH:mm:ss", CultureInfo.InvariantCulture);
            // The 5 s margin covers the send and this read back.
            Assert.True(Math.Abs((dev - DateTime.Now).TotalSeconds) < 5, dev.ToString());

            string[] righe = File.ReadAllLines(Path.Combine(ClassPATH.CreaDirAppdataRenrorix(), "RTCAC", "Rtcac_12345678.csv"));
            Assert.Equal("Format;Date time;RTCAC;Dtime conv.;Dtime PC;Delta Conv-PC [Sec];Delta PC-File [Sec];Adjust;New RTCAC", righe[0]);
            string[] c = righe[1].Split(';');
            // Column 0 is the format and column 3 the device time read before the set, the one
            // written just above.
            Assert.Equal(new[] { "YYYY/MM/DD-hh:mm:ss", "2020/01/02-03:04:05" }, new[] { c[0], c[3] });
            // Column 5, the conversion-to-PC delta in seconds, is far negative because the device
            // was set years behind.
            Assert.True(int.Parse(c[5]) < -100000000);
            // Column 1 is the time written to the device, which the console echo shows twice in
            // one command.
            Ui(h, () => Assert.Contains("MCPI> DTIME=" + c[1] + ";DTIME=" + c[1], h.RX.RichTextBox1.Text));
        }

        [Fact]
        public void SaveCflst_WritesTheDevicesListToAFile_AndShowsIt()
        {
            Host h = host.Value;
            // The device's list, read directly, is what both the file and the dialog must hold.
            string lista = Invia(h, "CFLST");
            string file = My.MyProject.Computer.FileSystem.CombinePath(ClassConfigFiles.CreatePath(), "M5SIM_12345678_CFLST.txt");
            // An older file is removed so that what is read below comes from this save.
            if (File.Exists(file))
                File.Delete(file);
            Ui(h, () =>
            {
                // chkShow makes the save show its result in DialogRichtext.
                h.RX.UsrConfigFile1.chkShow.Checked = true;
                Clicca(h.RX.UsrConfigFile1.btnSaveConf);
            });
            DialogRichtext dlg = Dialogo<DialogRichtext>();
            Assert.Equal(file, dlg.Nomefile);
            Assert.Equal(lista, dlg.Testo);
            Assert.Contains("LANGU=", File.ReadAllText(file));
            // The bytes are decoded with code page 28591 and must equal the list exactly.
            Assert.Equal(lista, Encoding.GetEncoding(28591).GetString(File.ReadAllBytes(file)));
            Chiudi(dlg);
            // The button is enabled again once the save has ended, so the next test does not start
            // in the middle of it.
            Attendi(() => h.RX.UsrConfigFile1.btnSaveConf.Enabled, 5000);
        }

        [Fact]
        public void LoadFile_SendsItsCommands_AndShowsThePass()
        {
            Host h = host.Value;
            string file = Path.Combine(TestEnv.AppData, "Load_CFLST.txt");
            // The empty line is skipped and PWRON=7;LANGU=1:'one' splits at ';' into two commands,
            // so with the access code four are sent.
            File.WriteAllText(file, "LANGU=2\r\n\r\nPWRON=7;LANGU=1:'one'\r\n");
            CaricaFile(h, file);
            DialogRenrorixErr dlg = Dialogo<DialogRenrorixErr>();
            Assert.True(dlg.PassFail);
            Assert.Equal(4, dlg.NumCmdSend);
            Assert.Equal(new[] { "ACODE=****", "LANGU=2", "PWRON=7", "LANGU=1:'one'" }, dlg.listTx);
            // One reply per command, numbered 1 to 4 in sending order.
            Assert.Equal(new[] { "1,0:OK", "2,0:OK", "3,0:OK", "4,0:OK" }, dlg.listRx);
            Chiudi(dlg);
            // LANGU=1, sent after LANGU=2, is the value left.
            Assert.Equal("1;7", Invia(h, "LANGU?;PWRON?"));
            Attendi(() => h.RX.UsrConfigFile1.btnLoadFile.Enabled, 5000);
            // An empty LastCmdsErr.txt means no command failed.
            Assert.Equal("", File.ReadAllText(LastCmdFuncList("LastCmdsErr.txt")));
            Ui(h, () => Assert.Equal("Total 4 cmds.", h.RX.UsrConfigFile1.lblcmdTot.Text));
        }

        [Fact]
        public void SaveFslst_ShowsTheList_LoadFile_EditsItBeforeItIsSent()
        {
            Host h = host.Value;
            string file = My.MyProject.Computer.FileSystem.CombinePath(ClassConfigFiles.CreatePath(), "M5SIM_12345678_FSLST.txt");
            if (File.Exists(file))
                File.Delete(file);
            Ui(h, () =>
            {
                h.RX.UsrConfigFile1.chkShow.Checked = true;
                Clicca(h.RX.UsrConfigFile1.btnSaveFuncList);
            });
            DialogRead dr = Dialogo<DialogRead>();
            // Rows are counted on the dialog's thread. The grid fills after the dialog appears,
            // hence the wait for 4 rows.
            Attendi(() => (int)dr.Invoke(new Func<int>(() => dr.DataGridView1.Rows.Count)) == 4, 5000);
            dr.Invoke(new Action(() =>
            {
                Assert.Equal(file, dr.lblNomefile.Text);
                // Row 2 is the third function, SENSVER, shown off ("No") and marked red in its
                // first cell.
                Assert.Equal(new object[] { "3", "No", "Data", "Sensor verify", "Sensor check report" }, dr.DataGridView1.Rows[2].Cells.Cast<DataGridViewCell>().Select(c => c.Value));
                Assert.Equal(Color.Red, dr.DataGridView1.Rows[2].Cells[0].Style.BackColor);
            }));
            Chiudi(dr);
            // One line per function, as selector then NAME=state and its texts.
            Assert.Contains("FNESS=1;DISPLAY=1,View,Display,Live display\r\n", File.ReadAllText(file));

            // Dropping the saved FSLST file opens DialogWrite for editing instead of sending it at
            // once.
            CaricaFile(h, file);
            DialogWrite dw = Dialogo<DialogWrite>();
            Attendi(() => (int)dw.Invoke(new Func<int>(() => dw.DataGridView1.Rows.Count)) == 4, 5000);
            dw.Invoke(new Action(() =>
            {
                Assert.Equal("FNESS=", dw.DataGridView1.Columns[1].HeaderText);
                // Column 1 holds each function's on/off value: row 0 (DISPLAY) is turned off and
                // row 2 (SENSVER) on.
                dw.DataGridView1.Rows[0].Cells[1].Value = false;
                dw.DataGridView1.Rows[2].Cells[1].Value = true;
                dw.btnOK.PerformClick();
            }));
            DialogRenrorixErr dlg = Dialogo<DialogRenrorixErr>();
            Assert.True(dlg.PassFail);
            // Every function is sent as its FNESS selector followed by NAME=0 or 1, in grid order.
            Assert.Equal(new[] { "ACODE=****", "FNESS=1", "DISPLAY=0", "FNESS=2", "DATALOG=1", "FNESS=3", "SENSVER=1", "FNESS=4", "EVENTS=1" }, dlg.listTx);
            Chiudi(dlg);
            Assert.Equal("FNESS=1;DISPLAY=0,View,Display,Live display\r\nFNESS=2;DATALOG=1,Data,Datalogger,Daily datalogger files\r\n" +
                "FNESS=3;SENSVER=1,Data,Sensor verify,Sensor check report\r\nFNESS=4;EVENTS=1,Data,Events,Event log", Invia(h, "FSLST"));
            // Puts DISPLAY and SENSVER back, since later tests share the device.
            Invia(h, "FNESS=1;DISPLAY=1;FNESS=3;SENSVER=0");
            Attendi(() => h.RX.UsrConfigFile1.btnLoadFile.Enabled, 5000);
        }

        /// <summary>
        /// Frames of at most 1022 characters with the access code; a command too long for a frame
        /// goes alone in one; a reply other than "n,0:OK" fails, an FNESS failing is told with the
        /// command before it.
        /// </summary>
        [Fact]
        public void LoadFile_FramePacking_AndTheFailedReplies()
        {
            Host h = host.Value;
            string file = Path.Combine(TestEnv.AppData, "Pack_CFLST.txt");
            // lungo is 6 + 1100 = 1106 characters, more than a frame holds.
            string lungo = "LANGU=" + new string('1', 1100);
            var righe = Enumerable.Repeat("LANGU=1", 200).ToList();
            // Position 130 comes after the 126 that fill the first frame and 4 more, as traced
            // below.
            righe.Insert(130, lungo);
            // Splits into LANGU=3, which passes, FNESS=9, which fails, and the unknown XYZZY=1.
            righe.Add("LANGU=3;FNESS=9;XYZZY=1");
            File.WriteAllLines(file, righe);
            // Mono's RichTextBox wraps long unbroken lines slowly: the console starts empty.
            Ui(h, () => Clicca(h.RX.btnClearText));
            CaricaFile(h, file);
            DialogRenrorixErr dlg = Dialogo<DialogRenrorixErr>(60000);
            Assert.False(dlg.PassFail);
            Assert.Equal(new[] { lungo, "LANGU=3;FNESS=9", "XYZZY=1" }, dlg.listTx);
            // Numbers count within a frame. In the last frame, the access code is 1, 70 × LANGU=1
            // are 2–71, LANGU=3 is 72, FNESS=9 is 73 and XYZZY=1 is 74.
            Assert.Equal(new[] { "2,102:MCPI PARAMETER ERROR", "73,102:MCPI PARAMETER ERROR", "74,101:MCPI MNEMONIC CODE NOT VALID" }, dlg.listRx);
            // 200 LANGU=1, the long one and 3 from the last line make 204 commands, plus one
            // access code for each of 4 frames: 208.
            Assert.Equal(208, dlg.NumCmdSend);
            Chiudi(dlg);
            // LANGU=3 took effect even though its frame held failing commands.
            Assert.Equal("3", Invia(h, "LANGU?"));

            // 126 commands fill a frame (11 + 126 * 8 - 1 = 1018 characters, one more would pass
            // 1022); the 4 left before the long command make the next; the long one goes alone.
            Attendi(() => h.RX.UsrConfigFile1.btnLoadFile.Enabled, 5000);
            string[] log = File.ReadAllLines(LastCmdFuncList("CFLST.txt"));
            Assert.StartsWith("listTxCmd=4, listRxCmd=4,", log[0]);
            // Each "<<< " line carries "tx: N", the sent length of one frame.
            int[] tx = log.Where(l => l.StartsWith("<<< ")).Select(l => int.Parse(l.Split(new[] { "tx: " }, StringSplitOptions.None)[1].Split(' ')[0])).ToArray();
            // 43 is 11 + 4 × 8 − 1 + 1. The first is 11 + 126 × 8 − 1 + 1 = 1019. The last holds
            // the 70 left plus the 23-character final line.
            Assert.Equal(new[] { 1019, 43, 11 + 1106 + 1, 11 + 70 * 8 + 23 + 1 }, tx);
            // The line after the header of frame 3 is its content: the access code and the long
            // command alone.
            Assert.Equal("ACODE=****;" + lungo, log[Array.FindIndex(log, l => l.StartsWith("<<< 3 >>>")) + 1]);
            Assert.Equal(new[] { lungo + " 2,102:MCPI PARAMETER ERROR", "LANGU=3;FNESS=9 73,102:MCPI PARAMETER ERROR", "XYZZY=1 74,101:MCPI MNEMONIC CODE NOT VALID" },
                File.ReadAllLines(LastCmdFuncList("LastCmdsErr.txt")));
        }

        [Fact]
        public void Datalogger_UploadsAFile_ThenDownloadsIt()
        {
            Host h = host.Value;
            string dir = Path.Combine(TestEnv.AppData, "datalogger");
            Directory.CreateDirectory(dir);
            string pc = Path.Combine(dir, "RXTEST.BIN");
            // 50000 bytes whose values vary along the file, so a shifted or truncated copy fails
            // the compare.
            byte[] dati = Enumerable.Range(0, 50000).Select(i => (byte)(i * 13 + i / 256)).ToArray();
            File.WriteAllBytes(pc, dati);

            Ui(h, () =>
            {
                h.RX.CmdDTIMEActive(true);
                h.RX.TabCtrlRenrorix.SelectedTab = h.RX.TabPageDatalogger;
            });
            // BeginInvoke, not Invoke: the click opens a modal DialogSelectUpload, and Invoke
            // would block the test until it closed.
            h.Form.BeginInvoke(new Action(() => Clicca(h.RX.btnStartUpload)));
            DialogSelectUpload sel = Dialogo<DialogSelectUpload>();
            sel.Invoke(new Action(() =>
            {
                sel.TextBox1.Text = pc;
                ((Button)sel.AcceptButton).PerformClick();
            }));
            // Once the device is ready (FRCVE answered), FTSTA tells the end of the transfer.
            Attendi(() => h.Log.Any(l => l.StartsWith("ClassM5Dut.SendAsyncWait: <- ") && l.Contains("FT UPLOAD READY")), 20000);
            bool ok = false;
            // Polls FTSTA until IsFT_finish accepts the reply; ok must then be true.
            Attendi(() => ClassRenrorixError.IsFT_finish(Invia(h, "FTSTA"), ref ok), 20000);
            Assert.True(ok);
            // Both buttons return when the program is idle again, before the download is started.
            Attendi(() => h.RX.btnStartUpload.Enabled && h.RX.btnStartDownload.Enabled, 10000);

            string salva = Path.Combine(dir, "saved");
            Ui(h, () =>
            {
                usrDownload d = h.RX.UsrDownload1;
                d.rbGenericFile.Checked = true;
                d.txtGenericFile.Text = "RXTEST.BIN";
                d.txtSavePath.Text = salva;
                Clicca(h.RX.btnStartDownload);
            });
            // The download lands in a folder named after the serial, with the serial prefixed to
            // the file name.
            string dest = Path.Combine(salva, "12345678", "12345678_RXTEST.BIN");
            // Waits for the full length, since the file may exist while still being written.
            Attendi(() => File.Exists(dest) && new FileInfo(dest).Length == dati.Length, 20000);
            Assert.Equal(dati, File.ReadAllBytes(dest));
            Attendi(() => h.RX.btnStartDownload.Enabled, 10000);
            // The download settings file records the generic-file choice.
            Assert.Contains("Type=GenericFile", File.ReadAllText(Path.Combine(ClassImpostazioniRenrorix.GetRootFolder(), "DownloadFiles.ini")));
        }

        [Fact]
        public void History_RecallsEachOnce_StopsAtBothEnds()
        {
            // A new control, apart from the running program, with an empty history.
            var rx = new usrRenrorix();
            // true steps back, as Up does. On an empty history the box stays empty.
            rx.AddTxtCmdLAstDos(true);
            Assert.Equal("", rx.txtCmdRenrorix.Text);
            var storia = (usrRenrorix.classlastCmdSended)typeof(usrRenrorix).GetField("lastCmdSended", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(rx);
            foreach (string c in new[] { "A?", "B?", "A?", "C?" })
                storia.Add(c);
            // Adding A? again appends no duplicate; A? keeps its first place.
            Assert.Equal(new List<string> { "A?", "B?", "C?" }, storia.listCmdSended);
            var visti = new List<string>();
            for (int i = 0; i < 4; i++)
            {
                rx.AddTxtCmdLAstDos(true);
                visti.Add(rx.txtCmdRenrorix.Text);
            }
            for (int i = 0; i < 3; i++)
            {
                rx.AddTxtCmdLAstDos(false);
                visti.Add(rx.txtCmdRenrorix.Text);
            }
            // Four steps back give C?, B?, A?, then A? again at the oldest end. Three forward give
            // B?, C?, then C? again at the newest end.
            Assert.Equal(new[] { "C?", "B?", "A?", "A?", "B?", "C?", "C?" }, visti);
        }

        /// <summary>
        /// The RTCAC file: past 24 h the drift in ppm corrects RTCAC (clamped to ±240) and a line
        /// is added; sooner, the line is added only, so the next drift is measured from this setting.
        /// </summary>
        [Fact]
        public void Rtc_DriftCorrectsRtcacAfterADay_SoonerOnlyTheLineIsWritten()
        {
            // A fresh serial gives a file of its own, so the line counts start from nothing.
            string sn = "RTC" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string csv = Path.Combine(ClassPATH.CreaDirAppdataRenrorix(), "RTCAC", "Rtcac_" + sn + ".csv");
            const string fmt = "YYYY/MM/DD-hh:mm:ss";
            string F(DateTime d) => d.ToString("yyyy/MM/dd-HH:mm:ss", CultureInfo.InvariantCulture);
            DateTime pc = new DateTime(2024, 5, 3, 12, 0, 0);
            string nuovo = "";

            // With no earlier line there is nothing to measure: false, and the file gets its
            // header and one line.
            Assert.False(usrRenrorix.classRtc.AggiustaTRtc(sn, fmt, F(pc), F(pc), pc, "5:0", ref nuovo));
            Assert.Equal(2, File.ReadAllLines(csv).Length);

            // Two days on, the device 10 s ahead: 10 / 172800 s = 58 ppm.
            DateTime pc2 = pc.AddDays(2);
            Assert.True(usrRenrorix.classRtc.AggiustaTRtc(sn, fmt, F(pc2.AddSeconds(10)), F(pc2), pc2, "5:0", ref nuovo));
            // The RTCAC was 5, and 5 − 58 = −53.
            Assert.Equal("-53", nuovo);
            Assert.EndsWith(";10;172800;58;-53", File.ReadAllLines(csv)[2]);

            DateTime pc3 = pc2.AddHours(1);
            // An hour after the last line is under a day, so no correction.
            Assert.False(usrRenrorix.classRtc.AggiustaTRtc(sn, fmt, F(pc3.AddSeconds(1)), F(pc3), pc3, "-53:0", ref nuovo));
            Assert.Equal(4, File.ReadAllLines(csv).Length);
            DateTime ultimo = default(DateTime);
            Assert.True(usrRenrorix.classRtc.LoadLastDtime(sn, ref ultimo));
            Assert.Equal(pc3, ultimo);

            // A drift past 240 ppm is not applied.
            DateTime pc4 = pc3.AddDays(1);
            // 30 s over the 86400 s since pc3 is about 347 ppm. The call returns false, yet a
            // fifth line is still written.
            Assert.False(usrRenrorix.classRtc.AggiustaTRtc(sn, fmt, F(pc4.AddSeconds(30)), F(pc4), pc4, "-53:0", ref nuovo));
            Assert.Equal(5, File.ReadAllLines(csv).Length);
        }
    }
}
