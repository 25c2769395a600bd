namespace Renrorix
{
	public partial class usrRenrorix : global::System.Windows.Forms.UserControl
	{
		[global::System.Diagnostics.DebuggerStepThrough()]
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.TableLayoutPanelAll = new System.Windows.Forms.TableLayoutPanel();
			this.Panel4 = new System.Windows.Forms.Panel();
			this.M5Flash1 = new global::LibM5FlashUsr.M5Flash();
			this.UsrCflst1 = new global::LibM5.usrCflst();
			this.SplitUpDown = new System.Windows.Forms.SplitContainer();
			this.SpliRenrorixDisplay = new System.Windows.Forms.SplitContainer();
			this.SplitRenrorix = new System.Windows.Forms.SplitContainer();
			this.GroupBoxMenu = new System.Windows.Forms.GroupBox();
			this.lblReading = new System.Windows.Forms.Label();
			this.PanelMenu = new System.Windows.Forms.Panel();
			this.btnReloadCflst = new System.Windows.Forms.Button();
			this.lblNumCmd = new System.Windows.Forms.Label();
			this.TabControlFlist = new System.Windows.Forms.TabControl();
			this.TableLayoutPanelConsolRenrorix = new System.Windows.Forms.TableLayoutPanel();
			this.labelRenrorixConsole = new System.Windows.Forms.Label();
			this.btnClearText = new System.Windows.Forms.Button();
			this.GroupBox5 = new System.Windows.Forms.GroupBox();
			this.lblnbytesRx = new System.Windows.Forms.Label();
			this.lblcharRx = new System.Windows.Forms.Label();
			this.lblcharTx = new System.Windows.Forms.Label();
			this.lblRenrorix = new System.Windows.Forms.Label();
			this.txtCmdRenrorix = new System.Windows.Forms.TextBox();
			this.Panel1 = new System.Windows.Forms.Panel();
			this.RichTextBox1 = new System.Windows.Forms.RichTextBox();
			this.btnSetClock = new System.Windows.Forms.Button();
			this.PanelDisplay = new System.Windows.Forms.Panel();
			this.TableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.UsrM5Display1 = new global::LibM5Display.usrM5Display();
			this.lblDeviceIp = new System.Windows.Forms.Label();
            this.TabCtrlRenrorix = new System.Windows.Forms.TabControl();
			this.TabPageCongigFiles = new System.Windows.Forms.TabPage();
			this.UsrConfigFile1 = new global::Renrorix.usrConfigFile();
			this.TabPageDatalogger = new System.Windows.Forms.TabPage();
			this.GroupBox12 = new System.Windows.Forms.GroupBox();
			this.GroupBox3 = new System.Windows.Forms.GroupBox();
			this.UsrBarDownMulti1 = new global::LibM5.usrBarDownMulti();
			this.btnStartDownload = new System.Windows.Forms.Button();
			this.lblProgBarDownUpload = new System.Windows.Forms.Label();
			this.pbarDownloadUpload = new global::SPB.SmoothProgressBar();
			this.lblDownload = new System.Windows.Forms.Label();
			this.GroupBox1 = new System.Windows.Forms.GroupBox();
			this.labelOpenFolder = new System.Windows.Forms.Label();
			this.btnOpenFolderFtp = new System.Windows.Forms.Button();
			this.GroupBox4 = new System.Windows.Forms.GroupBox();
			this.lblNbyteAvalable = new System.Windows.Forms.Label();
			this.lblFtsta = new System.Windows.Forms.Label();
			this.lestDebusStato = new global::LibCtrl.ClassLedCircle();
			this.ledupDwnLoad = new global::LibCtrl.ClassLedCircle();
			this.GroupBox6 = new System.Windows.Forms.GroupBox();
			this.btnStopDwn = new System.Windows.Forms.Button();
			this.labelStop = new System.Windows.Forms.Label();
			this.GroupBox2 = new System.Windows.Forms.GroupBox();
			this.btnStartUpload = new System.Windows.Forms.Button();
			this.lblUpload = new System.Windows.Forms.Label();
			this.UsrDownload1 = new global::Renrorix.usrDownload();
			this.TabPageDebug = new System.Windows.Forms.TabPage();
			this.Button10 = new System.Windows.Forms.Button();
			this.GroupBox9 = new System.Windows.Forms.GroupBox();
			this.nudH = new System.Windows.Forms.NumericUpDown();
			this.Label9 = new System.Windows.Forms.Label();
			this.Label8 = new System.Windows.Forms.Label();
			this.nudW = new System.Windows.Forms.NumericUpDown();
			this.Button1 = new System.Windows.Forms.Button();
			this.GroupBox7 = new System.Windows.Forms.GroupBox();
			this.Label4 = new System.Windows.Forms.Label();
			this.Label3 = new System.Windows.Forms.Label();
			this.by = new System.Windows.Forms.NumericUpDown();
			this.bx = new System.Windows.Forms.NumericUpDown();
			this.Button9 = new System.Windows.Forms.Button();
			this.chkLogRasEnabled = new System.Windows.Forms.CheckBox();
			this.GroupBox8 = new System.Windows.Forms.GroupBox();
			this.Button6 = new System.Windows.Forms.Button();
			this.Button4 = new System.Windows.Forms.Button();
			this.lblLtermOnClose = new System.Windows.Forms.Label();
			this.Button5 = new System.Windows.Forms.Button();
			this.Button3 = new System.Windows.Forms.Button();
			this.lblDtmsFlist = new System.Windows.Forms.Label();
			this.lblErrorRas = new System.Windows.Forms.Label();
			this.listboxConnRas = new System.Windows.Forms.ListBox();
			this.Label2 = new System.Windows.Forms.Label();
			this.txtPhoneBook = new System.Windows.Forms.TextBox();
			this.ledEventRas = new global::LibCtrl.ClassLedCircle();
			this.ledCmdAsync = new global::LibCtrl.ClassLedCircle();
			this.btnClose = new System.Windows.Forms.Button();
			this.btnRestartRas = new System.Windows.Forms.Button();
			this.TabPageLog = new System.Windows.Forms.TabPage();
			this.Button8 = new System.Windows.Forms.Button();
			this.Button7 = new System.Windows.Forms.Button();
			this.txtlog = new System.Windows.Forms.TextBox();
			this.TabPageRas = new System.Windows.Forms.TabPage();
			this.TableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.txtLogRas = new System.Windows.Forms.TextBox();
			this.txtlinkStat = new System.Windows.Forms.TextBox();
			this.TAbPageRasHandles = new System.Windows.Forms.TabPage();
			this.Button2 = new System.Windows.Forms.Button();
			this.lstboxhandles = new System.Windows.Forms.ListBox();
			this.TabPage1 = new System.Windows.Forms.TabPage();
			this.TableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
			this.GroupBox11 = new System.Windows.Forms.GroupBox();
			this.ListView1 = new global::Renrorix.ListViewNF();
			this.GroupBox10 = new System.Windows.Forms.GroupBox();
			this.txtComMonitor = new System.Windows.Forms.TextBox();
			this.TabPageDiagnostic = new System.Windows.Forms.TabPage();
			this.GroupBox13 = new System.Windows.Forms.GroupBox();
			this.rbHex = new System.Windows.Forms.RadioButton();
			this.rbDec = new System.Windows.Forms.RadioButton();
			this.lblDiagnosticMV145MV255 = new System.Windows.Forms.Label();
			this.lblDiagnosticMV110 = new System.Windows.Forms.Label();
			this.lblDiagnosticMV311 = new System.Windows.Forms.Label();
			this.Label5 = new System.Windows.Forms.Label();
			this.Label11 = new System.Windows.Forms.Label();
			this.Label1 = new System.Windows.Forms.Label();
			this.cbxDiagnosticMV145MV255 = new System.Windows.Forms.ComboBox();
			this.cbxDiagnosticMV110 = new System.Windows.Forms.ComboBox();
			this.cbxDiagnosticMV311 = new System.Windows.Forms.ComboBox();
			this.lblRasStat = new System.Windows.Forms.Label();
			this.Usrbar1 = new global::Renrorix.usrbar();
			this.ContextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.TableLayoutPanelAll.SuspendLayout();
			this.Panel4.SuspendLayout();
			this.SplitUpDown.Panel1.SuspendLayout();
			this.SplitUpDown.Panel2.SuspendLayout();
			this.SplitUpDown.SuspendLayout();
			this.SpliRenrorixDisplay.Panel1.SuspendLayout();
			this.SpliRenrorixDisplay.Panel2.SuspendLayout();
			this.SpliRenrorixDisplay.SuspendLayout();
			this.SplitRenrorix.Panel1.SuspendLayout();
			this.SplitRenrorix.Panel2.SuspendLayout();
			this.SplitRenrorix.SuspendLayout();
			this.GroupBoxMenu.SuspendLayout();
			this.PanelMenu.SuspendLayout();
			this.TableLayoutPanelConsolRenrorix.SuspendLayout();
			this.GroupBox5.SuspendLayout();
			this.Panel1.SuspendLayout();
			this.PanelDisplay.SuspendLayout();
			this.TableLayoutPanel1.SuspendLayout();
            this.TabCtrlRenrorix.SuspendLayout();
			this.TabPageCongigFiles.SuspendLayout();
			this.TabPageDatalogger.SuspendLayout();
			this.GroupBox12.SuspendLayout();
			this.GroupBox3.SuspendLayout();
			this.GroupBox1.SuspendLayout();
			this.GroupBox4.SuspendLayout();
			this.GroupBox6.SuspendLayout();
			this.GroupBox2.SuspendLayout();
			this.TabPageDebug.SuspendLayout();
			this.GroupBox9.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudH)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudW)).BeginInit();
			this.GroupBox7.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.by)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.bx)).BeginInit();
			this.GroupBox8.SuspendLayout();
			this.TabPageLog.SuspendLayout();
			this.TabPageRas.SuspendLayout();
			this.TableLayoutPanel2.SuspendLayout();
			this.TAbPageRasHandles.SuspendLayout();
			this.TabPage1.SuspendLayout();
			this.TableLayoutPanel3.SuspendLayout();
			this.GroupBox11.SuspendLayout();
			this.GroupBox10.SuspendLayout();
			this.TabPageDiagnostic.SuspendLayout();
			this.GroupBox13.SuspendLayout();
			this.SuspendLayout();
			//
			//TableLayoutPanelAll
			//
			this.TableLayoutPanelAll.ColumnCount = 1;
			this.TableLayoutPanelAll.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100.0f));
			this.TableLayoutPanelAll.Controls.Add(this.Panel4, 0, 0);
			this.TableLayoutPanelAll.Controls.Add(this.Usrbar1, 0, 1);
			this.TableLayoutPanelAll.Location = new System.Drawing.Point(24, 13);
			this.TableLayoutPanelAll.Name = "TableLayoutPanelAll";
			this.TableLayoutPanelAll.RowCount = 2;
			this.TableLayoutPanelAll.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100.0f));
			this.TableLayoutPanelAll.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30.0f));
			this.TableLayoutPanelAll.Size = new System.Drawing.Size(1485, 775);
			this.TableLayoutPanelAll.TabIndex = 3;
			//
			//Panel4
			//
			this.Panel4.Controls.Add(this.M5Flash1);
			this.Panel4.Controls.Add(this.UsrCflst1);
			this.Panel4.Controls.Add(this.SplitUpDown);
			this.Panel4.Controls.Add(this.lblRasStat);
			this.Panel4.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Panel4.Location = new System.Drawing.Point(3, 3);
			this.Panel4.Name = "Panel4";
			this.Panel4.Size = new System.Drawing.Size(1479, 739);
			this.Panel4.TabIndex = 5;
			//
			//M5Flash1
			//
			this.M5Flash1.Location = new System.Drawing.Point(1191, 35);
			this.M5Flash1.Name = "M5Flash1";
			this.M5Flash1.ProgramCaller = M5FlashLib.FSMFlash.EnumProgramCaller.RENRORIX;
			this.M5Flash1.Size = new System.Drawing.Size(268, 338);
			this.M5Flash1.TabIndex = 28;
			this.M5Flash1.Visible = false;
			//
			//UsrCflst1
			//
			this.UsrCflst1.Font = new System.Drawing.Font("Tahoma", 9.0f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.UsrCflst1.Location = new System.Drawing.Point(1191, 395);
			this.UsrCflst1.Name = "UsrCflst1";
			this.UsrCflst1.Size = new System.Drawing.Size(1008, 459);
			this.UsrCflst1.TabIndex = 27;
			this.UsrCflst1.Visible = false;
			//
			//SplitUpDown
			//
			this.SplitUpDown.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.SplitUpDown.Location = new System.Drawing.Point(15, 5);
			this.SplitUpDown.Name = "SplitUpDown";
			this.SplitUpDown.Orientation = System.Windows.Forms.Orientation.Horizontal;
			//
			//SplitUpDown.Panel1
			//
			this.SplitUpDown.Panel1.Controls.Add(this.SpliRenrorixDisplay);
			//
			//SplitUpDown.Panel2
			//
			this.SplitUpDown.Panel2.Controls.Add(this.TabCtrlRenrorix);
			this.SplitUpDown.Size = new System.Drawing.Size(1158, 719);
			this.SplitUpDown.SplitterDistance = 335;
			this.SplitUpDown.TabIndex = 2;
			this.SplitUpDown.TabStop = false;
			//
			//SpliRenrorixDisplay
			//
			this.SpliRenrorixDisplay.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.SpliRenrorixDisplay.Location = new System.Drawing.Point(9, 3);
			this.SpliRenrorixDisplay.Name = "SpliRenrorixDisplay";
			//
			//SpliRenrorixDisplay.Panel1
			//
			this.SpliRenrorixDisplay.Panel1.Controls.Add(this.SplitRenrorix);
			//
			//SpliRenrorixDisplay.Panel2
			//
			this.SpliRenrorixDisplay.Panel2.Controls.Add(this.PanelDisplay);
			this.SpliRenrorixDisplay.Size = new System.Drawing.Size(896, 322);
			this.SpliRenrorixDisplay.SplitterDistance = 492;
			this.SpliRenrorixDisplay.TabIndex = 2;
			this.SpliRenrorixDisplay.TabStop = false;
			//
			//SplitRenrorix
			//
			this.SplitRenrorix.Location = new System.Drawing.Point(17, 8);
			this.SplitRenrorix.Name = "SplitRenrorix";
			this.SplitRenrorix.Orientation = System.Windows.Forms.Orientation.Horizontal;
			//
			//SplitRenrorix.Panel1
			//
			this.SplitRenrorix.Panel1.Controls.Add(this.GroupBoxMenu);
			//
			//SplitRenrorix.Panel2
			//
			this.SplitRenrorix.Panel2.Controls.Add(this.TableLayoutPanelConsolRenrorix);
			this.SplitRenrorix.Size = new System.Drawing.Size(441, 298);
			this.SplitRenrorix.SplitterDistance = 134;
			this.SplitRenrorix.TabIndex = 5;
			this.SplitRenrorix.TabStop = false;
			//
			//GroupBoxMenu
			//
			this.GroupBoxMenu.Controls.Add(this.lblReading);
			this.GroupBoxMenu.Controls.Add(this.PanelMenu);
			this.GroupBoxMenu.Location = new System.Drawing.Point(9, 14);
			this.GroupBoxMenu.Name = "GroupBoxMenu";
			this.GroupBoxMenu.Size = new System.Drawing.Size(313, 103);
			this.GroupBoxMenu.TabIndex = 3;
			this.GroupBoxMenu.TabStop = false;
			this.GroupBoxMenu.Text = "Function list:";
			//
			//lblReading
			//
			this.lblReading.AutoSize = true;
			this.lblReading.BackColor = System.Drawing.Color.FromArgb(192, 255, 255);
			this.lblReading.Font = new System.Drawing.Font("Verdana", 9.0f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblReading.Location = new System.Drawing.Point(85, 1);
			this.lblReading.Name = "lblReading";
			this.lblReading.Size = new System.Drawing.Size(74, 14);
			this.lblReading.TabIndex = 4;
			this.lblReading.Text = "Reading ...";
			this.lblReading.Visible = false;
			//
			//PanelMenu
			//
			this.PanelMenu.Controls.Add(this.btnReloadCflst);
			this.PanelMenu.Controls.Add(this.lblNumCmd);
			this.PanelMenu.Controls.Add(this.TabControlFlist);
			this.PanelMenu.Location = new System.Drawing.Point(14, 19);
			this.PanelMenu.Name = "PanelMenu";
			this.PanelMenu.Size = new System.Drawing.Size(241, 78);
			this.PanelMenu.TabIndex = 30;
			//
			//btnReloadCflst
			//
			this.btnReloadCflst.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnReloadCflst.BackColor = System.Drawing.Color.White;
			this.btnReloadCflst.FlatAppearance.BorderColor = System.Drawing.Color.WhiteSmoke;
			this.btnReloadCflst.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnReloadCflst.Image = global::Renrorix.My.Resources.Resources.refresh2;
			this.btnReloadCflst.Location = new System.Drawing.Point(180, 33);
			this.btnReloadCflst.Name = "btnReloadCflst";
			this.btnReloadCflst.Size = new System.Drawing.Size(37, 37);
			this.btnReloadCflst.TabIndex = 53;
			this.btnReloadCflst.TabStop = false;
			this.ToolTip1.SetToolTip(this.btnReloadCflst, "Reload function list");
			this.btnReloadCflst.UseVisualStyleBackColor = false;
			//
			//lblNumCmd
			//
			this.lblNumCmd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lblNumCmd.AutoSize = true;
			this.lblNumCmd.Font = new System.Drawing.Font("Lucida Console", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.lblNumCmd.ForeColor = System.Drawing.Color.DarkGray;
			this.lblNumCmd.Location = new System.Drawing.Point(171, 1);
			this.lblNumCmd.Name = "lblNumCmd";
			this.lblNumCmd.Size = new System.Drawing.Size(68, 11);
			this.lblNumCmd.TabIndex = 4;
			this.lblNumCmd.Text = "lblNumCmd";
			//
			//TabControlFlist
			//
			this.TabControlFlist.Location = new System.Drawing.Point(19, 18);
			this.TabControlFlist.Multiline = true;
			this.TabControlFlist.Name = "TabControlFlist";
			this.TabControlFlist.SelectedIndex = 0;
			this.TabControlFlist.Size = new System.Drawing.Size(219, 52);
			this.TabControlFlist.TabIndex = 3;
			this.TabControlFlist.TabStop = false;
			//
			//TableLayoutPanelConsolRenrorix
			//
			this.TableLayoutPanelConsolRenrorix.AutoScroll = true;
			this.TableLayoutPanelConsolRenrorix.ColumnCount = 3;
			this.TableLayoutPanelConsolRenrorix.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100.0f));
			this.TableLayoutPanelConsolRenrorix.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 49.0f));
			this.TableLayoutPanelConsolRenrorix.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 49.0f));
			this.TableLayoutPanelConsolRenrorix.Controls.Add(this.labelRenrorixConsole, 0, 0);
			this.TableLayoutPanelConsolRenrorix.Controls.Add(this.btnClearText, 2, 2);
			this.TableLayoutPanelConsolRenrorix.Controls.Add(this.GroupBox5, 0, 2);
			this.TableLayoutPanelConsolRenrorix.Controls.Add(this.Panel1, 0, 1);
			this.TableLayoutPanelConsolRenrorix.Controls.Add(this.btnSetClock, 1, 2);
			this.TableLayoutPanelConsolRenrorix.Location = new System.Drawing.Point(6, 4);
			this.TableLayoutPanelConsolRenrorix.Name = "TableLayoutPanelConsolRenrorix";
			this.TableLayoutPanelConsolRenrorix.RowCount = 3;
			this.TableLayoutPanelConsolRenrorix.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 16.0f));
			this.TableLayoutPanelConsolRenrorix.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100.0f));
			this.TableLayoutPanelConsolRenrorix.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 59.0f));
			this.TableLayoutPanelConsolRenrorix.Size = new System.Drawing.Size(402, 153);
			this.TableLayoutPanelConsolRenrorix.TabIndex = 1;
			//
			//labelRenrorixConsole
			//
			this.labelRenrorixConsole.AutoSize = true;
			this.labelRenrorixConsole.Location = new System.Drawing.Point(3, 0);
			this.labelRenrorixConsole.Name = "labelRenrorixConsole";
			this.labelRenrorixConsole.Size = new System.Drawing.Size(78, 14);
			this.labelRenrorixConsole.TabIndex = 3;
			this.labelRenrorixConsole.Text = "Renrorix console:";
			//
			//btnClearText
			//
			this.btnClearText.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.btnClearText.FlatAppearance.BorderColor = System.Drawing.Color.WhiteSmoke;
			this.btnClearText.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnClearText.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.btnClearText.Image = global::Renrorix.My.Resources.Resources.trash1;
			this.btnClearText.Location = new System.Drawing.Point(359, 105);
			this.btnClearText.Name = "btnClearText";
			this.btnClearText.Size = new System.Drawing.Size(36, 36);
			this.btnClearText.TabIndex = 54;
			this.btnClearText.TabStop = false;
			this.ToolTip1.SetToolTip(this.btnClearText, "Clear Renrorix console text");
			this.btnClearText.UseVisualStyleBackColor = true;
			//
			//GroupBox5
			//
			this.GroupBox5.Controls.Add(this.lblnbytesRx);
			this.GroupBox5.Controls.Add(this.lblcharRx);
			this.GroupBox5.Controls.Add(this.lblcharTx);
			this.GroupBox5.Controls.Add(this.lblRenrorix);
			this.GroupBox5.Controls.Add(this.txtCmdRenrorix);
			this.GroupBox5.Location = new System.Drawing.Point(3, 97);
			this.GroupBox5.Name = "GroupBox5";
			this.GroupBox5.Size = new System.Drawing.Size(252, 53);
			this.GroupBox5.TabIndex = 55;
			this.GroupBox5.TabStop = false;
			//
			//lblnbytesRx
			//
			this.lblnbytesRx.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lblnbytesRx.AutoSize = true;
			this.lblnbytesRx.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblnbytesRx.ForeColor = System.Drawing.Color.Gray;
			this.lblnbytesRx.Location = new System.Drawing.Point(170, -1);
			this.lblnbytesRx.Name = "lblnbytesRx";
			this.lblnbytesRx.Size = new System.Drawing.Size(54, 12);
			this.lblnbytesRx.TabIndex = 6;
			this.lblnbytesRx.Text = "lblnbytesRx";
			//
			//lblcharRx
			//
			this.lblcharRx.AutoSize = true;
			this.lblcharRx.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblcharRx.ForeColor = System.Drawing.Color.Gray;
			this.lblcharRx.Location = new System.Drawing.Point(5, -1);
			this.lblcharRx.Name = "lblcharRx";
			this.lblcharRx.Size = new System.Drawing.Size(44, 12);
			this.lblcharRx.TabIndex = 6;
			this.lblcharRx.Text = "lblcharRx";
			//
			//lblcharTx
			//
			this.lblcharTx.AutoSize = true;
			this.lblcharTx.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblcharTx.ForeColor = System.Drawing.Color.Gray;
			this.lblcharTx.Location = new System.Drawing.Point(46, 38);
			this.lblcharTx.Name = "lblcharTx";
			this.lblcharTx.Size = new System.Drawing.Size(42, 12);
			this.lblcharTx.TabIndex = 6;
			this.lblcharTx.Text = "lblcharTx";
			//
			//lblRenrorix
			//
			this.lblRenrorix.AutoSize = true;
			this.lblRenrorix.ForeColor = System.Drawing.Color.DarkGray;
			this.lblRenrorix.Location = new System.Drawing.Point(3, 18);
			this.lblRenrorix.Name = "lblRenrorix";
			this.lblRenrorix.Size = new System.Drawing.Size(39, 14);
			this.lblRenrorix.TabIndex = 56;
			this.lblRenrorix.Text = "RENRORIX>";
			//
			//txtCmdRenrorix
			//
			this.txtCmdRenrorix.AcceptsTab = true;
			this.txtCmdRenrorix.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.txtCmdRenrorix.BackColor = System.Drawing.Color.White;
			this.txtCmdRenrorix.Font = new System.Drawing.Font("Lucida Console", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.txtCmdRenrorix.Location = new System.Drawing.Point(43, 15);
			this.txtCmdRenrorix.Name = "txtCmdRenrorix";
			this.txtCmdRenrorix.Size = new System.Drawing.Size(203, 20);
			this.txtCmdRenrorix.TabIndex = 55;
			this.txtCmdRenrorix.TabStop = false;
			//
			//Panel1
			//
			this.TableLayoutPanelConsolRenrorix.SetColumnSpan(this.Panel1, 3);
			this.Panel1.Controls.Add(this.RichTextBox1);
			this.Panel1.Location = new System.Drawing.Point(3, 19);
			this.Panel1.Name = "Panel1";
			this.Panel1.Size = new System.Drawing.Size(138, 53);
			this.Panel1.TabIndex = 3;
			//
			//RichTextBox1
			//
			this.RichTextBox1.BackColor = System.Drawing.Color.WhiteSmoke;
			this.RichTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.RichTextBox1.Font = new System.Drawing.Font("Courier New", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.RichTextBox1.Location = new System.Drawing.Point(3, 3);
			this.RichTextBox1.Name = "RichTextBox1";
			this.RichTextBox1.ReadOnly = true;
			this.RichTextBox1.Size = new System.Drawing.Size(92, 39);
			this.RichTextBox1.TabIndex = 0;
			this.RichTextBox1.TabStop = false;
			this.RichTextBox1.Text = "";
			//
			//btnSetClock
			//
			this.btnSetClock.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.btnSetClock.FlatAppearance.BorderColor = System.Drawing.Color.WhiteSmoke;
			this.btnSetClock.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnSetClock.Image = global::Renrorix.My.Resources.Resources.clock;
			this.btnSetClock.Location = new System.Drawing.Point(310, 105);
			this.btnSetClock.Name = "btnSetClock";
			this.btnSetClock.Size = new System.Drawing.Size(36, 36);
			this.btnSetClock.TabIndex = 53;
			this.btnSetClock.TabStop = false;
			this.ToolTip1.SetToolTip(this.btnSetClock, "Set date time from PC");
			this.btnSetClock.UseVisualStyleBackColor = true;
			//
			//PanelDisplay
			//
			this.PanelDisplay.BackColor = System.Drawing.Color.LightSteelBlue;
			this.PanelDisplay.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.PanelDisplay.Controls.Add(this.TableLayoutPanel1);
			this.PanelDisplay.Location = new System.Drawing.Point(13, 25);
			this.PanelDisplay.Name = "PanelDisplay";
			this.PanelDisplay.Size = new System.Drawing.Size(342, 237);
			this.PanelDisplay.TabIndex = 29;
			//
			//TableLayoutPanel1
			//
			this.TableLayoutPanel1.ColumnCount = 1;
			this.TableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100.0f));
			this.TableLayoutPanel1.Controls.Add(this.UsrM5Display1, 0, 0);
			this.TableLayoutPanel1.Controls.Add(this.lblDeviceIp, 0, 1);
			this.TableLayoutPanel1.Location = new System.Drawing.Point(17, 32);
			this.TableLayoutPanel1.Name = "TableLayoutPanel1";
			this.TableLayoutPanel1.RowCount = 2;
			this.TableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100.0f));
			this.TableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.TableLayoutPanel1.Size = new System.Drawing.Size(251, 176);
			this.TableLayoutPanel1.TabIndex = 5;
			//
			//UsrM5Display1
			//
			this.UsrM5Display1.EnableDrawDisplay = true;
			this.UsrM5Display1.EseguiSendDiplay = false;
			this.UsrM5Display1.Font = new System.Drawing.Font("Tahoma", 9.0f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.UsrM5Display1.Location = new System.Drawing.Point(3, 3);
			this.UsrM5Display1.Name = "UsrM5Display1";
			this.UsrM5Display1.Size = new System.Drawing.Size(169, 88);
			this.UsrM5Display1.TabIndex = 0;
			this.UsrM5Display1.TabStop = false;
			this.UsrM5Display1.TimerPrecisionTx_ms = 10;
			this.UsrM5Display1.ZoomDislpaly = global::LibM5Display.usrM5Display.enumZoomDislpaly.Strecth;
			//
			//lblDeviceIp
			//
			this.lblDeviceIp.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			this.lblDeviceIp.BackColor = System.Drawing.Color.Transparent;
			this.lblDeviceIp.Font = new System.Drawing.Font("Lucida Console", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.lblDeviceIp.Location = new System.Drawing.Point(3, 163);
			this.lblDeviceIp.Name = "lblDeviceIp";
			this.lblDeviceIp.Size = new System.Drawing.Size(245, 13);
			this.lblDeviceIp.TabIndex = 4;
			this.lblDeviceIp.Text = "Device Ip: 192.168.123.123";
			this.lblDeviceIp.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			//
			//TabCtrlRenrorix
			//
            this.TabCtrlRenrorix.Controls.Add(this.TabPageCongigFiles);
			this.TabCtrlRenrorix.Controls.Add(this.TabPageDatalogger);
			this.TabCtrlRenrorix.Controls.Add(this.TabPageDebug);
			this.TabCtrlRenrorix.Controls.Add(this.TabPageLog);
			this.TabCtrlRenrorix.Controls.Add(this.TabPageRas);
			this.TabCtrlRenrorix.Controls.Add(this.TAbPageRasHandles);
			this.TabCtrlRenrorix.Controls.Add(this.TabPage1);
			this.TabCtrlRenrorix.Controls.Add(this.TabPageDiagnostic);
			this.TabCtrlRenrorix.Location = new System.Drawing.Point(10, 7);
			this.TabCtrlRenrorix.Name = "TabCtrlRenrorix";
			this.TabCtrlRenrorix.SelectedIndex = 0;
			this.TabCtrlRenrorix.Size = new System.Drawing.Size(1147, 330);
			this.TabCtrlRenrorix.TabIndex = 28;
			this.TabCtrlRenrorix.TabStop = false;
			//
			//TabPageCongigFiles
			//
			this.TabPageCongigFiles.AutoScroll = true;
			this.TabPageCongigFiles.Controls.Add(this.UsrConfigFile1);
			this.TabPageCongigFiles.Location = new System.Drawing.Point(4, 23);
			this.TabPageCongigFiles.Name = "TabPageCongigFiles";
			this.TabPageCongigFiles.Padding = new System.Windows.Forms.Padding(3);
			this.TabPageCongigFiles.Size = new System.Drawing.Size(1139, 303);
			this.TabPageCongigFiles.TabIndex = 6;
			this.TabPageCongigFiles.Text = "Config. Files";
			this.TabPageCongigFiles.UseVisualStyleBackColor = true;
			//
			//UsrConfigFile1
			//
			this.UsrConfigFile1.Font = new System.Drawing.Font("Tahoma", 9.0f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.UsrConfigFile1.Location = new System.Drawing.Point(11, 6);
			this.UsrConfigFile1.Name = "UsrConfigFile1";
			this.UsrConfigFile1.Size = new System.Drawing.Size(907, 172);
			this.UsrConfigFile1.TabIndex = 27;
			//
			//TabPageDatalogger
			//
			this.TabPageDatalogger.AutoScroll = true;
			this.TabPageDatalogger.Controls.Add(this.GroupBox12);
			this.TabPageDatalogger.Controls.Add(this.UsrDownload1);
			this.TabPageDatalogger.Location = new System.Drawing.Point(4, 23);
			this.TabPageDatalogger.Name = "TabPageDatalogger";
			this.TabPageDatalogger.Padding = new System.Windows.Forms.Padding(3);
			this.TabPageDatalogger.Size = new System.Drawing.Size(1139, 303);
			this.TabPageDatalogger.TabIndex = 1;
			this.TabPageDatalogger.Text = "Datalogger";
			this.TabPageDatalogger.UseVisualStyleBackColor = true;
			//
			//GroupBox12
			//
			this.GroupBox12.Controls.Add(this.GroupBox3);
			this.GroupBox12.Controls.Add(this.GroupBox1);
			this.GroupBox12.Controls.Add(this.GroupBox4);
			this.GroupBox12.Controls.Add(this.GroupBox6);
			this.GroupBox12.Controls.Add(this.GroupBox2);
			this.GroupBox12.Location = new System.Drawing.Point(596, 6);
			this.GroupBox12.Name = "GroupBox12";
			this.GroupBox12.Size = new System.Drawing.Size(538, 227);
			this.GroupBox12.TabIndex = 57;
			this.GroupBox12.TabStop = false;
			this.GroupBox12.Text = "SD memory:";
			//
			//GroupBox3
			//
			this.GroupBox3.Controls.Add(this.UsrBarDownMulti1);
			this.GroupBox3.Controls.Add(this.btnStartDownload);
			this.GroupBox3.Controls.Add(this.lblProgBarDownUpload);
			this.GroupBox3.Controls.Add(this.pbarDownloadUpload);
			this.GroupBox3.Controls.Add(this.lblDownload);
			this.GroupBox3.Location = new System.Drawing.Point(6, 15);
			this.GroupBox3.Name = "GroupBox3";
			this.GroupBox3.Size = new System.Drawing.Size(259, 104);
			this.GroupBox3.TabIndex = 48;
			this.GroupBox3.TabStop = false;
			//
			//UsrBarDownMulti1
			//
			this.UsrBarDownMulti1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.UsrBarDownMulti1.Location = new System.Drawing.Point(81, 11);
			this.UsrBarDownMulti1.Name = "UsrBarDownMulti1";
			this.UsrBarDownMulti1.Size = new System.Drawing.Size(164, 43);
			this.UsrBarDownMulti1.TabIndex = 52;
			this.UsrBarDownMulti1.Visible = false;
			//
			//btnStartDownload
			//
			this.btnStartDownload.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnStartDownload.ForeColor = System.Drawing.Color.Transparent;
			this.btnStartDownload.Image = global::Renrorix.My.Resources.Resources.download;
			this.btnStartDownload.Location = new System.Drawing.Point(13, 33);
			this.btnStartDownload.Name = "btnStartDownload";
			this.btnStartDownload.Size = new System.Drawing.Size(52, 52);
			this.btnStartDownload.TabIndex = 26;
			this.btnStartDownload.TabStop = false;
			this.btnStartDownload.UseVisualStyleBackColor = true;
			//
			//lblProgBarDownUpload
			//
			this.lblProgBarDownUpload.AutoSize = true;
			this.lblProgBarDownUpload.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblProgBarDownUpload.Location = new System.Drawing.Point(11, 87);
			this.lblProgBarDownUpload.Name = "lblProgBarDownUpload";
			this.lblProgBarDownUpload.Size = new System.Drawing.Size(115, 13);
			this.lblProgBarDownUpload.TabIndex = 29;
			this.lblProgBarDownUpload.Text = "lblProgBarDownUpload";
			//
			//pbarDownloadUpload
			//
			this.pbarDownloadUpload.BackSigmaMode = SPB.SmoothProgressBar.SigmaMode.SigmaBell;
			this.pbarDownloadUpload.BarColor1 = System.Drawing.Color.LightCyan;
			this.pbarDownloadUpload.BarColor2 = System.Drawing.Color.DodgerBlue;
			this.pbarDownloadUpload.BarColorStyle = SPB.SmoothProgressBar.ColorStyle.Gradient;
			this.pbarDownloadUpload.BarGradientMode = System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal;
			this.pbarDownloadUpload.BarGradientStretch = SPB.SmoothProgressBar.StretchMode.Stretch;
			this.pbarDownloadUpload.Location = new System.Drawing.Point(81, 64);
			this.pbarDownloadUpload.Name = "pbarDownloadUpload";
			this.pbarDownloadUpload.Size = new System.Drawing.Size(164, 13);
			this.pbarDownloadUpload.TabIndex = 22;
			this.pbarDownloadUpload.TabStop = false;
			//
			//lblDownload
			//
			this.lblDownload.AutoSize = true;
			this.lblDownload.Location = new System.Drawing.Point(11, 16);
			this.lblDownload.Name = "lblDownload";
			this.lblDownload.Size = new System.Drawing.Size(61, 14);
			this.lblDownload.TabIndex = 43;
			this.lblDownload.Text = "Download";
			//
			//GroupBox1
			//
			this.GroupBox1.Controls.Add(this.labelOpenFolder);
			this.GroupBox1.Controls.Add(this.btnOpenFolderFtp);
			this.GroupBox1.Location = new System.Drawing.Point(442, 15);
			this.GroupBox1.Name = "GroupBox1";
			this.GroupBox1.Size = new System.Drawing.Size(92, 104);
			this.GroupBox1.TabIndex = 56;
			this.GroupBox1.TabStop = false;
			//
			//labelOpenFolder
			//
			this.labelOpenFolder.AutoSize = true;
			this.labelOpenFolder.Location = new System.Drawing.Point(3, 18);
			this.labelOpenFolder.Name = "labelOpenFolder";
			this.labelOpenFolder.Size = new System.Drawing.Size(72, 14);
			this.labelOpenFolder.TabIndex = 56;
			this.labelOpenFolder.Text = "Open folder";
			//
			//btnOpenFolderFtp
			//
			this.btnOpenFolderFtp.FlatAppearance.BorderSize = 0;
			this.btnOpenFolderFtp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnOpenFolderFtp.Image = global::Renrorix.My.Resources.Resources.folder1;
			this.btnOpenFolderFtp.Location = new System.Drawing.Point(11, 33);
			this.btnOpenFolderFtp.Name = "btnOpenFolderFtp";
			this.btnOpenFolderFtp.Size = new System.Drawing.Size(52, 52);
			this.btnOpenFolderFtp.TabIndex = 55;
			this.btnOpenFolderFtp.UseVisualStyleBackColor = true;
			//
			//GroupBox4
			//
			this.GroupBox4.Controls.Add(this.lblNbyteAvalable);
			this.GroupBox4.Controls.Add(this.lblFtsta);
			this.GroupBox4.Controls.Add(this.lestDebusStato);
			this.GroupBox4.Controls.Add(this.ledupDwnLoad);
			this.GroupBox4.Location = new System.Drawing.Point(6, 118);
			this.GroupBox4.Name = "GroupBox4";
			this.GroupBox4.Size = new System.Drawing.Size(528, 105);
			this.GroupBox4.TabIndex = 48;
			this.GroupBox4.TabStop = false;
			//
			//lblNbyteAvalable
			//
			this.lblNbyteAvalable.AutoSize = true;
			this.lblNbyteAvalable.Location = new System.Drawing.Point(11, 59);
			this.lblNbyteAvalable.Name = "lblNbyteAvalable";
			this.lblNbyteAvalable.Size = new System.Drawing.Size(95, 14);
			this.lblNbyteAvalable.TabIndex = 31;
			this.lblNbyteAvalable.Text = "lblNbyteAvalable";
			//
			//lblFtsta
			//
			this.lblFtsta.AutoSize = true;
			this.lblFtsta.Location = new System.Drawing.Point(9, 13);
			this.lblFtsta.Name = "lblFtsta";
			this.lblFtsta.Size = new System.Drawing.Size(45, 14);
			this.lblFtsta.TabIndex = 30;
			this.lblFtsta.Text = "lblFtsta";
			//
			//lestDebusStato
			//
			this.lestDebusStato.AllowClick = false;
			this.lestDebusStato.BackColor = System.Drawing.Color.Transparent;
			this.lestDebusStato.Caption = "";
			this.lestDebusStato.ColoreOff = System.Drawing.Color.DarkGray;
			this.lestDebusStato.ColoreOn = System.Drawing.Color.Lime;
			this.lestDebusStato.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lestDebusStato.ForeColor = System.Drawing.Color.Black;
			this.lestDebusStato.Location = new System.Drawing.Point(13, 82);
			this.lestDebusStato.Name = "lestDebusStato";
			this.lestDebusStato.raggio = 8;
			this.lestDebusStato.Size = new System.Drawing.Size(8, 8);
			this.lestDebusStato.Stato = false;
			this.lestDebusStato.TabIndex = 19;
			this.lestDebusStato.TabStop = false;
			//
			//ledupDwnLoad
			//
			this.ledupDwnLoad.AllowClick = false;
			this.ledupDwnLoad.BackColor = System.Drawing.Color.Transparent;
			this.ledupDwnLoad.Caption = "ledupDwnLoad";
			this.ledupDwnLoad.ColoreOff = System.Drawing.Color.DarkGray;
			this.ledupDwnLoad.ColoreOn = System.Drawing.Color.Lime;
			this.ledupDwnLoad.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.ledupDwnLoad.ForeColor = System.Drawing.Color.Black;
			this.ledupDwnLoad.Location = new System.Drawing.Point(11, 37);
			this.ledupDwnLoad.Name = "ledupDwnLoad";
			this.ledupDwnLoad.raggio = 8;
			this.ledupDwnLoad.Size = new System.Drawing.Size(86, 16);
			this.ledupDwnLoad.Stato = false;
			this.ledupDwnLoad.TabIndex = 19;
			this.ledupDwnLoad.TabStop = false;
			//
			//GroupBox6
			//
			this.GroupBox6.Controls.Add(this.btnStopDwn);
			this.GroupBox6.Controls.Add(this.labelStop);
			this.GroupBox6.Location = new System.Drawing.Point(271, 15);
			this.GroupBox6.Name = "GroupBox6";
			this.GroupBox6.Size = new System.Drawing.Size(85, 104);
			this.GroupBox6.TabIndex = 53;
			this.GroupBox6.TabStop = false;
			//
			//btnStopDwn
			//
			this.btnStopDwn.Enabled = false;
			this.btnStopDwn.FlatAppearance.BorderSize = 0;
			this.btnStopDwn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnStopDwn.Image = global::Renrorix.My.Resources.Resources.delete2;
			this.btnStopDwn.Location = new System.Drawing.Point(16, 33);
			this.btnStopDwn.Name = "btnStopDwn";
			this.btnStopDwn.Size = new System.Drawing.Size(52, 52);
			this.btnStopDwn.TabIndex = 51;
			this.btnStopDwn.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnStopDwn.UseVisualStyleBackColor = true;
			//
			//labelStop
			//
			this.labelStop.AutoSize = true;
			this.labelStop.Location = new System.Drawing.Point(26, 16);
			this.labelStop.Name = "labelStop";
			this.labelStop.Size = new System.Drawing.Size(33, 14);
			this.labelStop.TabIndex = 43;
			this.labelStop.Text = "Stop";
			//
			//GroupBox2
			//
			this.GroupBox2.Controls.Add(this.btnStartUpload);
			this.GroupBox2.Controls.Add(this.lblUpload);
			this.GroupBox2.Location = new System.Drawing.Point(362, 15);
			this.GroupBox2.Name = "GroupBox2";
			this.GroupBox2.Size = new System.Drawing.Size(74, 104);
			this.GroupBox2.TabIndex = 52;
			this.GroupBox2.TabStop = false;
			this.GroupBox2.Visible = false;
			//
			//btnStartUpload
			//
			this.btnStartUpload.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnStartUpload.ForeColor = System.Drawing.Color.Transparent;
			this.btnStartUpload.Image = global::Renrorix.My.Resources.Resources.up;
			this.btnStartUpload.Location = new System.Drawing.Point(11, 33);
			this.btnStartUpload.Name = "btnStartUpload";
			this.btnStartUpload.Size = new System.Drawing.Size(52, 52);
			this.btnStartUpload.TabIndex = 44;
			this.btnStartUpload.TabStop = false;
			this.btnStartUpload.UseVisualStyleBackColor = true;
			//
			//lblUpload
			//
			this.lblUpload.AutoSize = true;
			this.lblUpload.Location = new System.Drawing.Point(15, 16);
			this.lblUpload.Name = "lblUpload";
			this.lblUpload.Size = new System.Drawing.Size(44, 14);
			this.lblUpload.TabIndex = 45;
			this.lblUpload.Text = "Upload";
			//
			//UsrDownload1
			//
			this.UsrDownload1.Location = new System.Drawing.Point(3, 6);
			this.UsrDownload1.Name = "UsrDownload1";
			this.UsrDownload1.Size = new System.Drawing.Size(592, 227);
			this.UsrDownload1.TabIndex = 54;
			//
			//TabPageDebug
			//
			this.TabPageDebug.Controls.Add(this.Button10);
			this.TabPageDebug.Controls.Add(this.GroupBox9);
			this.TabPageDebug.Controls.Add(this.Button9);
			this.TabPageDebug.Controls.Add(this.chkLogRasEnabled);
			this.TabPageDebug.Controls.Add(this.GroupBox8);
			this.TabPageDebug.Controls.Add(this.Button5);
			this.TabPageDebug.Controls.Add(this.Button3);
			this.TabPageDebug.Controls.Add(this.lblDtmsFlist);
			this.TabPageDebug.Controls.Add(this.lblErrorRas);
			this.TabPageDebug.Controls.Add(this.listboxConnRas);
			this.TabPageDebug.Controls.Add(this.Label2);
			this.TabPageDebug.Controls.Add(this.txtPhoneBook);
			this.TabPageDebug.Controls.Add(this.ledEventRas);
			this.TabPageDebug.Controls.Add(this.ledCmdAsync);
			this.TabPageDebug.Controls.Add(this.btnClose);
			this.TabPageDebug.Controls.Add(this.btnRestartRas);
			this.TabPageDebug.Location = new System.Drawing.Point(4, 23);
			this.TabPageDebug.Name = "TabPageDebug";
			this.TabPageDebug.Padding = new System.Windows.Forms.Padding(3);
			this.TabPageDebug.Size = new System.Drawing.Size(1139, 303);
			this.TabPageDebug.TabIndex = 2;
			this.TabPageDebug.Text = "Debug";
			this.TabPageDebug.UseVisualStyleBackColor = true;
			//
			//Button10
			//
			this.Button10.Location = new System.Drawing.Point(417, 111);
			this.Button10.Name = "Button10";
			this.Button10.Size = new System.Drawing.Size(75, 23);
			this.Button10.TabIndex = 43;
			this.Button10.Text = "FLIST";
			this.Button10.UseVisualStyleBackColor = true;
			//
			//GroupBox9
			//
			this.GroupBox9.Controls.Add(this.nudH);
			this.GroupBox9.Controls.Add(this.Label9);
			this.GroupBox9.Controls.Add(this.Label8);
			this.GroupBox9.Controls.Add(this.nudW);
			this.GroupBox9.Controls.Add(this.Button1);
			this.GroupBox9.Controls.Add(this.GroupBox7);
			this.GroupBox9.Location = new System.Drawing.Point(417, 3);
			this.GroupBox9.Name = "GroupBox9";
			this.GroupBox9.Size = new System.Drawing.Size(200, 106);
			this.GroupBox9.TabIndex = 42;
			this.GroupBox9.TabStop = false;
			//
			//nudH
			//
			this.nudH.Location = new System.Drawing.Point(49, 80);
			this.nudH.Maximum = new decimal(new int[] {500, 0, 0, 0});
			this.nudH.Name = "nudH";
			this.nudH.Size = new System.Drawing.Size(52, 22);
			this.nudH.TabIndex = 38;
			this.nudH.Value = new decimal(new int[] {64, 0, 0, 0});
			//
			//Label9
			//
			this.Label9.AutoSize = true;
			this.Label9.Location = new System.Drawing.Point(1, 82);
			this.Label9.Name = "Label9";
			this.Label9.Size = new System.Drawing.Size(46, 14);
			this.Label9.TabIndex = 37;
			this.Label9.Text = "height:";
			//
			//Label8
			//
			this.Label8.AutoSize = true;
			this.Label8.Location = new System.Drawing.Point(7, 59);
			this.Label8.Name = "Label8";
			this.Label8.Size = new System.Drawing.Size(42, 14);
			this.Label8.TabIndex = 37;
			this.Label8.Text = "width:";
			//
			//nudW
			//
			this.nudW.Location = new System.Drawing.Point(49, 57);
			this.nudW.Maximum = new decimal(new int[] {500, 0, 0, 0});
			this.nudW.Name = "nudW";
			this.nudW.Size = new System.Drawing.Size(52, 22);
			this.nudW.TabIndex = 36;
			this.nudW.Value = new decimal(new int[] {128, 0, 0, 0});
			//
			//Button1
			//
			this.Button1.Location = new System.Drawing.Point(10, 12);
			this.Button1.Name = "Button1";
			this.Button1.Size = new System.Drawing.Size(91, 41);
			this.Button1.TabIndex = 31;
			this.Button1.Text = "Save Display Image";
			this.Button1.UseVisualStyleBackColor = true;
			//
			//GroupBox7
			//
			this.GroupBox7.Controls.Add(this.Label4);
			this.GroupBox7.Controls.Add(this.Label3);
			this.GroupBox7.Controls.Add(this.by);
			this.GroupBox7.Controls.Add(this.bx);
			this.GroupBox7.Location = new System.Drawing.Point(110, 12);
			this.GroupBox7.Name = "GroupBox7";
			this.GroupBox7.Size = new System.Drawing.Size(84, 69);
			this.GroupBox7.TabIndex = 35;
			this.GroupBox7.TabStop = false;
			this.GroupBox7.Text = "Bordi:";
			//
			//Label4
			//
			this.Label4.AutoSize = true;
			this.Label4.Location = new System.Drawing.Point(11, 44);
			this.Label4.Name = "Label4";
			this.Label4.Size = new System.Drawing.Size(17, 14);
			this.Label4.TabIndex = 33;
			this.Label4.Text = "y:";
			//
			//Label3
			//
			this.Label3.AutoSize = true;
			this.Label3.Location = new System.Drawing.Point(11, 16);
			this.Label3.Name = "Label3";
			this.Label3.Size = new System.Drawing.Size(17, 14);
			this.Label3.TabIndex = 33;
			this.Label3.Text = "x:";
			//
			//by
			//
			this.by.Location = new System.Drawing.Point(34, 41);
			this.by.Minimum = new decimal(new int[] {1, 0, 0, 0});
			this.by.Name = "by";
			this.by.Size = new System.Drawing.Size(37, 22);
			this.by.TabIndex = 32;
			this.by.Value = new decimal(new int[] {1, 0, 0, 0});
			//
			//bx
			//
			this.bx.Location = new System.Drawing.Point(34, 14);
			this.bx.Minimum = new decimal(new int[] {1, 0, 0, 0});
			this.bx.Name = "bx";
			this.bx.Size = new System.Drawing.Size(37, 22);
			this.bx.TabIndex = 32;
			this.bx.Value = new decimal(new int[] {1, 0, 0, 0});
			//
			//Button9
			//
			this.Button9.Location = new System.Drawing.Point(134, 9);
			this.Button9.Name = "Button9";
			this.Button9.Size = new System.Drawing.Size(59, 39);
			this.Button9.TabIndex = 41;
			this.Button9.Text = "Dispose Ras";
			this.Button9.UseVisualStyleBackColor = true;
			//
			//chkLogRasEnabled
			//
			this.chkLogRasEnabled.AutoSize = true;
			this.chkLogRasEnabled.Location = new System.Drawing.Point(908, 30);
			this.chkLogRasEnabled.Name = "chkLogRasEnabled";
			this.chkLogRasEnabled.Size = new System.Drawing.Size(115, 18);
			this.chkLogRasEnabled.TabIndex = 40;
			this.chkLogRasEnabled.Text = "Log Ras Enabled";
			this.chkLogRasEnabled.UseVisualStyleBackColor = true;
			//
			//GroupBox8
			//
			this.GroupBox8.Controls.Add(this.Button6);
			this.GroupBox8.Controls.Add(this.Button4);
			this.GroupBox8.Controls.Add(this.lblLtermOnClose);
			this.GroupBox8.Location = new System.Drawing.Point(759, 7);
			this.GroupBox8.Name = "GroupBox8";
			this.GroupBox8.Size = new System.Drawing.Size(133, 65);
			this.GroupBox8.TabIndex = 39;
			this.GroupBox8.TabStop = false;
			this.GroupBox8.Text = "LTERM on close:";
			//
			//Button6
			//
			this.Button6.Location = new System.Drawing.Point(69, 40);
			this.Button6.Name = "Button6";
			this.Button6.Size = new System.Drawing.Size(53, 23);
			this.Button6.TabIndex = 2;
			this.Button6.Text = "OFF";
			this.Button6.UseVisualStyleBackColor = true;
			//
			//Button4
			//
			this.Button4.Location = new System.Drawing.Point(6, 40);
			this.Button4.Name = "Button4";
			this.Button4.Size = new System.Drawing.Size(53, 23);
			this.Button4.TabIndex = 1;
			this.Button4.Text = "ON";
			this.Button4.UseVisualStyleBackColor = true;
			//
			//lblLtermOnClose
			//
			this.lblLtermOnClose.AutoSize = true;
			this.lblLtermOnClose.ForeColor = System.Drawing.Color.Blue;
			this.lblLtermOnClose.Location = new System.Drawing.Point(12, 20);
			this.lblLtermOnClose.Name = "lblLtermOnClose";
			this.lblLtermOnClose.Size = new System.Drawing.Size(94, 14);
			this.lblLtermOnClose.TabIndex = 0;
			this.lblLtermOnClose.Text = "lblLtermOnClose";
			//
			//Button5
			//
			this.Button5.Location = new System.Drawing.Point(696, 6);
			this.Button5.Name = "Button5";
			this.Button5.Size = new System.Drawing.Size(57, 45);
			this.Button5.TabIndex = 38;
			this.Button5.Text = "Close Socket";
			this.Button5.UseVisualStyleBackColor = true;
			//
			//Button3
			//
			this.Button3.Location = new System.Drawing.Point(631, 6);
			this.Button3.Name = "Button3";
			this.Button3.Size = new System.Drawing.Size(59, 45);
			this.Button3.TabIndex = 36;
			this.Button3.Text = "Load aspect";
			this.Button3.UseVisualStyleBackColor = true;
			//
			//lblDtmsFlist
			//
			this.lblDtmsFlist.AutoSize = true;
			this.lblDtmsFlist.Location = new System.Drawing.Point(11, 84);
			this.lblDtmsFlist.Name = "lblDtmsFlist";
			this.lblDtmsFlist.Size = new System.Drawing.Size(66, 14);
			this.lblDtmsFlist.TabIndex = 30;
			this.lblDtmsFlist.Text = "lblDtmsFlist";
			//
			//lblErrorRas
			//
			this.lblErrorRas.AutoSize = true;
			this.lblErrorRas.Location = new System.Drawing.Point(13, 210);
			this.lblErrorRas.Name = "lblErrorRas";
			this.lblErrorRas.Size = new System.Drawing.Size(44, 14);
			this.lblErrorRas.TabIndex = 29;
			this.lblErrorRas.Text = "lblError";
			//
			//listboxConnRas
			//
			this.listboxConnRas.FormattingEnabled = true;
			this.listboxConnRas.ItemHeight = 14;
			this.listboxConnRas.Location = new System.Drawing.Point(631, 68);
			this.listboxConnRas.Name = "listboxConnRas";
			this.listboxConnRas.Size = new System.Drawing.Size(122, 60);
			this.listboxConnRas.TabIndex = 28;
			this.listboxConnRas.TabStop = false;
			//
			//Label2
			//
			this.Label2.AutoSize = true;
			this.Label2.Location = new System.Drawing.Point(628, 54);
			this.Label2.Name = "Label2";
			this.Label2.Size = new System.Drawing.Size(99, 14);
			this.Label2.TabIndex = 27;
			this.Label2.Text = "Ras connections:";
			//
			//txtPhoneBook
			//
			this.txtPhoneBook.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.txtPhoneBook.Location = new System.Drawing.Point(14, 150);
			this.txtPhoneBook.Name = "txtPhoneBook";
			this.txtPhoneBook.Size = new System.Drawing.Size(404, 22);
			this.txtPhoneBook.TabIndex = 26;
			this.txtPhoneBook.TabStop = false;
			//
			//ledEventRas
			//
			this.ledEventRas.AllowClick = false;
			this.ledEventRas.BackColor = System.Drawing.Color.Transparent;
			this.ledEventRas.Caption = "";
			this.ledEventRas.ColoreOff = System.Drawing.Color.DarkGray;
			this.ledEventRas.ColoreOn = System.Drawing.Color.Lime;
			this.ledEventRas.ForeColor = System.Drawing.Color.Black;
			this.ledEventRas.Location = new System.Drawing.Point(14, 136);
			this.ledEventRas.Name = "ledEventRas";
			this.ledEventRas.raggio = 8;
			this.ledEventRas.Size = new System.Drawing.Size(8, 8);
			this.ledEventRas.Stato = false;
			this.ledEventRas.TabIndex = 24;
			this.ledEventRas.TabStop = false;
			//
			//ledCmdAsync
			//
			this.ledCmdAsync.AllowClick = false;
			this.ledCmdAsync.BackColor = System.Drawing.Color.Transparent;
			this.ledCmdAsync.Caption = "";
			this.ledCmdAsync.ColoreOff = System.Drawing.Color.DarkGray;
			this.ledCmdAsync.ColoreOn = System.Drawing.Color.Lime;
			this.ledCmdAsync.Font = new System.Drawing.Font("Arial Narrow", 9.0f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.ledCmdAsync.Location = new System.Drawing.Point(14, 118);
			this.ledCmdAsync.Name = "ledCmdAsync";
			this.ledCmdAsync.raggio = 8;
			this.ledCmdAsync.Size = new System.Drawing.Size(8, 8);
			this.ledCmdAsync.Stato = false;
			this.ledCmdAsync.TabIndex = 23;
			this.ledCmdAsync.TabStop = false;
			//
			//btnClose
			//
			this.btnClose.Location = new System.Drawing.Point(65, 9);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(63, 39);
			this.btnClose.TabIndex = 20;
			this.btnClose.TabStop = false;
			this.btnClose.Text = "Disconnect  Ras";
			this.btnClose.UseVisualStyleBackColor = true;
			//
			//btnRestartRas
			//
			this.btnRestartRas.Location = new System.Drawing.Point(6, 8);
			this.btnRestartRas.Name = "btnRestartRas";
			this.btnRestartRas.Size = new System.Drawing.Size(57, 40);
			this.btnRestartRas.TabIndex = 19;
			this.btnRestartRas.TabStop = false;
			this.btnRestartRas.Text = "Restart\r\nRas";
			this.btnRestartRas.UseVisualStyleBackColor = true;
			//
			//TabPageLog
			//
			this.TabPageLog.Controls.Add(this.Button8);
			this.TabPageLog.Controls.Add(this.Button7);
			this.TabPageLog.Controls.Add(this.txtlog);
			this.TabPageLog.Location = new System.Drawing.Point(4, 22);
			this.TabPageLog.Name = "TabPageLog";
			this.TabPageLog.Padding = new System.Windows.Forms.Padding(3);
			this.TabPageLog.Size = new System.Drawing.Size(1139, 304);
			this.TabPageLog.TabIndex = 3;
			this.TabPageLog.Text = "Log";
			this.TabPageLog.UseVisualStyleBackColor = true;
			//
			//Button8
			//
			this.Button8.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.Button8.Location = new System.Drawing.Point(-4650, 3);
			this.Button8.Name = "Button8";
			this.Button8.Size = new System.Drawing.Size(75, 23);
			this.Button8.TabIndex = 2;
			this.Button8.Text = "Clear";
			this.Button8.UseVisualStyleBackColor = true;
			//
			//Button7
			//
			this.Button7.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.Button7.Location = new System.Drawing.Point(-4569, 3);
			this.Button7.Name = "Button7";
			this.Button7.Size = new System.Drawing.Size(91, 23);
			this.Button7.TabIndex = 1;
			this.Button7.Text = "Copy to clip";
			this.Button7.UseVisualStyleBackColor = true;
			//
			//txtlog
			//
			this.txtlog.Location = new System.Drawing.Point(31, 20);
			this.txtlog.Multiline = true;
			this.txtlog.Name = "txtlog";
			this.txtlog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtlog.Size = new System.Drawing.Size(382, 159);
			this.txtlog.TabIndex = 0;
			//
			//TabPageRas
			//
			this.TabPageRas.Controls.Add(this.TableLayoutPanel2);
			this.TabPageRas.Location = new System.Drawing.Point(4, 22);
			this.TabPageRas.Name = "TabPageRas";
			this.TabPageRas.Padding = new System.Windows.Forms.Padding(3);
			this.TabPageRas.Size = new System.Drawing.Size(1139, 304);
			this.TabPageRas.TabIndex = 4;
			this.TabPageRas.Text = "RAS";
			this.TabPageRas.UseVisualStyleBackColor = true;
			//
			//TableLayoutPanel2
			//
			this.TableLayoutPanel2.ColumnCount = 2;
			this.TableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50.0f));
			this.TableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50.0f));
			this.TableLayoutPanel2.Controls.Add(this.txtLogRas, 0, 0);
			this.TableLayoutPanel2.Controls.Add(this.txtlinkStat, 1, 0);
			this.TableLayoutPanel2.Location = new System.Drawing.Point(97, 48);
			this.TableLayoutPanel2.Name = "TableLayoutPanel2";
			this.TableLayoutPanel2.RowCount = 1;
			this.TableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50.0f));
			this.TableLayoutPanel2.Size = new System.Drawing.Size(383, 157);
			this.TableLayoutPanel2.TabIndex = 1;
			//
			//txtLogRas
			//
			this.txtLogRas.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtLogRas.Location = new System.Drawing.Point(3, 3);
			this.txtLogRas.Multiline = true;
			this.txtLogRas.Name = "txtLogRas";
			this.txtLogRas.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtLogRas.Size = new System.Drawing.Size(185, 151);
			this.txtLogRas.TabIndex = 0;
			//
			//txtlinkStat
			//
			this.txtlinkStat.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtlinkStat.Location = new System.Drawing.Point(194, 3);
			this.txtlinkStat.Multiline = true;
			this.txtlinkStat.Name = "txtlinkStat";
			this.txtlinkStat.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtlinkStat.Size = new System.Drawing.Size(186, 151);
			this.txtlinkStat.TabIndex = 0;
			//
			//TAbPageRasHandles
			//
			this.TAbPageRasHandles.Controls.Add(this.Button2);
			this.TAbPageRasHandles.Controls.Add(this.lstboxhandles);
			this.TAbPageRasHandles.Location = new System.Drawing.Point(4, 22);
			this.TAbPageRasHandles.Name = "TAbPageRasHandles";
			this.TAbPageRasHandles.Padding = new System.Windows.Forms.Padding(3);
			this.TAbPageRasHandles.Size = new System.Drawing.Size(1139, 304);
			this.TAbPageRasHandles.TabIndex = 5;
			this.TAbPageRasHandles.Text = "Handles";
			this.TAbPageRasHandles.UseVisualStyleBackColor = true;
			//
			//Button2
			//
			this.Button2.Location = new System.Drawing.Point(262, 34);
			this.Button2.Name = "Button2";
			this.Button2.Size = new System.Drawing.Size(75, 23);
			this.Button2.TabIndex = 36;
			this.Button2.Text = "Release";
			this.Button2.UseVisualStyleBackColor = true;
			//
			//lstboxhandles
			//
			this.lstboxhandles.FormattingEnabled = true;
			this.lstboxhandles.ItemHeight = 14;
			this.lstboxhandles.Location = new System.Drawing.Point(17, 17);
			this.lstboxhandles.Name = "lstboxhandles";
			this.lstboxhandles.Size = new System.Drawing.Size(227, 116);
			this.lstboxhandles.TabIndex = 0;
			//
			//TabPage1
			//
			this.TabPage1.Controls.Add(this.TableLayoutPanel3);
			this.TabPage1.Location = new System.Drawing.Point(4, 22);
			this.TabPage1.Name = "TabPage1";
			this.TabPage1.Padding = new System.Windows.Forms.Padding(3);
			this.TabPage1.Size = new System.Drawing.Size(1139, 304);
			this.TabPage1.TabIndex = 7;
			this.TabPage1.Text = "USB";
			this.TabPage1.UseVisualStyleBackColor = true;
			//
			//TableLayoutPanel3
			//
			this.TableLayoutPanel3.ColumnCount = 2;
			this.TableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50.0f));
			this.TableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50.0f));
			this.TableLayoutPanel3.Controls.Add(this.GroupBox11, 1, 0);
			this.TableLayoutPanel3.Controls.Add(this.GroupBox10, 0, 0);
			this.TableLayoutPanel3.Location = new System.Drawing.Point(133, 37);
			this.TableLayoutPanel3.Name = "TableLayoutPanel3";
			this.TableLayoutPanel3.RowCount = 1;
			this.TableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50.0f));
			this.TableLayoutPanel3.Size = new System.Drawing.Size(492, 231);
			this.TableLayoutPanel3.TabIndex = 0;
			//
			//GroupBox11
			//
			this.GroupBox11.Controls.Add(this.ListView1);
			this.GroupBox11.Dock = System.Windows.Forms.DockStyle.Fill;
			this.GroupBox11.Location = new System.Drawing.Point(249, 3);
			this.GroupBox11.Name = "GroupBox11";
			this.GroupBox11.Size = new System.Drawing.Size(240, 225);
			this.GroupBox11.TabIndex = 0;
			this.GroupBox11.TabStop = false;
			this.GroupBox11.Text = "Com, Entry, Mdm device:";
			//
			//ListView1
			//
			this.ListView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ListView1.Location = new System.Drawing.Point(3, 18);
			this.ListView1.Name = "ListView1";
			this.ListView1.Size = new System.Drawing.Size(234, 204);
			this.ListView1.TabIndex = 43;
			this.ListView1.UseCompatibleStateImageBehavior = false;
			this.ListView1.View = System.Windows.Forms.View.List;
			//
			//GroupBox10
			//
			this.GroupBox10.Controls.Add(this.txtComMonitor);
			this.GroupBox10.Dock = System.Windows.Forms.DockStyle.Fill;
			this.GroupBox10.Location = new System.Drawing.Point(3, 3);
			this.GroupBox10.Name = "GroupBox10";
			this.GroupBox10.Size = new System.Drawing.Size(240, 225);
			this.GroupBox10.TabIndex = 0;
			this.GroupBox10.TabStop = false;
			this.GroupBox10.Text = "USB port monitor:";
			//
			//txtComMonitor
			//
			this.txtComMonitor.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtComMonitor.Location = new System.Drawing.Point(3, 18);
			this.txtComMonitor.Multiline = true;
			this.txtComMonitor.Name = "txtComMonitor";
			this.txtComMonitor.Size = new System.Drawing.Size(234, 204);
			this.txtComMonitor.TabIndex = 0;
			//
			//TabPageDiagnostic
			//
			this.TabPageDiagnostic.Controls.Add(this.Label1);
			this.TabPageDiagnostic.Controls.Add(this.cbxDiagnosticMV311);
			this.TabPageDiagnostic.Controls.Add(this.GroupBox13);
			this.TabPageDiagnostic.Controls.Add(this.lblDiagnosticMV145MV255);
			this.TabPageDiagnostic.Controls.Add(this.lblDiagnosticMV110);
			this.TabPageDiagnostic.Controls.Add(this.lblDiagnosticMV311);
			this.TabPageDiagnostic.Controls.Add(this.Label5);
			this.TabPageDiagnostic.Controls.Add(this.Label11);
			this.TabPageDiagnostic.Controls.Add(this.cbxDiagnosticMV145MV255);
			this.TabPageDiagnostic.Controls.Add(this.cbxDiagnosticMV110);
			this.TabPageDiagnostic.Location = new System.Drawing.Point(4, 23);
			this.TabPageDiagnostic.Name = "TabPageDiagnostic";
			this.TabPageDiagnostic.Padding = new System.Windows.Forms.Padding(3);
			this.TabPageDiagnostic.Size = new System.Drawing.Size(1139, 303);
			this.TabPageDiagnostic.TabIndex = 8;
			this.TabPageDiagnostic.Text = "Diagnostic";
			this.TabPageDiagnostic.UseVisualStyleBackColor = true;
			//
			//GroupBox13
			//
			this.GroupBox13.Controls.Add(this.rbHex);
			this.GroupBox13.Controls.Add(this.rbDec);
			this.GroupBox13.Location = new System.Drawing.Point(7, 20);
			this.GroupBox13.Name = "GroupBox13";
			this.GroupBox13.Size = new System.Drawing.Size(76, 75);
			this.GroupBox13.TabIndex = 5;
			this.GroupBox13.TabStop = false;
			//
			//rbHex
			//
			this.rbHex.AutoSize = true;
			this.rbHex.Checked = true;
			this.rbHex.Location = new System.Drawing.Point(12, 21);
			this.rbHex.Name = "rbHex";
			this.rbHex.Size = new System.Drawing.Size(47, 18);
			this.rbHex.TabIndex = 3;
			this.rbHex.TabStop = true;
			this.rbHex.Text = "HEX";
			this.rbHex.UseVisualStyleBackColor = true;
			//
			//rbDec
			//
			this.rbDec.AutoSize = true;
			this.rbDec.Location = new System.Drawing.Point(12, 45);
			this.rbDec.Name = "rbDec";
			this.rbDec.Size = new System.Drawing.Size(47, 18);
			this.rbDec.TabIndex = 4;
			this.rbDec.Text = "DEC";
			this.rbDec.UseVisualStyleBackColor = true;
			//
			//lblDiagnosticMV145MV255
			//
			this.lblDiagnosticMV145MV255.AutoSize = true;
			this.lblDiagnosticMV145MV255.Location = new System.Drawing.Point(333, 76);
			this.lblDiagnosticMV145MV255.Name = "lblDiagnosticMV145MV255";
			this.lblDiagnosticMV145MV255.Size = new System.Drawing.Size(149, 14);
			this.lblDiagnosticMV145MV255.TabIndex = 2;
			this.lblDiagnosticMV145MV255.Text = "lblDiagnosticMV145MV255";
			//
			//lblDiagnosticMV110
			//
			this.lblDiagnosticMV110.AutoSize = true;
			this.lblDiagnosticMV110.Location = new System.Drawing.Point(333, 32);
			this.lblDiagnosticMV110.Name = "lblDiagnosticMV110";
			this.lblDiagnosticMV110.Size = new System.Drawing.Size(111, 14);
			this.lblDiagnosticMV110.TabIndex = 2;
			this.lblDiagnosticMV110.Text = "lblDiagnosticMV110";
			//
			//lblDiagnosticMV311
			//
			this.lblDiagnosticMV311.AutoSize = true;
			this.lblDiagnosticMV311.Location = new System.Drawing.Point(873, 32);
			this.lblDiagnosticMV311.Name = "lblDiagnosticMV311";
			this.lblDiagnosticMV311.Size = new System.Drawing.Size(111, 14);
			this.lblDiagnosticMV311.TabIndex = 2;
			this.lblDiagnosticMV311.Text = "lblDiagnosticMV311";
			//
			//Label5
			//
			this.Label5.AutoSize = true;
			this.Label5.Location = new System.Drawing.Point(108, 56);
			this.Label5.Name = "Label5";
			this.Label5.Size = new System.Drawing.Size(95, 14);
			this.Label5.TabIndex = 1;
			this.Label5.Text = "MV145, MV255:";
			//
			//Label11
			//
			this.Label11.AutoSize = true;
			this.Label11.Location = new System.Drawing.Point(108, 12);
			this.Label11.Name = "Label11";
			this.Label11.Size = new System.Drawing.Size(49, 14);
			this.Label11.TabIndex = 1;
			this.Label11.Text = "MV110:";
			//
			//Label1
			//
			this.Label1.AutoSize = true;
			this.Label1.Location = new System.Drawing.Point(647, 12);
			this.Label1.Name = "Label1";
			this.Label1.Size = new System.Drawing.Size(49, 14);
			this.Label1.TabIndex = 1;
			this.Label1.Text = "MV311:";
			//
			//cbxDiagnosticMV145MV255
			//
			this.cbxDiagnosticMV145MV255.FormattingEnabled = true;
			this.cbxDiagnosticMV145MV255.Location = new System.Drawing.Point(110, 73);
			this.cbxDiagnosticMV145MV255.Name = "cbxDiagnosticMV145MV255";
			this.cbxDiagnosticMV145MV255.Size = new System.Drawing.Size(217, 22);
			this.cbxDiagnosticMV145MV255.TabIndex = 0;
			//
			//cbxDiagnosticMV110
			//
			this.cbxDiagnosticMV110.FormattingEnabled = true;
			this.cbxDiagnosticMV110.Location = new System.Drawing.Point(110, 29);
			this.cbxDiagnosticMV110.Name = "cbxDiagnosticMV110";
			this.cbxDiagnosticMV110.Size = new System.Drawing.Size(217, 22);
			this.cbxDiagnosticMV110.TabIndex = 0;
			//
			//cbxDiagnosticMV311
			//
			this.cbxDiagnosticMV311.FormattingEnabled = true;
			this.cbxDiagnosticMV311.Location = new System.Drawing.Point(650, 29);
			this.cbxDiagnosticMV311.Name = "cbxDiagnosticMV311";
			this.cbxDiagnosticMV311.Size = new System.Drawing.Size(217, 22);
			this.cbxDiagnosticMV311.TabIndex = 0;
			//
			//lblRasStat
			//
			this.lblRasStat.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lblRasStat.AutoSize = true;
			this.lblRasStat.Location = new System.Drawing.Point(1188, 9);
			this.lblRasStat.Name = "lblRasStat";
			this.lblRasStat.Size = new System.Drawing.Size(59, 14);
			this.lblRasStat.TabIndex = 25;
			this.lblRasStat.Text = "lblRasStat";
			//
			//Usrbar1
			//
			this.Usrbar1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Usrbar1.Font = new System.Drawing.Font("Tahoma", 9.0f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Usrbar1.Location = new System.Drawing.Point(3, 748);
			this.Usrbar1.Name = "Usrbar1";
			this.Usrbar1.Size = new System.Drawing.Size(1479, 24);
			this.Usrbar1.TabIndex = 6;
			//
			//ContextMenuStrip1
			//
			this.ContextMenuStrip1.Name = "ContextMenuStrip1";
			this.ContextMenuStrip1.Size = new System.Drawing.Size(61, 4);
			//
			//usrRenrorix
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(7.0f, 14.0f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.TableLayoutPanelAll);
			this.DoubleBuffered = true;
			this.Font = new System.Drawing.Font("Tahoma", 9.0f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Name = "usrRenrorix";
			this.Size = new System.Drawing.Size(1561, 791);
			this.TableLayoutPanelAll.ResumeLayout(false);
			this.Panel4.ResumeLayout(false);
			this.Panel4.PerformLayout();
			this.SplitUpDown.Panel1.ResumeLayout(false);
			this.SplitUpDown.Panel2.ResumeLayout(false);
			this.SplitUpDown.ResumeLayout(false);
			this.SpliRenrorixDisplay.Panel1.ResumeLayout(false);
			this.SpliRenrorixDisplay.Panel2.ResumeLayout(false);
			this.SpliRenrorixDisplay.ResumeLayout(false);
			this.SplitRenrorix.Panel1.ResumeLayout(false);
			this.SplitRenrorix.Panel2.ResumeLayout(false);
			this.SplitRenrorix.ResumeLayout(false);
			this.GroupBoxMenu.ResumeLayout(false);
			this.GroupBoxMenu.PerformLayout();
			this.PanelMenu.ResumeLayout(false);
			this.PanelMenu.PerformLayout();
			this.TableLayoutPanelConsolRenrorix.ResumeLayout(false);
			this.TableLayoutPanelConsolRenrorix.PerformLayout();
			this.GroupBox5.ResumeLayout(false);
			this.GroupBox5.PerformLayout();
			this.Panel1.ResumeLayout(false);
			this.PanelDisplay.ResumeLayout(false);
			this.TableLayoutPanel1.ResumeLayout(false);
            this.TabCtrlRenrorix.ResumeLayout(false);
			this.TabPageCongigFiles.ResumeLayout(false);
			this.TabPageDatalogger.ResumeLayout(false);
			this.GroupBox12.ResumeLayout(false);
			this.GroupBox3.ResumeLayout(false);
			this.GroupBox3.PerformLayout();
			this.GroupBox1.ResumeLayout(false);
			this.GroupBox1.PerformLayout();
			this.GroupBox4.ResumeLayout(false);
			this.GroupBox4.PerformLayout();
			this.GroupBox6.ResumeLayout(false);
			this.GroupBox6.PerformLayout();
			this.GroupBox2.ResumeLayout(false);
			this.GroupBox2.PerformLayout();
			this.TabPageDebug.ResumeLayout(false);
			this.TabPageDebug.PerformLayout();
			this.GroupBox9.ResumeLayout(false);
			this.GroupBox9.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudH)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudW)).EndInit();
			this.GroupBox7.ResumeLayout(false);
			this.GroupBox7.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.by)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.bx)).EndInit();
			this.GroupBox8.ResumeLayout(false);
			this.GroupBox8.PerformLayout();
			this.TabPageLog.ResumeLayout(false);
			this.TabPageLog.PerformLayout();
			this.TabPageRas.ResumeLayout(false);
			this.TableLayoutPanel2.ResumeLayout(false);
			this.TableLayoutPanel2.PerformLayout();
			this.TAbPageRasHandles.ResumeLayout(false);
			this.TabPage1.ResumeLayout(false);
			this.TableLayoutPanel3.ResumeLayout(false);
			this.GroupBox11.ResumeLayout(false);
			this.GroupBox10.ResumeLayout(false);
			this.GroupBox10.PerformLayout();
			this.TabPageDiagnostic.ResumeLayout(false);
			this.TabPageDiagnostic.PerformLayout();
			this.GroupBox13.ResumeLayout(false);
			this.GroupBox13.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
