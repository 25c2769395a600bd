/*
 * Tests the usrM5Display control in two ways. The first test runs it end to end against the
 * simulated M5Device.Device on the loopback address, with the control hosted in a real form. The
 * other tests call its non-public decoder, SFD expansion and frame check through reflection, on a
 * display whose buffers loadDisp has allocated. Call, Field, Decode and AllFrames wrap that
 * reflection, and ShowsScreen polls the shown bitmap against the device's screen. xUnit builds a
 * new instance for each test, so TestEnv.Init runs before every one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LibM5Display;
using Xunit;

namespace Renrorix.Tests
{
    public class DisplayTests
    {
        public DisplayTests()
        {
            TestEnv.Init();
        }

        /// <summary>
        /// GetMethod by name alone throws AmbiguousMatchException if the name is overloaded, and
        /// Invoke wraps any exception the called method throws in a TargetInvocationException.
        /// </summary>
        private static object Call(usrM5Display d, string name, object[] args)
        {
            return typeof(usrM5Display).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(d, args);
        }

        private static object Field(usrM5Display d, string name)
        {
            return typeof(usrM5Display).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(d);
        }

        /// <summary>A display with its buffers allocated, as its Load does, not shown.</summary>
        private static usrM5Display NewDisplay()
        {
            var d = new usrM5Display();
            Call(d, "loadDisp", new object[] { "test" });
            return d;
        }

        private static usrM5Display.enumErrorPackUDP Decode(usrM5Display d, byte[] rx, List<usrM5Display.classUdp_frame> frames, out int consumed)
        {
            // Reflection writes the by-reference fourth argument back into this array after the
            // call, so args[3] holds the consumed count afterwards; the 0 only fills the slot.
            var args = new object[] { rx, new ClassGestioneTasti.classkey(), frames, 0 };
            var err = (usrM5Display.enumErrorPackUDP)Call(d, "DecodePackUdp", args);
            consumed = (int)args[3];
            return err;
        }

        private static bool AllFrames(usrM5Display d, List<usrM5Display.classUdp_frame> frames, byte packIndex)
        {
            // CheckAllFrame_exitReceive judges the decoded frames against this object; the last
            // test shows that only a timing frame carrying this packIndex completes the reply.
            var check = new usrM5Display.classCheckFrame();
            check.Tx.packIndex = packIndex;
            return (bool)Call(d, "CheckAllFrame_exitReceive", new object[] { 1, frames, check });
        }

        /// <summary>
        /// Waits until the control shows the device's screen: each pixel in the colours of its band.
        /// </summary>
        private static bool ShowsScreen(usrM5Display d, PictureBox pb, M5Device.Device dev, Func<bool> also)
        {
            // Makes up to 100 tries 100 ms apart, about 10 s, before failing; a try is skipped
            // while also is false, so the bitmap is compared only once the device has reached the
            // awaited state.
            for (int t = 0; t < 100; t++)
            {
                Thread.Sleep(100);
                if (!also())
                    continue;
                bool[,] screen;
                // The device's state is read under its own Lock, the same lock the device code
                // takes around its changes.
                lock (dev.Lock)
                    screen = dev.Screen;
                // The PictureBox belongs to the UI thread, so its image is cloned there through
                // Invoke and the copy is compared on this thread.
                var bmp = (Bitmap)pb.Invoke(new Func<object>(() => pb.Image.Clone()));
                // A bitmap in any other pixel format counts as not matching.
                bool same = bmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb;
                for (int y = 0; y < 128 && same; y++)
                {
                    // Each band of 8 rows has one colour byte, whose low nibble indexes the
                    // foreground palette and high nibble the background one; for example, row 20
                    // falls in band 2.
                    byte colours = M5Device.Device.BandColours(y / 8);
                    int fg = d.afObjColorForeground[colours & 15].ToArgb(), bg = d.afObjColorBackground[colours >> 4].ToArgb();
                    for (int x = 0; x < 256 && same; x++)
                        same = bmp.GetPixel(x, y).ToArgb() == (screen[x, y] ? fg : bg);
                }
                if (same)
                    return true;
            }
            return false;
        }

        [Fact]
        public void Display_ShowsTheDeviceScreen_FollowsTheKeySent_StopsOnStopTh()
        {
            var dev = new M5Device.Device { LastCommand = "SETDATE=13/12/2025;VER?" };
            dev.Start(new string[0]);
            Form form = null;
            usrM5Display d = null;
            var shown = new ManualResetEventSlim();
            // WinForms needs an STA thread running its own message loop; the control is built on
            // that thread, and the test waits for Shown before touching it.
            var ui = new Thread(() =>
            {
                form = new Form { Width = 600, Height = 400 };
                d = new usrM5Display { Dock = DockStyle.Fill, EnableDrawDisplay = true };
                form.Controls.Add(d);
                form.Shown += (s, e) => shown.Set();
                Application.Run(form);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            Assert.True(shown.Wait(20000));
            // Passing true makes Find search nested controls too; this picture box is the one
            // ShowsScreen compares with the device's screen.
            var pb = (PictureBox)d.Controls.Find("PictureBoxDisplay1", true)[0];
            try
            {
                d.EseguiSendDiplay = true;
                d.MemorizzaM5IP("127.0.0.1");
                d.StartTh("test");
                // At least two display requests must have reached the device before a matching
                // picture counts.
                Assert.True(ShowsScreen(d, pb, dev, () => dev.DisplayRequests > 1));

                d.setValTasti(0x01, 0x31);
                // The pair 0x01, 0x31 must arrive at the device as the key 0x131, and the screen
                // must still match after it.
                Assert.True(ShowsScreen(d, pb, dev, () => dev.LastKey == 0x131));

                d.StopTh();
                // Once StopTh has returned, the request count must stay the same for a further
                // second.
                int requests = dev.DisplayRequests;
                Thread.Sleep(1000);
                Assert.Equal(requests, dev.DisplayRequests);
            }
            finally
            {
                // StopTh runs again in case an assertion failed before the first call; the form is
                // closed on its own thread so Application.Run returns and the UI thread can be
                // joined.
                d.StopTh();
                form.Invoke(new Action(form.Close));
                ui.Join(5000);
            }
        }

        /// <summary>
        /// The second byte is read as DL and the next two as BL, high byte first: DL 33 is one
        /// above 32, BL 0x0121 = 289 is one above 288, and a zero DL or zero BL each has its own
        /// error.
        /// </summary>
        [Theory]
        [InlineData(new byte[] { 0x00, 0, 0, 0 }, usrM5Display.enumErrorPackUDP.FirstByteUDPIsZero)]
        [InlineData(new byte[] { 0x05, 0, 0, 0 }, usrM5Display.enumErrorPackUDP.AckIsZero)]
        [InlineData(new byte[] { 0x81, 0, 0, 0, 0x42, 0, 0, 0 }, usrM5Display.enumErrorPackUDP.AckIsZero)]
        [InlineData(new byte[] { 0x80, 33, 0, 0 }, usrM5Display.enumErrorPackUDP.DL_GreaterThan32)]
        [InlineData(new byte[] { 0x80, 32, 0x01, 0x21 }, usrM5Display.enumErrorPackUDP.BL_Error_GrateterThan288)]
        [InlineData(new byte[] { 0x80, 0, 0, 8 }, usrM5Display.enumErrorPackUDP.BL_Error_DLIsZero)]
        [InlineData(new byte[] { 0x80, 1, 0, 0 }, usrM5Display.enumErrorPackUDP.BL_Error_BLIsZero)]
        public void Decoder_RejectsBadAckAndWrongLengths(byte[] rx, usrM5Display.enumErrorPackUDP expected)
        {
            // A fresh display is used for each row, and the consumed count is not checked.
            Assert.Equal(expected, Decode(NewDisplay(), rx, new List<usrM5Display.classUdp_frame>(), out int consumed));
        }

        [Fact]
        public void Decoder_ChainOfFrames_TimingFrameSetsTheConverterTimeout()
        {
            var d = NewDisplay();
            var frames = new List<usrM5Display.classUdp_frame>();
            // Four 4-byte frames come back to back (video, keyboard, timing, video), so consumed
            // must be the whole 16 bytes.
            byte[] rx = { 0x93, 0, 0, 0, 0xC0, 0, 0x01, 0x31, 0xA0, 7, 0, 0, 0x80, 0, 0, 0 };
            Assert.Equal(usrM5Display.enumErrorPackUDP.NoError, Decode(d, rx, frames, out int consumed));
            Assert.Equal(16, consumed);
            Assert.Equal(new[] { usrM5Display.classUdp_frame.enumTipoFrame.FrameVideo, usrM5Display.classUdp_frame.enumTipoFrame.Keyboard, usrM5Display.classUdp_frame.enumTipoFrame.Timing, usrM5Display.classUdp_frame.enumTipoFrame.FrameVideo },
                frames.ConvertAll(f => f.tipo).ToArray());
            // The low nibble of 0x93 gives frame number 3.
            Assert.Equal(3, frames[0].frame_num);
            Assert.Equal(usrM5Display.enumTypeFrame.M, frames[0].req_type);
            Assert.Equal(usrM5Display.enumTypeFrame.R, frames[3].req_type);
            // The timing frame's second byte, 7, becomes its d_len.
            Assert.Equal(7, frames[2].d_len);
            // a timing frame with no time asks for the default of the connection (USB: 100 ms)
            Assert.Equal(100, Field(d, "_UdpRequestTimeoutFromConv"));
            // The same list is reused, so this frame is appended; its last two bytes, 0x0B 0xB8
            // read high byte first, give 3000.
            Decode(d, new byte[] { 0xA0, 8, 0x0B, 0xB8 }, frames, out consumed);
            Assert.Equal(3000, Field(d, "_UdpRequestTimeoutFromConv"));
        }

        [Fact]
        public void Decoder_SfdExpansion_IntegrityAndCount()
        {
            var d = NewDisplay();
            string err = "";
            // one literal block, then 31 references to it: 7 x 4 and 1 x 3
            var ok = new List<byte> { 0x85, 9, 0, 17, 1, 2, 4, 8, 16, 32, 64, 128, 0x1F };
            // The header gives DL 9 and BL 17: the 9 SFD bytes are 0x1F, seven 0xE0 and one 0xC0,
            // and BL minus DL leaves the 8 literal pixel bytes.
            for (int i = 0; i < 7; i++)
                ok.Add(0xE0);
            ok.Add(0xC0);
            Assert.Equal(usrM5Display.enumErrorPackUDP.NoError, Decode(d, ok.ToArray(), new List<usrM5Display.classUdp_frame>(), out int consumed));
            // The expansion works on what the last Decode stored in the display.
            Assert.True(d.fBolDecompressioneSFD(ref err));
            var fvid = (byte[,])Field(d, "afByteFvid");
            var sfd = (byte[,])Field(d, "afByteSFD");
            // The 8-byte literal, repeated up to 32 groups, fills all 256 columns, so column c
            // holds 1 << (c % 8).
            for (int c = 0; c < 256; c++)
                Assert.Equal(1 << (c % 8), fvid[5, c]);
            Assert.Equal(0x1F, sfd[5, 0]);
            Assert.Equal(0x80, sfd[5, 31]);

            // 9 pixel bytes for 1 SFD byte: BL - DL is not a multiple of 8
            Decode(d, new byte[] { 0x85, 1, 0, 10, 1, 2, 3, 4, 5, 6, 7, 8, 9, 0x0F }, new List<usrM5Display.classUdp_frame>(), out consumed);
            Assert.False(d.fBolDecompressioneSFD(ref err));
            Assert.Equal("SFD Integrity error", err);

            // 1 literal and 8 x 4 references expand to 33 groups, one more than the band has
            ok[8 + 4 + 1 + 7] = 0xE0;
            // Index 20 held the final 0xC0, which now reads 0xE0; the rest of the list is
            // unchanged.
            Decode(d, ok.ToArray(), new List<usrM5Display.classUdp_frame>(), out consumed);
            Assert.False(d.fBolDecompressioneSFD(ref err));
        }

        [Fact]
        public void Decoder_ReplyIsCompleteOnlyWithAll16VideoFramesTheKeyAndTheTimingOfThisRequest()
        {
            var d = NewDisplay();
            // One display serves all four checks; each builds videoFrames video frames numbered
            // from 0, an optional keyboard frame and a timing frame carrying timingIndex, then
            // asks whether the reply for packIndex 7 is complete.
            Func<int, bool, int, bool> check = (videoFrames, kbd, timingIndex) =>
            {
                var rx = new List<byte>();
                for (int n = 0; n < videoFrames; n++)
                    rx.AddRange(new byte[] { (byte)(0x90 | n), 0, 0, 0 });
                if (kbd)
                    rx.AddRange(new byte[] { 0xC0, 0, 0, 0 });
                rx.AddRange(new byte[] { 0xA0, (byte)timingIndex, 0, 0 });
                var frames = new List<usrM5Display.classUdp_frame>();
                Decode(d, rx.ToArray(), frames, out int consumed);
                return AllFrames(d, frames, 7);
            };
            // Only the first case is complete: one video frame short, no keyboard frame, or a
            // timing index of 6 each leaves the reply incomplete.
            Assert.True(check(16, true, 7));
            Assert.False(check(15, true, 7));
            Assert.False(check(16, false, 7));
            Assert.False(check(16, true, 6));
        }
    }
}
