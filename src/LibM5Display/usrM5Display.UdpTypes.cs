using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using System.Net;
using System.Threading;
using System.Windows.Input;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Management;

namespace LibM5Display
{
    public partial class usrM5Display : UserControl
    {

        public partial class classUdpClient : IDisposable
        {

            /// <summary>
            /// Collects datagrams into buffRxList until at least nbytesDisponibili bytes have
            /// arrived or the caller's stopwatch passes timeoutRx_ms. Returns the byte count added,
            /// or 0 on an empty result or any exception.
            /// </summary>
            public int Receive(ref List<Byte> buffRxList, int nbytesDisponibili, int n,
                ref bool ReceivedAllBytes, ref Stopwatch _swTot, int timeoutRx_ms)
            {
                try
                {
                    Byte[] buffRxAux = new byte[0];

                    // The first Receive blocks until a datagram arrives. If that one datagram
                    // already holds the expected count, the loop is skipped.
                    buffRxAux = UdpSocket.Receive(ref UdpRemoteEndPoint);

                    if (buffRxAux.Length >= nbytesDisponibili)
                        ReceivedAllBytes = true;
                    else
                    {

                        while (true)
                        {
                            Byte[] buffRx = new byte[0];

                            // The old length is saved before growing, because it is the offset
                            // where the new datagram is copied.
                            int lenghtBuff = buffRxAux.Length;

                            buffRx = UdpSocket.Receive(ref UdpRemoteEndPoint);

                            if (buffRx != null && buffRx.Length > 0)
                            {
                                //aggrego il resto del buffer alla prima parte
                                buffRxAux = (Byte[])Utils.CopyArray(buffRxAux, new byte[buffRxAux.Length + buffRx.Length - 1 + 1]);
                                Array.Copy(buffRx, 0, buffRxAux, lenghtBuff, buffRx.Length);
                            }

                            if (buffRxAux.Length >= nbytesDisponibili)
                            {
                                ReceivedAllBytes = true;
                                break;
                            }


                            //verifico che sono nel tempo max di ricezione
                            TimeSpan ts = _swTot.Elapsed;

                            if (ts.TotalMilliseconds >= timeoutRx_ms)
                            {
                                break;
                            }


                            Thread.Sleep(CF.CF.cfIntWaitContextSwitch);



                        }

                    }

                    // Bytes are moved into buffRxList only here. An exception during the loop
                    // loses everything gathered so far, and the list is left unchanged.
                    if (buffRxAux != null && buffRxAux.Length > 0)
                    {
                        int maxiBuffRxAux = buffRxAux.Length - 1;

                        for (int i = 0; i <= maxiBuffRxAux; i++)
                        {
                            buffRxList.Add(buffRxAux[i]);
                        }

                        return buffRxAux.Length;
                    }
                    else
                    {
                        return 0;
                    }
                }
                catch (Exception eee)
                {

                    MsgErr(eee);

                }



                return 0;


            }



            /// <summary>
            /// True when the socket reference is null, for example after DisposeSocket. Right after
            /// construction it is false.
            /// </summary>
            public bool IsNothing()
            {
                bool ret = default;
                try
                {

                    if (UdpSocket == null)
                        ret = true;
                    else
                        ret = false;


                }
                catch (Exception eee)
                {

                    MsgErr(eee);

                }

                return ret;
            }


            /// <summary>
            /// Returns 0 both when there is no socket and when reading Available throws, so 0 does
            /// not prove the socket exists.
            /// </summary>
            public int Available()
            {

                try
                {
                    if (UdpSocket == null)
                        return 0;
                    else
                        return UdpSocket.Available;
                }
                catch (SocketException exSok)
                {

                    MsgErr(exSok);

                }
                catch (Exception eee)
                {

                    MsgErr(eee);

                }


                return 0;


            }

            public bool SetSendBufferSize(int Length)
            {
                bool ret = default;
                try
                {

                    if (UdpSocket != null)
                        ret = true;
                    else
                        ret = false;


                }
                catch (Exception eee)
                {

                    MsgErr(eee);

                }

                return ret;
            }

            /// <summary>
            /// Returns an empty string unless both endpoints are set, and also on any exception.
            /// The buffer size is in KB with no decimals, e.g. 65536 bytes -&gt; "64".
            /// </summary>
            public string ConnInfo()
            {

                try
                {
                    if (UdpRemoteEndPoint != null && UdpLocalEndPoint != null)
                    {
                        return "UDP Remote Address: " + UdpRemoteEndPoint.Address.ToString() + "\r\nUDP Remote port: " + UdpRemoteEndPoint.Port.ToString() + "\r\n" + "\r\nUDP Local Address: " + UdpLocalEndPoint.Address.ToString() + "\r\nUDP Local port:    " + UdpLocalEndPoint.Port.ToString() + "\r\nReceiveBuffer: " + Strings.Format(UdpSocket.Client.ReceiveBufferSize / 1024d, "0") + " kb\r\n";
                    }
                    else
                    {
                        return "";
                    }
                }
                catch (Exception eee)
                {

                    return "";

                }



            }


            /// <summary>
            /// This only drops the reference and does not close the socket. Call ShutdownAndClose
            /// first if the socket must be released.
            /// </summary>
            public void DisposeSocket()
            {
                try
                {
                    UdpSocket = null;
                }
                catch (Exception eee)
                {

                    MsgErr(eee);

                }


            }


            /// <summary>
            /// Returns true even when there is no socket. It returns false only if Close throws.
            /// </summary>
            public bool ShutdownAndClose()
            {
                bool ret = default;
                try
                {
                    if (UdpSocket != null)
                        UdpSocket.Close();

                    ret = true;

                }
                catch (Exception eee)
                {

                    MsgErr(eee);

                }

                return ret;
            }

            /// <summary>
            /// A socket is created at construction, so IsNothing is false until DisposeSocket runs.
            /// </summary>
            public classUdpClient() : base()
            {
                {
                    UdpSocket = new System.Net.Sockets.UdpClient();
                }
            }

            #region  IDisposable Support 

            /// <summary>
            /// disposedValue is set whatever the value of disposing, so a later Dispose(true) will
            /// not close the socket again.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (disposedValue == false)
                {
                    if (disposing)
                    {
                        if (UdpSocket != null)
                            UdpSocket.Close();
                    }
                }

                disposedValue = true;
            }

            public void Dispose()
            {
                // Do not change this code.  Put cleanup code in Dispose(ByVal disposing As Boolean) above.
                Dispose(true);
              
            }

            #endregion
        }

        /// <summary>
        /// Wraps a raw datagram Socket connected to one remote M5 address. Most members swallow
        /// exceptions and return 0, false or an empty string.
        /// </summary>
        public class classUdpSocket
        {


            private System.Net.IPEndPoint UdpRemoteEndPoint;
            private System.Net.IPEndPoint UdpLocalEndPoint;
            private System.Net.Sockets.Socket UdpSocket;

            /// <summary>
            /// Returns false with the exception text in errStr when the address fails to parse or
            /// any socket setup step throws.
            /// </summary>
            public bool Initialize(string M5AddressIP, LibConnectionType.ClassConnection connType, ref string errStr)
            {
                bool ret = true;
                try
                {

                    errStr = "";


                    UdpRemoteEndPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(M5AddressIP), UDP_PORT);


                    // The socket is created only once. Later calls reuse it and connect it to the
                    // newly given endpoint.
                    if (UdpSocket == null)
                    {
                        UdpSocket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Dgram, System.Net.Sockets.ProtocolType.Udp);
                        // ReuseAddress has to be set before the socket is bound, and Connect below
                        // binds it implicitly.
                        UdpSocket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReuseAddress, true);  //do not hold the ports
                    }


                    UdpSocket.DontFragment = false;
                    UdpSocket.EnableBroadcast = false;
                    UdpSocket.SendBufferSize = 72;
                    // Buffer sizes are applied on every call, so a reused socket gets the current
                    // values again.
                    UdpSocket.ReceiveBufferSize = CF.CF.cfIntUdpMaxReceiveBufferSize;


                    // On UDP, Connect sends nothing. It sets the default peer for Send, limits
                    // received datagrams to that peer, and binds a local port.
                    UdpSocket.Connect(UdpRemoteEndPoint);



                    // LocalEndPoint is only known after Connect has bound the socket, so it is
                    // read here and not earlier.
                    UdpLocalEndPoint = (IPEndPoint)UdpSocket.LocalEndPoint;



                    ret = true;

                }
                catch (Exception exx)
                {
                    errStr = exx.Message;
                    ret = false;
                }

                return ret;
            }


            /// <summary>
            /// Any exception returns 0, so a failure looks the same as zero bytes sent.
            /// </summary>
            public int Send(Byte[] buffTx)
            {

                try
                {

                    return UdpSocket.Send(buffTx);

                }
                catch (Exception eee)
                {
                    return 0;
                }


            }


            /// <summary>
            /// Returns the bytes read into buffRx, or 0 on any exception, including a null buffer
            /// or a closed socket.
            /// </summary>
            public int Receive(ref byte[] buffRx)
            {
                int ret = default;
                try
                {

                    ret = UdpSocket.Receive(buffRx, 0, buffRx.Length, SocketFlags.Partial);


                }
                catch (Exception eee)
                {



                }

                return ret;
            }



            /// <summary>
            /// True when the socket reference is null. Exceptions are swallowed and leave the
            /// result false.
            /// </summary>
            public bool IsNothing()
            {
                bool ret = default;
                try
                {

                    if (UdpSocket == null)
                        ret = true;
                    else
                        ret = false;

                }
                catch (Exception eee)
                {

                }


                return ret;
            }


            /// <summary>
            /// Returns 0 both for a missing socket and for a failed read.
            /// </summary>
            public int Available()
            {
                int ret = default;
                try
                {

                    if (UdpSocket == null)
                        ret = 0;
                    else
                        ret = UdpSocket.Available;




                }
                catch (Exception eee)
                {

                }


                return ret;
            }

            public bool SetSendBufferSize(int Length)
            {
                bool ret = default;
                try
                {

                    if (UdpSocket != null)
                        ret = true;
                    else
                        ret = false;

                }
                catch (Exception eee)
                {

                }


                return ret;
            }

            /// <summary>
            /// Same format as classUdpClient.ConnInfo but without the receive buffer line. It is
            /// empty until Initialize has set both endpoints.
            /// </summary>
            public string ConnInfo()
            {

                try
                {
                    if (UdpRemoteEndPoint != null && UdpLocalEndPoint != null)
                    {
                        return "UDP Remote Address: " + UdpRemoteEndPoint.Address.ToString() + "\r\nUDP Remote port: " + UdpRemoteEndPoint.Port.ToString() + "\r\n" + "\r\nUDP Local Address: " + UdpLocalEndPoint.Address.ToString() + "\r\nUDP Local port:    " + UdpLocalEndPoint.Port.ToString();
                    }
                    else
                    {
                        return "";
                    }
                }
                catch (Exception eee)
                {

                    return "";

                }



            }


            /// <summary>
            /// This only drops the reference and does not close the socket. ShutdownAndClose is
            /// what releases it.
            /// </summary>
            public void DisposeSocket()
            {
                try
                {
                    UdpSocket = null;
                }
                catch (Exception eee)
                {

                }


            }


            /// <summary>
            /// Shutdown comes before Close so both directions are ended first. On error it shows a
            /// non-blocking top-most message and returns false.
            /// </summary>
            public bool ShutdownAndClose()
            {
                bool ret = default;
                try
                {
                    if (UdpSocket != null)
                    {
                        UdpSocket.Shutdown(System.Net.Sockets.SocketShutdown.Both);
                        UdpSocket.Close();
                    }

                    ret = true;


                }
                catch (Exception eee)
                {

                    TopMostMessageBox.ShowNoBlock(eee.Message, "UDP.ShutdownAndClose", MessageBoxButtons.OK, MessageBoxIcon.Error);

                }

                return ret;
            }
        }




        public class classTasti
        {
            public byte vfByteKeyMSB;
            public byte vfByteKeyLSB;
        }

        /// <summary>
        /// The static Stampa hook receives every message with the "usrM5Display: " prefix. When the
        /// hook is null, Print does nothing, and exceptions from the hook are swallowed.
        /// </summary>
        public class log
        {


            public delegate void StampaDel(string s);
            public static StampaDel Stampa;

            public static void Print(string s)
            {
                try
                {
                    if (Stampa != null)
                        Stampa("usrM5Display: " + s);
                }
                catch (Exception eee)
                {

                }

            }
        }

        private delegate void sPrintDisplayDelegato(object o);

        /// <summary>
        /// A snapshot of received frames together with the Tx indices they belong to.
        /// </summary>
        public class classdatabuffrx
        {
            public List<classUdp_frame> listUdp_frames;
            public string elapsedMs;
            public int indexReqTx;
            public int indexTx;


            public classdatabuffrx()
            {
                listUdp_frames = new List<classUdp_frame>();
                elapsedMs = "";
                indexReqTx = 0;
                indexTx = 0;

            }



            /// <summary>
            /// Clones are appended to the existing list, which is not cleared, so repeated calls
            /// accumulate frames. The parameters shadow the fields, which is why this. is required.
            /// </summary>
            public void AddCopia(List<classUdp_frame> listUdp_frames, int indexTx, int indexReqTx)
            {
                try
                {
                    // copia hard: effettua la deep copy degli oggetti anche con copia
                    this.indexReqTx = indexReqTx;
                    this.indexTx = indexTx;

                    // A null list throws here after the indices are already stored. The exception
                    // is swallowed, so the indices change while no frames are added.
                    int maxi = listUdp_frames.Count - 1;

                    for (int i = 0; i <= maxi; i++)
                    {
                        this.listUdp_frames.Add(listUdp_frames[i].Clone());
                    }
                }
                catch (Exception eee)
                {


                }




            }

        }



        public class classUdp_frame
        {
            public bool ack;
            public bool kbd_data;
            public bool interfaceTimingRequest;

            public enumTypeFrame req_type;

            public byte frame_num;

            public byte d_len;
            public int blk_len;
            public int index;

            public enum enumTipoFrame : int
            {
                FrameVideo = 0,
                Keyboard = 1,
                Timing = 2,
                Unknown = 3
            }
            public enumTipoFrame tipo;

            /// <summary>
            /// Decodes the header flag byte, laid out as in the comment below. d_len, blk_len and
            /// index are stored unchanged.
            /// </summary>
            public classUdp_frame(byte flasgs, byte d_len, int blk_len, int index)
            {
                ack = false;
                kbd_data = false;
                interfaceTimingRequest = false;

                req_type = enumTypeFrame.M;

                frame_num = 0;

                // The defaults are set before the try, so a frame whose decoding throws stays
                // Unknown with zero lengths.
                this.d_len = 0;
                this.blk_len = 0;

                tipo = enumTipoFrame.Unknown;



                try
                {
                    // 7.ACK:  sono il destinatario di un frame di risposta ad un hf (intervallo di request)
                    // 6.KBD_DATA: VEDI; se è attivo vuol dire che il frame e' di keyboardTxRx(4)
                    // 5.SERVER_REQUEST_NTP: VEDI; se è attivo vuol dire che il frame e' di questo tipo
                    // 4.REQ_TYPE. ?REQ={M|R}
                    // 3-0.SEQUENCE NUMBER. ?FRAME={0-15}


                    ack = (flasgs & 128) > 0;
                    kbd_data = (flasgs & 64) > 0;
                    interfaceTimingRequest = (flasgs & 32) > 0;

                    //determino il tipo di frame

                    if (kbd_data == false & interfaceTimingRequest == false)
                        tipo = enumTipoFrame.FrameVideo;
                    else if (kbd_data == false & interfaceTimingRequest == true)
                        tipo = enumTipoFrame.Timing;
                    else if (kbd_data == true & interfaceTimingRequest == false)
                        tipo = enumTipoFrame.Keyboard;
                    else
                        tipo = enumTipoFrame.Unknown;




                    if ((flasgs & CF.CF.cfIntWaitContextSwitch) > 0)
                        req_type = enumTypeFrame.M;
                    else
                        req_type = enumTypeFrame.R;

                    frame_num = (byte)(flasgs & CF.CF.cfByte0x0F);

                    this.d_len = d_len;
                    this.blk_len = blk_len;
                    this.index = index;

                }
                catch (Exception eee)
                {


                }



            }

            /// <summary>
            /// Only Clone uses this constructor. It leaves index at 0 until Clone copies it.
            /// </summary>
            private classUdp_frame()
            {
                ack = false;
                kbd_data = false;
                interfaceTimingRequest = false;

                req_type = enumTypeFrame.M;

                frame_num = 0;

                d_len = 0;
                blk_len = 0;

                tipo = enumTipoFrame.Unknown;
            }



            /// <summary>
            /// Every field is a value type, so the copy shares nothing with the source.
            /// </summary>
            public classUdp_frame Clone()
            {
                classUdp_frame x = new classUdp_frame();

                x.ack = ack;
                x.kbd_data = kbd_data;
                x.interfaceTimingRequest = interfaceTimingRequest;

                x.req_type = req_type;

                x.frame_num = frame_num;

                x.d_len = d_len;
                x.blk_len = blk_len;
                x.index = index;
                x.tipo = tipo;


                return x;

            }


        }

        public enum enumTypeFrame  // (1 bit flags -> 2^1 = 2)
        {
            M = 0,
            R = 1
        }

        /// <summary>
        /// Values run from 0 in declaration order. Inserting a member renumbers all the following
        /// ones wherever they are stored or compared as ints.
        /// </summary>
        public enum enumErrorPackUDP
        {
            NoError = 0,
            FirstByteUDPIsZero,
            AckIsZero,
            DL_GreaterThan32,
            BL_Error_GrateterThan288,
            BL_Error_DLIsZero,
            BL_Error_BLIsZero,
            EndOfBuffer
        }

        public delegate void TimeoutUdpDisplayEventHandler(double TelspsedSec, bool ReconnectPPPseTimeoutUdp);

        public delegate void DisplayLogRasEventHandler(string desc);
        public delegate void DisplayMouseClickEventHandler();


        /// <summary>
        /// Two independent tallies of which frames were seen, one for Tx and one for Rx.
        /// </summary>
        public class classCheckFrame
        {
            public classCheckFrameTxRx Tx;
            public classCheckFrameTxRx Rx;

            public classCheckFrame()
            {
                Tx = new classCheckFrameTxRx();
                Rx = new classCheckFrameTxRx();


            }

            public string ToStringRx()
            {
                return "Rx: " + Rx.ToString();
            }

            public string ToStringTx()
            {
                return "Tx: " + Tx.ToString();
            }

            public class classCheckFrameTxRx
            {
                public bool[] FrameVideo;
                public Byte packIndex;
                public bool FrameKbd;
                public bool FrameTiming;

                public classCheckFrameTxRx()
                {
                    // The number of video slots equals CF.CF.cfIntWaitContextSwitch and is fixed
                    // at construction.
                    FrameVideo = new bool[CF.CF.cfIntWaitContextSwitch];
                    packIndex = 0;
                    FrameKbd = false;
                    FrameTiming = false;

                }

                /// <summary>
                /// packIndex is not reset here, only the frame flags are.
                /// </summary>
                public void Reset()
                {
                    try
                    {
                        FrameKbd = false;
                        FrameTiming = false;

                        int max = FrameVideo.Length - 1;

                        for (int i = 0; i <= max; i++)
                            FrameVideo[i] = false;

                    }
                    catch (Exception eee)
                    {


                    }




                }

                /// <summary>
                /// Counts the keyboard and timing frames as well as the video slots, e.g. 3 video
                /// slots set plus FrameKbd gives 4.
                /// </summary>
                public int NumFrameVideoRx
                {
                    get
                    {
                        int ret = 0;
                        int max = FrameVideo.Length - 1;


                        for (int i = 0; i <= max; i++)
                        {
                            if (FrameVideo[i])
                                ret += 1;
                        }

                        if (FrameKbd)
                            ret += 1;
                        if (FrameTiming)
                            ret += 1;

                        return ret;


                    }
                }

                /// <summary>
                /// Also true for a zero-length FrameVideo array.
                /// </summary>
                public bool AllframeVideo
                {
                    get
                    {

                        bool ret = true;


                        int max = FrameVideo.Length - 1;

                        for (int i = 0; i <= max; i++)
                        {
                            if (FrameVideo[i] == false)
                            {
                                ret = false;
                                break;
                            }
                        }


                        return ret;


                    }
                }

                public bool Allframe_V_K_T
                {
                    get
                    {



                        return AllframeVideo && FrameKbd && FrameTiming;



                    }
                }

                /// <summary>
                /// Format is packIndex, each video slot, then Timing before Kbd, e.g. "5;1;0;1;0;"
                /// for index 5, slots [1,0], timing set and kbd clear. Returns null on exception.
                /// </summary>
                public override string ToString()
                {

                    try
                    {
                        StringBuilder sb = new StringBuilder();

                        sb.Append(packIndex.ToString() + ";");

                        int max = FrameVideo.Length - 1;
                        for (int i = 0; i <= max; i++)
                            sb.Append("" + GetBool(FrameVideo[i]) + ";");
                        sb.Append("" + GetBool(FrameTiming) + ";");
                        sb.Append("" + GetBool(FrameKbd) + ";");


                        return sb.ToString();
                    }
                    catch (Exception eee)
                    {

                    }



                    return null;

                }


                private string GetBool(bool val)
                {

                    try
                    {
                        if (val)
                            return "1";

                        return "0";
                    }
                    catch (Exception eee)
                    {


                    }

                    return null;

                }
            }
        }


        private delegate void ProgressBarMaxmumDel(int max, ProgressBar c);
        private delegate void ProgressBarValueDel(int value, ProgressBar c);
        private delegate void ControlEnabledDel(bool OnOff, Control c);


        private delegate void ControlTextDel(string s, Control c);
        private delegate void SafeNudDel(NumericUpDown nud, int val);
        private delegate void TextBoxTextDel(string s, TextBox c);

        private delegate void FormShowDialogDel(Form t);
    }
}
