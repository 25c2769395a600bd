/*
 * Holds a fixed 1025-byte receive buffer and a write index. sReset zeroes every byte and sets the
 * index back to 0, and any exception there is shown with MsgErr rather than thrown.
 */
namespace M5FlashLib
{
	public class RxBufferMot
	{
		private string vfStrErrorString;
		public int index;
		public byte[] buffer;

		public RxBufferMot()
		{
			buffer = new byte[1025];
		}

		public void sReset()
		{
			int i;
			try
			{
				for (i = 0; i <= buffer.Length - 1; i++)
					buffer[i] = 0;
				index = 0;
			}
			catch (System.Exception ex)
			{
				vfStrErrorString = "Class name: FSMBoot" + "\r\n" +
				                   "\r\n" +
				                   "Error source: " + ex.Source + "\r\n" +
				                   "\r\n" +
				                   "Error StackTrace: " + ex.StackTrace + "\r\n" +
				                   "\r\n" +
				                   "Error Message: " + ex.Message;

				Module1.MsgErr(vfStrErrorString);
			}
		}
	}
}
