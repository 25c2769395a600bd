using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;
using LibClassSafe;
using M5FlashLib;

namespace LibM5FlashUsr
{
    /// <summary>
    /// Programs the M5 from a file on a COM port: .m5f/.m5t firmware through the M5's own loader,
    /// .mot boot loaders through the micro's ROM boot mode. Progress and the library's texts are
    /// shown as they come; RestartComm is raised when a run has ended.
    /// </summary>
    public partial class M5Flash : UserControl
    {
        public delegate void RestartCommEventHandler();

        /// <summary>Raised when a programming run has ended, so the host reopens its link to the M5.</summary>
        public event RestartCommEventHandler RestartComm;

        /// <summary>
        /// Who programs. RENRORIX flashes the firmware only (its link keeps the FTDI pins), and boots
        /// as RENRORIX_RESET, its caller that may reset the micro.
        /// </summary>
        public FSMFlash.EnumProgramCaller ProgramCaller { get; set; } = FSMFlash.EnumProgramCaller.RENRORIX;

        /// <summary>The file to program, e.g. one dropped on the host.</summary>
        public string PathM5F
        {
            get { return txtFile.Text; }
            set { txtFile.Text = value; }
        }

        private global::M5FlashLib.M5FlashLib flash;
        private string lastText;

        public M5Flash()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The COM ports: those of the FTDI adapters first, then the system's serial ports; any
        /// other port (e.g. a device path) can be typed in.
        /// </summary>
        private void M5Flash_Load(object sender, EventArgs e)
        {
            try
            {
                var scan = new COMHandle(null) { PrgCaller = (COMHandle.EnumProgramCaller)BootCaller() };
                if (scan.fFTDISearchCom())
                {
                    for (int i = 0; i < scan.vfCOMReportNum; i++)
                        cmbCom.Items.Add(scan.vfCOMReport[i]);
                }
                foreach (string port in SerialPort.GetPortNames())
                {
                    if (!cmbCom.Items.Contains(port))
                        cmbCom.Items.Add(port);
                }
                if (cmbCom.Items.Count > 0 && cmbCom.Text == "")
                    cmbCom.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                AddLog(ex.Message);
            }
        }

        private void btnFile_Click(object sender, EventArgs e)
        {
            using (var dlg = new OpenFileDialog())
            {
                dlg.Filter = "M5 firmware (*.m5f, *.m5t, *.mot)|*.m5f;*.M5F;*.m5t;*.M5T;*.mot;*.MOT|All files (*.*)|*.*";
                string folder = global::M5FlashLib.My.MySettingsProperty.Settings.Path_Firmware;
                if (Directory.Exists(folder))
                    dlg.InitialDirectory = folder;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    txtFile.Text = dlg.FileName;
            }
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            string file = txtFile.Text.Trim();
            string port = cmbCom.Text.Trim();
            txtLog.Clear();
            lastText = null;
            pbarFlash.Value = 0;
            btnStart.Enabled = false;
            flash = null;
            try
            {
                if (string.Equals(Path.GetExtension(file), ".mot", StringComparison.OrdinalIgnoreCase))
                    StartBoot(file, port);
                else
                    StartFlash(file, port);
            }
            catch (Exception ex)
            {
                Done(false, ex.Message, false);
            }
        }

        private void StartFlash(string file, string port)
        {
            var lib = new global::M5FlashLib.M5FlashLib(null, new COMHandle(null));
            flash = lib;
            lib.vfPathNameFileName = file;
            lib.vfComPort = port;
            lib.vfGraphManageLib = () => Progress(lib.vfProgressBarValue, lib.vfFlashProgressText, lib.vfProgressSts, lib.vfErrorDesc);
            var board = new Board.Board_desc();
            lib.M5FlashExe(FSMFlash.eFlashModes.cfPROGRAMONLY, Board.EnumMicroType.RX21A, ProgramCaller, ref board);
            if (lib.vfProgressSts == 2)
                Done(false, lib.vfErrorDesc, false);
        }

        /// <summary>
        /// Reads the board id from the adapter's card lines, takes that board from Boards.txt and
        /// boots each micro it has until one takes the file.
        /// </summary>
        private void StartBoot(string file, string port)
        {
            FSMBoot.EnumProgramCaller caller = BootCaller();
            var com = new COMHandle(null) { vfComPort = port, PrgCaller = (COMHandle.EnumProgramCaller)caller };
            if (!com.sFTDICardDetect())
            {
                Done(false, com.vfCOMErrorHandle, false);
                return;
            }
            Board.Board_desc board = ReadBoard(Board.BoardConnected);
            var lib = new M5BootLib(null, com);
            lib.vfPathNameFileName = file;
            lib.vfComPort = port;
            lib.vfGraphManageLib = () => Progress(lib.vfProgressBarValue, lib.vfBootProgressText, lib.vfProgressSts, lib.vfErrorDesc);
            var micros = new List<Board.EnumMicroType>();
            if (board.RX21A != 0 || board.RX64M == 0)
                micros.Add(Board.EnumMicroType.RX21A);
            if (board.RX64M != 0)
                micros.Add(Board.EnumMicroType.RX64M);
            foreach (Board.EnumMicroType micro in micros)
            {
                lib.M5BootExe(FSMBoot.eBootModes.cfCOMPLETE, micro, caller, "", ref board);
                if (lib.vfProgressSts != 2)
                    return;
            }
            Done(false, lib.vfErrorDesc, false);
        }

        private FSMBoot.EnumProgramCaller BootCaller()
        {
            if (ProgramCaller == FSMFlash.EnumProgramCaller.RENRORIX)
                return FSMBoot.EnumProgramCaller.RENRORIX_RESET;
            return (FSMBoot.EnumProgramCaller)ProgramCaller;
        }

        /// <summary>
        /// The board with this id in Boards.txt, next to the program: lines
        /// "id;product;RX21A;RX64M;boot name RX21A;boot name RX64M;FS|HS" (a micro is fitted when
        /// its field is not 0). An id not listed is an unknown card ("UNKWN").
        /// </summary>
        private static Board.Board_desc ReadBoard(byte id)
        {
            var board = new Board.Board_desc { Product = "UNKWN", BootRX21A = "", BootRX64M = "" };
            string table = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Boards.txt");
            foreach (string line in File.ReadAllLines(table))
            {
                string[] f = line.Split(';');
                if (line.StartsWith("#") || f.Length < 7 || f[0].Trim() != id.ToString())
                    continue;
                board.Product = f[1].Trim();
                board.RX21A = byte.Parse(f[2].Trim());
                board.RX64M = byte.Parse(f[3].Trim());
                board.BootRX21A = f[4].Trim();
                board.BootRX64M = f[5].Trim();
                board.ComSpeedType = f[6].Trim() == "HS" ? Board.EnumSpeedType.HS : Board.EnumSpeedType.FS;
            }
            return board;
        }

        /// <summary>
        /// The library's progress callback, on its worker thread: bar, status and log on the
        /// control's thread; status 1 (done) or 2 (error) ends the run.
        /// </summary>
        private void Progress(int bar, string text, uint sts, string err)
        {
            classSafe.Esegui(this, () =>
            {
                pbarFlash.Value = bar;
                if (!string.IsNullOrEmpty(text) && text != lastText)
                {
                    lastText = text;
                    string[] lines = text.Trim().Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
                    lblStatus.Text = lines[lines.Length - 1];
                    AddLog(text.Trim());
                }
                if (sts == 1 || sts == 2)
                    Done(sts == 1, err, true);
            });
        }

        /// <summary>
        /// Shows the result; after a run that reached the device, RestartComm follows once the
        /// library has let go of the port.
        /// </summary>
        private void Done(bool ok, string err, bool ran)
        {
            string msg = ok ? "Programming completed" : "ERROR: " + err;
            lblStatus.Text = msg;
            AddLog(msg);
            if (ok)
                pbarFlash.Value = pbarFlash.Maximum;
            btnStart.Enabled = true;
            if (!ran)
                return;
            global::M5FlashLib.M5FlashLib lib = flash;
            ThreadPool.QueueUserWorkItem(o =>
            {
                while (lib != null && lib.IsThOn())
                    Thread.Sleep(50);
                classSafe.Esegui(this, () => RestartComm?.Invoke());
            });
        }

        private void AddLog(string text)
        {
            txtLog.AppendText(text.Replace("\r\n", "\n").Replace("\n", "\r\n") + "\r\n");
        }
    }
}
