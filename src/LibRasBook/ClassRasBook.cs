using System;
using System.Collections.Generic;
using System.IO;

namespace LibRasBook
{
    /// <summary>
    /// The RAS phonebook (.pbk): an INI file with one [section] per entry, holding the modem's
    /// Port= (COM port) and Device= (modem name) lines.
    /// </summary>
    public class ClassRasBook
    {
        public class classEntry
        {
            public string EntryName = "";
            public string ComPort = "";
            public string Device = "";
        }

        /// <summary>
        /// The phonebook of the M5 entries, CommonApplicationData\M5\M5.pbk; the M5 folder is
        /// created when missing.
        /// </summary>
        public static string CreaPathPhonebook()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "M5");
            try
            {
                Directory.CreateDirectory(path);
            }
            catch (Exception)
            {
            }
            return Path.Combine(path, "M5.pbk");
        }

        /// <summary>
        /// The entries of the M5 phonebook.
        /// </summary>
        public List<classEntry> GetEntryList()
        {
            return GetFileEntryList(CreaPathPhonebook());
        }

        /// <summary>
        /// The entries of the phonebook with their COM port and device; an empty list when the file
        /// is missing or unreadable.
        /// </summary>
        public List<classEntry> GetFileEntryList(string phonebook)
        {
            List<classEntry> list = new List<classEntry>();
            ClassIni ini = new ClassIni(phonebook);
            List<string> entries = ini.GetEntries();
            if (entries == null)
                return list;
            foreach (string name in entries)
            {
                classEntry entry = new classEntry();
                entry.EntryName = name.Trim();
                ini.GetValue(entry.EntryName, "Port", ref entry.ComPort);
                ini.GetValue(entry.EntryName, "Device", ref entry.Device);
                list.Add(entry);
            }
            return list;
        }
    }
}
