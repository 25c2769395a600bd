/*
 * Keeps one dial-up (RAS/PPP) link to a device up through DotRas and drives the rest of the
 * program from its state. A state-machine loop on a thread-pool thread reads Status on each pass,
 * dials through Connetti, hangs up through CallDisconnectConn and HangUp, and starts or stops the
 * display and M5 communication threads as the link comes and goes. Each pass ends with
 * printStatistics, which polls the active connections and is the only code that updates
 * IsConnected and raises Connected and Disconnected. Other threads steer the machine by writing
 * Status through CambiaStato, then poll IsConnected or Status with a timeout. Log text goes
 * through PrintLog to the console, the program log and a ClassLogRas queue drained to a text box
 * and optional file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DotRas;
using LibConnectionType;
using LibCtrl;
using LibM5Display;
using LibM5Language;
using LibPaths;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
namespace LibM5
{
	/// <summary>
	/// The constructor starts the state machine at once in IDLE, so nothing is dialed until some
	/// caller moves Status to Start or Connecting; SetConnM5, SetClientM5 and SetDisplayM5 supply
	/// the collaborators afterwards and may be left unset, since every use of them is null-checked
	/// or inside a try.
	/// </summary>
	public class ClassConnRas : IDisposable
	{
		public delegate void ConnectedEventHandler();

		public delegate void DisconnectedEventHandler();

		/// <summary>
		/// Chooses where GetPhoneBookPath looks for the phonebook; the three RD values are spliced
		/// into a file name through ToString, so renaming one of them changes the file that is
		/// opened.
		/// </summary>
		public enum EnumImpianto
		{
			Libra,
			RD_L12,
			RD_L34,
			RD_L5,
			CurrentDirOrLocalPC,
			CustomPath
		}

		/// <summary>
		/// States read by the switch in StateMachineThread; CLOSED is written only in that loop's
		/// finally block, and IsClosed treats CLOSED and DISPOSED alike.
		/// </summary>
		public enum Stati
		{
			Start,
			IDLE,
			Connecting,
			WaitConnect,
			CONNECTED,
			Disconnect,
			WaitDisconnect,
			DISCONNECTED,
			Restart,
			WaitRestart,
			Dispose,
			WaitDispose,
			DISPOSED,
			CLOSED
		}

		/// <summary>
		/// Writes log lines without blocking the caller: print hands the text to a pool thread,
		/// _add stores it with a stopwatch tick under lockobj, and one endless loop started by the
		/// constructor takes out the entry with the smallest tick, shows it in the text box and
		/// appends it to the file.
		/// </summary>
		public class ClassLogRas
		{
			private TextBox txtLogRas;

			/// <summary>
			/// Started once in the constructor and never reset afterwards, so its ticks give every
			/// queued line a rising order key.
			/// </summary>
			private Stopwatch _sw;

			/// <summary>
			/// lst and lstsw are parallel lists: index i in both belongs to one line, and they are
			/// added to and removed from together under lockobj, so touching one alone breaks the
			/// pairing.
			/// </summary>
			private List<string> lst;

			private List<long> lstsw;

			private bool _LogRasToFile;

			private string _PathLogFileRas;

			private string _ConnectionName;

			/// <summary>
			/// Guards lst and lstsw for _add and for the drain loop.
			/// </summary>
			private object lockobj;

			/// <summary>
			/// Set once by createNomeFile; stays empty when file logging is off.
			/// </summary>
			private string _nomefile;

			/// <summary>
			/// Returns at once; the text shows up later, after a pool thread has run _add and the
			/// drain loop has reached it. Work items can run in parallel, so two close calls may be
			/// stored in either order.
			/// </summary>
			public void print(string s)
			{
				ThreadPool.QueueUserWorkItem(_add, s);
			}

			/// <summary>
			/// Takes the tick while holding the lock, so ticks and list positions rise together;
			/// any error is swallowed and the line is lost.
			/// </summary>
			private void _add(object o)
			{
				try
				{
					string s = Conversions.ToString(o);
					Monitor.Enter(lockobj);
					try
					{
						lstsw.Add(_sw.ElapsedTicks);
						lst.Add(s);
					}
					finally
					{
						Monitor.Exit(lockobj);
					}
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
			}

			/// <summary>
			/// Fields get defaults first, then the arguments; createNomeFile runs before the drain
			/// loop starts so Save already has a file name. The drain loop never returns, so each
			/// instance keeps one pool thread busy for the life of the process.
			/// </summary>
			public ClassLogRas(TextBox txtLogRas, bool LogRasToFile, string PathLogFileRas, string ConnectionName)
			{
				_sw = new Stopwatch();
				lst = new List<string>();
				lstsw = new List<long>();
				_PathLogFileRas = "";
				_ConnectionName = "";
				lockobj = RuntimeHelpers.GetObjectValue(new object());
				_nomefile = "";
				try
				{
					_LogRasToFile = LogRasToFile;
					_PathLogFileRas = PathLogFileRas;
					_ConnectionName = ConnectionName;
					this.txtLogRas = txtLogRas;
					createNomeFile();
					_sw.Reset();
					_sw.Start();
					ThreadPool.QueueUserWorkItem(_thprint);
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
			}

			/// <summary>
			/// Takes one entry per pass and sleeps between passes: 100 ms when zero or one line
			/// waits, 16 ms when more wait. With 5 lines queued the backlog clears in about four 16
			/// ms gaps plus one of 100 ms. The lock is held while the text box and file are
			/// written, so _add waits during that time.
			/// </summary>
			private void _thprint(object o)
			{
				try
				{
					int millisecondsTimeout = 100;
					int pendingCount = 0;
					int index = 0;
					while (true)
					{
						Monitor.Enter(lockobj);
						try
						{
							pendingCount = lst.Count;
							if (pendingCount > 0)
							{
								millisecondsTimeout = ((pendingCount == 1) ? 100 : 16);
								// This is only reached when pendingCount > 0, so idxmin never sees an empty
								// list here.
								index = idxmin(lstsw);
								// The text box gets the line before the file; a failing file write
								// does not stop it being shown.
								Safe.Textbox.AppendText(lst[index] + "\r\n", txtLogRas);
								Save(lst[index]);
								lst.RemoveAt(index);
								lstsw.RemoveAt(index);
							}
							else
							{
								millisecondsTimeout = 100;
							}
						}
						finally
						{
							Monitor.Exit(lockobj);
						}
						Thread.Sleep(millisecondsTimeout);
					}
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
			}

			/// <summary>
			/// Builds the file name from the prefix, the connection name, the date as
			/// day-month-year and the time with dots between the parts, since colons are not
			/// allowed in Windows file names. The folder is created when missing; on any error a
			/// non-blocking message box shows the folder and the name built so far.
			/// </summary>
			private void createNomeFile()
			{
				try
				{
					if (_LogRasToFile)
					{
						DateTime date = DateAndTime.Now ;
						if (!My.MyProject.Computer.FileSystem.DirectoryExists(_PathLogFileRas))
						{
							My.MyProject.Computer.FileSystem.CreateDirectory(_PathLogFileRas);
						}
						_nomefile = "LogRas_" + _ConnectionName + "_" + Strings.Format(date, "dd-MM-yyyy") + "_" + Strings.Format(date, "HH.mm.ss") + ".txt";
					}
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					TopMostMessageBox.ShowNoBlock(ex.Message + "\r\nFile name: " + _nomefile + "\r\nFolder: " + _PathLogFileRas, "Create file log ras", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					ProjectData.ClearProjectError();
				}
			}

			/// <summary>
			/// Opens the file in append mode for each line and disposes it straight after, so the
			/// file is not held open between lines; an IO error drops that one line without notice.
			/// </summary>
			private void Save(string riga)
			{
				try
				{
					if (_LogRasToFile)
					{
						string path = My.MyProject.Computer.FileSystem.CombinePath(_PathLogFileRas, _nomefile);
						StreamWriter streamWriter = new StreamWriter(path, append: true);
						try
						{
							streamWriter.WriteLine(riga);
						}
						finally
						{
							((IDisposable)streamWriter)?.Dispose();
						}
					}
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
			}

			/// <summary>
			/// Returns the index of the smallest tick; the strict &lt; keeps the first one on ties,
			/// so [500, 300, 300] gives 1. On an empty list lstsw[0] throws, the error is swallowed
			/// and 0 is returned.
			/// </summary>
			private int idxmin(List<long> lstsw)
			{
				int result = default(int);
				try
				{
					if (lstsw.Count == 1)
					{
						result = 0;
					}
					else
					{
						long minValue = lstsw[0];
						int minIndex = 0;
						for (int i = 0; i <= lstsw.Count - 1; i++)
						{
							if (lstsw[i] < minValue)
							{
								minValue = lstsw[i];
								minIndex = i;
							}
						}
						result = minIndex;
					}
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				return result;
			}
		}

		/// <summary>
		/// Carries the timeout into _waitDisposeThread and, built inside disposeTh, into its log
		/// text.
		/// </summary>
		private class datadisp
		{
			public int timeoutMs;

			public datadisp()
			{
			}
		}

		/// <summary>
		/// The argument object that disposeTh casts its state to; only timeoutms is read there.
		/// </summary>
		public class dataDispose
		{
			public Form form;

			public int timeoutms;

			public dataDispose()
			{
				timeoutms = 0;
			}
		}

		private bool disposedValue;

		/// <summary>
		/// Backing field of the dialer property, whose setter moves the event handlers onto each
		/// new dialer.
		/// </summary>
		[AccessedThroughProperty("dialer")]
		private RasDialer _dialer;

		/// <summary>
		/// Delegate chains behind the Connected and Disconnected events, swapped without locks by
		/// the accessors below.
		/// </summary>
		private ConnectedEventHandler ConnectedEvent;

		private DisconnectedEventHandler DisconnectedEvent;

		/// <summary>
		/// Network folders holding the shared phonebooks for the Libra and RD plants;
		/// GetPhoneBookPathLibra and GetPhoneBookPath append file names to them.
		/// </summary>
		public const string PhoneBookPathLibra = "\\\\plantsrv.example\\Libra\\Configurazione\\Configurations\\Impostazioni Sistema\\";

		public const string PhoneBookPathRD = "\\\\plantsrv.example\\ImpiantiRD\\Configurazione\\Configurations\\Impostazioni Sistema\\";

		private ClassConnection _connType;

		/// <summary>
		/// Line number text put into the Libra phonebook file name by GetPhoneBookPathLibra.
		/// </summary>
		private string NlineaLibra;

		/// <summary>
		/// Handle of the last call to Dial; HangUp closes and disposes it, and TrySaveFileHandle
		/// writes its value to a file.
		/// </summary>
		public RasHandle handle;

		/// <summary>
		/// Entry name dialed by the state machine and matched by HangUp; set by the constructor and
		/// by SetEntry.
		/// </summary>
		private string ConnectionName;

		private Form formmain;

		public ClassLedCircle _ledStatusRas;

		private ClassLedCircle _ledEventRas;

		private Control _lblPhoneBook;

		private Control _lblError;

		private Label _lblSts;

		private Label lblDeviceIp;

		/// <summary>
		/// Written only by the constructor and printStatistics, so IsConnected is as old as the
		/// last pass of the state machine; every wait that polls IsConnected needs the state
		/// machine to be running.
		/// </summary>
		private bool _RasIsConnected;

		/// <summary>
		/// Server address from the IP projection of the last successful dial; empty until then.
		/// </summary>
		private string _ipAddr;

		public ClassFlist Flist;

		private ClassClientM5 M5Dut;

		private ClassConnM5 _ConnM5;

		[AccessedThroughProperty("_displayM5")]
		private usrM5Display __displayM5;

		private ClassClientM5 _clientM5;

		private ClassLogRas logRas;

		private ClassLog log;

		/// <summary>
		/// When false, PrintLog still writes to the console but skips the queued log and the
		/// program log.
		/// </summary>
		public bool LogRasEnabled;

		private TextBox txtLinkStat;

		/// <summary>
		/// While false, Connetti returns false without dialing.
		/// </summary>
		private bool _AbilitaConnessione;

		/// <summary>
		/// Read by the Connecting state to retry at once and by WaitDisconnect to plan a reconnect;
		/// set through the string indexer, which logs each change.
		/// </summary>
		private bool _autorestartConn;

		/// <summary>
		/// Seconds that threadRestartAuto waits before it moves the machine back to Connecting.
		/// </summary>
		private const double AutorestartConnSec = 2.0;

		public ListBox listboxHandles;

		public ClassLedCircle ledppp;

		public ClassLedCircle ledpp;

		/// <summary>
		/// Read by the WaitConnect state, which gives up on the link while it is false, and by
		/// Connetti to choose its status caption.
		/// </summary>
		private bool _usbPlugged;

		/// <summary>
		/// Current state; read and written only through Status, which locks _lockObj.
		/// </summary>
		private Stati _status;

		private object _lockObj;

		private int cstst;

		/// <summary>
		/// Pauses used by Wait: 200 ms for steady states, 150 ms between steps of a transition.
		/// </summary>
		private const int waitBigms = 200;

		private const int waitSmallms = 150;

		/// <summary>
		/// Last caption passed to _printLedStatusRas, kept so that the same caption on every pass
		/// is logged only once.
		/// </summary>
		private string _lascap;

		public bool ShowErrorMessageStateMachine;

		/// <summary>
		/// True while printStatistics runs; the state machine skips its call when it is set.
		/// </summary>
		private bool _isPrintingSt;

		/// <summary>
		/// Every handle returned by Dial (and some from failed dials), kept until ReleaseHandles
		/// closes them.
		/// </summary>
		private List<RasHandle> _listHandles;

		private bool _ISconnecting;

		/// <summary>
		/// Counts general exceptions in Connetti; at 10 it turns auto-restart off and resets to 0.
		/// </summary>
		private int _ntentConnect;

		public bool LogRasToConsole;

		/// <summary>
		/// Set by _disconnecThread for its whole run; CallDisconnectConn starts no new hang-up
		/// while it is set.
		/// </summary>
		private bool _isHangingUp;

		/// <summary>
		/// Counts calls to _setRasIsConnected with false.
		/// </summary>
		private int index;

		/// <summary>
		/// Disposes the dialer only on the first call; it does not stop the state machine or the
		/// log thread, which end through the Dispose and WaitDispose states instead.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue && dialer != null)
			{
				dialer.Dispose();
			}
			disposedValue = true;
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Lock-free add and remove: the new chain is built from a snapshot and stored with
		/// CompareExchange, and the loop runs again if another thread changed the field in between.
		/// printStatistics raises it when the link turns from down to up.
		/// </summary>
		public event ConnectedEventHandler Connected
		{
			add
			{
				ConnectedEventHandler connectedEventHandler = ConnectedEvent;
				ConnectedEventHandler connectedEventHandler2;
				do
				{
					connectedEventHandler2 = connectedEventHandler;
					ConnectedEventHandler value2 = (ConnectedEventHandler)Delegate.Combine(connectedEventHandler2, value);
					connectedEventHandler = Interlocked.CompareExchange(ref ConnectedEvent, value2, connectedEventHandler2);
				}
				while ((object)connectedEventHandler != connectedEventHandler2);
			}
			remove
			{
				ConnectedEventHandler connectedEventHandler = ConnectedEvent;
				ConnectedEventHandler connectedEventHandler2;
				do
				{
					connectedEventHandler2 = connectedEventHandler;
					ConnectedEventHandler value2 = (ConnectedEventHandler)Delegate.Remove(connectedEventHandler2, value);
					connectedEventHandler = Interlocked.CompareExchange(ref ConnectedEvent, value2, connectedEventHandler2);
				}
				while ((object)connectedEventHandler != connectedEventHandler2);
			}
		}

		/// <summary>
		/// Same lock-free pattern as Connected; raised by printStatistics when the link goes from
		/// up to down, and by watcher_Disconnected on each call.
		/// </summary>
		public event DisconnectedEventHandler Disconnected
		{
			add
			{
				DisconnectedEventHandler disconnectedEventHandler = DisconnectedEvent;
				DisconnectedEventHandler disconnectedEventHandler2;
				do
				{
					disconnectedEventHandler2 = disconnectedEventHandler;
					DisconnectedEventHandler value2 = (DisconnectedEventHandler)Delegate.Combine(disconnectedEventHandler2, value);
					disconnectedEventHandler = Interlocked.CompareExchange(ref DisconnectedEvent, value2, disconnectedEventHandler2);
				}
				while ((object)disconnectedEventHandler != disconnectedEventHandler2);
			}
			remove
			{
				DisconnectedEventHandler disconnectedEventHandler = DisconnectedEvent;
				DisconnectedEventHandler disconnectedEventHandler2;
				do
				{
					disconnectedEventHandler2 = disconnectedEventHandler;
					DisconnectedEventHandler value2 = (DisconnectedEventHandler)Delegate.Remove(disconnectedEventHandler2, value);
					disconnectedEventHandler = Interlocked.CompareExchange(ref DisconnectedEvent, value2, disconnectedEventHandler2);
				}
				while ((object)disconnectedEventHandler != disconnectedEventHandler2);
			}
		}

		/// <summary>
		/// The setter unhooks the four handlers from the old dialer before hooking them onto the
		/// new one, so setting null, as Connetti does after an error, leaves no handler on the
		/// disposed object. Synchronized locks the instance during the swap.
		/// </summary>
		public virtual RasDialer dialer
		{
			get
			{
				return _dialer;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				EventHandler<DialCompletedEventArgs> value2 = dialer_DialCompleted;
				EventHandler value3 = dialer_Disposed;
				EventHandler<ErrorEventArgs> value4 = dialer_Error;
				EventHandler<StateChangedEventArgs> value5 = dialer_StateChanged;
				RasDialer dialer = _dialer;
				if (dialer != null)
				{
					dialer.DialCompleted -= value2;
					dialer.Disposed -= value3;
					dialer.Error -= value4;
					dialer.StateChanged -= value5;
				}
				_dialer = value;
				dialer = _dialer;
				if (dialer != null)
				{
					dialer.DialCompleted += value2;
					dialer.Disposed += value3;
					dialer.Error += value4;
					dialer.StateChanged += value5;
				}
			}
		}

		/// <summary>
		/// The setter moves the LogRas and TimeoutUdpDisplay handlers from the old display to the
		/// new one; LogRas routes display text into PrintLog and TimeoutUdpDisplay starts a
		/// disconnect.
		/// </summary>
		private usrM5Display _displayM5
		{
			get
			{
				return __displayM5;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				usrM5Display.DisplayLogRasEventHandler value2 = _displayM5_LogRas;
				usrM5Display.TimeoutUdpDisplayEventHandler value3 = _displayM5_TimeoutUdpDisplay;
				if (__displayM5 != null)
				{
					__displayM5.DisplayLogRas -= value2;
					__displayM5.TimeoutUdpDisplay -= value3;
				}
				__displayM5 = value;
				if (__displayM5 != null)
				{
					__displayM5.DisplayLogRas += value2;
					__displayM5.TimeoutUdpDisplay += value3;
				}
			}
		}

		/// <summary>
		/// The string is only a note for the log: this["x"] = false stores false and logs
		/// "AutorestartConn = False (x)".
		/// </summary>
		[IndexerName("AutorestartConn")]
		public bool this[string desc]
		{
			get
			{
				return _autorestartConn;
			}
			set
			{
				_autorestartConn = value;
				PrintLog("AutorestartConn = " + value + " (" + desc + ")");
			}
		}

		public bool AbilitaConnessione
		{
			get
			{
				return _AbilitaConnessione;
			}
			set
			{
				PrintLog("AbilitaConnessione = " + value);
				_AbilitaConnessione = value;
			}
		}

		/// <summary>
		/// Frame 1 of the stack trace is the method that called MsgErr, so its name lands in the
		/// log line. If writing the log fails, for example with log still null, the original error
		/// is shown in a topmost message box.
		/// </summary>
		private void MsgErr(Exception ex)
		{
			try
			{
				int skipFrames = 1;
				string name = new StackTrace().GetFrame(skipFrames).GetMethod().Name;
				DateTime date = DateAndTime.Now ;
				Strings.Format(date, "dd-MM-yyyy");
				Strings.Format(date, "HH:mm:ss.fff");
				string text = "function: " + name + ": class: " + GetType().Name + "\r\n\r\nerror:" + ex.Message + "\r\n\r\n" + ex.StackTrace;
				log.Print("MsgErr: class: " + GetType().Name + ", function: " + name + " : " + ex.Message + ". " + ex.StackTrace);
			}
			catch (Exception ex2)
			{
				ProjectData.SetProjectError(ex2);
				TopMostMessageBox.Show(ex.Message + "\r\n" + ex.StackTrace, "MsgErr", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// The console gets the bare text first, whatever LogRasEnabled says; the queued log gets a
		/// "[dd/MM/yy HH:mm:ss.fff] " prefix, while the program log gets a fixed marker and relies
		/// on its own timing.
		/// </summary>
		public void PrintLog(string s)
		{
			try
			{
				LogCons(s);
				if (!LogRasEnabled)
				{
					return;
				}
				DateTime date = DateAndTime.Now ;
				string str = Strings.Format(date, "[dd/MM/yy") + " " + Strings.Format(date, "HH:mm:ss.fff") + "] ";
				if (logRas != null)
				{
					logRas.print(str + s);
				}
				if (log != null)
				{
					log.Print("@@@@@---RAS--@@@@@: " + s);
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Empty until a dial has stored the server address in MemorizzaIndirizziIp.
		/// </summary>
		public string IpAddress
		{
			get
			{
				return _ipAddr;
			}
		}

		public void USBinitialState(bool onOff)
		{
			try
			{
				_usbPlugged = onOff;
				PrintLog("USBinitialState:" + _usbPlugged);
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				MsgErr(ex);
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Hangs up on the calling thread, outside the state machine, so Status stays as it was;
		/// the machine sees the drop on its next statistics poll.
		/// </summary>
		public void DisconnectSate()
		{
			try
			{
				string dtms = "";
				HangUp(ConnectionName, ref dtms);
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				MsgErr(ex);
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Only clears the flag: the WaitConnect state then gives up and goes to DISCONNECTED, and
		/// Connetti shows "---" as its caption; a link already in CONNECTED is not touched.
		/// </summary>
		public void USB_umplug()
		{
			try
			{
				_usbPlugged = false;
				PrintLog( "USB_umplug: _IsConnected=False");
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				MsgErr(ex);
				ProjectData.ClearProjectError();
			}
		}

		public void USB_plug()
		{
			try
			{
				_usbPlugged = true;
				PrintLog("USB_plug");
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				MsgErr(ex);
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Sends the error to PrintLog and shows it, with a date and time, in the error label.
		/// </summary>
		private void printError(Exception ex, string Functione, string desc)
		{
			try
			{
				DateTime date = DateAndTime.Now ;
				string text = Strings.Format(date, "dd-MM-yyyy") + " " + Strings.Format(date, "HH:mm:ss.fff");
				PrintLog(Functione + ": " + ex.Message + ". " + desc);
				Safe.Control.Text(text + " Function: " + Functione + ": " + ex.Message + ". " + desc, _lblError);
			}
			catch (Exception ex2)
			{
				ProjectData.SetProjectError(ex2);
				ProjectData.ClearProjectError();
			}
		}

		public void SetConnM5(ClassConnM5 ConnM5)
		{
			try
			{
				_ConnM5 = ConnM5;
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "SetConnM5", "");
				ProjectData.ClearProjectError();
			}
		}

		public void SetClientM5(ClassClientM5 clientM5)
		{
			try
			{
				_clientM5 = clientM5;
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "SetConnM5", "");
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Goes through the _displayM5 property, so the display's events are hooked and any earlier
		/// display is unhooked.
		/// </summary>
		public void SetDisplayM5(usrM5Display displayM5)
		{
			try
			{
				_displayM5 = displayM5;
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "SetDisplayM5", "");
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Builds the Libra file name from the line number: "3" gives M5_L3.pbk in the Libra
		/// folder. Returns null after an error.
		/// </summary>
		private string GetPhoneBookPathLibra(string nLinea)
		{
			string result = default(string);
			try
			{
				string fileName = "";
				fileName = "M5_L" + nLinea + ".pbk";
				return My.MyProject.Computer.FileSystem.CombinePath("\\\\plantsrv.example\\Libra\\Configurazione\\Configurations\\Impostazioni Sistema\\", fileName);
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "GetPhoneBookPathLibra", "");
				ProjectData.ClearProjectError();
			}
			return result;
		}

		/// <summary>
		/// Asks DotRas for the current user's phonebook path; returns null after an error.
		/// </summary>
		public string CreaPathPhonebookSystem()
		{
			string result = default(string);
			try
			{
				return RasPhoneBook.GetPhoneBookPath(RasPhoneBookType.User);
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				ProjectData.ClearProjectError();
			}
			return result;
		}

		/// <summary>
		/// Returns M5.pbk in an M5 folder under the common application data folder, creating the
		/// folder when missing. After an error it returns whatever path was built up to that point.
		/// </summary>
		public string CreaPathPhonebook()
		{
			string text = default(string);
			try
			{
				text = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
				text = My.MyProject.Computer.FileSystem.CombinePath(text, "M5");
				if (!My.MyProject.Computer.FileSystem.DirectoryExists(text))
				{
					My.MyProject.Computer.FileSystem.CreateDirectory(text);
				}
				text = My.MyProject.Computer.FileSystem.CombinePath(text, "M5.pbk");
				return text;
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				ProjectData.ClearProjectError();
			}
			return text;
		}

		/// <summary>
		/// Turns a plant choice into a phonebook path. RD_L34 gives M5_RD_L34.pbk in the RD folder.
		/// CurrentDirOrLocalPC prefers M5.pbk next to the program and otherwise uses the common
		/// data path; CreaPathPhonebook is called in both cases, so that folder is created either
		/// way. CustomPath takes the file from the connection settings, and any other value returns
		/// "".
		/// </summary>
		private string GetPhoneBookPath(EnumImpianto impianto)
		{
			string result = default(string);
			try
			{
				PrintLog("GetPhoneBookPath for " + impianto + " ...");
				switch (impianto)
				{
				case EnumImpianto.Libra:
					return GetPhoneBookPathLibra(NlineaLibra);
				case EnumImpianto.RD_L12:
				case EnumImpianto.RD_L34:
				case EnumImpianto.RD_L5:
					return "\\\\plantsrv.example\\ImpiantiRD\\Configurazione\\Configurations\\Impostazioni Sistema\\M5_" + impianto.ToString() + ".pbk";
				case EnumImpianto.CurrentDirOrLocalPC:
				{
					string phoneBookPath = "";
					string path = My.MyProject.Computer.FileSystem.CombinePath(My.MyProject.Application.Info.DirectoryPath, "M5.pbk");
					string pathUser = CreaPathPhonebook();
					PrintLog("GetPhoneBookPath CurrentDirOrLocalPC -> pathlocal=\"" + path + "\"");
					PrintLog("GetPhoneBookPath CurrentDirOrLocalPC -> pathUser=\"" + pathUser + "\"");
					if (My.MyProject.Computer.FileSystem.FileExists(path))
					{
						phoneBookPath = path;
						PrintLog("GetPhoneBookPath File: \"" + path + "\" exist => use pathlocal");
					}
					else
					{
						phoneBookPath = pathUser;
						PrintLog("GetPhoneBookPath File: \"" + path + "\" NOT exist => use pathUser");
					}
					return phoneBookPath;
				}
				case EnumImpianto.CustomPath:
					PrintLog("GetPhoneBookPath CustomPath=\"" + _connType.PhoneBookFile + "\"");
					return _connType.PhoneBookFile;
				default:
					PrintLog("GetPhoneBookPath non gestito case " + impianto);
					return "";
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "GetPhoneBookPath", "");
				ProjectData.ClearProjectError();
			}
			return result;
		}

		/// <summary>
		/// The machine name decides first, with exact case-sensitive matches for three RD names and
		/// a "LINEA0" prefix for Libra; only then does the connection type choose. USB picks the
		/// local search and Custom and Ip the custom file; any other type returns null. Connetti
		/// calls this on every dial, so the path is worked out again each time.
		/// </summary>
		public string NomeRasPhoneByPcName()
		{
			string result = default(string);
			try
			{
				string pcName = "";
				pcName = My.MyProject.Computer.Name;
				PrintLog("PC: " + pcName);
				if (Operators.CompareString(pcName, "RD-LINEA-12", TextCompare: false) == 0)
				{
					return GetPhoneBookPath(EnumImpianto.RD_L12);
				}
				if (Operators.CompareString(pcName, "RD-LINEA-34", TextCompare: false) == 0)
				{
					return GetPhoneBookPath(EnumImpianto.RD_L34);
				}
				if (Operators.CompareString(pcName, "RD-LINEA-5", TextCompare: false) == 0)
				{
					return GetPhoneBookPath(EnumImpianto.RD_L5);
				}
				if (pcName.StartsWith("LINEA0"))
				{
					return GetPhoneBookPath(EnumImpianto.Libra);
				}
				switch (_connType.TipoCon)
				{
				case ClassConnection.enumTipoConn.USB:
					return GetPhoneBookPath(EnumImpianto.CurrentDirOrLocalPC);
				case ClassConnection.enumTipoConn.Custom:
					return GetPhoneBookPath(EnumImpianto.CustomPath);
				case ClassConnection.enumTipoConn.Ip:
					return GetPhoneBookPath(EnumImpianto.CustomPath);
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "NomeRasPhoneByPcName", "");
				ProjectData.ClearProjectError();
			}
			return result;
		}

		public bool IsConnected
		{
			get
			{
				return _RasIsConnected;
			}
		}

		/// <summary>
		/// Returns at once; a pool thread puts the machine in Restart and then only waits and logs.
		/// </summary>
		public void StartWaitRestartRasThread(int timeoutMs)
		{
			try
			{
				PrintLog( "Restart ...");
				ThreadPool.QueueUserWorkItem(_thWaitRestart, timeoutMs);
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "Restart", "");
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// The form text only labels the log line; the pool thread moves the machine to Disconnect
		/// and waits up to timeoutMs for the link to drop.
		/// </summary>
		public void StartDisconnectRas(int timeoutMs, string form)
		{
			try
			{
				PrintLog("Disconnect (" + form + ") ...");
				ThreadPool.QueueUserWorkItem(_waitDisconnectThread, timeoutMs);
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "Disconnect", "");
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Stops the display thread and the M5 thread without waiting for the latter; both calls
		/// share one try, so if the first throws the second is skipped and nothing is reported.
		/// </summary>
		public void DisconnectUdpeCicloComm()
		{
			try
			{
				_displayM5.StopTh();
				_ConnM5.StopTh("ClassConnRas.disposeTh", wait: false, 0);
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Stops the display and M5 threads, moves the machine to Dispose, then checks every 50 ms.
		/// The loop ends as soon as IsConnected is false, or once IsClosed reports CLOSED or
		/// DISPOSED; IsClosed writes a log line on each check.
		/// </summary>
		public void disposeTh(object o)
		{
			try
			{
				PrintLog("disposeTh");
				// The argument must be a dataDispose; anything else throws here and the error goes
				// to printError before any thread is stopped.
				int timeoutMs = ((dataDispose)o).timeoutms;
				Stopwatch stopwatch = new Stopwatch();
				stopwatch.Reset();
				stopwatch.Start();
				datadisp datadisp = new datadisp();
				datadisp.timeoutMs = timeoutMs;
				string text = datadisp.timeoutMs.ToString();
				PrintLog("ClassConnRas.Dispose: wait " + text + " ms");
				_displayM5.StopTh();
				_ConnM5.StopTh("ClassConnRas.disposeTh", wait: false, 0);
				CambiaStato(Stati.Dispose, "disposeTh");
				while (true)
				{
					Thread.Sleep(50);
					if (!IsConnected)
					{
						break;
					}
					if (IsClosed())
					{
						PrintLog( "ClassConnRas.Dispose: ok ");
						break;
					}
					if (stopwatch.Elapsed.TotalMilliseconds >= (double)timeoutMs && !IsConnected)
					{
						stopwatch.Stop();
						PrintLog("ClassConnRas.Dispose: timeout " + Strings.Format(stopwatch.Elapsed.TotalMilliseconds, "0") + " ms");
						Abort();
						break;
					}
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "Dispose", "");
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Moves the machine to Restart, then waits up to timeoutMs for IsConnected to go false,
		/// checking every 100 ms; 3000 ms means at most about 30 checks. A timeout of 0 or less
		/// skips the wait. Nothing depends on the result but the log.
		/// </summary>
		private void _thWaitRestart(object o)
		{
			int timeoutMs = Conversions.ToInteger(o);
			try
			{
				PrintLog("_thWaitRestart");
				Stopwatch stopwatch = new Stopwatch();
				stopwatch.Reset();
				stopwatch.Start();
				PrintLog("ClassConnRas._thWaitRestart: in " + timeoutMs + " ms");
				CambiaStato(Stati.Restart, "_thWaitRestart");
				if (timeoutMs > 0)
				{
					while (true)
					{
						TimeSpan elapsed = stopwatch.Elapsed;
						if (!(elapsed.TotalMilliseconds >= (double)timeoutMs))
						{
							if (!IsConnected)
							{
								PrintLog("ClassConnRas._thWaitRestart: _IsConnected=false");
								break;
							}
							Thread.Sleep(100);
							continue;
						}
						PrintLog("ClassConnRas._thWaitRestart: timeout");
						break;
					}
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "_waitRestartThread", timeoutMs.ToString());
				ProjectData.ClearProjectError();
			}
		}

		public void _waitDisconnectThread(object o)
		{
			int timeoutMs = Conversions.ToInteger(o);
			PrintLog("_waitDisconnectThread: " + timeoutMs + " ms, Inizio ...");
			_waitDisconnectFunc(timeoutMs);
			PrintLog("_waitDisconnectThread: " + timeoutMs + " ms, Fine");
		}

		/// <summary>
		/// Blocks the caller and returns true if IsConnected is false before timeoutMs, false on
		/// timeout or error. With disconnetti false it only waits and does not change the state. A
		/// timeout of 0 returns false on the first check even when the link is already down,
		/// because the elapsed test comes first; 1000 ms gives about 10 checks 100 ms apart.
		/// </summary>
		public bool _waitDisconnectFunc(int timeoutMs, bool disconnetti = true)
		{
			bool result = default(bool);
			try
			{
				try
				{
					ClassDebug classDebug = new ClassDebug(Print: true);
					PrintLog("_waitDisconnectFunc: " + timeoutMs + " ms, Inizio ...");
					Stopwatch stopwatch = new Stopwatch();
					stopwatch.Reset();
					stopwatch.Start();
					PrintLog("ClassConnRas._waitDisconnectFunc: in " + timeoutMs + " ms");
					if (disconnetti)
					{
						CambiaStato(Stati.Disconnect, "_waitDisconnectFunc");
					}
					while (true)
					{
						TimeSpan elapsed = stopwatch.Elapsed;
						if (!(elapsed.TotalMilliseconds >= (double)timeoutMs))
						{
							if (!IsConnected)
							{
								PrintLog("ClassConnRas._waitDisconnectFunc:  _IsConnected=false");
								return result = true;
							}
							Thread.Sleep(100);
							continue;
						}
						PrintLog("ClassConnRas._waitDisconnectFunc: timeout");
						return result = false;
					}
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					printError(ex, "_waitDisconnectFunc", timeoutMs.ToString());
					ProjectData.ClearProjectError();
				}
			}
			finally
			{
				PrintLog("_waitDisconnectFunc: " + timeoutMs + " ms, Fine");
			}
			return result;
		}

		/// <summary>
		/// Expects a datadisp. Stops the display and M5 threads, moves the machine to Dispose, then
		/// checks every 50 ms until Status is CLOSED, which only the end of StateMachineThread
		/// sets, or until the timeout.
		/// </summary>
		public void _waitDisposeThread(object o)
		{
			datadisp datadisp = (datadisp)o;
			try
			{
				PrintLog("_waitDisconnectThread: " + datadisp.timeoutMs + " ms");
				Stopwatch stopwatch = new Stopwatch();
				stopwatch.Reset();
				stopwatch.Start();
				PrintLog("ClassConnRas._waitDisposeThread: in " + datadisp.timeoutMs + " ms");
				_displayM5.StopTh();
				_ConnM5.StopTh("ClassConnRas._waitDisposeThread", wait: false, 0);
				CambiaStato(Stati.Dispose, "_waitDisposeThread");
				while (true)
				{
					TimeSpan elapsed = stopwatch.Elapsed;
					if (!(elapsed.TotalMilliseconds >= (double)datadisp.timeoutMs))
					{
						if (Status == Stati.CLOSED)
						{
							stopwatch.Stop();
							PrintLog("ClassConnRas._waitDisposeThread: CLOSED in " + Strings.Format(stopwatch.Elapsed.TotalMilliseconds, "0") + " ms");
							break;
						}
						Thread.Sleep(50);
						continue;
					}
					stopwatch.Stop();
					PrintLog("ClassConnRas._waitDisposeThread: timeout");
					break;
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "_waitDisposeThread", datadisp.timeoutMs.ToString());
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Called once, at the end of the constructor; a second call would run a second
		/// state-machine loop on the same fields.
		/// </summary>
		private void Start()
		{
			try
			{
				PrintLog("Start ... ");
				ThreadPool.QueueUserWorkItem(StateMachineThread);
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "Start", "");
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Only writes a log line.
		/// </summary>
		public void Abort()
		{
			try
			{
				PrintLog("Abort");
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "Abort", "");
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// The non-short-circuit | reads Status twice under two separate locks. Each call writes
		/// the state to the log, including every 50 ms check in disposeTh.
		/// </summary>
		public bool IsClosed()
		{
			bool result = default(bool);
			try
			{
				try
				{
					result = Status == Stati.CLOSED | Status == Stati.DISPOSED;
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					printError(ex, "IsClosed", "");
					ProjectData.ClearProjectError();
				}
			}
			finally
			{
				PrintLog("IsClosed: " + Status);
			}
			return result;
		}

		/// <summary>
		/// Both getter and setter lock _lockObj, so a read never sees a write half done;
		/// CheckForSyncLockOnValueType is the Visual Basic runtime check that the lock target is
		/// not a value type.
		/// </summary>
		public Stati Status
		{
			get
			{
				object lockObj = _lockObj;
				ObjectFlowControl.CheckForSyncLockOnValueType(lockObj);
				Monitor.Enter(lockObj);
				Stati status;
				try
				{
					status = _status;
				}
				finally
				{
					Monitor.Exit(lockObj);
				}
				return status;
			}
			set
			{
				object lockObj = _lockObj;
				ObjectFlowControl.CheckForSyncLockOnValueType(lockObj);
				Monitor.Enter(lockObj);
				try
				{
					_status = value;
				}
				finally
				{
					Monitor.Exit(lockObj);
				}
			}
		}

		/// <summary>
		/// The outer lock and the one in the Status setter use the same object, and Monitor allows
		/// the same thread to enter again, so nesting is fine. Any thread may call this; the last
		/// writer wins, and the state machine acts on the new value at the top of its next pass.
		/// </summary>
		public void CambiaStato(Stati newState, string desc, bool dolog = true)
		{
			try
			{
				if (dolog)
				{
					PrintLog("CambiaStato: newState= " + newState);
				}
				object lockObj = _lockObj;
				ObjectFlowControl.CheckForSyncLockOnValueType(lockObj);
				Monitor.Enter(lockObj);
				try
				{
					Status = newState;
				}
				finally
				{
					Monitor.Exit(lockObj);
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "cambiaStato", "");
				ProjectData.ClearProjectError();
			}
		}

		private void Wait(bool Small)
		{
			try
			{
				if (Small)
				{
					Thread.Sleep(waitSmallms);
				}
				else
				{
					Thread.Sleep(waitBigms);
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "Wait", "");
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Shows the translated label prefix followed by a dashed placeholder in place of an
		/// address.
		/// </summary>
		private void PrintIpOff()
		{
			try
			{
				Safe.Control.Text(ClassLingua.GetTraduction("#ClassConnRas.PrintIpOff", lblDeviceIp.Name) + " ---.---.---.---", lblDeviceIp);
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "PrintIpOff", "");
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Shows the translated prefix followed by the given address.
		/// </summary>
		private void PrintIp(string addrip)
		{
			try
			{
				Safe.Control.Text(ClassLingua.GetTraduction("#ClassConnRas.PrintIpOff", lblDeviceIp.Name) + addrip, lblDeviceIp);
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "PrintIp", "");
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// The state machine calls this on every pass, so the caption is logged only when it
		/// differs from the last one; the LED is left alone when none was supplied.
		/// </summary>
		private void _printLedStatusRas(Color color, string caption)
		{
			try
			{
				if (Operators.CompareString(caption, _lascap, TextCompare: false) != 0)
				{
					PrintLog(caption);
				}
				_lascap = caption;
				if (_ledStatusRas != null)
				{
					_ledStatusRas.ColoreOn = color;
					_ledStatusRas.Caption = caption;
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "_printLedStatusRas", "");
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Runs until a WaitDispose or DISPOSED state, or until an exception: each pass reads
		/// Status, does that state's work and often writes the next state. After each pass it sets
		/// the status LED and refreshes the link statistics, which is what updates IsConnected.
		/// However the loop ends, the finally block sets CLOSED and disposes the connection
		/// objects, which the dispose waits look for.
		/// </summary>
		private void StateMachineThread(object o)
		{
			string text;
			try
			{
				PrintLog("stateMachineThread ...");
				text = "";
				PrintLog("stateMachineThread: started: " + Status);
				// Starts as IDLE so the initial IDLE state does not log a "new state" line.
				Stati lastStatus = Stati.IDLE;
				bool exitLoop = false;
				while (true)
				{
					if (Status != lastStatus)
					{
						lastStatus = Status;
						PrintLog(" ----------------- stateMachineThread new state: " + Status);
					}
					switch (Status)
					{
					// Shows the starting caption, pauses 150 ms and moves to Connecting.
					case Stati.Start:
						text = ClassLingua.GetTraduction("#ClassConnRas.StateMachineThread", "Starting");
						_printLedStatusRas(Color.Yellow, text);
						Wait(Small: true);
						CambiaStato(Stati.Connecting, "SM" + Status, dolog: false);
						break;
					// Waits in 200 ms steps until another thread changes the state; the
					// constructor leaves the machine here.
					case Stati.IDLE:
						text = ClassLingua.GetTraduction("#ClassConnRas.StateMachineThread", "IDLE");
						_printLedStatusRas(Color.Azure, text);
						Wait(Small: false);
						break;
					// A successful dial moves on to WaitConnect. On failure, with auto-restart on,
					// the state stays Connecting and the dial is tried again after 150 ms, plus
					// Connetti's own 1 s pause after a general error; this includes the case where
					// AbilitaConnessione is false. With auto-restart off the machine drops to
					// DISCONNECTED.
					case Stati.Connecting:
					{
						string descErr = null;
						if (Connetti(ConnectionName, ref descErr))
						{
							CambiaStato(Stati.WaitConnect, "SM" + Status, dolog: false);
						}
						else if (_autorestartConn)
						{
							CambiaStato(Stati.Connecting, "SM" + Status, dolog: false);
						}
						else
						{
							CambiaStato(Stati.DISCONNECTED, "SM" + Status, dolog: false);
						}
						Wait(Small: true);
						break;
					}
					// Gives up when the USB flag is off; otherwise, once the last statistics poll
					// shows the link up, it moves to CONNECTED and starts the display thread, or
					// else checks again after 150 ms.
					case Stati.WaitConnect:
						text = ClassLingua.GetTraduction("#ClassConnRas.StateMachineThread", "WaitConnecting");
						_printLedStatusRas(Color.Yellow, text);
						if (!_usbPlugged)
						{
							CambiaStato(Stati.DISCONNECTED, "SM" + Status, dolog: false);
							break;
						}
						if (IsConnected)
						{
							CambiaStato(Stati.CONNECTED, "SM" + Status, dolog: false);
							if (_displayM5 != null)
							{
								_displayM5.StartTh("stateMachineThread");
							}
						}
						else
						{
							Wait(Small: true);
						}
						break;
					// While the link is up, StartTh is called on every 200 ms pass, so ClassConnM5
					// has to accept repeated starts. When the link drops, the display thread
					// stops, the M5 thread is stopped with up to 2000 ms of waiting, the device
					// socket is closed and the address blanked before moving to Disconnect.
					case Stati.CONNECTED:
						text = ClassLingua.GetTraduction("#ClassConnRas.StateMachineThread", "CONNECTED");
						_printLedStatusRas(Color.Lime, text);
						if (IsConnected)
						{
							if (_ConnM5 != null)
							{
								_ConnM5.StartTh();
							}
							Wait(Small: false);
							break;
						}
						if (_displayM5 != null)
						{
							_displayM5.StopTh();
						}
						if (_ConnM5 != null)
						{
							_ConnM5.StopTh("ClassConnRas.stateMachineThread", wait: true, 2000);
						}
						if (M5Dut != null)
						{
							M5Dut.CloseSocket("Ras state machine", "CONNECTED=False");
						}
						PrintIpOff();
						CambiaStato(Stati.Disconnect, "SM" + Status);
						break;
					case Stati.Disconnect:
						text = ClassLingua.GetTraduction("#ClassConnRas.StateMachineThread", "Disconnecting");
						_printLedStatusRas(Color.Yellow, text);
						CambiaStato(Stati.WaitDisconnect, "SM" + Status);
						break;
					// While still connected, a hang-up is queued on each pass; _isHangingUp keeps
					// one from starting while another is running. Once the link is down the state
					// becomes DISCONNECTED and, with auto-restart on, threadRestartAuto moves it
					// back to Connecting after 2 seconds.
					case Stati.WaitDisconnect:
						text = ClassLingua.GetTraduction("#ClassConnRas.StateMachineThread", "WaitDisconnecting");
						_printLedStatusRas(Color.Yellow, text);
						if (!IsConnected)
						{
							CambiaStato(Stati.DISCONNECTED, "SM" + Status);
							if (_autorestartConn)
							{
								ThreadPool.QueueUserWorkItem(threadRestartAuto, AutorestartConnSec);
							}
							break;
						}
						CallDisconnectConn(true, text);
						Wait(Small: true);
						break;
					// Stays here until threadRestartAuto or another thread sets a new state.
					case Stati.DISCONNECTED:
						PrintIpOff();
						text = ClassLingua.GetTraduction("#ClassConnRas.StateMachineThread", "Disconnected");
						_printLedStatusRas(Color.Red, text);
						Wait(Small: false);
						break;
					// Hangs up on a pool thread and moves to WaitDisconnect, which reconnects only
					// when auto-restart is on; otherwise the machine stays DISCONNECTED.
					case Stati.Restart:
						text = ClassLingua.GetTraduction("#ClassConnRas.StateMachineThread", "Restart");
						_printLedStatusRas(Color.Yellow, text);
						CallDisconnectConn(true, text);
						PrintIpOff();
						CambiaStato(Stati.WaitDisconnect, "SM" + Status);
						break;
					// Goes to Connecting once the link is down, otherwise checks again after 150
					// ms.
					case Stati.WaitRestart:
						text = ClassLingua.GetTraduction("#ClassConnRas.StateMachineThread", "WaitRestart");
						_printLedStatusRas(Color.Yellow, text);
						Application.DoEvents();
						if (!IsConnected)
						{
							CambiaStato(Stati.Connecting, "SM" + Status);
						}
						else
						{
							Wait(Small: true);
						}
						break;
					// Hangs up on this thread rather than on the pool, so the hang-up is over
					// before WaitDispose ends the loop.
					case Stati.Dispose:
						text = ClassLingua.GetTraduction("#ClassConnRas.StateMachineThread", "Dispose");
						_printLedStatusRas(Color.Yellow, text);
						Application.DoEvents();
						CallDisconnectConn(otherThread: false, text);
						CambiaStato(Stati.WaitDispose, "SM" + Status);
						break;
					// Ends the loop; the finally block below then sets CLOSED.
					case Stati.WaitDispose:
						text = ClassLingua.GetTraduction("#ClassConnRas.StateMachineThread", "WaitDispose");
						_printLedStatusRas(Color.Yellow, text);
						if (_ledStatusRas != null)
						{
							_ledStatusRas.Caption = text;
							Application.DoEvents();
						}
						exitLoop = true;
						break;
					case Stati.DISPOSED:
						Wait(Small: false);
						exitLoop = true;
						break;
					}
					if (exitLoop)
					{
						break;
					}
					if (_ledStatusRas != null)
					{
						_ledStatusRas.Stato = true;
					}
					// Called inline with a null argument; skipped if a run from another thread is
					// still going.
					if (!_isPrintingSt)
					{
						printStatistics(null);
					}
				}
				// Runs only when the loop ends through a dispose state; after an exception the
				// label keeps its text.
				Safe.Control.Text("", lblDeviceIp);
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "stateMachineThread", ConnectionName);
				if (ShowErrorMessageStateMachine)
				{
					MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace + "\r\nStatus: " + Status, "stateMachineThread", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				ProjectData.ClearProjectError();
			}
			finally
			{
				// Runs on every exit, normal or after an exception, so waiters always see CLOSED
				// and the dialer is always disposed; nothing restarts the loop afterwards.
				Status = Stati.CLOSED;
				disposeConn();
				PrintLog("stateMachineThread: ended ");
			}
		}

		/// <summary>
		/// Collects the active connections whose entry name matches the dialer's, reads link
		/// statistics and status from the first one and shows them in txtLinkStat. A status of
		/// Connected sets _RasIsConnected; any other status, no match, a null dialer or an error
		/// clears it. Connected and Disconnected fire only when the value actually flips, so
		/// repeated polls raise nothing.
		/// </summary>
		private void printStatistics(object o)
		{
			try
			{
				_isPrintingSt = true;
				Stopwatch stopwatch = new Stopwatch();
				stopwatch.Reset();
				stopwatch.Start();
				StringBuilder stringBuilder = new StringBuilder();
				List<RasConnection> connections = new List<RasConnection>();
				foreach (RasConnection activeConnection in RasConnection.GetActiveConnections())
				{
					// A null dialer, as after a failed dial, matches nothing, so the link counts
					// as down.
					if (dialer != null && Operators.CompareString(activeConnection.EntryName, dialer.EntryName, TextCompare: false) == 0)
					{
						connections.Add(activeConnection);
					}
				}
				if (connections.Count > 0)
				{
					RasLinkStatistics linkStatistics = connections[0].GetLinkStatistics();
					RasConnectionStatus connectionStatus = connections[0].GetConnectionStatus();
					stringBuilder.Append(connections[0].EntryName + "\r\n");
					stringBuilder.Append("Alignment Error: " + linkStatistics.AlignmentError + "\r\n");
					stringBuilder.Append("Buffer OverrunError: " + linkStatistics.BufferOverrunError + "\r\n");
					stringBuilder.Append("Bytes Received: " + linkStatistics.BytesReceived + "\r\n");
					stringBuilder.Append("Bytes Transmitted: " + linkStatistics.BytesTransmitted + "\r\n");
					stringBuilder.Append("Compression RatioIn: " + linkStatistics.CompressionRatioIn + "\r\n");
					stringBuilder.Append("Compression RatioOut: " + linkStatistics.CompressionRatioOut + "\r\n");
					stringBuilder.Append("Connection Duration: " + linkStatistics.ConnectionDuration + "\r\n");
					stringBuilder.Append("Crc Error: " + linkStatistics.CrcError + "\r\n");
					stringBuilder.Append("Frames Received: " + linkStatistics.FramesReceived + "\r\n");
					stringBuilder.Append("Frames Transmitted: " + linkStatistics.FramesTransmitted + "\r\n");
					stringBuilder.Append("Framing Error: " + linkStatistics.FramingError + "\r\n");
					stringBuilder.Append("Hardware OverrunError: " + linkStatistics.HardwareOverrunError + "\r\n");
					stringBuilder.Append("Link Speed: " + linkStatistics.LinkSpeed + "\r\n");
					stringBuilder.Append("Timeout Error: " + linkStatistics.TimeoutError + "\r\n");
					stringBuilder.Append("-----------------------------\r\n");
					stringBuilder.Append("Connection State: " + connectionStatus.ConnectionState + "\r\n");
					stringBuilder.Append("Error Code: " + connectionStatus.ErrorCode + "\r\n");
					if (connectionStatus.ErrorMessage != null)
					{
						stringBuilder.Append("Error Message: " + connectionStatus.ErrorMessage + "\r\n");
					}
					stringBuilder.Append("Device Name: " + connectionStatus.Device.Name + "\r\n");
					stringBuilder.Append("Device DeviceType: " + connectionStatus.Device.DeviceType + "\r\n");
					stringBuilder.Append("PhoneNumber: " + connectionStatus.PhoneNumber + "\r\n");
					stringBuilder.Append(Strings.Format(stopwatch.Elapsed.TotalMilliseconds, "0") + " ms\r\n");
					Safe.Control.Text(stringBuilder.ToString(), txtLinkStat);
					// Compares with the previous value before writing it, which is how a change
					// becomes a single event.
					if (connectionStatus.ConnectionState == RasConnectionState.Connected)
					{
						if (!_RasIsConnected)
						{
							ConnectedEventHandler connectedEvent = ConnectedEvent;
							if (connectedEvent != null)
							{
								connectedEvent();
							}
						}
						_RasIsConnected = true;
						if (ledppp != null)
						{
							ledppp.Stato = true;
						}
					}
					else
					{
						if (_RasIsConnected)
						{
							DisconnectedEventHandler disconnectedEvent = DisconnectedEvent;
							if (disconnectedEvent != null)
							{
								disconnectedEvent();
							}
						}
						_RasIsConnected = false;
						if (ledppp != null)
						{
							ledppp.Stato = false;
						}
					}
				}
				else
				{
					Safe.Control.Text("No connection!", txtLinkStat);
					if (_RasIsConnected)
					{
						DisconnectedEventHandler disconnectedEvent2 = DisconnectedEvent;
						if (disconnectedEvent2 != null)
						{
							disconnectedEvent2();
						}
					}
					_RasIsConnected = false;
					if (ledppp != null)
					{
						ledppp.Stato = false;
					}
				}
			}
			catch (RasException ex)
			{
				ProjectData.SetProjectError(ex);
				if (_RasIsConnected)
				{
					DisconnectedEventHandler disconnectedEvent3 = DisconnectedEvent;
					if (disconnectedEvent3 != null)
					{
						disconnectedEvent3();
					}
				}
				_RasIsConnected = false;
				if (ledppp != null)
				{
					ledppp.Stato = false;
				}
				printError(ex, "printStatistics", "");
				ProjectData.ClearProjectError();
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "printStatistics", "");
				if (_RasIsConnected)
				{
					DisconnectedEventHandler disconnectedEvent4 = DisconnectedEvent;
					if (disconnectedEvent4 != null)
					{
						disconnectedEvent4();
					}
				}
				_RasIsConnected = false;
				if (ledppp != null)
				{
					ledppp.Stato = false;
				}
				ProjectData.ClearProjectError();
			}
			finally
			{
				_isPrintingSt = false;
			}
		}

		/// <summary>
		/// Waits the given number of seconds, checking every 100 ms, then sets Connecting without
		/// looking at the current state: 2.0 gives about 20 checks.
		/// </summary>
		private void threadRestartAuto(object o)
		{
			try
			{
				PrintLog("threadRestartAuto ...");
				Stopwatch stopwatch = new Stopwatch();
				double delaySec = Conversions.ToDouble(o);
				stopwatch.Reset();
				stopwatch.Start();
				while (true)
				{
					TimeSpan elapsed = stopwatch.Elapsed ;
					if (elapsed.TotalSeconds >= delaySec)
					{
						PrintLog("threadRestartAuto: Connect");
						CambiaStato(Stati.Connecting, "threadRestartAuto", dolog: false);
						break;
					}
					Thread.Sleep(100);
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "threadRestartAuto", "");
				ProjectData.ClearProjectError();
			}
		}

		private void LogCons(string s)
		{
			try
			{
				if (LogRasToConsole)
				{
					Console.WriteLine(s);
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Dials the entry and returns true once Dial hands back control, and false when dialing is
		/// disabled, the dialer is busy or the dial throws. descErr is written only when the caller
		/// passes a non-null string; the state machine passes null. A RasDialException,
		/// RasException or InvalidHandleException is only logged. Any other error counts toward 10
		/// failures, which turn off auto-restart and request Disconnect, disposes the dialer and
		/// then pauses 1 s.
		/// </summary>
		public bool Connetti(string EntryName, ref string descErr)
		{
			bool result = default(bool);
			try
			{
				string caption = "";
				_ISconnecting = true;
				if (!_AbilitaConnessione)
				{
					if (descErr != null)
					{
						descErr = "Me._AbilitaConnessione = False";
					}
					return result = false;
				}
				caption = ClassLingua.GetTraduction("#ClassConnRas.StateMachineThread", "Connecting");
				if (!_usbPlugged)
				{
					LogCons("...");
					_printLedStatusRas(Color.Yellow, "---");
				}
				else
				{
					LogCons("Connect ...");
					_printLedStatusRas(Color.Yellow, caption);
				}
				if (dialer == null)
				{
					dialer = new RasDialer();
				}
				// The phonebook path is worked out again on every dial, from the machine name and
				// connection type.
				dialer.PhoneBookPath = NomeRasPhoneByPcName();
				dialer.EntryName = EntryName;
				LogCons("PhoneBookPath=" + dialer.PhoneBookPath);
				LogCons("EntryName=" + EntryName);
				dialer.HangUpPollingInterval = 30;
				// Windows will not redial on its own; reconnecting is left to the state machine.
				dialer.Options.DisableReconnect = true;
				if (!dialer.IsBusy)
				{
					PrintLog("Connetti " + EntryName + " ...");
					// Dial blocks the state-machine thread until DotRas returns; the IP lookup,
					// handle file and label update below all use the new handle.
					handle = dialer.Dial();
					if (handle != null)
					{
						_listHandles.Add(handle);
						IntPtr handlePtr = handle.DangerousGetHandle();
						Safe.ListBox.AddListboxsafe(handlePtr.ToString(), listboxHandles);
					}
					MemorizzaIndirizziIp();
					TrySaveFileHandle(handle);
					Safe.Control.Text(dialer.EntryName + " : " + dialer.PhoneBookPath, _lblPhoneBook);
					if (descErr != null)
					{
						descErr = "";
					}
					return result = true;
				}
				PrintLog("Connetti " + EntryName + " BUSY");
				if (descErr != null)
				{
					descErr = "Me.dialer.IsBusy = True";
				}
				return result = false;
			}
			catch (RasDialException ex)
			{
				ProjectData.SetProjectError(ex);
				PrintLog("Connetti " + EntryName + " RasDialException " + ex.Message);
				ProjectData.ClearProjectError();
			}
			catch (RasException ex)
			{
				ProjectData.SetProjectError(ex);
				PrintLog("Connetti " + EntryName + " RasException " + ex.Message);
				ProjectData.ClearProjectError();
			}
			catch (InvalidHandleException ex)
			{
				ProjectData.SetProjectError(ex);
				PrintLog("Connetti " + EntryName + " InvalidHandleException " + ex.Message);
				ProjectData.ClearProjectError();
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				_ntentConnect = checked(_ntentConnect + 1);
				if (_ntentConnect >= 10)
				{
					this["In ClassConnRas.Connetti: ntentConnect=" + _ntentConnect] = false;
					_ntentConnect = 0;
					CambiaStato(Stati.Disconnect, "error connect");
				}
				if (dialer != null)
				{
					dialer.Dispose();
				}
				// Through the property setter this also unhooks the handlers, and the next
				// Connetti creates a fresh dialer.
				dialer = null;
				if (handle != null)
				{
					_listHandles.Add(handle);
					IntPtr handlePtr = handle.DangerousGetHandle();
					Safe.ListBox.AddListboxsafe(handlePtr.ToString(), listboxHandles);
				}
				if (_ledStatusRas != null)
				{
					_ledStatusRas.ColoreOn = Color.Red;
				}
				printError(ex, "Connetti ntent: " + _ntentConnect, ConnectionName + ". \"" + NomeRasPhoneByPcName() + "\"");
				if (descErr != null)
				{
					descErr = ex.Message;
				}
				Thread.Sleep(1000);
				ProjectData.ClearProjectError();
			}
			finally
			{
				_ISconnecting = false;
			}
			return result;
		}

		/// <summary>
		/// Opens the phonebook the dialer uses, finds the entry by exact name, shows four of its
		/// settings in a message box and returns the same text; returns null when no entry matches
		/// or on error.
		/// </summary>
		private string GetEtryProperties(string entryName)
		{
			string result = default(string);
			try
			{
				RasPhoneBook rasPhoneBook = new RasPhoneBook();
				try
				{
					rasPhoneBook.Open(dialer.PhoneBookPath);
					foreach (RasEntry entry in rasPhoneBook.Entries)
					{
						if (Operators.CompareString(entry.Name, entryName, TextCompare: false) == 0)
						{
							string text = "TcpWindowSize: " + entry.TcpWindowSize + "\r\nIdleDisconnectSeconds: " + entry.IdleDisconnectSeconds + "\r\nHangUpExtraPercent: " + entry.HangUpExtraPercent + "\r\nIPAddress: " + entry.IPAddress;
							MessageBox.Show(dialer.PhoneBookPath + "\r\n\r\n" + text, entryName);
							return result = text;
						}
					}
				}
				finally
				{
					((IDisposable)rasPhoneBook)?.Dispose();
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				ProjectData.ClearProjectError();
			}
			return result;
		}

		/// <summary>
		/// Looks up the live connection by the stored handle and takes the server address of its IP
		/// projection; the address is stored, passed to the display and the client and shown in the
		/// label. With no live connection nothing changes.
		/// </summary>
		private void MemorizzaIndirizziIp()
		{
			try
			{
				RasConnection activeConnectionByHandle = RasConnection.GetActiveConnectionByHandle(handle);
				if (activeConnectionByHandle != null)
				{
					RasIPInfo rasIPInfo = (RasIPInfo)activeConnectionByHandle.GetProjectionInfo(RasProjectionType.IP);
					_ipAddr = rasIPInfo.ServerIPAddress.ToString();
					if (_displayM5 != null)
					{
						_displayM5.MemorizzaM5IP(rasIPInfo.ServerIPAddress.ToString());
					}
					if (_clientM5 != null)
					{
						_clientM5.MemorizzaM5IP(rasIPInfo.ServerIPAddress.ToString());
					}
					Safe.Control.Text(ClassLingua.GetTraduction("#ClassConnRas.MemorizzaIndirizziIp", lblDeviceIp.Name) + rasIPInfo.ServerIPAddress, lblDeviceIp);
					PrintLog("Memorizza IP " + rasIPInfo.ServerIPAddress);
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "MemorizzaIndirizziIp", ConnectionName + ". \"" + NomeRasPhoneByPcName() + "\"");
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Overwrites a small file in an application data folder with the handle value and a
		/// yyyy/MM/dd HH:mm:ss time stamp; a null handle fails at DangerousGetHandle and is
		/// reported through printError.
		/// </summary>
		private void TrySaveFileHandle(RasHandle h)
		{
			try
			{
				string path = ClassPATH.CreaDirAppdataRenrorix();
				string path2 = My.MyProject.Computer.FileSystem.CombinePath(path, "RasHandle.ini");
				string text = "";
				IntPtr handlePtr = h.DangerousGetHandle();
				text = text + "handle=" + handlePtr + "\r\n";
				DateTime date = DateAndTime.Now ;
				text = text + Strings.Format(date.Year, "0000") + "/" + Strings.Format(date.Month, "00") + "/" + Strings.Format(date.Day, "00") + " " + Strings.Format(date.Hour, "00") + ":" + Strings.Format(date.Minute, "00") + ":" + Strings.Format(date.Second, "00");
				if (!My.MyProject.Computer.FileSystem.DirectoryExists(path))
				{
					My.MyProject.Computer.FileSystem.CreateDirectory(path);
				}
				My.MyProject.Computer.FileSystem.WriteAllText(path2, text, append: false);
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "TrySaveFileHandle", "");
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Deletes the handle file; a missing file or folder raises and is reported through
		/// printError.
		/// </summary>
		private void TryDeleteFileHandle(RasHandle h)
		{
			try
			{
				string path = ClassPATH.CreaDirAppdataRenrorix();
				string file = My.MyProject.Computer.FileSystem.CombinePath(path, "RasHandle.ini");
				My.MyProject.Computer.FileSystem.DeleteFile(file);
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "TryDeleteFileHandle", "");
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Closes the M5 socket and disposes the dialer; the state machine calls it from its
		/// finally block.
		/// </summary>
		public void disposeConn()
		{
			try
			{
				PrintLog("disposeConn");
				if (_ConnM5 != null)
				{
					_ConnM5.CloseSocket();
				}
				if (dialer != null)
				{
					dialer.Dispose();
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "disposeConn", ConnectionName);
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Stops the display thread, waits up to 2000 ms for the M5 thread to stop, then hangs up
		/// on a pool thread or inline, unless a hang-up is already running.
		/// </summary>
		public void CallDisconnectConn(bool otherThread, string desc)
		{
			try
			{
				if (_displayM5 != null)
				{
					_displayM5.StopTh();
				}
				if (_ConnM5 != null)
				{
					_ConnM5.StopTh("ClassConnRas.CallDisconnectConn", wait: true, 2000);
				}
				if (!_isHangingUp)
				{
					PrintLog("ClassConnRas.CallDisconnectConn: Me._isHangingUp = False");
					if (otherThread)
					{
						ThreadPool.QueueUserWorkItem(_disconnecThread, desc);
					}
					else
					{
						_disconnecThread(desc);
					}
				}
				else
				{
					PrintLog("ClassConnRas.CallDisconnectConn: Me._isHangingUp = True");
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "CallDisconnectConn", ConnectionName);
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Holds _isHangingUp for the whole hang-up and clears it in finally, so a failed hang-up
		/// does not block later ones.
		/// </summary>
		private void _disconnecThread(object o)
		{
			try
			{
				string desc = (string)o;
				PrintLog("_disconnecThread ... (" + desc + ")");
				_isHangingUp = true;
				string dtms = "";
				HangUp(ConnectionName, ref dtms);
				_setRasIsConnected(val: false, "_disconnecThread");
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "_disconnecThread", ConnectionName);
				ProjectData.ClearProjectError();
			}
			finally
			{
				_isHangingUp = false;
			}
		}

		/// <summary>
		/// Only counts disconnect notifications in index; _RasIsConnected is left to
		/// printStatistics.
		/// </summary>
		private void _setRasIsConnected(bool val, string desc)
		{
			try
			{
				if (!val)
				{
					index = checked(index + 1);
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "_setRasIsConnected", "");
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Clears the list box and fills it with every entry name in the phonebook chosen by
		/// NomeRasPhoneByPcName; the constructor calls it before the state machine starts.
		/// </summary>
		public void GetEntryNames(ListBox lst)
		{
			try
			{
				RasPhoneBook rasPhoneBook = new RasPhoneBook();
				try
				{
					int nEntries = 0;
					rasPhoneBook.Open(NomeRasPhoneByPcName());
					Safe.ListBox.Clear(lst);
					foreach (RasEntry entry in rasPhoneBook.Entries)
					{
						Safe.ListBox.AddListboxsafe(entry.Name, lst);
						nEntries = checked(nEntries + 1);
					}
					PrintLog("GetEntryNames:  " + nEntries);
				}
				finally
				{
					((IDisposable)rasPhoneBook)?.Dispose();
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "GetEntryNames", ConnectionName);
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Shows the LCP terminate reason of the live connection on the event LED; a missing LED
		/// raises inside the try and is reported.
		/// </summary>
		private void getInfo()
		{
			try
			{
				RasConnection activeConnectionByHandle = RasConnection.GetActiveConnectionByHandle(handle);
				if (activeConnectionByHandle != null)
				{
					RasLcpInfo rasLcpInfo = (RasLcpInfo)activeConnectionByHandle.GetProjectionInfo(RasProjectionType.Lcp);
					if (rasLcpInfo != null)
					{
						_ledEventRas.Caption = rasLcpInfo.ServerTerminateReason.ToString();
					}
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "getInfo", "");
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// An empty EntryName matches every active connection. Each match cancels any pending async
		/// dial, is hard-disconnected with waiting, and writes its duration to dtms, such as "350
		/// ms", so dtms keeps the last match. The stored handle is then closed and disposed even
		/// when nothing matched. Returns true unless something throws; a null dialer throws on the
		/// first match, so the result is false.
		/// </summary>
		public bool HangUp(string EntryName, ref string dtms)
		{
			bool result = default(bool);
			try
			{
				PrintLog("HangUp ...");
				foreach (RasConnection activeConnection in RasConnection.GetActiveConnections())
				{
					bool match = false;
					if (Operators.CompareString(EntryName, "", TextCompare: false) == 0)
					{
						match = true;
					}
					else if (Operators.CompareString(EntryName, activeConnection.EntryName, TextCompare: false) == 0)
					{
						match = true;
					}
					if (match)
					{
						dialer.DialAsyncCancel();
						RasConnectionState connectionState = activeConnection.GetConnectionStatus().ConnectionState;
						PrintLog("HangUp: status=" + connectionState);
						Stopwatch stopwatch = new Stopwatch();
						stopwatch.Reset();
						stopwatch.Start();
						activeConnection.HangUp(RasHangUpType.HardDisconnect, waitForCompletion: true);
						stopwatch.Stop();
						dtms = Strings.Format(stopwatch.Elapsed.TotalMilliseconds, "0") + " ms";
						PrintLog("HangUp: in " + dtms);
						TryDeleteFileHandle(handle);
					}
				}
				if (handle != null)
				{
					handle.Close();
				}
				if (handle != null)
				{
					handle.Dispose();
				}
				return result = true;
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "HangUp", EntryName);
				ProjectData.ClearProjectError();
			}
			finally
			{
				PrintLog("HangUp: end ");
			}
			return result;
		}

		/// <summary>
		/// Closes and releases each stored handle, ignoring errors per handle so one bad handle
		/// does not stop the rest, then empties the list and the list box.
		/// </summary>
		public void ReleaseHandles()
		{
			try
			{
				string text = "";
				for (int i = 0; i <= _listHandles.Count - 1; i++)
				{
					if (_listHandles[i] != null)
					{
						IntPtr handlePtr = _listHandles[i].DangerousGetHandle();
						text = text + checked(i + 1) + ": " + handlePtr + "\r\n";
						try
						{
							_listHandles[i].Close();
							_listHandles[i].DangerousRelease();
						}
						catch (Exception ex)
						{
							ProjectData.SetProjectError(ex);
							ProjectData.ClearProjectError();
						}
						_listHandles[i] = null;
					}
				}
				_listHandles.Clear();
				Safe.ListBox.Clear(listboxHandles);
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "ReleaseHandles", "");
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Blocks its own thread until the message box is closed, which is why it is meant to run
		/// on a pool thread.
		/// </summary>
		private void thMsgStHangUp(object o)
		{
			try
			{
				string text = Conversions.ToString(o);
				MessageBox.Show("HangUp in " + text);
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "thMsgStHangUp", "");
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Takes effect at the next dial and the next hang-up; a link that is already up keeps its
		/// old entry.
		/// </summary>
		public void SetEntry(string entry)
		{
			try
			{
				PrintLog("SetEntry:  " + entry);
				ConnectionName = entry;
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "SetEntry", "");
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Field defaults come before the try, so PrintLog and printError work even if a later step
		/// fails. The logger is created before the first PrintLog. SynchronizingObject makes DotRas
		/// raise the dialer events on the form's thread. Start is the last call, so the state
		/// machine sees every field set; if anything throws first, no state machine runs.
		/// </summary>
		public ClassConnRas(string ConnectionName, ClassLedCircle ledStatusRas, Control lblPhoneBook, Control lblError, ListBox lst, Label lblSts, ClassLedCircle ledEventRas, ClassLog log, string NlineaLibra, TextBox txtLogRas, Label lblDeviceIp, TextBox txtLinkStat, ClassConnection connType, bool LogRasToFile, string PathLogFileRas, Form formmain, ClassClientM5 M5Dut)
		{
			// An empty handler keeps the Disconnected chain non-null from the start.
			Disconnected += ClassConnRas_Disconnected;
			this.NlineaLibra = "";
			dialer = new RasDialer();
			handle = null;
			this.ConnectionName = "";
			_RasIsConnected = false;
			_ipAddr = "";
			LogRasEnabled = true;
			_AbilitaConnessione = true;
			_autorestartConn = true;
			_usbPlugged = true;
			_status = Stati.IDLE;
			_lockObj = RuntimeHelpers.GetObjectValue(new object());
			cstst = 0;
			_lascap = "";
			ShowErrorMessageStateMachine = false;
			_isPrintingSt = false;
			_listHandles = new List<RasHandle>();
			_ISconnecting = false;
			_ntentConnect = 0;
			LogRasToConsole = false;
			_isHangingUp = false;
			index = 0;
			try
			{
				logRas = new ClassLogRas(txtLogRas, LogRasToFile, PathLogFileRas, ConnectionName);
				this.log = log;
				_connType = connType;
				this.M5Dut = M5Dut;
				PrintLog("ClassConnRas:  new");
				this.NlineaLibra = NlineaLibra;
				_lblPhoneBook = lblPhoneBook;
				_lblError = lblError;
				_lblSts = lblSts;
				this.lblDeviceIp = lblDeviceIp;
				this.txtLinkStat = txtLinkStat;
				_ledStatusRas = ledStatusRas;
				_ledEventRas = ledEventRas;
				this.ConnectionName = ConnectionName;
				this.formmain = formmain;
				dialer = new RasDialer();
				dialer.SynchronizingObject = this.formmain;
				GetEntryNames(lst);
				Start();
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "New", ConnectionName);
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Puts the given text in the status label; queued on the pool by watcher_Connected.
		/// </summary>
		private void thSignalConnect(object o)
		{
			try
			{
				Safe.Control.Text(Conversions.ToString(o), _lblSts);
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "thSignalConnect", "");
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Updates the status label and LED and calls _setRasIsConnected; IsConnected is not
		/// changed here.
		/// </summary>
		private void watcher_BandwidthAdded(object sender, EventArgs e)
		{
			try
			{
				PrintLog(ConnectionName + " \\\\\\\\  watcher.BandwidthAdded: Me._IsConnected = True");
				Safe.Control.Text("BandwidthAdded", _lblSts);
				_setRasIsConnected(val: true, "watcher_BandwidthAdded");
				if (ledpp != null)
				{
					ledpp.Stato = true;
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "watcher_BandwidthAdded", "");
				ProjectData.ClearProjectError();
			}
		}

		private void watcher_BandwidthRemoved(object sender, EventArgs e)
		{
			try
			{
				PrintLog(ConnectionName + " \\\\\\\\  watcher.BandwidthRemoved: Me._IsConnected = False");
				Safe.Control.Text("BandwidthRemoved", _lblSts);
				_setRasIsConnected(false, "watcher_BandwidthRemoved");
				if (ledpp != null)
				{
					ledpp.Stato = false;
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "BandwidthRemoved", "");
				ProjectData.ClearProjectError();
			}
		}

		private void watcher_Connected(object sender, RasConnectionEventArgs e)
		{
			try
			{
				PrintLog(ConnectionName + " \\\\\\\\  watcher.Connected: Me._IsConnected = True");
				ThreadPool.QueueUserWorkItem(thSignalConnect, e.Connection.EntryName + ": Connected");
				_setRasIsConnected(val: true, "watcher_Connected");
				if (ledpp != null)
				{
					ledpp.Stato = true;
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "watcher_Connected", "");
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Besides updating the label, LED and counter, raises Disconnected directly, apart from
		/// the change check in printStatistics.
		/// </summary>
		private void watcher_Disconnected(object sender, RasConnectionEventArgs e)
		{
			try
			{
				PrintLog(ConnectionName + " \\\\\\\\  watcher.Disconnected: Me._IsConnected = False");
				Safe.Control.Text(e.Connection.EntryName + ": Disconnected", _lblSts);
				_setRasIsConnected(false, "watcher_Disconnected");
				if (ledpp != null)
				{
					ledpp.Stato = false;
				}
				DisconnectedEventHandler disconnectedEvent = DisconnectedEvent;
				if (disconnectedEvent != null)
				{
					disconnectedEvent();
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "watcher_Disconnected", "");
				ProjectData.ClearProjectError();
			}
		}

		private void watcher_Disposed(object sender, EventArgs e)
		{
			try
			{
				PrintLog(ConnectionName + " \\\\\\\\  watcher.Disposed: Me._IsConnected = False");
				Safe.Control.Text("Disposed", _lblSts);
				_setRasIsConnected(false, "watcher_Disposed");
				if (ledpp != null)
				{
					ledpp.Stato = false;
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "watcher_Disposed", "");
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Shows "Error" and turns the LED off; the exception text is read only if this handler
		/// itself fails.
		/// </summary>
		private void watcher_Error(object sender, ErrorEventArgs e)
		{
			try
			{
				PrintLog(ConnectionName + " \\\\\\\\  watcher.Disposed");
				Safe.Control.Text("Error", _lblSts);
				if (ledpp != null)
				{
					ledpp.Stato = false;
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "watcher_Error", e.GetException().Message);
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Each dialer event flips the event LED and sets its caption, so consecutive events are
		/// visible even when the caption does not change.
		/// </summary>
		private void dialer_DialCompleted(object sender, DialCompletedEventArgs e)
		{
			try
			{
				PrintLog(ConnectionName + " +++-> dialer.DialCompleted");
				if (_ledEventRas != null)
				{
					_ledEventRas.Stato = !_ledEventRas.Stato;
					_ledEventRas.Caption = "DialCompleted";
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "dialer_DialCompleted", "");
				ProjectData.ClearProjectError();
			}
		}

		private void dialer_Disposed(object sender, EventArgs e)
		{
			try
			{
				PrintLog(ConnectionName + " +++-> dialer.Disposed");
				if (_ledEventRas != null)
				{
					_ledEventRas.Stato = !_ledEventRas.Stato;
					_ledEventRas.Caption = "Disposed";
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "dialer_Disposed", "");
				ProjectData.ClearProjectError();
			}
		}

		private void dialer_Error(object sender, ErrorEventArgs e)
		{
			try
			{
				PrintLog(ConnectionName + " +++-> dialer.Error: " + e.GetException().Message);
				if (_ledEventRas != null)
				{
					_ledEventRas.Stato = !_ledEventRas.Stato;
					_ledEventRas.Caption = "Error: " + e.GetException().Message;
					PrintLog("ClassConnRas: Error: " + e.GetException().Message);
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "dialer_Error", "");
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Logs the new dial state with its error text and whether the handle is closed or invalid.
		/// </summary>
		private void dialer_StateChanged(object sender, StateChangedEventArgs e)
		{
			try
			{
				PrintLog(ConnectionName + " +++-> dialer.StateChanged: " + e.State + " -> " + e.ErrorMessage + " (h.closed:" + e.Handle.IsClosed + " h.invalid:" + e.Handle.IsInvalid + ")");
				if (_ledEventRas != null)
				{
					_ledEventRas.Stato = !_ledEventRas.Stato;
					_ledEventRas.Caption = "StateChanged: " + e.State;
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "dialer_StateChanged", "");
				ProjectData.ClearProjectError();
			}
		}

		private void _displayM5_LogRas(string desc)
		{
			try
			{
				PrintLog(desc);
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "_displayM5_DisplayLogRas", "");
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// The display reports UDP silence; its flag becomes the auto-restart setting, so a
		/// disconnect follows in every case and a reconnect only when the flag is true. 3.5 seconds
		/// is logged as "TimeoutUdpDisplay: 3.500 sec". The disconnect runs on a pool thread with a
		/// 1000 ms wait, and the tabs are cleared without waiting for it.
		/// </summary>
		private void _displayM5_TimeoutUdpDisplay(double TelspsedSec, bool ReconnectPPPseTimeoutUdp)
		{
			try
			{
				this["TimeoutUdpDisplay: " + Strings.Format(TelspsedSec, "0.000") + " sec"] = ReconnectPPPseTimeoutUdp;
				StartDisconnectRas(1000, "TimeoutUdpDisplay");
				if (Flist != null)
				{
					Flist.ClearTabs();
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				printError(ex, "_displayM5_TimeoutUdpDisplay", "");
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Empty handler added in the constructor so the event always has a subscriber.
		/// </summary>
		private void ClassConnRas_Disconnected()
		{
		}
	}
}
