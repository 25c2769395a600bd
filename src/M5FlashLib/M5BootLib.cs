/*
 * Runs firmware programming over a serial link by driving an FSMBoot state machine. M5BootExe
 * checks the inputs, copies the settings into the shared FSMBoot, checks the file for one boot
 * mode, then queues sThreadBootloaderSafe on the thread pool. The worker steps the machine in a
 * loop and publishes progress, text, timing and the final status through public fields. A caller
 * can poll these fields or read them from the vfGraphManageLib callback, which runs on the worker
 * thread. vfProgressSts uses the same numbers as eStatus: 0 init, 1 done, 2 error, 3 busy.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace M5FlashLib
{
  public class M5BootLib
  {
    private const int cfWAITSTATETHREADBOOT = 5;
    private const int cfWAITSTATETHREADSTOPCOM = 50;
    private const int cfWAITSTATETHREADCOM = 2500;
    private const int cfWAITSTATEPROGRESS = 200;
    private const int cfWAITSTATECLOSETHREAD = 400;
    /// <summary>
    /// Baud codes are the rate in bps divided by 100, so 115200 bps is stored as 1152.
    /// </summary>
    private const ushort cfBR_9600 = 96;
    private const ushort cfBR_19200 = 192;
    private const ushort cfBR_38400 = 384;
    private const ushort cfBR_57600 = 576;
    private const ushort cfBR_76800 = 768;
    private const ushort cfBR_115200 = 1152;
    private const string cfBRITEM_9600 = "9600 bps";
    private const string cfBRITEM_19200 = "19200 bps";
    private const string cfBRITEM_38400 = "38400 bps";
    private const string cfBRITEM_57600 = "57600 bps";
    private const string cfBRITEM_76800 = "76800 bps";
    private const string cfBRITEM_115200 = "115200 bps";
    private const int cfCOMPORTNUMB = 128;
    private const int cfCOMPORTNUMBMAX = 255;
    private const uint cfOKFILE = 0;
    private const uint cfNAMEFILEEMPTY = 1;
    private const uint cfFILEERROR = 2;
    /// <summary>
    /// The constructor hands this same handle to the FSMBoot instance, so both use one port object.
    /// </summary>
    private COMHandle vfCOMHandle;
    private FSMBoot vfFSMBoot;
    private string vfStrErrorString;
    private string vfCurrentDirectory;
    private int vfStartTimerDuration;
    private int vfCOMReportNum;
    private bool vfStopComSearch;
    private ushort vfProgrammingBaudRate;
    private Thread BootLoaderThread;
    /// <summary>
    /// Must be set before M5BootExe is called; when it is null or empty the run is refused with
    /// "Path Empty".
    /// </summary>
    public string vfPathNameFileName;
    public string vfComPort;
    public M5BootLib.INFOFILESTRUCT vfInfoFile;
    public M5BootLib.INFOPROGRAMMINGSTRUCT vfInfoProgr;
    public string vfErrorDesc;
    /// <summary>
    /// Written both by M5BootExe on the calling thread and by the worker thread. A run has finished
    /// once it reads 1 or 2.
    /// </summary>
    public uint vfProgressSts;
    /// <summary>
    /// The FSM's raw progress divided by 100 and rounded. For example, a raw value of 4550 gives
    /// 45.5, which rounds to 46.
    /// </summary>
    public int vfProgressBarValue;
    public string vfBootProgressText;
    public bool vfBootProgressVerb;
    /// <summary>
    /// Invoked once per worker step, after the status fields for that step are updated, so the last
    /// call already sees status 1 or 2.
    /// </summary>
    public M5BootLib.sGraphManageLib vfGraphManageLib;

    /// <summary>
    /// Sets up the boot state machine and queues programming on the thread pool. A missing path or
    /// COM port, or a file that fails its check, returns at once with vfProgressSts 2 and the
    /// reason in vfErrorDesc.
    /// </summary>
    public void M5BootExe(FSMBoot.eBootModes aBootModeActive, Board.EnumMicroType micro, FSMBoot.EnumProgramCaller PrgCaller, string Com_Speed, ref Board.Board_desc board_current)
    {
        try
        {
          this.vfErrorDesc = (string) null;
          this.vfProgressSts = 0U;
          // The FSM always receives the 115200 code from here; the Com_Speed text is passed to it
          // separately below.
          this.vfProgrammingBaudRate = M5BootLib.cfBR_115200;
          this.vfProgressBarValue = 0;
          // VB string comparison treats null and "" as equal, so either value counts as missing.
          if (Operators.CompareString(this.vfPathNameFileName, (string) null, false) == 0)
          {
            this.vfErrorDesc = "Path Empty";
            this.vfProgressSts = 2U;
            return;
          }
          if (Operators.CompareString(this.vfComPort, (string) null, false) == 0)
          {
            this.vfErrorDesc = "COM Empty";
            this.vfProgressSts = 2U;
            return;
          }
          // All settings are copied before the worker is queued, so the state machine has them on
          // its first step.
          this.vfFSMBoot.vfProgrammingBaudRate = this.vfProgrammingBaudRate;
          this.vfFSMBoot.vfComPort = this.vfComPort;
          this.vfFSMBoot.vfCOMHandle = this.vfCOMHandle;
          this.vfFSMBoot.vfBootModeActive = aBootModeActive;
          this.vfFSMBoot.micro = (byte) micro;
          this.vfFSMBoot.BootProgramCaller = PrgCaller;
            this.vfFSMBoot.Com_Speed = Com_Speed;
          // Only cfBOOTSINGLE2 checks the file here; other modes go straight to the worker without
          // a file check.
          if (aBootModeActive == FSMBoot.eBootModes.cfBOOTSINGLE2 && this.CheckFile(micro, ref board_current) != M5BootLib.cfOKFILE)
          {
            this.vfProgressSts = 2U;
            return;
          }
          // The board description travels as the work item's state object and is cast back inside
          // the worker.
          ThreadPool.QueueUserWorkItem(new WaitCallback(this.sThreadBootloaderSafe), (object)board_current);
          this.vfProgressSts = 3U;
        }
        catch (Exception ex)
        {
          ProjectData.SetProjectError(ex);
          this.vfStrErrorString = "Error source: " + ex.Source + "\r\n" + ("\r\nError StackTrace: " + ex.StackTrace + "\r\n") + "\r\nError Message: " + ex.Message;
          Module1.MsgErr(this.vfStrErrorString);
          this.vfProgressSts = 2U;
          ProjectData.ClearProjectError();
        }
    }

    /// <summary>
    /// Returns cfOKFILE, cfNAMEFILEEMPTY or cfFILEERROR and puts the reason in vfErrorDesc. On the
    /// way it saves the folder to settings, fills vfInfoFile, and has the FSM validate the
    /// firmware.
    /// </summary>
    private uint CheckFile(Board.EnumMicroType micro, ref Board.Board_desc board_current)
    {
      try
      {
        FileInfo fileInfo = My.MyProject.Computer.FileSystem.GetFileInfo(this.vfPathNameFileName);
        // The folder is saved to user settings before validation, so it is remembered even if the
        // file check then fails.
        this.vfCurrentDirectory = Path.GetDirectoryName(Path.GetFullPath(this.vfPathNameFileName));
        if (this.vfCurrentDirectory.Length > 0)
        {
          My.MySettingsProperty.Settings.Path_Firmware = this.vfCurrentDirectory;
          My.MySettingsProperty.Settings.Save();
        }
        else
        {
          this.vfErrorDesc = "File Empty";
          return M5BootLib.cfNAMEFILEEMPTY;
        }
        // vfInfoFile is a struct, so it is copied, edited and written back; editing the copy alone
        // would leave the field unchanged.
        M5BootLib.INFOFILESTRUCT vfInfoFile1 = this.vfInfoFile;
        vfInfoFile1.Name = Path.GetFileName(this.vfPathNameFileName);
        vfInfoFile1.Length = Conversions.ToString(fileInfo.Length);
        vfInfoFile1.LastWriteTime = Conversions.ToString(fileInfo.LastWriteTime);
        this.vfInfoFile = vfInfoFile1;
        this.vfFSMBoot.vfPathNameFileName = this.vfPathNameFileName;
        // The FSM needs the path set just above before it can check the firmware against the micro
        // and board. On failure its error text is copied out.
        if (!this.vfFSMBoot.fPrg_BootNewFwCheck(micro, ref board_current))
        {
          this.vfErrorDesc = this.vfFSMBoot.vfFSMErrorHandle;
          return M5BootLib.cfFILEERROR;
        }
        return M5BootLib.cfOKFILE;
      }
      catch (Exception ex)
      {
        ProjectData.SetProjectError(ex);
        this.vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + ex.Source + "\r\n" + ("\r\nError StackTrace: " + ex.StackTrace + "\r\n") + "\r\nError Message: " + ex.Message;
        Module1.MsgErr(this.vfStrErrorString);
        // Any exception becomes cfFILEERROR, so M5BootExe sets status 2 and vfErrorDesc holds the
        // exception text.
        this.vfErrorDesc = ex.Message;
        ProjectData.ClearProjectError();
        return M5BootLib.cfFILEERROR;
      }
    }

    /// <summary>
    /// Worker loop: steps the state machine every 5 ms until it reports the exit state (status 1)
    /// or the error state (status 2), then closes the serial port, also after an exception.
    /// </summary>
    private void sThreadBootloaderSafe(object o)
    {
        // A null state object gives a default board description.
        Board.Board_desc board_current = o == null ? default(Board.Board_desc) : (Board.Board_desc) o;
        try
        {
            this.vfErrorDesc = (string)null;
            this.vfProgressSts = 3U;
            // Records the start tick that TimerDuration measures against for the Duration field.
            this.StartTimerDuration();
            this.vfInfoProgr.StartTime = DateTime.Now.ToString("HH:mm:ss");
            this.vfProgressBarValue = 0;
            // Resets the FSM's variables before each run, so a second run does not start from the
            // state the first one left.
            this.vfFSMBoot.sPrg_InitVar();
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Reset();
            // Passed by ref to every step, so the state machine can read or reset the same
            // stopwatch across steps.
            stopwatch.Start();
            while (true)
            {
                ushort sts = this.vfFSMBoot.sBootloaderFSMStart(ref stopwatch, ref board_current);
                this.vfProgressBarValue = checked((int)Math.Round((double)this.vfFSMBoot.vfFSMProgressHandle.ProgressBar / 100.0));
                this.vfBootProgressText = this.vfFSMBoot.vfFSMProgressHandle.ProgressStr;
                this.vfBootProgressVerb = true;
                // The state codes come from the FSM's own vfExitState and vfErrorState fields, not
                // from constants in this class.
                if ((int)sts == (int)this.vfFSMBoot.vfExitState)
                {
                    this.vfInfoProgr.EndTime = DateTime.Now.ToString("HH:mm:ss");
                    this.vfInfoProgr.Duration = Conversions.ToString(this.TimerDuration());
                    this.vfInfoProgr.ByteProgr = Conversions.ToString(this.vfFSMBoot.vfFirmwareSize);
                    this.vfProgressSts = 1U;
                } else if ((int) sts == (int) this.vfFSMBoot.vfErrorState)
                {
                    this.vfErrorDesc = this.vfFSMBoot.vfFSMErrorHandle;
                    this.vfProgressSts = 2U;
                }
                if (this.vfGraphManageLib != null)
                    this.vfGraphManageLib();
                // Stops only on done (1) or error (2); every other state sleeps 5 ms and steps
                // again.
                if (this.vfProgressSts == 1UL | this.vfProgressSts == 2UL)
                    break;
                Thread.Sleep(5);
            }
            this.vfFSMBoot.sBootloaderCloseSerial();
        }
        catch (Exception ex)
        {
            ProjectData.SetProjectError(ex);
            this.vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + ex.Source + "\r\n" + ("\r\nError StackTrace: " + ex.StackTrace + "\r\n") + "\r\nError Message: " + ex.Message;
            Module1.MsgErr(this.vfStrErrorString);
            this.vfFSMBoot.sBootloaderCloseSerial();
            ProjectData.ClearProjectError();
        }
    }

    /// <summary>
    /// Returns the milliseconds since StartTimerDuration. Both signed tick counts are shifted up by
    /// 2^31 into the unsigned range, which keeps their order. For example, a start of -100 becomes
    /// 2147483548 and a current value of 50 becomes 2147483698, giving 150. If the current value is
    /// below the start, the counter has wrapped, and the gap is taken from uint.MaxValue.
    /// </summary>
    private uint TimerDuration()
    {
      uint function_return_value;
      try
      {
        uint startTicks = checked ((uint) unchecked ((long) this.vfStartTimerDuration - -2147483648L));
        uint currentTicks = checked ((uint) unchecked ((long) My.MyProject.Computer.Clock.TickCount - -2147483648L));
        uint elapsed;
        if (startTicks <= currentTicks)
          elapsed = checked (currentTicks - startTicks);
        else
          elapsed = checked (uint.MaxValue - (startTicks - currentTicks));
        function_return_value = elapsed;
      }
      catch (Exception ex)
      {
        ProjectData.SetProjectError(ex);
        this.vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + ex.Source + "\r\n" + ("\r\nError StackTrace: " + ex.StackTrace + "\r\n") + "\r\nError Message: " + ex.Message;
        Module1.MsgErr(this.vfStrErrorString);
        // On any error the duration reported is 0.
        function_return_value = 0U;
        ProjectData.ClearProjectError();
      }
      return function_return_value;
    }

    private void StartTimerDuration()
    {
      try
      {
        // The tick count is in milliseconds and can be negative, which TimerDuration allows for.
        this.vfStartTimerDuration = My.MyProject.Computer.Clock.TickCount;
      }
      catch (Exception ex)
      {
        ProjectData.SetProjectError(ex);
        this.vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + ex.Source + "\r\n" + ("\r\nError StackTrace: " + ex.StackTrace + "\r\n") + "\r\nError Message: " + ex.Message;
        Module1.MsgErr(this.vfStrErrorString);
        ProjectData.ClearProjectError();
      }
    }

    /// <summary>
    /// The Stampa delegate goes only to the FSMBoot, while the COM handle is kept here and shared
    /// with it.
    /// </summary>
    public M5BootLib(COMHandle.StampaDel Stampa, COMHandle COMHandle)
    {
      this.vfCOMHandle = (COMHandle) null;
      this.vfFSMBoot = (FSMBoot) null;
      // The default folder before any file has been checked.
      this.vfCurrentDirectory = "c:\\";
      this.vfStartTimerDuration = 0;
      this.vfCOMHandle = COMHandle;
      this.vfFSMBoot = new FSMBoot(Stampa, COMHandle);
    }

    /// <summary>
    /// Filled by CheckFile: file name without folder, size in bytes as text, and last write time as
    /// text.
    /// </summary>
    public struct INFOFILESTRUCT
    {
      public string Name;
      public string Length;
      public string LastWriteTime;
    }

    /// <summary>
    /// Filled when a run ends: start and end as HH:mm:ss, duration in milliseconds, and the FSM's
    /// firmware size in bytes.
    /// </summary>
    public struct INFOPROGRAMMINGSTRUCT
    {
      public string StartTime;
      public string EndTime;
      public string Duration;
      public string ByteProgr;
    }

    public enum eStatus
    {
      cfINIT,
      cfOK,
      cfERR,
      cfBUSY,
    }

    /// <summary>
    /// Takes no arguments; the receiver reads the progress fields of this class directly.
    /// </summary>
    public delegate void sGraphManageLib();
  }
}
