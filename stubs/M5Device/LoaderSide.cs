// Stand-in for the M5 controller (a device): its serial side, for flashing. Started with
// "--serial <device path>" (one end of a pty pair, e.g. made by socat) it answers on that port:
//  - the M5's resident loader (.m5f/.m5t firmware): packets [lenLo lenHi][c0 c1][data][crcLo crcHi],
//    len = whole packet, CRC-16 (PPP FCS table, start 0xFFFF, no final xor) over all but the CRC.
//    VL/VF give the loader/firmware version text, WS starts a transfer, BR asks for a block
//    (offset, length, u32 LE each), BS brings it, WE 00 ends it, RD resets, BA aborts. The device
//    asks for the 128-byte header first: its bytes 0..3 hold the file length (u32 LE); then it asks
//    for the rest in 2048-byte blocks and stores the image to "<store>.m5f".
//  - the RX21A ROM boot mode (.mot boot loaders): 0x00 until the bit rate is found (answered once
//    with 0x00), 0x55 answered 0xE6, then the inquiry/selection commands, erase (0x40), user boot
//    area selection (0x42), 256-byte blocks (0x50 + address) and the user boot area checksum
//    (0x4A: sum of the bytes written up to the last one that is not 0xFF). The area is stored to
//    "<store>.boot.bin".
// "--store <path prefix>" sets where images go (default "M5Loader" in the current folder). Without
// "--serial" this side does nothing.
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace M5Device
{
    public partial class Device
    {
        private FileStream loaderIn;
        private FileStream loaderOut;
        private byte[] loaderImage;
        private int loaderReceived;
        private string loaderFirmware = "NO VALID FIRMWARE";
        private byte[] bootArea;
        private bool bootSynced;

        /// <summary>Path prefix of the stored images ("--store").</summary>
        public string LoaderStore = "M5Loader";

        partial void StartLoader(string[] args)
        {
            string serial = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--serial")
                    serial = args[i + 1];
                if (args[i] == "--store")
                    LoaderStore = args[i + 1];
            }
            if (serial != null)
                StartSerial(serial);
        }

        /// <summary>Answers the loader and the boot mode on the serial device at this path.</summary>
        public void StartSerial(string serial)
        {
            // Two streams, one each way: a single stream's buffer would mix read bytes into writes.
            loaderIn = new FileStream(serial, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1, false);
            loaderOut = new FileStream(serial, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1, false);
            new Thread(LoaderLoop) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Reads the port one byte at a time. Between exchanges a 0x00 first byte is the boot
        /// mode's bit-rate search, anything else the start of a loader packet.
        /// </summary>
        private void LoaderLoop()
        {
            try
            {
                while (true)
                {
                    int first = ReadByte();
                    if (first == 0)
                        BootSession();
                    else
                        LoaderPacket((byte)first);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Loader side stopped: " + ex.Message);
            }
        }

        private int ReadByte()
        {
            int b = loaderIn.ReadByte();
            if (b < 0)
                throw new EndOfStreamException();
            return b;
        }

        private byte[] ReadBytes(int n)
        {
            var buf = new byte[n];
            for (int i = 0; i < n; i++)
                buf[i] = (byte)ReadByte();
            return buf;
        }

        private void Send(byte[] data)
        {
            loaderOut.Write(data, 0, data.Length);
            loaderOut.Flush();
        }

        // ---------------- resident loader (.m5f) ----------------

        public static ushort Crc16(byte[] data, int count)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < count; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0x8408) : (ushort)(crc >> 1);
            }
            return crc;
        }

        private void SendPacket(string cmd, byte[] data)
        {
            var p = new byte[6 + data.Length];
            p[0] = (byte)p.Length;
            p[1] = (byte)(p.Length >> 8);
            p[2] = (byte)cmd[0];
            p[3] = (byte)cmd[1];
            Array.Copy(data, 0, p, 4, data.Length);
            ushort crc = Crc16(p, p.Length - 2);
            p[p.Length - 2] = (byte)crc;
            p[p.Length - 1] = (byte)(crc >> 8);
            Send(p);
        }

        private void AskBlock(int offset, int length)
        {
            var d = new byte[8];
            BitConverter.GetBytes(offset).CopyTo(d, 0);
            BitConverter.GetBytes(length).CopyTo(d, 4);
            SendPacket("BR", d);
        }

        private void LoaderPacket(byte lenLo)
        {
            int len = lenLo | (ReadByte() << 8);
            if (len < 6)
                return;
            var p = new byte[len];
            p[0] = lenLo;
            p[1] = (byte)(len >> 8);
            ReadBytes(len - 2).CopyTo(p, 2);
            if (Crc16(p, len - 2) != (ushort)(p[len - 2] | (p[len - 1] << 8)))
                return;
            string cmd = Encoding.ASCII.GetString(p, 2, 2);
            var data = new byte[len - 6];
            Array.Copy(p, 4, data, 0, data.Length);
            lock (Lock)
            {
                switch (cmd)
                {
                    case "VL":
                        SendPacket("VL", Encoding.ASCII.GetBytes("M5 LOADER 1.0"));
                        break;
                    case "VF":
                        SendPacket("VF", Encoding.ASCII.GetBytes(loaderFirmware));
                        break;
                    case "WS":
                        loaderImage = null;
                        loaderReceived = 0;
                        AskBlock(0, 128);
                        break;
                    case "BS":
                        BlockReceived(data);
                        break;
                    case "RD":
                        SendPacket("RD", new byte[] { 0x00 });
                        break;
                    case "BA":
                        SendPacket("BA", new byte[0]);
                        break;
                }
            }
        }

        /// <summary>
        /// Stores a block where it was asked for and asks for the next one; the header's length
        /// must lie between 128 bytes and 4,096,000 (else WE 04, file header corrupted).
        /// </summary>
        private void BlockReceived(byte[] data)
        {
            if (loaderImage == null)
            {
                uint total = data.Length >= 4 ? BitConverter.ToUInt32(data, 0) : 0;
                if (data.Length != 128 || total < 128 || total > 4096000)
                {
                    SendPacket("WE", new byte[] { 0x04 });
                    return;
                }
                loaderImage = new byte[total];
            }
            Array.Copy(data, 0, loaderImage, loaderReceived, data.Length);
            loaderReceived += data.Length;
            if (loaderReceived < loaderImage.Length)
            {
                AskBlock(loaderReceived, Math.Min(2048, loaderImage.Length - loaderReceived));
                return;
            }
            File.WriteAllBytes(LoaderStore + ".m5f", loaderImage);
            loaderFirmware = Encoding.ASCII.GetString(loaderImage, 4, 16).TrimEnd('\0', ' ');
            SendPacket("WE", new byte[] { 0x00 });
        }

        // ---------------- RX21A ROM boot mode (.mot) ----------------

        private const uint BootAreaStart = 0xFF7FC000;
        private static readonly byte[] DeviceCode = Encoding.ASCII.GetBytes("R21A");

        private void SendFrame(byte resp, byte[] data)
        {
            var f = new byte[data.Length + 3];
            f[0] = resp;
            f[1] = (byte)data.Length;
            data.CopyTo(f, 2);
            int sum = 0;
            for (int i = 0; i < f.Length - 1; i++)
                sum += f[i];
            f[f.Length - 1] = (byte)(0x100 - (sum & 0xFF));
            Send(f);
        }

        /// <summary>Reads a host frame's size, data and sum; true when all its bytes sum to 0.</summary>
        private bool ReadFrame(byte cmd, out byte[] data)
        {
            int size = ReadByte();
            data = ReadBytes(size);
            int sum = cmd + size + ReadByte();
            foreach (byte b in data)
                sum += b;
            return (sum & 0xFF) == 0;
        }

        private void BootSession()
        {
            bootSynced = false;
            // The bit-rate search sends 0x00 until it sees one 0x00 back; then 0x55.
            Send(new byte[] { 0x00 });
            while (true)
            {
                int b = ReadByte();
                if (!bootSynced)
                {
                    if (b == 0x55)
                    {
                        Send(new byte[] { 0xE6 });
                        bootSynced = true;
                    }
                    continue;
                }
                if (!BootCommand((byte)b))
                    return;
            }
        }

        /// <summary>Answers one boot command; false ends the session (checksum sent, or a byte that is no command).</summary>
        private bool BootCommand(byte cmd)
        {
            byte[] d;
            switch (cmd)
            {
                case 0x20: // supported device: 2 records, LE and BE product codes
                    var sd = new MemoryStream();
                    sd.WriteByte(2);
                    for (int i = 0; i < 2; i++)
                    {
                        sd.WriteByte((byte)(DeviceCode.Length + 5));
                        sd.Write(DeviceCode, 0, DeviceCode.Length);
                        sd.Write(Encoding.ASCII.GetBytes("RX21A"), 0, 5);
                    }
                    SendFrame(0x30, sd.ToArray());
                    return true;
                case 0x10: // device select
                    Send(new byte[] { ReadFrame(cmd, out d) && Encoding.ASCII.GetString(d) == "R21A" ? (byte)0x06 : (byte)0x90, 0x21 });
                    return true;
                case 0x21: // clock modes
                    SendFrame(0x31, new byte[] { 0x00 });
                    return true;
                case 0x11: // clock mode select
                case 0x3F: // new bit rate
                    Send(new byte[] { ReadFrame(cmd, out d) ? (byte)0x06 : (byte)(0x80 | cmd), 0x11 });
                    return true;
                case 0x22: // multiplication ratios: 2 clock types, one ratio each
                    SendFrame(0x32, new byte[] { 2, 1, 4, 1, 2 });
                    return true;
                case 0x23: // operating frequencies (MHz x 100): 2 clock types, min and max
                    SendFrame(0x33, new byte[] { 2, 0x03, 0x20, 0x17, 0x70, 0x03, 0x20, 0x0B, 0xB8 });
                    return true;
                case 0x24: // user boot area
                    SendFrame(0x34, new byte[] { 1, 0xFF, 0x7F, 0xC0, 0x00, 0xFF, 0x7F, 0xFF, 0xFF });
                    return true;
                case 0x4F: // program status
                    SendFrame(0x5F, new byte[] { 0x00, 0x00 });
                    return true;
                case 0x06: // bit rate confirmed
                case 0x42: // user boot area selected
                    Send(new byte[] { 0x06 });
                    return true;
                case 0x40: // to programming/erasure state: the user boot area is erased
                    bootArea = new byte[0x4000];
                    for (int i = 0; i < bootArea.Length; i++)
                        bootArea[i] = 0xFF;
                    Send(new byte[] { 0x26 });
                    return true;
                case 0x50: // a 256-byte block at an address, or the end frame FFFFFFFF
                    byte[] a = ReadBytes(4);
                    uint address = (uint)(a[0] << 24 | a[1] << 16 | a[2] << 8 | a[3]);
                    int sum = cmd + a[0] + a[1] + a[2] + a[3];
                    byte[] block = address == 0xFFFFFFFF ? new byte[0] : ReadBytes(256);
                    foreach (byte b in block)
                        sum += b;
                    sum += ReadByte();
                    bool ok = (sum & 0xFF) == 0 && bootArea != null && (block.Length == 0 || (address >= BootAreaStart && address - BootAreaStart + 256 <= bootArea.Length));
                    if (ok && block.Length > 0)
                        block.CopyTo(bootArea, (int)(address - BootAreaStart));
                    if (ok && block.Length == 0)
                        File.WriteAllBytes(LoaderStore + ".boot.bin", bootArea);
                    Send(ok ? new byte[] { 0x06 } : new byte[] { 0xD0, 0x11 });
                    return true;
                case 0x4A: // user boot area checksum
                    int end = bootArea == null ? 0 : bootArea.Length;
                    while (end > 0 && bootArea[end - 1] == 0xFF)
                        end--;
                    uint total = 0;
                    for (int i = 0; i < end; i++)
                        total += bootArea[i];
                    SendFrame(0x5A, new byte[] { (byte)(total >> 24), (byte)(total >> 16), (byte)(total >> 8), (byte)total });
                    return false;
                default:
                    return false;
            }
        }
    }
}
