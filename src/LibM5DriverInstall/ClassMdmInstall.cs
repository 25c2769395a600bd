using System;
using System.Collections.Generic;
using FTD2XX_NET;

namespace LibM5DriverInstall
{
    /// <summary>
    /// The M5's USB modems: FTDI adapters, read through the D2XX driver.
    /// </summary>
    public class ClassMdmInstall
    {
        /// <summary>A modem's COM port, the name shown for it, and whether it is plugged in.</summary>
        public class classPortPlugged
        {
            public string Name = "";
            public string FriendlyName = "";
            public bool Plugged;
        }

        /// <summary>
        /// The arguments serve the driver installation (downloadDir: where the driver is
        /// downloaded); the modem list needs none of them.
        /// </summary>
        public ClassMdmInstall(object owner, string downloadDir, object progress, object label, object button, object form)
        {
        }

        /// <summary>
        /// The FTDI modems plugged in, one per adapter with a COM port; FriendlyName is the
        /// adapter's description and its port. lastDevice gets the description of the last one
        /// listed; with log each one is written to the driver log too.
        /// </summary>
        public List<classPortPlugged> GetFTDIPlugged(bool log, ref string lastDevice)
        {
            var list = new List<classPortPlugged>();
            try
            {
                var ftdi = new FTDI();
                uint count = 0;
                if (ftdi.GetNumberOfDevices(ref count) != FTDI.FT_STATUS.FT_OK || count == 0)
                    return list;
                var nodes = new FTDI.FT_DEVICE_INFO_NODE[count];
                if (ftdi.GetDeviceList(nodes) != FTDI.FT_STATUS.FT_OK)
                    return list;
                foreach (FTDI.FT_DEVICE_INFO_NODE node in nodes)
                {
                    if (ftdi.OpenByLocation(node.LocId) != FTDI.FT_STATUS.FT_OK)
                        continue;
                    string com;
                    if (ftdi.GetCOMPort(out com) == FTDI.FT_STATUS.FT_OK && !string.IsNullOrEmpty(com))
                    {
                        list.Add(new classPortPlugged { Name = com, FriendlyName = node.Description + " (" + com + ")", Plugged = true });
                        lastDevice = node.Description;
                        if (log)
                            Log.Print("FTDI modem: " + node.Description + " on " + com);
                    }
                    ftdi.Close();
                }
            }
            catch (Exception ex)
            {
                ClassMsgErr.LogErr("ClassMdmInstall", "GetFTDIPlugged", ex, false);
            }
            return list;
        }
    }
}
