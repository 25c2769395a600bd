using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using LibClassSafe;
using LibConnectionType;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace LibM5Display;

public partial class usrM5Display : UserControl
{
	private byte[] CreaCmdFrame(byte nframe0_15, bool KeepOrRefresh)
	{
		byte[] cmd = new byte[4];
		try
		{
			nframe0_15 = (byte)(nframe0_15 & 0xF);
			if (KeepOrRefresh)
			{
				cmd[0] = (byte)(nframe0_15 | 0x10);
			}
			else
			{
				cmd[0] = nframe0_15;
			}
			cmd[1] = 0;
			cmd[2] = 0;
			cmd[3] = 0;
		}
		catch (Exception ex)
		{
			ProjectData.SetProjectError(ex);
			MsgErr(ex);
			ProjectData.ClearProjectError();
		}
		return cmd;
	}

	private void PrintDisplayReq(byte[] aByteCommand)
	{
		try
		{
			System.Collections.Generic.List<byte> frameBytes = new System.Collections.Generic.List<byte>();
			int index = 0;
			do
			{
				frameBytes.Add(aByteCommand[index]);
				index += 4;
			}
			while (index <= 63);
			byte[] keyBytes = new byte[4];
			byte[] timingBytes = new byte[4];
			Array.Copy(aByteCommand, 64, keyBytes, 0, 4);
			Array.Copy(aByteCommand, 68, timingBytes, 0, 4);
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(16);
			int lastIndex = frameBytes.Count - 1;
			for (int i = 0; i <= lastIndex; i++)
			{
				int modeBit = frameBytes[i] & 0x10;
				stringBuilder.Append('[');
				stringBuilder.Append(Strings.Format((int)((uint)frameBytes[i] & 0xFu), "0") + ":");
				if (modeBit > 0)
				{
					stringBuilder.Append('M');
				}
				else
				{
					stringBuilder.Append('R');
				}
				stringBuilder.Append(']');
			}
			ControlText(stringBuilder.ToString() + "\r\n key:" + hex_view(keyBytes, ViewPrintableACII: false) + " tim:" + hex_view(timingBytes, ViewPrintableACII: false), lblBuffTx);
		}
		catch (Exception ex)
		{
			ProjectData.SetProjectError(ex);
			MsgErr(ex);
			ProjectData.ClearProjectError();
		}
	}

	public static string hex_view(byte[] buffer, bool ViewPrintableACII = true)
	{
		checked
		{
			string result;
			try
			{
				if (buffer != null && buffer.Length > 0)
				{
					string hexText = "";
					int upperBound = buffer.Length - 1;
					for (int i = 0; i <= upperBound; i++)
					{
						int value = buffer[i];
						string hexByte = Conversion.Hex(value);
						if (hexByte.Length == 1)
						{
							hexByte = "0" + hexByte;
						}
						if (ViewPrintableACII)
						{
							if (value <= 31 || value >= 255)
							{
								hexText = hexText + "[" + hexByte + "]";
							}
							else
							{
								hexText += Conversions.ToString(Strings.Chr(value));
							}
						}
						else
						{
							hexText = hexText + "[" + hexByte + "]";
						}
						if (value == 10)
						{
							hexText += "\r\n";
						}
					}
					result = hexText;
				}
				else
				{
					result = "[vuoto]";
				}
			}
			catch (Exception projectError)
			{
				ProjectData.SetProjectError(projectError);
				result = "";
				ProjectData.ClearProjectError();
			}
			return result;
		}
	}

	public bool EnableDrawDisplay
	{
		get
		{
			return _enableDrawDisplay;
		}
		set
		{
			_enableDrawDisplay = value;
		}
	}

	private int DisplayPendingByteCount(Socket s)
	{
		checked
		{
			byte[] outValue = BitConverter.GetBytes(0);
			s.IOControl(1074030207, null, outValue);
			uint pending = BitConverter.ToUInt32(outValue, 0);
			if (pending != s.Available)
			{
				MessageBox.Show(string.Format("server has {0} bytes pending. Available property says {1}.", pending, s.Available), "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			return (int)pending;
		}
	}

	private bool sReceiveMessagesFunc(int indexReqTx, ClassGestioneTasti.classkey key, ref System.Collections.Generic.List<classUdp_frame> listUdp_frames, int timeoutRx_ms, ref classCheckFrame checkFrame, ref string dtms, Stopwatch _swTimeoutUdpRx)
	{
		checked
		{
			bool result = false;
			string errorText = "";
			int packCount = 0;
			int availableShown = 0;
			Stopwatch swTotal = new Stopwatch();
			double lastRxIntervalMs = 0.0;
			int logCounter = 0;
			Stopwatch swRx = new Stopwatch();
			bool nConBuff = false;
			System.Collections.Generic.List<ClassLogBuffer.classBuffUdpLog> udpLogs = new System.Collections.Generic.List<ClassLogBuffer.classBuffUdpLog>();
			Stopwatch swLogRas = new Stopwatch();
			try
			{
				swRx.Reset();
				swRx.Start();
				swTotal.Reset();
				swTotal.Start();
				swLogRas.Reset();
				swLogRas.Start();
				while (!Udp.IsNothing() && !_exitSendTh)
				{
					try
					{
						if (!EseguiSendDiplay)
						{
							Thread.Sleep(400);
						}
						else
						{
							int bytesAvailable = Udp.Available();
							nConBuff = false;
							if (swLogRas.Elapsed.TotalMilliseconds >= 2000.0)
							{
								swLogRas.Reset();
								swLogRas.Start();
								DisplayLogRasEventHandler displayLogRasEvent = DisplayLogRas;
								if (displayLogRasEvent != null)
								{
									displayLogRasEvent("Timeout Udp bytes available in 2 sec");
								}
							}
							if (_swTimeoutUdpRx.Elapsed.TotalSeconds >= TimeoutUdpDisplaySec)
							{
								classSafe.ControlText("Timeout UDP:" + Strings.Format(_swTimeoutUdpRx.Elapsed.TotalSeconds, "0.0") + " sec", lblTimeoutUdp);
								usrM5Display.log.Print("Timeout UDP:" + Strings.Format(_swTimeoutUdpRx.Elapsed.TotalSeconds, "0.0") + " sec");
								if (EnableTimeoutUdp)
								{
									TimeoutUdpDisplayEventHandler timeoutUdpDisplayEvent = TimeoutUdpDisplay;
									if (timeoutUdpDisplayEvent != null)
									{
										timeoutUdpDisplayEvent(_swTimeoutUdpRx.Elapsed.TotalSeconds, ReconnectPPPseTimeoutUdp);
									}
								}
							}
							listUdp_frames = new System.Collections.Generic.List<classUdp_frame>();
							if (bytesAvailable >= 4)
							{
								packCount++;
								if (availableShown == 0)
								{
									availableShown = 1;
									classSafe.ControlText("n° bytes Udp available: " + Strings.Format(bytesAvailable, "0000") + " ( in " + Strings.Format(swRx.Elapsed.TotalMilliseconds, "0000") + " ms)[buff: " + UdpReceiveBufferList.Count + "]", lblNbytesUdpAvailable);
								}
								lastRxIntervalMs = _swTimeoutUdpRx.Elapsed.TotalMilliseconds;
								_swTimeoutUdpRx.Reset();
								_swTimeoutUdpRx.Start();
								int bytesReceived = Udp.Receive(ref UdpReceiveBufferList, bytesAvailable, packCount, ref nConBuff, ref swRx, timeoutRx_ms);
								byte[] rxBytes = UdpReceiveBufferList.ToArray();
								ClassLogBuffer.classBuffUdpLog udpLog = new ClassLogBuffer.classBuffUdpLog(rxBytes, swRx.Elapsed.TotalMilliseconds, bytesAvailable, bytesReceived, nConBuff);
								udpLogs.Add(udpLog);
								int vIntBufferCounter = 0;
								enumErrorPackUDP errorPack = DecodePackUdp(UdpReceiveBufferList.ToArray(), key, ref listUdp_frames, ref vIntBufferCounter);
								if (errorPack == enumErrorPackUDP.NoError)
								{
									if (vIntBufferCounter <= UdpReceiveBufferList.Count)
									{
										UdpReceiveBufferList.RemoveRange(0, vIntBufferCounter);
									}
								}
								else
								{
									UdpReceiveBufferList.Clear();
								}
								if (logCounter >= 2147483646)
								{
									logCounter = 0;
								}
								else
								{
									logCounter = logCounter + 1;
								}
								classSafe.ControlText("Received bytes: " + Strings.Format(bytesReceived, "0000") + " [" + packCount + " in " + Strings.Format(swTotal.Elapsed.TotalMilliseconds, "0.000") + " ms]", lblNbytesUdp);
								classSafe.ControlText("n FVIDRx: " + Strings.Format(listUdp_frames.Count, "00"), lblnumFVIDrx);
								classdatabuffrx dataRx = new classdatabuffrx();
								dataRx.elapsedMs = " -> " + bytesReceived + " bytes, " + Strings.Format(Strings.Format(lastRxIntervalMs, "0") + " ms", "");
								dataRx.AddCopia(listUdp_frames, checkFrame.Tx.packIndex, indexReqTx);
								listFVIDRxBuff.Add(dataRx);
								if (listFVIDRxBuff.Count >= _buffFVIDrx)
								{
									if (_printBuffFVIDRx)
									{
										PrintFD(listFVIDRxBuff, checkFrame);
									}
									listFVIDRxBuff.Clear();
								}
								bool printFailed = !_printDisplay(ref errorText);
								if (CheckAllFrame_exitReceive(packCount, listUdp_frames, ref checkFrame))
								{
									logbuffer.Add(ClassLogBuffer.classDataLog.enumTipoUdp.OKpackallframe, logCounter, _swUdp.Elapsed.TotalMilliseconds, listUdp_frames, bytesReceived, Strings.Format(Strings.Format(lastRxIntervalMs, "0.0"), ""), ref checkFrame);
									result = true;
									break;
								}
								logbuffer.Add(ClassLogBuffer.classDataLog.enumTipoUdp.OKpackallframe, logCounter, _swUdp.Elapsed.TotalMilliseconds, listUdp_frames, bytesReceived, Strings.Format(Strings.Format(lastRxIntervalMs, "0.0"), ""), ref checkFrame);
								if (printFailed)
								{
									int lastFrame = checkFrame.Rx.FrameVideo.Length - 1;
									for (int i = 0; i <= lastFrame; i++)
									{
										checkFrame.Rx.FrameVideo[i] = false;
									}
									checkFrame.Rx.FrameKbd = false;
									checkFrame.Rx.FrameTiming = false;
									if (_showMsgOnUdpDecompressionError)
									{
										TopMostMessageBox.ShowNoBlock(errorText, "Error UDP decompression:", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
									}
									result = true;
									break;
								}
								if (errorPack != enumErrorPackUDP.NoError)
								{
									if (_showMsgOnUdpErrorPack)
									{
										TopMostMessageBox.ShowNoBlock(errorPack.ToString(), "Error pack UDP:", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
									}
									result = false;
									break;
								}
							}
							else
							{
								Thread.Sleep(16);
							}
						}
					}
					catch (Exception ex)
					{
						ProjectData.SetProjectError(ex);
						MsgErr(ex);
						ProjectData.ClearProjectError();
					}
					if (!(swRx.Elapsed.TotalMilliseconds < (double)timeoutRx_ms))
					{
						swRx.Stop();
						DateTime now = DateAndTime.Now;
						logbuffer.StartSaveLastLines(now);
						PrintMsgTimeout(checkFrame, swRx, now);
						break;
					}
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				MsgErr(ex);
				ProjectData.ClearProjectError();
			}
			finally
			{
				dtms = Strings.Format(swRx.Elapsed.TotalMilliseconds, "000") + " ms, nFrame rx: " + Strings.Format(checkFrame.Rx.NumFrameVideoRx, "00");
				if (udpLogs.Count > 1)
				{
					ClassLogBuffer.classBuffUdpLog.SaveBuffUdp(udpLogs);
				}
			}
			return result;
		}
	}

	private void PrintMsgTimeout(classCheckFrame checkFrame, Stopwatch _swToutrx, System.DateTime d)
	{
		checked
		{
			try
			{
				if (_showMsgOnUdpTimeout)
				{
					string prompt = "";
					prompt = "id tx: " + checkFrame.Tx.packIndex + "\r\n";
					string report = "";
					int lastFrame = checkFrame.Rx.FrameVideo.Length - 1;
					for (int i = 0; i <= lastFrame; i++)
					{
						if (checkFrame.Rx.FrameVideo[i])
						{
							report = report + "FV" + Strings.Format(i, "00") + ", ";
						}
					}
					report = report.Trim();
					bool noFrameVideo = report == "";
					report = report.TrimEnd(new char[] { ',' }) + "\r\n";
					if (checkFrame.Rx.AllframeVideo)
					{
						report += "All frame vid: Yes\r\n";
					}
					else
					{
						report += "All frame vid: No\r\n";
					}
					if (noFrameVideo)
					{
						report += "No frame video received.\r\n";
					}
					else
					{
						report = "Received:" + report + "\r\n";
					}
					if (checkFrame.Rx.FrameKbd)
					{
						report += "F-kb: Yes\r\n";
					}
					else
					{
						report += "F-kb: No\r\n";
					}
					if (checkFrame.Rx.FrameTiming)
					{
						report += "F-timing: Yes\r\n";
					}
					else
					{
						report += "F-timing: No\r\n";
					}
					report = report + "id rx: " + checkFrame.Rx.packIndex;
					TopMostMessageBox.ShowNoBlock(prompt + report, "Timeout pack UDP:" + Strings.Format(_swToutrx.Elapsed.TotalMilliseconds, "0") + " ms", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					string folder = "C:\\temp\\UDP\\";
					string fileName = "timeout_" + Strings.Format(d, "dd-MM-yyyy") + "_" + Strings.Format(d, "HH.mm.ss.fff") + ".txt";
					if (!My.MyProject.Computer.FileSystem.DirectoryExists(folder))
					{
						My.MyProject.Computer.FileSystem.CreateDirectory(folder);
					}
					fileName = My.MyProject.Computer.FileSystem.CombinePath(folder, fileName);
					My.MyProject.Computer.FileSystem.WriteAllText(fileName, prompt + report, append: false);
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				MsgErr(ex);
				ProjectData.ClearProjectError();
			}
		}
	}

	private bool CheckAllFrame_exitReceive(int n, System.Collections.Generic.List<classUdp_frame> listUdp_frames, ref classCheckFrame checkFrame)
	{
		checked
		{
			bool result = false;
			try
			{
				int lastIndex = listUdp_frames.Count - 1;
				for (int i = 0; i <= lastIndex; i++)
				{
					if (listUdp_frames[i].tipo == classUdp_frame.enumTipoFrame.FrameVideo)
					{
						checkFrame.Rx.FrameVideo[listUdp_frames[i].frame_num] = true;
					}
					if (listUdp_frames[i].tipo == classUdp_frame.enumTipoFrame.Keyboard)
					{
						checkFrame.Rx.FrameKbd = true;
					}
					if (listUdp_frames[i].interfaceTimingRequest)
					{
						checkFrame.Rx.packIndex = listUdp_frames[i].d_len;
						if (checkFrame.Rx.packIndex == checkFrame.Tx.packIndex)
						{
							checkFrame.Rx.FrameTiming = true;
						}
					}
				}
				result = checkFrame.Rx.Allframe_V_K_T;
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				MsgErr(ex);
				ProjectData.ClearProjectError();
			}
			return result;
		}
	}

	private enumErrorPackUDP DecodePackUdp(byte[] afByteUdpReceiveBuffer, ClassGestioneTasti.classkey key, ref System.Collections.Generic.List<classUdp_frame> listUdp_frames, ref int vIntBufferCounter)
	{
		checked
		{
			enumErrorPackUDP result = enumErrorPackUDP.NoError;
			try
			{
				enumErrorPackUDP errorPack = enumErrorPackUDP.NoError;
				Stopwatch stopwatch = new Stopwatch();
				byte dataLen = 0;
				byte[] word = new byte[2];
				int keyCode = 0;
				int blockLen = 0;
				int bufferLength = afByteUdpReceiveBuffer.Length;
				vIntBufferCounter = 0;
				int frameCount = 0;
				stopwatch.Reset();
				stopwatch.Start();
				vIntBufferCounter = 0;
				do
				{
					frameCount++;
					if (_exitSendTh)
					{
						break;
					}
					if (afByteUdpReceiveBuffer[vIntBufferCounter] == 0)
					{
						errorPack = enumErrorPackUDP.FirstByteUDPIsZero;
						break;
					}
					if ((afByteUdpReceiveBuffer[vIntBufferCounter] & 0x80) == 0)
					{
						vfIntFVIDcorrottiCounter++;
						if (vfIntFVIDcorrottiCounter == 10000)
						{
							vfIntFVIDcorrottiCounter = 0;
						}
						ControlText("n° FTDI corrotti: " + Conversions.ToString(vfIntFVIDcorrottiCounter) + "   Bit ACK=0 !", lblFVIDcorrotto);
						errorPack = enumErrorPackUDP.AckIsZero;
						break;
					}
					if ((afByteUdpReceiveBuffer[vIntBufferCounter] & 0x40) == 64)
					{
						dataLen = afByteUdpReceiveBuffer[vIntBufferCounter + 1];
						if (dataLen == 0)
						{
							word[1] = afByteUdpReceiveBuffer[vIntBufferCounter + 2];
							word[0] = afByteUdpReceiveBuffer[vIntBufferCounter + 3];
							if (word[1] == key.vfByteKeyMSB && word[0] == key.vfByteKeyLSB)
							{
								keyCode = BitConverter.ToUInt16(word, 0);
								if (keyCode > 0)
								{
									ControlText("Ricevuto ACK tasto " + Conversions.ToString(keyCode), lblTastoRicevuto);
								}
							}
						}
						classUdp_frame item = new classUdp_frame(afByteUdpReceiveBuffer[vIntBufferCounter], afByteUdpReceiveBuffer[vIntBufferCounter + 1], keyCode, frameCount);
						listUdp_frames.Add(item);
						vIntBufferCounter += 4;
						if (vIntBufferCounter >= bufferLength)
						{
							errorPack = enumErrorPackUDP.NoError;
							break;
						}
						continue;
					}
					if ((afByteUdpReceiveBuffer[vIntBufferCounter] & 0x20) == 32)
					{
						dataLen = afByteUdpReceiveBuffer[vIntBufferCounter + 1];
						word[1] = afByteUdpReceiveBuffer[vIntBufferCounter + 2];
						word[0] = afByteUdpReceiveBuffer[vIntBufferCounter + 3];
						blockLen = BitConverter.ToUInt16(word, 0);
						if (blockLen == 0)
						{
							_UdpRequestTimeoutFromConv = UDPsockeTimeoutDEFAULT(_connType);
							ControlText("Converter timeout request : " + Conversions.ToString(_UdpRequestTimeoutFromConv) + " ms (default value)", lblConverterTimeoutRequest);
						}
						else
						{
							if (blockLen != _UdpRequestTimeoutFromConv)
							{
								_UdpRequestTimeoutFromConv = blockLen;
							}
							ControlText("Converter timeout request : " + Conversions.ToString(_UdpRequestTimeoutFromConv) + " ms", lblConverterTimeoutRequest);
						}
						classUdp_frame item2 = new classUdp_frame(afByteUdpReceiveBuffer[vIntBufferCounter], afByteUdpReceiveBuffer[vIntBufferCounter + 1], blockLen, frameCount);
						listUdp_frames.Add(item2);
						vIntBufferCounter += 4;
						if (vIntBufferCounter >= bufferLength)
						{
							errorPack = enumErrorPackUDP.NoError;
							break;
						}
						continue;
					}
					byte frameIndex = (byte)(afByteUdpReceiveBuffer[vIntBufferCounter] & 0xF);
					dataLen = afByteUdpReceiveBuffer[vIntBufferCounter + 1];
					if (dataLen > 32)
					{
						errorPack = enumErrorPackUDP.DL_GreaterThan32;
						break;
					}
					word[1] = afByteUdpReceiveBuffer[vIntBufferCounter + 2];
					word[0] = afByteUdpReceiveBuffer[vIntBufferCounter + 3];
					blockLen = BitConverter.ToUInt16(word, 0);
					if (blockLen > 288 || (dataLen == 0 && blockLen > 0) || (dataLen > 0 && blockLen == 0))
					{
						if (blockLen > 288)
						{
							errorPack = enumErrorPackUDP.BL_Error_GrateterThan288;
						}
						if (dataLen == 0 && blockLen > 0)
						{
							errorPack = enumErrorPackUDP.BL_Error_DLIsZero;
						}
						if (dataLen > 0 && blockLen == 0)
						{
							errorPack = enumErrorPackUDP.BL_Error_BLIsZero;
						}
						break;
					}
					int lastByte = 4 + blockLen - 1;
					for (int i = 0; i <= lastByte; i++)
					{
						afByteDisplayBuffer[frameIndex, i] = afByteUdpReceiveBuffer[vIntBufferCounter + i];
					}
					classUdp_frame item3 = new classUdp_frame(afByteUdpReceiveBuffer[vIntBufferCounter], afByteUdpReceiveBuffer[vIntBufferCounter + 1], blockLen, frameCount);
					listUdp_frames.Add(item3);
					vIntBufferCounter = vIntBufferCounter + (4 + blockLen);
					if (vIntBufferCounter >= bufferLength)
					{
						errorPack = enumErrorPackUDP.NoError;
						break;
					}
				}
				while (vIntBufferCounter < bufferLength);
				stopwatch.Stop();
				result = errorPack;
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				MsgErr(ex);
				ProjectData.ClearProjectError();
			}
			return result;
		}
	}

	private void PrintFD(System.Collections.Generic.List<classdatabuffrx> listFVIDRx, classCheckFrame checkFrame)
	{
		checked
		{
			try
			{
				System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
				int lastIndex = listFVIDRx.Count - 1;
				for (int i = 0; i <= lastIndex; i++)
				{
					stringBuilder.Append(Strings.Format(i + 1, "00"));
					stringBuilder.Append(":");
					stringBuilder.Append("{req:" + listFVIDRx[i].indexReqTx + "|id:" + Strings.Format(listFVIDRx[i].indexTx, "000") + "} ");
					int lastFrame = listFVIDRx[i].listUdp_frames.Count - 1;
					for (int j = 0; j <= lastFrame; j++)
					{
						if (listFVIDRx[i].listUdp_frames[j].kbd_data)
						{
							stringBuilder.Append('[');
							stringBuilder.Append("K");
							stringBuilder.Append(':');
							stringBuilder.Append(listFVIDRx[i].listUdp_frames[j].req_type.ToString());
							stringBuilder.Append(':');
							stringBuilder.Append(Strings.Format(listFVIDRx[i].listUdp_frames[j].blk_len, "000"));
							stringBuilder.Append(']');
						}
						else if (listFVIDRx[i].listUdp_frames[j].interfaceTimingRequest)
						{
							stringBuilder.Append("  {");
							stringBuilder.Append("T");
							stringBuilder.Append(':');
							stringBuilder.Append(listFVIDRx[i].listUdp_frames[j].req_type.ToString());
							stringBuilder.Append(':');
							stringBuilder.Append(Strings.Format(listFVIDRx[i].listUdp_frames[j].d_len, "000"));
							stringBuilder.Append(':');
							stringBuilder.Append(Strings.Format(listFVIDRx[i].listUdp_frames[j].blk_len, "00"));
							stringBuilder.Append("}");
						}
						else
						{
							stringBuilder.Append('[');
							stringBuilder.Append(Strings.Format(listFVIDRx[i].listUdp_frames[j].frame_num, "00"));
							stringBuilder.Append(':');
							stringBuilder.Append(listFVIDRx[i].listUdp_frames[j].req_type.ToString());
							stringBuilder.Append(':');
							stringBuilder.Append(Strings.Format(listFVIDRx[i].listUdp_frames[j].blk_len, "000"));
							stringBuilder.Append(']');
						}
					}
					stringBuilder.Append("  ");
					stringBuilder.Append(listFVIDRx[i].elapsedMs);
					stringBuilder.Append("\r");
					stringBuilder.Append("\n");
				}
				classSafe.ControlText(stringBuilder.ToString(), lblBuffRx);
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				MsgErr(ex);
				ProjectData.ClearProjectError();
			}
		}
	}

	private bool _printDisplay(ref string vStrError)
	{
		checked
		{
			bool result = false;
			try
			{
				if (fBolDecompressioneSFD(ref vStrError))
				{
					if (_enableDrawDisplay)
					{
						if (_nFrameRead < _UDPsockeTimeoutUSB)
						{
							int frameRead = _nFrameRead + 1;
							_nFrameRead = frameRead;
							classSafe.ControlText("Wait frame: " + Conversions.ToString(_nFrameRead), lblWaitFrame);
						}
						if (IsHandleCreated && Visible)
						{
							ThreadPool.QueueUserWorkItem(sPrintDisplay);
						}
					}
					result = true;
				}
				else
				{
					result = false;
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				MsgErr(ex);
				ProjectData.ClearProjectError();
			}
			return result;
		}
	}
}
