/*
 * Records a stream of device replies in memory on a worker thread and writes them out as
 * semicolon-separated report files. StartNewBuff resets the shared recording state and queues
 * cicloBuff. cicloBuff sets the buffer mode on the device, then repeats one combined query through
 * tx, which appends each reply to listCamp, until StopBuff or StopBuffAnWait raises _exitBuff.
 * SaveBuff, on the caller's thread, and threadSaveBuff, on the thread pool, each write a header
 * built from the same query text followed by every recorded line, locking listCamp against the
 * recorder. Report folders come from a per-plant ini setting, with year and month levels created
 * on demand.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using LibM5;
using LibCtrl;

namespace LibM5 {
     public class ClassBuffM5 {

          /// <summary>
          /// Source of link state for the recording loop; when it is null the link counts as always
          /// up.
          /// </summary>
          private ClassConnRas _connRas;
          private ClassClientM5 _clientM5;
          private ClassLedCircle _ledConn;
          /// <summary>
          /// Stop request raised by StopBuff and StopBuffAnWait and read by cicloBuff after each
          /// exchange; only StartNewBuff clears it.
          /// </summary>
          private bool _exitBuff = false;
          /// <summary>
          /// True while cicloBuff runs. The worker sets it itself, StartNewBuff reads it to decide
          /// whether to queue a loop, and StopBuffAnWait polls it.
          /// </summary>
          private bool _running = false;

          private int _npersialsec = 0;

          private const int nmaxbuff = 100000;

          /// <summary>
          /// Recorded reply lines in "numSeq;equ;reply" form, one per stored exchange. tx adds to
          /// it and both save paths read it, each inside a lock on the list itself.
          /// </summary>
          List<string> listCamp = new List<string>();
          /// <summary>
          /// Start of the current recording, set in the constructor and again by each StartNewBuff;
          /// threadSaveBuff puts it into the file name.
          /// </summary>
          DateTime dateStart;

          /// <summary>
          /// Total recording time, shown on the LED caption during the run and in the final "Stop."
          /// caption.
          /// </summary>
          private Stopwatch _swBuff = new Stopwatch();

          /// <summary>
          /// Buffer mode for the current run: it picks MBRMD=1 or MBRMD=0 in setTipoBuff and the
          /// matching suffix in CreaHeader.
          /// </summary>
          private Boolean FaseAb = false;

          private const string PathRD = @"\\fileserver.example\ImpiantiRD\";
          private const string PathLibra = @"\\fileserver.example\Reports\";

          /// <summary>
          /// Folder placed under each plant's report root, above the year and month levels.
          /// </summary>
          private const string Cartella = "BufferM5_reports";

          private ClassLog log;

          public enum EnumImp {
               Libra,
               RD
          }

          /// <summary>
          /// Number of SEQNB/MBUFF pairs in each query, also written as the first field of every
          /// recorded line; with 3 the query is
          /// "FRVTU?;SEQNB=1;MBUFF?;SEQNB=2;MBUFF?;SEQNB=3;MBUFF?;FRVBX?".
          /// </summary>
          private const int numSeq = 3;

          /// <summary>
          /// Carries the arguments of SaveBuffStartThread as the single state object of a
          /// thread-pool work item.
          /// </summary>
          public class classInfoSave {
               public EnumImp impianto;
               public string SN = "";
               public string conv = "";
               public Control lblsave;
               public Button btnSave;
          }

          /// <summary>
          /// ledConn, connRas and log may be null because every use of them is guarded; clientM5 is
          /// used without a check in tx and setTipoBuff.
          /// </summary>
          public ClassBuffM5(ClassLedCircle ledConn, ClassClientM5 clientM5, ClassConnRas connRas, ClassLog log) {
               _ledConn = ledConn;
               _clientM5 = clientM5;
               _connRas = connRas;
               dateStart = DateAndTime.Now;
               this.log = log;
          }

          /// <summary>
          /// Same as the two-argument form with no subfolder, as threadSaveBuff uses it.
          /// </summary>
          public string CreaCartella(EnumImp impianto) {
               return CreaCartella(impianto, "");

          }
          /// <summary>
          /// Returns the report folder with a trailing backslash, so callers can append a file name
          /// directly, or null after showing an error box if the folder cannot be built or created.
          /// </summary>
          public string CreaCartella(EnumImp impianto, string sottocartella) {

               string nomeCartella = "";
               string ret = null;
               try {

                    if (impianto == EnumImp.Libra) {
                         // Layout is root + BufferM5_reports\yyyy\MM\, with year and month taken
                         // from the current clock, so a new month starts a new folder.
                         nomeCartella = CartellaReport("Libra", PathLibra) + Cartella + @"\" + Strings.Format(DateAndTime.Now, "yyyy") + @"\" + Strings.Format(DateAndTime.Now, "MM") + @"\";
                    }


                    if (impianto == EnumImp.RD) {
                         nomeCartella = CartellaReport("RD", PathRD) + Cartella + @"\" + Strings.Format(DateAndTime.Now, "yyyy") + @"\" + Strings.Format(DateAndTime.Now, "MM") + @"\";
                    }

                    // An empty sottocartella adds no level; otherwise, for example "run1", the
                    // folder becomes ...\MM\run1\.
                    if (sottocartella != "") {
                         nomeCartella = nomeCartella + sottocartella + @"\";
                    }


                    // Creates any missing levels of the path in one call, so the first save of a
                    // month builds the year and month folders.
                    if (!My.MyProject.Computer.FileSystem.DirectoryExists(nomeCartella)) {
                         My.MyProject.Computer.FileSystem.CreateDirectory(nomeCartella);
                    }

                    ret = nomeCartella;
               }
               catch (Exception ex) {
                    ProjectData.SetProjectError(ex);
                    MessageBox.Show("Errore creazione cartella:\r\n" + nomeCartella + "\r\n" + ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Hand);

                    ProjectData.ClearProjectError();
               }
               return ret;
          }


          /// <summary>
          /// The report folders are settings: BufferM5.ini, [Paths] Libra= and RD=, in the
          /// program's settings folder; the plant's shares are the defaults.
          /// </summary>
          private static string CartellaReport(string chiave, string predefinita) {
               string ini = My.MyProject.Computer.FileSystem.CombinePath(ClassImpostazioniRenrorix.GetRootFolder(), "BufferM5.ini");
               // A missing key or a value of only blanks reads as empty and falls back to the
               // default share.
               string v = new LibM5Display.Ini.IniFile(ini).IniReadValue("Paths", chiave).Trim();
               if (v == "") {
                    return predefinita;
               }
               // Appends a backslash when the setting lacks a trailing separator, because callers
               // concatenate folder names straight onto it.
               return v.EndsWith(@"\") || v.EndsWith("/") ? v : v + @"\";
          }

          /// <summary>
          /// Buttons from the last StartNewBuff call; cicloBuff disables Start and enables Stop
          /// while running, then reverses this on exit.
          /// </summary>
          Button btnStart;
          Button btnStop;
          /// <summary>
          /// The button references are stored even when a loop is already running, but nothing else
          /// changes then, and that loop keeps its mode.
          /// </summary>
          public void StartNewBuff(Button btnStart, Button btnStop, Boolean FaseAb) {
               try {

                    this.btnStart = btnStart;
                    this.btnStop = btnStop;

                    if (_running == false) {
                         _exitBuff = false;
                         // The total-time stopwatch and dateStart restart only for a new run, so
                         // the caption and the saved file name refer to this start.
                         _swBuff.Reset();
                         _swBuff.Start();
                         this.dateStart = DateAndTime.Now;
                         // Discards the previous recording, so lines not yet saved are lost once a
                         // new run starts.
                         this.listCamp.Clear();
                         this.FaseAb = FaseAb;
                         if (log != null) {
                              log.Print("ClassBuffM5.StartNewBuff: FaseAb:" + FaseAb.ToString());
                         }
                         // The loop runs on a thread-pool thread; _running becomes true only once
                         // cicloBuff starts there.
                         ThreadPool.QueueUserWorkItem(cicloBuff);
                    }





               }
               catch (Exception ex) {
                    ProjectData.SetProjectError(ex);

                    ProjectData.ClearProjectError();
               }
          }

          /// <summary>
          /// Only raises the flag. The loop sees it after its current exchange, which can take up
          /// to the 1000 ms timeout set in cicloBuff.
          /// </summary>
          public void StopBuff() {

               try {
                    if (log != null) {
                         log.Print("ClassBuffM5.StopBuff");
                    }
                    // Recorded lines stay in listCamp after stopping, so they can still be saved.
                    _exitBuff = true;
               }
               catch (Exception ex) {
                    ProjectData.SetProjectError(ex);

                    ProjectData.ClearProjectError();
               }
          }

          /// <summary>
          /// Raises the stop flag, then polls _running every 50 ms until the loop has exited or
          /// timeoutMs has passed; the caller is not told which. With 2000 ms that is at most about
          /// 40 polls.
          /// </summary>
          public void StopBuffAnWait(int timeoutMs) {
               _exitBuff = true;
               Stopwatch sw = new Stopwatch();
               sw.Reset();
               sw.Start();
               while (_running == true) {
                    var tslTrans = sw.Elapsed;
                    if (tslTrans.TotalMilliseconds >= timeoutMs) {
                         break;
                    }
                    Thread.Sleep(50);
               }
          }


          /// <summary>
          /// Saves synchronously on the caller's thread and returns the full file path, or "Error:"
          /// + message + path on failure. ctrSave shows "saving ...", then the file name, or
          /// "Error".
          /// </summary>
          public string SaveBuff(EnumImp impianto, string NomefileReport, string Vsp, Control ctrSave) {
               string file = "";
               string cartella;
               string header;
               string ret;


               try {
                    // Each report gets its own subfolder named after the report file without
                    // extension; for "run1.csv" that is ...\MM\run1\.
                    cartella = CreaCartella(impianto, Path.GetFileNameWithoutExtension(NomefileReport));
                    header = "";
                    // The file name is the report name prefixed with Vsp and an underscore, for
                    // example "A_run1.csv" for Vsp "A".
                    file = My.MyProject.Computer.FileSystem.CombinePath(cartella, Vsp + "_" + Path.GetFileName(NomefileReport));

                    if (log != null) {
                         log.Print("ClassBuffM5.SaveBuff: " + file);
                    }

                    Safe.Control.Text("saving ...", ctrSave);

                    {
                         // false opens the file for overwrite, so saving the same report twice
                         // replaces the first file.
                         var withBlock = new StreamWriter(file, false);
                         try {
                              // The header goes first, so each column name lines up with the
                              // fields of the recorded lines below it.
                              withBlock.WriteLine(CreaHeader(ref header));

                              // Holding the lock keeps tx from adding while the list is
                              // enumerated; the recorder may keep running, and lines it adds after
                              // the lock is released are not in this file.
                              lock (listCamp) {
                                   foreach (string s in listCamp) {
                                        withBlock.WriteLine(s);
                                   }
                              }
                         }
                         finally {
                              if (withBlock != null) {
                                   ((IDisposable)withBlock).Dispose();
                              }
                         }
                    }
                    Safe.Control.Text(Vsp + "_" + Path.GetFileName(NomefileReport), ctrSave);
                    ret = file;
               }
               catch (Exception ex) {
                    ProjectData.SetProjectError(ex);
                    if (log != null) {
                         log.Print("ClassBuffM5.SaveBuffFromTest: " + file);
                    }
                    Safe.Control.Text("Error", ctrSave);

                    // Errors come back in the return string rather than as an exception, so
                    // callers must inspect the text.
                    ret = "Error:" + ex.Message + ". " + file;
                    ProjectData.ClearProjectError();
               }



               return ret;
          }

          /// <summary>
          /// Builds the header and returns it both through the ref argument and as the result; on
          /// an exception the result is null. For FaseAb false it reads "n Tx;dt
          /// [ms];FRVTU?;SEQNB=1;MBUFF?;...;FRVBX?;MBRMD=0:'1'".
          /// </summary>
          private string CreaHeader(ref string header) {
               string ret = null;

               try {

                    if (FaseAb == true) {
                         // The mode suffix matches the MBRMD command sent by setTipoBuff for the
                         // same FaseAb value.
                         header = "n Tx;dt [ms];" + CreaCmdTx(numSeq) + ";MBRMD=1:\'2\'";
                    } else {
                         header = "n Tx;dt [ms];" + CreaCmdTx(numSeq) + ";MBRMD=0:\'1\'";
                    }

                    if (log != null) {
                         log.Print("ClassBuffM5.threadSaveBuff: header: \"" + header + "\"");
                    }

                    ret = header;
               }
               catch (Exception ex) {
                    ProjectData.SetProjectError(ex);

                    ProjectData.ClearProjectError();
               }
               return ret;
          }

          /// <summary>
          /// Returns immediately after queueing; the file is written later by threadSaveBuff, and
          /// all feedback goes to lblsave and btnSave.
          /// </summary>
          public void SaveBuffStartThread(EnumImp impianto, string SN, string conv, Control lblsave, Button btnSave) {
               try {

                    classInfoSave infoSave = new classInfoSave();
                    infoSave.impianto = impianto;
                    infoSave.SN = SN;
                    infoSave.conv = conv;
                    infoSave.lblsave = lblsave;
                    infoSave.btnSave = btnSave;

                    ThreadPool.QueueUserWorkItem(threadSaveBuff, infoSave);


               }
               catch (Exception ex) {
                    ProjectData.SetProjectError(ex);

                    ProjectData.ClearProjectError();
               }
          }

          /// <summary>
          /// Writes the current recording to a file named from SN, conv and dateStart. It disables
          /// the save button during the write and restores it in finally whether or not the write
          /// succeeded.
          /// </summary>
          private void threadSaveBuff(object oInfoSave) {

               classInfoSave infoSave = null;

               try {
                    string file = "";
                    string header = "";

                    infoSave = (classInfoSave)oInfoSave;

                    // Disabling the button first keeps a second click from queueing another write
                    // of the same file while this one runs.
                    Safe.Control.Enabled(false, infoSave.btnSave);
                    Safe.Control.Text("Saving ...", infoSave.btnSave);

                    // The name uses the recording start time, for example SN "S1" and conv "C2"
                    // give "S1_C2_dd-MM-yyyy_HH.mm.ss_Buffer.csv", so repeated saves of one run
                    // overwrite the same file.
                    file = CreaCartella(infoSave.impianto) + infoSave.SN + "_" + infoSave.conv + "_" + Strings.Format(dateStart, "dd-MM-yyyy") + "_" + Strings.Format(dateStart, "HH.mm.ss") + "_Buffer.csv";

                    if (log != null) {
                         log.Print("ClassBuffM5.threadSaveBuff: file: " + file);
                    }

                    {
                         // Opened for overwrite, like SaveBuff, so an earlier file of the same run
                         // is replaced.
                         var withBlock = new StreamWriter(file, false);
                         try {
                              withBlock.WriteLine(CreaHeader(ref header));

                              // Same lock as tx, so the recorder pauses its appends while the
                              // lines are written.
                              lock (listCamp) {
                                   foreach (string s in listCamp) {
                                        withBlock.WriteLine(s);
                                   }
                              }
                         }
                         finally {
                              if (withBlock != null) {
                                   ((IDisposable)withBlock).Dispose();
                              }
                         }
                    }

                    // The label shows only the file name, without the folder.
                    Safe.Control.Text(My.MyProject.Computer.FileSystem.GetName(file), infoSave.lblsave);

               }
               catch (Exception ex) {
                    ProjectData.SetProjectError(ex);
                    if (log != null) {
                         log.Print("ClassBuffM5.threadSaveBuff: error " + ex.Message);
                    }

                    Safe.Control.Text("Error", infoSave.lblsave);
                    Safe.Control.Text(ex.Message, infoSave.lblsave);
                    MessageBox.Show(ex.Message, "SaveBuff", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    ProjectData.ClearProjectError();
               }
               finally {
                    // Runs on success and failure alike, so the button is never left disabled.
                    Safe.Control.Enabled(true, infoSave.btnSave);
                    Safe.Control.Text("Save", infoSave.btnSave);
               }
          }

          private bool GetTipoBuff(int timeoutms, ref string risposta) {

               bool ret = false;
               try {

                    string cmd = "MBRMD?";
                    string cmdEqu = "";
                    risposta = "";
                    if (_clientM5.SendReceive(cmd, timeoutms, ref risposta, ref cmdEqu)) {

                         ret = true;
                         return ret;
                    }

                    ret = false;

               }
               catch (Exception ex) {
                    ProjectData.SetProjectError(ex);

                    ProjectData.ClearProjectError();
               }

               return ret;
          }

          /// <summary>
          /// Sends MBRMD=1 when tipoFaseab is true and MBRMD=0 otherwise, logs the outcome and
          /// returns whether SendReceive succeeded. cicloBuff ignores the result, so recording goes
          /// on either way.
          /// </summary>
          private bool setTipoBuff(int timeoutms, ref bool tipoFaseab) {

               bool ret = false;
               try {
                    string scmd = "";
                    string equ = "";
                    string risposta = "";

                    if (tipoFaseab == true) {
                         scmd = "MBRMD=1";
                    } else {
                         scmd = "MBRMD=0";
                    }

                    // SendReceive fills the reply and the equ text through its ref arguments, and
                    // both are logged on success and on failure.
                    if (_clientM5.SendReceive(scmd, timeoutms, ref risposta, ref equ)) {
                         if (log != null) {
                              log.Print("ClassBuffM5.setTipoBuff: tipoFaseab:" + tipoFaseab.ToString() + " " + scmd + " ok:" + risposta + " " + equ);
                         }
                         ret = true;
                         return ret;
                    }
                    if (log != null) {
                         log.Print("ClassBuffM5.setTipoBuff: tipoFaseab:" + tipoFaseab.ToString() + " " + scmd + " fail: " + risposta + " " + equ);
                    }
                    ret = false;
               }
               catch (Exception ex) {
                    ProjectData.SetProjectError(ex);
                    MessageBox.Show(ex.Message, "setTipoBuff", MessageBoxButtons.OK, MessageBoxIcon.Hand);

                    ProjectData.ClearProjectError();
               }

               return ret;
          }

          /// <summary>
          /// Worker loop. It marks itself running, sets the mode, then repeats an exchange, a stop
          /// check, a stopwatch restart and a 5 ms pause. The finally block always restores the
          /// LED, the buttons and _running, even after an exception.
          /// </summary>
          private void cicloBuff(object o) {

               try {
                    if (log != null) {
                         log.Print("ClassBuffM5.cicloBuff: started");
                    }

                    // Set here rather than in StartNewBuff, so StopBuffAnWait waits only for a
                    // loop that has actually started.
                    _running = true;
                    Safe.Control.Enabled(false, btnStart);
                    Safe.Control.Enabled(true, btnStop);

                    // The first successful reply after start is dropped, not stored; tx clears
                    // this flag then.
                    Boolean primoCmdDaScartare = true;
                    // Each exchange waits up to one second, which also bounds how long a stop
                    // request can go unnoticed while the link is up.
                    int timeoutms = 1000;
                    var _sw = new Stopwatch();
                    string rispsosta = "";

                    if (_ledConn != null) {
                         _ledConn.Stato = true;
                    }

                    // The mode is sent once per run, before the first query.
                    setTipoBuff(timeoutms, ref FaseAb);

                    // _sw times each cycle for the LED caption; this first start covers only the
                    // first exchange.
                    _sw.Reset();
                    _sw.Start();

                    do {


                         // While the link is down the loop only sleeps, so a stop request is still
                         // seen. Without RAS (TCP/UDP mode) the link counts as up, as in ClassConnM5.
                         if (_connRas == null || _connRas.IsConnected == true) {
                              tx(_ledConn, timeoutms, ref rispsosta, false, ref _sw, ref primoCmdDaScartare);
                         }

                         // The stop check comes after the exchange, so a stop during a long
                         // exchange takes effect only when that exchange returns.
                         if (_exitBuff == true) {
                              _swBuff.Stop();
                              break;
                         }

                         // Restarting before the pause means the milliseconds shown by tx cover
                         // the 5 ms pause plus the next round trip; a 20 ms reply shows about 25
                         // ms.
                         _sw.Reset();
                         _sw.Start();
                         // The short pause keeps the loop from spinning, most of all while the
                         // link is down and no exchange is made.
                         Thread.Sleep(5);

                    } while (true);
               }
               catch (Exception ex) {
                    ProjectData.SetProjectError(ex);
                    ProjectData.ClearProjectError();
               }
               finally {
                    // The final caption shows the total run time to one decimal, for example
                    // "Stop. 12.3 sec".
                    if (_ledConn != null) {
                         _ledConn.Caption = "Stop. " + Strings.Format(_swBuff.Elapsed.TotalSeconds, "0.0") + " sec";
                    }

                    if (_ledConn != null) {
                         _ledConn.Stato = false;
                    }

                    // Cleared before the buttons are restored, so a wait in StopBuffAnWait can end
                    // as soon as this line runs.
                    _running = false;
                    if (log != null) {
                         log.Print("ClassBuffM5.cicloBuff: exit");
                    }

                    Safe.Control.Enabled(true, btnStart);
                    Safe.Control.Enabled(false, btnStop);
               }
          }

          private string StampaRx(ref string rx) {
               string ret = null;


               return ret;
          }

          /// <summary>
          /// Builds "FRVTU?;", one "SEQNB=i;MBUFF?;" pair for i from 1 to numSeq, then "FRVBX?".
          /// For numSeq 0 the loop is skipped and the result is "FRVTU?;FRVBX?". On an exception
          /// the result is null.
          /// </summary>
          private string CreaCmdTx(int numSeq) {
               string cmd;
               int i, loopTo;
               string ret = null;


               try {
                    cmd = "";

                    cmd = "FRVTU?;";

                    loopTo = numSeq;
                    i = 1;
                    while (i <= loopTo) {
                         cmd = cmd + "SEQNB=" + i.ToString() + ";MBUFF?;";
                         i = (i + 1);
                    }
                    // Removes the trailing separator left by the last pair before ";FRVBX?" is
                    // added, so no empty field appears.
                    cmd = cmd.TrimEnd(new char[] { ';' });

                    cmd = cmd + ";FRVBX?";

                    ret = cmd;

               }
               catch (Exception ex) {
                    ProjectData.SetProjectError(ex);

                    ProjectData.ClearProjectError();
               }

               return ret;

          }



          /// <summary>
          /// One exchange. On success it colours the LED green, writes a progress caption and,
          /// except for the first reply, stores a line. On failure it colours the LED red with the
          /// reply text and stores nothing. msg, false from cicloBuff, would show the command and
          /// reply in a box.
          /// </summary>
          private void tx(ClassLedCircle led, int timeoutms, ref string rispsosta, bool msg, ref Stopwatch _sw, ref bool primoCmdDaScartare) {

               string scmd = "";
               string equ = "";


               try {

                    // The query is rebuilt on each call from numSeq, so it always matches the text
                    // CreaHeader writes.
                    scmd = CreaCmdTx(numSeq);

                    if (_clientM5.SendReceive(scmd, timeoutms, ref rispsosta, ref equ)) {

                         if (led != null) {
                              led.ColoreOn = Color.Lime;
                              // Caption format: "<total s> sec [<equ>] <cycle ms> ms [<lines
                              // stored>]", for example "12.3 sec [ok] 25 ms [480]".
                              led.Caption = Strings.Format(_swBuff.Elapsed.TotalSeconds, "0.0") + " sec [" + equ + "] " + Strings.Format(_sw.Elapsed.TotalMilliseconds, "0") + " ms [" + listCamp.Count.ToString() + "]";
                         }

                         // Dropping exactly one reply per run is controlled by the caller-owned
                         // flag passed by reference.
                         if (primoCmdDaScartare == true) {
                              primoCmdDaScartare = false;
                         } else {
                              lock (listCamp) {
                                   // The stored line starts with numSeq and equ, matching the "n
                                   // Tx;dt [ms]" header columns. No entry is removed here, so the
                                   // list holds every stored reply since start.
                                   listCamp.Add(numSeq.ToString() + ";" + equ + ";" + rispsosta);
                              }
                         }



                    } else {
                         // Stato is set again because a failed exchange must show on the LED even
                         // if something switched it off.
                         if (led != null) {
                              led.Stato = true;
                              led.ColoreOn = Color.Red;
                              led.Caption = rispsosta;
                         }
                    }

                    if (msg) {
                         MessageBox.Show(scmd + " " + rispsosta);
                    }
               }
               catch (Exception ex) {
                    ProjectData.SetProjectError(ex);
                    MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace, "ClassConnM5.tx", MessageBoxButtons.OK, MessageBoxIcon.Hand);

                    ProjectData.ClearProjectError();
               }
          }

          private void txold(ClassLedCircle led, int timeoutms, ref string rispsosta, bool msg, ref Stopwatch _sw) {

               string scmd = "";
               string equ = "";
               List<string> mbuff = new List<string>();
               int n_mbuff_token = 0;
               int buff_n_tB = 0;
               List<string> mbuff_k = new List<string>();
               int lenBuff = 0;
               Int64 nPoint = 0;
               string infoPoint = "";


               try {
                    int i = 1;
                    do {
                         scmd = scmd + "SEQNB=" + i.ToString() + ";MBUFF?;";
                         i = i + 1;
                    } while (i <= 2);
                    scmd = scmd.TrimEnd(new char[] { ';' });

                    string[] t = scmd.Split(';');
                    n_mbuff_token = t.Length;
                    int SEQNB_Count = (int)Math.Round(n_mbuff_token / 2d) - 1;
                    for (int j = 0; j <= SEQNB_Count; j++) {
                         if (t[j].StartsWith("SEQNB=")) {
                              mbuff_k.Add(t[j].Substring("SEQNB=".Length));
                         }
                    }

                    if (_clientM5.SendReceive(scmd, timeoutms, ref rispsosta, ref equ)) {

                         t = rispsosta.Split(';');
                         buff_n_tB = t.Length;

                         if ((t != null) && (buff_n_tB == n_mbuff_token)) {

                              mbuff.Clear();

                              for (int n = 0; n <= buff_n_tB - 2; n = n + 2) {
                                   string[] x = t[(n + 1)].Split(',');
                                   mbuff.AddRange(x);

                                   infoPoint = mbuff[0] + "->" + int.Parse(mbuff[0], System.Globalization.NumberStyles.HexNumber).ToString();

                                   int nseqNB = 0;
                                   string sBuff = "";
                                   int lenBuff2 = -1;

                                   lenBuff = int.Parse(mbuff[0], System.Globalization.NumberStyles.HexNumber);

                                   if (lenBuff != 0) {
                                        nseqNB = (int)Math.Round((double)mbuff.Count / (lenBuff * 2 + 1));
                                   }
                                   if (nseqNB == 0) {
                                        MessageBox.Show(rispsosta + "\r\n" + infoPoint + "\r\n" + t[(n + 1)] + "\r\nmbuff_k.Count=" + mbuff.Count + ", lenBuff * 2 + 1 = " + (lenBuff * 2 + 1) + "\r\n" + (int)Math.Round((double)mbuff.Count / (lenBuff * 2 + 1)));
                                   }

                                   for (lenBuff2 = 0; lenBuff2 <= nseqNB - 1; lenBuff2++) {
                                        sBuff = "";
                                        for (int j = 0; j <= (lenBuff * 2 + 1 - 1); j++) {
                                             int n_k = lenBuff2 * (lenBuff * 2 + 1) + j;
                                             if (j == 0) {
                                                  sBuff = sBuff + mbuff[n_k] + ",";
                                             } else if (j < lenBuff) {
                                                  sBuff = sBuff + mbuff[n_k] + ",";
                                             } else {
                                                  sBuff = sBuff + mbuff[n_k] + ",";
                                             }

                                        }
                                        sBuff = sBuff.TrimEnd(new char[] { ',' });

                                        if (listCamp.Count >= nmaxbuff) {
                                             listCamp.RemoveAt(0);
                                        }

                                        nPoint = nPoint + lenBuff * 2;

                                   }
                              }

                              if (led != null) {
                                   led.ColoreOn = Color.Lime;
                                   led.Caption = buff_n_tB + " [" + equ + "] " + Strings.Format(_sw.Elapsed.TotalMilliseconds, "0") + " ms [" + listCamp.Count + "]";
                              }







                         }
                    } else {
                         if (led != null) {
                              led.Stato = true;
                              led.ColoreOn = Color.Red;
                              led.Caption = rispsosta;
                         }
                    }


                    if (msg) {
                         MessageBox.Show(scmd + " " + rispsosta);
                    }
               }
               catch (Exception ex) {
                    ProjectData.SetProjectError(ex);
                    MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace, "ClassConnM5.tx", MessageBoxButtons.OK, MessageBoxIcon.Hand);

                    ProjectData.ClearProjectError();
               }
          }
     }
}
