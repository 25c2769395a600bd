/*
 * Drives one USB-serial adapter through a single FTD2XX_NET.FTDI handle and one
 * System.IO.Ports.SerialPort. The connection methods share one pattern. If the FTDI handle is
 * closed, they either open a fixed location id through FTDI_Open_Com_Direct, or scan with
 * sFTDIGetDevices for the X-series device whose COM port equals vfComPort and then reopen it
 * according to PrgCaller. Most of them close the handle again at the end unless PrgCaller is
 * TESTBENCH. Once open, the code reads card-detect bits from the modem lines or the EEPROM word at
 * cfEE_PerCtrl_Add, can rewrite EEPROM descriptors and checksum, and drives four CBUS pins in
 * bit-bang mode through the CB_state shadow byte. Serial data moves through vfObjSerial into
 * afByteSerialBuffer, and failures surface as return codes, vfCOMErrorHandle text, Module1.MsgErr
 * dialogs and Stampa log lines.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;

namespace M5FlashLib
{
	/// <summary>
	/// Holds its connection state in public fields that callers read after each call:
	/// vfCOMErrorHandle for the failure text, vfStrCOMport for the port found, FTDIConfigured and
	/// Board.BoardConnected for detection results. Most methods catch every exception, build a text
	/// with class name, source, stack trace and message, show it through Module1.MsgErr and return
	/// a failure value instead of throwing.
	/// </summary>
	public class COMHandle
	{
		/// <summary>
		/// Appears as the class name at the head of every formatted exception text.
		/// </summary>
		public const string Name = "COMHandle";

		/// <summary>
		/// Size of both SerialPort driver buffers and of afByteSerialBuffer; fSerialRead refuses a
		/// pending count at or above it.
		/// </summary>
		private const int cfMaxBufferSizeSerialPort = 8192;
		/// <summary>
		/// Length of the device-info array handed to GetDeviceList; the scanning loops index it up
		/// to the count from GetNumberOfDevices.
		/// </summary>
		private const ushort cfMAXFTDIDevice = 30;
		public const ushort cfNOWAITSTATEFORLIST = 0;

		/// <summary>
		/// Initial NewBaudRateValue; NewBaudRateCom multiplies it by 100, so 0xC0 = 192 gives 19200
		/// baud.
		/// </summary>
		private const ushort cfINQ_BR_19200 = 0xC0;

		/// <summary>
		/// Seed of the rolling checksum in fEEPromCheckSumCalc.
		/// </summary>
		private const ushort cfEE_CS_Init = 0xAAAA;

		/// <summary>
		/// EEPROM word index that holds the checksum; it also ends the checksum loop, so only words
		/// below 127 feed it.
		/// </summary>
		private const ushort cfEE_CS_Loc = 127;

		/// <summary>
		/// fEEPromCheckSumCalc jumps from this index straight to cfEE_Data_Landed, so words 18
		/// through 63 are left out of the checksum.
		/// </summary>
		private const ushort cfEE_Data_Jump = 18;

		private const ushort cfEE_Data_Landed = 0x40;

		/// <summary>
		/// EEPROM word indexes used by sFTDIConnection and sFTDIEEPROMConn. The descriptor words at
		/// cfEE_ManDesc_Add, cfEE_ProdDesc_Add and cfEE_SerNumbDesc_Add pack a string's byte length
		/// in the high byte and its byte address, word index times two, in the low byte.
		/// </summary>
		private const ushort cfEE_MaxPower_ConfDescVal_Add = 4;

		private const ushort cfEE_USB_VID_Add = 1;

		private const ushort cfEE_USB_PID_Add = 2;

		private const ushort cfEE_PerCtrl_Add = 5;

		private const ushort cfEE_ManDesc_Add = 7;

		private const ushort cfEE_ProdDesc_Add = 8;

		private const ushort cfEE_SerNumbDesc_Add = 9;

		private const ushort cfEE_CBUS01_Add = 13;

		private const ushort cfEE_CBUS23_Add = 14;

		/// <summary>
		/// First word of the string area that sFTDIEEPROMConn clears for cf_StringDescLen words
		/// (0x50 through 0x7B) and rebuilds with manufacturer, product and serial strings in that
		/// order.
		/// </summary>
		private const ushort cfEE_Manufacturer_Add = 0x50;

		private const ushort cfEE_Product_Add = 0x55;

		/// <summary>
		/// Bit 3 mask applied to the word at cfEE_PerCtrl_Add; sFTDIConnection rejects the EEPROM
		/// when this bit is set, and sFTDIEEPROMConn clears it with 0xFFF7.
		/// </summary>
		private const byte cf_GPIOMode = 8;

		/// <summary>
		/// Value each CBUS byte must hold for sFTDIConnection to count the pin as GPIO;
		/// cf_GPIOModeWord packs it into both bytes (0x0808) so one EEPROM word sets two pins.
		/// </summary>
		private const ushort cf_GPIOModeLo = 8;
		private const ushort cf_GPIOModeHi = 0x800;
		private const ushort cf_GPIOModeWord = 0x808;

		/// <summary>
		/// Return codes of sFTDIGetDevices and FTDI_Open_Com_Direct. Each value is also the index
		/// of its text in ca_ErrorConn, which is why callers compare a code with
		/// ca_ErrorConn.Length before indexing.
		/// </summary>
		private const byte cf_WAIT_LIST = 0x00;
		private const byte cf_OK = 0x01;
		private const byte cf_ERR_DEV = 0x02;
		private const byte cf_ERR_CON = 0x03;
		private const byte cf_ERR_FTDI = 0x04;
		private const byte cf_ERR_LIST = 0x05;
		private const byte cf_ERR_SER = 0x06;
		private const byte cf_ERR_NOUSB = 0x07;
		private const byte cf_ERR_LOCID = 0x08;
		private const byte cf_ERR_COMPORT = 0x09;


		/// <summary>
		/// Bits of the four driven lines inside the low nibble of CB_state. They equal 1, 2, 4 and
		/// 8, so the PinsSet cases labelled cf_BIT_RI and cf_BIT_DSR match cf_PC7_Pin and
		/// cf_MD_Pin.
		/// </summary>
		private const byte cf_PC7_Pin = 0x01;
		private const byte cf_MD_Pin = 0x02;
		private const byte cf_RES_2_Pin = 0x04;
		private const byte cf_RES_1_Pin = 0x08;

		private const byte cf_CBUSLo = 0x00;
		private const byte cf_CBUSHi = 0x01;
		/// <summary>
		/// Mode value passed to SetBitMode for CBUS bit-bang; cf_CBUSMaskCBusOut fills the high
		/// nibble of the mask byte so all four CBUS pins act as outputs.
		/// </summary>
		private const byte cf_CBUSBitBangMode = 0x20;
		private const byte cf_CBUSMaskCBusOut = 0xF0;

		/// <summary>
		/// Line bits in the byte GetModemStatus returns.
		/// </summary>
		private const byte cf_RI = 0x40;
		private const byte cf_DSR = 0x20;
		private const byte cf_DCD = 0x80;
		private const byte cf_CTS = 0x10;

		/// <summary>
		/// Inversion bits of the same four lines in the EEPROM word at cfEE_PerCtrl_Add; cf_DPC_SN
		/// is bit 3, the bit cf_GPIOMode tests.
		/// </summary>
		private const ushort cf_DPC_SN = 0x08;
		private const ushort cf_DPC_RI = 0x8000;
		private const ushort cf_DPC_DSR = 0x2000;
		private const ushort cf_DPC_DCD = 0x4000;
		private const ushort cf_DPC_CTS = 0x0800;

		/// <summary>
		/// Bit layout of the card-pin result built by fGetModemStatus, fCardDetect and
		/// fCardDetectUnpr: RI, DSR, DCD and CTS map to bits 0 to 3.
		/// </summary>
		private const ushort cf_BIT_RI = 0x0001;
		private const ushort cf_BIT_DSR = 0x0002;
		private const ushort cf_BIT_DCD = 0x0004;
		private const ushort cf_BIT_CTS = 0x0008;

		private const ushort cf_StartString = 0x300; //In order to store strings, you need, for each string, to write two value: the first is the String Length in bytes + 2 bytes (for length word itself), the second contains the ansi string code. The location 0x300 signs the beginning of the string store area.

		private const ushort cf_StringDescLen = 44; //Actual Strings length

		private const ushort cf_ManufLen = 17; //17 char max
		/// <summary>
		/// Eight-character prefix that marks a configured adapter: the open and scan paths compare
		/// the first eight characters of the device description with it, and sFTDIEEPROMConn writes
		/// it as the manufacturer string.
		/// </summary>
		private const string cf_Manufacturer = "MELMEMEX";

		private const ushort cf_ProductLen = 18; //17 char max

		private const ushort cf_SerNumbLen = 9; //8 char max


		/// <summary>
		/// Text per return code, indexed by the cf_ code value: index 0 belongs to cf_WAIT_LIST, 1
		/// to cf_OK and 9 to cf_ERR_COMPORT, ten entries in all.
		/// </summary>
		public string[] ca_ErrorConn = new string[] { "IDLE",
							"OK",
							"Device not selected",
							"FTDI chip GetNumberOfDevices() error",
							"No FTDI X Series chip connected",
							"FTDI chip GetDeviceList() error",
							"FTDI chip vfLocalIDDevice() error",
							"FTDI chip no usb device connected error",
							"FTDI chip local id error",
							"FTDI chip COM port error"};

		private System.IO.Ports.SerialPort _vfObjSerial;
		/// <summary>
		/// Only the setter carries MethodImplOptions.Synchronized, so assignments take the instance
		/// lock while reads do not. sKillSerialPort sets it to null, after which the methods with
		/// null checks do nothing.
		/// </summary>
		private System.IO.Ports.SerialPort vfObjSerial
		{
			get => _vfObjSerial;
			[MethodImpl(MethodImplOptions.Synchronized)]
			set => _vfObjSerial = value;
		}

		private int vfIntBufferStart;
		private int vfIntBufferEnd;
	

		/// <summary>
		/// COM port name that GetCOMPort reported for the last device opened or matched; the
		/// connection methods copy it into vfCOMProgressHandle.
		/// </summary>
		public string vfStrCOMport;                                               // Serial Connection

		public bool vfBolConnOpen;                                                                          // Serial Connection
		/// <summary>
		/// Baud rate in hundreds, applied by NewBaudRateCom.
		/// </summary>
		public ushort NewBaudRateValue;

		/// <summary>
		/// Port name the scan in sFTDIGetDevices must match exactly; sFTDIConnection and
		/// sFTDICardDetect fail early when it is null or empty.
		/// </summary>
		public string vfComPort;                                                                            //UI User Control
		/// <summary>
		/// Receive buffer of cfMaxBufferSizeSerialPort bytes; fSerialRead clears it and fills it
		/// from index 0 on every call.
		/// </summary>
		public byte[] afByteSerialBuffer;
		public string vfFTDICBusConfig;                                                                     //UI User Control
		public uint SelCOMDeviceID;                                                                         // Selected COM device
		public string SelCOMSerialNumberStr;

		public string SelCOMManufacturerStr;

		/// <summary>
		/// Set when the device description starts with cf_Manufacturer; read back through
		/// IsFTDIconfigured.
		/// </summary>
		public bool FTDIConfigured;

		/// <summary>
		/// Result of the EEPROM layout check in sFTDIConnection.
		/// </summary>
		public bool vfFTDICEEPROM_OK;                                                                       //UI User Control
		public string vfFTDIProductName;                                                                    //UI User Control
		/// <summary>
		/// Poll counter shared by sFTDIGetDevices and FTDI_Open_Com_Direct: each listing call
		/// raises it and returns cf_WAIT_LIST until it reaches the caller's limit, then resets it,
		/// and every error path also resets it to zero.
		/// </summary>
		private uint vfWaitStateList;

		/// <summary>
		/// When true, the open paths call FTDI_Open_Com_Direct with FTDI_LocID instead of scanning
		/// the device list for vfComPort.
		/// </summary>
		public bool COM_Fixed;

		/// <summary>
		/// Picks how a found device is reopened by the scans and connection methods, and whether
		/// the handle is closed at the end of a call.
		/// </summary>
		public EnumProgramCaller PrgCaller;

		/// <summary>
		/// Index into FTDI_Dev_List of the device chosen by a RENRORIX_RESET or FLASH_BOOT scan;
		/// the connection methods reopen FTDI_Dev_List[FTDI_Index] by description.
		/// </summary>
		public uint FTDI_Index;

		/// <summary>
		/// Location id used for TESTBENCH reopens and for COM_Fixed opens; FTDI_Load_LocID can
		/// supply it, and many failure paths reset it to 0.
		/// </summary>
		public uint FTDI_LocID;

		/// <summary>
		/// Single native handle for every FTDI call; only one device can be open through it, so
		/// each scan closes it before trying the next device.
		/// </summary>
		private FTD2XX_NET.FTDI FTDI_Obj;
		/// <summary>
		/// Reallocated with cfMAXFTDIDevice entries by every scan; the connection methods read it
		/// by FTDI_Index after sFTDIGetDevices has filled it.
		/// </summary>
		private FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[] FTDI_Dev_List;

		/// <summary>
		/// Shadow of the CBUS bit-bang byte, high nibble directions and low nibble levels. PinsSet
		/// edits it in memory and FTDIWritePinSet sends it, so a pin change takes effect only after
		/// both calls.
		/// </summary>
		private byte CB_state;


		/// <summary>
		/// Last formatted error, set in the catch blocks and by fBolOpenPort on
		/// UnauthorizedAccessException.
		/// </summary>
		private string vfStrErrorString;
		/// <summary>
		/// Readable reason for the last failed connection, pin or read call.
		/// </summary>
		public string vfCOMErrorHandle;                                                                //UI Control
		public string vfCOMProgressHandle;                                                           //UI Control
		/// <summary>
		/// COM ports found by fFTDISearchCom, filled from index 0; vfCOMReportNum says how many
		/// entries are valid.
		/// </summary>
		public string[] vfCOMReport;
		public int vfCOMReportNum;                                                                          //UI Control

		/// <summary>
		/// Image of EEPROM words 0 to 127; sFTDIEEPROMConn reads 0 to 126 into it, edits it and
		/// writes the checksum to word 127.
		/// </summary>
		private UInt16[] vfEEPromDataBuffer;
		/// <summary>
		/// Checksum of the edited image, written to cfEE_CS_Loc.
		/// </summary>
		private UInt16 vfEEPromCheckSum;
		private UInt16 vfEEPromCheckSumPre;

		/// <summary>
		/// Optional log sink; Log forwards to it and swallows its exceptions.
		/// </summary>
		private StampaDel Stampa;
		
		/// <summary>
		/// Creates the SerialPort and FTD2XX_NET objects up front so the methods can call FTDI_Obj
		/// without null checks; the serial port itself stays closed until fBolOpenPort.
		/// </summary>
		public COMHandle(StampaDel Stampa)
		{
			vfObjSerial = new System.IO.Ports.SerialPort();
			vfIntBufferStart = 0;
			vfIntBufferEnd = 0;
			vfStrCOMport = "";
			NewBaudRateValue = cfINQ_BR_19200;
			vfComPort = null;
			afByteSerialBuffer = new byte[cfMaxBufferSizeSerialPort];
			vfFTDICBusConfig = "";
			vfFTDICEEPROM_OK = false;
			vfFTDIProductName = "";
			vfWaitStateList = 0;
			FTDI_Obj = new FTD2XX_NET.FTDI();
			// 128 words cover indexes 0 through cfEE_CS_Loc.
			vfEEPromDataBuffer = new UInt16[128];
			this.Stampa = Stampa;
			Log("Library version: 1.0.1.5_a");
		}

		/// <summary>
		/// Appends one "port;locid" line to classFile.LocIDfile for every X-series device it can
		/// open by location and query for a COM port, closing the handle after each device. Lines
		/// are only appended; classFile.Init removes the file. Returns true once the device list
		/// was read, even if nothing was written, and false on zero devices or a driver error.
		/// </summary>
		public bool FTDI_Save_LocID()
		{
			uint ftdiDeviceCount = 0;
			FTD2XX_NET.FTDI.FT_STATUS ftStatus = FTD2XX_NET.FTDI.FT_STATUS.FT_OK;

			try
			{
				// Read FTDI Device count
				ftStatus = FTDI_Obj.GetNumberOfDevices(ref ftdiDeviceCount);
				if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
				{
					return false;
				}
				// Returning here also keeps ftdiDeviceCount - 1 in the loop below from wrapping to
				// uint.MaxValue.
				if (ftdiDeviceCount == 0)
				{
					return false;
				}

				FTDI_Dev_List = new FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[cfMAXFTDIDevice];                 // Allocate storage
				ftStatus = FTDI_Obj.GetDeviceList(FTDI_Dev_List);                                    // Get the device list
				if (ftStatus == FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
				{
					for (uint ii = 0; ii <= ftdiDeviceCount - 1; ii++)
					{
						if (FTDI_Dev_List[ii].Type == FTD2XX_NET.FTDI.FT_DEVICE.FT_DEVICE_X_SERIES)
						{
							string COM = "";
							Log("FTDI_Obj.OpenByLocation: " + FTDI_Dev_List[ii].LocId.ToString());
							ftStatus = FTDI_Obj.OpenByLocation(FTDI_Dev_List[ii].LocId);
							if (ftStatus == FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
							{
								COM = FTDI_Dev_List[ii].LocId.ToString();
								string Temp = "";
								ftStatus = FTDI_Obj.GetCOMPort(out Temp);
								if (ftStatus == FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
								{
									classFile.saveLocID(Temp + ";" + COM);
								}
							}
							// Closed whether or not the open succeeded, so the single handle is
							// free for the next device.
							this.FTDI_ObjClose("FTDI_Save_LocID");
						}
					}

					return true;
				}
				else
				{
					return false;
				}
			}
			catch (Exception ex)
			{
				// Same error text layout as every catch block in this class: class name, source,
				// stack trace and message separated by blank lines.
				vfStrErrorString = "Class name: " + Name + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				return false;
			}
		}
		/// <summary>
		/// Looks up the location id stored for a COM port name in classFile.LocIDfile, in the
		/// "port;locid" form FTDI_Save_LocID writes. Blank lines and lines starting with ';' are
		/// skipped. The first line whose first field equals COM and whose second field parses as
		/// uint wins: "COM5;4242" with COM = "COM5" sets LocId to 4242 and returns true. A missing
		/// file throws inside the using block and ends in the catch with false.
		/// </summary>
		public bool FTDI_Load_LocID(string COM, ref uint LocId)
		{
			string Line;
			string[] SplitSt;
			try
			{
				using (System.IO.StreamReader file = new System.IO.StreamReader(classFile.LocIDfile))
				{
					while (!(file.EndOfStream))
					{
						Line = file.ReadLine();
						if (Line != null && Line.Trim() != "" && (Line.IndexOf(';') != 0))
						{
							SplitSt = Line.Split(';');
							if (SplitSt != null && SplitSt.Length >= 2)
							{
								if (SplitSt[0] == COM)
								{
									// TryParse sets LocId to 0 when it fails, and the scan goes on
									// with later lines.
									if (uint.TryParse(SplitSt[1], out LocId))
									{
										return true;
									}
								}
							}
						}
					}
				}
				return false;
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: " + Name + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				return false;
			}
		}
		/// <summary>
		/// Opens the adapter at the given location id and leaves it open on cf_OK. With getList it
		/// first polls the device list, counting waits like sFTDIGetDevices. The adapter counts as
		/// configured when the first eight characters of its description equal cf_Manufacturer.
		/// </summary>
		public byte FTDI_Open_Com_Direct(bool getList, uint vMaxWaitForList, int FTDI_LocID, string caller)
		{
			uint ftdiDeviceCount = 0;
			System.Diagnostics.Stopwatch Timer = new System.Diagnostics.Stopwatch();
			Timer.Reset();
			Timer.Start();

			try
			{
				if (FlashVar.LogDettagliato)
				{
					Log("FTDI_Open_Com_Direct: getList=" + getList.ToString() + ", vMaxWaitForList=" + vMaxWaitForList.ToString()
						+ ", FTDI_LocID=" + FTDI_LocID.ToString() + "  >>>>>>> " + caller);
				}

				// Cleared at the start; within this class only fBolOpenPort sets it to true.
				vfBolConnOpen = false;

				//Wait for getList
				if (getList == true)
				{
					// Read FTDI Device count
					if (FTDI_Obj.GetNumberOfDevices(ref ftdiDeviceCount) != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
					{
						vfWaitStateList = 0;
						return cf_ERR_CON;
					}
					if (ftdiDeviceCount == 0)
					{
						vfWaitStateList = 0;
						return cf_ERR_NOUSB;
					}

					FTDI_Dev_List = new FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[cfMAXFTDIDevice];                 // Allocate storage
					if (FTDI_Obj.GetDeviceList(FTDI_Dev_List) != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
					{
						vfWaitStateList = 0;
						return cf_ERR_LIST;
					}

					//Timeout for List
					vfWaitStateList++;
					// With vMaxWaitForList 0 or 1 the first call passes at once; with 3, two calls
					// return cf_WAIT_LIST (counter 1 and 2) and the third goes on and resets the
					// counter.
					if (vfWaitStateList < vMaxWaitForList)
					{
						return cf_WAIT_LIST;
					}
					vfWaitStateList = 0;
				}

				//======================================

				if (FlashVar.LogDettagliato)
				{
					Log("FTDI_Obj.OpenByLocation: " + FTDI_LocID.ToString());
				}

				// The int location id is cast back to uint, so a caller's (int)FTDI_LocID arrives
				// unchanged.
				if (FTDI_Obj.OpenByLocation(((uint)FTDI_LocID)) != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
				{
					if (PrgCaller != EnumProgramCaller.TESTBENCH)
					{
						FTDI_ObjClose("FTDI_Open_Com_Direct 1");
					}
					return cf_ERR_FTDI;
				}

				// A GetCOMPort failure closes the handle for every PrgCaller, unlike the open
				// failure above, which TESTBENCH leaves alone.
				vfStrCOMport = "";
				if (FTDI_Obj.GetCOMPort(out vfStrCOMport) != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
				{
					FTDI_ObjClose("FTDI_Open_Com_Direct 2");
					return cf_ERR_COMPORT;
				}

				FTDI_Obj.GetDescription(out vfFTDIProductName);
				// Strings.Mid is 1-based and returns fewer characters for a shorter description,
				// so a short name just fails the comparison.
				SelCOMManufacturerStr = Strings.Mid(this.vfFTDIProductName, 1, 8);
				if (SelCOMManufacturerStr == cf_Manufacturer)
				{
					this.FTDIConfigured = true;
				}
				else
				{
					this.FTDIConfigured = false;
				}

				return cf_OK;
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: " + Name + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				return cf_ERR_DEV;
			}
			finally
			{
				if (FlashVar.LogDettagliato)
				{
					Log("FTDI_Open_Com_Direct in " + Strings.Format(Timer.Elapsed.TotalMilliseconds, "0") + " ms ++++++++++++++");
				}
			}
		}
		/// <summary>
		/// Lists the COM ports of X-series devices in vfCOMReport. Each device is opened according
		/// to PrgCaller, asked for its port and closed again; ports that answer are stored from
		/// index 0, counted by vfCOMReportNum. With zero devices or a list error the array is reset
		/// to a single null entry and false is returned. For TESTBENCH, FTDI_LocID ends as the
		/// location of the last X-series device tried.
		/// </summary>
		public bool fFTDISearchCom()
		{
			uint ftdiDeviceCount = 0;
			FTD2XX_NET.FTDI.FT_STATUS ftStatus = FTD2XX_NET.FTDI.FT_STATUS.FT_OK;

			try
			{
				vfBolConnOpen = false;
				vfCOMReportNum = 0;
				// Read FTDI Device count
				ftStatus = FTDI_Obj.GetNumberOfDevices(ref ftdiDeviceCount);
				if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
				{
					return false;
				}
				// One spare slot beyond the device count; at most ftdiDeviceCount entries are
				// filled.
				vfCOMReport = new string[(int)ftdiDeviceCount + 1];
				if (ftdiDeviceCount == 0)
				{
					vfCOMReportNum = 0;
					vfCOMReport = new string[vfCOMReportNum + 1];
					vfCOMReport[0] = null;
					return false;
				}

				FTDI_Dev_List = new FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[cfMAXFTDIDevice];                 // Allocate storage
				ftStatus = FTDI_Obj.GetDeviceList(FTDI_Dev_List);                                    // Get the device list
				if (ftStatus == FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
				{
					for (uint ii = 0; ii <= ftdiDeviceCount - 1; ii++)
					{
						if (FTDI_Dev_List[ii].Type == FTD2XX_NET.FTDI.FT_DEVICE.FT_DEVICE_X_SERIES)
						{
							// RENRORIX opens nothing here. RENRORIX_RESET opens by description
							// only when it starts with cf_Manufacturer, FLASH_BOOT only when it
							// differs from the literal below, and both record the list index in
							// FTDI_Index.
							switch (PrgCaller)
							{
								case EnumProgramCaller.TESTBENCH:
									FTDI_LocID = FTDI_Dev_List[ii].LocId;
									Log("FTDI_Obj.OpenByLocation: " + FTDI_LocID.ToString());
									ftStatus = FTDI_Obj.OpenByLocation(FTDI_LocID);
									break;
								case EnumProgramCaller.RENRORIX:
									break;
								case EnumProgramCaller.RENRORIX_RESET:
									string Desc = FTDI_Dev_List[ii].Description;
									SelCOMManufacturerStr = Strings.Mid(Desc, 1, 8);
									if (SelCOMManufacturerStr == cf_Manufacturer)
									{
										FTDI_Index = ii;
										ftStatus = FTDI_Obj.OpenByDescription(Desc);
									}
									break;
								case EnumProgramCaller.FLASH_BOOT:
									string Desc2 = FTDI_Dev_List[ii].Description;
									if (Desc2 != "usb <--> serial")
									{
										FTDI_Index = ii;
										ftStatus = FTDI_Obj.OpenByDescription(Desc2);
									}
									break;
							}
							if (ftStatus == FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
							{
								vfStrCOMport = "";
								ftStatus = FTDI_Obj.GetCOMPort(out vfStrCOMport);
								if (ftStatus == FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
								{
									vfCOMReport[vfCOMReportNum] = vfStrCOMport;
									vfCOMReportNum += 1;
								}
							}
							// Each device is closed before the next is tried because FTDI_Obj
							// holds one handle.
							this.FTDI_ObjClose("fFTDISearchCom");
						}
					}
					return true;
				}
				else
				{
					vfCOMReportNum = 0;
					vfCOMReport = new string[vfCOMReportNum + 1];
					vfCOMReport[0] = null;
					return false;
				}
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: " + Name + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				return false;
			}
		}

		/// <summary>
		/// Finds the X-series device whose COM port equals vfComPort and records its description,
		/// serial number, FTDIConfigured flag and, by PrgCaller, FTDI_LocID or FTDI_Index. Any open
		/// handle is closed first, and the matched device is closed again before cf_OK, so callers
		/// must reopen it themselves. Devices on another port are closed and skipped; cf_ERR_FTDI
		/// means none matched. The finally block logs the total time plus the GetDeviceList time
		/// kept in INFO.
		/// </summary>
		public byte sFTDIGetDevices(uint vMaxWaitForList, string CallerDesc)
		{
			uint ftdiDeviceCount = 0;
			System.Diagnostics.Stopwatch Timer = new System.Diagnostics.Stopwatch();
			string INFO = "";
			FTD2XX_NET.FTDI.FT_STATUS ftStatus = FTD2XX_NET.FTDI.FT_STATUS.FT_OK;
			try
			{
				if (this.IsFTDIObjectOpen())
				{
					this.FTDI_ObjClose("sFTDIGetDevices 1");
				}

				vfFTDIProductName = "";

				// Read FTDI Device count
				ftStatus = FTDI_Obj.GetNumberOfDevices(ref ftdiDeviceCount);
				if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
				{
					vfWaitStateList = 0;
					return cf_ERR_CON;
				}
				// Returning here keeps ftdiDeviceCount - 1 in the loop below from wrapping to
				// uint.MaxValue.
				if (ftdiDeviceCount == 0)
				{
					vfWaitStateList = 0;
					return cf_ERR_NOUSB;
				}

				FTDI_Dev_List = new FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[cfMAXFTDIDevice];                 // Allocate storage
				Timer.Reset();
				Timer.Start();
				ftStatus = FTDI_Obj.GetDeviceList(FTDI_Dev_List);                                    // Get the device list
				Timer.Stop();
				INFO = "GetDeviceList in " + Strings.Format(Timer.Elapsed.TotalMilliseconds, "0") + " ms";
				// The timer restarts after GetDeviceList so the finally log shows the rest of the
				// call apart from the INFO figure.
				Timer.Reset();
				Timer.Start();
				if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
				{
					vfWaitStateList = 0;
					return cf_ERR_LIST;
				}

				//Timeout for List
				vfWaitStateList++;
				// The connection methods pass 0 and so never wait here, while IsFTDIdisconnect
				// passes its delay as the limit.
				if (vfWaitStateList < vMaxWaitForList)
				{
					return cf_WAIT_LIST;
				}
				vfWaitStateList = 0;

				for (uint ii = 0; ii <= ftdiDeviceCount - 1; ii++)
				{
					if (FTDI_Dev_List[ii].Type == FTD2XX_NET.FTDI.FT_DEVICE.FT_DEVICE_X_SERIES)
					{
						switch (PrgCaller)
						{
							case EnumProgramCaller.TESTBENCH:
								FTDI_LocID = FTDI_Dev_List[ii].LocId;
								Log("FTDI_Obj.OpenByLocation: " + FTDI_LocID.ToString());
								ftStatus = FTDI_Obj.OpenByLocation(FTDI_LocID);
								break;
							case EnumProgramCaller.RENRORIX:
								break;
							case EnumProgramCaller.RENRORIX_RESET:
								string Desc = FTDI_Dev_List[ii].Description;
								SelCOMManufacturerStr = Strings.Mid(Desc, 1, 8);
								if (SelCOMManufacturerStr == cf_Manufacturer)
								{
									FTDI_Index = ii;
									ftStatus = FTDI_Obj.OpenByDescription(Desc);
								}
								break;
							case EnumProgramCaller.FLASH_BOOT:
								string Desc2 = FTDI_Dev_List[ii].Description;
								if (Desc2 != "usb <--> serial")
								{
									FTDI_Index = ii;
									ftStatus = FTDI_Obj.OpenByDescription(Desc2);
								}
								break;
						}

						// For RENRORIX, and for descriptions that do not qualify, ftStatus keeps the
						// previous OK result, so the loop goes on with whichever device is open.
						if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
						{
							// A failed open ends the whole scan with cf_ERR_LOCID instead of
							// trying later devices.
							FTDI_LocID = 0;
							FTDI_ObjClose("sFTDIGetDevices 2");
							return cf_ERR_LOCID;
						}

						ftStatus = FTDI_Obj.GetCOMPort(out vfStrCOMport);
						if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
						{
							FTDI_LocID = 0;
							FTDI_ObjClose("sFTDIGetDevices 3");
							return cf_ERR_COMPORT;
						}
						// Exact, case-sensitive comparison of port names; a non-matching device is
						// released and the loop moves on.
						if (vfStrCOMport != vfComPort)
						{
							FTDI_ObjClose("sFTDIGetDevices 4");
							continue;
						}
						vfFTDIProductName = FTDI_Dev_List[ii].Description;
						SelCOMSerialNumberStr = FTDI_Dev_List[ii].SerialNumber;
						SelCOMManufacturerStr = Strings.Mid(vfFTDIProductName, 1, 8);
						if (SelCOMManufacturerStr == cf_Manufacturer)
						{
							this.FTDIConfigured = true;
						}
						else
						{
							this.FTDIConfigured = false;
						}
						FTDI_ObjClose("sFTDIGetDevices 5");
						return cf_OK;
					}
				}
				return cf_ERR_FTDI;
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: " + Name + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				return cf_ERR_SER;
			}
			finally
			{
				Timer.Stop();
				Log("sFTDIGetDevices <- " + CallerDesc + " in " + Strings.Format(Timer.Elapsed.TotalMilliseconds, "0") + " ms. " + INFO);
			}
		}

		/// <summary>
		/// Opens the adapter, reusing an open handle, and when vCheckCBus is set checks the EEPROM
		/// layout and puts the four CBUS pins into bit-bang output with RES_1 high and the others
		/// low. The check needs zero modem-status bits, bit 3 of the PerCtrl word clear, every CBUS
		/// byte equal to cf_GPIOModeLo and a description starting with cf_Manufacturer. Unless
		/// PrgCaller is TESTBENCH the handle is closed before returning true.
		/// </summary>
		public bool sFTDIConnection(bool vCheckCBus)
		{
			byte vCard_Pin_Read = 0;
			UInt16 vPerCtrl = 0;
			UInt16 vProductDesc = 0;

			FTD2XX_NET.FTDI.FT_STATUS ftStatus = default(FTD2XX_NET.FTDI.FT_STATUS);

			try
			{
				vfBolConnOpen = false;
				vfFTDICBusConfig = "";

				//--------------------------------------------
				if (string.IsNullOrEmpty(vfComPort))
				{
					FTDI_LocID = 0;
					vfCOMErrorHandle = "COM not selected";
					return false;
				}

				// An already open handle, such as one TESTBENCH left from an earlier call, skips
				// the whole open block and goes straight to END_CONNECTION.
				if (!(this.IsFTDIObjectOpen()))
				{

					if (COM_Fixed == true)
					{
						// getList true with limit 0 makes FTDI_Open_Com_Direct list devices once
						// and go on in the same call, so cf_WAIT_LIST never comes back here.
						byte Retval = FTDI_Open_Com_Direct(true, 0, (int)FTDI_LocID, "sFTDIConnection");
						if (Retval != cf_OK)
						{
							return false;
						}
						goto END_CONNECTION;
					}

					// sFTDIGetDevices closes the matched device, so the switch below reopens it
					// using the FTDI_LocID or FTDI_Dev_List[FTDI_Index] the scan recorded.
					byte Retval2 = sFTDIGetDevices(0, "sFTDIConnection[COMHAndle]");
					if (Retval2 == cf_OK)
					{
						switch (PrgCaller)
						{
							case EnumProgramCaller.TESTBENCH:
								Log("FTDI_Obj.OpenByLocation: " + FTDI_LocID.ToString());
								ftStatus = FTDI_Obj.OpenByLocation(FTDI_LocID);
								break;
							case EnumProgramCaller.RENRORIX:
								break;
							case EnumProgramCaller.RENRORIX_RESET:
								string Desc = FTDI_Dev_List[FTDI_Index].Description;
								SelCOMManufacturerStr = Strings.Mid(Desc, 1, 8);
								if (SelCOMManufacturerStr == cf_Manufacturer)
								{
									ftStatus = FTDI_Obj.OpenByDescription(Desc);
								}
								break;
							case EnumProgramCaller.FLASH_BOOT:
								string Desc2 = FTDI_Dev_List[FTDI_Index].Description;
								if (Desc2 != "usb <--> serial")
								{
									ftStatus = FTDI_Obj.OpenByDescription(Desc2);
								}
								break;
						}

						if (ftStatus == FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
						{
							goto END_CONNECTION;
						}
						FTDI_ObjClose("sFTDIConnection 1");
						vfCOMErrorHandle = "FTDI chip vfLocalIDDevice() response: " + ftStatus.ToString();
						return false;
					}
					// Other codes map to their ca_ErrorConn text; cf_ERR_FTDI, meaning no device
					// on vfComPort was found, gets an extra retry hint.
					if (Retval2 < ca_ErrorConn.Length)
					{
						if (Retval2 != cf_ERR_FTDI)
						{
							vfCOMErrorHandle = ca_ErrorConn[Retval2];
						}
						else
						{
							vfCOMErrorHandle = ca_ErrorConn[Retval2] + "\r\n\r\nProbably is the first connection...\r\n-----------------> Please, retry the operation <-----------------\r\n";
						}
					}
					else
					{
						vfCOMErrorHandle = "Software problem! Developer, what did you do? - see the ca_ErrorConn array...";
					}
					return false;
				}

				END_CONNECTION:

				vfCOMProgressHandle = vfStrCOMport;

				//--------------------------------------------

				if (vCheckCBus == true)
				{
					//Read Card pins 
					ftStatus = FTDI_Obj.GetModemStatus(ref vCard_Pin_Read);
					// The read must succeed and give 0 on all four lines; a non-zero byte is
					// reported as a pin inversion error.
					if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
					{
						vfCOMErrorHandle = "FTDI chip GetModemStatus() (card detection) response: " + ftStatus.ToString();
						return false;
					}
					else if (vCard_Pin_Read != 0)
					{
						vfCOMErrorHandle = "Configuration inversion pins error. Card pin: " + Microsoft.VisualBasic.CompilerServices.Conversions.ToString(vCard_Pin_Read);
						return false;
					}

					ftStatus = FTDI_Obj.ReadEEPROMLocation(cfEE_PerCtrl_Add, ref vPerCtrl);
					if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
					{
						this.FTDI_ObjClose("sFTDIConnection 2");
						vfCOMErrorHandle = "FTDI chip ReadEEPROMLocation() (memory read) response: " + ftStatus.ToString();
						return false;
					}
					// Card bits come from the EEPROM inversion word through fCardDetect, not from
					// the pins: a PerCtrl word of 0x8000 gives 0x0E, bits 1 to 3 set.
					Board.BoardConnected = (Byte)(fCardDetect(ref vPerCtrl) & (Byte)0xf);
					if (Board.BoardConnected > 0xf) Board.BoardConnected = 0xf;

					ftStatus = FTDI_Obj.ReadEEPROMLocation(cfEE_MaxPower_ConfDescVal_Add, ref vProductDesc);

					UInt16 Address = 0;
					// The same word is read again and masked with cf_GPIOMode so only bit 3 is
					// tested below.
					ftStatus = FTDI_Obj.ReadEEPROMLocation(cfEE_PerCtrl_Add, ref Address);
					if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
					{
						this.FTDI_ObjClose("sFTDIConnection 3");
						FTDI_LocID = 0;
						vfCOMErrorHandle = "FTDI chip ReadEEPROMLocation() (CBUS0 & CBUS1) response: " + ftStatus.ToString();
						return false;
					}
					Address = (UInt16)(Address & cf_GPIOMode);
					UInt16 my_address = 0;
					ftStatus = FTDI_Obj.ReadEEPROMLocation(cfEE_CBUS01_Add, ref my_address);
					if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
					{
						this.FTDI_ObjClose("sFTDIConnection 4");
						FTDI_LocID = 0;
						vfCOMErrorHandle = "FTDI chip ReadEEPROMLocation() (CBUS0 & CBUS1) response: " + ftStatus.ToString();
						return false;
					}
					CBUSPINCONFIG IOConfig;
					// Each CBUS word carries two pins, low byte for the even pin and high byte for
					// the odd one; 0x0808 splits into 8 and 8.
					IOConfig.vCBus0 = Convert.ToByte(my_address & (UInt16)0xFF);
					IOConfig.vCBus1 = Convert.ToByte((my_address & (UInt16)0xFF00) >> (UInt16)8);
					ftStatus = FTDI_Obj.ReadEEPROMLocation(cfEE_CBUS23_Add, ref my_address);
					if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
					{
						this.FTDI_ObjClose("sFTDIConnection 4");
						FTDI_LocID = 0;
						vfCOMErrorHandle = "FTDI chip ReadEEPROMLocation() (CBUS2 & CBUS3) response: " + ftStatus.ToString();
						return false;
					}
					IOConfig.vCBus2 = Convert.ToByte(my_address & (UInt16)0xFF);
					IOConfig.vCBus3 = Convert.ToByte((my_address & (UInt16)0xFF00) >> (UInt16)8);

					// Starts true and each failed check below clears it, so every check runs
					// before the single decision at the end.
					this.vfFTDICEEPROM_OK = true;
					if (vfFTDIProductName.Length > cf_Manufacturer.Length)
					{
						if (cf_Manufacturer == Strings.Mid(vfFTDIProductName, 1, cf_Manufacturer.Length))
						{
							vfFTDICBusConfig = "USB Product Name Prefix -> MELMEMEX" + "\r\n";
						}
						else
						{
							vfFTDICBusConfig = "USB Product Name Prefix -> NOT CONFIGURED" + "\r\n";
							vfFTDICEEPROM_OK = false;
						}
					}
					else
					{
						vfFTDICBusConfig = "USB Product Name Prefix -> NOT CONFIGURED" + "\r\n";
						vfFTDICEEPROM_OK = false;
					}
					// Bit 3 of the PerCtrl word must be clear; sFTDIEEPROMConn clears it when it
					// rewrites the EEPROM.
					if (cf_GPIOModeLo != Address)
					{
						vfFTDICBusConfig = "USB SN -> DISABLED" + "\r\n";
					}
					else
					{
						vfFTDICBusConfig = "USB SN ENABLED -> NOT CONFIGURED" + "\r\n";
						vfFTDICEEPROM_OK = false;
					}
					// Each CBUS byte must equal 8, the value sFTDIEEPROMConn writes through
					// cf_GPIOModeWord.
					if (IOConfig.vCBus0 == ((uint)cf_GPIOModeLo))
					{
						vfFTDICBusConfig = "CONFIG CBUS0 -> GPIO" + "\r\n";
					}
					else
					{
						vfFTDICBusConfig = "CBUS0 -> NOT CONFIGURED" + "\r\n";
						vfFTDICEEPROM_OK = false;
					}
					if (IOConfig.vCBus1 == ((uint)cf_GPIOModeLo))
					{
						vfFTDICBusConfig = vfFTDICBusConfig + "CONFIG CBUS1 -> GPIO" + "\r\n";
					}
					else
					{
						vfFTDICBusConfig = vfFTDICBusConfig + "CBUS1 -> NOT CONFIGURED" + "\r\n";
						vfFTDICEEPROM_OK = false;
					}
					if (IOConfig.vCBus2 == ((uint)cf_GPIOModeLo))
					{
						vfFTDICBusConfig = vfFTDICBusConfig + "CONFIG CBUS2 -> GPIO" + "\r\n";
					}
					else
					{
						vfFTDICBusConfig = vfFTDICBusConfig + "CBUS2 -> NOT CONFIGURED" + "\r\n";
						vfFTDICEEPROM_OK = false;
					}
					if (IOConfig.vCBus3 == ((uint)cf_GPIOModeLo))
					{
						vfFTDICBusConfig = vfFTDICBusConfig + "CONFIG CBUS3 -> GPIO" + "\r\n";
					}
					else
					{
						vfFTDICBusConfig = vfFTDICBusConfig + "CBUS3 -> NOT CONFIGURED" + "\r\n";
						vfFTDICEEPROM_OK = false;
					}

					if (!vfFTDICEEPROM_OK)
					{
						this.FTDI_ObjClose("sFTDIConnection 5");
						FTDI_LocID = 0;
						vfCOMErrorHandle = "FTDI EEPROM NOT configured error";
						return false;
					}

					//Setup the new CBUS assignment
					ftStatus = FTDI_Obj.SetBitMode(0, 0);
					if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
					{
						this.FTDI_ObjClose("sFTDIConnection 6");
						FTDI_LocID = 0;
						vfCOMErrorHandle = "FTDI chip SetBitMode() response: " + ftStatus.ToString();
						return false;
					}
					ftStatus = FTDI_Obj.SetBitMode(cf_CBUSMaskCBusOut, cf_CBUSBitBangMode);
					if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
					{
						this.FTDI_ObjClose("sFTDIConnection 7");
						FTDI_LocID = 0;
						vfCOMErrorHandle = "FTDI chip SetBitMode() response: " + ftStatus.ToString();
						return false;
					}
					// init CB_buffer
					ftStatus = FTDI_Obj.GetPinStates(ref CB_state);
					if ((ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK))
					{
						return false;
					}

					//Init RES 
					if (!this.PinsSet(cf_RES_1_Pin, 1))
					{
						this.FTDI_ObjClose("sFTDIConnection 8");
						FTDI_LocID = 0;
						vfCOMErrorHandle = "PinsSet RESPin error";
						return false;
					}
					//Init Select
					if (!this.PinsSet(cf_RES_2_Pin, 0))
					{
						this.FTDI_ObjClose("sFTDIConnection 9");
						FTDI_LocID = 0;
						vfCOMErrorHandle = "PinsSet SelPin error";
						return false;
					}
					//Init MD
					if (!this.PinsSet(cf_MD_Pin, 0))
					{
						this.FTDI_ObjClose("sFTDIConnection 10");
						FTDI_LocID = 0;
						vfCOMErrorHandle = "PinsSet MDPin error";
						return false;
					}

					//Init PC7
					if (!this.PinsSet(cf_PC7_Pin, 0))
					{
						this.FTDI_ObjClose("sFTDIConnection 11");
						FTDI_LocID = 0;
						vfCOMErrorHandle = "PinsSet PC7Pin error";
						return false;
					}
					this.FTDIWritePinSet(CB_state);
				}
				// TESTBENCH keeps the handle open so later calls find IsFTDIObjectOpen true and
				// skip reopening.
				if (PrgCaller != EnumProgramCaller.TESTBENCH)
				{
					this.FTDI_ObjClose("sFTDIConnection 12");
				}
				return true;
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: " + Name + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				return false;
			}
		}
		/// <summary>
		/// Closes the shared handle and logs the time taken with the caller tag; the numbered tags
		/// tell which exit path closed it. Close exceptions are swallowed so cleanup does not
		/// replace the caller's own result.
		/// </summary>
		public void FTDI_ObjClose(string Caller)
		{
			System.Diagnostics.Stopwatch Timer = new System.Diagnostics.Stopwatch();
			try
			{
				Timer.Reset();
				Timer.Start();
				FTDI_Obj.Close();
			}
			catch (Exception)
			{
			}
			finally
			{
				Log("FTDI_ObjClose in " + Strings.Format(Timer.Elapsed.TotalMilliseconds, "0") + " ms; caller: " + Caller);
			}
		}
		/// <summary>
		/// Same close, logged without a caller tag.
		/// </summary>
		public void FTDI_ObjClose_last()
		{
			System.Diagnostics.Stopwatch Timer = new System.Diagnostics.Stopwatch();
			try
			{
				Timer.Reset();
				Timer.Start();
				FTDI_Obj.Close();
			}
			catch (Exception)
			{
			}
			finally
			{
				Log("FTDI_ObjClose in " + Strings.Format(Timer.Elapsed.TotalMilliseconds, "0") + " ms");
			}
		}

		/// <summary>
		/// Opens the adapter like sFTDIConnection and sets Board.BoardConnected. When all four
		/// modem lines read 0 the result comes from the EEPROM inversion word alone through
		/// fCardDetect; otherwise fCardDetectUnpr combines the word with the live lines. Unlike
		/// sFTDIConnection it returns true without closing the handle, whatever PrgCaller is.
		/// </summary>
		public bool sFTDICardDetect()
		{
			byte vCard_Pin_Read = 0;
			UInt16 vPerCtrl = 0;

			FTD2XX_NET.FTDI.FT_STATUS ftStatus = default(FTD2XX_NET.FTDI.FT_STATUS);

			try
			{
				vfBolConnOpen = false;
				vfFTDICBusConfig = "";

				//--------------------------------------------
				if (string.IsNullOrEmpty(vfComPort))
				{
					FTDI_LocID = 0;
					vfCOMErrorHandle = "COM not selected";
					return false;
				}

				if (!(this.IsFTDIObjectOpen()))
				{

					// getList false here, so the COM_Fixed open goes straight to OpenByLocation
					// without listing devices.
					if (COM_Fixed == true)
					{
						byte Retval = FTDI_Open_Com_Direct(false, 0, (int)FTDI_LocID, "sFTDICardDetect");
						if (Retval != cf_OK)
						{
							return false;
						}
						goto END_CONNECTION;
					}

					byte Retval2 = sFTDIGetDevices(0, "sFTDICardDetect[ComHAdle]");
					if (Retval2 == cf_OK)
					{
						switch (PrgCaller)
						{
							case EnumProgramCaller.TESTBENCH:
								Log("FTDI_Obj.OpenByLocation: " + FTDI_LocID.ToString());
								ftStatus = FTDI_Obj.OpenByLocation(FTDI_LocID);
								break;
							case EnumProgramCaller.RENRORIX:
								break;
							case EnumProgramCaller.RENRORIX_RESET:
								string Desc = FTDI_Dev_List[FTDI_Index].Description;
								SelCOMManufacturerStr = Strings.Mid(Desc, 1, 8);
								if (SelCOMManufacturerStr == cf_Manufacturer)
								{
									ftStatus = FTDI_Obj.OpenByDescription(Desc);
								}
								break;
							case EnumProgramCaller.FLASH_BOOT:
								string Desc2 = FTDI_Dev_List[FTDI_Index].Description;
								if (Desc2 != "usb <--> serial")
								{
									ftStatus = FTDI_Obj.OpenByDescription(Desc2);
								}
								break;
						}

						if (ftStatus == FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
						{
							goto END_CONNECTION;
						}
						FTDI_ObjClose("sFTDICardDetect 1");
						vfCOMErrorHandle = "FTDI chip vfLocalIDDevice() response: " + ftStatus.ToString();
						return false;
					}
					else if (Retval2 < ca_ErrorConn.Length)
					{
						vfCOMErrorHandle = ca_ErrorConn[Retval2];
					}
					else
					{
						vfCOMErrorHandle = "Software problem! Developer, what did you do? - see the ca_ErrorConn array...";
					}
					return false;
				}
				END_CONNECTION:
				vfCOMProgressHandle = vfStrCOMport;

				//--------------------------------------------

				//Read Card pins 
				ftStatus = FTDI_Obj.GetModemStatus(ref vCard_Pin_Read);
				if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
				{
					vfCOMErrorHandle = "FTDI chip GetModemStatus() (card detection) response: " + ftStatus.ToString();
					return false;
				}

				ftStatus = FTDI_Obj.ReadEEPROMLocation(cfEE_PerCtrl_Add, ref vPerCtrl);
				if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
				{
					this.FTDI_ObjClose("sFTDICardDetect 2");
					vfCOMErrorHandle = "FTDI chip ReadEEPROMLocation() (memory read) response: " + ftStatus.ToString();
					return false;
				}
				// E.g. PerCtrl 0x0000 with modem byte 0x40 (RI high) goes to fCardDetectUnpr,
				// which sets bits 1 to 3 for the low DSR, DCD and CTS lines and leaves bit 0
				// clear, giving 0x0E.
				if (vCard_Pin_Read == 0)
				{
					Board.BoardConnected = (Byte)(fCardDetect(ref vPerCtrl) & (Byte)0xf);
				}
				else
				{
					Board.BoardConnected = (Byte)(fCardDetectUnpr(ref vPerCtrl, ref vCard_Pin_Read) & (Byte)0xf);
				}
				if (Board.BoardConnected > 0xf) Board.BoardConnected = 0xf;
				return true;
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: " + Name + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				return false;
			}
		}

		/// <summary>
		/// Rewrites the adapter EEPROM for board_current. It reads words 0 to 126, rebuilds the
		/// manufacturer, product and serial strings in the area from cfEE_Manufacturer_Add, sets
		/// both CBUS words to GPIO, adjusts the PID, power and PerCtrl words, computes the checksum
		/// over the edited image, writes the changed words with the checksum last, and cycles the
		/// port. Card bits from fGetModemStatus set Board.BoardConnected and their inversion bits
		/// go into PerCtrl. force_config lets a product starting with UNKWN through.
		/// </summary>
		public bool sFTDIEEPROMConn(ref bool force_config, ref string Com_Speed, ref Board.Board_desc board_current)
		{
			byte vCard_Pin_Read = 0;
			UInt16 vPerCtrl = 0;

			FTD2XX_NET.FTDI.FT_STATUS ftStatus = default(FTD2XX_NET.FTDI.FT_STATUS);

			byte[] LL = new byte[cf_ManufLen];
			byte[] AA = new byte[cf_ProductLen];

			// Existing serial-number characters, one per word, copied out before the string area
			// is cleared.
			UInt16[] SerNumb = new UInt16[cf_SerNumbLen];

			try
			{
				vfBolConnOpen = false;

				//--------------------------------------------
				if (!(this.IsFTDIObjectOpen()))
				{

					// Same open sequence as sFTDIConnection, but without the vfComPort check and
					// with getList false on the COM_Fixed path.
					if (COM_Fixed == true)
					{
						byte Retval = FTDI_Open_Com_Direct(false, 0, (int)FTDI_LocID, "sFTDIEEPROMConn");
						if (Retval != cf_OK)
						{
							return false;
						}
						goto END_CONNECTION;
					}

					byte Retval2 = sFTDIGetDevices(0, "sFTDIEEPROMConn[COMHandle]");
					if (Retval2 == cf_OK)
					{
						switch (PrgCaller)
						{
							case EnumProgramCaller.TESTBENCH:
								Log("FTDI_Obj.OpenByLocation: " + FTDI_LocID.ToString());
								ftStatus = FTDI_Obj.OpenByLocation(FTDI_LocID);
								break;
							case EnumProgramCaller.RENRORIX:
								break;
							case EnumProgramCaller.RENRORIX_RESET:
								string Desc = FTDI_Dev_List[FTDI_Index].Description;
								SelCOMManufacturerStr = Strings.Mid(Desc, 1, 8);
								if (SelCOMManufacturerStr == cf_Manufacturer)
								{
									ftStatus = FTDI_Obj.OpenByDescription(Desc);
								}
								break;
							case EnumProgramCaller.FLASH_BOOT:
								string Desc2 = FTDI_Dev_List[FTDI_Index].Description;
								if (Desc2 != "usb <--> serial")
								{
									ftStatus = FTDI_Obj.OpenByDescription(Desc2);
								}
								break;
						}

						if (ftStatus == FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
						{
							goto END_CONNECTION;
						}

						FTDI_ObjClose("sFTDIEEPROMConn 1");
						vfCOMErrorHandle = "FTDI chip vfLocalIDDevice() response: " + ftStatus.ToString();
						return false;
					}

					if (Retval2 < ca_ErrorConn.Length)
					{
						vfCOMErrorHandle = ca_ErrorConn[Retval2];
					}
					else
					{
						vfCOMErrorHandle = "Software problem! Developer, what did you do? - see the ca_ErrorConn array...";
					}
					return false;
				}

				END_CONNECTION:

				vfCOMProgressHandle = vfStrCOMport;

				//--------------------------------------------

				//Read EEPROM content
				for (ushort ii = 0; ii <= 126; ii++)
				{
					ftStatus = FTDI_Obj.ReadEEPROMLocation(ii, ref vfEEPromDataBuffer[ii]);
					if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
					{
						this.FTDI_ObjClose("sFTDIEEPROMConn 2");
						vfCOMErrorHandle = "FTDI chip ReadEEPROMLocation() (memory read) response: " + ftStatus.ToString();
						return false;
					}
				}

				vfEEPromCheckSumPre = fEEPromCheckSumCalc(ref vfEEPromDataBuffer);

				//Read Card pins 
				ushort vPerCtrlOld = vfEEPromDataBuffer[(cfEE_PerCtrl_Add)];
				if (!fGetModemStatus(ref vCard_Pin_Read, ref vPerCtrl, vPerCtrlOld, ref FTDI_Obj))
				{
					this.FTDI_ObjClose("sFTDIEEPROMConn 3");
					FTDI_LocID = 0;
					vfCOMErrorHandle = "Card pins error";
					return false;
				}
				// Here the live line levels decide Board.BoardConnected, not fCardDetect.
				Board.BoardConnected = (Byte)(vCard_Pin_Read & (Byte)0xf);
				if (Board.BoardConnected > 0xf) Board.BoardConnected = 0xf;

				// The word at cfEE_USB_PID_Add is kept unless FLASH_BOOT picks one of two fixed
				// values by board_current.ComSpeedType; other speed types keep the stored word.
				ushort PerCtrl = vfEEPromDataBuffer[cfEE_USB_PID_Add];
				if (PrgCaller == EnumProgramCaller.FLASH_BOOT)
				{
					if (board_current.ComSpeedType == Board.EnumSpeedType.FS)
					{
						PerCtrl = 28696;
					}
					else if (board_current.ComSpeedType == Board.EnumSpeedType.HS)
					{
						PerCtrl = 28697;
					}
				}
				ushort vProductDesc;

				vProductDesc = vfEEPromDataBuffer[(cfEE_MaxPower_ConfDescVal_Add)];

				// Only the low byte of this word survives; the high byte becomes 0xFA for the
				// product named below and 0x2D for any other.
				byte ConfDescVal = Convert.ToByte(vProductDesc & (UInt16)0xFF);
				if (board_current.Product == "MV255-HW05")
				{
					vProductDesc = (ushort)(64000 | ConfDescVal);
				}
				else
				{
					vProductDesc = (ushort)(11520 | ConfDescVal);
				}

				// The serial descriptor packs the string length in bytes, header word included, in
				// its high byte and the byte address in its low byte. E.g. 0x12D8: 0x12 = 18 bytes
				// = 9 words, so Numb = 8 characters; 0xD8 >> 1 = 0x6C is the header word, with
				// characters from 0x6D on.
				UInt16 word = vfEEPromDataBuffer[(cfEE_SerNumbDesc_Add)];
				UInt16 Numb = (UInt16)((((word & (UInt16)0xFF00) >> (UInt16)8 >> (UInt16)1) - (UInt16)1));

				UInt16 TempNum = (UInt16)(word & (UInt16)0xFF);
				TempNum = (UInt16)(TempNum >> (UInt16)1);

				for (ushort ii = 0; ii <= (UInt16)(Numb - 1); ii++)
				{
					SerNumb[(int)ii] = vfEEPromDataBuffer[TempNum + ii + (UInt16)1];
				}

				// Clears bit 3 (cf_DPC_SN), the bit sFTDIConnection requires to be clear.
				vPerCtrl = (ushort)(vPerCtrl & 0xFFF7);

				//Update Product
				string HeaderMatch = Strings.Mid(Strings.UCase(board_current.Product), 1, 5);
				if (!force_config)
				{
					if (HeaderMatch == "UNKWN")
					{
						this.FTDI_ObjClose("sFTDIEEPROMConn 4");
						FTDI_LocID = 0;
						vfCOMErrorHandle = "Unknown card error";
						return false;
					}
				}

				UInt16 MaxNum;

				// Limits the manufacturer string to cf_ManufLen. With "MELMEMEX" (8 chars) MaxNum
				// stays 8.
				if (cf_Manufacturer.Length + 1 > cf_ManufLen)
				{
					MaxNum = cf_ManufLen;
				}
				else
				{
					MaxNum = (ushort)(cf_Manufacturer.Length);
				}

				UInt16 MaxNum2;
				UInt16 TempInt;
				// Product string length in words: cf_Manufacturer, one separator and the product
				// name, capped at cf_ProductLen. The ten-character product named above gives 8 + 1
				// + 10 = 19 > 18, so MaxNum2 = 18; a five-character name gives 14.
				if (board_current.Product.Length + MaxNum + 1 > cf_ProductLen)
				{
					MaxNum2 = cf_ProductLen;
				}
				else
				{
					MaxNum2 = (UInt16)(board_current.Product.Length + MaxNum + 1);
				}

				// Descriptor words: high byte = (characters + 1) * 2 bytes, low byte = word index
				// * 2. With MaxNum 8, StrData1 = 0x1200 + 0xA0 = 0x12A0, the product header sits
				// at StrDesc1 = 0x50 + 9 = 0x59, and with MaxNum2 18, StrData2 = 0x2600 + 0xB2 =
				// 0x26B2.
				UInt16 StrData1 = (UInt16)(((((MaxNum + 1) << 1) & 0xFF) << 8) + (cfEE_Manufacturer_Add << 1));
				UInt16 StrDesc1 = (UInt16)(cfEE_Manufacturer_Add + MaxNum + 1);
				UInt16 StrData2 = (UInt16)(((((MaxNum2 + 1) << 1) & 0xFF) << 8) + (((UInt16)(StrDesc1 << 1)) & 0xFF));

				// The serial header follows the product string, 0x59 + 18 + 1 = 0x6C in that
				// example, so its characters keep their values but move when the product length
				// changes.
				TempInt = (UInt16)(StrDesc1 + MaxNum2 + 1);
				word = (UInt16)(((((Numb + 1) << 1) & 0xFF) << 8) + (((UInt16)(TempInt << 1)) & 0xFF));

				// The span from 0x50 to 0x7B is zeroed first, so no string words beyond the new
				// strings keep earlier content in the image.
				for (ushort ii = 0; ii < cf_StringDescLen; ii++)
				{
					vfEEPromDataBuffer[cfEE_Manufacturer_Add + ii] = 0;
				}

				// Each string word holds one ASCII byte in its low byte, the same form the serial
				// characters are read back in with & 0x00FF.
				LL = System.Text.Encoding.ASCII.GetBytes(cf_Manufacturer);
				AA = System.Text.Encoding.ASCII.GetBytes("MELMEMEX-" + board_current.Product);

				vfEEPromDataBuffer[cfEE_PerCtrl_Add] = vPerCtrl;
				vfEEPromDataBuffer[cfEE_ManDesc_Add] = StrData1;
				vfEEPromDataBuffer[cfEE_ProdDesc_Add] = StrData2;
				vfEEPromDataBuffer[cfEE_SerNumbDesc_Add] = word;
				vfEEPromDataBuffer[cfEE_CBUS01_Add] = cf_GPIOModeWord;
				vfEEPromDataBuffer[cfEE_CBUS23_Add] = cf_GPIOModeWord;

				vfEEPromDataBuffer[(cfEE_Manufacturer_Add)] = (UInt16)(cf_StartString + ((MaxNum + 1) << 1)); //0x300 + (Len of Bytes String <- + 1, for # of chars to # of words <-)
				for (ushort ii = 0; ii <= (MaxNum - 1); ii++)
				{
					vfEEPromDataBuffer[(cfEE_Manufacturer_Add + ii + 1)] = LL[ii];
				}

				vfEEPromDataBuffer[((UInt16)(StrDesc1))] = (UInt16)(cf_StartString + ((MaxNum2 + 1) << 1)); //0x300 + (Len of Bytes String <- + 1, for # of chars to # of words <-)
				// AA holds "MELMEMEX-" plus the product name, but MaxNum2 counts MaxNum + 1 +
				// product length, capped at cf_ProductLen (18). Product names past nine characters
				// are cut off.
				for (ushort ii = 0; ii <= (MaxNum2 - 1); ii++)
				{
					vfEEPromDataBuffer[(StrDesc1 + ii + 1)] = AA[ii];
				}

				vfEEPromDataBuffer[((UInt16)(TempInt))] = (UInt16)(cf_StartString + ((Numb + 1) << 1)); //0x300 + (Len of Bytes String <- + 1, for # of chars to # of words <-)
				for (ushort ii = 0; ii <= (Numb - 1); ii++)
				{
					vfEEPromDataBuffer[(TempInt + ii + 1)] = (UInt16)(SerNumb[ii] & 0x00FF);
				}

				vfEEPromDataBuffer[cfEE_MaxPower_ConfDescVal_Add] = vProductDesc;
				vfEEPromDataBuffer[cfEE_USB_PID_Add] = PerCtrl;

				//Calculate Check Sum
				vfEEPromCheckSum = fEEPromCheckSumCalc(ref vfEEPromDataBuffer);

				//Write CHip
				ftStatus = FTDI_Obj.WriteEEPROMLocation(cfEE_USB_PID_Add, vfEEPromDataBuffer[cfEE_USB_PID_Add]);
				if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
				{
					this.FTDI_ObjClose("sFTDIEEPROMConn 5");
					vfCOMErrorHandle = "FTDI chip WriteEEPROMLocation() (PID) response: " + ftStatus.ToString();
					return false;
				}
				ftStatus = FTDI_Obj.WriteEEPROMLocation(cfEE_MaxPower_ConfDescVal_Add, vfEEPromDataBuffer[cfEE_MaxPower_ConfDescVal_Add]);
				if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
				{
					this.FTDI_ObjClose("sFTDIEEPROMConn 6");
					vfCOMErrorHandle = "FTDI chip WriteEEPROMLocation() (MAX Power) response: " + ftStatus.ToString();
					return false;
				}
				ftStatus = FTDI_Obj.WriteEEPROMLocation(cfEE_PerCtrl_Add, vfEEPromDataBuffer[cfEE_PerCtrl_Add]);
				if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
				{
					this.FTDI_ObjClose("sFTDIEEPROMConn 7");
					vfCOMErrorHandle = "FTDI chip WriteEEPROMLocation() (DPC) response: " + ftStatus.ToString();
					return false;
				}
				ftStatus = FTDI_Obj.WriteEEPROMLocation(cfEE_ManDesc_Add, vfEEPromDataBuffer[cfEE_ManDesc_Add]);
				if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
				{
					this.FTDI_ObjClose("sFTDIEEPROMConn 8");
					vfCOMErrorHandle = "FTDI chip WriteEEPROMLocation() (Manufacturer) response: " + ftStatus.ToString();
					return false;
				}
				ftStatus = FTDI_Obj.WriteEEPROMLocation(cfEE_ProdDesc_Add, vfEEPromDataBuffer[cfEE_ProdDesc_Add]);
				if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
				{
					this.FTDI_ObjClose("sFTDIEEPROMConn 9");
					vfCOMErrorHandle = "FTDI chip WriteEEPROMLocation() (Manufacturer) response: " + ftStatus.ToString();
					return false;
				}
				ftStatus = FTDI_Obj.WriteEEPROMLocation(cfEE_SerNumbDesc_Add, vfEEPromDataBuffer[cfEE_SerNumbDesc_Add]);
				if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
				{
					this.FTDI_ObjClose("sFTDIEEPROMConn 10");
					vfCOMErrorHandle = "FTDI chip WriteEEPROMLocation() (Manufacturer) response: " + ftStatus.ToString();
					return false;
				}
				ftStatus = FTDI_Obj.WriteEEPROMLocation(cfEE_CBUS01_Add, vfEEPromDataBuffer[cfEE_CBUS01_Add]);
				if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
				{
					this.FTDI_ObjClose("sFTDIEEPROMConn 11");
					vfCOMErrorHandle = "FTDI chip WriteEEPROMLocation() (CBUS0 & CBUS1) response: " + ftStatus.ToString();
					return false;
				}
				ftStatus = FTDI_Obj.WriteEEPROMLocation(cfEE_CBUS23_Add, vfEEPromDataBuffer[cfEE_CBUS23_Add]);
				if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
				{
					this.FTDI_ObjClose("sFTDIEEPROMConn 12");
					vfCOMErrorHandle = "FTDI chip WriteEEPROMLocation() (CBUS2 & CBUS3) response: " + ftStatus.ToString();
					return false;
				}

				// The inclusive bounds (<= MaxNum, <= MaxNum2, <= Numb) write the header word plus
				// every character word of each string; the serial loop goes on to the end of the
				// cleared string area, so the chip holds the zeros the checksum counts.
				for (ushort ii = 0; ii <= MaxNum; ii++)
				{
					ftStatus = FTDI_Obj.WriteEEPROMLocation((ushort)(cfEE_Manufacturer_Add + ii), vfEEPromDataBuffer[cfEE_Manufacturer_Add + ii]);
					if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
					{
						this.FTDI_ObjClose("sFTDIEEPROMConn 13");
						vfCOMErrorHandle = "FTDI chip WriteEEPROMLocation() (Manufacturer) response: " + ftStatus.ToString();
						return false;
					}
				}

				for (ushort ii = 0; ii <= MaxNum2; ii++)
				{
					ftStatus = FTDI_Obj.WriteEEPROMLocation((UInt16)(StrDesc1 + ii), vfEEPromDataBuffer[StrDesc1 + ii]);
					if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
					{
						this.FTDI_ObjClose("sFTDIEEPROMConn 14");
						vfCOMErrorHandle = "FTDI chip WriteEEPROMLocation() (Product) response: " + ftStatus.ToString();
						return false;
					}
				}

				for (ushort ii = 0; ii <= Numb || TempInt + ii < cfEE_Manufacturer_Add + cf_StringDescLen; ii++)
				{
					ftStatus = FTDI_Obj.WriteEEPROMLocation((UInt16)(TempInt + ii), vfEEPromDataBuffer[TempInt + ii]);
					if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
					{
						this.FTDI_ObjClose("sFTDIEEPROMConn 15");
						vfCOMErrorHandle = "FTDI chip WriteEEPROMLocation() (Serial Number) response: " + ftStatus.ToString();
						return false;
					}
				}

				// Written after all data words, so the chip content then matches vfEEPromCheckSum.
				ftStatus = FTDI_Obj.WriteEEPROMLocation(cfEE_CS_Loc, vfEEPromCheckSum);
				if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
				{
					this.FTDI_ObjClose("sFTDIEEPROMConn 16");
					vfCOMErrorHandle = "FTDI chip WriteEEPROMLocation() (CheckSum) response: " + ftStatus.ToString();
					return false;
				}

				// CyclePort makes the device drop off USB and enumerate again, so the new
				// descriptors and CBUS settings take effect.
				ftStatus = FTDI_Obj.CyclePort();
				if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
				{
					this.FTDI_ObjClose("sFTDIEEPROMConn 17");
					vfCOMErrorHandle = "FTDI chip ResetDevice() response: " + ftStatus.ToString();
					return false;
				}

				if (PrgCaller != EnumProgramCaller.TESTBENCH)
				{
					this.FTDI_ObjClose("sFTDIEEPROMConn 18");
				}
				return true;
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: " + Name + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				return false;
			}
		}

		/// <summary>
		/// The four mask helpers return their pin bit when aState is true and 0 otherwise; OR-ing
		/// them builds the aCBusState for sFTDICBusCtrl, e.g. fReset_1_Mask(true) | fPC7Mask(true)
		/// = 0x09.
		/// </summary>
		public byte fReset_1_Mask(bool aState)
		{
			try
			{
				if (aState == true)
				{
					return cf_RES_1_Pin; //bit 3
				}
				else
				{
					return 0;
				}
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: " + Name + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				return 0;
			}
		}

		public byte fReset_2_Mask(bool aState)
		{
			try
			{
				if (aState == true)
				{
					return cf_RES_2_Pin; //bit 2
				}
				else
				{
					return 0;
				}
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: " + Name + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				return 0;
			}
		}

		public byte fMDMask(bool aState)
		{
			try
			{
				if (aState == true)
				{
					return cf_MD_Pin; //bit 1
				}
				else
				{
					return 0;
				}
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: " + Name + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				return 0;
			}
		}

		public byte fPC7Mask(bool aState)
		{
			try
			{
				if (aState == true)
				{
					return cf_PC7_Pin; //bit 0
				}
				else
				{
					return 0;
				}
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: " + Name + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				return 0;
			}
		}

		/// <summary>
		/// Sets all four CBUS outputs at once from the low nibble of aCBusState, opening the
		/// adapter first when needed. Bits above 0x0F have no effect because PinsSet forces the
		/// high nibble to 0xF0: aCBusState 0x09 sends 0xF9, RES_1 and PC7 high, RES_2 and MD low.
		/// The timing log appears only with FlashVar.LogDettagliato and a rounded duration above 0
		/// ms.
		/// </summary>
		public bool sFTDICBusCtrl(byte aCBusState, string callerDesc)
		{
			FTD2XX_NET.FTDI.FT_STATUS ftStatus = default(FTD2XX_NET.FTDI.FT_STATUS);
			System.Diagnostics.Stopwatch Timer = new System.Diagnostics.Stopwatch();
			Timer.Reset();
			Timer.Start();
			try
			{
				vfBolConnOpen = false;

				//--------------------------------------------

				if (!(this.IsFTDIObjectOpen()))
				{
					if (COM_Fixed == true)
					{
						// getList false: FTDI_LocID is opened directly without listing devices.
						byte Retval = FTDI_Open_Com_Direct(false, 0, (int)FTDI_LocID, "sFTDICBusCtrl");
						if (Retval != cf_OK)
						{
							return false;
						}
						goto END_CONNECTION;
					}
					byte Retval2 = sFTDIGetDevices(0, "sFTDICBusCtrl[COMHandle]");
					if (Retval2 == cf_OK)
					{
						switch (PrgCaller)
						{
							case EnumProgramCaller.TESTBENCH:
								Log("FTDI_Obj.OpenByLocation: " + FTDI_LocID.ToString());
								ftStatus = FTDI_Obj.OpenByLocation(FTDI_LocID);
								break;
							case EnumProgramCaller.RENRORIX:
								break;
							case EnumProgramCaller.RENRORIX_RESET:
								string Desc = FTDI_Dev_List[FTDI_Index].Description;
								SelCOMManufacturerStr = Strings.Mid(Desc, 1, 8);
								if (SelCOMManufacturerStr == cf_Manufacturer)
								{
									ftStatus = FTDI_Obj.OpenByDescription(Desc);
								}
								break;
							case EnumProgramCaller.FLASH_BOOT:
								string Desc2 = FTDI_Dev_List[FTDI_Index].Description;
								if (Desc2 != "usb <--> serial")
								{
									ftStatus = FTDI_Obj.OpenByDescription(Desc2);
								}
								break;
						}
						if (ftStatus == FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
						{
							goto END_CONNECTION;
						}
						FTDI_ObjClose("sFTDICBusCtrl 1");
						vfCOMErrorHandle = "FTDI chip vfLocalIDDevice() response: " + ftStatus.ToString();
						return false;
					}
					else if (Retval2 < ca_ErrorConn.Length)
					{
						vfCOMErrorHandle = ca_ErrorConn[Retval2];
					}
					else
					{
						vfCOMErrorHandle = "Software problem! Developer, what did you do? - see the ca_ErrorConn array...";
					}
					return false;
				}

				END_CONNECTION:

				//--------------------------------------------

				// init CB_buffer
				ftStatus = FTDI_Obj.GetPinStates(ref CB_state);
				// A failed read returns false before any pin changes and without setting
				// vfCOMErrorHandle.
				if ((ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK))
				{
					return false;
				}

				//Reset 1
				if (!this.PinsSet(cf_RES_1_Pin, ((aCBusState & cf_RES_1_Pin) == 0) ? 0 : 1))
				{
					this.FTDI_ObjClose("sFTDICBusCtrl 2");
					FTDI_LocID = 0;
					vfCOMErrorHandle = "PinsSet RES Pin error";
					return false;
				}
				//Reset 2
				if (!this.PinsSet(cf_RES_2_Pin, ((aCBusState & cf_RES_2_Pin) == 0) ? 0 : 1))
				{
					this.FTDI_ObjClose("sFTDICBusCtrl 3");
					FTDI_LocID = 0;
					vfCOMErrorHandle = "PinsSet Reset_2 Pin error";
					return false;
				}
				//mD
				if (!this.PinsSet(cf_MD_Pin, ((aCBusState & cf_MD_Pin) == 0) ? 0 : 1))
				{
					this.FTDI_ObjClose("sFTDICBusCtrl 4");
					FTDI_LocID = 0;
					vfCOMErrorHandle = "PinsSet MD Pin error";
					return false;
				}
				//PC07
				if (!this.PinsSet(cf_PC7_Pin, ((aCBusState & cf_PC7_Pin) == 0) ? 0 : 1))
				{
					this.FTDI_ObjClose("sFTDICBusCtrl 5");
					FTDI_LocID = 0;
					vfCOMErrorHandle = "PinsSet PC7 Pin error";
					return false;
				}


				// Sends CB_state in one SetBitMode call, so the four lines change together.
				this.FTDIWritePinSet(CB_state);
				if (PrgCaller != EnumProgramCaller.TESTBENCH)
				{
					this.FTDI_ObjClose("sFTDICBusCtrl 6");
				}
				return true;
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: " + Name + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				return false;
			}
			finally
			{
				Timer.Stop();
				if (Convert.ToInt32(Math.Round(Timer.Elapsed.TotalMilliseconds)) > 0)
				{
					if (FlashVar.LogDettagliato)
					{
						Log("sFTDICBusCtrl  in " + Strings.Format(Timer.Elapsed.TotalMilliseconds, "0") + " ms ---------> caller: " + callerDesc);
					}
				}
			}
		}

		/// <summary>
		/// Reads the live modem lines and, for RI, DSR, DCD and CTS, sets the card bit when the
		/// line agrees with its inversion bit in aPerCtrlOld: bit clear and line low, or bit set
		/// and line high. aPerCtrlNew copies aPerCtrlOld with each inversion bit set where the card
		/// bit is clear and cleared where it is set. E.g. aPerCtrlOld 0 and modem byte 0x40 give
		/// aCard_Pin 0x0E and aPerCtrlNew 0x8000.
		/// </summary>
		public bool fGetModemStatus(ref byte aCard_Pin, ref UInt16 aPerCtrlNew, UInt16 aPerCtrlOld, ref FTD2XX_NET.FTDI aObjFTDI)
		{
			byte vCard_Pin_Read = 0;

			try
			{
				//Read Card pins 
				if (aObjFTDI.GetModemStatus(ref vCard_Pin_Read) != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
				{
					return false;
				}

				aPerCtrlNew = (UInt16)aPerCtrlOld;
				aCard_Pin = 0;
				if ((aPerCtrlOld & cf_DPC_RI) == 0)
				{
					if ((vCard_Pin_Read & cf_RI) == 0)
					{
						aCard_Pin = Convert.ToByte((UInt16)(aCard_Pin | cf_BIT_RI));
						aPerCtrlNew = Convert.ToUInt16((UInt16)(aPerCtrlNew & ~0x8000));
					}
					else
					{
						aCard_Pin = Convert.ToByte((UInt16)(aCard_Pin & ~cf_BIT_RI));
						aPerCtrlNew = Convert.ToUInt16((UInt16)(aPerCtrlNew | 0x8000));
					}
				}
				else
				{
					if ((vCard_Pin_Read & cf_RI) == 0)
					{
						aCard_Pin = Convert.ToByte((UInt16)(aCard_Pin & ~cf_BIT_RI));
						aPerCtrlNew = Convert.ToUInt16((UInt16)(aPerCtrlNew | 0x8000));
					}
					else
					{
						aCard_Pin = Convert.ToByte((UInt16)(aCard_Pin | cf_BIT_RI));
						aPerCtrlNew = Convert.ToUInt16((UInt16)(aPerCtrlNew & ~0x8000));
					}
				}

				if ((aPerCtrlOld & cf_DPC_DSR) == 0)
				{
					if ((vCard_Pin_Read & cf_DSR) == 0)
					{
						aCard_Pin = Convert.ToByte((UInt16)(aCard_Pin | cf_BIT_DSR));
						aPerCtrlNew = Convert.ToUInt16((UInt16)(aPerCtrlNew & ~0x2000));
					}
					else
					{
						aCard_Pin = Convert.ToByte((UInt16)(aCard_Pin & ~cf_BIT_DSR));
						aPerCtrlNew = Convert.ToUInt16((UInt16)(aPerCtrlNew | 0x2000));
					}
				}
				else
				{
					if ((vCard_Pin_Read & cf_DSR) == 0)
					{
						aCard_Pin = Convert.ToByte((UInt16)(aCard_Pin & ~cf_BIT_DSR));
						aPerCtrlNew = Convert.ToUInt16((UInt16)(aPerCtrlNew | 0x2000));
					}
					else
					{
						aCard_Pin = Convert.ToByte((UInt16)(aCard_Pin | cf_BIT_DSR));
						aPerCtrlNew = Convert.ToUInt16((UInt16)(aPerCtrlNew & ~0x2000));
					}
				}

				if ((aPerCtrlOld & cf_DPC_DCD) == 0)
				{
					if ((vCard_Pin_Read & cf_DCD) == 0)
					{
						aCard_Pin = Convert.ToByte((UInt16)(aCard_Pin | cf_BIT_DCD));
						aPerCtrlNew = Convert.ToUInt16((UInt16)(aPerCtrlNew & ~0x4000));
					}
					else
					{
						aCard_Pin = Convert.ToByte((UInt16)(aCard_Pin & ~cf_BIT_DCD));
						aPerCtrlNew = Convert.ToUInt16((UInt16)(aPerCtrlNew | 0x4000));
					}
				}
				else
				{
					if ((vCard_Pin_Read & cf_DCD) == 0)
					{
						aCard_Pin = Convert.ToByte((UInt16)(aCard_Pin & ~cf_BIT_DCD));
						aPerCtrlNew = Convert.ToUInt16((UInt16)(aPerCtrlNew | 0x4000));
					}
					else
					{
						aCard_Pin = Convert.ToByte((UInt16)(aCard_Pin | cf_BIT_DCD));
						aPerCtrlNew = Convert.ToUInt16((UInt16)(aPerCtrlNew & ~0x4000));
					}
				}

				if ((aPerCtrlOld & cf_DPC_CTS) == 0)
				{
					if ((vCard_Pin_Read & cf_CTS) == 0)
					{
						aCard_Pin = Convert.ToByte((UInt16)(aCard_Pin | cf_BIT_CTS));
						aPerCtrlNew = Convert.ToUInt16((UInt16)(aPerCtrlNew & ~0x0800));
					}
					else
					{
						aCard_Pin = Convert.ToByte((UInt16)(aCard_Pin & ~cf_BIT_CTS));
						aPerCtrlNew = Convert.ToUInt16((UInt16)(aPerCtrlNew | 0x0800));
					}
				}
				else
				{
					if ((vCard_Pin_Read & cf_CTS) == 0)
					{
						aCard_Pin = Convert.ToByte((UInt16)(aCard_Pin & ~cf_BIT_CTS));
						aPerCtrlNew = Convert.ToUInt16((UInt16)(aPerCtrlNew | 0x0800));
					}
					else
					{
						aCard_Pin = Convert.ToByte((UInt16)(aCard_Pin | cf_BIT_CTS));
						aPerCtrlNew = Convert.ToUInt16((UInt16)(aPerCtrlNew & ~0x0800));
					}
				}

				return true;
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: " + Name + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				return false;
			}
		}

		/// <summary>
		/// Builds the card bits from the EEPROM word alone: each of RI, DSR, DCD and CTS whose
		/// inversion bit is clear sets its bit, so 0x2800 (DSR and CTS bits set) gives 0x05.
		/// </summary>
		public byte fCardDetect(ref UInt16 aPerCtrl)
		{
			try
			{
				byte Temp;
				Temp = 0;
				if ((aPerCtrl & cf_DPC_RI) == 0)
				{
					Temp = Convert.ToByte((UInt16)(Temp | cf_BIT_RI));
				}
				if ((aPerCtrl & cf_DPC_DSR) == 0)
				{
					Temp = Convert.ToByte((UInt16)(Temp | cf_BIT_DSR));
				}
				if ((aPerCtrl & cf_DPC_DCD) == 0)
				{
					Temp = Convert.ToByte((UInt16)(Temp | cf_BIT_DCD));
				}
				if ((aPerCtrl & cf_DPC_CTS) == 0)
				{
					Temp = Convert.ToByte((UInt16)(Temp | cf_BIT_CTS));
				}
				return Temp;
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: " + Name + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				return 0;
			}
		}   //Card Detect

		/// <summary>
		/// Sets a card bit only when the line level agrees with its inversion bit: a clear bit
		/// needs the line low, a set bit needs it high. With word 0x8000 and modem byte 0x40, RI is
		/// inverted and high so bit 0 is set, and the low DSR, DCD and CTS lines add bits 1 to 3,
		/// giving 0x0F.
		/// </summary>
		public byte fCardDetectUnpr(ref UInt16 aPerCtrl, ref byte vCard_Pin_Read)
		{
			try
			{
				byte Temp;
				Temp = 0;
				if ((aPerCtrl & cf_DPC_RI) == 0)
				{
					if ((vCard_Pin_Read & cf_RI) == 0)
					{
						Temp = Convert.ToByte((UInt16)(Temp | cf_BIT_RI));
					}
				}
				else
				{
					if ((vCard_Pin_Read & cf_RI) == cf_RI)
					{
						Temp = Convert.ToByte((UInt16)(Temp | cf_BIT_RI));
					}
				}
				if ((aPerCtrl & cf_DPC_DSR) == 0)
				{
					if ((vCard_Pin_Read & cf_DSR) == 0)
					{
						Temp = Convert.ToByte((UInt16)(Temp | cf_BIT_DSR));
					}
				}
				else
				{
					if ((vCard_Pin_Read & cf_DSR) == cf_DSR)
					{
						Temp = Convert.ToByte((UInt16)(Temp | cf_BIT_DSR));
					}
				}
				if ((aPerCtrl & cf_DPC_DCD) == 0)
				{
					if ((vCard_Pin_Read & cf_DCD) == 0)
					{
						Temp = Convert.ToByte((UInt16)(Temp | cf_BIT_DCD));
					}
				}
				else
				{
					if ((vCard_Pin_Read & cf_DCD) == cf_DCD)
					{
						Temp = Convert.ToByte((UInt16)(Temp | cf_BIT_DCD));
					}
				}
				if ((aPerCtrl & cf_DPC_CTS) == 0)
				{
					if ((vCard_Pin_Read & cf_CTS) == 0)
					{
						Temp = Convert.ToByte((UInt16)(Temp | cf_BIT_CTS));
					}
				}
				else
				{
					if ((vCard_Pin_Read & cf_CTS) == cf_CTS)
					{
						Temp = Convert.ToByte((UInt16)(Temp | cf_BIT_CTS));
					}
				}
				return Temp;
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: " + Name + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				return 0;
			}
		}   //Card Detect

		/// <summary>
		/// Edits one bit of the CB_state shadow and forces the high nibble to 0xF0; nothing reaches
		/// the chip until FTDIWritePinSet. aCB_Pin must be 1, 2, 4 or 8, and any aState other than
		/// 1 clears the bit. Other pin values return false with CB_state unchanged.
		/// </summary>
		public bool PinsSet(int aCB_Pin, int aState)
		{
			try
			{
				switch (aCB_Pin)
				{
					case cf_BIT_RI:
						//PC7
						if (aState == 1)
						{
							CB_state = Convert.ToByte((Byte)(CB_state | cf_BIT_RI));
						}
						else
						{
							CB_state = Convert.ToByte((Byte)(CB_state & ~cf_BIT_RI));
						}

						break;
					case cf_BIT_DSR:
						//MD
						if (aState == 1)
						{
							CB_state = Convert.ToByte((Byte)(CB_state | cf_BIT_DSR));
						}
						else
						{
							CB_state = Convert.ToByte((Byte)(CB_state & ~cf_BIT_DSR));
						}

						break;
					case cf_RES_2_Pin:
						//Select
						if (aState == 1)
						{
							CB_state = Convert.ToByte((Byte)(CB_state | cf_RES_2_Pin));
						}
						else
						{
							CB_state = Convert.ToByte((Byte)(CB_state & ~cf_RES_2_Pin));
						}

						break;
					case cf_RES_1_Pin:
						//RES_1
						if (aState == 1)
						{
							CB_state = Convert.ToByte((Byte)(CB_state | cf_RES_1_Pin));
						}
						else
						{
							CB_state = Convert.ToByte((Byte)(CB_state & ~cf_RES_1_Pin));
						}

						break;
					default:
						return false;
				}

				CB_state = Convert.ToByte((Byte)(CB_state | cf_CBUSMaskCBusOut));

				return true;
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: " + Name + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				return false;
			}
		}



		/// <summary>
		/// Sends a whole mask byte with mode cf_CBUSBitBangMode: the high nibble holds pin
		/// directions and the low nibble the levels.
		/// </summary>
		public bool FTDIWritePinSet(byte CB_State)
		{
			try
			{
				if (FTDI_Obj.SetBitMode(CB_State, cf_CBUSBitBangMode) != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: " + Name + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				return false;
			}
		}   


		/// <summary>
		/// Changes one CBUS pin directly on the chip: it reads the present levels into a local byte
		/// that shadows the CB_state field, edits that bit, forces the 0xF0 direction nibble and
		/// writes it back. The CB_state field itself is not changed.
		/// </summary>
		public bool sFTDIPinsSet(int aCB_Pin, byte vCB_State1, int aState)
		{
			byte CB_state = 0;
			System.Diagnostics.Stopwatch Timer = new System.Diagnostics.Stopwatch();
			Timer.Reset();
			Timer.Start();
			try
			{
				if (FTDI_Obj.GetPinStates(ref CB_state) != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
				{
					return false;
				}

				switch (aCB_Pin)
				{
					case cf_BIT_RI:
						//PC7
						if (aState == 1)
						{
							CB_state = Convert.ToByte((Byte)(CB_state | cf_BIT_RI));
						}
						else
						{
							CB_state = Convert.ToByte((Byte)(CB_state & ~cf_BIT_RI));
						}

						break;
					case cf_BIT_DSR:
						//MD
						if (aState == 1)
						{
							CB_state = Convert.ToByte((Byte)(CB_state | cf_BIT_DSR));
						}
						else
						{
							CB_state = Convert.ToByte((Byte)(CB_state & ~cf_BIT_DSR));
						}

						break;
					case cf_RES_2_Pin:
						//Select
						if (aState == 1)
						{
							CB_state = Convert.ToByte((Byte)(CB_state | cf_RES_2_Pin));
						}
						else
						{
							CB_state = Convert.ToByte((Byte)(CB_state & ~cf_RES_2_Pin));
						}

						break;
					case cf_RES_1_Pin:
						//RES_1
						if (aState == 1)
						{
							CB_state = Convert.ToByte((Byte)(CB_state | cf_RES_1_Pin));
						}
						else
						{
							CB_state = Convert.ToByte((Byte)(CB_state & ~cf_RES_1_Pin));
						}

						break;
					default:
						// Unlike PinsSet, an unknown pin here also shows an error dialog.
						Module1.MsgErr("PinsSet <- FTDI not configured");
						return false;
				}

				CB_state = Convert.ToByte((Byte)(CB_state | cf_CBUSMaskCBusOut));

				if (FTDI_Obj.SetBitMode(CB_state, cf_CBUSBitBangMode) != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
				{
					return false;
				}

				return true;
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: " + Name + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				return false;
			}
			finally
			{
				// Logged on every call, failures included.
				this.Log(">>> sFTDIPinsSet " + aCB_Pin.ToString() + " in " + Strings.Format(Timer.Elapsed.TotalMilliseconds, "0") + " ms");
			}
		}

		//Serial Open / Close

		public bool fBolOpenPort(string vStrCOMport, int vCOMBaudRate)
		{
			// Opens with fixed settings: 8 data bits, no parity, one stop bit, no handshake, 5000
			// ms timeouts and 8192-byte driver buffers. A port already open is closed first
			// because SerialPort rejects buffer-size changes on an open port.
			// UnauthorizedAccessException, which SerialPort raises when the port is in use, only
			// records its message without a dialog; vfBolConnOpen turns true only after Open
			// succeeds.
			try
			{
				if (vfObjSerial == null)
				{
					return false;
				}

				if (vfObjSerial.IsOpen)
				{
					vfObjSerial.Close();
				}

				vfObjSerial.ReadBufferSize = cfMaxBufferSizeSerialPort;
				vfObjSerial.WriteBufferSize = cfMaxBufferSizeSerialPort;
				vfObjSerial.PortName = vStrCOMport;
				vfObjSerial.BaudRate = vCOMBaudRate;
				vfObjSerial.Parity = System.IO.Ports.Parity.None;
				vfObjSerial.DataBits = 8;
				vfObjSerial.StopBits = System.IO.Ports.StopBits.One;
				vfObjSerial.Handshake = System.IO.Ports.Handshake.None;
				vfObjSerial.ReadTimeout = 5000;
				vfObjSerial.WriteTimeout = 5000;

				vfObjSerial.Open();
				vfBolConnOpen = true;
				return true;
			}
			catch (UnauthorizedAccessException Ex)
			{
				vfStrErrorString = Ex.Message;
				return false;
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: " + Name + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				return false;
			}
		}


		/// <summary>
		/// Reports SerialPort.IsOpen, and false once sKillSerialPort has dropped the object.
		/// </summary>
		public bool fIsOpenPort()
		{
			try
			{
				if (vfObjSerial == null)
				{
					return false;
				}

				if (vfObjSerial.IsOpen == true)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: " + Name + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				return false;
			}
		}

		/// <summary>
		/// Applies NewBaudRateValue * 100, so the default 192 becomes 19200; the new rate takes
		/// effect on an open port without reopening it.
		/// </summary>
		public bool NewBaudRateCom()
		{
			try
			{
				if (vfObjSerial == null)
				{
					return false;
				}

				vfObjSerial.BaudRate = NewBaudRateValue * 100;
				return true;
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: " + Name + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				return false;
			}
		}

		//serial data communication

		//close call

		public void sKillSerialPort()
		{
			// After this the port object is gone: fBolOpenPort returns false, and the write, reset
			// and line methods skip their work through their null checks.
			try
			{
				sCloseSerialPort();

				vfObjSerial = null;
				return;
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: " + Name + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
			}
		}

		public void sCloseSerialPort()
		{
			try
			{
				// Cleared first so the flag is false even when there is no port object to close.
				vfBolConnOpen = false;

				if (vfObjSerial == null)
				{
					return;
				}

				if (vfObjSerial.IsOpen)
				{
					vfObjSerial.Close();
				}

				return;
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: " + Name + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
			}

		}

		//write Byte
		public void sSerialWrite(ref byte[] aByteBuffer)
		{
			try
			{
				// Pending input is discarded before sending, so a later fSerialRead sees only
				// bytes that arrive after this write.
				ResetInbuff();

				if (!(Information.IsNothing(vfObjSerial)))
				{
					// ReceivedBytesThreshold is left at its default of 1, the value this set it to:
					// Mono throws NotImplementedException for it.
					vfObjSerial.Write(aByteBuffer, 0, aByteBuffer.Length);
				}
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: " + Name + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
			}

		}

		//write 1 Byte
		public void sSerialWriteOneByte(ref byte aOneByte)
		{
			try
			{
				// Copied into a one-byte array because SerialPort.Write takes an array, offset and
				// count.
				byte[] ByteBuffer = new byte[1];
				ByteBuffer[0] = (Byte)aOneByte;

				if (!(Information.IsNothing(vfObjSerial)))
				{
					// ReceivedBytesThreshold is left at its default of 1, the value this set it to:
					// Mono throws NotImplementedException for it.
					vfObjSerial.Write(ByteBuffer, (Int32)0, (Int32)1);
				}
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: " + Name + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
			}

		}

		//read process
		public int fSerialRead()
		{
			// Returns the number of bytes placed at the start of afByteSerialBuffer: 0 when
			// nothing is pending, -1 when 8192 or more are pending (those stay in the driver
			// buffer), and 0 from the catch.
			int SerialRxByteCount = 0;

			try
			{
				// Clearing first means every byte past the returned count is zero.
				Array.Clear(afByteSerialBuffer, 0, afByteSerialBuffer.Length);
				SerialRxByteCount = vfObjSerial.BytesToRead;
				if (SerialRxByteCount >= cfMaxBufferSizeSerialPort)
				{
					vfCOMErrorHandle = "Read error: Packet too big";
					return -1;
				}

				if (SerialRxByteCount > 0)
				{
					vfObjSerial.Read(afByteSerialBuffer, 0, SerialRxByteCount);
				}

				return SerialRxByteCount;

			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: " + Name + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				return 0;
			}
		}

		//is a specific char in the serial input FIFO?
		public bool fSerialFindOneByte(ref byte aOneByte)
		{
			int SerialRxByteCount;
			byte[] aByteSerialBuffer;
			try
			{
				// Input is consumed only when exactly one byte is pending; that byte is read and
				// compared, while zero or several pending bytes return false and nothing is read.
				SerialRxByteCount = vfObjSerial.BytesToRead;
				if (SerialRxByteCount == 1)
				{
					// Array of two bytes, of which only index 0 is used.
					aByteSerialBuffer = new byte[SerialRxByteCount - (Int32)0 + 1];
					vfObjSerial.Read(aByteSerialBuffer, 0, SerialRxByteCount);
					if (aByteSerialBuffer[0] == aOneByte)
						return true;

					vfCOMErrorHandle = "What happened? Which char did you receive?";
					return false;
				}

				return false;
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: " + Name + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				return false;
			}
		}

		public void ResetInbuff()
		{
			try
			{
				if (!(Information.IsNothing(vfObjSerial)))
				{
					if (vfObjSerial.BytesToRead != 0)
					{
						vfObjSerial.DiscardInBuffer();
					}
				}
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: " + Name + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
			}
		}

		//Rts change for 485 svc board
		public void sRtsIOEnable(ref bool aState)
		{
			// Sets the RTS output of the serial port; nothing happens when the port object is
			// gone.
			try
			{
				if (!(Information.IsNothing(vfObjSerial)))
				{
					vfObjSerial.RtsEnable = aState;
				}
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: " + Name + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
			}
		}

		public void sDtrIOEnable(ref bool aState)
		{

			try
			{

				if (!(Information.IsNothing(vfObjSerial)))
				{
					vfObjSerial.DtrEnable = aState;
				}
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: " + Name + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
			}
		}

		/// <summary>
		/// Returns the carrier-detect input through SerialPort.CDHolding; a missing object returns
		/// false, and a closed port throws into the catch, which also returns false.
		/// </summary>
		public bool fDcdIORead()
		{
			try
			{
				if (!(Information.IsNothing(vfObjSerial)))
				{
					return vfObjSerial.CDHolding;
				}
				else
				{
					return false;
				}
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: " + Name + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				return false;
			}

		}

		//Checksum calc
		public UInt16 fEEPromCheckSumCalc(ref UInt16[] aDataBuffer)
		{
			// Rolling checksum over words 0 to 17 and 0x40 to 0x7E, 81 words: each word is XORed
			// into the running value, which is then rotated left by one bit. Starting at 0xAAAA
			// with word 0 equal to 0, the rotate gives 0x5555. The result belongs at cfEE_CS_Loc.
			UInt16 RData;
			UInt16 Rd_Word = cfEE_CS_Init;
			UInt16 EndChecN = 0;

			try
			{
				while (EndChecN < cfEE_CS_Loc)
				{
					RData = (UInt16)(aDataBuffer[EndChecN] ^ Rd_Word);
					// The cast to UInt16 drops the bit shifted out at the top and RData >> 15
					// brings it back as bit 0, making a 16-bit rotate.
					Rd_Word = (UInt16)((UInt16)(Conversion.Int((RData << 1))) | (UInt16)(Conversion.Int((RData >> 15))));

					EndChecN = (ushort)(EndChecN + 1);
					if (EndChecN == cfEE_Data_Jump)
					{
						EndChecN = cfEE_Data_Landed;
					}
				}
				return Rd_Word;
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: " + Name + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				return Rd_Word;
			}
		}

		/// <summary>
		/// Reflects the last description check made by sFTDIGetDevices or FTDI_Open_Com_Direct.
		/// </summary>
		public bool IsFTDIconfigured()
		{
			return this.FTDIConfigured;
		}

		/// <summary>
		/// Returns true when the adapter cannot be found or opened. In COM_Fixed mode it probes
		/// FTDI_LocID directly and delay has no effect, since getList is false; otherwise it runs
		/// the full scan for vfComPort with delay as the poll limit, and every cf_WAIT_LIST reply
		/// also counts as disconnected. An exception returns false.
		/// </summary>
		public bool IsFTDIdisconnect(uint delay)
		{
			try
			{
				if (COM_Fixed == true)
				{
					if (FTDI_Open_Com_Direct(false, delay, (int)FTDI_LocID, "IsFTDIdisconnect") != cf_OK)
					{
						return true;
					}
					else
					{
						// The open was only a probe: the handle is let go for the next poll or step.
						FTDI_ObjClose("IsFTDIdisconnect");
						return false;
					}
				}
				if (sFTDIGetDevices(delay, "sUnmountUSB[F5Mboot]") != cf_OK)
				{
					return true;
				}
				return false;
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: " + Name + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				return false;
			}
		}

		/// <summary>
		/// True only while FTDI_Obj holds an open handle; the connection methods use it to reuse a
		/// handle that TESTBENCH left open.
		/// </summary>
		public bool IsFTDIObjectOpen()
		{
			if (FTDI_Obj.IsOpen)
			{
				return true;
			}
			else
			{
				return false;
			}

		}

		/// <summary>
		/// A null vfObjSerial after sKillSerialPort throws into the catch, which returns false.
		/// </summary>
		public bool fSetSerialReadTimeout(System.Int32 value)
		{
			try
			{
				vfObjSerial.ReadTimeout = value;
				return true;
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: " + Name + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				return false;
			}
		}

		public System.Int32 fGetSerialReadTimeout()
		{
			try
			{
				return vfObjSerial.ReadTimeout;
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: " + Name + "\r\n" + "\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				return 0;
			}
		}
		/// <summary>
		/// Unlike the other FTDI wrappers it returns nothing and has no catch, so an exception
		/// reaches the caller.
		/// </summary>
		public void FTDI_Cycle_Port()
		{
			FTDI_Obj.CyclePort();
		}

		/// <summary>
		/// CBUS bytes as sFTDIConnection splits them out of the two CBUS words.
		/// </summary>
		public struct CBUSPINCONFIG
		{
			public byte vCBus0;
			public byte vCBus1;
			public byte vCBus2;
			public byte vCBus3;
		}

		/// <summary>
		/// Chooses the reopen rule after a scan: TESTBENCH by location id, RENRORIX_RESET by a
		/// description starting with cf_Manufacturer, FLASH_BOOT by any description other than the
		/// fixed literal, and RENRORIX opens nothing. TESTBENCH also keeps the handle open after
		/// the connection and pin methods.
		/// </summary>
		public enum EnumProgramCaller
		{
			TESTBENCH,
			RENRORIX,
			RENRORIX_RESET,
			FLASH_BOOT
		};
		/// <summary>
		/// Forwards to the Stampa delegate when one was given; exceptions from the sink are
		/// swallowed so logging does not change a method's result.
		/// </summary>
		public void Log(string s)
		{
			try
			{
				if (this.Stampa != null)
				{
					this.Stampa.Invoke(s);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Static helpers around the location-id table at LocIDfile: Init deletes it, saveLocID
		/// appends a line and Exist reports whether it is there, while FTDI_Load_LocID reads it.
		/// Every helper swallows file errors.
		/// </summary>
		public class classFile
		{
			public const string LocIDfile = "c:\\temp\\LocIDTable.txt";
			static bool firstTime = true;
			public classFile()
			{
			}

			public static bool Exist()
			{
				bool TempRes = false;
				try
				{
					TempRes = My.MyProject.Computer.FileSystem.FileExists(classFile.LocIDfile);
				}
				catch (Exception)
				{
				}
				return TempRes;
			}

			public static void Init(string s)
			{
				//cancella il file se esiste
				try
				{
					if (My.MyProject.Computer.FileSystem.FileExists(classFile.LocIDfile))
					{
						My.MyProject.Computer.FileSystem.DeleteFile(classFile.LocIDfile);
					}
				}
				catch (Exception)
				{
				}
			}

			public static void saveLocID(string s)
			{
				try
				{
					// Appends with a CRLF so each call adds one whole line for FTDI_Load_LocID to
					// read.
					My.MyProject.Computer.FileSystem.WriteAllText(classFile.LocIDfile, s + "\r\n", true);
				}
				catch (Exception)
				{
				}
			}
		}
		/// <summary>
		/// Signature of the log sink passed to the constructor.
		/// </summary>
		public delegate void StampaDel(string s);
	}
}
