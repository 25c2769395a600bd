/*
 * Polls a device through a ClassClientM5 to keep a connection indicator and three status strings
 * up to date, and lets callers send single commands on pool threads. StartTh queues cicloComm,
 * which repeatedly sends RENRORIX_CicloCmd, splits the reply on semicolons into modsv, alarm and
 * srnum, and writes the result to the _ledConn indicator. StopTh sets _exit and can poll _running
 * until that loop ends. SendAsync and SendAsyncWait package a command in a dataAsync, and
 * sendAsyncTh passes it to tx, which does the send/receive and colours an optional indicator. When
 * a ClassConnRas is supplied, sends are skipped while it reports not connected; with none, the
 * link counts as up.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.VisualBasic;

namespace LibM5
{
    public class ClassConnM5
    {
        /// <summary>
        /// Command sent on each polling pass. The constructor sets it to three semicolon-separated
        /// queries, and cicloComm only uses replies with at least three semicolon-separated fields.
        /// </summary>
        public string RENRORIX_CicloCmd;
        /// <summary>
        /// modsv, alarm and srnum hold the first three fields of the latest polling reply that had
        /// a semicolon and at least three fields. Other replies leave their old values in place.
        /// </summary>
        public string modsv;
        public string alarm;
        public string srnum;

		/// <summary>
		/// Reply timeouts in milliseconds. SendAsyncWait uses the longer one when the command
		/// contains FLIST in any case, and the shorter one otherwise; every polling pass also uses
		/// the shorter one.
		/// </summary>
		public const int timeoutMsSendAsyncWaitFLIST = 5000, timeoutMsSendAsyncWait=1000;
		/// <summary>
		/// Must be true for StartTh to queue the polling loop; the constructor leaves it false.
		/// </summary>
		public bool ENABLECicloComm;
		private ClassConnRas _connRas;
        private ClassClientM5 _clientM5;
        LibCtrl.ClassLedCircle _ledConn;
        /// <summary>
        /// Asks the polling loop to stop at the end of its current pass; StartTh clears it before
        /// queueing a new loop.
        /// </summary>
        private bool _exit;
        ClassLog log;

        /// <summary>
        /// Set by cicloComm when it starts and cleared in its finally block; StartTh and StopTh
        /// read it to tell whether the loop is alive.
        /// </summary>
        private bool _running;
        /// <summary>
        /// Carries one command to sendAsyncTh and back. The reply lands in rx and the send outcome
        /// in esitoTx, and e, when set, is signalled once the worker is done so that a waiting
        /// caller can read them.
        /// </summary>
        public class dataAsync
        {
            public string cmd, rx, dtms;
            public LibCtrl.ClassLedCircle led;
            public AutoResetEvent e;
            public int timeOutMs;
            public bool esitoTx;

            public dataAsync()
            {
                cmd = "";
                rx = "";
                dtms = "";
                // The 9000 ms default holds for SendAsync; SendAsyncWait overwrites it with one of
                // the class constants.
                this.timeOutMs = 9000;
                this.esitoTx = false;
            }
        }

        private void MsgErr(Exception ex)
        {
            try
            {
                StackTrace stackTrace = new StackTrace();           // get call stack
                // Frame 0 is MsgErr itself, so frame 1 names the method whose catch block called
                // it.
                int stackFramesIndex = 1;
                string _funcName = stackTrace.GetFrame(stackFramesIndex).GetMethod().Name;

                log.Print("MsgErr: class: " + this.GetType().Name + ", function: " + _funcName + " : " + ex.Message + ". " + ex.StackTrace);

            }
            catch (Exception ex1)
            {
                // Falls back to a topmost message box when logging fails, for example when log is
                // null and log.Print throws.
                TopMostMessageBox.Show(ex.Message + "\r\n" + ex.StackTrace, "MsgErr", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
        private void PrintLog(string s, string func)
        {
            try
            {
                // Logging is optional: with no ClassLog given, messages are dropped.
                if (log!=null)
                {
                    log.Print("ClassConnM5." + func + ": " + s);
                }
                
            }
            catch (Exception ex)
            {
                MsgErr(ex);
            }
        }
        public bool StartTh()
        {
            bool ret = false;

            try
            {
                // Returns without starting anything when polling is disabled or the loop already
                // reports running.
                if (!ENABLECicloComm)
                {
                    ret = false;
                    return ret;
                }
                if (_running)
                {
	                ret=false;
	                return ret;
                }

                _exit = false;
                PrintLog("", "StartTh");
                // The loop runs on a pool thread, so this returns at once; _running only becomes
                // true once cicloComm actually begins.
                ThreadPool.QueueUserWorkItem(new WaitCallback(cicloComm));
            }
            catch (Exception ex)
            {
                MsgErr(ex);
            }
            return ret;
        }
		/// <summary>
		/// Sets _exit so the loop ends after its current pass. With wait true it checks _running
		/// every 50 ms until it clears or timeoutms elapses, e.g. timeoutms 3000 allows about 60
		/// checks. Either way it returns without forcing the thread to end.
		/// </summary>
		public void StopTh(string desc, bool wait, int timeoutms)
		{
			try {
                PrintLog("wait=" + wait + ", timeout=" + timeoutms + " ms. " +desc, "StopTh");
				_exit=true;
				if (wait)
				{
                    Stopwatch tmr = new Stopwatch();
					tmr.Reset();
					tmr.Start();

					while (true)
					{
						if (tmr.Elapsed.TotalMilliseconds>=timeoutms)
						{
							PrintLog("Timeout StopTh","StopTh");
							break;
						}
						if (!_running)
						{
							PrintLog("_running=false","StopTh");
							break;
						}
						Thread.Sleep(50);
					}	
				}
			}
			catch (Exception ex) {
				MsgErr(ex);
			}
		}
        /// <summary>
        /// The dataAsync here has no event, so nothing signals completion; the outcome shows only
        /// on the indicator that tx updates.
        /// </summary>
        public Boolean SendAsync(String cmd, LibCtrl.ClassLedCircle led)
        {
            try {
                dataAsync d = new dataAsync();
                d.cmd = cmd;
                d.led = led;
                ThreadPool.QueueUserWorkItem(new WaitCallback(sendAsyncTh), d);
            }
            catch (Exception ex) {
                MsgErr(ex);
            }
            return false;
        }
        public Boolean SendAsync(String cmd, LibCtrl.ClassLedCircle led, ref string dtms)
        {
            try {
                dataAsync d = new dataAsync();
                d.cmd = cmd;
                d.led = led;
                ThreadPool.QueueUserWorkItem(new WaitCallback(sendAsyncTh), d);
                dtms = d.dtms;
            }
            catch (Exception ex) {
                MsgErr(ex);
            }
            return false;
        }
        /// <summary>
        /// Blocks the caller until the pool thread finishes the send. The result is true only when
        /// the worker signalled and tx reported success, and rx then carries the reply. With a
        /// disconnected ClassConnRas it returns false without sending. Even on that early return,
        /// finally still sets a non-null dtms to the elapsed time rounded to whole milliseconds,
        /// e.g. 1234.6 ms gives "1235 ms".
        /// </summary>
        public Boolean SendAsyncWait(String cmd,ref String rx, LibCtrl.ClassLedCircle led, ref string dtms)
        {
            Boolean ret = false;
			Stopwatch tmr = new Stopwatch();

            try {
				if (_connRas!= null && _connRas.IsConnected==false)
				{
					ret=false;
					return ret;
				}

				tmr.Reset();
				tmr.Start();

                dataAsync d = new dataAsync();

                Boolean _ris = false;
                d.cmd = cmd;
                d.led = led;
                // Example: " flist x" trims and upper-cases to text containing FLIST, so it gets
                // 5000 ms; "MODSV" gets 1000 ms.
                if (cmd.Trim().ToUpper().IndexOf("FLIST") >= 0)
                {
                    d.timeOutMs = timeoutMsSendAsyncWaitFLIST;
                }
                else
                {
                    d.timeOutMs = timeoutMsSendAsyncWait;
                }
                AutoResetEvent e = new AutoResetEvent(false);
                d.e = e;
                ThreadPool.QueueUserWorkItem(new WaitCallback(sendAsyncTh), d);
                // A timeout of -1 means the wait has no limit of its own; the only timeout in play
                // is d.timeOutMs, which tx passes down to SendReceive.
                if (e.WaitOne(-1, false))
                {
                    _ris = true;
                }
                else
                {
                    _ris = false;
                }

                rx = d.rx;

                ret = _ris && d.esitoTx;
            }
            catch (Exception ex) {
                tmr.Stop();
                MsgErr(ex);
            }
            finally {
                tmr.Stop();
                if (dtms!=null)
                {
                    dtms = Strings.Format(tmr.Elapsed.TotalMilliseconds, "0") + " ms";
                }
            }
            return ret;
        }
        /// <summary>
        /// Runs on a pool thread. It checks the optional RAS connection, calls tx, and stores the
        /// outcome in the shared dataAsync before signalling d.e, so a waiting caller reads rx and
        /// esitoTx only after Set.
        /// </summary>
        private void sendAsyncTh(Object o)
        {
            try {
                dataAsync d = (dataAsync)o;
                String rx;
                rx = "";
                var _ris = false;

                rx = "";
                // With no ClassConnRas the link counts as connected and the command is sent.
                if (_connRas != null)
                {
                    _ris = _connRas.IsConnected;
                }
                else
                {
                    _ris = true;
                }
                if (_ris)
                {
                    if (tx(d.cmd, d.led, d.timeOutMs, ref rx))
                    {
                        d.rx = rx;
                        d.esitoTx = true;
                        
                    }
                    else
                    {
                        d.esitoTx = false;
                    }
                }
                else
                {
                    d.rx = "";
                    d.esitoTx = false;
                }
                if (d.e != null)
                {
                    d.e.Set();
                }
            }
            catch (Exception ex) {
                MsgErr(ex);
            }
        }
		/// <summary>
		/// Sends cmd through _clientM5.SendReceive with the given timeout. On success it lights the
		/// indicator green, captioned with the reply's first line cut to 40 characters plus the
		/// round-trip time in brackets. On failure it lights it red, captioned with whatever reply
		/// text came back. Also returns false when an exception is caught.
		/// </summary>
		private bool tx(String cmd, LibCtrl.ClassLedCircle led, int timeoutms, ref string rispsosta)
		{
			Boolean ret = default;
            string dtms = "";
            try {
                if (_clientM5.SendReceive(cmd,timeoutms, ref rispsosta, ref dtms))
                {
                    //invio corretto

                    if (led != null)
                    {
                        led.Stato = true;
                        led.ColoreOn = System.Drawing.Color.Lime;

                        int i = -1;
                        // Example: reply "OK\r\nMORE" gives i = 2 and caption "OK ... [time]". A
                        // 60-character reply without CRLF is cut to 40 characters with " ... ". A
                        // 10-character one is shown whole with " [time]".
                        i = rispsosta.IndexOf("\r\n");

                        if (i >= 0)
                        {
                            if (i > 40)
                            {
                                i = 40;
                            }
                            led.Caption = rispsosta.Substring(0, i) + " ... [" + dtms + "]";
                        }
                        else if (rispsosta.Length >= 40)
                        {
                            led.Caption = rispsosta.Substring(0, 40) + " ... [" + dtms + "]";
                        }
                        else
                        {
                            led.Caption = rispsosta + " [" + dtms + "]";
                        }
                        
                    }

                    ret = true;
                    return ret;
                }
                else
                {
                    //invio errato
                    if (led != null)
                    {
                        led.Stato = true;
                        led.ColoreOn = System.Drawing.Color.Red;
                        led.Caption = rispsosta;
                    }
                    ret = false;
                    return ret;
                }
            }
            catch (Exception ex) {
                MsgErr(ex);
            }
			return ret;
		}
		
		/// <summary>
		/// Polling loop started by StartTh. Each pass sets the indicator off, sends
		/// RENRORIX_CicloCmd with the shorter timeout when the link is up, and the loop repeats
		/// until _exit is set. A successful send waits 2000 ms before the next pass, while a failed
		/// or skipped pass repeats at once. The indicator is only changed here directly, never
		/// through tx.
		/// </summary>
		public void cicloComm(Object o)
		{
            // i led, nel ciclo, sono gestiti solo direttamente

            try {
				_running=true;
				
        		int timeoutms;
				timeoutms = timeoutMsSendAsyncWait;
				String rispsosta="";
				
				PrintLog("Inizio thread","cicloComm");
                int cnt = 0;
                Boolean _ris = false;
				
				do
				{
					rispsosta="";
					// Because of checked, cnt throws OverflowException past int.MaxValue, which
					// ends the loop through the catch block.
					cnt = checked(cnt + 1);
					_ledConn.Stato = false;

                    if (_connRas != null)
                    {
                        _ris = _connRas.IsConnected;
                    }
                    else
                    {
                        _ris = true;
                    }
                    
                    if (_ris)
                    {
						if (tx(this.RENRORIX_CicloCmd, null, timeoutms, ref rispsosta))
						{
							//Rispota corretta

                            if (rispsosta != null && rispsosta.IndexOf(';')>=0)
                            {
                                string[] a;
                                a = rispsosta.Split(';');

                                // Example: reply "A;B;C" sets modsv "A", alarm "B" and srnum "C",
                                // with caption "A, SN: C". A reply with fewer than three fields
                                // leaves the values and caption unchanged.
                                if (a != null && a.Length >= 3)
                                {
                                    modsv = a[0].Trim();
                                    alarm = a[1];
                                    srnum = a[2];

                                    // When the serial-number field carries the access-level
                                    // message, the caption shows only modsv.
                                    if (srnum.ToUpper().IndexOf("MCPI ACCESS LEVEL NOT VALID") >= 0)
                                    {
                                        _ledConn.Caption = modsv;
                                    }
                                    else
                                    {
                                        _ledConn.Caption = modsv + ", SN: " + srnum;
                                    }

                                    // LedNot flips Stato, which was set false at the top of this
                                    // pass, on another pool thread after 50 ms. This gives a short
                                    // blink for a good reply while this loop goes on to its 2000
                                    // ms pause.
                                    ThreadPool.QueueUserWorkItem(new WaitCallback(LedNot));
                                }

                            }

                            Thread.Sleep(2000);
						}
                        else {
                            // A failed send shows a red indicator until the next pass sets it off
                            // again.
                            _ledConn.Stato = true;
                            _ledConn.ColoreOn = System.Drawing.Color.Red;
                        }
					}
                    else
					{
						_ledConn.Stato = false;
						_ledConn.Caption="";
					}
				} while (!(_exit));
					
				PrintLog("_exit=True","cicloComm");
    
            }
			catch (Exception ex) {
                PrintLog("error: " + ex.Message, "cicloComm");
                MsgErr(ex);
			}
			finally {
				PrintLog("Fine thread","cicloComm");
    
				// Runs however the loop ends, so the indicator, when supplied, is reset and _running
				// is cleared. This lets StopTh and StartTh see that the thread has stopped.
				if (_ledConn != null)
				{
					_ledConn.Stato=false;
					_ledConn.ColoreOn=System.Drawing.Color.Lime;
					_ledConn.Caption="---";
				}
				_running=false;
			}
		}
		
		private void LedNot(Object o)
		{
			try {
				Thread.Sleep(50);
                // Runs about 50 ms after the loop cleared Stato, so the flip normally turns the
                // indicator on; any exception here is swallowed on the pool thread.
                _ledConn.Stato = !_ledConn.Stato;
                _ledConn.ColoreOn = System.Drawing.Color.Lime;
            }
			catch (Exception ex) {
				
			}
		}
		
		/// <summary>
		/// Closes the client's socket and resets the indicator, when supplied, to its idle state.
		/// It does not set _exit, so a running polling loop keeps making passes.
		/// </summary>
		public void CloseSocket()
		{
			try {
				PrintLog("CloseSocket","Close");
                _clientM5.CloseSocket("ClassConnM5", "ClassConnM5 CloseSocket");
                    
				if (_ledConn != null)
                {
					_ledConn.Stato = false;
					_ledConn.ColoreOn = System.Drawing.Color.Lime;
					_ledConn.Caption = "---";
				}
			}
			catch (Exception ex) {
                MsgErr(ex);
            }
		}

        /// <summary>
        /// Only stores the collaborators and defaults; polling stays off until ENABLECicloComm is
        /// set and StartTh is called. connRas and log may be null, each handled by the checks
        /// above.
        /// </summary>
        public ClassConnM5(LibCtrl.ClassLedCircle ledConn, ClassClientM5 clientM5, ClassConnRas connRas, ClassLog log)
        {
            _exit = false;
            _running = false;

            this.RENRORIX_CicloCmd = "MODSV;ALARM?;SRNUM?";
            this.modsv = "";
            this.alarm = "";
            this.srnum = "";
            this.ENABLECicloComm = false;

            _ledConn = ledConn;
            _clientM5 = clientM5;
            _connRas = connRas;
            this.log = log;
        }
    }
}
