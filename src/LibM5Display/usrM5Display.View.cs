/*
 * Builds the display control's layout and connects its controls to their event handlers. Each
 * event-wiring property detaches its handlers from the old control and attaches them to the new
 * one, inside a setter locked on the instance, so assigning a control in InitializeComponent is
 * what hooks it up. The layout is a SplitContainer: the picture box fills the first panel, and the
 * second holds a scrolling column of check boxes, buttons, number boxes and statistics labels.
 */
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace LibM5Display
{
    /// <summary>
    /// The view: the controls the code uses, their properties (the WithEvents ones wire the
    /// handlers their names tell) and InitializeComponent.
    /// </summary>
    public partial class usrM5Display
    {
        /// <summary>
        /// The picture box carries two handlers, MouseClick and Click, and both move with the
        /// control when it is replaced.
        /// </summary>
        internal virtual PictureBox PictureBoxDisplay1
        {
            get { return _PictureBoxDisplay1; }
            // Synchronized on an instance member locks the whole usrM5Display for the setter, so
            // two assignments cannot interleave their detach and attach steps.
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // Detaching first means a replaced control keeps no handler, and assigning the
                // same control again does not hook it twice.
                if (_PictureBoxDisplay1 != null)
                {
                    _PictureBoxDisplay1.MouseClick -= PictureBoxDisplay_MouseClick;
                    _PictureBoxDisplay1.Click -= PictureBoxDisplay1_Click;
                }
                _PictureBoxDisplay1 = value;
                // Attaching only to a non-null value lets the property be set to null, which just
                // unhooks the old control.
                if (_PictureBoxDisplay1 != null)
                {
                    _PictureBoxDisplay1.MouseClick += PictureBoxDisplay_MouseClick;
                    _PictureBoxDisplay1.Click += PictureBoxDisplay1_Click;
                }
            }
        }

        internal virtual CheckBox chkEsegui
        {
            get { return _chkEsegui; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (_chkEsegui != null)
                {
                    _chkEsegui.CheckedChanged -= chkEsegui_CheckedChanged;
                }
                _chkEsegui = value;
                if (_chkEsegui != null)
                {
                    _chkEsegui.CheckedChanged += chkEsegui_CheckedChanged;
                }
            }
        }

        /// <summary>
        /// In the layout, this box sits just above nudNumPackLogBuff, which gives the number of
        /// packets named in its caption.
        /// </summary>
        internal virtual CheckBox chkPrintBuffFVIDRx
        {
            get { return _chkPrintBuffFVIDRx; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (_chkPrintBuffFVIDRx != null)
                {
                    _chkPrintBuffFVIDRx.CheckedChanged -= chkPrintBuffFVIDRx_CheckedChanged;
                }
                _chkPrintBuffFVIDRx = value;
                if (_chkPrintBuffFVIDRx != null)
                {
                    _chkPrintBuffFVIDRx.CheckedChanged += chkPrintBuffFVIDRx_CheckedChanged;
                }
            }
        }

        /// <summary>
        /// Value is set to 10 in InitializeComponent after this wiring, so
        /// nudNumPackLogBuff_ValueChanged first runs there.
        /// </summary>
        internal virtual NumericUpDown nudNumPackLogBuff
        {
            get { return _nudNumPackLogBuff; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (_nudNumPackLogBuff != null)
                {
                    _nudNumPackLogBuff.ValueChanged -= nudNumPackLogBuff_ValueChanged;
                }
                _nudNumPackLogBuff = value;
                if (_nudNumPackLogBuff != null)
                {
                    _nudNumPackLogBuff.ValueChanged += nudNumPackLogBuff_ValueChanged;
                }
            }
        }

        /// <summary>
        /// Its handler is TimeTraTx_ValueChanged. Value 200 is set after this wiring, so that
        /// handler runs once during InitializeComponent.
        /// </summary>
        internal virtual NumericUpDown nudTimeTraTx
        {
            get { return _nudTimeTraTx; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (_nudTimeTraTx != null)
                {
                    _nudTimeTraTx.ValueChanged -= TimeTraTx_ValueChanged;
                }
                _nudTimeTraTx = value;
                if (_nudTimeTraTx != null)
                {
                    _nudTimeTraTx.ValueChanged += TimeTraTx_ValueChanged;
                }
            }
        }

        /// <summary>
        /// This box has a handler, while CheckBox2 below it, captioned Send refresh request always,
        /// is wired through no property here.
        /// </summary>
        internal virtual CheckBox chkSendRefreshRequestwhenkeyPressed
        {
            get { return _chkSendRefreshRequestwhenkeyPressed; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (_chkSendRefreshRequestwhenkeyPressed != null)
                {
                    _chkSendRefreshRequestwhenkeyPressed.CheckedChanged -= chkSendRefreshRequestwhenkeyPressed_CheckedChanged;
                }
                _chkSendRefreshRequestwhenkeyPressed = value;
                if (_chkSendRefreshRequestwhenkeyPressed != null)
                {
                    _chkSendRefreshRequestwhenkeyPressed.CheckedChanged += chkSendRefreshRequestwhenkeyPressed_CheckedChanged;
                }
            }
        }

        internal virtual CheckBox chkForceTxMaxSpeed
        {
            get { return _chkForceTxMaxSpeed; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (_chkForceTxMaxSpeed != null)
                {
                    _chkForceTxMaxSpeed.CheckedChanged -= chkForceTxMaxSpeed_CheckedChanged;
                }
                _chkForceTxMaxSpeed = value;
                if (_chkForceTxMaxSpeed != null)
                {
                    _chkForceTxMaxSpeed.CheckedChanged += chkForceTxMaxSpeed_CheckedChanged;
                }
            }
        }

        /// <summary>
        /// Checked is set to true after this wiring, so rbISdtCicloTxCustom_CheckedChanged runs
        /// during InitializeComponent.
        /// </summary>
        internal virtual RadioButton rbISdtCicloTxCustom
        {
            get { return _rbISdtCicloTxCustom; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (_rbISdtCicloTxCustom != null)
                {
                    _rbISdtCicloTxCustom.CheckedChanged -= rbISdtCicloTxCustom_CheckedChanged;
                }
                _rbISdtCicloTxCustom = value;
                if (_rbISdtCicloTxCustom != null)
                {
                    _rbISdtCicloTxCustom.CheckedChanged += rbISdtCicloTxCustom_CheckedChanged;
                }
            }
        }

        /// <summary>
        /// It shares the panel with rbISdtCicloTxCustom, so checking one radio button unchecks the
        /// other, and each raises its own CheckedChanged.
        /// </summary>
        internal virtual RadioButton ISdtCicloTxConv
        {
            get { return _ISdtCicloTxConv; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (_ISdtCicloTxConv != null)
                {
                    _ISdtCicloTxConv.CheckedChanged -= ISdtCicloTxConv_CheckedChanged;
                }
                _ISdtCicloTxConv = value;
                if (_ISdtCicloTxConv != null)
                {
                    _ISdtCicloTxConv.CheckedChanged += ISdtCicloTxConv_CheckedChanged;
                }
            }
        }

        internal virtual Button Button1
        {
            get { return _Button1; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (_Button1 != null)
                {
                    // Button1, captioned Reset, is wired to Button1_Click_1.
                    _Button1.Click -= Button1_Click_1;
                }
                _Button1 = value;
                if (_Button1 != null)
                {
                    _Button1.Click += Button1_Click_1;
                }
            }
        }

        internal virtual CheckBox chkUdpErrorPack
        {
            get { return _chkUdpErrorPack; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (_chkUdpErrorPack != null)
                {
                    // chkUdpErrorPack is wired to chkMsgerr_CheckedChanged, a handler whose name
                    // does not follow the control's.
                    _chkUdpErrorPack.CheckedChanged -= chkMsgerr_CheckedChanged;
                }
                _chkUdpErrorPack = value;
                if (_chkUdpErrorPack != null)
                {
                    _chkUdpErrorPack.CheckedChanged += chkMsgerr_CheckedChanged;
                }
            }
        }

        internal virtual CheckBox chkDecompressErr
        {
            get { return _chkDecompressErr; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (_chkDecompressErr != null)
                {
                    // chkDecompressErr uses CheckBox1_CheckedChanged, while the control named
                    // CheckBox1, the Message on timeout box, uses CheckBox1_CheckedChanged_1. A
                    // rename must keep these two apart.
                    _chkDecompressErr.CheckedChanged -= CheckBox1_CheckedChanged;
                }
                _chkDecompressErr = value;
                if (_chkDecompressErr != null)
                {
                    _chkDecompressErr.CheckedChanged += CheckBox1_CheckedChanged;
                }
            }
        }

        internal virtual CheckBox CheckBox1
        {
            get { return _CheckBox1; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (_CheckBox1 != null)
                {
                    _CheckBox1.CheckedChanged -= CheckBox1_CheckedChanged_1;
                }
                _CheckBox1 = value;
                if (_CheckBox1 != null)
                {
                    _CheckBox1.CheckedChanged += CheckBox1_CheckedChanged_1;
                }
            }
        }

        internal virtual Button Button2
        {
            get { return _Button2; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (_Button2 != null)
                {
                    // Button2, captioned for the receive timeout of 18 frames, is wired to
                    // Button2_Click_1.
                    _Button2.Click -= Button2_Click_1;
                }
                _Button2 = value;
                if (_Button2 != null)
                {
                    _Button2.Click += Button2_Click_1;
                }
            }
        }

        internal virtual Button Button3
        {
            get { return _Button3; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (_Button3 != null)
                {
                    // Button3, captioned for the tx timer precision, is wired to Button3_Click.
                    _Button3.Click -= Button3_Click;
                }
                _Button3 = value;
                if (_Button3 != null)
                {
                    _Button3.Click += Button3_Click;
                }
            }
        }

        /// <summary>
        /// Plain properties: assigning these hooks no handlers.
        /// </summary>
        internal virtual SplitContainer SplitContainer1 { get { return _SplitContainer1; } set { _SplitContainer1 = value; } }
        /// <summary>
        /// Placed next to Button2 in the layout, with no handler of its own.
        /// </summary>
        internal virtual NumericUpDown nudTimeoutRx18FramesUdp { get { return _nudTimeoutRx18FramesUdp; } set { _nudTimeoutRx18FramesUdp = value; } }
        internal virtual Label lblUdpthStatus { get { return _lblUdpthStatus; } set { _lblUdpthStatus = value; } }
        internal virtual Label lblUdpSocket { get { return _lblUdpSocket; } set { _lblUdpSocket = value; } }
        internal virtual Label lblNbytesUdpAvailable { get { return _lblNbytesUdpAvailable; } set { _lblNbytesUdpAvailable = value; } }
        internal virtual Label lblNbytesUdp { get { return _lblNbytesUdp; } set { _lblNbytesUdp = value; } }
        internal virtual Label lblnumFVIDrx { get { return _lblnumFVIDrx; } set { _lblnumFVIDrx = value; } }
        internal virtual Label lblTimeCompleteRx { get { return _lblTimeCompleteRx; } set { _lblTimeCompleteRx = value; } }
        internal virtual Label lblTimeTraCmdsTx { get { return _lblTimeTraCmdsTx; } set { _lblTimeTraCmdsTx = value; } }
        internal virtual Label lblCmdProcessingTime { get { return _lblCmdProcessingTime; } set { _lblCmdProcessingTime = value; } }
        internal virtual Label lblPcTimeoutRequest { get { return _lblPcTimeoutRequest; } set { _lblPcTimeoutRequest = value; } }
        internal virtual Label lblConverterTimeoutRequest { get { return _lblConverterTimeoutRequest; } set { _lblConverterTimeoutRequest = value; } }
        internal virtual Label lblTimeoutRxUdpFrames_ms { get { return _lblTimeoutRxUdpFrames_ms; } set { _lblTimeoutRxUdpFrames_ms = value; } }
        internal virtual Label lblTimeoutUdp { get { return _lblTimeoutUdp; } set { _lblTimeoutUdp = value; } }
        internal virtual Label lblTastoInviato { get { return _lblTastoInviato; } set { _lblTastoInviato = value; } }
        internal virtual Label lblTastoRicevuto { get { return _lblTastoRicevuto; } set { _lblTastoRicevuto = value; } }
        internal virtual Label lblFVIDcorrotto { get { return _lblFVIDcorrotto; } set { _lblFVIDcorrotto = value; } }
        internal virtual Label lblSFDexpansionTime { get { return _lblSFDexpansionTime; } set { _lblSFDexpansionTime = value; } }
        internal virtual Label lblMaxTimePrintFvid { get { return _lblMaxTimePrintFvid; } set { _lblMaxTimePrintFvid = value; } }
        internal virtual Label lblDisplayProcessingTime { get { return _lblDisplayProcessingTime; } set { _lblDisplayProcessingTime = value; } }
        internal virtual Label lblWaitFrame { get { return _lblWaitFrame; } set { _lblWaitFrame = value; } }
        internal virtual Label lblBuffTx { get { return _lblBuffTx; } set { _lblBuffTx = value; } }
        internal virtual Label lblBuffRx { get { return _lblBuffRx; } set { _lblBuffRx = value; } }

        /// <summary>
        /// Controls are created through their properties first, which wires the handlers before any
        /// control property is set. Each number box gets Minimum and Maximum before Value, because
        /// a Value outside the range throws: setting 3000 while Maximum was still the default 100
        /// would fail. Panel2's controls are docked Top and added from the last array entry to the
        /// first, so the array reads top to bottom on screen. Number boxes and the text box keep a
        /// fixed height; the rest size to their content.
        /// </summary>
        private void InitializeComponent()
        {
            SplitContainer1 = new SplitContainer();
            PictureBoxDisplay1 = new PictureBox();
            lblUdpthStatus = new Label();
            lblUdpSocket = new Label();
            lblNbytesUdpAvailable = new Label();
            lblNbytesUdp = new Label();
            lblnumFVIDrx = new Label();
            lblTimeCompleteRx = new Label();
            lblTimeTraCmdsTx = new Label();
            lblCmdProcessingTime = new Label();
            lblPcTimeoutRequest = new Label();
            lblConverterTimeoutRequest = new Label();
            lblTimeoutRxUdpFrames_ms = new Label();
            lblTimeoutUdp = new Label();
            lblTastoInviato = new Label();
            lblTastoRicevuto = new Label();
            lblFVIDcorrotto = new Label();
            lblSFDexpansionTime = new Label();
            lblMaxTimePrintFvid = new Label();
            lblDisplayProcessingTime = new Label();
            lblWaitFrame = new Label();
            lblBuffTx = new Label();
            lblBuffRx = new Label();
            lblNumErr = new Label();
            lblLastErr = new Label();
            chkEsegui = new CheckBox();
            chkForceTxMaxSpeed = new CheckBox();
            chkSendRefreshRequestwhenkeyPressed = new CheckBox();
            CheckBox2 = new CheckBox();
            chkPrintBuffFVIDRx = new CheckBox();
            chkUdpErrorPack = new CheckBox();
            chkDecompressErr = new CheckBox();
            CheckBox1 = new CheckBox();
            chkEnableTimeoutUdp = new CheckBox();
            chkReconnectPPPseTimeoutUdp = new CheckBox();
            chkRasLogToFile = new CheckBox();
            rbISdtCicloTxCustom = new RadioButton();
            ISdtCicloTxConv = new RadioButton();
            Button1 = new Button();
            Button2 = new Button();
            Button3 = new Button();
            Button4 = new Button();
            Button5 = new Button();
            nudTimeTraTx = new NumericUpDown();
            nudTimeoutRx18FramesUdp = new NumericUpDown();
            nudTimerPrecisonTx = new NumericUpDown();
            nudNumPackLogBuff = new NumericUpDown();
            nudTimeoutUdpSec = new NumericUpDown();
            tctPathRas = new TextBox();
            SplitContainer1.Panel1.SuspendLayout();
            SplitContainer1.Panel2.SuspendLayout();
            SplitContainer1.SuspendLayout();
            SuspendLayout();
            //
            // PictureBoxDisplay1
            //
            PictureBoxDisplay1.Name = "PictureBoxDisplay1";
            PictureBoxDisplay1.Dock = DockStyle.Fill;
            PictureBoxDisplay1.SizeMode = PictureBoxSizeMode.StretchImage;
            PictureBoxDisplay1.TabStop = false;
            //
            // labels
            //
            lblUdpthStatus.Name = "lblUdpthStatus";
            lblUdpSocket.Name = "lblUdpSocket";
            lblNbytesUdpAvailable.Name = "lblNbytesUdpAvailable";
            lblNbytesUdp.Name = "lblNbytesUdp";
            lblnumFVIDrx.Name = "lblnumFVIDrx";
            lblTimeCompleteRx.Name = "lblTimeCompleteRx";
            lblTimeTraCmdsTx.Name = "lblTimeTraCmdsTx";
            lblCmdProcessingTime.Name = "lblCmdProcessingTime";
            lblPcTimeoutRequest.Name = "lblPcTimeoutRequest";
            lblConverterTimeoutRequest.Name = "lblConverterTimeoutRequest";
            lblTimeoutRxUdpFrames_ms.Name = "lblTimeoutRxUdpFrames_ms";
            lblTimeoutUdp.Name = "lblTimeoutUdp";
            lblTastoInviato.Name = "lblTastoInviato";
            lblTastoRicevuto.Name = "lblTastoRicevuto";
            lblFVIDcorrotto.Name = "lblFVIDcorrotto";
            lblSFDexpansionTime.Name = "lblSFDexpansionTime";
            lblMaxTimePrintFvid.Name = "lblMaxTimePrintFvid";
            lblDisplayProcessingTime.Name = "lblDisplayProcessingTime";
            lblWaitFrame.Name = "lblWaitFrame";
            lblBuffTx.Name = "lblBuffTx";
            lblBuffRx.Name = "lblBuffRx";
            lblNumErr.Name = "lblNumErr";
            lblLastErr.Name = "lblLastErr";
            //
            // check boxes, radio buttons, buttons
            //
            chkEsegui.Name = "chkEsegui";
            chkEsegui.Text = "Esegui";
            chkForceTxMaxSpeed.Name = "chkForceTxMaxSpeed";
            chkForceTxMaxSpeed.Text = "Force tx max speed";
            chkSendRefreshRequestwhenkeyPressed.Name = "chkSendRefreshRequestwhenkeyPressed";
            chkSendRefreshRequestwhenkeyPressed.Text = "Send refresh request when key pressed";
            CheckBox2.Name = "CheckBox2";
            CheckBox2.Text = "Send refresh request always";
            chkPrintBuffFVIDRx.Name = "chkPrintBuffFVIDRx";
            chkPrintBuffFVIDRx.Text = "Print buffer FVID rx (n° packets):";
            chkUdpErrorPack.Name = "chkUdpErrorPack";
            chkUdpErrorPack.Text = "Message on UDP error pack";
            chkDecompressErr.Name = "chkDecompressErr";
            chkDecompressErr.Text = "Message on decompression error";
            CheckBox1.Name = "CheckBox1";
            CheckBox1.Text = "Message on timeout";
            chkEnableTimeoutUdp.Name = "chkEnableTimeoutUdp";
            chkEnableTimeoutUdp.Text = "Enable timeout UDP";
            chkReconnectPPPseTimeoutUdp.Name = "chkReconnectPPPseTimeoutUdp";
            chkReconnectPPPseTimeoutUdp.Text = "Reconnect PPP on timeout UDP";
            chkRasLogToFile.Name = "chkRasLogToFile";
            chkRasLogToFile.Text = "RAS log to file";
            rbISdtCicloTxCustom.Name = "rbISdtCicloTxCustom";
            rbISdtCicloTxCustom.Text = "Tx cycle custom (ms):";
            ISdtCicloTxConv.Name = "ISdtCicloTxConv";
            ISdtCicloTxConv.Text = "Tx cycle from converter";
            Button1.Name = "Button1";
            Button1.Text = "Reset";
            Button2.Name = "Button2";
            Button2.Text = "Set timeout rx 18 frames (ms)";
            Button3.Name = "Button3";
            Button3.Text = "Set timer precision tx (ms)";
            Button4.Name = "Button4";
            Button4.Text = "Save timeout UDP (sec)";
            Button5.Name = "Button5";
            Button5.Text = "Save RAS log path";
            rbISdtCicloTxCustom.Checked = true;
            //
            // numeric boxes
            //
            nudTimeTraTx.Name = "nudTimeTraTx";
            nudTimeTraTx.Minimum = 0;
            nudTimeTraTx.Maximum = 10000;
            nudTimeTraTx.Value = 200;
            nudTimeoutRx18FramesUdp.Name = "nudTimeoutRx18FramesUdp";
            nudTimeoutRx18FramesUdp.Minimum = 100;
            nudTimeoutRx18FramesUdp.Maximum = 60000;
            nudTimeoutRx18FramesUdp.Value = 3000;
            nudTimerPrecisonTx.Name = "nudTimerPrecisonTx";
            nudTimerPrecisonTx.Minimum = 1;
            nudTimerPrecisonTx.Maximum = 1000;
            nudTimerPrecisonTx.Value = 10;
            nudNumPackLogBuff.Name = "nudNumPackLogBuff";
            nudNumPackLogBuff.Minimum = 1;
            nudNumPackLogBuff.Maximum = 1000;
            nudNumPackLogBuff.Value = 10;
            nudTimeoutUdpSec.Name = "nudTimeoutUdpSec";
            nudTimeoutUdpSec.Minimum = 1;
            nudTimeoutUdpSec.Maximum = 3600;
            nudTimeoutUdpSec.Value = 10;
            nudTimeoutUdpSec.DecimalPlaces = 1;
            tctPathRas.Name = "tctPathRas";
            //
            // SplitContainer1: the display, then the statistics and settings
            //
            SplitContainer1.Name = "SplitContainer1";
            SplitContainer1.Dock = DockStyle.Fill;
            SplitContainer1.Panel1.Controls.Add(PictureBoxDisplay1);
            SplitContainer1.Panel2.AutoScroll = true;
            Control[] pannello2 = new Control[]
            {
                chkEsegui, Button1, rbISdtCicloTxCustom, nudTimeTraTx,
                ISdtCicloTxConv, chkForceTxMaxSpeed, chkSendRefreshRequestwhenkeyPressed, CheckBox2,
                nudTimeoutRx18FramesUdp, Button2, nudTimerPrecisonTx, Button3,
                chkPrintBuffFVIDRx, nudNumPackLogBuff, chkUdpErrorPack, chkDecompressErr,
                CheckBox1, chkEnableTimeoutUdp, nudTimeoutUdpSec, Button4,
                chkReconnectPPPseTimeoutUdp, chkRasLogToFile, tctPathRas, Button5,
                lblUdpthStatus, lblUdpSocket, lblNbytesUdpAvailable, lblNbytesUdp,
                lblnumFVIDrx, lblTimeCompleteRx, lblTimeTraCmdsTx, lblCmdProcessingTime,
                lblPcTimeoutRequest, lblConverterTimeoutRequest, lblTimeoutRxUdpFrames_ms, lblTimeoutUdp,
                lblTastoInviato, lblTastoRicevuto, lblFVIDcorrotto, lblSFDexpansionTime,
                lblMaxTimePrintFvid, lblDisplayProcessingTime, lblWaitFrame, lblBuffTx,
                lblBuffRx, lblNumErr, lblLastErr,
            };
            for (int i = pannello2.Length - 1; i >= 0; i--)
            {
                pannello2[i].Dock = DockStyle.Top;
                pannello2[i].AutoSize = !(pannello2[i] is NumericUpDown || pannello2[i] is TextBox);
                SplitContainer1.Panel2.Controls.Add(pannello2[i]);
            }
            //
            // usrM5Display
            //
            Controls.Add(SplitContainer1);
            Name = "usrM5Display";
            Size = new Size(512, 256);
            SplitContainer1.Panel1.ResumeLayout(false);
            SplitContainer1.Panel2.ResumeLayout(false);
            SplitContainer1.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
