/*
 * Handlers for the inquiry and selection steps of a flash programming session. Each sends one
 * request through fReceiveData with an expected reply code, a flag, and a timeout, then parses the
 * reply bytes in vfRxBuffer.buffer into a response field such as vfSuppDevResp or
 * vfOperatFreqResp. Every handler returns a byte meaning one of three things: 1 for success, 128
 * for a fatal error (with vfFSMErrorHandle set, or a message shown from the catch), and 0 for a
 * non-fatal non-success. On success most handlers update vfFSMProgressHandle; its ProgressBar
 * values rise from 1100 to 2000 in the order the handlers appear, with 3500 marking erasure. The
 * device inquiry also sets vfProcessor and vfProcessorIndex and, in boot mode, checks them against
 * the processor taken from the loaded file.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Runtime.CompilerServices;

namespace M5FlashLib
{
    public partial class FSMBoot
    {
        /// <summary>
        /// Requests the supported-device list and parses the reply from buffer[2]. It expects a
        /// device count of exactly 2, then an LE entry and a BE entry, each made of a character
        /// count, a 4-character device code and a product code of CharCount - 4 characters. The
        /// first five LE product-code characters name the processor, which must be found in
        /// micro_family_str and, in boot mode, must match vfMOTHandle.MicroFromFileName.
        /// </summary>
        private byte fInq_SuppDevState()
        {
            byte result;
            try
            {
                // fReceiveData takes every argument by ref, so the request code, expected reply
                // code, flag and timeout have to be held in local variables rather than passed as
                // literals.
                byte s_Supported_Device_Req = 32;
                byte s_Supported_Device_Resp = 48;
                bool cMD_PROTECT = false;
                int tReceiveTimeout = 500;
                // Only a return of 1 leads to parsing the reply bytes from vfRxBuffer.buffer.
                byte b3 = fReceiveData(ref s_Supported_Device_Req, ref s_Supported_Device_Resp, ref cMD_PROTECT, ref tReceiveTimeout);
                if (b3 == 1)
                {
                    // Parsing starts at index 2, whereas the other inquiries read a size byte at
                    // index 1. num is the running read position, and each field advances it by its
                    // own width.
                    int num = 2;
                    vfSuppDevResp.DeviceCount = vfRxBuffer.buffer[num];
                    num++;
                    // Exactly two entries are expected, LE first and BE second; any other count is
                    // fatal.
                    if (vfSuppDevResp.DeviceCount == 2)
                    {
                        vfSuppDevResp.CharCountLE = vfRxBuffer.buffer[num];
                        num++;
                        vfSuppDevResp.DeviceCodeLE = new char[4];
                        vfSuppDevResp.DeviceCodeLE[0] = Strings.Chr(vfRxBuffer.buffer[num]);
                        vfSuppDevResp.DeviceCodeLE[1] = Strings.Chr(vfRxBuffer.buffer[num + 1]);
                        vfSuppDevResp.DeviceCodeLE[2] = Strings.Chr(vfRxBuffer.buffer[num + 2]);
                        vfSuppDevResp.DeviceCodeLE[3] = Strings.Chr(vfRxBuffer.buffer[num + 3]);
                        num += 4;
                        // The character count includes the 4 device-code characters, and the
                        // product code is num2 + 1 characters long. Example: CharCountLE = 12
                        // gives num2 = 7, an 8-character product code, and num advances by 8. A
                        // count below 5 is rejected, so at least one product-code character is
                        // always read.
                        int num2 = vfSuppDevResp.CharCountLE - 5;
                        if (num2 < 0)
                        {
                            vfFSMErrorHandle = "Supported device - Product code LE length error";
                            result = 128;
                            return result;
                        }
                        vfSuppDevResp.ProductCodeLE = new char[num2 + 1];
                        int num3 = num2;
                        // The bound is inclusive, so indices 0 through num2 are copied. A count
                        // that points past the end of the buffer throws, which the catch turns
                        // into 128.
                        for (int i = 0; i <= num3; i++)
                        {
                            vfSuppDevResp.ProductCodeLE[i] = Strings.Chr(vfRxBuffer.buffer[num + i]);
                        }
                        // Moves past the LE product code so num lands on the BE character count.
                        num += num2 + 1;
                        vfSuppDevResp.CharCountBE = vfRxBuffer.buffer[num];
                        num++;
                        vfSuppDevResp.DeviceCodeBE = new char[4];
                        vfSuppDevResp.DeviceCodeBE[0] = Strings.Chr(vfRxBuffer.buffer[num]);
                        vfSuppDevResp.DeviceCodeBE[1] = Strings.Chr(vfRxBuffer.buffer[num + 1]);
                        vfSuppDevResp.DeviceCodeBE[2] = Strings.Chr(vfRxBuffer.buffer[num + 2]);
                        vfSuppDevResp.DeviceCodeBE[3] = Strings.Chr(vfRxBuffer.buffer[num + 3]);
                        num += 4;
                        // The BE entry is sized and checked by the same rule as the LE one.
                        num2 = vfSuppDevResp.CharCountBE - 5;
                        if (num2 < 0)
                        {
                            vfFSMErrorHandle = "Supported device  - Product code BE length error";
                            result = 128;
                            return result;
                        }
                        vfSuppDevResp.ProductCodeBE = new char[num2 + 1];
                        int num4 = num2;
                        for (int j = 0; j <= num4; j++)
                        {
                            vfSuppDevResp.ProductCodeBE[j] = Strings.Chr(vfRxBuffer.buffer[num + j]);
                        }
                        // Strings.Mid is 1-based, so this takes the first five characters of the
                        // LE product code. A shorter code yields only the characters it has.
                        vfProcessor = Strings.Mid(new string(vfSuppDevResp.ProductCodeLE), 1, 5);
                        // -1 means not found until the loop below matches an entry.
                        vfProcessorIndex = -1;
                        int num5 = micro_family_str.Length - 1;
                        for (int k = 0; k <= num5; k++)
                        {
                            // CompareString with textCompare false is a binary, case-sensitive
                            // comparison, and the first match ends the search.
                            if (Operators.CompareString(micro_family_str[k], vfProcessor, false) == 0)
                            {
                                vfProcessorIndex = k;
                                break;
                            }
                        }
                        // An unknown processor is rejected before the boot-mode check, because
                        // that check and its message index micro_family_str with vfProcessorIndex.
                        if (vfProcessorIndex < 0)
                        {
                            vfFSMErrorHandle = "Supported device  - Processor unknown error";
                            result = 128;
                            return result;
                        }
                        // Only in boot_mode is the processor read from the chip compared with the
                        // index held in vfMOTHandle.MicroFromFileName. On a mismatch, both family
                        // names go into the error text.
                        if (vfBootModeActive == eBootModes.boot_mode && vfProcessorIndex != vfMOTHandle.MicroFromFileName)
                        {
                            vfFSMErrorHandle = "Processor read(HW):     " + micro_family_str[vfProcessorIndex] + "\r\nProcessor file mot(SW): " + micro_family_str[vfMOTHandle.MicroFromFileName] + "\r\nProcessor incongruity error";
                            result = 128;
                        }
                        else
                        {
                            // Verbose is set true here, while the plain request steps that follow
                            // set it false.
                            vfFSMProgressHandle.ProgressStr = "Micro family:   " + vfProcessor + "\r\n\r\n -- Programming -- ";
                            vfFSMProgressHandle.ProgressBar = 1100;
                            vfFSMProgressHandle.Verbose = true;
                            result = 1;
                        }
                    }
                    else
                    {
                        vfFSMErrorHandle = "Supported device - Device count error";
                        result = 128;
                    }
                }
                else
                {
                    // Any non-success other than 128 is reported as the non-fatal 0, and 128 is
                    // passed on unchanged. The other handlers map the result the same way.
                    result = ((b3 == 128) ? ((byte)128) : ((byte)0));
                }
            }
            catch (Exception exception)
            {
                // Records the exception in the Visual Basic runtime error state, shows its source,
                // stack trace and message through Module1.MsgErr, then clears that state. Any
                // exception thrown in the try block ends as the fatal 128; the other handlers use
                // the same catch.
                ProjectData.SetProjectError(exception);
                vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + exception.Source + "\r\n" + "\r\nError StackTrace: " + exception.StackTrace + "\r\n" + "\r\nError Message: " + exception.Message;
                Module1.MsgErr(vfStrErrorString);
                result = 128;
                ProjectData.ClearProjectError();
            }
            return result;
        }

        /// <summary>
        /// Sends the device selection and succeeds only when fReceiveData returns 1; no reply bytes
        /// are parsed. Unlike the inquiries, it passes true for cMD_PROTECT and expects reply code
        /// 6.
        /// </summary>
        private byte fInq_DeviceSelectState()
        {
            byte result;
            try
            {
                byte s_Device_Select_Req = 16;
                byte s_Device_Sel_Set = 6;
                bool cMD_PROTECT = true;
                int tReceiveTimeout = 500;
                byte b = fReceiveData(ref s_Device_Select_Req, ref s_Device_Sel_Set, ref cMD_PROTECT, ref tReceiveTimeout);
                if (b == 1)
                {
                    vfFSMProgressHandle.ProgressStr = "Device selection req    --> OK";
                    vfFSMProgressHandle.ProgressBar = 1200;
                    vfFSMProgressHandle.Verbose = false;
                    result = 1;
                }
                else
                {
                    result = ((b == 128) ? ((byte)128) : ((byte)0));
                }
            }
            catch (Exception exception)
            {
                ProjectData.SetProjectError(exception);
                vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + exception.Source + "\r\n" + "\r\nError StackTrace: " + exception.StackTrace + "\r\n" + "\r\nError Message: " + exception.Message;
                Module1.MsgErr(vfStrErrorString);
                result = 128;
                ProjectData.ClearProjectError();
            }
            return result;
        }

        /// <summary>
        /// Asks for the clock modes. From index 1 the reply holds a size byte and then that many
        /// mode bytes, which are copied into vfClockModeResp.Mode.
        /// </summary>
        private byte fInq_ClockModeState()
        {
            byte result;
            try
            {
                byte s_Clock_Mode_Req = 33;
                byte s_Clock_Mode_Resp = 49;
                bool cMD_PROTECT = false;
                int tReceiveTimeout = 500;
                byte b = fReceiveData(ref s_Clock_Mode_Req, ref s_Clock_Mode_Resp, ref cMD_PROTECT, ref tReceiveTimeout);
                if (b == 1)
                {
                    int num = 1;
                    vfClockModeResp.Size = vfRxBuffer.buffer[num];
                    num++;
                    // The size must be 1 to 9; zero and any value above 9 are fatal, each with its
                    // own message.
                    if (vfClockModeResp.Size > 9)
                    {
                        vfFSMErrorHandle = "Clock mode - Too many clock modes error";
                        result = 128;
                    }
                    else if (vfClockModeResp.Size == 0)
                    {
                        vfFSMErrorHandle = "Clock mode - Zero clock mode error";
                        result = 128;
                    }
                    else
                    {
                        // Mode gets Size + 1 bytes, but the loop fills only the first Size of
                        // them, so the last stays 0. Example: Size 3 copies buffer[2] through
                        // buffer[4] into Mode[0] through Mode[2].
                        vfClockModeResp.Mode = new byte[vfClockModeResp.Size + 1];
                        int num2 = vfClockModeResp.Size - 1;
                        for (int i = 0; i <= num2; i++)
                        {
                            vfClockModeResp.Mode[i] = vfRxBuffer.buffer[num];
                            num++;
                        }
                        vfFSMProgressHandle.ProgressStr = "Clock mode request      --> OK";
                        vfFSMProgressHandle.ProgressBar = 1300;
                        vfFSMProgressHandle.Verbose = false;
                        result = 1;
                    }
                }
                else
                {
                    result = ((b == 128) ? ((byte)128) : ((byte)0));
                }
            }
            catch (Exception exception)
            {
                ProjectData.SetProjectError(exception);
                vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + exception.Source + "\r\n" + "\r\nError StackTrace: " + exception.StackTrace + "\r\n" + "\r\nError Message: " + exception.Message;
                Module1.MsgErr(vfStrErrorString);
                result = 128;
                ProjectData.ClearProjectError();
            }
            return result;
        }

        /// <summary>
        /// Sends the clock mode selection with cMD_PROTECT true and expected reply code 6, as the
        /// device selection does. On 1 only the progress is updated.
        /// </summary>
        private byte fInq_ClockModeSelectState()
        {
            byte result;
            try
            {
                byte s_Clock_Mode_Select_Req = 17;
                byte s_Clock_Mode_Sel_Set = 6;
                bool cMD_PROTECT = true;
                int tReceiveTimeout = 500;
                byte b = fReceiveData(ref s_Clock_Mode_Select_Req, ref s_Clock_Mode_Sel_Set, ref cMD_PROTECT, ref tReceiveTimeout);
                if (b == 1)
                {
                    vfFSMProgressHandle.ProgressStr = "Clock mode select req   --> OK";
                    vfFSMProgressHandle.ProgressBar = 1400;
                    vfFSMProgressHandle.Verbose = false;
                    result = 1;
                }
                else
                {
                    result = ((b == 128) ? ((byte)128) : ((byte)0));
                }
            }
            catch (Exception exception)
            {
                ProjectData.SetProjectError(exception);
                vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + exception.Source + "\r\n" + "\r\nError StackTrace: " + exception.StackTrace + "\r\n" + "\r\nError Message: " + exception.Message;
                Module1.MsgErr(vfStrErrorString);
                result = 128;
                ProjectData.ClearProjectError();
            }
            return result;
        }

        /// <summary>
        /// Reads the multiplication ratios grouped by clock type. From index 1 the reply holds a
        /// size byte and the clock type count, then for each type a ratio count followed by that
        /// many ratio bytes.
        /// </summary>
        private byte fInq_MultiplRatioState()
        {
            byte result;
            try
            {
                byte s_Mult_Ratio_Req = 34;
                byte s_Mult_Ratio_Resp = 50;
                bool cMD_PROTECT = false;
                int tReceiveTimeout = 500;
                byte b = fReceiveData(ref s_Mult_Ratio_Req, ref s_Mult_Ratio_Resp, ref cMD_PROTECT, ref tReceiveTimeout);
                if (b == 1)
                {
                    int num = 1;
                    vfMultiRatioResp.Size = vfRxBuffer.buffer[num];
                    num++;
                    vfMultiRatioResp.ClockTypeCount = vfRxBuffer.buffer[num];
                    // A zero clock type count is fatal. num moves past the count only after the
                    // count is accepted.
                    if (vfMultiRatioResp.ClockTypeCount <= 0)
                    {
                        vfFSMErrorHandle = "Multiplication ratio - Clock type count error";
                        result = 128;
                    }
                    else
                    {
                        num++;
                        // The - 1 + 1 cancels out, so the array has exactly ClockTypeCount
                        // entries.
                        vfMultiRatioResp.MultiType = new MULTIRATIOFORMAT[vfMultiRatioResp.ClockTypeCount - 1 + 1];
                        int num2 = vfMultiRatioResp.ClockTypeCount - 1;
                        for (int i = 0; i <= num2; i++)
                        {
                            // Groups vary in length, so num is the only way to find the next
                            // group. Example: bytes 2, a, b, 1, c from index 3 give two types with
                            // ratios {a, b} and {c}, leaving num at 8. A ratio count of 0 gives an
                            // empty array and reads nothing more for that type.
                            vfMultiRatioResp.MultiType[i].MultRatioCount = vfRxBuffer.buffer[num];
                            num++;
                            vfMultiRatioResp.MultiType[i].MultRatio = new byte[vfMultiRatioResp.MultiType[i].MultRatioCount - 1 + 1];
                            int num3 = vfMultiRatioResp.MultiType[i].MultRatioCount - 1;
                            for (int j = 0; j <= num3; j++)
                            {
                                vfMultiRatioResp.MultiType[i].MultRatio[j] = vfRxBuffer.buffer[num];
                                num++;
                            }
                        }
                        vfFSMProgressHandle.ProgressStr = "Multipl. ratio request  --> OK";
                        vfFSMProgressHandle.ProgressBar = 1500;
                        vfFSMProgressHandle.Verbose = false;
                        result = 1;
                    }
                }
                else
                {
                    result = ((b == 128) ? ((byte)128) : ((byte)0));
                }
            }
            catch (Exception exception)
            {
                ProjectData.SetProjectError(exception);
                vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + exception.Source + "\r\n" + "\r\nError StackTrace: " + exception.StackTrace + "\r\n" + "\r\nError Message: " + exception.Message;
                Module1.MsgErr(vfStrErrorString);
                result = 128;
                ProjectData.ClearProjectError();
            }
            return result;
        }

        /// <summary>
        /// Reads the operating frequency range of each clock type. From index 1 the reply holds a
        /// size byte and the clock type count, then four bytes per type: a minimum and a maximum
        /// 16-bit value, each with the high byte first.
        /// </summary>
        private byte fInq_OperatingFreqState()
        {
            byte result;
            try
            {
                byte s_Operating_Freq_Req = 35;
                byte s_Operating_Freq_Resp = 51;
                bool cMD_PROTECT = false;
                int tReceiveTimeout = 500;
                byte b = fReceiveData(ref s_Operating_Freq_Req, ref s_Operating_Freq_Resp, ref cMD_PROTECT, ref tReceiveTimeout);
                if (b == 1)
                {
                    int num = 1;
                    vfOperatFreqResp.Size = vfRxBuffer.buffer[num];
                    num++;
                    vfOperatFreqResp.ClockTypeCount = vfRxBuffer.buffer[num];
                    // A zero clock type count is fatal, and no frequency bytes are read.
                    if (vfOperatFreqResp.ClockTypeCount <= 0)
                    {
                        vfFSMErrorHandle = "Operating frequency - Clock type count error";
                        result = 128;
                    }
                    else
                    {
                        num++;
                        vfOperatFreqResp.FreqType = new OPERATFREQFORMAT[vfOperatFreqResp.ClockTypeCount - 1 + 1];
                        // Two-byte scratch array reused for every 16-bit value.
                        byte[] array = new byte[2];
                        int num2 = vfOperatFreqResp.ClockTypeCount - 1;
                        for (int i = 0; i <= num2; i++)
                        {
                            // The two bytes are swapped before BitConverter, which reads in host
                            // byte order. On a little-endian host, wire bytes 0x03 0xE8 become
                            // 1000.
                            array[0] = vfRxBuffer.buffer[num + 1];
                            array[1] = vfRxBuffer.buffer[num];
                            vfOperatFreqResp.FreqType[i].MinFreq = BitConverter.ToUInt16(array, 0);
                            array[0] = vfRxBuffer.buffer[num + 3];
                            array[1] = vfRxBuffer.buffer[num + 2];
                            vfOperatFreqResp.FreqType[i].MaxFreq = BitConverter.ToUInt16(array, 0);
                            // Each type takes 4 bytes, so type i starts at buffer index 3 + 4 * i.
                            num += 4;
                        }
                        vfFSMProgressHandle.ProgressStr = "Operating frequency req --> OK";
                        vfFSMProgressHandle.ProgressBar = 1600;
                        vfFSMProgressHandle.Verbose = false;
                        result = 1;
                    }
                }
                else
                {
                    result = ((b == 128) ? ((byte)128) : ((byte)0));
                }
            }
            catch (Exception exception)
            {
                ProjectData.SetProjectError(exception);
                vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + exception.Source + "\r\n" + "\r\nError StackTrace: " + exception.StackTrace + "\r\n" + "\r\nError Message: " + exception.Message;
                Module1.MsgErr(vfStrErrorString);
                result = 128;
                ProjectData.ClearProjectError();
            }
            return result;
        }

        /// <summary>
        /// Fetches the user boot area list and accepts only one area whose start and end match
        /// fixed addresses. From index 1 the reply holds a size byte, the area count, then 8 bytes
        /// per area as two 32-bit addresses, most significant byte first.
        /// </summary>
        private byte fInq_UserBootAreaInfoState()
        {
            byte result;
            try
            {
                byte s_UserBootArea_Info_Req = 36;
                byte s_UserBootArea_Info_Resp = 52;
                bool cMD_PROTECT = false;
                int tReceiveTimeout = 500;
                byte b = fReceiveData(ref s_UserBootArea_Info_Req, ref s_UserBootArea_Info_Resp, ref cMD_PROTECT, ref tReceiveTimeout);
                if (b == 1)
                {
                    int num = 1;
                    vfUserBootAreaResp.Size = vfRxBuffer.buffer[num];
                    num++;
                    vfUserBootAreaResp.AreaCount = vfRxBuffer.buffer[num];
                    // The count must be exactly 1: zero areas and more than one area fail with
                    // separate messages.
                    if (vfUserBootAreaResp.AreaCount <= 0)
                    {
                        vfFSMErrorHandle = "User boot area info - Area count error";
                        result = 128;
                    }
                    else if (vfUserBootAreaResp.AreaCount > 1)
                    {
                        vfFSMErrorHandle = "RX MCU has only a user boot area - Area count error";
                        result = 128;
                    }
                    else
                    {
                        num++;
                        vfUserBootAreaResp.UserBootArea = new MEMAREAFORMAT[vfUserBootAreaResp.AreaCount - 1 + 1];
                        byte[] array = new byte[4];
                        int num2 = vfUserBootAreaResp.AreaCount - 1;
                        for (int i = 0; i <= num2; i++)
                        {
                            // The four bytes are reversed for BitConverter, which reads in host
                            // order. On a little-endian host, wire bytes FF 7F C0 00 give
                            // 0xFF7FC000.
                            array[0] = vfRxBuffer.buffer[num + 3];
                            array[1] = vfRxBuffer.buffer[num + 2];
                            array[2] = vfRxBuffer.buffer[num + 1];
                            array[3] = vfRxBuffer.buffer[num];
                            vfUserBootAreaResp.UserBootArea[i].StartAddress = BitConverter.ToUInt32(array, 0);
                            array[0] = vfRxBuffer.buffer[num + 7];
                            array[1] = vfRxBuffer.buffer[num + 6];
                            array[2] = vfRxBuffer.buffer[num + 5];
                            array[3] = vfRxBuffer.buffer[num + 4];
                            vfUserBootAreaResp.UserBootArea[i].EndAddress = BitConverter.ToUInt32(array, 0);
                            num += 8;
                        }
                        // Only the first area is checked, as the count allows no other. The start
                        // is tested before the end, so a wrong start is the only error reported
                        // when both differ.
                        if (vfUserBootAreaResp.UserBootArea[0].StartAddress != 0xFF7FC000u)
                        {
                            vfFSMErrorHandle = "User Boot Area starts to 0xFF7FC000h - RX MCU error";
                            result = 128;
                        }
                        else if (vfUserBootAreaResp.UserBootArea[0].EndAddress != 0xFF7FFFFFu)
                        {
                            vfFSMErrorHandle = "User Boot Area ends to 0xFF800000h - RX MCU error";
                            result = 128;
                        }
                        else
                        {
                            vfFSMProgressHandle.ProgressStr = "User boot area info req --> OK";
                            vfFSMProgressHandle.ProgressBar = 1700;
                            vfFSMProgressHandle.Verbose = false;
                            result = 1;
                        }
                    }
                }
                else
                {
                    result = ((b == 128) ? ((byte)128) : ((byte)0));
                }
            }
            catch (Exception exception)
            {
                ProjectData.SetProjectError(exception);
                vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + exception.Source + "\r\n" + "\r\nError StackTrace: " + exception.StackTrace + "\r\n" + "\r\nError Message: " + exception.Message;
                Module1.MsgErr(vfStrErrorString);
                result = 128;
                ProjectData.ClearProjectError();
            }
            return result;
        }

        /// <summary>
        /// Asks for the program status. The size byte must be 2, followed by a status code and an
        /// error code in that order; both are stored in vfProgramStatusResp without being
        /// interpreted here.
        /// </summary>
        private byte fInq_ProgramStatusState()
        {
            byte result;
            try
            {
                byte s_Status_Rreq = 79;
                byte s_Status_Inq_Resp = 95;
                bool cMD_PROTECT = false;
                int tReceiveTimeout = 500;
                byte b = fReceiveData(ref s_Status_Rreq, ref s_Status_Inq_Resp, ref cMD_PROTECT, ref tReceiveTimeout);
                if (b == 1)
                {
                    int num = 1;
                    vfProgramStatusResp.Size = vfRxBuffer.buffer[num];
                    num++;
                    // Any size other than 2 is fatal, so the two code bytes are read only from a
                    // reply of the expected length.
                    if (vfProgramStatusResp.Size != 2)
                    {
                        vfFSMErrorHandle = "Program status - Size error";
                        result = 128;
                    }
                    else
                    {
                        vfProgramStatusResp.StatusCode = vfRxBuffer.buffer[num];
                        num++;
                        vfProgramStatusResp.ErrorCode = vfRxBuffer.buffer[num];
                        vfFSMProgressHandle.ProgressStr = "Program status request  --> OK";
                        vfFSMProgressHandle.ProgressBar = 1800;
                        vfFSMProgressHandle.Verbose = false;
                        result = 1;
                    }
                }
                else
                {
                    result = ((b == 128) ? ((byte)128) : ((byte)0));
                }
            }
            catch (Exception exception)
            {
                ProjectData.SetProjectError(exception);
                vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + exception.Source + "\r\n" + "\r\nError StackTrace: " + exception.StackTrace + "\r\n" + "\r\nError Message: " + exception.Message;
                Module1.MsgErr(vfStrErrorString);
                result = 128;
                ProjectData.ClearProjectError();
            }
            return result;
        }

        /// <summary>
        /// Sends the new bit rate request and, once the reply matches, calls
        /// vfCOMHandle.NewBaudRateCom. A false result from that call is fatal even though the
        /// device has already answered.
        /// </summary>
        private byte fInq_NewBitRateSelectState()
        {
            byte result;
            try
            {
                byte s_New_Bit_Rate_Req = 63;
                byte s_New_Bit_Rate_Set = 6;
                bool cMD_PROTECT = true;
                int tReceiveTimeout = 500;
                byte b = fReceiveData(ref s_New_Bit_Rate_Req, ref s_New_Bit_Rate_Set, ref cMD_PROTECT, ref tReceiveTimeout);
                if (b == 1)
                {
                    // The reply has been read before NewBaudRateCom runs, and the progress is set
                    // only after the call succeeds.
                    if (!vfCOMHandle.NewBaudRateCom())
                    {
                        vfFSMErrorHandle = "New bit rate selection - COM problem error";
                        result = 128;
                    }
                    else
                    {
                        vfFSMProgressHandle.ProgressStr = "New bit rate selection  --> OK";
                        vfFSMProgressHandle.ProgressBar = 1900;
                        vfFSMProgressHandle.Verbose = false;
                        result = 1;
                    }
                }
                else
                {
                    result = ((b == 128) ? ((byte)128) : ((byte)0));
                }
            }
            catch (Exception exception)
            {
                ProjectData.SetProjectError(exception);
                vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + exception.Source + "\r\n" + "\r\nError StackTrace: " + exception.StackTrace + "\r\n" + "\r\nError Message: " + exception.Message;
                Module1.MsgErr(vfStrErrorString);
                result = 128;
                ProjectData.ClearProjectError();
            }
            return result;
        }

        /// <summary>
        /// Pauses through WaitTimer with a value of 20 between the bit rate selection and its
        /// confirmation. True gives 1 and false gives the non-fatal 0; nothing is sent and the
        /// progress is left unchanged.
        /// </summary>
        private byte fInq_NewBitRateSelWaitState()
        {
            byte result;
            try
            {
                int tSleepTime = 20;
                if (!WaitTimer(ref tSleepTime))
                {
                    result = 0;
                }
                else
                {
                    result = 1;
                }
            }
            catch (Exception exception)
            {
                ProjectData.SetProjectError(exception);
                vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + exception.Source + "\r\n" + "\r\nError StackTrace: " + exception.StackTrace + "\r\n" + "\r\nError Message: " + exception.Message;
                Module1.MsgErr(vfStrErrorString);
                result = 128;
                ProjectData.ClearProjectError();
            }
            return result;
        }

        /// <summary>
        /// Sends the bit rate confirmation with both the request code and the expected reply code
        /// set to 6 and cMD_PROTECT true. On success the progress bar moves to 2000.
        /// </summary>
        private byte fInq_NewBitRateConfState()
        {
            byte result;
            try
            {
                byte s_New_Bit_Rate_Confirm_Req = 6;
                byte s_New_Bit_Rate_Confirm_Set = 6;
                bool cMD_PROTECT = true;
                int tReceiveTimeout = 500;
                byte b = fReceiveData(ref s_New_Bit_Rate_Confirm_Req, ref s_New_Bit_Rate_Confirm_Set, ref cMD_PROTECT, ref tReceiveTimeout);
                if (b == 1)
                {
                    vfFSMProgressHandle.ProgressStr = "New bit rate confirm.   --> OK";
                    vfFSMProgressHandle.ProgressBar = 2000;
                    vfFSMProgressHandle.Verbose = false;
                    result = 1;
                }
                else
                {
                    result = ((b == 128) ? ((byte)128) : ((byte)0));
                }
            }
            catch (Exception exception)
            {
                ProjectData.SetProjectError(exception);
                vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + exception.Source + "\r\n" + "\r\nError StackTrace: " + exception.StackTrace + "\r\n" + "\r\nError Message: " + exception.Message;
                Module1.MsgErr(vfStrErrorString);
                result = 128;
                ProjectData.ClearProjectError();
            }
            return result;
        }

        /// <summary>
        /// Waits for the erasure answer with an 18000 timeout instead of the 500 used elsewhere. On
        /// 1 the bar jumps to 3500 and the text reports completion. On a non-fatal result the bar
        /// advances by 20 and the method returns 0, so repeated calls show motion while no answer
        /// has come.
        /// </summary>
        private byte fInq_ProgramErasureTransState()
        {
            byte result;
            try
            {
                byte s_EraseProgTrans_Status_Req = 64;
                byte s_EraseProgTrans_Status_Resp = 38;
                bool cMD_PROTECT = true;
                int tReceiveTimeout = 18000;
                byte b = fReceiveData(ref s_EraseProgTrans_Status_Req, ref s_EraseProgTrans_Status_Resp, ref cMD_PROTECT, ref tReceiveTimeout);
                if (b == 1)
                {
                    vfFSMProgressHandle.ProgressStr = "\r\nErasure Memory:      COMPLETE\r\n";
                    vfFSMProgressHandle.ProgressBar = 3500;
                    vfFSMProgressHandle.Verbose = true;
                    result = 1;
                }
                else
                {
                    // 128 returns at once, leaving the progress bar untouched.
                    if (b == 128)
                    {
                        result = 128;
                        return result;
                    }
                    vfFSMProgressHandle.ProgressBar += 20;
                    // The clamp keeps the bar from passing the completion value. Example: 3490 +
                    // 20 = 3510 is cut back to 3500.
                    if (vfFSMProgressHandle.ProgressBar >= 3500)
                    {
                        vfFSMProgressHandle.ProgressBar = 3500;
                    }
                    result = 0;
                }
            }
            catch (Exception exception)
            {
                ProjectData.SetProjectError(exception);
                vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + exception.Source + "\r\n" + "\r\nError StackTrace: " + exception.StackTrace + "\r\n" + "\r\nError Message: " + exception.Message;
                Module1.MsgErr(vfStrErrorString);
                result = 128;
                ProjectData.ClearProjectError();
            }
            return result;
        }
    }
}
