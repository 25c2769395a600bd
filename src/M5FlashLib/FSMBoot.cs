using System;
using System.Threading;

namespace M5FlashLib
{

    public partial class FSMBoot
    {
        /// <summary>
        /// A public const is copied into every calling assembly at compile time, so changing this
        /// value needs those callers rebuilt too.
        /// </summary>
        public const string Name = "FSMBoot";


        #region FSMBoot constant definitions

        // Timer defitions

        private const int cfWAITSTATEINRESET = 200;
        /// <summary>
        /// These waits count in milliseconds, as the 8000 below for "8 second" shows; they are int,
        /// so values above 32 bits need no widening.
        /// </summary>
        private const int cfWAITSTATEOPENCOM = 200;
        private const int cfWAKEUPFROMRESET = 500;
        // 8 second wait for EEprom erasure command
        private const int cfWAITSTATEEEPROM = 8000;


        // Bootmode entry definitions

        private const byte cfAA_MAXNRTRY = 60;  // 30 second time out for receiving start-up message
        /// <summary>
        /// The value is a byte, so the retry limit cannot exceed 255. 60 tries for the stated 30
        /// seconds means 500 ms per try, so changing the per-try delay also changes the total time
        /// out.
        /// </summary>
        private const byte cfAA_HOSTSENDFIRSTKEY = 0;
        private const byte cfAA_RXSENDFIRSTRESP = 0;
        /// <summary>
        /// The entry handshake runs in two steps. The host sends key 0 and expects 0 back, then
        /// sends 85 and expects the second response. Which value is accepted depends on the device
        /// family.
        /// </summary>
        private const byte cfAA_HOSTSENDSECONDKEY = 85;
        private const byte cfAA_RXSENDSECONDRESP = 230;
        /// <summary>
        /// 193 (0xC1) is the same byte as RX64M_PACKET_ERROR_VAL, so a received 0xC1 can only be
        /// read correctly in the context of the step that received it.
        /// </summary>
        private const byte cfAA_RXSENDSECONDRESP_RX64M = 193; //0xC1
        // FSM state defitions

        private const ushort cfFSM_INIT = 0;
        private const ushort cfFSM_USBCONN = 16;
        private const ushort cfFSM_FTDIEEPROM = 18;
        private const ushort cfFSM_UNMOUNTUSB = 19;
        private const ushort cfFSM_COMBAUDRATE = 21;
        private const ushort cfFSM_OPENCOM = 24;
        private const ushort cfFSM_RESET = 32;
        private const ushort cfFSM_BOOTMODE = 33;

        private const ushort cfFSM_BITRATEADJUST = 48;
        private const ushort cfFSM_BITRATEADJUSTEND = 49;

        private const ushort cfFSM_WAITINQUIRY = 64;
        /// <summary>
        /// Works out to 65, between cfFSM_WAITINQUIRY (64) and cfFSM_WAITIDCODE (80). Any new main
        /// state placed in that gap must avoid 65.
        /// </summary>
        private const ushort FSM_RX64M_FSM_STS = cfFSM_WAITINQUIRY + 1;
        private const ushort cfFSM_WAITIDCODE = 80;
        private const ushort cfFSM_PROGRAMMING = 96;
        private const ushort cfFSM_CLOSESERIAL = 101;
        private const ushort cfFSM_RESETAFTERPROGRAMMING = 112;
        private const ushort cfFSM_USERBOOTAFTERRESET = 128;

        private const ushort cfFSM_ABORT = 16;
        private const ushort cfFSM_END = 17;


        // Status bit for vfStatus

        private const byte cf_OK = 1;
        /// <summary>
        /// The status bits are single, distinct bits (1, 8, 16, 32, 128), so they can be combined
        /// with | and tested with &amp;.
        /// </summary>
        private const byte cf_END = 16;
        private const byte cf_USER = 32;
        private const byte cf_ERROR = 128;
        /// <summary>
        /// cf_WAIT is 0, meaning no bit is set. A test such as (status &amp; cf_WAIT) is always
        /// false, so compare with == instead.
        /// </summary>
        private const byte cf_WAIT = 0;
        private const byte cf_GPIOMode = 8;


        // Wait state for list sequence

        public const ushort cfNOWAITSTATEFORLIST = 0;
        public const ushort cfMOUNTWAITSTATEFORLIST = 5;


        #region Inquiry state definitions

        // Command bytes

        private const byte cfINQ_SUPPORTEDDEVICECMD = 32;
        private const byte cfINQ_DEVICESELECTCMD = 16;
        private const byte cfINQ_CLOCKMODECMD = 33;
        private const byte cfINQ_CLOCKMODESELECTCMD = 17;
        private const byte cfINQ_MULTIPRATIOCMD = 34;
        private const byte cfINQ_OPERTINGFREQCMD = 35;
        private const byte cfINQ_USERBOOTINFOCMD = 36;
        private const byte cfINQ_USERINFOCMD = 37;
        private const byte cfINQ_ERASUREBLOCKINFOCMD = 38;
        private const byte cfINQ_PROGRAMSIZECMD = 39;
        private const byte cfINQ_NEWBITRATESELCMD = 63;
        private const byte cfINQ_NEWBITRATECONFCMD = 6;
        private const byte cfINQ_PROGRAMERASURECMD = 64;
        private const byte cfINQ_PROGRAMSTATUSCMD = 79;

        // Response bytes

        private const byte cfINQ_SUPPORTEDDEVICERESP = 48;
        /// <summary>
        /// Each information inquiry is answered by its command byte plus 16 (32 -&gt; 48, 39 -&gt;
        /// 55). Selection commands answer with 6 instead, so a 6 alone does not show which command
        /// it acknowledges.
        /// </summary>
        private const byte cfINQ_DEVICESELECTRESP = 6;
        private const byte cfINQ_CLOCKMODERESP = 49;
        private const byte cfINQ_CLOCKMODESELECTRESP = 6;
        private const byte cfINQ_MULTIPRATIORESP = 50;
        private const byte cfINQ_OPERTINGFREQRESP = 51;
        private const byte cfINQ_USERBOOTINFORESP = 52;
        private const byte cfINQ_USERINFORESP = 53;
        private const byte cfINQ_ERASUREBLOCKINFORESP = 54;
        private const byte cfINQ_PROGRAMSIZERESP = 55;
        private const byte cfINQ_NEWBITRATESELRESP = 6;
        private const byte cfINQ_PROGRAMSTATUSRESP = 95;

        /// <summary>
        /// Same value as cfINQ_COMMANDERR and cfPRG_ERRORRESP (128).
        /// </summary>
        private const byte cfINQ_ERRORRESP = 128;


        // Area protection autorization bytes

        private const byte cfINQ_PROTECTIONENABLED = 22;
        private const byte cfINQ_PROTECTIONDISABLED = 38;


        // State values for vfInquiryState, listed in order of occurence

        private const ushort cfINQ_INIT = 0;
        /// <summary>
        /// Inquiry sub-states run from 0x110 in steps of 16 up to cfINQ_END 0x1FF, so all of them
        /// fall in 256..511. Sub-steps use +1 and +2 (368, 369, 370). Any new inquiry state must
        /// stay inside this range.
        /// </summary>
        private const ushort cfINQ_SUPPORTEDDEV = 272;
        private const ushort cfINQ_DEVICESELECTION = 288;
        private const ushort cfINQ_CLOCKMODE = 304;
        private const ushort cfINQ_CLOCKMODESEL = 320;
        private const ushort cfINQ_MULTRATIO = 336;
        private const ushort cfINQ_OPERFREQUENCY = 352;
        private const ushort cfINQ_NEWBITRATESEL = 368;
        private const ushort cfINQ_NEWBITRATESELWAIT = 369;
        private const ushort cfINQ_NEWBITRATESELCONF = 370;
        private const ushort cfINQ_NEWBITRATESELOK = 369;
        private const ushort cfINQ_USERBOOTAREAINFO = 384;
        private const ushort cfINQ_USERAREAINFO = 400;
        private const ushort cfINQ_ERASUREBLOCKINFO = 416;
        private const ushort cfINQ_PROGERASE = 432;
        private const ushort cfINQ_PROGRAMSTATUS = 448;
        /// <summary>
        /// 511 is 0x1FF, the top of the inquiry range. Programming states start above it at 0x210.
        /// </summary>
        private const ushort cfINQ_END = 511;

        // Max number of areas supported by the microcontroller

        private const byte cfINQ_MAXCLOCKMODESUPP = 9;
        private const byte cfINQ_MAXBOOTAREASUPP = 16;
        private const byte cfINQ_MAXMULTIRATIOSUPP = 64;
        private const byte cfINQ_MAXOPERATFREQSUPP = 64;

        // Wait time for timer waiting

        private const ushort cfWAITSTATEREAD = 500;
        private const ushort cfWAITSTATENEWBITRATE = 20;
        /// <summary>
        /// ushort holds at most 65535, so this 18000 ms erase wait cannot be raised above about 65
        /// seconds without widening the type.
        /// </summary>
        private const ushort cfWAITSTATEERASE = 18000;
        // Wait time after the inquiry of the checksum
        private const ushort cfWAITSTATECHECKSUM = 2000;

        // Error bytes

        private const byte cfINQ_NOERR = 0;
        private const byte cfINQ_CHECKSUMERR = 17;
        private const byte cfINQ_INCORRDEVERR = 33;
        private const byte cfINQ_INCORRCLOCKMODEERR = 34;
        private const byte cfINQ_BITRATESELECTERR = 36;
        private const byte cfINQ_INPUTFREQERR = 37;
        private const byte cfINQ_MULTRATIOERR = 38;
        private const byte cfINQ_OPERATINGFREQERR = 39;
        private const byte cfINQ_BLOCKNUMBERERR = 41;
        private const byte cfINQ_ADDRESSERR = 42;
        private const byte cfINQ_DATASIZEERR = 43;
        private const byte cfINQ_ERASUREERR = 81;
        private const byte cfINQ_INCOMPLETEERASUREERR = 82;
        private const byte cfINQ_PROGRAMMINGERR = 83;
        private const byte cfINQ_SELECTIONERR = 84;
        private const byte cfINQ_COMMANDERR = 128;
        private const byte cfINQ_BITRATEADJUSTCONFERR = 255;

        // Baudrate state definition

        private const ushort cfINQ_BR_9600 = 96;
        /// <summary>
        /// Each bit-rate code is the baud rate divided by 100, for example 115200 / 100 = 1152 and
        /// 9600 / 100 = 96. This keeps every value well inside a ushort.
        /// </summary>
        private const ushort cfINQ_BR_19200 = 192;
        private const ushort cfINQ_BR_38400 = 384;
        private const ushort cfINQ_BR_57600 = 576;
        private const ushort cfINQ_BR_76800 = 768;
        private const ushort cfINQ_BR_115200 = 1152;


        #endregion


        #region Programming state definitions

        // Commands

        private const byte cfPRG_BOOTPROGRAMSELECTCMD = 66;
        private const byte cfPRG_USERPROGRAMSELECTCMD = 67;
        private const byte cfPRG_PROGRAMMINGCMD = 80;
        private const byte cfPRG_ERASURESELECTCMD = 72;
        private const byte cfPRG_BLOCKERASURECMD = 88;
        private const byte cfPRG_MEMORYREADCMD = 82;
        private const byte cfPRG_BOOTCHECKSUMCMD = 74;
        private const byte cfPRG_USERCHECKSUMCMD = 75;
        private const byte cfPRG_BOOTBLANKCHECKCMD = 76;
        private const byte cfPRG_USERBLANKCHECKCMD = 77;

        // Responses

        private const byte cfPRG_BOOTPROGRAMSELECTRESP = 6;
        /// <summary>
        /// All selection, programming, erase and blank-check commands answer with the same byte 6.
        /// The current programming state, not the response, tells which one succeeded.
        /// </summary>
        private const byte cfPRG_USERPROGRAMSELECTRESP = 6;
        private const byte cfPRG_PROGRAMMINGRESP = 6;
        private const byte cfPRG_ERASURESELECTRESP = 6;
        private const byte cfPRG_BLOCKERASURERESP = 6;
        /// <summary>
        /// Memory read answers with its own command byte (82), while the two checksum commands
        /// answer with their command byte plus 16 (74 -&gt; 90, 75 -&gt; 91).
        /// </summary>
        private const byte cfPRG_MEMORYREADRESP = 82;
        private const byte cfPRG_BOOTCHECKSUMRESP = 90;
        private const byte cfPRG_USERCHECKSUMRESP = 91;
        private const byte cfPRG_BOOTBLANKCHECKRESP = 6;
        private const byte cfPRG_USERBLANKCHECKRESP = 6;

        /// <summary>
        /// Same value as cfINQ_ERRORRESP (128).
        /// </summary>
        private const byte cfPRG_ERRORRESP = 128;

        // State value for vfProgrammingState

        private const ushort cfPRG_INIT = 0;
        /// <summary>
        /// Programming sub-states run from 0x210 up to cfPRG_END 0x2FF (528..767). The phase is
        /// therefore given by the high byte: 1 for inquiry, 2 for programming.
        /// </summary>
        private const ushort cfPRG_BOOTSEL = 528;
        private const ushort cfPRG_USERSEL = 544;
        private const ushort cfPRG_BOOTPROGRAM = 560;
        private const ushort cfPRG_BOOTPROGRAMSEND = 561;
        private const ushort cfPRG_BOOTPROGRAMEND = 562;
        private const ushort cfPRG_USERPROGRAM = 576;
        private const ushort cfPRG_BOOTCHECKSUM = 592;
        private const ushort cfPRG_USERCHECKSUM = 608;
        private const ushort cfPRG_END = 767;


        // Command Structure

        private const ushort cfPRG_CMD_I = 0;
        /// <summary>
        /// The 4-byte address occupies indexes 1 to 4 after the command byte at 0, which is why
        /// data starts at cfPRG_DATA_I 5. A full block of cfPRG_MAXBLOCKDATA (256) bytes fills
        /// indexes 5 to 260. cfPRG_ADDRENDING equals uint.MaxValue (0xFFFFFFFF), and adding 1 to it
        /// wraps to 0 in unchecked arithmetic.
        /// </summary>
        private const ushort cfPRG_ADDR_I = 1;
        private const ushort cfPRG_DATA_I = 5;

        // Number of byte to be duplicated between two consecutive commands
        private const ushort cfPRG_MAXBLOCKDATA = 256;

        // Maximum address that can be programmed
        private const uint cfPRG_ADDRENDING = 4294967295;


        // User Boot area start and end address in memory

        private const uint cfMEM_USER_BOOT_START_ADDR_RX21A = 4286562304; // FF7F C000 in Hexadecimal
        /// <summary>
        /// The RX21A user boot area spans 0xFF7FC000 to 0xFF7FFFFF, which is 0x4000 = 16384 bytes
        /// or 64 blocks of 256. The RX64M area spans 0xFF7F8000 to the same end, which is 0x8000 =
        /// 32768 bytes or 128 blocks.
        /// </summary>
        private const uint cfMEM_USER_BOOT_START_ADDR_RX64M = 4286545920; // FF7F 8000 in Hexadecimal
        /// <summary>
        /// Both families share this end address. Only the start address differs between them.
        /// </summary>
        private const uint cfMEM_USERBOOTENDADDR = 4286578687; // FF7F FFFF in Hexadecimal

        #endregion // Programming state definitions

        /// <summary>
        /// The order here (RX21A at index 0, RX64M at index 1) must stay in line with anything that
        /// indexes this array by family.
        /// </summary>
        private string[] micro_family_str = { "RX21A", "RX64M" };

        private ushort cf_QuartzFreq = 8;

        #endregion // FSMBoot constant definitions


        #region FSMBoot global variable declarations

        // Simulating enumeration for control of  FSMBoot micro programming

        public ushort vfActualState;
        public ushort vfExitState; // == cfFSM_END (set by the constructor): reached after the reset that puts the micro back in normal operating condition
        public ushort vfErrorState;
        public ushort vfAbortState; // == cfFSM_RESET close the serial link and open it for boot re-entry
        public ushort vfBootState;
        public ushort vfProgrammingBaudRate;
        public string vfComPort;


        // State timers

        private int vfStartTimer;
        private int vfAutoAdjBitRateRepeat;


        #region Inquiry phase variables

        // Actual state for inquiry phase

        private ushort vfInquiryState;

        // Responses of inquiry message

        //  vfSuppDevResp string
        //      Byte-5      Supported Product and buffer size
        //      Bytes 6-17  'R' 'X' '2' '1' 'A' Blank Blank Blank Blank Blank Blank Blank
        //      Bytes 18-19 Maximum recongnized input-clock value in byte-5
        // the following members of the string are not vfSuppDevResp meaningfull
        //      Bytes 103-114     Trimming data for Input Clock freq.
        //      Bytes 116-119     CRC-32 of Trimming data for Input Clock freq.

        FSMBoot.SUPPORTEDDEVICERESP vfSuppDevResp;


        // FSMBoot.CLOCKMODERESP.String
        //      Byte-4      Number of Clock Modes available
        // the following members of the string are not FSMBoot.CLOCKMODERESP meaningfull
        //      Byte-10     N for Multiply ratio of clock applied to ICLK.
        //                  (note N = 1/2, 1/4, 2, 1, 3 , 3.5, 4, 4.5, 5, 8)
        //      Byte-12     N value for Multiply Ratio of clock applied to ICLK.
        //                  (note N = 2^n)
        //      Byte-14     N value for Multiply Ratio of clock applied to ICLK
        //                  (note N = 2^n)

        private FSMBoot.CLOCKMODERESP vfClockModeResp;


        // vfUserBootAreaResp.String
        //      Byte-4      Number of Boot Areas available
        //      Byte-12     Start address TA0 of boot area 1
        //                                  (4 bytes X (Number of Erasure block - 1))
        //      Byte-16     End address BA0 of boot area 1
        //                                  (4 bytes X (Number of Erasure block - 1))

        private FSMBoot.USERBOOTAREARESP vfUserBootAreaResp;

        private FSMBoot.PROGRAMSTATUSRESP vfProgramStatusResp;


        // vfMultiRatioResp.String
        //      Byte-4      Number of available clock-pulse multiplication ratios
        //      Byte-6      Ratio of Clock-pulse multiplication applied to SCLK
        //                  Max available 64 divided in n X (2 bytes)

        private FSMBoot.MULTIRATIOARESP vfMultiRatioResp;


        // vfOperatFreqResp.String
        //      Byte-5      Number of available clock-pulse multiplication ratios for each clock frequency
        //      Byte-7      Frequency for MHz (inferior)
        //      Byte-8      Frequency for MHz (superior)
        //      Byte-9      Frequency for Hz    (inferior)
        //      Byte-10     Frequency for Hz    (superior)
        //                  Max available 64 divided in n X (5 bytes)

        private FSMBoot.OPERATFREQRESP vfOperatFreqResp;

        // vfErrorResp.String
        //      Byte-4      Error code

        private FSMBoot.ERRORRESP vfErrorResp;


        #endregion // Inquiry phase variables


        #region Programming phase variables

        // Checksum of the memory downloaded: bootprogram + optionlist data  (32 bits not used)
        // (Used in any write AND erase operation)
        private uint vCheckSumU32;


        // Actual state for programming phase
        private ushort vfProgrammingState;

        // Chechsum results of the programmed code

        // vfBootChecksum.String
        //      Byte-4      Checksum of the released code
        //      Byte-5      Checksum of the released code
        //      Byte-6      Checksum of the released code
        //      Byte-7      Checksum of the released code
        //      Byte-8      Error code

        private FSMBoot.BOOTCHECKSUM vfBootChecksum;


        // Memory Programming
        //        Absolute address of byte being programmed
        //        data array, cursor and limits for write and read operations
        private uint vfProgramAddress;
        private uint vfStartAddress;
        private uint vfMemoryProgrammed;

        #endregion // Programming phase variables


        // General variables for FSMBoot

        // Number of bytes of the firmware to be downloaded
        public int vfFirmwareSize;

        public COMHandle vfCOMHandle;
        MOTHandle vfMOTHandle;
        RxBufferMot vfRxBuffer;
        private string vfStrErrorString;

        private string vfPathNameFileNameBin = "";
        public string vfPathNameFileName;

        public string vfFSMErrorHandle;


        public PROGRESSHANDLE vfFSMProgressHandle;

        /// <summary>
        /// There are 16 fixed slots. Writing at index 16 or above throws IndexOutOfRangeException.
        /// </summary>
        public string[] vfCOMReport = new string[16];
        public int vfCOMReportNum;

        public eBootModes vfBootModeActive;
        public bool vfCPUSelect;
        private string vfProcessor;
        private int vfProcessorIndex;

        public EnumProgramCaller BootProgramCaller;

        public byte micro;
        /// <summary>
        /// This defaults to true, so ID authentication is on unless a caller clears it.
        /// </summary>
        public bool RX64M_ID_Authentication_Enabled = true;
        public string Com_Speed;

        public COMHandle.StampaDel Stampa;
        /// <summary>
        /// A new Stopwatch starts stopped. Elapsed stays zero until Start or Restart is called.
        /// </summary>
        System.Diagnostics.Stopwatch _SwTimer = new System.Diagnostics.Stopwatch();

        #endregion // FSMBoot global variable declarations


        #region RX64M variables and constant

        private const byte RX64M_SPCC_REG_OFFSET = 0x00;    // SPCC register offset
        private const byte RX64M_TMEF_REG_OFFSET = 0x08;    // TMEF register offset
        private const byte RX64M_OSIS_REG_OFFSET = 0x10;    // OSIS register offset
        /// <summary>
        /// OSIS at 0x10 up to TMINF at 0x20 spans 16 bytes, the same count as the IDCS ID payload
        /// (LNL 0x11 minus the command byte).
        /// </summary>
        private const byte RX64M_TMINF_REG_OFFSET = 0x20;   // TMINF register offset
        private const byte RX64M_MDE_REG_OFFSET = 0x24;     // MDE register offset
        private const byte RX64M_OFS0_REG_OFFSET = 0x28;    // OFS0 register offset
        /// <summary>
        /// OFS0 at 0x28 and OFS1 at 0x2C are 4 bytes each, so together they span 0x28..0x2F. That
        /// is 8 bytes, equal to RX64M_OFSS_CMD_PCK_OFS_LEN.
        /// </summary>
        private const byte RX64M_OFS1_REG_OFFSET = 0x2C;    // OFS1 register offset

        /// <summary>
        /// ENC has LNL 2, meaning the command plus one payload byte, which is room for exactly one
        /// of these two values.
        /// </summary>
        private const byte RX64M_BIG_ENDIAN = 0;
        private const byte RX64M_LITTLE_ENDIAN = 1;

        // Generic command and status packet definition
        // Define Finish State Machine's status
        byte RX64M_Fsm_Status = 0;

        // Start-Of-Header byte;  fixed at 0x01 value
        const byte RX64M_CMD_PCK_SOH = 0x01;
        /// <summary>
        /// A command packet is laid out as SOH, LNH, LNL, COM, payload, SUM, ETX. Its SUM therefore
        /// sits at 3 + LNL and ETX at 4 + LNL.
        /// </summary>
        const byte RX64M_CMD_PCK_SOH_LEN = 1;
        const byte RX64M_CMD_PCK_SOH_POS = 0;

        // Length-Message high byte;    length: 2 bytes
        byte RX64M_CMD_PCK_LNH = 0;
        const byte RX64M_CMD_PCK_LNH_LEN = 1;
        const byte RX64M_CMD_PCK_LNH_POS = 1;

        // Length-Message low byte;     length: 2 bytes
        byte RX64M_CMD_PCK_LNL = 0;
        /// <summary>
        /// LNL counts the command byte plus its payload. For example, FS has 0x09 = 1 command byte
        /// + 4 oscillator bytes + 4 counter bytes. The length is carried high byte first (LNH, then
        /// LNL).
        /// </summary>
        const byte RX64M_CMD_PCK_LNL_LEN = 1;
        const byte RX64M_CMD_PCK_LNL_POS = 2;

        // Command;     length: 1 byte
        byte RX64M_CMD_PCK_COM = 0;
        const byte RX64M_CMD_PCK_COM_LEN = 1;
        const byte RX64M_CMD_PCK_COM_POS = 3;

        // Checksum;    length: 1 byte
        byte RX64M_CMD_PCK_SUM = 0;
        /// <summary>
        /// Each fixed checksum in this file equals 0x100 minus the low byte of (LNH + LNL + COM),
        /// so those bytes plus SUM add to 0 mod 256. For example, DTA gives 0x00 + 0x01 + 0x38 =
        /// 0x39, and 0x100 - 0x39 = 0xC7. Changing a command code means recomputing its checksum.
        /// </summary>
        const byte RX64M_CMD_PCK_SUM_LEN = 1;

        // End-Of-Header byte;  fixed at 0x03 value
        const byte RX64M_CMD_PCK_ETX = 0x03;
        const byte RX64M_CMD_PCK_ETX_LEN = 1;

        // Start-Of-Data byte;  fixed at 0x81 value
        const byte RX64M_STS_PCK_SOD = 0x81;
        /// <summary>
        /// 0x81 differs from the command packet's 0x01, so the first byte tells a status packet
        /// from a command packet.
        /// </summary>
        const byte RX64M_CMD_PCK_SOD_LEN = 1;
        const byte RX64M_CMD_PCK_SOD_POS = 0;

        // Length-Message high byte;    length: 2 bytes
        byte RX64M_STS_PCK_LNH = 0;
        const byte RX64M_STS_PCK_LNH_LEN = 1;
        const byte RX64M_STS_PCK_LNH_POS = 1;

        // Length-Message low byte;     length: 2 bytes
        byte RX64M_STS_PCK_LNL = 0;
        const byte RX64M_STS_PCK_LNL_LEN = 1;
        const byte RX64M_STS_PCK_LNL_POS = 2;

        // Command;     length: 1 byte
        byte RX64M_STS_PCK_RES = 0;
        const byte RX64M_STS_PCK_RES_LEN = 1;
        const byte RX64M_STS_PCK_RES_POS = 3;
        /// <summary>
        /// The error byte follows the result byte directly. It is only read when the result is the
        /// error form of the command.
        /// </summary>
        const byte RX64M_STS_PCK_ERR_POS = 4;

        // Checksum;    length: 1 byte
        byte RX64M_STS_PCK_SUM = 0;

        // End-Of-Block byte;  fixed at 0x17 value
        const byte RX64M_STS_PCK_ETB = 0x17;
        const byte RX64M_STS_PCK_ETB_LEN = 1;

        // End-Of-Header byte;  fixed at 0x03 value
        const byte RX64M_STS_PCK_ETX = 0x03;
        const byte RX64M_STS_PCK_ETX_LEN = 1;

        int RX64M_Sts = 0;

        // Rx and Tx buffer
        byte[] RX64M_RX_Buf;
        byte[] RX64M_TX_Buf;

        // Common STS packet ERROR values
        const byte RX64M_PACKET_ERROR_VAL = 0xC1;
        const byte RX64M_CHECKSUM_ERROR_VAL = 0xC2;
        const byte RX64M_FLOW_ERROR_VAL = 0xC3;

        // Serial communication channel delay for receiving command status packet
        const byte RX64M_RX_DELAY_MS = 100;
        /// <summary>
        /// These delays are bytes, so none can exceed 255 ms. The 2000 ms time out below is a
        /// ushort.
        /// </summary>
        const byte RX64M_RX_DELAY_25MS = 50;
        const ushort RX64M_RX_TIMEOUT_MS = 2000;
        #endregion

        #region Write Operation (Reset Synchronization command sequence) RX64M variables and constant

        // RX64M_DTA COMMAND STATE
        const byte RX64M_DTA_TX_CMD_PACK_STS = 0;                   // RX64M_DTA TX operation
        /// <summary>
        /// Each command's sub-states restart at 0. RX64M_Fsm_Status therefore only has meaning
        /// together with the command currently running.
        /// </summary>
        const byte RX64M_DTA_WAIT_TX_CMD_PACK_STS = 1;              // RX64M_DTA WAIT TX OPERATION TERMINATION
        const byte RX64M_DTA_RX_STS_PACK_STS = 2;                   // RX64M_DTA RX operation
        const byte RX64M_DTA_CHECK_ANSWER_STS = 3;                  // RX64M_DTA Check answer
        const byte RX64M_DTA_WAIT_TX_STS_PACK_STS = 4;              // RX64M_DTA WAIT TX OPERATION TERMINATION
        const byte RX64M_DTA_RX_DATA_PACK_STS = 5;                  // RX64M_DTA RX operation
        const byte RX64M_DTA_CHECK_DATA_ANSWER_STS = 6;             // RX64M_DTA Check answer

        // Command packet definition
        // Read Length-Message code high part
        const byte RX64M_DTA_CMD_PCK_LNH_VAL = 0x00;

        // Read Length-Message code low part
        const byte RX64M_DTA_CMD_PCK_LNL_VAL = 0x01;

        // Define RX64M_DTA command code
        const byte RX64M_DTA_CMD_PCK_COM_VAL = 0x38;

        // Define Checksum code
        const byte RX64M_DTA_CMD_PCK_SUM_VAL = 0xC7;

        // Answer code response
        const byte RX64M_DTA_CMD_PCK_RES_OK = 0x38;
        /// <summary>
        /// Every error result in this file is the OK result with bit 0x80 set, for example 0x38
        /// -&gt; 0xB8 here, 0x13 -&gt; 0x93 and 0x00 -&gt; 0x80.
        /// </summary>
        const byte RX64M_DTA_CMD_PCK_RES_ERR = 0xB8;
        #endregion

        #region PROGRAMMING ENDIANESS RX64M variables and constant

        // RX64M_ENE COMMAND STATE
        const byte RX64M_ENC_TX_CMD_PACK_STS = 0;                   // RX64M_ENE TX operation
        const byte RX64M_ENC_WAIT_TX_STS_PACK_STS = 1;              // RX64M_ENE WAIT TX OPERATION TERMINATION
        const byte RX64M_ENC_RX_STS_PACK_STS = 2;                   // RX64M_ENE RX operation
        const byte RX64M_ENC_CHECK_ANSWER_STS = 3;                  // RX64M_ENE Check answer

        // Command packet definition
        // Read Length-Message code high part
        const byte RX64M_ENC_CMD_PCK_LNH_VAL = 0x00;

        // Read Length-Message code low part
        const byte RX64M_ENC_CMD_PCK_LNL_VAL = 0x02;

        // Define RX64M_ENE command code
        const byte RX64M_ENC_CMD_PCK_COM_VAL = 0x36;

        // Answer code response
        const byte RX64M_ENC_CMD_PCK_RES_OK = 0x36;
        /// <summary>
        /// 0x36 | 0x80 = 0xB6.
        /// </summary>
        const byte RX64M_ENC_CMD_PCK_RES_ERR = 0xB6;    // Must be followed by XTLA code error
        const byte RX64M_ENC_CMD_ENDIAN_ERROR_VAL = 0xD7;   // Endianess select is not correct
        #endregion

        #region FIRST STATUS RX64M variables and constant

        /// <summary>
        /// 14 = SOH + LNH + LNL + COM (4 bytes) + 8 payload bytes + SUM + ETX. This is consistent
        /// with LNL 0x09.
        /// </summary>
        const byte RX64M_FS_CMD_PACK_LEN = 0x0E;        // Define FIRST STATUS RX64M command lenght
        // RX64M_FS COMMAND STATE
        const byte RX64M_FS_TX_CMD_PACK_STS = 0;                    // RX64M_FS TX operation
        const byte RX64M_FS_WAIT_TX_CMD_PACK_STS = 1;               // RX64M_FS WAIT TX OPERATION TERMINATION
        const byte RX64M_FS_RX_STS_PACK_STS = 2;                    // RX64M_FS RX operation
        const byte RX64M_FS_CHECK_STS_ANSWER_AND_TX_STS = 3;        // RX64M_FS Check answer and send status
        const byte RX64M_FS_WAIT_TX_STS_PACK_STS = 4;               // RX64M_FS WAIT TX OPERATION TERMINATION
        const byte RX64M_FS_RX_DATA_PACK_STS = 5;                   // RX64M_FS RX operation
        const byte RX64M_FS_CHECK_DATA_ANSWER_STS = 6;              // RX64M_FS Check answer

        // Command packet definition
        // Read Length-Message code high part
        const byte RX64M_FS_CMD_PCK_LNH_VAL = 0x00;

        // Read Length-Message code low part
        const byte RX64M_FS_CMD_PCK_LNL_VAL = 0x09;

        // Define RX64M_FS command code
        const byte RX64M_FS_CMD_PCK_COM_VAL = 0x32;

        // Define oscillator characteristic values
        const byte RX64M_FS_CMD_PCK_OC1_VAL = 0x00;
        /// <summary>
        /// The four-byte oscillator and counter fields are sent high byte first, in the order
        /// OC1..OC4 and then CC1..CC4.
        /// </summary>
        const byte RX64M_FS_CMD_PCK_OC2_VAL = 0xF4;
        const byte RX64M_FS_CMD_PCK_OC3_VAL = 0x24;
        const byte RX64M_FS_CMD_PCK_OC4_VAL = 0x00;

        // Define MCU oscillator Clock Counter 
        const byte RX64M_FS_CMD_PCK_CC1_VAL = 0x07;
        const byte RX64M_FS_CMD_PCK_CC2_VAL = 0x27;
        const byte RX64M_FS_CMD_PCK_CC3_VAL = 0x0E;
        const byte RX64M_FS_CMD_PCK_CC4_VAL = 0x00;

        // Answer code response
        const byte RX64M_FS_CMD_PCK_RES_OK = 0x32;
        const byte RX64M_FS_CMD_PCK_RES_ERR = 0xB2;         // Must be followed by XTLA code error
        const byte RX64M_INPUT_FREQUENCY_ERROR_VAL = 0xD1;
        const byte RX64M_SYS_CLK_FREQUENCY_ERROR_VAL = 0xD2;
        #endregion

        #region BIT-RATE SELECTION (Reset Synchronization command sequence) RX64M variables and constant

        // RX64M_BRS COMMAND STATE
        const byte RX64M_BRS_TX_CMD_PACK_STS = 0;                   // RX64M_BRS TX operation
        const byte RX64M_BRS_WAIT_TX_STS_PACK_STS = 1;              // RX64M_BRS WAIT TX OPERATION TERMINATION
        const byte RX64M_BRS_RX_STS_PACK_STS = 2;                   // RX64M_BRS RX operation
        const byte RX64M_BRS_CHECK_ANSWER_STS = 3;                  // RX64M_BRS Check answer

        // Command packet definition
        // Read Length-Message code high part
        const byte RX64M_BRS_CMD_PCK_LNH_VAL = 0x00;

        // Read Length-Message code low part
        const byte RX64M_BRS_CMD_PCK_LNL_VAL = 0x05;

        // Define RX64M_BRS command code
        const byte RX64M_BRS_CMD_PCK_COM_VAL = 0x34;

        // Answer code response
        const byte RX64M_BRS_CMD_PCK_RES_OK = 0x34;
        /// <summary>
        /// LNL 5 means the command byte plus a 4-byte bit-rate field.
        /// </summary>
        const byte RX64M_BRS_CMD_PCK_RES_ERR = 0xB4;    // Must be followed by XTLA code error
        const byte RX64M_BRS_BIT_RATE_ERR_VAL = 0xD4;   // Bit-rate selection isn't executed
        #endregion

        #region SYNC command sequence RX64M variables and constant

        // SYNC COMMAND STATE
        const byte RX64M_SYNC_TX_CMD_PACK_STS = 0;                  // SYNC TX operation
        const byte RX64M_SYNC_WAIT_TX_STS_PACK_STS = 1;             // SYNC WAIT TX OPERATION TERMINATION
        const byte RX64M_SYNC_RX_STS_PACK_STS = 2;                  // SYNC RX operation
        const byte RX64M_SYNC_CHECK_ANSWER_STS = 3;                 // SYNC Check answer

        // Command packet definition
        // Read Length-Message code high part
        const byte RX64M_SYNC_CMD_PCK_LNH_VAL = 0x00;

        // Read Length-Message code low part
        const byte RX64M_SYNC_CMD_PCK_LNL_VAL = 0x01;

        // Define RX64M_SYNC command code
        const byte RX64M_SYNC_CMD_PCK_COM_VAL = 0x00;

        // Define Checksum code
        const byte RX64M_SYNC_CMD_PCK_SUM_VAL = 0xFF;

        // Answer code response
        const byte RX64M_SYNC_CMD_PCK_RES_OK = 0x00;
        /// <summary>
        /// With LNL 1 and command 0x00, the sum is 0x01, so SUM is 0x100 - 0x01 = 0xFF.
        /// </summary>
        const byte RX64M_SYNC_CMD_PCK_RES_ERR = 0x80;   // Must be followed by XTLA code error
        const byte RX64M_SYNC_CMD_CON_PROHIBITION_VAL = 0xDC;
        #endregion

        #region ID AUTHENTICATION METHOD SETTINGS command sequence RX64M variables and constant

        // RX64M_IDAMA COMMAND STATE
        const byte RX64M_IDAMA_TX_CMD_PACK_STS = 0;                 // IDA TX operation
        const byte RX64M_IDAMA_WAIT_TX_STS_PACK_STS = 1;            // IDA WAIT TX CMD OPERATION TERMINATION
        const byte RX64M_IDAMA_RX_STS_PACK_STS = 2;                 // IDA RX operation
        const byte RX64M_IDAMA_CHECK_ANSWER_1_STS = 3;              // IDA Check answer
        const byte RX64M_IDAMA_WAIT_TX_STS_1_PACK_STS = 4;          // IDA WAIT TX STS OPERATION TERMINATION
        const byte RX64M_IDAMA_RX_DATA_PACK_STS = 5;                // IDA RX operation
        const byte RX64M_IDAMA_CHECK_DATA_ANSWER_STS = 6;           // IDA Check answer

        // Command packet definition
        // Read Length-Message code high part
        const byte RX64M_IDAMA_CMD_PCK_LNH_VAL = 0x00;

        // Read Length-Message code low part
        const byte RX64M_IDAMA_CMD_PCK_LNL_VAL = 0x01;

        // Define RX64M_IDAMA command code
        const byte RX64M_IDAMA_CMD_PCK_COM_VAL = 0x2C;

        // Define Checksum code
        const byte RX64M_IDAMA_CMD_PCK_SUM_VAL = 0xD3;

        // Answer code response
        const byte RX64M_IDAMA_CMD_PCK_RES_OK = 0x2C;
        /// <summary>
        /// 0x00 + 0x01 + 0x2C = 0x2D, so SUM is 0xD3. The error result is 0x2C | 0x80.
        /// </summary>
        const byte RX64M_IDAMA_CMD_PCK_RES_ERR = 0xAC;  // Must be followed by XTLA code error
        #endregion

        #region Programming RX64M variables and constant

        // RX64M_PRG COMMAND STATE
        const byte RX64M_PRG_TX_CMD_PACK_STS = 0;                   // RX64M_PRG TX operation
        const byte RX64M_PRG_WAIT_TX_STS_PACK_STS = 1;              // RX64M_PRG WAIT TX OPERATION TERMINATION
        const byte RX64M_PRG_RX_STS_PACK_STS = 2;                   // RX64M_PRG RX operation
        const byte RX64M_PRG_CHECK_ANSWER_1_STS = 3;                // RX64M_PRG Check CMD ANSWER operation
        const byte RX64M_PRG_TX_DATA_STS = 4;                       // RX64M_PRG WAIT TX DATA PACK OPERATION TERMINATION
        const byte RX64M_PRG_WAIT_TX_DATA_PACK_STS = 5;             // RX64M_PRG RX operation
        const byte RX64M_PRG_RX_DATA_PACK_STS = 6;                  // RX64M_PRG RX operation
        const byte RX64M_PRG_CHECK_DATA_ANSWER_STS = 7;             // RX64M_PRG Check answer

        // Command packet definition
        // Define Start Of Header code
        const byte RX64M_PRG_CMD_PCK_SOH_VAL = 0x01;   // Steady value
        // Read Length-Message code high part
        const byte RX64M_PRG_CMD_PCK_LNH_VAL = 0x00;
        // Read Length-Message code low part
        const byte RX64M_PRG_CMD_PCK_LNL_VAL = 0x09;
        // Define PRG command code
        const byte RX64M_PRG_CMD_PCK_COM_VAL = 0x13;
        // Define response code position
        const byte RX64M_PRG_CMD_PCK_RES_POS = 3;
        // Define start program high  byte 2 code position
        const byte RX64M_PRG_CMD_PCK_SHH_POS = 4;
        // Define start program high  byte 1 code position
        const byte RX64M_PRG_CMD_PCK_SHL_POS = RX64M_PRG_CMD_PCK_SHH_POS + 1;
        // Define start program low high  byte 2 packet position
        const byte RX64M_PRG_CMD_PCK_SLH_POS = RX64M_PRG_CMD_PCK_SHL_POS + 1;
        // Define start program low  byte 1 packet position
        const byte RX64M_PRG_CMD_PCK_SLL_POS = RX64M_PRG_CMD_PCK_SLH_POS + 1;
        // Define end program high  byte 2 packet position
        const byte RX64M_PRG_CMD_PCK_EHH_POS = RX64M_PRG_CMD_PCK_SLL_POS + 1;
        // Define end program high  byte 1 packet position
        const byte RX64M_PRG_CMD_PCK_EHL_POS = RX64M_PRG_CMD_PCK_EHH_POS + 1;
        // Define end program low high  byte 2 packet position
        const byte RX64M_PRG_CMD_PCK_ELH_POS = RX64M_PRG_CMD_PCK_EHL_POS + 1;
        // Define end program low  byte 1 packet position
        const byte RX64M_PRG_CMD_PCK_ELL_POS = RX64M_PRG_CMD_PCK_ELH_POS + 1;
        // Define Checksum packet position
        const byte RX64M_PRG_CMD_PCK_SUM_POS = RX64M_PRG_CMD_PCK_ELL_POS + 1;
        // Define End Of Header packet position
        const byte RX64M_PRG_CMD_PCK_ETX_POS = RX64M_PRG_CMD_PCK_SUM_POS + 1;


        // Define DATA packet code
        // Define Start Of Data code
        const byte RX64M_PRG_DATA_PCK_SOD_VAL = 0x81;   // Steady value
        // Define DATA packet response code
        const byte RX64M_PRG_DATA_PCK_RES_VAL = 0x13;
        // Define DATA offset index
        const byte RX64M_PRG_CMD_PCK_DATA_OFFSET = 4;

        // Answer code response
        const byte RX64M_PRG_PCK_CMD_RES_OK = 0x13;
        /// <summary>
        /// The command packet above has LNL 9: the command byte plus a 4-byte start address at
        /// positions 4..7 and a 4-byte end address at positions 8..11, each high byte first. SUM
        /// sits at 12 and ETX at 13, consistent with 3 + LNL.
        /// </summary>
        const byte RX64M_PRG_PCK_CMD_RES_ERR = 0x93;                // must be followed by an error response
        const byte RX64M_PRG_ADDRESS_ERROR_VAL = 0xD0;                  // Programmed address not correct
        /// <summary>
        /// 0xDA (protection), 0xE1 (erase) and 0xE2 (program) carry the same meaning across PRG,
        /// ARER, OFSS, ENDS, IDCS, CC and CPS.
        /// </summary>
        const byte RX64M_PRG_PROTECTION_ERROR_VAL = 0xDA;           // Programming protection
        const byte RX64M_PRG_PROGRAM_ERROR_VAL = 0xE2;              // Programming error

        // Number of bytes to be programmed into Flash
        ushort lenght = 0;

        #endregion

        #region AREA ERASURE COMMAND RX64M variables and constant

        // RX64M_ARER COMMAND STATE
        const byte RX64M_ARER_TX_CMD_PACK_STS = 0;                  // RX64M_ARER TX operation
        const byte RX64M_ARER_WAIT_TX_STS_PACK_STS = 1;             // RX64M_ARER WAIT TX OPERATION TERMINATION
        const byte RX64M_ARER_RX_STS_PACK_STS = 2;                  // RX64M_ARER RX operation
        const byte RX64M_ARER_CHECK_ANSWER_STS = 3;                 // RX64M_ARER Check answer

        // Command packet definition
        // Read Length-Message code high part
        const byte RX64M_ARER_CMD_PCK_LNH_VAL = 0x00;

        // Read Length-Message code low part
        const byte RX64M_ARER_CMD_PCK_LNL_VAL = 0x02;

        // Define RX64M_ARER command code
        const byte RX64M_ARER_CMD_PCK_COM_VAL = 0x50;

        // Answer code response
        const byte RX64M_ARER_CMD_PCK_RES_OK = 0x50;
        /// <summary>
        /// LNL 2 carries one area byte (0x00, 0x10 or 0x20 below). 0xD0 equals
        /// RX64M_PRG_ADDRESS_ERROR_VAL, but result and error bytes sit at positions 3 and 4, so the
        /// two do not clash.
        /// </summary>
        const byte RX64M_ARER_CMD_PCK_RES_ERR = 0xD0;   // Must be followed by XTLA code error

        // Erase area value
        const byte RX64M_ARER_ERASE_USER_AREA = 0x00;
        const byte RX64M_ARER_ERASE_USER_BOOT_AREA = 0x10;
        const byte RX64M_ARER_ERASE_DATA_AREA = 0x20;

        // Error code
        const byte RX64M_ARER_CMD_AREA_ERROR = 0xD5;                    // Area code number not correct
        const byte RX64M_ARER_CMD_PROTECTION_ERROR = 0xDA;      // Protection error
        const byte RX64M_ARER_CMD_ERASE_ERROR = 0xE1;           // Erasure area error
        // Time-out Serial communication for area erasure
        const ushort RX64M_ERASE_AREA_SERIAL_TIMEOUT = 10000;           //10 second
        #endregion

        #region OFSS SET COMMAND SEQUENCE RX64M variables and constant

        // RX64M_OFSS COMMAND STATE
        const byte RX64M_OFSS_TX_CMD_PACK_STS = 0;                  // RX64M_OFSS TX operation
        const byte RX64M_OFSS_WAIT_TX_STS_PACK_STS = 1;             // RX64M_OFSS WAIT TX OPERATION TERMINATION
        const byte RX64M_OFSS_RX_STS_PACK_STS = 2;                  // RX64M_OFSS RX operation
        const byte RX64M_OFSS_CHECK_ANSWER_STS = 3;                 // RX64M_OFSS Check answer

        // Command packet definition
        // Read Length-Message code high part
        const byte RX64M_OFSS_CMD_PCK_LNH_VAL = 0x00;

        // Read Length-Message code low part
        const byte RX64M_OFSS_CMD_PCK_LNL_VAL = 0x09;

        // Define RX64M_OFSS command code
        const byte RX64M_OFSS_CMD_PCK_COM_VAL = 0x48;
        // Define OFSn lenght
        const byte RX64M_OFSS_CMD_PCK_OFS_LEN = 0x08;
        // Define OFSn position
        const byte RX64M_OFSS_CMD_PCK_OFS_POS = 0x04;
        // Define check sum position
        const byte RX64M_OFSS_CMD_PCK_SUM_POS = 0x0C;
        // Define end Of Header position
        const byte RX64M_OFSS_CMD_PCK_ETX_POS = RX64M_OFSS_CMD_PCK_SUM_POS + 1;

        // Answer code response
        const byte RX64M_OFSS_CMD_PCK_RES_OK = 0x48;
        /// <summary>
        /// LNL 9 is the command byte plus 8 OFS bytes at positions 4..11, so SUM is at 12 (0x0C)
        /// and ETX at 13.
        /// </summary>
        const byte RX64M_OFSS_CMD_PCK_RES_ERR = 0xC8;   // Must be followed by XTLA code error
        // Error code
        const byte RX64M_OFSS_CMD_ERASE_ERROR = 0xE1;           // Erasure area error
        const byte RX64M_OFSS_CMD_PROGRAM_ERROR = 0xE2;     // Writing area error
        #endregion

        #region END SET COMMAND SEQUENCE RX64M variables and constant

        // RX64M_ENDS COMMAND STATE
        const byte RX64M_ENDS_TX_CMD_PACK_STS = 0;                  // RX64M_ENDS TX operation
        const byte RX64M_ENDS_WAIT_TX_STS_PACK_STS = 1;             // RX64M_ENDS WAIT TX OPERATION TERMINATION
        const byte RX64M_ENDS_RX_STS_PACK_STS = 2;                  // RX64M_ENDS RX operation
        const byte RX64M_ENDS_CHECK_ANSWER_STS = 3;                 // RX64M_ENDS Check answer

        // Command packet definition
        // Read Length-Message code high part
        const byte RX64M_ENDS_CMD_PCK_LNH_VAL = 0x00;

        // Read Length-Message code low part
        const byte RX64M_ENDS_CMD_PCK_LNL_VAL = 0x02;

        // Define RX64M_ENDS command code
        const byte RX64M_ENDS_CMD_PCK_COM_VAL = 0x4A;
        // Define END marker position
        const byte RX64M_ENDS_CMD_PCK_END_POS = 0x04;
        // Define check sum position
        const byte RX64M_ENDS_CMD_PCK_SUM_POS = 0x05;
        // Define end Of Header position
        const byte RX64M_ENDS_CMD_PCK_ETX_POS = RX64M_ENDS_CMD_PCK_SUM_POS + 1;

        // Answer code response
        const byte RX64M_ENDS_CMD_PCK_RES_OK = 0x4A;
        /// <summary>
        /// LNL 2 is the command byte plus one END marker at position 4, so SUM is at 5 and ETX at
        /// 6.
        /// </summary>
        const byte RX64M_ENDS_CMD_PCK_RES_ERR = 0xCA;   // Must be followed by XTLA code error

        // Error code
        const byte RX64M_ENDS_CMD_ERASE_ERROR = 0xE1;           // Erasure area error
        const byte RX64M_ENDS_CMD_PROGRAM_ERROR = 0xE2;     // Writing area error
        #endregion

        #region IDIS SET COMMAND SEQUENCE RX64M variables and constant

        // RX64M_IDCS COMMAND STATE
        const byte RX64M_IDCS_TX_CMD_PACK_STS = 0;                  // RX64M_IDCS TX operation
        const byte RX64M_IDCS_WAIT_TX_STS_PACK_STS = 1;             // RX64M_IDCS WAIT TX OPERATION TERMINATION
        const byte RX64M_IDCS_RX_STS_PACK_STS = 2;                  // RX64M_IDCS RX operation
        const byte RX64M_IDCS_CHECK_ANSWER_STS = 3;                 // RX64M_IDCS Check answer

        // Command packet definition
        // Read Length-Message code high part
        const byte RX64M_IDCS_CMD_PCK_LNH_VAL = 0x00;

        // Read Length-Message code low part
        const byte RX64M_IDCS_CMD_PCK_LNL_VAL = 0x11;

        // Define RX64M_IDCS command code
        const byte RX64M_IDCS_CMD_PCK_COM_VAL = 0x2A;
        // Define IDCx position
        const byte RX64M_IDCS_CMD_PCK_IDC_POS = 0x04;
        // Define check sum position
        const byte RX64M_IDCS_CMD_PCK_SUM_POS = 20;
        // Define end Of Header position
        const byte RX64M_IDCS_CMD_PCK_ETX_POS = RX64M_IDCS_CMD_PCK_SUM_POS + 1;

        // Answer code response
        const byte RX64M_IDCS_CMD_PCK_RES_OK = 0x2A;
        /// <summary>
        /// LNL 0x11 (17) is the command byte plus 16 ID bytes at positions 4..19, so SUM is at 20
        /// and ETX at 21.
        /// </summary>
        const byte RX64M_IDCS_CMD_PCK_RES_ERR = 0xAA;       // Must be followed by XTLA code error

        // Error code
        const byte RX64M_IDCS_CMD_PROTECTION_ERROR = 0xDA;      // Protection error
        const byte RX64M_IDCS_CMD_ERASE_ERROR = 0xE1;           // Erasure area error
        const byte RX64M_IDCS_CMD_PROGRAM_ERROR = 0xE2;     // Writing area error
        #endregion

        #region IDIA SET COMMAND SEQUENCE RX64M variables and constant

        // RX64M_IDCA COMMAND STATE
        const byte RX64M_IDCA_TX_CMD_PACK_STS = 0;                  // RX64M_IDCA TX operation
        const byte RX64M_IDCA_WAIT_TX_CMD_PACK_STS = 1;             // RX64M_IDCA WAIT TX CMD OPERATION TERMINATION
        const byte RX64M_IDCA_RX_STS_PACK_STS = 2;                  // RX64M_IDCA RX operation
        const byte RX64M_IDCA_CHECK_ANSWER_STS = 3;                 // RX64M_IDCA Check answer
        const byte RX64M_IDCA_WAIT_TX_STS_PACK_STS = 4;             // RX64M_IDCA WAIT TX STS OPERATION TERMINATION
        const byte RX64M_IDCA_RX_DATA_PACK_STS = 5;                 // RX64M_IDCA RX operation
        const byte RX64M_IDCA_CHECK_DATA_ANSWER_STS = 6;            // RX64M_IDCA Check answer

        // Command packet definition
        // Read Length-Message code high part
        const byte RX64M_IDCA_CMD_PCK_LNH_VAL = 0x00;

        // Read Length-Message code low part
        const byte RX64M_IDCA_CMD_PCK_LNL_VAL = 0x01;

        // Define RX64M_IDCA command code
        const byte RX64M_IDCA_CMD_PCK_COM_VAL = 0x2B;

        // Define Checksum code
        const byte RX64M_IDCA_CMD_PCK_SUM_VAL = 0xD4;
        // Define ETX code
        const byte RX64M_IDCA_CMD_PCK_ETX_VAL = 0x03;

        // Answer code response
        const byte RX64M_IDCA_CMD_PCK_RES_OK = 0x2B;
        /// <summary>
        /// 0x00 + 0x01 + 0x2B = 0x2C, so SUM is 0xD4. The ETX value matches RX64M_CMD_PCK_ETX.
        /// </summary>
        const byte RX64M_IDCA_CMD_PCK_RES_ERR = 0xAB;   // Must be followed by XTLA code error

        /// <summary>
        /// These alias the common error values, so changing RX64M_PACKET_ERROR_VAL and its siblings
        /// also changes IDCA and CC.
        /// </summary>
        const byte RX64M_IDCA_CMD_PACK_ERROR = RX64M_PACKET_ERROR_VAL;          // Packet format isn't correct
        const byte RX64M_IDCA_CMD_CKSUM_ERROR = RX64M_CHECKSUM_ERROR_VAL;           // Checksum Error
        const byte RX64M_IDCA_CMD_FLOW_ERROR = RX64M_FLOW_ERROR_VAL;                // Flow Error
        const byte RX64M_IDCA_CMD_PROT_ERROR = 0xDA;                                // Protect Error

        #endregion

        #region COMPARE OPERATION COMMAND RX64M variables and constant

        // RX64M_CC COMMAND STATE
        const byte RX64M_CC_TX_CMD_PACK_STS = 0;                    // RX64M_CC TX operation
        const byte RX64M_CC_WAIT_TX_STS_PACK_STS = 1;               // RX64M_CC WAIT TX OPERATION TERMINATION
        const byte RX64M_CC_RX_STS_PACK_STS = 2;                    // RX64M_CC RX operation
        const byte RX64M_CC_CHECK_ANSWER_STS = 3;                   // RX64M_CC Check answer

        // Command packet definition
        // Read Length-Message code high part
        const byte RX64M_CC_CMD_PCK_LNH_VAL = 0x00;

        // Read Length-Message code low part
        const byte RX64M_CC_CMD_PCK_LNL_VAL = 0x01;

        // Define RX64M_CC command code
        const byte RX64M_CC_CMD_PCK_COM_VAL = 0x1C;

        // Define Checksum code
        const byte RX64M_CC_CMD_PCK_SUM_VAL = 0xE3;
        // Define ETX code
        const byte RX64M_CC_CMD_PCK_ETX_VAL = 0x03;

        // Answer code response
        const byte RX64M_CC_CMD_PCK_RES_OK = 0x1C;
        /// <summary>
        /// 0x00 + 0x01 + 0x1C = 0x1D, so SUM is 0xE3. The error result is 0x1C | 0x80 = 0x9C.
        /// </summary>
        const byte RX64M_CC_CMD_PCK_RES_ERR = 0x9C; // Must be followed by XTLA code error
        // Error code
        const byte RX64M_CC_CMD_PACKET_ERROR = RX64M_PACKET_ERROR_VAL;          // Packet format isn't correct
        const byte RX64M_CC_CMD_CHECKSUM_ERROR = RX64M_CHECKSUM_ERROR_VAL;  // Checksum Error
        const byte RX64M_CC_CMD_FLOW_ERROR = RX64M_FLOW_ERROR_VAL;              // Flow Error
        const byte RX64M_CC_CMD_PROTECTION_ERROR = 0xDA;            // Protection error
        const byte RX64M_CC_CMD_NON_BLANK_ERROR = 0xE0;             // Non Blank error
        const byte RX64M_CC_CMD_ERASE_ERROR = 0xE1;             // Erasure area error
        const byte RX64M_CC_CMD_PROGRAM_ERROR = 0xE2;           // Writing area error

        #endregion

        #region CHIP PROTECT SET COMMAND SEQUENCE RX64M variables and constant

        // RX64M_CPS COMMAND STATE
        const byte RX64M_CPS_TX_CMD_PACK_STS = 0;                   // RX64M_CPS TX operation
        const byte RX64M_CPS_WAIT_TX_STS_PACK_STS = 1;              // RX64M_CPS WAIT TX OPERATION TERMINATION
        const byte RX64M_CPS_RX_STS_PACK_STS = 2;                   // RX64M_CPS RX operation
        const byte RX64M_CPS_CHECK_ANSWER_STS = 3;                  // RX64M_CPS Check answer

        // Command packet definition
        // Read Length-Message code high part
        const byte RX64M_CPS_CMD_PCK_LNH_VAL = 0x00;

        // Read Length-Message code low part
        const byte RX64M_CPS_CMD_PCK_LNL_VAL = 0x02;

        // Define RX64M_CPS command code
        const byte RX64M_CPS_CMD_PCK_COM_VAL = 0x20;
        // Define Sec position
        const byte RX64M_CPS_CMD_PCK_SEC_POS = 0x04;
        // Define check sum position
        const byte RX64M_CPS_CMD_PCK_SUM_POS = 0x05;
        // Define end Of Header position
        const byte RX64M_CPS_CMD_PCK_ETX_POS = RX64M_CPS_CMD_PCK_SUM_POS + 1;

        // Answer code response
        const byte RX64M_CPS_CMD_PCK_RES_OK = 0x20;
        /// <summary>
        /// LNL 2 is the command byte plus one SEC byte at position 4, so SUM is at 5 and ETX at 6.
        /// </summary>
        const byte RX64M_CPS_CMD_PCK_RES_ERR = 0xA0;    // Must be followed by XTLA code error
        // Error code
        const byte RX64M_CPS_CMD_PROTECTION_ERROR = 0xDA;               // Protection error
        const byte RX64M_CPS_CMD_ERASE_ERROR = 0xE1;                        // Erasure area error
        const byte RX64M_CPS_CMD_PROGRAM_ERROR = 0xE2;              // Writing area error
        #endregion
    }

}
