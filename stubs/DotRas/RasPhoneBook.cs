// Stand-in for the DotRas library (a wrapper of Windows RAS, an OS service that cannot run here):
// the phonebook. A phonebook is an INI file of entries [EntryName] with the plain .pbk keys
// (Device=, DEVICE=, Port=, PhoneNumber=, IpAddress=, ...); only the members Renrorix calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace DotRas
{
    public enum RasPhoneBookType
    {
        User,
        AllUsers
    }

    public class RasEntry
    {
        public string Name { get; internal set; }
        public int TcpWindowSize { get; internal set; }
        public int IdleDisconnectSeconds { get; internal set; }
        public int HangUpExtraPercent { get; internal set; }
        public IPAddress IPAddress { get; internal set; }

        /// <summary>The entry's keys as written in the file (the .pbk keys are case-sensitive: Device is the device's name, DEVICE its type).</summary>
        internal Dictionary<string, string> Keys = new Dictionary<string, string>(StringComparer.Ordinal);

        internal string Key(string key)
        {
            return Keys.TryGetValue(key, out string v) ? v : "";
        }

        private int Intero(string key)
        {
            return int.TryParse(Key(key), out int n) ? n : 0;
        }

        internal void Completa()
        {
            TcpWindowSize = Intero("TcpWindowSize");
            IdleDisconnectSeconds = Intero("IdleDisconnectSeconds");
            HangUpExtraPercent = Intero("HangUpExtraPercent");
            IPAddress = IPAddress.TryParse(Key("IpAddress"), out IPAddress ip) ? ip : IPAddress.Any;
        }
    }

    public class RasPhoneBook : IDisposable
    {
        public List<RasEntry> Entries { get; } = new List<RasEntry>();

        public string Path { get; private set; }

        public void Open(string phoneBookPath)
        {
            Path = phoneBookPath;
            Entries.Clear();
            Entries.AddRange(Leggi(phoneBookPath));
        }

        /// <summary>The user's phonebook, as Windows keeps it under the application data.</summary>
        public static string GetPhoneBookPath(RasPhoneBookType phoneBookType)
        {
            Environment.SpecialFolder f = phoneBookType == RasPhoneBookType.User ? Environment.SpecialFolder.ApplicationData : Environment.SpecialFolder.CommonApplicationData;
            return System.IO.Path.Combine(Environment.GetFolderPath(f), "Microsoft", "Network", "Connections", "Pbk", "rasphone.pbk");
        }

        /// <summary>Throws RasException when the file cannot be read.</summary>
        internal static List<RasEntry> Leggi(string path)
        {
            string[] righe;
            try
            {
                righe = File.ReadAllLines(path);
            }
            catch (Exception ex)
            {
                throw new RasException(ex.Message + " (phonebook \"" + path + "\")");
            }
            var entries = new List<RasEntry>();
            RasEntry e = null;
            foreach (string r in righe)
            {
                string riga = r.Trim();
                if (riga.StartsWith("[") && riga.EndsWith("]"))
                {
                    e = new RasEntry { Name = riga.Substring(1, riga.Length - 2) };
                    entries.Add(e);
                }
                else if (e != null && riga.IndexOf('=') > 0)
                {
                    string k = riga.Substring(0, riga.IndexOf('=')).Trim();
                    if (!e.Keys.ContainsKey(k))
                        e.Keys[k] = riga.Substring(riga.IndexOf('=') + 1).Trim();
                }
            }
            foreach (RasEntry x in entries)
                x.Completa();
            return entries;
        }

        public void Dispose()
        {
        }
    }
}
