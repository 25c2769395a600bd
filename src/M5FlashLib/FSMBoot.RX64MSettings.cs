/*
 * Runs four request/reply commands over a serial link as step-by-step state machines, plus a
 * helper that formats bytes as hex text. Each command method does one step per call, chosen by the
 * shared RX64M_Sts field, and returns 0 while a step is still pending, 1 on success and 0x80 on
 * failure. The caller must keep calling until a non-zero result. The three setting commands build
 * a framed packet from vfMOTHandle.option_setting_memory, ordering its bytes by an endianness
 * code. Replies are copied from vfCOMHandle into RX64M_RX_Buf and judged by their fourth byte;
 * failures leave text in vfFSMErrorHandle and successes in vfFSMProgressHandle.
 */
using System;

namespace M5FlashLib
{
    public partial class FSMBoot
    {
        /// <summary>
        /// Sends a 14-byte packet carrying eight bytes of option_setting_memory (indices 40 to 47),
        /// then waits, reads and checks the reply. The steps go 0 send, 1 short wait, 2 collect
        /// reply, 3 judge reply. Only steps 3 and the default step reset RX64M_Sts to 0. An error
        /// before step 3 returns 0x80 with the status left where it was.
        /// </summary>
        ushort RX64M_OFS_Setting_Cmd()
        {
            // The default of 0 is what the caller sees while the machine is still mid-command,
            // because steps 0, 1 and 2 end with break rather than return.
            ushort functionReturnValue = default;


            // The sum is kept as uint but is truncated to ushort at each addition. With at most 11
            // bytes of 255 each, the truncation never takes effect.
            uint checksum = 0;
            int i;
            int Readsize = 0;
            byte sts;
            int waitTime;


            try
            {
                // RX64M_Sts is changed only through RX64M_command_change_status in this file, so
                // each step moves the machine by calling that method with the next step number.
                switch (RX64M_Sts)
                {
                    case 0:
                        {
                            // Frame layout: index 0 is 0x01, index 1 is 0x00, index 2 is a length,
                            // index 3 is the command byte 0x48, indices 4 to 11 hold data, index
                            // 12 holds the checksum and index 13 is 0x03.
                            RX64M_TX_Buf = new byte[14]; // OFS설정 명령
                            RX64M_TX_Buf[0] = 0x01;
                            RX64M_TX_Buf[1] = 0x00;
                            // The length 9 equals the number of bytes from index 3 through index
                            // 11, which is the command byte plus eight data bytes.
                            RX64M_TX_Buf[2] = 0x09;
                            RX64M_TX_Buf[3] = 0x48;

                            // The low three bits of option_setting_memory[39] must be either all
                            // set or all clear. When they are all set (0x07), the eight bytes are
                            // copied in stored order.
                            if ((vfMOTHandle.option_setting_memory[39] & 0x07) == 0x07)
                            {
                                RX64M_TX_Buf[4] = vfMOTHandle.option_setting_memory[40];
                                RX64M_TX_Buf[5] = vfMOTHandle.option_setting_memory[41];
                                RX64M_TX_Buf[6] = vfMOTHandle.option_setting_memory[42];
                                RX64M_TX_Buf[7] = vfMOTHandle.option_setting_memory[43];
                                RX64M_TX_Buf[8] = vfMOTHandle.option_setting_memory[44];
                                RX64M_TX_Buf[9] = vfMOTHandle.option_setting_memory[45];
                                RX64M_TX_Buf[10] = vfMOTHandle.option_setting_memory[46];
                                RX64M_TX_Buf[11] = vfMOTHandle.option_setting_memory[47];
                            }
                            else if ((vfMOTHandle.option_setting_memory[39] & 0x07) == 0x00)
                            {
                                // When all three bits are clear, each 4-byte group is sent
                                // reversed. For example, stored bytes A B C D at 40 to 43 go out
                                // as D C B A, and 44 to 47 are reversed the same way.
                                RX64M_TX_Buf[4] = vfMOTHandle.option_setting_memory[43];
                                RX64M_TX_Buf[5] = vfMOTHandle.option_setting_memory[42];
                                RX64M_TX_Buf[6] = vfMOTHandle.option_setting_memory[41];
                                RX64M_TX_Buf[7] = vfMOTHandle.option_setting_memory[40];
                                RX64M_TX_Buf[8] = vfMOTHandle.option_setting_memory[47];
                                RX64M_TX_Buf[9] = vfMOTHandle.option_setting_memory[46];
                                RX64M_TX_Buf[10] = vfMOTHandle.option_setting_memory[45];
                                RX64M_TX_Buf[11] = vfMOTHandle.option_setting_memory[44];
                            }
                            else
                            {
                                // Any mixed value, such as 0x03, rejects the command before
                                // anything is written to the port. RX64M_Sts stays 0, so a repeat
                                // call hits the same check again.
                                vfFSMErrorHandle = "RX64M OFS Setting Command" + "\r\n" + "Wrong endianess code";
                                functionReturnValue = 0x80;
                                return functionReturnValue;
                            }

                            // The checksum covers indices 1 through 11 and leaves out the leading
                            // 0x01.
                            for (i = 0x01; i <= (11); i++)
                                checksum = (ushort)(checksum + RX64M_TX_Buf[i]);

                            // Because & binds looser than -, this takes (0 - sum) & 0xff, the
                            // two's-complement low byte. Bytes 1 to 12 then add up to 0 modulo
                            // 256. For example, a sum of 0x13C gives 0xC4, since 0x3C + 0xC4 =
                            // 0x100.
                            RX64M_TX_Buf[12] = (byte)(0x00 - checksum & 0xff);

                            RX64M_TX_Buf[13] = 0x03;
                            // The whole array is written at once. It has to be filled completely
                            // first, because the checksum is computed from the bytes set above.
                            vfCOMHandle.sSerialWrite(ref RX64M_TX_Buf);

                            sts = 1;
                            // Moving to step 1 makes the next call wait before reading instead of
                            // sending the packet again.
                            RX64M_command_change_status(ref sts);

                            break;
                        }

                    case 1:
                        {
                            // Step 1 polls WaitTimer with 50 and only moves to reading once that
                            // call returns true. Until then each call returns 0.
                            waitTime = 50;
                            if (WaitTimer(ref waitTime))
                            {
                                sts = 2;
                                RX64M_command_change_status(ref sts);
                            }

                            break;
                        }

                    case 2:
                        {
                            // fSerialRead returns a byte count, and a negative count is treated as
                            // a port failure that ends the command with 0x80.
                            Readsize = vfCOMHandle.fSerialRead();
                            if (Readsize < 0)
                            {
                                vfFSMErrorHandle = "RX64M OFS Setting Command" + "\r\n" + "Serial - General error";
                                functionReturnValue = 0x80;
                                return functionReturnValue;
                            }


                            // Fewer than 6 bytes means the reply is still incomplete, so the step
                            // is polled again. At 6 or more, the reply is long enough for step 3
                            // to read indices 3 and 4.
                            if (Readsize >= 6)
                            {
                                // Readsize - 1 + 1 is simply Readsize, so the copy holds exactly
                                // the bytes reported by fSerialRead from afByteSerialBuffer.
                                RX64M_RX_Buf = new byte[Readsize - 1 + 1];
                                for (i = 0; i <= (Readsize - 1); i++)
                                    RX64M_RX_Buf[i] = vfCOMHandle.afByteSerialBuffer[i];

                                sts = 3;
                                RX64M_command_change_status(ref sts);
                            }

                            // While the reply is incomplete, every call to this step also tests
                            // WaitTimer with 2000. A true result ends the command as a timeout.
                            waitTime = 2000;
                            if (WaitTimer(ref waitTime)) // time out
                            {
                                vfFSMErrorHandle = "RX64M OFS Setting Command" + "\r\n" + "Serial - Timeout error";
                                functionReturnValue = 0x80;
                                return functionReturnValue;
                            }

                            break;
                        }

                    case 3:
                        {
                            // The status is reset before the reply is judged, so whether the
                            // outcome is success or failure, the next call starts over at step 0
                            // with a fresh send.
                            sts = 0;
                            RX64M_command_change_status(ref sts);

                            // A good reply repeats the command byte 0x48 at index 3. The error
                            // form 0xC8 is the same byte with its top bit set (0x48 | 0x80).
                            if (RX64M_RX_Buf[3] == 0x48)
                            {
                                vfFSMProgressHandle.ProgressStr = "OFS0 and OFS1 Setting   --> OK";
                                vfFSMProgressHandle.Verbose = true;
                                functionReturnValue = 1;
                                return functionReturnValue;
                            }
                            else if (RX64M_RX_Buf[3] == 0xc8) // Error...
                            {
                                // In an error reply, index 4 holds a code that is mapped to the
                                // text placed in vfFSMErrorHandle. Any unlisted code is reported
                                // the same way as a malformed reply.
                                switch (RX64M_RX_Buf[4])
                                {
                                    case 0xc1:
                                        {
                                            vfFSMErrorHandle = "RX64M OFS Setting Command" + "\r\n" + "Packet Error";
                                            break;
                                        }

                                    case 0xc2:
                                        {
                                            vfFSMErrorHandle = "RX64M OFS Setting Command" + "\r\n" + "Checksum Error";
                                            break;
                                        }

                                    case 0xc3:
                                        {
                                            vfFSMErrorHandle = "RX64M OFS Setting Command" + "\r\n" + "Flow Error";
                                            break;
                                        }

                                    case 0xe1:
                                        {
                                            vfFSMErrorHandle = "RX64M OFS Setting Command" + "\r\n" + "Erase Error";
                                            break;
                                        }

                                    case 0xe2:
                                        {
                                            vfFSMErrorHandle = "RX64M OFS Setting Command" + "\r\n" + "Program Error";
                                            break;
                                        }

                                    default:
                                        {
                                            vfFSMErrorHandle = "RX64M OFS Setting Command" + "\r\n" + "Serial Data Error";
                                            break;
                                        }
                                }
                            }
                            else
                            {
                                // An index 3 that is neither the echo nor its error form is
                                // reported as a data error.
                                vfFSMErrorHandle = "RX64M OFS Setting Command" + "\r\n" + "Serial Data Error";
                            }

                            // Every non-success outcome of step 3 reaches here and returns 0x80,
                            // including each error code in the switch above.
                            functionReturnValue = 0x80;
                            return functionReturnValue;
                        }

                    default:
                        {
                            // An unexpected RX64M_Sts value resets the machine to 0 and fails the
                            // call, so the next call starts with a send.
                            sts = 0;
                            RX64M_command_change_status(ref sts);

                            vfFSMErrorHandle = "RX64M OFS Setting Command" + "\r\n" + "Programming send command - Software error";

                            functionReturnValue = 0x80;

                            break;
                        }
                }

                // Reached after steps 0, 1 and 2 with 0 (still in progress), or after the default
                // step with 0x80.
                return functionReturnValue;
            }
            catch (Exception exc)
            {
                // An exception is shown to the user here, and the command reports failure (0x80).
                string argerrorMessage = "Class name: FSMBoot";
                // The exception text is kept in vfStrErrorString, apart from vfFSMErrorHandle,
                // which holds protocol errors. The status is not reset here.
                vfStrErrorString = argerrorMessage + "\r\n\r\n" + "Error source: " + exc.Source + "\r\n" + "\r\n" + "Error StackTrace: " + exc.StackTrace + "\r\n" + "\r\n" + "Error Message: " + exc.Message;

                Module1.MsgErr(vfStrErrorString);
                functionReturnValue = 0x80;
            }

            return functionReturnValue;
        }

        /// <summary>
        /// Sends a 7-byte packet carrying one flag derived from the endianness code in
        /// option_setting_memory[39], with the same send, wait, read and judge steps as the OFS
        /// command.
        /// </summary>
        ushort RX64M_Endian_Setting_Cmd()
        {
            ushort functionReturnValue = default;


            uint checksum = 0;
            int i;
            int Readsize = 0;
            byte sts;
            int waitTime;


            try
            {
                switch (RX64M_Sts)
                {
                    case 0:
                        {
                            // Layout: 0x01, 0x00, length 0x02 (the command byte 0x4A plus one data
                            // byte), the flag at index 4, the checksum at 5 and 0x03 at 6.
                            RX64M_TX_Buf = new byte[7];
                            RX64M_TX_Buf[0] = 0x01;
                            RX64M_TX_Buf[1] = 0x00;
                            RX64M_TX_Buf[2] = 0x02;
                            RX64M_TX_Buf[3] = 0x4a;
                            // The flag mirrors the byte-order choice used by the other setting
                            // commands: code 0x07 sends 0x01, and code 0x00 sends 0x00.
                            if ((vfMOTHandle.option_setting_memory[39] & 0x07) == 0x07)
                            {
                                RX64M_TX_Buf[4] = 0x01;
                            }
                            else if ((vfMOTHandle.option_setting_memory[39] & 0x07) == 0x00)
                            {
                                RX64M_TX_Buf[4] = 0x00;
                            }
                            else
                            {
                                // A mixed code is rejected before sending, and RX64M_Sts stays 0.
                                vfFSMErrorHandle = "RX64M Endianess Setting Command" + "\r\n" + "Wrong endianess code";
                                functionReturnValue = 0x80;
                                return functionReturnValue;
                            }

                            // The checksum covers indices 1 through 4.
                            for (i = 0x01; i <= (4); i++)
                                checksum = (ushort)(checksum + RX64M_TX_Buf[i]);

                            // Worked example: with flag 0x01, the sum is 0x00 + 0x02 + 0x4A + 0x01
                            // = 0x4D, giving a checksum of 0xB3. With flag 0x00, the sum is 0x4C,
                            // giving 0xB4.
                            RX64M_TX_Buf[5] = (byte)(0x00 - checksum & 0xff);

                            RX64M_TX_Buf[6] = 0x03;
                            vfCOMHandle.sSerialWrite(ref RX64M_TX_Buf);

                            sts = 1;
                            RX64M_command_change_status(ref sts);

                            break;
                        }

                    case 1:
                        {
                            // This is the same 50 wait as in the OFS command, polled once per
                            // call.
                            waitTime = 50;
                            if (WaitTimer(ref waitTime))
                            {
                                sts = 2;
                                RX64M_command_change_status(ref sts);
                            }

                            break;
                        }

                    case 2:
                        {
                            Readsize = vfCOMHandle.fSerialRead();
                            if (Readsize < 0)
                            {
                                vfFSMErrorHandle = "RX64M Endianess Setting Command" + "\r\n" + "Serial - General error";
                                functionReturnValue = 0x80;
                                return functionReturnValue;
                            }


                            // A reply is accepted once at least 6 bytes are buffered. Otherwise
                            // the step keeps polling until WaitTimer(2000) reports a timeout.
                            if (Readsize >= 6)
                            {
                                RX64M_RX_Buf = new byte[Readsize - 1 + 1];
                                for (i = 0; i <= (Readsize - 1); i++)
                                    RX64M_RX_Buf[i] = vfCOMHandle.afByteSerialBuffer[i];

                                sts = 3;
                                RX64M_command_change_status(ref sts);
                            }

                            waitTime = 2000;
                            // The timeout test runs on each call of this step after the length
                            // check.
                            if (WaitTimer(ref waitTime)) // time out
                            {
                                vfFSMErrorHandle = "RX64M Endianess Setting Command" + "\r\n" + "Serial - Timeout error";
                                functionReturnValue = 0x80;
                                return functionReturnValue;
                            }

                            break;
                        }

                    case 3:
                        {
                            // The machine returns to step 0 before the reply is judged, so any
                            // outcome leaves the next call ready to send again.
                            sts = 0;
                            RX64M_command_change_status(ref sts);

                            // Success is an echo of 0x4A at index 3. The error form is 0xCA, which
                            // is 0x4A | 0x80.
                            if (RX64M_RX_Buf[3] == 0x4a)
                            {

                                vfFSMProgressHandle.ProgressStr = "Endianess Setting       --> OK";
                                vfFSMProgressHandle.Verbose = true;
                                functionReturnValue = 1;
                                return functionReturnValue;
                            }
                            else if (RX64M_RX_Buf[3] == 0xca) // Error...
                            {
                                // The same error codes as the OFS command are mapped here. An
                                // unknown code becomes a data error.
                                switch (RX64M_RX_Buf[4])
                                {
                                    case 0xc1:
                                        {
                                            vfFSMErrorHandle = "RX64M Endianess Setting Command" + "\r\n" + "Packet Error";
                                            break;
                                        }

                                    case 0xc2:
                                        {
                                            vfFSMErrorHandle = "RX64M Endianess Setting Command" + "\r\n" + "Checksum Error";
                                            break;
                                        }

                                    case 0xc3:
                                        {
                                            vfFSMErrorHandle = "RX64M Endianess Setting Command" + "\r\n" + "Flow Error";
                                            break;
                                        }

                                    case 0xe1:
                                        {
                                            vfFSMErrorHandle = "RX64M Endianess Setting Command" + "\r\n" + "Erase Error";
                                            break;
                                        }

                                    case 0xe2:
                                        {
                                            vfFSMErrorHandle = "RX64M Endianess Setting Command" + "\r\n" + "Program Error";
                                            break;
                                        }

                                    default:
                                        {
                                            vfFSMErrorHandle = "RX64M Endianess Setting Command" + "\r\n" + "Serial Data Error";
                                            break;
                                        }
                                }
                            }
                            else
                            {
                                vfFSMErrorHandle = "RX64M Endianess Setting Command" + "\r\n" + "Serial Data Error";
                            }
                            // Every path out of step 3 other than success returns 0x80.
                            functionReturnValue = 0x80;
                            return functionReturnValue;
                        }

                    default:
                        {
                            // An out-of-range RX64M_Sts value resets to 0 and fails.
                            sts = 0;
                            RX64M_command_change_status(ref sts);

                            vfFSMErrorHandle = "RX64M Endianess Setting Command" + "\r\n" + "Programming send command - Software error";

                            functionReturnValue = 0x80;

                            break;
                        }
                }
                return functionReturnValue;
            }
            catch (Exception exc)
            {
                string argerrorMessage = "Class name: FSMBoot";
                // Exception details go to vfStrErrorString and are shown through Module1.MsgErr,
                // and the call reports 0x80.
                vfStrErrorString = argerrorMessage + "\r\n\r\n" + "Error source: " + exc.Source + "\r\n" + "\r\n" + "Error StackTrace: " + exc.StackTrace + "\r\n" + "\r\n" + "Error Message: " + exc.Message;

                Module1.MsgErr(vfStrErrorString);
                functionReturnValue = 0x80;
            }

            return functionReturnValue;
        }

        /// <summary>
        /// Sends a 22-byte packet with sixteen bytes of option_setting_memory (indices 16 to 31),
        /// ordered by the endianness code, then waits, reads and judges the reply like the other
        /// setting commands.
        /// </summary>
        ushort RX64M_ID_code_setting_Cmd()
        {
            ushort functionReturnValue = default;


            uint checksum = 0;
            int i;
            int Readsize = 0;
            byte sts;
            int waitTime;


            try
            {
                switch (RX64M_Sts)
                {
                    case 0:
                        {
                            // Layout: 0x01, 0x00, length 0x11, command 0x2A, sixteen data bytes at
                            // indices 4 to 19, the checksum at 20 and 0x03 at 21.
                            RX64M_TX_Buf = new byte[22]; // ID Code설정
                            RX64M_TX_Buf[0] = 0x01;
                            RX64M_TX_Buf[1] = 0x00;
                            // 0x11 is 17, which counts the command byte at index 3 plus the
                            // sixteen data bytes.
                            RX64M_TX_Buf[2] = 0x11;
                            RX64M_TX_Buf[3] = 0x2a;
                            // Code 0x07 copies indices 16 to 31 in stored order.
                            if ((vfMOTHandle.option_setting_memory[39] & 0x07) == 0x07)
                            {
                                RX64M_TX_Buf[4] = vfMOTHandle.option_setting_memory[16];
                                RX64M_TX_Buf[5] = vfMOTHandle.option_setting_memory[17];
                                RX64M_TX_Buf[6] = vfMOTHandle.option_setting_memory[18];
                                RX64M_TX_Buf[7] = vfMOTHandle.option_setting_memory[19];
                                RX64M_TX_Buf[8] = vfMOTHandle.option_setting_memory[20];
                                RX64M_TX_Buf[9] = vfMOTHandle.option_setting_memory[21];
                                RX64M_TX_Buf[10] = vfMOTHandle.option_setting_memory[22];
                                RX64M_TX_Buf[11] = vfMOTHandle.option_setting_memory[23];
                                RX64M_TX_Buf[12] = vfMOTHandle.option_setting_memory[24];
                                RX64M_TX_Buf[13] = vfMOTHandle.option_setting_memory[25];
                                RX64M_TX_Buf[14] = vfMOTHandle.option_setting_memory[26];
                                RX64M_TX_Buf[15] = vfMOTHandle.option_setting_memory[27];
                                RX64M_TX_Buf[16] = vfMOTHandle.option_setting_memory[28];
                                RX64M_TX_Buf[17] = vfMOTHandle.option_setting_memory[29];
                                RX64M_TX_Buf[18] = vfMOTHandle.option_setting_memory[30];
                                RX64M_TX_Buf[19] = vfMOTHandle.option_setting_memory[31];
                            }
                            else if ((vfMOTHandle.option_setting_memory[39] & 0x07) == 0x00)
                            {
                                // Code 0x00 reverses each of the four 4-byte groups. For example,
                                // 16, 17, 18, 19 go out as 19, 18, 17, 16, and 28 to 31 go out as
                                // 31, 30, 29, 28.
                                RX64M_TX_Buf[4] = vfMOTHandle.option_setting_memory[19];
                                RX64M_TX_Buf[5] = vfMOTHandle.option_setting_memory[18];
                                RX64M_TX_Buf[6] = vfMOTHandle.option_setting_memory[17];
                                RX64M_TX_Buf[7] = vfMOTHandle.option_setting_memory[16];
                                RX64M_TX_Buf[8] = vfMOTHandle.option_setting_memory[23];
                                RX64M_TX_Buf[9] = vfMOTHandle.option_setting_memory[22];
                                RX64M_TX_Buf[10] = vfMOTHandle.option_setting_memory[21];
                                RX64M_TX_Buf[11] = vfMOTHandle.option_setting_memory[20];
                                RX64M_TX_Buf[12] = vfMOTHandle.option_setting_memory[27];
                                RX64M_TX_Buf[13] = vfMOTHandle.option_setting_memory[26];
                                RX64M_TX_Buf[14] = vfMOTHandle.option_setting_memory[25];
                                RX64M_TX_Buf[15] = vfMOTHandle.option_setting_memory[24];
                                RX64M_TX_Buf[16] = vfMOTHandle.option_setting_memory[31];
                                RX64M_TX_Buf[17] = vfMOTHandle.option_setting_memory[30];
                                RX64M_TX_Buf[18] = vfMOTHandle.option_setting_memory[29];
                                RX64M_TX_Buf[19] = vfMOTHandle.option_setting_memory[28];
                            }
                            else
                            {
                                // Any other code stops the command before a packet is built or
                                // sent.
                                vfFSMErrorHandle = "RX64M ID Code Setting Command" + "\r\n" + "Wrong endianess code";
                                functionReturnValue = 0x80;
                                return functionReturnValue;
                            }

                            // The checksum covers indices 1 through 19. At most 19 × 255 = 4845
                            // can be reached, so the ushort cast never truncates.
                            for (i = 0x01; i <= (19); i++)
                                checksum = (ushort)(checksum + RX64M_TX_Buf[i]);

                            // The result is chosen so that indices 1 to 20 sum to 0 modulo 256.
                            RX64M_TX_Buf[20] = (byte)(0x00 - checksum & 0xff);

                            RX64M_TX_Buf[21] = 0x03;
                            vfCOMHandle.sSerialWrite(ref RX64M_TX_Buf);

                            sts = 1;
                            RX64M_command_change_status(ref sts);

                            break;
                        }

                    case 1:
                        {
                            // The pause before reading is 50, as in the other setting commands.
                            waitTime = 50;
                            if (WaitTimer(ref waitTime))
                            {
                                sts = 2;
                                RX64M_command_change_status(ref sts);
                            }

                            break;
                        }

                    case 2:
                        {
                            Readsize = vfCOMHandle.fSerialRead();
                            if (Readsize < 0)
                            {
                                vfFSMErrorHandle = "RX64M ID Code Setting Command" + "\r\n" + "Serial - General error";
                                functionReturnValue = 0x80;
                                return functionReturnValue;
                            }


                            // At least 6 buffered bytes are needed before the reply is copied and
                            // judged.
                            if (Readsize >= 6)
                            {
                                RX64M_RX_Buf = new byte[Readsize - 1 + 1];
                                for (i = 0; i <= (Readsize - 1); i++)
                                    RX64M_RX_Buf[i] = vfCOMHandle.afByteSerialBuffer[i];

                                sts = 3;
                                RX64M_command_change_status(ref sts);
                            }

                            waitTime = 2000;
                            // Each pending call also tests for the 2000 timeout.
                            if (WaitTimer(ref waitTime)) // time out
                            {
                                vfFSMErrorHandle = "RX64M ID Code Setting Command" + "\r\n" + "Serial - Timeout error";
                                functionReturnValue = 0x80;
                                return functionReturnValue;
                            }

                            break;
                        }

                    case 3:
                        {
                            // Reset first, so both success and failure leave the next call at the
                            // send step.
                            sts = 0;
                            RX64M_command_change_status(ref sts);

                            // Success echoes 0x2A at index 3. Failure carries 0xAA, which is 0x2A
                            // | 0x80.
                            if (RX64M_RX_Buf[3] == 0x2a)
                            {

                                vfFSMProgressHandle.ProgressStr = "ID Code Setting         --> OK";
                                vfFSMProgressHandle.Verbose = true;
                                functionReturnValue = 1;
                                return functionReturnValue;
                            }
                            else if (RX64M_RX_Buf[3] == 0xaa) // Error...
                            {
                                // Unlike the OFS and endianness commands, this reply can also
                                // carry 0xDA, reported as a protection error.
                                switch (RX64M_RX_Buf[4])
                                {
                                    case 0xc1:
                                        {
                                            vfFSMErrorHandle = "RX64M ID Code Setting Command" + "\r\n" + "Packet Error";
                                            break;
                                        }

                                    case 0xc2:
                                        {
                                            vfFSMErrorHandle = "RX64M ID Code Setting Command" + "\r\n" + "Checksum Error";
                                            break;
                                        }

                                    case 0xc3:
                                        {
                                            vfFSMErrorHandle = "RX64M ID Code Setting Command" + "\r\n" + "Flow Error";
                                            break;
                                        }

                                    case 0xda:
                                        {
                                            vfFSMErrorHandle = "RX64M ID Code Setting Command" + "\r\n" + "Protection Error";
                                            break;
                                        }

                                    case 0xe1:
                                        {
                                            vfFSMErrorHandle = "RX64M ID Code Setting Command" + "\r\n" + "Erase Error";
                                            break;
                                        }

                                    case 0xe2:
                                        {
                                            vfFSMErrorHandle = "RX64M ID Code Setting Command" + "\r\n" + "Program Error";
                                            break;
                                        }

                                    default:
                                        {
                                            vfFSMErrorHandle = "RX64M ID Code Setting Command" + "\r\n" + "Serial Data Error";
                                            break;
                                        }
                                }
                            }
                            else
                            {
                                vfFSMErrorHandle = "RX64M ID Code Setting Command" + "\r\n" + "Serial Data Error";
                            }
                            // All non-success outcomes of step 3 reach this 0x80 return.
                            functionReturnValue = 0x80;
                            return functionReturnValue;
                        }

                    default:
                        {
                            // An unknown step resets the machine and fails.
                            sts = 0;
                            RX64M_command_change_status(ref sts);

                            vfFSMErrorHandle = "RX64M ID Code Setting Command" + "\r\n" + "Programming send command - Software error";

                            functionReturnValue = 0x80;

                            break;
                        }
                }

                return functionReturnValue;
            }
            catch (Exception exc)
            {
                string argerrorMessage = "Class name: FSMBoot";
                // Exception text is collected for display, and the command reports 0x80.
                vfStrErrorString = argerrorMessage + "\r\n\r\n" + "Error source: " + exc.Source + "\r\n" + "\r\n" + "Error StackTrace: " + exc.StackTrace + "\r\n" + "\r\n" + "Error Message: " + exc.Message;

                Module1.MsgErr(vfStrErrorString);
                functionReturnValue = 0x80;
            }

            return functionReturnValue;
        }

        /// <summary>
        /// Turns a byte array into uppercase two-digit hex values, each followed by a space. For
        /// example, {0x01, 0xAB} becomes "01 AB ", with a trailing space.
        /// </summary>
        string ByteArrayToHexString(byte[] buff)
        {
            string functionReturnValue = default;

            int i;

            try
            {
                // A null array and an empty array both give an empty string rather than an error.
                if (buff == null)
                {
                    functionReturnValue = "";
                    return functionReturnValue;
                }
                else if (buff.Length == 0)
                {
                    functionReturnValue = "";
                    return functionReturnValue;
                }
                else
                {
                    string returnStringValue = "";

                    for (i = 0; i <= (buff.Length - 1); i++)
                    {
                        // The {0:X2} format pads each byte to two uppercase digits, so 0x0A prints
                        // as "0A". Each pass rebuilds the string.
                        returnStringValue = returnStringValue + string.Format("{0:X2}", buff[i]) + " ";
                    }

                    functionReturnValue = returnStringValue;
                    return functionReturnValue;
                }
            }

            catch (Exception)
            {
                // Any exception during formatting yields "?" instead of propagating.
                functionReturnValue = "?";
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Sends a fixed request, writes the first reply straight back to the port, then waits for
        /// a second reply of at least 22 bytes. It uses steps 0 to 6, with 4, 5 and 6 handling the
        /// second exchange. The final reply stays in RX64M_RX_Buf.
        /// </summary>
        ushort RX64M_ID_code_acquisition_Cmd()
        {
            ushort functionReturnValue = default;


            int i;
            int Readsize = 0;
            byte sts;
            int waitTime;


            try
            {
                switch (RX64M_Sts)
                {
                    case 0:
                        {
                            // The request carries no data: 0x01, 0x00, length 0x01 (only the
                            // command byte 0x2B), checksum 0xD4 and 0x03.
                            RX64M_TX_Buf = new byte[6];
                            RX64M_TX_Buf[0] = 0x01;
                            RX64M_TX_Buf[1] = 0x00;
                            RX64M_TX_Buf[2] = 0x01;
                            RX64M_TX_Buf[3] = 0x2b;
                            // The checksum is fixed and follows the same rule as the other
                            // commands: 0x00 + 0x01 + 0x2B = 0x2C, and 0x100 - 0x2C = 0xD4.
                            RX64M_TX_Buf[4] = 0xd4;
                            RX64M_TX_Buf[5] = 0x03;
                            vfCOMHandle.sSerialWrite(ref RX64M_TX_Buf);

                            sts = 1;
                            RX64M_command_change_status(ref sts);

                            break;
                        }

                    case 1:
                        {
                            // This command waits 100 before each read, where the setting commands
                            // wait 50.
                            waitTime = 100;
                            if (WaitTimer(ref waitTime))
                            {
                                sts = 2;
                                RX64M_command_change_status(ref sts);
                            }

                            break;
                        }

                    case 2:
                        {
                            Readsize = vfCOMHandle.fSerialRead();
                            if (Readsize < 0)
                            {
                                vfFSMErrorHandle = "RX64M ID Code Acquisition Command" + "\r\n" + "Serial - General error";
                                functionReturnValue = 0x80;
                                return functionReturnValue;
                            }

                            // The first reply is accepted once 6 or more bytes have arrived.
                            if (Readsize >= 6)
                            {
                                RX64M_RX_Buf = new byte[Readsize - 1 + 1];
                                RX64M_TX_Buf = new byte[Readsize - 1 + 1];

                                for (i = 0; i <= (Readsize - 1); i++)
                                    RX64M_RX_Buf[i] = vfCOMHandle.afByteSerialBuffer[i];

                                // RX64M_TX_Buf now refers to the same array as RX64M_RX_Buf, so
                                // step 3 sends back exactly the bytes just received.
                                RX64M_TX_Buf = RX64M_RX_Buf;

                                sts = 3;
                                RX64M_command_change_status(ref sts);

                            }

                            // The timeout applies on every pending call of this first read.
                            waitTime = 2000;
                            if (WaitTimer(ref waitTime)) // time out
                            {
                                vfFSMErrorHandle = "RX64M ID Code Acquisition Command" + "\r\n" + "Serial - Timeout error";
                                functionReturnValue = 0x80;
                                return functionReturnValue;
                            }

                            break;
                        }

                    case 3:
                        {
                            // RX64M_Sts is not reset in this step. On success, the echo of the
                            // received reply is written back and the machine moves to step 4.
                            if (RX64M_RX_Buf[3] == 0x2b)
                            {
                                vfCOMHandle.sSerialWrite(ref RX64M_TX_Buf);

                                sts = 4;
                                RX64M_command_change_status(ref sts);
                            }
                            else if (RX64M_RX_Buf[3] == 0xab)
                            {
                                switch (RX64M_RX_Buf[4])
                                {
                                    case 0xc1:
                                        {
                                            vfFSMErrorHandle = "RX64M ID Code Acquisition Command" + "\r\n" + "Packet Error";
                                            break;
                                        }

                                    case 0xc2:
                                        {
                                            vfFSMErrorHandle = "RX64M ID Code Acquisition Command" + "\r\n" + "Checksum Error";
                                            break;
                                        }

                                    case 0xc3:
                                        {
                                            vfFSMErrorHandle = "RX64M ID Code Acquisition Command" + "\r\n" + "Flow Error";
                                            break;
                                        }

                                    case 0xda:
                                        {
                                            vfFSMErrorHandle = "RX64M ID Code Acquisition Command" + "\r\n" + "Protection Error";
                                            break;
                                        }

                                    default:
                                        {
                                            vfFSMErrorHandle = "RX64M ID Code Acquisition Command" + "\r\n" + "Serial Data Error";
                                            break;
                                        }
                                }

                                functionReturnValue = 0x80;
                                return functionReturnValue;
                            }
                            else
                            {
                                // An unrecognised index 3 also fails here, again without resetting
                                // the status.
                                vfFSMErrorHandle = "RX64M ID Code Acquisition Command" + "\r\n" + "Serial Data Error";
                                functionReturnValue = 0x80;
                                return functionReturnValue;
                            }

                            break;
                        }

                    case 4:
                        {
                            // The second exchange waits 100 before reading, like the first.
                            waitTime = 100;
                            if (WaitTimer(ref waitTime))
                            {
                                sts = 5;
                                RX64M_command_change_status(ref sts);
                            }

                            break;
                        }

                    case 5:
                        {
                            Readsize = vfCOMHandle.fSerialRead();
                            if (Readsize < 0)
                            {
                                vfFSMErrorHandle = "RX64M ID Code Acquisition Command" + "\r\n" + "Serial - General error";
                                functionReturnValue = 0x80;
                                return functionReturnValue;
                            }

                            // The second reply must reach 22 bytes before it is copied.
                            // RX64M_RX_Buf is then replaced with a new array of exactly Readsize
                            // bytes.
                            if (Readsize >= 22)
                            {
                                RX64M_RX_Buf = new byte[Readsize - 1 + 1];

                                for (i = 0; i <= (Readsize - 1); i++)
                                    RX64M_RX_Buf[i] = vfCOMHandle.afByteSerialBuffer[i];

                                sts = 6;
                                RX64M_command_change_status(ref sts);
                            }

                            waitTime = 2000;
                            // The 2000 timeout applies to the second read as well.
                            if (WaitTimer(ref waitTime)) // time out
                            {
                                vfFSMErrorHandle = "RX64M ID Code Acquisition Command" + "\r\n" + "Serial - Timeout error";
                                functionReturnValue = 0x80;
                                return functionReturnValue;
                            }

                            break;
                        }

                    case 6:
                        {
                            // From here the machine is back at step 0 whatever the reply holds.
                            sts = 0;
                            RX64M_command_change_status(ref sts);

                            // Success again needs 0x2B at index 3. The bytes of this second reply
                            // remain in RX64M_RX_Buf after the return.
                            if (RX64M_RX_Buf[3] == 0x2b)
                            {
                                vfFSMProgressHandle.ProgressStr = "ID Code Acquisition     --> OK";
                                vfFSMProgressHandle.Verbose = true;
                                functionReturnValue = 1;
                                return functionReturnValue;
                            }
                            else if (RX64M_RX_Buf[3] == 0xab)
                            {
                                // Only packet, checksum and protection codes are told apart here.
                                // Any other code becomes a data error.
                                switch (RX64M_RX_Buf[4])
                                {
                                    case 0xc1:
                                        {
                                            vfFSMErrorHandle = "RX64M ID Code Acquisition Command" + "\r\n" + "Packet Error";
                                            break;
                                        }

                                    case 0xc2:
                                        {
                                            vfFSMErrorHandle = "RX64M ID Code Acquisition Command" + "\r\n" + "Checksum Error";
                                            break;
                                        }

                                    case 0xda:
                                        {
                                            vfFSMErrorHandle = "RX64M ID Code Acquisition Command" + "\r\n" + "Protection Error";
                                            break;
                                        }

                                    default:
                                        {
                                            vfFSMErrorHandle = "RX64M ID Code Acquisition Command" + "\r\n" + "Serial Data Error";
                                            break;
                                        }
                                }
                            }
                            else
                            {
                                vfFSMErrorHandle = "RX64M ID Code Acquisition Command" + "\r\n" + "Serial Data Error";
                            }

                            // Every non-success outcome of step 6 returns 0x80.
                            functionReturnValue = 0x80;

                            return functionReturnValue;
                        }

                    default:
                        {
                            // An unknown step, including any value above 6, resets the machine to
                            // 0 and fails.
                            sts = 0;
                            RX64M_command_change_status(ref sts);

                            vfFSMErrorHandle = "RX64M ID Code Acquisition Command" + "\r\n" + "Programming send command - Software error";

                            functionReturnValue = 0x80;

                            break;
                        }
                }

                // Returns 0 after the pending steps (0 to 2, 4 and 5, and step 3 after the echo is
                // sent), letting the caller poll again.
                return functionReturnValue;
            }
            catch (Exception exc)
            {
                string argerrorMessage = "Class name: FSMBoot";
                // The message combines the exception's source, stack trace and message for display
                // through Module1.MsgErr.
                vfStrErrorString = argerrorMessage + "\r\n\r\n" + "Error source: " + exc.Source + "\r\n" + "\r\n" + "Error StackTrace: " + exc.StackTrace + "\r\n" + "\r\n" + "Error Message: " + exc.Message;

                Module1.MsgErr(vfStrErrorString);
                functionReturnValue = 0x80;
            }

            return functionReturnValue;
        }
    }
}
