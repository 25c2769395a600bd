/*
 * Exposes the child controls of usrRenrorix through internal virtual properties, each backed by a
 * private field, so the rest of the class reads and replaces controls through one access path.
 * Properties for controls with no events here only store and return the field. Properties for
 * buttons, a label, a text box, a check box, two combo boxes and two custom controls also move
 * their event handlers in the setter: handlers are first detached from the control being replaced,
 * then the field is overwritten, then the handlers are attached to the new control. Because of
 * that order, only the control currently held in the field raises events into this class.
 */
using System.Windows.Forms;

namespace Renrorix
{
    public partial class usrRenrorix
    {
        /// <summary>
        /// Plain pass-through property: assigning a new group box swaps the reference and does
        /// nothing else. Any parenting or layout of the control is left to whoever assigns it.
        /// </summary>
        internal virtual GroupBox GroupBox7
        {
            get { return _GroupBox7; }
            set { _GroupBox7 = value; }
        }

        internal virtual Label Label4
        {
            get { return _Label4; }
            set { _Label4 = value; }
        }

        internal virtual Label Label3
        {
            get { return _Label3; }
            set { _Label3 = value; }
        }

        internal virtual NumericUpDown by
        {
            get { return _by; }
            set { _by = value; }
        }

        internal virtual NumericUpDown bx
        {
            get { return _bx; }
            set { _bx = value; }
        }

        internal virtual Label lblDeviceIp
        {
            get { return _lblDeviceIp; }
            set
            {
                // Detach before overwrite. Without this step the old label would keep calling
                // lblDeviceIp_Click after being replaced. Assigning the same label twice still
                // leaves one subscription, because the -= runs before the +=. Assigning null
                // detaches and then skips the attach.
                if (_lblDeviceIp != null)
                    _lblDeviceIp.Click -= lblDeviceIp_Click;
                // The field is updated between the two null checks, so the second check tests the
                // incoming value rather than the old one.
                _lblDeviceIp = value;
                if (_lblDeviceIp != null)
                    _lblDeviceIp.Click += lblDeviceIp_Click;
            }
        }

        internal virtual SplitContainer SplitRenrorix
        {
            get { return _SplitRenrorix; }
            set { _SplitRenrorix = value; }
        }

        internal virtual Button Button2
        {
            get { return _Button2; }
            set
            {
                // Same swap pattern for Button2_Click. Passing null here silences the handler
                // entirely until a non-null button is assigned again.
                if (_Button2 != null)
                    _Button2.Click -= Button2_Click;
                _Button2 = value;
                if (_Button2 != null)
                    _Button2.Click += Button2_Click;
            }
        }

        internal virtual TabPage TAbPageRasHandles
        {
            get { return _TAbPageRasHandles; }
            set { _TAbPageRasHandles = value; }
        }

        internal virtual ListBox lstboxhandles
        {
            get { return _lstboxhandles; }
            set { _lstboxhandles = value; }
        }

        internal virtual Label lblcharTx
        {
            get { return _lblcharTx; }
            set { _lblcharTx = value; }
        }

        internal virtual Label lblcharRx
        {
            get { return _lblcharRx; }
            set { _lblcharRx = value; }
        }

        internal virtual TabPage TabPageCongigFiles
        {
            get { return _TabPageCongigFiles; }
            set { _TabPageCongigFiles = value; }
        }

        internal virtual TableLayoutPanel TableLayoutPanel1
        {
            get { return _TableLayoutPanel1; }
            set { _TableLayoutPanel1 = value; }
        }

        internal virtual usrConfigFile UsrConfigFile1
        {
            get { return _UsrConfigFile1; }
            set
            {
                // UsrConfigFile1 raises five button-style events plus Load, and each one is routed
                // to its own handler. The removal block must list exactly the events the attach
                // block adds. An event attached below but never removed here stays wired to a
                // replaced instance.
                if (_UsrConfigFile1 != null)
                {
                    _UsrConfigFile1.BtnSaveConf -= UsrConfigFile1_BtnSaveConf;
                    _UsrConfigFile1.BtnShowHiddenConf -= UsrConfigFile1_BtnShowHiddenConf;
                    _UsrConfigFile1.BtnSaveFuncList -= UsrConfigFile1_BtnSaveFuncList;
                    _UsrConfigFile1.BtnSaveQuickStartFuncList -= UsrConfigFile1_BtnSaveQuickStartFuncList;
                    _UsrConfigFile1.BtnLoadFile -= UsrConfigFile1_BtnLoadFile;
                    // Load is detached together with the button events, so a replaced instance
                    // stops calling UsrConfigFile1_Load as well.
                    _UsrConfigFile1.Load -= UsrConfigFile1_Load;
                }
                // The six removals run against the old instance before this assignment, and the
                // six additions run against the new one after it.
                _UsrConfigFile1 = value;
                if (_UsrConfigFile1 != null)
                {
                    _UsrConfigFile1.BtnSaveConf += UsrConfigFile1_BtnSaveConf;
                    _UsrConfigFile1.BtnShowHiddenConf += UsrConfigFile1_BtnShowHiddenConf;
                    _UsrConfigFile1.BtnSaveFuncList += UsrConfigFile1_BtnSaveFuncList;
                    _UsrConfigFile1.BtnSaveQuickStartFuncList += UsrConfigFile1_BtnSaveQuickStartFuncList;
                    _UsrConfigFile1.BtnLoadFile += UsrConfigFile1_BtnLoadFile;
                    _UsrConfigFile1.Load += UsrConfigFile1_Load;
                }
            }
        }

        internal virtual Button Button3
        {
            get { return _Button3; }
            set
            {
                // Button3_Click follows the same detach, assign, attach order. A repeated
                // assignment of the same instance does not double the handler.
                if (_Button3 != null)
                    _Button3.Click -= Button3_Click;
                _Button3 = value;
                if (_Button3 != null)
                    _Button3.Click += Button3_Click;
            }
        }

        internal virtual usrDownload UsrDownload1
        {
            get { return _UsrDownload1; }
            // No handlers are attached here, so replacing UsrDownload1 routes none of its events
            // into this class through the property.
            set { _UsrDownload1 = value; }
        }

        internal virtual Label labelStop
        {
            get { return _labelStop; }
            set { _labelStop = value; }
        }

        internal virtual Button Button5
        {
            get { return _Button5; }
            set
            {
                // Button5 uses the same swap, which keeps exactly one Button5_Click subscription
                // per assigned button.
                if (_Button5 != null)
                    _Button5.Click -= Button5_Click;
                _Button5 = value;
                if (_Button5 != null)
                    _Button5.Click += Button5_Click;
            }
        }

        internal virtual Label lblnbytesRx
        {
            get { return _lblnbytesRx; }
            set { _lblnbytesRx = value; }
        }

        internal virtual Label lblNumCmd
        {
            get { return _lblNumCmd; }
            set { _lblNumCmd = value; }
        }

        internal virtual TableLayoutPanel TableLayoutPanel2
        {
            get { return _TableLayoutPanel2; }
            set { _TableLayoutPanel2 = value; }
        }

        internal virtual TextBox txtlinkStat
        {
            get { return _txtlinkStat; }
            set
            {
                // TextChanged is raised by typing and also by any code that assigns Text.
                // txtlinkStat_TextChanged therefore runs whenever the class itself writes to this
                // box.
                if (_txtlinkStat != null)
                    _txtlinkStat.TextChanged -= txtlinkStat_TextChanged;
                _txtlinkStat = value;
                if (_txtlinkStat != null)
                    _txtlinkStat.TextChanged += txtlinkStat_TextChanged;
            }
        }

        internal virtual Panel Panel1
        {
            get { return _Panel1; }
            set { _Panel1 = value; }
        }

        internal virtual Label labelRenrorixConsole
        {
            get { return _labelRenrorixConsole; }
            set { _labelRenrorixConsole = value; }
        }

        internal virtual Button btnOpenFolderFtp
        {
            get { return _btnOpenFolderFtp; }
            set
            {
                // This button's Click is bound to Button4_Click, while the Button4 property binds
                // Button4_Click_1. They are two distinct handlers, so renaming either control or
                // handler must keep each pairing as it is.
                if (_btnOpenFolderFtp != null)
                    _btnOpenFolderFtp.Click -= Button4_Click;
                _btnOpenFolderFtp = value;
                if (_btnOpenFolderFtp != null)
                    _btnOpenFolderFtp.Click += Button4_Click;
            }
        }

        internal virtual GroupBox GroupBox1
        {
            get { return _GroupBox1; }
            set { _GroupBox1 = value; }
        }

        internal virtual Label labelOpenFolder
        {
            get { return _labelOpenFolder; }
            set { _labelOpenFolder = value; }
        }

        internal virtual GroupBox GroupBox8
        {
            get { return _GroupBox8; }
            set { _GroupBox8 = value; }
        }

        internal virtual Button Button6
        {
            get { return _Button6; }
            set
            {
                // Button6_Click is moved between instances with the same three steps.
                if (_Button6 != null)
                    _Button6.Click -= Button6_Click;
                _Button6 = value;
                if (_Button6 != null)
                    _Button6.Click += Button6_Click;
            }
        }

        internal virtual Button Button4
        {
            get { return _Button4; }
            set
            {
                // Button4 has its own handler, Button4_Click_1, which is separate from the one
                // used by btnOpenFolderFtp.
                if (_Button4 != null)
                    _Button4.Click -= Button4_Click_1;
                _Button4 = value;
                if (_Button4 != null)
                    _Button4.Click += Button4_Click_1;
            }
        }

        internal virtual Label lblLtermOnClose
        {
            get { return _lblLtermOnClose; }
            set { _lblLtermOnClose = value; }
        }

        internal virtual Label lblNbyteAvalable
        {
            get { return _lblNbyteAvalable; }
            set { _lblNbyteAvalable = value; }
        }

        internal virtual CheckBox chkLogRasEnabled
        {
            get { return _chkLogRasEnabled; }
            set
            {
                // CheckedChanged is raised when Checked actually changes, whether by a click or by
                // code. Setting Checked to the value it already has raises nothing.
                if (_chkLogRasEnabled != null)
                    _chkLogRasEnabled.CheckedChanged -= chkLogRasEnabled_CheckedChanged;
                _chkLogRasEnabled = value;
                if (_chkLogRasEnabled != null)
                    _chkLogRasEnabled.CheckedChanged += chkLogRasEnabled_CheckedChanged;
            }
        }

        internal virtual Button Button8
        {
            get { return _Button8; }
            set
            {
                // Button8 is swapped like the other buttons. A null assignment leaves no
                // Button8_Click subscription.
                if (_Button8 != null)
                    _Button8.Click -= Button8_Click;
                _Button8 = value;
                if (_Button8 != null)
                    _Button8.Click += Button8_Click;
            }
        }

        internal virtual Button Button7
        {
            get { return _Button7; }
            set
            {
                // Button7_Click keeps a single subscription across repeated assignments of the
                // same button.
                if (_Button7 != null)
                    _Button7.Click -= Button7_Click;
                _Button7 = value;
                if (_Button7 != null)
                    _Button7.Click += Button7_Click;
            }
        }

        internal virtual Button Button9
        {
            get { return _Button9; }
            set
            {
                // Button9_Click follows the same detach, assign, attach order.
                if (_Button9 != null)
                    _Button9.Click -= Button9_Click;
                _Button9 = value;
                if (_Button9 != null)
                    _Button9.Click += Button9_Click;
            }
        }

        internal virtual GroupBox GroupBox9
        {
            get { return _GroupBox9; }
            set { _GroupBox9 = value; }
        }

        internal virtual NumericUpDown nudH
        {
            get { return _nudH; }
            set { _nudH = value; }
        }

        internal virtual Label Label9
        {
            get { return _Label9; }
            set { _Label9 = value; }
        }

        internal virtual Label Label8
        {
            get { return _Label8; }
            set { _Label8 = value; }
        }

        internal virtual NumericUpDown nudW
        {
            get { return _nudW; }
            set { _nudW = value; }
        }

        /// <summary>
        /// Public, unlike the surrounding internal properties, so code outside this assembly can
        /// read or replace this LibCtrl.ClassLedCircle. No events are wired in this setter.
        /// </summary>
        public virtual LibCtrl.ClassLedCircle lestDebusStato
        {
            get { return _lestDebusStato; }
            set { _lestDebusStato = value; }
        }

        internal virtual ListViewNF ListView1
        {
            get { return _ListView1; }
            // Stored as ListViewNF, so callers get that type's members directly without a cast.
            set { _ListView1 = value; }
        }

        internal virtual TabPage TabPage1
        {
            get { return _TabPage1; }
            set { _TabPage1 = value; }
        }

        internal virtual TableLayoutPanel TableLayoutPanel3
        {
            get { return _TableLayoutPanel3; }
            set { _TableLayoutPanel3 = value; }
        }

        internal virtual GroupBox GroupBox10
        {
            get { return _GroupBox10; }
            set { _GroupBox10 = value; }
        }

        internal virtual TextBox txtComMonitor
        {
            get { return _txtComMonitor; }
            // Plain store with no TextChanged wiring, unlike txtlinkStat.
            set { _txtComMonitor = value; }
        }

        internal virtual GroupBox GroupBox11
        {
            get { return _GroupBox11; }
            set { _GroupBox11 = value; }
        }

        internal virtual Button btnReloadCflst
        {
            get { return _btnReloadCflst; }
            set
            {
                // btnReloadCflst_Click is attached only to the current button. Replacing the
                // button first removes it from the old one.
                if (_btnReloadCflst != null)
                    _btnReloadCflst.Click -= btnReloadCflst_Click;
                _btnReloadCflst = value;
                if (_btnReloadCflst != null)
                    _btnReloadCflst.Click += btnReloadCflst_Click;
            }
        }

        internal virtual LibM5FlashUsr.M5Flash M5Flash1
        {
            get { return _M5Flash1; }
            set
            {
                // M5Flash1 has two events, RestartComm and Load, detached together. Keeping this
                // pair symmetric with the attach block prevents a discarded instance from still
                // calling M5Flash1_RestartComm.
                if (_M5Flash1 != null)
                {
                    _M5Flash1.RestartComm -= M5Flash1_RestartComm;
                    _M5Flash1.Load -= M5Flash1_Load;
                }
                _M5Flash1 = value;
                if (_M5Flash1 != null)
                {
                    // The attach runs after the field assignment, so M5Flash1 already returns the
                    // new instance when its events are subscribed.
                    _M5Flash1.RestartComm += M5Flash1_RestartComm;
                    _M5Flash1.Load += M5Flash1_Load;
                }
            }
        }

        internal virtual Button Button10
        {
            get { return _Button10; }
            set
            {
                // Button10_Click is swapped with the same pattern as the other buttons.
                if (_Button10 != null)
                    _Button10.Click -= Button10_Click;
                _Button10 = value;
                if (_Button10 != null)
                    _Button10.Click += Button10_Click;
            }
        }

        internal virtual TabPage TabPageDiagnostic
        {
            get { return _TabPageDiagnostic; }
            set { _TabPageDiagnostic = value; }
        }

        internal virtual Label lblDiagnosticMV311
        {
            get { return _lblDiagnosticMV311; }
            set { _lblDiagnosticMV311 = value; }
        }

        internal virtual Label Label1
        {
            get { return _Label1; }
            set { _Label1 = value; }
        }

        internal virtual ComboBox cbxDiagnosticMV311
        {
            get { return _cbxDiagnosticMV311; }
            set
            {
                // SelectedIndexChanged is raised by user selection and also when code changes
                // SelectedIndex. Clearing the selection to -1 from a selected item raises it too,
                // so the handler can run with no item selected.
                if (_cbxDiagnosticMV311 != null)
                    _cbxDiagnosticMV311.SelectedIndexChanged -= cbxDiagnosticMV311_SelectedIndexChanged;
                _cbxDiagnosticMV311 = value;
                if (_cbxDiagnosticMV311 != null)
                    _cbxDiagnosticMV311.SelectedIndexChanged += cbxDiagnosticMV311_SelectedIndexChanged;
            }
        }

        internal virtual Label lblDiagnosticMV110
        {
            get { return _lblDiagnosticMV110; }
            set { _lblDiagnosticMV110 = value; }
        }

        internal virtual Label Label11
        {
            get { return _Label11; }
            set { _Label11 = value; }
        }

        internal virtual ComboBox cbxDiagnosticMV110
        {
            get { return _cbxDiagnosticMV110; }
            set
            {
                // This combo box has its own handler, separate from the MV311 one. A selection
                // change here runs only cbxDiagnosticMV110_SelectedIndexChanged.
                if (_cbxDiagnosticMV110 != null)
                    _cbxDiagnosticMV110.SelectedIndexChanged -= cbxDiagnosticMV110_SelectedIndexChanged;
                _cbxDiagnosticMV110 = value;
                if (_cbxDiagnosticMV110 != null)
                    _cbxDiagnosticMV110.SelectedIndexChanged += cbxDiagnosticMV110_SelectedIndexChanged;
            }
        }
    }
}
