/*
 * Loads a .m5f or .m5t firmware file into memory and reads its header. M5FHandleMain checks that
 * the file exists and checks the extension, records the type, then calls fM5FReadFile. That method
 * copies the whole file into a byte array and a char array and enforces a size of 128 to 4096000
 * bytes. It then takes a five-character card name from offset 4 and sets the processor family from
 * a "_P1" or "_P2" marker in the header. Failures return false, mostly with text in
 * vfM5FErrorHandle; results stay in public fields.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace M5FlashLib
{
  public class M5FHandle
  {
    public const string Name = "M5FHandle";
    private string tempStr;
    /// <summary>
    /// Inclusive size limits in bytes that fM5FReadFile applies to the file length.
    /// </summary>
    private const uint cfALLOCMEMORYSIZEMAX = 4096000;
    private const uint cfALLOCMEMORYSIZEMIN = 128;
    /// <summary>
    /// The header area scanned for the family marker starts at byte 4 and spans 16 bytes.
    /// </summary>
    private const int cf_HEADER_IDE_START = 4;
    private const int cf_HEADER_IDE_SIZE = 16;
    public COMHandle vfCOMHandle;
    private string vfStrErrorString;
    public string vfPathNameFileName;
    public string vfM5FErrorHandle;
    public byte[] vfFileData;
    public char[] vfFileDataChar;
    public long vfFileLength;
    /// <summary>
    /// 0 for .m5f, 1 for .m5t.
    /// </summary>
    public byte vfFileType;
    public string vfCardM5f;
    public char[] vfCardM5fChar;
    /// <summary>
    /// 0 for a "_P1" marker, 1 for "_P2". It is left unchanged when neither marker is found.
    /// </summary>
    public byte vfProcFamilyM5f;

    public M5FHandle()
    {
    }

    public bool M5FHandleMain()
    {
        try
        {
          if (!File.Exists(this.vfPathNameFileName))
          {
            this.vfM5FErrorHandle = "File does not exist - error";
            return false;
          }
          // Mid is 1-based, so starting at Len-3 takes the last four characters. For example,
          // "fw.m5f" (length 6) starts at 3 and gives ".m5f". UCase makes the check
          // case-insensitive.
          string extension = Strings.UCase(Strings.Mid(this.vfPathNameFileName, checked (Strings.Len(this.vfPathNameFileName) - 3), 4));
          if (Operators.CompareString(extension, ".M5F", false) == 0 || Operators.CompareString(extension, ".M5T", false) == 0)
          {
            if (Operators.CompareString(extension, ".M5F", false) == 0)
              this.vfFileType = 0;
            else
              this.vfFileType = 1;
            return this.fM5FReadFile();
          }
          this.vfM5FErrorHandle = "The file is not a .m5f or .m5t - extension error";
          return false;
        }
        catch (Exception ex)
        {
          // Exceptions from here or from fM5FReadFile end up as false. The details go only into
          // vfStrErrorString, not into vfM5FErrorHandle.
          ProjectData.SetProjectError(ex);
          this.vfStrErrorString = "Error source: " + ex.Source + "\r\n" + ("\r\nError StackTrace: " + ex.StackTrace + "\r\n") + "\r\nError Message: " + ex.Message;
          ProjectData.ClearProjectError();
          return false;
        }
    }

    public bool fM5FReadFile()
    {
      FileStream input = null;
      BinaryReader binaryReader = null;
      Encoding.GetEncoding(20127);
      try
      {
        // FileShare.None makes the open fail if another handle has the file open; that exception
        // reaches M5FHandleMain.
        input = new FileStream(this.vfPathNameFileName, FileMode.Open, FileAccess.Read, FileShare.None);
        binaryReader = new BinaryReader(input);
        this.vfFileLength = binaryReader.BaseStream.Length;
        // Checked before allocation, so an oversized file never gets its arrays.
        if (this.vfFileLength > 4096000L)
        {
          this.vfM5FErrorHandle = "File too big, max 4MB - M5F/M5T file error";
          return false;
        }
        this.vfFileData = new byte[checked ((int) unchecked (this.vfFileLength - 1L) + 1)];
        this.vfFileDataChar = new char[checked ((int) unchecked (this.vfFileLength - 1L) + 1)];
        for (long index = 0; this.vfFileLength > index; index = checked (index + 1))
        {
          this.vfFileData[(int) index] = binaryReader.ReadByte();
          // Each byte becomes the char with the same code (0 to 255), one char per byte.
          this.vfFileDataChar[(int) index] = Convert.ToChar(this.vfFileData[(int) index]);
        }
        // The minimum is checked after reading, so a short file still leaves its bytes in
        // vfFileData when false is returned.
        if (this.vfFileLength < 128L)
        {
          this.vfM5FErrorHandle = "File too small, min 128B - M5F/M5T file error";
          return false;
        }
        this.vfCardM5fChar = new char[5];
        int charIndex = 0;
        // Copies file bytes 4 through 8 into the five-character card name.
        do
        {
          this.vfCardM5fChar[charIndex] = this.vfFileDataChar[checked (4 + charIndex)];
          checked { ++charIndex; }
        }
        while (charIndex <= 4);
        this.vfCardM5f = "";
        this.vfCardM5f = new string(this.vfCardM5fChar);
        int headerIndex = 0;
        do
        {
          int dataIndex = checked (4 + headerIndex);
          // From headerIndex 3 to 15, the three bytes ending at dataIndex-1 are tested. For
          // example, headerIndex 3 checks bytes 4 to 6 and headerIndex 15 checks bytes 16 to 18. A
          // later match overrides an earlier one.
          if (headerIndex > 2)
          {
            if (Operators.CompareString(Conversions.ToString(Convert.ToChar(this.vfFileData[checked (dataIndex - 3)])), "_", false) == 0 &&
              (Operators.CompareString(Conversions.ToString(Convert.ToChar(this.vfFileData[checked (dataIndex - 2)])), "P", false) == 0 && Operators.CompareString(Conversions.ToString(Convert.ToChar(this.vfFileData[checked (dataIndex - 1)])), "1", false) == 0))
              this.vfProcFamilyM5f = 0;
            else if (Operators.CompareString(Conversions.ToString(Convert.ToChar(this.vfFileData[checked (dataIndex - 3)])), "_", false) == 0 &&
              Operators.CompareString(Conversions.ToString(Convert.ToChar(this.vfFileData[checked (dataIndex - 2)])), "P", false) == 0 &&
              Operators.CompareString(Conversions.ToString(Convert.ToChar(this.vfFileData[checked (dataIndex - 1)])), "2", false) == 0)
              this.vfProcFamilyM5f = 1;
          }
          checked { ++headerIndex; }
        }
        while (headerIndex <= 15);
      }
      finally
      {
        // Runs on every exit, including the early size returns, so the file is always closed.
        if (!Information.IsNothing(binaryReader))
          binaryReader.Close();
        if (!Information.IsNothing(input))
          input.Close();
      }
      return true;
    }
  }
}
