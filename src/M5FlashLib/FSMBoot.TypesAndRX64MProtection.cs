/*
 * Declares the boot protocol's shared types and two RX64M commands, configuration clearing and
 * command protection setting, each written as a polled state machine. Each call runs one step
 * chosen by RX64M_Sts, moves that step with RX64M_command_change_status, and returns 0 while still
 * working, 1 on success, or 0x80 on failure with the reason in vfFSMErrorHandle. Step 0 builds
 * RX64M_TX_Buf and writes it to the port, step 1 waits 50 ms, step 2 polls the port into
 * RX64M_RX_Buf, and step 3 judges the reply and sets the step back to 0. The constructor stores
 * the port and printer that every step uses.
 */
using System.Diagnostics;
namespace M5FlashLib
{
	public partial class FSMBoot
	{
		/// <summary>
		/// Numbering starts at 0, so cfCOMPLETE is 0, cfERASE_ONLY 1 and cfCONFIGURE 2; because the
		/// aliases below share 0, ToString on that value may return any of the four names.
		/// </summary>
		public enum eBootModes
		{
			cfCOMPLETE,
			cfERASE_ONLY,
			cfCONFIGURE,
			// The program mode is read under these three names as well.
			cfPROGRAM_ONLY = cfCOMPLETE,
			boot_mode = cfCOMPLETE,
			cfBOOTSINGLE2 = cfCOMPLETE
		}

		/// <summary>
		/// The commands write progress through vfFSMProgressHandle: on success they set ProgressStr
		/// to a fixed status text and Verbose to true.
		/// </summary>
		public struct PROGRESSHANDLE
		{
			public int ProgressBar;
			public string ProgressStr;
			public bool Verbose;
			public System.Drawing.Color ColorTxt;
		}

		public enum eResetPin
		{
			Pin_RESET1,
			Pin_RESET2
		}

		public struct MULTIRATIOFORMAT
		{
			public byte MultRatioCount;
			public byte[] MultRatio;
		}

		public struct OPERATFREQFORMAT
		{
			public ushort MinFreq;
			public ushort MaxFreq;
		}

		/// <summary>
		/// Holds two sets of char count, device code and product code, suffixed LE and BE, between
		/// the reply command, size and checksum bytes.
		/// </summary>
		public struct SUPPORTEDDEVICERESP
		{
			public byte RespCmd;
			public byte Size;
			public byte DeviceCount;
			public byte CharCountLE;
			public char[] DeviceCodeLE;
			public char[] ProductCodeLE;
			public byte CharCountBE;
			public char[] DeviceCodeBE;
			public char[] ProductCodeBE;
			public byte CheckSum;
		}

		/// <summary>
		/// Counts and arrays are separate fields, so nothing in the type keeps ClockTypeCount equal
		/// to FreqType.Length; code that fills one must set the other to match.
		/// </summary>
		public struct OPERATFREQRESP
		{
			public byte RespCmd;
			public byte Size;
			public byte ClockTypeCount;
			public OPERATFREQFORMAT[] FreqType;
			public byte CheckSum;
		}

		public struct MULTIRATIOARESP
		{
			public byte RespCmd;
			public byte Size;
			public byte ClockTypeCount;
			public MULTIRATIOFORMAT[] MultiType;
			public byte CheckSum;
		}

		public struct CLOCKMODERESP
		{
			public byte RespCmd;
			public byte Size;
			public byte[] Mode;
			public byte CheckSum;
		}

		public struct MEMAREAFORMAT
		{
			public uint StartAddress;
			public uint EndAddress;
		}

		public struct USERBOOTAREARESP
		{
			public byte RespCmd;
			public byte Size;
			public byte AreaCount;
			public MEMAREAFORMAT[] UserBootArea;
			public byte CheckSum;
		}

		public struct BOOTCHECKSUM
		{
			public byte RespCmd;
			public byte Size;
			public uint BootChecksum;
			public byte CheckSum;
		}

		public struct PROGRAMSTATUSRESP
		{
			public byte RespCmd;
			public byte Size;
			public byte StatusCode;
			public byte ErrorCode;
		}


		public struct ERRORRESP
		{
			public byte RespCmd;
			public byte ErrorType;
			public byte Size;
			public byte CheckSum;
		}

		public enum FSM_RX64M_STS : int
		{
			FSM_RX64M_DEV_TYPE_ACQ_CMD = 0,
			FSM_RX64M_ENDIAN_NOTIF_CMD = 1,
			FSM_RX64M_FREQ_SET_CMD = 2,
			FSM_RX64M_BIT_RATE_SET_CMD = 3,
			FSM_RX64M_SYNCHRONIZATION_CMD = 4,
			FSM_RX64M_ID_AUTH_MODE_ACQ_CMD = 5,
			FSM_RX64M_AREA_ERASE_USER_BOOT_AREA_CMD = 6,
			FSM_RX64M_AREA_ERASE_DATA_AREA_CMD = 7,
			FSM_RX64M_AREA_ERASE_USER_AREA_CMD = 8,
			FSM_RX64M_CONFIGURATION_CLEARING_CMD = 9,
			FSM_RX64M_PROGRAMMING_CMD = 10,
			FSM_RX64M_OFS_SETTING_CMD = 11,
			FSM_RX64M_ENDIAN_SETTING_CMD = 12,
			FSM_RX64M_ID_CODE_SETTING_CMD = 13,
			FSM_RX64M_ID_CODE_ACQUISITION_CMD = 14,
			FSM_RX64M_COMMAND_PROTECTION_SETTING_CMD = 15,
		}

		public enum EnumProgramCaller
		{
			TESTBENCH,
			RENRORIX,
			RENRORIX_RESET,
			FLASH_BOOT
		}

		// Delegato per Invio Stampa
		public delegate void StampaDel(string s);

		/// <summary>
		/// ''' Comando di cancellazione della configurazione del RX64M ''
		/// </summary>
		ushort RX64M_configuration_clearing_Cmd()
		{
			ushort functionReturnValue = default;
			int rx_len = 0;
			byte nextSts;
			int waitMs;
			functionReturnValue = 0;
			try
			{
                    // Both commands here step on the same RX64M_Sts, so only one exchange can be
                    // in progress at a time; starting another mid-exchange would enter it at the
                    // wrong step.
                    switch (RX64M_Sts)
					{
						case 0:
                        // The six-byte frame is fixed; byte 3, 0x1C, is the value step 3 expects
                        // echoed back at RX64M_RX_Buf[3].
                        RX64M_TX_Buf = new byte[6];
                        RX64M_TX_Buf[0] = 0x1;
                        RX64M_TX_Buf[1] = 0x0;
                        RX64M_TX_Buf[2] = 0x1;
                        RX64M_TX_Buf[3] = 0x1C;
                        RX64M_TX_Buf[4] = 0xE3;
                        RX64M_TX_Buf[5] = 0x3;

						    vfCOMHandle.sSerialWrite(ref RX64M_TX_Buf);
						    // The step moves to 1 only after the write, so the 50 ms wait starts
						    // on the next call.
						    nextSts = 1;
						    RX64M_command_change_status(ref nextSts);
						    break;

						case 1:
						    // The method stays in step 1 until WaitTimer reports true, giving the
						    // device time before the first read.
						    waitMs = 50;
						    if (WaitTimer(ref waitMs))
						    {
						        nextSts = 2;
						        RX64M_command_change_status(ref nextSts);
						    };

						    break;

						case 2:
						    // A negative count from fSerialRead is taken as a port failure and
						    // ends the command with 0x80.
						    rx_len = vfCOMHandle.fSerialRead();
						    if (rx_len < 0)
						    {
						        vfFSMErrorHandle = "RX64M Configuration Clearing Command" + "\r\n" +
						            "Serial - General error";
						        functionReturnValue = 0x80;
						        return functionReturnValue;
						    };

						    // ----------------------------------
						    if (rx_len >= 6)
						    {
						        // With fewer than 6 bytes the step stays at 2 and the next call
						        // reads again; 6 is enough for step 3, which reads bytes 3 and 4.
						        // The array holds exactly rx_len bytes copied from the start of
						        // afByteSerialBuffer.
						        RX64M_RX_Buf = new byte[rx_len - 1 + 1];
						        for (var i = 0u; i <= rx_len - 1; i++)
						            RX64M_RX_Buf[System.Convert.ToInt32(i)] = vfCOMHandle.afByteSerialBuffer[System.Convert.ToInt32(i)];
						        nextSts = 3;
						        RX64M_command_change_status(ref nextSts);
						    };
						    // The 2000 ms timer is checked on every call in step 2, so a reply
						    // that never reaches 6 bytes ends in a timeout failure.
						    waitMs = 2000;
						    if (WaitTimer(ref waitMs))
						    {
						        vfFSMErrorHandle = "RX64M Configuration Clearing Command" + "\r\n" + "Serial - Timeout error";
						        functionReturnValue = 0x80;
						        return functionReturnValue;
						    };
						    // ----------------------------------
						    break;

						case 3:
						    // The step returns to 0 before the reply is judged, so the next call
						    // sends a fresh frame whatever the result.
						    nextSts = 0;
						    RX64M_command_change_status(ref nextSts);
						    // Success is byte 3 equal to the command byte sent; 0x9C is that byte
						    // with bit 7 set (0x1C | 0x80) and marks an error reply whose code
						    // sits at byte 4. Any other byte 3 is reported as a data error.
						    if (RX64M_RX_Buf[3] == 0x1C)
						    {
						        vfFSMProgressHandle.ProgressStr = "Configuration Clearing  --> OK";
						        vfFSMProgressHandle.Verbose = true;
						        functionReturnValue = 1;
						        return functionReturnValue;
						    }
						    else if (RX64M_RX_Buf[3] == 0x9C)
						    {
						        switch (RX64M_RX_Buf[4])
						        {
						            case 0xC1:
						                vfFSMErrorHandle = "RX64M Configuration Clearing Command" + "\r\n" +
						                    "Packet Error";
						                break;

						            case 0xC2:
						                vfFSMErrorHandle = "RX64M Configuration Clearing Command" + "\r\n" +
						                    "Checksum Error";
						                break;

						            case 0xC3:
						                vfFSMErrorHandle = "RX64M IConfiguration Clearing Command" + "\r\n" + "Flow Error";
						                break;

						            case 0xDA:
						                vfFSMErrorHandle = "RX64M Configuration Clearing Command" + "\r\n" +
						                    "Protection Error";
						                break;

						            case 0xE0:
						                vfFSMErrorHandle = "RX64M Configuration Clearing Command" + "\r\n" +
						                    "Non Blank Error";
						                break;

						            case 0xE1:
						                vfFSMErrorHandle = "RX64M Configuration Clearing Command" + "\r\n" + "Erase Error";
						                break;

						            case 0xE2:
						                vfFSMErrorHandle = "RX64M Configuration Clearing Command" + "\r\n" +
						                    "Program Error";
						                break;

						            default:
						                vfFSMErrorHandle = "RX64M Configuration Clearing Command" + "\r\n" +
						                    "Serial Data Error";
						                break;
						        }
						    }
						    else
						    {
						        vfFSMErrorHandle = "RX64M Configuration Clearing Command" + "\r\n" + "Serial Data Error";
						    };

						    functionReturnValue = 0x80;
						    return functionReturnValue;

						default:
						    nextSts = 0;
						    RX64M_command_change_status(ref nextSts);
						    vfFSMErrorHandle = "RX64M Configuration Clearing Command" + "\r\n" +
						        "Programming send command - Software error";
						    functionReturnValue = 0x80;
						    break;
					}
			}
			catch (System.Exception ex)
			{
				vfStrErrorString = "Class name: FSMBoot" + "\r\n" +
				"\r\n" +
				"Error source: " + ex.Source + "\r\n" +
				"\r\n" +
				"Error StackTrace: " + ex.StackTrace + "\r\n" +
				"\r\n" +
				"Error Message: " + ex.Message;

				// An exception is shown to the user and not rethrown. The step is reset to 0 and
				// the command reports failure, so the caller stops polling.
				Module1.MsgErr(vfStrErrorString);
				nextSts = 0;
				RX64M_command_change_status(ref nextSts);
				vfFSMErrorHandle = "RX64M Configuration Clearing Command" + "\r\n" + ex.Message;
				functionReturnValue = 0x80;
			}

			return functionReturnValue;
		}

		/// <summary>
		/// ''' Comando di impostazione della protezione comandi del RX64M ''
		/// </summary>
		ushort RX64M_command_protection_setting_Cmd()
		{
			ushort functionReturnValue = default;
			int rx_len = 0;
			uint i = 0;
			uint checksum = 0;
			uint sum = 0;
			byte nextSts;
			int waitMs;

			functionReturnValue = 0;
			try
			{
                    switch (RX64M_Sts)
					{
						case 0:
						    // Bytes 0 to 2 are fixed, 0x20 at byte 3 is the command byte a good
						    // reply echoes, byte 4 carries one data byte, byte 5 the checksum and
						    // byte 6 a closing 0x3.
						    RX64M_TX_Buf = new byte[7];
						    RX64M_TX_Buf[0] = 0x1;
						    RX64M_TX_Buf[1] = 0x0;
						    RX64M_TX_Buf[2] = 0x2;
						    RX64M_TX_Buf[3] = 0x20;

						    // ... Unprotect or protect bytes for endianess ...
						    if ((vfMOTHandle.option_setting_memory[39] & 0x7) == 0x7)
						    {
						        // The low three bits of option_setting_memory[39] pick the source:
						        // all set takes index 3, all clear takes index 0, and any mix
						        // fails before anything is sent, leaving the step at 0. OR with
						        // 0x3F forces the low six bits on, so only the top two bits of the
						        // chosen byte vary; for example 0x80 becomes 0xBF.
						        RX64M_TX_Buf[4] = System.Convert.ToByte(vfMOTHandle.option_setting_memory[3] | 0x3F);
						    }
						    else if ((vfMOTHandle.option_setting_memory[39] & 0x7) == 0x0)
						    {
						        RX64M_TX_Buf[4] = System.Convert.ToByte(vfMOTHandle.option_setting_memory[0] | 0x3F);
						    }
						    else
						    {
						        vfFSMErrorHandle = "RX64M Command Protection Setting" + "\r\n" +
						            "Wrong endianess code";
						        functionReturnValue = 0x80;
						        return functionReturnValue;
						    }

						    // ... Calculation of chcksum ...
						    for (i = 1; i <= 4; i++)
						        sum += RX64M_TX_Buf[System.Convert.ToInt32(i)];
						    // Negating the sum and keeping the low byte makes bytes 1 to 5 add to
						    // zero modulo 256. Example: data byte 0x3F gives sum 0x00 + 0x02 +
						    // 0x20 + 0x3F = 0x61, checksum 0x9F, and 0x61 + 0x9F = 0x100. Unary
						    // minus on a uint widens to long, and the mask brings the result back
						    // into 0..255.
						    checksum = (uint)(-(sum) & 0xFF);

						    RX64M_TX_Buf[5] = System.Convert.ToByte(checksum);
						    RX64M_TX_Buf[6] = 0x3;
						    vfCOMHandle.sSerialWrite(ref RX64M_TX_Buf);
						    nextSts = 1;
						    RX64M_command_change_status(ref nextSts);
						    break;

						case 1:
						    waitMs = 50;
						    if (WaitTimer(ref waitMs))
						    {
						        nextSts = 2;
						        RX64M_command_change_status(ref nextSts);
						    };
						    break;

						case 2:
						    // Reading, the 6-byte minimum and the 2000 ms timeout work as in the
						    // configuration clearing command.
						    rx_len = vfCOMHandle.fSerialRead();
						    if (rx_len < 0)
						    {
						        vfFSMErrorHandle = "RX64M Command Protection Setting" + "\r\n" +
						            "Serial - General error";
						        functionReturnValue = 0x80;
						        return functionReturnValue;
						    };

						    // ----------------------------------
						    if (rx_len >= 6)
						    {
						        RX64M_RX_Buf = new byte[rx_len - 1 + 1];
						        for (i = 0; i <= rx_len - 1; i++)
						            RX64M_RX_Buf[System.Convert.ToInt32(i)] = vfCOMHandle.afByteSerialBuffer[System.Convert.ToInt32(i)];
						        nextSts = 3;
						        RX64M_command_change_status(ref nextSts);
						    };
						    waitMs = 2000;
						    if (WaitTimer(ref waitMs))
						    {
						        vfFSMErrorHandle = "RX64M Command Protection Setting" + "\r\n" + "Serial - Timeout error";
						        functionReturnValue = 0x80;
						        return functionReturnValue;
						    };
						    // ----------------------------------
						    break;

						case 3:
						    nextSts = 0;
						    RX64M_command_change_status(ref nextSts);
						    // 0xA0 is 0x20 with bit 7 set and marks an error reply with its code
						    // at byte 4. This table has no 0xE0 case, so that code is reported as
						    // a data error here.
						    if (RX64M_RX_Buf[3] == 0x20)
						    {
						        vfFSMProgressHandle.ProgressStr = "Protection Setting      --> OK";
						        vfFSMProgressHandle.Verbose = true;
						        functionReturnValue = 1;
						        return functionReturnValue;
						    }
						    else if (RX64M_RX_Buf[3] == 0xA0)
						    {
						        switch (RX64M_RX_Buf[4])
						        {
						            case 0xC1:
						                vfFSMErrorHandle = "RX64M Command Protection Setting" + "\r\n" + "Packet Error";
						                break;

						            case 0xC2:
						                vfFSMErrorHandle = "RX64M Command Protection Setting" + "\r\n" +
						                    "Checksum Error";
						                break;

						            case 0xC3:
						                vfFSMErrorHandle = "RX64M Command Protection Setting" + "\r\n" + "Flow Error";
						                break;

						            case 0xDA:
						                vfFSMErrorHandle = "RX64M Command Protection Setting" + "\r\n" +
						                    "Protection Error";
						                break;

						            case 0xE1:
						                vfFSMErrorHandle = "RX64M Command Protection Setting" + "\r\n" + "Erase Error";
						                break;

						            case 0xE2:
						                vfFSMErrorHandle = "RX64M Command Protection Setting" + "\r\n" + "Program Error";
						                break;

						            default:
						                vfFSMErrorHandle = "RX64M Command Protection Setting" + "\r\n" +
						                    "Serial Data Error";
						                break;
						        }
						    }
						    else
						    {
						        vfFSMErrorHandle = "RX64M Command Protection Setting" + "\r\n" + "Serial Data Error";
						    };

						    functionReturnValue = 0x80;
						    return functionReturnValue;

						default:
						    nextSts = 0;
						    RX64M_command_change_status(ref nextSts);
						    vfFSMErrorHandle = "RX64M Command Protection Setting" + "\r\n" +
						        "Programming send command - Software error";
						    functionReturnValue = 0x80;
						    break;
					}
			}
			catch (System.Exception ex)
			{
				vfStrErrorString = "Class name: FSMBoot" + "\r\n" +
				"\r\n" +
				"Error source: " + ex.Source + "\r\n" +
				"\r\n" +
				"Error StackTrace: " + ex.StackTrace + "\r\n" +
				"\r\n" +
				"Error Message: " + ex.Message;

				Module1.MsgErr(vfStrErrorString);
				// This handler leaves RX64M_Sts unchanged and does not set vfFSMErrorHandle, so
				// the exception reaches the caller only as the 0x80 return and the message box.
				functionReturnValue = 0x80;
			}

			return functionReturnValue;
		}


		/// <summary>
		/// Stampa and COMHandle are stored for the state steps, the .mot reader and the receive
		/// buffer made, and the states the caller watches set: END (17) for done, INIT (0) for a
		/// failure. The port object is used directly by every command, so it must be open before any
		/// step runs.
		/// </summary>
		public FSMBoot(COMHandle.StampaDel Stampa, COMHandle COMHandle)
		{
			// Stampa is typed COMHandle.StampaDel, which is a different delegate type from the
			// StampaDel declared in this class.
			this.Stampa = Stampa;
			this.vfCOMHandle = COMHandle;
			// Each instance gets its own .mot reader; the protection command reads option bytes 0,
			// 3 and 39 from its option_setting_memory.
			vfMOTHandle = new MOTHandle();
			vfRxBuffer = new RxBufferMot();
			vfExitState = cfFSM_END;
			vfErrorState = cfFSM_INIT;
		}

	}
}
