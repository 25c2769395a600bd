/*
 * Runs the board bootloader sequence as a state machine that advances one step per call of
 * sBootloaderFSMStart. Each call runs the handler for the current vfActualState, and that
 * handler's result picks the next state: 1 moves forward, 128 falls back to state 0, and any other
 * value keeps the state so the handler runs again on the next call. Every state change goes
 * through sTransitionFSM, which clears the per-state counters and restarts the timer. The steps
 * are init checks of COM settings and, in program-only mode, of the firmware file, then device
 * configuration and connection, reset into boot mode, COM open and bit-rate setup, inquiry,
 * programming, closing the port and a final reset. Progress and error text reach the caller
 * through vfFSMProgressHandle and vfFSMErrorHandle.
 */
using System;
using System.IO.Ports;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace M5FlashLib
{
    public partial class FSMBoot
    {
        /// <summary>
        /// Sets vfActualState to aInqCmd and clears the per-state bookkeeping: RX64M_Fsm_Status and
        /// vfAutoAdjBitRateRepeat return to 0 and StartTimer runs. Every state therefore starts
        /// with fresh counters and a fresh timer. Re-entering the same state also resets them, but
        /// writes no log line.
        /// </summary>
        private void sTransitionFSM(ref byte aInqCmd) 
        {
            try 
            {
                // The comparison runs before the assignment below, so a log line appears only for
                // a real change of state, and only with detailed logging on.
                if (aInqCmd != vfActualState && FlashVar.LogDettagliato)
                {
                    Log("Boot loader FSM new state: " + aInqCmd.ToString());
                }

                vfActualState = aInqCmd;
                RX64M_Fsm_Status = 0;
                vfAutoAdjBitRateRepeat = 0;
                StartTimer();
            } 
            catch (Exception ex) 
            {
                // Exceptions are reported, not rethrown. The message joins the type name, source,
                // stack trace and message and shows them through Module1.MsgErr. If StartTimer
                // throws, vfActualState has already been updated.
                vfStrErrorString = "Class name: " + Information.TypeName(this).ToString() + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
                Module1.MsgErr(vfStrErrorString);
            }
        }

        /// <summary>
        /// Runs one FSM step and returns the state after it. A handler result of 1 advances the
        /// machine. A result of 128 moves to state 0, usually with vfFSMErrorHandle already holding
        /// the reason. Any other result leaves the state alone, so the caller must keep calling
        /// until the state settles. _Swsm times the span from the EEPROM step to the unmount step,
        /// and board_current is passed by reference to the handlers that need board data.
        /// </summary>
        public ushort sBootloaderFSMStart(ref Stopwatch _Swsm, ref Board.Board_desc board_current) 
        {
            // result holds each handler's result and is finally overwritten with the state. Its
            // default of 0 matters in cfFSM_RESET, where no branch may assign it; 0 is neither 1
            // nor 128, so the state stays put.
            ushort result = default(ushort);
            byte nextState;
            ushort command;
            try 
            {
                switch (vfActualState) 
                {
                    case cfFSM_INIT: 
                        // A failed init goes to state 0, and the checks in sBootloaderFSMInit fill
                        // vfFSMErrorHandle. All three boot-mode branches choose state 18, so after
                        // a good init the mode does not change the next state.
                        if (sBootloaderFSMInit(ref board_current)) 
                        {
                            switch (vfBootModeActive) 
                            {
                                case eBootModes.cfERASE_ONLY: 
                                    nextState = 18;
                                    sTransitionFSM(ref nextState);
                                    break;
                                case eBootModes.cfCONFIGURE: 
                                    nextState = 18;
                                    sTransitionFSM(ref nextState);
                                    break;
                                default: 
                                    nextState = 18;
                                    sTransitionFSM(ref nextState);
                                    break;
                            }
                        }
                        else 
                        {
                            nextState = 0;
                            sTransitionFSM(ref nextState);
                        }
                        break;
                    case cfFSM_FTDIEEPROM: 
                        if (sFTDIEEPROMWrite(ref board_current)) 
                        {
                            // The stopwatch restarts only after a successful EEPROM write. The
                            // time logged in cfFSM_UNMOUNTUSB therefore runs from this point until
                            // the unmount completes.
                            _Swsm.Reset();
                            _Swsm.Start();
                            nextState = 19;
                            sTransitionFSM(ref nextState);
                        }
                        else 
                        {
                            nextState = 0;
                            sTransitionFSM(ref nextState);
                        }
                        break;
                    case cfFSM_UNMOUNTUSB: 
                        // Results other than 1 and 128 keep this state, so sUnmountUSB is polled
                        // on each call until it reports done or failed.
                        result = sUnmountUSB();
                        if (result == 1) 
                        {
                            _Swsm.Stop();
                            // The "0" format rounds the elapsed milliseconds to a whole number;
                            // for example, 1234.6 is logged as "1235".
                            Log("cfFSM_UNMOUNTUSB in " + Strings.Format(_Swsm.Elapsed.TotalMilliseconds, "0"));
                            // Configure mode continues at state 17, and every other mode at state
                            // 16. State 17 is also where cfFSM_USERBOOTAFTERRESET leads.
                            if (vfBootModeActive == eBootModes.cfCONFIGURE) 
                            {
                                nextState = 17;
                                sTransitionFSM(ref nextState);
                            }
                            else 
                            {
                                nextState = 16;
                                sTransitionFSM(ref nextState);
                            }
                        }
                        else if (result == 128) 
                        {
                            nextState = 0;
                            sTransitionFSM(ref nextState);
                        }
                        break;
                    case cfFSM_USBCONN: 
                        // To go on, the connection check must succeed and vfCOMHandle must then
                        // report its EEPROM as OK; either failure falls to state 0.
                        if (sFTDIConnState(ref board_current))
                        {
                            // In erase-only mode the micros fitted on the board must fit the
                            // selected micro. A board with only RX21A accepts micro 0, a board
                            // with only RX64M accepts micro 1, and a board with both accepts any
                            // value. An unrecognised board result fails without setting error
                            // text.
                            if (vfCOMHandle.vfFTDICEEPROM_OK & vfBootModeActive == eBootModes.cfERASE_ONLY) 
                            {
                                switch (Board.Check_micro_board(ref board_current)) 
                                {
                                    case Board.microOnBoard.RX21A_ONLY: 
                                        {
                                            if (micro == 0) 
                                            {
                                                nextState = 32;
                                                sTransitionFSM(ref nextState);
                                            }
                                            else 
                                            {
                                                // The message names the micro that the current micro
                                                // value asks for and that this board lacks.
                                                vfFSMErrorHandle = "This board doesn't have RX64M processor..";
                                                nextState = 0;
                                                sTransitionFSM(ref nextState);
                                            }
                                            break;
                                        }
                                    case Board.microOnBoard.RX64M_ONLY: 
                                        {
                                            if (micro == 1) 
                                            {
                                                nextState = 32;
                                                sTransitionFSM(ref nextState);
                                            }
                                            else 
                                            {
                                                vfFSMErrorHandle = "This board doesn't have RX21A processor..";
                                                nextState = 0;
                                                sTransitionFSM(ref nextState);
                                            }
                                            break;
                                        }
                                    case Board.microOnBoard.RX21A_AND_RX64M: 
                                        {
                                            nextState = 32;
                                            sTransitionFSM(ref nextState);
                                            break;
                                        }
                                    default: 
                                        {
                                            nextState = 0;
                                            sTransitionFSM(ref nextState);
                                            break;
                                        }
                                }
                            }
                            else if (vfCOMHandle.vfFTDICEEPROM_OK & vfBootModeActive != eBootModes.cfERASE_ONLY) 
                            {
                                nextState = 32;
                                sTransitionFSM(ref nextState);
                            }
                            else 
                            {
                                nextState = 0;
                                sTransitionFSM(ref nextState);
                            }
                        }
                        else 
                        {
                            nextState = 0;
                            sTransitionFSM(ref nextState);
                        }
                        break;
                    case cfFSM_RESET: 
                        // Only a board with both micros resets with the second flag true;
                        // single-micro boards pass false. A board result matching no case leaves
                        // result at 0, so the state is kept and the reset is tried again on the
                        // next call.
                        switch (Board.Check_micro_board(ref board_current)) 
                        {
                            case Board.microOnBoard.RX21A_ONLY: 
                                {
                                    result = sMicroResetState(true, false);
                                    break;
                                }
                            case Board.microOnBoard.RX64M_ONLY: 
                                {
                                    result = sMicroResetState(true, false);
                                    break;
                                }
                            case Board.microOnBoard.RX21A_AND_RX64M: 
                                {
                                    result = sMicroResetState(true, true);
                                    break;
                                }
                        }
                        if (result == 1) 
                        {
                            nextState = 33;
                            sTransitionFSM(ref nextState);
                        }
                        else if (result == 128) 
                        {
                            nextState = 0;
                            sTransitionFSM(ref nextState);
                        }
                        break;
                    case cfFSM_BOOTMODE: 
                        // A successful boot-mode entry moves to state 24; 128 aborts to state 0.
                        result = sBootModeState(ref board_current);
                        if (result == 1) 
                        {
                            nextState = 24;
                            sTransitionFSM(ref nextState);
                        }
                        else if (result == 128) 
                        {
                            nextState = 0;
                            sTransitionFSM(ref nextState);
                        }
                        break;
                    case cfFSM_OPENCOM: 
                        // The FTDI object is closed before the COM port opens only when PrgCaller
                        // is 0. Other callers open the port with the FTDI object as it is.
                        if (vfCOMHandle.PrgCaller == 0) 
                        {
                            vfCOMHandle.FTDI_ObjClose("cfFSM_OPENCOM");
                        }

                        // fOpenComState is polled like the other handlers: 1 moves to state 21,
                        // 128 goes to state 0, and other values retry.
                        result = fOpenComState();
                        if (result == 1) 
                        {
                            nextState = 21;
                            sTransitionFSM(ref nextState);
                        }
                        else if (result == 128) 
                        {
                            nextState = 0;
                            sTransitionFSM(ref nextState);
                        }
                        break;
                    case cfFSM_COMBAUDRATE: 
                        // NewBaudRateValue 96 is the value NewBaudRateCom applies in this state.
                        // vfCPUSelect, set by the firmware check, is handed to sRtsIOEnable before
                        // the rate change.
                        vfCOMHandle.NewBaudRateValue = 96;
                        vfCOMHandle.sRtsIOEnable(ref vfCPUSelect);
                        if (vfCOMHandle.NewBaudRateCom()) 
                        {
                            // Clearing the input buffer drops bytes received before the rate
                            // change, so the next state reads only new data.
                            vfCOMHandle.ResetInbuff();
                            nextState = 48;
                            sTransitionFSM(ref nextState);
                            // After a successful change the handle is loaded with
                            // vfProgrammingBaudRate. That value was already validated by
                            // fCheckBaudRate during init, and the bit-rate states that follow use
                            // it.
                            vfCOMHandle.NewBaudRateValue = vfProgrammingBaudRate;
                        }
                        else 
                        {
                            vfFSMErrorHandle = "New bit rate selection - COM problem error";
                            nextState = 0;
                            sTransitionFSM(ref nextState);
                        }
                        break;
                    case cfFSM_BITRATEADJUST: 
                        // On success the input is cleared and the state set to 49 before inquiry
                        // command 49 is sent. The timer restarted by sTransitionFSM is therefore
                        // already running when the command goes out.
                        result = fBitRateAdjustState();
                        if (result == 1) 
                        {
                            vfCOMHandle.ResetInbuff();
                            nextState = 49;
                            sTransitionFSM(ref nextState);
                            command = 49;
                            sSendInqCommand(ref command);
                        }
                        else if (result == 128) 
                        {
                            nextState = 0;
                            sTransitionFSM(ref nextState);
                        }
                        break;
                    case cfFSM_BITRATEADJUSTEND: 
                        // After the bit-rate step, micro 0 starts the inquiry sub-FSM at 0 and
                        // moves to state 64. Micro 1 sets the RX64M status to 0 and moves to state
                        // 65. Any other micro value leaves the state unchanged even though the
                        // step succeeded.
                        result = fBitRateAdjustEndState(ref board_current);
                        if (result == 1) 
                        {
                            if (micro == 0) 
                            {
                                command = 0;
                                sTransInqFSM(ref command);
                                nextState = 64;
                                sTransitionFSM(ref nextState);
                            }
                            else if (micro == 1) 
                            {
                                nextState = 0;
                                RX64M_change_sts(ref nextState);
                                nextState = 65;
                                sTransitionFSM(ref nextState);
                            }
                        }
                        else if (result == 128) 
                        {
                            nextState = 0;
                            sTransitionFSM(ref nextState);
                        }
                        break;
                    case FSM_RX64M_FSM_STS: 
                        // RX64M_FSM keeps its own sub-state, and RX64M_Fsm_Status is cleared on
                        // every transition. Success jumps to state 101, the same state that
                        // follows programming.
                        result = RX64M_FSM();
                        if (result == 1) 
                        {
                            nextState = 101;
                            sTransitionFSM(ref nextState);
                        }
                        else if (result == 128) 
                        {
                            nextState = 0;
                            sTransitionFSM(ref nextState);
                        }
                        break;
                    case cfFSM_WAITINQUIRY: 
                        // A finished inquiry leads to state 80, which runs straight through on the
                        // next call.
                        result = fWaitInquiryState();
                        if (result == 1) 
                        {
                            nextState = 80;
                            sTransitionFSM(ref nextState);
                        }
                        else if (result == 128) 
                        {
                            nextState = 0;
                            sTransitionFSM(ref nextState);
                        }
                        break;
                    // State 80 completes within one call. It always starts the programming sub-FSM
                    // at 0. Erase-only mode then skips ahead to state 101, and every other mode
                    // goes to state 96 to program.
                    case 80: 
                        command = 0;
                        sTransProgramFSM(ref command);
                        if (vfBootModeActive == eBootModes.cfERASE_ONLY) 
                        {
                            nextState = 101;
                            sTransitionFSM(ref nextState);
                        }
                        else 
                        {
                            nextState = 96;
                            sTransitionFSM(ref nextState);
                        }
                        break;
                    case cfFSM_PROGRAMMING: 
                        // fWaitProgrammingState is polled until it returns 1, which leads to state
                        // 101, or 128, which leads to state 0.
                        result = fWaitProgrammingState();
                        if (result == 1) 
                        {
                            nextState = 101;
                            sTransitionFSM(ref nextState);
                        }
                        else if (result == 128) 
                        {
                            nextState = 0;
                            sTransitionFSM(ref nextState);
                        }
                        break;
                    case cfFSM_CLOSESERIAL: 
                        // Once the serial port is closed, the machine moves to state 112 for the
                        // reset after programming.
                        result = fCloseSerialState();
                        if (result == 1) 
                        {
                            nextState = 112;
                            sTransitionFSM(ref nextState);
                        }
                        else if (result == 128) 
                        {
                            nextState = 0;
                            sTransitionFSM(ref nextState);
                        }
                        break;
                    case cfFSM_RESETAFTERPROGRAMMING: 
                        // The value 128 here is a state number, set after a successful reset. It
                        // is separate from the 128 result code that means failure.
                        result = fMicroResetAfterProgrState();
                        if (result == 1) 
                        {
                            nextState = 128;
                            sTransitionFSM(ref nextState);
                        }
                        else if (result == 128) 
                        {
                            nextState = 0;
                            sTransitionFSM(ref nextState);
                        }
                        break;
                    case cfFSM_USERBOOTAFTERRESET: 
                        // A successful user-boot step returns to state 17, the same state
                        // configure mode reaches after unmounting.
                        result = fUserBootModeState();
                        if (result == 1) 
                        {
                            nextState = 17;
                            sTransitionFSM(ref nextState);
                        }
                        else if (result == 128) 
                        {
                            nextState = 0;
                            sTransitionFSM(ref nextState);
                        }
                        break;
                    default: 
                        {
                            // Any unlisted state value sets an error text and drops to state 0.
                            vfFSMErrorHandle = "Software problem! Developer, what did you do?";
                            nextState = 0;
                            sTransitionFSM(ref nextState);
                            break;
                        }
                }
                // The handler result is discarded at this point. The caller sees only the
                // post-step state; for example, a handler returning 128 yields a return value of
                // 0.
                result = vfActualState;
            } 
            catch (Exception ex) 
            {
                vfStrErrorString = "Class name: " + Information.TypeName(this).ToString() + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
                Module1.MsgErr(vfStrErrorString);
                // Even after an exception the caller gets the current state, not a handler code.
                result = vfActualState;
            }
            return result;
        }

        /// <summary>
        /// Closes the serial port through vfCOMHandle. If the handle was never created, the call
        /// does nothing.
        /// </summary>
        public void sBootloaderCloseSerial()
        {
            try 
            {
                if (!(vfCOMHandle == null)) 
                {
                    vfCOMHandle.sCloseSerialPort();
                }
            } 
            catch (Exception ex) 
            {
                vfStrErrorString = "Class name: " + Information.TypeName(this).ToString() + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
                Module1.MsgErr(vfStrErrorString);
            }
        }

        /// <summary>
        /// Same guard as sBootloaderCloseSerial, but calls the handle's separate sKillSerialPort
        /// method.
        /// </summary>
        public void sBootloaderKillSerial() 
        {
            try 
            {
                if (!(vfCOMHandle == null)) 
                {
                    vfCOMHandle.sKillSerialPort();
                }
            } 
            catch (Exception ex) 
            {
                vfStrErrorString = "Class name: " + Information.TypeName(this).ToString() + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
                Module1.MsgErr(vfStrErrorString);
            }
        }

        /// <summary>
        /// Init step for the FSM. It clears the progress, error and sub-FSM state, checks the COM
        /// port and baud rate, and in program-only mode loads and checks the firmware for micro 0
        /// or micro 1. Any other micro value fails. Erase-only and configure modes pass without a
        /// file check. The result is true only when every applicable check passes.
        /// </summary>
        private bool sBootloaderFSMInit(ref Board.Board_desc board_current) 
        {
            bool result = false;
            try 
            {
                // This sets vfActualState to 0. The caller's transition right afterwards
                // overwrites it with 18 or 0.
                sPrg_InitVar();
                if (!fPrg_BootNewComCheck()) 
                {
                    return result;
                }
                if (vfBootModeActive == eBootModes.cfPROGRAM_ONLY) 
                {
                    if (micro == 0) 
                    {
                        if (!fPrg_BootNewFwCheck_RX21A(ref board_current)) 
                        {
                            return result;
                        }
                    }
                    else if (micro == 1) 
                    {
                        if (!fPrg_BootNewFwCheck_RX64M(ref board_current)) 
                        {
                            return result;
                        }
                    }
                    else 
                    {
                        return result;
                    }
                }
                result = true;
            } 
            catch (Exception ex) 
            {
                vfStrErrorString = "Class name: " + Information.TypeName(this).ToString() + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
                Module1.MsgErr(vfStrErrorString);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Clears the error text, progress fields and the main, inquiry and programming states to
        /// 0, so text from a previous run does not carry into the new one.
        /// </summary>
        public void sPrg_InitVar()
        {
            try 
            {
                vfFSMErrorHandle = "";
                vfFSMProgressHandle.ProgressStr = "";
                vfFSMProgressHandle.ProgressBar = 0;
                vfFSMProgressHandle.Verbose = false;
                vfActualState = 0;
                vfInquiryState = 0;
                vfProgrammingState = 0;
            } 
            catch (Exception ex) 
            {
                vfStrErrorString = "Class name: " + Information.TypeName(this).ToString() + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
                Module1.MsgErr(vfStrErrorString);
            }
        }

        public bool fPrg_BootNewComCheck() 
        {
            bool result = false;
            try 
            {
                // The selected port is copied into the COM handle before the check. BoardConnected
                // is preset to 0x0F ahead of the connection step.
                vfCOMHandle.vfComPort = vfComPort;

                Board.BoardConnected = 0x0F;
                // Operators.CompareString treats null as an empty string, so both a null port and
                // "" count as not selected.
                if (Operators.CompareString(vfCOMHandle.vfComPort, null, false) == 0) 
                {
                    vfFSMErrorHandle = "COM port not selected";
                    result = false;
                }
                else 
                {
                    // The programming rate is stored in the handle first, and fCheckBaudRate then
                    // runs to validate the rate.
                    vfCOMHandle.NewBaudRateValue = vfProgrammingBaudRate;
                    if (!fCheckBaudRate()) 
                    {
                        vfFSMErrorHandle = "New bit rate selection - Baud rate value error";
                        result = false;
                    }
                    else 
                    {
                        result = true;
                    }
                }

            } 
            catch (Exception ex) 
            {
                vfStrErrorString = "Class name: " + Information.TypeName(this).ToString() + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
                Module1.MsgErr(vfStrErrorString);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Chooses the RX21A or RX64M firmware check by the enum passed in; this parameter hides
        /// the class field micro. Any other enum value returns false. Exceptions are swallowed and
        /// also give false, with no error text set.
        /// </summary>
        public bool fPrg_BootNewFwCheck(Board.EnumMicroType micro, ref Board.Board_desc board_current)
        {
            bool result = false;
            try
            {
                switch (micro) 
                {
                    case Board.EnumMicroType.RX21A:
                        result = fPrg_BootNewFwCheck_RX21A(ref board_current);
                        break;
                    case Board.EnumMicroType.RX64M:
                        result = fPrg_BootNewFwCheck_RX64M(ref board_current);
                        break;
                }                
            }
            catch (Exception)
            {
            }
            return result;
        }

        //FIRNWARE CHECK
        public bool fPrg_BootNewFwCheck_RX21A(ref Board.Board_desc board_current)
        {
            // Checks a firmware file for the RX21A user boot area. It sizes the area, has
            // vfMOTHandle parse the file, limits the file's size, board ID and micro index, checks
            // that the board has an RX21A, then sets vfCPUSelect and the success text.
            int endvfProgramAddress = 0;
            bool result = false;
            try 
            {
                // Size and addresses are cleared first, so a failed check leaves vfFirmwareSize at
                // 0.
                vfFirmwareSize = 0;
                vfProgramAddress = 0x00;
                vfStartAddress = 0x00;
                vfMemoryProgrammed = 0x00;

                vfStartAddress = cfMEM_USER_BOOT_START_ADDR_RX21A;
                // The end address is inclusive, so the size is end minus start plus 1. For
                // example, a start of 0x1000 and an end of 0x1FFF give 4096 bytes.
                endvfProgramAddress = (int)(cfMEM_USERBOOTENDADDR - vfStartAddress + 1);

                vfProgramAddress = vfStartAddress;

                // A negative size means the end address lies below the start, and the check stops
                // with an error.
                if (endvfProgramAddress < 0) 
                {
                    vfFSMErrorHandle = "User boot area programming - Memory size error";
                    result = false;
                    return result;
                }
                // A null or empty path fails, because CompareString treats both as empty.
                if (Operators.CompareString(vfPathNameFileName, null, false) == 0) 
                {
                    vfFSMErrorHandle = "Name file or path file error";
                    result = false;
                    return result;
                }

                vfMOTHandle.micro = 0;
                vfMOTHandle.vfPathNameFileName = vfPathNameFileName;

                // Drops the last four characters and upper-cases the rest. For example,
                // "c:\fw\app.mot" becomes "C:\FW\APP", and the next line adds ".bin". A path
                // shorter than four characters makes the length negative, Mid throws, and the
                // catch returns false.
                vfPathNameFileNameBin = Strings.Mid(Strings.UCase(vfPathNameFileName), 1, Strings.Len(vfPathNameFileName) - 4);
                
                vfMOTHandle.vfPathNameFileNameBin = vfPathNameFileNameBin + ".bin";
                vfMOTHandle.vfFileBinGenEnabled = false;
                
                // MotHandleMain parses the file for board_current. On failure its own error text
                // becomes the FSM error.
                if (!vfMOTHandle.MotHandleMain(board_current))
                {
                    vfFSMErrorHandle = vfMOTHandle.vfMOTErrorHandle;
                    result = false;
                    return result;
                }

                vfFirmwareSize = vfMOTHandle.vfDataLength;
                // The firmware must fit the user boot area and be at least 256 bytes. A 255-byte
                // file fails, and a file exactly the area's size passes.
                if (vfFirmwareSize > endvfProgramAddress | vfFirmwareSize < 256) 
                {
                    vfFSMErrorHandle = "User boot area programming - Firmware size error";
                    result = false;
                    return result;
                }

                // The header board ID is capped at 15 to match the four-bit value BoardConnected
                // is masked to in sFTDIConnState. The micro index is capped at the last index of
                // micro_family_str, which keeps the lookup in the progress text inside that array.
                if (vfMOTHandle.BoardFromHeaderMot > 15u) { vfMOTHandle.BoardFromHeaderMot = 15; }
                if (vfMOTHandle.MicroFromFileName > (micro_family_str.Length - 1)) {
                    vfMOTHandle.MicroFromFileName = (byte)(micro_family_str.Length-1);
                }      
                // A file whose micro index is 0 is refused when board_current reports no RX21A.
                // Files with other micro indexes pass this check.
                if (vfMOTHandle.MicroFromFileName == 0 && board_current.RX21A == 0)
                {
                    vfFSMErrorHandle = "This board " + board_current.Product + "doesn't have a RX21A MCU \r\n" +
                                        "(Check the file *.mot)" + "\r\nWrong firmware error";
                    result = false;
                    return result;
                }
                // vfCPUSelect is true when the file's micro index is non-zero. cfFSM_COMBAUDRATE
                // later hands it to sRtsIOEnable.
                vfCPUSelect = (vfMOTHandle.MicroFromFileName != 0);
                vfFSMProgressHandle.ProgressStr = "Loading File..   SUCCESS" + "\r\n\r\n" + "Boot for board:  " +
                                                    board_current.Product + "\r\n" + "Boot for family: " +
                                micro_family_str[vfMOTHandle.MicroFromFileName] + "\r\n" + "Boot for micro:  " +
                                Board.micro_str[vfMOTHandle.MicroFromFileName];
                // Verbose text and a progress value of 100 tell the caller that the file loaded.
                vfFSMProgressHandle.Verbose = true;
                vfFSMProgressHandle.ProgressBar = 100;
                result = true;
            }
            catch (Exception ex) 
            {
                vfStrErrorString = "Class name: " + Information.TypeName(this).ToString() + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
                Module1.MsgErr(vfStrErrorString);
                result = false;
            }
            return result;
        }

        public bool fPrg_BootNewFwCheck_RX64M(ref Board.Board_desc board_current)
        {
            // Same sequence as the RX21A check. It differs in the RX64M start address, the micro
            // value 1 given to vfMOTHandle, the check against board_current.RX64M, and the
            // opposite sense of vfCPUSelect.
            int endvfProgramAddress = 0;
            bool result = false;
            try 
            {
                vfFirmwareSize = 0;
                vfProgramAddress = 0x00;
                vfStartAddress = 0x00;
                vfMemoryProgrammed = 0x00;
                vfStartAddress = cfMEM_USER_BOOT_START_ADDR_RX64M;
                // The size is inclusive of both ends, as in the RX21A check, but starts from the
                // RX64M user boot address.
                endvfProgramAddress = (int)(cfMEM_USERBOOTENDADDR - vfStartAddress + 1);
                vfProgramAddress = vfStartAddress;

                if (endvfProgramAddress < 0) 
                {
                    vfFSMErrorHandle = "User boot area programming - Memory size error";
                    result = false;
                    return result;
                }
                if (Operators.CompareString(vfPathNameFileName, null, false) == 0) 
                {
                    vfFSMErrorHandle = "Name file or path file error";
                    result = false;
                    return result;
                }

                // Micro value 1 tells the MOT handler that the file is parsed for the RX64M.
                vfMOTHandle.micro = 1;
                vfMOTHandle.vfPathNameFileName = vfPathNameFileName;

                vfPathNameFileNameBin = Strings.Mid(Strings.UCase(vfPathNameFileName), 1, Strings.Len(vfPathNameFileName) - 4);

                vfMOTHandle.vfPathNameFileNameBin =  vfPathNameFileNameBin + ".bin";
                vfMOTHandle.vfFileBinGenEnabled = false;

                if (!vfMOTHandle.MotHandleMain(board_current))
                {
                    vfFSMErrorHandle = vfMOTHandle.vfMOTErrorHandle;
                    result = false;
                    return result;
                }

                vfFirmwareSize = vfMOTHandle.vfDataLength;
                // Same bounds as the RX21A check: no more than the area size and no less than 256
                // bytes.
                if (vfFirmwareSize > endvfProgramAddress || vfFirmwareSize < 256) {
                    vfFSMErrorHandle = "User boot area programming - Firmware size error";
                    result = false;
                    return result;
                }

                if (vfMOTHandle.BoardFromHeaderMot > 15u) { vfMOTHandle.BoardFromHeaderMot = 15; }
                if (vfMOTHandle.MicroFromFileName > (micro_family_str.Length - 1)) {
                    vfMOTHandle.MicroFromFileName = (byte)(micro_family_str.Length - 1);
                }
                // A file whose micro index is 1 is refused when the board reports no RX64M.
                if (vfMOTHandle.MicroFromFileName == 1 && board_current.RX64M == 0)
                {
                    vfFSMErrorHandle = "This board " + board_current.Product + "doesn't have a RX64M MCU \r\n" +
                                        "(Check the file *.mot)" + "\r\nWrong firmware error";
                    result = false;
                    return result;
                }
                
                // Here vfCPUSelect is true when the file's micro index is 0, the opposite of the
                // RX21A check.
                vfCPUSelect = (vfMOTHandle.MicroFromFileName == 0);
                vfFSMProgressHandle.ProgressStr = "Loading File...  SUCCESS" + "\r\n\r\n" + "Boot for board:  " +
                                                    board_current.Product + "\r\n" + "Boot for family: " +
                                    micro_family_str[vfMOTHandle.MicroFromFileName] + "\r\n" + "Boot for micro:  " +
                                    Board.micro_str[vfMOTHandle.MicroFromFileName];
                vfFSMProgressHandle.Verbose = true;
                vfFSMProgressHandle.ProgressBar = 100;
                result = true;
            }
            catch (Exception ex) 
            {
                vfStrErrorString = "Class name: " + Information.TypeName(this).ToString() + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
                Module1.MsgErr(vfStrErrorString);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Copies the COM ports found by vfCOMHandle into vfCOMReport and returns whether the
        /// search succeeded.
        /// </summary>
        public bool fFindCom(EnumProgramCaller PrgCaller)
        {
            int endvfCOMReportNum = 0;
            int localvfCOMReportNum = 0;
            bool result = true;
            try 
            {
                if (vfCOMHandle.fFTDISearchCom()) {
                    vfCOMReportNum = vfCOMHandle.vfCOMReportNum;
                    // The array has one slot more than the port count, and the loop fills indexes
                    // 0 to count-1. For example, 3 ports give a length of 4, with index 3 left
                    // null.
                    vfCOMReport = new string[vfCOMReportNum + 1];
                    endvfCOMReportNum = vfCOMReportNum - 1;
                    
                    for (localvfCOMReportNum = 0; localvfCOMReportNum <= endvfCOMReportNum; localvfCOMReportNum++) 
                    {
                        vfCOMReport[localvfCOMReportNum] = vfCOMHandle.vfCOMReport[localvfCOMReportNum];
                    }
                    result = true;
                }
                else {
                    // When the search fails, the count is 0 and the report holds a single null
                    // entry, so callers still get a one-element array.
                    vfCOMReportNum = 0;
                    vfCOMReport = new string[vfCOMReportNum + 1];
                    vfCOMReport[0] =  null;
                    result = false;
                }

            }
            catch (Exception ex) 
            {
                vfStrErrorString = "Class name: " + Information.TypeName(this).ToString() + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
                Module1.MsgErr(vfStrErrorString);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Connects to the FTDI device and checks that the connected board matches the firmware
        /// header. An already open connection counts as success at once, reports ONLINE and does
        /// not reconnect.
        /// </summary>
        private bool sFTDIConnState(ref Board.Board_desc board_current)
        {
            bool result = false;
            try 
            {
                if (vfCOMHandle.vfBolConnOpen) 
                {
                    vfFSMProgressHandle.ProgressStr = vfCOMHandle.vfCOMProgressHandle +
                                                    " ONLINE  -> OK";
                    vfFSMProgressHandle.ProgressBar = 200;
                    vfFSMProgressHandle.Verbose = false;
                    result = true;
                }
                else 
                {
                    if (vfCOMHandle.sFTDIConnection(true)) 
                    {
                        // Only the low four bits of BoardConnected are kept. These are compared
                        // with the header board ID, which the firmware check capped at 15.
                        Board.BoardConnected &= 0x0F;
                        vfFSMProgressHandle.ColorTxt = Color.Gray;
                        vfFSMProgressHandle.ProgressStr = "\r\n -- Detected Hardware -- \r\n"+
                            "Board connected: " + board_current.Product;
                        // Erase-only and configure modes skip the board match, because the
                        // firmware header is loaded only in program-only mode.
                        if (Board.BoardConnected == vfMOTHandle.BoardFromHeaderMot ||
                            vfBootModeActive == eBootModes.cfERASE_ONLY ||
                            vfBootModeActive == eBootModes.cfCONFIGURE)  
                        {
                            vfFSMProgressHandle.ProgressBar = cfWAKEUPFROMRESET;
                            vfFSMProgressHandle.Verbose = true;
                            result = true;
                        }
                        else 
                        {
                            Board.BoardConnected &= 0x0F;
                            vfFSMErrorHandle = "File Boot Error\r\n" + 
                                "Board is: " + board_current.Product + "\r\n" + 
                                "Boot for: board " + vfMOTHandle.BoardFromHeaderMot.ToString("X");
                            result = false;
                        }
                    }
                    else 
                    {
                        // A failed connection passes the COM handle's own error text up to the
                        // FSM.
                        vfFSMErrorHandle = vfCOMHandle.vfCOMErrorHandle;
                        result = false;
                    }
                }
                
            }
            catch (Exception ex) 
            {
                vfStrErrorString = "Class name: " + Information.TypeName(this).ToString() + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
                Module1.MsgErr(vfStrErrorString);
                result = false;
            }
            return result;
        }

        private bool sFTDIEEPROMWrite(ref Board.Board_desc board_current) 
        {
            bool result = false;
            try 
            {
                // The configure flag is true only in configure mode. The flag and Com_Speed are
                // passed by reference, so sFTDIEEPROMConn can change them.
                bool config = (vfBootModeActive == eBootModes.cfCONFIGURE);
                if (vfCOMHandle.sFTDIEEPROMConn(ref config, ref Com_Speed, ref board_current)) 
                {
                    // On success the text colour is reset to black and progress is set to 300.
                    vfFSMProgressHandle.ProgressStr = " -- FTDI Configuration -- \r\n" + vfCOMHandle.vfCOMProgressHandle + " EEPROM --> OK";
                    vfFSMProgressHandle.ProgressBar = 300;
                    vfFSMProgressHandle.Verbose = false;
                    vfFSMProgressHandle.ColorTxt = Color.Black;
                    result = true;
                }
                else 
                {
                    // On failure vfFSMErrorHandle takes the COM handle's error text, and the FSM
                    // then moves to state 0.
                    vfFSMErrorHandle = vfCOMHandle.vfCOMErrorHandle;
                    result = false;
                }
            }
            catch (Exception ex) 
            {
                vfStrErrorString = "Class name: " + Information.TypeName(this).ToString() + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
                    Module1.MsgErr(vfStrErrorString);
                    result = false;
            }
            return result;
        }

        /// <summary>
        /// Sends the text to the Stampa handler when one is attached. Any exception from the
        /// handler is swallowed, so logging cannot break an FSM step.
        /// </summary>
        private void Log(String s) {
            try {
                if (Stampa != null) 
                    Stampa(s);
                }
            catch (Exception) { }
        }

    }
}
