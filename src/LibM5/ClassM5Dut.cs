/*
 * Bundles the objects that drive one M5 device connection: a TCP client (ClassClientM5), a RAS
 * connection (ClassConnRas), a command channel (ClassConnM5), a buffer handler (ClassBuffM5) and a
 * display that may be null. The constructor only creates the logger, so one of the creation
 * methods must run before any send or start method; otherwise those methods hit null fields, catch
 * the exception and return false. The RAS-based creation methods build the client first, pass it
 * to the RAS object and link the RAS object back to it. They then build the command channel and
 * buffer on top and register them with the RAS object. Commands go to the command channel, and
 * disconnection events from the client are re-raised through this class's RasDisconnected event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace LibM5
{
    public class ClassM5Dut
    {
        public delegate void RasDisconnectedEventHandler();

        /// <summary>
        /// Backing delegate of RasDisconnected; it is null while no handler is attached.
        /// </summary>
        private event RasDisconnectedEventHandler RasDisconnectedEvent;
        public event RasDisconnectedEventHandler RasDisconnected
        {
            add
            {
                // Lock-free subscription: the new handler is combined onto a snapshot of the
                // current delegate, and the result is published with CompareExchange only if the
                // field still holds that snapshot. If another thread changed it in the meantime,
                // the loop retries with the newer value, so concurrent adds are not lost.
                RasDisconnectedEventHandler handler = RasDisconnectedEvent;
                RasDisconnectedEventHandler handler2;
                do
                {
                    handler2 = handler;

                    RasDisconnectedEventHandler value2 = (RasDisconnectedEventHandler)System.Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<RasDisconnectedEventHandler>(ref RasDisconnectedEvent, value2, handler2);
                }
                while ((object)handler != (object)handler2);
            }
            remove
            {
                // Same compare-and-retry loop as add, using Delegate.Remove. Removing a handler
                // that is not attached leaves the delegate unchanged.
                RasDisconnectedEventHandler handler = RasDisconnectedEvent;
                RasDisconnectedEventHandler handler2;
                do
                {
                    handler2 = handler;

                    RasDisconnectedEventHandler value2 = (RasDisconnectedEventHandler)System.Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<RasDisconnectedEventHandler>(ref RasDisconnectedEvent, value2, handler2);
                }
                while ((object)handler != (object)handler2);
            }
        }

        private ClassClientM5 _M5TcpSocket;

        /// <summary>
        /// Setting the client moves this object's disconnection handler from the old client to the
        /// new one, so only the current client's RasDisconnected reaches
        /// M5TcpSocket_RasDisconnected.
        /// </summary>
        public virtual ClassClientM5 M5TcpSocket
        {
            get
            {
                return this._M5TcpSocket;
            }
            set
            {
                // A fresh delegate is built on every set, yet -= still detaches the earlier one,
                // because delegates compare equal when they have the same target and method.
                ClassClientM5.RasDisconnectedEventHandler handler2 = new ClassClientM5.RasDisconnectedEventHandler(M5TcpSocket_RasDisconnected);
                if (this._M5TcpSocket != null)
                {

                    this._M5TcpSocket.RasDisconnected -= handler2;
                }
                this._M5TcpSocket = value;
                if (this._M5TcpSocket != null)
                {

                    this._M5TcpSocket.RasDisconnected += handler2;
                }
            }
        }

        /// <summary>
        /// Connection objects filled in by the creation methods and passed to one another;
        /// CreateTcpUdp does not assign RasDut.
        /// </summary>
        public ClassConnRas RasDut;
        public ClassConnM5 ConnM5;
        public LibM5Display.usrM5Display DisplayM5;
        public ClassBuffM5 M5buff;
        public LibConnectionType.ClassConnection ConnType;
        /// <summary>
        /// Created in the constructor and passed to every object the creation methods build, so all
        /// of them log through the same delegate.
        /// </summary>
        internal ClassLog log;

        /// <summary>
        /// Writes an exception caught by one of this class's methods to the log, tagged with the
        /// class name and the calling method's name. If building that report throws, a top-most
        /// message box shows the exception instead.
        /// </summary>
        private void MsgErr(System.Exception ex)
        {
            try
            {
                System.Diagnostics.StackTrace st;
                st = new System.Diagnostics.StackTrace();
                // Frame 0 is MsgErr itself, so level 1 is the method whose catch block called it,
                // for example SendAsync.
                int level = 1;
                string funcName;
                System.Reflection.MethodBase method = st.GetFrame(level).GetMethod();
                funcName = method.Name;
                String sqlhourstamptimeaux;
                System.DateTime data;
                data = Microsoft.VisualBasic.DateAndTime.Now;
                sqlhourstamptimeaux = Microsoft.VisualBasic.Strings.Format(data, "dd-MM-yyyy") + " " + Microsoft.VisualBasic.Strings.Format(data, "HH:mm:ss.fff");
                string stringfinale;
                stringfinale = "function: " + funcName + ": class: " + this.GetType().Name + "\r\n\r\nerror:" + ex.Message + "\r\n\r\n" + ex.StackTrace;
                try
                {
                    if (log != null)
                    {
                        log.Print("class: " + this.GetType().Name + ", function: " + funcName + " : "  + ex.Message + ". " + ex.StackTrace);
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
                TopMostMessageBox.Show(ex.Message + "\r\n" + ex.StackTrace, "MsgErr", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }
        }
        public void InizializzaChiaveAES()
        {
        }

        /// <summary>
        /// Builds the client, command channel and buffer without any RAS object: ConnM5 and M5buff
        /// receive null in the RAS argument. Returns true when all objects were created, or false
        /// after the error has been reported through MsgErr.
        /// </summary>
        public bool CreateTcpUdp(string ConnectionName,
                                      LibCtrl.ClassLedCircle LedStatusRas,
                                      System.Windows.Forms.Label lblSts,
                                      LibCtrl.ClassLedCircle ledConnM5,
                                      System.Windows.Forms.ListBox listboxConnections,
                                      System.Windows.Forms.Control lblPhoneBook,
                                      System.Windows.Forms.Control lblError,
                                      LibCtrl.ClassLedCircle ledEventRas,
                                      LibM5Display.usrM5Display DisplayM5,
                                      string NlineaLibra,
                                      LibCtrl.ClassLedCircle ledBuff,
                                      System.Windows.Forms.TextBox txtLogRas,
                                      ClassUpDownLoad upDownFile,
                                      System.Windows.Forms.Label lblDeviceIp,
                                      SPB.SmoothProgressBar pbarCmd,
                                      System.Windows.Forms.Label lblNumBytesRx,
                                      System.Windows.Forms.TextBox txtLinkStat,
                                      LibConnectionType.ClassConnection connType,
            System.Windows.Forms.Form FormMain)
        {
            bool functionReturnValue = false;
            try
            {
                if (log != null)
                {
                    log.Print("ClassM5Dut.CreateOjects");
                }
                this.M5TcpSocket = new ClassClientM5(pbarCmd, lblNumBytesRx, log);
                this.ConnType = connType;
                // Without RAS the M5's address is the one of the connection settings.
                this.M5TcpSocket.MemorizzaM5IP(connType.AddressIp);
                this.ConnM5 = new ClassConnM5(ledConnM5, this.M5TcpSocket, null, log);

                this.DisplayM5 = DisplayM5;
                this.M5buff = new ClassBuffM5(ledBuff, this.M5TcpSocket, null, log);
                functionReturnValue = true;
            }
            catch (Exception ex)
            {
                MsgErr(ex);
                return functionReturnValue;
            }
            return functionReturnValue;
        }

        /// <summary>
        /// RAS-based setup driven by separate UI controls. Returns true once every object is
        /// created and linked, or false after MsgErr.
        /// </summary>
        public bool CreateOjects(string ConnectionName,
                                     LibCtrl.ClassLedCircle LedStatusRas,
                                     System.Windows.Forms.Label lblSts,
                                     LibCtrl.ClassLedCircle ledConnM5,
                                     System.Windows.Forms.ListBox listboxConnections,
                                     System.Windows.Forms.Control lblPhoneBook,
                                     System.Windows.Forms.Control lblError,
                                     LibCtrl.ClassLedCircle ledEventRas,
                                     LibM5Display.usrM5Display DisplayM5,
                                     string NlineaLibra,
                                     LibCtrl.ClassLedCircle ledBuff,
                                     System.Windows.Forms.TextBox txtLogRas,
                                     ClassUpDownLoad upDownFile,
                                     System.Windows.Forms.Label lblDeviceIp,
                                     SPB.SmoothProgressBar pbarCmd,
                                     System.Windows.Forms.Label lblNumBytesRx,
                                     System.Windows.Forms.TextBox txtLinkStat,
                                     LibConnectionType.ClassConnection connType,
            System.Windows.Forms.Form FormMain)
        {
            bool functionReturnValue = false;
            try
            {
                if (log != null)
                {
                    log.Print("ClassM5Dut.CreateOjects");
                }
                this.M5TcpSocket = new ClassClientM5(pbarCmd, lblNumBytesRx, log);
                this.ConnType = connType;
                bool LogEnable;
                string logPath;
                LogEnable = false;
                logPath = "";
                // RAS logging settings come from the display when one is given; without a display,
                // logging is off and the path is empty.
                if (DisplayM5 != null)
                {
                    LogEnable = DisplayM5.RasLogEnabled;
                    logPath = DisplayM5.RasLogPath;

                }


                this.RasDut = new ClassConnRas(ConnectionName,
                   LedStatusRas,
                    lblPhoneBook,
                    lblError,
                    listboxConnections,
                    lblSts,
                    ledEventRas, log, NlineaLibra, txtLogRas, lblDeviceIp, txtLinkStat, connType, LogEnable, logPath, FormMain, this.M5TcpSocket);
                // Links the client back to the new RAS object before ConnM5 is created from both.
                this.M5TcpSocket.RasDut = this.RasDut;


                this.ConnM5 = new ClassConnM5(ledConnM5, this.M5TcpSocket, this.RasDut, log);
                this.DisplayM5 = DisplayM5;
                // The RAS object learns about the command channel and display only after they
                // exist, so these setter calls must follow the constructors above.
                this.RasDut.SetConnM5(this.ConnM5);
                this.RasDut.SetDisplayM5(this.DisplayM5);
                this.RasDut.SetClientM5(this.M5TcpSocket);
                this.M5buff = new ClassBuffM5(ledBuff, this.M5TcpSocket, this.RasDut, log);
                functionReturnValue = true;
            }
            catch (Exception ex)
            {
                MsgErr(ex);
                return functionReturnValue;
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Same setup as the overload above, but the RAS status LED and status label are taken from
        /// the usrM5 control.
        /// </summary>
        public bool CreateOjects(string ConnectionName,
                                    usrM5 UsrM51,
                                      LibCtrl.ClassLedCircle ledConnM5,

                                      System.Windows.Forms.ListBox listboxConnections,
                                      System.Windows.Forms.Control lblPhoneBook,
                                      System.Windows.Forms.Control lblError,
                                      LibCtrl.ClassLedCircle ledEventRas,
                                      LibM5Display.usrM5Display DisplayM5,
                                      string NlineaLibra,
                                      LibCtrl.ClassLedCircle ledBuff,
                                      System.Windows.Forms.TextBox txtLogRas,

                                      System.Windows.Forms.Label lblDeviceIp,
                                      SPB.SmoothProgressBar pbarCmd,
                                      System.Windows.Forms.Label lblNumBytesRx,
                                      System.Windows.Forms.TextBox txtLinkStat,
        bool startStateMachine,
                                      LibConnectionType.ClassConnection connType,
            System.Windows.Forms.Form FormMain)
        {

            try
            {
                if (log != null)
                {
                    log.Print("ClassM5Dut.CreateOjects");
                }
                this.M5TcpSocket = new ClassClientM5(pbarCmd, lblNumBytesRx, log);
                this.ConnType = connType;
                bool LogEnable;
                string logPath;
                LogEnable = false;
                logPath = "";
                if (DisplayM5 != null)
                {
                    LogEnable = DisplayM5.RasLogEnabled;
                    logPath = DisplayM5.RasLogPath;

                }


                // If UsrM51 is null, this throws before RasDut is assigned. M5TcpSocket and
                // ConnType are then already replaced, while RasDut, ConnM5 and M5buff keep their
                // previous values.
                this.RasDut = new ClassConnRas(ConnectionName,
                    UsrM51.LedStatusRas,
                    lblPhoneBook,
                    lblError,
                    listboxConnections,
                    UsrM51.lblSts,
                   ledEventRas, log, NlineaLibra, txtLogRas, lblDeviceIp, txtLinkStat, connType, LogEnable, logPath,FormMain, this.M5TcpSocket);

                this.M5TcpSocket.RasDut = this.RasDut;
                this.ConnM5 = new ClassConnM5(ledConnM5, this.M5TcpSocket, this.RasDut, log);
                this.DisplayM5 = DisplayM5;
                this.RasDut.SetConnM5(this.ConnM5);
                this.RasDut.SetDisplayM5(this.DisplayM5);
                this.RasDut.SetClientM5(this.M5TcpSocket);
                this.M5buff = new ClassBuffM5(ledBuff, this.M5TcpSocket, this.RasDut, log);

            }
            catch (Exception ex)
            {
                MsgErr(ex);

            }

            return false;
        }

        /// <summary>
        /// Sets up a USB connection with no UI controls: the connection descriptor is built here
        /// with TipoCon set to USB, and every LED, label and text box argument is null. The display
        /// registered with the RAS object is whatever DisplayM5 already holds, which is null unless
        /// it was set earlier. Errors are shown in a message box rather than going through MsgErr.
        /// </summary>
        public bool CreateObjects(string ConnectionName, System.Windows.Forms.Form FormMain)
        {
            bool functionReturnValue = false;
            try
            {
                LibConnectionType.ClassConnection connType;
                connType = new LibConnectionType.ClassConnection();
                connType.TipoCon = LibConnectionType.ClassConnection.enumTipoConn.USB;
                if (log != null)
                {
                    log.Print("ClassM5Dut.CreateOjects");
                }
                this.M5TcpSocket = new ClassClientM5(null, null, log);
                this.ConnType = connType;
                this.RasDut = new ClassConnRas(ConnectionName,
                    null,
                    null,
                     null,
                     null,
                     null,
                    null, log, "", null, null, null, connType, false, "", FormMain, this.M5TcpSocket);
                this.M5TcpSocket.RasDut = this.RasDut;


                this.ConnM5 = new ClassConnM5(null, this.M5TcpSocket, this.RasDut, log);
                this.RasDut.SetConnM5(this.ConnM5);
                this.RasDut.SetDisplayM5(this.DisplayM5);
                this.RasDut.SetClientM5(this.M5TcpSocket);
                this.M5buff = new ClassBuffM5(null, this.M5TcpSocket, this.RasDut, log);
                functionReturnValue = true;
                return true;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace, "ClassM5Dut.CreateOjects", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Sends cmd through the command channel and waits for the reply, which
        /// ConnM5.SendAsyncWait writes to rx along with a timing string in dtms. The command and
        /// the reply are logged around the call. If ConnM5 is null, the exception is logged and
        /// reported through MsgErr, and false is returned.
        /// </summary>
        public bool SendAsyncWait(string cmd, ref string rx, LibCtrl.ClassLedCircle led, ref string dtms)
        {
            bool functionReturnValue = false;
            try
            {
                bool ret;
                ret = false;
                if (log != null)
                {
                    log.Print("ClassM5Dut.SendAsyncWait: -> " + cmd +" .. ");
                }
                ret = this.ConnM5.SendAsyncWait(cmd, ref rx, led, ref dtms);
                if (log != null)
                {
                    log.Print("ClassM5Dut.SendAsyncWait: <- " + rx + " [" + dtms + "]");
                }
                functionReturnValue = ret;
            }
            catch (Exception ex)
            {
                if (log != null)
                {
                    log.Print("ClassM5Dut.SendAsyncWait: " + ex.Message);
                }
                MsgErr(ex);
            }
            return functionReturnValue;
        }

        public bool SendAsyncWaitNoLog(string cmd, ref string rx, LibCtrl.ClassLedCircle led, ref string dtms)
        {
            bool functionReturnValue = false;
            try
            {
                // Unlike SendAsyncWait, a missing command channel is checked first and simply
                // yields false, with nothing logged.
                if (this.ConnM5 != null)
                {
                    functionReturnValue = this.ConnM5.SendAsyncWait(cmd, ref rx, led, ref dtms);
                    return functionReturnValue;
                }
                functionReturnValue = false;
            }
            catch (Exception ex)
            {
                if (log != null)
                {
                    log.Print("ClassM5Dut.SendAsyncWaitNoLog: " + ex.Message);
                }
                MsgErr(ex);
            }
            return functionReturnValue;
        }

        public bool SendAsync(string cmd, LibCtrl.ClassLedCircle led)
        {
            bool functionReturnValue = false;
            try
            {
                // There is no null check here, so before a creation method has run ConnM5 is null
                // and the call ends in the catch, returning false.
                functionReturnValue = this.ConnM5.SendAsync(cmd, led);
            }
            catch (Exception ex)
            {
                if (log != null)
                {
                    log.Print("ClassM5Dut.SendAsync: " + ex.Message);
                }
                MsgErr(ex);
            }
            return functionReturnValue;
        }

        /// <summary>
        /// The buffer is stopped before the RAS restart wait is started. If M5buff is null, the
        /// exception is reported and the RAS step is never reached.
        /// </summary>
        public bool StartWaitRestartRas(int timeoutMs)
        {
            try
            {
                this.M5buff.StopBuff();
                this.RasDut.StartWaitRestartRasThread(timeoutMs);
            }
            catch (Exception ex)
            {
                MsgErr(ex);
            }
            return false;
        }

        /// <summary>
        /// Same order as StartWaitRestartRas: the buffer is stopped first, then the RAS object is
        /// asked to disconnect, with the timeout and from passed along.
        /// </summary>
        public bool StartDisconnectRas(int timeoutMs, string from)
        {
            try
            {
                this.M5buff.StopBuff();
                this.RasDut.StartDisconnectRas(timeoutMs, from);
            }
            catch (Exception ex)
            {
                MsgErr(ex);
            }
            return false;
        }

        /// <summary>
        /// Runs the RAS object's disposeTh on a new thread, passing the timeout and form in a
        /// dataDispose object, and returns as soon as the thread has started. IsBackground is
        /// false, so the process keeps running until that thread finishes.
        /// </summary>
        public bool StartDisposeRas(int timeoutms, System.Windows.Forms.Form form)
        {
            try
            {
                this.M5buff.StopBuff();
                ClassConnRas.dataDispose data;
                data = new ClassConnRas.dataDispose();
                data.timeoutms = timeoutms;
                data.form = form;
                System.Threading.Thread th;
                th = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(this.RasDut.disposeTh));
                th.IsBackground = false;
                th.Start(data);
            }
            catch (Exception ex)
            {
                MsgErr(ex);
            }
            return false;
        }

        /// <summary>
        /// Re-raises the client's disconnection on the same thread the client raised it on; with no
        /// subscriber, nothing happens.
        /// </summary>
        private void M5TcpSocket_RasDisconnected()
        {
            if (this.RasDisconnectedEvent != null)
            {
                this.RasDisconnectedEvent();
            }
        }

        /// <summary>
        /// func may be null, in which case ClassLog.Print does nothing and all logging is silent.
        /// </summary>
        public ClassM5Dut(ClassLog.printLogDel func)
        {
            this.log = new ClassLog(func);
        }
    }
}
