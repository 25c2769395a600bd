/*
 * Runs one flashing, reset or identify pass on a board over a serial link by driving an FSMFlash
 * instance that the constructor creates. M5FlashExe checks the chosen COM port. Unless only a
 * reset or an identify is asked for, it also checks the firmware file through CheckFile. It then
 * copies its settings into vfFSMFlash and queues sThreadBootloaderSafe on the thread pool. That
 * worker steps the FSM in a loop, copies its progress, versions and results into the public
 * fields, and calls vfGraphManageLib after each step. Callers learn the outcome by polling
 * vfProgressSts and IsThOn, which stays true until the worker leaves.
 */
using System;
using System.Threading;

using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using M5FlashLib.My;

namespace M5FlashLib
{
    /// <summary>
    /// Public fields serve two roles: vfComPort, vfPathNameFileName and vfGraphManageLib are inputs
    /// set before M5FlashExe, while the others are outputs written by the worker thread while it
    /// runs.
    /// </summary>
    public class M5FlashLib
    {
        // ***********************************************************
        // ***                      COSTANTS                       ***
        // ***********************************************************

        private const int cfWAITSTATETHREADBOOT = 5;
        private const int cfWAITSTATELOG = 50;
        private const int cfWAITSTATETHREADSTOPCOM = 50;
        private const int cfWAITSTATETHREADCOM = 2500;
        private const int cfWAITSTATEPROGRESS = 200;
        private const int cfWAITSTATECLOSETHREAD = 400;
        private const int cfWAITSTATECLOSEAPP = 2500;
        private const int cfWAITSTATESEARCHCOM = 1500;

        private const UInt16 cfBR_9600 = 1 * 96;
        private const UInt16 cfBR_19200 = 2 * 96;
        private const UInt16 cfBR_38400 = 4 * 96;
        private const UInt16 cfBR_57600 = 6 * 96;
        private const UInt16 cfBR_76800 = 8 * 96;
        private const UInt16 cfBR_115200 = 12 * 96;
        /// <summary>
        /// 150 * 100 gives 15000, which is still inside UInt16's 65535 limit; M5FlashExe hands this
        /// value to vfFSMFlash on every run.
        /// </summary>
        private const UInt16 cfBR_1500000 = 150 * 100;

        private const string cfBRITEM_9600 = "9600 bps";
        private const string cfBRITEM_19200 = "19200 bps";
        private const string cfBRITEM_38400 = "38400 bps";
        private const string cfBRITEM_57600 = "57600 bps";
        private const string cfBRITEM_76800 = "76800 bps";
        private const string cfBRITEM_115200 = "115200 bps";
        private const string cfBRITEM_1500000 = "1.5 Mbps";

        private const int cfCOMPORTNUMB = 50;    // numero di porte da aprire al primo avvio
        private const int cfCOMPORTNUMBMAX = 255;    // numero massimo di porte da scansionare

        /// <summary>
        /// CheckFile returns one of these three codes, and M5FlashExe treats anything other than
        /// cfOKFILE as a failure.
        /// </summary>
        private const uint cfOKFILE = 0x0000;    // opzioni di apertura del file .elf
        private const uint cfNAMEFILEEMPTY = 0x0001; // errore di nome file 
        private const uint cfFILEERROR = 0x0002;

        // ***********************************************************
        // ***                   TYPE DEFINITION                   ***
        // ***********************************************************
        public enum eStatus//enumeratore di stato del programma
        {
            /// <summary>
            /// vfProgressSts holds these same numbers as plain literals (0 reset, 1 done, 2 error,
            /// 3 running) instead of the enum.
            /// </summary>
            cfINIT = 0x00,
            cfOK = 0x01,
            cfERR = 0x02,
            cfBUSY = 0x03
        }

        /// <summary>
        /// Filled by CheckFile: Name is the bare file name, while Length (in bytes) and
        /// LastWriteTime are FileInfo values turned into text.
        /// </summary>
        public struct INFOFILESTRUCT
        {
            public string Name;
            public string Length;
            public string LastWriteTime;
        }

        /// <summary>
        /// Filled by the worker: StartTime at the start of every run, the rest only when the FSM
        /// reaches its exit state; times use HH:mm:ss, Duration is in milliseconds, and Result is
        /// set true on success and cleared only by sM5FlashInit.
        /// </summary>
        public struct INFOPROGRAMMINGSTRUCT
        {
            public string StartTime;
            public string EndTime;
            public string Duration;
            public string ByteProgr;
            public bool Result;
        }

        // ***********************************************************
        // ***                 CONSTANS CLASS MEMBERS              ***
        // ***********************************************************
        public delegate void sGraphManageLib(); // prototipe to graph management

        private COMHandle vfCOMHandle;

        private FSMFlash vfFSMFlash = null;
        private FSMBoot vfFSMBoot = null;

        private string vfStrErrorString;

        private System.Threading.Thread BootLoaderThread;

        /// <summary>
        /// Invoked from the worker thread after every FSM step, so handlers run off the thread that
        /// called M5FlashExe; a null delegate is skipped.
        /// </summary>
        public sGraphManageLib vfGraphManageLib;

        public string vfPathNameFileName;
        public string vfComPort;
        public INFOFILESTRUCT vfInfoFile;
        public INFOPROGRAMMINGSTRUCT vfInfoProgr;
        public string vfErrorDesc;
        /// <summary>
        /// Written both by M5FlashExe and by the worker; the worker loop ends once this is 1 or 2.
        /// </summary>
        public UInt32 vfProgressSts;
        public int vfProgressBarValue;
        public string vfFlashProgressText;
        public bool vfFlashProgressVerb;

        public FSMFlash.eFlashModes vfUserBootModeActive;

        private string vfCurrentDirectory = "c:\\";
        /// <summary>
        /// Holds Computer.Clock.TickCount, a signed millisecond count that wraps, captured at run
        /// start for TimerDuration.
        /// </summary>
        private int vfStartTimerDuration = 0;
        private int vfCOMReportNum;
        private bool vfStopComSearch;
        private UInt16 vfProgrammingBaudRate;

        public string vfProduct;
        public Board.EnumSpeedType ComSpeedType;

        public string[] vfLoaderVersion = new string[3]; // [0] spi, [1] i22c, [2] main loader contatto seriale
        public string[] vfFirmwareVersion = new string[3]; // [0] spi, [1] i22c, [2] main loader contatto seriale


        // ***********************************************************
        // ***                       C L A S S M E N B E R S           ***
        // ***********************************************************
        public void M5FlashExe(FSMFlash.eFlashModes aUserBootModeActive, Board.EnumMicroType micro, FSMFlash.EnumProgramCaller PrgCaller, ref Board.Board_desc board_current) // avvia M5Flash_EXE
        {
            try
            {
                // Clears the previous run's error and progress; vfInfoProgr.Result is not touched
                // here, since sM5FlashInit resets it.
                vfErrorDesc = null;
                vfProgressSts = 0;
                vfProgrammingBaudRate = cfBR_1500000;
                vfProgressBarValue = 0;

                // controllo che sia stato scelto una COM
                if (string.IsNullOrEmpty(vfComPort))
                {
                    vfErrorDesc = "COM Empty";
                    vfProgressSts = 2;
                    return;
                }

                // inizializza connessione seriale e flash
                vfFSMFlash.vfProgrammingBaudRate = vfProgrammingBaudRate;
                // The FSM keeps its own copies of port, handle, mode, micro type and caller, so
                // they are set again on each call before the worker starts; the caller enum is
                // cast to COMHandle's enum by its numeric value.
                vfFSMFlash.vfComPort = vfComPort;
                vfFSMFlash.vfCOMHandle = vfCOMHandle;
                vfFSMFlash.vfUserBootModeActive = aUserBootModeActive;
                vfUserBootModeActive = aUserBootModeActive;
                vfFSMFlash.micro = micro;
                vfFSMFlash.FlashProgramCaller = PrgCaller;
                vfFSMFlash.vfCOMHandle.PrgCaller = (COMHandle.EnumProgramCaller)PrgCaller;

                // Reset-only and identify-only modes skip the file checks, while every other mode
                // needs a file path that CheckFile accepts.
                if (aUserBootModeActive != FSMFlash.eFlashModes.cfRESETONLY && aUserBootModeActive != FSMFlash.eFlashModes.cfIDENTIFYONLY)
                {
                    // controllo che sia stato indicato un File
                    if (string.IsNullOrEmpty(vfPathNameFileName))
                    {
                        vfErrorDesc = "Path Empty";
                        vfProgressSts = 2;
                        return;
                    }
                    // CheckFile returns an error code when it catches an exception, so the flash
                    // is not queued in that case.
                    if (CheckFile() != cfOKFILE)
                    {
                        // imposta stato esci e errore file
                        vfProgressSts = 2;
                        return;
                    }
                }

                // lancia FSM come thread con creazione stack
                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(sThreadBootloaderSafe), board_current);

                // esci
                vfProgressSts = 3;



            }
            catch (Exception ex)
            {
                // Any exception during setup is shown through Module1.MsgErr and the run is
                // reported as failed; if it happens before QueueUserWorkItem, no worker is
                // started.
                vfStrErrorString = "Error source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
                // visualizza dati eccezione
                Module1.MsgErr(vfStrErrorString);
                // imposta stato esci
                vfProgressSts = 2;
            }
        }


        // ***********************************************************
        // ***                  PRIVATE MEMBERS                    ***
        // ***********************************************************
        private UInt32 CheckFile() // controlla file binario
        {
            // Returns cfOKFILE, cfNAMEFILEEMPTY or cfFILEERROR, and as side effects fills
            // vfInfoFile, may set vfErrorDesc and saves the Path_Firmware setting.
            System.IO.FileInfo vlFileControl;
            try
            {
                // aggiorna info path e nome file        
                vlFileControl = My.MyProject.Computer.FileSystem.GetFileInfo(vfPathNameFileName);
                // The directory is taken from the absolute path, so a relative name is first
                // resolved against the working directory; an empty result leads to cfNAMEFILEEMPTY
                // below.
                vfCurrentDirectory = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(vfPathNameFileName));
                // salva PATH in Setting file
                if (vfCurrentDirectory.Length > 0)
                {
                    // The folder is saved before the firmware check further down, so it is
                    // remembered even when that check rejects the file.
                    My.MySettingsProperty.Settings.Path_Firmware = vfCurrentDirectory;
                    My.MySettingsProperty.Settings.Save();
                }
                else
                {
                    vfErrorDesc = "File Empty";
                    // uscita
                    return cfNAMEFILEEMPTY;
                }

                //Aggiorna info file
                vfInfoFile.Name = System.IO.Path.GetFileName(vfPathNameFileName);
                vfInfoFile.Length = Conversions.ToString(vlFileControl.Length);
                vfInfoFile.LastWriteTime = Conversions.ToString(vlFileControl.LastWriteTime);

                // controlla FW
                vfFSMFlash.vfPathNameFileName = vfPathNameFileName;
                // Final validation is left to the FSM, which reads the vfPathNameFileName assigned
                // just above; when it refuses, its error text becomes vfErrorDesc.
                if (!vfFSMFlash.fPrg_FlashNewFwCheck())
                {
                    vfErrorDesc = vfFSMFlash.vfFSMErrorHandle;
                    // uscita
                    return cfFILEERROR;
                }
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Error source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
                // visualizza dati eccezione
                Module1.MsgErr(vfStrErrorString);
                // Unlike the other catch blocks, this one also puts the exception message in
                // vfErrorDesc so the caller can show it.
                vfErrorDesc = ex.Message;
                // imposta stato esci
                vfProgressSts = 2;
                // uscita
                return cfFILEERROR;
            }
            // uscita
            return cfOKFILE;
        }

        /// <summary>
        /// Set by the worker on entry and cleared in its finally block, so IsThOn reports whether a
        /// run is still executing, even after an exception.
        /// </summary>
        private bool thOn;
        public bool IsThOn()
        {
            return thOn;
        }

        private void sThreadBootloaderSafe(object o)
        {
            // A null state object gives a default Board_desc; the FSM then works on this local
            // variable, passed by ref on each step.
            Board.Board_desc board_external = o == null ? default(Board.Board_desc) : (Board.Board_desc)o;
            thOn = true;
            try
            {
                vfErrorDesc = null;
                // imposta stato attesa ciclo FSM
                vfProgressSts = 3;

                // start conteggio durata programmazione
                StartTimerDuration();
                // The start time is recorded on every run; end time and duration are recorded only
                // on success.
                vfInfoProgr.StartTime = System.DateTime.Now.ToString("HH:mm:ss");
                // inizializza variabili connessione seriale
                vfProgressBarValue = 0;

                // FSM variables are initialised once per run, before the first step of the loop.
                vfFSMFlash.sPrg_InitVar();

                // ciclo flashing!
                for (; ; )
                {
                    // progress bar e text
                    var vlFSMReturn = vfFSMFlash.sUserloaderFSMStart(ref board_external);
                    // Each pass advances the FSM by one step; ProgressBar is divided by 100 and
                    // rounded to even, e.g. 4550 gives 45.5 and then 46.
                    vfProgressBarValue = (int)Math.Round((vfFSMFlash.vfFSMProgressHandle.ProgressBar / 100d));
                    vfFlashProgressText = vfFSMFlash.vfFSMProgressHandle.ProgressStr;
                    vfFlashProgressVerb = true;

                    // Only the FSM's exit and error states end the run; any other return leaves
                    // vfProgressSts at 3 and the loop runs again.
                    if (vlFSMReturn == vfFSMFlash.vfExitState)
                    {
                        // imposta uscita ok
                        vfInfoProgr.Result = true;

                        vfProduct = vfFSMFlash.vfProduct;

                        // Only indexes 0 and 1 are copied from the FSM here; index 2 of both
                        // arrays is left as it was.
                        vfLoaderVersion[0] = vfFSMFlash.vfLoaderVersionRead[0];
                        vfFirmwareVersion[0] = vfFSMFlash.vfFirmwareVersionRead[0];

                        vfLoaderVersion[1] = vfFSMFlash.vfLoaderVersionRead[1];
                        vfFirmwareVersion[1] = vfFSMFlash.vfFirmwareVersionRead[1];

                        // A firmware version shorter than 8 characters, or starting with NO VALID
                        // in any letter case, is blanked; e.g. "no valid fw" becomes "" while
                        // "V1.02.03" is kept.
                        for (var i = 0; i <= 1; i++)
                        {
                            if (vfFirmwareVersion[i].Length >= 8)
                            {
                                if (Strings.UCase(Strings.Mid(vfFirmwareVersion[i], 1, 8)) == "NO VALID")
                                {
                                    vfFirmwareVersion[i] = "";
                                }
                            }
                            else
                            {
                                vfFirmwareVersion[i] = "";
                            }
                        }

                        // somma durata programmazione e visualizza risultati
                        vfInfoProgr.EndTime = System.DateTime.Now.ToString("HH:mm:ss");
                        // Duration is the number of milliseconds since StartTimerDuration;
                        // ByteProgr is the FSM's application size written as text.
                        vfInfoProgr.Duration = Conversions.ToString(TimerDuration());
                        vfInfoProgr.ByteProgr = Conversions.ToString(vfFSMFlash.vfApplicationSize);
                        vfProgressSts = 1;
                    }
                    else if (vlFSMReturn == vfFSMFlash.vfErrorState)
                    {
                        // imposta uscita con errore
                        vfErrorDesc = vfFSMFlash.vfFSMErrorHandle;
                        // The error text is stored before status 2 is set, so a poller that sees 2
                        // finds the message already in place.
                        vfProgressSts = 2;
                    }


                    // manipola le grafiche
                    if (!ReferenceEquals(vfGraphManageLib, null))
                    {
                        // Runs on every pass, including the last one, so handlers also see the
                        // final status and progress.
                        vfGraphManageLib();
                    }

                    // controlla se errore o uscita ok
                    if (vfProgressSts == 1 | vfProgressSts == 2)
                        break;
                    // ritardo ciclo flashing
                    System.Threading.Thread.Sleep(5);
                }
                // pulisci buffer di uscita seriale
                vfFSMFlash.sWriteAbort();
                // chiudi porta seriale
                vfFSMFlash.sUserloaderCloseSerial();
            }
            catch (Exception ex)
            {
                // An exception inside the loop still closes the serial port here, so the port is
                // not left open for the next run.
                vfStrErrorString = "Error source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
                // visualizza dati eccezione
                Module1.MsgErr(vfStrErrorString);
                // chiudi porta seriale
                vfFSMFlash.sUserloaderCloseSerial();
                // imposta stato esci
                vfProgressSts = 2;
            }
            finally //Nel caso in cui devo richiamare diverse volte è necessario questo finally 
            {
                thOn = false;
            }
        }

        public void sM5FlashInit() // Inizializza variabili M5Flash
        {
            try
            {
                // Clears the success flag so that an earlier successful run is not reported again,
                // because M5FlashExe does not reset it.
                vfInfoProgr.Result = false;
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Error source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
                // visualizza dati eccezione
                Module1.MsgErr(vfStrErrorString);
                // imposta stato esci
                vfProgressSts = 2;
            }
        }

        public byte checkHowManyMicro(ref Board.Board_desc board_current)
        {
            // Returns the micro count from Board.Check_micro_board cast to byte, or 0 if that call
            // throws, in which case status is set to 2.
            byte howManyMicro = new byte();
            try
            {
                howManyMicro = (byte)Board.Check_micro_board(ref board_current);

            }
            catch (Exception ex)
            {
                vfStrErrorString = "Error source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
                // visualizza dati eccezione
                Module1.MsgErr(vfStrErrorString);
                // imposta stato esci
                vfProgressSts = 2;
            }
            return howManyMicro;
        }

        public void FlashSoftwareReset() 
        {
            try
            {
                // Failures are reported through MsgErr and status 2 instead of being thrown to the
                // caller.
                vfFSMFlash.MicroResetSw();
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Error source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
                // visualizza dati eccezione
                Module1.MsgErr(vfStrErrorString);
                // imposta stato esci
                vfProgressSts = 2;
            }
        }

        private UInt32 TimerDuration() // restituisce tempo trascorso da StartTimerDuration
        {
            UInt32 vlStartLong, vlEndLong;
            try
            {
                // Subtracting Int32.MinValue shifts the signed tick counts into unsigned range
                // through unchecked wraparound, e.g. start 1000 and end 4000 become 2147484648 and
                // 2147487648, giving 3000 ms.
                vlStartLong = (UInt32)(vfStartTimerDuration - System.Int32.MinValue);
                vlEndLong = (UInt32)(My.MyProject.Computer.Clock.TickCount - System.Int32.MinValue);
                if (vlStartLong <= vlEndLong)
                {
                    return vlEndLong - vlStartLong;
                }
                else
                {
                    // When TickCount has wrapped past Int32.MaxValue since the start, the end is
                    // below the start, and the gap is measured around UInt32.MaxValue instead.
                    return UInt32.MaxValue - (vlStartLong - vlEndLong);
                }
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n\r\n" + "Error source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
                // visualizza dati eccezione
                Module1.MsgErr(vfStrErrorString);
            }
            // Reached only after an exception, and returns 0.
            return default;
        }

        private void StartTimerDuration() // contatore tempo trascorso
        {
            try
            {
                // Captures TickCount in milliseconds as the reference point that TimerDuration
                // measures from.
                vfStartTimerDuration = My.MyProject.Computer.Clock.TickCount;
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n\r\n" + "Error source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
                // visualizza dati eccezione
                Module1.MsgErr(vfStrErrorString);
            }
        }



        // ***********************************************************
        // ***                    PUBLIC MEMBERS                   ***
        // ***********************************************************
        public M5FlashLib(COMHandle.StampaDel Stampa, COMHandle COMHandle)
        // costruttore
        {
            // The same COMHandle is kept here and given to both FSMs; M5FlashExe also assigns it
            // to vfFSMFlash.vfCOMHandle on every run.
            vfCOMHandle = COMHandle;
            vfFSMFlash = new FSMFlash(Stampa, COMHandle);
            vfFSMBoot = new FSMBoot(Stampa, COMHandle);
        }
    }
}
