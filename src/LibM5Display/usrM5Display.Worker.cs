/*
 * Runs the M5 display exchange on a background thread. StartTh stops any earlier worker, clears
 * the exit flag and starts thSendReceive. Each cycle, while sending is enabled, the worker takes
 * one key from GestioneTasti, builds and sends the request, lets sReceiveMessagesFunc collect the
 * replies, then sleeps out the rest of the cycle time. StopTh sets the exit flag, waits up to a
 * second and closes the socket. loadDisp creates GestioneTasti and reads the timeout and cycle
 * settings the worker uses, so it must run before StartTh. Errors from every method go through
 * MsgErr into the log and Errbuff.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using LibClassSafe;
using Microsoft.VisualBasic;

namespace LibM5Display
{
    /// <summary>
    /// The worker: every cycle it sends the M5 the 72-byte request (16 frame commands, the key
    /// field, the timing field) on UDP port 10023 and receives the reply frames with
    /// sReceiveMessagesFunc, which decodes and paints them.
    /// </summary>
    public partial class usrM5Display
    {
        /// <summary>
        /// The last worker started; StopTh joins it through this field.
        /// </summary>
        private Thread _thSend;

        public void MemorizzaM5IP(string ip)
        {
            // Only read when a worker calls Initialize, so a new address takes effect at the next
            // StartTh.
            _M5AddressIP = ip;
            log.Print("MemorizzaM5IP: " + ip);
        }

        public void StartTh(string desc)
        {
            try
            {
                StopTh();
                // StopTh has just set the flag to true, so it must be cleared here or the new loop
                // would end at once.
                _exitSendTh = false;
                _thSend = new Thread(thSendReceive) { IsBackground = true, Name = "usrM5Display.thSendReceive" };
                _thSend.Start(desc);
            }
            catch (Exception ex)
            {
                MsgErr(ex);
            }
        }

        /// <summary>
        /// Ends the worker and closes its socket.
        /// </summary>
        public void StopTh()
        {
            try
            {
                _exitSendTh = true;
                Thread th = _thSend;
                // A thread cannot wait for itself to end, so StopTh called from the worker only
                // sets the flag.
                if (th != null && th != Thread.CurrentThread)
                    th.Join(1000);
                if (Udp != null)
                    Udp.ShutdownAndClose();
            }
            catch (Exception ex)
            {
                MsgErr(ex);
            }
        }

        private void thSendReceive(object desc)
        {
            _IsSendThRunning = true;
            var swCiclo = new Stopwatch();
            var swTimeoutUdpRx = new Stopwatch();
            var listUdp_frames = new List<classUdp_frame>();
            // packIndex is a byte and wraps from 255 to 0. It goes into byte 69 and into the check
            // frame given to the receiver.
            byte packIndex = 0;
            int indexReqTx = 0;
            string err = "";
            classUdpClient udp = new classUdpClient();
            try
            {
                PrintStatus("Udp thread running (" + desc + ")");
                Udp = udp;
                if (!udp.Initialize(_M5AddressIP, ref err))
                {
                    PrintStatus("Udp error: " + err);
                    return;
                }
                ControlText(udp.ConnInfo(), lblUdpSocket);
                firstTimeTx = true;
                swTimeoutUdpRx.Start();
                while (!_exitSendTh)
                {
                    // While sending is off, the loop polls every 400 ms, so a stop request is
                    // still seen within that time.
                    if (!EseguiSendDiplay)
                    {
                        Thread.Sleep(400);
                        continue;
                    }
                    swCiclo.Reset();
                    swCiclo.Start();
                    ClassGestioneTasti.classkey key = GestioneTasti.Preleva();
                    bool tasto = key.vfByteKeyMSB != 0 || key.vfByteKeyLSB != 0;
                    // The first cycle after a start always asks for a refresh; later cycles ask
                    // only if SendRefreshRequestAlways is set, or if a key is sent and
                    // SendRefreshRequestwhenkeyPressed is set. CreaCmdFrame receives the negation.
                    bool refresh = firstTimeTx || SendRefreshRequestAlways || (tasto && SendRefreshRequestwhenkeyPressed);
                    firstTimeTx = false;
                    packIndex++;
                    indexReqTx++;
                    int timeoutRx_ms = TimeoutRxUdpFrames_ms;

                    // Frame n's four command bytes sit at offset 4n, so frame 3 fills bytes 12 to
                    // 15. Byte 65 stays zero. The key and the timeout are written high byte first:
                    // 1500 ms gives 0x05 then 0xDC.
                    byte[] req = new byte[72];
                    for (byte n = 0; n < 16; n++)
                        Array.Copy(CreaCmdFrame(n, !refresh), 0, req, 4 * n, 4);
                    req[64] = 0x40;
                    req[66] = key.vfByteKeyMSB;
                    req[67] = key.vfByteKeyLSB;
                    req[68] = 0x20;
                    req[69] = packIndex;
                    req[70] = (byte)(timeoutRx_ms >> 8);
                    req[71] = (byte)timeoutRx_ms;
                    var checkFrame = new classCheckFrame();
                    checkFrame.Tx.packIndex = packIndex;

                    PrintDisplayReq(req);
                    ControlText("Pc timeout request: " + timeoutRx_ms + " ms", lblPcTimeoutRequest);
                    udp.Send(req);
                    if (tasto)
                        ControlText("Inviato tasto " + (key.vfByteKeyMSB * 256 + key.vfByteKeyLSB), lblTastoInviato);

                    string dtms = "";
                    // listUdp_frames and swTimeoutUdpRx persist across cycles, and swTimeoutUdpRx
                    // is never restarted here. dtms comes back holding the completion time text.
                    sReceiveMessagesFunc(indexReqTx, key, ref listUdp_frames, timeoutRx_ms, ref checkFrame, ref dtms, swTimeoutUdpRx);
                    ControlText("Complete rx: " + dtms, lblTimeCompleteRx);
                    ControlText("Cmd processing time: " + Strings.Format(swCiclo.Elapsed.TotalMilliseconds, "0") + " ms", lblCmdProcessingTime);

                    // swCiclo started before the request was built, so send and receive time count
                    // toward the cycle. With a 100 ms cycle and 30 ms of processing, the loop
                    // sleeps about 70 ms in steps of at least 1 ms and checks the exit flag after
                    // each step.
                    int ciclo_ms = _ForceTxMaxSpeed ? 0 : (_ISdtCicloTxCustom ? _DtCicloTx_ms : _UdpRequestTimeoutFromConv);
                    while (!_exitSendTh && swCiclo.Elapsed.TotalMilliseconds < ciclo_ms)
                        Thread.Sleep(Math.Max(1, _timerPrecisionTxms));
                    ControlText("Time between cmds tx: " + Strings.Format(swCiclo.Elapsed.TotalMilliseconds, "0") + " ms", lblTimeTraCmdsTx);
                }
            }
            catch (Exception ex)
            {
                MsgErr(ex);
            }
            finally
            {
                // Also runs after the early return on a failed Initialize, so _IsSendThRunning is
                // cleared on every way out.
                udp.ShutdownAndClose();
                _IsSendThRunning = false;
                PrintStatus("Udp thread stopped");
            }
        }

        /// <summary>
        /// Allocates the buffers, tables and palettes the decoder and the painter use, and reads the
        /// options from their controls.
        /// </summary>
        private void loadDisp(string desc)
        {
            try
            {
                // Sixteen rows, one per frame, each 4 + 288 bytes long.
                afByteDisplayBuffer = new byte[16, 4 + 288];
                afByteSFD = new byte[16, 32];
                afByteFvid = new byte[16, 256];
                afObjColorForeground = new Color[]
                {
                    Color.Black, Color.Navy, Color.Green, Color.Teal, Color.Maroon, Color.Purple, Color.Olive, Color.Silver,
                    Color.Gray, Color.Blue, Color.Lime, Color.Aqua, Color.Red, Color.Fuchsia, Color.Yellow, Color.White
                };
                // Only the first eight foreground colours are available as backgrounds.
                afObjColorBackground = new Color[]
                {
                    Color.Black, Color.Navy, Color.Green, Color.Teal, Color.Maroon, Color.Purple, Color.Olive, Color.Silver
                };
                listFVIDRxBuff = new List<classdatabuffrx>();
                UdpReceiveBufferList = new List<byte>();
                _swUdp = Stopwatch.StartNew();
                logbuffer = new ClassLogBuffer();
                GestioneTasti = new ClassGestioneTasti();
                _connType = new LibConnectionType.ClassConnection();
                _buffFVIDrx = (int)nudNumPackLogBuff.Value;
                _DtCicloTx_ms = (int)nudTimeTraTx.Value;
                _ISdtCicloTxCustom = rbISdtCicloTxCustom.Checked;
                TimeoutRxUdpFrames_ms = (int)nudTimeoutRx18FramesUdp.Value;
                log.Print("loadDisp: " + desc);
            }
            catch (Exception ex)
            {
                MsgErr(ex);
            }
        }

        private void ControlText(string s, Control c)
        {
            classSafe.ControlText(s, c);
        }

        private void MsgErr(Exception ex)
        {
            try
            {
                var st = new StackTrace();
                // Frame 1 is MsgErr's caller, so the name logged is the method whose catch block
                // reported the error.
                string str = st.GetFrame(1).GetMethod().Name;
                DateTime data0 = DateAndTime.Now;
                string dt = Strings.Format(data0, "dd-MM-yyyy") + " " + Strings.Format(data0, "HH:mm:ss.fff");
                string msgFull = "function: " + str + ": class: " + GetType().Name + "\r\n" + "\r\n" + "error:" + ex.Message + "\r\n" + "\r\n" + ex.StackTrace;
                log.Print("MsgErr: class: " + GetType().Name + ", function: " + str + " : " + ex.Message + ". " + ex.StackTrace);
                Errbuff.Add(msgFull + "\r\n" + dt);
            }
            catch (Exception)
            {
                // Reached only if logging itself fails. The original exception is then shown in a
                // topmost box that waits for OK.
                TopMostMessageBox.Show(ex.Message + "\r\n" + ex.StackTrace, "MsgErr", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
    }
}
