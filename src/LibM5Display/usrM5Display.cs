/*
 * Holds the state of a Windows Forms user control and its Dispose override. That state covers the
 * child controls laid out by the designer, settings exposed as public fields, two-dimensional byte
 * buffers, colour arrays, stopwatches and lists. Most fields are private, so only the other parts
 * of this partial class read and change them. Any code holding the control can read and set the
 * public fields. The static error buffer is shared by every instance, while the instance fields
 * belong to each control separately.
 */
using Microsoft.VisualBasic.CompilerServices;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace LibM5Display
{
    [DesignerGenerated()]
    public partial class usrM5Display : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Container for designer-created components. It can stay null, which is why Dispose checks
        /// it before calling Dispose on it.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Child controls are kept in private fields. Once they are added to the Controls
        /// collection, base.Dispose disposes them together with this control.
        /// </summary>
        private PictureBox _PictureBoxDisplay1;
        private Label _lblTastoRicevuto;
        private Label _lblTastoInviato;
        private Label _lblTimeoutRxUdpFrames_ms;
        private Label _lblConverterTimeoutRequest;
        private Label _lblTimeTraCmdsTx;
        private Label _lblFVIDcorrotto;
        private Label _lblDisplayProcessingTime;
        private CheckBox _chkEsegui;
        private GroupBox _GroupBox1;
        private SplitContainer _SplitContainer1;
        private Label _lblWaitFrame;
        private Label _lblMaxTimePrintFvid;
        private Label _lblSFDexpansionTime;
        private Label _lblCmdProcessingTime;
        private Label _lblTimeoutUdp;
        private Label _lblNbytesUdpAvailable;
        private Label _lblBuffTx;
        private TabControl _TabControl1;
        private TabPage _TabPage1;
        private TabPage _TabPage2;
        private Label _lblnumFVIDrx;
        private Label _Label1;
        private Label _lblNbytesUdp;
        private Label _lblBuffRx;
        private CheckBox _chkPrintBuffFVIDRx;
        private NumericUpDown _nudNumPackLogBuff;
        private Label _Label2;
        private Label _Label4;
        private NumericUpDown _nudTimeTraTx;
        private GroupBox _GroupBox2;
        private GroupBox _GroupBox3;
        private Label _Label5;
        private TabPage _TabPage3;
        private CheckBox _chkSendRefreshRequestwhenkeyPressed;
        private CheckBox _chkForceTxMaxSpeed;
        private GroupBox _GroupBox4;
        private RadioButton _ISdtCicloTxConv;
        private RadioButton _rbISdtCicloTxCustom;
        private Label _lblPcTimeoutRequest;
        private GroupBox _GroupBox5;
        private Label _lblTimeCompleteRx;
        private Button _Button1;
        private Label _lblUdpSocket;
        private GroupBox _GroupBox6;
        private Label _lblUdpthStatus;
        private TabPage _TabPage4;
        private GroupBox _GroupBox7;
        private Label _lblUdp;
        private NumericUpDown _nudTimeoutRx18FramesUdp;
        private Label _Label6;
        private CheckBox _chkDecompressErr;
        private CheckBox _chkUdpErrorPack;
        private CheckBox _CheckBox1;
        private GroupBox _GroupBox9;
        private GroupBox _GroupBox8;
        private Button _Button2;
        private GroupBox _GroupBox10;
        private Button _Button3;
        private Label _Label3;
        private NumericUpDown _nudTimerPrecisonTx;
        private GroupBox _GroupBox11;
        private CheckBox _CheckBox2;
        private GroupBox _GroupBox12;
        private NumericUpDown _nudTimeoutUdpSec;
        private Button _Button4;
        private CheckBox _chkEnableTimeoutUdp;
        private Label _Label7;
        private TabPage _TabPage5;
        private Label _lblLastErr;
        private Label _lblNumErr;
        private GroupBox _GroupBox13;
        private TextBox _tctPathRas;
        private CheckBox _chkRasLogToFile;
        private Label _Label8;
        private Button _Button5;
        private CheckBox _chkReconnectPPPseTimeoutUdp;

        private ClassGestioneTasti GestioneTasti;
        private LibConnectionType.ClassConnection _connType;
        public const int cfIntWaitContextSwitch = 16;
        /// <summary>
        /// Public settings that callers write directly, with no checks at this point. Any value,
        /// including zero or a negative timeout, is stored exactly as given.
        /// </summary>
        public double TimeoutUdpDisplaySec;
        public bool EnableTimeoutUdp;
        public bool ReconnectPPPseTimeoutUdp;
        public bool EnableTxUpd;
        /// <summary>
        /// Two alternative socket timeout constants. The second is thirty times smaller than the
        /// default (3000 / 100 = 30).
        /// </summary>
        private const int _UDPsockeTimeoutDEFAULT = 3000;
        private const int _UDPsockeTimeoutUSB = 100;
        private int _timerPrecisionTxms;
        private int TimeoutRxUdpFrames_ms;
        private int _UdpRequestTimeoutFromConv;
        private int _DtCicloTx_ms;
        private bool _ISdtCicloTxCustom;
        private bool _ForceTxMaxSpeed;
        public bool SendRefreshRequestwhenkeyPressed;
        public bool SendRefreshRequestAlways;
        private string _M5AddressIP;
        private bool _printBuffFVIDRx;
        private int _buffFVIDrx;
        private classUdpClient Udp;
        /// <summary>
        /// Fixed at 8192, which is 8 × 1024.
        /// </summary>
        private const int cfIntUdpMaxReceiveBufferSize = 8192;
        private const int UDP_PORT = 10023;
        private bool _eseguiSendDiplay;
        /// <summary>
        /// These buffers are declared without dimensions, so they stay null until other code in the
        /// class allocates them.
        /// </summary>
        private byte[,] afByteDisplayBuffer;
        private byte[,] afByteSFD;
        private byte[,] afByteFvid;
        public Color[] afObjColorForeground;
        public Color[] afObjColorBackground;
        private int vfIntFVIDcorrottiCounter;
        private bool vfBolOnOffDiaplay;
        private bool _exitSendTh;
        private bool _IsSendThRunning;
        private int _nFrameRead;
        private bool _showStatistic;
        private enumZoomDislpaly _ZoomDislpaly;
        private bool _IsClosing;
        private bool firstTimeRx;
        private bool firstTimeTx;
        private object _lockObjFRID_R;
        private bool _forceKeedFVID;
        private bool _enableDrawDisplay;
        private Stopwatch _swReceive;
        public const int FIONREAD = 1074030207;
        public ClassLogBuffer logbuffer;
        private Stopwatch _swUdp;
        private List<classdatabuffrx> listFVIDRxBuff;
        private List<byte> UdpReceiveBufferList;
        private bool _printingDisplay;
        /// <summary>
        /// Allocated when each control is constructed: 8 bytes, 8 ints, and a 16 × 256 table
        /// holding 4096 ints. They therefore exist, filled with zeros, before any method of the
        /// class writes to them.
        /// </summary>
        private byte[] _exp2 = new byte[8];
        private int[] _idx768 = new int[8];
        private int[,] _indexa = new int[16, 256];
        private double _timeMaxDrawMs;
        private int _timeMaxDrawIndex;
        private bool _showMsgOnUdpErrorPack;
        private bool _showMsgOnUdpDecompressionError;
        private bool _showMsgOnUdpTimeout;

        /// <summary>
        /// Created once when the type is initialized and shared by all instances. An error recorded
        /// by one control can be seen through every other.
        /// </summary>
        public static ClassErrbuff Errbuff = new ClassErrbuff();

        //UserControl overrides dispose to clean up the component list.
        [DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            // The try/finally ensures that base.Dispose still runs if disposing the components
            // throws. Without it, the control's own resources would not be released on that path.
            try
            {
                // When disposing is false, only the base cleanup runs and the managed components
                // are left untouched. This is the case when the call comes from finalization
                // rather than from an explicit Dispose.
                if (disposing && components != null)
                {
                    components.Dispose();
                }
            }
            finally
            {
                // Always reached, whether or not the components were disposed, so the base
                // UserControl cleanup is never skipped.
                base.Dispose(disposing);
            }
        }
    }
}
