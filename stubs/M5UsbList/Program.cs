// Stand-in for M5UsbList.exe (outside code: a Windows program listing the M5 devices on USB). It
// writes the M5 (MELMEMEX) FTDI adapters the D2XX driver lists to the file named by its argument,
// one per line: "COM;raw USB name;description", the raw name being "FTDIBUS - serial - location".
using System;
using System.IO;
using System.Text;
using FTD2XX_NET;

namespace M5UsbList
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: M5UsbList <output file>");
                return 1;
            }
            var ftdi = new FTDI();
            uint count = 0;
            var list = new StringBuilder();
            if (ftdi.GetNumberOfDevices(ref count) == FTDI.FT_STATUS.FT_OK && count > 0)
            {
                var nodes = new FTDI.FT_DEVICE_INFO_NODE[count];
                if (ftdi.GetDeviceList(nodes) == FTDI.FT_STATUS.FT_OK)
                {
                    foreach (FTDI.FT_DEVICE_INFO_NODE node in nodes)
                    {
                        string com;
                        if (!node.Description.StartsWith("MELMEMEX") || ftdi.OpenByLocation(node.LocId) != FTDI.FT_STATUS.FT_OK)
                            continue;
                        if (ftdi.GetCOMPort(out com) == FTDI.FT_STATUS.FT_OK)
                            list.Append(com + ";FTDIBUS - " + node.SerialNumber + " - " + node.LocId + ";" + node.Description + "\r\n");
                        ftdi.Close();
                    }
                }
            }
            File.WriteAllText(args[0], list.ToString());
            return 0;
        }
    }
}
