/*
 * Tests the flashing stack end to end over a serial pty pair, and tests its file parsers and
 * checksums on their own. The FlashTests constructor calls TestEnv.Init and then SerialRig.Init.
 * The first such call runs SerialRig's static constructor, which sets the adapter environment
 * variable, starts socat and runs M5Device's serial loop on the far end, once for the whole test
 * host. M5f, Record, MotLines and Mot write input files into TestEnv.AppData. RunControl drives
 * the M5Flash control on an STA thread and polls its status label. Other tests call COMHandle,
 * M5BootLib, M5FlashLib, MOTHandle and M5FHandle directly, reaching private members by reflection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using LibM5;
using LibM5FlashUsr;
using M5FlashLib;
using Xunit;

namespace Renrorix.Tests
{
    /// <summary>
    /// The serial link of the flash tests: a pty pair made by socat, the M5 stand-in's loader side
    /// on one end, one FTDI adapter (stand-in) whose COM port is the other end. Mono's SerialPort
    /// opens the pty through the shim the build preloads into the test host (see the csproj).
    /// </summary>
    public static class SerialRig
    {
        /// <summary>
        /// Every rig path lives under AppData/serial, which the static constructor creates before
        /// socat links into it.
        /// </summary>
        public static readonly string Dir = Path.Combine(TestEnv.AppData, "serial");
        /// <summary>
        /// The link socat creates for one pty; it is the adapter's COM port in the environment
        /// variable and the port every test opens.
        /// </summary>
        public static readonly string Port = Path.Combine(Dir, "ttyM5");
        /// <summary>
        /// A base path only: the tests read the device's stored images at Store plus ".m5f" or
        /// ".boot.bin".
        /// </summary>
        public static readonly string Store = Path.Combine(Dir, "device");

        static SerialRig()
        {
            Directory.CreateDirectory(Dir);
            // This must be set before the first FTDI call in the process. It names Port and
            // location 4097, which the boot test later opens with OpenByLocation.
            Environment.SetEnvironmentVariable("FTD2XX_ADAPTERS", "MELMEMEX-MV255-HW05;4097;" + Port + ";FT000001");
            string devicePort = Path.Combine(Dir, "ttyDevice");
            // socat ends with the test host: the shell that starts it waits for the host to go.
            string socat = "socat pty,raw,echo=0,link=" + Port + " pty,raw,echo=0,link=" + devicePort;
            // Each second, kill -0 checks that the host process is still alive; once it has gone,
            // the loop ends and socat is killed.
            Process.Start(new ProcessStartInfo("sh", "-c \"" + socat + " & s=$!; while kill -0 " + Process.GetCurrentProcess().Id + " 2>/dev/null; do sleep 1; done; kill $s\"") { UseShellExecute = false });
            // Waits at most 100 × 50 ms = 5 s for both links and then goes on even if they are
            // absent.
            for (int i = 0; i < 100 && !(File.Exists(Port) && File.Exists(devicePort)); i++)
                Thread.Sleep(50);
            // The device end is opened only after the links exist, and it writes what it receives
            // under Store.
            new M5Device.Device { LoaderStore = Store }.StartSerial(devicePort);
        }

        /// <summary>
        /// Empty on purpose: calling it is what triggers the static constructor.
        /// </summary>
        public static void Init()
        {
        }
    }

    public class FlashTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so both Init calls run every time, but their
        /// static setup runs only once.
        /// </summary>
        public FlashTests()
        {
            TestEnv.Init();
            SerialRig.Init();
        }

        /// <summary>A .m5f of this size: bytes 0..3 its length (the stand-in reads it), 4..19 the name.</summary>
        private static string M5f(string name, int size, string header = "MV255_P1 V1.2.3 ")
        {
            // Fill pattern truncated to a byte, e.g. i = 40 gives 283, stored as 27.
            var data = new byte[size];
            for (int i = 0; i < size; i++)
                data[i] = (byte)(i * 7 + 3);
            // BitConverter uses platform byte order; on little-endian hosts 5000 (0x1388) becomes
            // 88 13 00 00.
            BitConverter.GetBytes(size).CopyTo(data, 0);
            // The header overwrites bytes from 4 on, so size must be at least 4 plus the header
            // length or CopyTo throws.
            Encoding.ASCII.GetBytes(header).CopyTo(data, 4);
            string path = Path.Combine(TestEnv.AppData, name);
            File.WriteAllBytes(path, data);
            return path;
        }

        /// <summary>
        /// Builds one S-record line: a count byte, the address, the data, then the checksum, all in
        /// hex.
        /// </summary>
        private static string Record(string type, uint address, int addressLength, byte[] data)
        {
            // The count covers address, data and checksum, e.g. the S0 header "M5BOOT21_BF" gives
            // 2 + 11 + 1 = 14 = 0x0E.
            var bytes = new List<byte> { (byte)(addressLength + data.Length + 1) };
            // The address is big-endian: 0xFF7FC010 with 4 bytes gives FF 7F C0 10.
            for (int i = addressLength - 1; i >= 0; i--)
                bytes.Add((byte)(address >> (8 * i)));
            bytes.AddRange(data);
            // The int sum is complemented and cut to its low byte, which equals 0xFF minus (sum
            // mod 256).
            return type + string.Concat(bytes.Select(b => b.ToString("X2"))) + ((byte)~bytes.Sum(b => b)).ToString("X2");
        }

        /// <summary>
        /// Each byte is below 251. 600 = 37 × 16 + 8, so MotLines yields 40 lines: S0, 37 full S3
        /// records, one 8-byte S3 and S7.
        /// </summary>
        private static readonly byte[] BootImage = Enumerable.Range(0, 600).Select(i => (byte)(i * 13 % 251)).ToArray();

        /// <summary>The lines of an RX21A .mot boot file of BootImage: S0 header, 16-byte S3 records, S7.</summary>
        private static List<string> MotLines(string header = "M5BOOT21_BF")
        {
            var lines = new List<string> { Record("S0", 0, 2, Encoding.ASCII.GetBytes(header)) };
            // lines[2] is the second S3 at 0xFF7FC010 and lines[3] the third at 0xFF7FC020; the
            // bad-record tests edit these by index.
            for (int off = 0; off < BootImage.Length; off += 16)
                lines.Add(Record("S3", 0xFF7FC000u + (uint)off, 4, BootImage.Skip(off).Take(16).ToArray()));
            // The S7 carries the start address and no data.
            lines.Add(Record("S7", 0xFF7FC000u, 4, new byte[0]));
            return lines;
        }

        private static string Mot(string name, List<string> lines)
        {
            string path = Path.Combine(TestEnv.AppData, name);
            // Lines are joined with CRLF and the file ends with one more CRLF.
            File.WriteAllText(path, string.Join("\r\n", lines) + "\r\n");
            return path;
        }

        /// <summary>
        /// Runs the M5Flash control on its own UI thread: the file and port typed in, Start
        /// clicked. Returns the status line and the log once the run has ended, and whether
        /// RestartComm followed.
        /// </summary>
        private static string[] RunControl(string file, string port, out bool restarted)
        {
            Form form = null;
            M5Flash flash = null;
            // Set from the Shown event; Invoke is used only after it, when the form's handle
            // exists.
            var shown = new ManualResetEventSlim();
            var restart = new ManualResetEventSlim();
            var ui = new Thread(() =>
            {
                form = new Form { Width = 300, Height = 380 };
                // The control is created on the UI thread, so every later access goes through
                // form.Invoke.
                flash = new M5Flash { Dock = DockStyle.Fill, ProgramCaller = FSMFlash.EnumProgramCaller.RENRORIX };
                flash.RestartComm += () => restart.Set();
                form.Controls.Add(flash);
                form.Shown += (s, e) => shown.Set();
                Application.Run(form);
            });
            // WinForms needs an STA thread; as a background thread it cannot keep the test host
            // alive if Close never lands.
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            Assert.True(shown.Wait(20000));
            // Searches child controls recursively and takes the first match; it throws if the name
            // is missing.
            Func<string, Control> find = n => flash.Controls.Find(n, true)[0];
            try
            {
                form.Invoke(new Action(() =>
                {
                    flash.PathM5F = file;
                    find("cmbCom").Text = port;
                    ((Button)find("btnStart")).PerformClick();
                }));
                var sw = Stopwatch.StartNew();
                Func<string> status = () => (string)form.Invoke(new Func<string>(() => find("lblStatus").Text));
                // Polls every 100 ms until the status starts with "ERROR", equals the completion
                // text, or 60 s pass. On timeout, whatever status is showing is returned.
                while (!status().StartsWith("ERROR") && status() != "Programming completed" && sw.ElapsedMilliseconds < 60000)
                    Thread.Sleep(100);
                // RestartComm may fire after the final status, so this waits up to 2 s for it.
                restarted = restart.Wait(2000);
                // Index 0 is the status line, index 1 the log text.
                return (string[])form.Invoke(new Func<string[]>(() => new[] { find("lblStatus").Text, find("txtLog").Text }));
            }
            finally
            {
                // Closing the form ends Application.Run on the UI thread, which the join then
                // waits up to 5 s for.
                form.Invoke(new Action(form.Close));
                ui.Join(5000);
            }
        }

        [Fact]
        public void M5Flash_FlashesM5fThroughTheLoader_TheDeviceStoresTheFile()
        {
            string file = M5f("fw.m5f", 5000);
            // Removing the old image makes the byte comparison prove that this run wrote it.
            File.Delete(SerialRig.Store + ".m5f");
            bool restarted;
            string[] result = RunControl(file, SerialRig.Port, out restarted);

            Assert.Equal("Programming completed", result[0]);
            Assert.True(restarted);
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(SerialRig.Store + ".m5f"));
            Assert.Contains("Firmware for Board: MV255", result[1]);
            Assert.Contains("Firmware installed:   MV255_P1 V1.2.3", result[1]);
            // After a run, the firmware directory is remembered in the library's settings.
            Assert.Equal(Path.GetDirectoryName(file), global::M5FlashLib.My.MySettingsProperty.Settings.Path_Firmware);
        }

        [Fact]
        public void M5Flash_BootsMotThroughTheRomBootMode_ChecksumCorrect()
        {
            string file = Mot("boot.mot", MotLines());
            // Any earlier boot area is removed, so the checks below see only this run.
            File.Delete(SerialRig.Store + ".boot.bin");
            bool restarted;
            string[] result = RunControl(file, SerialRig.Port, out restarted);

            Assert.Equal("Programming completed", result[0]);
            Assert.True(restarted);
            Assert.Contains("Bootloader Checksum:   CORRECT", result[1]);
            byte[] area = File.ReadAllBytes(SerialRig.Store + ".boot.bin");
            Assert.Equal(BootImage, area.Take(BootImage.Length).ToArray());
            // Past the image, the stored area must stay 0xFF.
            Assert.All(area.Skip(BootImage.Length), b => Assert.Equal((byte)0xFF, b));

            // The adapter's EEPROM held a longer product name before: the checksum written
            // covers the words the chip now holds.
            var chip = new FTD2XX_NET.FTDI();
            // 4097 is the location given to the adapter in SerialRig's environment variable.
            chip.OpenByLocation(4097);
            var words = new ushort[128];
            for (uint i = 0; i < words.Length; i++)
                chip.ReadEEPROMLocation(i, ref words[i]);
            chip.Close();
            // Word 127 must equal fEEPromCheckSumCalc over the 128 words read back.
            Assert.Equal(new COMHandle(null).fEEPromCheckSumCalc(ref words), words[127]);
        }

        [Fact]
        public void M5BootLib_ClosesThePortWhenAStepThrows()
        {
            var com = new COMHandle(null) { vfComPort = SerialRig.Port, PrgCaller = COMHandle.EnumProgramCaller.RENRORIX_RESET };
            Assert.True(com.sFTDICardDetect());
            // ReadBoard is private and static, so it is called by reflection with
            // Board.BoardConnected.
            var board = (Board.Board_desc)typeof(M5Flash).GetMethod("ReadBoard", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { Board.BoardConnected });
            var lib = new M5BootLib(null, com) { vfPathNameFileName = Mot("throws.mot", MotLines()), vfComPort = SerialRig.Port };
            bool thrown = false;
            // Throws only once, on the first progress call made while the port is open.
            lib.vfGraphManageLib = () =>
            {
                if (!thrown && com.fIsOpenPort())
                {
                    thrown = true;
                    throw new InvalidOperationException("progress window gone");
                }
            };
            // The test polls afterwards for up to 30 s instead of assuming the run has ended when
            // this returns.
            lib.M5BootExe(FSMBoot.eBootModes.cfCOMPLETE, Board.EnumMicroType.RX21A, FSMBoot.EnumProgramCaller.RENRORIX_RESET, "", ref board);
            var sw = Stopwatch.StartNew();
            while (!(thrown && !com.fIsOpenPort()) && sw.ElapsedMilliseconds < 30000)
                Thread.Sleep(50);
            Assert.True(thrown);
            Assert.False(com.fIsOpenPort());
        }

        [Fact]
        public void M5Flash_ReportsMissingFileClosedPortAndWrongBoard()
        {
            bool restarted;
            // Four runs, each on a fresh form: a missing .m5f, a port path that does not exist, a
            // missing .mot and a boot file for the wrong board.
            string[] missing = RunControl(Path.Combine(TestEnv.AppData, "none.m5f"), SerialRig.Port, out restarted);
            Assert.StartsWith("ERROR: Could not find file", missing[0]);

            string[] closed = RunControl(M5f("closed.m5f", 300), Path.Combine(SerialRig.Dir, "noport"), out restarted);
            Assert.Equal("ERROR: The COM is closed - COM Closed Error", closed[0]);
            // RestartComm is still raised when the run stops on a port error.
            Assert.True(restarted);

            string[] noMot = RunControl(Path.Combine(TestEnv.AppData, "none.mot"), SerialRig.Port, out restarted);
            Assert.StartsWith("ERROR: Could not find file", noMot[0]);

            // The adapter's card lines give board 15: a boot file for board 3 stops at detection.
            string[] board3 = RunControl(Mot("board3.mot", MotLines("M5BOOT21_B3")), SerialRig.Port, out restarted);
            Assert.StartsWith("ERROR: File Boot Error", board3[0]);
            Assert.True(restarted);
        }

        [Fact]
        public void M5FlashLib_ReportsTheDevicesWeError()
        {
            // A header whose length field is below 128 bytes: the device refuses it with WE 04.
            string file = M5f("badheader.m5f", 300);
            byte[] data = File.ReadAllBytes(file);
            BitConverter.GetBytes(16).CopyTo(data, 0);
            File.WriteAllBytes(file, data);
            // The library is used without the control, with a fresh COMHandle on Port.
            var lib = new global::M5FlashLib.M5FlashLib(null, new COMHandle(null)) { vfComPort = SerialRig.Port, vfPathNameFileName = file };
            var board = new Board.Board_desc();
            lib.M5FlashExe(FSMFlash.eFlashModes.cfPROGRAMONLY, Board.EnumMicroType.RX21A, FSMFlash.EnumProgramCaller.RENRORIX, ref board);
            var sw = Stopwatch.StartNew();
            // Waits while the status stays 3 or the worker thread runs, up to 30 s, then expects
            // status 2 and the WE text.
            while ((lib.vfProgressSts == 3 || lib.IsThOn()) && sw.ElapsedMilliseconds < 30000)
                Thread.Sleep(50);
            Assert.Equal(2u, lib.vfProgressSts);
            Assert.Equal("File header is corrupted - WE error", lib.vfErrorDesc);
        }

        [Fact]
        public void Crc16_OfTheLoaderPackets()
        {
            var fsm = new FSMFlash(null, null);
            // Initialised with sPrg_InitVar before the private checksum is called by reflection.
            fsm.sPrg_InitVar();
            MethodInfo crc = typeof(FSMFlash).GetMethod("fCheckSumCalc", BindingFlags.NonPublic | BindingFlags.Instance);
            // Passes the whole array and its full length.
            Func<byte[], ushort> calc = b => (ushort)crc.Invoke(fsm, new object[] { b, b.Length });

            Assert.Equal(0x47F4, calc(new byte[] { 0x06, 0x00, 0x56, 0x4C }));
            Assert.Equal(0x6F91, calc(Encoding.ASCII.GetBytes("123456789")));
            var block = Enumerable.Range(0, 2054).Select(i => (byte)(i * 31)).ToArray();
            // A 2054-byte block must give the same value on the library side and in
            // M5Device.Device.Crc16.
            Assert.Equal(M5Device.Device.Crc16(block, block.Length), calc(block));
        }

        [Fact]
        public void MotHandle_ReadsTheImageAndItsChecksum()
        {
            var mot = new MOTHandle { micro = 0, vfPathNameFileName = Mot("ok.mot", MotLines()) };
            var board = new Board.Board_desc { Product = "MV255-HW05", RX21A = 1, BootRX21A = "M5BOOT21" };
            Assert.True(mot.MotHandleMain(board));
            Assert.Equal(BootImage.Length, mot.vfDataLength);
            // The checksum is the plain byte sum of the image; 600 bytes of at most 250 each stay
            // far inside uint.
            Assert.Equal((uint)BootImage.Sum(b => b), mot.vfUserBootChecksum);
            // With the header ending "_BF", the board read from the file is 15.
            Assert.Equal(15, mot.BoardFromHeaderMot);
            Assert.Equal(0, mot.MicroFromFileName);

            // An RX64M file whose boot data starts above the base: its S2 option bytes go to the option image only.
            List<string> lines = MotLines("M5BOOT64_CF");
            // Inserted just before S7. Its two option bytes must reach option_setting_memory and
            // leave vfFirmwareData's first bytes at 0xFF.
            lines.Insert(lines.Count - 1, Record("S2", 0x120040u, 3, new byte[] { 0x12, 0x34 }));
            var mot64 = new MOTHandle { micro = 1, vfPathNameFileName = Mot("rx64m.mot", lines) };
            Assert.True(mot64.MotHandleMain(new Board.Board_desc { Product = "MV255-HW05", RX64M = 1, BootRX64M = "M5BOOT64" }));
            Assert.Equal(new byte[] { 0x12, 0x34, 0xFF }, mot64.option_setting_memory.Take(3));
            Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF }, mot64.vfFirmwareData.Take(3));
        }

        [Theory]
        [InlineData("checksum", "MOT data checksum is wrong - MOT file error! Line: 3")]
        [InlineData("S5", "MOT data type is unexpected - MOT file error! Line: 3")]
        [InlineData("noS7", "MOT file does not have a termiantion line - error")]
        [InlineData("afterS7", "MOT file can not have another line - MOT file error")]
        [InlineData("below", "MOT data address is wrong - MOT file error! Line: 3")]
        [InlineData("backwards", "MOT data index - MOT file error! Line: 4")]
        [InlineData("count", "MOT data count is wrong - MOT file error! Line: 3")]
        [InlineData("bootname", "Bootloader not compatible with the table\r\nM5BOOT99 vs M5BOOT21")]
        [InlineData("rx64m", "Bootloader not compatible with RX21A")]
        [InlineData("headersum", "MOT header checksum is wrong - MOT file error")]
        public void MotHandle_RefusesBadRecords(string fault, string error)
        {
            // Only the bootname and rx64m cases change the S0 header; every other case keeps the
            // valid RX21A one.
            List<string> lines = MotLines(fault == "bootname" ? "M5BOOT99_BF" : fault == "rx64m" ? "M5BOOT21_CF" : "M5BOOT21_BF");
            // The second S3 record, which the messages report as Line: 3 because they count from
            // 1.
            string s3 = lines[2];
            switch (fault)
            {
                // Swaps the checksum for 00 or 01, whichever differs from what the line ended
                // with.
                case "checksum": lines[2] = s3.Substring(0, s3.Length - 2) + (s3.EndsWith("00") ? "01" : "00"); break;
                case "S5": lines[2] = Record("S5", 0xFF7FC010u, 4, new byte[1]); break;
                case "noS7": lines.RemoveAt(lines.Count - 1); break;
                case "afterS7": lines.Add(lines[1]); break;
                // 0xFF7FB000 lies below the first record's base 0xFF7FC000.
                case "below": lines[2] = Record("S3", 0xFF7FB000u, 4, new byte[16]); break;
                // The third record goes back to the base address, so addresses fall and the error
                // names Line: 4.
                case "backwards": lines[3] = Record("S3", 0xFF7FC000u, 4, new byte[16]); break;
                // The real count is 4 + 16 + 1 = 21 (0x15); 0x16 claims one byte more than the
                // line holds.
                case "count": lines[2] = "S316" + s3.Substring(4); break;
                case "headersum": lines[0] = lines[0].Substring(0, lines[0].Length - 2) + "00"; break;
            }
            var mot = new MOTHandle { micro = 0, vfPathNameFileName = Mot("bad.mot", lines) };
            Assert.False(mot.MotHandleMain(new Board.Board_desc { Product = "MV255-HW05", RX21A = 1, BootRX21A = "M5BOOT21" }));
            Assert.Equal(error, mot.vfMOTErrorHandle);
        }

        [Fact]
        public void M5fHeader_SizeExtensionAndProcessor()
        {
            // The upper-case .M5T extension is accepted, and the header "MV311_P2" gives card
            // MV311 and processor family 1.
            var m5f = new M5FHandle { vfPathNameFileName = M5f("p2.M5T", 200, "MV311_P2 V2.0   ") };
            Assert.True(m5f.M5FHandleMain());
            Assert.Equal(1, m5f.vfFileType);
            Assert.Equal("MV311", m5f.vfCardM5f);
            Assert.Equal(1, m5f.vfProcFamilyM5f);
            Assert.Equal(200, m5f.vfFileData.Length);

            // 127 bytes is one below the 128-byte minimum.
            m5f.vfPathNameFileName = M5f("small.m5f", 127);
            Assert.False(m5f.M5FHandleMain());
            Assert.Equal("File too small, min 128B - M5F/M5T file error", m5f.vfM5FErrorHandle);

            // The same content with a .bin extension is refused on its extension alone.
            m5f.vfPathNameFileName = M5f("fw.bin", 200);
            Assert.False(m5f.M5FHandleMain());
            Assert.Equal("The file is not a .m5f or .m5t - extension error", m5f.vfM5FErrorHandle);
        }

        /// <summary>
        /// Under Mono, "__Internal" resolves ioctl from the running process itself.
        /// </summary>
        [DllImport("__Internal")]
        private static extern int ioctl(int fd, uint request, ref int arg);

        /// <summary>The RTS line as the shim keeps it for this process (TIOCMGET, TIOCM_RTS).</summary>
        private static bool Rts()
        {
            using (var fs = new FileStream(SerialRig.Port, FileMode.Open, FileAccess.ReadWrite))
            {
                int lines = 0;
                // ioctl returns 0 on success; the modem-line bits land in lines.
                Assert.Equal(0, ioctl((int)fs.SafeFileHandle.DangerousGetHandle(), 0x5415, ref lines));
                return (lines & 0x004) != 0;
            }
        }

        [Fact]
        public void ChangeCpu_SelectsTheCpuWithRts()
        {
            // CPU2 must raise RTS and CPU1 must lower it, as read back through the shim on the
            // same port.
            var cpu = new ClassM5Cpu(SerialRig.Port);
            Assert.True(cpu.ChangeCpu(ClassM5Cpu.enumCpu.CPU2));
            Assert.True(Rts());
            Assert.True(cpu.ChangeCpu(ClassM5Cpu.enumCpu.CPU1));
            Assert.False(Rts());
        }
    }
}
