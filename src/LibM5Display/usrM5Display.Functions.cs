/*
 * A WinForms user control that shows a display picture with a collapsible
 * communications-statistics panel beside it. Its child-control properties attach each control's
 * event handler when a control is assigned, and detach it from the control being replaced. On the
 * first Load it clears the statistics labels, builds lookup tables, loads the base picture, and
 * copies the saved UDP-timeout and RAS-log settings into both fields and controls. SaveImage
 * exports the current picture as PNGs: the whole image, its four 128x64 quadrants, and bordered
 * copies of each. Most methods catch their own exceptions and pass them to MsgErr.
 */
using LibM5Display.My;
using Microsoft.VisualBasic;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace LibM5Display;

/// <summary>
/// Display emulatore Renrorix
/// </summary>
public partial class usrM5Display : System.Windows.Forms.UserControl
{
	/// <summary>
	/// The setter detaches NumericUpDown2_ValueChanged from the old control before storing the new
	/// one, then attaches it to the new one. Swapping controls therefore never leaves the handler
	/// on two controls or on one control twice; Synchronized locks the instance for each set.
	/// </summary>
	[DebuggerNonUserCode()]
	internal virtual NumericUpDown nudTimerPrecisonTx
	{
		get
		{
			return _nudTimerPrecisonTx;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			EventHandler handler = this.NumericUpDown2_ValueChanged;
			if (_nudTimerPrecisonTx is not null)
			{
				_nudTimerPrecisonTx.ValueChanged -= handler;
			}

			_nudTimerPrecisonTx = value;
			if (_nudTimerPrecisonTx is not null)
			{
				_nudTimerPrecisonTx.ValueChanged += handler;
			}
		}
	}

	[DebuggerNonUserCode()]
	internal virtual GroupBox GroupBox11
	{
		get
		{
			return _GroupBox11;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			_GroupBox11 = value;
		}
	}

	[DebuggerNonUserCode()]
	internal virtual CheckBox CheckBox2
	{
		get
		{
			return _CheckBox2;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			// Same detach-then-attach pattern as above, wiring CheckBox2_CheckedChanged.
			EventHandler handler = this.CheckBox2_CheckedChanged;
			if (_CheckBox2 is not null)
			{
				_CheckBox2.CheckedChanged -= handler;
			}

			_CheckBox2 = value;
			if (_CheckBox2 is not null)
			{
				_CheckBox2.CheckedChanged += handler;
			}
		}
	}

	[DebuggerNonUserCode()]
	internal virtual GroupBox GroupBox12
	{
		get
		{
			return _GroupBox12;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			_GroupBox12 = value;
		}
	}

	[DebuggerNonUserCode()]
	internal virtual NumericUpDown nudTimeoutUdpSec
	{
		get
		{
			return _nudTimeoutUdpSec;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			// The timeout-seconds control is wired to NumericUpDown1_ValueChanged, so a value
			// change here runs that handler.
			EventHandler handler = this.NumericUpDown1_ValueChanged;
			if (_nudTimeoutUdpSec is not null)
			{
				_nudTimeoutUdpSec.ValueChanged -= handler;
			}

			_nudTimeoutUdpSec = value;
			if (_nudTimeoutUdpSec is not null)
			{
				_nudTimeoutUdpSec.ValueChanged += handler;
			}
		}
	}

	[DebuggerNonUserCode()]
	internal virtual Button Button4
	{
		get
		{
			return _Button4;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			EventHandler handler = this.Button4_Click;
			if (_Button4 is not null)
			{
				_Button4.Click -= handler;
			}

			_Button4 = value;
			if (_Button4 is not null)
			{
				_Button4.Click += handler;
			}
		}
	}

	[DebuggerNonUserCode()]
	internal virtual CheckBox chkEnableTimeoutUdp
	{
		get
		{
			return _chkEnableTimeoutUdp;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			// The enable-timeout checkbox is wired to CheckBox3_CheckedChanged, while the
			// reconnect checkbox further down uses CheckBox3_CheckedChanged_1; the handler names
			// don't match the control names.
			EventHandler handler = this.CheckBox3_CheckedChanged;
			if (_chkEnableTimeoutUdp is not null)
			{
				_chkEnableTimeoutUdp.CheckedChanged -= handler;
			}

			_chkEnableTimeoutUdp = value;
			if (_chkEnableTimeoutUdp is not null)
			{
				_chkEnableTimeoutUdp.CheckedChanged += handler;
			}
		}
	}

	[DebuggerNonUserCode()]
	internal virtual Label Label7
	{
		get
		{
			return _Label7;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			_Label7 = value;
		}
	}

	[DebuggerNonUserCode()]
	internal virtual TabPage TabPage5
	{
		get
		{
			return _TabPage5;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			_TabPage5 = value;
		}
	}

	[DebuggerNonUserCode()]
	internal virtual Label lblLastErr
	{
		get
		{
			return _lblLastErr;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			_lblLastErr = value;
		}
	}

	[DebuggerNonUserCode()]
	internal virtual Label lblNumErr
	{
		get
		{
			return _lblNumErr;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			_lblNumErr = value;
		}
	}

	[DebuggerNonUserCode()]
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

	[DebuggerNonUserCode()]
	internal virtual TextBox tctPathRas
	{
		get
		{
			return _tctPathRas;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			// Every text edit of the RAS log path raises tctPathRas_TextChanged, including the
			// assignment made during Load.
			EventHandler handler = this.tctPathRas_TextChanged;
			if (_tctPathRas is not null)
			{
				_tctPathRas.TextChanged -= handler;
			}

			_tctPathRas = value;
			if (_tctPathRas is not null)
			{
				_tctPathRas.TextChanged += handler;
			}
		}
	}

	[DebuggerNonUserCode()]
	internal virtual CheckBox chkRasLogToFile
	{
		get
		{
			return _chkRasLogToFile;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			EventHandler handler = this.chkRasLogToFile_CheckedChanged;
			if (_chkRasLogToFile is not null)
			{
				_chkRasLogToFile.CheckedChanged -= handler;
			}

			_chkRasLogToFile = value;
			if (_chkRasLogToFile is not null)
			{
				_chkRasLogToFile.CheckedChanged += handler;
			}
		}
	}

	[DebuggerNonUserCode()]
	internal virtual Label Label8
	{
		get
		{
			return _Label8;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			_Label8 = value;
		}
	}

	[DebuggerNonUserCode()]
	internal virtual Button Button5
	{
		get
		{
			return _Button5;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			EventHandler handler = this.Button5_Click;
			if (_Button5 is not null)
			{
				_Button5.Click -= handler;
			}

			_Button5 = value;
			if (_Button5 is not null)
			{
				_Button5.Click += handler;
			}
		}
	}

	[DebuggerNonUserCode()]
	internal virtual CheckBox chkReconnectPPPseTimeoutUdp
	{
		get
		{
			return _chkReconnectPPPseTimeoutUdp;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		set
		{
			// Detach-then-attach wiring for the reconnect checkbox, using
			// CheckBox3_CheckedChanged_1.
			EventHandler handler = this.CheckBox3_CheckedChanged_1;
			if (_chkReconnectPPPseTimeoutUdp is not null)
			{
				_chkReconnectPPPseTimeoutUdp.CheckedChanged -= handler;
			}

			_chkReconnectPPPseTimeoutUdp = value;
			if (_chkReconnectPPPseTimeoutUdp is not null)
			{
				_chkReconnectPPPseTimeoutUdp.CheckedChanged += handler;
			}
		}
	}

	public event DisplayMouseClickEventHandler DisplayMouseClick;

	/// <summary>
	/// Eventi su: chkEnableTimeoutUdp, nudTimeoutUdpSec, chkReconnectPPPseTimeoutUdp 
	/// le modifiche nei controlli causano che viene NINIZIALIZZATO il timerTimeout
	/// </summary>
	public event TimeoutUdpDisplayEventHandler TimeoutUdpDisplay;

	public event DisplayLogRasEventHandler DisplayLogRas;

	/// <summary>
	/// Each read reloads the settings from storage before returning the flag, so values saved since
	/// the last read are seen; every access costs a reload.
	/// </summary>
	public bool RasLogEnabled
	{
		get
		{
			MySettingsProperty.Settings.Reload();
			return MySettingsProperty.Settings.enableLogRas;
		}
	}

	/// <summary>
	/// Reloads the settings on every read, like RasLogEnabled.
	/// </summary>
	public string RasLogPath
	{
		get
		{
			MySettingsProperty.Settings.Reload();
			return MySettingsProperty.Settings.pathRasLog;
		}
	}

	#region Public OPZIONI
	/// <summary>
	/// Plain backing-field property; no range check is applied to the milliseconds value.
	/// </summary>
	public int TimerPrecisionTx_ms
	{
		get
		{
			return _timerPrecisionTxms;
		}

		set
		{
			_timerPrecisionTxms = value;
		}
	}

	/// <summary>
	///     Esegui l'aggiornamento del display con gli ultimi dati ricevuti
	/// </summary>
	public bool EseguiSendDiplay
	{
		get
		{
			return _eseguiSendDiplay;
		}

		set
		{
			_eseguiSendDiplay = value;
			// The field is stored first, then mirrored onto chkEsegui through the LibClassSafe
			// helper used for control updates throughout this file.
			LibClassSafe.classSafe.ChekboxCheked(value, chkEsegui);
		}
	}

	/// <summary>
	///     Imposta il default UDPsockeTimeout in base alla connessione
	/// </summary>
	private int UDPsockeTimeoutDEFAULT(LibConnectionType.ClassConnection connType)
	{
		// Starts at 0, so if reading connType throws (for example when it is null) the caught
		// error leaves 0 as the result.
		int tempUDPsockeTimeoutDEFAULT = default;
		try
		{
			// Only USB connections get the USB timeout; every other connection type gets the
			// general default.
			if (connType.TipoCon == LibConnectionType.ClassConnection.enumTipoConn.USB)
			{
				tempUDPsockeTimeoutDEFAULT = _UDPsockeTimeoutUSB;
			}
			else
			{
				tempUDPsockeTimeoutDEFAULT = _UDPsockeTimeoutDEFAULT;
			}
		}
		catch (Exception ex)
		{
			MsgErr(ex);
		}

		return tempUDPsockeTimeoutDEFAULT;
	}
	#endregion

	#region Public
	/// <summary>
	/// Visualizza la finestra di modifica dei colori del display
	/// </summary>
	public void ShowDialogChangeColor()
	{
		try
		{
			// The dialog gets a reference to this control and is shown modeless and topmost, so
			// Show returns at once and the caller is not blocked.
			var tempDialogColor = new DialogColor();

			tempDialogColor.display = this;
			tempDialogColor.TopMost = true;
			tempDialogColor.Show();
		}
		catch (Exception ex)
		{
			MsgErr(ex);
		}
	}
	#endregion

	#region Event Handler

	/// <summary>
	/// Caricata UserControl
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
	private bool _caricato;

	private void usrM5Display_Load(object sender, EventArgs e)
	{
		// Mono raises Load again whenever the control's window is made anew (a parent's border
		// changing, for one); the screen's buffers are set up once.
		if (_caricato)
			return;
		// The flag is set before the try, so if setup throws part-way, a later Load will not run
		// it again.
		_caricato = true;
		try
		{
			Errbuff.lblLastErr = lblLastErr;
			Errbuff.lblNumErr = lblNumErr;

			PictureBoxDisplay1.Dock = DockStyle.Fill;
			SplitContainer1.Dock = DockStyle.Fill;

			// Starts with the statistics panel collapsed and _showStatistic false, so the first
			// ToggleStatistics call opens the panel.
			ShowStatistics(false);

			init("usrM5Display_Load");

			loadDisp("usrM5Display_Load");

			// Reloads the settings so the values below are the ones currently stored.
			MySettings.Default.Reload();

			// The settings go into the control's own properties first and are then shown in the
			// controls. Setting a control to a value different from its current one raises the
			// handler wired in that control's property setter.
			EnableTimeoutUdp = MySettings.Default.EnableTimeoutUdp;
			TimeoutUdpDisplaySec = MySettings.Default.TimeoutUdpSec;
			ReconnectPPPseTimeoutUdp = MySettings.Default.ReconnectPPPseTimeoutUdp;

			chkEnableTimeoutUdp.Checked = MySettings.Default.EnableTimeoutUdp;
			// NumericUpDown throws ArgumentOutOfRangeException for a value outside its
			// Minimum..Maximum. The catch then takes over, and the remaining assignments and log
			// lines are skipped.
			nudTimeoutUdpSec.Value = (decimal)MySettings.Default.TimeoutUdpSec;
			chkReconnectPPPseTimeoutUdp.Checked = MySettings.Default.ReconnectPPPseTimeoutUdp;
			chkRasLogToFile.Checked = MySettings.Default.enableLogRas;
			tctPathRas.Text = MySettings.Default.pathRasLog;

			log.Print("EnableTimeoutUdp: " + chkEnableTimeoutUdp.Checked);
			log.Print("TimeoutUdpSec: " + nudTimeoutUdpSec.Value);
			log.Print("ReconnectPPPseTimeoutUdp: " + chkReconnectPPPseTimeoutUdp.Checked);
			log.Print("EnableLogRas: " + chkRasLogToFile.Checked);
			log.Print("PathRasLog: " + MySettings.Default.pathRasLog);
		}
		catch (Exception ex)
		{
			MsgErr(ex);
		}
	}

	#endregion

	#region Funzioni Pubbliche

	/// <summary>
	/// Aggiunge il tasto a GestioneTasti e passa al focus successivo
	/// </summary>
	/// <param name="vfByteKeyMSB"></param>
	/// <param name="vfByteKeyLSB"></param>
	/// <remarks>
	/// Rev: 08/01/07
	/// </remarks>
	public void setValTasti(byte vfByteKeyMSB, byte vfByteKeyLSB)
	{
		try
		{
			// Failures here go only to debug output, not to MsgErr, so nothing shows in the error
			// labels.
			GestioneTasti.Add(vfByteKeyMSB, vfByteKeyLSB);
			// ripristino lo stato per il prossimo tasto premuto
			nextfocus();
		}
		catch (Exception ex)
		{
			Debug.WriteLine(ex.Message);
		}
	}

	/// <summary>
	/// Mostra o nasconnde le statistiche di comunicazione
	/// </summary>
	/// <param name="Onoff"></param>
	public void ShowStatistics(bool Onoff)
	{
		try
		{
			// The flag is recorded so ToggleStatistics can read the state back; showing the
			// statistics means un-collapsing Panel2.
			_showStatistic = Onoff;
			SplitContainer1.Panel2Collapsed = !Onoff;
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Writes every file into a new folder named by the current time in the form
	/// dd-MM-yyyy_HH.mm.ss. It returns true once all writes succeed, and false after MsgErr if any
	/// step throws; files written before the failure are left in place.
	/// </summary>
	public bool SaveImage(int bordox, int bordoy, int w, int h)
	{
		string progCond1basepath;
		DateTime dataora;
		string conndt;
		string sFileName;
		string sFileName1;
		string sPath;
		string progCond1Path;
		string progCond1ImgA;
		string progCond1ImgA_png;
		string progCond1ImgB_png;
		string progCond1ImgC_png;
		string progCond1ImgD_png;
		string progCond1ImgA1_png;
		string progCond1ImgB1_png;
		string progCond1ImgC1_png;
		string progCond1ImgD1_png;

		Bitmap tempImageA;
		Bitmap tempImageB;
		Bitmap tempImageC;
		Bitmap tempImageD;
		Bitmap fullImage;

		Bitmap borderedA;
		Bitmap borderedB;
		Bitmap borderedC;
		Bitmap borderedD;
		Bitmap bordered;

		try
		{
			progCond1basepath = @"c:\temp\Renrorix\";
			dataora = DateAndTime.Now;
			// Dots separate the time parts because a colon is not allowed in Windows file names.
			conndt = Strings.Format(dataora, "dd-MM-yyyy") + "_" + Strings.Format(dataora, "HH.mm.ss");

			sFileName = "DisplayM5_" + conndt + ".png";
			sFileName1 = "DisplayM5_" + conndt + "_1.png";
			sPath = MyProject.Computer.FileSystem.CombinePath(progCond1basepath, conndt);
			progCond1Path = "";
			progCond1ImgA = "";
			progCond1ImgA_png = MyProject.Computer.FileSystem.CombinePath(sPath, "DisplayM5_A_" + conndt + ".png");
			progCond1ImgB_png = MyProject.Computer.FileSystem.CombinePath(sPath, "DisplayM5_B_" + conndt + ".png");
			progCond1ImgC_png = MyProject.Computer.FileSystem.CombinePath(sPath, "DisplayM5_C_" + conndt + ".png");
			progCond1ImgD_png = MyProject.Computer.FileSystem.CombinePath(sPath, "DisplayM5_D_" + conndt + ".png");
			progCond1ImgA1_png = MyProject.Computer.FileSystem.CombinePath(sPath, "DisplayM5_A_" + conndt + "_1.png");
			progCond1ImgB1_png = MyProject.Computer.FileSystem.CombinePath(sPath, "DisplayM5_B_" + conndt + "_1.png");
			progCond1ImgC1_png = MyProject.Computer.FileSystem.CombinePath(sPath, "DisplayM5_C_" + conndt + "_1.png");
			progCond1ImgD1_png = MyProject.Computer.FileSystem.CombinePath(sPath, "DisplayM5_D_" + conndt + "_1.png");

			// CreateDirectory also creates any missing parent folders of sPath.
			if (!MyProject.Computer.FileSystem.DirectoryExists(sPath))
			{
				MyProject.Computer.FileSystem.CreateDirectory(sPath);
			}

			progCond1Path = MyProject.Computer.FileSystem.CombinePath(sPath, sFileName);
			progCond1ImgA = MyProject.Computer.FileSystem.CombinePath(sPath, sFileName1);

			// The picture is saved unchanged first; a null Image throws here and nothing else is
			// written.
			PictureBoxDisplay1.Image.Save(progCond1Path, ImageFormat.Png);

			tempImageA = new Bitmap(w, h);
			tempImageB = new Bitmap(w, h);
			tempImageC = new Bitmap(w, h);
			tempImageD = new Bitmap(w, h);
			fullImage = new Bitmap(256, 128);

			// A clone gives the bordering step its own copy to draw from instead of the live
			// picture.
			fullImage = (Bitmap)PictureBoxDisplay1.Image.Clone();

			// CropImage gets a separate clone and fills the four w by h tiles through their ref
			// parameters.
			CropImage((Bitmap)PictureBoxDisplay1.Image.Clone(), ref tempImageA, ref tempImageB, ref tempImageC, ref tempImageD);

			// The checked block makes an overflowing size throw OverflowException, which is caught
			// and gives false. With w=128 and bordox=4, each bordered tile is 128+8 = 136 pixels
			// wide.
			checked
			{
				borderedA = new Bitmap(w + (2 * bordox), h + (2 * bordoy));
				borderedB = new Bitmap(w + (2 * bordox), h + (2 * bordoy));
				borderedC = new Bitmap(w + (2 * bordox), h + (2 * bordoy));
				borderedD = new Bitmap(w + (2 * bordox), h + (2 * bordoy));
				bordered = new Bitmap(256 + (2 * bordox), 128 + (2 * bordoy));
			}

			// Each tile is drawn offset by the border into its larger canvas. A new Bitmap starts
			// with all pixels zero (transparent), so the border stays transparent.
			bordoImage(ref tempImageA, ref borderedA, w, h, bordox, bordoy);
			bordoImage(ref tempImageB, ref borderedB, w, h, bordox, bordoy);
			bordoImage(ref tempImageC, ref borderedC, w, h, bordox, bordoy);
			bordoImage(ref tempImageD, ref borderedD, w, h, bordox, bordoy);
			bordoImage(ref fullImage, ref bordered, 256, 128, bordox, bordoy);

			// Plain tiles get the base names and bordered tiles the "_1" names; the bordered full
			// image goes to the sFileName1 path in the same folder.
			tempImageA.Save(progCond1ImgA_png, ImageFormat.Png);
			tempImageB.Save(progCond1ImgB_png, ImageFormat.Png);
			tempImageC.Save(progCond1ImgC_png, ImageFormat.Png);
			tempImageD.Save(progCond1ImgD_png, ImageFormat.Png);

			borderedA.Save(progCond1ImgA1_png, ImageFormat.Png);
			borderedB.Save(progCond1ImgB1_png, ImageFormat.Png);
			borderedC.Save(progCond1ImgC1_png, ImageFormat.Png);
			borderedD.Save(progCond1ImgD1_png, ImageFormat.Png);

			bordered.Save(progCond1ImgA, ImageFormat.Png);
			return true;
		}
		catch (Exception ex)
		{
			MsgErr(ex);
		}

		return default;
	}

	private void bordoImage(ref Bitmap src, ref Bitmap dest, int w, int h, int bordox, int bordoy)
	{
		try
		{
			// Takes the w by h region at the source's origin and draws it at (bordox, bordoy) at
			// the source's own size. With w=128, h=64, bordox=4 and bordoy=2, the tile covers
			// (4,2) to (132,66) in a 136x68 canvas. The Graphics is disposed in the finally block.
			var srcRect = new Rectangle(0, 0, w, h);
			var g = Graphics.FromImage(dest);
			try
			{
				g.DrawImage(src, new Rectangle(bordox, bordoy, src.Width, src.Height), srcRect, GraphicsUnit.Pixel);
			}
			finally
			{
				if (g is not null)
				{
					((IDisposable)g).Dispose();
				}
			}
		}
		catch (Exception ex)
		{
			MsgErr(ex);
		}
	}

	/// <summary>
	/// Splits the 256x128 image into a 2x2 grid of 128x64 tiles: A top-left, B top-right, C
	/// bottom-left, D bottom-right.
	/// </summary>
	private bool CropImage(Bitmap src, ref Bitmap ImA, ref Bitmap ImB, ref Bitmap ImC, ref Bitmap ImD)
	{
		Rectangle cropRect;
		Rectangle cropRect1;
		Rectangle cropRect2;
		Rectangle cropRect3;
		bool CropImage = default;
		try
		{
			// Set rectangle coordinates and size
			// StartX, StartY, Width, height
			cropRect = new Rectangle(0, 0, 128, 64);
			cropRect1 = new Rectangle(128, 0, 128, 64);
			cropRect2 = new Rectangle(0, 64, 128, 64);
			cropRect3 = new Rectangle(128, 64, 128, 64);

			// Draw 'new' image from 'old' image cropping
			_DrawCropImg(ref src, ref ImA, ref cropRect);
			_DrawCropImg(ref src, ref ImB, ref cropRect1);
			_DrawCropImg(ref src, ref ImC, ref cropRect2);
			_DrawCropImg(ref src, ref ImD, ref cropRect3);
			CropImage = true;
		}
		catch (Exception ex)
		{
			MsgErr(ex);
		}

		return CropImage;
	}

	private void _DrawCropImg(ref Bitmap src, ref Bitmap Img, ref Rectangle cropRect)
	{
		try
		{
			// StartX, StartY, Width, height
			var destRect = new Rectangle(0, 0, Img.Width, Img.Height);

			// Draw 'new' image from 'old' image cropping
			var g = Graphics.FromImage(Img);
			try
			{
				g.DrawImage(src, destRect, cropRect, GraphicsUnit.Pixel);
			}
			finally
			{
				if (g is not null)
				{
					((IDisposable)g).Dispose();
				}
			}
		}
		catch (Exception ex)
		{
			MsgErr(ex);
		}
	}

	/// <summary>
	/// Attiva o disattiva le statistiche in base a ShowStatistic
	/// Ritorna lo stato transquitto
	/// </summary>
	/// <returns></returns>
	public bool ToggleStatistics()
	{
		// Flips the panel through ShowStatistics and returns the new state read back from
		// _showStatistic; it returns false if an exception is caught.
		bool ToggleStatistics = default;

		try
		{
			if (_showStatistic)
			{
				ShowStatistics(false);
			}
			else
			{
				ShowStatistics(true);
			}

			ToggleStatistics = _showStatistic;
		}
		catch (Exception ex)
		{
			MsgErr(ex);
		}

		return ToggleStatistics;
	}
	#endregion

	#region ZOOM
	/// <summary>
	/// ENUM per lo zoom del display
	/// </summary>
	public enum enumZoomDislpaly
	{
		/// <summary>
		/// Zoom
		/// </summary>
		Zoom,
		/// <summary>
		/// Strecth
		/// </summary>
		Strecth
	} // Zoom e StretchImage 

	/// <summary>
	/// The field is stored before the mode is applied. Zoom keeps the picture's aspect ratio;
	/// Strecth fills the control and may distort it.
	/// </summary>
	public enumZoomDislpaly ZoomDislpaly
	{
		get
		{
			return _ZoomDislpaly;
		}

		set
		{
			_ZoomDislpaly = value;
			try
			{
				switch (value)
				{
					case enumZoomDislpaly.Zoom:
						{
							PictureBoxDisplay1.SizeMode = PictureBoxSizeMode.Zoom;
							break;
						}

					case enumZoomDislpaly.Strecth:
						{
							PictureBoxDisplay1.SizeMode = PictureBoxSizeMode.StretchImage;
							break;
						}
				}
			}
			catch (Exception ex)
			{
				MsgErr(ex);
			}
		}
	}
	#endregion

	#region Subroutine Private

	/// <summary>
	/// Inizializzazzione dello schermo
	/// </summary>
	/// <param name="desc"></param>
	private void init(string desc)
	{
		try
		{
			// Blanks every statistics label through the LibClassSafe helper before anything else
			// is initialised.
			LibClassSafe.classSafe.ControlText("", lblConverterTimeoutRequest);
			LibClassSafe.classSafe.ControlText("", lblPcTimeoutRequest);
			LibClassSafe.classSafe.ControlText("", lblTimeTraCmdsTx);
			LibClassSafe.classSafe.ControlText("", lblFVIDcorrotto);
			LibClassSafe.classSafe.ControlText("", lblTimeoutRxUdpFrames_ms);
			LibClassSafe.classSafe.ControlText("", lblTastoInviato);
			LibClassSafe.classSafe.ControlText("", lblTastoRicevuto);
			LibClassSafe.classSafe.ControlText("", lblNbytesUdp);
			LibClassSafe.classSafe.ControlText("", lblSFDexpansionTime);
			LibClassSafe.classSafe.ControlText("", lblTimeCompleteRx);
			LibClassSafe.classSafe.ControlText("", lblTimeoutUdp);
			LibClassSafe.classSafe.ControlText("", lblCmdProcessingTime);
			LibClassSafe.classSafe.ControlText("", lblWaitFrame);
			LibClassSafe.classSafe.ControlText("", lblMaxTimePrintFvid);
			LibClassSafe.classSafe.ControlText("", lblDisplayProcessingTime);
			LibClassSafe.classSafe.ControlText("", lblNbytesUdpAvailable);
			LibClassSafe.classSafe.ControlText("", lblBuffTx);
			LibClassSafe.classSafe.ControlText("", lblnumFVIDrx);
			LibClassSafe.classSafe.ControlText("", lblBuffRx);
			LibClassSafe.classSafe.ControlText("", lblUdpSocket);

			// The lookup tables are built before the base picture is loaded.
			Initexp2();
			// Chinese uses its own variant of the 256x128 base picture; every other language uses
			// the default one.
			if (LibM5Language.ClassLingua.Language == LibM5Language.ClassLingua.enumLingua.Chinese)
			{
				LibClassSafe.classSafe.Image(My.Resources.Resources.Display_256_128_ch, PictureBoxDisplay1);
			}
			else
			{
				LibClassSafe.classSafe.Image(My.Resources.Resources.Display_256_128, PictureBoxDisplay1);
			}

			firstTimeRx = true;
		}
		catch (Exception ex)
		{
			MsgErr(ex);
		}
	}

	/// <summary>
	/// Inizializza gli array exp2, idx768 e indexa
	/// </summary>
	/// <remarks>rev:21-12-06</remarks>
	private void Initexp2()
	{
		try
		{
			int i;
			int b;

			// _exp2[i] holds 2^i, giving 1, 2, 4 … 128, the largest of which still fits a byte.
			// Math.Round makes the conversion from the double result exact, and _idx768[i] runs 0,
			// 768 … 5376.
			for (i = 0; i <= 7; i++)
			{
				_exp2[i] = checked((byte)Math.Round(Math.Pow(2D, i)));
				_idx768[i] = checked(i * 768);
			}

			for (i = 0; i <= 15; i++)
			{
				for (b = 0; b <= 255; b++)
				{
					// The value is 3(b+1) + 6144i − 1, where 768 = 3·256 and 6144 = 8·768. For
					// example i=0, b=0 gives 2; i=1, b=255 gives 6911; and i=15, b=255 gives
					// 92927, the largest value.
					_indexa[i, b] = checked(((3 * (b + 1)) + (i * 6144)) - 1);
				}
			}
		}
		catch (Exception ex)
		{
			MsgErr(ex);
		}
	}

	/// <summary>
	/// Mostra lo stato del thread UDP
	/// </summary>
	/// <param name="s"></param>
	private void PrintStatus(string s)
	{
		try
		{
			// Puts the UDP thread status text into lblUdpthStatus through the same LibClassSafe
			// helper.
			LibClassSafe.classSafe.ControlText(s, lblUdpthStatus);
		}
		catch (Exception ex)
		{
			MsgErr(ex);
		}
	}
	#endregion
}
