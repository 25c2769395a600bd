/*
 * Main window logic. On Load it builds the connection, settings and M5 device objects and wires
 * them into the usrRenrorix control RX. It then restores the saved look and starts a one-second
 * USB poll. On closing it stops the poll, saves the look and disposes the connection. The poll
 * tracks the active dial-up entry and reacts when that entry disappears, while ComChanged from
 * ClassGestioneUsb points RasDut at a new entry. When RasDut connects, the function list is read
 * from the device and fed to the tabs and the command autocomplete. The menu handlers switch the
 * view, list order, zoom, language and access code.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LibConnectionType;
using LibM5;
using LibM5Language;
using LibPaths;
using LibRasBook;
using Microsoft.VisualBasic;

namespace Renrorix
{
    /// <summary>
    /// The main form, which MyApplication opens; the program ends when it closes. It hosts
    /// usrRenrorix, joins it to the M5 (ClassM5Dut), connects through the USB modem that
    /// ClassGestioneUsb finds, and reaches every job from its menus.
    /// </summary>
    public partial class FormRenrorix : Form
    {
        private ClassConnection connType;
        private ClassM5Dut M5Dut;
        private ClassImpostazioniRenrorix impostazioni;
        private ClassGestioneUsb gestioneUsb;
        private ClassAggiorna aggiorna;
        /// <summary>
        /// Defaults only: CaricaAspetto overwrites this from the settings and SalvaAspetto stores
        /// it back.
        /// </summary>
        private ClassFlist.enumTipo tipoFlist = ClassFlist.enumTipo.Alphabetical;
        private ClassImpostazioniRenrorix.classAspect.enumDisplayAspectRatio aspectRatio = ClassImpostazioniRenrorix.classAspect.enumDisplayAspectRatio.Zoom;
        /// <summary>
        /// Entry name found by the previous poll; "" means no active modem.
        /// </summary>
        private string entryAttiva = "";
        /// <summary>
        /// True only for the first GetActiveEntryNameAndActiveCom call, then cleared.
        /// </summary>
        private bool primaScansione = true;

        public FormRenrorix()
        {
            // Must run before Load, because every handler below uses the designer controls.
            InitializeComponent();
            Load += FormRenrorix_Load;
            FormClosing += FormRenrorix_FormClosing;
        }

        private void FormRenrorix_Load(object sender, EventArgs e)
        {
            try
            {
                Log.printFile("FormRenrorix_Load: start");
                // Sends LibM5's logging to the same file as this form's log.
                LibM5.Log.Stampa = Log.printFile;
                // Loaded before CaricaAspetto, which calls Lingua.
                ClassLingua.LoadTable();

                connType = new ClassConnection();
                impostazioni = new ClassImpostazioniRenrorix();
                M5Dut = new ClassM5Dut(Log.printFile);
                // CreateOjects must run before the RasDut events are attached below and before
                // M5Dut is handed to RX.
                M5Dut.CreateOjects("", UsrM51, ledConnM5, RX.listboxConnRas, RX.txtPhoneBook, RX.lblErrorRas, RX.ledEventRas, RX.UsrM5Display1, "", ledBuff, RX.txtLogRas,
                    RX.lblDeviceIp, pbarCmd, RX.lblnbytesRx, RX.txtlinkStat, true, connType, this);
                M5Dut.ConnM5.ENABLECicloComm = true;
                M5Dut.RasDut.Connected += RasDut_Connected;
                M5Dut.RasDut.Disconnected += RasDut_Disconnected;
                RX.UsrM5Display1.EseguiSendDiplay = true;
                RX.M5Dut = M5Dut;
                RX.UsrCflst1.M5Dut = M5Dut;
                RX.InitDownload(M5Dut, impostazioni, connType);

                RX.ButtonRestartRas += () => M5Dut.StartWaitRestartRas(0);
                RX.ButtonDisconnectRas += () => M5Dut.StartDisconnectRas(1000, "FormRenrorix");
                RX.doRetstart += () => M5Dut.StartWaitRestartRas(0);
                // Both a hardware-setting change and a refresh request reread FLIST from the
                // device.
                RX.HwsetChanged += CaricaFlist;
                RX.RefreshCflst += CaricaFlist;
                // Lets RX ask for the saved look to be applied again; CaricaAspetto can run more
                // than once.
                RX.LoadAspect += CaricaAspetto;
                RX.txtCmdRenrorix.KeyDown += txtCmdRenrorix_KeyDown;
                RX.DragEnter += ClassDragDrop.DragEnterFileM5F;
                RX.DragDrop += RX_DragDrop;

                // Runs only after RX is wired and impostazioni exists, because it reads both.
                CaricaAspetto();

                aggiorna = new ClassAggiorna(M5Dut, this);
                gestioneUsb = new ClassGestioneUsb(RX.ListView1, RX.Usrbar1, connType, menuChangeUsb);
                gestioneUsb.ParentForm = this;
                gestioneUsb.ComChanged += GestioneUsb_ComChanged;
                gestioneUsb.InstallDriver += GestioneUsb_InstallDriver;
                // Started only after gestioneUsb exists, because every tick calls it.
                TimerUsb.Start();

                aggiorna.StartVerificaAggSilent(false);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "FormRenrorix_Load", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Size, place, layout, splits, language, console zoom, function list order and display
        /// ratio from AspectRenrorix.ini; what is not there stays as it is. The layout comes
        /// before the splits, which were saved in it.
        /// </summary>
        private void CaricaAspetto()
        {
            try
            {
                ClassImpostazioniRenrorix.classAspect a = impostazioni.Aspect;
                // Each Load* call takes the current value by ref and returns whether a stored
                // value was found.
                Size size = Size;
                if (a.LoadFormSize(ref size))
                    Size = size;
                Point loc = Location;
                if (a.LoadFormLocation(ref loc))
                {
                    // Set to Manual so the restored location is used instead of the centred start
                    // set in the designer.
                    StartPosition = FormStartPosition.Manual;
                    Location = loc;
                }
                bool max = false;
                if (a.LoadFormIsMaximized(ref max) && max)
                    WindowState = FormWindowState.Maximized;
                ClassFormAspect.enumType tipo = ClassFormAspect.enumType.All;
                a.LoadFormAspect(ref tipo);
                usrRenrorix.ChangeAspect(tipo, RX);
                int vertical = 0, horizontal = 0, renrorix = 0;
                // The vertical and horizontal splits are applied only as a pair.
                if (a.LoadAspectSplit(ref vertical, ref horizontal))
                {
                    RX.SpliRenrorixDisplay.SplitterDistance = vertical;
                    RX.SplitUpDown.SplitterDistance = horizontal;
                }
                if (a.LoadAspectSplitRenrorix(ref renrorix))
                    RX.SplitRenrorix.SplitterDistance = renrorix;
                string lingua = "English";
                a.LoadLanguage(ref lingua);
                // Enum.Parse throws on a name that is not in enumLingua. The catch then logs the
                // error and skips zoom, list order and display ratio.
                Lingua((ClassLingua.enumLingua)Enum.Parse(typeof(ClassLingua.enumLingua), lingua));
                float zoom = 1;
                if (a.LoadRenrorixConsoleZoomText(ref zoom))
                    RX.RichTextBox1.ZoomFactor = zoom;
                a.LoadFunctionList(ref tipoFlist);
                a.LoadAspectRatio(ref aspectRatio);
                // Always applied, even when unchanged, so the zoom and stretch menu checks match
                // the loaded value.
                DisplayAspectRatio(aspectRatio);
            }
            catch (Exception ex)
            {
                Log.printFile("CaricaAspetto: " + ex.Message);
            }
        }

        private void SalvaAspetto()
        {
            try
            {
                ClassImpostazioniRenrorix.classAspect a = impostazioni.Aspect;
                a.SaveFormIsMaximized(WindowState == FormWindowState.Maximized);
                // Size and location are saved only in the Normal state, so maximized or minimized
                // bounds never replace the restore bounds.
                if (WindowState == FormWindowState.Normal)
                {
                    a.SaveFormSize(Size);
                    a.SaveFormLocation(Location);
                }
                // All three splits are saved in one call but loaded by two calls in CaricaAspetto.
                a.SaveAspectSplit(RX.SpliRenrorixDisplay.SplitterDistance, RX.SplitUpDown.SplitterDistance, RX.SplitRenrorix.SplitterDistance);
                a.SaveFormAspect(ClassFormAspect.tipo);
                a.SaveLanguage(ClassLingua.Language.ToString());
                a.SaveRenrorixConsoleZoomText(RX.RichTextBox1.ZoomFactor);
                a.SaveFunctionList(tipoFlist);
                a.SaveAspectRatio(aspectRatio);
            }
            catch (Exception ex)
            {
                Log.printFile("SalvaAspetto: " + ex.Message);
            }
        }

        private void FormRenrorix_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // Stopped first, so no tick can start a USB scan while the form shuts down.
                TimerUsb.Stop();
                SalvaAspetto();
                if (connType.LtermOnClose)
                    aggiorna.QuitRenrorixConn();
                // Errors are only logged; the close is never cancelled.
                M5Dut.StartDisposeRas(8000, this);
            }
            catch (Exception ex)
            {
                Log.printFile("FormRenrorix_FormClosing: " + ex.Message);
            }
        }

        /// <summary>
        /// Polls the USB modems once the splash has checked for another copy; a copy that found
        /// another one still running leaves the modem to it.
        /// </summary>
        private void TimerUsb_Tick(object sender, EventArgs e)
        {
            // Skipped until the splash sets SplitterOn, or while a previous scan is busy; the
            // timer keeps ticking meanwhile.
            if (!ClassProcess.SplitterOn || gestioneUsb.IsBusy())
                return;
            // Stopped for the scan so ticks cannot overlap, including while DispositivoScollegato
            // shows its modal dialog. The finally block restarts it.
            TimerUsb.Stop();
            // Returns before the try, so the timer is not restarted and polling ends for good in
            // this copy.
            if (!ClassProcess.IsOk)
            {
                Log.printFile("FormRenrorix: another Renrorix is running, no connection");
                return;
            }
            try
            {
                string entry = gestioneUsb.GetActiveEntryNameAndActiveCom("TimerUsb", primaScansione);
                primaScansione = false;
                // Reacts only to a change from some entry to none. For example, "X" then "" opens
                // the disconnected dialog, while "" then "" does nothing.
                if (entryAttiva != "" && entry == "")
                    DispositivoScollegato();
                entryAttiva = entry;
            }
            finally
            {
                TimerUsb.Start();
            }
        }

        private void GestioneUsb_ComChanged(ClassGestioneUsb.classUsbRas usb)
        {
            Log.printFile("ComChanged: " + usb.ComPort + " " + usb.EntryName);
            M5Dut.RasDut.SetEntry(usb.EntryName);
            M5Dut.RasDut.USB_plug();
            // A live link is restarted on the new entry; otherwise the RAS state machine is sent
            // back to Start.
            if (M5Dut.RasDut.IsConnected)
                M5Dut.StartWaitRestartRas(0);
            else
                M5Dut.RasDut.CambiaStato(ClassConnRas.Stati.Start, "ComChanged");
        }

        /// <summary>
        /// The driver files come with the update, in its FTDI folder: it is opened for the user.
        /// </summary>
        private void GestioneUsb_InstallDriver(string desc)
        {
            Log.PrintComRas("InstallDriver: " + desc);
            ClassFolder.ApriCartellaExplorer(System.IO.Path.Combine(ClassPATH.CreaDirAppdataDownload(), "FTDI"), "", null);
        }

        /// <summary>
        /// The active modem went away: the link is dropped and the user picks the entry to dial
        /// again.
        /// </summary>
        private void DispositivoScollegato()
        {
            M5Dut.RasDut.USB_umplug();
            M5Dut.StartDisconnectRas(1000, "DispositivoScollegato");
            using (DialogDevDisconnected d = new DialogDevDisconnected())
            {
                // lentry and lcom are filled in step, so index i in both describes the same entry.
                foreach (ClassRasBook.classEntry entry in new ClassRasBook().GetEntryList())
                {
                    d.lentry.Add(entry.EntryName);
                    d.lcom.Add(entry.ComPort);
                }
                // Cancel or an empty choice leaves the link dropped.
                if (d.ShowDialog(this) == DialogResult.OK && d.SelectedEntry != "")
                {
                    M5Dut.RasDut.SetEntry(d.SelectedEntry);
                    M5Dut.RasDut.USB_plug();
                    M5Dut.RasDut.CambiaStato(ClassConnRas.Stati.Start, "DialogDevDisconnected");
                }
            }
        }

        private void RasDut_Connected()
        {
            // Done before BeginInvoke; the call through LibM5.Safe is left to handle the thread.
            LibM5.Safe.Control.Enabled(true, RX.txtCmdRenrorix);
            // Queues the function-list refresh on the form's thread without blocking whoever
            // raised Connected.
            BeginInvoke(new MethodInvoker(() =>
            {
                RX.ShowHFLST(M5Dut.ConnM5.modsv);
                CaricaFlist();
            }));
        }

        private void RasDut_Disconnected()
        {
            LibM5.Safe.Control.Enabled(false, RX.txtCmdRenrorix);
        }

        /// <summary>
        /// Reads FLIST from the M5 into the function list's tabs, for ACODE and the autocomplete.
        /// </summary>
        private void CaricaFlist()
        {
            try
            {
                string rx = "";
                string dtms = "";
                // AccodaPwdIfNoL0 may append the access code to the command.
                string cmd = ClassAcode.AccodaPwdIfNoL0("FLIST");
                // If the send fails, the previous list stays in RX and RasDut.
                if (!M5Dut.SendAsyncWait(cmd, ref rx, RX.ledCmdAsync, ref dtms))
                    return;
                ClassFlist flist = new ClassFlist(RX.TabControlFlist);
                flist.Load(ClassAcode.TogliRxOkAcode(cmd, rx), tipoFlist);
                // RX and RasDut share the same ClassFlist instance.
                RX.Flist = flist;
                M5Dut.RasDut.Flist = flist;
                List<string> comandi = new List<string>();
                // The autocomplete entries follow the order of sortList.
                foreach (ClassFlist.DataRENRORIX d in flist.sortList)
                    comandi.Add(d.Cmd);
                RX.AggiornaAutocomplete(comandi);
            }
            catch (Exception ex)
            {
                Log.printFile("CaricaFlist: " + ex.Message);
            }
        }

        /// <summary>
        /// Enter sends the command, Up and Down step through the history, F4 opens it.
        /// </summary>
        private void txtCmdRenrorix_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Enter:
                    RX.SendTypedTxt(M5Dut);
                    break;
                case Keys.Up:
                    RX.AddTxtCmdLAstDos(true);
                    break;
                case Keys.Down:
                    RX.AddTxtCmdLAstDos(false);
                    break;
                case Keys.F4:
                    RX.AddTxtCmdLast(M5Dut);
                    break;
                default:
                    // Other keys return before SuppressKeyPress, so ordinary typing is left alone.
                    // Only the four keys handled here are swallowed.
                    return;
            }
            e.SuppressKeyPress = true;
        }

        private void RX_DragDrop(object sender, DragEventArgs e)
        {
            string path = "";
            switch (ClassDragDrop.DragGetTipoFileM5F(sender, e, ref path))
            {
                // An .m5f file is handed to the flash control and shown. Any other drop type
                // matches no case and is ignored.
                case ClassDragDrop.enumTipo.M5f:
                    RX.M5Flash1.PathM5F = path;
                    RX.ShowFlash();
                    break;
                case ClassDragDrop.enumTipo.txt:
                    // The button is disabled before the load starts and is passed to
                    // StartLoadFile.
                    RX.UsrConfigFile1.btnLoadFile.Enabled = false;
                    ClassConfigFiles.StartLoadFile(RX.UsrConfigFile1.btnLoadFile, path, M5Dut, RX, RX.UsrConfigFile1.chkShow.Checked, RX.UsrConfigFile1.pbarTot, RX.UsrConfigFile1.lblcmdTot);
                    break;
            }
        }

        private void Lingua(ClassLingua.enumLingua lingua)
        {
            ClassLingua.Language = lingua;
            RX.ImpostaLingua();
            // Exactly one language item is checked when lingua is one of these four.
            menuEnglish.Checked = lingua == ClassLingua.enumLingua.English;
            menuChinese.Checked = lingua == ClassLingua.enumLingua.Chinese;
            menuFrench.Checked = lingua == ClassLingua.enumLingua.French;
            menuItalian.Checked = lingua == ClassLingua.enumLingua.Italian;
        }

        private void DisplayAspectRatio(ClassImpostazioniRenrorix.classAspect.enumDisplayAspectRatio ratio)
        {
            aspectRatio = ratio;
            // Any value other than Zoom selects stretch.
            bool zoom = ratio == ClassImpostazioniRenrorix.classAspect.enumDisplayAspectRatio.Zoom;
            RX.UsrM5Display1.ZoomDislpaly = zoom ? LibM5Display.usrM5Display.enumZoomDislpaly.Zoom : LibM5Display.usrM5Display.enumZoomDislpaly.Strecth;
            menuDisplayZoom.Checked = zoom;
            menuDisplayStretch.Checked = !zoom;
        }

        private void menuToggleCflst_Click(object sender, EventArgs e)
        {
            string txt = menuToggleCflst.Text;
            RX.ShowCtrlToggle(ref txt);
            menuToggleCflst.Text = txt;
        }

        private void menuAspect_Click(object sender, EventArgs e)
        {
            // Any sender other than the two display items, including menuAspectAll, gives All.
            ClassFormAspect.enumType tipo = sender == menuAspectDisplay ? ClassFormAspect.enumType.SoloDisplay : sender == menuAspectDisplayConsole ? ClassFormAspect.enumType.DisplayEConsolRenrorix : ClassFormAspect.enumType.All;
            usrRenrorix.ChangeAspect(tipo, RX);
        }

        private void menuFlist_Click(object sender, EventArgs e)
        {
            // The new order takes effect by rereading FLIST from the device, not by re-sorting the
            // list already loaded.
            tipoFlist = sender == menuFlistDividedByMenu ? ClassFlist.enumTipo.DividedByMenu : sender == menuFlistSortedByMenu ? ClassFlist.enumTipo.SortedByMenu : ClassFlist.enumTipo.Alphabetical;
            CaricaFlist();
        }

        private void menuDisplayRatio_Click(object sender, EventArgs e)
        {
            DisplayAspectRatio(sender == menuDisplayStretch ? ClassImpostazioniRenrorix.classAspect.enumDisplayAspectRatio.Strech : ClassImpostazioniRenrorix.classAspect.enumDisplayAspectRatio.Zoom);
        }

        private void menuZoom_Click(object sender, EventArgs e)
        {
            // Steps of 0.25, kept within 0.5 to 4. For example, 3.75 + 0.25 = 4 is applied, but 4
            // + 0.25 = 4.25 is ignored.
            float zoom = RX.RichTextBox1.ZoomFactor + (sender == menuZoomIn ? 0.25f : -0.25f);
            if (zoom >= 0.5f && zoom <= 4)
                RX.RichTextBox1.ZoomFactor = zoom;
        }

        /// <summary>
        /// Shows the flash control over the rest; the view toggle hides it again.
        /// </summary>
        private void menuFlash_Click(object sender, EventArgs e)
        {
            RX.ShowFlash();
        }

        private void menuDatalogger_Click(object sender, EventArgs e)
        {
            RX.CmdDTIMEActive(menuDatalogger.Checked);
        }

        private void menuDebug_Click(object sender, EventArgs e)
        {
            RX.ShowDebug(menuDebug.Checked);
        }

        private void menuAcode_Click(object sender, EventArgs e)
        {
            // The VB InputBox returns an empty string on Cancel, so Cancel clears the stored code.
            ClassAcode.Pwd = Interaction.InputBox("Access code", Text, ClassAcode.Pwd).Trim();
        }

        private void menuLingua_Click(object sender, EventArgs e)
        {
            // Any other sender, menuEnglish included, selects English.
            Lingua(sender == menuChinese ? ClassLingua.enumLingua.Chinese : sender == menuFrench ? ClassLingua.enumLingua.French : sender == menuItalian ? ClassLingua.enumLingua.Italian : ClassLingua.enumLingua.English);
        }

        private void menuChangeUsb_Click(object sender, EventArgs e)
        {
            gestioneUsb.ResetUsb();
        }

        private void menuUpdate_Click(object sender, EventArgs e)
        {
            // The menu item is passed along with the request.
            aggiorna.StartAggiorna(menuUpdate);
        }

        private void menuAbout_Click(object sender, EventArgs e)
        {
            // The using block disposes the dialog after it closes.
            using (DialogAbout d = new DialogAbout())
                d.ShowDialog(this);
        }
    }
}
