/*
 * Supplies the step functions of a boot state machine for a microcontroller board behind an FTDI
 * USB-serial adapter. They wait for the USB adapter, set the reset, MD and PC7 control pins
 * through the adapter's CBUS byte, open and close the serial port, and run an automatic bit-rate
 * handshake. They then drive an inquiry sequence whose replies are parsed and checksummed by
 * fReceiveData. Each step returns 0 while still pending, 1 when done and 128 on failure, and
 * reports through the shared vfFSMErrorHandle and vfFSMProgressHandle. Inquiry progress lives in
 * vfInquiryState, vfRxBuffer and vfErrorResp, which persist between calls.
 */
using System;

namespace M5FlashLib
{
	public partial class FSMBoot
	{
		#region Micro Control Functions

		/// <summary>
		/// Returns 0 while the adapter still reports itself disconnected and the cfWAITSTATEEEPROM
		/// wait has not run out. It returns 128 once that wait expires, and 1 as soon as the
		/// adapter no longer reports a disconnect.
		/// </summary>
		private byte sUnmountUSB()
		{
			byte sUnmountUSBRet = default;
			try
			{
				if (FlashVar.LogDettagliato)
				{
					Log("sUnmountUSB ...");
				}

				// Waiting for phisical FTDI USB unmount...
				// If, for any reason, the USB driver connection exceeds 8 sec, then ... ERROR
				int waitTime = cfWAITSTATEEEPROM;
				// WaitTimer returns false while time remains, so the step waits while the adapter
				// reports disconnected and fails once the wait has expired; otherwise it logs success.
				if (vfCOMHandle.IsFTDIdisconnect(0))
				{
					if (!WaitTimer(ref waitTime))
					{
						sUnmountUSBRet = 0;
						return sUnmountUSBRet;
					}
					vfFSMErrorHandle = "USB unmount - Timeout error";
					sUnmountUSBRet = 128;
					return sUnmountUSBRet;
				}
				else
				{
					Log("sUnmountUSB ok");
				}

				// The progress scale runs to 10000. A cfCONFIGURE run marks the bar complete
				// without setting a progress string, while other modes show 400 of 10000, which is
				// 4%.
				if (vfBootModeActive == eBootModes.cfCONFIGURE)
				{
					// Full step, 100% progress bar
					vfFSMProgressHandle.ProgressBar = 10000;
				}
				else
				{
					vfFSMProgressHandle.ProgressStr = "Restart USB --> OK";
					vfFSMProgressHandle.ProgressBar = 400;
					vfFSMProgressHandle.Verbose = false;
				}
				sUnmountUSBRet = 1;
			}
			catch (Exception ex)
			{
				// This handler shows the exception's source, stack trace and message through
				// Module1.MsgErr and returns 128, so an exception looks like any other failed
				// step. The other state methods here handle exceptions the same way, except
				// sTransInqFSM and fInquiryFSM.
				vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				sUnmountUSBRet = 128;
			}
			return sUnmountUSBRet;
		}

		/// <summary>
		/// ORs the two reset masks chosen by Reset1 and Reset2 with MD and PC7 held true into one
		/// CBUS byte and writes it to the adapter. After a 200 ms wait it reports success at 600 of
		/// 10000. The pin write is repeated on every call, including the calls that return 0 while
		/// the wait is running.
		/// </summary>
		private byte sMicroResetState(bool Reset1, bool Reset2)
		{

			byte sMicroResetStateRet = default;
			try
			{
				// Pin control is refused when the caller is RENRORIX; the 128 result stops the sequence
				// before any pin is touched.
				if (BootProgramCaller == EnumProgramCaller.RENRORIX)
				{
					vfFSMErrorHandle = " Permission denied: RENRORIX is not authorized to set up FTDI pins";
					sMicroResetStateRet = 128;
					return sMicroResetStateRet;
				}

				// Reset = 0: True
				// Reset = 1: False
				byte CbusState = 0;
				CbusState |= vfCOMHandle.fReset_1_Mask(Reset1);
				CbusState |= vfCOMHandle.fReset_2_Mask(Reset2);
				CbusState |= vfCOMHandle.fMDMask(true);
				CbusState |= vfCOMHandle.fPC7Mask(true);
				// On a failed pin write, the COM layer's own error text is copied into
				// vfFSMErrorHandle, so the failure reason is kept with the 128 result.
				if (!vfCOMHandle.sFTDICBusCtrl(CbusState, "sMicroResetState"))
				{
					vfFSMErrorHandle = vfCOMHandle.vfCOMErrorHandle;
					sMicroResetStateRet = 128;
					return sMicroResetStateRet;
				}

				// The THREAD will insert 200 ms of delay for the reset procedure
				int waitTime = 200;
				// WaitTimer returns false while time remains. A result of 0 keeps this step
				// pending, and only after the 200 ms have passed does the code fall through to
				// success.
				if (WaitTimer(ref waitTime) == false)
				{
					sMicroResetStateRet = 0;
					return sMicroResetStateRet;
				}
				vfFSMProgressHandle.ProgressStr = "\r\nReset MCU               --> OK";
				vfFSMProgressHandle.ProgressBar = 600;
				vfFSMProgressHandle.Verbose = false;
				sMicroResetStateRet = 1;
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				sMicroResetStateRet = 128;
			}
			return sMicroResetStateRet;
		}

		/// <summary>
		/// Picks the reset-mask pattern from the board description. A board with only RX21A or only
		/// RX64M gets reset mask 1 false and mask 2 true. A board with both uses the micro field:
		/// RX21A gets that same pattern and RX64M gets the mirror pattern. MD and PC7 stay true,
		/// and after a cfWAKEUPFROMRESET wait the step reports 700 of 10000.
		/// </summary>
		private byte sBootModeState(ref Board.Board_desc board_current)
		{
			byte sBootModeStateRet = default;
			try
			{
				//Pay attention! sBootModeState can only be called from FlashLib, not from RENRORIX
				if (BootProgramCaller == EnumProgramCaller.RENRORIX)
				{
					vfFSMErrorHandle = " Permission denied: RENRORIX is not authorized to set up FTDI pins";
					sBootModeStateRet = 128;
					return sBootModeStateRet;
				}

				byte state = 0;
				// The value from Check_micro_board is cast to byte and matched against the
				// microOnBoard constants. Any value outside the three listed cases fails with 128
				// before a pin is written.
				byte board = (byte)Board.Check_micro_board(ref board_current);
				switch (board)
				{
					case (int)Board.microOnBoard.RX21A_ONLY:
						state |= vfCOMHandle.fReset_1_Mask(false);
						state |= vfCOMHandle.fReset_2_Mask(true);
						break;

					case (int)Board.microOnBoard.RX64M_ONLY:
						state |= vfCOMHandle.fReset_1_Mask(false);
						state |= vfCOMHandle.fReset_2_Mask(true);
						break;

					case (int)Board.microOnBoard.RX21A_AND_RX64M:
						// If micro is neither RX21A nor RX64M, no reset mask is ORed in, and only
						// the MD and PC7 masks reach the adapter.
						if (micro == (int)Board.EnumMicroType.RX21A)
						{
							state |= vfCOMHandle.fReset_1_Mask(false);
							state |= vfCOMHandle.fReset_2_Mask(true);
						}
						else if (micro == (int)Board.EnumMicroType.RX64M)
						{
							state |= vfCOMHandle.fReset_1_Mask(true);
							state |= vfCOMHandle.fReset_2_Mask(false);
						}
						break;

					default:
						vfFSMErrorHandle = "Invalid selection - uC doesn't exist";
						sBootModeStateRet = 128;
						return sBootModeStateRet;
				}

				state |= vfCOMHandle.fMDMask(true);
				state |= vfCOMHandle.fPC7Mask(true);
				if (!vfCOMHandle.sFTDICBusCtrl(state, "sBootModeState"))
				{
					vfFSMErrorHandle = vfCOMHandle.vfCOMErrorHandle;
					sBootModeStateRet = 128;
					return sBootModeStateRet;
				}

				// The THREAD will insert a cfWAKEUPFROMRESET ms delay for the reset procedure
				int waitTime = cfWAKEUPFROMRESET;
				if (WaitTimer(ref waitTime) == false)
				{
					sBootModeStateRet = 0;
					return sBootModeStateRet;
				}
				vfFSMProgressHandle.ProgressStr = "MCU Boot Mode active    --> OK";
				vfFSMProgressHandle.Verbose = false;
				vfFSMProgressHandle.ProgressBar = 700;
				sBootModeStateRet = 1;
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				sBootModeStateRet = 128;
			}
			return sBootModeStateRet;
		}

		/// <summary>
		/// Opens vfComPort at 9600 baud through the COM handle. A refused open fails the step with
		/// 128. Otherwise a 200 ms wait must pass before success shows 800 of 10000.
		/// </summary>
		private byte fOpenComState()
		{
			byte fOpenComStateRet = default;
			try
			{
				if (!vfCOMHandle.fBolOpenPort(vfComPort, 9600))
				{
					vfFSMErrorHandle = "The COM is closed - COM Closed Error";
					fOpenComStateRet = 128;
					return fOpenComStateRet;
				}
				// The THREAD will insert 200 ms of delay to allow TX and RX FIFO clearing procedure
				int waitTime = 200;
				if (WaitTimer(ref waitTime) == false)
				{
					fOpenComStateRet = 0;
					return fOpenComStateRet;
				}
				vfFSMProgressHandle.ProgressStr = "Open COM                --> OK";
				vfFSMProgressHandle.Verbose = false;
				vfFSMProgressHandle.ProgressBar = 800;
				fOpenComStateRet = 1;
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				fOpenComStateRet = 128;
			}
			return fOpenComStateRet;
		}

		/// <summary>
		/// Closes the bootloader serial link through sBootloaderCloseSerial. The step then stays
		/// pending for 200 ms before reporting success at 9800 of 10000, near the end of the
		/// progress scale.
		/// </summary>
		private byte fCloseSerialState()
		{
			byte fCloseSerialStateRet = default;
			try
			{
				sBootloaderCloseSerial();
				int waitTime = 200;
				if (WaitTimer(ref waitTime) == false)
				{
					fCloseSerialStateRet = 0;
					return fCloseSerialStateRet;
				}

				vfFSMProgressHandle.ProgressStr = "Close serial port       --> OK";
				vfFSMProgressHandle.ProgressBar = 9800;
				vfFSMProgressHandle.Verbose = false;
				fCloseSerialStateRet = 1;
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				fCloseSerialStateRet = 128;
			}
			return fCloseSerialStateRet;
		}

		/// <summary>
		/// Writes both reset masks true, MD true and PC7 false; the PC7 level is the reverse of the
		/// one the boot-mode steps use. After a 200 ms wait it reports the reset at 9900 of 10000.
		/// Like the other pin-driving steps, it refuses with 128 when BootProgramCaller is
		/// RENRORIX.
		/// </summary>
		private byte fMicroResetAfterProgrState()
		{
			byte fMicroResetAfterProgrStateRet = default;
			try
			{
				if (BootProgramCaller == EnumProgramCaller.RENRORIX)
				{
					vfFSMErrorHandle = " Permission denied: RENRORIX is not authorized to set up FTDI pins";
					fMicroResetAfterProgrStateRet = 128;
					return fMicroResetAfterProgrStateRet;
				}

				// Reset = 0: True
				// Reset = 1: False
				byte state = 0;
				state |= vfCOMHandle.fReset_1_Mask(true);
				state |= vfCOMHandle.fReset_2_Mask(true);
				state |= vfCOMHandle.fMDMask(true);
				state |= vfCOMHandle.fPC7Mask(false);
				if (!vfCOMHandle.sFTDICBusCtrl(state, "fMicroResetAfterProgrState"))
				{
					vfFSMErrorHandle = vfCOMHandle.vfCOMErrorHandle;
					fMicroResetAfterProgrStateRet = 128;
					return fMicroResetAfterProgrStateRet;
				}
				// The THREAD will insert 200 ms of delay for the reset procedure
				int waitTime = 200;
				if (WaitTimer(ref waitTime) == false)
				{
					fMicroResetAfterProgrStateRet = 0;
					return fMicroResetAfterProgrStateRet;
				}
				vfFSMProgressHandle.ProgressStr = "Reset MCU               --> OK";
				vfFSMProgressHandle.ProgressBar = 9900;
				vfFSMProgressHandle.Verbose = false;
				fMicroResetAfterProgrStateRet = 1;
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				fMicroResetAfterProgrStateRet = 128;
			}
			return fMicroResetAfterProgrStateRet;
		}

		/// <summary>
		/// The only public step in this file. It writes both reset masks false with MD true and PC7
		/// false, so it differs from the post-programming reset only in the reset-mask levels. It
		/// then waits cfWAKEUPFROMRESET and fills the bar to 10000.
		/// </summary>
		public byte fUserBootModeState()
		{

			byte fUserBootModeStateRet = default;
			try
			{
				if (BootProgramCaller == EnumProgramCaller.RENRORIX)
				{
					vfFSMErrorHandle = " Permission denied: RENRORIX is not authorized to set up FTDI pins";
					fUserBootModeStateRet = 128;
					return fUserBootModeStateRet;
				}

				// Reset = 0: True
				// Reset = 1: False
				byte state = 0;
				state |= vfCOMHandle.fReset_1_Mask(false);
				state |= vfCOMHandle.fReset_2_Mask(false);
				state |= vfCOMHandle.fMDMask(true);
				state |= vfCOMHandle.fPC7Mask(false);
				if (!vfCOMHandle.sFTDICBusCtrl(state, "fUserBootModeState"))
				{
					vfFSMErrorHandle = vfCOMHandle.vfCOMErrorHandle;
					fUserBootModeStateRet = 128;
					return fUserBootModeStateRet;
				}
				// The THREAD will insert a cfWAKEUPFROMRESET ms delay for the reset procedure
				int waitTime = cfWAKEUPFROMRESET;
				if (WaitTimer(ref waitTime) == false)
				{
					fUserBootModeStateRet = 0;
					return fUserBootModeStateRet;
				}
				vfFSMProgressHandle.ProgressStr = "User Boot mode MCU  --> OK";
				// Full step, 100% progress bar
				vfFSMProgressHandle.ProgressBar = 10000;
				vfFSMProgressHandle.Verbose = false;
				fUserBootModeStateRet = 1;
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				fUserBootModeStateRet = 128;
			}
			return fUserBootModeStateRet;
		}

		/// <summary>
		/// First half of the automatic bit-rate handshake: each call writes one 0x00 byte and
		/// searches the input for a 0x00 echo. An echo ends the step at 900 of 10000. A miss bumps
		/// vfAutoAdjBitRateRepeat and returns 0, so the byte is written again on the next call.
		/// Only the timeout branch resets that counter; success leaves it as it is.
		/// </summary>
		private byte fBitRateAdjustState()
		{
			byte fBitRateAdjustStateRet = default, b;
			try
			{
				// First step: Send 0x00    // used to set the microbit SERIAL rate
				b = 0x00;
				vfCOMHandle.sSerialWriteOneByte(ref b);

				// Secound step: Wait a 0x00 Echo
				b = 0x00;
				if (vfCOMHandle.fSerialFindOneByte(ref b))
				{
					vfFSMProgressHandle.ProgressStr = "Adj. Bit Rate 1st step  --> OK";
					vfFSMProgressHandle.ProgressBar = 900;
					vfFSMProgressHandle.Verbose = false;
					fBitRateAdjustStateRet = 1;
					return fBitRateAdjustStateRet;
				}
				else if (vfAutoAdjBitRateRepeat > 60)
				{
					// Timeout error... The boot mode seeking is expired after about 12 seconds
					vfAutoAdjBitRateRepeat = 0;
					vfFSMErrorHandle = "MCU is not in BOOT MODE - Boot Mode Error";
					fBitRateAdjustStateRet = 128;
					return fBitRateAdjustStateRet;
				}
				else
				{
					// Resend the sequence to adjust serial bit rate
					vfAutoAdjBitRateRepeat += 1;
					// Starting from 0, the first 61 misses raise the counter to 61. The 62nd miss
					// sees 61 > 60, resets the counter and fails the step with 128.
					fBitRateAdjustStateRet = 0;
				}
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				fBitRateAdjustStateRet = 128;
			}
			return fBitRateAdjustStateRet;
		}

		/// <summary>
		/// Second half of the handshake. While the cfWAKEUPFROMRESET wait is running, each call
		/// works out the byte expected from the micro and searches the received data for it. It
		/// returns 1 at 1000 of 10000 when the byte is found and 0 otherwise. Once the wait has
		/// expired, it fails with a timeout. The expected byte is 0xE6 for RX21A and 0xC1 for
		/// RX64M.
		/// </summary>
		private byte fBitRateAdjustEndState(ref Board.Board_desc board_current)
		{
			byte fBitRateAdjustEndStateRet = default;
			byte expectedByte = 0;

			try
			{
				int waitTime = cfWAKEUPFROMRESET;
				if (WaitTimer(ref waitTime) == false)
				{
					byte b = (byte)Board.Check_micro_board(ref board_current);
					switch (b)
					{
						case (int)Board.microOnBoard.RX21A_ONLY:
							expectedByte = 0xE6;
							break;

						case (int)Board.microOnBoard.RX64M_ONLY:
							expectedByte = 0xC1;
							break;

						// With both micros on the board, an erase-only run takes the micro from
						// the micro field. Every other mode takes it from
						// vfMOTHandle.MicroFromFileName.
						case (int)Board.microOnBoard.RX21A_AND_RX64M:
							if (vfBootModeActive == eBootModes.cfERASE_ONLY)
							{
								if (micro == (int)Board.EnumMicroType.RX21A)
								{
									expectedByte = 0xE6;
								}
								else if (micro == (int)Board.EnumMicroType.RX64M)
								{
									expectedByte = 0xC1;
								}
							}
							else
							{
								if (vfMOTHandle.MicroFromFileName == ((int)(Board.EnumMicroType.RX21A)))
								{
									expectedByte = 0xE6;
								}
								else if (vfMOTHandle.MicroFromFileName == ((int)(Board.EnumMicroType.RX64M)))
								{
									expectedByte = 0xC1;
								}
							}
							break;

					}
				}
				else
				{
					vfFSMErrorHandle = "Automatic Adjustament Bit Rate - Timeout Error";
					fBitRateAdjustEndStateRet = 128;
					return fBitRateAdjustEndStateRet;
				}
				if (vfCOMHandle.fSerialFindOneByte(ref expectedByte))
				{
					vfFSMProgressHandle.ProgressStr = "Adj. Bit Rate 2nd step  --> OK";
					vfFSMProgressHandle.ProgressBar = 1000;
					vfFSMProgressHandle.Verbose = false;
					fBitRateAdjustEndStateRet = 1;
					return fBitRateAdjustEndStateRet;
				}

				fBitRateAdjustEndStateRet = 0;
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				fBitRateAdjustEndStateRet = 128;
			}
			return fBitRateAdjustEndStateRet;
		}
		#endregion

		#region Command Transmission/Receiving

		/// <summary>
		/// Advances the inquiry machine by one step and maps the resulting state onto the common
		/// result: 0 becomes 128, 511 becomes 1, and any other state stays pending as 0. A call
		/// that starts in state 0 first moves to 272, so 0 comes back only after a handler failure,
		/// the default branch, or states 400 and 416.
		/// </summary>
		private byte fWaitInquiryState()
		{
			byte fWaitInquiryStateRet = default;
			ushort InqStat;
			try
			{
				InqStat = fInquiryFSM();
				if (InqStat == 0)
				{
					fWaitInquiryStateRet = 128;
					return fWaitInquiryStateRet;
				}
				else if (InqStat == 511)
				{
					fWaitInquiryStateRet = 1;
					return fWaitInquiryStateRet;
				}
				fWaitInquiryStateRet = 0;
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				fWaitInquiryStateRet = 128;
			}
			return fWaitInquiryStateRet;
		}

		/// <summary>
		/// Applies the same mapping to fProgrammingFSM: a returned 0 becomes 128, 767 becomes 1,
		/// and any other state leaves the step pending. The return type is ushort, but it only ever
		/// holds 0, 1 or 128.
		/// </summary>
		private ushort fWaitProgrammingState()
		{
			ushort fWaitProgrammingStateRet = default;
			ushort ProgrStat;
			try
			{
				ProgrStat = fProgrammingFSM();
				if (ProgrStat == 0)
				{
					fWaitProgrammingStateRet = 128;
					return fWaitProgrammingStateRet;
				}
				else if (ProgrStat == 767)
				{
					fWaitProgrammingStateRet = 1;
					return fWaitProgrammingStateRet;
				}
				fWaitProgrammingStateRet = 0;
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				fWaitProgrammingStateRet = 128;
			}
			return fWaitProgrammingStateRet;
		}

		/// <summary>
		/// Enters an inquiry state and prepares for its reply. It records the state, restarts the
		/// timer, clears the COM input through ResetInbuff, and resets the running sum and receive
		/// buffer through sResetSumCalc and vfRxBuffer.sReset. fInquiryFSM calls this before
		/// sSendInqCommand, so leftover bytes or a partial sum from the previous reply are not
		/// mixed into the frame that fReceiveData parses next.
		/// </summary>
		private void sTransInqFSM(ref ushort aInqCmd)
		{
			try
			{
				// Only a real change of state is logged, and only with detailed logging on.
				// Re-entering the same state still performs all the resets below.
				if (aInqCmd != vfInquiryState)
				{
					if (FlashVar.LogDettagliato)
					{
						Log("Inquiry FSM new state: " + aInqCmd.ToString());
					}
				}
				vfInquiryState = aInqCmd;
				StartTimer();
				vfCOMHandle.ResetInbuff();
				sResetSumCalc();
				vfRxBuffer.sReset();
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
			}
		}

		/// <summary>
		/// Runs one step of the inquiry sequence per call and returns the state it ends in. On
		/// success the states advance 272, 288, 304, 320, 336, 352, 384, 448, 368, 369, 370, 432
		/// and finally 511, and most moves also send the inquiry command of the new state. A
		/// handler returning 128 drops the machine back to 0. Any other handler result leaves the
		/// state unchanged, so the same handler runs on the next call.
		/// </summary>
		private ushort fInquiryFSM()
		{
			ushort fInquiryFSMRet = default;
			ushort nextState;
			byte FSMRet;
			try
			{
				// Transitions
				switch (vfInquiryState)
				{
					case 0:
						{
							// Start of inquiry: device code read
							nextState = 272;
							sTransInqFSM(ref nextState);
							nextState = 272;
							sSendInqCommand(ref nextState);
							break;
						}

					case 272:
						{
							// Supported device
							FSMRet = fInq_SuppDevState();
							if (FSMRet == 1)
							{
								nextState = 288;
								sTransInqFSM(ref nextState);
								nextState = 288;
								sSendInqCommand(ref nextState);
							}
							else if (FSMRet == 128)
							{
								nextState = 0;
								sTransInqFSM(ref nextState);
							}
							break;
						}

					case 288:
						{
							// Device select
							FSMRet = fInq_DeviceSelectState();
							if (FSMRet == 1)
							{
								nextState = 304;
								sTransInqFSM(ref nextState);
								nextState = 304;
								sSendInqCommand(ref nextState);
							}
							else if (FSMRet == 128)
							{
								nextState = 0;
								sTransInqFSM(ref nextState);
							}
							break;
						}

					case 304:
						{
							// Clock mode
							FSMRet = fInq_ClockModeState();
							if (FSMRet == 1)
							{
								nextState = 320;
								sTransInqFSM(ref nextState);
								nextState = 320;
								sSendInqCommand(ref nextState);
							}
							else if (FSMRet == 128)
							{
								nextState = 0;
								sTransInqFSM(ref nextState);
							}
							break;
						}

					case 320:
						{
							// Clock mode select
							FSMRet = fInq_ClockModeSelectState();
							if (FSMRet == 1)
							{
								nextState = 336;
								sTransInqFSM(ref nextState);
								nextState = 336;
								sSendInqCommand(ref nextState);
							}
							else if (FSMRet == 128)
							{
								nextState = 0;
								sTransInqFSM(ref nextState);
							}
							break;
						}

					case 336:
						{
							// Multiplication ratio
							FSMRet = fInq_MultiplRatioState();
							if (FSMRet == 1)
							{
								nextState = 352;
								sTransInqFSM(ref nextState);
								nextState = 352;
								sSendInqCommand(ref nextState);
							}
							else if (FSMRet == 128)
							{
								nextState = 0;
								sTransInqFSM(ref nextState);
							}
							break;
						}

					case 352:
						{
							// Operating frequency
							FSMRet = fInq_OperatingFreqState();
							if (FSMRet == 1)
							{
								nextState = 384;
								sTransInqFSM(ref nextState);
								nextState = 384;
								sSendInqCommand(ref nextState);
							}
							else if (FSMRet == 128)
							{
								nextState = 0;
								sTransInqFSM(ref nextState);
							}
							break;
						}

					case 384:
						{
							// User boot area info
							FSMRet = fInq_UserBootAreaInfoState();
							if (FSMRet == 1)
							{
								nextState = 448;
								sTransInqFSM(ref nextState);
								nextState = 448;
								sSendInqCommand(ref nextState);
							}
							else if (FSMRet == 128)
							{
								nextState = 0;
								sTransInqFSM(ref nextState);
							}
							break;
						}

					// No transition in this method leads to 400 or 416. If one of them is entered,
					// it sets the state straight to 0 without the resets of sTransInqFSM, and
					// fWaitInquiryState reads that as failure.
					case 400:
						{
							vfInquiryState = 0;
							break;
						}

					case 416:
						{
							vfInquiryState = 0;
							break;
						}

					case 448:
						{
							// Program status
							FSMRet = fInq_ProgramStatusState();
							if (FSMRet == 1)
							{
								nextState = 368;
								sTransInqFSM(ref nextState);
								nextState = 368;
								sSendInqCommand(ref nextState);
							}
							else if (FSMRet == 128)
							{
								nextState = 0;
								sTransInqFSM(ref nextState);
							}
							break;
						}

					// Selecting the new bit rate takes two states. Moving from 368 to 369 sends
					// nothing, and the command for 370 is sent only once 369 succeeds.
					case 368:
						{
							// New bit rate select
							FSMRet = fInq_NewBitRateSelectState();
							if (FSMRet == 1)
							{
								nextState = 369;
								sTransInqFSM(ref nextState);
							}
							else if (FSMRet == 128)
							{
								nextState = 0;
								sTransInqFSM(ref nextState);
							}
							break;
						}

					case 369:
						{
							// New bit rate select, wait
							FSMRet = fInq_NewBitRateSelWaitState();
							if (FSMRet == 1)
							{
								nextState = 370;
								sTransInqFSM(ref nextState);
								nextState = 370;
								sSendInqCommand(ref nextState);
							}
							else if (FSMRet == 128)
							{
								nextState = 0;
								sTransInqFSM(ref nextState);
							}
							break;
						}

					case 370:
						{
							// New bit rate confirmation
							FSMRet = fInq_NewBitRateConfState();
							if (FSMRet == 1)
							{
								nextState = 432;
								sTransInqFSM(ref nextState);
								nextState = 432;
								sSendInqCommand(ref nextState);
							}
							else if (FSMRet == 128)
							{
								nextState = 0;
								sTransInqFSM(ref nextState);
							}
							break;
						}

					case 432:
						{
							// Programming/erasure state transition
							FSMRet = fInq_ProgramErasureTransState();
							if (FSMRet == 1)
							{
								// Reaching 511 sends no command; it is the value fWaitInquiryState
								// treats as the end of the inquiry.
								nextState = 511;
								sTransInqFSM(ref nextState);
							}
							else if (FSMRet == 128)
							{
								nextState = 0;
								sTransInqFSM(ref nextState);
							}
							break;
						}

					// ERROR EVENT
					default:
						{
							// Any state without its own case, including 511 itself on a later
							// call, returns to 0 through sTransInqFSM.
							nextState = 0;
							sTransInqFSM(ref nextState);
							break;
						}
				}
				fInquiryFSMRet = vfInquiryState;
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				// On an exception the current state is returned unchanged, so the exception does
				// not by itself become a 0 or 511 result for fWaitInquiryState.
				fInquiryFSMRet = vfInquiryState;
			}
			return fInquiryFSMRet;
		}

		/// <summary>
		/// Feeds newly read bytes into a frame that vfRxBuffer keeps across calls. Byte 0 is the
		/// response code, byte 1 is either an error code or the data size, then Size data bytes
		/// follow, then a checksum. The checksum is compared with fCheckSumCalc after every earlier
		/// frame byte has gone through fSumCalc. The method returns 1 for a complete valid frame, 0
		/// when more bytes are needed, and 128 on timeout, read error, unexpected code, device
		/// error code or checksum mismatch.
		/// </summary>
		private byte fReceiveData(ref byte aCmd, ref byte aResp, ref bool aType, ref int aDelay)
		{
			int iBytesRead;
			byte fReceiveDataRet = default;
			//   aCmd   ==> Transmitted Command byte
			//   aResp  ==> Defines the response code
			//   aType  ==> aType==TRUE --> Response only command
			//   aDelay ==> Timeout delay time
			try
			{
				// Serial Data Reception
				if (!WaitTimer(ref aDelay))
				{
					// Bytes are read only while the caller's aDelay has not expired. Once it has,
					// the else branch reports a serial timeout instead.
					iBytesRead = vfCOMHandle.fSerialRead();
					if (iBytesRead < 0)
					{//Serial - General error
						vfFSMErrorHandle = "Serial - General error";
						fReceiveDataRet = 128;
						return fReceiveDataRet;
					}
					else if (iBytesRead > 0)
					{
						// Bytes are taken one at a time. Any bytes left in the read after a frame
						// completes or fails are not processed, because each of those cases
						// returns from inside the loop.
						for (long i = 0, loopTo = checked(iBytesRead - 1L); i <= loopTo; i++)
						{
							if (vfRxBuffer.index == 0)
							{
								// Single byte, command/response
								vfRxBuffer.buffer[vfRxBuffer.index] = vfCOMHandle.afByteSerialBuffer[(int)i];
								vfErrorResp.RespCmd = vfRxBuffer.buffer[vfRxBuffer.index];
								fSumCalc(ref vfRxBuffer.buffer[vfRxBuffer.index]);
								vfRxBuffer.index = 1;
								// A matching code finishes a response-only command at once; for a
								// data command the code is kept and parsing continues with the
								// size byte. An error reply is 128 or the command with bit 7 set,
								// for example 0xA0 for command 0x20, and its error code arrives in
								// the next byte.
								if (vfErrorResp.RespCmd == aResp)
								{
									if (aType)
									{
										// Response only command, receive complete
										fReceiveDataRet = 1;
										return fReceiveDataRet;
									}
								}
								else if (vfErrorResp.RespCmd == 128 | vfErrorResp.RespCmd == (128 | aCmd))
								{
									// Nothing to do, error response code will be received at vfRxBuffer.index=1
								}
								else if ((aCmd == 64) & (vfErrorResp.RespCmd == 22))
								{
									// Command 64 answered by 22 fails with its own message instead
									// of the generic response error.
									vfFSMErrorHandle = "ID Code protection is enabled - Error";
									fReceiveDataRet = 128;
									return fReceiveDataRet;
								}
								else
								{
									// Receive command/response error
									vfFSMErrorHandle = "Serial - Response command error";
									fReceiveDataRet = 128;
									return fReceiveDataRet;
								}
							}
							else if (vfRxBuffer.index == 1)
							{
								// Single byte, response error code
								if (vfErrorResp.RespCmd == 128 | vfErrorResp.RespCmd == (128 | aCmd))
								{
									// Response error code
									vfErrorResp.ErrorType = vfCOMHandle.afByteSerialBuffer[(int)i];
									// The error code byte is neither stored nor summed. It is
									// passed to InqErrorMsg, and the frame fails immediately.
									InqErrorMsg(ref vfErrorResp.ErrorType);
									fReceiveDataRet = 128;
									return fReceiveDataRet;
								}
								else
								{
									// Single byte, number of transmitted bytes
									vfRxBuffer.buffer[vfRxBuffer.index] = vfCOMHandle.afByteSerialBuffer[(int)i];
									// The size byte sets how many payload bytes follow. With Size
									// 3, the payload fills indices 2 to 4, and the byte arriving
									// when the index is 5 is the checksum, since 5 is not below 3
									// + 2.
									vfErrorResp.Size = vfRxBuffer.buffer[vfRxBuffer.index];
									fSumCalc(ref vfRxBuffer.buffer[vfRxBuffer.index]);
									vfRxBuffer.index = 2;
								}
							}
							else if (vfRxBuffer.index < checked(vfErrorResp.Size + 2L))
							{
								// Command/Response last bytes
								vfRxBuffer.buffer[vfRxBuffer.index] = vfCOMHandle.afByteSerialBuffer[(int)i];
								fSumCalc(ref vfRxBuffer.buffer[vfRxBuffer.index]);
								vfRxBuffer.index += 1;
							}
							else
							{
								// Receive the last byte - checksum
								vfErrorResp.CheckSum = vfCOMHandle.afByteSerialBuffer[(int)i];
								// The received checksum byte is compared with the value
								// fCheckSumCalc derives from every byte summed since sTransInqFSM
								// last reset the sum.
								if (vfErrorResp.CheckSum == fCheckSumCalc())
								{
									fReceiveDataRet = 1;
									return fReceiveDataRet;
								}
								else
								{
									vfFSMErrorHandle = "Serial - Checksum error";
									fReceiveDataRet = 128;
									return fReceiveDataRet;
								}
							}
						}
					}
					// The read bytes ran out before the frame was complete, or none arrived. The
					// buffer index is left as it is, so the next call continues the same frame.
					fReceiveDataRet = 0;
				}
				else
				{
					vfFSMErrorHandle = "Serial - Timeout error";
					fReceiveDataRet = 128;
				}
			}
			catch (Exception ex)
			{
				vfStrErrorString = "Class name: FSMBoot\r\n\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
				Module1.MsgErr(vfStrErrorString);
				fReceiveDataRet = 128;
			}
			return fReceiveDataRet;
		}
		#endregion
	}
}
