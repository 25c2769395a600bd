/*
 * Tracks the USB serial ports returned by ClassMdmInstall.GetFTDIPlugged, matches each one to a
 * modem device and a dial-up phonebook entry, and chooses one of them as the active port.
 * GetActiveEntryNameAndActiveCom runs each poll. It reads the phonebook entries and calls
 * AggiornaListaComAttive, which rebuilds _listComRas, compares it with the previous snapshot,
 * classifies the change and redraws the list controls. SelezionaUsbAttiva then picks the active
 * port, after which ComChanged may be raised and the status bar is updated. Plugged ports that
 * lack a driver or an entry trigger yes/no prompts and the InstallDriver event. The port lists and
 * the current and previous active records are instance state shared across calls, so
 * GetFirstEntryActiveByComActive and the Active properties reflect only the most recent poll.
 */
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Management;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.IO.Ports;
using System.IO;
using System.Windows.Forms;
using System.Drawing.Imaging;
using LibPaths;
using LibM5;
using LibRasBook;
using static LibRasBook.ClassRasBook;
using Microsoft.VisualBasic;
using LibM5DriverInstall;
using LibConnectionType;

namespace Renrorix
{
    public class ClassGestioneUsb
    {
        #region "structures"

        /// <summary>
        /// Record for one scanned port: its COM name, the device and phonebook entry matched to it,
        /// and flags for whether that driver and that entry exist. Lists of these records are
        /// compared between polls to detect plug, unplug and configuration changes.
        /// </summary>
        public class classUsbRas : ICloneable
        {
            public string ComPort;
            public string Device;
            public bool Plugged;
            public string EntryName;
            public bool MdmInstalled;
            public bool RasCreated;
            /// <summary>
            /// Filled from the port scan but not compared by IsUguale, so a change in the friendly
            /// name alone does not count as a change.
            /// </summary>
            public string FriendlyName;

            /// <summary>
            /// All strings start empty rather than null, so Trim and comparison calls on a fresh
            /// record do not throw. An empty EntryName is what the status-bar logic treats as "no
            /// active modem".
            /// </summary>
            public classUsbRas()
            {
                ComPort = "";
                Device = "";
                Plugged = false;
                EntryName = "";
                MdmInstalled = false;
                RasCreated = false;
                FriendlyName = "";
            }
            /// <summary>
            /// Copies a list by cloning each element, so later edits to the copy's items leave the
            /// original items alone. An empty list gives an empty copy. A null argument makes
            /// lold.Count throw; the exception is swallowed and null is returned.
            /// </summary>
            public static List<classUsbRas> CopiaLista(List<classUsbRas> lold)
            {
                List<classUsbRas> x = default;

                try
                {


                    List<classUsbRas> temp = new List<classUsbRas>();
                    int i;
                    int loopTo;
                    loopTo = lold.Count - 1;
                    for (i = 0; i <= loopTo; i++)
                    {
                        classUsbRas cup = (classUsbRas)lold[i].Clone();
                        temp.Add(cup);
                    }

                    x = temp;
                }
                catch (Exception ex)
                {
                    ProjectData.SetProjectError(ex);
                    ProjectData.ClearProjectError();
                }

                return x;
            }
            /// <summary>
            /// Order-sensitive, element-by-element equality of two port lists. Returns false if
            /// either list is null or empty, so two empty lists are reported as different. As a
            /// result, a poll whose new list is empty always counts as a change in
            /// AggiornaListaComAttive.
            /// </summary>
            public static bool IsUguale(List<classUsbRas> la, List<classUsbRas> lb)
            {
                bool x = default;

                try
                {


                    if (la == null)
                    {
                        x = false;
                        return x;
                    }

                    if (lb == null)
                    {
                        x = false;
                        return x;
                    }

                    if (la.Count == 0 | lb.Count == 0)
                    {
                        x = false;
                        return x;
                    }

                    if (la.Count != lb.Count)
                    {
                        x = false;
                        return x;
                    }

                    int i;
                    int loopTo;
                    loopTo = la.Count - 1;
                    // The comparison is positional: the same ports listed in a different order
                    // compare as unequal.
                    for (i = 0; i <= loopTo; i++)
                    {
                        if (!IsUguale(la[i], lb[i]))
                        {
                            x = false;
                            return x;
                        }
                    }

                    x = true;
                }
                catch (Exception ex)
                {
                    ProjectData.SetProjectError(ex);
                    ProjectData.ClearProjectError();
                }

                return x;
            }

            /// <summary>
            /// Field-by-field equality using binary (case-sensitive) string comparison.
            /// FriendlyName is left out. A null argument throws inside the try, and the method
            /// returns false.
            /// </summary>
            public static bool IsUguale(classUsbRas a, classUsbRas b)
            {
                bool x = default;

                try
                {

                    // All six terms are evaluated and any mismatch gives false. Example: same port
                    // and entry but Plugged true versus false gives false, which is how plugging
                    // or unplugging a known port is detected.
                    x = Operators.CompareString(a.ComPort, b.ComPort, false) == 0 & Operators.CompareString(a.Device, b.Device, false) == 0 & a.Plugged == b.Plugged & Operators.CompareString(a.EntryName, b.EntryName, false) == 0 & a.MdmInstalled == b.MdmInstalled & a.RasCreated == b.RasCreated;
                }
                catch (Exception ex)
                {
                    ProjectData.SetProjectError(ex);
                    ProjectData.ClearProjectError();
                }

                return x;

            }

            /// <summary>
            /// Shallow copy. The fields are only strings and bools, and strings are immutable, so
            /// changing a field on the copy never affects the original.
            /// </summary>
            public object Clone()
            {
                return this.MemberwiseClone();
            }
        }
        #endregion



        #region "events"
        /// <summary>
        /// Raised with the text listing the ports that lack a driver or an entry, after the user
        /// answers Yes to a prompt in AggiornaListaComAttive. Both prompts pass only this text, so
        /// the text is what tells the two cases apart.
        /// </summary>
        public delegate void InstallDriverEventHandler(string desc);

        public event InstallDriverEventHandler InstallDriver;
        /// <summary>
        /// Raised from GetActiveEntryNameAndActiveCom with the newly chosen active port record.
        /// </summary>
        public delegate void ComChangedEventHandler(classUsbRas usb);

        public event ComChangedEventHandler ComChanged;
        #endregion

        #region "fields"

        /// <summary>
        /// Result of the previous poll. AggiornaListaComAttive compares it with _listComRas to
        /// decide whether anything changed and counts its plugged ports.
        /// </summary>
        List<classUsbRas> _listComRasOld = new List<classUsbRas>();
        /// <summary>
        /// Result of the latest poll, one record per scanned port. It is also read by
        /// GetFirstEntryActiveByComActive, which has no other source of port state.
        /// </summary>
        List<classUsbRas> _listComRas = new List<classUsbRas>();
        /// <summary>
        /// Copy of the active port taken at the end of every non-empty-phonebook poll. It is used
        /// to decide whether a new selection changed the port, and SelezionaUsbAttiva returns it
        /// when its dialog ends without a selection.
        /// </summary>
        classUsbRas _lastUsbActiveOld = new classUsbRas();
        /// <summary>
        /// Current active port. The Active properties read it; a record with empty strings means no
        /// port is active.
        /// </summary>
        classUsbRas _lastUsbActive = new classUsbRas();
        /// <summary>
        /// Only one of _lst and _lstV is assigned, depending on the constructor used; the other
        /// stays null but is still handed to the Safe helpers on every redraw.
        /// </summary>
        ListBox _lst;
        ListViewNF _lstV;
        usrbar _usbar;
        ToolStripMenuItem _MenuChangeUsb;
        public Form ParentForm;
        /// <summary>
        /// Set by ResetUsb and consumed on the next poll that has a non-empty previous list.
        /// </summary>
        bool _resetUsb = false;
        /// <summary>
        /// True only while GetActiveEntryNameAndActiveCom is running; its finally block clears it.
        /// </summary>
        bool _isBusy = false;
        /// <summary>
        /// Connection type that decides whether the status bar is switched off when no entry is
        /// active.
        /// </summary>
        ClassConnection _connType;
        /// <summary>
        /// Outcome of one poll, produced by AggiornaListaComAttive and handled by the switch in
        /// GetActiveEntryNameAndActiveCom. The plug and unplug values lead to a new selection,
        /// UsbUnpluggedNonePresent and NoEntryInstalled clear the active port, and the rest keep
        /// it.
        /// </summary>
        public enum enumChanged
        {
            UsbPluggedOnlyOnePresent,
            UsbPluggedMorePresent,
            UsbUnpluggedOnlyOnePresent,
            UsbUnpluggedMorePresent,
            UsbUnpluggedNonePresent,
            MissMdmDriver,
            MissRas,
            NoEntryInstalled,
            None
        }
        #endregion

        #region "constructors"

        /// <summary>
        /// ListBox variant: _lstV and the change-port menu item remain null.
        /// </summary>
        public ClassGestioneUsb(ListBox lst, usrbar usbar, ClassConnection connType)
        {

            try
            {

                _lst = lst;
                _usbar = usbar;
                _connType = connType;

            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// ListView variant without the change-port menu item.
        /// </summary>
        public ClassGestioneUsb(ListViewNF lst, usrbar usbar, ClassConnection connType)
        {

            try
            {

                _lstV = lst;
                _usbar = usbar;
                _connType = connType;

            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// ListView variant that also takes the menu item enabled by VisualizzaCheckUsbMenu when
        /// more than one port is plugged.
        /// </summary>
        public ClassGestioneUsb(ListViewNF lst, usrbar usbar, ClassConnection connType, ToolStripMenuItem MenuChangeUsb)
        {

            try
            {

                _lstV = lst;
                _usbar = usbar;
                _connType = connType;
                _MenuChangeUsb = MenuChangeUsb;

            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
        }
        #endregion

        /// <summary>
        /// Requests a full re-evaluation on the next poll. When the previous list is non-empty, the
        /// next poll empties it, so the old plugged count becomes 0 and every plugged port counts
        /// as newly plugged. Example: with two ready ports plugged, the next poll reports
        /// UsbPluggedMorePresent and the selection dialog appears again even though nothing
        /// physically changed.
        /// </summary>
        public void ResetUsb()
        {

            try
            {

                _resetUsb = true;
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// Port of the active record, or "" when the record is null.
        /// </summary>
        public string LastComActive
        {
            get
            {
                if (_lastUsbActive is null) return "";
                return _lastUsbActive.ComPort;
            }

        }

        /// <summary>
        /// Entry name of the active record. This is the value GetActiveEntryNameAndActiveCom
        /// returns.
        /// </summary>
        public string EntryNameActive
        {
            get
            {

                if (_lastUsbActive is null) return "";
                return _lastUsbActive.EntryName;
            }


        }

        public string DeviceActive
        {
            get
            {

                if (_lastUsbActive is null) return "";
                return _lastUsbActive.Device;
            }


        }

        /// <summary>
        /// Returns the first entry whose ComPort matches the given port after both are trimmed and
        /// upper-cased, so " com3" matches "COM3". Returns null when the list is null, empty or has
        /// no match. Later entries for the same port are ignored.
        /// </summary>
        private classEntry CercaEntry(string ComPort, List<classEntry> EntryList)
        {

            classEntry x = default;

            try
            {


                if (EntryList is object && EntryList.Count > 0)
                {
                    int i;
                    int loopTo;
                    loopTo = EntryList.Count - 1;
                    for (i = 0; i <= loopTo; i++)
                    {
                        if (Operators.CompareString(EntryList[i].ComPort.Trim().ToUpper(), ComPort.Trim().ToUpper(), false) == 0)
                        {
                            x = EntryList[i];
                            return x;
                        }
                    }
                }

                x = null;
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }

            return x;

        }

        /// <summary>
        /// Builds one record per scanned port, copying its name, plugged state and friendly name,
        /// then filling Device and EntryName from the matching phonebook entry. Ports without a
        /// match keep empty strings, which the steps below turn into placeholder texts.
        /// </summary>
        private List<classUsbRas> ComponiUsbRas(List<ClassMdmInstall.classPortPlugged> lstComAct, List<classEntry> EntryList)
        {
            List<classUsbRas> x = default;

            try
            {
                List<classUsbRas> temp = new List<classUsbRas>();


                int i;
                int loopTo;
                loopTo = lstComAct.Count - 1;
                for (i = 0; i <= loopTo; i++)
                {
                    classUsbRas cur = new classUsbRas();
                    cur.ComPort = lstComAct[i].Name;
                    cur.Plugged = lstComAct[i].Plugged;
                    cur.FriendlyName = lstComAct[i].FriendlyName;
                    classEntry ce;
                    ce = CercaEntry(lstComAct[i].Name, EntryList);
                    if (ce is object)
                    {
                        cur.Device = ce.Device;
                        cur.EntryName = ce.EntryName;
                    }

                    // A non-blank device name is what marks the driver as installed. The
                    // placeholder is written afterwards, so Device is never empty in the result;
                    // test MdmInstalled, not the text.
                    if (Operators.CompareString(cur.Device.Trim(), "", false) != 0)
                    {
                        cur.MdmInstalled = true;
                    }
                    else
                    {
                        cur.Device = "Not installed";
                    }

                    // Same rule for the entry. A port matched to an entry with a device but a
                    // blank entry name ends with MdmInstalled true, RasCreated false and EntryName
                    // "Not created".
                    if (Operators.CompareString(cur.EntryName.Trim(), "", false) != 0)
                    {
                        cur.RasCreated = true;
                    }
                    else
                    {
                        cur.EntryName = "Not created";
                    }

                    temp.Add(cur);
                }

                x = temp;
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }

            return x;

        }

        /// <summary>
        /// Core of one poll. It scans ports, rebuilds _listComRas, classifies the difference from
        /// the previous list into evento, may prompt about missing drivers or entries, and redraws
        /// the list controls. evento is reset to None first, so the caller sees None when nothing
        /// changed.
        /// </summary>
        private void AggiornaListaComAttive(List<classEntry> classEntryList, ListBox lst, ListViewNF lstv, ref enumChanged evento)
        {
            // Times the poll so the change log line can report its duration in milliseconds.
            Stopwatch stw = new Stopwatch();
            stw.Reset();
            stw.Start();

            try
            {


                evento = enumChanged.None;

                ClassMdmInstall cmi = new ClassMdmInstall(null, ClassPATH.CreaDirAppdataDownload(), null, null, null, null);
                List<ClassMdmInstall.classPortPlugged> lstComAct = new List<ClassMdmInstall.classPortPlugged>();

                string lastDevice = "";
                // Each scanned port carries its own Plugged flag, so the list can contain
                // unplugged ports. They are excluded from the counts below and drawn grey.
                lstComAct = cmi.GetFTDIPlugged(false, ref lastDevice);

                // The snapshot is taken before _listComRas is replaced; otherwise the old and new
                // lists would hold the same data.
                _listComRasOld = classUsbRas.CopiaLista(_listComRas);
                _listComRas = ComponiUsbRas(lstComAct, classEntryList);

                // With no phonebook entries the method returns after the lists have been swapped
                // but before the controls and the menu item are refreshed.
                if (classEntryList.Count == 0)
                {
                    Log.PrintComRas("No M5 installed");
                    evento = enumChanged.NoEntryInstalled;
                    return;
                }

                // An empty previous list, from the first poll or from a poll that found no ports,
                // goes to the else branch, which classifies from the current plugged count alone.
                if (_listComRasOld.Count != 0)
                {



                    // A difference in any compared field, or a pending reset, runs the analysis.
                    // Identical lists leave evento at None, and only the redraw runs.
                    if (!classUsbRas.IsUguale(_listComRasOld, _listComRas) | _resetUsb)
                    {
                        if (_resetUsb)
                        {
                            // Clearing the old list here makes conteggioPlugggedOld 0 below, so
                            // the count comparison reports every plugged port as newly plugged.
                            _resetUsb = false;
                            _listComRasOld.Clear();
                        }

                        // Plugged ports with no driver, including those that also have no entry.
                        // These drive the first prompt.
                        List<classUsbRas> lcomPluggedNotDriverM5 = new List<classUsbRas>();
                        int i;
                        int loopTo;
                        loopTo = _listComRas.Count - 1;
                        for (i = 0; i <= loopTo; i++)
                        {
                            if (_listComRas[i].Plugged & !_listComRas[i].MdmInstalled)
                                lcomPluggedNotDriverM5.Add((classUsbRas)_listComRas[i].Clone());
                        }

                        // Plugged ports with a driver but no phonebook entry. The second prompt is
                        // used only when no plugged port lacks a driver.
                        List<classUsbRas> lcomPluggedNotDriverRAS = new List<classUsbRas>();
                        int ii;
                        int loopTo1;
                        loopTo1 = _listComRas.Count - 1;
                        for (ii = 0; ii <= loopTo1; ii++)
                        {
                            if (_listComRas[ii].Plugged & _listComRas[ii].MdmInstalled & !_listComRas[ii].RasCreated)
                                lcomPluggedNotDriverRAS.Add((classUsbRas)_listComRas[ii].Clone());
                        }

                        // Plugged counts before and after. Comparing them chooses between the
                        // plugged and unplugged outcomes.
                        int conteggioPlugggedOld = 0;
                        int iii;
                        int loopTo2;
                        loopTo2 = _listComRasOld.Count - 1;
                        for (iii = 0; iii <= loopTo2; iii++)
                        {
                            if (_listComRasOld[iii].Plugged == true)
                                conteggioPlugggedOld = conteggioPlugggedOld + 1;
                        }

                        int conteggioPlugged = 0;
                        int ii2;
                        int loopTo3;
                        loopTo3 = _listComRas.Count - 1;
                        for (ii2 = 0; ii2 <= loopTo3; ii2++)
                        {
                            if (_listComRas[ii2].Plugged == true)
                                conteggioPlugged = conteggioPlugged + 1;
                        }


                        // stabilisco i casi
                        if (conteggioPlugged == 0)
                        {
                            // Provisional outcome. The count comparison further down can replace
                            // it.
                            evento = enumChanged.UsbUnpluggedNonePresent;
                        }
                        else if (lcomPluggedNotDriverM5.Count > 0)
                        {
                            // segnalo COM non installata
                            string missmess = "";
                            int jjj;
                            int loopTo4;
                            loopTo4 = lcomPluggedNotDriverM5.Count - 1;
                            for (jjj = 0; jjj <= loopTo4; jjj++)
                            {
                                // One line per port without a driver; two such ports give two
                                // lines in the prompt and the log.
                                missmess = missmess + "Modem M5 not installed for " + lcomPluggedNotDriverM5[jjj].ComPort + "\r\n";
                            }

                            Log.PrintComRas(missmess ?? "");

                            // The prompt is modal, so the poll waits for the answer. Answering No
                            // leaves evento unchanged and raises nothing.
                            if (MessageBox.Show(missmess + "\r\n" + "Do you want to install M5 driver ?", "Attention!", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            {
                                evento = enumChanged.MissMdmDriver;
                                InstallDriver?.Invoke(missmess);
                            }
                        }
                        else if (lcomPluggedNotDriverRAS.Count > 0)
                        {
                            // segnalo RAS non creata
                            string missmess = "";
                            int jjjj;
                            int loopTo5;
                            loopTo5 = lcomPluggedNotDriverRAS.Count - 1;
                            for (jjjj = 0; jjjj <= loopTo5; jjjj++)
                            {
                                // Each line also carries the matched device name, so the user can
                                // see which driver the missing entry belongs to.
                                missmess = missmess + "Ras M5 not created for " + lcomPluggedNotDriverRAS[jjjj].ComPort + "  " + lcomPluggedNotDriverRAS[jjjj].Device + "\r\n";
                            }

                            Log.PrintComRas(missmess ?? "");

                            // Reached only when every plugged port has a driver. Yes raises
                            // InstallDriver with this text and sets MissRas.
                            if (MessageBox.Show(missmess + "\r\n" + "Do you want to create M5 RAS ?", "Attention!", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            {
                                evento = enumChanged.MissRas;
                                InstallDriver?.Invoke(missmess);
                            }
                        }

                        string unpluggedPluggedString = "";
                        // The count comparison overrides any earlier value. Example: old count 1,
                        // new count 2 with one port lacking a driver and the user answering Yes.
                        // InstallDriver is raised and evento becomes MissMdmDriver, then 2 > 1
                        // turns it into UsbPluggedMorePresent. MissMdmDriver and MissRas survive
                        // only when the count is unchanged.
                        if (conteggioPlugged < conteggioPlugggedOld)
                        {
                            unpluggedPluggedString = "Umplugged";
                            if (conteggioPlugged == 0)
                            {
                                evento = enumChanged.UsbUnpluggedNonePresent;
                            }
                            else if (conteggioPlugged == 1)
                            {
                                evento = enumChanged.UsbUnpluggedOnlyOnePresent;
                            }
                            else
                            {
                                evento = enumChanged.UsbUnpluggedMorePresent;
                            }
                        }
                        else if (conteggioPlugged > conteggioPlugggedOld)
                        {
                            unpluggedPluggedString = "Plugged";
                            // A single plugged port after an increase gives
                            // UsbPluggedOnlyOnePresent; the caller selects it and raises
                            // ComChanged without comparing ports.
                            if (conteggioPlugged == 1)
                            {
                                evento = enumChanged.UsbPluggedOnlyOnePresent;
                            }
                            else
                            {
                                evento = enumChanged.UsbPluggedMorePresent;
                            }
                        }
                        else if (evento == enumChanged.None)
                        {
                            // Same plugged count but a different list: the active modem is
                            // selected again, and ComChanged is raised only if its port differs.
                            evento = enumChanged.UsbPluggedMorePresent;
                        }

                        stw.Stop();

                        // Example log line: "Plugged : UsbPluggedMorePresent (2 M5 plugged, before
                        // 1) 35 ms". The prefix is empty when the count did not change.
                        Log.PrintComRas(unpluggedPluggedString + " : " + evento.ToString() + " (" + conteggioPlugged + " M5 plugged, before " + conteggioPlugggedOld + ") " + Strings.Format(stw.Elapsed.TotalMilliseconds, "0") + " ms");
                        // The menu item is refreshed here only when the analysis ran; polls with
                        // identical lists leave it as it was.
                        VisualizzaCheckUsbMenu(conteggioPlugged);
                    }
                }
                else
                {

                    _listComRasOld = classUsbRas.CopiaLista(_listComRas);
                    int conteggioPlugged = 0;
                    int i;
                    int loopTo6;
                    loopTo6 = _listComRas.Count - 1;
                    for (i = 0; i <= loopTo6; i++)
                    {
                        if (_listComRas[i].Plugged == true)
                            conteggioPlugged = conteggioPlugged + 1;
                    }

                    // First poll: with nothing to compare against, any plugged port, even a single
                    // one, is reported as UsbPluggedMorePresent. The caller then selects a port
                    // and raises ComChanged only if it differs from the previous active port.
                    if (conteggioPlugged == 0)
                    {
                        evento = enumChanged.None;
                    }
                    else if (conteggioPlugged == 1)
                    {
                        evento = enumChanged.UsbPluggedMorePresent;
                    }
                    else
                    {
                        evento = enumChanged.UsbPluggedMorePresent;
                    }

                    VisualizzaCheckUsbMenu(conteggioPlugged);
                }



                // Both controls are cleared and refilled from _listComRas on every poll that gets
                // this far, changed or not. BeginUpdate and EndUpdate wrap the ListView refill.
                Safe.ListView.BeginUpdate(lstv);
                Safe.ListBox.Clear(lst);
                Safe.ListView.Clear(lstv);

                if (_listComRas is object)
                {
                    int i;
                    int loopTo7;
                    loopTo7 = _listComRas.Count - 1;
                    for (i = 0; i <= loopTo7; i++)
                    {

                        // Row text is "port, entry, device", for example "COM3, Not created, Not
                        // installed" for a plugged port with no matching entry.
                        string dev = _listComRas[i].ComPort + ", " + _listComRas[i].EntryName.ToString() + ", " + _listComRas[i].Device.ToString();

                        // The ListBox gets one empty row per port, so its row count matches the
                        // port count but shows no text.
                        Safe.ListBox.AddListboxsafe("", lst);

                        // Three color pairs: Blue/Azure for a plugged port with driver and entry,
                        // White/Red for a plugged port missing either, and DarkGray/White for an
                        // unplugged port.
                        if (_listComRas[i].Plugged)
                        {
                            if (_listComRas[i].MdmInstalled & _listComRas[i].RasCreated)
                            {
                                Safe.ListView.AddListViewsafeColor(dev, lstv, Color.Blue, Color.Azure);
                            }
                            else
                            {
                                Safe.ListView.AddListViewsafeColor(dev, lstv, Color.White, Color.Red);
                            }
                        }
                        else
                        {
                            Safe.ListView.AddListViewsafeColor(dev, lstv, Color.DarkGray, Color.White);
                        }
                    }
                }

                Safe.ListView.EndUpdate(lstv);
            }
            catch (Exception ex)
            {
                // Any error ends the poll with a modal box showing the stack trace; evento keeps
                // whatever value it had reached.
                ProjectData.SetProjectError(ex);
                MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace, "ClassGestioneUsb.AggiornaComAttive", MessageBoxButtons.OK, MessageBoxIcon.Error);
                ProjectData.ClearProjectError();
            }
        }

      
       

        /// <summary>
        /// Enables the change-port menu item only when more than one port is plugged; a count of 0
        /// or 1 disables it.
        /// </summary>
        private void VisualizzaCheckUsbMenu(int ncollegate)
        {

            try
            {


                if (ncollegate > 1)
                {
                    //anche se ce ne stanno più di una non vuol dire che la selezione sia sbagliata, infatti può capitare che ce ne stanno due e una è di un m5
                    Safe.ToolStripMenuItem.Enable(true, _MenuChangeUsb);
                }
                else
                {
                    Safe.ToolStripMenuItem.Enable(false, _MenuChangeUsb);
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace, "ClassGestioneUsb.VisualizzaCheckUsbMenu", MessageBoxButtons.OK, MessageBoxIcon.Error);
                ProjectData.ClearProjectError();

            }
        }

        /// <summary>
        /// Reads the entries of the given phonebook file through ClassRasBook and returns null if
        /// reading throws. GetActiveEntryNameAndActiveCom uses GetEntryList instead, which takes no
        /// path.
        /// </summary>
        public static List<classEntry> GetRasBookEntries(string Phonebook)
        {
            List<classEntry> x = default;
            try
            {

                x = new ClassRasBook().GetFileEntryList(Phonebook);


            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }

            return x;
        }

        /// <summary>
        /// Reports whether GetActiveEntryNameAndActiveCom is currently running.
        /// </summary>
        public bool IsBusy()
        {
            return _isBusy;
        }

        /// <summary>
        /// Queues the file write on a thread-pool thread so the poll does not wait for disk I/O.
        /// The same list object the caller keeps using is handed to the worker.
        /// </summary>
        private void LogEntryList(List<classEntry> classEntryList)
        {
            try
            {
                var cb = new System.Threading.WaitCallback(_LogEntryListTh);
                System.Threading.ThreadPool.QueueUserWorkItem(cb, classEntryList);
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// One-shot flag shared by the two warnings in GetActiveEntryNameAndActiveCom. It is only
        /// ever set to true, so each instance shows at most one of those warnings in its lifetime.
        /// </summary>
        private bool msgMostrato = false;
        /// <summary>
        /// Overwrites EntryListRasBook.txt in the USB-list folder, creating the folder if needed,
        /// with a header and one "ComPort; Device; EntryName" line per entry. Nothing is written
        /// for a null list, and any I/O error is dropped silently.
        /// </summary>
        private void _LogEntryListTh(object o)
        {

            try
            {
                List<classEntry> classEntryList = (List<classEntry>)o;

                var path = "";

                path = ClassPATH.GetPathM5USBList();

                if (!My.MyProject.Computer.FileSystem.DirectoryExists(path))
                {
                    My.MyProject.Computer.FileSystem.CreateDirectory(path);
                }

                var filename = My.MyProject.Computer.FileSystem.CombinePath(path, "EntryListRasBook.txt");
                var txt = "";

                if (classEntryList is object)
                {
                    txt = "ComPort; Device; EntryName; " + "\r\n";
                    int i;
                    int loopTo;
                    loopTo = classEntryList.Count - 1;
                    for (i = 0; i <= loopTo; i++)
                    {
                        txt = txt + classEntryList[i].ComPort + "; " + classEntryList[i].Device + "; " + classEntryList[i].EntryName + "\r\n";
                    }

                    My.MyProject.Computer.FileSystem.WriteAllText(filename, txt, false);
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// Main polling entry point. It marks the instance busy, reads the phonebook entries,
        /// optionally logs them, lets AggiornaListaComAttive classify the change, updates the
        /// active port to match that outcome, and sets the status bar. Returns the active entry
        /// name, or "" when no port is active.
        /// </summary>
        public string GetActiveEntryNameAndActiveCom(string desc, bool SaveEntryList)
        {
            string x = default;
            try
            {
                _isBusy = true;
                ClassRasBook crb = new ClassRasBook();

                List<classEntry> classEntryList = new List<classEntry>();
                classEntryList = crb.GetEntryList();

                if (SaveEntryList)
                {
                    LogEntryList(classEntryList);
                }

                // No entries: the active port is cleared and the status bar switched off before
                // returning. The warning is non-blocking and shown at most once per instance. The
                // port list and controls are not refreshed in this case.
                if (classEntryList.Count == 0)
                {

                    _lastUsbActive = new classUsbRas();
                    if (_usbar != null)
                        _usbar.SetUsbStatus(false, "USB");
                    if (!msgMostrato)
                    {
                        msgMostrato = true;

                        TopMostMessageBox.ShowNoBlock("Not found any entry in " + ClassRasBook.CreaPathPhonebook() + "\r\n\r\nPlease, install M5 driver.", "Attention!", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    }

                    x = EntryNameActive;
                    return x;
                }

                enumChanged evento = enumChanged.None;

                AggiornaListaComAttive(classEntryList, _lst, _lstV, ref evento);
                // Only UsbPluggedOnlyOnePresent announces its selection unconditionally. The other
                // plug and unplug outcomes raise ComChanged only when the selected port differs
                // from the one active after the previous poll. Example: previous COM3, ready ports
                // COM3 and COM7, dialog closed without a choice. SelezionaUsbAttiva returns the
                // previous record, the ports match, and nothing is raised.
                switch (evento)
                {
                    case enumChanged.UsbPluggedOnlyOnePresent:
                        {
                            _lastUsbActive = SelezionaUsbAttiva(_listComRas);
                            if (ComChanged != null)
                            {
                                ComChanged?.Invoke(_lastUsbActive);

                            }
                        }

                        break;
                    case enumChanged.UsbPluggedMorePresent:
                        {
                            classUsbRas ca = SelezionaUsbAttiva(_listComRas);
                            // The comparison is by port name only and case-sensitive, so an entry
                            // or device change on the same port does not count as a change.
                            if (Operators.CompareString(_lastUsbActiveOld.ComPort, ca.ComPort, false) != 0)
                            {
                                _lastUsbActive = (classUsbRas)ca.Clone();
                                if (ComChanged != null)
                                {
                                    ComChanged?.Invoke(_lastUsbActive);
                                }
                            }
                        }

                        break;
                    case enumChanged.UsbUnpluggedOnlyOnePresent:
                        {
                            classUsbRas ca = SelezionaUsbAttiva(_listComRas);
                            if (Operators.CompareString(_lastUsbActiveOld.ComPort, ca.ComPort, false) != 0)
                            {
                                _lastUsbActive = (classUsbRas)ca.Clone();
                                if (ComChanged != null)
                                {
                                    ComChanged?.Invoke(_lastUsbActive);
                                }
                            }
                        }

                        break;
                    case enumChanged.UsbUnpluggedMorePresent:
                        {
                            classUsbRas ca = SelezionaUsbAttiva(_listComRas);
                            if (Operators.CompareString(_lastUsbActiveOld.ComPort, ca.ComPort, false) != 0)
                            {
                                _lastUsbActive = (classUsbRas)ca.Clone();
                                if (ComChanged != null)
                                {
                                    ComChanged?.Invoke(_lastUsbActive);
                                }
                            }
                        }

                        break;
                    case enumChanged.UsbUnpluggedNonePresent:
                        {
                            // Every port unplugged: the active port is cleared and no event is
                            // raised.
                            _lastUsbActive = new classUsbRas();
                        }

                        break;
                    // Missing-driver, missing-entry and None outcomes keep the current active
                    // port.
                    case enumChanged.MissMdmDriver:
                        {
                            break;
                        }

                    case enumChanged.MissRas:
                        {

                            break;
                        }

                    case enumChanged.NoEntryInstalled:
                        {
                            // Same effect as the early return for an empty entry list: clears the
                            // active port and warns at most once per instance.
                            _lastUsbActive = new classUsbRas();

                            if (!msgMostrato)
                            {
                                msgMostrato = true;
                                TopMostMessageBox.ShowNoBlock("M5 device not installed!", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }

                            break;
                        }

                    case enumChanged.None:
                        {
                            break;
                        }

                }

                // debug per vedere se ci sono modifiche fra uno e l altro
                _lastUsbActiveOld = (classUsbRas)_lastUsbActive.Clone();
                // The snapshot taken just above is what the next poll compares against. With no
                // active entry, the status bar is switched off only for the Internet and Custom
                // connection types; other types leave it as it was. With an active entry, it shows
                // the port name.
                if (Operators.CompareString(_lastUsbActive.EntryName, "", false) == 0)
                {
                    if (_connType.TipoCon == ClassConnection.enumTipoConn.Internet)
                    {
                        if (_usbar != null)
                            _usbar.SetUsbStatus(false, "USB");
                    }

                    if (_connType.TipoCon == ClassConnection.enumTipoConn.Custom)
                    {
                        if (_usbar != null)
                            _usbar.SetUsbStatus(false, "USB");
                    }
                }
                else
                {
                    if (_usbar != null)
                        _usbar.SetUsbStatus(true, LastComActive);
                }

                x = EntryNameActive;
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace, "FormRenrorix.GetValidEntryName", MessageBoxButtons.OK, MessageBoxIcon.Error);
                ProjectData.ClearProjectError();
            }
            finally
            {
                _isBusy = false;
            }
            return x;
        }

        /// <summary>
        /// Matches the given entries against ports from the latest poll that are plugged and have
        /// both driver and entry. Because it reads only _listComRas, it returns "" if no poll has
        /// run yet. Returns the entry name and sets COMport; both are "" when nothing matches.
        /// </summary>
        public string GetFirstEntryActiveByComActive(List<classEntry> l, bool Mostraselezione, ref string COMport)
        {
            string x = default;

            try
            {


                List<classUsbRas> temp = new List<classUsbRas>();

                int i;
                int loopTo;
                loopTo = _listComRas.Count - 1;
                for (i = 0; i <= loopTo; i++)
                {
                    int ii;
                    int loopTo1;
                    loopTo1 = l.Count - 1;
                    for (ii = 0; ii <= loopTo1; ii++)
                    {
                        // The port match is case-insensitive but not trimmed, unlike CercaEntry.
                        // If l lists the same port twice, that port is added twice.
                        if (Operators.CompareString(l[ii].ComPort.ToUpper(), _listComRas[i].ComPort.ToUpper(), false) == 0 && _listComRas[i].Plugged && _listComRas[i].RasCreated && _listComRas[i].MdmInstalled)
                        {
                            // quando è una sola allora per evitare incongruenze verifico la com anche con quella attiva
                            COMport = l[ii].ComPort;
                            // The copies are upper-cased, so the returned port and entry name are
                            // upper case; an entry named abc comes back as ABC.
                            classUsbRas cup = new classUsbRas();
                            cup.ComPort = _listComRas[i].ComPort.ToUpper();
                            cup.Device = _listComRas[i].Device.ToUpper();
                            cup.EntryName = _listComRas[i].EntryName.ToUpper();
                            cup.MdmInstalled = _listComRas[i].MdmInstalled;
                            cup.Plugged = _listComRas[i].Plugged;
                            cup.RasCreated = _listComRas[i].RasCreated;
                            temp.Add(cup);
                        }
                    }
                }


                // A single match is returned without asking.
                if (temp.Count == 1)
                {
                    COMport = temp[0].ComPort;
                    x = temp[0].EntryName;
                    return x;
                }

                // Several matches open the selection dialog. Every candidate already passed the
                // driver and entry test, so ldriverok receives all of them.
                if (temp.Count > 1)
                {
                    using (DialogSelectCom dsc = new DialogSelectCom())
                    {
                        string s = "";
                        int j;
                        int loopTo2;
                        loopTo2 = temp.Count - 1;
                        for (j = 0; j <= loopTo2; j++)
                        {
                            s = s + temp[j].ComPort + " " + temp[j].EntryName + "\r\n";
                        }

                        List<classUsbRas> ldriverok = new List<classUsbRas>();
                        int ii;
                        int loopTo3;
                        loopTo3 = temp.Count - 1;
                        for (ii = 0; ii <= loopTo3; ii++)
                        {
                            if (temp[ii].MdmInstalled && temp[ii].RasCreated)
                            {
                                ldriverok.Add((classUsbRas)temp[ii].Clone());
                            }
                        }

                        dsc.listaComRasPluggedEdriverOk = ldriverok;
                        dsc.StartPosition = FormStartPosition.Manual;
                        if (ParentForm is object)
                        {
                            // Centers the dialog on the parent. Example: parent at (100,100) sized
                            // 800x600 with a 300x200 dialog gives (100+400-150, 100+300-100) =
                            // (350, 300). Without ParentForm the dialog's own default position is
                            // used.
                            dsc.Location = new Point(ParentForm.Location.X + (int)Math.Round(ParentForm.Size.Width / 2.0) - (int)Math.Round(dsc.Size.Width / 2.0), ParentForm.Location.Y + (int)Math.Round(ParentForm.Size.Height / 2.0) - (int)Math.Round(dsc.Size.Height / 2.0));
                        }

                        dsc.TopMost = true;
                        // When Mostraselezione is false, or the dialog is not closed with OK, the
                        // first match is returned. OK with no selection yields empty strings.
                        if (Mostraselezione)
                        {
                            if (dsc.ShowDialog() == DialogResult.OK)
                            {
                                if (dsc.usbSelected is object)
                                {
                                    COMport = dsc.usbSelected.ComPort;
                                    x = dsc.usbSelected.EntryName;
                                    return x;
                                }
                                else
                                {
                                    COMport = "";
                                    x = "";
                                    return x;
                                }
                            }
                            else
                            {
                                COMport = temp[0].ComPort;
                                x = temp[0].EntryName;
                                return x;
                            }
                        }
                        else
                        {
                            COMport = temp[0].ComPort;
                            x = temp[0].EntryName;
                            return x;
                        }
                    }
                }

                // No plugged, ready port matched any entry.
                COMport = "";
                x = "";
            }
            catch (Exception ex)
            {
                // After an error, x is returned as it stood, which is null unless it was already
                // assigned; COMport may already hold a port from the loop.
                ProjectData.SetProjectError(ex);
                MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace, "FormRenrorix.GetEntryComActive", MessageBoxButtons.OK, MessageBoxIcon.Error);
                ProjectData.ClearProjectError();
            }

            return x;


        }

        /// <summary>
        /// Chooses the active port. Only plugged ports with both driver and entry are candidates:
        /// none gives an empty record, one gives that record (a clone) without asking, and several
        /// open a modal dialog. Example: COM3 ready and COM5 plugged without driver gives COM3 with
        /// no dialog.
        /// </summary>
        public classUsbRas SelezionaUsbAttiva(List<classUsbRas> listaComRas)
        {
            classUsbRas x = default;

            try
            {



                // questa funzione mi fornisce la usb quando sono collegate 1 o più

                // filtro la lista di quelle valide, ossia plugged + MdmInstalled + RasCreated
                List<classUsbRas> lres = new List<classUsbRas>();
                int i1;
                int loopTo;
                loopTo = listaComRas.Count - 1;
                for (i1 = 0; i1 <= loopTo; i1++)
                {
                    if (listaComRas[i1].Plugged & listaComRas[i1].MdmInstalled & listaComRas[i1].RasCreated)
                    {
                        lres.Add((classUsbRas)listaComRas[i1].Clone());
                    }
                }

                // quelle in cui driver e ras sono assenti
                List<classUsbRas> lresErr = new List<classUsbRas>();
                int j;
                int loopTo1;
                loopTo1 = listaComRas.Count - 1;
                for (j = 0; j <= loopTo1; j++)
                {
                    // The failure list holds only plugged ports lacking both driver and entry. A
                    // port with a driver but no entry is in neither list, so the dialog does not
                    // show it.
                    if (listaComRas[j].Plugged & !listaComRas[j].MdmInstalled & !listaComRas[j].RasCreated)
                    {
                        lresErr.Add((classUsbRas)listaComRas[j].Clone());
                    }
                }

                // mi rimangono le ras con driver e entry ok
                if (lres.Count == 0)
                {
                    // se nessuna delle entry ha il driver settato correttamente x e vuoto
                    x = new classUsbRas();
                }
                else if (lres.Count == 1)
                {
                    x = lres[0];
                }
                else if (lres.Count > 1)
                {
                    using (DialogSelectCom dsc = new DialogSelectCom())
                    {
                        string s = "";
                        int i;
                        int loopTo2;
                        loopTo2 = lres.Count - 1;
                        for (i = 0; i <= loopTo2; i++)
                        {
                            s = s + lres[i].ComPort + " " + lres[i].EntryName + "\r\n";
                        }

                        // The dialog receives both lists; the ready ports are the candidates it
                        // can return through usbSelected.
                        dsc.listaComRasPluggedEdriverOk = lres;
                        dsc.listaComRasPluggedEdriverFail = lresErr;
                        dsc.StartPosition = FormStartPosition.Manual;
                        if (ParentForm is object)
                        {
                            dsc.Location = new Point(ParentForm.Location.X + (int)Math.Round(ParentForm.Size.Width / 2.0) - (int)Math.Round(dsc.Size.Width / 2.0), ParentForm.Location.Y + (int)Math.Round(ParentForm.Size.Height / 2.0) - (int)Math.Round(dsc.Size.Height / 2.0));
                        }

                        dsc.TopMost = true;
                        // The ShowDialog result is ignored; the outcome is taken from usbSelected
                        // alone.
                        dsc.ShowDialog();
                        // Without a selection, the previous active record itself is returned, not
                        // a copy. Callers in the non-single cases clone it before storing it.
                        if (dsc.usbSelected is object)
                        {
                            x = dsc.usbSelected;
                        }
                        else
                        {
                            // se la selezione fosse sbagliata, vuol dire che la selezione è stata annullata
                            // si ritorna quella attiva precedente
                            x = _lastUsbActiveOld;
                        }
                    }
                }
                else
                {
                    x = new classUsbRas();
                }

            }
            catch (Exception ex)
            {
                // After an error, null is returned unless x was already set. The caller then fails
                // when it reads the result and reports the problem through its own error box;
                // _lastUsbActive can be left null, and the Active properties return "" in that
                // case.
                ProjectData.SetProjectError(ex);
                MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace, "SelezionaUsbAttiva", MessageBoxButtons.OK, MessageBoxIcon.Error);
                ProjectData.ClearProjectError();
            }

            return x;

        }





    }
}
