// Stand-in for the M5 controller (a device): its file store and the file transfer on TCP port
// 10021 of 127.0.0.1. FRCVE=<name> (upload) or FSEND=<name> (download) on the command channel
// prepares a transfer; the PC then connects to 10021 within 20 s and writes the file's raw bytes
// (upload, ended by closing) or reads them (download; the device closes after the last byte).
// FTSTA tells the state: 220 waiting for the connection, 225 transferring, 226 done; 201 no
// transfer, 203 no connection in time, 204 connection lost. The device writes its events
// (settings changed, files received) in its own file EVENTS.TXT.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace M5Device
{
    public partial class Device
    {
        public const int FilePort = 10021;
        private const int AttesaConnessioneMs = 20000;

        private readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        private string ftNome;
        private bool ftUpload;
        private DateTime ftScadenza;
        private int ftCodice = 201;
        private string ftTesto = "FT NO TRANSFER";

        private static bool _fileAvviato;

        partial void StartFiles(string[] args)
        {
            lock (PortiLock)
            {
                if (_fileAvviato)
                    return;
                _fileAvviato = true;
                Device d = _deviceCanali;
                TcpListener l = Ascolta(FilePort);
                var th = new Thread(() =>
                {
                    while (true)
                    {
                        TcpClient c = l.AcceptTcpClient();
                        new Thread(() => d.Trasferisci(c)) { IsBackground = true }.Start();
                    }
                });
                th.IsBackground = true;
                th.Start();
            }
        }

        private string PreparaUpload(string nome, out int codice)
        {
            Prepara(nome, true);
            codice = 222;
            return "FT UPLOAD READY";
        }

        private string PreparaDownload(string nome, out int codice)
        {
            if (!files.TryGetValue(nome, out byte[] dati))
            {
                codice = 207;
                return "FT FILE OPEN ERR";
            }
            if (dati.Length == 0)
            {
                codice = 208;
                return "FT NULL SIZE";
            }
            Prepara(nome, false);
            codice = 221;
            return "FT DOWNLOAD READY [" + dati.Length + "]";
        }

        private void Prepara(string nome, bool upload)
        {
            ftNome = nome;
            ftUpload = upload;
            ftScadenza = DateTime.Now.AddMilliseconds(AttesaConnessioneMs);
            Stato(220, "FT WAITING CONNECTION");
        }

        private string StatoTrasferimento(int n)
        {
            if (ftCodice == 220 && DateTime.Now > ftScadenza)
            {
                ftNome = null;
                Stato(203, "FT CONNECTION TIMEOUT");
            }
            return n + "," + ftCodice + ":" + ftTesto;
        }

        private void Stato(int codice, string testo)
        {
            ftCodice = codice;
            ftTesto = testo;
        }

        /// <summary>Appends one line to EVENTS.TXT: "dd/MM/yyyy HH:mm:ss text". Call with Lock held.</summary>
        private void AggiungiEvento(string testo)
        {
            files.TryGetValue("EVENTS.TXT", out byte[] vecchio);
            byte[] riga = Encoding.ASCII.GetBytes((DateTime.Now + offsetOrologio).ToString("dd/MM/yyyy HH:mm:ss") + " " + testo + "\r\n");
            var nuovo = new byte[(vecchio?.Length ?? 0) + riga.Length];
            vecchio?.CopyTo(nuovo, 0);
            riga.CopyTo(nuovo, nuovo.Length - riga.Length);
            files["EVENTS.TXT"] = nuovo;
        }

        private void Trasferisci(TcpClient c)
        {
            string nome;
            bool upload;
            lock (Lock)
            {
                nome = ftCodice == 220 && DateTime.Now <= ftScadenza ? ftNome : null;
                upload = ftUpload;
                if (nome != null)
                    Stato(225, "FT TRANSFER IN PROGRESS");
            }
            using (c)
            {
                if (nome == null)
                    return;
                try
                {
                    NetworkStream s = c.GetStream();
                    if (upload)
                    {
                        c.ReceiveTimeout = AttesaConnessioneMs;
                        var ms = new MemoryStream();
                        s.CopyTo(ms);
                        lock (Lock)
                        {
                            files[nome] = ms.ToArray();
                            AggiungiEvento("FILE RECEIVED " + nome + " " + ms.Length + " bytes");
                            Stato(226, "FT TRANSFER COMPLETE");
                        }
                    }
                    else
                    {
                        byte[] dati;
                        lock (Lock)
                            dati = files[nome];
                        s.Write(dati, 0, dati.Length);
                        c.Client.Shutdown(SocketShutdown.Send);
                        lock (Lock)
                            Stato(226, "FT TRANSFER COMPLETE");
                    }
                }
                catch (Exception)
                {
                    lock (Lock)
                        Stato(204, "FT TRANSFER ABORTED");
                }
            }
        }
    }
}
