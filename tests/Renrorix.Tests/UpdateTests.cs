/*
 * Runs the software update against a small HTTP file server on 127.0.0.1. Manifests are built from
 * a server folder, ClassUpdate downloads them and the files they list, ClassAggiornAsoft decides
 * what is newer than the install folder, and UpdateRenrorix.Program.Aggiorna copies into that
 * folder. The constructor writes LastPathRenrorix.txt so that the install folder is Install. Test
 * assemblies with chosen ProductVersion values are compiled on the fly. Further tests cover
 * version comparison and the reading of manifest lines.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using LibDownloadRenrorix;
using LibPaths;
using Microsoft.CSharp;
using Xunit;

namespace Renrorix.Tests
{
    /// <summary>
    /// The software update: manifests and files from a server on 127.0.0.1 into the download folder,
    /// then UpdateRenrorix's copy into the install folder.
    /// </summary>
    public class UpdateTests
    {
        /// <summary>
        /// Shared by every test of this class; each constructor run points LastPathRenrorix.txt at
        /// it again.
        /// </summary>
        private static readonly string Install = Path.Combine(TestEnv.AppData, "install");

        public UpdateTests()
        {
            TestEnv.Init();
            Directory.CreateDirectory(Install);
            // The folder Renrorix last ran from: where UpdateRenrorix copies to.
            File.WriteAllText(Path.Combine(ClassPATH.CreaDirAppdataRenrorix(), "LastPathRenrorix.txt"), Install);
        }

        /// <summary>A small assembly whose ProductVersion is the given one.</summary>
        private static void Assembly(string path, string version)
        {
            var p = new CompilerParameters { OutputAssembly = path };
            // AssemblyInformationalVersion sets the ProductVersion that FileVersionInfo reports,
            // and that is the version the update compares.
            var r = new CSharpCodeProvider().CompileAssemblyFromSource(p, "[assembly: System.Reflection.AssemblyInformationalVersion(\"" + version + "\")] public class A {}");
            // A compile error fails the test here instead of leaving a missing file.
            Assert.Empty(r.Errors);
        }

        /// <summary>A static file server on a free port of 127.0.0.1.</summary>
        private sealed class Server : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            public readonly string Url;

            public Server(string root)
            {
                var free = new TcpListener(IPAddress.Loopback, 0);
                free.Start();
                Url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
                // Port 0 lets the system pick a free port; the TcpListener is stopped again so
                // HttpListener can take that port.
                free.Stop();
                _listener.Prefixes.Add(Url);
                _listener.Start();
                // Answers requests on a background thread until Dispose closes the listener;
                // GetContext then throws, the catch swallows it and IsListening ends the loop.
                new Thread(() =>
                {
                    while (_listener.IsListening)
                    {
                        try
                        {
                            HttpListenerContext c = _listener.GetContext();
                            // The URL path, unescaped and without its leading '/', is taken under
                            // root: /sw_update/Renrorix/New.txt maps to
                            // root/sw_update/Renrorix/New.txt.
                            string file = Path.Combine(root, Uri.UnescapeDataString(c.Request.Url.AbsolutePath).TrimStart('/'));
                            if (File.Exists(file))
                            {
                                byte[] b = File.ReadAllBytes(file);
                                c.Response.OutputStream.Write(b, 0, b.Length);
                            }
                            else
                                c.Response.StatusCode = 404;
                            c.Response.Close();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }) { IsBackground = true }.Start();
            }

            public void Dispose()
            {
                _listener.Close();
            }
        }

        /// <summary>
        /// Runs the check and returns its result, the text it logged into a throwaway TextBox and
        /// the server version it reports.
        /// </summary>
        private static bool Verifica(out string log, out string serverVersion)
        {
            var tb = new TextBox();
            serverVersion = "";
            bool r = new ClassAggiornAsoft().IsAlmenoUnFileDaAggiornare(tb, ref serverVersion);
            log = tb.Text;
            return r;
        }

        [Fact]
        public void UpdateJob_FetchesAndInstallsTheNewerAndTheMissingFile_ThenFindsNothingNewer()
        {
            string root = Path.Combine(TestEnv.AppData, "server");
            string dir = Path.Combine(root, "sw_update", "Renrorix");
            Directory.CreateDirectory(Path.Combine(dir, "FTDI"));
            Assembly(Path.Combine(dir, "Renrorix.exe"), "2.0.0.5");
            Assembly(Path.Combine(Install, "Renrorix.exe"), "2.0.0.0");
            File.WriteAllText(Path.Combine(dir, "Renrorix.exe.config"), "<configuration/>");
            File.WriteAllText(Path.Combine(Install, "Renrorix.exe.config"), "<configuration/>");
            File.WriteAllText(Path.Combine(dir, "New.txt"), new string('x', 3000));
            File.WriteAllText(Path.Combine(dir, "UpdateRenrorix.exe"), "updater");
            File.WriteAllText(Path.Combine(dir, "FTDI", "CDM_v2.12.28.txt"), "driver");
            // Each manifest is written into the folder it describes: one for the program files and
            // one for the FTDI subfolder.
            Assert.True(ClassManifest.CreaManifestRenrorixFtdi(dir, ClassManifest.enumTipo.Renrorix, null));
            Assert.True(ClassManifest.CreaManifestRenrorixFtdi(Path.Combine(dir, "FTDI"), ClassManifest.enumTipo.Ftdi, null));

            using (var server = new Server(root))
            {
                // Update.ini points FtpPath_Renrorix at this server's URL.
                File.WriteAllText(Path.Combine(ClassPATH.CreaDirAppdataRenrorix(), "Update.ini"), "[Update]\r\nFtpPath_Renrorix=" + server.Url + "sw_update/Renrorix/\r\n");
                string download = ClassPATH.CreaDirAppdataDownload();

                // The check: the newer Renrorix.exe and the missing New.txt are to be updated.
                Assert.True(new ClassUpdate(download).DownloadManifestRenrorixFtdi(false));
                Assert.True(Verifica(out string log, out string version));
                Assert.Equal("2.0.0.5", version);
                Assert.Contains("Renrorix.exe 2.0.0.5. ver. file manifest=2.0.0.5 > ver. file dest. =2.0.0.0", log);
                Assert.Contains("New.txt . File not exist.", log);
                // The unchanged .config is logged as not updated.
                Assert.Contains(" don't up. file: Renrorix.exe.config", log);

                // The download: every file of the manifests into the download folder.
                var update = new ClassUpdate(download);
                int daScaricare = -1, scaricati = -1;
                update.DownLoadFilesListFinishLogSaved += (n, ok) => { daScaricare = n; scaricati = ok; };
                update.StartDownload(null);
                // Four program files plus one file in FTDI make 5, all of them downloaded.
                Assert.Equal(5, daScaricare);
                Assert.Equal(5, scaricati);
                foreach (string f in new[] { "Renrorix.exe", "Renrorix.exe.config", "New.txt", "UpdateRenrorix.exe" })
                    Assert.Equal(File.ReadAllBytes(Path.Combine(dir, f)), File.ReadAllBytes(Path.Combine(download, f)));
                Assert.True(File.Exists(Path.Combine(download, "FTDI", "CDM_v2.12.28.txt")));
                Assert.Contains("Downloaded 5/5 files.", File.ReadAllText(Path.Combine(download, "LogDownload.txt")));

                // UpdateRenrorix: the two files into the install folder, not the updater itself.
                var tb = new TextBox();
                // Aggiorna copies from the download folder into the folder named in
                // LastPathRenrorix.txt.
                Assert.True(UpdateRenrorix.Program.Aggiorna(tb));
                Assert.Equal("2.0.0.5", FileVersionInfo.GetVersionInfo(Path.Combine(Install, "Renrorix.exe")).ProductVersion);
                Assert.Equal(3000, new FileInfo(Path.Combine(Install, "New.txt")).Length);
                // UpdateRenrorix.exe is downloaded but not copied into the install folder.
                Assert.False(File.Exists(Path.Combine(Install, "UpdateRenrorix.exe")));
                Assert.DoesNotContain("1601", tb.Text);

                // With nothing newer the check says so.
                Assert.True(new ClassUpdate(download).DownloadManifestRenrorixFtdi(false));
                // After the install both sides carry the same versions, so the check finds nothing
                // newer.
                Assert.False(Verifica(out log, out version));
                Assert.Contains("No files to upldoad!", log);
                // Aggiorna returns false too once nothing is newer.
                Assert.False(UpdateRenrorix.Program.Aggiorna(new TextBox()));
            }
        }

        [Fact]
        public void Manifests_MissingOnTheServer_AreReportedAsNotDownloaded()
        {
            string root = Path.Combine(TestEnv.AppData, "empty-server");
            Directory.CreateDirectory(root);
            using (var server = new Server(root))
            {
                File.WriteAllText(Path.Combine(ClassPATH.CreaDirAppdataRenrorix(), "Update.ini"), "[Update]\r\nFtpPath_Renrorix=" + server.Url + "\r\n");
                // The server root is empty, so the manifest requests get 404 and the download
                // reports failure.
                Assert.False(new ClassUpdate(ClassPATH.CreaDirAppdataDownload()).DownloadManifestRenrorixFtdi(false));
            }
        }

        /// <summary>
        /// Each part compares as a number, so 10 beats 9. Fewer than four parts, an empty installed
        /// version or one with extra text never count as newer, and a leading space is accepted.
        /// </summary>
        [Theory]
        [InlineData(" 2.0.0.1", "2.0.0.0", true)]
        [InlineData("2.0.10.0", "2.0.9.0", true)]
        [InlineData("2.0.0.0", "2.0.0.0", false)]
        [InlineData("1.9.9.9", "2.0.0.0", false)]
        [InlineData("2.1.0", "2.0.0", false)]
        [InlineData("2.1.0.0", "", false)]
        [InlineData("2.1.0.0", "2.0.0.0+abc", false)]
        public void Version_IsNewerOnlyWhenFourPartsCompareGreater(string manifest, string installed, bool newer)
        {
            Assert.Equal(newer, ClassAggiornAsoft.ConfrontaProductVersion(manifest, installed));
        }

        [Fact]
        public void ManifestLines_ShortOnesAreSkipped_MissingAndUnversionedFilesAreTold()
        {
            string download = ClassPATH.CreaDirAppdataDownload();
            File.WriteAllText(Path.Combine(Install, "Readme.txt"), "old");
            // The lines are a file missing from the install, an existing text file, a line of
            // three fields, one with no ';', an empty line, and LibPaths.dll.
            File.WriteAllText(Path.Combine(download, "ManifestRenrorix.ini"),
                "Missing.dll;13/02/2017_10:25:05;81920 bytes; 1.5.0.0\r\n" +
                "Readme.txt;13/02/2017_10:25:05;12 bytes; 9.0.0.0\r\n" +
                "Short.dll;13/02/2017_10:25:05;100 bytes\r\n" +
                "no separators here\r\n\r\n" +
                "LibPaths.dll;13/02/2017_10:25:05;100 bytes; 9.0.0.0\r\n");
            var a = new ClassAggiornAsoft();
            var tb = new TextBox();
            string version = "";
            // Only two entries come from these lines; the short line, the one without separators
            // and the empty line give none.
            Assert.Equal(2, a.GetFileListSourceFromManifestRenrorix(ref version, tb).Count);
            Assert.True(a.CreaListaFileDaAggiornareRenrorix(tb));
            // Only Missing.dll, which is absent from the install, is left to update, with the
            // version taken from its line.
            Assert.Single(a.ListaFileSourceManifestRenrorix);
            Assert.Equal("Missing.dll", a.ListaFileSourceManifestRenrorix[0].nomefile);
            Assert.Equal("1.5.0.0", a.ListaFileSourceManifestRenrorix[0].fileProductVersion);
            Assert.Contains("Esclude file: LIBPATHS.DLL", tb.Text);

            File.Delete(Path.Combine(download, "ManifestRenrorix.ini"));
            // With no manifest file, the parse returns null rather than an empty list.
            Assert.Null(new ClassAggiornAsoft().GetFileListSourceFromManifestRenrorix(ref version, new TextBox()));
        }
    }
}
