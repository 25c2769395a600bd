/*
 * Checks for and installs program updates on worker threads, writing progress to LogUpdate.txt in
 * the download folder. The silent path goes StartVerificaAggSilent, then _thVerAggSilent. That
 * path either only notifies the user or chains into _thAggiorna. The manual path goes
 * StartAggiorna, _thAggiorna, then _scarica, which asks the user before downloading. A finished
 * download launches UpdateRenrorix.exe and closes the main form. The threads share updateObj, _m
 * and _lastTitle, and Log.CreateNewFile must run before Log.Print writes anything.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using LibDownloadRenrorix;
using LibPaths;
using LibM5;
using System;
using System.IO;

using System.Threading;
using System.Windows.Forms;

namespace Renrorix
{
    public class ClassAggiorna
    {
        /// <summary>
        /// Device holder used only by QuitRenrorixConn to stop the UDP cycle and close the socket.
        /// </summary>
        private LibM5.ClassM5Dut M5Dut;
        private FormRenrorix fmcp;
        /// <summary>
        /// Reassigned by each manifest download and again before StartDownload;
        /// downloadFinishLogSAved reads it to remove its own subscription.
        /// </summary>
        private LibDownloadRenrorix.ClassUpdate updateObj;

        /// <summary>
        /// Menu item disabled while an update runs; it stays null on the silent path until
        /// StartAggiorna sets it, and EnableItem ignores null.
        /// </summary>
        ToolStripMenuItem _m;

        public event aggiornaFinishEventHandler aggiornaFinish;



        //Dichiarazione del delegato
        private delegate void EnableItemDel(bool onoff, ToolStripMenuItem m);

        /// <summary>
        /// Worker threads call this, so when the item's owner strip needs marshalling it re-invokes
        /// itself with the same arguments on that control's thread; only there is Enabled set. A
        /// null item does nothing, and any exception is shown in a message box rather than thrown
        /// to the worker.
        /// </summary>
        private void EnableItem(bool onoff, ToolStripMenuItem m)
        {
            try
            {
                if (m != null)
                {
                    if (m.Owner.InvokeRequired)
                    {
                        m.Owner.Invoke(new EnableItemDel(EnableItem), onoff, m);
                    }
                    else
                    {
                        m.Enabled = onoff;


                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "EnableItem", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }




        //**********************************************************************
        // separazione
        //**********************************************************************


        //start thread silent
        public void StartVerificaAggSilent(bool SoloAvviso)
        {
            try
            {
                // Truncates the log, so LogUpdate.txt only holds the latest check.
                ClassAggiorna.Log.CreateNewFile();

                ClassAggiorna.Log.Print("StartVerificaAggSilent ...");

                // avvia il thread
                System.Threading.ThreadPool.QueueUserWorkItem(_thVerAggSilent, SoloAvviso);


            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Pool-thread body of the silent check; o is the boxed SoloAvviso flag. It returns early
        /// with only a log line when the network is down or the manifest download fails. With
        /// SoloAvviso true it only shows a message, otherwise it queues the full update. Errors are
        /// logged, not shown.
        /// </summary>
        void _thVerAggSilent(object o)
        {
            try
            {
                LogMain.Print("_thVerAggSilent start");

                bool SoloAvviso = Convert.ToBoolean(o);

                //in ogni caso fa la verifica 
                if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
                {
                    ClassAggiorna.Log.Print("_thVerAggSilent: network not NetworkAvailable");
                    return;
                } //verifica la rete


                ClassAggiorna.Log.Print("_thVerAggSilent: CreaDirAppdataDownload");
                // The returned path is the download directory handed to ClassUpdate; calling it
                // again creates the folder if needed and yields the same path.
                ClassPATH.CreaDirAppdataDownload();

                ClassAggiorna.Log.Print("_thVerAggSilent: scarica manifest: " + ClassPATH.CreaDirAppdataDownload());
                updateObj = new ClassUpdate(ClassPATH.CreaDirAppdataDownload());


                // A false result ends the check quietly; only the log records it.
                if (updateObj.DownloadManifestRenrorixFtdi(SoloAvviso) == false)
                {
                    ClassAggiorna.Log.Print("_thVerAggSilent: scarica manifest: error");
                    return;
                }
                ClassAggiorna.Log.Print("_thVerAggSilent: scarica manifest: ok");


                ClassAggiornAsoft A = new LibDownloadRenrorix.ClassAggiornAsoft();

                // Off-screen TextBox handed to the comparison; on this path its text is never
                // saved.
                TextBox TbFileLog = new TextBox();
                string NewSoftvare = "";

  
                string ActualSoftawreVersion = DialogAbout.GetLAstVersion();
                ClassAggiorna.Log.Print("_thVerAggSilent: actulaVer: " + ActualSoftawreVersion);



                // NewSoftvare comes back by ref holding the server version string, which is logged
                // in both branches.
                if (A.IsAlmenoUnFileDaAggiornare(TbFileLog, ref NewSoftvare))
                {
                    ClassAggiorna.Log.Print("_thVerAggSilent: IsAlmenoUnFileDaAggiornare: yes. ServerSoftwareVersion: " + NewSoftvare);


                    if (SoloAvviso)
                    {
                        // Versions are compared after Trim, so installed "2.1" and server "2.1 "
                        // count as equal. In that case the differing files are reported as
                        // missing, not as a new version.
                        if (ActualSoftawreVersion.Trim() == NewSoftvare.Trim())
                        {
                            TopMostMessageBox.Show("Installed version: " + ActualSoftawreVersion + "\r\n\r\nSome file missing. Please download last version.", "Software avaiable!", MessageBoxButtons.OK, MessageBoxIcon.Information);

                        }
                        else
                        {
                            TopMostMessageBox.Show("Installed version: " + ActualSoftawreVersion + "\r\n\r\nLast version avaiable: " + NewSoftvare, "New software avaiable!", MessageBoxButtons.OK, MessageBoxIcon.Information);

                        }

                    }
                    else
                    {
                        // Queued with no state and without StartAggiorna, so _m may be null and
                        // the window title is restored only if an earlier manual run captured it.
                        System.Threading.ThreadPool.QueueUserWorkItem(_thAggiorna);
                    }
                }
                else
                {
                    ClassAggiorna.Log.Print("_thVerAggSilent: IsAlmenoUnFileDaAggiornare: no. ServerSoftwareVersion: " + NewSoftvare);
                }
            }
            catch (Exception ex)
            {
                ClassAggiorna.Log.Print("_thVerAggSilent: error:" + ex.Message);

            }
            finally
            {
                LogMain.Print("_thVerAggSilent end");

            }
        }




        /// <summary>
        /// Manual update worker. It disables the menu item, checks the network and downloads the
        /// manifest, always passing true. It then hands off to _scarica. The finally block restores
        /// the saved title and re-enables the item on every exit, including the early returns.
        /// </summary>
        void _thAggiorna(object o)
        {
            try
            {
                LogMain.Print("_thAggiorna start");

                EnableItem(false, _m);

                if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
                {
                    ClassAggiorna.Log.Print("_thAggiorna:  NetworkAvailable=no");
                    // Unlike the silent path, the user is told here that the network is missing.
                    MessageBox.Show(("Network not available!"), "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }  //verifica la rete

                ClassAggiorna.Log.Print("_thAggiorna:  NetworkAvailable=yes");
                ClassAggiorna.Log.Print("_thAggiorna:   DirAppdataDownload: " + ClassPATH.CreaDirAppdataDownload());
                updateObj = new ClassUpdate(ClassPATH.CreaDirAppdataDownload());



                ClassAggiorna.Log.Print("_thAggiorna: DownloadManifestRenrorixFtdi ...");
                if (updateObj.DownloadManifestRenrorixFtdi(true) == false)
                {
                    ClassAggiorna.Log.Print("_thAggiorna: DownloadManifestRenrorixFtdi: fail");
                    return;
                }
                ClassAggiorna.Log.Print("_thAggiorna: DownloadManifestRenrorixFtdi: ok");



                _scarica();

            }
            catch (Exception ex)
            {
                ClassAggiorna.Log.Print("_thAggiorna:  error: " + ex.Message);

            }
            finally
            {
                // Empty means no manual start has captured a title, so the title is left as it is.
                if (this._lastTitle != "")
                {
                    LibDownloadRenrorix.Safe.Control.Text(this._lastTitle, fmcp);
                }
                EnableItem(true, _m);


                LogMain.Print("_thAggiorna end");
            }
        }


        //start manuale
        string _lastTitle = "";

        /// <summary>
        /// Manual entry point. The title and menu item are stored before the thread is queued
        /// because _thAggiorna's finally block reads both. The title is then replaced with a
        /// translated status text and the log is reset. Exceptions here are swallowed.
        /// </summary>
        public void StartAggiorna(ToolStripMenuItem m)
        {
            try
            {
                // Read here, on the caller's thread, before the worker changes the title.
                _lastTitle = fmcp.Text;

                _m = m;
                EnableItem(false, _m);

                LibDownloadRenrorix.Safe.Control.Text(LibM5Language.ClassLingua.GetTraduction("#StartAggiorna", "fmcp"), fmcp);


                ClassAggiorna.Log.CreateNewFile();

                ClassAggiorna.Log.Print("StartAggiorna ...");

                // avvia il thread
                System.Threading.ThreadPool.QueueUserWorkItem(this._thAggiorna);



            }
            catch (Exception ex)
            {
            }




        }

        /// <summary>
        /// Repeats the file comparison after the manifest download and builds the prompt from
        /// translated strings. If the user accepts, it starts the download with a fresh
        /// ClassUpdate. When nothing differs it shows a non-blocking notice and re-enables the menu
        /// item. The comparison text in TbFileLog is saved in every case.
        /// </summary>
        private void _scarica()
        {
            try
            {
                ClassAggiornAsoft A = new ClassAggiornAsoft();

                TextBox TbFileLog = new TextBox();
                string NewSoftvare = "";
                string ActualSoftawreVersion = DialogAbout.GetLAstVersion();
                ClassAggiorna.Log.Print("_thAggiorna: _scarica.IsAlmenoUnFileDaAggiornare ...");

                 string manifestActual = LibM5Language.ClassLingua.GetTraduction("#_scarica", "descActualVersion");
                 string LastVer=LibM5Language.ClassLingua.GetTraduction("#_scarica", "descLastVersion");
                 string InstLastVer=LibM5Language.ClassLingua.GetTraduction("#_scarica", "descInstallLastVersion");
                 string Attention=LibM5Language.ClassLingua.GetTraduction("#_scarica", "descAttention");
                 string UpgrNoNecessary=LibM5Language.ClassLingua.GetTraduction("#_scarica", "descUpdateNotNecessary");
                if (A.IsAlmenoUnFileDaAggiornare(TbFileLog, ref NewSoftvare))
                {
                    ClassAggiorna.Log.Print("_thAggiorna: _scarica.IsAlmenoUnFileDaAggiornare: yes");
                    // The prompt reads: actual-version label plus installed version, a blank line,
                    // last-version label plus server version, a blank line, then the install
                    // question; only Yes starts the download.
                    if (TopMostMessageBox.Show(manifestActual + ActualSoftawreVersion + "\r\n\r\n" + LastVer + NewSoftvare + "\r\n\r\n" + InstLastVer, Attention, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        updateObj = new ClassUpdate(ClassPATH.CreaDirAppdataDownload());
                        // Subscribed before StartDownload so the finish notification cannot fire
                        // before the handler is attached.
                        updateObj.DownLoadFilesListFinishLogSaved += downloadFinishLogSAved;
                        updateObj.StartDownload(null);
                    }
                }
                else
                {
                    ClassAggiorna.Log.Print("_thAggiorna: _scarica.IsAlmenoUnFileDaAggiornare: no");
                    TopMostMessageBox.ShowNoBlock(UpgrNoNecessary, "Renrorix "+ActualSoftawreVersion, MessageBoxButtons.OK, MessageBoxIcon.Information);
                   EnableItem(true, _m);
                }

                // Runs after either branch, including when the user answered No.
                SavelogVer(TbFileLog.Text);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Download", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }



        //save logver on txt
        private void SavelogVer(string txt)
        {
            try
            {
                // IsBackground is false, so the process waits for the write to finish even if the
                // form closes right after.
                Thread th = new Thread((_savelogVer));
                th.IsBackground = false;
                th.Start(txt);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Overwrites LogVerUpdate.txt in the download folder with the comparison text; failures
        /// are swallowed.
        /// </summary>
        private void _savelogVer(object o)
        {
            try
            {
                string txt = Conversions.ToString(o);
                string percorso;

                percorso = System.IO.Path.Combine(ClassPATH.GetPathDownload(), "LogVerUpdate.txt");

                ClassAggiorna.Log.Print("_savelogVer:" + percorso);
                File.WriteAllText(percorso, txt.ToString());

            }
            catch (Exception ex)
            {
            }
        }


        /// <summary>
        /// Stops the device's UDP communication cycle, sends the LTERM command and closes the
        /// socket, ignoring the reply and any exception.
        /// </summary>
        public void QuitRenrorixConn()
        {
            try
            {
                string resp = "";

                string dati = "";

                if (M5Dut.ConnM5 != null)
                {
                    M5Dut.RasDut.DisconnectUdpeCicloComm();
                }

                M5Dut.ConnM5.SendAsyncWait("LTERM", ref dati, null, ref resp);

                if (M5Dut.ConnM5 != null)
                {
                    M5Dut.ConnM5.CloseSocket();
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// fmcp is the form whose title is changed during updates and which is closed once the
        /// download finishes.
        /// </summary>
        public ClassAggiorna(LibM5.ClassM5Dut M5Dut, FormRenrorix fmcp)
        {
            this.M5Dut = M5Dut;

            this.fmcp = fmcp;
        }

        public delegate void aggiornaFinishEventHandler();


        /// <summary>
        /// Removes itself from updateObj first so a repeated notification cannot launch the updater
        /// twice. It then starts UpdateRenrorix.exe from the download folder and closes the main
        /// form through the thread-safe helper.
        /// </summary>
        private void downloadFinishLogSAved(int nFilesToDownload, int NfilesDownloaded)
        {
            try
            {
                updateObj.DownLoadFilesListFinishLogSaved -= downloadFinishLogSAved;


                System.Diagnostics.Process.Start(Path.Combine(LibPaths.ClassPATH.GetPathDownload(), "UpdateRenrorix.exe"));

                LibM5.Safe.Form.Close(fmcp);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "downloadFinish", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        //******************************************************************

        public class Log
        {
            /// <summary>
            /// Stays empty until CreateNewFile succeeds; until then Print silently drops every
            /// line.
            /// </summary>
            private static string nf = ""; //nome file log

            //crea il nuovo nome file per il log
            public static void CreateNewFile()
            {
                try
                {
                    // Creates the download folder when missing, then empties LogUpdate.txt inside
                    // it.
                    nf = ClassPATH.GetPathDownload();
                    if (Directory.Exists(nf) == false)
                    {
                        Directory.CreateDirectory(nf);
                    }
                    nf = Path.Combine(nf, "LogUpdate.txt");

                    File.WriteAllText(nf, "");
                }
                catch (Exception ex)
                {
                }
            }

            public static void Print(string s)
            {
                try
                {

                    DateTime LastTm = DateTime.Now;

                    // Each entry becomes "[dd/MM/yyyy HH:mm:ss] message" followed by CRLF, using
                    // local time.
                    s = "[" + LastTm.ToString("dd/MM/yyyy") + " " + LastTm.ToString("HH:mm:ss") + "] " + s + "\r\n";

                    if (nf != "")
                    {
                        File.AppendAllText(nf, s);
                    }
                }
                catch (Exception ex)
                {
                }
            }



        }

    }
}
