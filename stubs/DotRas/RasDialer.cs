// Stand-in for the DotRas library (a wrapper of Windows RAS, an OS service that cannot run here):
// the dialer, its handle, events and errors. Dialing an entry of the phonebook "connects" at once:
// the connection is listed as active until it is hung up, and reports the M5's address from the
// setting DOTRAS_SERVER_IP (an environment variable; default 127.0.0.1).
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace DotRas
{
    public class RasException : Exception
    {
        public RasException(string message) : base(message)
        {
        }
    }

    public class RasDialException : RasException
    {
        public int ErrorCode { get; }

        public RasDialException(int errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }
    }

    public class InvalidHandleException : ArgumentException
    {
        public InvalidHandleException(string message) : base(message)
        {
        }
    }

    public sealed class RasHandle : SafeHandle
    {
        private static int _ultimo;

        internal RasHandle() : base(IntPtr.Zero, true)
        {
            SetHandle(new IntPtr(Interlocked.Increment(ref _ultimo)));
        }

        public override bool IsInvalid => handle == IntPtr.Zero;

        protected override bool ReleaseHandle()
        {
            return true;
        }
    }

    public class RasDialOptions
    {
        public bool DisableReconnect { get; set; }
    }

    public class DialCompletedEventArgs : AsyncCompletedEventArgs
    {
        public DialCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState)
        {
        }
    }

    public class StateChangedEventArgs : EventArgs
    {
        public RasConnectionState State { get; }
        public string ErrorMessage { get; }
        public RasHandle Handle { get; }

        public StateChangedEventArgs(RasConnectionState state, string errorMessage, RasHandle handle)
        {
            State = state;
            ErrorMessage = errorMessage;
            Handle = handle;
        }
    }

    public class RasConnectionEventArgs : EventArgs
    {
        public RasConnection Connection { get; }

        public RasConnectionEventArgs(RasConnection connection)
        {
            Connection = connection;
        }
    }

    public class RasDialer : Component
    {
        public event EventHandler<DialCompletedEventArgs> DialCompleted;
        public event EventHandler<ErrorEventArgs> Error;
        public event EventHandler<StateChangedEventArgs> StateChanged;

        public string PhoneBookPath { get; set; }
        public string EntryName { get; set; }
        public int HangUpPollingInterval { get; set; }
        public RasDialOptions Options { get; } = new RasDialOptions();
        public ISynchronizeInvoke SynchronizingObject { get; set; }

        private int _busy;

        public bool IsBusy => _busy != 0;

        /// <summary>
        /// Dials EntryName of the phonebook PhoneBookPath; an entry already connected gives its
        /// connection's handle. Throws RasException when the phonebook cannot be read and
        /// RasDialException when it has no such entry.
        /// </summary>
        public RasHandle Dial()
        {
            Interlocked.Exchange(ref _busy, 1);
            try
            {
                RasEntry entry = null;
                foreach (RasEntry e in RasPhoneBook.Leggi(PhoneBookPath))
                {
                    if (string.Equals(e.Name, EntryName, StringComparison.OrdinalIgnoreCase))
                    {
                        entry = e;
                        break;
                    }
                }
                if (entry == null)
                    throw new RasDialException(623, "The system could not find the phone book entry for this connection (\"" + EntryName + "\").");
                RasConnection conn = RasConnection.Connetti(entry);
                Segnala(StateChanged, new StateChangedEventArgs(RasConnectionState.Connected, null, conn.Handle));
                return conn.Handle;
            }
            catch (Exception ex)
            {
                Segnala(Error, new ErrorEventArgs(ex));
                throw;
            }
            finally
            {
                Interlocked.Exchange(ref _busy, 0);
            }
        }

        /// <summary>Dial is synchronous here, so there is never a dial in progress to cancel.</summary>
        public void DialAsyncCancel()
        {
        }

        private void Segnala<T>(EventHandler<T> ev, T e) where T : EventArgs
        {
            if (ev == null)
                return;
            if (SynchronizingObject != null && SynchronizingObject.InvokeRequired)
                SynchronizingObject.BeginInvoke(ev, new object[] { this, e });
            else
                ev(this, e);
        }
    }
}
