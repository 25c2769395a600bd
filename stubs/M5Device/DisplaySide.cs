// Stand-in for the M5's display side (a device): answers on UDP port 10023 each 72-byte request
// of usrM5Display with one datagram of reply frames: the 16 video frames of the screen (a frame
// asked "M" that has not changed since it was last sent comes back empty), the keyboard frame
// echoing the key field and the timing frame echoing the request index. The screen is drawn from
// the device's state: the last command received on the command channel and the last key received.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace M5Device
{
    public partial class Device
    {
        public const int DisplayPort = 10023;

        /// <summary>The last key received in a display request (MSB*256+LSB) and how many keys.</summary>
        public int LastKey;
        public int KeysReceived;

        /// <summary>The display requests answered.</summary>
        public int DisplayRequests;

        /// <summary>The screen last sent: true = pixel on (foreground colour).</summary>
        public bool[,] Screen = new bool[256, 128];

        /// <summary>One UDP 10023 socket per process; it answers for the device started last.</summary>
        private static volatile Device _displayDevice;
        private readonly byte[][] _framesSent = new byte[16][];

        partial void StartDisplay(string[] args)
        {
            lock (DisplayLock)
            {
                bool started = _displayDevice != null;
                _displayDevice = this;
                if (!started)
                    new Thread(DisplayLoop) { IsBackground = true, Name = "M5Device.Display" }.Start();
            }
        }

        private static readonly object DisplayLock = new object();

        private static void DisplayLoop()
        {
            UdpClient socket;
            while (true)
            {
                try
                {
                    socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, DisplayPort));
                    break;
                }
                catch (SocketException ex)
                {
                    Console.WriteLine("M5Device display: UDP " + DisplayPort + ": " + ex.Message + ", retrying");
                    Thread.Sleep(500);
                }
            }
            while (true)
            {
                try
                {
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] req = socket.Receive(ref from);
                    if (req.Length < 72)
                        continue;
                    byte[] reply = _displayDevice.DisplayReply(req);
                    socket.Send(reply, reply.Length, from);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("M5Device display: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Colours of band n, as the SFD byte holds them: background index in bits 4-6, foreground
        /// index in bits 0-3. The title (bands 0-1) is yellow on navy, the rest white on black.
        /// </summary>
        public static byte BandColours(int n)
        {
            return n < 2 ? (byte)(1 << 4 | 14) : (byte)(0 << 4 | 15);
        }

        private byte[] DisplayReply(byte[] req)
        {
            lock (Lock)
            {
                DisplayRequests++;
                int key = req[66] * 256 + req[67];
                if (key != 0)
                {
                    LastKey = key;
                    KeysReceived++;
                }
                Screen = DrawScreen();
                var reply = new List<byte>();
                for (int n = 0; n < 16; n++)
                {
                    bool keep = (req[4 * n] & 0x10) != 0;
                    byte flags = (byte)(0x80 | (keep ? 0x10 : 0) | n);
                    byte[] frame = EncodeBand(n);
                    if (keep && _framesSent[n] != null && _framesSent[n].SequenceEqual(frame))
                    {
                        reply.AddRange(new byte[] { flags, 0, 0, 0 });
                        continue;
                    }
                    _framesSent[n] = frame;
                    int dl = frame[0], bl = frame.Length - 1;
                    reply.AddRange(new byte[] { flags, (byte)dl, (byte)(bl >> 8), (byte)bl });
                    reply.AddRange(frame.Skip(1));
                }
                reply.AddRange(new byte[] { (byte)(req[64] | 0x80), 0, req[66], req[67] });
                reply.AddRange(new byte[] { (byte)(req[68] | 0x80), req[69], 0, 0 });
                return reply.ToArray();
            }
        }

        private bool[,] DrawScreen()
        {
            var screen = new bool[256, 128];
            using (var bmp = new Bitmap(256, 128))
            using (var g = Graphics.FromImage(bmp))
            using (var font = new Font(FontFamily.GenericMonospace, 12, GraphicsUnit.Pixel))
            {
                g.Clear(Color.Black);
                g.TextRenderingHint = TextRenderingHint.SingleBitPerPixel;
                g.DrawString("M5 Device", font, Brushes.White, 4, 1);
                g.DrawString("Last command:", font, Brushes.White, 4, 20);
                g.DrawString(LastCommand ?? "", font, Brushes.White, new RectangleF(4, 36, 248, 56));
                g.DrawString("Last key: " + LastKey + "   keys: " + KeysReceived, font, Brushes.White, 4, 100);
                g.DrawRectangle(Pens.White, 0, 16, 255, 111);
                for (int x = 0; x < 256; x++)
                    for (int y = 0; y < 128; y++)
                        screen[x, y] = bmp.GetPixel(x, y).G > 127;
            }
            return screen;
        }

        /// <summary>
        /// Band n (rows 8n..8n+7) as [DL, 8 pixel bytes per literal group..., DL SFD bytes]: pixel
        /// byte = one column, bit k = row 8n+k; a group of 8 columns equal to an earlier literal
        /// group r becomes the SFD reference 0x80|r, repeated up to 4 times in bits 5-6.
        /// </summary>
        private byte[] EncodeBand(int n)
        {
            var literals = new List<byte[]>();
            var pixels = new List<byte>();
            var sfd = new List<byte>();
            for (int group = 0; group < 32; group++)
            {
                var block = new byte[8];
                for (int c = 0; c < 8; c++)
                    for (int k = 0; k < 8; k++)
                        if (Screen[8 * group + c, 8 * n + k])
                            block[c] |= (byte)(1 << k);
                int r = literals.FindIndex(l => l.SequenceEqual(block));
                if (r < 0)
                {
                    literals.Add(block);
                    pixels.AddRange(block);
                    sfd.Add(BandColours(n));
                }
                else if ((sfd[sfd.Count - 1] & 0x9F) == (0x80 | r) && (sfd[sfd.Count - 1] & 0x60) != 0x60)
                    sfd[sfd.Count - 1] += 0x20;
                else
                    sfd.Add((byte)(0x80 | r));
            }
            return new[] { (byte)sfd.Count }.Concat(pixels).Concat(sfd).ToArray();
        }
    }
}
