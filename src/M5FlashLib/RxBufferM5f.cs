/*
 * A fixed receive buffer with a public position counter. sReset sets every byte to zero and puts
 * the position back to 0, and any exception goes to Module1.MsgErr.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Diagnostics;

namespace M5FlashLib
{
  public class RxBufferM5f
  {
    private string vfStrErrorString;
    public int index;
    public byte[] buffer;

    public RxBufferM5f()
    {
      // 4097 elements, so valid indexes run from 0 to 4096.
      this.buffer = new byte[4097];
    }

    public void sReset()
    {
        try
        {
          int loopTo = this.buffer.Length - 1;
          int index = 0;
          while (index <= loopTo)
          {
            this.buffer[index] = 0;
            checked { ++index; }
          }
          this.index = 0;
        }
        catch (Exception ex)
        {
          ProjectData.SetProjectError(ex);
          this.vfStrErrorString = "Class name: FSMFlash\r\n\r\nError source: " + ex.Source + "\r\n" + ("\r\nError StackTrace: " + ex.StackTrace + "\r\n") + "\r\nError Message: " + ex.Message;
          Module1.MsgErr(this.vfStrErrorString);
          ProjectData.ClearProjectError();
        }
    }
  }
}
