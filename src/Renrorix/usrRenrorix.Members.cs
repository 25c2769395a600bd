/*
 * The shared part of usrRenrorix: the constructor, Dispose, the state fields, the event delegates
 * and the control fields that the other parts of the class use. Each wrapped property's setter
 * first detaches its handlers from the control it holds and then attaches them to the new one.
 * Assigning a control, or null, therefore moves the handlers instead of leaving them on two
 * controls or on none. Dispose frees the components container and always reaches the base Dispose.
 * M5Dut and Flist are public fields that the host assigns; the other fields are private state read
 * and written by the other parts.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using LibM5;

namespace Renrorix
{
    /// <summary>
    /// The members the other parts of usrRenrorix use and none declares: the constructor, Dispose,
    /// the backing fields of the wrapped properties, the designer's other controls (those whose
    /// handlers exist are wired where they are set), the state and the event fields.
    /// </summary>
    public partial class usrRenrorix
    {
        /// <summary>
        /// Load and VisibleChanged belong to the control itself, not to a child control, so they
        /// are hooked here rather than through a wrapped property.
        /// </summary>
        public usrRenrorix()
        {
            Load += usrRenrorix_Load;
            VisibleChanged += usrRenrorix_VisibleChanged;
            InitializeComponent();
        }

        /// <summary>
        /// components is freed only on an explicit dispose (disposing true) and only when it
        /// exists. The finally block makes sure base.Dispose still runs if freeing it throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// May stay null; Dispose checks for that before using it.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Win32 HideCaret hides the caret of the window whose handle is passed; the bool result
        /// reports whether that succeeded.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool HideCaret(IntPtr hWnd);

        // State
        /// <summary>The device the console, the buttons and the tabs talk to; the host sets it.</summary>
        public ClassM5Dut M5Dut;
        /// <summary>The function list shown in TabControlFlist; the host sets it when it loads FLIST.</summary>
        public ClassFlist Flist;
        private ClassImpostazioniRenrorix impostazioniRenrorix;
        /// <summary>
        /// Created with the control, so the other parts never find it null.
        /// </summary>
        private classlastCmdSended lastCmdSended = new classlastCmdSended();
        /// <summary>
        /// An autocomplete string list, empty at start.
        /// </summary>
        private AutoCompleteStringCollection MySource = new AutoCompleteStringCollection();
        /// <summary>
        /// Both enums hold their zero value until another part assigns them.
        /// </summary>
        private enumShow _menuShow;
        private enumCtrActive ctrActive;
        /// <summary>
        /// False until another part sets it.
        /// </summary>
        private bool _hideCaret;
        private ClassUpDownLoad _upDownLoadFile;

        // Event fields
        private ButtonRestartRasEventHandler ButtonRestartRasEvent;
        /// <summary>
        /// Delegate fields behind the control's events; each is null until a handler is subscribed,
        /// so anything raising it must allow for null.
        /// </summary>
        private ButtonDisconnectRasEventHandler ButtonDisconnectRasEvent;
        private HwsetChangedEventHandler HwsetChangedEvent;
        private doRetstartEventHandler doRetstartEvent;
        private LoadAspectEventHandler LoadAspectEvent;
        private RefreshCflstEventHandler RefreshCflstEvent;

        // Backing fields of the wrapped properties (usrRenrorix.cs, usrRenrorix.Diagnostic.cs)
        private GroupBox _GroupBox12;
        /// <summary>
        /// These fields carry no handlers in this part; the wrapped properties that read and write
        /// them are declared in usrRenrorix.cs and usrRenrorix.Diagnostic.cs.
        /// </summary>
        private Label _lblDiagnosticMV145MV255;
        private Label _Label5;
        private ComboBox _cbxDiagnosticMV145MV255;
        private GroupBox _GroupBox13;
        private RadioButton _rbHex;
        private RadioButton _rbDec;
        private GroupBox _GroupBox7;
        private Label _Label4;
        private Label _Label3;
        private NumericUpDown _by;
        private NumericUpDown _bx;
        private Label _lblDeviceIp;
        private SplitContainer _SplitRenrorix;
        private Button _Button2;
        private TabPage _TAbPageRasHandles;
        private ListBox _lstboxhandles;
        private Label _lblcharTx;
        private Label _lblcharRx;
        private TabPage _TabPageCongigFiles;
        private TableLayoutPanel _TableLayoutPanel1;
        private usrConfigFile _UsrConfigFile1;
        private Button _Button3;
        private usrDownload _UsrDownload1;
        private Label _labelStop;
        private Button _Button5;
        private Label _lblnbytesRx;
        private Label _lblNumCmd;
        private TableLayoutPanel _TableLayoutPanel2;
        private TextBox _txtlinkStat;
        private Panel _Panel1;
        private Label _labelRenrorixConsole;
        private Button _btnOpenFolderFtp;
        private GroupBox _GroupBox1;
        private Label _labelOpenFolder;
        private GroupBox _GroupBox8;
        private Button _Button6;
        private Button _Button4;
        private Label _lblLtermOnClose;
        private Label _lblNbyteAvalable;
        private CheckBox _chkLogRasEnabled;
        private Button _Button8;
        private Button _Button7;
        private Button _Button9;
        private GroupBox _GroupBox9;
        private NumericUpDown _nudH;
        private Label _Label9;
        private Label _Label8;
        private NumericUpDown _nudW;
        private LibCtrl.ClassLedCircle _lestDebusStato;
        private ListViewNF _ListView1;
        private TabPage _TabPage1;
        private TableLayoutPanel _TableLayoutPanel3;
        private GroupBox _GroupBox10;
        private TextBox _txtComMonitor;
        private GroupBox _GroupBox11;
        private Button _btnReloadCflst;
        private LibM5FlashUsr.M5Flash _M5Flash1;
        private Button _Button10;
        private TabPage _TabPageDiagnostic;
        private Label _lblDiagnosticMV311;
        private Label _Label1;
        private ComboBox _cbxDiagnosticMV311;
        private Label _lblDiagnosticMV110;
        private Label _Label11;
        private ComboBox _cbxDiagnosticMV110;

        // Designer controls without a wrapped property and without a handler
        internal GroupBox GroupBox2;
        /// <summary>
        /// Plain fields with no setter, so assigning a different control here attaches no handler
        /// to it.
        /// </summary>
        internal GroupBox GroupBox3;
        internal GroupBox GroupBox4;
        internal GroupBox GroupBox6;
        internal GroupBox GroupBoxMenu;
        internal Label Label2;
        internal Label lblDownload;
        internal Label lblDtmsFlist;
        internal Label lblErrorRas;
        internal Label lblFtsta;
        internal Label lblProgBarDownUpload;
        internal Label lblRasStat;
        internal Label lblReading;
        internal Label lblUpload;
        internal ListBox listboxConnRas;
        internal Panel PanelDisplay;
        internal Panel PanelMenu;
        internal TabControl TabCtrlRenrorix;
        internal TabPage TabPageDatalogger;
        internal TabPage TabPageLog;
        internal TabPage TabPageRas;
        internal TableLayoutPanel TableLayoutPanelAll;
        internal TableLayoutPanel TableLayoutPanelConsolRenrorix;
        internal TextBox txtlog;
        internal ToolTip ToolTip1;
        internal LibCtrl.ClassLedCircle ledCmdAsync;
        internal LibCtrl.ClassLedCircle ledEventRas;
        internal LibCtrl.ClassLedCircle ledupDwnLoad;
        internal usrBarDownMulti UsrBarDownMulti1;
        internal usrbar Usrbar1;
        internal SPB.SmoothProgressBar pbarDownloadUpload;

        // Designer controls whose handlers are wired here
        private RichTextBox _RichTextBox1;
        /// <summary>
        /// Assigning the same box again detaches all nine handlers and attaches them once more, so
        /// each one stays attached exactly once and never twice. Assigning null detaches them all
        /// and attaches nothing. The RichTextBox1_ and RichTextBox_ handlers are distinct methods,
        /// both wired here.
        /// </summary>
        internal virtual RichTextBox RichTextBox1
        {
            get { return _RichTextBox1; }
            // Detaching comes first, while the field still points to the outgoing box; overwriting
            // it first would lose the only reference through which its handlers can be removed.
            set
            {
                if (_RichTextBox1 != null)
                {
                    _RichTextBox1.MouseClick -= RichTextBox1_MouseClick;
                    _RichTextBox1.MouseUp -= RichTextBox1_MouseUp;
                    _RichTextBox1.MouseEnter -= RichTextBox1_MouseEnter;
                    _RichTextBox1.SizeChanged -= RichTextBox1_SizeChanged;
                    _RichTextBox1.MouseDown -= RichTextBox_MouseDown;
                    _RichTextBox1.Enter -= RichTextBox_Enter;
                    _RichTextBox1.SelectionChanged -= RichTextBox_SelectionChanged;
                    _RichTextBox1.TextChanged -= RichTextBox_TextChanged;
                    _RichTextBox1.MouseMove -= RichTextBox_MouseMove;
                }
                _RichTextBox1 = value;
                if (_RichTextBox1 != null)
                {
                    _RichTextBox1.MouseClick += RichTextBox1_MouseClick;
                    _RichTextBox1.MouseUp += RichTextBox1_MouseUp;
                    _RichTextBox1.MouseEnter += RichTextBox1_MouseEnter;
                    _RichTextBox1.SizeChanged += RichTextBox1_SizeChanged;
                    _RichTextBox1.MouseDown += RichTextBox_MouseDown;
                    _RichTextBox1.Enter += RichTextBox_Enter;
                    _RichTextBox1.SelectionChanged += RichTextBox_SelectionChanged;
                    _RichTextBox1.TextChanged += RichTextBox_TextChanged;
                    _RichTextBox1.MouseMove += RichTextBox_MouseMove;
                }
            }
        }

        /// <summary>
        /// The three handlers follow the same detach-then-attach rule, so replacing the command box
        /// moves context-menu, click and text-change handling to the new one.
        /// </summary>
        private TextBox _txtCmdRenrorix;
        /// <summary>The command box; its handlers keep the old name txtRenrorix.</summary>
        internal virtual TextBox txtCmdRenrorix
        {
            get { return _txtCmdRenrorix; }
            set
            {
                if (_txtCmdRenrorix != null)
                {
                    _txtCmdRenrorix.ContextMenuStripChanged -= txtRenrorix_ContextMenuStripChanged;
                    _txtCmdRenrorix.MouseClick -= txtRenrorix_MouseClick;
                    _txtCmdRenrorix.TextChanged -= txtRenrorix_TextChanged;
                }
                _txtCmdRenrorix = value;
                if (_txtCmdRenrorix != null)
                {
                    _txtCmdRenrorix.ContextMenuStripChanged += txtRenrorix_ContextMenuStripChanged;
                    _txtCmdRenrorix.MouseClick += txtRenrorix_MouseClick;
                    _txtCmdRenrorix.TextChanged += txtRenrorix_TextChanged;
                }
            }
        }

        private Label _lblRenrorix;
        /// <summary>The prompt beside the command box; a click on it selects the console (Label4_MouseClick).</summary>
        internal virtual Label lblRenrorix
        {
            get { return _lblRenrorix; }
            set
            {
                if (_lblRenrorix != null)
                    _lblRenrorix.MouseClick -= Label4_MouseClick;
                _lblRenrorix = value;
                if (_lblRenrorix != null)
                    _lblRenrorix.MouseClick += Label4_MouseClick;
            }
        }

        private GroupBox _GroupBox5;
        /// <summary>
        /// A click on this group box reaches GroupBox5_MouseClick only while the box is assigned
        /// here.
        /// </summary>
        internal virtual GroupBox GroupBox5
        {
            get { return _GroupBox5; }
            set
            {
                if (_GroupBox5 != null)
                    _GroupBox5.MouseClick -= GroupBox5_MouseClick;
                _GroupBox5 = value;
                if (_GroupBox5 != null)
                    _GroupBox5.MouseClick += GroupBox5_MouseClick;
            }
        }

        private TabControl _TabControlFlist;
        /// <summary>
        /// Only MouseClick is handled; clicks on the tab headers arrive through
        /// TabControlFlist_MouseClick.
        /// </summary>
        internal virtual TabControl TabControlFlist
        {
            get { return _TabControlFlist; }
            set
            {
                if (_TabControlFlist != null)
                    _TabControlFlist.MouseClick -= TabControlFlist_MouseClick;
                _TabControlFlist = value;
                if (_TabControlFlist != null)
                    _TabControlFlist.MouseClick += TabControlFlist_MouseClick;
            }
        }

        private LibM5Display.usrM5Display _UsrM5Display1;
        /// <summary>
        /// DisplayMouseClick is an event of usrM5Display itself and is wired alongside the standard
        /// MouseClick and KeyDown, so both kinds of click are handled.
        /// </summary>
        internal virtual LibM5Display.usrM5Display UsrM5Display1
        {
            get { return _UsrM5Display1; }
            set
            {
                if (_UsrM5Display1 != null)
                {
                    _UsrM5Display1.DisplayMouseClick -= UsrM5Display1_DisplayMouseClick;
                    _UsrM5Display1.MouseClick -= UsrM5Display1_MouseClick;
                    _UsrM5Display1.KeyDown -= UsrM5Display1_KeyDown;
                }
                _UsrM5Display1 = value;
                if (_UsrM5Display1 != null)
                {
                    _UsrM5Display1.DisplayMouseClick += UsrM5Display1_DisplayMouseClick;
                    _UsrM5Display1.MouseClick += UsrM5Display1_MouseClick;
                    _UsrM5Display1.KeyDown += UsrM5Display1_KeyDown;
                }
            }
        }

        private usrCflst _UsrCflst1;
        /// <summary>
        /// HwsetSended is an event of usrCflst; it reaches UsrCflst1_HwsetSended only through this
        /// setter.
        /// </summary>
        internal virtual usrCflst UsrCflst1
        {
            get { return _UsrCflst1; }
            set
            {
                if (_UsrCflst1 != null)
                    _UsrCflst1.HwsetSended -= UsrCflst1_HwsetSended;
                _UsrCflst1 = value;
                if (_UsrCflst1 != null)
                    _UsrCflst1.HwsetSended += UsrCflst1_HwsetSended;
            }
        }

        private Panel _Panel4;
        /// <summary>
        /// The Paint handler runs on every repaint of the panel once attached.
        /// </summary>
        internal virtual Panel Panel4
        {
            get { return _Panel4; }
            set
            {
                if (_Panel4 != null)
                    _Panel4.Paint -= Panel4_Paint;
                _Panel4 = value;
                if (_Panel4 != null)
                    _Panel4.Paint += Panel4_Paint;
            }
        }

        private ContextMenuStrip _ContextMenuStrip1;
        /// <summary>
        /// Opening is raised before the menu shows, which lets ContextMenuStrip1_Opening adjust or
        /// cancel it.
        /// </summary>
        internal virtual ContextMenuStrip ContextMenuStrip1
        {
            get { return _ContextMenuStrip1; }
            set
            {
                if (_ContextMenuStrip1 != null)
                    _ContextMenuStrip1.Opening -= ContextMenuStrip1_Opening;
                _ContextMenuStrip1 = value;
                if (_ContextMenuStrip1 != null)
                    _ContextMenuStrip1.Opening += ContextMenuStrip1_Opening;
            }
        }

        private TextBox _txtLogRas;
        /// <summary>
        /// Every text change in the RAS log box raises txtLogRas_TextChanged, whether from code or
        /// typing.
        /// </summary>
        internal virtual TextBox txtLogRas
        {
            get { return _txtLogRas; }
            set
            {
                if (_txtLogRas != null)
                    _txtLogRas.TextChanged -= txtLogRas_TextChanged;
                _txtLogRas = value;
                if (_txtLogRas != null)
                    _txtLogRas.TextChanged += txtLogRas_TextChanged;
            }
        }

        private TextBox _txtPhoneBook;
        /// <summary>
        /// Same rule for the phone-book box: its handler follows whichever box is assigned.
        /// </summary>
        internal virtual TextBox txtPhoneBook
        {
            get { return _txtPhoneBook; }
            set
            {
                if (_txtPhoneBook != null)
                    _txtPhoneBook.TextChanged -= txtPhoneBook_TextChanged;
                _txtPhoneBook = value;
                if (_txtPhoneBook != null)
                    _txtPhoneBook.TextChanged += txtPhoneBook_TextChanged;
            }
        }

        private TabPage _TabPageDebug;
        /// <summary>
        /// Click on the tab page's own surface, not on its tab header, raises TabPageDebug_Click.
        /// </summary>
        internal virtual TabPage TabPageDebug
        {
            get { return _TabPageDebug; }
            set
            {
                if (_TabPageDebug != null)
                    _TabPageDebug.Click -= TabPageDebug_Click;
                _TabPageDebug = value;
                if (_TabPageDebug != null)
                    _TabPageDebug.Click += TabPageDebug_Click;
            }
        }

        /// <summary>The old SplitContainer1: the split between the upper panels and the tabs.</summary>
        private SplitContainer _SplitUpDown;
        /// <summary>
        /// SplitterMoved is raised after the splitter has been moved; the handler keeps the name
        /// SplitContainer1_SplitterMoved.
        /// </summary>
        internal virtual SplitContainer SplitUpDown
        {
            get { return _SplitUpDown; }
            set
            {
                if (_SplitUpDown != null)
                    _SplitUpDown.SplitterMoved -= SplitContainer1_SplitterMoved;
                _SplitUpDown = value;
                if (_SplitUpDown != null)
                    _SplitUpDown.SplitterMoved += SplitContainer1_SplitterMoved;
            }
        }

        /// <summary>The old SplitContainer2: the split between the console and the display.</summary>
        private SplitContainer _SpliRenrorixDisplay;
        /// <summary>
        /// The handler keeps the name SplitContainer2_SplitterMoved.
        /// </summary>
        internal virtual SplitContainer SpliRenrorixDisplay
        {
            get { return _SpliRenrorixDisplay; }
            set
            {
                if (_SpliRenrorixDisplay != null)
                    _SpliRenrorixDisplay.SplitterMoved -= SplitContainer2_SplitterMoved;
                _SpliRenrorixDisplay = value;
                if (_SpliRenrorixDisplay != null)
                    _SpliRenrorixDisplay.SplitterMoved += SplitContainer2_SplitterMoved;
            }
        }

        private Button _Button1;
        /// <summary>
        /// Each button property below wires a single Click handler with the same detach-then-attach
        /// rule.
        /// </summary>
        internal virtual Button Button1
        {
            get { return _Button1; }
            set
            {
                if (_Button1 != null)
                    _Button1.Click -= Button1_Click;
                _Button1 = value;
                if (_Button1 != null)
                    _Button1.Click += Button1_Click;
            }
        }

        private Button _btnClearText;
        internal virtual Button btnClearText
        {
            get { return _btnClearText; }
            set
            {
                if (_btnClearText != null)
                    _btnClearText.Click -= btnClearText_Click;
                _btnClearText = value;
                if (_btnClearText != null)
                    _btnClearText.Click += btnClearText_Click;
            }
        }

        private Button _btnSetClock;
        internal virtual Button btnSetClock
        {
            get { return _btnSetClock; }
            set
            {
                if (_btnSetClock != null)
                    _btnSetClock.Click -= btnSetClock_Click;
                _btnSetClock = value;
                if (_btnSetClock != null)
                    _btnSetClock.Click += btnSetClock_Click;
            }
        }

        private Button _btnStartDownload;
        internal virtual Button btnStartDownload
        {
            get { return _btnStartDownload; }
            set
            {
                if (_btnStartDownload != null)
                    _btnStartDownload.Click -= btnStartDownload_Click;
                _btnStartDownload = value;
                if (_btnStartDownload != null)
                    _btnStartDownload.Click += btnStartDownload_Click;
            }
        }

        private Button _btnStartUpload;
        internal virtual Button btnStartUpload
        {
            get { return _btnStartUpload; }
            set
            {
                if (_btnStartUpload != null)
                    _btnStartUpload.Click -= btnStartUpload_Click;
                _btnStartUpload = value;
                if (_btnStartUpload != null)
                    _btnStartUpload.Click += btnStartUpload_Click;
            }
        }

        private Button _btnStopDwn;
        internal virtual Button btnStopDwn
        {
            get { return _btnStopDwn; }
            set
            {
                if (_btnStopDwn != null)
                    _btnStopDwn.Click -= btnStopDwn_Click;
                _btnStopDwn = value;
                if (_btnStopDwn != null)
                    _btnStopDwn.Click += btnStopDwn_Click;
            }
        }

        private Button _btnClose;
        /// <summary>
        /// The Click handler is btnClose_Click_1, not a method named btnClose_Click.
        /// </summary>
        internal virtual Button btnClose
        {
            get { return _btnClose; }
            set
            {
                if (_btnClose != null)
                    _btnClose.Click -= btnClose_Click_1;
                _btnClose = value;
                if (_btnClose != null)
                    _btnClose.Click += btnClose_Click_1;
            }
        }

        private Button _btnRestartRas;
        /// <summary>
        /// btnRestartRas_Click is wired here; ButtonRestartRasEvent above is a separate delegate
        /// field.
        /// </summary>
        internal virtual Button btnRestartRas
        {
            get { return _btnRestartRas; }
            set
            {
                if (_btnRestartRas != null)
                    _btnRestartRas.Click -= btnRestartRas_Click;
                _btnRestartRas = value;
                if (_btnRestartRas != null)
                    _btnRestartRas.Click += btnRestartRas_Click;
            }
        }
    }
}
