// Stand-in for FTDI's D2XX driver wrapper FTD2XX_NET (a device driver that cannot load here), with
// only the members the project calls, written from those calls. The adapters come from the
// setting FTD2XX_ADAPTERS (an environment variable): adapters split by '|', each
// "Description;LocId;ComPort;SerialNumber[;ModemLines]" where ComPort is a device path (a pty) and
// ModemLines the hex byte the card's lines read with no inversion (CTS 0x10, DSR 0x20, RI 0x40,
// DCD 0x80; default 00). Each adapter keeps its 128 EEPROM words and CBUS pins in memory.
using System;
using System.Collections.Generic;
using System.Text;

namespace FTD2XX_NET
{
    public class FTDI
    {
        public enum FT_STATUS
        {
            FT_OK,
            FT_INVALID_HANDLE,
            FT_DEVICE_NOT_FOUND,
            FT_INVALID_PARAMETER
        }

        public enum FT_DEVICE
        {
            FT_DEVICE_X_SERIES
        }

        public class FT_DEVICE_INFO_NODE
        {
            public FT_DEVICE Type;
            public uint LocId;
            public string SerialNumber;
            public string Description;
        }

        /// <summary>One adapter of the setting: its port, EEPROM words and CBUS pins.</summary>
        private class Adapter
        {
            public uint LocId;
            public string ComPort;
            public string SerialNumber;
            public byte ModemLines;
            public ushort[] Eeprom = new ushort[128];
            public byte Pins;
        }

        private static List<Adapter> adapters;
        private static readonly object Lock = new object();
        private Adapter open;

        /// <summary>
        /// Reads the setting once: each adapter's EEPROM gets the string descriptors (manufacturer,
        /// description, serial number from word 0x50 on, pointers in words 7, 8, 9, high byte the
        /// byte length with its header word, low byte the byte address) and CBUS0-3 as GPIO.
        /// </summary>
        private static List<Adapter> Adapters()
        {
            lock (Lock)
            {
                if (adapters != null)
                    return adapters;
                adapters = new List<Adapter>();
                foreach (string item in (Environment.GetEnvironmentVariable("FTD2XX_ADAPTERS") ?? "").Split('|'))
                {
                    string[] f = item.Split(';');
                    if (f.Length < 4)
                        continue;
                    var a = new Adapter { LocId = uint.Parse(f[1].Trim()), ComPort = f[2].Trim(), SerialNumber = f[3].Trim() };
                    if (f.Length > 4)
                        a.ModemLines = Convert.ToByte(f[4].Trim(), 16);
                    string desc = f[0].Trim();
                    ushort at = 0x50;
                    at = PutString(a.Eeprom, 7, at, desc.StartsWith("MELMEMEX") ? "MELMEMEX" : "FTDI");
                    at = PutString(a.Eeprom, 8, at, desc);
                    PutString(a.Eeprom, 9, at, a.SerialNumber);
                    a.Eeprom[13] = 0x0808;
                    a.Eeprom[14] = 0x0808;
                    adapters.Add(a);
                }
                return adapters;
            }
        }

        private static ushort PutString(ushort[] ee, int pointer, ushort at, string s)
        {
            ee[pointer] = (ushort)((((s.Length + 1) * 2) << 8) | ((at << 1) & 0xFF));
            ee[at] = (ushort)(0x300 + (s.Length + 1) * 2);
            for (int i = 0; i < s.Length; i++)
                ee[at + 1 + i] = s[i];
            return (ushort)(at + s.Length + 1);
        }

        /// <summary>The string a descriptor pointer word of the EEPROM points at.</summary>
        private static string GetString(ushort[] ee, int pointer)
        {
            int words = (ee[pointer] >> 9) - 1;
            int at = (ee[pointer] & 0xFF) >> 1;
            var sb = new StringBuilder();
            for (int i = 0; i < words && at + 1 + i < ee.Length; i++)
                sb.Append((char)(ee[at + 1 + i] & 0xFF));
            return sb.ToString();
        }

        public bool IsOpen
        {
            get { return open != null; }
        }

        public FT_STATUS GetNumberOfDevices(ref uint devcount)
        {
            devcount = (uint)Adapters().Count;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS GetDeviceList(FT_DEVICE_INFO_NODE[] devicelist)
        {
            List<Adapter> list = Adapters();
            if (devicelist == null || devicelist.Length < list.Count)
                return FT_STATUS.FT_INVALID_PARAMETER;
            for (int i = 0; i < list.Count; i++)
                devicelist[i] = new FT_DEVICE_INFO_NODE { Type = FT_DEVICE.FT_DEVICE_X_SERIES, LocId = list[i].LocId, SerialNumber = list[i].SerialNumber, Description = GetString(list[i].Eeprom, 8) };
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS OpenByLocation(uint location)
        {
            open = Adapters().Find(a => a.LocId == location);
            return open == null ? FT_STATUS.FT_DEVICE_NOT_FOUND : FT_STATUS.FT_OK;
        }

        public FT_STATUS OpenByDescription(string description)
        {
            open = Adapters().Find(a => GetString(a.Eeprom, 8) == description);
            return open == null ? FT_STATUS.FT_DEVICE_NOT_FOUND : FT_STATUS.FT_OK;
        }

        public FT_STATUS Close()
        {
            open = null;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS GetCOMPort(out string ComPortName)
        {
            ComPortName = open == null ? "" : open.ComPort;
            return open == null ? FT_STATUS.FT_INVALID_HANDLE : FT_STATUS.FT_OK;
        }

        public FT_STATUS GetDescription(out string Description)
        {
            Description = open == null ? "" : GetString(open.Eeprom, 8);
            return open == null ? FT_STATUS.FT_INVALID_HANDLE : FT_STATUS.FT_OK;
        }

        /// <summary>
        /// The card's lines as the chip reports them: each one flipped when its invert bit is set
        /// in EEPROM word 5 (RI 0x8000, DCD 0x4000, DSR 0x2000, CTS 0x0800).
        /// </summary>
        public FT_STATUS GetModemStatus(ref byte ModemStatus)
        {
            if (open == null)
                return FT_STATUS.FT_INVALID_HANDLE;
            ushort dpc = open.Eeprom[5];
            int invert = ((dpc & 0x8000) != 0 ? 0x40 : 0) | ((dpc & 0x4000) != 0 ? 0x80 : 0) | ((dpc & 0x2000) != 0 ? 0x20 : 0) | ((dpc & 0x0800) != 0 ? 0x10 : 0);
            ModemStatus = (byte)(open.ModemLines ^ invert);
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS ReadEEPROMLocation(uint Address, ref ushort EEValue)
        {
            if (open == null)
                return FT_STATUS.FT_INVALID_HANDLE;
            if (Address >= open.Eeprom.Length)
                return FT_STATUS.FT_INVALID_PARAMETER;
            EEValue = open.Eeprom[Address];
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS WriteEEPROMLocation(uint Address, ushort EEValue)
        {
            if (open == null)
                return FT_STATUS.FT_INVALID_HANDLE;
            if (Address >= open.Eeprom.Length)
                return FT_STATUS.FT_INVALID_PARAMETER;
            open.Eeprom[Address] = EEValue;
            return FT_STATUS.FT_OK;
        }

        /// <summary>
        /// In CBUS bit-bang mode (0x20) the low nibble of the mask gives the levels of CBUS0-3;
        /// mode 0 resets them.
        /// </summary>
        public FT_STATUS SetBitMode(byte Mask, byte BitMode)
        {
            if (open == null)
                return FT_STATUS.FT_INVALID_HANDLE;
            open.Pins = BitMode == 0x20 ? (byte)(Mask & 0x0F) : (byte)0;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS GetPinStates(ref byte BitMode)
        {
            if (open == null)
                return FT_STATUS.FT_INVALID_HANDLE;
            BitMode = open.Pins;
            return FT_STATUS.FT_OK;
        }

        /// <summary>The device re-enumerates with its EEPROM as written; the handle is gone.</summary>
        public FT_STATUS CyclePort()
        {
            if (open == null)
                return FT_STATUS.FT_INVALID_HANDLE;
            open = null;
            return FT_STATUS.FT_OK;
        }
    }
}
