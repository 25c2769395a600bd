using System;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;

namespace LibM5
{
    /// <summary>
    /// Client of the M5's command channel, TCP port 10022 on the M5's address. A request is the
    /// command line in ASCII ended by one CR (0x0D); the reply is the text ended by one ETX (0x03):
    /// one ';'-separated field per command, CRLF between the lines of a list. In the reply text a
    /// byte that cannot be shown (other than CR and LF) is written as [HH]. One connection is kept
    /// and shared: the poll loop, the transfer monitors and the console call SendReceive at once, so
    /// it serves them one at a time.
    /// </summary>
    public class ClassClientM5
    {
        public const int CommandPort = 10022;
        private const byte FineRichiesta = 0x0D;
        private const byte FineRisposta = 0x03;

        public delegate void RasDisconnectedEventHandler();

        /// <summary>Raised when an open connection to the M5 is lost.</summary>
        public event RasDisconnectedEventHandler RasDisconnected;

        /// <summary>The RAS link the channel runs on; null when there is none (TCP/UDP mode).</summary>
        public ClassConnRas RasDut { get; set; }

        private readonly object _lock = new object();
        private readonly SPB.SmoothProgressBar pbarCmd;
        private readonly Label lblNumBytesRx;
        private readonly ClassLog log;
        private string _ip = "";
        private Socket _socket;

        public ClassClientM5(SPB.SmoothProgressBar pbarCmd, Label lblNumBytesRx, ClassLog log)
        {
            this.pbarCmd = pbarCmd;
            this.lblNumBytesRx = lblNumBytesRx;
            this.log = log;
        }

        /// <summary>
        /// Stores the M5's address; a new address closes the connection to the old one.
        /// </summary>
        public void MemorizzaM5IP(string ip)
        {
            lock (_lock)
            {
                ip = (ip ?? "").Trim();
                if (ip != _ip)
                {
                    Chiudi();
                    _ip = ip;
                }
            }
        }

        public void CloseSocket(string from, string desc)
        {
            lock (_lock)
            {
                Print("CloseSocket (" + from + "): " + desc);
                Chiudi();
            }
        }

        /// <summary>
        /// Sends cmd and waits up to timeoutMs for the whole reply, which is returned in rx; dtms gets
        /// the time from sending to the reply in ms. A connection is made first when there is none
        /// (it may take timeoutMs too). On failure rx holds the reason and the connection is closed, so
        /// a late reply can never be taken for the next one.
        /// </summary>
        public bool SendReceive(string cmd, int timeoutMs, ref string rx, ref string dtms)
        {
            Stopwatch sw = Stopwatch.StartNew();
            lock (_lock)
            {
                bool aperto = _socket != null;
                try
                {
                    if (RasDut != null && !RasDut.IsConnected)
                    {
                        rx = "Not connected!";
                        Chiudi();
                        if (aperto)
                            RasDisconnected?.Invoke();
                        return false;
                    }
                    if (_ip == "")
                    {
                        rx = "M5 address unknown";
                        return false;
                    }
                    Safe.Control.Text("", lblNumBytesRx);
                    if (pbarCmd != null)
                        pbarCmd.Value = 0;
                    if (_socket == null)
                    {
                        Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                        new TimeOutSocket().SocketConnect(ref s, new IPEndPoint(IPAddress.Parse(_ip), CommandPort), timeoutMs);
                        s.NoDelay = true;
                        _socket = s;
                        aperto = true;
                    }

                    byte[] tx = StringToByte(cmd + (char)FineRichiesta);
                    sw.Restart();
                    _socket.Send(tx);

                    var ricevuti = new System.Collections.Generic.List<byte>();
                    byte[] buf = new byte[4096];
                    while (true)
                    {
                        int resto = timeoutMs - (int)sw.ElapsedMilliseconds;
                        if (resto <= 0 || !_socket.Poll(resto * 1000, SelectMode.SelectRead))
                        {
                            rx = "Timeout " + timeoutMs + " ms";
                            Print("SendReceive: " + cmd + ": " + rx);
                            Chiudi();
                            return false;
                        }
                        int n = _socket.Receive(buf);
                        if (n == 0)
                            throw new SocketException((int)SocketError.ConnectionReset);
                        int fine = Array.IndexOf(buf, FineRisposta, 0, n);
                        for (int i = 0; i < (fine >= 0 ? fine : n); i++)
                            ricevuti.Add(buf[i]);
                        Safe.Control.Text(ricevuti.Count + " bytes", lblNumBytesRx);
                        if (fine >= 0)
                            break;
                    }
                    if (pbarCmd != null)
                        pbarCmd.Value = 100;
                    rx = ByteToString(ricevuti.ToArray());
                    return true;
                }
                catch (Exception ex)
                {
                    rx = ex.Message;
                    Print("SendReceive: " + cmd + ": " + ex.Message);
                    Chiudi();
                    if (aperto)
                        RasDisconnected?.Invoke();
                    return false;
                }
                finally
                {
                    dtms = sw.Elapsed.TotalMilliseconds.ToString("0", CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// The bytes a text stands for: one byte per character, and "[HH]" (two hex digits, as the
        /// replies write bytes that cannot be shown) back to that byte.
        /// </summary>
        public static byte[] StringToByte(string s)
        {
            var b = new System.Collections.Generic.List<byte>(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '[' && i + 3 < s.Length && s[i + 3] == ']' &&
                    byte.TryParse(s.Substring(i + 1, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out byte h))
                {
                    b.Add(h);
                    i += 3;
                }
                else
                {
                    b.Add((byte)s[i]);
                }
            }
            return b.ToArray();
        }

        private static string ByteToString(byte[] b)
        {
            var sb = new StringBuilder(b.Length);
            foreach (byte c in b)
            {
                if ((c >= 0x20 && c < 0x7F) || c == 0x0D || c == 0x0A)
                    sb.Append((char)c);
                else
                    sb.Append("[" + c.ToString("X2") + "]");
            }
            return sb.ToString();
        }

        private void Chiudi()
        {
            try
            {
                if (_socket != null)
                    _socket.Close();
            }
            catch (Exception)
            {
            }
            _socket = null;
        }

        private void Print(string s)
        {
            if (log != null)
                log.Print("ClassClientM5." + s);
        }
    }
}
