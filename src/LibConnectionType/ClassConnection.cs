using System;
using System.IO;
using LibPaths;
using LibRasBook;

namespace LibConnectionType
{
    /// <summary>
    /// How Renrorix reaches the M5. The values are settings, read from Connection.ini in the
    /// program's app-data folder when the class is created.
    /// </summary>
    public class ClassConnection
    {
        public enum enumTipoConn
        {
            USB,
            Custom,
            Ip,
            Internet
        }

        private const string Sezione = "Connection";

        public enumTipoConn TipoCon { get; set; }
        public string PhoneBookFile { get; set; }
        public string AddressIp { get; set; }
        public bool LtermOnClose { get; set; }

        public ClassConnection()
        {
            var ini = new ClassIni(NomeFileIni());
            TipoCon = Enum.TryParse(Leggi(ini, "TipoCon"), true, out enumTipoConn tipo) ? tipo : enumTipoConn.USB;
            PhoneBookFile = Leggi(ini, "PhoneBookFile");
            AddressIp = Leggi(ini, "AddressIp");
            LtermOnClose = bool.TryParse(Leggi(ini, "LtermOnClose"), out bool lterm) && lterm;
        }

        private static string NomeFileIni()
        {
            return Path.Combine(ClassPATH.CreaDirAppdataRenrorix() ?? "", "Connection.ini");
        }

        private static string Leggi(ClassIni ini, string key)
        {
            string value = "";
            ini.GetValue(Sezione, key, ref value);
            return value;
        }

        /// <summary>
        /// Writes LtermOnClose back; the other settings are written as they stand.
        /// </summary>
        public void SaveLterm()
        {
            File.WriteAllText(NomeFileIni(), "[" + Sezione + "]\r\nTipoCon=" + TipoCon + "\r\nPhoneBookFile=" + PhoneBookFile + "\r\nAddressIp=" + AddressIp + "\r\nLtermOnClose=" + LtermOnClose + "\r\n");
        }
    }
}
