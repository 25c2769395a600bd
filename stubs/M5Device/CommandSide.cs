// Stand-in for the M5 controller (a device): its command channel, TCP port 10022 on 127.0.0.1.
// A request is one line of MCPI commands joined by ';' ended by CR (a LF is ignored); the reply
// is one field per command, joined by ';', ended by ETX (0x03). Fields: a value for a query
// (KEY? or a bare KEY), "<n>,<code>:<TEXT>" for the rest, n being the command's place in the
// line (1-based). Errors: 101 MCPI MNEMONIC CODE NOT VALID, 102 MCPI PARAMETER ERROR,
// 103 MCPI ACCESS CODE NOT VALID, 104 MCPI ACCESS LEVEL NOT VALID. ACODE=<code> raises the access
// level for the rest of its line (code 1111: level 1, 2222: level 2); FLIST gives each
// mnemonic's level. The device keeps its state: settings written with KEY=value
// are read back with KEY?, the lists (CFLST, HFLST, FSLST, QSLST, FLIST) are made from it, the
// clock (DTIME, RTCAC) runs from the PC's clock plus the offset set.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace M5Device
{
    public partial class Device
    {
        public const int CommandPort = 10022;
        private const string FormatoOra = "yyyy/MM/dd-HH:mm:ss";

        /// <summary>One mnemonic: its access level ("All", "0", "1", "2"), menu, description,
        /// the format answered to KEY=? and whether it is a setting (kept in impostazioni).</summary>
        private class Mnemonico
        {
            public string Nome, Livello, Menu, Desc, Formato;
            public bool Impostazione, SoloLettura, Nascosta;
        }

        /// <summary>One function of the M5, enabled (FSLST) and/or in the quick start (QSLST).</summary>
        private class Funzione
        {
            public int Codice;
            public string Nome, Menu, Display, Desc;
            public bool Abilitata, QuickStart;
        }

        private readonly List<Mnemonico> mnemonici = new List<Mnemonico>();
        private readonly Dictionary<string, string> impostazioni = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly List<Funzione> funzioni = new List<Funzione>();
        private readonly Dictionary<string, int> codiciAccesso = new Dictionary<string, int> { { "1111", 1 }, { "2222", 2 } };
        private TimeSpan offsetOrologio = TimeSpan.Zero;
        private readonly Dictionary<int, int> campioni = new Dictionary<int, int>();

        partial void StartCommand(string[] args)
        {
            void M(string nome, string livello, string menu, string desc, string formato = "", bool imp = false, bool soloLettura = false, bool nascosta = false, string valore = null)
            {
                mnemonici.Add(new Mnemonico { Nome = nome, Livello = livello, Menu = menu, Desc = desc, Formato = formato, Impostazione = imp, SoloLettura = soloLettura, Nascosta = nascosta });
                if (valore != null)
                    impostazioni[nome] = valore;
            }
            M("ACODE", "All", "System", "Access code for the rest of the line", "NNNN");
            M("LTERM", "All", "System", "End of the session");
            M("MODSV", "0", "Info", "Model and software version", "TEXT", true, true, valore: "M5SIM 1.0");
            M("SRNUM", "0", "Info", "Serial number", "TEXT", true, true, valore: "12345678");
            M("ALARM", "0", "Info", "Alarm state", "0..1", true, true, valore: "0");
            M("DTIME", "1", "Clock", "Date and time", "YYYY/MM/DD-hh:mm:ss");
            M("RTCAC", "1", "Clock", "Clock calibration", "-999..999", true, valore: "0");
            M("ATSIC", "1", "Setup", "Automatic switch-off", "0..1", true, valore: "0");
            M("SSTBY", "1", "Setup", "Stand-by time", "0..3600", true, valore: "600");
            M("LANGU", "0", "Setup", "Language", "0..3", true, valore: "0");
            M("CONTR", "0", "Setup", "Display contrast", "0..100", true, valore: "50");
            M("PWRON", "2", "Setup", "Power-on counter", "0..65535", true, nascosta: true, valore: "0");
            M("MBRMD", "0", "Buffer", "Buffer mode", "0..1", true, valore: "0");
            M("SEQNB", "0", "Buffer", "Buffer sequence for MBUFF", "1..3", true, valore: "1");
            M("MBUFF", "0", "Buffer", "Samples of the sequence SEQNB");
            M("FRVTU", "0", "Buffer", "Samples taken", "0..", true, true, valore: "0");
            M("FRVBX", "0", "Buffer", "Samples in the box", "0..", true, true, valore: "0");
            M("FRCVE", "0", "Files", "Receive a file on TCP 10021", "8.3 NAME");
            M("FSEND", "0", "Files", "Send a file on TCP 10021", "8.3 NAME");
            M("FTSTA", "0", "Files", "File transfer status");
            M("CFLST", "0", "Lists", "Configuration list");
            M("HFLST", "2", "Lists", "Hidden configuration list");
            M("FSLST", "1", "Lists", "Enabled function list");
            M("QSLST", "1", "Lists", "Quick start function list");
            M("FLIST", "0", "Lists", "Function list");
            M("FNESS", "1", "Functions", "Function to enable (then NAME=0/1)", "CODE");
            M("QSFNS", "1", "Functions", "Function for the quick start (then NAME=0/1)", "CODE");
            M("FWUPD", "2", "System", "Firmware update", "LOADER");
            funzioni.Add(new Funzione { Codice = 1, Nome = "DISPLAY", Menu = "View", Display = "Display", Desc = "Live display", Abilitata = true, QuickStart = true });
            funzioni.Add(new Funzione { Codice = 2, Nome = "DATALOG", Menu = "Data", Display = "Datalogger", Desc = "Daily datalogger files", Abilitata = true });
            funzioni.Add(new Funzione { Codice = 3, Nome = "SENSVER", Menu = "Data", Display = "Sensor verify", Desc = "Sensor check report" });
            funzioni.Add(new Funzione { Codice = 4, Nome = "EVENTS", Menu = "Data", Display = "Events", Desc = "Event log", Abilitata = true, QuickStart = true });

            lock (PortiLock)
            {
                if (_deviceCanali != null)
                    return;
                _deviceCanali = this;
                TcpListener l = Ascolta(CommandPort);
                var th = new Thread(() =>
                {
                    while (true)
                    {
                        TcpClient c = l.AcceptTcpClient();
                        new Thread(() => ServiComandi(c)) { IsBackground = true }.Start();
                    }
                });
                th.IsBackground = true;
                th.Start();
            }
        }

        /// <summary>
        /// One command and one file listener per process: they answer for the device started
        /// first, so its state holds for the whole run even when a test starts another device.
        /// </summary>
        private static Device _deviceCanali;
        private static readonly object PortiLock = new object();

        /// <summary>Listens on 127.0.0.1:port; a port held for a moment by another run is tried again for up to a minute.</summary>
        private static TcpListener Ascolta(int port)
        {
            for (int i = 0; ; i++)
            {
                var l = new TcpListener(IPAddress.Loopback, port);
                try
                {
                    l.Start();
                    return l;
                }
                catch (SocketException) when (i < 120)
                {
                    Thread.Sleep(500);
                }
            }
        }

        private void ServiComandi(TcpClient c)
        {
            try
            {
                using (c)
                {
                    NetworkStream s = c.GetStream();
                    var riga = new List<byte>();
                    int b;
                    while ((b = s.ReadByte()) >= 0)
                    {
                        if (b == 0x0A)
                            continue;
                        if (b != 0x0D)
                        {
                            riga.Add((byte)b);
                            continue;
                        }
                        string cmd = Encoding.GetEncoding(28591).GetString(riga.ToArray());
                        riga.Clear();
                        byte[] rx = Encoding.GetEncoding(28591).GetBytes(Esegui(cmd) + (char)0x03);
                        s.Write(rx, 0, rx.Length);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>Runs one line of commands and gives the reply text.</summary>
        public string Esegui(string riga)
        {
            lock (Lock)
            {
                LastCommand = riga;
                int livello = 0;
                int funzione = 0;
                string ultimo = "";
                var campi = new List<string>();
                List<string> cmds = Dividi(riga);
                for (int i = 0; i < cmds.Count; i++)
                    campi.Add(EseguiUno(cmds[i], i + 1, ref livello, ref funzione, ref ultimo));
                return string.Join(";", campi);
            }
        }

        /// <summary>Splits on ';' outside '...'.</summary>
        private static List<string> Dividi(string riga)
        {
            var l = new List<string>();
            var sb = new StringBuilder();
            bool apice = false;
            foreach (char ch in riga)
            {
                if (ch == '\'')
                    apice = !apice;
                if (ch == ';' && !apice)
                {
                    l.Add(sb.ToString());
                    sb.Clear();
                }
                else
                {
                    sb.Append(ch);
                }
            }
            l.Add(sb.ToString());
            return l;
        }

        private string EseguiUno(string cmd, int n, ref int livello, ref int funzione, ref string ultimo)
        {
            string Esito(int codice, string testo) => n + "," + codice + ":" + testo;
            string erroreParametro = Esito(102, "MCPI PARAMETER ERROR");

            cmd = cmd.Trim();
            int commento = cmd.IndexOf(":'");
            if (commento >= 0)
                cmd = cmd.Substring(0, commento).Trim();
            int uguale = cmd.IndexOf('=');
            string nome = (uguale >= 0 ? cmd.Substring(0, uguale) : cmd.TrimEnd('?')).Trim().ToUpperInvariant();
            string valore = uguale >= 0 ? cmd.Substring(uguale + 1).Trim() : null;
            string precedente = ultimo;
            ultimo = nome;

            // NAME=0/1 right after FNESS=<code> or QSFNS=<code>: the flag of that function.
            int scelta = funzione;
            Funzione f = funzioni.FirstOrDefault(x => x.Nome == nome && x.Codice == scelta);
            if (f != null && valore != null && (precedente == "FNESS" || precedente == "QSFNS"))
            {
                if (valore != "0" && valore != "1")
                    return erroreParametro;
                if (precedente == "FNESS")
                    f.Abilitata = valore == "1";
                else
                    f.QuickStart = valore == "1";
                return Esito(0, "OK");
            }

            Mnemonico m = mnemonici.FirstOrDefault(x => x.Nome == nome);
            if (m == null)
                return Esito(101, "MCPI MNEMONIC CODE NOT VALID");
            if (nome == "ACODE")
            {
                if (valore == null || !codiciAccesso.TryGetValue(valore, out int l))
                    return Esito(103, "MCPI ACCESS CODE NOT VALID");
                livello = l;
                return Esito(0, "OK");
            }
            if (m.Livello != "All" && int.Parse(m.Livello) > livello)
                return Esito(104, "MCPI ACCESS LEVEL NOT VALID");
            if (valore == "?")
                return m.Formato;

            switch (nome)
            {
                case "LTERM":
                    return valore == null ? Esito(0, "OK") : erroreParametro;
                case "DTIME":
                    if (valore == null)
                        return (DateTime.Now + offsetOrologio).ToString(FormatoOra, CultureInfo.InvariantCulture);
                    if (!DateTime.TryParseExact(valore, FormatoOra, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime ora))
                        return erroreParametro;
                    offsetOrologio = ora - DateTime.Now;
                    AggiungiEvento("DTIME=" + valore);
                    return Esito(0, "OK");
                case "MBUFF":
                    return valore == null ? Campioni() : erroreParametro;
                case "FRCVE":
                case "FSEND":
                    if (!NomeFile83(valore))
                        return erroreParametro;
                    string pronto = nome == "FRCVE" ? PreparaUpload(valore, out int codice) : PreparaDownload(valore, out codice);
                    return Esito(codice, pronto);
                case "FTSTA":
                    return valore == null ? StatoTrasferimento(n) : erroreParametro;
                case "CFLST":
                case "HFLST":
                    return valore == null ? Righe(mnemonici.Where(x => x.Impostazione && !x.SoloLettura && x.Nascosta == (nome == "HFLST") && impostazioni.ContainsKey(x.Nome)).Select(x => x.Nome + "=" + impostazioni[x.Nome])) : erroreParametro;
                case "FSLST":
                    return valore == null ? Righe(funzioni.Select(x => "FNESS=" + x.Codice + ";" + x.Nome + "=" + (x.Abilitata ? 1 : 0) + "," + x.Menu + "," + x.Display + "," + x.Desc)) : erroreParametro;
                case "QSLST":
                    return valore == null ? Righe(funzioni.Select(x => "QSFNS=" + x.Codice + ";" + x.Nome + "=" + (x.QuickStart ? 1 : 0) + "," + x.Menu + "," + x.Display + "," + x.Desc)) : erroreParametro;
                case "FLIST":
                    return valore == null ? Righe(mnemonici.Select(x => x.Nome + "," + x.Livello + "," + x.Menu + "," + x.Desc)) : erroreParametro;
                case "FNESS":
                case "QSFNS":
                    if (valore == null || !int.TryParse(valore, out int codiceF) || funzioni.All(x => x.Codice != codiceF))
                        return erroreParametro;
                    funzione = codiceF;
                    return Esito(0, "OK");
                case "RTCAC":
                    // Read back as N:R (the calibration, then the reverse-polarity update).
                    if (valore == null)
                        return impostazioni[nome] + ":0";
                    break;
                case "FWUPD":
                    if (valore != "LOADER")
                        return erroreParametro;
                    AggiungiEvento("FWUPD=LOADER");
                    return Esito(0, "OK");
            }

            if (valore == null)
                return impostazioni.TryGetValue(nome, out string v) ? v : "";
            if (m.SoloLettura || valore == "" || !ValoreValido(m.Formato, valore))
                return erroreParametro;
            impostazioni[nome] = valore;
            if (m.Menu != "Buffer")
                AggiungiEvento(nome + "=" + valore);
            return Esito(0, "OK");
        }

        /// <summary>A value in a "min..max" format must be a whole number in that range.</summary>
        private static bool ValoreValido(string formato, string valore)
        {
            string[] r = formato.Split(new[] { ".." }, StringSplitOptions.None);
            if (r.Length != 2)
                return true;
            if (!long.TryParse(valore, out long x))
                return false;
            return (r[0] == "" || x >= long.Parse(r[0])) && (r[1] == "" || x <= long.Parse(r[1]));
        }

        private static bool NomeFile83(string nome)
        {
            if (string.IsNullOrEmpty(nome) || nome.IndexOfAny(new[] { '/', '\\', ':', ';', '*', '?' }) >= 0)
                return false;
            string[] p = nome.Split('.');
            return p.Length <= 2 && p[0].Length >= 1 && p[0].Length <= 8 && (p.Length == 1 || p[1].Length <= 3);
        }

        private static string Righe(IEnumerable<string> righe)
        {
            return string.Join("\r\n", righe);
        }

        /// <summary>
        /// MBUFF? of the sequence SEQNB: "L,rec..." in hex, L = 1, one record of 2L+1 tokens: the
        /// sample number and two readings taken from the device's clock. Each read counts FRVTU on.
        /// </summary>
        private string Campioni()
        {
            int seq = int.Parse(impostazioni["SEQNB"]);
            campioni.TryGetValue(seq, out int k);
            campioni[seq] = ++k;
            impostazioni["FRVTU"] = (long.Parse(impostazioni["FRVTU"]) + 1).ToString();
            impostazioni["FRVBX"] = campioni.Values.Sum().ToString();
            int ms = (int)((DateTime.Now + offsetOrologio).TimeOfDay.TotalMilliseconds);
            int mode = impostazioni["MBRMD"] == "1" ? 2 : 1;
            return "1," + k.ToString("X") + "," + ((ms / 10 * seq) & 0xFFF).ToString("X") + "," + ((ms * mode) & 0xFFF).ToString("X");
        }
    }
}
