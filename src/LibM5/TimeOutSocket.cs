using System;
using System.Net;
using System.Net.Sockets;

namespace LibM5
{
    /// <summary>
    /// Connects a socket with a time limit: Socket.Connect alone may wait far longer than the link
    /// to the M5 allows.
    /// </summary>
    public class TimeOutSocket
    {
        /// <summary>
        /// Throws TimeoutException (and closes the socket) when the connection is not made within
        /// timeoutMs, or the connect error itself.
        /// </summary>
        public void SocketConnect(ref Socket s, IPEndPoint ep, int timeoutMs)
        {
            IAsyncResult ar = s.BeginConnect(ep, null, null);
            if (!ar.AsyncWaitHandle.WaitOne(timeoutMs, false))
            {
                s.Close();
                throw new TimeoutException("Connect " + ep + ": timeout " + timeoutMs + " ms");
            }
            s.EndConnect(ar);
        }
    }
}
