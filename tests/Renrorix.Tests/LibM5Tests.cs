/*
 * Drives LibM5 end to end against an M5Device.Device started in this process. A phonebook entry,
 * ClassM5Dut.CreateOjects and a dial produce one shared connection, and each test sends commands
 * through it with Invia. The device and the connection are Lazy statics: the device starts once,
 * the first test to touch link connects, and later tests reuse both. Settings written by one test
 * therefore stay on the device for the next. Besides commands, it covers uploads and downloads
 * through ClassUpDownLoad, buffered polling in ClassBuffM5, access-code prefixing in ClassAcode,
 * and the pure helpers for replies, error colours, FTSTA end codes and datalogger jobs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using LibConnectionType;
using LibCtrl;
using LibM5;
using SPB;
using Xunit;

namespace Renrorix.Tests
{
    /// <summary>
    /// LibM5 joined as ClassM5Dut.CreateOjects joins it, over the DotRas stand-in, against the M5
    /// stand-in started in this process.
    /// </summary>
    public class LibM5Tests
    {
        /// <summary>
        /// Started once per process on first use, with an empty argument list.
        /// </summary>
        private static readonly Lazy<M5Device.Device> device = new Lazy<M5Device.Device>(() =>
        {
            var d = new M5Device.Device();
            d.Start(new string[0]);
            return d;
        });

        /// <summary>
        /// Built by Collega on first access; every test that calls Invia shares this one
        /// connection.
        /// </summary>
        private static readonly Lazy<Collegamento> link = new Lazy<Collegamento>(Collega);

        /// <summary>
        /// Pairs the connected ClassM5Dut with the ClassConnection it was created with, because
        /// ClassUpDownLoad takes both.
        /// </summary>
        private class Collegamento
        {
            public ClassM5Dut M5Dut;
            public ClassConnection ConnType;
        }

        public LibM5Tests()
        {
            TestEnv.Init();
        }

        /// <summary>As the program does: a phonebook entry, CreateOjects, then the dial.</summary>
        private static Collegamento Collega()
        {
            // Reading device.Value makes sure the device is running before the entry is dialled.
            M5Device.Device unused = device.Value;
            string pbk = Path.Combine(TestEnv.AppData, "M5.pbk");
            // The bracketed entry name, "M5 USB", is the one CreateOjects is given below; the
            // connection is Custom with PhoneBookFile set to this file.
            File.WriteAllText(pbk, "[M5 USB]\r\nMEDIA=serial\r\nPort=COM3\r\nDevice=M5 USB Modem\r\nDEVICE=modem\r\nPhoneNumber=*99#\r\n");
            var conn = new ClassConnection { TipoCon = ClassConnection.enumTipoConn.Custom, PhoneBookFile = pbk };
            var M5Dut = new ClassM5Dut(s => { });
            // The UI arguments are throwaway controls; CreateOjects must return true before the
            // state machine is moved to dial.
            Assert.True(M5Dut.CreateOjects("M5 USB", new ClassLedCircle(), new Label(), new ClassLedCircle(), new ListBox(), new Label(), new Label(),
                new ClassLedCircle(), null, "", new ClassLedCircle(), new TextBox(), null, new Label(), new SmoothProgressBar(), new Label(), new TextBox(), conn, null));
            // Moving the RAS state machine to Connecting starts the dial; Attendi then polls for
            // up to 10 s until it is both connected and in CONNECTED.
            M5Dut.RasDut.CambiaStato(ClassConnRas.Stati.Connecting, "test");
            Attendi(() => M5Dut.RasDut.IsConnected && M5Dut.RasDut.Status == ClassConnRas.Stati.CONNECTED, 10000);
            // The device is reached on the loopback address.
            Assert.Equal("127.0.0.1", M5Dut.RasDut.IpAddress);
            // The first exchange also starts both ends (JIT); FLIST has the long timeout.
            string rx = "";
            string dtms = "";
            // Its return value is ignored: this exchange only primes the link before any test
            // sends.
            M5Dut.SendAsyncWait("FLIST", ref rx, null, ref dtms);
            return new Collegamento { M5Dut = M5Dut, ConnType = conn };
        }

        /// <summary>
        /// Polls condizione every 50 ms and fails with "timeout" once timeoutMs have passed; with
        /// 10000 ms that is roughly 200 polls.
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
        /// Sends one command line over the shared link and returns the reply; a false result fails
        /// the test with the command and the reply in the message.
        /// </summary>
        private static string Invia(string cmd)
        {
            string rx = "";
            string dtms = "";
            Assert.True(link.Value.M5Dut.SendAsyncWait(cmd, ref rx, null, ref dtms), cmd + " -> " + rx);
            return rx;
        }

        /// <summary>Uploads through ClassUpDownLoad and waits for FTSTA to tell the end.</summary>
        private static void Carica(ClassUpDownLoad upDown, string file)
        {
            var led = new ClassLedCircle();
            // Completion is not taken from this result but from the FTSTA replies polled next.
            Assert.True(upDown.StartUpLoadFile(file, new SmoothProgressBar(), new Label(), led, new Button(), new Button(), new Button(), null, false, new Label()));
            bool ok = false;
            // Each poll sends FTSTA; IsFT_finish turns true on an end code and sets ok to whether
            // that end was a success, as FtstaEndCodes shows.
            Attendi(() => ClassRenrorixError.IsFT_finish(Invia("FTSTA"), ref ok), 10000);
            Assert.True(ok);
        }

        [Fact]
        public void Command_RoundTrip_SettingReadBack_UnknownIsError()
        {
            // Commands joined by ';' give one reply whose answers are joined by ';' in the same
            // order.
            Assert.Equal("M5SIM 1.0;0;12345678", Invia("MODSV;ALARM?;SRNUM?"));

            string rx = Invia("CONTR=77;CONTR?");
            // A setting answers with its index and code, "1,0:OK", and the query after it reads
            // the new value back.
            Assert.Equal(new List<string> { "1,0:OK", "77" }, ClassSplitRenrorix.SplitCmd(rx));
            // Code 0 lies in the 0–99 range that ColorError maps to green.
            Assert.Equal(Color.Green, ClassRenrorixError.TextColorError(rx));

            // An unknown mnemonic gives an error text that colours red.
            rx = Invia("XYZZY?");
            Assert.Contains("MCPI MNEMONIC CODE NOT VALID", rx);
            Assert.Equal(Color.Red, ClassRenrorixError.TextColorError(rx));

            // A list keeps its CRLFs; CFLST gives its lines.
            List<string> righe = ClassRENRORIX.CFLST(Invia("CFLST"));
            Assert.Contains("CONTR=77", righe);
            // SearchCmd finds the value after CONTR= among those lines.
            Assert.Equal("77", ClassRENRORIX.SearchCmd("CONTR", righe));
        }

        [Fact]
        public void Upload_FileReachesTheDevice()
        {
            string dir = Path.Combine(TestEnv.AppData, "up");
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "UPTEST.BIN");
            // 70000 is above 65535, so the size does not fit in 16 bits; each byte is i*7
            // truncated to 8 bits.
            byte[] dati = Enumerable.Range(0, 70000).Select(i => (byte)(i * 7)).ToArray();
            File.WriteAllBytes(file, dati);

            Carica(new ClassUpDownLoad(link.Value.M5Dut, null, link.Value.ConnType), file);

            // Asking the device to send the file back reports its size in brackets, proving all
            // 70000 bytes arrived.
            Assert.Contains("FT DOWNLOAD READY [70000]", Invia("FSEND=UPTEST.BIN"));
        }

        [Fact]
        public void Download_UploadedFileComesBackByteForByte()
        {
            string dir = Path.Combine(TestEnv.AppData, "down");
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "DNTEST.DAT");
            // i*31 repeats every 256 bytes, and adding i/256 shifts each block of 256, so a
            // shifted or repeated block would not compare equal.
            byte[] dati = Enumerable.Range(0, 100000).Select(i => (byte)(i * 31 + i / 256)).ToArray();
            File.WriteAllBytes(file, dati);
            var upDown = new ClassUpDownLoad(link.Value.M5Dut, null, link.Value.ConnType);
            Carica(upDown, file);

            upDown.JobFile.TipoDataSource = ClassImpostazioniRenrorix.classDownloadFile.enumTipoDataSource.GenericFile;
            upDown.JobFile.GenericFile = "DNTEST.DAT";
            upDown.JobFile.PathSavePc = Path.Combine(dir, "saved");
            upDown.JobFile.CustomConvPath = true;
            // CreaJob builds the job from the fields set just above, so they must be set before it
            // runs.
            upDown.JobFile.CreaJob(false);
            int nFiles = -1;
            var fine = new ManualResetEvent(false);
            // DownloadFinish reports how many files were fetched and releases the wait below.
            upDown.DownloadFinish += n => { nFiles = n; fine.Set(); };
            var bar = new usrBarDownMulti();
            // The serial "12345678" given here becomes the prefix of the saved file name, as the
            // last assertion expects.
            upDown.StartDownloadFiles(new SmoothProgressBar(), new Label(), new ClassLedCircle(), new Button(), new Button(), new Button(), null,
                new Label(), "12345678", bar, false, new Label(), new ClassLedCircle(), false);

            // Waits up to 20 s; false here means DownloadFinish never fired.
            Assert.True(fine.WaitOne(20000));
            Assert.Equal(1, nFiles);
            Assert.Equal(dati, File.ReadAllBytes(Path.Combine(dir, "saved", "12345678_DNTEST.DAT")));
        }

        [Fact]
        public void Buffer_WritesCsvOfTheReplies()
        {
            string reports = Path.Combine(TestEnv.AppData, "reports");
            // BufferM5.ini points the Libra save path, with a trailing slash, at a reports folder
            // under the per-run folder.
            File.WriteAllText(Path.Combine(LibPaths.ClassPATH.CreaDirAppdataRenrorix(), "BufferM5.ini"), "[Paths]\r\nLibra=" + reports + "/\r\n");
            ClassBuffM5 buff = link.Value.M5Dut.M5buff;
            var btnStart = new Button();
            buff.StartNewBuff(btnStart, new Button(), false);
            Thread.Sleep(500);
            buff.StopBuff();
            // The buffer polls for about half a second; StopBuffAnWait then waits up to 3 s for
            // polling to stop before saving.
            buff.StopBuffAnWait(3000);
            var btnSave = new Button();
            var lblSave = new Label();
            buff.SaveBuffStartThread(ClassBuffM5.EnumImp.Libra, "12345678", "conv", lblSave, btnSave);
            // Saving runs on its own thread; the save button's text going back to "Save" marks the
            // end.
            Attendi(() => btnSave.Text == "Save", 5000);

            // Exactly one file matching the serial and "conv" must exist anywhere under reports.
            string csv = Directory.GetFiles(reports, "*12345678_conv_*_Buffer.csv", SearchOption.AllDirectories).Single();
            string[] righe = File.ReadAllLines(csv);
            Assert.Equal("n Tx;dt [ms];FRVTU?;SEQNB=1;MBUFF?;SEQNB=2;MBUFF?;SEQNB=3;MBUFF?;FRVBX?;MBRMD=0:'1'", righe[0]);
            Assert.True(righe.Length > 2);
            foreach (string r in righe.Skip(1))
            {
                string[] c = r.Split(';');
                Assert.Equal(10, c.Length);
                // Columns 3, 5 and 7 hold the replies to the three SEQNB= commands; column 2 holds
                // FRVTU?'s value, used for the step check below.
                Assert.Equal(new[] { "2,0:OK", "4,0:OK", "6,0:OK" }, new[] { c[3], c[5], c[7] });
                Assert.StartsWith("1,", c[4]);
            }
            // Each poll counts the device's samples on: the rows follow one another.
            Assert.Equal(int.Parse(righe[1].Split(';')[2]) + 3, int.Parse(righe[2].Split(';')[2]));
        }

        [Fact]
        public void Acode_PrefixOnlyWhereTheLevelNeedsIt_AndStripsItsReply()
        {
            string pwdPrima = ClassAcode.Pwd;
            // Pwd and lastFlist are static and shared by the whole process, so they are saved here
            // and restored in finally.
            ClassFlist flistPrima = ClassFlist.lastFlist;
            try
            {
                ClassAcode.Pwd = "";
                ClassFlist.lastFlist = null;
                // With no code set, nothing is prefixed.
                Assert.Equal("RTCAC?", ClassAcode.AccodaPwdIfNoL0("RTCAC?"));
                ClassAcode.Pwd = "1111";
                // With a code and no function list loaded, every line gets ACODE=<code>; in front.
                Assert.Equal("ACODE=1111;SRNUM?", ClassAcode.AccodaPwdIfNoL0("SRNUM?"));
                // A line that already starts with its own acode, in any case, is left as it is.
                Assert.Equal("acode=2222;X", ClassAcode.AccodaPwdIfNoL0("acode=2222;X"));

                // With the device's function list loaded, level-0 commands go without the code.
                var flist = new ClassFlist(new TabControl());
                // Load also records this list as ClassFlist.lastFlist, which is what changes
                // AccodaPwdIfNoL0's answers below.
                Assert.True(flist.Load(Invia("FLIST"), ClassFlist.enumTipo.DividedByMenu));
                Assert.Same(flist, ClassFlist.lastFlist);
                // RTCAC= needs level 1, so a line containing it is prefixed, while a line of
                // level-0 commands is not.
                Assert.Equal("1", ClassFlist.DataRENRORIX.GetCmdAccessLevel("RTCAC=5", flist.sortList));
                Assert.Equal("SRNUM?;MODSV", ClassAcode.AccodaPwdIfNoL0("SRNUM?;MODSV"));
                string tx = ClassAcode.AccodaPwdIfNoL0("SRNUM?;RTCAC=3;RTCAC?");
                // The prefix goes once at the front of the whole line, not just before the command
                // that needs it.
                Assert.Equal("ACODE=1111;SRNUM?;RTCAC=3;RTCAC?", tx);

                string rx = Invia(tx);
                Assert.StartsWith("1,0:OK;", rx);
                // TogliRxOkAcode drops the ACODE reply, the leading "1,0:OK;", only when the sent
                // line began with ACODE=; after "SRNUM?" the reply is left untouched.
                Assert.Equal("12345678;3,0:OK;3:0", ClassAcode.TogliRxOkAcode(tx, rx));
                Assert.Equal("1,0:OK;x", ClassAcode.TogliRxOkAcode("SRNUM?", "1,0:OK;x"));
                // Sent without the prefix, RTCAC=3 is refused for access level, so the prefix is
                // what lets it through.
                Assert.Contains("MCPI ACCESS LEVEL NOT VALID", Invia("RTCAC=3"));
                // Each ACODE value is masked with one '*' per character: 1111 becomes ****, 22
                // becomes **.
                Assert.Equal("ACODE=****;X;ACODE=**", ClassAcode.MascheraAcode("ACODE=1111;X;ACODE=22"));
            }
            finally
            {
                ClassAcode.Pwd = pwdPrima;
                ClassFlist.lastFlist = flistPrima;
            }
        }

        [Fact]
        public void Split_KeepsQuotedSemicolons_AndCommentsApart()
        {
            // A ';' inside single quotes does not split, and a trailing ';' leaves an empty last
            // element.
            Assert.Equal(new List<string> { "A=1", "B='x;y'", "C?", "" }, ClassSplitRenrorix.SplitCmd("A=1;B='x;y';C?;"));
            // The first '=' ends the command and ':' starts the comment, so NAME=A=B:'note' gives
            // NAME, A=B and 'note'.
            var d = ClassSplitRenrorix.Split("NAME=A=B:'note';Q?");
            Assert.Equal(new[] { "NAME", "A=B", "'note'" }, new[] { d[0].Cmd, d[0].Value, d[0].Comment });
            Assert.Equal(new[] { "Q?", "", "" }, new[] { d[1].Cmd, d[1].Value, d[1].Comment });
            // Split also keeps an entry with an empty Cmd for a trailing ';'.
            Assert.Equal(new[] { "C?", "" }, ClassSplitRenrorix.Split("C?;").Select(x => x.Cmd));
            // CFLST splits on CRLF whether raw or written as [0D][0A], and drops empty lines.
            Assert.Equal(new List<string> { "A=1", "B=2" }, ClassRENRORIX.CFLST("A=1\r\n\r\nB=2[0D][0A]"));
            // Each [hh] becomes one byte, while a lone '[' with no closing bracket stays as the
            // byte 0x5B.
            Assert.Equal(new byte[] { 0x41, 0x0D, 0x0A, 0xFF, 0x5B }, ClassClientM5.StringToByte("A[0D][0A][FF]["));
        }

        [Fact]
        public void ErrorColours_ByCodeRange()
        {
            // Range edges: 0–99 green, 100–199 red, 200–219 dark red, 220–240 green, anything
            // else, negatives included, black.
            var attesi = new Dictionary<int, Color>
            {
                { 0, Color.Green }, { 99, Color.Green }, { 100, Color.Red }, { 199, Color.Red }, { 200, Color.DarkRed },
                { 219, Color.DarkRed }, { 220, Color.Green }, { 240, Color.Green }, { 241, Color.Black }, { -1, Color.Black }
            };
            foreach (var a in attesi)
                Assert.Equal(a.Value, ClassRenrorixError.ColorError(a.Key));
            // TextColorError reads the code after the ',' of a reply part: 207 lies in 200–219.
            Assert.Equal(Color.DarkRed, ClassRenrorixError.TextColorError("12345678;2,207:FT FILE OPEN ERR"));
            // A reply with no index,code part colours blue, and null colours black.
            Assert.Equal(Color.Blue, ClassRenrorixError.TextColorError("M5SIM 1.0;0"));
            Assert.Equal(Color.Black, ClassRenrorixError.TextColorError(null));
        }

        [Fact]
        public void FtstaEndCodes()
        {
            bool ok = true;
            // Each of these codes ends a transfer as a failure, so ok goes false.
            foreach (string code in new[] { "201", "203", "204", "205", "206" })
            {
                Assert.True(ClassRenrorixError.IsFT_finish("1," + code + ":FT X", ref ok));
                Assert.False(ok);
            }
            // 226 ends it as a success; 220 is not an end, yet it still sets ok to false.
            Assert.True(ClassRenrorixError.IsFT_finish("1,226:FT TRANSFER COMPLETE", ref ok));
            Assert.True(ok);
            Assert.False(ClassRenrorixError.IsFT_finish("1,220:FT WAITING CONNECTION", ref ok));
            Assert.False(ok);
            // Text without ',' and ':' is not an end, while "a:b,c" counts as one.
            Assert.False(ClassRenrorixError.IsFT_finish("FT WAITING", ref ok));
            Assert.True(ClassRenrorixError.IsFT_finish("a:b,c", ref ok));
        }

        [Fact]
        public void JobFile_DataloggerRangeGoesIntoOneFile_FirstDayReplaces()
        {
            // 28 Feb to 1 Mar 2024 crosses the leap day, so the range gives three daily files.
            var job = new ClassJobFile
            {
                TipoDataSource = ClassImpostazioniRenrorix.classDownloadFile.enumTipoDataSource.Datalogger,
                dateFrom = new DateTime(2024, 2, 28),
                dateTo = new DateTime(2024, 3, 1),
                PathSavePc = "/data"
            };
            job.CreaJob(false);
            // Each source name is DL, yymmdd and .CSV for every day from dateFrom to dateTo
            // inclusive.
            Assert.Equal(new List<string> { "DL240228.CSV", "DL240229.CSV", "DL240301.CSV" }, job.listFilesSource);
            Assert.Equal("FSEND=DL240229.CSV", job.listCmdRenrorix[1]);
            // Every day goes to the same destination, named after dateTo, with the literal 'SRNUM'
            // where the serial goes.
            Assert.All(job.listFilesDest, d => Assert.Equal(Path.Combine("/data", "'SRNUM'", "'SRNUM'_DATALOG_20240301.CSV"), d));
            // Successive calls answer for each file in turn: the first replaces the destination
            // and the later ones append to it.
            Assert.Equal(new[] { false, true, true }, new[] { job.AppendFile(), job.AppendFile(), job.AppendFile() });

            job.TipoDataSource = ClassImpostazioniRenrorix.classDownloadFile.enumTipoDataSource.Events;
            // Events ignores the dates and gives one FSEND of EVENTS2.TXT, written fresh.
            job.CreaJob(true);
            Assert.Equal(new List<string> { "FSEND=EVENTS2.TXT" }, job.listCmdRenrorix);
            Assert.False(job.AppendFile());
            // With serial 77 and dateTo 1 Mar 2024, the path is folder/77/77_EVENTS2_20240301.TXT.
            Assert.Equal(Path.Combine("/data", "77", "77_EVENTS2_20240301.TXT"), job.CreaPathNomeFileDest(false, "/data", "77", job.dateTo, true));
        }
    }
}
