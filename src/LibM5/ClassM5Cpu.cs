/*
 * Switches an M5 unit between CPU1 and CPU2 by opening the configured serial port, setting its RTS
 * line low for CPU1 or high for CPU2, and closing the port again. One SerialPort object is created
 * in the constructor and reused by every ChangeCpu call, with the port name assigned just before
 * each open. Opening goes through WaitOpen, which keeps retrying OpenCom until it succeeds or a
 * timeout passes.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;
using System.Diagnostics;

namespace LibM5
{
    public class ClassM5Cpu
    {
        public enum enumCpu : int
        {
            CPU1 = 0,
            CPU2 = 1
        }

        string _ComPort;
        SerialPort sp ;
        public ClassM5Cpu(string ComPort)
        {
            sp = new SerialPort();
            _ComPort = ComPort;
        }

        /// <summary>
        /// Returns false when the port could not be opened within the timeout.
        /// </summary>
        public bool ChangeCpu(enumCpu tipo)
        {
            bool functionReturnValue = false;
            try
            {
                // SerialPort allows PortName to be set only while the port is closed, and
                // ChangeCpu closes the port after switching.
                sp.PortName = _ComPort;
                if (WaitOpen())
                {
                    switch (tipo)
                    {
                        case enumCpu.CPU1:
                            sp.RtsEnable = false; // Cpu M5 [Pin 7 RTS]
                            break;
                        case enumCpu.CPU2:
                            sp.RtsEnable = true;
                            break;
                    }

                    sp.Close();
                    functionReturnValue = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace, "ChangeCpu", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            return functionReturnValue;
        }

        private bool OpenCom()
        {
            bool functionReturnValue = false;
            try
            {
                sp.Open();
                functionReturnValue = true;
            }
            catch (Exception)
            {
            }
            return functionReturnValue;
        }

        private bool WaitOpen()
        {
            bool functionReturnValue = false;
            try
            {
                Stopwatch sw;
                sw = new Stopwatch();
                sw.Reset();
                sw.Start();
                while (true)
                {
                    if (OpenCom())
                    {
                        functionReturnValue = true;
                        return functionReturnValue;
                    }
                    // Retries every 100 ms for up to 5000 ms, so about 50 attempts. On timeout a
                    // non-blocking top-most message is shown and false is returned.
                    if (sw.Elapsed.TotalMilliseconds >= 5000)
                    {
                        TopMostMessageBox.ShowNoBlock("Timeout Open serial port on " + _ComPort, "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        break;
                    }
                    System.Threading.Thread.Sleep(100);
                }
            }
            catch (Exception)
            {
            }
            return functionReturnValue;
        }
    }
}
