// Stand-in for the DotRas library (a wrapper of Windows RAS, an OS service that cannot run here):
// the active connections, their status, statistics and projection info. The list of active
// connections is kept for the process, as Windows keeps it for the machine.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Net;

namespace DotRas
{
    public enum RasConnectionState
    {
        OpenPort,
        ConnectDevice,
        Authenticate,
        Connected,
        Disconnected
    }

    public enum RasProjectionType
    {
        Amb,
        Nbf,
        Ipx,
        IP,
        Ccp,
        Lcp,
        Slip,
        IPv6
    }

    public enum RasHangUpType
    {
        Normal,
        HardDisconnect
    }

    public class RasDevice
    {
        public string Name { get; internal set; }
        public string DeviceType { get; internal set; }
    }

    public class RasConnectionStatus
    {
        public RasConnectionState ConnectionState { get; internal set; }
        public int ErrorCode { get; internal set; }
        public string ErrorMessage { get; internal set; }
        public RasDevice Device { get; internal set; }
        public string PhoneNumber { get; internal set; }
    }

    /// <summary>Counters of the link; the stand-in carries no traffic, so it counts none.</summary>
    public class RasLinkStatistics
    {
        public long AlignmentError { get; internal set; }
        public long BufferOverrunError { get; internal set; }
        public long BytesReceived { get; internal set; }
        public long BytesTransmitted { get; internal set; }
        public long CompressionRatioIn { get; internal set; }
        public long CompressionRatioOut { get; internal set; }
        public TimeSpan ConnectionDuration { get; internal set; }
        public long CrcError { get; internal set; }
        public long FramesReceived { get; internal set; }
        public long FramesTransmitted { get; internal set; }
        public long FramingError { get; internal set; }
        public long HardwareOverrunError { get; internal set; }
        public long LinkSpeed { get; internal set; }
        public long TimeoutError { get; internal set; }
    }

    public class RasIPInfo
    {
        public IPAddress IPAddress { get; internal set; }
        public IPAddress ServerIPAddress { get; internal set; }
    }

    public class RasLcpInfo
    {
        public int ServerTerminateReason { get; internal set; }
    }

    public class RasConnection
    {
        private static readonly List<RasConnection> _attive = new List<RasConnection>();

        private readonly RasEntry _entry;
        private readonly Stopwatch _durata = Stopwatch.StartNew();
        private readonly IPAddress _server;

        public string EntryName => _entry.Name;
        public RasHandle Handle { get; }

        private RasConnection(RasEntry entry)
        {
            _entry = entry;
            Handle = new RasHandle();
            string ip = Environment.GetEnvironmentVariable("DOTRAS_SERVER_IP");
            _server = IPAddress.TryParse(ip ?? "", out IPAddress a) ? a : IPAddress.Loopback;
        }

        internal static RasConnection Connetti(RasEntry entry)
        {
            lock (_attive)
            {
                foreach (RasConnection c in _attive)
                {
                    if (string.Equals(c.EntryName, entry.Name, StringComparison.OrdinalIgnoreCase))
                        return c;
                }
                var conn = new RasConnection(entry);
                _attive.Add(conn);
                return conn;
            }
        }

        public static ReadOnlyCollection<RasConnection> GetActiveConnections()
        {
            lock (_attive)
                return new List<RasConnection>(_attive).AsReadOnly();
        }

        public static RasConnection GetActiveConnectionByHandle(RasHandle handle)
        {
            if (handle == null)
                throw new ArgumentNullException(nameof(handle));
            lock (_attive)
            {
                foreach (RasConnection c in _attive)
                {
                    if (c.Handle.DangerousGetHandle() == handle.DangerousGetHandle())
                        return c;
                }
            }
            return null;
        }

        private bool Attiva
        {
            get
            {
                lock (_attive)
                    return _attive.Contains(this);
            }
        }

        public RasConnectionStatus GetConnectionStatus()
        {
            // The state here is only Connected or Disconnected, depending on whether the
            // connection is still in the process's list. ErrorCode stays 0, and no intermediate
            // dialing state is ever reported, unlike DotRas, which reads the status from Windows.
            return new RasConnectionStatus
            {
                ConnectionState = Attiva ? RasConnectionState.Connected : RasConnectionState.Disconnected,
                Device = new RasDevice { Name = _entry.Key("Device"), DeviceType = _entry.Key("DEVICE") },
                PhoneNumber = _entry.Key("PhoneNumber")
            };
        }

        public RasLinkStatistics GetLinkStatistics()
        {
            return new RasLinkStatistics { ConnectionDuration = _durata.Elapsed };
        }

        /// <summary>IP: the M5's address (ServerIPAddress) and the entry's own; Lcp: no terminate reason.</summary>
        public object GetProjectionInfo(RasProjectionType projectionType)
        {
            if (!Attiva)
                throw new InvalidHandleException("The connection is not active.");
            switch (projectionType)
            {
                case RasProjectionType.IP:
                    return new RasIPInfo { IPAddress = _entry.IPAddress, ServerIPAddress = _server };
                case RasProjectionType.Lcp:
                    return new RasLcpInfo();
                default:
                    return null;
            }
        }

        /// <summary>Ends the connection; it leaves the active list at once.</summary>
        public void HangUp(RasHangUpType hangUpType, bool waitForCompletion)
        {
            // Both arguments are ignored in this stub, which only drops the connection from the
            // process's list; a real hang-up ends the link through Windows RAS.
            lock (_attive)
                _attive.Remove(this);
        }
    }
}
