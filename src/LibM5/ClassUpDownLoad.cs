/*
 * Moves files between the PC and the device by pairing a text command channel
 * (M5Dut.SendAsyncWait) with a separate TCP data connection to the device on port 10021. An upload
 * sends an FRCVE command and waits for an FT UPLOAD READY reply, then streams the file while a
 * monitor thread polls FTSTA. A download sends a per-file command until the device answers FT
 * DOWNLOAD READY with a byte count in brackets, receives that many bytes into one fixed temporary
 * file, and then moves or appends it to the destination. The workers share the _exitTh stop flag,
 * the monitor flags, the DownloadSocket field and the button fields, which each upload call and
 * download worker overwrites so that its finally block re-enables the same buttons. Results reach
 * the caller only through the DownloadFinish and UploadFinish events.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Net.Sockets;
using System.Net;
using System.Diagnostics;
using System.Threading;
using SPB;
using LibCtrl;
using LibM5.My;

namespace LibM5
{
    /// <summary>
    /// Holds the state shared by the caller's thread, the download and upload workers and the FTSTA
    /// monitor threads, so at most one transfer at a time fits this single set of flags, sockets
    /// and button references.
    /// </summary>
    public class ClassUpDownLoad
    {
        /// <summary>
        /// TCP port of the device's data connection, used by DownloadFile and all three upload
        /// methods together with the address from GetLastIp.
        /// </summary>
        const int UpDownLoadPort = 10021;

        /// <summary>
        /// Kept as a field rather than a local because closeSocketTH, running on a pool thread
        /// after the receive loop, shuts down and closes whatever socket this field holds when it
        /// runs.
        /// </summary>
        private Socket DownloadSocket;

        private Socket UploadSocket;

        /// <summary>
        /// Pause in milliseconds between two FTSTA polls in thmonitorSingle and thmonitorMulti.
        /// </summary>
        private const int dtMonitorms = 500;

        /// <summary>
        /// Connect timeout in milliseconds handed to TimeOutSocket.SocketConnect by DownloadFile,
        /// UploadFileSendFile and UploadFileSocket; UploadFile connects through TcpClient and does
        /// not use it.
        /// </summary>
        private int timeoutSocketms = 20000;

        private Form _formMain;

        private ClassM5Dut M5Dut;

        /// <summary>
        /// Stop request flag: set by StopDownloadFile, cleared at the start of each upload and
        /// download, and read by the wait, receive, send and monitor loops, which end at their next
        /// check.
        /// </summary>
        private bool _exitTh = false;

        /// <summary>
        /// Tells thmonitorMulti to leave its loop; cleared before a download begins and set again
        /// by waitThmonitorMulti and by the download workers' finally blocks.
        /// </summary>
        private bool _exitThMonitorMulti = false;

        /// <summary>
        /// The four button references are replaced on every upload call and download worker, and
        /// the finally blocks and failure branches enable or disable exactly these instances.
        /// </summary>
        Button btnStartDownload;
        Button btnStartUpload;
        Button btnSelectDownload;
        Button btnStopDwn;

        LibConnectionType.ClassConnection ConnType;

        /// <summary>
        /// Job description with the source, destination and command lists read by the download
        /// workers; it stays null if its constructor throws, because the exception is swallowed
        /// below.
        /// </summary>
        public ClassJobFile JobFile;

        /// <summary>
        /// Raised from the download workers' finally blocks with the number of files counted as
        /// downloaded; it fires on the worker thread, not the UI thread.
        /// </summary>
        public event DownloadFinishEventHandler DownloadFinish;

        /// <summary>
        /// Raised from UploadFile's finally block on the upload thread, whatever the outcome of the
        /// transfer.
        /// </summary>
        public event UploadFinishEventHandler UploadFinish;

        /// <summary>
        /// Number of files in the current multi-file job, set by thDownloadMulti from
        /// listFilesSource.Count.
        /// </summary>
        public int DownloadMulti_nTot = 0;

        /// <summary>
        /// Files counted as downloaded by thDownloadMulti; reset to 0 before its loop and passed to
        /// DownloadFinish.
        /// </summary>
        public int DownloadMulti_nok = 0;


        /// <summary>
        /// Stores the device, main form and connection objects used later for IP lookup and for
        /// parenting the text viewer; no connection is opened here.
        /// </summary>
        public ClassUpDownLoad(ClassM5Dut M5Dut, Form formMain, LibConnectionType.ClassConnection ConnType)
        {
            this.M5Dut = M5Dut;
            this._formMain = formMain;

            this.ConnType = ConnType;

            string ip = GetLastIp();

            try
            {
                this.JobFile = new ClassJobFile();
            }
            catch (Exception ex)
            {

            }
        }


        /// <summary>
        /// Builds the path of the one temporary download file, "filedownload.dwn" inside a temp\
        /// subfolder of the application data folder, creating the subfolder if needed. Every call
        /// returns the same path, so each download reuses and overwrites this file. On an exception
        /// it shows the error and returns whatever had been built so far, which may be "" or the
        /// folder path alone.
        /// </summary>
        string TempFile()
        {
            string TempFile = "";
            try
            {
                string folderRenrorix = LibPaths.ClassPATH.CreaDirAppdataRenrorix();
                TempFile = MyProject.Computer.FileSystem.CombinePath(folderRenrorix, "temp\\");
                if (!MyProject.Computer.FileSystem.DirectoryExists(TempFile))
                {
                    MyProject.Computer.FileSystem.CreateDirectory(TempFile);
                }
                // The folder path ends in a backslash from the combine above, so plain
                // concatenation yields a valid file path.
                TempFile = TempFile + "filedownload.dwn";

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace, "ClassUpDownLoad.TempFile", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return TempFile;
        }


        /// <summary>
        /// Requests a stop: the button is disabled at once, and the loops that read _exitTh end at
        /// their next check instead of being interrupted.
        /// </summary>
        public void StopDownloadFile()
        {
            try
            {
                Safe.Control.Enabled(false, btnStopDwn);
                this._exitTh = true;
            }
            catch (Exception ex)
            {

            }
        }


        /// <summary>
        /// Returns true when the file name without its extension has at most 8 characters:
        /// "REPORT01.TXT" gives "REPORT01" (8) and true, "REPORT123.TXT" gives 9 and false. A null
        /// name makes Length throw, and that exception, like any thrown by Path, leaves the result
        /// false.
        /// </summary>
        public bool ControllaNomefile8(string nf)
        {
            bool bOk = false;
            try
            {
                if (Path.GetFileNameWithoutExtension(nf).Length > 8)
                {
                    bOk = false;
                    return bOk;
                }
                bOk = true;

            }
            catch (Exception ex)
            {

            }
            return bOk;
        }








        public bool StartUpLoadFile(string Nomefile, SmoothProgressBar progBar, Label lblProgBar, ClassLedCircle ledCmdAsync, Button btnStartUpload, Button btnStartDownload, Button btnStopDwn, Button btnSelectDownload, bool OtherThread, Label lblNbyteAvalable)
        {
            bool bOk = false;
            try
            {
                string dtms = "";
                string rx = "";
                
                // Only the file name, without the folder, goes into the command.
                string frcve = "FRCVE=" + MyProject.Computer.FileSystem.GetName(Nomefile);

                this.btnStartUpload = btnStartUpload;
                this.btnStartDownload = btnStartDownload;
                this.btnSelectDownload = btnSelectDownload;
                this.btnStopDwn = btnStopDwn;

                // With no RasDut the connection check is skipped and the command is sent anyway.
                if (M5Dut.RasDut != null)
                {
                    if (!M5Dut.RasDut.IsConnected)
                    {
                        ledCmdAsync.Stato = true;
                        ledCmdAsync.ColoreOn = Color.Red;
                        ledCmdAsync.Caption = "Not connected!";
                        return bOk;
                    }
                }

                // Both early returns happen before any button is disabled, so no button state
                // needs restoring.
                if (!ControllaNomefile8(Nomefile))
                {
                    ledCmdAsync.Stato = true;
                    ledCmdAsync.ColoreOn = Color.Red;
                    ledCmdAsync.Caption = "File name length error!";
                    TopMostMessageBox.ShowNoBlock("File name length error!\r\nMax 8 char!", "Attention!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return bOk;
                }
                
                // Cleared before the transfer so a stop from an earlier run does not end this one
                // at once.
                this._exitTh = false;

                Safe.Control.Enabled(false, this.btnStartUpload);
                Safe.Control.Enabled(false, this.btnStartDownload);
                Safe.Control.Enabled(false, this.btnSelectDownload);
                Safe.Control.Enabled(true, this.btnStopDwn);

                // The command passes through ClassAcode.AccodaPwdIfNoL0 before sending, and the
                // same prepared text is given to TogliRxOkAcode to clean the reply.
                string cmd = ClassAcode.AccodaPwdIfNoL0(frcve);


                bool bOkSend = M5Dut.SendAsyncWait(cmd, ref rx, ledCmdAsync, ref dtms);

                rx = ClassAcode.TogliRxOkAcode(cmd, rx);

                // Both the send result and the reply text must hold; the reply is upper-cased
                // first, so the match ignores case.
                if ((bOkSend) & (rx.ToUpper().IndexOf("FT UPLOAD READY") >= 0))
                {
                    // Size is read from the local file before any byte is sent; a zero-length file
                    // takes the else branch and no data connection is opened.
                    long nbytesToRead = MyProject.Computer.FileSystem.GetFileInfo(Nomefile).Length;



                    if (nbytesToRead > 0)
                    {
                        classDataUpDn dataUpload = new classDataUpDn();
                        dataUpload.btn = btnStartUpload;
                        dataUpload.progBar = progBar;
                        dataUpload.lblProgBar = lblProgBar;
                        dataUpload.nBytesToUpload = nbytesToRead;
                        dataUpload.nomeFileDestPc = Nomefile;
                        dataUpload.cmdRenrorix = frcve;
                        dataUpload.ledCmdAsync = ledCmdAsync;
                        dataUpload.tipo = EnumType.Uploading;
                        // A background thread does not keep the process alive on exit; running
                        // inline instead blocks the caller for the whole transfer.
                        if (OtherThread)
                        {
                            Thread th = new Thread(new ParameterizedThreadStart(thUpload));
                            th.IsBackground = true;
                            th.Priority = ThreadPriority.Highest;
                            th.Start(dataUpload);
                        }
                        else
                        {
                            thUpload(dataUpload);
                        }
                        // Set after thUpload returns inline or after the thread is started, so on
                        // the threaded path it says nothing about success.
                        bOk = true;
                    }
                    else
                    {
                        // The buttons are restored here because no worker will run to restore
                        // them.
                        if (ledCmdAsync != null)
                        {
                            ledCmdAsync.Stato = true;
                            ledCmdAsync.ColoreOn = Color.Red;
                        }
                        Safe.Control.Enabled(true, this.btnStartUpload);
                        Safe.Control.Enabled(true, this.btnStartDownload);
                        Safe.Control.Enabled(true, this.btnSelectDownload);
                        bOk = false;
                    }

                }
                else
                {
                    // Reached when the send fails or the device answers anything other than FT
                    // UPLOAD READY.
                    if (ledCmdAsync != null)
                    {
                        ledCmdAsync.Stato = true;
                        ledCmdAsync.ColoreOn = Color.Red;
                    }
                    Safe.Control.Enabled(true, this.btnStartUpload);
                    Safe.Control.Enabled(true, this.btnStartDownload);
                    Safe.Control.Enabled(true, this.btnSelectDownload);

                    bOk = false;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the checks or the send is shown in a message box and the
                // method returns false.
                MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace, "ClassUpDownLoad.StartUpLoadFile", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return bOk;
        }

        /// <summary>
        /// Download worker for a job with several files, queued by StartDownloadFiles. For each
        /// index it sends listCmdRenrorix[i] through waitDownloadready, reads the byte count from
        /// the reply and calls DownloadFile synchronously, so files are fetched one after another.
        /// One FTSTA monitor runs for the whole job and is stopped through waitThmonitorMulti after
        /// the loop. The finally block re-enables the buttons, ends the monitor and raises
        /// DownloadFinish with DownloadMulti_nok.
        /// </summary>
        private void thDownloadMulti(object o)
        {
            try
            {
                classDataDownloadMulti d = (classDataDownloadMulti)o;
                int nFilesok = 0;
                string rx = "";
                int nbytesToDownload = 0;


                // The serial number is stored on the job before any file is processed.
                JobFile.SN = d.srnum;

                d.progBar.Value = 0;

                this.btnStartDownload = d.btnStartDownload;
                this.btnStartUpload = d.btnStartUpload;
                this.btnSelectDownload = d.btnSelectDownload;
                this.btnStopDwn = d.btnStopDwn;

                Safe.Control.Text("", d.lblProgBar);

                // Returning here still runs the finally block, which re-enables the buttons and
                // raises DownloadFinish.
                if (M5Dut.RasDut != null)
                {
                    if (!M5Dut.RasDut.IsConnected)
                    {
                        d.ledCmdAsync.Stato = true;
                        d.ledCmdAsync.ColoreOn = Color.Red;
                        d.ledCmdAsync.Caption = "Not connected!";
                        return;
                    }
                }

                _exitTh = false;

                // The multi-file bar is sized to the number of source files and advanced with
                // NextStep(i) for each file.
                d.BarDownMulti.Init(JobFile.listFilesSource.Count);

                Safe.Control.Enabled(false, this.btnStartDownload);
                Safe.Control.Enabled(false, this.btnStartUpload);
                Safe.Control.Enabled(false, this.btnSelectDownload);
                Safe.Control.Enabled(true, this.btnStopDwn);

                // This object carries only the LED to the monitor thread; the LED is cleared so
                // the monitor's colours start from a blank state.
                classDataUpDn dataBkUp = new classDataUpDn();
                dataBkUp.ledCmdAsync = d.ledCmdAsync;
                dataBkUp.ledCmdAsync.Caption = "";
                dataBkUp.ledCmdAsync.Stato = false;

                _exitThMonitorMulti = false;


                // Ensures the monitor is queued only once, on the first file whose download is
                // ready, however many files follow.
                bool bokStartThMonitorMulti = false;
                DownloadMulti_nTot = JobFile.listFilesSource.Count;
                DownloadMulti_nok = 0;

                // The listCmdRenrorix and listFilesDest entries at the same index belong to the source
                // file at that index. All three lists must be at least as long as listFilesSource.
                for (int i = 0; i <= JobFile.listFilesSource.Count - 1; i++)
                {
                    LogStatus("Download " + i.ToString());

                    string cmdRenrorix = JobFile.listCmdRenrorix[i];

                    Safe.Control.Text(cmdRenrorix + " ...", d.lblFtsta);

                    d.BarDownMulti.NextStep(i);

                    // Blocks until the device answers this file's command with a usable ready
                    // reply, an error reply, or until a stop is requested; rx comes back holding
                    // the last reply.
                    if (waitDownloadready(cmdRenrorix, d.ledCmdAsync, ref rx))
                    {
                        if (!bokStartThMonitorMulti)
                        {
                            bokStartThMonitorMulti = true;
                            ThreadPool.QueueUserWorkItem(new WaitCallback(thmonitorMulti), dataBkUp);
                        }
                        Safe.Control.Text(cmdRenrorix + " : " + rx, d.lblFtsta);
                        Safe.Control.Color(d.lblFtsta, Color.Green, Color.White);
                        // Reads the count between the brackets, so "FT DOWNLOAD READY [1024]"
                        // gives 1024.
                        nbytesToDownload = GetBYtesToDownload(rx);
                        

                        LogStatus("nBytesToDownload: " + nbytesToDownload.ToString());

                        if (nbytesToDownload > 0)
                        {
                            classDataUpDn dataDwn = new classDataUpDn();
                            dataDwn.btn = btnStartDownload;
                            dataDwn.progBar = d.progBar;
                            dataDwn.lblProgBar = d.lblProgBar;
                            dataDwn.nBytesToDownload = nbytesToDownload;
                            // The 'SRNUM' placeholder in the destination path is replaced by the
                            // serial number: "C:\data\'SRNUM'_log.txt" with srnum "A12" becomes
                            // "C:\data\A12_log.txt".
                            dataDwn.nomeFileDestPc = JobFile.listFilesDest[i].Replace("'SRNUM'", d.srnum);
                            dataDwn.append = JobFile.AppendFile();
                            dataDwn.cmdRenrorix = cmdRenrorix;
                            dataDwn.ledCmdAsync = d.ledCmdAsync;
                            dataDwn.tipo = EnumType.Downloading;

                            // Runs on this worker thread; openAtTheEnd is false, so no file is
                            // opened after each download in a multi-file job.
                            DownloadFile(d.progBar, d.lblProgBar, nbytesToDownload, dataDwn.nomeFileDestPc, dataDwn.append, false, d.lblNbyteAvalable);

                            nFilesok += 1;
                            DownloadMulti_nok += 1;


                        }
                        else
                        {
                            // A zero byte count turns the LED red and restores the buttons, but
                            // the loop still goes on to the next file.
                            LogStatus("nBytesToDownload: <=0");
                            if (d.ledCmdAsync != null)
                            {
                                d.ledCmdAsync.Stato = true;
                                d.ledCmdAsync.ColoreOn = Color.Red;
                            }
                            Safe.Control.Enabled(true, this.btnStartDownload);
                            Safe.Control.Enabled(true, this.btnStartUpload);
                            Safe.Control.Enabled(true, this.btnSelectDownload);
                            Safe.Control.Enabled(false, this.btnStopDwn);
                        }
                    }
                    else
                    {
                        // A failed or refused command colours the status label red and the loop
                        // moves on to the next file.
                        LogStatus("waitDownloadready: False");
                        Safe.Control.Text(cmdRenrorix + " : " + rx , d.lblFtsta);
                        Safe.Control.Color(d.lblFtsta, Color.Red, Color.White);
                        if (d.ledCmdAsync != null)
                        {
                            d.ledCmdAsync.Stato = true;
                            d.ledCmdAsync.ColoreOn = Color.Red;
                        }
                    }

                    // The stop flag is checked once per file, after that file's transfer has
                    // ended.
                    Thread.Sleep(30);
                    if (_exitTh)
                    {
                        LogStatus("thDownloadMulti: exit for");
                        break;
                    }
                }
                LogStatus("waitThmonitorMulti: ...");
                // Stops the monitor, waits for it to finish and sends one last FTSTA so the LED
                // shows the final state.
                waitThmonitorMulti(d.ledCmdAsync);
                d.BarDownMulti.Finish(nFilesok);

                d = null;
                LogStatus("thDownloadMulti: ok");
                return;
            }
            catch (Exception ex)
            {
                // Any exception is shown, the buttons are restored, and the finally block still
                // raises DownloadFinish.
                MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace, "ClassUpDownLoad.StartDownloadFile", MessageBoxButtons.OK, MessageBoxIcon.Error);

                Safe.Control.Enabled(true, this.btnStartDownload);
                Safe.Control.Enabled(true, this.btnStartUpload);
                Safe.Control.Enabled(true, this.btnSelectDownload);
                Safe.Control.Enabled(false, this.btnStopDwn);

                return;
            }
            finally
            {
                Safe.Control.Enabled(true, this.btnStartDownload);
                Safe.Control.Enabled(true, this.btnStartUpload);
                Safe.Control.Enabled(true, this.btnSelectDownload);
                Safe.Control.Enabled(false, this.btnStopDwn);

                _exitThMonitorMulti = true;

                DownloadFinishEventHandler _event = this.DownloadFinish;
                if (_event != null)
                {
                    _event(DownloadMulti_nok);
                }
            }
        }

        /// <summary>
        /// Sets _exitThMonitorMulti, then polls _IsThMoniotorOn every 50 ms for up to 2000 ms so
        /// the monitor can leave its loop before this thread uses the command channel. If the
        /// monitor has not yet set _IsThMoniotorOn, the wait ends at once. Afterwards it sends one
        /// FTSTA and turns the LED lime when the send succeeds and red when it fails; the reply
        /// text itself is not examined.
        /// </summary>
        void waitThmonitorMulti(ClassLedCircle ledCmdAsync)
        {
            try
            {
                string rx = "";
                string dtms = "";
                string cmd = "FTSTA";

                Stopwatch SwMs = new Stopwatch();

                _exitThMonitorMulti = true;

                SwMs.Reset();
                SwMs.Start();
                while (true)
                {
                    if (!_IsThMoniotorOn)
                    {
                        LogStatus("waitThmonitorMulti: _IsThMoniotorOn=False");
                        break;
                    }
                    // Caps the wait at 2 seconds, so a monitor stuck in a slow command exchange
                    // delays the final status by at most about that long.
                    if (SwMs.Elapsed.TotalMilliseconds >= 2000)
                    {
                        LogStatus("waitThmonitorMulti: timeout");
                        break;
                    }
                    Thread.Sleep(50);
                }

                if (M5Dut.SendAsyncWait(ClassAcode.AccodaPwdIfNoL0(cmd), ref rx, ledCmdAsync, ref dtms))
                {
                    ledCmdAsync.Stato = true;
                    ledCmdAsync.ColoreOn = Color.Lime;
                }
                else
                {
                    ledCmdAsync.Stato = true;
                    ledCmdAsync.ColoreOn = Color.Red;
                }

            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Download worker for a job with at most one command, queued by StartDownloadFiles. Unlike
        /// thDownloadMulti it builds the command with JobFile.CreaCmdNomeFileDownload(0, ISevents2)
        /// and the destination with CreaPathNomeFileDest instead of reading the job lists, honours
        /// OpenFileAtEndDownload, and reports through DownloadFinish 1 only when DownloadFile
        /// returned true and 0 otherwise.
        /// </summary>
        void thDownloadSingle(object o)
        {
            bool bOk = false;
            classDataUpDn dataDwn = new classDataUpDn();

            try
            {
                classDataDownloadMulti d = (classDataDownloadMulti)o;
                int nFilesok = 0;
                string rx = "";
                int nbytesToDownload = 0;

                JobFile.SN = d.srnum;

                d.progBar.Value = 0;

                this.btnStartDownload = d.btnStartDownload;
                this.btnStartUpload = d.btnStartUpload;
                this.btnSelectDownload = d.btnSelectDownload;
                this.btnStopDwn = d.btnStopDwn;

                Safe.Control.Text("", d.lblProgBar);

                // Returning here leaves bOk false, so the finally block raises DownloadFinish with
                // 0.
                if (M5Dut.RasDut != null)
                {
                    if (!M5Dut.RasDut.IsConnected)
                    {
                        d.ledCmdAsync.Stato = true;
                        d.ledCmdAsync.ColoreOn = Color.Red;
                        d.ledCmdAsync.Caption = "Not connected!";
                        bOk = false;
                        return;
                    }
                }

                _exitTh = false;

                d.BarDownMulti.Init(JobFile.listFilesSource.Count);

                Safe.Control.Enabled(false, this.btnStartDownload);
                Safe.Control.Enabled(false, this.btnStartUpload);
                Safe.Control.Enabled(false, this.btnSelectDownload);
                Safe.Control.Enabled(true, this.btnStopDwn);

                classDataUpDn dataBkUp = new classDataUpDn();
                dataBkUp.ledCmdAsync = d.ledCmdAsync;
                dataBkUp.ledCmdAsync.Caption = "";
                dataBkUp.ledCmdAsync.Stato = false;

                _exitThMonitorMulti = false;


                // The index is fixed at 0, both for the command and for the progress bar step.
                int i = 0;
                string cmdRenrorix = JobFile.CreaCmdNomeFileDownload(i, d.ISevents2);

                Safe.Control.Text(cmdRenrorix + " ...", d.lblFtsta);

                d.BarDownMulti.NextStep(i);


                if (waitDownloadready(cmdRenrorix, d.ledCmdAsync, ref rx))
                {

                    // The monitor is queued as soon as the device reports the file ready, before
                    // the data connection is opened in DownloadFile.
                    ThreadPool.QueueUserWorkItem(new WaitCallback(thmonitorMulti), dataBkUp);

                    Safe.Control.Text(cmdRenrorix + " : " + rx, d.lblFtsta);
                    Safe.Control.Color(d.lblFtsta, Color.Green, Color.White);
                    
                    nbytesToDownload = GetBYtesToDownload(rx);

                    if (nbytesToDownload > 0)
                    {
                        dataDwn.btn = btnStartDownload;
                        dataDwn.progBar = d.progBar;
                        dataDwn.lblProgBar = d.lblProgBar;
                        dataDwn.nBytesToDownload = nbytesToDownload;

                        // The destination path is derived from the job's conversion path, save
                        // folder, serial number, end date and the ISevents2 flag.
                        dataDwn.nomeFileDestPc = JobFile.CreaPathNomeFileDest(JobFile.CustomConvPath, JobFile.PathSavePc, JobFile.SN, JobFile.dateTo, d.ISevents2);

                        dataDwn.append = JobFile.AppendFile();
                        dataDwn.cmdRenrorix = cmdRenrorix;
                        dataDwn.ledCmdAsync = d.ledCmdAsync;
                        dataDwn.tipo = EnumType.Downloading;

                        // DownloadFile returns true only when the announced number of bytes
                        // arrived and the temporary file was handed on to its destination.
                        bOk = DownloadFile(dataDwn.progBar, dataDwn.lblProgBar, dataDwn.nBytesToDownload, dataDwn.nomeFileDestPc, dataDwn.append, d.OpenFileAtEndDownload, d.lblNbyteAvalable);

                        nFilesok += 1;
                    }
                    else
                    {
                        // A zero or unreadable byte count leaves bOk false, so DownloadFinish
                        // reports 0.
                        if (d.ledCmdAsync != null)
                        {
                            d.ledCmdAsync.Stato = true;
                            d.ledCmdAsync.ColoreOn = Color.Red;
                        }
                        Safe.Control.Enabled(true, this.btnStartDownload);
                        Safe.Control.Enabled(true, this.btnStartUpload);
                        Safe.Control.Enabled(true, this.btnSelectDownload);
                        Safe.Control.Enabled(false, this.btnStopDwn);
                    }
                }
                else
                {
                    Safe.Control.Text(cmdRenrorix + " : " + rx, d.lblFtsta);
                    Safe.Control.Color(d.lblFtsta, Color.Red, Color.White);
                    if (d.ledCmdAsync != null)
                    {
                        d.ledCmdAsync.Stato = true;
                        d.ledCmdAsync.ColoreOn = Color.Red;
                    }
                }

                LogStatus("waitThmonitorMulti: ...");
                // Same shutdown of the monitor and final FTSTA as in the multi-file worker.
                waitThmonitorMulti(d.ledCmdAsync);
                d.BarDownMulti.Finish(nFilesok);

                d = null;
                LogStatus("thDownloadSingle: ok");
                return;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace, "ClassUpDownLoad.StartDownloadFile", MessageBoxButtons.OK, MessageBoxIcon.Error);

                Safe.Control.Enabled(true, this.btnStartDownload);
                Safe.Control.Enabled(true, this.btnStartUpload);
                Safe.Control.Enabled(true, this.btnSelectDownload);
                Safe.Control.Enabled(false, this.btnStopDwn);

                return;
            }
            finally
            {
                Safe.Control.Enabled(true, this.btnStartDownload);
                Safe.Control.Enabled(true, this.btnStartUpload);
                Safe.Control.Enabled(true, this.btnSelectDownload);
                Safe.Control.Enabled(false, this.btnStopDwn);

                _exitThMonitorMulti = true;

                // The event argument doubles as a file count and a success flag: 1 for a completed
                // download, 0 for any failure or stop.
                if (bOk)
                {
                    DownloadFinishEventHandler _event = this.DownloadFinish;
                    if (_event != null)
                    {
                        _event(1);
                    }
                }
                else
                {
                    DownloadFinishEventHandler _event = this.DownloadFinish;
                    if (_event != null)
                    {
                        _event(0);
                    }
                }
            }
        }

        /// <summary>
        /// Sends the prepared command again and again until the reply settles the outcome. It
        /// returns true only for FT DOWNLOAD READY followed by a bracketed integer above 0; "[0]",
        /// a non-numeric count or missing brackets give false. The listed FT and MCPI error replies
        /// and a stop request also give false. A failed send or any other reply is retried after 50
        /// ms, and an exception also ends in false.
        /// </summary>
        private bool waitDownloadready(string cmdRenrorix, ClassLedCircle ledCmdAsync, ref string rx)
        {
            bool bOk = false;
            try
            {
                string dtms = "";
                string cmd = ClassAcode.AccodaPwdIfNoL0(cmdRenrorix);

                while (true)
                {
                    LogStatus("waitDownloadready: " + cmdRenrorix + " ...");

                    bool bOkSend = M5Dut.SendAsyncWait(cmd, ref rx, ledCmdAsync, ref dtms);

                    LogStatus("waitDownloadready: " + rx);

                    if (bOkSend)
                    {
                        // The reply is cleaned only after a successful send; on a failed send rx
                        // keeps whatever SendAsyncWait left in it.
                        rx = ClassAcode.TogliRxOkAcode(cmd, rx);

                        if (rx.ToUpper().IndexOf("FT DOWNLOAD READY") >= 0)
                        {
                            if (rx != null && rx.Trim() != "" && rx.ToUpper().IndexOf('[') >= 0 && 
                                                                 rx.ToUpper().IndexOf(']') >= 0)
                            {
                                // Takes the text between the first '[' and the next ']', so "FT
                                // DOWNLOAD READY [2048]" yields "2048".
                                string snum = rx.Split('[')[1].Split(']')[0];
                                int nnum = -1;
                                if (int.TryParse(snum, out nnum))
                                {
                                    // A count of 0 ends the wait with false instead of retrying,
                                    // so an empty file is never requested.
                                    if (nnum > 0)
                                    {
                                        bOk = true;
                                        return bOk;
                                    }
                                    else
                                    {
                                        bOk = false;
                                        return bOk;
                                    }
                                }
                                else
                                {
                                    bOk = false;
                                    return bOk;
                                }
                            }
                            else
                            {
                                bOk = false;
                                return bOk;
                            }
                        }
                        else if (rx.ToUpper().IndexOf("FT NULL SIZE") >= 0)
                        {
                            bOk = false;
                            return bOk;
                        }
                        else if (rx.ToUpper().IndexOf("FT FILE OPEN ERR") >= 0)
                        {
                            bOk = false;
                            return bOk;
                        }
                        else if (rx.ToUpper().IndexOf("MCPI PARAMETER ERROR") >= 0)
                        {
                            bOk = false;
                            return bOk;
                        }
                        else if (rx.ToUpper().IndexOf("MCPI MNEMONIC CODE NOT VALID") >= 0)
                        {
                            bOk = false;
                            return bOk;
                        }
                        else if (rx.ToUpper().IndexOf("MCPI ACCESS LEVEL NOT VALID") >= 0)
                        {
                            bOk = false;
                            return bOk;
                        }
                    }
                    // Checked only after a reply that was not recognised, so a stop takes effect
                    // after at most one more command round plus 50 ms.
                    if (_exitTh)
                    {
                        LogStatus("waitDownloadready:  _exitTh");
                        bOk = false;
                        return bOk;
                    }

                    Thread.Sleep(50);
                }
            }
            catch (Exception ex)
            {

            }finally
            {
                // Logged on every exit, including the returns from inside the loop.
                LogStatus("waitDownloadready:  finally");
            }

            return bOk;

        }

        /// <summary>
        /// LED control whose Caption serves as a one-line debug status; set by StartDownloadFiles,
        /// so before that call it is null and LogStatus does nothing.
        /// </summary>
        ClassLedCircle _lestDebusStato;
        /// <summary>
        /// True while thmonitorSingle or thmonitorMulti is inside its body; set at the start and
        /// cleared in their finally blocks, and polled by waitThmonitorMulti.
        /// </summary>
        bool _IsThMoniotorOn = false;
        /// <summary>
        /// Writes the text into the debug LED's caption; any exception, such as a null LED, is
        /// swallowed so logging never interrupts a transfer.
        /// </summary>
        private void LogStatus(string s)
        {
            try
            {
               _lestDebusStato.Caption = s;
                
            }
            catch(Exception ex)
            {

            }
        }

       

        /// <summary>
        /// Packs all controls and options into a classDataDownloadMulti and queues one worker on
        /// the thread pool, then returns at once. With listCmdRenrorix holding 0 or 1 commands the
        /// single-file worker runs and the multi-file bar is hidden; with 3 commands the multi-file
        /// worker runs with the bar shown. The return value is false on every path, so completion
        /// is known only through DownloadFinish.
        /// </summary>
        public bool StartDownloadFiles(SmoothProgressBar progBar, Label lblProgBar, ClassLedCircle ledCmdAsync, 
                                       Button btnStartDownload, Button btnStartUpload, Button btnStopDwn, 
                                       Button btnSelectDownload, 
                                       Label lblFtsta, string srnum, usrBarDownMulti BarDownMulti, 
                                       bool ISevents2,
                                       Label lblNbyteAvalable, 
                                       ClassLedCircle lestDebusStato,
                                       bool OpenFileAtEndDownload)
        {
            try
            {
                classDataDownloadMulti data = new classDataDownloadMulti();

                data.progBar = progBar;
                data.lblProgBar = lblProgBar;
                data.ledCmdAsync = ledCmdAsync;
                data.btnStartDownload = btnStartDownload;
                data.btnStartUpload = btnStartUpload;
                data.btnStopDwn = btnStopDwn;
                data.btnSelectDownload = btnSelectDownload;
                data.lblFtsta = lblFtsta;
                data.srnum = srnum;
                data.BarDownMulti = BarDownMulti;
                data.ISevents2 = ISevents2;
                data.lblNbyteAvalable = lblNbyteAvalable;
                // Stored before any LogStatus call so the calls below already show on the debug
                // LED.
                _lestDebusStato = lestDebusStato;
                data.OpenFileAtEndDownload = OpenFileAtEndDownload;

                if (JobFile.listCmdRenrorix.Count <= 1)
                {
                    LogStatus("StartDownloadFiles: single: " + JobFile.listCmdRenrorix.Count);
                    data.BarDownMulti.OnOff(false);
                    ThreadPool.QueueUserWorkItem(new WaitCallback(thDownloadSingle), data);
                }
                else
                {
                    LogStatus("StartDownloadFiles: multi: " + JobFile.listCmdRenrorix.Count);
                    data.BarDownMulti.OnOff(true);
                    ThreadPool.QueueUserWorkItem(new WaitCallback(thDownloadMulti), data);
                }

                

            }
            catch (Exception ex)
            {


            }


            return false;
        }




        /// <summary>
        /// Parses the byte count between the first '[' and the next ']' of a reply that contains FT
        /// DOWNLOAD READY. "FT DOWNLOAD READY [5000]" gives 5000, while "[abc]", a missing bracket,
        /// a value above int.MaxValue or a null reply give 0. Unlike waitDownloadready, the text
        /// match here is case-sensitive.
        /// </summary>
        int GetBYtesToDownload(string rx)
        {
            int nByte2 = 0;
            try
            {
                if (rx != null && rx.IndexOf("FT DOWNLOAD READY") >= 0 &&
                                   rx.IndexOf("[") >= 0 &&
                                   rx.IndexOf("]") >= 0)
                {
                    string tSup = rx.Split('[')[1].Split(']')[0];

                    int nByte = 0;
                    if (int.TryParse(tSup, out nByte))
                    {
                        nByte2 = nByte;

                        return nByte2;
                    }

                    nByte2 = 0;
                    return nByte2;
                }

                nByte2 = 0;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace, "ClassUpDownLoad.GetBYtesToDownload", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return nByte2;
        }


        /// <summary>
        /// Upload worker: queues thmonitorSingle to poll FTSTA on the pool, then streams the file
        /// with UploadFile on this thread, so monitoring and sending run at the same time.
        /// </summary>
        void thUpload(object o)
        {

            try
            {
                classDataUpDn data = (classDataUpDn)o;

                ThreadPool.QueueUserWorkItem(new WaitCallback(thmonitorSingle), data);

                UploadFile(data.progBar, data.lblProgBar, data.nomeFileDestPc);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace, "ClassUpDownLoad.thUpload", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return;
            }
        }

        /// <summary>
        /// Polls FTSTA every 500 ms for a single upload. It leaves the loop either on a stop
        /// request, showing "Stopped" in red, or when ClassRenrorixError.IsFT_finish reports the
        /// transfer finished, turning the LED lime when okExit is true and red when it is false.
        /// The LED turns yellow after each poll while the transfer is still running.
        /// </summary>
        void thmonitorSingle(object o)
        {
            try
            {
                bool okExit = false;
                _IsThMoniotorOn = true;
                classDataUpDn data = (classDataUpDn)o;

                string rx = "";
                string dtms = "";
                string cmd = "FTSTA";

                cmd = ClassAcode.AccodaPwdIfNoL0(cmd);

                while (true)
                {
                    if (_exitTh)
                    {
                        data.ledCmdAsync.Caption = "Stopped";
                        data.ledCmdAsync.ColoreOn = Color.Red;
                        data.ledCmdAsync.Stato = true;
                        break;
                    }

                    // The result of the send is not checked; the reply, whatever it holds, is
                    // cleaned and passed to IsFT_finish.
                    M5Dut.SendAsyncWait(cmd, ref rx, data.ledCmdAsync, ref dtms);

                    data.ledCmdAsync.ColoreOn = Color.Yellow;
                    rx = ClassAcode.TogliRxOkAcode(cmd, rx);

                    if (ClassRenrorixError.IsFT_finish(rx, ref okExit))
                    {
                        if (okExit)
                        {
                            data.ledCmdAsync.ColoreOn = Color.Lime;
                        }
                        else
                        {
                            data.ledCmdAsync.ColoreOn = Color.Red;
                        }
                        data.ledCmdAsync.Stato = true;
                        break;
                    }

                    Thread.Sleep(dtMonitorms);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace, "ClassUpDownLoad.thmonitor", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return;
            }
            finally
            {
                _IsThMoniotorOn = false;
            }
        }

        /// <summary>
        /// Same FTSTA polling as thmonitorSingle, but a finished reply only sets the LED colour and
        /// the loop goes on, so one monitor covers every file of a job. It ends only on a stop
        /// request or when _exitThMonitorMulti is set, and the next poll after a finished file
        /// turns the LED yellow again.
        /// </summary>
        void thmonitorMulti(object o)
        {
            try
            {
                bool okExit = false;
                _IsThMoniotorOn = true;
                classDataUpDn data = (classDataUpDn)o;

                string rx = "";
                string dtms = "";
                string cmd = "FTSTA";

                cmd = ClassAcode.AccodaPwdIfNoL0(cmd);

                while (true)
                {
                    if (_exitTh)
                    {
                        data.ledCmdAsync.Caption = "Stopped";
                        data.ledCmdAsync.ColoreOn = Color.Red;
                        data.ledCmdAsync.Stato = true;
                        break;
                    }

                    M5Dut.SendAsyncWait(cmd, ref rx, data.ledCmdAsync, ref dtms);

                    data.ledCmdAsync.ColoreOn = Color.Yellow;
                    rx = ClassAcode.TogliRxOkAcode(cmd, rx);
                    
                    if (ClassRenrorixError.IsFT_finish(rx, ref okExit))
                    {
                        if (okExit)
                        {
                            data.ledCmdAsync.ColoreOn = Color.Lime;
                        }
                        else
                        {
                            data.ledCmdAsync.ColoreOn = Color.Red;
                        }
                        data.ledCmdAsync.Stato = true;
                    }

                    // Checked after the poll, so a request to stop is noticed within one command
                    // round plus 500 ms.
                    if (_exitThMonitorMulti)
                        break;

                    Thread.Sleep(dtMonitorms);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace, "ClassUpDownLoad.thmonitor", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return;
            }
            finally
            {
                _IsThMoniotorOn = false;
            }
        }


        /// <summary>
        /// Connects to the device's data port, receives bytes into the temporary file until at
        /// least nbytesToRead have arrived or a stop is requested, and reports progress on the bar
        /// and labels. Only a complete download is moved or appended to PathSavePc and, when
        /// openAtTheEnd is set, opened. It returns true only in that case; a stop or any exception
        /// gives false.
        /// </summary>
        public bool DownloadFile(SmoothProgressBar pbar, Label lbl, long nbytesToRead, string PathSavePc, bool Append, bool openAtTheEnd, Label lblNbyteAvalable)
        {
            bool bOk = false;
            try
            {
                double z = 0;
                long totBytes = 0;
                Stopwatch stopWatch = new Stopwatch();
                Stopwatch Sw2 = new Stopwatch();
                // An empty or malformed address from GetLastIp makes Parse throw, which ends in
                // the catch block with false.
                IPAddress ipAdd = IPAddress.Parse(GetLastIp());
                IPEndPoint endpoint = new IPEndPoint(ipAdd, UpDownLoadPort);
                bool finish = false;
                string snBytes = "";

                if (pbar != null) { pbar.Value = 0; };

                LogStatus("DownloadFile: crea socket");

                DownloadSocket = new Socket(endpoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

                TimeOutSocket topt = new TimeOutSocket();

                LogStatus("DownloadFile: SocketConnect: timeout:" + timeoutSocketms.ToString() + " ms");
                topt.SocketConnect(ref DownloadSocket, endpoint, timeoutSocketms);


                // An 80 KB receive buffer lets the device send ahead while this thread writes to
                // disk.
                DownloadSocket.ReceiveBufferSize = 80 * 1024;
                const int bufSize = 80 * 1024;

                LogStatus("DownloadFile: FileStream ");

                // FileMode.Create truncates the temporary file, so data left by an earlier stopped
                // download is discarded.
                using (FileStream fileStream = new FileStream(TempFile(), FileMode.Create))
                {
                    LogStatus("DownloadFile: BinaryWriter ");

                    using (BinaryWriter writer = new BinaryWriter(fileStream))
                    {
                        byte[] buf1 = new byte[bufSize - 1 + 1];
                        int npack = 0;
                        int rrx = 0;
                        double xKBs = 0;
                        double sec = 0;
                        Stopwatch Sw2s = new Stopwatch();
                        int ntempCount = 0;

                        DownloadSocket.Blocking = true;
                        stopWatch.Reset();
                        stopWatch.Start();
                        Sw2s.Reset();
                        Sw2s.Start();
                        do
                        {

                            LogStatus("DownloadFile: npack: " + npack.ToString());

                            if (_exitTh)
                            {
                                break;
                            }

                            npack += 1;

                            // Polls Available in a tight loop with no sleep until data is waiting
                            // or a stop is requested.
                            do
                            {

                                LogStatus("DownloadFile: wait Available");


                                if (_exitTh)
                                {
                                    LogStatus("DownloadFile: exit");
                                    break;
                                }
                                if (DownloadSocket.Available > 0)
                                {
                                    LogStatus("DownloadFile: wait Available:" + DownloadSocket.Available.ToString());
                                    break;
                                }
                                if (_exitTh)
                                {
                                    LogStatus("DownloadFile: exit1");
                                }
                            }
                            while (!_exitTh);


                            int av = DownloadSocket.Available;


                            snBytes = "Av.: " + av.ToString();

                            LogStatus("DownloadFile: " + snBytes);

                            // The buffer is sized exactly to the bytes waiting: 3000 available
                            // gives a 3000-byte array.
                            buf1 = new byte[av - 1 + 1];

                            LogStatus("DownloadFile: receive ...");

                            rrx = DownloadSocket.Receive(buf1);

                            if (rrx > 0)
                            {
                                Sw2.Reset();
                                Sw2.Start();
                                LogStatus("DownloadFile: write file");
                                writer.Write(buf1, 0, rrx);
                                Sw2.Stop();
                            }

                            snBytes = snBytes + " bytes, rx: " + rrx.ToString() + "bytes, w: " + Sw2.Elapsed.TotalMilliseconds.ToString("0.000") + " ms";

                            Safe.Control.Text(snBytes, lblNbyteAvalable);

                            totBytes += rrx;

                            // Percentage of the announced size: 40960 of 102400 bytes gives 40.0.
                            z = 100 * (totBytes / (double)nbytesToRead);

                            LogStatus("DownloadFile: " + z.ToString("0.0") + " %");

                            // Throughput is measured over windows of about one second: bytes are
                            // summed into ntempCount and, once a second has passed, 250000 bytes
                            // over 1.25 s give 200.0 kB/s, with kB meaning 1000 bytes. The packet
                            // that closes a window is not added to either window.
                            if (Sw2s.Elapsed.TotalMilliseconds >= 1000)
                            {
                                sec = Sw2s.Elapsed.TotalSeconds;
                                Sw2s.Reset();
                                Sw2s.Start();
                                if (sec != 0)
                                {
                                    xKBs = (ntempCount / (double)sec) / 1000;
                                }
                                else
                                {
                                    xKBs = 0;
                                }
                                ntempCount = 0;
                            }
                            else
                            {
                                ntempCount += rrx;
                            }

                            if (rrx > 0)
                            {
                                if (pbar != null) { pbar.Value = (int)Math.Round(z); };
                                // Commas are turned into dots so the label shows the same decimal
                                // mark under any regional settings.
                                Safe.Control.Text(z.ToString("0") + "%, " + xKBs.ToString("0.0").Replace(',', '.') + " kB/s, " + stopWatch.Elapsed.TotalSeconds.ToString("0.0").Replace(',', '.') + " sec.", lbl);

                            }

                            // The test is at least rather than equal, so surplus bytes also end
                            // the loop: with 1000 announced, packets of 600 and 500 write 1100
                            // bytes and finish.
                            if (totBytes >= nbytesToRead)
                            {

                                stopWatch.Stop();


                                finish = true;


                                sec = stopWatch.Elapsed.TotalSeconds;
                                // The final rate uses the whole elapsed time and every byte
                                // received, replacing the last one-second window value.
                                xKBs = (totBytes / (double)sec) / 1000;
                                z = 100;


                                Safe.Control.Text(z.ToString("0") + "%, " + xKBs.ToString("0.0").Replace(',', '.') + " kB/s, " + stopWatch.Elapsed.TotalSeconds.ToString("0.0").Replace(',', '.') + " sec.", lbl);

                                if (pbar != null) { pbar.Value = (int)Math.Round(z); };

                                break;
                            }
                            else
                            {
                                LogStatus("DownloadFile: totBytes=" + totBytes.ToString() + " < " + nbytesToRead.ToString());
                            }

                        } while (!_exitTh);

                        LogStatus("DownloadFile: exit2");

                        // Shutdown and close are handed to a pool thread so this thread goes
                        // straight on to closing the file; closeSocketTH reads the DownloadSocket
                        // field when it runs.
                        ThreadPool.QueueUserWorkItem(new WaitCallback(closeSocketTH));

                    }
                }

                // A stopped download leaves its partial data only in the temporary file, which the
                // next download truncates.
                if (finish)
                {

                    LogStatus("DownloadFile: DeleteOldFileRenameFile ...");

                    // Runs after both using blocks have closed the temporary file, so it can be
                    // renamed, moved or read.
                    DeleteOldFileRenameFile(PathSavePc, Append);

                    if (openAtTheEnd)
                    {
                        LogStatus("DownloadFile: StartShowNotepad ...");

                        StartShowNotepad(PathSavePc);
                    }

                }

                LogStatus("DownloadFile: ok");



                bOk = finish;
                return bOk;

            }
            catch (Exception ex)
            {
                LogStatus("DownloadFile: error");
                if (DownloadSocket != null && DownloadSocket.Connected)
                {
                    DownloadSocket.Shutdown(SocketShutdown.Send);
                    DownloadSocket.Shutdown(SocketShutdown.Receive);
                    DownloadSocket.Close();
                }
                MessageBox.Show(ex.Message + "\r\n" +ex.StackTrace, "ClassUpDownLoad.DownloadFile", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return bOk;
            }
            finally
            {
                // Clears the byte-count label on every exit, including after an error.
                Safe.Control.Text("", lblNbyteAvalable);
            }
        }

        /// <summary>
        /// Shuts down both directions of the download socket and closes it; any exception, such as
        /// a socket already closed, is swallowed.
        /// </summary>
        void closeSocketTH(object o)
        {
            try
            {

                LogStatus("DownloadFile: Shutdown Socket Send ...");

                DownloadSocket.Shutdown(SocketShutdown.Send);

                LogStatus("DownloadFile: Shutdown Socket Receive ...");

                DownloadSocket.Shutdown(SocketShutdown.Receive);

                LogStatus("DownloadFile: Socket Close ...");

                DownloadSocket.Close();
            }
            catch(Exception ex)
            {

            }
        }

        /// <summary>
        /// Queues the viewer on the thread pool so the download worker does not wait for it.
        /// </summary>
        void StartShowNotepad(string PathSavePc)
        {
            try
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(_thShowMcppad), PathSavePc);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// A path ending in .TXT, in any case, opens in the application's own text viewer, rooted
        /// at the application data folder and shown with the main form as owner. Any other
        /// extension is handed to Process.Start, which asks the system shell to open it with its
        /// associated program. Any failure is swallowed.
        /// </summary>
        void _thShowMcppad(object PathSavePco)
        {
            try
            {
                string PathSavePc = Convert.ToString(PathSavePco);

                if(Path.GetExtension(PathSavePc).ToUpper() == ".TXT")
                {
                    Libm5Pad.FormRenrorixPad frm = new Libm5Pad.FormRenrorixPad();
                    frm.UsrM5pad1.RootFolder = LibPaths.ClassPATH.CreaDirAppdataRenrorix();
                    frm.UsrM5pad1.nomefile = PathSavePc;
                    frm.Mostra(this._formMain);
                }
                else
                {
                    System.Diagnostics.Process.Start(PathSavePc);
                }
            }
            catch (Exception ex)
            {

            }

        }


        /// <summary>
        /// Hands the completed temporary file to its destination. filesource is the name the
        /// temporary file will have after SpostaFile renames it: for "D:\out\A12.log" it is
        /// "&lt;temp folder&gt;\A12.log". Without Append the destination is replaced; with Append
        /// the data goes either into a new file or onto the end of an existing one. It returns
        /// false on every path and shows any error in a message box.
        /// </summary>
        bool DeleteOldFileRenameFile(string nomeFilePc, bool Append)
        {
            try
            {
                string folderTemp = MyProject.Computer.FileSystem.GetParentPath(TempFile());
                string folderFilePc = MyProject.Computer.FileSystem.GetParentPath(nomeFilePc);
                string filesource = MyProject.Computer.FileSystem.CombinePath(folderTemp, MyProject.Computer.FileSystem.GetName(nomeFilePc));


                // The destination folder is created first so the move or append has somewhere to
                // go.
                creaCartella(folderFilePc);

                if (!Append)
                {
                    deleteFileIfExist(nomeFilePc);
                    SpostaFile(filesource, nomeFilePc);
                }
                else
                {
                    if (!MyProject.Computer.FileSystem.FileExists(nomeFilePc))
                    {
                        SpostaFile(filesource, nomeFilePc);
                    }
                    else
                    {
                        // Appending copies the bytes and leaves the temporary file in place; the
                        // next download truncates it.
                        FileAppendBin(nomeFilePc, TempFile());
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "ClassUpDownLoad.RenameFile", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return false;
        }


        /// <summary>
        /// Deletes the file when present and returns false on every path; an error is shown in a
        /// message box.
        /// </summary>
        bool deleteFileIfExist(string file)
        {


            try
            {
                if (MyProject.Computer.FileSystem.FileExists(file))
                {
                    MyProject.Computer.FileSystem.DeleteFile(file);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Attention!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return false;
        }

        /// <summary>
        /// Creates the folder when missing and returns false on every path; an error is shown in a
        /// message box.
        /// </summary>
        bool creaCartella(string cartella)
        {

            try
            {
                if (!MyProject.Computer.FileSystem.DirectoryExists(cartella))
                {
                    MyProject.Computer.FileSystem.CreateDirectory(cartella);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Attention!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return false;
        }

        

        /// <summary>
        /// Clears any leftover file with the destination's name from the temp folder, renames the
        /// temporary download file to that name inside the same folder, then moves it to the
        /// destination path. The move does not overwrite, so the non-append path in
        /// DeleteOldFileRenameFile deletes the destination first. It returns false on every path.
        /// </summary>
        bool SpostaFile(string filesource, string nomeFilePc)
        {
            try
            {
                if (MyProject.Computer.FileSystem.FileExists(filesource))
                {
                    MyProject.Computer.FileSystem.DeleteFile(filesource);
                }


                MyProject.Computer.FileSystem.RenameFile(TempFile(), MyProject.Computer.FileSystem.GetName(nomeFilePc));
                MyProject.Computer.FileSystem.MoveFile(filesource, nomeFilePc);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Attention!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return false;
        }


        /// <summary>
        /// Reads the whole source file into memory and appends it to the destination, creating the
        /// destination if it does not exist; it returns true on success and false after showing any
        /// error.
        /// </summary>
        bool FileAppendBin(string fileDest, string fileSource)
        {
            try
            {
                byte[] UnicodeString = File.ReadAllBytes(fileSource);

                using (FileStream stream = new FileStream(fileDest, FileMode.Append, FileAccess.Write))
                {
                    stream.Write(UnicodeString, 0, UnicodeString.Length);
                }

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "ClassUpDownLoad.FileAppendBin", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return false;
            }
        }

        /// <summary>
        /// Sends a whole file over a new data connection in one Socket.SendFile call, with no
        /// chunking, progress or stop check. A message box with the file name and size blocks this
        /// thread until it is dismissed, and the button is re-enabled in finally whatever the
        /// outcome.
        /// </summary>
        public void UploadFileSendFile(SmoothProgressBar pbar, Label lbl, string nomefile, Button btn)
        {
            try
            {
                Stopwatch Sw1 = new Stopwatch();

                IPAddress ipAdd = IPAddress.Parse(GetLastIp());
                IPEndPoint endpoint = new IPEndPoint(ipAdd, UpDownLoadPort);


                if (pbar != null) { pbar.Value = 0; };



                UploadSocket = new Socket(endpoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

                TimeOutSocket topt = new TimeOutSocket();

                topt.SocketConnect(ref UploadSocket, endpoint, timeoutSocketms);

                long dim = 0;

                Stopwatch Sw2 = new Stopwatch();

                UploadSocket.Blocking = true;

                dim = MyProject.Computer.FileSystem.GetFileInfo(nomefile).Length;
                MessageBox.Show(nomefile + " " + dim.ToString() + " bytes");

                Sw1.Reset();
                Sw1.Start();

                Sw2.Reset();
                Sw2.Start();

                // SendFile blocks until the whole file has been handed to the socket; only then
                // are both directions shut down and the socket closed.
                UploadSocket.SendFile(nomefile);

                if (UploadSocket != null && UploadSocket.Connected)
                {
                    UploadSocket.Shutdown(SocketShutdown.Send);
                    UploadSocket.Shutdown(SocketShutdown.Receive);
                    UploadSocket.Close();
                }

            }
            catch (Exception ex)
            {
                if (UploadSocket != null && UploadSocket.Connected)
                {
                    UploadSocket.Shutdown(SocketShutdown.Send);
                    UploadSocket.Shutdown(SocketShutdown.Receive);
                    UploadSocket.Close();
                }
                MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace, "ClassUpDownLoad.UploadFileSendFile", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return;
            }
            finally
            {
                Safe.Control.Enabled(true, btn);
            }
        }



        /// <summary>
        /// Streams a file in 1460-byte chunks with a 100 ms pause after each, which holds
        /// throughput to at most about 14.6 kB/s. It does not check the stop flag, and message
        /// boxes before and after the transfer block this thread until dismissed.
        /// </summary>
        public void UploadFileSocket(SmoothProgressBar pbar, Label lbl, string nomefile, Button btn)
        {
            try
            {
                double z = 0;
                Stopwatch Sw1 = new Stopwatch();

                IPAddress ipAdd = IPAddress.Parse(GetLastIp());
                IPEndPoint endpoint = new IPEndPoint(ipAdd, UpDownLoadPort);
                long totBytes = 0;
                long dim = 0;

                if (pbar != null) { pbar.Value = 0; };

                UploadSocket = new Socket(endpoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

                TimeOutSocket topt = new TimeOutSocket();

                topt.SocketConnect(ref UploadSocket, endpoint, timeoutSocketms);

                const int bufSize = 1460;

                byte[] buf = new byte[bufSize - 1 + 1];
                int Progressivo = 0;
                int nb = 0;
                double xKBs = 0;
                double sec = 0;
                Stopwatch Sw2 = new Stopwatch();
                int ntempCount = 0;


                using (FileStream fileStream = new FileStream(nomefile, FileMode.Open))
                {
                    using (BinaryReader reader = new BinaryReader(fileStream))
                    {

                        UploadSocket.Blocking = true;

                        dim = reader.BaseStream.Length;
                        MessageBox.Show(nomefile + " " + dim.ToString() + " bytes");

                        Sw1.Reset();
                        Sw1.Start();

                        Sw2.Reset();
                        Sw2.Start();

                        while (totBytes < dim)
                        {
                            Progressivo = Progressivo + 1;
                            nb = reader.Read(buf, 0, bufSize);
                            // buf is cut to the nb bytes just read, keeping them: a 3000-byte file
                            // reads 1460, 1460 and 80, only the last read shrinks buf to 80 bytes,
                            // and the loop then ends.
                            buf = (byte[])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray(buf, new byte[nb - 1 + 1]);
                            UploadSocket.Send(buf, nb, SocketFlags.None);

                            totBytes += nb;

                            // Percentage of the file sent: 2920 of 3000 bytes gives about 97.3.
                            z = (100) * totBytes / (double)dim;

                            if (Sw2.Elapsed.TotalMilliseconds >= 1000)
                            {
                                sec = Sw2.Elapsed.TotalSeconds;
                                Sw2.Reset();
                                Sw2.Start();
                                if(sec != 0)
                                {
                                   xKBs = (ntempCount / (double)sec) / 1000;
                                }
                                else
                                {
                                    xKBs = 0;
                                }
                                ntempCount = 0;
                            }
                            else
                            {
                                ntempCount += nb;
                            }

                            if (nb > 0)
                            {
                                if (pbar != null) { pbar.Value = (int)Math.Round(z); };
                                Safe.Control.Text(z.ToString("0.0") + " %, " + xKBs.ToString("0.0") + " kB/s, [" + nb + "], " + Sw1.Elapsed.TotalSeconds.ToString("0.0") + " sec. " + totBytes + " bytes", lbl);
                            }
                            else
                            {
                                Thread.Sleep(16);
                            }


                            Thread.Sleep(100);

                        }

                        UploadSocket.Shutdown(SocketShutdown.Send);
                        UploadSocket.Shutdown(SocketShutdown.Receive);
                        UploadSocket.Close();

                    }

                    if (totBytes == dim)
                    {
                        // Shows the chunk count, the bytes before the last chunk and the size of
                        // the last chunk: a 3000-byte file gives "3, 2920 80".
                        MessageBox.Show(Progressivo.ToString() + ", " + (Progressivo - 1) * (bufSize) + " " + (dim - ((Progressivo - 1) * (bufSize))));
                    }

                    return;
                }
            }
            catch (Exception ex)
            {
                if (UploadSocket != null && UploadSocket.Connected)
                {
                    UploadSocket.Shutdown(SocketShutdown.Send);
                    UploadSocket.Shutdown(SocketShutdown.Receive);
                    UploadSocket.Close();
                }
                MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace, "ClassUpDownLoad.UploadFileSocket", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return;
            }
            finally
            {
                Safe.Control.Enabled(true, btn);
            }
        }


        /// <summary>
        /// Upload data path used by thUpload: opens a TcpClient to the device's data port and
        /// writes the file in 2920-byte chunks, checking the stop flag before each chunk and timing
        /// each write for the progress label. On every exit the finally block re-enables the
        /// upload, download and select buttons, disables the stop button and raises UploadFinish,
        /// whether the file was sent in full, stopped or failed.
        /// </summary>
        public void UploadFile(SmoothProgressBar pbar, Label lbl, string nomefile)
        {
            TcpClient client = null;

            try
            {
                double z = 0;
                Stopwatch Sw1 = new Stopwatch();

                IPAddress ipAdd = IPAddress.Parse(GetLastIp());
                IPEndPoint endpoint = new IPEndPoint(ipAdd, UpDownLoadPort);
                long totBytes = 0;
                long dim = 0;

                if (pbar != null)
                {
                    pbar.Value = 0;
                };

                // This constructor connects at once, so the 20 s TimeOutSocket timeout does not
                // apply; a refused or failed connection throws into the catch block.
                client = new TcpClient(GetLastIp(), UpDownLoadPort);

                NetworkStream stream = client.GetStream();

                const int bufSize = 2920;

                byte[] buf = new byte[bufSize - 1 + 1];
                int Progressivo = 0;
                int nb = 0;
                double xKBs = 0;
                double sec = 0;
                Stopwatch Sw2 = new Stopwatch();
                int ntempCount = 0;
                Stopwatch SwtBuf = new Stopwatch();

                SwtBuf.Reset();
                SwtBuf.Start();

                using (FileStream fileStream = new FileStream(nomefile, FileMode.Open))
                {
                    using (BinaryReader reader = new BinaryReader(fileStream))
                    {

                        dim = reader.BaseStream.Length;


                        Sw1.Reset();
                        Sw1.Start();

                        Sw2.Reset();
                        Sw2.Start();

                        while (totBytes < dim)
                        {

                            if (_exitTh)
                            {
                                break;
                            }


                            Progressivo = Progressivo + 1;
                            nb = reader.Read(buf, 0, bufSize);
                            // Same shrinking as in UploadFileSocket: a 6000-byte file reads 2920,
                            // 2920 and 160, and only the last buffer is cut to 160 bytes before it
                            // is written.
                            buf = (byte[])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray(buf, new byte[nb - 1 + 1]);

                            // A single write that takes longer than 4000 ms throws, which ends the
                            // upload through the catch block.
                            stream.WriteTimeout = 4000;
                            SwtBuf.Reset();
                            SwtBuf.Start();
                            stream.Write(buf, 0, buf.Length);
                            SwtBuf.Stop();

                            totBytes += nb;

                            // Progress in percent: 5840 of 6000 bytes gives about 97.3.
                            z = (100 * totBytes) / (double)dim;

                            if (Sw2.Elapsed.TotalMilliseconds >= 1000)
                            {
                                sec = Sw2.Elapsed.TotalSeconds;
                                Sw2.Reset();
                                Sw2.Start();
                                if (sec != 0)
                                {
                                    xKBs = (ntempCount / (double)sec) / 1000;
                                }
                                else
                                {
                                    xKBs = 0;
                                }
                                ntempCount = 0;
                            }
                            else
                            {
                                ntempCount += nb;
                            }


                            // Gives up the rest of the time slice so other threads, such as the
                            // FTSTA monitor, get to run between chunks.
                            Thread.Sleep(0);

                            if (nb > 0)
                            {
                                if (pbar != null) { pbar.Value = (int)Math.Round(z); };
                                Safe.Control.Text(z.ToString("0.0") + " %, " + xKBs.ToString("0.0") + " kB/s, [" + nb + "], " + Sw1.Elapsed.TotalSeconds.ToString("0.0") + " sec. " + SwtBuf.Elapsed.TotalMilliseconds.ToString("0.0 ms"), lbl);
                            }
                            else
                            {
                                Thread.Sleep(16);
                            }
                        }

                    }
                }
                // The final label drops the per-write time and keeps the last percentage, rate and
                // chunk size.
                Safe.Control.Text(z.ToString("0.0") + " %, " + xKBs.ToString("0.0") + " kB/s, [" + nb + "], " + Sw1.Elapsed.TotalSeconds.ToString("0.0") + " sec. ", lbl);



                if (client != null)
                {
                    if (client.Connected)
                    {
                        client.Close();
                    }
                }

                return;
            }
            catch (Exception ex)
            {
                if (client != null)
                {
                    if (client.Connected)
                    {
                        client.Close();
                    }
                }
                MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace, "ClassUpDownLoad.UploadFile", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return;
            }
            finally
            {
                Safe.Control.Enabled(true, this.btnStartDownload);
                Safe.Control.Enabled(true, this.btnStartUpload);
                Safe.Control.Enabled(true, this.btnSelectDownload);
                Safe.Control.Enabled(false, this.btnStopDwn);

                UploadFinishEventHandler _event = this.UploadFinish;
                if (_event != null)
                {
                    _event();
                }
            }
        }


        /// <summary>
        /// Returns the device address from RasDut when the device and RasDut are present, otherwise
        /// the address stored on the connection settings, and "" if reading them throws. It is
        /// called at each connect, so a changed address is picked up by the next transfer.
        /// </summary>
        private string GetLastIp()
        {
            string ip = "";
            try
            {
                if (M5Dut != null && M5Dut.RasDut != null)
                {
                    ip = M5Dut.RasDut.IpAddress;
                }
                else
                {
                    ip = this.ConnType.AddressIp;
                }
                
            }
            catch(Exception ex)
            {

            }


            return ip;
        }

        /// <summary>
        /// The argument is the number of files counted as downloaded; the single-file worker passes
        /// only 1 or 0.
        /// </summary>
        public delegate void DownloadFinishEventHandler(int NumFileScaricati);

        public delegate void UploadFinishEventHandler();


        /// <summary>
        /// Marks which direction a classDataUpDn describes.
        /// </summary>
        public enum EnumType
        {
            Downloading = 0,
            Uploading = 1
        }



        /// <summary>
        /// Bundle of controls and values for one transfer, passed as the object argument of
        /// thread-pool and thread callbacks so the worker and monitor see the same LED and bar.
        /// </summary>
        public class classDataUpDn
        {
            public SmoothProgressBar progBar;
            public Label lblProgBar;
            public Label lblFtsta;
            // the number of bytes to download
            public long nBytesToDownload;
            // the number of bytes to transfer to target
            public long nBytesToUpload;
            public string nomeFileDestPc = "";
            public Button btn;
            public string cmdRenrorix = "";
            public ClassLedCircle ledCmdAsync;
            public EnumType tipo;
            public bool append = false;
        }

        /// <summary>
        /// Bundle built by StartDownloadFiles and passed whole to thDownloadSingle or
        /// thDownloadMulti; the workers copy its button references into the class fields.
        /// </summary>
        public class classDataDownloadMulti
        {
            public SmoothProgressBar progBar;
            public Label lblProgBar;
            public ClassLedCircle ledCmdAsync;
            public Button btnStartDownload;
            public Button btnStartUpload;
            public Button btnStopDwn;
            public Button btnSelectDownload;
            public Label lblFtsta;
            public string srnum = "";
            public usrBarDownMulti BarDownMulti;
            public bool ISevents2 = false;
            public Label lblNbyteAvalable;
            public bool OpenFileAtEndDownload = false;
        }




    }
}
