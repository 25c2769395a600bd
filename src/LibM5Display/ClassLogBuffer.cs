/*
 * Keeps a rolling record of UDP receptions and writes it to text files. Add formats one line per
 * reception into a queue capped at MaxLines and counts the lines added since the last save.
 * StartSaveLastLines copies just those lines under the same lock and writes them on a pool thread.
 * classBuffUdpLog.SaveBuffUdp instead writes a list of raw datagram reads, with a hex view of
 * each, at once on the calling thread. Both go through Scrivi.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using LibPaths;
using Microsoft.VisualBasic;

namespace LibM5Display
{
    /// <summary>
    /// Keeps the last lines of the UDP reception log in memory and writes them to a file in the
    /// "UDP" folder of the app-data folder when a reply times out; also writes the receptions that
    /// took more than one datagram.
    /// </summary>
    public class ClassLogBuffer
    {
        private const int MaxLines = 200;
        private readonly Queue<string> _lines = new Queue<string>();
        /// <summary>
        /// Lines added since the last save; it keeps counting past MaxLines, while the queue does
        /// not grow past it.
        /// </summary>
        private int _nuove;

        public class classDataLog
        {
            public enum enumTipoUdp
            {
                OKpackallframe
            }
        }

        public class classBuffUdpLog
        {
            public byte[] rx;
            public double ms;
            public int available;
            public int received;
            public bool receivedAll;

            public classBuffUdpLog(byte[] rx, double ms, int available, int received, bool receivedAll)
            {
                this.rx = rx;
                this.ms = ms;
                this.available = available;
                this.received = received;
                this.receivedAll = receivedAll;
            }

            /// <summary>
            /// Each entry gives a timing line followed by its bytes in hex, all written into one
            /// file.
            /// </summary>
            public static void SaveBuffUdp(List<classBuffUdpLog> list)
            {
                var sb = new StringBuilder();
                foreach (classBuffUdpLog b in list)
                    sb.Append(Strings.Format(b.ms, "0.000") + " ms, available: " + b.available + ", received: " + b.received + ", all: " + b.receivedAll + "\r\n" + usrM5Display.hex_view(b.rx, false) + "\r\n");
                Scrivi("buffudp_", DateAndTime.Now, sb.ToString());
            }
        }

        public void Add(classDataLog.enumTipoUdp tipo, int counter, double ms, List<usrM5Display.classUdp_frame> frames, int nbytes, string dtms, ref usrM5Display.classCheckFrame cf)
        {
            var sb = new StringBuilder();
            // One line per reception holds the counter, the time, the type, the byte count, dtms,
            // and the check frame's tx and rx text, then one group of fields per frame. cf is only
            // read here.
            sb.Append(counter + "; " + Strings.Format(ms, "0.000") + " ms; " + tipo + "; " + nbytes + " bytes; " + dtms + " ms; " + cf.ToStringTx() + " " + cf.ToStringRx() + ";");
            foreach (usrM5Display.classUdp_frame f in frames)
                sb.Append(" " + f.tipo + ":" + f.frame_num + ":" + f.req_type + ":" + f.d_len + ":" + f.blk_len);
            lock (_lines)
            {
                _lines.Enqueue(sb.ToString());
                if (_lines.Count > MaxLines)
                    _lines.Dequeue();
                _nuove++;
            }
        }

        /// <summary>
        /// Writes the lines added since the last save, on a pool thread.
        /// </summary>
        public void StartSaveLastLines(DateTime d)
        {
            string testo;
            lock (_lines)
            {
                if (_nuove == 0)
                    return;
                string[] righe = _lines.ToArray();
                // Only the newest _nuove lines are joined. With 200 kept and 5 new, the join
                // starts at 195 and takes 5; with 350 new since the last save, only the 200 kept
                // are written, from index 0.
                testo = string.Join("\r\n", righe, Math.Max(0, righe.Length - _nuove), Math.Min(righe.Length, _nuove));
                _nuove = 0;
            }
            // The text is built under the lock and the file is written on a pool thread, so the
            // caller does not wait on the disk.
            ThreadPool.QueueUserWorkItem(o => Scrivi("lastlines_", d, testo));
        }

        private static void Scrivi(string nome, DateTime d, string testo)
        {
            try
            {
                string folder = Path.Combine(ClassPATH.CreaDirAppdataRenrorix() ?? "", "UDP");
                Directory.CreateDirectory(folder);
                // The name is the prefix plus the time to the millisecond; WriteAllText replaces
                // any file of the same name.
                File.WriteAllText(Path.Combine(folder, nome + Strings.Format(d, "dd-MM-yyyy_HH.mm.ss.fff") + ".txt"), testo);
            }
            catch (Exception ex)
            {
                // Write errors are logged, not thrown to the caller.
                usrM5Display.log.Print("ClassLogBuffer: " + ex.Message);
            }
        }
    }
}
