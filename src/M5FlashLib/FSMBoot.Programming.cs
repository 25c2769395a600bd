/*
 * Runs the user boot area download as a polled state machine whose commands are written through
 * vfCOMHandle. fProgrammingFSM is called repeatedly, and each call runs one step for the current
 * vfProgrammingState: it either sends a command through SendProgramCommand or checks a reply
 * through one of the fPrg_ handlers, which return 1 when done, 0 while still waiting and 128 on
 * failure. Every state change goes through sTransProgramFSM, which restarts the stopwatch read by
 * WaitTimer, zeroes the shared running checksum and clears the receive buffer, so each state
 * starts with a fresh timeout and an empty reply. Outgoing frames are built byte by byte: fSumCalc
 * adds each byte to vCheckSumU32, and fCheckSumCalc yields a final byte that brings the frame's
 * total to zero modulo 256. sSendInqCommand builds the commands for a separate inquiry sequence
 * keyed by its own state numbers, and InqErrorMsg turns a reply error code into the text stored in
 * vfFSMErrorHandle.
 */
using System;
using System.Diagnostics;
using System.Resources;
using System.Windows.Forms;

// FSMBoot Class

namespace M5FlashLib
{
    public partial class FSMBoot
    {
        /// <summary>
        /// Chooses what to write from aInqCmdState. Most states send a single command byte, while
        /// 288, 320 and 368 send framed commands. The frames add into vCheckSumU32 without zeroing
        /// it first, so they rely on the sum being zero on entry, as left by sTransProgramFSM or
        /// sResetSumCalc. Otherwise the checksum byte would also cover stale bytes. aInqCmdState is
        /// taken by ref but is never changed here.
        /// </summary>
        private void sSendInqCommand(ref ushort aInqCmdState)
        {
            try
            {
                byte v_cmd;

                switch (aInqCmdState)
                {
                    case 49:
                        v_cmd = 0x55;
                        vfCOMHandle.sSerialWriteOneByte(ref v_cmd);
                        break;
                    case 272:
                        v_cmd = 0x20;
                        vfCOMHandle.sSerialWriteOneByte(ref v_cmd);
                        break;
                    case 288:
                        // Frame layout is 0x10, the length 4, the four DeviceCodeBE entries in
                        // their stored order, then the checksum, for 7 bytes in all.
                        byte[] v_buffer = new byte[7]; // 4 data + 3

                        v_buffer[0] = 0x10;
                        fSumCalc(ref v_buffer[0]);   // sum calc
                        v_buffer[1] = 0x04; // (4Byte)
                        fSumCalc(ref v_buffer[1]);   // sum calc
                        v_buffer[2] = Convert.ToByte(vfSuppDevResp.DeviceCodeBE[0]);
                        fSumCalc(ref v_buffer[2]);   // sum calc
                        v_buffer[3] = Convert.ToByte(vfSuppDevResp.DeviceCodeBE[1]);
                        fSumCalc(ref v_buffer[3]);   // sum calc
                        v_buffer[4] = Convert.ToByte(vfSuppDevResp.DeviceCodeBE[2]);
                        fSumCalc(ref v_buffer[4]);   // sum calc
                        v_buffer[5] = Convert.ToByte(vfSuppDevResp.DeviceCodeBE[3]);
                        fSumCalc(ref v_buffer[5]);   // sum calc
                        // The checksum is taken only after all six bytes are summed. For example,
                        // if they add up to 0x1A5, the masked sum is 0xA5 and the checksum is
                        // 0x5B, since 0xA5 + 0x5B = 0x100.
                        v_buffer[6] = fCheckSumCalc();

                        vfCOMHandle.sSerialWrite(ref v_buffer);
                        break;
                    case 304:
                        v_cmd = 0x21;
                        vfCOMHandle.sSerialWriteOneByte(ref v_cmd);
                        break;
                    case 320:
                        // Frame layout is 0x11, the length 1, the first Mode entry, then the
                        // checksum, for 4 bytes.
                        byte[] mode_buffer = new byte[4]; // 1 data + 3

                        mode_buffer[0] = 0x11;
                        fSumCalc(ref mode_buffer[0]);   // sum calc
                        mode_buffer[1] = 0x01; // (Byte)
                        fSumCalc(ref mode_buffer[1]);   // sum calc
                        mode_buffer[2] = Convert.ToByte(vfClockModeResp.Mode[0]);
                        fSumCalc(ref mode_buffer[2]);   // sum calc
                        mode_buffer[3] = fCheckSumCalc();

                        vfCOMHandle.sSerialWrite(ref mode_buffer);
                        break;
                    case 336:
                        v_cmd = 0x22;
                        vfCOMHandle.sSerialWriteOneByte(ref v_cmd);
                        break;
                    case 352:
                        v_cmd = 0x23;
                        vfCOMHandle.sSerialWriteOneByte(ref v_cmd);
                        break;
                    case 368:
                        // Ten bytes: 0x3F, length 7, the bit-rate value as two bytes, the
                        // frequency as two bytes, the constant 2, two multiplication ratios, then
                        // the checksum.
                        byte[] bitRate_buffer = new byte[10];    // 7 data + 3
                        // This two-byte array is replaced by each BitConverter.GetBytes result.
                        // Only indices 0 and 1 of those results are read, so only the low 16 bits
                        // of each value reach the frame.
                        byte[] tmp_buffer = new byte[2];

                        bitRate_buffer[0] = 0x3F;
                        fSumCalc(ref bitRate_buffer[0]);   // sum calc
                        bitRate_buffer[1] = 0x07; // (7byte)
                        fSumCalc(ref bitRate_buffer[1]);   // sum calc
                        // On a little-endian host index 0 is the low byte, so writing index 1 and
                        // then index 0 sends the value high byte first. For example, 1152 (0x0480)
                        // goes out as 04 80.
                        tmp_buffer = BitConverter.GetBytes(vfCOMHandle.NewBaudRateValue);
                        bitRate_buffer[2] = tmp_buffer[1];
                        fSumCalc(ref bitRate_buffer[2]);   // sum calc
                        bitRate_buffer[3] = tmp_buffer[0];
                        fSumCalc(ref bitRate_buffer[3]);   // sum calc
                        // Whether vfProcessor ordinally equals micro_family_str[1] is tested here
                        // and again at the two ratio bytes. A match selects cf_QuartzFreq and
                        // ratio index 2. Any other processor string selects FreqType[0].MinFreq
                        // and ratio index 0.
                        if (String.Compare(micro_family_str[1], vfProcessor, StringComparison.Ordinal) == 0)
                            tmp_buffer = BitConverter.GetBytes(cf_QuartzFreq);
                        else
                            tmp_buffer = BitConverter.GetBytes(vfOperatFreqResp.FreqType[0].MinFreq); // input freq. min value
                        bitRate_buffer[4] = tmp_buffer[1];
                        fSumCalc(ref bitRate_buffer[4]);   // sum calc
                        bitRate_buffer[5] = tmp_buffer[0];
                        fSumCalc(ref bitRate_buffer[5]);   // sum calc
                        bitRate_buffer[6] = 2;
                        fSumCalc(ref bitRate_buffer[6]);   // sum calc

                        // Byte 7 always takes its ratio from MultiType[0] and byte 8 from
                        // MultiType[1]; only the index inside MultRatio depends on the processor
                        // test.
                        if (String.Compare(micro_family_str[1], vfProcessor, StringComparison.Ordinal) == 0)
                            bitRate_buffer[7] = vfMultiRatioResp.MultiType[0].MultRatio[2]; // multiplication ratio
                        else
                            bitRate_buffer[7] = vfMultiRatioResp.MultiType[0].MultRatio[0]; // multiplication ratio

                        fSumCalc(ref bitRate_buffer[7]);   // sum calc

                        if (String.Compare(micro_family_str[1], vfProcessor, StringComparison.Ordinal) == 0)
                            bitRate_buffer[8] = vfMultiRatioResp.MultiType[1].MultRatio[2]; // multiplication ratio
                        else
                            bitRate_buffer[8] = vfMultiRatioResp.MultiType[1].MultRatio[0]; // multiplication ratio

                        fSumCalc(ref bitRate_buffer[8]);   // sum calc
                        // The checksum covers all nine preceding bytes, and the whole ten-byte
                        // frame is written in one call.
                        bitRate_buffer[9] = fCheckSumCalc();

                        vfCOMHandle.sSerialWrite(ref bitRate_buffer);
                        break;
                    case 370:
                        v_cmd = 0x06;
                        vfCOMHandle.sSerialWriteOneByte(ref v_cmd);
                        break;
                    case 384:
                        v_cmd = 0x24;
                        vfCOMHandle.sSerialWriteOneByte(ref v_cmd);
                        break;
                    case 432:
                        v_cmd = 0x40;
                        vfCOMHandle.sSerialWriteOneByte(ref v_cmd);
                        break;
                    case 448:
                        v_cmd = 0x4F;
                        vfCOMHandle.sSerialWriteOneByte(ref v_cmd);
                        break;
                    // An unlisted state only shows a message and writes nothing. The caller gets
                    // no return value telling it that nothing was sent.
                    default:
                        // error
                        Module1.MsgErr("Inquiry send command - Software error");
                        break;
                }
            }
            catch (Exception e)
            {
                // Each case writes only as its last statement, so an exception raised while a
                // frame is being built stops before sSerialWrite and the frame is not sent. The
                // exception's source, stack trace and message are shown through Module1.MsgErr
                // instead of being rethrown.
                this.vfStrErrorString = "Class name: FSMBoot" + "\r\n" + "\r\n" +
                                        "Error source: " + e.Source + "\r\n" + "\r\n" +
                                        "Error StackTrace: " + e.StackTrace + "\r\n" + "\r\n" +
                                        "Error Message: " + e.Message;
                Module1.MsgErr(this.vfStrErrorString);
            }
        }

        /// <summary>
        /// Checks only the value held in NewBaudRateValue, not the link. It returns true for
        /// exactly 96, 384, 576, 768 and 1152, and false for anything else, including 0.
        /// </summary>
        private bool fCheckBaudRate()
        {
            bool v_res = default(bool);

            try
            {
                switch (vfCOMHandle.NewBaudRateValue)
                {
                    case 96:
                        v_res = true;
                        break;
                    case 384:
                        v_res = true;
                        break;
                    case 576:
                        v_res = true;
                        break;
                    case 768:
                        v_res = true;
                        break;
                    case 1152:
                        v_res = true;
                        break;
                    default:
                        v_res = false;
                        break;
                }
            }
            catch (Exception e)
            {
                this.vfStrErrorString = "Class name: FSMBoot" + "\r\n" + "\r\n" +
                                        "Error source: " + e.Source + "\r\n" + "\r\n" +
                                        "Error StackTrace: " + e.StackTrace + "\r\n" + "\r\n" +
                                        "Error Message: " + e.Message;
                Module1.MsgErr(this.vfStrErrorString);
            }

            return v_res;
        }

        /// <summary>
        /// Single entry point for changing vfProgrammingState. Besides storing the new state, it
        /// restarts the timeout stopwatch, zeroes the running checksum and clears vfRxBuffer, so
        /// the handler for the new state measures its timeout from this moment and parses only
        /// bytes that arrive afterwards.
        /// </summary>
        private void sTransProgramFSM(ref ushort aInqCmd)
        {
            // programming FSM automaton management

            try
            {
                // A line is logged only when the state really changes and detailed logging is on.
                // Re-entering the same state logs nothing, but still resets the timer, checksum
                // and buffer below.
                if (aInqCmd != vfProgrammingState)
                {
                    if (FlashVar.LogDettagliato)
                        Log("Programming FSM new state: " + aInqCmd.ToString());
                }

                vfProgrammingState = aInqCmd;
                // The timer restarts here, before any command for the new state is sent by the
                // caller. The reply timeout therefore includes the time spent writing that
                // command.
                StartTimer(); // start timer (clock tick)
                sResetSumCalc();
                vfRxBuffer.sReset();
            }
            catch (Exception e)
            {
                this.vfStrErrorString = "Class name: FSMBoot" + "\r\n" + "\r\n" +
                                        "Error source: " + e.Source + "\r\n" + "\r\n" +
                                        "Error StackTrace: " + e.StackTrace + "\r\n" + "\r\n" +
                                        "Error Message: " + e.Message;
                Module1.MsgErr(this.vfStrErrorString);
            }
        }

        /// <summary>
        /// Advances the download by one step per call and returns the resulting state. The normal
        /// path is 0 → 528 (selection sent) → 561 → 560 → 561, repeating once per 256-byte block, →
        /// 562 (end frame sent) → 592 (checksum requested) → 767. Any handler result of 128 sends
        /// the machine back to 0. A result of 0 leaves the state unchanged, so the next call polls
        /// the same handler again.
        /// </summary>
        private UInt16 fProgrammingFSM()
        {
            // user boot area programming

            UInt16 v_res = default(UInt16);
            ushort v_state;
            UInt32 v_startAddress;
            UInt32 v_address;
            UInt32 v_blockLen;

            try
            {
                switch (vfProgrammingState)
                {
                    // The transition runs before the command is sent, so the receive buffer is
                    // cleared and the timer restarted before the selection byte 0x42 goes out.
                    // ResetInbuff also drops bytes still waiting in the port. The zero address and
                    // length of 1 are not used for state 528; they exist only because the
                    // parameters are passed by ref.
                    case 0:
                        // idle state
                        v_state = 528;
                        sTransProgramFSM(ref v_state);
                        vfCOMHandle.ResetInbuff();
                        v_startAddress = 0;
                        v_address = 0;
                        v_blockLen = 1;
                        SendProgramCommand(ref v_state, ref v_startAddress, ref v_address, ref v_blockLen);
                        break;
                    case 528:
                        // A successful selection moves straight to 561 rather than 560, so the
                        // first block is sent on the next call without waiting for a block
                        // acknowledgement.
                        switch (fPrg_BootSelState())
                        {
                            case 1:
                                // idle state
                                v_state = 561;
                                sTransProgramFSM(ref v_state);
                                break;
                            case 0:
                                // busy state
                                break;
                            case 128:
                                // error state
                                v_state = 0;
                                sTransProgramFSM(ref v_state);
                                break;
                        }

                        break;
                    // ---------------- BOOT PROGRAMMING ----------------
                    case 560:
                        // State 560 waits for the reply to the last block sent. Success returns to
                        // 561 so the next block can go out, and a still-pending reply keeps
                        // polling here until fReceiveData reports 1 or 128.
                        switch (fPrg_BootProgramState())
                        {
                            case 1:
                                // idle state
                                v_state = 561;
                                sTransProgramFSM(ref v_state);
                                break;
                            case 0:
                                // busy state
                                break;
                            case 128:
                                // error state
                                v_state = 0;
                                sTransProgramFSM(ref v_state);
                                break;
                        }

                        break;
                    // The port's input is discarded on every entry to 561, before a block or the
                    // end frame is written. Leftover bytes from an earlier reply therefore cannot
                    // be read as the answer to the new frame.
                    case 561:

                        // always clean
                        vfCOMHandle.ResetInbuff();

                        // Result 1 means a block was written and its reply is awaited in 560.
                        // Result 16 means the end frame was written instead, and 128 means the
                        // address guard failed or an exception occurred.
                        switch (fPrg_BootProgramSendState())
                        {
                            case 1:
                                // idle state
                                v_state = 560;
                                sTransProgramFSM(ref v_state);
                                break;
                            case 0:
                                // busy state
                                break;
                            case 16:
                                // Programming completed - go to next state
                                v_state = 562;
                                sTransProgramFSM(ref v_state);
                                break;
                            case 128:
                                // error state
                                v_state = 0;
                                sTransProgramFSM(ref v_state);
                                break;
                        }

                        break;
                    case 562:
                        // State 562 waits for the reply to the end frame. On success the machine
                        // enters 592 first, which clears the buffer and restarts the timer, and
                        // only then sends the checksum request byte 0x4A.
                        switch (fPrg_BootProgramEndState())
                        {
                            case 1:
                                // idle state
                                v_state = 592;
                                sTransProgramFSM(ref v_state);
                                vfCOMHandle.ResetInbuff();
                                v_startAddress = 0;
                                v_address = 0;
                                v_blockLen = 1;
                                SendProgramCommand(ref v_state, ref v_startAddress, ref v_address, ref v_blockLen);
                                break;
                            case 0:
                                // busy state
                                break;
                            case 128:
                                // error state
                                v_state = 0;
                                sTransProgramFSM(ref v_state);
                                break;
                        }

                        break;
                    case 592:

                        // Success here means the device's checksum matched
                        // vfMOTHandle.vfUserBootChecksum. The state 767 reached here is the value
                        // returned to the caller.
                        switch (fPrg_BootChecksumState())
                        {
                            case 1:
                                // idle state - go to next state
                                v_state = 767;
                                sTransProgramFSM(ref v_state);
                                break;
                            case 0:
                                // busy state
                                break;
                            case 128:
                                // error state
                                v_state = 0;
                                sTransProgramFSM(ref v_state);
                                break;
                        }

                        break;
                    // Any state value without its own case resets the machine to 0 and records a
                    // programming error in vfFSMErrorHandle.
                    default:
                        v_state = 0;
                        sTransProgramFSM(ref v_state);
                        vfFSMErrorHandle = "User boot area programming - Programming error";
                        break;
                }

                // The state after this step is returned: 0 after any error, or 767 once the
                // checksum has matched.
                v_res = vfProgrammingState;
            }
            catch (Exception e)
            {
                this.vfStrErrorString = "Class name: FSMBoot" + "\r\n" + "\r\n" +
                                        "Error source: " + e.Source + "\r\n" + "\r\n" +
                                        "Error StackTrace: " + e.StackTrace + "\r\n" + "\r\n" +
                                        "Error Message: " + e.Message;
                Module1.MsgErr(this.vfStrErrorString);
                // On an exception the current state is returned unchanged, so the same step runs
                // again on the next call.
                v_res = vfProgrammingState;
            }

            return v_res;
        }

        /// <summary>
        /// Waits for the reply to the selection command. It passes fReceiveData the byte 0x42,
        /// which is the same byte SendProgramCommand writes in state 528, together with the
        /// cfWAKEUPFROMRESET timeout. Only results 1 and 128 are passed through; every other result
        /// is reported as 0, meaning still waiting.
        /// </summary>
        private byte fPrg_BootSelState()
        {
            byte v_res = default(byte);

            try
            {
                byte v_rxCmd = 0x42;
                byte v_rxErr = 0x06;
                bool v_rxFlag = true;
                int v_timeout = cfWAKEUPFROMRESET;

                switch (fReceiveData(ref v_rxCmd, ref v_rxErr, ref v_rxFlag, ref v_timeout))
                {
                    case 1:
                        vfFSMProgressHandle.ProgressStr = "User boot area selection -> OK";
                        // Each completed step adds 100 to the progress value, which is shown as a
                        // percentage scaled by 100 given the 9500–9700 values used later.
                        vfFSMProgressHandle.ProgressBar += 100;
                        vfFSMProgressHandle.Verbose = false;
                        v_res = 1;
                        break;
                    case 128:
                        v_res = 128;
                        break;
                    default:
                        v_res = 0;
                        break;
                }
            }
            catch (Exception e)
            {
                this.vfStrErrorString = "Class name: FSMBoot" + "\r\n" + "\r\n" +
                                        "Error source: " + e.Source + "\r\n" + "\r\n" +
                                        "Error StackTrace: " + e.StackTrace + "\r\n" + "\r\n" +
                                        "Error Message: " + e.Message;
                Module1.MsgErr(this.vfStrErrorString);
                v_res = 128;
            }

            return v_res;
        }

        /// <summary>
        /// Sends either the next 256-byte block or, once the whole firmware has been sent, the end
        /// frame. vfProgramAddress is the next address to send and vfStartAddress is the first. The
        /// difference between them is how many bytes have gone out, and it decides which of the two
        /// frames is written.
        /// </summary>
        private byte fPrg_BootProgramSendState()
        {
            byte v_res = 0;

            try
            {
                // An address below the start would make the unsigned difference below wrap to a
                // huge count, so this case is reported as error 128 before the subtraction.
                if (vfProgramAddress < vfStartAddress)
                {
                    vfFSMErrorHandle = "User boot area programming - Programming error";
                    return 128;
                }

                vfMemoryProgrammed = vfProgramAddress - vfStartAddress;  // actual memory programmed

                UInt32 v_blockLen = 256;
                ushort v_cmd = 561;

                // For example, with a start of 0 and vfFirmwareSize 512, the first call sends
                // bytes 0–255 and the second sends 256–511. The third call finds 512 bytes
                // programmed, which is not less than 512, and sends the end frame.
                if (vfMemoryProgrammed < vfFirmwareSize) // verify if programming is completed
                {
                    SendProgramCommand(ref v_cmd, ref vfStartAddress, ref vfProgramAddress, ref v_blockLen);

                    // The address advances only after the frame is written, so the next call
                    // computes one more block programmed.
                    vfProgramAddress += v_blockLen;
                }
                else // programming completed
                {
                    // The end frame carries the address cfPRG_ADDRENDING with no data bytes, and
                    // returning 16 tells fProgrammingFSM to move to 562. This path returns early,
                    // so it never touches the progress value.
                    UInt32 v_endAddress = cfPRG_ADDRENDING;
                    UInt32 v_endLen = 0;
                    SendProgramCommand(ref v_cmd, ref vfStartAddress, ref v_endAddress, ref v_endLen);
                    v_res = 16;
                    return v_res;
                }

                // Progress rises by 100 per block but is capped at 9500. Long downloads therefore
                // stop short of the 9600 and 9700 values that mark the end frame reply and the
                // checksum match.
                vfFSMProgressHandle.ProgressBar += 100;

                // threshold completed progressbar
                if (vfFSMProgressHandle.ProgressBar > 9500)
                    vfFSMProgressHandle.ProgressBar = 9500;

                v_res = 1;
            }
            catch (Exception e)
            {
                this.vfStrErrorString = "Class name: FSMBoot" + "\r\n" + "\r\n" +
                                        "Error source: " + e.Source + "\r\n" + "\r\n" +
                                        "Error StackTrace: " + e.StackTrace + "\r\n" + "\r\n" +
                                        "Error Message: " + e.Message;
                Module1.MsgErr(this.vfStrErrorString);
                v_res = 128;
            }

            return v_res;
        }

        /// <summary>
        /// Waits for the reply to a data block using 0x50, the command byte that starts every block
        /// frame, and the cfWAKEUPFROMRESET timeout. Any result other than 1 or 128 means still
        /// waiting.
        /// </summary>
        private byte fPrg_BootProgramState()
        {
            byte v_res = default(byte);

            try
            {
                byte v_rxCmd = 0x50;
                byte v_rxErr = 0x06;
                bool v_rxFlag = true;
                int v_timeout = cfWAKEUPFROMRESET;

                switch (fReceiveData(ref v_rxCmd, ref v_rxErr, ref v_rxFlag, ref v_timeout))
                {
                    case 1:
                        v_res = 1;
                        break;
                    case 128:
                        v_res = 128;
                        break;
                    default:
                        v_res = 0;
                        break;
                }
            }
            catch (Exception e)
            {
                this.vfStrErrorString = "Class name: FSMBoot" + "\r\n" + "\r\n" +
                                        "Error source: " + e.Source + "\r\n" + "\r\n" +
                                        "Error StackTrace: " + e.StackTrace + "\r\n" + "\r\n" +
                                        "Error Message: " + e.Message;
                Module1.MsgErr(this.vfStrErrorString);
                v_res = 128;
            }

            return v_res;
        }

        /// <summary>
        /// Waits for the reply to the end frame with the same arguments as a block reply. On
        /// success it sets progress to 9600 and turns verbose output back on, after the selection
        /// step had turned it off.
        /// </summary>
        private byte fPrg_BootProgramEndState()
        {
            byte v_res = default(byte);

            try
            {
                byte v_rxCmd = 0x50;
                byte v_rxErr = 0x06;
                bool v_rxFlag = true;
                int v_timeout = cfWAKEUPFROMRESET;

                switch (fReceiveData(ref v_rxCmd, ref v_rxErr, ref v_rxFlag, ref v_timeout))
                {
                    case 1:
                        vfFSMProgressHandle.ProgressStr = "\r\nBootloader Loaded:    COMPLETE";
                        vfFSMProgressHandle.ProgressBar = 9600;
                        vfFSMProgressHandle.Verbose = true;
                        v_res = 1;
                        break;
                    case 128:
                        v_res = 128;
                        break;
                    default:
                        v_res = 0;
                        break;
                }
            }
            catch (Exception e)
            {
                this.vfStrErrorString = "Class name: FSMBoot" + "\r\n" + "\r\n" +
                                        "Error source: " + e.Source + "\r\n" + "\r\n" +
                                        "Error StackTrace: " + e.StackTrace + "\r\n" + "\r\n" +
                                        "Error Message: " + e.Message;
                Module1.MsgErr(this.vfStrErrorString);
                v_res = 128;
            }

            return v_res;
        }

        /// <summary>
        /// Requests nothing itself; it parses the reply to the 0x4A request sent on entry to 592.
        /// It uses a fixed 2000 ms timeout instead of cfWAKEUPFROMRESET and passes false as the
        /// flag. The parsed checksum is kept in vfBootChecksum.
        /// </summary>
        private byte fPrg_BootChecksumState()
        {
            byte v_res = default(byte);

            try
            {
                byte v_rxCmd = 0x4A;
                byte v_rxErr = 0x5A;
                bool v_rxFlag = false;
                int v_timeout = 2 * 1000; // wait 2 seconds

                switch (fReceiveData(ref v_rxCmd, ref v_rxErr, ref v_rxFlag, ref v_timeout))
                {
                    case 1:
                        // Parsing starts at index 1. Byte 0 of the reply is not read here, byte 1
                        // is the size, and the checksum bytes follow from index 2.
                        int i = 1;

                        // size
                        vfBootChecksum.Size = vfRxBuffer.buffer[i];
                        i = i + 1;

                        // Only a size of exactly 4 is accepted. Any other size is an error, so the
                        // checksum bytes are never read into an array of the wrong length.
                        if (vfBootChecksum.Size != 4)
                        {
                            vfFSMErrorHandle = "User Boot Area Checksum - Size Error";
                            v_res = 128;
                        }
                        else
                        {
                            // boot sum
                            byte[] dataBuffSum = new byte[vfBootChecksum.Size];

                            // The four bytes are stored in reverse so that BitConverter.ToUInt32
                            // on a little-endian host reads them most significant first. For
                            // example, reply bytes 12 34 56 78 become the array 78 56 34 12, which
                            // reads as 0x12345678.
                            for (int j = 0; j <= vfBootChecksum.Size - 1; j++)
                            {
                                dataBuffSum[vfBootChecksum.Size - 1 - j] = vfRxBuffer.buffer[i];
                                i = i + 1;
                            }
                            
                            vfBootChecksum.BootChecksum = BitConverter.ToUInt32(dataBuffSum, 0);

                            // compare
                            if (vfBootChecksum.BootChecksum != vfMOTHandle.vfUserBootChecksum)
                            {
                                vfFSMErrorHandle = "User Boot Area Checksum - Firmware Checksum Error";
                                v_res = 128;
                            }
                            else
                            {
                                vfFSMProgressHandle.ProgressStr = "Bootloader Checksum:   CORRECT\r\n";
                                vfFSMProgressHandle.ProgressBar = 9700;
                                vfFSMProgressHandle.Verbose = true;
                                v_res = 1;
                            }
                        }

                        break;
                    case 128:
                        v_res = 128;
                        break;
                    default:
                        v_res = 0;
                        break;
                }
            }
            catch (Exception e)
            {
                this.vfStrErrorString = "Class name: FSMBoot" + "\r\n" + "\r\n" +
                                        "Error source: " + e.Source + "\r\n" + "\r\n" +
                                        "Error StackTrace: " + e.StackTrace + "\r\n" + "\r\n" +
                                        "Error Message: " + e.Message;
                Module1.MsgErr(this.vfStrErrorString);
                v_res = 128;
            }

            return v_res;
        }

        /// <summary>
        /// Writes the command for a programming state. States 528 and 592 send one byte each and
        /// ignore the three address and length arguments. State 561 builds a data frame from
        /// vfMOTHandle.vfFirmwareData. None of the ref arguments are modified.
        /// </summary>
        private void SendProgramCommand(ref ushort aPrgCmdState, ref UInt32 aStartAddress, ref UInt32 aAddress, ref UInt32 aBlockLen)
        {
            try
            {
                byte v_cmd;

                switch (aPrgCmdState)
                {
                    case 528:
                        v_cmd = 0x42;
                        vfCOMHandle.sSerialWriteOneByte(ref v_cmd);
                        break;
                    case 561:
                        // eventual data are sent from 5th byte

                        byte[] data_sub = new byte[(aBlockLen + 5) + 1];
                        byte[] BytArr = new byte[4];

                        // The sum is zeroed here as well, so a data frame's checksum never depends
                        // on what was summed before this call.
                        sResetSumCalc();

                        // address conversion
                        data_sub[0] = 0x50;
                        fSumCalc(ref data_sub[0]);   // sum calc
                        BytArr = BitConverter.GetBytes(aAddress);

                        for (int i = 0; i <= 3; i++)
                        {
                            // Taking BytArr from index 3 down to 0 sends the address most
                            // significant byte first on a little-endian host. For example,
                            // 0x00000100 goes out as 00 00 01 00.
                            data_sub[i + 1] = BytArr[3 - i];    // intel/motorola conversion
                            fSumCalc(ref data_sub[i + 1]);   // sum calc
                        }

                        // The offset into vfFirmwareData is the frame's address minus the start
                        // address, so address start + 256 reads from index 256. This offset is
                        // used only when aBlockLen is greater than 0.
                        int startIndex = Convert.ToInt32(aAddress - aStartAddress);
                        
                        if (aBlockLen > 0)
                        {
                            for (int m = 0; m <= (int)aBlockLen - 1; m++)
                            {
                                data_sub[m + 5] = vfMOTHandle.vfFirmwareData[startIndex + m];

                                fSumCalc(ref data_sub[m + 5]);   // sum calc
                            }
                        }

                        // Index 5 + aBlockLen is the last element of the array, so the checksum
                        // ends the frame and covers the command, the address and all data bytes.
                        data_sub[5 + aBlockLen] = fCheckSumCalc();

                        vfCOMHandle.sSerialWrite(ref data_sub);
                        break;
                    case 592:
                        v_cmd = 0x4A;
                        vfCOMHandle.sSerialWriteOneByte(ref v_cmd);
                        break;
                    default:
                        // error
                        Module1.MsgErr("Programming send command - Software error");
                        break;
                }
            }
            catch (Exception e)
            {
                this.vfStrErrorString = "Class name: FSMBoot" + "\r\n" + "\r\n" +
                                        "Error source: " + e.Source + "\r\n" + "\r\n" +
                                        "Error StackTrace: " + e.StackTrace + "\r\n" + "\r\n" +
                                        "Error Message: " + e.Message;
                Module1.MsgErr(this.vfStrErrorString);
            }
        }


        /// <summary>
        /// Maps a reply error code to a message in vfFSMErrorHandle. It only sets the text; any
        /// state change is left to the caller.
        /// </summary>
        private void InqErrorMsg(ref byte aInqErr)
        {
            // error messages

            try
            {
                switch (aInqErr)
                {
                    // Code 0x00 leaves vfFSMErrorHandle as it was, rather than clearing it or
                    // writing a message.
                    case 0x00:
                        break;
                    case 0x11:
                        vfFSMErrorHandle = "Error - Transmitted data checksum error";
                        break;
                    case 0x21:
                        vfFSMErrorHandle = "Error - Incorrect device code error";
                        break;
                    case 0x22:
                        vfFSMErrorHandle = "Error - Incorrect clock mode error";
                        break;
                    case 0x23:
                        vfFSMErrorHandle = "Error - Operating frequency command error";
                        break;
                    case 0x24:
                        vfFSMErrorHandle = "Error - Bit rate selection error";
                        break;
                    case 0x25:
                        vfFSMErrorHandle = "Error - Input frequency  error";
                        break;
                    case 0x26:
                        vfFSMErrorHandle = "Error - Multiplication ratio error";
                        break;
                    case 0x27:
                        vfFSMErrorHandle = "Error - Operating frequency error";
                        break;
                    case 0x29:
                        vfFSMErrorHandle = "Error - Block number error";
                        break;
                    case 0x2A:
                        vfFSMErrorHandle = "Error - Address error";
                        break;
                    case 0x2B:
                        vfFSMErrorHandle = "Error - Data size error";
                        break;
                    case 0x40:
                        vfFSMErrorHandle = "Error - Programming/Erasure state transition command error";
                        break;
                    case 0x42:
                        vfFSMErrorHandle = "Error - User boot area programming selection command error";
                        break;
                    case 0x43:
                        vfFSMErrorHandle = "Error - User area programming selection command error";
                        break;
                    case 0x48:
                        vfFSMErrorHandle = "Error - Erasure selection command error";
                        break;
                    case 0x4A:
                        vfFSMErrorHandle = "Error - User boot area checksum command error";
                        break;
                    case 0x4B:
                        vfFSMErrorHandle = "Error - User area checksum command error";
                        break;
                    case 0x4C:
                        vfFSMErrorHandle = "Error - User boot area blank check command error";
                        break;
                    case 0x4D:
                        vfFSMErrorHandle = "Error - User area blank check command error";
                        break;
                    case 0x4F:
                        vfFSMErrorHandle = "Error - Embedded program status command error";
                        break;
                    case 0x50:
                        vfFSMErrorHandle = "Error - Programming command error";
                        break;
                    case 0x51:
                        vfFSMErrorHandle = "Error - Erasure error";
                        break;
                    case 0x52:
                        vfFSMErrorHandle = "Error - Incomplete erasure error";
                        break;
                    case 0x53:
                        vfFSMErrorHandle = "Error - Programming error";
                        break;
                    case 0x54:
                        vfFSMErrorHandle = "Error - Selection error";
                        break;
                    case 0x58:
                        vfFSMErrorHandle = "Error - Block erasure command error";
                        break;
                    case 0x80:
                        vfFSMErrorHandle = "Error - Command error";
                        break;
                    case 0xFF:
                        vfFSMErrorHandle = "Error - Bit rate adjustment confirmation error";
                        break;
                    // Any code without its own case, including a duplicate of nothing listed,
                    // produces the generic unknown-error text.
                    default:
                        vfFSMErrorHandle = "Error - Unknown error";
                        break;
                }
            }
            catch (Exception e)
            {
                this.vfStrErrorString = "Class name: FSMBoot" + "\r\n" + "\r\n" +
                                        "Error source: " + e.Source + "\r\n" + "\r\n" +
                                        "Error StackTrace: " + e.StackTrace + "\r\n" + "\r\n" +
                                        "Error Message: " + e.Message;
                Module1.MsgErr(this.vfStrErrorString);
            }
        }

        /// <summary>
        /// Returns true once the stopwatch has run strictly longer than aTimeDelay milliseconds.
        /// The stopwatch is started by StartTimer, which every state transition calls.
        /// </summary>
        private bool WaitTimer(ref int aTimeDelay)
        {
            // timeout timer
            bool v_res = default(bool);
            try
            {
                TimeSpan timespan = _SwTimer.Elapsed;

                if (timespan.TotalMilliseconds > aTimeDelay)
                {
                    // Stopping freezes Elapsed above the delay, so later calls keep returning true
                    // until StartTimer resets the stopwatch.
                    _SwTimer.Stop();
                    v_res = true;
                }
                else
                {
                    v_res = false;
                }
            }
            catch (Exception e)
            {
                this.vfStrErrorString = "Class name: FSMBoot" + "\r\n" + "\r\n" +
                                        "Error source: " + e.Source + "\r\n" + "\r\n" +
                                        "Error StackTrace: " + e.StackTrace + "\r\n" + "\r\n" +
                                        "Error Message: " + e.Message;
                Module1.MsgErr(this.vfStrErrorString);
                v_res = false;
            }

            return v_res;
        }

        /// <summary>
        /// Reset followed by Start restarts the stopwatch from zero even if it was already running.
        /// The clock tick count is stored alongside in vfStartTimer.
        /// </summary>
        private void StartTimer()
        {
            // Start clock
            try
            {
                _SwTimer.Reset();
                _SwTimer.Start();
                vfStartTimer = My.MyProject.Computer.Clock.TickCount;
            }
            catch (Exception e)
            {
                this.vfStrErrorString = "Class name: FSMBoot" + "\r\n" + "\r\n" +
                                        "Error source: " + e.Source + "\r\n" + "\r\n" +
                                        "Error StackTrace: " + e.StackTrace + "\r\n" + "\r\n" +
                                        "Error Message: " + e.Message;
                Module1.MsgErr(this.vfStrErrorString);
            }
        }

        /// <summary>
        /// Adds one byte to the running sum and keeps only the low 8 bits. For example, a sum of
        /// 0xF0 plus the byte 0x20 gives 0x110, which becomes 0x10.
        /// </summary>
        private void fSumCalc(ref byte aNewByte)
        {
            // calculate new checksum
            try
            {
                vCheckSumU32 = vCheckSumU32 + aNewByte;
                vCheckSumU32 = vCheckSumU32 & 0xFF;
            }
            catch (Exception e)
            {
                this.vfStrErrorString = "Class name: FSMBoot" + "\r\n" + "\r\n" +
                                        "Error source: " + e.Source + "\r\n" + "\r\n" +
                                        "Error StackTrace: " + e.StackTrace + "\r\n" + "\r\n" +
                                        "Error Message: " + e.Message;
                Module1.MsgErr(this.vfStrErrorString);
            }
        }

        /// <summary>
        /// Zeroes the running sum. This is needed before each frame because fCheckSumCalc leaves
        /// its result in vCheckSumU32 rather than zero.
        /// </summary>
        private void sResetSumCalc()
        {
            // clear checksum before receiving or transmitting new commands
            try
            {
                vCheckSumU32 = 0;
            }
            catch (Exception e)
            {
                this.vfStrErrorString = "Class name: FSMBoot" + "\r\n" + "\r\n" +
                                        "Error source: " + e.Source + "\r\n" + "\r\n" +
                                        "Error StackTrace: " + e.StackTrace + "\r\n" + "\r\n" +
                                        "Error Message: " + e.Message;
                Module1.MsgErr(this.vfStrErrorString);
            }
        }

        /// <summary>
        /// Turns the running sum into the byte that makes the frame's bytes total zero modulo 256.
        /// It overwrites vCheckSumU32 with that value, so another frame must not be summed until
        /// the sum is reset.
        /// </summary>
        private byte fCheckSumCalc()
        {
            // calculate checksum
            byte v_res;

            try
            {
                // For example, a sum of 0x14 gives 0x100 - 0x14 = 0xEC. A sum of 0 gives 0x100,
                // whose low byte at index 0 (on a little-endian host) is 0x00.
                vCheckSumU32 = 0x100 - vCheckSumU32;
                v_res = BitConverter.GetBytes(vCheckSumU32)[0]; // checksum login only least significant byte
            }
            catch (Exception e)
            {
                this.vfStrErrorString = "Class name: FSMBoot" + "\r\n" + "\r\n" +
                                        "Error source: " + e.Source + "\r\n" + "\r\n" +
                                        "Error StackTrace: " + e.StackTrace + "\r\n" + "\r\n" +
                                        "Error Message: " + e.Message;
                Module1.MsgErr(this.vfStrErrorString);
                v_res = 0;
            }

            return v_res;
        }
        /// <summary>
        /// Stores a new RX64M_Fsm_Status, zeroes RX64M_Sts and the retry count
        /// vfAutoAdjBitRateRepeat, and restarts the timeout stopwatch. Unlike sTransProgramFSM, it
        /// does not reset the checksum or the receive buffer.
        /// </summary>
        private void RX64M_change_sts(ref byte status)
        {
            try
            {
                RX64M_Fsm_Status = status;
                RX64M_Sts = 0;
                vfAutoAdjBitRateRepeat = 0;
                StartTimer();
            }
            catch (Exception e)
            {
                this.vfStrErrorString = "Class name: FSMBoot" + "\r\n" + "\r\n" +
                "Error source: " + e.Source + "\r\n" + "\r\n" +
                "Error StackTrace: " + e.StackTrace + "\r\n" + "\r\n" +
                "Error Message: " + e.Message;
                Module1.MsgErr(this.vfStrErrorString);
            }
        }
    }
}
