/*
 * Implements the user control behind a command console view: it lays out the panels, shows and
 * hides tab pages on request, feeds the command box's autocomplete, and lets the user resend
 * earlier commands. It also switches between the display view and the configuration list, and
 * wires the upload/download helper into the download panel. Layout and the initial hidden state
 * are set once in the Load handler; later callers only flip visibility or focus. Several methods
 * share state through _menuShow, ctrActive, lastCmdSended and upDownLoadFile. InitDownload has to
 * run before the download panel can use upDownLoadFile. Methods that other threads may call hop
 * onto the UI thread with Invoke before touching controls.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using LibConnectionType;
using LibM5;
using LibM5Display;
using Renrorix.My;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;

namespace Renrorix
{
    public partial class usrRenrorix : UserControl
    {
        internal virtual GroupBox GroupBox12
        {
            get
            {
                return _GroupBox12;
            }

            // MethodImplOptions.Synchronized makes this setter lock on the control instance, so
            // two threads assigning controls at once run their setters one after the other. The
            // same attribute appears on each wrapper setter below.
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _GroupBox12 = value;
            }
        }
        internal virtual Label lblDiagnosticMV145MV255
        {
            get
            {
                return _lblDiagnosticMV145MV255;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _lblDiagnosticMV145MV255 = value;
            }
        }
        internal virtual Label Label5
        {
            get
            {
                return _Label5;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _Label5 = value;
            }
        }
        /// <summary>
        /// Wraps the diagnostic combo so that its SelectedIndexChanged subscription follows the
        /// field. Assigning a new combo detaches the handler from the old one and attaches it to
        /// the new one. Assigning null only detaches.
        /// </summary>
        internal virtual ComboBox cbxDiagnosticMV145MV255
        {
            get
            {
                return _cbxDiagnosticMV145MV255;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // A fresh delegate is built on every set. Removal still works because delegates
                // for the same method on the same instance compare equal.
                EventHandler eventHandler = cbxDiagnosticMV145MV255_SelectedIndexChanged;
                if (_cbxDiagnosticMV145MV255 != null)
                {
                    _cbxDiagnosticMV145MV255.SelectedIndexChanged -= eventHandler;
                }

                _cbxDiagnosticMV145MV255 = value;
                if (_cbxDiagnosticMV145MV255 != null)
                {
                    _cbxDiagnosticMV145MV255.SelectedIndexChanged += eventHandler;
                }
            }
        }
        internal virtual GroupBox GroupBox13
        {
            get
            {
                return _GroupBox13;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _GroupBox13 = value;
            }
        }
        internal virtual RadioButton rbHex
        {
            get
            {
                return _rbHex;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _rbHex = value;
            }
        }
        internal virtual RadioButton rbDec
        {
            get
            {
                return _rbDec;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _rbDec = value;
            }
        }

        /// <summary>
        /// Custom add/remove accessors that update the backing delegate field without a lock. Each
        /// accessor reads the current list, builds the combined or reduced list, and publishes it
        /// with a compare-and-swap loop.
        /// </summary>
        public event ButtonRestartRasEventHandler ButtonRestartRas
        {
            add
            {
                ButtonRestartRasEventHandler buttonRestartRasEventHandler = ButtonRestartRasEvent;
                ButtonRestartRasEventHandler buttonRestartRasEventHandler1;
                do
                {
                    buttonRestartRasEventHandler1 = buttonRestartRasEventHandler;
                    // CompareExchange stores the new list only if the field still holds the
                    // snapshot, and returns whatever it found. If another thread changed the field
                    // in between, the returned value differs from the snapshot, and the loop
                    // retries from that newer value.
                    buttonRestartRasEventHandler = Interlocked.CompareExchange(
                        ref ButtonRestartRasEvent,
                        (ButtonRestartRasEventHandler)Delegate.Combine(buttonRestartRasEventHandler1, value),
                        buttonRestartRasEventHandler1
                    );
                }
                while (buttonRestartRasEventHandler != buttonRestartRasEventHandler1);
            }
            remove
            {
                ButtonRestartRasEventHandler buttonRestartRasEventHandler = ButtonRestartRasEvent;
                ButtonRestartRasEventHandler buttonRestartRasEventHandler1;
                do
                {
                    buttonRestartRasEventHandler1 = buttonRestartRasEventHandler;
                    // Delegate.Remove returns the list unchanged when value was never subscribed,
                    // and returns null when the last handler is removed. In both cases the swap
                    // succeeds on the first pass unless another thread interferes.
                    buttonRestartRasEventHandler = Interlocked.CompareExchange(
                        ref ButtonRestartRasEvent,
                        (ButtonRestartRasEventHandler)Delegate.Remove(buttonRestartRasEventHandler1, value),
                        buttonRestartRasEventHandler1
                    );
                }
                while (buttonRestartRasEventHandler != buttonRestartRasEventHandler1);
            }
        }

        public event ButtonDisconnectRasEventHandler ButtonDisconnectRas
        {
            add
            {
                ButtonDisconnectRasEventHandler buttonDisconnectRasEventHandler = ButtonDisconnectRasEvent;
                ButtonDisconnectRasEventHandler buttonDisconnectRasEventHandler1;
                do
                {
                    buttonDisconnectRasEventHandler1 = buttonDisconnectRasEventHandler;
                    buttonDisconnectRasEventHandler = Interlocked.CompareExchange(
                        ref ButtonDisconnectRasEvent,
                        (ButtonDisconnectRasEventHandler)Delegate.Combine(buttonDisconnectRasEventHandler1, value),
                        buttonDisconnectRasEventHandler1
                    );
                }
                while (buttonDisconnectRasEventHandler != buttonDisconnectRasEventHandler1);
            }
            remove
            {
                ButtonDisconnectRasEventHandler buttonDisconnectRasEventHandler = ButtonDisconnectRasEvent;
                ButtonDisconnectRasEventHandler buttonDisconnectRasEventHandler1;
                do
                {
                    buttonDisconnectRasEventHandler1 = buttonDisconnectRasEventHandler;
                    buttonDisconnectRasEventHandler = Interlocked.CompareExchange(
                        ref ButtonDisconnectRasEvent,
                        (ButtonDisconnectRasEventHandler)Delegate.Remove(buttonDisconnectRasEventHandler1, value),
                        buttonDisconnectRasEventHandler1
                    );
                }
                while (buttonDisconnectRasEventHandler != buttonDisconnectRasEventHandler1);
            }
        }

        /// <summary>
        /// Follows the same lock-free add/remove pattern as ButtonRestartRas; only the delegate
        /// type and the backing field differ.
        /// </summary>
        public event HwsetChangedEventHandler HwsetChanged
        {
            add
            {
                HwsetChangedEventHandler hwsetChangedEventHandler = HwsetChangedEvent;
                HwsetChangedEventHandler hwsetChangedEventHandler1;
                do
                {
                    hwsetChangedEventHandler1 = hwsetChangedEventHandler;
                    hwsetChangedEventHandler = Interlocked.CompareExchange(
                        ref HwsetChangedEvent,
                        (HwsetChangedEventHandler)Delegate.Combine(hwsetChangedEventHandler1, value),
                        hwsetChangedEventHandler1
                    );
                }
                while (hwsetChangedEventHandler != hwsetChangedEventHandler1);
            }
            remove
            {
                HwsetChangedEventHandler hwsetChangedEventHandler = HwsetChangedEvent;
                HwsetChangedEventHandler hwsetChangedEventHandler1;
                do
                {
                    hwsetChangedEventHandler1 = hwsetChangedEventHandler;
                    hwsetChangedEventHandler = Interlocked.CompareExchange(
                        ref HwsetChangedEvent,
                        (HwsetChangedEventHandler)Delegate.Remove(hwsetChangedEventHandler1, value),
                        hwsetChangedEventHandler1
                    );
                }
                while (hwsetChangedEventHandler != hwsetChangedEventHandler1);
            }
        }

        public event doRetstartEventHandler doRetstart
        {
            add
            {
                doRetstartEventHandler doRetstartEventHandler = doRetstartEvent;
                doRetstartEventHandler doRetstartEventHandler1;
                do
                {
                    doRetstartEventHandler1 = doRetstartEventHandler;
                    doRetstartEventHandler = Interlocked.CompareExchange(
                        ref doRetstartEvent,
                        (doRetstartEventHandler)Delegate.Combine(doRetstartEventHandler1, value),
                        doRetstartEventHandler1
                    );
                }
                while (doRetstartEventHandler != doRetstartEventHandler1);
            }
            remove
            {
                doRetstartEventHandler doRetstartEventHandler = doRetstartEvent;
                doRetstartEventHandler doRetstartEventHandler1;
                do
                {
                    doRetstartEventHandler1 = doRetstartEventHandler;
                    doRetstartEventHandler = Interlocked.CompareExchange(
                        ref doRetstartEvent,
                        (doRetstartEventHandler)Delegate.Remove(doRetstartEventHandler1, value),
                        doRetstartEventHandler1
                    );
                }
                while (doRetstartEventHandler != doRetstartEventHandler1);
            }
        }

        public event LoadAspectEventHandler LoadAspect
        {
            add
            {
                LoadAspectEventHandler loadAspectEventHandler = LoadAspectEvent;
                LoadAspectEventHandler loadAspectEventHandler1;
                do
                {
                    loadAspectEventHandler1 = loadAspectEventHandler;
                    loadAspectEventHandler = Interlocked.CompareExchange(
                        ref LoadAspectEvent,
                        (LoadAspectEventHandler)Delegate.Combine(loadAspectEventHandler1, value),
                        loadAspectEventHandler1
                    );
                }
                while (loadAspectEventHandler != loadAspectEventHandler1);
            }
            remove
            {
                LoadAspectEventHandler loadAspectEventHandler = LoadAspectEvent;
                LoadAspectEventHandler loadAspectEventHandler1;
                do
                {
                    loadAspectEventHandler1 = loadAspectEventHandler;
                    loadAspectEventHandler = Interlocked.CompareExchange(
                        ref LoadAspectEvent,
                        (LoadAspectEventHandler)Delegate.Remove(loadAspectEventHandler1, value),
                        loadAspectEventHandler1
                    );
                }
                while (loadAspectEventHandler != loadAspectEventHandler1);
            }
        }

        /// <summary>
        /// Same compare-and-swap pattern. The add and remove accessors use differently cased local
        /// names, but the logic is identical.
        /// </summary>
        public event RefreshCflstEventHandler RefreshCflst
        {
            add
            {
                RefreshCflstEventHandler RefreshCflstEventHandler = RefreshCflstEvent;
                RefreshCflstEventHandler RefreshCflstEventHandler1;
                do
                {
                    RefreshCflstEventHandler1 = RefreshCflstEventHandler;
                    RefreshCflstEventHandler = Interlocked.CompareExchange(
                        ref RefreshCflstEvent, 
                        (RefreshCflstEventHandler)Delegate.Combine(RefreshCflstEventHandler1, value), 
                        RefreshCflstEventHandler1
                    );
                }
                while (RefreshCflstEventHandler != RefreshCflstEventHandler1);
            }
            remove
            {
                RefreshCflstEventHandler refreshCflstEventHandler = RefreshCflstEvent;
                RefreshCflstEventHandler refreshCflstEventHandler1;
                do
                {
                    refreshCflstEventHandler1 = refreshCflstEventHandler;
                    refreshCflstEventHandler = Interlocked.CompareExchange(
                        ref RefreshCflstEvent, 
                        (RefreshCflstEventHandler)Delegate.Remove(refreshCflstEventHandler1, value), 
                        refreshCflstEventHandler1
                    );
                }
                while (refreshCflstEventHandler != refreshCflstEventHandler1);
            }
        }

        /// <summary>
        /// Holds the upload/download helper and keeps its DownloadFinish subscription on the
        /// current instance. When InitDownload replaces the helper, the old instance stops calling
        /// upDownLoadFile_DownloadFinish and the new one starts.
        /// </summary>
        private ClassUpDownLoad upDownLoadFile
        {
            get
            {
                return _upDownLoadFile;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                ClassUpDownLoad.DownloadFinishEventHandler DownloadFinishEventHandler = upDownLoadFile_DownloadFinish;
                if (_upDownLoadFile != null)
                {
                    _upDownLoadFile.DownloadFinish -= DownloadFinishEventHandler;
                }

                _upDownLoadFile = value;
                if (_upDownLoadFile != null)
                {
                    _upDownLoadFile.DownloadFinish += DownloadFinishEventHandler;
                }
            }
        }

        /// <summary>
        /// Replaces the command box's autocomplete list with lst. It can be called from any thread.
        /// A null lst throws inside the try and ends in an error message box, leaving the previous
        /// suggestions untouched.
        /// </summary>
        public void AggiornaAutocomplete(List<string> lst)
        {
            try
            {
                if (txtCmdRenrorix.InvokeRequired) // Controlla se il controllo è su un thread diverso
                {

                    // Control.Invoke runs this same method on the thread that owns the text box
                    // and blocks until it finishes. The second pass then takes the else branch.
                    txtCmdRenrorix.Invoke(new AggiornaAutocompleteDel(AggiornaAutocomplete), new object[] { lst });
                }
                else
                {
                    // Clear before AddRange, so the result is exactly lst and not a growing union
                    // of every list passed in.
                    MySource.Clear();
                    MySource.AddRange(lst.ToArray());

                    // The custom source is attached before the mode and source kind are set, so
                    // SuggestAppend already has entries when it switches on.
                    txtCmdRenrorix.AutoCompleteCustomSource = MySource;
                    txtCmdRenrorix.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                    txtCmdRenrorix.AutoCompleteSource = AutoCompleteSource.CustomSource;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "AggiornaAutocomplete", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Sets the control's initial state: every container fills its parent, and status labels
        /// start blank. Debug, diagnostic and log tabs are hidden, and the command box is disabled.
        /// The finally block writes the end log line even when a step throws and the message box is
        /// shown.
        /// </summary>
        private void usrRenrorix_Load(object sender, EventArgs e)
        {
            try
            {

                Log.printFile("usrRenrorix_Load: start");
                TableLayoutPanel3.Dock = DockStyle.Fill;
                TableLayoutPanel2.Dock = DockStyle.Fill;
                lblNumCmd.Text = "";
                TableLayoutPanelAll.Dock = DockStyle.Fill;
                TableLayoutPanelConsolRenrorix.Dock = DockStyle.Fill;
                RichTextBox1.Dock = DockStyle.Fill;
                GroupBoxMenu.Dock = DockStyle.Fill;
                PanelMenu.Dock = DockStyle.Fill;
                TabControlFlist.Dock = DockStyle.Fill;
                SplitRenrorix.Dock = DockStyle.Fill;
                TableLayoutPanel1.Dock = DockStyle.Fill;
                PanelDisplay.Dock = DockStyle.Fill;
                UsrM5Display1.Dock = DockStyle.Fill;
                TabCtrlRenrorix.Dock = DockStyle.Fill;
                txtlog.Dock = DockStyle.Fill;
                SpliRenrorixDisplay.Dock = DockStyle.Fill;
                SplitUpDown.Dock = DockStyle.Fill;
                GroupBox5.Dock = DockStyle.Fill;
                M5Flash1.Dock = DockStyle.Fill;
                UsrCflst1.Dock = DockStyle.Fill;
                Panel1.Dock = DockStyle.Fill;

                ledupDwnLoad.Caption = "...";
                lblProgBarDownUpload.Text = "";
                lblDtmsFlist.Text = "";
                lblRasStat.Text = "";
                lblFtsta.Text = "";
                lblDeviceIp.Text = "";
                lblcharTx.Text = "";
                lblcharRx.Text = "";
                lblnbytesRx.Text = "";
                lblNbyteAvalable.Text = "";

                UsrCflst1.Location = new Point(0, 0);

                UsrM5Display1.ShowStatistics(false);
                UsrM5Display1.ZoomDislpaly = usrM5Display.enumZoomDislpaly.Zoom;

                // ShowDebug(false) removes the debug and RAS tabs, so they appear only after an
                // explicit ShowDebug(true).
                ShowDebug(false);

                Safe.Tabpage.RemoveTab(TabCtrlRenrorix, TabPageDiagnostic);

                RichTextBox1.ContextMenuStrip = ContextMenuStrip1;
                // Adds the first Copy entry. ContextMenuStrip1_Opening rebuilds the items each
                // time the menu opens.
                ContextMenuStrip1.Items.Add("Copy", null, Copy_Click);

                TabCtrlRenrorix.TabPages.Remove(TabPageLog);

                Safe.Control.Visible(false, GroupBox2);
                lblnbytesRx.Visible = false;
                Safe.Control.Enabled(false, txtCmdRenrorix);
            }


            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "usrRenrorix_Load", MessageBoxButtons.OK, MessageBoxIcon.Error);

            }
            finally
            {
                Log.printFile("usrRenrorix_Load: end");
            }
        }

        /// <summary>
        /// Mirrors the LtermOnClose flag as ON or OFF. Any exception is swallowed, for example when
        /// M5Dut or its ConnType is not set yet, and the label then keeps its previous text.
        /// </summary>
        private void printLtermOnclose()
        {
            try
            {
                if (M5Dut.ConnType.LtermOnClose)
                {
                    lblLtermOnClose.Text = "ON";
                }
                else
                {
                    lblLtermOnClose.Text = "OFF";
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Marks one of three areas as active: display, command box or program list. It records the
        /// area in ctrActive, swaps borders and colours so only that area looks highlighted, and
        /// moves keyboard focus there. An enum value outside the three cases changes nothing.
        /// </summary>
        public void setFocus(enumCtrActive tipo)
        {
            try
            {
                switch (tipo)
                {
                    case enumCtrActive.Display:
                        ctrActive = enumCtrActive.Display;
                        PanelDisplay.BorderStyle = BorderStyle.Fixed3D;
                        txtCmdRenrorix.BorderStyle = BorderStyle.Fixed3D;
                        RichTextBox1.BorderStyle = BorderStyle.None;
                        RichTextBox1.BackColor = Color.WhiteSmoke;
                        txtCmdRenrorix.BackColor = Color.White;
                        txtCmdRenrorix.ForeColor = Color.DarkGray;
                        lblRenrorix.ForeColor = Color.DarkGray;
                        PanelMenu.BorderStyle = BorderStyle.None;
                        PanelMenu.Focus();
                        break;
                    case enumCtrActive.txtRenrorix:
                        ctrActive = enumCtrActive.txtRenrorix;
                        PanelDisplay.BorderStyle = BorderStyle.None;
                        txtCmdRenrorix.BorderStyle = BorderStyle.FixedSingle;
                        RichTextBox1.BorderStyle = BorderStyle.Fixed3D;
                        RichTextBox1.BackColor = Color.White;
                        txtCmdRenrorix.BackColor = Color.Azure;
                        txtCmdRenrorix.ForeColor = Color.Black;
                        lblRenrorix.ForeColor = Color.Black;
                        PanelMenu.BorderStyle = BorderStyle.None;
                        // Puts the console's caret after the last character so output and
                        // scrolling stay at the end while the user types in the command box.
                        RichTextBox1.SelectionStart = RichTextBox1.TextLength;
                        txtCmdRenrorix.Focus();
                        break;
                    case enumCtrActive.listRenrorix:
                        ctrActive = enumCtrActive.listRenrorix;
                        PanelDisplay.BorderStyle = BorderStyle.None;
                        txtCmdRenrorix.BorderStyle = BorderStyle.Fixed3D;
                        RichTextBox1.BorderStyle = BorderStyle.None;
                        txtCmdRenrorix.BackColor = Color.White;
                        txtCmdRenrorix.ForeColor = Color.DarkGray;
                        lblRenrorix.ForeColor = Color.DarkGray;
                        PanelMenu.BorderStyle = BorderStyle.Fixed3D;
                        RichTextBox1.BackColor = Color.WhiteSmoke;
                        // Focuses the first control on the first list tab when one exists. With no
                        // tabs, or an empty first tab, focus falls back to the tab control itself.
                        if (TabControlFlist.TabPages != null && TabControlFlist.TabPages.Count > 0)
                        {
                            if (TabControlFlist.TabPages[0].Controls != null && TabControlFlist.TabPages[0].Controls.Count > 0)
                            {
                                TabControlFlist.TabPages[0].Controls[0].Focus();
                            }
                            else
                            {
                                TabControlFlist.Focus();
                            }
                        }
                        else
                        {
                            TabControlFlist.Focus();
                        }
                        break;
                }

            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace, "FormRenrorix.setFoucus", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Lets the context menu open only while text is selected in the console: with no
        /// selection, e.Cancel suppresses it. Otherwise the items are cleared and a single Copy
        /// entry is added back, so repeated openings never pile up duplicates.
        /// </summary>
        private void ContextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            try
            {
                if (RichTextBox1.SelectionLength <= 0)
                {
                    e.Cancel = true;
                }
                else
                {
                    ContextMenuStrip1.Items.Clear();
                    if (RichTextBox1.SelectionLength > 0)
                    {
                        ContextMenuStrip1.Items.Add("Copy", null, Copy_Click);
                    }
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Copies the console's current selection to the clipboard through the VB
        /// My.Computer.Clipboard wrapper. The menu reaches this only when the Opening check found a
        /// selection.
        /// </summary>
        private void Copy_Click(object sender, EventArgs e)
        {
            My.MyProject.Computer.Clipboard.SetText(RichTextBox1.SelectedText);
        }

        /// <summary>
        /// Appends clipboard text at the end of the console, not at the caret position.
        /// </summary>
        private void Paste_Click(object sender, EventArgs e)
        {
            RichTextBox1.AppendText(My.MyProject.Computer.Clipboard.GetText());
        }

        /// <summary>
        /// Mostra nasconde gli elementi che sono si utilizzano solo in debug.
        /// </summary>
        public void ShowDebug(bool OnOff)
        {
            try
            {
                if (OnOff)
                {
                    // Each page is inserted at the current tab count, that is, appended. The three
                    // pages therefore end up last, in the order Debug, Ras, RAS handles.
                    Safe.Tabpage.InsertTab(TabCtrlRenrorix, TabPageDebug, TabCtrlRenrorix.TabPages.Count);
                    Safe.Tabpage.InsertTab(TabCtrlRenrorix, TabPageRas, TabCtrlRenrorix.TabPages.Count);
                    Safe.Tabpage.InsertTab(TabCtrlRenrorix, TAbPageRasHandles, TabCtrlRenrorix.TabPages.Count);
                }
                else
                {
                    Safe.Tabpage.RemoveTab(TabCtrlRenrorix, TabPageDebug);
                    Safe.Tabpage.RemoveTab(TabCtrlRenrorix, TabPageRas);
                    Safe.Tabpage.RemoveTab(TabCtrlRenrorix, TAbPageRasHandles);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "usrRenrorix.ShowDebug", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Adds or removes the datalogger tab. The IndexOf checks keep repeated calls from
        /// inserting a second copy or removing a page that is absent.
        /// </summary>
        public void ShowDownloadFiles(bool OnOff)
        {
            try
            {
                if (OnOff)
                {
                    if (TabCtrlRenrorix.TabPages.IndexOf(TabPageDatalogger) < 0)
                    {
                        // Index 1 places the datalogger page second, right after the first tab.
                        Safe.Tabpage.InsertTab(TabCtrlRenrorix, TabPageDatalogger, 1);
                    }
                }
                else
                {
                    if (TabCtrlRenrorix.TabPages.IndexOf(TabPageDatalogger) >= 0)
                    {
                        Safe.Tabpage.RemoveTab(TabCtrlRenrorix, TabPageDatalogger);
                    }

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "usrRenrorix.ShowDebug", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Makes the flash control visible. ShowCtrlToggle hides it again on its next call.
        /// Exceptions are ignored.
        /// </summary>
        public void ShowFlash()
        {
            try
            {

                Safe.Control.Visible(true, M5Flash1);
            }
            catch (Exception ex)
            {
            }

        }


        /// <summary>
        /// Sets the menu state to Config and writes Display into txt as the caption for the other
        /// view. It changes no control visibility; that happens only in ShowCtrlToggle.
        /// </summary>
        public void ShowCtrlDsply(ref string txt)
        {
            try
            {
                _menuShow = enumShow.Config;
                txt = "Display";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "usrRenrorix.ShowCtrlDsply", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        /// <summary>
        /// Mostra il controllo con la lista dei programmi di M5.
        /// </summary>
        public void ShowCtrlToggle(ref string txt)
        {
            try
            {
                // The new state depends only on whether _menuShow holds the enum's zero value: the
                // zero value leads to Config, any other value leads to Display.
                if (_menuShow == default(enumShow))
                {
                    _menuShow = enumShow.Config;
                }
                else
                {
                    _menuShow = enumShow.Display;
                }

                // In Config state, the display split is hidden and the program list shown, and txt
                // gets Display, naming the view to switch to. Display state does the reverse and
                // writes Config.
                if (_menuShow == enumShow.Config)
                {
                    txt = "Display";
                    Safe.Control.Visible(false, SpliRenrorixDisplay);
                    Safe.Control.Visible(true, UsrCflst1);
                }
                else
                {
                    txt = "Config";
                    Safe.Control.Visible(true, SpliRenrorixDisplay);
                    Safe.Control.Visible(false, UsrCflst1);
                }

                // The flash control is hidden whichever view is chosen, which undoes ShowFlash.
                Safe.Control.Visible(false, M5Flash1);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "usrRenrorix.ShowCtrl", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Stores the settings and builds the upload/download helper from the three arguments, plus
        /// the parent form, which is null if the control is not on a form yet. Assigning through
        /// upDownLoadFile attaches the DownloadFinish handler. The download panel gets the same
        /// settings and helper before its Init runs, so Init sees both already set.
        /// </summary>
        public void InitDownload(ClassM5Dut M5Dut, ClassImpostazioniRenrorix impostazioniRenrorix, ClassConnection ConnType)
        {
            try
            {
                this.impostazioniRenrorix = impostazioniRenrorix;
                // The M5Dut parameter goes to the helper here, not the class member of the same
                // name.
                upDownLoadFile = new ClassUpDownLoad(M5Dut, ParentForm, ConnType);
                UsrDownload1.impostazioniRenrorix = this.impostazioniRenrorix;
                UsrDownload1.upDownLoadFile = upDownLoadFile;
                UsrDownload1.Init();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "usrRenrorix.InitDownload", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Steps through the sent-command history and shows the selected entry in the console. True
        /// lowers the index by one and false raises it by one. The index moves only when the new
        /// value stays within 0..n-1, so it stops at either end: with n = 3 and index 0, a true
        /// call tries -1, keeps 0 and shows entry 0 again. Nothing happens while the history is
        /// empty, and exceptions are swallowed.
        /// </summary>
        public void AddTxtCmdLAstDos(bool UpOrDown)
        {
            try
            {
                string cmd = "";
                if (lastCmdSended.n > 0)
                {
                    int k = 0;
                    if (UpOrDown)
                    {
                        k = lastCmdSended.lastCmdSendedIdx - 1;
                    }
                    else
                    {
                        k = lastCmdSended.lastCmdSendedIdx + 1;
                    }

                    if (k >= 0 && k <= lastCmdSended.n - 1)
                    {
                        lastCmdSended.lastCmdSendedIdx = k;
                    }

                    // The entry is read at the stored index even when the step was refused, so
                    // pressing past the end repeats the boundary command.
                    cmd = lastCmdSended.listCmdSended[lastCmdSended.lastCmdSendedIdx];
                    string s = "";
                    if (!string.IsNullOrEmpty(cmd))
                    {
                        AddTxtCmd(cmd, M5Dut, false, ref s);
                    }
                }
            }
            catch (Exception ex)
            {

            }

        }

        /// <summary>
        /// Opens a modal picker listing the sent-command history, positioned at the end of the
        /// console text. If the user picks a non-empty command, it is passed to AddTxtCmd. Calls
        /// from other threads are marshalled onto the UI thread first.
        /// </summary>
        public void AddTxtCmdLast(ClassM5Dut M5Dut)
        {
            try
            {
                if (RichTextBox1.InvokeRequired)
                {
                    RichTextBox1.Invoke(new AddTxtCmdLastDel(AddTxtCmdLast), new object[] { M5Dut });

                }
                else
                {
                    string s = "";
                    // Moving the caret to the end and scrolling there makes the position read from
                    // the last character below match what the user sees.
                    RichTextBox1.SelectionStart = RichTextBox1.TextLength;
                    RichTextBox1.SelectionLength = 0;
                    RichTextBox1.ScrollToCaret();
                    RichTextBox1.SelectionColor = Color.Black;

                    string cmd = "";
                    DialogLastCmd frmlast = new DialogLastCmd();

                    frmlast.l.AddRange(lastCmdSended.listCmdSended.ToArray());

                    var point = RichTextBox1.GetPositionFromCharIndex(RichTextBox1.TextLength);
                    frmlast.StartPosition = FormStartPosition.Manual;
                    Point posiz = new Point();
                    // Screen position is the console's client origin on screen plus the last
                    // character's client offset. For example, a console at screen (100, 200) with
                    // its last character at (30, 45) places the dialog at (130, 245).
                    posiz.X = RichTextBox1.PointToScreen(Point.Empty).X + point.X;
                    posiz.Y = RichTextBox1.PointToScreen(Point.Empty).Y + point.Y;
                    frmlast.Location = posiz;

                    frmlast.FuoriSchermo();

                    // ShowDialog blocks until the picker closes. frmlast.cmd is read only after
                    // that, and an empty value means nothing was chosen.
                    frmlast.ShowDialog();

                    if (!string.IsNullOrEmpty(frmlast.cmd))
                    {
                        cmd = frmlast.cmd;

                        AddTxtCmd(cmd, M5Dut, false, ref s);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "usrRenrorix.AddTxtCmdLast", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
