/*
 * Runs a serial bootloader session with one or two microcontrollers on a board. Each call of
 * sUserloaderFSMStart performs one step and returns the state it reached. Depending on
 * vfUserBootModeActive, a session can load and check a firmware file, set reset and mode pins
 * through vfCOMHandle, open the port and read the loader and firmware version strings. It can also
 * stream the file block by block as the target asks for it, and restart the chip. Every transition
 * goes through sTransitionFSM, which restarts the shared stopwatch that all waits and reply
 * timeouts are measured against. Packets carry a low-byte-first length, two command letters, data
 * and a 16-bit table checksum.
 */
using System;
using System.Drawing;
using System.IO.Ports;
using System.Threading;

using System.Windows.Forms;
using System.Diagnostics;
using System.IO;

using Microsoft.VisualBasic;

namespace M5FlashLib
{
    public class FSMFlash
    {
        public const string Name = "FSMFlash";

        /// <summary>
        /// Holds one of the cfFSM_ codes. sUserloaderFSMStart switches on it and returns it. It is
        /// written only by sTransitionFSM, sPrg_InitVar and the constructor.
        /// </summary>
        public ushort vfActualState;   // Actual state
        /// <summary>
        /// Compared with cfFSM_PROGRAMMING in fFirmwareVersionState to choose how the version text
        /// is judged and worded. The constructor sets it to 0.
        /// </summary>
        public ushort FSM_status_prev;

        // Import states
        public ushort vfInitState;                  // State Init
        public ushort vfExitState;                  // State Exit
        public ushort vfErrorState;                 // State Error 
        public ushort vfAbortState;                 // State Abort 
        /// <summary>
        /// A baud-rate code, not a rate. fPrg_FlashNewComCheck copies it into
        /// vfCOMHandle.NewBaudRateValue, and fCheckBaudRate then tests it. The constructor default
        /// of 15000 equals 0x3A98, the value of cfINQ_BR_1500000 and the only code that check
        /// accepts.
        /// </summary>
        public ushort vfProgrammingBaudRate;

        // COM
        public string vfComPort;

        // Timeout
        int vfStartTimer;
        int vfAutoAdjBitRateRepeat;
        /// <summary>
        /// Sequence numbers printed in the verbose Tx and Rx log strings. They advance only while
        /// vfFSMProgressHandle.VerboseEn is set, and sPrg_InitVar puts both back to 0 at the start
        /// of each run.
        /// </summary>
        int vfTxCounter;
        int vfRxCounter;

        // File type
        string[] cf_FileTypeTable;
        byte vfFileType;               // 1 FIRMWARE / 2 TABLE

        // Programming instruction
        ushort vfProgrammingState;
        /// <summary>
        /// Filled from each BR reply by fPrg_ReqDataProgramState and possibly shortened by
        /// fCheckTransferEnd. sSendProgramData then uses both fields to choose the slice of the
        /// file it sends.
        /// </summary>
        PROGRAMDATASTRUCT vfProgramData;           // Struct: Start Programming ------------> vfProgramData.StartDataAddr
        // Struct: Data to Programming ------> vfProgramData.LengthData		
        uint vfProgramAddress;
        uint vfStartAddress;
        uint vfMemoryProgrammed;

        /// <summary>
        /// Set to the loaded file's length by fPrg_FlashNewFwCheck.
        /// </summary>
        public int vfApplicationSize;               // each phase programmed
        /// <summary>
        /// Amount added to the progress bar for each accepted block request. fPrg_FlashNewFwCheck
        /// computes it so that the estimated number of blocks spans cfBAR_STARTPROGR to
        /// cfBAR_ENDPROGR. The constructor's 100 applies only until a file is loaded.
        /// </summary>
        int vfProgressValue;				// Progress value
        /// <summary>
        /// Reply timeout passed by ref to fPrg_ReqDataProgramState. The programming states reset it
        /// to cfWAITSTATEREADHEAD (10000 ms) before each request, and the constructor starts it at
        /// cfWAITSTATEREAD.
        /// </summary>
        int vfWaitTime;

        // Handle section
        public COMHandle vfCOMHandle;                // COM Handle
        /// <summary>
        /// File loader. fPrg_FlashNewFwCheck points it at vfPathNameFileName and parses the file
        /// through it. sSendProgramData and fCheckTransferEnd later read its vfFileData and
        /// vfFileLength.
        /// </summary>
        M5FHandle vfM5FHandle;               // M5F Handle
        /// <summary>
        /// Receive parser state kept across calls. buffer holds the packet being assembled and
        /// index is the next position in it, so a reply that arrives over several serial reads is
        /// rebuilt by successive fReceiveData calls.
        /// </summary>
        RxBufferM5f vfRxBuffer;                // Rx buffer

        /// <summary>
        /// Built by the catch blocks from the caught exception and handed to Module1.MsgErr. It is
        /// separate from vfFSMErrorHandle, which carries protocol and setup errors for the caller.
        /// </summary>
        string vfStrErrorString;

        string vfPathNameFileNameBin;

        // Public Variables
        public string vfPathNameFileName;
        /// <summary>
        /// Last protocol or setup error as text. sPrg_InitVar clears it at the start of each run.
        /// Most failing steps write it before they return cf_ERROR or fall back to cfFSM_INIT, so
        /// it explains why a run went back to the start.
        /// </summary>
        public string vfFSMErrorHandle;
        /// <summary>
        /// A struct held in a field, so the state functions change its members in place.
        /// ProgressStr, ProgressBar and Verbose are set after each step. VerboseEn is only read
        /// here, and it gates the LogTx and LogRx strings and their counters.
        /// </summary>
        public PROGRESSHANDLE vfFSMProgressHandle;
        public string[] vfCOMReport;
        public int vfCOMReportNum;

        // ###################################################
        public bool vfBootResetMcu;
        /// <summary>
        /// These three flags and vfBootResetMcu above are set from vfUserBootModeActive in the
        /// cfFSM_INIT step, which makes at most one of them true; cfCOMPLETE leaves all false.
        /// sUserloaderFSMInit, cfFSM_FIRMWAREVERSION and cfFSM_CLOSESERIAL branch on them.
        /// cfFSM_PROGRAMMING later sets vfBootIdentify after a successful transfer.
        /// </summary>
        public bool vfBootProgrMcu;
        public bool vfBootIdentify;
        public eFlashModes vfUserBootModeActive;
        /// <summary>
        /// From cfFSM_INIT, cfPROGRAMONLY goes straight to opening the port without touching the
        /// pins, and the other three start with board detection and a pin reset. cfRESETONLY then
        /// only runs the restart pin sequence. cfIDENTIFYONLY reads the versions without
        /// programming, and cfCOMPLETE reads them, programs and restarts.
        /// </summary>
        public enum eFlashModes
        {
            cfCOMPLETE,
            cfPROGRAMONLY,
            cfRESETONLY,
            cfIDENTIFYONLY
        }

        /// <summary>
        /// RENRORIX callers are refused in every state that writes the pins.
        /// </summary>
        public EnumProgramCaller FlashProgramCaller;
        /// <summary>
        /// Of these values, only RENRORIX is tested in this class, to refuse the pin-writing
        /// states. TESTBENCH is the constructor default. The COM handle carries its own PrgCaller
        /// of a separate enum type, and that is the one cfFSM_OPENCOM checks.
        /// </summary>
        public enum EnumProgramCaller
        {
            TESTBENCH,
            RENRORIX,
            RENRORIX_RESET,
            FLASHBOOT
        }

        /// <summary>
        /// True when the loaded file reports a non-zero processor family. fSelMicroState passes it
        /// by ref to vfCOMHandle.sRtsIOEnable during cfFSM_SELMICRO.
        /// </summary>
        public bool vfCPUSelect;

        //---------------------
        // Data Packet
        USERBOOTPACKET vfUserBootReq;
        /// <summary>
        /// Header of the reply being parsed. fReceiveData sets its Length, Cmd and CheckSum byte by
        /// byte, and the version states use Length to size the text they copy out.
        /// </summary>
        USERBOOTPACKET vfUserBootResp;

        /// <summary>
        /// Scratch arrays rebuilt from each version reply. The strings made from them are kept in
        /// vfLoaderVersionRead and vfFirmwareVersionRead.
        /// </summary>
        char[] vfLoaderVersion = null;
        char[] vfFirmwareVersion = null;
        public string vfProduct;
        /// <summary>
        /// Indexed by (int)micro, so on a board with two micros each one keeps its own entry. Both
        /// arrays are created with three slots in the constructor.
        /// </summary>
        public string[] vfLoaderVersionRead;
        public string[] vfFirmwareVersionRead;
        /// <summary>
        /// The micro currently addressed. cfFSM_RESET sets it on single-micro boards and leaves it
        /// as it is on a board with both. cfFSM_WAITRESTART switches it for the second identify
        /// pass, and fUserBootModeState and the version readers depend on its value.
        /// </summary>
        public Board.EnumMicroType micro;
        // ######################################################
        //###################################################
        //# FSM
        //##################################################
        //##################################################
        //# STATE  FSM
        //##################################################
        const int cfWAITSTATEINRESET = 200;
        /// <summary>
        /// Millisecond waits, each measured from the last StartTimer call, which every transition
        /// makes. A waiting state returns cf_WAIT until the time has passed, so the real delay also
        /// depends on how often the caller polls.
        /// </summary>
        const int cfWAITSTATEOPENCOM = 100;
        const int cfWAKEUPFROMRESET = 200;
        const int cfWAITSTATETHREAD = 1;
        /// <summary>
        /// cfWAITSTATEFSM is the sleep sTransitionFSM takes on every transition before it restarts
        /// the timer, so that sleep is not counted in the next state's wait. cfWAITSTATETHREAD is
        /// the much shorter sleep of the block-transfer transitions.
        /// </summary>
        const int cfWAITSTATEFSM = 100;
        /// <summary>
        /// Reply timeouts for fReceiveData. Once the stopwatch passes 10000 ms without a complete
        /// packet, the read fails.
        /// </summary>
        const ushort cfWAITSTATEREAD = 10000;
        const ushort cfWAITSTATEREADHEAD = 10000;
        const ushort cfWAITSTATERESTART = 200;
        const ushort cfWAITSTATECLOSESERIAL = 200;
        /// <summary>
        /// Codes for vfActualState. sTransitionFSM takes a byte, and every code here is at most
        /// 0xFF, so the (byte) casts at each call site keep the value intact.
        /// </summary>
        const ushort cfFSM_INIT = 0x0000;
        const ushort cfFSM_USBCONN = 0x0010;
        const ushort cfFSM_COMBAUDRATE = 0x0015;
        const ushort cfFSM_OPENCOM = 0x0018;
        const ushort cfFSM_SELMICRO = 0x0019;
        const ushort cfFSM_RESET = 0x0020;
        const ushort cfFSM_USERBOOTMODE = 0x0021;
        const ushort cfFSM_LOADERVERSION = 0x0030;
        const ushort cfFSM_FIRMWAREVERSION = 0x0040;
        const ushort cfFSM_BOOTMODE = 0x0050;
        const ushort cfFSM_PROGRAMMING = 0x0060;
        const ushort cfFSM_CLOSESERIAL = 0x0065;
        const ushort cfFSM_RESETSWAFTERPROGRAMMING = 0x0070;
        const ushort cfFSM_RESETHWAFTERPROGRAMMING = 0x0075;
        const ushort cfFSM_SINGLECHIPMODE = 0x0077;
        const ushort cfFSM_WAITRESTART = 0x0080;

        /// <summary>
        /// Abort always leads back to cfFSM_INIT on the next step. cfFSM_END has no case in
        /// sUserloaderFSMStart; it is the value returned once a session has finished.
        /// </summary>
        const ushort cfFSM_ABORT = 0x00F0;
        const ushort cfFSM_END = 0x00FF;

        /// <summary>
        /// Results of the state functions. cf_WAIT (0) means try again on the next call.
        /// </summary>
        const byte cf_OK = 0x01;
        /// <summary>
        /// Beyond cf_OK and cf_WAIT: cf_END and cf_FWINMEM come from a WE error packet whose code
        /// is 0 or cfERR_FWINMEM. cf_IDENTIFY comes from a VL timeout during an identify run, and
        /// cf_ERROR from any failure.
        /// </summary>
        const byte cf_END = 0x10;
        const byte cf_BOOTMODE = 0x20;
        const byte cf_FWINMEM = 0x30;
        const byte cf_IDENTIFY = 0x40;
        const byte cf_ERROR = 0x80;
        const byte cf_WAIT = 0x00;

        /// <summary>
        /// Two-letter commands. sSendCommand and sSendProgramData place both characters at bytes 2
        /// and 3 of a request, and fReceiveData checks bytes 2 and 3 of a reply against the
        /// expected letters or cfFSM_ERRORCMD. WS and BS requests are both answered with BR.
        /// </summary>
        const string cfFSM_LOADERVERSIONCMD = "VL";
        const string cfFSM_FIRMWAREVERSIONCMD = "VF";
        const string cfFSM_STARTPROGRAMMINGCMD = "WS";
        const string cfFSM_DATAPROGRAMMINGCMD = "BS";
        const string cfFSM_ABORTPROGRAMMINGCMD = "BA";
        const string cfFSM_RESPPROGRAMMINGCMD = "BR";
        const string cfFSM_DEVICERESETCMD = "RD";
        const string cfFSM_DEVICEBOOTCMD = "RL";
        const string cfFSM_ERRORCMD = "WE";

        //************************************
        //*  array of the Checksum for bytes *
        //************************************
        ushort[] afPppChecksumTab;
        //******************************
        //* define M5flash software FSM*
        //******************************

        ////###################################################
        //--------------
        //# INPUT data #
        //--------------
        // Baud rate codes
        const ushort cfINQ_BR_9600 = 96;
        /// <summary>
        /// Codes for the baud rate. fCheckBaudRate accepts only cfINQ_BR_1500000. fOpenComState
        /// opens the port at 1500000 whichever code was set.
        /// </summary>
        const ushort cfINQ_BR_19200 = 192;
        const ushort cfINQ_BR_38400 = 384;
        const ushort cfINQ_BR_57600 = 576;
        const ushort cfINQ_BR_76800 = 768;
        const ushort cfINQ_BR_115200 = 1152;
        const ushort cfINQ_BR_1500000 = 0x3A98;
        //###################################################
        //# PRG States
        //##################################################
        const ushort cfPRG_INIT = 0x0000;
        /// <summary>
        /// Sub-states of the block transfer, held in vfProgrammingState. fWaitProgrammingState
        /// reads cfPRG_INIT as failure and cfPRG_END as success, and treats any other value as
        /// still running.
        /// </summary>
        const ushort cfPRG_REQHEADDATAPROGRAM = 0x0210;
        const ushort cfPRG_REQDATAPROGRAM = 0x0212;
        const ushort cfPRG_REQDATAPROGRAMEND = 0x0220;
        const ushort cfPRG_END = 0x02FF;
        const ushort cfPRG_CMD_I = 0;
        const ushort cfPRG_ADDR_I = 1;
        const ushort cfPRG_DATA_I = 5;
        /// <summary>
        /// Limit of 0x3E8000 (4,096,000) applied separately to the start offset and to the length a
        /// BR reply may request. fCheckTransferEnd rejects anything larger.
        /// </summary>
        const uint cfALLOCMEMORYSIZE = 0x3E8000;
        /// <summary>
        /// Progress-bar span of the transfer. fFirmwareVersionState sets the bar to
        /// cfBAR_STARTPROGR, and each accepted block request adds vfProgressValue, clamped at
        /// cfBAR_ENDPROGR.
        /// </summary>
        const int cfBAR_STARTPROGR = 1000;
        const int cfBAR_ENDPROGR = 9000;
        /// <summary>
        /// Nominal block size, used only to estimate the number of progress steps. The size
        /// actually sent always comes from the target's BR reply.
        /// </summary>
        const int cfPRG_BLOCKSIZE = 2048;

        //##################################################
        //# GLOBAL VARIABLES
        //##################################################
        //##################################################
        //# ERRORS
        //##################################################
        // errors define
        const ushort cfERR_NOERR = 0x0000;
        /// <summary>
        /// Codes carried in the first data byte of a WE packet. sErrorMsg turns them into text, and
        /// fReceiveData handles cfERR_NOERR and cfERR_FWINMEM itself before reaching sErrorMsg.
        /// </summary>
        const ushort cfERR_FILENOTFOUNT = 0x0001;
        const ushort cfERR_FWNOTVALID = 0x0002;
        const ushort cfERR_FWINMEM = 0x0003;
        const ushort cfERR_FILEHEADER = 0x0004;
        const ushort cfERR_USERABORTREC = 0x0005;
        const ushort cfERR_FILECORRUPTED = 0x0006;
        const ushort cfERR_BLOCKERASEOP = 0x0007;
        const ushort cfERR_BLOCKERASEVR = 0x0008;
        const ushort cfERR_BLOCKWRITEOP = 0x0009;
        const ushort cfERR_BLOCKWRITEVR = 0x000A;
        const ushort cfERR_ROMCRC = 0x000B;
        const ushort cfERR_USERABORTNOTREC = 0x000C;
        const ushort REM_PROC_ERR_OFFSET = 0x10;
        /// <summary>
        /// Each remote-processor code equals the local code times 0x10; for example, cfERR_ROMCRC
        /// 0x0B becomes 0x00B0. Apart from the shared zero, they never overlap the local range 0x01
        /// to 0x0C.
        /// </summary>
        const ushort cfERR_NOERR_RP = 0x0000;
        const ushort cfERR_FILENOTFOUNT_RP = 0x0010;
        const ushort cfERR_FWNOTVALID_RP = 0x0020;
        const ushort cfERR_FWINMEM_RP = 0x0030;
        const ushort cfERR_FILEHEADER_RP = 0x0040;
        const ushort cfERR_USERABORTREC_RP = 0x0050;
        const ushort cfERR_FILECORRUPTED_RP = 0x0060;
        const ushort cfERR_BLOCKERASEOP_RP = 0x0070;
        const ushort cfERR_BLOCKERASEVR_RP = 0x0080;
        const ushort cfERR_BLOCKWRITEOP_RP = 0x0090;
        const ushort cfERR_BLOCKWRITEVR_RP = 0x00A0;
        const ushort cfERR_ROMCRC_RP = 0x00B0;
        const ushort cfERR_USERABORTNOTREC_RP = 0x00C0;


        // Control Section
        //---------------------------------------------------------------------------
        // Procedure 	: 	sTransitionFSM
        //---------------------------------------------------------------------------
        void sTransitionFSM(ref byte aInqCmd)
        {
            
            // Used for every change of vfActualState, including a return to the same state such as
            // repeated init attempts. After the sleep it stores the new state, restarts the
            // stopwatch so the next state's wait or reply timeout counts from here, and calls
            // vfRxBuffer.sReset before any reply for the new state is parsed. Callers that send a
            // command do so after this call, so the timeout always starts before the request
            // leaves.
            try
            {
                // These operations are necessary for multitasking Application
                System.Threading.Thread.Sleep(cfWAITSTATEFSM);
                // Logs only when detailed logging is on and the state really changes, so a machine
                // that keeps falling back to cfFSM_INIT does not repeat the line on every step.
                if (FlashVar.LogDettagliato && vfActualState != aInqCmd)
                {
                    Log("BootFMS new state: " + aInqCmd.ToString());
                }
                vfActualState = aInqCmd;

                StartTimer();
                vfRxBuffer.sReset();
            }
            catch (Exception ex)
            {
                // Most methods in this class share this pattern. The exception is formatted into
                // vfStrErrorString, shown through Module1.MsgErr and not rethrown, so the caller
                // only sees the method's fallback result.
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                                 + "Error source: " + ex.Source + "\r\n"
                                 + "\r\n" + "Error StackTrace: " + ex.StackTrace + "\r\n"
                                 + "\r\n" + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);
            }

        }  // end procedure

        //---------------------------------------------------------------------------
        // Procedure 	: 	UserloaderFSMStart
        // Description 	: 	Start Bootloader routine
        //---------------------------------------------------------------------------
        public ushort sUserloaderFSMStart(ref Board.Board_desc board_current)
        {
            // Performs one step: it runs the handler of vfActualState once, moves on when that
            // handler gives a decisive result, stays put on cf_WAIT, and returns the state
            // reached. lvRdyState starts at 0, the value of cf_WAIT, so a step whose handler is
            // not run leaves the state unchanged. Failures pass through cfFSM_ABORT or go straight
            // to cfFSM_INIT with vfFSMErrorHandle set.
            ushort lvRdyState = 0; // status
            byte inqCmd;
            string lvCmd;
            try
            {
                switch (vfActualState)
                {
                    case cfFSM_INIT:
                        // The flags are derived before sUserloaderFSMInit runs, because that init
                        // skips the firmware-file check when a reset-only or identify-only run is
                        // requested.
                        switch (vfUserBootModeActive)
                        {
                            case eFlashModes.cfPROGRAMONLY:
                                vfBootProgrMcu = true;
                                vfBootResetMcu = false;
                                vfBootIdentify = false;
                                break;
                            case eFlashModes.cfRESETONLY:
                                vfBootProgrMcu = false;
                                vfBootResetMcu = true;
                                vfBootIdentify = false;
                                break;
                            case eFlashModes.cfIDENTIFYONLY:
                                vfBootProgrMcu = false;
                                vfBootResetMcu = false;
                                vfBootIdentify = true;
                                break;
                            default:
                                vfBootProgrMcu = false;
                                vfBootResetMcu = false;
                                vfBootIdentify = false;
                                break;
                        }

                        // On failure the reason is already in vfFSMErrorHandle and the machine
                        // re-enters cfFSM_INIT. Every later call then retries the whole init,
                        // including loading the file.
                        if (sUserloaderFSMInit())
                        {
                            // cfPROGRAMONLY skips board detection and the pin reset and opens the
                            // port directly. Every other mode, cfCOMPLETE included through the
                            // default case, first confirms the board connection in cfFSM_USBCONN.
                            switch (vfUserBootModeActive)
                            {
                                case eFlashModes.cfPROGRAMONLY:
                                    inqCmd = (byte)cfFSM_OPENCOM;
                                    sTransitionFSM(ref inqCmd);
                                    break;
                                case eFlashModes.cfRESETONLY:
                                    inqCmd = (byte)cfFSM_USBCONN;
                                    sTransitionFSM(ref inqCmd);
                                    break;
                                case eFlashModes.cfIDENTIFYONLY:
                                    inqCmd = (byte)cfFSM_USBCONN;
                                    sTransitionFSM(ref inqCmd);
                                    break;
                                default:
                                    inqCmd = (byte)cfFSM_USBCONN;
                                    sTransitionFSM(ref inqCmd);
                                    break;
                            }
                        }
                        else
                        {
                            inqCmd = (byte)cfFSM_INIT;
                            sTransitionFSM(ref inqCmd);
                        }
                        break;
                    case cfFSM_USBCONN:
                        // A detected board goes on to the pin reset. Otherwise the machine returns
                        // to cfFSM_INIT, which also happens when the handle reports its connection
                        // already open.
                        if (fFTDIConnState(board_current))
                        {
                            inqCmd = (byte)cfFSM_RESET;
                            sTransitionFSM(ref inqCmd);
                        }
                        else
                        {
                            inqCmd = (byte)cfFSM_INIT;
                            sTransitionFSM(ref inqCmd);
                        }
                        break;
                    case cfFSM_OPENCOM:
                        // When the COM handle's own caller is TESTBENCH, the handle closes its
                        // device object before fOpenComState opens the serial port. Other callers
                        // skip this.
                        if (vfCOMHandle.PrgCaller == COMHandle.EnumProgramCaller.TESTBENCH)
                        {
                            vfCOMHandle.FTDI_ObjClose("cfFSM_OPENCOM");
                        }
                        // fOpenComState repeats the open call on each step until its 100 ms settle
                        // time has passed. An error sends the machine back to cfFSM_INIT rather
                        // than to abort.
                        lvRdyState = fOpenComState();
                        if (lvRdyState == cf_OK)
                        {
                            inqCmd = (byte)cfFSM_SELMICRO;
                            sTransitionFSM(ref inqCmd);
                        }
                        else if (lvRdyState == cf_ERROR)
                        {
                            inqCmd = (byte)cfFSM_INIT;
                            sTransitionFSM(ref inqCmd);
                        }
                        break;
                    case cfFSM_SELMICRO:
                        lvRdyState = fSelMicroState();
                        if (lvRdyState == cf_OK)
                        {
                            // The input buffer is cleared, the state moves on and only then is VL
                            // sent. Leftover bytes are therefore not read as the reply, and the
                            // 10000 ms reply timeout starts before the request leaves.
                            vfCOMHandle.ResetInbuff();
                            inqCmd = (byte)cfFSM_LOADERVERSION;
                            sTransitionFSM(ref inqCmd);
                            lvCmd = cfFSM_LOADERVERSIONCMD;
                            sSendCommand(ref lvCmd);
                        }
                        else if (lvRdyState == cf_ERROR)
                        {
                            inqCmd = (byte)cfFSM_ABORT;
                            sTransitionFSM(ref inqCmd);
                        }
                        break;
                    case cfFSM_RESET:
                        // The board layout decides how the reset masks are driven. On a
                        // single-micro board, micro is set here. On a board with both, both reset
                        // arguments are true and micro keeps its value. Any other layout runs no
                        // handler, leaves lvRdyState at 0, and the same step is retried on the
                        // next call.
                        switch (Board.Check_micro_board(ref board_current))
                        {
                            case Board.microOnBoard.RX21A_ONLY:
                                micro = Board.EnumMicroType.RX21A;
                                lvRdyState = fMicroResetState(true, false);
                                break;
                            case Board.microOnBoard.RX64M_ONLY:
                                micro = Board.EnumMicroType.RX64M;
                                lvRdyState = fMicroResetState(true, false);
                                break;
                            case Board.microOnBoard.RX21A_AND_RX64M:
                                lvRdyState = fMicroResetState(true, true);
                                break;
                        }

                        if (lvRdyState == cf_OK)
                        {
                            // After the pin reset, cfRESETONLY and any unlisted mode go straight
                            // to the restart pin sequence that follows programming. cfCOMPLETE,
                            // cfPROGRAMONLY and cfIDENTIFYONLY put the micro into user boot mode
                            // next.
                            switch (vfUserBootModeActive)
                            {
                                case eFlashModes.cfCOMPLETE:
                                    inqCmd = (byte)cfFSM_USERBOOTMODE;
                                    sTransitionFSM(ref inqCmd);
                                    break;
                                case eFlashModes.cfPROGRAMONLY:
                                    inqCmd = (byte)cfFSM_USERBOOTMODE;
                                    sTransitionFSM(ref inqCmd);
                                    break;
                                case eFlashModes.cfRESETONLY:
                                    inqCmd = (byte)cfFSM_RESETHWAFTERPROGRAMMING;
                                    sTransitionFSM(ref inqCmd);
                                    break;
                                case eFlashModes.cfIDENTIFYONLY:
                                    inqCmd = (byte)cfFSM_USERBOOTMODE;
                                    sTransitionFSM(ref inqCmd);

                                    break;
                                default:
                                    inqCmd = (byte)cfFSM_RESETHWAFTERPROGRAMMING;
                                    sTransitionFSM(ref inqCmd);
                                    break;

                            }

                        }
                        else if (lvRdyState == cf_ERROR)
                        {
                            inqCmd = (byte)cfFSM_INIT;
                            sTransitionFSM(ref inqCmd);
                        }
                        break;
                    case cfFSM_USERBOOTMODE:
                        // The pins are set for user boot mode before the serial port is opened.
                        // cfPROGRAMONLY is the only mode that reaches cfFSM_OPENCOM without this
                        // step.
                        lvRdyState = fUserBootModeState(ref board_current);
                        if (lvRdyState == cf_OK)
                        {
                            inqCmd = (byte)cfFSM_OPENCOM;
                            sTransitionFSM(ref inqCmd);
                        }

                        else if (lvRdyState == cf_ERROR)
                        {
                            inqCmd = (byte)cfFSM_INIT;
                            sTransitionFSM(ref inqCmd);
                        }
                        break;

                    case cfFSM_CLOSESERIAL:
                        // Reached after the software-reset reply, or after a VL timeout during an
                        // identify run. The port is closed before any further pin change.
                        lvRdyState = fCloseSerialState();
                        if (lvRdyState == cf_OK)
                        {
                            // With vfBootProgrMcu or vfBootResetMcu set, the run ends with the
                            // restart wait. In cfCOMPLETE and cfIDENTIFYONLY both are false, so
                            // the hardware-reset and single-chip pin states run first.
                            if (vfBootProgrMcu || vfBootResetMcu)
                            {
                                inqCmd = (byte)cfFSM_WAITRESTART;
                                sTransitionFSM(ref inqCmd);
                            }
                            else
                            {
                                inqCmd = (byte)cfFSM_RESETHWAFTERPROGRAMMING;
                                sTransitionFSM(ref inqCmd);
                            }
                        }
                        else if (lvRdyState == cf_ERROR)
                        {
                            inqCmd = (byte)cfFSM_ABORT;
                            sTransitionFSM(ref inqCmd);
                        }
                        break;
                    case cfFSM_RESETHWAFTERPROGRAMMING:
                        // Restart sequence: hardware-reset pins, then single-chip pins, then the
                        // restart wait. cfRESETONLY reaches it straight from cfFSM_RESET.
                        lvRdyState = fMicroResetHwAfterProgrState();
                        if (lvRdyState == cf_OK)
                        {
                            inqCmd = (byte)cfFSM_SINGLECHIPMODE;
                            sTransitionFSM(ref inqCmd);
                        }
                        else if (lvRdyState == cf_ERROR)
                        {
                            inqCmd = (byte)cfFSM_ABORT;
                            sTransitionFSM(ref inqCmd);
                        }
                        break;
                    case cfFSM_SINGLECHIPMODE:
                        lvRdyState = fMicroSingleChipModeState();
                        if (lvRdyState == cf_OK)
                        {
                            inqCmd = (byte)cfFSM_WAITRESTART;
                            sTransitionFSM(ref inqCmd);
                        }
                        else if (lvRdyState == cf_ERROR)
                        {
                            inqCmd = (byte)cfFSM_ABORT;
                            sTransitionFSM(ref inqCmd);
                        }
                        break;
                    case cfFSM_WAITRESTART:
                        // Waits cfWAITSTATERESTART (200 ms) with no I/O and sets the bar to 10000
                        // before ending or starting a second pass.
                        lvRdyState = fWaitRestartState();

                        if (lvRdyState == cf_OK)
                        {

                            // An identify run on a board with both micros makes two passes. After
                            // the first pass, if micro is the type tested below and the board has
                            // both, micro is switched and the machine returns to cfFSM_RESET,
                            // whose both-micro branch keeps that value. The second pass then fails
                            // the test and ends at cfFSM_END.
                            if (vfUserBootModeActive == eFlashModes.cfIDENTIFYONLY)
                            {

                                if (micro == Board.EnumMicroType.RX21A & Board.Check_micro_board
                                    (ref board_current) == Board.microOnBoard.RX21A_AND_RX64M)
                                {
                                    vfFSMProgressHandle.ProgressStr += "\r\nIdentification micro 2\r\n";
                                    vfFSMProgressHandle.ProgressBar = 10000;
                                    vfFSMProgressHandle.Verbose = false;
                                    micro = Board.EnumMicroType.RX64M;
                                    inqCmd = (byte)cfFSM_RESET;
                                    sTransitionFSM(ref inqCmd);
                                    
                                }
                                else
                                {
                                    inqCmd = (byte)cfFSM_END;
                                    sTransitionFSM(ref inqCmd);
                                }
                                
                               
                            }

                            else
                            {
                                inqCmd = (byte)cfFSM_END;
                                sTransitionFSM(ref inqCmd);
                            }

                        }
                        else if (lvRdyState == cf_ERROR)
                        {
                            inqCmd = (byte)cfFSM_ABORT;
                            sTransitionFSM(ref inqCmd);
                        }
                        break;
                    case cfFSM_LOADERVERSION:
                        // A VL reply leads to the VF request. A timeout during an identify run
                        // yields cf_IDENTIFY, and the run goes on to close the port without
                        // reading the firmware version. Any other failure aborts.
                        lvRdyState = fLoaderVersionState();
                        if (lvRdyState == cf_OK)
                        {
                            // The input buffer is cleared before VF is sent, so bytes left from
                            // the VL exchange cannot be parsed as part of the new reply.
                            vfCOMHandle.ResetInbuff();
                            inqCmd = (byte)cfFSM_FIRMWAREVERSION;
                            sTransitionFSM(ref inqCmd);
                            lvCmd = cfFSM_FIRMWAREVERSIONCMD;
                            sSendCommand(ref lvCmd);
                        }
                        else if (lvRdyState == cf_IDENTIFY)
                        {
                            vfCOMHandle.ResetInbuff();
                            inqCmd = (byte)cfFSM_CLOSESERIAL;
                            sTransitionFSM(ref inqCmd);
                        }
                        else if (lvRdyState == cf_ERROR)
                        {
                            inqCmd = (byte)cfFSM_ABORT;
                            sTransitionFSM(ref inqCmd);
                        }
                        break;
                    case cfFSM_FIRMWAREVERSION:
                        lvRdyState = fFirmwareVersionState();
                        if (lvRdyState == cf_OK)
                        {
                            // On the first pass of a programming run both flags are false and the
                            // transfer starts. Reset and identify runs, and the second pass after
                            // programming (cfFSM_PROGRAMMING sets vfBootIdentify), take the other
                            // branch and send the RD software reset instead.
                            if ((vfBootResetMcu == false) && (vfBootIdentify == false))
                            {
                                vfCOMHandle.ResetInbuff();
                                inqCmd = (byte)cfFSM_PROGRAMMING;
                                sTransitionFSM(ref inqCmd);
                            }
                            else
                            {
                                vfCOMHandle.ResetInbuff();
                                inqCmd = (byte)cfFSM_RESETSWAFTERPROGRAMMING;
                                sTransitionFSM(ref inqCmd);
                                lvCmd = cfFSM_DEVICERESETCMD;
                                sSendCommand(ref lvCmd);
                            }

                        }
                        else if (lvRdyState == cf_ERROR)
                        {
                            inqCmd = (byte)cfFSM_ABORT;
                            sTransitionFSM(ref inqCmd);
                        }
                        break;
                    // PROGRAMMING LOops
                    case cfFSM_BOOTMODE:
                        // Waits up to 10000 ms for an RL reply whose first data byte is 0xFF, then
                        // ends the session.
                        lvRdyState = fMicroBootModeState();
                        if (lvRdyState == cf_OK)
                        {
                            inqCmd = (byte)cfFSM_END;
                            sTransitionFSM(ref inqCmd);
                        }
                        else if (lvRdyState == cf_ERROR)
                        {
                            inqCmd = (byte)cfFSM_ABORT;
                            sTransitionFSM(ref inqCmd);
                        }
                        break;
                    case cfFSM_PROGRAMMING:
                        // Advances the block-transfer sub-machine by one step per call. On
                        // success, vfBootIdentify is set and VF is sent again. The firmware
                        // version is therefore re-read, and cfFSM_FIRMWAREVERSION takes the
                        // software-reset branch instead of starting a second transfer.
                        lvRdyState = fWaitProgrammingState();
                        if (lvRdyState == cf_OK)
                        {
                            vfBootIdentify = true;
                            vfCOMHandle.ResetInbuff();
                            inqCmd = (byte)cfFSM_FIRMWAREVERSION;
                            sTransitionFSM(ref inqCmd);
                            lvCmd = cfFSM_FIRMWAREVERSIONCMD;
                            sSendCommand(ref lvCmd);
                        }
                        else if (lvRdyState == cf_ERROR)
                        {
                            inqCmd = (byte)cfFSM_ABORT;
                            sTransitionFSM(ref inqCmd);
                        }
                        break;
                    case cfFSM_RESETSWAFTERPROGRAMMING:
                        // Once the RD reply is accepted, the port is closed.
                        lvRdyState = fMicroResetSwAfterProgrState();
                        if (lvRdyState == cf_OK)
                        {
                            inqCmd = (byte)cfFSM_CLOSESERIAL;
                            sTransitionFSM(ref inqCmd);
                        }
                        else if (lvRdyState == cf_ERROR)
                        {
                            inqCmd = (byte)cfFSM_ABORT;
                            sTransitionFSM(ref inqCmd);
                        }
                        break;
                    case cfFSM_ABORT:
                        // Abort passes straight through to cfFSM_INIT. sWriteAbort also puts the
                        // machine here from outside the polling loop.
                        inqCmd = (byte)cfFSM_INIT;
                        sTransitionFSM(ref inqCmd);
                        break;
                    default:
                        // Any state without a case, cfFSM_END included, lands here. The message is
                        // set and the machine restarts at cfFSM_INIT.
                        vfFSMErrorHandle = "Software problem! Developer, what did you do?";
                        inqCmd = (byte)cfFSM_INIT;
                        sTransitionFSM(ref inqCmd);
                        break;
                }
                // The result is the state after this step, not the handler's own return code.
                return vfActualState;
            }
            catch (Exception ex)
            {
                // The state reached before the exception is returned unchanged, so the caller
                // cannot tell this step failed except through the message box.
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                                 + "Error source: " + ex.Source + "\r\n"
                                 + "\r\n" + "Error StackTrace: " + ex.StackTrace + "\r\n"
                                 + "\r\n" + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);

                return vfActualState;
            }
        } // end procedure

        //---------------------------------------------------------------------------
        // Procedure 	: 	sUserloaderCloseSerial
        // Description 	: 	Close COM port connect 
        //---------------------------------------------------------------------------
        public void sUserloaderCloseSerial()
        {
            try
            {
                // Closes the port through the COM handle and tolerates a handle that was never
                // set. fCloseSerialState calls this on every step of its wait, not just once.
                if ((vfCOMHandle != null))
                {
                    vfCOMHandle.sCloseSerialPort();
                }
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                                 + "Error source: " + ex.Source + "\r\n"
                                 + "\r\n" + "Error StackTrace: " + ex.StackTrace + "\r\n"
                                 + "\r\n" + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);
            }

        } // end procedure


        //---------------------------------------------------------------------------
        // Procedure 	: 	sUserloaderKillSerial
        // Description 	: 	kill serial port
        //---------------------------------------------------------------------------
        public void sUserloaderKillSerial()
        {
            try
            {
                // Same null guard as sUserloaderCloseSerial, but it forwards to the handle's
                // sKillSerialPort routine instead of the close routine.
                if ((vfCOMHandle != null))
                {
                    vfCOMHandle.sKillSerialPort();
                }
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                                 + "Error source: " + ex.Source + "\r\n"
                                 + "\r\n" + "Error StackTrace: " + ex.StackTrace + "\r\n"
                                 + "\r\n" + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);
            }

        } // end procedure

        //---------------------------------------------------------------------------
        // Procedure 	: 	sUserloaderFSMInit
        // Description 	: 	Initialization of variables and check of COM port and firmware
        //---------------------------------------------------------------------------
        bool sUserloaderFSMInit()
        {
            try
            {
                // Resets the run variables, then validates the port and baud code, and checks and
                // loads the firmware file only for runs that will program. sPrg_InitVar must come
                // first because it clears vfFSMErrorHandle; a check that fails afterwards leaves
                // its own message behind.
                sPrg_InitVar();
                if (!fPrg_FlashNewComCheck())
                {
                    return false;
                }
                if ((vfBootResetMcu == false) && (vfBootIdentify == false))
                {
                    if (!fPrg_FlashNewFwCheck())
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                                 + "Error source: " + ex.Source + "\r\n"
                                 + "\r\n" + "Error StackTrace: " + ex.StackTrace + "\r\n"
                                 + "\r\n" + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);
                return false;
            }

        }  // end procedure

        #region INITState

        //---------------------------------------------------------------------------
        // Procedure 	: 	sPrg_InitVar
        // Description 	: 	Inizialitazion of all variable
        //---------------------------------------------------------------------------
        public void sPrg_InitVar()
        {
            try
            {
                // Called at the start of every run. Besides clearing texts, counters and progress,
                // it refills the checksum table, which the constructor only allocates, so no
                // packet may be built or checked before this has run.
                vfFSMErrorHandle = "";
                vfFSMProgressHandle.ProgressStr = "";
                vfFSMProgressHandle.ProgressBar = 0;

                vfFSMProgressHandle.Verbose = false;

                // Load checksum table
                sPppLoadChecksumTab();

                // Init Variable
                vfActualState = cfFSM_INIT;
                vfProgrammingState = cfPRG_INIT;
                vfTxCounter = 0;
                vfRxCounter = 0;

                // Only slots 0 and 1 are cleared. The arrays have three slots and are indexed by
                // (int)micro.
                vfLoaderVersionRead[0] = "";
                vfFirmwareVersionRead[0] = "";
                vfLoaderVersionRead[1] = "";
                vfFirmwareVersionRead[1] = "";
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                                 + "Error source: " + ex.Source + "\r\n"
                                 + "\r\n" + "Error StackTrace: " + ex.StackTrace + "\r\n"
                                 + "\r\n" + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);
            }

        }  // end procedure

        //---------------------------------------------------------------------------
        // Procedure 	: 	fPrg_FlashNewComCheck
        // Description 	: 	Check the selected COM port and the baud rate
        //---------------------------------------------------------------------------
        public bool fPrg_FlashNewComCheck()
        {
            try
            {
                // The port name is copied into the handle on each init, so a change to vfComPort
                // between runs takes effect here.
                vfCOMHandle.vfComPort = vfComPort;
                // Check vfComPort input
                Board.BoardConnected = 0x000F;
                if (string.IsNullOrEmpty(vfCOMHandle.vfComPort))
                {
                    vfFSMErrorHandle = "COM port not selected";
                    return false;
                }

                // The code goes into the handle and fCheckBaudRate reads it back from there. With
                // the constructor default of 15000, which is 0x3A98, the check passes.
                vfCOMHandle.NewBaudRateValue = vfProgrammingBaudRate;
                if (!fCheckBaudRate())
                {
                    vfFSMErrorHandle = "New bit rate selection - Baud rate value error";
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                                 + "Error source: " + ex.Source + "\r\n"
                                 + "\r\n" + "Error StackTrace: " + ex.StackTrace + "\r\n"
                                 + "\r\n" + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);
                return false;
            }

        } // end function


        //---------------------------------------------------------------------------
        // Procedure 	: 	fPrg_FlashNewFwCheck
        // Description 	: 	Load and check the firmware file
        //---------------------------------------------------------------------------
        public bool fPrg_FlashNewFwCheck()
        {

            // Loads and parses the file through vfM5FHandle and copies out its type, processor
            // family flag and length. It then sizes the progress steps as blocks = round(length /
            // 2048) and step = round(8000 / blocks). For example, a 204800-byte file gives 100
            // blocks of 80 each, so the bar runs from 1000 to 9000 during the transfer.
            try
            {
                // Check PathNameFileName Input
                if (string.IsNullOrEmpty(vfPathNameFileName))
                {
                    vfFSMErrorHandle = "Name file or path file error";
                    return false;
                }
                vfM5FHandle.vfPathNameFileName = vfPathNameFileName;
                if (!vfM5FHandle.M5FHandleMain())
                {
                    vfFSMErrorHandle = vfM5FHandle.vfM5FErrorHandle;
                    return false;
                }
                vfFileType = vfM5FHandle.vfFileType;
                vfCPUSelect = vfM5FHandle.vfProcFamilyM5f != 0;
                vfApplicationSize = (int)(vfM5FHandle.vfFileLength);
                int lvProgressLimit;
                lvProgressLimit = (int)Math.Round((vfM5FHandle.vfFileLength / (double)cfPRG_BLOCKSIZE));
                vfProgressValue = (int)Math.Round((cfBAR_ENDPROGR - cfBAR_STARTPROGR) / (double)lvProgressLimit);
                vfFSMProgressHandle.ColorTxt = Color.Black;
                vfFSMProgressHandle.ProgressStr = "Loading File..      SUCCESS" + "\r\n" + "\r\n" +
                    "Firmware for Board: " + vfM5FHandle.vfCardM5f + "\r\n";
                vfFSMProgressHandle.Verbose = true;
                vfFSMProgressHandle.ProgressBar = 0x0064;
                return true;
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                                 + "Error source: " + ex.Source + "\r\n"
                                 + "\r\n" + "Error StackTrace: " + ex.StackTrace + "\r\n"
                                 + "\r\n" + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);
                return false;
            }

        } // end function
        #endregion
        //---------------------------------------------------------------------------
        // Procedure 	: 	fFTDIConnState
        // Description 	: 	FSM COM port connection state 
        //---------------------------------------------------------------------------
        bool fFTDIConnState(Board.Board_desc board_current)
        {
            try
            {
                // Refuses to start while the handle reports its connection open, then asks the
                // handle to detect the card. On success it keeps the product name from
                // board_current in vfProduct and reports the handle's progress text. On failure it
                // copies the handle's error text.
                if ((vfCOMHandle.vfBolConnOpen))
                {
                    vfFSMErrorHandle = "The " + vfCOMHandle.vfComPort + " is already opened";
                    return false;
                }
                if (vfCOMHandle.sFTDICardDetect()
                   )
                {
                    vfProduct = board_current.Product;
                    vfFSMProgressHandle.ProgressStr = vfCOMHandle.vfCOMProgressHandle + " connected  --> OK";
                    vfFSMProgressHandle.ProgressBar = 0x00C8;
                    vfFSMProgressHandle.Verbose = false;
                    return true;
                }
                else
                {
                    vfFSMErrorHandle = vfCOMHandle.vfCOMErrorHandle;
                    return false;
                }
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                                 + "Error source: " + ex.Source + "\r\n"
                                 + "\r\n" + "Error StackTrace: " + ex.StackTrace + "\r\n"
                                 + "\r\n" + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);
                return false;
            }


        } // end function


        //---------------------------------------------------------------------------
        // Procedure 	: 	fMicroResetState
        // Description 	: 	FSM micro state reset
        //---------------------------------------------------------------------------
        byte fMicroResetState(Boolean Reset1, Boolean Reset2)
        {
            // Writes one pin byte built from four masks, then waits cfWAITSTATEINRESET (200 ms)
            // counted from the transition into this state. Until then it returns 0, the same value
            // as cf_WAIT, and every repeated call writes the same pin byte again. RENRORIX callers are
            // refused before any pin is touched.
            try
            {
                if (FlashProgramCaller == EnumProgramCaller.RENRORIX)
                {
                    vfFSMErrorHandle = " Permission denied: RENRORIX is not authorized to set up FTDI pins";
                    return cf_ERROR;
                }

                // FTDI GPIO
                byte lvBusCtrl = 0x00;
                // The four mask results are OR-ed into one byte, so the order of the calls does
                // not change the value written.
                lvBusCtrl = (byte)(lvBusCtrl
                                   | vfCOMHandle.fReset_1_Mask(Reset1));
                lvBusCtrl = (byte)(lvBusCtrl
                                   | vfCOMHandle.fReset_2_Mask(Reset2));
                lvBusCtrl = (byte)(lvBusCtrl
                                   | vfCOMHandle.fMDMask(true));
                lvBusCtrl = (byte)(lvBusCtrl
                                   | vfCOMHandle.fPC7Mask(false));
                // actuate reset
                if (!vfCOMHandle.sFTDICBusCtrl(lvBusCtrl, "fMicroResetState"))
                {
                    vfFSMErrorHandle = vfCOMHandle.vfCOMErrorHandle;
                    return cf_ERROR;
                }

                // Wait cfWAITSTATEINRESET
                int lvWaitTime = cfWAITSTATEINRESET;
                if (!WaitTimer(ref lvWaitTime)) { return cf_WAIT; }

                vfFSMProgressHandle.ProgressStr = "Reset MCU       --> OK";
                vfFSMProgressHandle.ProgressBar = 300;
                vfFSMProgressHandle.Verbose = false;
                return cf_OK;
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                                 + "Error source: " + ex.Source + "\r\n"
                                 + "\r\n" + "Error StackTrace: " + ex.StackTrace + "\r\n"
                                 + "\r\n" + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);
                // An exception returns cf_WAIT rather than cf_ERROR, so the state is kept and the
                // pin write is attempted again on the next step.
                return cf_WAIT;
            }

        } // end function


        //---------------------------------------------------------------------------
        // Procedure 	: 	fUserBootModeState
        // Description 	: 	FSM user boot mode state
        //---------------------------------------------------------------------------
        byte fUserBootModeState(ref Board.Board_desc board_current)
        {
            try
            {
                // Writes the pin byte for user boot mode. The reset masks depend on the board
                // layout and on micro, and fMDMask(true) and fPC7Mask(false) are added as in
                // fMicroResetState. Like that method, it rewrites the pins on every step until 200
                // ms have passed since the transition.
                if (FlashProgramCaller == EnumProgramCaller.RENRORIX)
                {
                    vfFSMErrorHandle = " Permission denied: RENRORIX is not authorized to set up FTDI pins";
                    return cf_ERROR;
                }

                // FTDI GPIO
                byte lvBusCtrl = 0x00;

                // Single-micro boards get Reset1 false and Reset2 true. On a board with both,
                // micro selects which of the two masks is true, and an unrecognised micro sets
                // both false. An unknown layout is an error before any pin is written.
                switch (Board.Check_micro_board(ref board_current))
                {
                    case Board.microOnBoard.RX21A_ONLY:
                        lvBusCtrl = (byte)(lvBusCtrl
                                   | vfCOMHandle.fReset_1_Mask(false));
                        lvBusCtrl = (byte)(lvBusCtrl
                                           | vfCOMHandle.fReset_2_Mask(true));
                        break;
                    case Board.microOnBoard.RX64M_ONLY:
                        lvBusCtrl = (byte)(lvBusCtrl | vfCOMHandle.fReset_1_Mask(false));
                        lvBusCtrl = (byte)(lvBusCtrl | vfCOMHandle.fReset_2_Mask(true));
                        break;
                    case Board.microOnBoard.RX21A_AND_RX64M:

                        if (micro== Board.EnumMicroType.RX21A)
                        {
                            lvBusCtrl = (byte)(lvBusCtrl | vfCOMHandle.fReset_1_Mask(false));
                            lvBusCtrl = (byte)(lvBusCtrl | vfCOMHandle.fReset_2_Mask(true));
                        }
                        else if (micro == Board.EnumMicroType.RX64M)
                        {
                            lvBusCtrl = (byte)(lvBusCtrl | vfCOMHandle.fReset_1_Mask(true));
                            lvBusCtrl = (byte)(lvBusCtrl | vfCOMHandle.fReset_2_Mask(false));
                        }
                        else
                        {
                            lvBusCtrl = (byte)(lvBusCtrl | vfCOMHandle.fReset_1_Mask(false));
                            lvBusCtrl = (byte)(lvBusCtrl | vfCOMHandle.fReset_2_Mask(false));
                        }
                        break;
                    default:
                        vfFSMErrorHandle = "Invalid selection - uC doesn't exist";
                        return cf_ERROR;


                }

                lvBusCtrl = (byte)(lvBusCtrl
                                   | vfCOMHandle.fMDMask(true));
                
                lvBusCtrl = (byte)(lvBusCtrl
                                   | vfCOMHandle.fPC7Mask(false));
               
                if (!vfCOMHandle.sFTDICBusCtrl(lvBusCtrl, "fUserBootModeState"))
                {
                    vfFSMErrorHandle = vfCOMHandle.vfCOMErrorHandle;
                    return cf_ERROR;
                }

                // Wait cfWAITSTATEINRESET
                int lvWaitTime = cfWAITSTATEINRESET;
                if (!WaitTimer(ref lvWaitTime)) { return cf_WAIT; }

                vfFSMProgressHandle.ProgressStr = "MCU active      --> OK";
                vfFSMProgressHandle.Verbose = false;
                vfFSMProgressHandle.ProgressBar = 0x0190;
                return cf_OK;


            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                                 + "Error source: " + ex.Source + "\r\n"
                                 + "\r\n" + "Error StackTrace: " + ex.StackTrace + "\r\n"
                                 + "\r\n" + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);
                return cf_WAIT;
            }

        } // end function


        //---------------------------------------------------------------------------
        // Procedure 	: 	fOpenComState
        // Description 	: 	FSM open serial com
        //---------------------------------------------------------------------------
        byte fOpenComState()
        {
            try
            {
                // Opens vfComPort at a fixed 1500000 baud, independent of vfProgrammingBaudRate,
                // and then lets the port settle for 100 ms. The open call is issued on every step
                // of that wait, not only the first.
                Log("fOpenComState " + vfComPort + " *********");
                if (!vfCOMHandle.fBolOpenPort(vfComPort, 1500000))
                { 
                    vfFSMErrorHandle = "The COM is closed - COM Closed Error";
                    return cf_ERROR;
                }

                // Wait cfWAITSTATEOPENCOM
                int lvWaitTime = cfWAITSTATEOPENCOM;
                if (!WaitTimer(ref lvWaitTime)) return cf_WAIT;

                vfFSMProgressHandle.ProgressStr = "Open COM        --> OK";
                vfFSMProgressHandle.Verbose = false;
                vfFSMProgressHandle.ProgressBar = 0x0320;
                return cf_OK;
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                                 + "Error source: " + ex.Source + "\r\n"
                                 + "\r\n" + "Error StackTrace: " + ex.StackTrace + "\r\n"
                                 + "\r\n" + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);
                return cf_ERROR;
            }

        } // end function


        //---------------------------------------------------------------------------
        // Procedure 	: 	fSelMicroState
        // Description 	: 	FSM micro selection state
        //---------------------------------------------------------------------------
        byte fSelMicroState()
        {
            try
            {
                // vfCPUSelect goes to the handle by ref, followed by a 100 ms settle time; the
                // enable call repeats on each step of that wait. This state fails only through an
                // exception, which returns cf_ERROR and leads to abort.
                vfCOMHandle.sRtsIOEnable(ref vfCPUSelect);

                // Wait cfWAITSTATEOPENCOM
                int lvWaitTime = cfWAITSTATEOPENCOM;
                if (!WaitTimer(ref lvWaitTime)) return cf_WAIT;

                vfFSMProgressHandle.ProgressStr = "Selected Micro  --> OK";
                vfFSMProgressHandle.Verbose = false;
                vfFSMProgressHandle.ProgressBar = 0x0352;

                return cf_OK;
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                                 + "Error source: " + ex.Source + "\r\n"
                                 + "\r\n" + "Error StackTrace: " + ex.StackTrace + "\r\n"
                                 + "\r\n" + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);
                return cf_ERROR;
            }

        } // end function


        //---------------------------------------------------------------------------
        // Procedure 	: 	fMicroBootModeState
        // Description 	: 	FSM boot mode state
        //---------------------------------------------------------------------------
        byte fMicroBootModeState()
        {
            try
            {
                // Takes its reply timeout from cfWAITSTATEREAD and checks only the first data
                // byte, buffer[4]. Any complete RL reply with another value is an error.
                string lvCmd = cfFSM_DEVICEBOOTCMD;
                int lvWaitTime = cfWAITSTATEREAD;
                byte lvResult = fReceiveData(ref lvCmd, ref lvWaitTime);
                if (lvResult == cf_OK)
                {
                    ushort lvRespInt = vfRxBuffer.buffer[4];
                    if (lvRespInt == 0xFF)
                    {
                        vfFSMProgressHandle.ProgressStr = "Boot Mode --> OK";
                        vfFSMProgressHandle.Verbose = true;
                        vfFSMProgressHandle.ProgressBar = 0x238C;
                        return cf_OK;
                    }
                    else
                    {
                        vfFSMErrorHandle = "Data is not 0xFF - Reset Device Error";
                        return cf_ERROR;
                    }
                }
                else if (lvResult == cf_ERROR)
                {
                    return cf_ERROR;
                }
                else
                {
                    return cf_WAIT;
                }
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                                 + "Error source: " + ex.Source + "\r\n"
                                 + "\r\n" + "Error StackTrace: " + ex.StackTrace + "\r\n"
                                 + "\r\n" + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);
                return cf_WAIT;
            }

        } // end function


        //---------------------------------------------------------------------------
        // Procedure 	: 	fMicroResetSwAfterProgrState
        // Description 	: 	FSM micro state reset sw after programming
        //---------------------------------------------------------------------------
        byte fMicroResetSwAfterProgrState()
        {
            try
            {
                // Reads the reply to the RD sent on entry to cfFSM_RESETSWAFTERPROGRAMMING. Data
                // byte 0x00 is success. 0xFF counts as success only while vfBootIdentify is set,
                // which holds in identify runs and after a transfer. Any other value is a reset
                // error.
                string lvCmd = cfFSM_DEVICERESETCMD;
                int lvWaitTime = cfWAITSTATEREADHEAD;
                byte lvResult = fReceiveData(ref lvCmd, ref lvWaitTime);
                if (lvResult == cf_OK)
                {
                    int lvRespInt = vfRxBuffer.buffer[4];

                    if (lvRespInt == 0x00)
                    {
                        vfFSMProgressHandle.ProgressStr = "Reset Software    --> OK";
                        vfFSMProgressHandle.Verbose = false;
                        vfFSMProgressHandle.ProgressBar = 0x238C;
                        return cf_OK;
                    }
                    else
                    {
                        if (lvRespInt == 0xff)
                        {
                            if (vfBootIdentify)
                            {
                                vfFSMProgressHandle.ProgressStr = "Reset Software    --> OK";
                                vfFSMProgressHandle.Verbose = false;
                                vfFSMProgressHandle.ProgressBar = 0x238C;
                                return cf_OK;
                            }
                            else
                            {
                                vfFSMErrorHandle = "Data is not 0 - Reset Device Error";
                                return cf_ERROR;
                            }

                        }
                        else
                        {

                            vfFSMErrorHandle = "Data is not 0 - Reset Device Error";
                            return cf_ERROR;

                        }
                    }
                }
                else if (lvResult == cf_ERROR)
                {
                    return cf_ERROR;
                }
                else
                {
                    return cf_WAIT;
                }
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                                 + "Error source: " + ex.Source + "\r\n"
                                 + "\r\n" + "Error StackTrace: " + ex.StackTrace + "\r\n"
                                 + "\r\n" + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);
                return cf_WAIT;
            }

        } // end function


        //---------------------------------------------------------------------------
        // Procedure 	: 	fCloseSerialState
        // Description 	: 	FSM close serial port state
        //---------------------------------------------------------------------------
        byte fCloseSerialState()
        {
            try
            {
                // The close is issued on each step of the 200 ms wait. After the wait, the bar
                // goes to cfBAR_ENDPROGR + 300, that is 9300.
                if (FlashVar.LogDettagliato)
                {
                    Log("fCloseSerialState " + vfComPort + " *********");
                }
                    sUserloaderCloseSerial();


                // Wait cfWAITSTATECLOSESERIAL
                int lvWaitTime = cfWAITSTATECLOSESERIAL;
                if (!WaitTimer(ref lvWaitTime)) return cf_WAIT;


                Log("fCloseSerialState " + vfComPort + " ok");
                vfFSMProgressHandle.ProgressStr = "Close serial port --> OK";
                vfFSMProgressHandle.ProgressBar = cfBAR_ENDPROGR + 300;
                vfFSMProgressHandle.Verbose = false;
                return cf_OK;
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                                 + "Error source: " + ex.Source + "\r\n"
                                 + "\r\n" + "Error StackTrace: " + ex.StackTrace + "\r\n"
                                 + "\r\n" + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);
                return cf_ERROR;
            }

        } // end function


        //---------------------------------------------------------------------------
        // Procedure 	: 	fMicroResetHwAfterProgrState
        // Description 	: 	FSM micro state reset hw after programming
        //---------------------------------------------------------------------------
        byte fMicroResetHwAfterProgrState()
        {
            // Drives both reset masks true with fMDMask false and waits 200 ms. Together with
            // fMicroSingleChipModeState it restarts the chips after the port is closed. RENRORIX
            // callers are refused.
            try
            {
                if (FlashProgramCaller == EnumProgramCaller.RENRORIX)
                {
                    vfFSMErrorHandle = " Permission denied: RENRORIX is not authorized to set up FTDI pins";
                    return cf_ERROR;
                }

                // FTDI GPIO
                byte lvBusCtrl = 0x00;
                // Unlike the entry reset in fMicroResetState, which adds fMDMask(true), this byte
                // asks for the mode mask false while both resets are true.
                lvBusCtrl = (byte)(lvBusCtrl
                                   | vfCOMHandle.fReset_1_Mask(true));
                lvBusCtrl = (byte)(lvBusCtrl
                                   | vfCOMHandle.fReset_2_Mask(true));
                lvBusCtrl = (byte)(lvBusCtrl
                                   | vfCOMHandle.fMDMask(false));
                lvBusCtrl = (byte)(lvBusCtrl
                                   | vfCOMHandle.fPC7Mask(false));
                // actuate reset
                if (!vfCOMHandle.sFTDICBusCtrl(lvBusCtrl, "fMicroResetHwAfterProgrState"))
                {
                    vfFSMErrorHandle = vfCOMHandle.vfCOMErrorHandle;
                    return cf_ERROR;
                }

                // Wait cfWAITSTATEINRESET
                int lvWaitTime = cfWAITSTATEINRESET;
                if (!WaitTimer(ref lvWaitTime)) { return cf_WAIT; }

                vfFSMProgressHandle.ProgressStr = "Reset Hardware    --> OK";
                vfFSMProgressHandle.Verbose = false;
                vfFSMProgressHandle.ProgressBar = 9500;
                return cf_OK;
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                                 + "Error source: " + ex.Source + "\r\n"
                                 + "\r\n" + "Error StackTrace: " + ex.StackTrace + "\r\n"
                                 + "\r\n" + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);
                return cf_WAIT;
            }

        } // end function


        //---------------------------------------------------------------------------
        // Procedure 	: 	fMicroSingleChipModeState
        // Description 	: 	FSM micro single chip mode state
        //---------------------------------------------------------------------------
        byte fMicroSingleChipModeState()
        {
            try
            {
                // Requests all four masks false, writes that byte on each step, and after 200 ms
                // reports the main program as active with the bar at 9700.
                if (FlashProgramCaller == EnumProgramCaller.RENRORIX)
                {
                    vfFSMErrorHandle = " Permission denied: RENRORIX is not authorized to set up FTDI pins";
                    return cf_ERROR;
                }

                // FTDI GPIO
                byte lvBusCtrl = 0x00;
                lvBusCtrl = (byte)(lvBusCtrl
                                   | vfCOMHandle.fReset_1_Mask(false));
                lvBusCtrl = (byte)(lvBusCtrl
                                   | vfCOMHandle.fReset_2_Mask(false));
                lvBusCtrl = (byte)(lvBusCtrl
                                   | vfCOMHandle.fMDMask(false));
                lvBusCtrl = (byte)(lvBusCtrl
                                   | vfCOMHandle.fPC7Mask(false));
                // actuate reset
                if (!vfCOMHandle.sFTDICBusCtrl(lvBusCtrl,"fMicroSingleChipModeState"))
                {
                    vfFSMErrorHandle = vfCOMHandle.vfCOMErrorHandle;
                    return cf_ERROR;
                }

                // Wait cfWAITSTATEINRESET
                int lvWaitTime = cfWAITSTATEINRESET;
                if (!WaitTimer(ref lvWaitTime)) { return cf_WAIT; }

                vfFSMProgressHandle.ProgressStr = "MCU Main Prg act. --> OK";
                vfFSMProgressHandle.Verbose = false;
                vfFSMProgressHandle.ProgressBar = 9700;
                return cf_OK;
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                                 + "Error source: " + ex.Source + "\r\n"
                                 + "\r\n" + "Error StackTrace: " + ex.StackTrace + "\r\n"
                                 + "\r\n" + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);
                return cf_WAIT;
            }

        } // end function


        //---------------------------------------------------------------------------
        // Procedure 	: 	fWaitRestartState
        // Description 	: 	FSM wait restart state
        //---------------------------------------------------------------------------
        byte fWaitRestartState()
        {
            try
            {
                // A pure delay: no I/O, only the 200 ms counted from the transition into
                // cfFSM_WAITRESTART.
                int lvWaitTime = cfWAITSTATERESTART;
                if (!WaitTimer(ref lvWaitTime)) return cf_WAIT;

                vfFSMProgressHandle.ProgressStr = "\r\n" + "--> System restart..." + "\r\n";
                vfFSMProgressHandle.ProgressBar = 10000;
                vfFSMProgressHandle.Verbose = false;
                return cf_OK;
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                                 + "Error source: " + ex.Source + "\r\n"
                                 + "\r\n" + "Error StackTrace: " + ex.StackTrace + "\r\n"
                                 + "\r\n" + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);
                return cf_WAIT;
            }

        } // end function


        //---------------------------------------------------------------------------
        // Procedure 	: 	fLoaderVersionState
        // Description 	: 	FSM loader version state
        //---------------------------------------------------------------------------
        byte fLoaderVersionState()
        {
            try
            {
                // Copies the data part of the VL reply into a string. A packet of Length bytes has
                // two length, two command and two checksum bytes, so the text is Length - 6
                // characters starting at buffer[4]. For example, Length 14 gives 8 characters from
                // buffer[4] to buffer[11], each byte taken directly as one char.
                string lvCmd = cfFSM_LOADERVERSIONCMD;
                int lvWaitTime = cfWAITSTATEREADHEAD;
                byte lvResult = fReceiveData(ref lvCmd, ref lvWaitTime);
                if (lvResult == cf_OK)
                {
                    vfLoaderVersion = new char[(vfUserBootResp.Length - 7) + 1];
                    int lvIndex = 4;
                    for (int i = 0; i <= vfUserBootResp.Length - 7; i++)
                    {
                        vfLoaderVersion[i] = System.Convert.ToChar(vfRxBuffer.buffer[lvIndex]);
                        lvIndex = lvIndex + 1;
                    }
                    // Stored under (int)micro, so the second pass of an identify run does not
                    // overwrite the first micro's text.
                    vfLoaderVersionRead[(int)micro] = new string(vfLoaderVersion);
                    vfFSMProgressHandle.ProgressStr = "\r\nBootloader installed: " + vfLoaderVersionRead[(int)micro];
                    vfFSMProgressHandle.Verbose = true;
                    vfFSMProgressHandle.ProgressBar = 0x01F4;
                    return cf_OK;
                }
                else if (lvResult == cf_IDENTIFY)
                {
                    // Only the VL timeout during an identify run produces this, and the caller
                    // then closes the port without reading the firmware version.
                    return cf_IDENTIFY;
                }
                else if (lvResult == cf_ERROR)
                {
                    return cf_ERROR;
                }
                else
                {
                    return cf_WAIT;
                }
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                    + "Error source: " + ex.Source + "\r\n" + "\r\n"
                    + "Error StackTrace: " + ex.StackTrace + "\r\n" + "\r\n"
                    + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);
                return cf_ERROR;
            }

        } // end function

        //---------------------------------------------------------------------------
        // Procedure 	: 	fFirmwareVersionState
        // Description 	: 	FSM firmware version state
        //---------------------------------------------------------------------------
        byte fFirmwareVersionState()
        {
            try

            {
                // Copies the VF reply the same way as fLoaderVersionState, Length - 6 characters
                // from buffer[4], and stores it under (int)micro. On success the bar is set to
                // cfBAR_STARTPROGR, the base that block requests add to.
                string lvCmd = cfFSM_FIRMWAREVERSIONCMD;
                int lvWaitTime = cfWAITSTATEREADHEAD;
                byte lvResult = fReceiveData(ref lvCmd, ref lvWaitTime);
                if (lvResult == cf_OK)
                {
                    vfFirmwareVersion = new char[(vfUserBootResp.Length - 7) + 1];
                    int lvIndex = 4;
                    for (int i = 0; i <= vfUserBootResp.Length - 7; i++)
                    {
                        vfFirmwareVersion[i] = System.Convert.ToChar(vfRxBuffer.buffer[lvIndex]);
                        lvIndex = lvIndex + 1;
                    }
                    vfFirmwareVersionRead[(int)micro] = new string(vfFirmwareVersion);

                    // When FSM_status_prev equals cfFSM_PROGRAMMING, the text is judged. An empty
                    // string, a string shorter than 8 characters, or one whose first 8 characters
                    // uppercase to NO VALID is shown as EMPTY; any other text is printed as the
                    // version. Otherwise the text is printed as installed firmware.
                    if (FSM_status_prev == cfFSM_PROGRAMMING)
                    {


                        if ((vfFirmwareVersionRead[(int)micro] == ""))
                        {
                            vfFSMProgressHandle.ProgressStr = "Firmware version: EMPTY\r\n";

                        }
                        else if (vfFirmwareVersionRead[(int)micro].Length >= 8)
                        {
                            {
                                if (Strings.Mid(Strings.UCase(vfFirmwareVersionRead[(int)micro]),
                                                 1, 8) == "NO VALID")
                                {


                                    vfFSMProgressHandle.ProgressStr = "Firmware version: EMPTY\r\n";
                                }

                                else
                                {
                                    vfFSMProgressHandle.ProgressStr = "Firmware version: "
                                        + vfFirmwareVersionRead[(int)micro] + "\r\n";
                                }
                            }
                        }else 
                        { 
                            vfFSMProgressHandle.ProgressStr = "Firmware version: EMPTY\r\n";
                        }
                    }
                    else
                    {
                        vfFSMProgressHandle.ProgressStr = "Firmware installed:   "
                            + vfFirmwareVersionRead[(int)micro] + "\r\n";
                    }

                    
                    vfFSMProgressHandle.Verbose = true;
                    vfFSMProgressHandle.ProgressBar = cfBAR_STARTPROGR;
                    return cf_OK;
                }
                else if (lvResult == cf_ERROR)
                {
                    return cf_ERROR;
                }
                else
                {
                    return cf_WAIT;
                }
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                    + "Error source: " + ex.Source + "\r\n" + "\r\n"
                    + "Error StackTrace: " + ex.StackTrace + "\r\n" + "\r\n"
                    + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);
                return cf_ERROR;
            }

        } // end function


        //---------------------------------------------------------------------------
        // Procedure 	: 	fWaitProgrammingState
        // Description 	: 	FSM waitprogramming state
        //---------------------------------------------------------------------------
        ushort fWaitProgrammingState()
        {
            try
            {

                // Maps the sub-machine's state after one step to a main-machine result. cfPRG_INIT
                // is read as a failure because the cfPRG_INIT case itself moves on to
                // cfPRG_REQHEADDATAPROGRAM before returning. Once cfPRG_END is reached it stays
                // there until sPrg_InitVar resets it for the next run.
                ushort lvProgrammingState = fProgrammingFSM();
                if (lvProgrammingState == cfPRG_INIT)
                {
                    return cf_ERROR;
                }
                else if (lvProgrammingState == cfPRG_END)
                {
                    return cf_OK;
                }
                else
                {
                    return cf_WAIT;
                }
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                                 + "Error source: " + ex.Source + "\r\n"
                                 + "\r\n" + "Error StackTrace: " + ex.StackTrace + "\r\n"
                                 + "\r\n" + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);
                return cf_ERROR;
            }

        } // end function

        //---------------------------------------------------------------------------
        // Procedure 	: 	sWriteAbort
        // Description 	: 	Procedure Abort of Writing 
        //---------------------------------------------------------------------------
        public void sWriteAbort()
        {
            // local variables
            byte lvInqCmd;
            string lvCmd;
            int lvWaitTime;

            try
            {
                // Entry point from outside the polling loop. With the port open, it forces
                // vfActualState to cfFSM_ABORT, which restarts the timer, clears the input and
                // sends BA. It then loops on the calling thread until fReceiveData stops returning
                // cf_WAIT, which happens at the latest once 10000 ms have passed since that
                // transition. With the port closed it returns at once.
                if (vfCOMHandle.fIsOpenPort())
                {
                    lvInqCmd = (byte)cfFSM_ABORT;
                    sTransitionFSM(ref lvInqCmd);
                    vfCOMHandle.ResetInbuff();
                    lvCmd = cfFSM_ABORTPROGRAMMINGCMD;
                    sSendCommand(ref lvCmd);
                }
                else
                {
                    return;
                }
                lvCmd = cfFSM_ABORTPROGRAMMINGCMD;
                lvWaitTime = cfWAITSTATEREADHEAD;
                while (fReceiveData(ref lvCmd, ref lvWaitTime) == cf_WAIT)
                {
                    // Contempla Ritardo di risposta in condizioni critiche potrebbero volerci sino a 10s
                    // ad esempio su chiusura foglio di lavoro
                }
                if (vfFSMErrorHandle == "Serial - Checksum Error")  // Caso base la seriale viene chiusa e
                {                                                   // non risponde.. dà quindi errore di checksum.
                    vfFSMErrorHandle = "Programming abort - Timeout Error";
                }
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                                 + "Error source: " + ex.Source + "\r\n"
                                 + "\r\n" + "Error StackTrace: " + ex.StackTrace + "\r\n"
                                 + "\r\n" + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);
                return;
            }


        } // end procedure

        //---------------------------------------------------------------------------
        // Procedure 	: 	fReceiveData
        // Description 	: 	receive data
        //---------------------------------------------------------------------------
        byte fReceiveData(ref string aResp, ref int aDelay)
        {
            // Non-blocking reader for one reply packet. While the stopwatch is within aDelay, it
            // reads what the port has and feeds the bytes one by one to a parser whose position is
            // vfRxBuffer.index; it returns cf_WAIT while no complete packet has arrived. Once
            // aDelay has passed, it reports a timeout without reading. The timeout counts from the
            // last StartTimer, not from this call.
            try
            {
                if (!(WaitTimer(ref aDelay)))
                {
                    // A negative count from the handle is treated as a port failure. Zero bytes
                    // simply means there is nothing new yet.
                    int lvBytesRead = vfCOMHandle.fSerialRead();
                    if ((lvBytesRead < 0))
                    {
                        vfFSMErrorHandle = "Serial - General Error";
                        return cf_ERROR;
                    }

                    else if ((lvBytesRead > 0))
                    {
                        uint lvBytesIndex = 0;
                        while (lvBytesIndex < lvBytesRead)
                        {
                            // The packet has bytes 0-1 as the total length, low byte first, bytes
                            // 2-3 as the command letters, then the data, and finally two checksum
                            // bytes, low byte first. Length counts every byte, including the
                            // header and checksum.
                            if (vfRxBuffer.index == 0)  // LSB Lenght
                            {
                                vfRxBuffer.buffer[vfRxBuffer.index] =
                                    vfCOMHandle.afByteSerialBuffer[(int)lvBytesIndex];
                                vfRxBuffer.index = 1;
                                vfUserBootResp.CheckSum = 0;
                            }
                            else if (vfRxBuffer.index == 1) // MSB l
                            {
                                vfRxBuffer.buffer[vfRxBuffer.index] =
                                    vfCOMHandle.afByteSerialBuffer[(int)lvBytesIndex];
                                vfRxBuffer.index = 2;

                                // Once byte 1 has arrived the length is known; for example, bytes
                                // 0x0E, 0x00 give 14. The data then occupies indices 4 to 11, and
                                // the checksum occupies indices 12 and 13.
                                vfUserBootResp.Length = System.Convert.ToUInt16(((256 * vfRxBuffer.buffer[1]) + vfRxBuffer.buffer[0]));
                            }
                            else if (vfRxBuffer.index == 2)  // Cmd[0]
                            {
                                // Cmd is a fresh two-char array for every packet, created when its
                                // first command byte arrives.
                                vfUserBootResp.Cmd = new char[2];
                                vfRxBuffer.buffer[vfRxBuffer.index] =
                                    vfCOMHandle.afByteSerialBuffer[(int)lvBytesIndex];
                                vfUserBootResp.Cmd[0] = System.Convert.ToChar(vfRxBuffer.buffer[vfRxBuffer.index]);
                                vfRxBuffer.index = 3;
                            }
                            else if (vfRxBuffer.index == 3)  // Cmd[1]
                            {
                                vfRxBuffer.buffer[vfRxBuffer.index] =
                                    vfCOMHandle.afByteSerialBuffer[(int)lvBytesIndex];
                                // The pair must match the expected reply or be WE, the error
                                // packet. Any other pair ends the read at once with an error.
                                vfUserBootResp.Cmd[1] = System.Convert.ToChar(vfRxBuffer.buffer[vfRxBuffer.index]);

                                // Check Command
                                if (vfUserBootResp.Cmd[0] == aResp[0]
                                   & vfUserBootResp.Cmd[1] == aResp[1]
                                    | vfUserBootResp.Cmd[0] == cfFSM_ERRORCMD[0]
                                   & vfUserBootResp.Cmd[1] == cfFSM_ERRORCMD[1])
                                {
                                    vfRxBuffer.index = 4;
                                }
                                else
                                {
                                    vfFSMErrorHandle = "Serial - Command Unknown Error";
                                    return cf_ERROR;
                                }
                            }
                            else if (vfRxBuffer.index < (vfUserBootResp.Length - 2))
                            {
                                // Data bytes are stored until index reaches Length - 2. A 6-byte
                                // packet has no data, and index 4 goes straight to the checksum
                                // branches.
                                vfRxBuffer.buffer[vfRxBuffer.index] =
                                    vfCOMHandle.afByteSerialBuffer[(int)lvBytesIndex];
                                vfRxBuffer.index = vfRxBuffer.index + 1;
                            }
                            else if (vfRxBuffer.index < (vfUserBootResp.Length - 1))  // CheckSum LSB
                            {
                                vfRxBuffer.buffer[vfRxBuffer.index] =
                                    vfCOMHandle.afByteSerialBuffer[(int)lvBytesIndex];
                                vfUserBootResp.CheckSum = vfRxBuffer.buffer[vfRxBuffer.index];   // CheckSum   
                                vfRxBuffer.index = vfRxBuffer.index + 1;
                            }
                            else // CheckSum MSB
                            {
                                vfRxBuffer.buffer[vfRxBuffer.index] =
                                    vfCOMHandle.afByteSerialBuffer[(int)lvBytesIndex];
                                // The received checksum is the low byte plus 256 times the high
                                // byte. It is compared with the same table checksum the sender
                                // uses, computed over every byte before it, that is Length - 2
                                // bytes.
                                vfUserBootResp.CheckSum = (ushort)(vfUserBootResp.CheckSum
                                                                    + System.Convert.ToUInt16(
                                                                        (256 * vfRxBuffer.buffer[vfRxBuffer.index])));   // CheckSum  

                                // CheckSumCalc
                                int lvCheckSumSize = vfUserBootResp.Length - 2;
                                // A valid WE packet is read by its first data byte. A code of 0
                                // returns cf_END, which the transfer treats as its normal end.
                                // cfERR_FWINMEM returns cf_FWINMEM, and any other code is turned
                                // into text by sErrorMsg.
                                if (vfUserBootResp.CheckSum ==
                                    fCheckSumCalc(ref vfRxBuffer.buffer, ref lvCheckSumSize))
                                {
                                    // Error detect : postive feedback
                                    if (vfUserBootResp.Cmd[0] == cfFSM_ERRORCMD[0]
                                       & vfUserBootResp.Cmd[1] == cfFSM_ERRORCMD[1])
                                    {
                                        //  GET_ERROR_RESPONSE
                                        if (vfRxBuffer.buffer[4] == 0x00)
                                        {
                                            // Log text and the Rx counter change only while
                                            // VerboseEn is set.
                                            if (vfFSMProgressHandle.VerboseEn)
                                            {
                                                vfFSMProgressHandle.LogRxStr =
                                                    "Response: " + vfUserBootResp.Cmd[0] + vfUserBootResp.Cmd[1] +
                                                    " - " + vfRxCounter.ToString();
                                                vfFSMProgressHandle.LogRxTime = Environment.TickCount;
                                                vfRxCounter = vfRxCounter + 1;
                                            }

                                            return cf_END;
                                        }
                                        else if (vfRxBuffer.buffer[4] == cfERR_FWINMEM)

                                        {
                                            return cf_FWINMEM;
                                        }
                                        else   // Fw Errire : print of type of error
                                        {
                                            sErrorMsg(ref vfRxBuffer.buffer[4]);
                                            return cf_ERROR;
                                        }

                                    }
                                    else // command response feedback 
                                    {
                                        if (vfFSMProgressHandle.VerboseEn)
                                        {
                                            vfFSMProgressHandle.LogRxStr =
                                                "Response: " + vfUserBootResp.Cmd[0] + vfUserBootResp.Cmd[1] + " - " +
                                                vfRxCounter.ToString();
                                            vfFSMProgressHandle.LogRxTime = Environment.TickCount;
                                            vfRxCounter = vfRxCounter + 1;
                                        }

                                        // The read ends as soon as a packet completes. Any bytes
                                        // after its checksum in the same read are not parsed by
                                        // this call.
                                        return cf_OK;
                                    }

                                }
                                else  // error CheckSum
                                {
                                    vfFSMErrorHandle = "Serial - Checksum Error";
                                    return cf_ERROR;
                                }
                            }

                            lvBytesIndex = lvBytesIndex + 1;

                        }// End While loop forwaiting to read the headers

                        // No complete packet yet. The partial packet stays in vfRxBuffer, and the
                        // next call continues it.
                        return cf_WAIT;
                    }
                    else
                    {
                        return cf_WAIT;
                    }

                }
                else
                {
                    // Timeout path. An unanswered VL during an identify run returns cf_IDENTIFY
                    // and sets no error. An unanswered VL outside identify gets the boot-mode
                    // message, and any other command the generic timeout message; both return
                    // cf_ERROR.
                    if ((aResp == cfFSM_LOADERVERSIONCMD))
                    {
                        if ((vfBootIdentify))
                        {
                            return cf_IDENTIFY;
                        }
                        else
                        {
                            vfFSMErrorHandle = "User Boot Mode Error" + "\r\n"
                                + "Check if the bootloader is present or the main firmware is stopped";
                        }
                    }
                    else
                    {
                        vfFSMErrorHandle = "Serial - Timeout error";
                        if (vfFSMProgressHandle.VerboseEn)
                        {
                            vfFSMProgressHandle.LogRxStr =
                                "Ops.. Too fast.. " + aResp[0] + aResp[1] + " - " + vfRxCounter.ToString();
                            vfFSMProgressHandle.LogRxTime = Environment.TickCount;
                            vfRxCounter = vfRxCounter + 1;
                        }
                    }
                }
                return cf_ERROR;
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                                 + "Error source: " + ex.Source + "\r\n"
                                 + "\r\n" + "Error StackTrace: " + ex.StackTrace + "\r\n"
                                 + "\r\n" + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);
                return cf_ERROR;
            }

        } // end function

        //---------------------------------------------------------------------------
        // Procedure 	: 	sSendCommand
        // Description 	: 	send command
        //---------------------------------------------------------------------------
        void sSendCommand(ref string aInqCmdState)
        {
            try
            {
                // Builds a fixed six-byte request: length bytes 6 and 0, the two command letters,
                // then the checksum of those first four bytes. The switch only checks the command
                // against the five known ones; an unknown command is reported through MsgErr and
                // still sent.
                byte[] lvReq = new byte[6];
                byte[] lvPppTx = new byte[2];


                switch (aInqCmdState)
                {
                    case cfFSM_LOADERVERSIONCMD:
                        // No action
                        break;
                    case cfFSM_FIRMWAREVERSIONCMD:
                        // No action
                        break;
                    case cfFSM_DEVICERESETCMD:
                        // No action
                        break;
                    case cfFSM_DEVICEBOOTCMD:
                        // No action
                        break;
                    case cfFSM_ABORTPROGRAMMINGCMD:
                        // No action
                        break;
                    default:
                        Module1.MsgErr("Send command - Software error");
                        break;
                }

                // Make the packet
                // Lenght
                lvReq[0] = 6;
                lvReq[1] = 0;
                // Command
                lvReq[2] = System.Convert.ToByte(aInqCmdState[0]);
                lvReq[3] = System.Convert.ToByte(aInqCmdState[1]);
                // Checksum
                int lvCheckSumSize = 4;
                // BitConverter returns the checksum bytes in machine order, so on a little-endian
                // host the low byte goes to index 4, matching what fReceiveData expects.
                lvPppTx = System.BitConverter.GetBytes(fCheckSumCalc(ref lvReq, ref lvCheckSumSize));
                lvReq[4] = lvPppTx[0];
                lvReq[5] = lvPppTx[1];

                // Send Packet
                vfCOMHandle.sSerialWrite(ref lvReq);

                //'New Packet details
                if (vfFSMProgressHandle.VerboseEn)
                {
                    vfFSMProgressHandle.LogTxStr = "Request: " + aInqCmdState + " - " + vfTxCounter.ToString();
                    vfFSMProgressHandle.LogTxTime = Environment.TickCount;
                    vfTxCounter = vfTxCounter + 1;
                }
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                                 + "Error source: " + ex.Source + "\r\n"
                                 + "\r\n" + "Error StackTrace: " + ex.StackTrace + "\r\n"
                                 + "\r\n" + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);
            }

        } // end procedure


        //---------------------------------------------------------------------------
        // Procedure 	: 	fCheckBaudRate
        // Description 	: 	check baudrate input
        //---------------------------------------------------------------------------
        bool fCheckBaudRate()
        {
            try
            {
                // Only cfINQ_BR_1500000 (0x3A98, 15000) passes. Every other code, including the
                // other cfINQ_BR_ values, fails the init with a baud-rate message.
                ushort aNewBaudRateValue = vfCOMHandle.NewBaudRateValue;

                switch (aNewBaudRateValue)
                {
                    case cfINQ_BR_1500000:
                        return true;
                    default:
                        return false;
                }
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                                 + "Error source: " + ex.Source + "\r\n"
                                 + "\r\n" + "Error StackTrace: " + ex.StackTrace + "\r\n"
                                 + "\r\n" + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);
                return false;
            }
        } // end function

        //---------------------------------------------------------------------------
        // Procedure 	: 	sTransProgramFSM
        // Description 	: 	These procedure is used for state programming
        //---------------------------------------------------------------------------
        void sTransProgramFSM(ref ushort aInqCmd)
        {
            // Transition for the block-transfer sub-machine. Unlike sTransitionFSM, it sleeps only
            // cfWAITSTATETHREAD and only when VerboseEn is set, and it also clears the COM input
            // buffer. Callers send the next request only after this returns, so the timer restart
            // and input clear happen before the request leaves.
            try
            {
                // multitasking control
                if (vfFSMProgressHandle.VerboseEn) { System.Threading.Thread.Sleep(cfWAITSTATETHREAD); }

                vfProgrammingState = aInqCmd;
                StartTimer();

                vfRxBuffer.sReset();
                vfCOMHandle.ResetInbuff();
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                                 + "Error source: " + ex.Source + "\r\n"
                                 + "\r\n" + "Error StackTrace: " + ex.StackTrace + "\r\n"
                                 + "\r\n" + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);
            }

        } // end procedure

        //---------------------------------------------------------------------------
        // Procedure 	: 	fProgrammingFSM
        // Description 	: 	Flash programming
        //---------------------------------------------------------------------------
        ushort fProgrammingFSM()
        {
            try
            {
                // One step of a transfer driven by the target. The host sends WS, the target
                // answers BR with the offset and length of the block it wants, and the host sends
                // that slice in a BS packet; this repeats until a WE packet arrives. WE code 0 and
                // cfERR_FWINMEM both end at cfPRG_END, and any failure returns to cfPRG_INIT.
                ushort aInqCmd = vfProgrammingState;
                ushort lvNextState;
                string lvCmd;

                switch (aInqCmd)
                {
                    case cfPRG_INIT:
                        //*** Start of Programming ***
                        lvNextState = cfPRG_REQHEADDATAPROGRAM;
                        // The transition comes before the send, so the reply timeout and the
                        // cleared input both predate the WS request.
                        sTransProgramFSM(ref lvNextState);

                        // WS carries no address or length. The fields are zeroed only because
                        // sSendProgramData takes them for every command.
                        vfProgramData.StartDataAddr = 0x00;
                        vfProgramData.LengthData = 0x00;
                        vfWaitTime = cfWAITSTATEREADHEAD;
                        lvCmd = cfFSM_STARTPROGRAMMINGCMD;
                        sSendProgramData(ref lvCmd,
                                                         ref vfProgramData.StartDataAddr,
                                                         ref vfProgramData.LengthData);
                        break;
                    //------------
                    case cfPRG_REQHEADDATAPROGRAM:
                        //*** Data programming ***
                        //'***************************************************************
                        byte lvErrorInt = fPrg_ReqDataProgramState(ref vfWaitTime);
                        if (lvErrorInt == cf_OK)
                        {
                            // Any result other than 0x01 from fCheckTransferEnd goes back to
                            // cfPRG_INIT. fWaitProgrammingState reads that as a failure.
                            if (fCheckTransferEnd(ref vfProgramData.StartDataAddr,
                                                  ref vfProgramData.LengthData) == cf_OK)
                            {
                                vfWaitTime = cfWAITSTATEREADHEAD;

                                lvNextState = cfPRG_REQDATAPROGRAM;
                                sTransProgramFSM(ref lvNextState);
                                lvCmd = cfFSM_DATAPROGRAMMINGCMD;
                                sSendProgramData(ref lvCmd,
                                                ref vfProgramData.StartDataAddr,
                                                ref vfProgramData.LengthData);
                            }
                            else
                            {
                                lvNextState = cfPRG_INIT;
                                sTransProgramFSM(ref lvNextState);
                            }
                        }
                        else if (lvErrorInt == cf_ERROR)
                        {
                            lvNextState = cfPRG_INIT;
                            sTransProgramFSM(ref lvNextState);
                        }
                        else
                        {
                        }
                        break;

                    //Controllo sugli errori del firmware
                    //Gestione pagine cancellazione/scrittura
                    case cfPRG_REQDATAPROGRAM:
                        //*** Data programming ***
                        //'***************************************************************
                        lvErrorInt = fPrg_ReqDataProgramState(ref vfWaitTime);
                        // Each further BR reply asks for another block. It is validated, possibly
                        // shortened to the file end, and answered with a new BS packet while the
                        // sub-machine stays in this state.
                        if (lvErrorInt == cf_OK)
                        {
                            if (fCheckTransferEnd(ref vfProgramData.StartDataAddr,
                                                 ref vfProgramData.LengthData) == cf_OK)
                            {
                                vfWaitTime = cfWAITSTATEREADHEAD;
                                lvNextState = cfPRG_REQDATAPROGRAM;
                                sTransProgramFSM(ref lvNextState);
                                lvCmd = cfFSM_DATAPROGRAMMINGCMD;
                                sSendProgramData(ref lvCmd,
                                               ref vfProgramData.StartDataAddr,
                                               ref vfProgramData.LengthData);
                            }
                            else
                            {
                                lvNextState = cfPRG_INIT;
                                sTransProgramFSM(ref lvNextState);
                            }
                        }
                        else if (lvErrorInt == cf_FWINMEM)
                        {
                            // Firmware already in memory ends the transfer as a success. The
                            // message is shown in red and the bar is set to its transfer maximum.
                            lvNextState = cfPRG_END;
                            sTransProgramFSM(ref lvNextState);
                            vfWaitTime = cfWAITSTATEREADHEAD;
                            vfFSMProgressHandle.ColorTxt = Color.Red;
                            vfFSMProgressHandle.ProgressStr =
                                "\r\n" + "-----> Firmware is already installed <----- " + "\r\n";
                            vfFSMProgressHandle.ProgressBar = cfBAR_ENDPROGR;
                            vfFSMProgressHandle.Verbose = true;

                        }
                        else if (lvErrorInt == cf_END)
                        {
                            // A WE packet with code 0 is the normal end of the transfer.
                            lvNextState = cfPRG_END;
                            sTransProgramFSM(ref lvNextState);
                            vfWaitTime = cfWAITSTATEREADHEAD;
                            vfFSMProgressHandle.ProgressBar = cfBAR_ENDPROGR;
                            vfFSMProgressHandle.Verbose = true;

                        }
                        else if (lvErrorInt == cf_ERROR)
                        {
                            vfWaitTime = cfWAITSTATEREADHEAD;
                            lvNextState = cfPRG_INIT;
                            sTransProgramFSM(ref lvNextState);
                        }
                        else
                        {
                        }
                        break;

                    // Any sub-state without a case restarts at cfPRG_INIT with a programming
                    // error, which fWaitProgrammingState then reports as failure.
                    default:
                        lvNextState = cfPRG_INIT;
                        sTransProgramFSM(ref lvNextState);
                        vfFSMErrorHandle = "User boot area programming - Programming error";
                        break;
                }
                return vfProgrammingState;

            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                                 + "Error source: " + ex.Source + "\r\n"
                                 + "\r\n" + "Error StackTrace: " + ex.StackTrace + "\r\n"
                                 + "\r\n" + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);
                return vfProgrammingState;
            }
        } // end procedure

        //*** Request Data to Programming ***
        //---------------------------------------------------------------------------
        // Procedure 	: 	fPrg_ReqDataProgramState
        // Description 	: 	Request data to Programming
        //---------------------------------------------------------------------------
        byte fPrg_ReqDataProgramState(ref int aWaitTime)
        {
            try
            {
                // Waits for a BR reply within aWaitTime of the last transition. It reads two
                // 32-bit values through BitConverter in machine byte order: the start offset from
                // packet bytes 4-7 and the length from bytes 8-11. It then adds one progress step,
                // clamped so that 8960 + 80 = 9040 becomes 9000.
                string lvCmd = cfFSM_RESPPROGRAMMINGCMD;
                byte lvResult = fReceiveData(ref lvCmd, ref aWaitTime);
                if (lvResult == cf_OK)
                {
                    vfProgramData.StartDataAddr = System.BitConverter.ToUInt32(vfRxBuffer.buffer, 4);
                    vfProgramData.LengthData = System.BitConverter.ToUInt32(vfRxBuffer.buffer, 8);
                    vfFSMProgressHandle.ProgressBar = vfFSMProgressHandle.ProgressBar + vfProgressValue;
                    if (vfFSMProgressHandle.ProgressBar > cfBAR_ENDPROGR)
                    {
                        vfFSMProgressHandle.ProgressBar = cfBAR_ENDPROGR;
                    }
                    return cf_OK;
                }
                else if (lvResult == cf_FWINMEM)
                {
                    return cf_FWINMEM;
                }
                else if (lvResult == cf_END)
                {
                    return cf_END;
                }
                else if (lvResult == cf_ERROR)
                {
                    return cf_ERROR;
                }
                else
                {
                    return cf_WAIT;
                }
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                                 + "Error source: " + ex.Source + "\r\n"
                                 + "\r\n" + "Error StackTrace: " + ex.StackTrace + "\r\n"
                                 + "\r\n" + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);
                return cf_ERROR;
            }

        } // end function

        //---------------------------------------------------------------------------
        // Procedure 	: 	sSendProgramData
        // Description 	: 	programming send data
        //---------------------------------------------------------------------------
        void sSendProgramData(ref string aPrgCmdState, ref uint aStartAddress, ref uint aLengthData)
        {
            try
            {
                // Builds and writes one programming request. WS is a bare six-byte packet built
                // like those of sSendCommand. BS carries aLengthData bytes of the loaded file,
                // starting at offset aStartAddress. Unknown commands are only reported, and the
                // ref parameters are not changed here.
                int lvCheckSumSize;

                switch (aPrgCmdState)
                {
                    case cfFSM_STARTPROGRAMMINGCMD:

                        byte[] lvReq = new byte[6];
                        byte[] lvPppTx = new byte[2];

                        // Make the packet
                        // Lenght
                        lvReq[0] = 6;
                        lvReq[1] = 0;
                        // Command
                        lvReq[2] = System.Convert.ToByte(aPrgCmdState[0]);
                        lvReq[3] = System.Convert.ToByte(aPrgCmdState[1]);
                        // Checksum
                        lvCheckSumSize = 4;
                        lvPppTx = System.BitConverter.GetBytes(fCheckSumCalc(ref lvReq, ref lvCheckSumSize));
                        lvReq[4] = lvPppTx[0];
                        lvReq[5] = lvPppTx[1];

                        // Send Packet
                        vfCOMHandle.sSerialWrite(ref lvReq);

                        // Debug report
                        if (vfFSMProgressHandle.VerboseEn)
                        {
                            vfFSMProgressHandle.LogTxStr =
                                "Request: " + aPrgCmdState + " - " + vfTxCounter.ToString();
                            vfFSMProgressHandle.LogTxTime = Environment.TickCount;
                            vfTxCounter = vfTxCounter + 1;
                        }

                        break;
                        // ----------------------------------
                    case cfFSM_DATAPROGRAMMINGCMD:


                        lvPppTx = new byte[4];

                        // The packet size is the block length plus six bytes of framing, taking
                        // only the low 16 bits of the length. For example, 2048 bytes gives a
                        // 2054-byte packet whose length field is 0x06, 0x08, with the payload at
                        // indices 4 to 2051 and the checksum at 2052 and 2053.
                        uint lvLengthPacket = (aLengthData & 0xFFFF);  // trim of LSB of length data
                        lvLengthPacket = lvLengthPacket + 6;  // packet dimension

                        lvReq = new byte[lvLengthPacket - 1 + 1];



                        // Make the packet
                        // Lenght
                        lvPppTx = System.BitConverter.GetBytes(lvLengthPacket);
                        lvReq[0] = lvPppTx[0];
                        lvReq[1] = lvPppTx[1];
                        // Command
                        lvReq[2] = System.Convert.ToByte(aPrgCmdState[0]);
                        lvReq[3] = System.Convert.ToByte(aPrgCmdState[1]); ;

                        // Data 
                        int lvIndexScan;
                        int lvPayloadIndex;
                        int lvIndexLoop;
                        lvPayloadIndex = 4;
                        // Copies the requested slice of vfM5FHandle.vfFileData into the payload.
                        // fCheckTransferEnd has already shortened the length, so the slice stops
                        // at the file length.
                        for (lvIndexLoop = 0; lvIndexLoop <= (long)aLengthData - 1; lvIndexLoop++)
                        {
                            lvIndexScan = (int)(aStartAddress + lvIndexLoop);
                            lvReq[lvPayloadIndex] = vfM5FHandle.vfFileData[lvIndexScan];
                            lvPayloadIndex = lvPayloadIndex + 1;
                        }


                        // Checksum
                        lvPppTx = new byte[2];
                        // The checksum covers every byte before it, Length - 2 of them, the same
                        // span fReceiveData checks on replies.
                        lvCheckSumSize = lvReq.Length - 2;
                        lvPppTx = System.BitConverter.GetBytes(fCheckSumCalc(ref lvReq, ref lvCheckSumSize));
                        lvReq[lvPayloadIndex] = lvPppTx[0];
                        lvReq[lvPayloadIndex + 1] = lvPppTx[1];

                        // Send Packet
                        vfCOMHandle.sSerialWrite(ref lvReq);

                        // Debug report
                        if (vfFSMProgressHandle.VerboseEn)
                        {
                            vfFSMProgressHandle.LogTxStr =
                                "Request: " + aPrgCmdState + " - " + vfTxCounter.ToString();
                            vfFSMProgressHandle.LogTxTime = Environment.TickCount;
                            vfTxCounter = vfTxCounter + 1;
                        }

                        break;
                    default:
                        Module1.MsgErr("Programming send command - Software error");
                        break;
                }
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                                 + "Error source: " + ex.Source + "\r\n"
                                 + "\r\n" + "Error StackTrace: " + ex.StackTrace + "\r\n"
                                 + "\r\n" + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);
            }

        } // end procedure

        //---------------------------------------------------------------------------
        // Procedure 	: 	fCheckTransferEnd
        // Description 	: 	check consistence of the requested block and end of transfer
        //---------------------------------------------------------------------------
        byte fCheckTransferEnd(ref uint aStartAddress, ref uint aLengthData)
        {
            // Validates a BR request before any data is sent. An offset or a length above
            // cfALLOCMEMORYSIZE is rejected with a message, which fProgrammingFSM turns into a
            // return to cfPRG_INIT. The limit is checked on each value separately, not on their
            // sum.
            try
            {
                // Check consistence of Start and Data length
                if (aStartAddress > cfALLOCMEMORYSIZE)
                {
                    vfFSMErrorHandle = "Address is bigger then cfALLOCMEMORYSIZE - Programming error";
                    return cf_ERROR;
                }

                if (aLengthData > cfALLOCMEMORYSIZE)
                {
                    vfFSMErrorHandle = "Data len is bigger then cfALLOCMEMORYSIZE - Programming error";
                    return cf_ERROR;
                }

                // A block ending past vfFileLength has aLengthData cut to the bytes that remain,
                // written back through ref, and returns 0x01 so the trimmed block is sent. Example:
                // file 5000, offset 4096, length 2048 gives 6144 > 5000, so the length becomes 904.
                if (vfM5FHandle.vfFileLength < (aStartAddress + aLengthData))
                {
                    aLengthData = (uint)((vfM5FHandle.vfFileLength) - aStartAddress);

                    return cf_OK;
                }
                else
                {

                    return cf_OK;
                }
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                                 + "Error source: " + ex.Source + "\r\n"
                                 + "\r\n" + "Error StackTrace: " + ex.StackTrace + "\r\n"
                                 + "\r\n" + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);
                return cf_ERROR;
            }

        } // end function

        //// Command to execute

        //---------------------------------------------------------------------------
        // Procedure 	: 	MicroResetSw
        // Description 	: 	forced reset microprocessor with the goal of 
        //                  preventing the cut off of the power supply
        //---------------------------------------------------------------------------
        public byte MicroResetSw()
        {
            try

            {
                // Sends RD directly and makes a single fReceiveData call with the 10000 ms limit,
                // without restarting the timer and without looping. The outcome rests on that one
                // call, and any result other than cf_OK changes nothing. A data byte of 0 reports
                // success, while 0xFF or any other value sets the reset error. It returns 0 in
                // every case.
                string lvCmd = cfFSM_DEVICERESETCMD;
                sSendCommand(ref lvCmd);

                lvCmd = cfFSM_DEVICERESETCMD;
                int lvWaitTime = cfWAITSTATEREAD;
                if (fReceiveData(ref lvCmd, ref lvWaitTime) == cf_OK)
                {
                    int lvRespInt = vfRxBuffer.buffer[4];
                    if (lvRespInt == 0x00)
                    {
                        vfFSMProgressHandle.ProgressStr = "Reset Software    --> OK";
                        vfFSMProgressHandle.Verbose = false;
                    }
                    else if (lvRespInt == 0xff)
                    {
                        vfFSMErrorHandle = "Data is not 0 - Reset Device Error";
                    }
                    else
                    {
                        vfFSMErrorHandle = "Data is not 0 - Reset Device Error";
                    }
                }

            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                                 + "Error source: " + ex.Source + "\r\n"
                                 + "\r\n" + "Error StackTrace: " + ex.StackTrace + "\r\n"
                                 + "\r\n" + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);
            }
            return 0;
        }  // end function


        //---------------------------------------------------------------------------
        // Procedure 	: 	sErrorMsg
        // Description 	: 	Error routine
        //---------------------------------------------------------------------------
        void sErrorMsg(ref byte aInqErr)
        {
            try
            {
                // Turns the code from a WE packet into vfFSMErrorHandle text. Codes 0x01 to 0x0C
                // are the local processor's, multiples of 0x10 up to 0xC0 are the remote
                // processor's, and anything else gets the unknown-error text. cfERR_NOERR leaves
                // the text unchanged; coming from fReceiveData, codes 0 and cfERR_FWINMEM never
                // reach this method.
                ushort lvErr = aInqErr;
                switch (lvErr)
                {
                    case cfERR_NOERR:
                        break;
                    case cfERR_FILENOTFOUNT:
                        vfFSMErrorHandle = "File not found or SD card error - WE error";
                        break;
                    case cfERR_FWNOTVALID:
                        vfFSMErrorHandle = "Firmware not valid for this device - WE error";
                        break;
                    case cfERR_FWINMEM:
                        vfFSMErrorHandle = "The same firmware is already in memory - WE error";
                        break;
                    case cfERR_FILEHEADER:
                        vfFSMErrorHandle = "File header is corrupted - WE error";
                        break;
                    case cfERR_USERABORTREC:
                        vfFSMErrorHandle = "User abort (recoverable) - WE error";
                        break;
                    case cfERR_FILECORRUPTED:
                        vfFSMErrorHandle = "File body is corrupted - WE error";
                        break;
                    case cfERR_BLOCKERASEOP:
                        vfFSMErrorHandle = "Block erase operation error - WE error";
                        break;
                    case cfERR_BLOCKERASEVR:
                        vfFSMErrorHandle = "Block erase verify error - WE error";
                        break;
                    case cfERR_BLOCKWRITEOP:
                        vfFSMErrorHandle = "Block write operation error - WE error";
                        break;
                    case cfERR_BLOCKWRITEVR:
                        vfFSMErrorHandle = "Block write verify error - WE error";
                        break;
                    case cfERR_ROMCRC:
                        vfFSMErrorHandle = "ROMCRC error - WE error";
                        break;
                    case cfERR_USERABORTNOTREC:
                        vfFSMErrorHandle = "User abort (NOT recoverable)- WE error";
                        break;
                    case (cfERR_FILENOTFOUNT_RP):
                        vfFSMErrorHandle = "- Remote Processor - File not found or SD card error - WE error ";
                        break;
                    case (cfERR_FWNOTVALID_RP):
                        vfFSMErrorHandle =
                            "- Remote Processor - Firmware not valid for this device - WE error";
                        break;
                    case (cfERR_FWINMEM_RP):
                        vfFSMErrorHandle =
                            "- Remote Processor - The same firmware is already in memory - WE error";
                        break;
                    case (cfERR_FILEHEADER_RP):
                        vfFSMErrorHandle = "- Remote Processor - File header is corrupted - WE error";
                        break;
                    case (cfERR_USERABORTREC_RP):
                        vfFSMErrorHandle =
                            "- Remote Processor - User abort (recoverable) - WE error";
                        break;
                    case (cfERR_FILECORRUPTED_RP):
                        vfFSMErrorHandle = "- Remote Processor - File body is corrupted - WE error";
                        break;
                    case (cfERR_BLOCKERASEOP_RP):
                        vfFSMErrorHandle =
                            "- Remote Processor - Block erase operation error - WE error";
                        break;
                    case (cfERR_BLOCKERASEVR_RP):
                        vfFSMErrorHandle = "- Remote Processor - Block erase verify error - WE error";
                        break;
                    case (cfERR_BLOCKWRITEOP_RP):
                        vfFSMErrorHandle =
                            "- Remote Processor - Block write operation error - WE error";
                        break;
                    case (cfERR_BLOCKWRITEVR_RP):
                        vfFSMErrorHandle = "- Remote Processor - Block write verify error - WE error";
                        break;
                    case (cfERR_ROMCRC_RP):
                        vfFSMErrorHandle = "- Remote Processor - ROMCRC error - WE error";
                        break;
                    case (cfERR_USERABORTNOTREC_RP):
                        vfFSMErrorHandle = "- Remote Processor - User abort (NOT recoverable)- WE error";
                        break;
                    default:
                        vfFSMErrorHandle = "Unknown error - WE error";
                        break;
                }
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                                 + "Error source: " + ex.Source + "\r\n"
                                 + "\r\n" + "Error StackTrace: " + ex.StackTrace + "\r\n"
                                 + "\r\n" + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);
            }

        }

        bool WaitTimer(ref int aTimeDelay)
        {
            try
            {              
                
                // Returns true once the shared stopwatch has run longer than aTimeDelay ms. The
                // test is strict, so exactly aTimeDelay still counts as waiting. On expiry the
                // stopwatch is stopped, which freezes Elapsed, so every later call keeps returning
                // true until the next StartTimer. aTimeDelay is passed by ref but never changed.
                TimeSpan elapsedTime = _SwTimer.Elapsed; // access it     

                if ( elapsedTime.TotalMilliseconds > aTimeDelay )
                {
                    _SwTimer.Stop();
                    return true;
                }                                   
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                                 + "Error source: " + ex.Source + "\r\n"
                                 + "\r\n" + "Error StackTrace: " + ex.StackTrace + "\r\n"
                                 + "\r\n" + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);
                return false;
            }
        }

        void StartTimer()
        {
            // Restarts the shared stopwatch from zero. Every wait and reply timeout in the class
            // is measured from the most recent call, which both transition methods make. The tick
            // count at the restart is also kept in vfStartTimer.
            try
            {
                //in ms
                _SwTimer.Reset();
                _SwTimer.Start();

                vfStartTimer = Environment.TickCount;
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                    + "Error source: " + ex.Source + "\r\n" + "\r\n"
                    + "Error StackTrace: " + ex.StackTrace + "\r\n" + "\r\n"
                    + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);
            }
        }


        //---------------------------------------------------------------------------
        // Procedure 	: 	fCheckSumCalc
        // Description 	: 	calc and return the 16 bit checksum of the buffer
        //---------------------------------------------------------------------------
        ushort fCheckSumCalc(ref byte[] aBuffByte, ref int aBuffSize)
        {
            try
            {
                // Computes a 16-bit table checksum over the first aBuffSize bytes, starting from
                // 0xFFFF, with no final inversion. Requests and replies use this same routine, so
                // a reply passes only when the value at its end equals this result over the bytes
                // before it.
                ushort vlUint16Checksum = (ushort)(0xFFFF);
                int i;
                for (i = 0; i <= aBuffSize - 1; i++)
                {
                    vlUint16Checksum = fUInt16PppCalcChecksum(vlUint16Checksum, aBuffByte[i]);
                }
                return vlUint16Checksum;
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                                 + "Error source: " + ex.Source + "\r\n"
                                 + "\r\n" + "Error StackTrace: " + ex.StackTrace + "\r\n"
                                 + "\r\n" + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);
                return 0;
            }

        } // end function

        //---------------------------------------------------------------------------
        // Procedure 	: 	fUInt16PppCalcChecksum
        // Description 	: 	calc and return a unsigned int
        //---------------------------------------------------------------------------
        ushort fUInt16PppCalcChecksum(ushort vUInt16Checksum, byte vByteChar)
        {
            try
            {
                // One table step: the running value's high byte is shifted down and XOR-ed with
                // the entry chosen by its low byte XOR the new byte. For example, from the start
                // value 0xFFFF with byte 0x06, index 0xF9 selects 0x6A4E, and 0x00FF XOR 0x6A4E
                // gives 0x6AB1.
                ushort vlBuffSuper = (ushort)(vUInt16Checksum / 256);
                ushort vlBuffLow = afPppChecksumTab[(vUInt16Checksum ^ vByteChar) & 0xFF];
                vUInt16Checksum = (ushort)(vlBuffSuper ^ vlBuffLow);
                return vUInt16Checksum;
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                                 + "Error source: " + ex.Source + "\r\n"
                                 + "\r\n" + "Error StackTrace: " + ex.StackTrace + "\r\n"
                                 + "\r\n" + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);
                return 0;
            }

        } // end function

        //---------------------------------------------------------------------------
        // Procedure 	: 	sPppLoadChecksumTab
        // Description 	: 	Load Checksum Table
        //---------------------------------------------------------------------------
        void sPppLoadChecksumTab()
        {
            // Fills the 256 entries that the constructor allocates. sPrg_InitVar runs this at the
            // start of every session, before any packet is built or checked, and
            // fUInt16PppCalcChecksum looks up one entry per byte.
            try
            {
                afPppChecksumTab[0] = 0x0000;
                afPppChecksumTab[1] = 0x1189;
                afPppChecksumTab[2] = 0x2312;
                afPppChecksumTab[3] = 0x329B;
                afPppChecksumTab[4] = 0x4624;
                afPppChecksumTab[5] = 0x57AD;
                afPppChecksumTab[6] = 0x6536;
                afPppChecksumTab[7] = 0x74BF;
                afPppChecksumTab[8] = 0x8C48;
                afPppChecksumTab[9] = 0x9DC1;
                afPppChecksumTab[10] = 0xAF5A;
                afPppChecksumTab[11] = 0xBED3;
                afPppChecksumTab[12] = 0xCA6C;
                afPppChecksumTab[13] = 0xDBE5;
                afPppChecksumTab[14] = 0xE97E;
                afPppChecksumTab[15] = 0xF8F7;
                afPppChecksumTab[16] = 0x1081;
                afPppChecksumTab[17] = 0x0108;
                afPppChecksumTab[18] = 0x3393;
                afPppChecksumTab[19] = 0x221A;
                afPppChecksumTab[20] = 0x56A5;
                afPppChecksumTab[21] = 0x472C;
                afPppChecksumTab[22] = 0x75B7;
                afPppChecksumTab[23] = 0x643E;
                afPppChecksumTab[24] = 0x9CC9;
                afPppChecksumTab[25] = 0x8D40;
                afPppChecksumTab[26] = 0xBFDB;
                afPppChecksumTab[27] = 0xAE52;
                afPppChecksumTab[28] = 0xDAED;
                afPppChecksumTab[29] = 0xCB64;
                afPppChecksumTab[30] = 0xF9FF;
                afPppChecksumTab[31] = 0xE876;
                afPppChecksumTab[32] = 0x2102;
                afPppChecksumTab[33] = 0x308B;
                afPppChecksumTab[34] = 0x0210;
                afPppChecksumTab[35] = 0x1399;
                afPppChecksumTab[36] = 0x6726;
                afPppChecksumTab[37] = 0x76AF;
                afPppChecksumTab[38] = 0x4434;
                afPppChecksumTab[39] = 0x55BD;
                afPppChecksumTab[40] = 0xAD4A;
                afPppChecksumTab[41] = 0xBCC3;
                afPppChecksumTab[42] = 0x8E58;
                afPppChecksumTab[43] = 0x9FD1;
                afPppChecksumTab[44] = 0xEB6E;
                afPppChecksumTab[45] = 0xFAE7;
                afPppChecksumTab[46] = 0xC87C;
                afPppChecksumTab[47] = 0xD9F5;
                afPppChecksumTab[48] = 0x3183;
                afPppChecksumTab[49] = 0x200A;
                afPppChecksumTab[50] = 0x1291;
                afPppChecksumTab[51] = 0x0318;
                afPppChecksumTab[52] = 0x77A7;
                afPppChecksumTab[53] = 0x662E;
                afPppChecksumTab[54] = 0x54B5;
                afPppChecksumTab[55] = 0x453C;
                afPppChecksumTab[56] = 0xBDCB;
                afPppChecksumTab[57] = 0xAC42;
                afPppChecksumTab[58] = 0x9ED9;
                afPppChecksumTab[59] = 0x8F50;
                afPppChecksumTab[60] = 0xFBEF;
                afPppChecksumTab[61] = 0xEA66;
                afPppChecksumTab[62] = 0xD8FD;
                afPppChecksumTab[63] = 0xC974;
                afPppChecksumTab[64] = 0x4204;
                afPppChecksumTab[65] = 0x538D;
                afPppChecksumTab[66] = 0x6116;
                afPppChecksumTab[67] = 0x709F;
                afPppChecksumTab[68] = 0x420;
                afPppChecksumTab[69] = 0x15A9;
                afPppChecksumTab[70] = 0x2732;
                afPppChecksumTab[71] = 0x36BB;
                afPppChecksumTab[72] = 0xCE4C;
                afPppChecksumTab[73] = 0xDFC5;
                afPppChecksumTab[74] = 0xED5E;
                afPppChecksumTab[75] = 0xFCD7;
                afPppChecksumTab[76] = 0x8868;
                afPppChecksumTab[77] = 0x99E1;
                afPppChecksumTab[78] = 0xAB7A;
                afPppChecksumTab[79] = 0xBAF3;
                afPppChecksumTab[80] = 0x5285;
                afPppChecksumTab[81] = 0x430C;
                afPppChecksumTab[82] = 0x7197;
                afPppChecksumTab[83] = 0x601E;
                afPppChecksumTab[84] = 0x14A1;
                afPppChecksumTab[85] = 0x528;
                afPppChecksumTab[86] = 0x37B3;
                afPppChecksumTab[87] = 0x263A;
                afPppChecksumTab[88] = 0xDECD;
                afPppChecksumTab[89] = 0xCF44;
                afPppChecksumTab[90] = 0xFDDF;
                afPppChecksumTab[91] = 0xEC56;
                afPppChecksumTab[92] = 0x98E9;
                afPppChecksumTab[93] = 0x8960;
                afPppChecksumTab[94] = 0xBBFB;
                afPppChecksumTab[95] = 0xAA72;
                afPppChecksumTab[96] = 0x6306;
                afPppChecksumTab[97] = 0x728F;
                afPppChecksumTab[98] = 0x4014;
                afPppChecksumTab[99] = 0x519D;
                afPppChecksumTab[100] = 0x2522;
                afPppChecksumTab[101] = 0x34AB;
                afPppChecksumTab[102] = 0x630;
                afPppChecksumTab[103] = 0x17B9;
                afPppChecksumTab[104] = 0xEF4E;
                afPppChecksumTab[105] = 0xFEC7;
                afPppChecksumTab[106] = 0xCC5C;
                afPppChecksumTab[107] = 0xDDD5;
                afPppChecksumTab[108] = 0xA96A;
                afPppChecksumTab[109] = 0xB8E3;
                afPppChecksumTab[110] = 0x8A78;
                afPppChecksumTab[111] = 0x9BF1;
                afPppChecksumTab[112] = 0x7387;
                afPppChecksumTab[113] = 0x620E;
                afPppChecksumTab[114] = 0x5095;
                afPppChecksumTab[115] = 0x411C;
                afPppChecksumTab[116] = 0x35A3;
                afPppChecksumTab[117] = 0x242A;
                afPppChecksumTab[118] = 0x16B1;
                afPppChecksumTab[119] = 0x738;
                afPppChecksumTab[120] = 0xFFCF;
                afPppChecksumTab[121] = 0xEE46;
                afPppChecksumTab[122] = 0xDCDD;
                afPppChecksumTab[123] = 0xCD54;
                afPppChecksumTab[124] = 0xB9EB;
                afPppChecksumTab[125] = 0xA862;
                afPppChecksumTab[126] = 0x9AF9;
                afPppChecksumTab[127] = 0x8B70;
                afPppChecksumTab[128] = 0x8408;
                afPppChecksumTab[129] = 0x9581;
                afPppChecksumTab[130] = 0xA71A;
                afPppChecksumTab[131] = 0xB693;
                afPppChecksumTab[132] = 0xC22C;
                afPppChecksumTab[133] = 0xD3A5;
                afPppChecksumTab[134] = 0xE13E;
                afPppChecksumTab[135] = 0xF0B7;
                afPppChecksumTab[136] = 0x840;
                afPppChecksumTab[137] = 0x19C9;
                afPppChecksumTab[138] = 0x2B52;
                afPppChecksumTab[139] = 0x3ADB;
                afPppChecksumTab[140] = 0x4E64;
                afPppChecksumTab[141] = 0x5FED;
                afPppChecksumTab[142] = 0x6D76;
                afPppChecksumTab[143] = 0x7CFF;
                afPppChecksumTab[144] = 0x9489;
                afPppChecksumTab[145] = 0x8500;
                afPppChecksumTab[146] = 0xB79B;
                afPppChecksumTab[147] = 0xA612;
                afPppChecksumTab[148] = 0xD2AD;
                afPppChecksumTab[149] = 0xC324;
                afPppChecksumTab[150] = 0xF1BF;
                afPppChecksumTab[151] = 0xE036;
                afPppChecksumTab[152] = 0x18C1;
                afPppChecksumTab[153] = 0x948;
                afPppChecksumTab[154] = 0x3BD3;
                afPppChecksumTab[155] = 0x2A5A;
                afPppChecksumTab[156] = 0x5EE5;
                afPppChecksumTab[157] = 0x4F6C;
                afPppChecksumTab[158] = 0x7DF7;
                afPppChecksumTab[159] = 0x6C7E;
                afPppChecksumTab[160] = 0xA50A;
                afPppChecksumTab[161] = 0xB483;
                afPppChecksumTab[162] = 0x8618;
                afPppChecksumTab[163] = 0x9791;
                afPppChecksumTab[164] = 0xE32E;
                afPppChecksumTab[165] = 0xF2A7;
                afPppChecksumTab[166] = 0xC03C;
                afPppChecksumTab[167] = 0xD1B5;
                afPppChecksumTab[168] = 0x2942;
                afPppChecksumTab[169] = 0x38CB;
                afPppChecksumTab[170] = 0xA50;
                afPppChecksumTab[171] = 0x1BD9;
                afPppChecksumTab[172] = 0x6F66;
                afPppChecksumTab[173] = 0x7EEF;
                afPppChecksumTab[174] = 0x4C74;
                afPppChecksumTab[175] = 0x5DFD;
                afPppChecksumTab[176] = 0xB58B;
                afPppChecksumTab[177] = 0xA402;
                afPppChecksumTab[178] = 0x9699;
                afPppChecksumTab[179] = 0x8710;
                afPppChecksumTab[180] = 0xF3AF;
                afPppChecksumTab[181] = 0xE226;
                afPppChecksumTab[182] = 0xD0BD;
                afPppChecksumTab[183] = 0xC134;
                afPppChecksumTab[184] = 0x39C3;
                afPppChecksumTab[185] = 0x284A;
                afPppChecksumTab[186] = 0x1AD1;
                afPppChecksumTab[187] = 0xB58;
                afPppChecksumTab[188] = 0x7FE7;
                afPppChecksumTab[189] = 0x6E6E;
                afPppChecksumTab[190] = 0x5CF5;
                afPppChecksumTab[191] = 0x4D7C;
                afPppChecksumTab[192] = 0xC60C;
                afPppChecksumTab[193] = 0xD785;
                afPppChecksumTab[194] = 0xE51E;
                afPppChecksumTab[195] = 0xF497;
                afPppChecksumTab[196] = 0x8028;
                afPppChecksumTab[197] = 0x91A1;
                afPppChecksumTab[198] = 0xA33A;
                afPppChecksumTab[199] = 0xB2B3;
                afPppChecksumTab[200] = 0x4A44;
                afPppChecksumTab[201] = 0x5BCD;
                afPppChecksumTab[202] = 0x6956;
                afPppChecksumTab[203] = 0x78DF;
                afPppChecksumTab[204] = 0xC60;
                afPppChecksumTab[205] = 0x1DE9;
                afPppChecksumTab[206] = 0x2F72;
                afPppChecksumTab[207] = 0x3EFB;
                afPppChecksumTab[208] = 0xD68D;
                afPppChecksumTab[209] = 0xC704;
                afPppChecksumTab[210] = 0xF59F;
                afPppChecksumTab[211] = 0xE416;
                afPppChecksumTab[212] = 0x90A9;
                afPppChecksumTab[213] = 0x8120;
                afPppChecksumTab[214] = 0xB3BB;
                afPppChecksumTab[215] = 0xA232;
                afPppChecksumTab[216] = 0x5AC5;
                afPppChecksumTab[217] = 0x4B4C;
                afPppChecksumTab[218] = 0x79D7;
                afPppChecksumTab[219] = 0x685E;
                afPppChecksumTab[220] = 0x1CE1;
                afPppChecksumTab[221] = 0xD68;
                afPppChecksumTab[222] = 0x3FF3;
                afPppChecksumTab[223] = 0x2E7A;
                afPppChecksumTab[224] = 0xE70E;
                afPppChecksumTab[225] = 0xF687;
                afPppChecksumTab[226] = 0xC41C;
                afPppChecksumTab[227] = 0xD595;
                afPppChecksumTab[228] = 0xA12A;
                afPppChecksumTab[229] = 0xB0A3;
                afPppChecksumTab[230] = 0x8238;
                afPppChecksumTab[231] = 0x93B1;
                afPppChecksumTab[232] = 0x6B46;
                afPppChecksumTab[233] = 0x7ACF;
                afPppChecksumTab[234] = 0x4854;
                afPppChecksumTab[235] = 0x59DD;
                afPppChecksumTab[236] = 0x2D62;
                afPppChecksumTab[237] = 0x3CEB;
                afPppChecksumTab[238] = 0xE70;
                afPppChecksumTab[239] = 0x1FF9;
                afPppChecksumTab[240] = 0xF78F;
                afPppChecksumTab[241] = 0xE606;
                afPppChecksumTab[242] = 0xD49D;
                afPppChecksumTab[243] = 0xC514;
                afPppChecksumTab[244] = 0xB1AB;
                afPppChecksumTab[245] = 0xA022;
                afPppChecksumTab[246] = 0x92B9;
                afPppChecksumTab[247] = 0x8330;
                afPppChecksumTab[248] = 0x7BC7;
                afPppChecksumTab[249] = 0x6A4E;
                afPppChecksumTab[250] = 0x58D5;
                afPppChecksumTab[251] = 0x495C;
                afPppChecksumTab[252] = 0x3DE3;
                afPppChecksumTab[253] = 0x2C6A;
                afPppChecksumTab[254] = 0x1EF1;
                afPppChecksumTab[255] = 0xF78;

            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMFlash" + "\r\n" + "\r\n"
                                 + "Error source: " + ex.Source + "\r\n"
                                 + "\r\n" + "Error StackTrace: " + ex.StackTrace + "\r\n"
                                 + "\r\n" + "Error Message: " + ex.Message;

                Module1.MsgErr(vfStrErrorString);
            }
        }

        //---------------------------------------------------------------------------
        // Procedure 	: 	Log messaggio
        // Description 	: 	Passo un evento a retrovia
        //---------------------------------------------------------------------------
       void Log(string s)
        {
            // Forwards a message to the Stampa delegate given to the constructor, if one was set.
            // Exceptions from the handler are swallowed, so logging cannot interrupt a step.
            try
            { if (Stampa != null)
                {
                    Stampa(s);
                }
            }
            catch (Exception)
            {
                
            }
        }
        /// <summary>
        /// Log delegate set by the constructor and read only by Log.
        /// </summary>
        public COMHandle.StampaDel Stampa;
        /// <summary>
        /// Allocates the checksum table without filling it, sets the machine to cfFSM_INIT in
        /// cfCOMPLETE mode with TESTBENCH as the caller, and creates the file loader, receive
        /// buffer, stopwatch and three-slot version arrays. It keeps the given COM handle and log
        /// delegate. The table is filled later by sPrg_InitVar.
        /// </summary>
        public FSMFlash(COMHandle.StampaDel Stampa, COMHandle COMHandle)
        {
            //******************************
            //* Handle                     *
            //******************************
            afPppChecksumTab = new ushort[256];
            vfActualState = cfFSM_INIT;
            FSM_status_prev = 0x0000;
            vfInitState = cfFSM_INIT;
            vfExitState = cfFSM_END;
            vfErrorState = 0x0000;
            vfAbortState = cfFSM_ABORT;

            // control 
            vfProgrammingBaudRate = 15000;
            vfStartTimer = 0;
            vfAutoAdjBitRateRepeat = 0;
            vfTxCounter = 0;
            vfRxCounter = 0;

            // File type
            cf_FileTypeTable = new string[] { "FIRMWARE", "TABLE" };
            vfFileType = 0;



            // programming Instruction
            vfProgrammingState = cfPRG_INIT;
            vfProgramAddress = 0;
            vfStartAddress = 0;
            vfMemoryProgrammed = 0;
            vfApplicationSize = 0;

            // progress bar management
            vfProgressValue = 100;

            vfWaitTime = cfWAITSTATEREAD;

            //************************
            //* handle initialization*
            //************************
            vfCOMHandle = null;
            vfM5FHandle = new M5FHandle();
            vfRxBuffer = new RxBufferM5f();

            //******************************
            //* Boot Load Modality         *
            //******************************
            vfBootResetMcu = false;
            vfBootProgrMcu = false;
            vfBootIdentify = false;
            vfUserBootModeActive = eFlashModes.cfCOMPLETE;

            FlashProgramCaller = EnumProgramCaller.TESTBENCH;
            vfCPUSelect = false;
            vfLoaderVersionRead = new string[3];
            vfFirmwareVersionRead = new string[3];

            _SwTimer = new System.Diagnostics.Stopwatch();
            this.Stampa = Stampa;
            this.vfCOMHandle = COMHandle;
        }
        /// <summary>
        /// One stopwatch serves both the main machine and the block-transfer sub-machine, since
        /// both transition methods restart it.
        /// </summary>
        private System.Diagnostics.Stopwatch _SwTimer;

        // Programming data: start address and length
        public struct PROGRAMDATASTRUCT
        {
            /// <summary>
            /// Offset into the loaded file and byte count of the block the target last requested,
            /// as read from a BR reply.
            /// </summary>
            public uint StartDataAddr;
            public uint LengthData;
        }

        // Progress and log information for the caller
        public struct PROGRESSHANDLE
        {
            /// <summary>
            /// ProgressBar runs from 0 up to 10000 over a session. ProgressStr and Verbose are
            /// rewritten by each step, and ColorTxt turns red only for the
            /// firmware-already-installed message. VerboseEn enables the LogTx and LogRx strings
            /// with their tick times.
            /// </summary>
            public int ProgressBar;
            public string ProgressStr;
            public string LogTxStr;
            public string LogRxStr;
            public long LogTxTime;
            public long LogRxTime;
            public bool VerboseEn;
            public bool Verbose;
            public Color ColorTxt;
        }

        public delegate void StampaDel(string s);

        // User boot packet
        public struct USERBOOTPACKET
        {
            /// <summary>
            /// Length is the whole packet size in bytes, framing included. Cmd holds the two
            /// command letters of the reply being parsed, and CheckSum holds the received checksum
            /// assembled from its two bytes.
            /// </summary>
            public ushort Length;
            public char[] Cmd;
            public byte[] Data;
            public ushort CheckSum;
        }
    }

}
