/*
 * Validates a Motorola S-record (.mot) boot image and loads it into memory for one of two
 * microcontroller families. MotHandleMain checks the path first. fMotReadHeader then checks the S0
 * line, takes a family and a board digit from a _B or _C tag in its text, and matches an
 * eight-character boot name against the board. The file is then read again by the RX21A or RX64M
 * reader for that family. One shared running sum checks each record's count and checksum. Data
 * bytes land in a 0xFF-filled buffer, followed by an additive image checksum and an optional .bin
 * file.
 */
using System;
using System.IO;
using System.Text;
using Microsoft.VisualBasic;

namespace M5FlashLib
{
    /// <summary>
    /// One instance holds the buffers and the results of the last load. The public fields serve as
    /// both inputs and outputs, and the checksum state is a single field, so calls on one instance
    /// must not overlap.
    /// </summary>
    public class MOTHandle
    {

        public const string Name = "MOTHandle";

        private string tempStr;

        /// <summary>
        /// Base addresses: a record's address minus its base gives the offset into the destination
        /// buffer. For example, S3 address 0xFF7FC010 on RX21A lands at offset 0x10. Addresses
        /// below the base are rejected.
        /// </summary>
        private const uint ADDR_USER_BOOT_AREA_RX21A = 0xFF7FC000u;
        private const uint ADDR_USER_BOOT_AREA_RX64M = 0xFF7F8000u;
        private const uint ADDR_OPTION_SETTING_AREA_RX64M = 0x120040u;
        /// <summary>
        /// Size of vfFirmwareData. A record whose bytes reach offset 32768 or beyond throws inside
        /// a reader, and that reader fails.
        /// </summary>
        private const int FIRMWARE_DATA_SIZE = 32768;
        /// <summary>
        /// Allowed header line length in characters, inclusive. Ten is the shortest S0 line: type,
        /// count, four-digit address and checksum.
        /// </summary>
        private const int HEADER_LINE_MAX_LEN = 70;
        private const int HEADER_LINE_MIN_LEN = 10;
        /// <summary>
        /// Allowed data line length in characters, inclusive. Fourteen is an S3 or S7 line with no
        /// data (type, count, eight-digit address, checksum). Seventy-four gives a count of (74 -
        /// 4) / 2 = 35 bytes.
        /// </summary>
        private const int DATA_LINE_MAX_SIZE = 74;
        private const int DATA_LINE_MIN_SIZE = 14;
        private const byte MOT_TYPE_POS = 1;
        private const byte MOT_COUNT_POS = 3;
        private const byte MOT_ADDRESS_POS = 5;
        private const byte MOT_HEADER_DATA_POS = 9;
        private const string REC_TYPE_HEADER_S0 = "S0";
        private const string REC_TYPE_DATA_S2 = "S2";
        private const string REC_TYPE_DATA_S3 = "S3";
        private const string REC_TYPE_COUNT_S5 = "S5";
        private const string REC_TYPE_TERMINATION_S7 = "S7";
        private const byte REC_ALL_COUNT_LEN = 1;
        private const byte REC_ALL_COUNT_NUM_CHAR = 2;
        private const byte REC_ALL_CHECKSUM_NUM_CHAR = 2;
        private const byte REC_S2_ADDR_LEN = 3;
        private const byte REC_S2_ADDR_NUM_CHAR = 6;
        private const byte REC_S2_DATA_POS = 11;
        private const byte REC_S3_ADDR_LEN = 4;
        private const byte REC_S3_ADDR_NUM_CHAR = 8;
        private const byte REC_S3_DATA_POS = 13;
        private const byte REC_S7_ADDR_LEN = 4;
        private const byte REC_S7_ADDR_NUM_CHAR = 8;
        private const byte REC_S7_CHECKSUM_POS = 13;

        /// <summary>
        /// Running byte sum of the current record, kept in 0..255 by fSumCalc and shared by the
        /// header and data readers. fResetSumCalc must run at the start of each record, or sums
        /// carry over between lines.
        /// </summary>
        private uint vCheckSumU32;
        /// <summary>
        /// Holds exception details from the catch blocks. Validation failures go to
        /// vfMOTErrorHandle instead.
        /// </summary>
        private string vfStrErrorString;

        public string vfPathNameFileNameBin;
        public string vfPathNameFileName;
        /// <summary>
        /// Image of the user boot area. Each data read refills it with 0xFF first, so gaps between
        /// records stay 0xFF.
        /// </summary>
        public byte[] vfFirmwareData;
        /// <summary>
        /// One past the highest buffer offset written by the last S3 record. This is the number of
        /// bytes that the .bin file and vfUserBootChecksum cover.
        /// </summary>
        public int vfDataLength;
        /// <summary>
        /// Plain additive sum of the first vfDataLength buffer bytes, gap fill included.
        /// </summary>
        public uint vfUserBootChecksum;
        public string vfMOTErrorHandle;
        public bool vfFileBinGenEnabled;
        /// <summary>
        /// Board digit from the header's _B or _C tag, or 255 when no tag was found.
        /// </summary>
        public byte BoardFromHeaderMot;
        public string BootFromHeaderMot;
        /// <summary>
        /// Family from the header tag: 0 for _B, 1 for _C, 255 when there is no tag. MotHandleMain
        /// picks the data reader by this value.
        /// </summary>
        public byte MicroFromFileName;
        /// <summary>
        /// Address of the first S3 record in an RX64M file.
        /// </summary>
        public uint RX64M_Boot_Start_Address;
        /// <summary>
        /// Family the caller expects. It is compared with MicroFromFileName and used as an index
        /// into Board.micro_str, so it must be set before MotHandleMain.
        /// </summary>
        public byte micro;
        /// <summary>
        /// Write position in option_setting_memory, playing the role vfDataLength plays for S3
        /// records.
        /// </summary>
        public int vfDataLength_REC_S2;
        /// <summary>
        /// 48-byte image of the option setting area. Only the constructor fills it with 0xFF, and
        /// the RX64M reader overwrites just the bytes that S2 records cover.
        /// </summary>
        public byte[] option_setting_memory;

        /// <summary>
        /// Allocates the 32 KiB buffer once. Each data read refills it, so one instance can load
        /// several files in turn.
        /// </summary>
        public MOTHandle()
        {
            vfFirmwareData = new byte[FIRMWARE_DATA_SIZE];
            vfDataLength = 0;
            vfDataLength_REC_S2 = 0;
            option_setting_memory = new byte[]
            {
                0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF,
                0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF,
                0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF
            };
        }

        /// <summary>
        /// Runs the whole load in order: existence and extension checks, header, the family's data
        /// reader, then the optional .bin file. Returns true only if every step passed. Each step
        /// writes its results to the public fields, so those fields are meaningful only after a
        /// true return.
        /// </summary>
        public bool MotHandleMain(Board.Board_desc board_current)
        {
            try
            {
                // Resets the header results. A header without a tag leaves MicroFromFileName at
                // 255, which either fails the family check in fMotReadHeader or reaches the final
                // else below.
                BoardFromHeaderMot = 255;
                BootFromHeaderMot = "";
                MicroFromFileName = 255;

                if (!File.Exists(vfPathNameFileName))
                {
                    vfMOTErrorHandle = "File does not exist - error";
                    return false;
                }

                // Compares the last four characters, upper-cased, with .MOT. Mid is 1-based, so
                // for "fw.mot" (length 6) it starts at 3 and takes ".MOT". A path shorter than
                // four characters gives a start of zero or less, so Mid throws and the catch
                // returns false.
                if (Strings.Mid(Strings.UCase(vfPathNameFileName), checked(Strings.Len(vfPathNameFileName) - 3), 4) != ".MOT")
                {
                    vfMOTErrorHandle = "The file is not a .mot - extension error";
                    return false;
                }

                if (!fMotReadHeader(vfPathNameFileName, board_current))
                {
                    return false;
                }

                // The header parse set MicroFromFileName. Each family has its own reader because
                // the address layouts differ.
                if (MicroFromFileName == 0)
                {
                    if (!fMotReadDataRX21A(vfPathNameFileName))
                    {
                        return false;
                    }
                }
                else if (MicroFromFileName == 1)
                {
                    if (!fMotReadDataRX64M(vfPathNameFileName))
                    {
                        return false;
                    }
                }
                else
                {
                    // No family tag was read from the header, so this fails without setting
                    // vfMOTErrorHandle.
                    return false;
                }

                // && keeps fBinFileCreate from running unless generation is enabled.
                if (vfFileBinGenEnabled && !fBinFileCreate(vfPathNameFileNameBin))
                {
                    vfMOTErrorHandle = "Bin file generation error - error";
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // Exception text goes to the private vfStrErrorString, and vfMOTErrorHandle keeps
                // whatever it held.
                vfStrErrorString = "Error source: " + ex.Source + "\r\n\r\nError StackTrace: " + ex.StackTrace + "\r\n\r\nError Message: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Turns the hex digit that follows a header tag into its value. Uppercase A to F become 10
        /// to 15. Any other character, lowercase letters included, goes through Conversion.Val, so
        /// '7' gives 7.
        /// </summary>
        private static byte fBoardFromHeaderChar(char boardChar)
        {
            switch (boardChar)
            {
                case 'A':
                    return 10;
                case 'B':
                    return 11;
                case 'C':
                    return 12;
                case 'D':
                    return 13;
                case 'E':
                    return 14;
                case 'F':
                    return 15;
                default:
                    return checked((byte)Conversion.Val(boardChar));
            }
        }

        /// <summary>
        /// Validates the S0 line and reads the header text. The checksum covers the count and data
        /// bytes. The address must be 0000, so leaving it out of the sum changes nothing. The file
        /// is opened with FileShare.None and closed in finally, before the data reader opens it
        /// again.
        /// </summary>
        private bool fMotReadHeader(string vPathNameFileMot, Board.Board_desc board_current)
        {
            FileStream stream = null;
            StreamReader reader = null;
            try
            {
                fResetSumCalc();
                stream = new FileStream(vPathNameFileMot, FileMode.Open, FileAccess.Read, FileShare.None);
                reader = new StreamReader(stream);
                // An empty file returns null here. The Length access then throws, and the catch
                // returns false.
                string line = reader.ReadLine();

                // | evaluates both comparisons, and a length out of range on either side fails.
                if (line.Length > HEADER_LINE_MAX_LEN | line.Length < HEADER_LINE_MIN_LEN)
                {
                    vfMOTErrorHandle = "MOT header line has too chars - MOT file error";
                    return false;
                }

                string field = Strings.Mid(line, 1, 2);
                if (field != REC_TYPE_HEADER_S0)
                {
                    vfMOTErrorHandle = "MOT header type is unknown - MOT file error";
                    return false;
                }

                field = Strings.Mid(line, 3, 2);
                byte count = Convert.ToByte(field, 16);
                fSumCalc(ref count);
                // The count covers every byte after itself: two address bytes, the data and the
                // checksum. For "S00600004844521B" the length is 16, and (16 - 4) / 2 = 6. Because
                // the division is in double, an odd number of characters never matches.
                if (count != (line.Length - 4) / 2d)
                {
                    vfMOTErrorHandle = "MOT header count is wrong - MOT file error";
                    return false;
                }

                field = Strings.Mid(line, 5, 4);
                if (field != "0000")
                {
                    vfMOTErrorHandle = "MOT header address is wrong - MOT file error";
                    return false;
                }

                // Counts hex characters of data only, leaving out four address characters and two
                // checksum characters. Count 6 gives 12 - 6 = 6 characters, or three bytes. The
                // length check keeps count at 3 or more, so the result is never negative.
                byte dataChars = Convert.ToByte(count * 2 - 6);
                // Boot name and tag are read only when there are more than three data bytes. A
                // shorter header passes with no tag and no boot name check.
                if (count > 6)
                {
                    // count - 3 entries, one per data byte.
                    char[] headerChars = new char[count - 4 + 1];
                    char[] bootName = new char[8];
                    field = Strings.Mid(line, 9, dataChars);

                    // The first eight data bytes form the boot name, and they are summed by the
                    // next loop, not here. With fewer than eight data bytes, Mid returns an empty
                    // string, Convert.ToByte throws, and the header read fails.
                    for (int index = 0; index < bootName.Length; index++)
                    {
                        byte value = Convert.ToByte(Strings.Mid(field, index * 2 + 1, 2), 16);
                        bootName[index] = Convert.ToChar(value);
                    }

                    // Sums each data byte and scans for a tag: an underscore followed by B or C,
                    // with the next character taken as the board digit. For example, data text
                    // "XY_B3" sets board 3 and family 0. A later tag overwrites an earlier one.
                    for (int index = 0; index < headerChars.Length; index++)
                    {
                        byte value = Convert.ToByte(Strings.Mid(field, index * 2 + 1, 2), 16);
                        fSumCalc(ref value);
                        headerChars[index] = Convert.ToChar(value);

                        if (index > 1)
                        {
                            if (headerChars[index - 2] == '_' && headerChars[index - 1] == 'B')
                            {
                                BoardFromHeaderMot = fBoardFromHeaderChar(headerChars[index]);
                                MicroFromFileName = 0;
                            }
                            else if (headerChars[index - 2] == '_' && headerChars[index - 1] == 'C')
                            {
                                BoardFromHeaderMot = fBoardFromHeaderChar(headerChars[index]);
                                MicroFromFileName = 1;
                            }
                        }
                    }

                    // A missing tag leaves 255 here, which fails this check for any other micro
                    // value.
                    if (MicroFromFileName != micro)
                    {
                        vfMOTErrorHandle = "Bootloader not compatible with " + Board.micro_str[micro];
                        return false;
                    }

                    // The eight-character name must exactly match the board table entry for the
                    // same family.
                    string bootNameText = new string(bootName);
                    if (MicroFromFileName == 0)
                    {
                        if (bootNameText != board_current.BootRX21A)
                        {
                            vfMOTErrorHandle = "Bootloader not compatible with the table\r\n" + bootNameText + " vs " + board_current.BootRX21A;
                            return false;
                        }
                    }
                    else if (MicroFromFileName == 1 && bootNameText != board_current.BootRX64M)
                    {
                        vfMOTErrorHandle = "Bootloader not compatible with the table\r\n" + bootNameText + " vs " + board_current.BootRX64M;
                        return false;
                    }
                }

                // The checksum pair follows the data. For count 6 it starts at character 9 + 6 =
                // 15. In "S00600004844521B" the sum is 06+48+44+52 = 0xE4, and its complement 0x1B
                // matches.
                field = Strings.Mid(line, checked((byte)(9 + dataChars)), 2);
                if (Convert.ToByte(field, 16) != fCheckSumCalc())
                {
                    vfMOTErrorHandle = "MOT header checksum is wrong - MOT file error";
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Error source: " + ex.Source + "\r\n\r\nError StackTrace: " + ex.StackTrace + "\r\n\r\nError Message: " + ex.Message;
                return false;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// Loads an RX21A image. It skips the header line, accepts only S3 data records and one
        /// final S7, and copies the data to offsets from 0xFF7FC000. Records must come in ascending
        /// address order without overlap. Gaps are allowed and stay 0xFF. On success it sets
        /// vfDataLength and vfUserBootChecksum.
        /// </summary>
        private bool fMotReadDataRX21A(string vPathNameFileMot)
        {
            FileStream stream = null;
            StreamReader reader = null;
            // Reused for every record; all four bytes are overwritten each time.
            byte[] addressBytes = new byte[4];
            try
            {
                bool headerSkipped = false;
                bool terminated = false;
                vfDataLength = 0;
                // Starts at 1 for the header, so the number in messages is the 1-based file line.
                int lineNumber = 1;

                // Erases what an earlier load left in the buffer.
                for (int index = 0; index < FIRMWARE_DATA_SIZE; index++)
                {
                    vfFirmwareData[index] = 255;
                }

                stream = new FileStream(vPathNameFileMot, FileMode.Open, FileAccess.Read, FileShare.None);
                reader = new StreamReader(stream);

                // Peek returns -1 at end of file, which ends the loop.
                while (reader.Peek() > -1)
                {
                    if (!headerSkipped)
                    {
                        reader.ReadLine();
                        headerSkipped = true;
                        continue;
                    }

                    string line = reader.ReadLine();
                    lineNumber++;

                    // The S7 record must be the last line, and any line after it fails.
                    if (terminated)
                    {
                        vfMOTErrorHandle = "MOT file can not have another line - MOT file error";
                        return false;
                    }

                    // Each record carries its own checksum, so the sum starts again here.
                    fResetSumCalc();

                    if (line.Length > DATA_LINE_MAX_SIZE | line.Length < DATA_LINE_MIN_SIZE)
                    {
                        vfMOTErrorHandle = "MOT data line has too chars - MOT file error! Line: " + lineNumber.ToString();
                        return false;
                    }

                    string field = Strings.Mid(line, 1, 2);
                    // Anything other than S3 or S7 fails. An S7 line then goes through the same
                    // count, address and checksum steps as S3, and its address must also be at or
                    // above the base.
                    if (field != REC_TYPE_DATA_S3)
                    {
                        if (field == REC_TYPE_TERMINATION_S7)
                        {
                            terminated = true;
                        }
                        else if (field == REC_TYPE_COUNT_S5)
                        {
                            vfMOTErrorHandle = "MOT data type is unexpected - MOT file error! Line: " + lineNumber.ToString();
                            return false;
                        }
                        else
                        {
                            vfMOTErrorHandle = "MOT data type is unknown - MOT file error! Line: " + lineNumber.ToString();
                            return false;
                        }
                    }

                    field = Strings.Mid(line, 3, 2);
                    byte count = Convert.ToByte(field, 16);
                    fSumCalc(ref count);
                    // Same count rule as the header. An S3 line with 16 data bytes has count 0x15
                    // = 21 (4 address + 16 data + 1 checksum) and is 4 + 42 = 46 characters long.
                    if (count != (line.Length - 4) / 2d)
                    {
                        vfMOTErrorHandle = "MOT data count is wrong - MOT file error! Line: " + lineNumber.ToString();
                        return false;
                    }

                    field = Strings.Mid(line, 5, 8);
                    // Hex pairs come most significant first. Storing them from index 3 down lets
                    // BitConverter read the intended value on a little-endian machine: "FF7FC010"
                    // gives bytes 10 C0 7F FF and the value 0xFF7FC010.
                    for (int index = 0; index < 4; index++)
                    {
                        string hexByte = Strings.Mid(field, index * 2 + 1, 2);
                        addressBytes[3 - index] = Convert.ToByte(hexByte, 16);
                        fSumCalc(ref addressBytes[3 - index]);
                    }

                    uint address = BitConverter.ToUInt32(addressBytes, 0);
                    if (address < ADDR_USER_BOOT_AREA_RX21A)
                    {
                        vfMOTErrorHandle = "MOT data address is wrong - MOT file error! Line: " + lineNumber.ToString();
                        return false;
                    }

                    // Buffer offset: 0xFF7FC010 gives 0x10. Any address at or above the base fits
                    // in int, so the checked cast cannot overflow.
                    int offset = checked((int)(address - ADDR_USER_BOOT_AREA_RX21A));
                    byte recordChars = Convert.ToByte(count * 2);
                    // Data characters are count times two, minus eight address characters and two
                    // checksum characters. Count 21 gives 42 - 10 = 32 characters, or 16 bytes. An
                    // S7 line has count 5, which gives 0 and no data.
                    byte dataChars = Convert.ToByte(recordChars - 10);

                    if (recordChars > 10)
                    {
                        field = Strings.Mid(line, 13, dataChars);
                        // A record may not start before the end of the previous one. This keeps
                        // addresses ascending and prevents overlaps.
                        if (vfDataLength > offset)
                        {
                            vfMOTErrorHandle = "MOT data index - MOT file error! Line: " + lineNumber.ToString();
                            return false;
                        }

                        vfDataLength = offset;
                        // vfDataLength moves one past each written byte, so after the last record
                        // it equals the image length. An offset of 32768 or more throws
                        // IndexOutOfRangeException, and the catch returns false.
                        for (int index = 0; index < dataChars / 2; index++)
                        {
                            string hexByte = Strings.Mid(field, index * 2 + 1, 2);
                            vfFirmwareData[vfDataLength] = Convert.ToByte(hexByte, 16);
                            fSumCalc(ref vfFirmwareData[vfDataLength]);
                            vfDataLength = checked(vfDataLength + 1);
                        }
                    }

                    // The checksum pair sits right after the data. An S7 line with no data has it
                    // at character 13.
                    field = Strings.Mid(line, checked((byte)(13 + dataChars)), 2);
                    if (Convert.ToByte(field, 16) != fCheckSumCalc())
                    {
                        vfMOTErrorHandle = "MOT data checksum is wrong - MOT file error! Line: " + lineNumber.ToString();
                        return false;
                    }
                }

                // A file that ends without S7 fails, including one that holds only a header.
                if (!terminated)
                {
                    vfMOTErrorHandle = "MOT file does not have a termiantion line - error";
                    return false;
                }

                // Computed only after every record has passed its checks.
                vfUserBootChecksum = fUserBootChecksum();
                return true;
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Error source: " + ex.Source + "\r\n\r\nError StackTrace: " + ex.StackTrace + "\r\n\r\nError Message: " + ex.Message;
                return false;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// Loads an RX64M image. It works like the RX21A reader, with three differences: S3 data
        /// goes to the buffer at offsets from 0xFF7F8000, S2 records with 24-bit addresses go to
        /// option_setting_memory at offsets from 0x120040, and S7 has its own path. S3 and S2
        /// records may be interleaved, but each type must ascend on its own, tracked by
        /// vfDataLength and vfDataLength_REC_S2.
        /// </summary>
        private bool fMotReadDataRX64M(string vPathNameFileMot)
        {
            // Only the first S3 record sets RX64M_Boot_Start_Address; later records leave it
            // alone.
            bool startAddressSet = false;
            int dataOffset = 0;
            int optionOffset = 0;
            // Declared outside the loop, so it keeps its value between records. The S7 checksum
            // position does not depend on it.
            byte dataChars = 0;
            FileStream stream = null;
            StreamReader reader = null;
            byte[] addressBytes = new byte[4];
            try
            {
                bool headerSkipped = false;
                bool terminated = false;
                vfDataLength = 0;
                // Resets the option write position; the option bytes themselves are not refilled.
                vfDataLength_REC_S2 = 0;
                int lineNumber = 1;

                for (int index = 0; index < FIRMWARE_DATA_SIZE; index++)
                {
                    vfFirmwareData[index] = 255;
                }

                stream = new FileStream(vPathNameFileMot, FileMode.Open, FileAccess.Read, FileShare.None);
                reader = new StreamReader(stream);

                while (reader.Peek() > -1)
                {
                    if (!headerSkipped)
                    {
                        reader.ReadLine();
                        headerSkipped = true;
                        continue;
                    }

                    string line = reader.ReadLine();
                    lineNumber++;

                    if (terminated)
                    {
                        vfMOTErrorHandle = "MOT file can not have another line - MOT file error";
                        return false;
                    }

                    fResetSumCalc();

                    if (line.Length > DATA_LINE_MAX_SIZE | line.Length < DATA_LINE_MIN_SIZE)
                    {
                        vfMOTErrorHandle = "MOT data line has too chars - MOT file error! Line: " + lineNumber.ToString();
                        return false;
                    }

                    string field = Strings.Mid(line, 1, 2);
                    string recordType = field;
                    // & evaluates both sides; only S3, S2 and S7 get past this test.
                    if (field != REC_TYPE_DATA_S3 & field != REC_TYPE_DATA_S2)
                    {
                        if (field == REC_TYPE_TERMINATION_S7)
                        {
                            terminated = true;
                        }
                        else if (field == REC_TYPE_COUNT_S5)
                        {
                            vfMOTErrorHandle = "MOT data type is unexpected - MOT file error! Line: " + lineNumber.ToString();
                            return false;
                        }
                        else
                        {
                            vfMOTErrorHandle = "MOT data type is unknown - MOT file error! Line: " + lineNumber.ToString();
                            return false;
                        }
                    }

                    field = Strings.Mid(line, 3, 2);
                    byte count = Convert.ToByte(field, 16);
                    fSumCalc(ref count);
                    if (count != (line.Length - 4) / 2d)
                    {
                        vfMOTErrorHandle = "MOT data count is wrong - MOT file error! Line: " + lineNumber.ToString();
                        return false;
                    }

                    uint address;
                    if (recordType == REC_TYPE_DATA_S3)
                    {
                        field = Strings.Mid(line, 5, 8);
                        for (int index = 0; index < 4; index++)
                        {
                            string hexByte = Strings.Mid(field, index * 2 + 1, 2);
                            addressBytes[3 - index] = Convert.ToByte(hexByte, 16);
                            fSumCalc(ref addressBytes[3 - index]);
                        }

                        address = BitConverter.ToUInt32(addressBytes, 0);
                        if (address < ADDR_USER_BOOT_AREA_RX64M)
                        {
                            vfMOTErrorHandle = "MOT data address is wrong - MOT file error! Line: " + lineNumber.ToString();
                            return false;
                        }

                        if (!startAddressSet)
                        {
                            RX64M_Boot_Start_Address = address;
                            startAddressSet = true;
                        }

                        dataOffset = checked((int)(address - ADDR_USER_BOOT_AREA_RX64M));
                    }
                    else if (recordType == REC_TYPE_DATA_S2)
                    {
                        field = Strings.Mid(line, 5, 6);
                        // addressBytes is shared with S3 and S7 records, so the top byte is
                        // cleared here. Otherwise the 0xFF left by a preceding S3 record would
                        // turn 0x120040 into 0xFF120040.
                        addressBytes[3] = 0;
                        for (int index = 0; index < 3; index++)
                        {
                            string hexByte = Strings.Mid(field, index * 2 + 1, 2);
                            // Three pairs, most significant first, go into indexes 2 down to 0.
                            // For example, "120050" gives 0x120050 and option offset 0x10.
                            addressBytes[2 - index] = Convert.ToByte(hexByte, 16);
                            fSumCalc(ref addressBytes[2 - index]);
                        }

                        address = BitConverter.ToUInt32(addressBytes, 0);
                        if (address < ADDR_OPTION_SETTING_AREA_RX64M)
                        {
                            vfMOTErrorHandle = "MOT data address is wrong - MOT file error! Line: " + lineNumber.ToString();
                            return false;
                        }

                        optionOffset = checked((int)(address - ADDR_OPTION_SETTING_AREA_RX64M));
                    }
                    else if (recordType == REC_TYPE_TERMINATION_S7)
                    {
                        field = Strings.Mid(line, 5, 8);
                        for (int index = 0; index < 4; index++)
                        {
                            string hexByte = Strings.Mid(field, index * 2 + 1, 2);
                            addressBytes[3 - index] = Convert.ToByte(hexByte, 16);
                            fSumCalc(ref addressBytes[3 - index]);
                        }

                        address = BitConverter.ToUInt32(addressBytes, 0);
                        // The S7 address must also lie at or above the user boot base.
                        if (address < ADDR_USER_BOOT_AREA_RX64M)
                        {
                            vfMOTErrorHandle = "MOT data address is wrong - MOT file error! Line: " + lineNumber.ToString();
                            return false;
                        }

                        dataOffset = checked((int)(address - ADDR_USER_BOOT_AREA_RX64M));
                    }

                    if (recordType == REC_TYPE_DATA_S3)
                    {
                        byte recordChars = Convert.ToByte(count * 2);
                        // Same arithmetic as RX21A: four address bytes and one checksum byte come
                        // off the count, counted in characters.
                        dataChars = checked((byte)(recordChars - 10));
                        if (recordChars > 10)
                        {
                            field = Strings.Mid(line, 13, dataChars);
                            if (vfDataLength > dataOffset)
                            {
                                vfMOTErrorHandle = "MOT data index - MOT file error! Line: " + lineNumber.ToString();
                                return false;
                            }

                            vfDataLength = dataOffset;
                            for (int index = 0; index < dataChars / 2; index++)
                            {
                                string hexByte = Strings.Mid(field, index * 2 + 1, 2);
                                vfFirmwareData[vfDataLength] = Convert.ToByte(hexByte, 16);
                                fSumCalc(ref vfFirmwareData[vfDataLength]);
                                vfDataLength = checked(vfDataLength + 1);
                            }
                        }
                    }
                    else if (recordType == REC_TYPE_DATA_S2)
                    {
                        byte recordChars = Convert.ToByte(count * 2);
                        // S2 has three address bytes, so the overhead is 8 characters and the data
                        // starts at 11. Count 0x14 = 20 gives 40 - 8 = 32 characters, or 16 bytes.
                        dataChars = checked((byte)(recordChars - 8));
                        if (recordChars > 8)
                        {
                            field = Strings.Mid(line, 11, dataChars);
                            // Option records must also ascend without overlap, checked against
                            // their own write position.
                            if (vfDataLength_REC_S2 > optionOffset)
                            {
                                vfMOTErrorHandle = "MOT data index - MOT file error! Line: " + lineNumber.ToString();
                                return false;
                            }

                            vfDataLength_REC_S2 = optionOffset;
                            for (int index = 0; index < dataChars / 2; index++)
                            {
                                string hexByte = Strings.Mid(field, index * 2 + 1, 2);
                                // The byte goes into the 48-byte option image only. An offset
                                // past 47 throws, and the read fails.
                                option_setting_memory[vfDataLength_REC_S2] = Convert.ToByte(hexByte, 16);
                                fSumCalc(ref option_setting_memory[vfDataLength_REC_S2]);
                                vfDataLength_REC_S2 = checked(vfDataLength_REC_S2 + 1);
                            }
                        }
                    }

                    // Where the checksum sits depends on the record type. For S3 and S2 it comes
                    // after the data. For S7 it is fixed at 13, because its eight address
                    // characters end at 12.
                    if (recordType == REC_TYPE_DATA_S3)
                    {
                        field = Strings.Mid(line, checked((byte)(13 + dataChars)), 2);
                    }
                    else if (recordType == REC_TYPE_DATA_S2)
                    {
                        field = Strings.Mid(line, checked((byte)(11 + dataChars)), 2);
                    }
                    else if (recordType == REC_TYPE_TERMINATION_S7)
                    {
                        field = Strings.Mid(line, 13, 2);
                    }

                    byte fileChecksum = Convert.ToByte(field, 16);
                    byte calculatedChecksum = fCheckSumCalc();
                    if (fileChecksum != calculatedChecksum)
                    {
                        vfMOTErrorHandle = "MOT data checksum is wrong - MOT file error! Line: " + lineNumber.ToString();
                        return false;
                    }
                }

                if (!terminated)
                {
                    vfMOTErrorHandle = "MOT file does not have a termiantion line - error";
                    return false;
                }

                // Covers only the S3 buffer bytes, not the option bytes.
                vfUserBootChecksum = fUserBootChecksum();
                return true;
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Error source: " + ex.Source + "\r\n\r\nError StackTrace: " + ex.StackTrace + "\r\n\r\nError Message: " + ex.Message;
                return false;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// Adds one byte to the running record sum and keeps only its low eight bits. The total
        /// stays in 0..255, so the checked addition cannot overflow. The catch passes its text to
        /// Module1.MsgErr.
        /// </summary>
        private void fSumCalc(ref byte aNewByte)
        {
            try
            {
                vCheckSumU32 = checked(vCheckSumU32 + aNewByte);
                vCheckSumU32 = vCheckSumU32 & 255u;
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + ex.Source + "\r\n\r\nError StackTrace: " + ex.StackTrace + "\r\n\r\nError Message: " + ex.Message;
                Module1.MsgErr(vfStrErrorString);
            }
        }

        /// <summary>
        /// Clears the running sum. Each reader calls it at the start of every record, before the
        /// count byte is added.
        /// </summary>
        private void fResetSumCalc()
        {
            try
            {
                vCheckSumU32 = 0u;
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + ex.Source + "\r\n\r\nError StackTrace: " + ex.StackTrace + "\r\n\r\nError Message: " + ex.Message;
                Module1.MsgErr(vfStrErrorString);
            }
        }

        /// <summary>
        /// S-record checksum: the one's complement of the low byte of the sum. A sum of 0xE4 gives
        /// 0x1B, and a sum of 0 gives 0xFF.
        /// </summary>
        private byte fCheckSumCalc()
        {
            try
            {
                return Convert.ToByte(BitConverter.GetBytes(vCheckSumU32)[0] ^ 255);
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + ex.Source + "\r\n\r\nError StackTrace: " + ex.StackTrace + "\r\n\r\nError Message: " + ex.Message;
                Module1.MsgErr(vfStrErrorString);
                return 0;
            }
        }

        /// <summary>
        /// Writes buffer bytes 0 to vfDataLength - 1 to the .bin file, replacing any existing file.
        /// Output starts at the base address, so if the first record lies above the base, the file
        /// begins with 0xFF bytes. With vfDataLength 0, the checked cast of -1 to uint throws and
        /// the method returns false.
        /// </summary>
        private bool fBinFileCreate(string vPathNameFileBin)
        {
            FileStream stream = null;
            try
            {
                stream = new FileStream(vPathNameFileBin, FileMode.Create, FileAccess.Write, FileShare.None);
                uint lastIndex = checked((uint)(vfDataLength - 1));
                for (uint index = 0u; index <= lastIndex; index = checked(index + 1u))
                {
                    stream.WriteByte(vfFirmwareData[checked((int)index)]);
                }
                return true;
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Error source: " + ex.Source + "\r\n\r\nError StackTrace: " + ex.StackTrace + "\r\n\r\nError Message: " + ex.Message;
                return false;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// Adds every byte up to vfDataLength as an unsigned total, not modulo 256. The most it can
        /// reach is 32768 × 255 = 8,355,840, so the checked sum cannot overflow.
        /// </summary>
        private uint fUserBootChecksum()
        {
            try
            {
                uint sum = 0u;
                for (int index = 0; index < vfDataLength; index++)
                {
                    sum = checked(sum + vfFirmwareData[index]);
                }
                return sum;
            }
            catch (Exception ex)
            {
                vfStrErrorString = "Error source: " + ex.Source + "\r\n\r\nError StackTrace: " + ex.StackTrace + "\r\n\r\nError Message: " + ex.Message;
                return 0u;
            }
        }
    }
}
