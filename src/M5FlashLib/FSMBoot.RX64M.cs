/*
 * Runs a serial boot-mode programming sequence for an RX64M target as a polled state machine:
 * RX64M_FSM is called repeatedly, and each call advances one sub-step of the command chosen by
 * RX64M_Fsm_Status. Each command method here is its own sub-state machine keyed on the shared
 * RX64M_Sts: build and send a frame, wait, read and copy the reply, check its command byte, and
 * return 0 while pending, 1 on success or 128 on failure. On 1 the outer machine moves on through
 * RX64M_change_sts; on 128 it calls sTransitionFSM with 0. The commands share RX64M_TX_Buf,
 * RX64M_RX_Buf and vfCOMHandle, and report failure text in vfFSMErrorHandle.
 */
using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace M5FlashLib
{
    public partial class FSMBoot
    {
        /// <summary>
        /// One polled step of the outer sequence; each call runs at most one sub-step of the
        /// current command, so it must be called again and again to make progress. The value
        /// returned is vfActualState after the step, not the command's 0, 1 or 128 result.
        /// </summary>
        public ushort RX64M_FSM()
        {
            byte nextState;
            ushort function_return_value;
            try
            {
                // Steps 0 to 15 run in fixed order: device type, endian notification, frequency,
                // bit rate, synchronization, ID authentication mode, three area erases,
                // configuration clearing, programming, OFS, endian setting, ID code setting, ID
                // code acquisition and command protection. A command result other than 1 or 128
                // leaves the step unchanged, so the same command is polled again on the next call.
                switch (this.RX64M_Fsm_Status)
                {
                    case 0:
                        // A result of 1 advances to step 1 and 128 abandons the sequence through
                        // sTransitionFSM(0); every step below repeats this pattern with its own
                        // next step.
                        switch (this.RX64M_Device_Type_Acquisition_Cmd())
                        {
                            case 1:
                                nextState = 1;
                                this.RX64M_change_sts(ref nextState);
                                break;
                            case 128:
                                nextState = 0;
                                this.sTransitionFSM(ref nextState);
                                break;
                        }
                        break;
                    case 1:
                        // A fresh local is created on each call, so the endian value handed to the
                        // command is always 0; that command only reads it and never writes it
                        // back.
                        byte endianess = 0;
                        switch (this.RX64M_Endian_Notification_Cmd(ref endianess))
                        {
                            case 1:
                                nextState = 2;
                                this.RX64M_change_sts(ref nextState);
                                break;
                            case 128:
                                nextState = 0;
                                this.sTransitionFSM(ref nextState);
                                break;
                        }
                        break;
                    case 2:
                        switch (this.RX64M_Frequency_Setting_Cmd())
                        {
                            case 1:
                                nextState = 3;
                                this.RX64M_change_sts(ref nextState);
                                break;
                            case 128:
                                nextState = 0;
                                this.sTransitionFSM(ref nextState);
                                break;
                        }
                        break;
                    case 3:
                        // vfProgrammingBaudRate is passed by reference, so the command reads the
                        // field itself; after the target acknowledges, the same field is given to
                        // the host port as its new baud rate.
                        switch (this.RX64M_Bit_Rate_Setting_Cmd(ref this.vfProgrammingBaudRate))
                        {
                            case 1:
                                nextState = 4;
                                this.RX64M_change_sts(ref nextState);
                                break;
                            case 128:
                                nextState = 0;
                                this.sTransitionFSM(ref nextState);
                                break;
                        }
                        break;
                    case 4:
                        switch (this.RX64M_Synchronization_Cmd())
                        {
                            case 1:
                                nextState = 5;
                                this.RX64M_change_sts(ref nextState);
                                break;
                            case 128:
                                nextState = 0;
                                this.sTransitionFSM(ref nextState);
                                break;
                        }
                        break;
                    case 5:
                        switch (this.RX64M_ID_Authentication_Mode_Acquisition_Cmd())
                        {
                            case 1:
                                nextState = 6;
                                this.RX64M_change_sts(ref nextState);
                                break;
                            case 128:
                                nextState = 0;
                                this.sTransitionFSM(ref nextState);
                                break;
                        }
                        break;
                    case 6:
                        // Steps 6, 7 and 8 reuse one erase command with the arguments 16, 32 and
                        // 0, in that order.
                        switch (this.RX64M_Area_Erase_Cmd(16))
                        {
                            case 1:
                                nextState = 7;
                                this.RX64M_change_sts(ref nextState);
                                break;
                            case 128:
                                nextState = 0;
                                this.sTransitionFSM(ref nextState);
                                break;
                        }
                        break;
                    case 7:
                        switch (this.RX64M_Area_Erase_Cmd(32))
                        {
                            case 1:
                                nextState = 8;
                                this.RX64M_change_sts(ref nextState);
                                break;
                            case 128:
                                nextState = 0;
                                this.sTransitionFSM(ref nextState);
                                break;
                        }
                        break;
                    case 8:
                        switch (this.RX64M_Area_Erase_Cmd(0))
                        {
                            case 1:
                                // In erase-only mode the sequence ends after the third erase and
                                // goes straight to sTransitionFSM(101), skipping configuration
                                // clearing and all of the programming and setting steps.
                                if (this.vfBootModeActive == FSMBoot.eBootModes.cfERASE_ONLY)
                                {
                                    nextState = 101;
                                    this.sTransitionFSM(ref nextState);
                                    break;
                                }
                                nextState = 9;
                                this.RX64M_change_sts(ref nextState);
                                break;
                            case 128:
                                nextState = 0;
                                this.sTransitionFSM(ref nextState);
                                break;
                        }
                        break;
                    case 9:
                        switch (this.RX64M_configuration_clearing_Cmd())
                        {
                            case 1:
                                nextState = 10;
                                this.RX64M_change_sts(ref nextState);
                                break;
                            case 128:
                                nextState = 0;
                                this.sTransitionFSM(ref nextState);
                                break;
                        }
                        break;
                    case 10:
                        switch (this.RX64M_Programming_Cmd())
                        {
                            case 1:
                                nextState = 11;
                                this.RX64M_change_sts(ref nextState);
                                break;
                            case 128:
                                nextState = 0;
                                this.sTransitionFSM(ref nextState);
                                break;
                        }
                        break;
                    case 11:
                        switch (this.RX64M_OFS_Setting_Cmd())
                        {
                            case 1:
                                nextState = 12;
                                this.RX64M_change_sts(ref nextState);
                                break;
                            case 128:
                                nextState = 0;
                                this.sTransitionFSM(ref nextState);
                                break;
                        }
                        break;
                    case 12:
                        switch (this.RX64M_Endian_Setting_Cmd())
                        {
                            case 1:
                                nextState = 13;
                                this.RX64M_change_sts(ref nextState);
                                break;
                            case 128:
                                nextState = 0;
                                this.sTransitionFSM(ref nextState);
                                break;
                        }
                        break;
                    case 13:
                        switch (this.RX64M_ID_code_setting_Cmd())
                        {
                            case 1:
                                nextState = 14;
                                this.RX64M_change_sts(ref nextState);
                                break;
                            case 128:
                                nextState = 0;
                                this.sTransitionFSM(ref nextState);
                                break;
                        }
                        break;
                    case 14:
                        switch (this.RX64M_ID_code_acquisition_Cmd())
                        {
                            case 1:
                                nextState = 15;
                                this.RX64M_change_sts(ref nextState);
                                break;
                            case 128:
                                nextState = 0;
                                this.sTransitionFSM(ref nextState);
                                break;
                        }
                        break;
                    case 15:
                        switch (this.RX64M_command_protection_setting_Cmd())
                        {
                            case 1:
                                // The last step hands over through sTransitionFSM(101), the same
                                // target the erase-only path uses after step 8.
                                nextState = 101;
                                this.sTransitionFSM(ref nextState);
                                break;
                            case 128:
                                nextState = 0;
                                this.sTransitionFSM(ref nextState);
                                break;
                        }
                        break;
                    default:
                        // Any step number outside 0 to 15 is treated as a fault: the error text is
                        // set and the sequence is sent to 0.
                        this.vfFSMErrorHandle = "FSM Status Unknow";
                        nextState = 0;
                        this.sTransitionFSM(ref nextState);
                        break;
                }
                // vfActualState is read after any transition call made in this step, so it
                // reflects whatever those calls changed.
                function_return_value = this.vfActualState;
            }
            catch (Exception ex)
            {
                // Exceptions are recorded in the Visual Basic runtime error state and reported
                // through Module1.MsgErr; RX64M_Fsm_Status is left as it was, so the next call
                // retries the same step.
                ProjectData.SetProjectError(ex);
                // The text joins the exception's source, stack trace and message; vfStrErrorString
                // is overwritten by every catch block in this class file.
                this.vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
                Module1.MsgErr(this.vfStrErrorString);
                function_return_value = this.vfActualState;
                ProjectData.ClearProjectError();
            }
            return function_return_value;
        }

        /// <summary>
        /// Device type acquisition is a two-reply exchange: send the query (sub-states 0 and 1),
        /// read the first reply (2), echo it back to the target if it is a success (3), wait and
        /// read a second reply of at least 30 bytes (4 and 5), then check it (6). It returns 0
        /// while pending, 1 when the second reply's command byte matches, and 128 on a read error,
        /// a timeout, an error reply or an unknown sub-state.
        /// </summary>
        private ushort RX64M_Device_Type_Acquisition_Cmd()
        {
            ushort function_return_value = 0;
            try
            {
                switch (this.RX64M_Sts)
                {
                    case 0:
                        // Frame layout used by every command here: byte 0 is 1, bytes 1 and 2 hold
                        // the count of command and data bytes (high byte 0 in every frame here),
                        // byte 3 is the command code, then the data, a checksum and a final 3.
                        this.RX64M_TX_Buf = new byte[6];
                        this.RX64M_TX_Buf[0] = 1;
                        this.RX64M_TX_Buf[1] = 0;
                        this.RX64M_TX_Buf[2] = 1;
                        this.RX64M_TX_Buf[3] = 56;
                        // The checksum is the two's complement of the sum of bytes 1 to 3: 0 + 1 +
                        // 56 = 57 and 256 - 57 = 199, so those bytes plus the checksum add to 0
                        // modulo 256.
                        this.RX64M_TX_Buf[4] = 199;
                        this.RX64M_TX_Buf[5] = 3;
                        this.vfCOMHandle.sSerialWrite(ref this.RX64M_TX_Buf);
                        byte num2 = 1;
                        // Moving to sub-state 1 right after sending means the reply is not read
                        // until WaitTimer(100) has returned true.
                        this.RX64M_command_change_status(ref num2);
                        break;
                    case 1:
                        int ms1 = 100;
                        // Until WaitTimer returns true, the method returns 0 and stays in
                        // sub-state 1.
                        if (this.WaitTimer(ref ms1))
                        {
                            byte num3 = 2;
                            this.RX64M_command_change_status(ref num3);
                            break;
                        }
                        break;
                    case 2:
                        // The returned count is used as the number of valid bytes in
                        // afByteSerialBuffer, and a negative count means failure; counts 0 to 5
                        // leave the sub-state unchanged, so the read repeats on the next call.
                        int SerialRxByteCount = this.vfCOMHandle.fSerialRead();
                        if (SerialRxByteCount < 0)
                        {
                            this.vfFSMErrorHandle = "RX64M Device Type Acquisition Command\r\nSerial - General error";
                            function_return_value = 128;
                            break;
                        }
                        else if (SerialRxByteCount >= 6)
                        {
                            // Both arrays are sized exactly to the byte count; six bytes is the
                            // minimum that keeps indexes 3 and 4, read in sub-state 3, in range.
                            this.RX64M_RX_Buf = new byte[SerialRxByteCount - 1 + 1];
                            this.RX64M_TX_Buf = new byte[SerialRxByteCount - 1 + 1];
                            uint loopTo = Convert.ToUInt32(SerialRxByteCount - 1);
                            uint index = 0;
                            // Copies indexes 0 to count - 1; the uint index is cast to int for the
                            // comparison and indexing, which is exact for any count that passed
                            // the check above.
                            while ((int)index <= (int)loopTo)
                            {
                                this.RX64M_RX_Buf[(int)index] = this.vfCOMHandle.afByteSerialBuffer[(int)index];
                                checked { ++index; }
                            }
                            // TX_Buf is pointed at the same array as RX_Buf, so the array just
                            // allocated for it is dropped and sub-state 3 sends back the reply
                            // exactly as received.
                            this.RX64M_TX_Buf = this.RX64M_RX_Buf;
                            byte num6 = 3;
                            this.RX64M_command_change_status(ref num6);
                        }
                        // The timeout test runs on every call in sub-state 2, including the call
                        // that has just accepted a reply; when WaitTimer(2000) returns true the
                        // method returns 128 with the timeout text set.
                        int ms2 = 2000;
                        if (this.WaitTimer(ref ms2))
                        {
                            this.vfFSMErrorHandle = "RX64M Device Type Acquisition Command\r\nSerial - Timeout error";
                            function_return_value = 128;
                        }
                        break;
                    case 3:
                        // A reply whose byte 3 repeats the command code counts as success; it is
                        // echoed, and the method goes on to wait for the second reply.
                        if (this.RX64M_RX_Buf[3] == 56)
                        {
                            this.vfCOMHandle.sSerialWrite(ref this.RX64M_TX_Buf);
                            byte num3 = 4;
                            this.RX64M_command_change_status(ref num3);
                            break;
                        }
                        else
                        {
                            // An error reply carries the command code with bit 7 set (56 + 128 =
                            // 184), and byte 4 holds the error code.
                            if (this.RX64M_RX_Buf[3] == 184)
                            {
                                byte errorCode = this.RX64M_RX_Buf[4];
                                // Subtracting 193 as an unsigned value maps 193, 194 and 195 to
                                // cases 0, 1 and 2; any code below 193 wraps to a very large
                                // number and, like codes above 195, falls to the default text.
                                switch ((uint)errorCode - 193U)
                                {
                                    case 0:
                                        this.vfFSMErrorHandle = "RX64M Device Type Acquisition Command\r\nPacket Error";
                                        break;
                                    case 1:
                                        this.vfFSMErrorHandle = "RX64M Device Type Acquisition Command\r\nChecksum Error";
                                        break;
                                    case 2:
                                        this.vfFSMErrorHandle = "RX64M Device Type Acquisition Command\r\nFlow Error";
                                        break;
                                    default:
                                        this.vfFSMErrorHandle = "RX64M Device Type Acquisition Command\r\nSerial Data Error";
                                        break;
                                }
                            }
                            else
                                this.vfFSMErrorHandle = "RX64M Device Type Acquisition Command\r\nSerial Data Error";
                            // RX64M_Sts stays at 3 on this path; within this method only sub-state
                            // 6 and the default case set it back to 0.
                            function_return_value = 128;
                            break;
                        }
                    case 4:
                        int ms3 = 100;
                        if (this.WaitTimer(ref ms3))
                        {
                            byte num3 = 5;
                            this.RX64M_command_change_status(ref num3);
                            break;
                        }
                        break;
                    case 5:
                        // The second reply overwrites RX64M_RX_Buf, while RX64M_TX_Buf still
                        // refers to the array that held the first reply.
                        int SecondRxByteCount = this.vfCOMHandle.fSerialRead();
                        if (SecondRxByteCount < 0)
                        {
                            this.vfFSMErrorHandle = "RX64M Device Type Acquisition Command\r\nSerial - General error";
                            function_return_value = 128;
                            break;
                        }
                        else
                        {
                            // The second reply must hold at least 30 bytes before it is copied;
                            // shorter counts keep polling until the timeout below.
                            if (SecondRxByteCount >= 30)
                            {
                                this.RX64M_RX_Buf = new byte[SecondRxByteCount - 1 + 1];
                                uint loopTo = Convert.ToUInt32(SecondRxByteCount - 1);
                                uint index = 0;
                                while ((int)index <= (int)loopTo)
                                {
                                    this.RX64M_RX_Buf[(int)index] = this.vfCOMHandle.afByteSerialBuffer[(int)index];
                                    checked { ++index; }
                                }
                                byte num10 = 6;
                                this.RX64M_command_change_status(ref num10);
                            }
                            // As in sub-state 2, the 2000 timeout is tested even on the call that
                            // accepted the reply.
                            int ms4 = 2000;
                            if (this.WaitTimer(ref ms4))
                            {
                                this.vfFSMErrorHandle = "RX64M Device Type Acquisition Command\r\nSerial - Timeout error";
                                function_return_value = 128;
                            }
                            break;
                        }
                    case 6:
                        byte num12 = 0;
                        // The sub-state is reset before the result is decided, so the next
                        // command, which uses the same RX64M_Sts, starts at its own send step
                        // whether this one passed or failed.
                        this.RX64M_command_change_status(ref num12);
                        if (this.RX64M_RX_Buf[3] == 56)
                        {
                            // Progress text and the Verbose flag on the shared progress handle are
                            // set only on success.
                            this.vfFSMProgressHandle.ProgressStr = "Device Type Acquisition --> OK";
                            this.vfFSMProgressHandle.Verbose = true;
                            function_return_value = 1;
                            break;
                        }
                        else
                        {
                            // The error check matches sub-state 3, now applied to the second
                            // reply.
                            if (this.RX64M_RX_Buf[3] == 184)
                            {
                                byte errorCode = this.RX64M_RX_Buf[4];
                                switch ((uint)errorCode - 193U)
                                {
                                    case 0:
                                        this.vfFSMErrorHandle = "RX64M Device Type Acquisition Command\r\nPacket Error";
                                        break;
                                    case 1:
                                        this.vfFSMErrorHandle = "RX64M Device Type Acquisition Command\r\nChecksum Error";
                                        break;
                                    case 2:
                                        this.vfFSMErrorHandle = "RX64M Device Type Acquisition Command\r\nFlow Error";
                                        break;
                                    default:
                                        this.vfFSMErrorHandle = "RX64M Device Type Acquisition Command\r\nSerial Data Error";
                                        break;
                                }
                            }
                            else
                                this.vfFSMErrorHandle = "RX64M Device Type Acquisition Command\r\nSerial Data Error";
                            function_return_value = 128;
                            break;
                        }
                    default:
                        // An unknown sub-state is reset to 0 and reported as a software error, so
                        // RX64M_FSM takes its 128 path.
                        byte num13 = 0;
                        this.RX64M_command_change_status(ref num13);
                        this.vfFSMErrorHandle = "RX64M Device Type Acquisition Command\r\nProgramming send command - Software error";
                        function_return_value = 128;
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception in the sub-states is reported through Module1.MsgErr and turned
                // into 128, so the outer machine fails the step; RX64M_Sts is not reset here.
                ProjectData.SetProjectError(ex);
                this.vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
                Module1.MsgErr(this.vfStrErrorString);
                function_return_value = 128;
                ProjectData.ClearProjectError();
            }
            return function_return_value;
        }

        /// <summary>
        /// Endian notification is a single exchange: send the endian byte, wait, read one reply of
        /// at least 6 bytes, then check it. It returns 0 while pending, 1 on success and 128 on
        /// failure, and endianess is only read.
        /// </summary>
        private ushort RX64M_Endian_Notification_Cmd(ref byte endianess)
        {
            ushort function_return_value = 0;
            int SerialRxByteCount = 0;
            try
            {
                switch (this.RX64M_Sts)
                {
                    case 0:
                        this.RX64M_TX_Buf = new byte[7];
                        this.RX64M_TX_Buf[0] = 1;
                        this.RX64M_TX_Buf[1] = 0;
                        this.RX64M_TX_Buf[2] = 2;
                        this.RX64M_TX_Buf[3] = 54;
                        this.RX64M_TX_Buf[4] = endianess;
                        // Bytes 1 to 3 sum to 0 + 2 + 54 = 56, so the checksum is the low byte of
                        // -(56 + endianess); for endianess 0 that is 256 - 56 = 200.
                        this.RX64M_TX_Buf[5] = (byte)(-(byte)(56 + endianess) & (int)byte.MaxValue);
                        this.RX64M_TX_Buf[6] = 3;
                        this.vfCOMHandle.sSerialWrite(ref this.RX64M_TX_Buf);
                        byte num3 = 1;
                        this.RX64M_command_change_status(ref num3);
                        break;
                    case 1:
                        int ms1 = 100;
                        if (this.WaitTimer(ref ms1))
                        {
                            byte num4 = 2;
                            this.RX64M_command_change_status(ref num4);
                            break;
                        }
                        break;
                    case 2:
                        SerialRxByteCount = this.vfCOMHandle.fSerialRead();
                        if (SerialRxByteCount < 0)
                        {
                            this.vfFSMErrorHandle = "RX64M Endian Notification Command\r\nSerial - General error";
                            function_return_value = 128;
                            break;
                        }
                        else
                        {
                            // Only one reply is read here, so nothing is echoed and RX64M_TX_Buf
                            // keeps the frame that was sent.
                            if (SerialRxByteCount >= 6)
                            {
                                this.RX64M_RX_Buf = new byte[SerialRxByteCount - 1 + 1];
                                uint loopTo = Convert.ToUInt32(SerialRxByteCount - 1);
                                uint index = 0;
                                while ((int)index <= (int)loopTo)
                                {
                                    this.RX64M_RX_Buf[(int)index] = this.vfCOMHandle.afByteSerialBuffer[(int)index];
                                    checked { ++index; }
                                }
                                byte num6 = 3;
                                this.RX64M_command_change_status(ref num6);
                            }
                            // The 2000 timeout is checked on every call in this sub-state, as in
                            // the other commands.
                            int ms2 = 2000;
                            if (this.WaitTimer(ref ms2))
                            {
                                this.vfFSMErrorHandle = "RX64M Endian Notification Command\r\nSerial - Timeout error";
                                function_return_value = 128;
                            }
                            break;
                        }
                    case 3:
                        byte num9 = 0;
                        // Reset to 0 before checking, so the next command begins at its send step.
                        this.RX64M_command_change_status(ref num9);
                        if (this.RX64M_RX_Buf[3] == 54)
                        {
                            this.vfFSMProgressHandle.ProgressStr = "Endian Notification     --> OK";
                            this.vfFSMProgressHandle.Verbose = true;
                            function_return_value = 1;
                            break;
                        }
                        else
                        {
                            // 182 is the command code 54 with bit 7 set, marking an error reply
                            // whose code is in byte 4.
                            if (this.RX64M_RX_Buf[3] == 182)
                            {
                                byte errorCode = this.RX64M_RX_Buf[4];
                                switch ((uint)errorCode - 193U)
                                {
                                    case 0:
                                        this.vfFSMErrorHandle = "RX64M Endian Notification Command\r\nPacket Error";
                                        break;
                                    case 1:
                                        this.vfFSMErrorHandle = "RX64M Endian Notification Command\r\nChecksum Error";
                                        break;
                                    case 2:
                                        this.vfFSMErrorHandle = "RX64M Endian Notification Command\r\nFlow Error";
                                        break;
                                    default:
                                        // Among codes outside 193 to 195, only 215 gets its own
                                        // message; every other code is reported as a serial data
                                        // error.
                                        if (errorCode == 215)
                                            this.vfFSMErrorHandle = "RX64M Endian Notification Command\r\nEndian Error";
                                        else
                                            this.vfFSMErrorHandle = "RX64M Endian Notification Command\r\nSerial data error";
                                        break;
                                }
                            }
                            else
                                this.vfFSMErrorHandle = "RX64M Endian Notification Command\r\nSerial data error";
                            function_return_value = 128;
                            break;
                        }
                    // An unknown sub-state is reset and reported as a software error with result
                    // 128.
                    default:
                        byte num10 = 0;
                        this.RX64M_command_change_status(ref num10);
                        this.vfFSMErrorHandle = "RX64M Endian Notification Command\r\nProgramming send command - Software error";
                        function_return_value = 128;
                        break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported and turned into 128, as in the other commands.
                ProjectData.SetProjectError(ex);
                this.vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
                Module1.MsgErr(this.vfStrErrorString);
                function_return_value = 128;
                ProjectData.ClearProjectError();
            }
            return function_return_value;
        }

        /// <summary>
        /// Frequency setting uses the same two-reply exchange as device type: send fixed frequency
        /// data, echo a successful first reply back, then read and check a second reply of at least
        /// 14 bytes. It returns 0 while pending, 1 on success and 128 on failure.
        /// </summary>
        private ushort RX64M_Frequency_Setting_Cmd()
        {
            ushort function_return_value = 0;
            try
            {
                switch (this.RX64M_Sts)
                {
                    case 0:
                        // After command 50 the frame carries eight fixed data bytes in positions 4
                        // to 11, matching the length 9 in bytes 1 and 2.
                        this.RX64M_TX_Buf = new byte[14];
                        this.RX64M_TX_Buf[0] = 1;
                        this.RX64M_TX_Buf[1] = 0;
                        this.RX64M_TX_Buf[2] = 9;
                        this.RX64M_TX_Buf[3] = 50;
                        this.RX64M_TX_Buf[4] = 0;
                        this.RX64M_TX_Buf[5] = 244;
                        this.RX64M_TX_Buf[6] = 36;
                        this.RX64M_TX_Buf[7] = 0;
                        this.RX64M_TX_Buf[8] = 7;
                        this.RX64M_TX_Buf[9] = 39;
                        this.RX64M_TX_Buf[10] = 14;
                        this.RX64M_TX_Buf[11] = 0;
                        int i = 0;
                        int checksum = 0;
                        // Sums bytes 1 to 11 (i runs from 0 to 10): 0 + 9 + 50 + 0 + 244 + 36 + 0
                        // + 7 + 39 + 14 + 0 = 399.
                        do
                        {
                            checked { checksum += (int)this.RX64M_TX_Buf[1 + i]; }
                            checked { ++i; }
                        }
                        while (i <= 10);
                        // The low byte of -399 is 113, and 399 + 113 = 512, so bytes 1 to 12 add
                        // to a multiple of 256.
                        this.RX64M_TX_Buf[12] = (byte)(-checksum & (int)byte.MaxValue);
                        this.RX64M_TX_Buf[13] = 3;
                        this.vfCOMHandle.sSerialWrite(ref this.RX64M_TX_Buf);
                        byte num3 = 1;
                        this.RX64M_command_change_status(ref num3);
                        break;
                    case 1:
                        int ms1 = 100;
                        if (this.WaitTimer(ref ms1))
                        {
                            byte num4 = 2;
                            this.RX64M_command_change_status(ref num4);
                            break;
                        }
                        break;
                    case 2:
                        int SerialRxByteCount = this.vfCOMHandle.fSerialRead();
                        if (SerialRxByteCount < 0)
                        {
                            this.vfFSMErrorHandle = "RX64M Frequency Setting Command\r\nSerial - General error";
                            function_return_value = 128;
                            break;
                        }
                        else if (SerialRxByteCount >= 6)
                        {
                            this.RX64M_RX_Buf = new byte[SerialRxByteCount - 1 + 1];
                            this.RX64M_TX_Buf = new byte[SerialRxByteCount - 1 + 1];
                            uint loopTo = Convert.ToUInt32(SerialRxByteCount - 1);
                            uint index = 0;
                            while ((int)index <= (int)loopTo)
                            {
                                this.RX64M_RX_Buf[(int)index] = this.vfCOMHandle.afByteSerialBuffer[(int)index];
                                checked { ++index; }
                            }
                            // The same aliasing as in device type: the received reply becomes the
                            // frame echoed in sub-state 3.
                            this.RX64M_TX_Buf = this.RX64M_RX_Buf;
                            byte num7 = 3;
                            this.RX64M_command_change_status(ref num7);
                        }
                        int ms2 = 2000;
                        if (this.WaitTimer(ref ms2))
                        {
                            this.vfFSMErrorHandle = "RX64M Frequency Setting Command\r\nSerial - Timeout error";
                            function_return_value = 128;
                        }
                        break;
                    case 3:
                        // On success the first reply is sent back unchanged, and the method moves
                        // on to wait for the second reply.
                        if (this.RX64M_RX_Buf[3] == 50)
                        {
                            this.vfCOMHandle.sSerialWrite(ref this.RX64M_TX_Buf);
                            byte num13 = 4;
                            this.RX64M_command_change_status(ref num13);
                            break;
                        }
                        else
                        {
                            // 178 is 50 + 128, the error form of this command code.
                            if (this.RX64M_RX_Buf[3] == 178)
                            {
                                byte errorCode = this.RX64M_RX_Buf[4];
                                switch ((uint)errorCode - 193U)
                                {
                                    case 0:
                                        this.vfFSMErrorHandle = "RX64M Frequency Setting Command\r\nPacket Error";
                                        break;
                                    case 1:
                                        this.vfFSMErrorHandle = "RX64M Frequency Setting Command\r\nChecksum Error";
                                        break;
                                    case 2:
                                        this.vfFSMErrorHandle = "RX64M Frequency Setting Command\r\nFlow Error";
                                        break;
                                    default:
                                        this.vfFSMErrorHandle = "RX64M Frequency Setting Command\r\nSerial Data Error";
                                        break;
                                }
                            }
                            else
                                this.vfFSMErrorHandle = "RX64M Frequency Setting Command\r\nSerial Data Error";
                            function_return_value = 128;
                            break;
                        }
                    case 4:
                        int ms3 = 100;
                        if (this.WaitTimer(ref ms3))
                        {
                            byte num14 = 5;
                            this.RX64M_command_change_status(ref num14);
                            break;
                        }
                        break;
                    case 5:
                        int SecondRxByteCount = this.vfCOMHandle.fSerialRead();
                        if (SecondRxByteCount < 0)
                        {
                            this.vfFSMErrorHandle = "RX64M Frequency Setting Command\r\nSerial - General error";
                            function_return_value = 128;
                            break;
                        }
                        else
                        {
                            // The second reply needs at least 14 bytes, while the first needed
                            // only 6.
                            if (SecondRxByteCount >= 14)
                            {
                                this.RX64M_RX_Buf = new byte[SecondRxByteCount - 1 + 1];
                                uint loopTo = Convert.ToUInt32(SecondRxByteCount - 1);
                                uint index = 0;
                                while ((int)index <= (int)loopTo)
                                {
                                    this.RX64M_RX_Buf[(int)index] = this.vfCOMHandle.afByteSerialBuffer[(int)index];
                                    checked { ++index; }
                                }
                                byte num11 = 6;
                                this.RX64M_command_change_status(ref num11);
                            }
                            int ms4 = 2000;
                            if (this.WaitTimer(ref ms4))
                            {
                                this.vfFSMErrorHandle = "RX64M Frequency Setting Command\r\nSerial - Timeout error";
                                function_return_value = 128;
                            }
                            break;
                        }
                    case 6:
                        byte num15 = 0;
                        // Reset before the check, so the next command starts at its send step.
                        this.RX64M_command_change_status(ref num15);
                        if (this.RX64M_RX_Buf[3] == 50)
                        {
                            this.vfFSMProgressHandle.ProgressStr = "Frequency Setting       --> OK";
                            this.vfFSMProgressHandle.Verbose = true;
                            function_return_value = 1;
                            break;
                        }
                        else
                        {
                            if (this.RX64M_RX_Buf[3] == 178)
                            {
                                byte errorCode = this.RX64M_RX_Buf[4];
                                switch ((uint)errorCode - 193U)
                                {
                                    case 0:
                                        this.vfFSMErrorHandle = "RX64M Frequency Setting Command\r\nPacket Error";
                                        break;
                                    case 1:
                                        this.vfFSMErrorHandle = "RX64M Frequency Setting Command\r\nChecksum Error";
                                        break;
                                    case 2:
                                        this.vfFSMErrorHandle = "RX64M Frequency Setting Command\r\nFlow Error";
                                        break;
                                    default:
                                        // Only the second reply tells codes 209 and 210 apart; the
                                        // first-reply check in sub-state 3 reports them as a
                                        // serial data error.
                                        switch (errorCode)
                                        {
                                            case 209:
                                                this.vfFSMErrorHandle = "RX64M Frequency Setting Command\r\nInput Frequency Error";
                                                break;
                                            case 210:
                                                this.vfFSMErrorHandle = "RX64M Frequency Setting Command\r\nSystem Clock ICLK Frequency Error";
                                                break;
                                            default:
                                                this.vfFSMErrorHandle = "RX64M Frequency Setting Command\r\nSerial Data Error";
                                                break;
                                        }
                                        break;
                                }
                            }
                            else
                                this.vfFSMErrorHandle = "RX64M Frequency Setting Command\r\nSerial Data Error";
                            function_return_value = 128;
                            break;
                        }
                    default:
                        // An unknown sub-state is reset and reported as a software error with
                        // result 128.
                        byte num16 = 0;
                        this.RX64M_command_change_status(ref num16);
                        this.vfFSMErrorHandle = "RX64M Frequency Setting Command\r\nProgramming send command - Software error";
                        function_return_value = 128;
                        break;
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                this.vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
                Module1.MsgErr(this.vfStrErrorString);
                function_return_value = 128;
                ProjectData.ClearProjectError();
            }
            return function_return_value;
        }

        /// <summary>
        /// Bit-rate setting is a single exchange that also retunes the host port: it sends bitrate
        /// multiplied by 100, reads one reply of at least 6 bytes, and on success switches
        /// vfCOMHandle to vfProgrammingBaudRate before returning 1. It returns 0 while pending and
        /// 128 on any failure, including when the port switch fails.
        /// </summary>
        private ushort RX64M_Bit_Rate_Setting_Cmd(ref ushort bitrate)
        {
            ushort function_return_value = 0;
            int SerialRxByteCount = 0;
            try
            {
                switch (this.RX64M_Sts)
                {
                    case 0:
                        this.RX64M_TX_Buf = new byte[10];
                        this.RX64M_TX_Buf[0] = 1;
                        this.RX64M_TX_Buf[1] = 0;
                        this.RX64M_TX_Buf[2] = 5;
                        this.RX64M_TX_Buf[3] = 52;
                        // For example, bitrate 1152 gives 115200 = 0x0001C200, so bytes 4, 5 and 6
                        // are 0x00, 0x01 and 0xC2. The largest ushort, 65535, gives 6553500, below
                        // 2^24, so byte 4 is 0 for every input and no checked cast can overflow.
                        int scaledBitRate = checked((int)bitrate * 100);
                        this.RX64M_TX_Buf[4] = checked((byte)(((long)scaledBitRate & -16777216L) >> 24));
                        this.RX64M_TX_Buf[5] = checked((byte)(((long)scaledBitRate & 16711680L) >> 16));
                        this.RX64M_TX_Buf[6] = checked((byte)(((long)scaledBitRate & 65280L) >> 8));
                        // Byte 7 is always sent as 0.
                        this.RX64M_TX_Buf[7] = 0;
                        // 57 is the sum of bytes 1 to 3 (0 + 5 + 52); for 115200 the data adds 0 +
                        // 1 + 194 + 0 = 195, the total is 252, and the checksum is 256 - 252 = 4.
                        this.RX64M_TX_Buf[8] = (byte)(-(57 + (int)this.RX64M_TX_Buf[4] + (int)this.RX64M_TX_Buf[5] + (int)this.RX64M_TX_Buf[6] + (int)this.RX64M_TX_Buf[7]) & (int)byte.MaxValue);
                        this.RX64M_TX_Buf[9] = 3;
                        this.vfCOMHandle.sSerialWrite(ref this.RX64M_TX_Buf);
                        byte num4 = 1;
                        this.RX64M_command_change_status(ref num4);
                        break;
                    case 1:
                        int ms1 = 100;
                        if (this.WaitTimer(ref ms1))
                        {
                            byte num5 = 2;
                            this.RX64M_command_change_status(ref num5);
                            break;
                        }
                        break;
                    case 2:
                        SerialRxByteCount = this.vfCOMHandle.fSerialRead();
                        if (SerialRxByteCount < 0)
                        {
                            this.vfFSMErrorHandle = "RX64M Bit-Rate Setting Command\r\nSerial - General error";
                            function_return_value = 128;
                            break;
                        }
                        else
                        {
                            // Only one reply is read, so RX64M_TX_Buf keeps the frame that was
                            // sent.
                            if (SerialRxByteCount >= 6)
                            {
                                this.RX64M_RX_Buf = new byte[SerialRxByteCount - 1 + 1];
                                uint loopTo = Convert.ToUInt32(SerialRxByteCount - 1);
                                uint index = 0;
                                while ((int)index <= (int)loopTo)
                                {
                                    this.RX64M_RX_Buf[(int)index] = this.vfCOMHandle.afByteSerialBuffer[(int)index];
                                    checked { ++index; }
                                }
                                byte num7 = 3;
                                this.RX64M_command_change_status(ref num7);
                            }
                            // The timeout is tested on each call in this sub-state, including the
                            // one that accepted the reply.
                            int ms2 = 2000;
                            if (this.WaitTimer(ref ms2))
                            {
                                this.vfFSMErrorHandle = "RX64M Bit-Rate Setting Command\r\nSerial - Timeout error";
                                function_return_value = 128;
                            }
                            break;
                        }
                    case 3:
                        byte num10 = 0;
                        // Reset before the check, so the next command starts at its send step.
                        this.RX64M_command_change_status(ref num10);
                        if (this.RX64M_RX_Buf[3] == 52)
                        {
                            this.vfFSMProgressHandle.ProgressStr = "Bit-Rate Setting        --> OK";
                            this.vfFSMProgressHandle.Verbose = true;
                            // The host side is switched only after the target has acknowledged;
                            // NewBaudRateValue gets the unscaled vfProgrammingBaudRate, while the
                            // frame carried that value multiplied by 100.
                            this.vfCOMHandle.NewBaudRateValue = this.vfProgrammingBaudRate;
                            // If the port cannot be switched, the step fails with 128 even though
                            // the target accepted the new rate.
                            if (this.vfCOMHandle.NewBaudRateCom())
                            {
                                function_return_value = 1;
                            }
                            else
                            {
                                this.vfFSMErrorHandle = "Bit rate setting error - COM problem error";
                                function_return_value = 128;
                            }
                            break;
                        }
                        else
                        {
                            // 180 is 52 with bit 7 set, the error form of this command, and byte 4
                            // holds the code.
                            if (this.RX64M_RX_Buf[3] == 180)
                            {
                                byte errorCode = this.RX64M_RX_Buf[4];
                                switch ((uint)errorCode - 193U)
                                {
                                    case 0:
                                        this.vfFSMErrorHandle = "RX64M Bit Rate Setting Command\r\nPacket Error";
                                        break;
                                    case 1:
                                        this.vfFSMErrorHandle = "RX64M Bit Rate Setting Command\r\nChecksum Error";
                                        break;
                                    case 2:
                                        this.vfFSMErrorHandle = "RX64M Bit Rate Setting Command\r\nFlow Error";
                                        break;
                                    default:
                                        // 212 is the only command-specific code recognised here;
                                        // other codes outside 193 to 195 are reported as serial
                                        // data errors.
                                        if (errorCode == 212)
                                            this.vfFSMErrorHandle = "RX64M Bit Rate Setting Command\r\nBit Rate Error";
                                        else
                                            this.vfFSMErrorHandle = "RX64M Bit Rate Setting Command\r\nSerial data error";
                                        break;
                                }
                            }
                            else
                                this.vfFSMErrorHandle = "RX64M Bit Rate Setting Command\r\nSerial data error";
                            function_return_value = 128;
                            break;
                        }
                    default:
                        // An unknown sub-state is reset and reported as a software error with
                        // result 128.
                        byte num11 = 0;
                        this.RX64M_command_change_status(ref num11);
                        this.vfFSMErrorHandle = "RX64M Bit-Rate Setting Command\r\nProgramming send command - Software error";
                        function_return_value = 128;
                        break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported through Module1.MsgErr and turned into 128, and
                // RX64M_Sts is not reset here.
                ProjectData.SetProjectError(ex);
                this.vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
                Module1.MsgErr(this.vfStrErrorString);
                function_return_value = 128;
                ProjectData.ClearProjectError();
            }
            return function_return_value;
        }
    }
}
