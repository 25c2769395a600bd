using System;
using LibClassSafe;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;


namespace LibM5Display
{
	public partial class usrM5Display : System.Windows.Forms.UserControl
	{

		/// <summary>
		/// Expands the 16 rows of afByteDisplayBuffer into afByteSFD, then each row into
		/// afByteFvid. Returns false with vStrError set on an integrity error; any exception goes
		/// to MsgErr and also returns false.
		/// </summary>
		public bool fBolDecompressioneSFD(ref string vStrError)
		{
			bool fBolDecompressioneSFD = false;
			byte[] vByteTrancode = new byte[2];
			var sw = new System.Diagnostics.Stopwatch();
			try
			{
				sw.Reset();
				sw.Start();
				vStrError = "";
				byte vByteSFDindex = 0;

				do
				{
					// Row header: column 1 is the SFD count, and columns 2-3 are a 16-bit length
					// read little-endian, so column 2 is the high byte. When both are 0 the row is
					// skipped.
					byte vByteSFDcount = afByteDisplayBuffer[vByteSFDindex, 1];
					vByteTrancode[1] = afByteDisplayBuffer[vByteSFDindex, 2];
					vByteTrancode[0] = afByteDisplayBuffer[vByteSFDindex, 3];

					int vSFDbyteTransCmp = BitConverter.ToUInt16(vByteTrancode, 0);

					if (!(vByteSFDcount == 0 && vSFDbyteTransCmp == 0))
					{
						// The difference must be a whole number of 8-byte blocks: length 20 with
						// count 4 gives 16 and passes; count 5 gives 15 and fails.
						int vSFDbyteNotUsed = checked(vSFDbyteTransCmp - vByteSFDcount);

						if (checked(vSFDbyteNotUsed % 8) > 0)
						{
							vStrError = "SFD Integrity error";
							fBolDecompressioneSFD = false;
							return fBolDecompressioneSFD;
						}

						byte vSFDmap = 0;

						// The last index of the count. A count of 0 with a nonzero length makes
						// this checked cast throw, and the method returns false through the catch.
						byte vSFDindex2 = checked((byte)(vByteSFDcount - 1));
						byte vSFDindex = 0;

						do
						{
							// The SFD bytes start after those blocks: with 16 unused and count 4,
							// they are columns 20 to 23.
							byte vSFDvalue = afByteDisplayBuffer[vByteSFDindex, checked(4 + vSFDbyteNotUsed + vSFDindex)];

							if ((vSFDvalue & 128) == 0)
							{
								afByteSFD[vByteSFDindex, vSFDmap] = vSFDvalue;
								vSFDmap = checked((byte)(vSFDmap + 1));
							}
							else
							{
								// Bit 7 set: bits 5-6 give a repeat, and the byte is stored (that
								// value + 1) times with bits 5-6 cleared. For example, 0xC3 is
								// stored 3 times as 0x83.
								byte vSFDtimesTmp = (byte)(checked((byte)(vSFDvalue & 96)) >> 5);
								byte vSFDtimes = 0;

								do
								{
									afByteSFD[vByteSFDindex, vSFDmap] = checked((byte)(vSFDvalue & 159));
									vSFDmap = checked((byte)(vSFDmap + 1));
									vSFDtimes = checked((byte)(vSFDtimes + 1));
								} while (!(vSFDtimes > vSFDtimesTmp));
							}

							vSFDindex = checked((byte)(vSFDindex + 1));
						} while (!(vSFDindex > vSFDindex2));

						// Needs this row's afByteSFD, so it runs only after the row is expanded; a
						// failure stops the remaining rows.
						if (!fBolDecompressioneSubFrame(ref vStrError, vByteSFDindex))
						{
							fBolDecompressioneSFD = false;
							return fBolDecompressioneSFD;
						}
					}

					vByteSFDindex = checked((byte)(vByteSFDindex + 1));
				} while (!(vByteSFDindex == 16));

				sw.Stop();
				// Shown only when all 16 rows succeed.
				ControlText("SFD expansion time " + Conversions.ToString(sw.Elapsed.TotalMilliseconds) + " ms", lblSFDexpansionTime);

				fBolDecompressioneSFD = true;
			}

			catch (Exception ex)
			{
				MsgErr(ex);
			}

			return fBolDecompressioneSFD;
		}

		/// <summary>
		/// Fills one row of afByteFvid with 32 blocks of 8 bytes, one per afByteSFD entry. An entry
		/// with bit 7 clear takes the next unread block, counting from column 4. An entry with bit
		/// 7 set copies the block at index (entry &amp; 31) from column 4 and reads nothing new.
		/// For example, entries literal, literal, ref 1, literal take columns 4-11, 12-19, 12-19
		/// and 20-27.
		/// </summary>
		public bool fBolDecompressioneSubFrame(ref string vStrError, byte vByteFVIDindex)
		{
			var sw = new System.Diagnostics.Stopwatch();
			try
			{
				sw.Reset();
				sw.Start();

				int vSintFvid1 = 4;
				int vIndexFvid = 4;
				byte vSFDindex = 0;

				do
				{
					if ((afByteSFD[vByteFVIDindex, vSFDindex] & 128) == 0)
					{
						byte vByteLoopFvid = 0;
						do
						{
							afByteFvid[vByteFVIDindex, vSFDindex * 8 + vByteLoopFvid] = afByteDisplayBuffer[vByteFVIDindex, vSintFvid1 + vByteLoopFvid];
							vIndexFvid = checked(vIndexFvid + 1);
							vByteLoopFvid = checked((byte)(vByteLoopFvid + 1));
						} while (!(vByteLoopFvid > 7));
					}
					else
					{
						byte vSFDmap = checked((byte)(afByteSFD[vByteFVIDindex, vSFDindex] & 31));

						byte vByteLoopFvid = 0;
						do
						{
							afByteFvid[vByteFVIDindex, vSFDindex * 8 + vByteLoopFvid] = afByteDisplayBuffer[vByteFVIDindex, 4 + vSFDmap * 8 + vByteLoopFvid];
							vByteLoopFvid = checked((byte)(vByteLoopFvid + 1));
						} while (!(vByteLoopFvid > 7));
					}

					// Advances only past literal blocks, since a reference block leaves vIndexFvid
					// unchanged.
					vSintFvid1 = vIndexFvid;
					vSFDindex = checked((byte)(vSFDindex + 1));
				} while (!(vSFDindex > 31));

				sw.Stop();

				return true;
			}

			catch (Exception ex)
			{
				MsgErr(ex);
				return false;
			}
		}

		private double[] _timeDraw = new double[16];   // buffer tempi per FVID
		private System.Diagnostics.Stopwatch vObjStopWatchDisplayProcessingTime = new System.Diagnostics.Stopwatch();




		/// <summary>
		/// Paints the 16 rows into PictureBoxDisplay1's bitmap. Off the UI thread it queues itself
		/// with BeginInvoke and returns. On the UI thread it copies the pixels out, rewrites every
		/// one, copies them back and invalidates.
		/// </summary>
		private void sPrintDisplay(object o)
		{
			int vIntcolorRGB = default, vIntBackgroundRGB = default;

			try
			{
				_printingDisplay = true; // <- flag

				var sw = new System.Diagnostics.Stopwatch();
				string __swDisplay = "";

				byte vByteSFDstep = 1;
				byte vByteSFDmaxIndex = 31;

				int vIntInvalidFVIDcounter = 0;

				double vIntPeriodMax = 0d;
				double vIntPeriodMin = 0d;

				if (PictureBoxDisplay1.InvokeRequired)
				{
					PictureBoxDisplay1.BeginInvoke(new sPrintDisplayDelegato(sPrintDisplay), new object[] { o });
				}
				else
				{
					vObjStopWatchDisplayProcessingTime.Reset();
					vObjStopWatchDisplayProcessingTime.Start();

					System.Drawing.Bitmap bmp = (System.Drawing.Bitmap)PictureBoxDisplay1.Image;
					System.Drawing.Rectangle rectBitmap = new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height);
					// Keeps the image's own format. The writes below put blue, green and red at
					// vIntPixel - 2, - 1 and vIntPixel, which fits a 24bpp image like the base
					// images.
					System.Drawing.Imaging.BitmapData bmpData = bmp.LockBits(rectBitmap, System.Drawing.Imaging.ImageLockMode.ReadWrite, bmp.PixelFormat);

					// Get the address of the first line.
					IntPtr scan0 = bmpData.Scan0;

					// Declare an array to hold the bytes of the bitmap.
					int vIntcountBytesBitmap = checked(Math.Abs(bmpData.Stride) * bmp.Height);

					// Holds the whole image: stride times height. A row of 256 pixels x 3 bytes =
					// 768 needs no padding.
					var byteRGB = new byte[checked(vIntcountBytesBitmap - 1 + 1)];

					// Copy the RGB values into the array.
					System.Runtime.InteropServices.Marshal.Copy(scan0, byteRGB, 0, vIntcountBytesBitmap);
					sw.Reset();
					sw.Start();

					byte VFVIDindex = 0;
					for (VFVIDindex = 0; VFVIDindex <= (byte)(16 - 1); VFVIDindex++)
					{
						sw.Reset();
						sw.Start();

						int vIntPixel = 0;
						int vByteMascPix = 0;
						int vIntRowCount = 0;

						byte vFVIDgroupIndex = 0;
						// Walks the row's 256 bytes of afByteFvid. Each byte is 8 pixels, one per
						// bit, and each group of 8 bytes takes its colours from one afByteSFD
						// entry, 32 per row.
						do
						{
							byte vFvidValue = afByteSFD[VFVIDindex, vFVIDgroupIndex];
							// Bit 7 clear: the low 4 bits index the foreground palette and bits
							// 4-6 the background one, so 37 (0x25) gives foreground 5 and
							// background 2.
							if ((vFvidValue & 128) == 0)
							{
								vIntcolorRGB = afObjColorForeground[afByteSFD[VFVIDindex, vFVIDgroupIndex] & 15].ToArgb();
								vIntBackgroundRGB = afObjColorBackground[(afByteSFD[VFVIDindex, vFVIDgroupIndex] & 112) >> 4].ToArgb();
							}
							else
							{
								// Bit 7 set: the low 5 bits pick the i-th entry in this row with
								// bit 7 clear, counted from 0, and its colours are used. If there
								// is no such entry, the previous colours stay.
								byte i = (byte)(vFvidValue & vByteSFDmaxIndex);
								byte j = 0;
								byte vByteSFDindex = 0;
								do
								{
									vFvidValue = afByteSFD[VFVIDindex, vByteSFDindex];
									if ((vFvidValue & 128) == 0)
									{
										if (j == i)
										{
											vIntcolorRGB = afObjColorForeground[afByteSFD[VFVIDindex, vByteSFDindex] & 15].ToArgb();
											vIntBackgroundRGB = afObjColorBackground[(afByteSFD[VFVIDindex, vByteSFDindex] & 112) >> 4].ToArgb();
											vIntInvalidFVIDcounter = checked(vIntInvalidFVIDcounter + 1);
										}

										j = checked((byte)(j + vByteSFDstep));
									}

									vByteSFDindex = checked((byte)(vByteSFDindex + 1));
								} while (!(vByteSFDindex > 31));
							}

							byte vByteValue = afByteFvid[VFVIDindex, vByteMascPix];
							byte vByteMascPix2 = 0;
							do
							{
								// The offset from _indexa for this byte plus _idx768 for this bit;
								// it lands on the red byte.
								vIntPixel = checked(_indexa[VFVIDindex, vByteMascPix] + _idx768[vByteMascPix2]);

								// A set bit takes the foreground colour, a clear bit the
								// background.
								if ((vByteValue & _exp2[vByteMascPix2]) == _exp2[vByteMascPix2])
								{
									checked
									{
										// ToArgb packs alpha, red, green and blue from high to
										// low, so & 255 is blue, >> 8 green and >> 16 red.
										byteRGB[vIntPixel - 2] = (byte)(vIntcolorRGB & 255);
									}

									checked
									{
										byteRGB[vIntPixel - 1] = (byte)((vIntcolorRGB & 65280) >> 8);
									}

									byteRGB[vIntPixel] = checked((byte)((vIntcolorRGB & 16711680) >> 16));
								} // R

								else
								{
									checked
									{
										byteRGB[vIntPixel - 2] = (byte)(vIntBackgroundRGB & 255);
									}

									checked
									{
										byteRGB[vIntPixel - 1] = (byte)((vIntBackgroundRGB & 65280) >> 8);
									}

									byteRGB[vIntPixel] = checked((byte)((vIntBackgroundRGB & 16711680) >> 16));
								} // R

								vByteMascPix2 = checked((byte)(vByteMascPix2 + 1));
							} while (!(vByteMascPix2 > 7));

							vIntRowCount = checked(vIntRowCount + 1);
							// After 8 bytes the block ends and the next colour entry is used.
							if (vIntRowCount == 8)
							{
								vFVIDgroupIndex = checked((byte)(vFVIDgroupIndex + vByteSFDstep));
								vIntRowCount = 0;
							}

							vByteMascPix = checked(vByteMascPix + 1);
						} while (!(vByteMascPix > 255));  // Colonne

						sw.Stop();
						_timeDraw[VFVIDindex] = sw.Elapsed.TotalMilliseconds;
					} // Linee

					_timeMaxDrawMs = 0.0;
					int vIntTimeIndex = 0;
					// Finds the slowest row; on equal times the lower index stays, since the test
					// is strict.
					do
					{
						if ((_timeDraw[vIntTimeIndex] > _timeMaxDrawMs))
						{
							_timeMaxDrawMs = _timeDraw[vIntTimeIndex];
							_timeMaxDrawIndex = vIntTimeIndex;
						}
						vIntTimeIndex = checked(vIntTimeIndex + 1);
					} while (!(vIntTimeIndex > 15));

					__swDisplay = "Print FVID 0 to 15: max=" + Strings.Format(_timeMaxDrawMs, "0.000") + " ms, [FVD " + Strings.Format(_timeMaxDrawIndex, "00") + "]";

					// Copy the RGB values back to the bitmap
					System.Runtime.InteropServices.Marshal.Copy(byteRGB, 0, scan0, vIntcountBytesBitmap);

					// Unlock the bits.
					bmp.UnlockBits(bmpData);

					// The bitmap was copied back and unlocked first, so the repaint shows the new
					// pixels; the same Image object is kept.
					PictureBoxDisplay1.Invalidate();
					vObjStopWatchDisplayProcessingTime.Stop();

					if (vObjStopWatchDisplayProcessingTime.Elapsed.TotalMilliseconds < vIntPeriodMin)
					{
						vIntPeriodMin = Math.Round(vObjStopWatchDisplayProcessingTime.Elapsed.TotalMilliseconds);
					}

					if (vObjStopWatchDisplayProcessingTime.Elapsed.TotalMilliseconds > vIntPeriodMax)
					{
						vIntPeriodMax = Math.Round(vObjStopWatchDisplayProcessingTime.Elapsed.TotalMilliseconds);
					}

					ControlText(__swDisplay + " ms", lblMaxTimePrintFvid);

					ControlText("Display processing time " + Strings.Format(vObjStopWatchDisplayProcessingTime.Elapsed.TotalMilliseconds, "00") + " ms   (Min " + Strings.Format(vIntPeriodMin, "00") + "   Max " + Strings.Format(vIntPeriodMax, "00") + ")", lblDisplayProcessingTime);
				}
			}

			catch (Exception ex)
			{
				MsgErr(ex);
			}
			finally
			{
				_printingDisplay = false;
			}
		}











		public void nextfocus()
		{
			try
			{
				if (Parent != null && Parent.CanFocus)
					Parent.Focus();
			}

			catch (Exception ex)
			{
				MsgErr(ex);
			}
		}

		private void chkEsegui_CheckedChanged(object sender, EventArgs e)
		{
			try
			{
				// The handle check skips changes made while the control is being built, so only
				// later changes reach EseguiSendDiplay; the handlers below use the same check.
				if (chkEsegui.IsHandleCreated)
				{
					EseguiSendDiplay = chkEsegui.Checked;
					if (!EseguiSendDiplay)
					{
						// With sending off, the base image is shown again.
						classSafe.Image(LibM5Display.My.Resources.Resources.Display_256_128, PictureBoxDisplay1);
					}
				}

				nextfocus();
			}

			catch (Exception ex)
			{
			}
		}

		private void PictureBoxDisplay_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			DisplayMouseClick?.Invoke();
		}

		public usrM5Display()
		{
			Load += usrM5Display_Load;
			VisibleChanged += new EventHandler(this.usrM5Display_VisibleChanged);
			InitializeComponent();
		}

		private void chkPrintBuffFVIDRx_CheckedChanged(object sender, EventArgs e)
		{
			try
			{

				// Changes are taken only while the box is visible.
				if (chkPrintBuffFVIDRx.IsHandleCreated && chkPrintBuffFVIDRx.Visible)
				{
					_printBuffFVIDRx = chkPrintBuffFVIDRx.Checked;
				}

			}

			catch (Exception ex)
			{
				MsgErr(ex);
			}
		}

		private void nudNumPackLogBuff_ValueChanged(object sender, EventArgs e)
		{
			try
			{

				if (nudNumPackLogBuff.IsHandleCreated && nudNumPackLogBuff.Visible)
				{
					_buffFVIDrx = Conversions.ToInteger(nudNumPackLogBuff.Value);
				}

			}

			catch (Exception ex)
			{
				MsgErr(ex);
			}
		}

		private void TimeTraTx_ValueChanged(object sender, EventArgs e)
		{
			try
			{
				if (this.Visible)
				{
					if (nudTimeTraTx.IsHandleCreated && nudTimeTraTx.Visible)
					{
						_DtCicloTx_ms = Conversions.ToInteger(nudTimeTraTx.Value);
					}
				}
			}

			catch (Exception ex)
			{
				MsgErr(ex);
			}
		}

		private void chkSendRefreshRequestwhenkeyPressed_CheckedChanged(object sender, EventArgs e)
		{
			try
			{
				if (chkSendRefreshRequestwhenkeyPressed.IsHandleCreated)
				{
					SendRefreshRequestwhenkeyPressed = chkSendRefreshRequestwhenkeyPressed.Checked;
				}
			}

			catch (Exception ex)
			{
				MsgErr(ex);
			}
		}

		private void chkForceTxMaxSpeed_CheckedChanged(object sender, EventArgs e)
		{
			try
			{
				if (chkForceTxMaxSpeed.IsHandleCreated)
				{
					_ForceTxMaxSpeed = chkForceTxMaxSpeed.Checked;
				}
			}

			catch (Exception ex)
			{
				MsgErr(ex);
			}
		}

		private void rbISdtCicloTxCustom_CheckedChanged(object sender, EventArgs e)
		{
			SetForceTx();
		}

		private void ISdtCicloTxConv_CheckedChanged(object sender, EventArgs e)
		{
			SetForceTx();
		}

		/// <summary>
		/// Decides from whichever radio is checked, so it gives the same result whichever of the
		/// two events calls it. Nothing changes while this control is hidden.
		/// </summary>
		private void SetForceTx()
		{
			try
			{
				if (this.Visible)
				{
					if (rbISdtCicloTxCustom.IsHandleCreated && ISdtCicloTxConv.IsHandleCreated)
					{
						if (rbISdtCicloTxCustom.Checked)
						{
							nudTimeTraTx.Enabled = true;
							// Custom timing takes the box value now, not only on the box's next
							// change.
							_DtCicloTx_ms = Conversions.ToInteger(nudTimeTraTx.Value);
							_ISdtCicloTxCustom = true;
						}

						if (ISdtCicloTxConv.Checked)
						{
							nudTimeTraTx.Enabled = false;
							_ISdtCicloTxCustom = false;
						}
					}
				}
			}

			catch (Exception ex)
			{
				MsgErr(ex);
			}
		}

		private void Button1_Click_1(object sender, EventArgs e)
		{
			System.Threading.ThreadPool.QueueUserWorkItem(thReset);
		}
		private void thReset(object o)
		{
			try
			{
				firstTimeRx = true;
				firstTimeTx = true;
			}

			catch (Exception ex)
			{
				MsgErr(ex);
			}
		}

		private void NumericUpDown1_ValueChanged(object sender, EventArgs e)
		{
		}

		private void chkMsgerr_CheckedChanged(object sender, EventArgs e)
		{
			try
			{
				if (chkUdpErrorPack.IsHandleCreated)
				{
					if (this.Visible)
					{
						_showMsgOnUdpErrorPack = chkUdpErrorPack.Checked;
					}
				}
			}

			catch (Exception ex)
			{
				MsgErr(ex);
			}
		}

		private void CheckBox1_CheckedChanged(object sender, EventArgs e)
		{
			try
			{
				if (chkDecompressErr.IsHandleCreated)
				{
					if (this.Visible)
					{
						_showMsgOnUdpDecompressionError = chkDecompressErr.Checked;
					}
				}
			}

			catch (Exception ex)
			{
				MsgErr(ex);
			}
		}


		private void CheckBox1_CheckedChanged_1(object sender, EventArgs e)
		{
			try
			{
				if (CheckBox1.IsHandleCreated)
				{
					if (this.Visible)
					{
						_showMsgOnUdpTimeout = CheckBox1.Checked;
					}
				}
			}

			catch (Exception ex)
			{
				MsgErr(ex);
			}
		}

		private void usrM5Display_VisibleChanged(object sender, EventArgs e)
		{
		}




		private void Button2_Click_1(object sender, EventArgs e)
		{
			try
			{
				// Taken only when this button is clicked, not when the box changes.
				TimeoutRxUdpFrames_ms = Conversions.ToInteger(nudTimeoutRx18FramesUdp.Value);

				classSafe.ControlText("Timeout Rx Udp Frames:" + Conversions.ToString(TimeoutRxUdpFrames_ms) + " ms", lblTimeoutRxUdpFrames_ms);

			}

			catch (Exception ex)
			{
				MsgErr(ex);
			}
		}

		private void NumericUpDown2_ValueChanged(object sender, EventArgs e)
		{

		}

		private void Button3_Click(object sender, EventArgs e)
		{
			try
			{
				_timerPrecisionTxms = Conversions.ToInteger(nudTimerPrecisonTx.Value);
			}

			catch (Exception ex)
			{
				MsgErr(ex);
			}
		}

		private void CheckBox2_CheckedChanged(object sender, EventArgs e)
		{
			try
			{
				if (CheckBox2.IsHandleCreated)
				{
					SendRefreshRequestAlways = CheckBox2.Checked;
				}
			}

			catch (Exception ex)
			{
				MsgErr(ex);
			}
		}

		private void CheckBox3_CheckedChanged(object sender, EventArgs e)
		{
			try
			{
				if (chkEnableTimeoutUdp.IsHandleCreated)
				{
					if (this.Visible)
					{
						EnableTimeoutUdp = chkEnableTimeoutUdp.Checked;
						// The field and the setting change together; Save writes user.config at
						// once.
						LibM5Display.My.MySettingsProperty.Settings.EnableTimeoutUdp = chkEnableTimeoutUdp.Checked;
						LibM5Display.My.MySettingsProperty.Settings.Save();
					}
				}
			}

			catch (Exception ex)
			{
				MsgErr(ex);
			}
		}

		private void Button4_Click(object sender, EventArgs e)
		{
			try
			{
				if (nudTimeoutUdpSec.IsHandleCreated)
				{
					if (this.Visible)
					{
						// In seconds, like TimeoutUdpSec.
						TimeoutUdpDisplaySec = Conversions.ToDouble(nudTimeoutUdpSec.Value);
						LibM5Display.My.MySettingsProperty.Settings.TimeoutUdpSec = Conversions.ToDouble(nudTimeoutUdpSec.Value);
						LibM5Display.My.MySettingsProperty.Settings.Save();
					}
				}
			}

			catch (Exception ex)
			{
				MsgErr(ex);
			}
		}

		private void tctPathRas_TextChanged(object sender, EventArgs e)
		{

		}

		private void chkRasLogToFile_CheckedChanged(object sender, EventArgs e)
		{
			try
			{
				if (chkRasLogToFile.IsHandleCreated)
				{
					LibM5Display.My.MySettingsProperty.Settings.enableLogRas = chkRasLogToFile.Checked;
					TopMostMessageBox.ShowNoBlock("save: " + LibM5Display.My.MySettingsProperty.Settings.enableLogRas);
					LibM5Display.My.MySettingsProperty.Settings.Save();
				}
			}

			catch (Exception ex)
			{
			}
		}

		private void Button5_Click(object sender, EventArgs e)
		{
			try
			{
				// Saved as typed, with no check of the path.
				LibM5Display.My.MySettingsProperty.Settings.pathRasLog = tctPathRas.Text;
				LibM5Display.My.MySettingsProperty.Settings.Save();
			}

			catch (Exception ex)
			{
			}
		}

		private void CheckBox3_CheckedChanged_1(object sender, EventArgs e)
		{
			try
			{
				if (chkReconnectPPPseTimeoutUdp.IsHandleCreated)
				{
					if (this.Visible)
					{
						ReconnectPPPseTimeoutUdp = chkReconnectPPPseTimeoutUdp.Checked;
						LibM5Display.My.MySettingsProperty.Settings.ReconnectPPPseTimeoutUdp = chkReconnectPPPseTimeoutUdp.Checked;
						LibM5Display.My.MySettingsProperty.Settings.Save();
					}
				}
			}

			catch (Exception ex)
			{
				MsgErr(ex);
			}
		}

		private void PictureBoxDisplay1_Click(object sender, EventArgs e)
		{
		}

		public partial class classUdpClient : IDisposable
		{

			private System.Net.IPEndPoint UdpRemoteEndPoint;
			private System.Net.IPEndPoint UdpLocalEndPoint;
			private System.Net.Sockets.UdpClient UdpSocket;

			/// <summary>
			/// Throws before Initialize, while UdpSocket is null.
			/// </summary>
			public System.Net.Sockets.Socket GetSocket()
			{
				return UdpSocket.Client;
			}

			/// <summary>
			/// Records the calling method, taken from stack frame 1, in the log and in Errbuff;
			/// only if that fails is a message box shown.
			/// </summary>
			private void MsgErr(Exception ex)
			{
				try
				{
					var st = new System.Diagnostics.StackTrace();
					int iLevel = 1;
					string str = st.GetFrame(iLevel).GetMethod().Name;
					DateTime data0 = Microsoft.VisualBasic.DateAndTime.Now;
					string dt = Strings.Format(data0, "dd-MM-yyyy") + " " + Strings.Format(data0, "HH:mm:ss.fff");

					string msgFull = "function: " + str + ": class: " + GetType().Name + "\r\n" + "\r\n" + "error:" + ex.Message + "\r\n" + "\r\n" + ex.StackTrace;

					log.Print("MsgErr: class: " + GetType().Name + ", function: " + str + " : " + ex.Message + ". " + ex.StackTrace);

					Errbuff.Add(msgFull + "\r\n" + dt);
				}

				catch (Exception ex1)
				{
					TopMostMessageBox.Show(ex.Message + "\r\n" + ex.StackTrace, "MsgErr", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
				}
			}

			/// <summary>
			/// Returns false with errStr set instead of throwing. The socket is made only on the
			/// first call; later calls reuse it and connect it to the new address.
			/// </summary>
			public bool Initialize(string M5AddressIP, ref string errStr)
			{
				try
				{
					errStr = "";

					UdpRemoteEndPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(M5AddressIP), UDP_PORT);

					if (UdpSocket == null)
						UdpSocket = new System.Net.Sockets.UdpClient();

					UdpSocket.DontFragment = false;
					UdpSocket.EnableBroadcast = false;

					try
					{
						// 256 KiB each. If the system refuses, the error is logged and the
						// connection goes on.
						UdpSocket.Client.SendBufferSize = 262144;
						UdpSocket.Client.ReceiveBufferSize = 262144;
					}

					catch (Exception ex)
					{

						MsgErr(ex);
					}

					// Connecting fixes the remote end, so Send takes no address and only datagrams
					// from that address are received. The local port is picked by the system and
					// is known only after this.
					UdpSocket.Connect(UdpRemoteEndPoint);

					UdpLocalEndPoint = (System.Net.IPEndPoint)UdpSocket.Client.LocalEndPoint;

					return true;

				}

				catch (Exception ex)
				{
					errStr = ex.Message;
					MsgErr(ex);
					return false;

				}
			}

			public int Send(byte[] buffTx)
			{
				try
				{
					// Returns the bytes sent, or 0 after the error is logged; a null buffer also
					// gives 0.
					return UdpSocket.Send(buffTx, buffTx.Length);

				}

				catch (Exception ex)
				{
					MsgErr(ex);
					return 0;

				}
			}


			#region IDisposable Support
			private bool disposedValue; // Per rilevare chiamate ridondanti
			#endregion

		}

	}
}
