/*
 * Shows a fixed dialog that lists the ports held in listaComRasPluggedEdriverOk and returns the
 * one the user picks. The caller fills the lists before showing the form. Load writes one row per
 * entry in list order, disables the list and queues a thread-pool scan. The scan runs the USB
 * search and rewrites each row with the converter name of the device on the same COM port, or with
 * just the port when no device matches, then re-enables the list. Rows keep list order, so the
 * selected row's index picks the matching element when OK is pressed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;
namespace Renrorix
{
	[Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
    public partial class DialogSelectCom : System.Windows.Forms.Form
    {
        /// <summary>
        /// Entries shown in the dialog. Row i of ListView1 stands for element i, so this order must
        /// not change while the dialog is open.
        /// </summary>
        public List<ClassGestioneUsb.classUsbRas> listaComRasPluggedEdriverOk;
        /// <summary>
        /// The constructor does not create this list. Load reads its Count, so it must be assigned
        /// before the form loads; otherwise the exception is swallowed and the USB scan is never
        /// queued.
        /// </summary>
        public List<ClassGestioneUsb.classUsbRas> listaComRasPluggedEdriverFail;
        /// <summary>
        /// Result of the dialog. It stays null unless a row was selected when OK was pressed.
        /// </summary>
        public ClassGestioneUsb.classUsbRas usbSelected;
        public DialogSelectCom()
        {
            // The Load handler is attached before InitializeComponent. The OK and ListView
            // handlers are attached by the designer properties instead.
            Load += DialogSelectCom_Load;
            listaComRasPluggedEdriverOk = new List<ClassGestioneUsb.classUsbRas>();
            usbSelected = null;
            InitializeComponent();
        }

        private void OK_Button_Click(object sender, System.EventArgs e)
        {
            int selectedIndex = -1;
            try {
                // SelectedIndices is empty when no row is selected, so index 0 throws. The catch
                // turns that into -1, and usbSelected keeps its previous value.
                selectedIndex = ListView1.SelectedIndices[0];
            } catch (Exception ex) {
                ProjectData.SetProjectError(ex);
                selectedIndex = -1;
                ProjectData.ClearProjectError();
            }
            if (selectedIndex >= 0) {
                usbSelected = listaComRasPluggedEdriverOk[selectedIndex];
            }
            // OK is returned even with no selection, so callers must check usbSelected for null.
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        private void DialogSelectCom_Load(object sender, System.EventArgs e)
        {
            try {
                Focus();
                BringToFront();
                TopMost = true;
                Text = "Reading M5 devices ...";
                lblWarn.Text = "";
                // The list stays disabled until the scan's finally block re-enables it, so no row
                // can be picked while rows are being rewritten.
                LibM5.Safe.Control.Enabled(false, ListView1);
                LibM5.Safe.ListView.Clear(ListView1);
                int num = listaComRasPluggedEdriverOk.Count - 1;
                int num2 = 0;
                while (num2 <= num) {
                    // Row text is built in list order. For example, a first entry on COM3 becomes
                    // "1)  COM3, <friendly name>, <entry>, <device>".
                    LibM5.Safe.ListView.AddListViewsafe(checked(num2 + 1) + ")  " + listaComRasPluggedEdriverOk[num2].ComPort + ", " + listaComRasPluggedEdriverOk[num2].FriendlyName + ", " + listaComRasPluggedEdriverOk[num2].EntryName + ", " + listaComRasPluggedEdriverOk[num2].Device, ListView1);
                    num2 = checked(num2 + 1);
                }
                int num3 = listaComRasPluggedEdriverFail.Count - 1;
                // The scan runs on a thread-pool thread, so Load returns before the USB search
                // finishes.
                ThreadPool.QueueUserWorkItem(_scanUsbTh);
            } catch (Exception ex) {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
        }

        private void _scanUsbTh(object o)
        {
            try {
                // This runs off the UI thread, and every control update here goes through the
                // LibM5.Safe helpers.
                LibM5.Safe.Control.Text("Reading USB ...", lblDesc);
                var classSerachMelmemexUSBraw = new LibM5DriverInstall.ClassSerachMelmemexUSBraw();
                var uSB = new LibM5DriverInstall.ClassSerachMelmemexUSBraw.classUSB();
                // When the search returns false, the rows written by Load are kept and only the
                // captions change.
                if (classSerachMelmemexUSBraw.SearchMelmemexUSB(classSerachMelmemexUSBraw.FullPath_M5UsbListexe(), classSerachMelmemexUSBraw.NomeFileToSave(), ref uSB)) {
                    LibM5.Safe.Control.Text("Found " + uSB.DeviceList.Count.ToString() + " USB devices in " + uSB.TimeToRead, lblDesc);
                    LibM5.Safe.Control.Text("n°, M5 Com port -> device:", Label1);
                    var list = new List<string>();
                    int num = listaComRasPluggedEdriverOk.Count - 1;
                    for (int num2 = 0; num2 <= num; num2 = checked(num2 + 1)) {
                        int num3 = -1;
                        // Devices are matched by trimmed COM name, and the first device with that
                        // port wins.
                        num3 = CercaElementoUsb(listaComRasPluggedEdriverOk[num2].ComPort, uSB);
                        if (num3 >= 0) {
                            // For example, entry 2 with a matching device becomes "2) <converter
                            // name>:    [<description>]"; without a match it is just "2) COM4".
                            list.Add(checked(num2 + 1).ToString() + ") " + EstraiNomeconvertitore(uSB.DeviceList[num3].USBraw) + ":    [" + uSB.DeviceList[num3].USBdescriprion + "]");
                        } else {
                            list.Add(checked(num2 + 1).ToString() + ") " + listaComRasPluggedEdriverOk[num2].ComPort);
                        }
                    }
                    // Rows are cleared and rebuilt in the same order, which keeps the row-to-entry
                    // mapping used by OK_Button_Click.
                    LibM5.Safe.ListView.Clear(ListView1);
                    int num4 = list.Count - 1;
                    for (int num5 = 0; num5 <= num4; num5 = checked(num5 + 1)) {
                        LibM5.Safe.ListView.AddListViewsafe(list[num5], ListView1);
                    }
                    LibM5.Safe.Control.Text("Select M5 device:", this);
                } else {
                    LibM5.Safe.Control.Text("No M5 device:", this);
                    LibM5.Safe.Control.Text("Not Found USB", lblDesc);
                }
            } catch (Exception ex) {
                ProjectData.SetProjectError(ex);
                // Any failure is shown to the user, and the finally block still re-enables the
                // list.
                MessageBox.Show(ex.Message, "_scanUsbTh", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                ProjectData.ClearProjectError();
            } finally {
                LibM5.Safe.Control.Enabled(true, ListView1);
            }
        }

        /// <summary>
        /// Runs the same USB search and returns true with UsbRaw set to the raw string of the first
        /// device whose trimmed COM equals the trimmed portPlugged. UsbRaw is reset to empty first,
        /// so it is empty whenever false is returned. Exceptions are logged and give false.
        /// </summary>
        private bool GetUsbRaw(string portPlugged, ref string UsbRaw, ref string dtms)
        {
            bool result = false;
            try {
                UsbRaw = "";
                var classSerachMelmemexUSBraw = new LibM5DriverInstall.ClassSerachMelmemexUSBraw();
                var uSB = new LibM5DriverInstall.ClassSerachMelmemexUSBraw.classUSB();
                if (classSerachMelmemexUSBraw.SearchMelmemexUSB(classSerachMelmemexUSBraw.FullPath_M5UsbListexe(), classSerachMelmemexUSBraw.NomeFileToSave(), ref uSB)) {
                    int num = uSB.DeviceList.Count - 1;
                    int num2 = 0;
                    while (num2 <= num) {
                        if (string.CompareOrdinal(portPlugged.Trim(), uSB.DeviceList[num2].COM.Trim()) == 0) {
                            UsbRaw = uSB.DeviceList[num2].USBraw;
                            result = true;
                            return result;
                        }
                        num2 = checked(num2 + 1);
                    }
                }
                result = false;
            } catch (Exception ex) {
                ProjectData.SetProjectError(ex);
                LibM5DriverInstall.ClassMsgErr.LogErr("ClassM5Installer", "GetUsbRaw", ex, true);
                ProjectData.ClearProjectError();
            }
            return result;
        }

        string EstraiNomeconvertitore(string usbRaw)
        {
            string result = null;
            try {
                // A raw string with at least three dash-separated parts yields its second part,
                // trimmed: "A - B - C" gives "B". "A-B", or a string without a dash, is returned
                // unchanged. A null input throws inside the try and returns null.
                if (usbRaw.IndexOf('-') >= 0) {
                    string[] array = usbRaw.Split('-');
                    if (array != null && array.Length >= 3) {
                        result = array[1].Trim();
                    } else {
                        result = usbRaw;
                    }
                } else {
                    result = usbRaw;
                }
            } catch (Exception ex) {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
            return result;
        }

        /// <summary>
        /// Returns the index of the first device whose trimmed COM equals the trimmed port, or -1
        /// when no device matches.
        /// </summary>
        int CercaElementoUsb(string com, LibM5DriverInstall.ClassSerachMelmemexUSBraw.classUSB USB)
        {
            int result = 0;
            try {
                int num = USB.DeviceList.Count - 1;
                int num2 = 0;
                while (num2 <= num) {
                    if (string.CompareOrdinal(USB.DeviceList[num2].COM.Trim(), com.Trim()) == 0) {
                        result = num2;
                        return result;
                    }
                    num2 = checked(num2 + 1);
                }
                result = -1;
            } catch (Exception ex) {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
            return result;
        }

        /// <summary>
        /// Same search over an FTDI list, but without trimming and with nulls compared as empty
        /// strings, so a null port matches an entry whose ComPort is null.
        /// </summary>
        int CercaElementoUsb(string com, List<LibM5Ftdi.ClassFTDI.ClassUsbM5> l)
        {
            int result = 0;
            try {
                int num = l.Count - 1;
                int num2 = 0;
                while (num2 <= num) {
                    if (string.CompareOrdinal(l[num2].ComPort ?? "", com ?? "") == 0) {
                        result = num2;
                        return result;
                    }
                    num2 = checked(num2 + 1);
                }
                result = -1;
            }
            catch (Exception ex) {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
            return result;
        }

        private void ListView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            try {
                // OK is enabled on any selection change and is never disabled again, even if the
                // selection is later cleared.
                OK_Button.Enabled = true;
            } catch (Exception ex) {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
        }
    }
}
