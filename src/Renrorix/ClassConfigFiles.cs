/*
 * Two jobs run on thread-pool threads, each driven by a classdata built in a Start method. The
 * read job (readcflstyh) sends the list type's name as a command to the device. It then saves the
 * reply to a file through Save and Overwrite, or shows it through ShowF for HFLST. The load job
 * (loadFileTh) reads a command file with Load and infers its type with tryGetTipoa. It splits the
 * lines into commands, packs them into frames and sends each frame through usrRenrorix1.
 * ControllaTxRx2 and EsitoInvio then log and check the replies, and thSaveAllCmd writes the full
 * trace on another pool item.
 */
using LibEditFuncList;
using LibM5;
using LibPaths;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using SPB;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Renrorix
{
	/// <summary>
	/// Everything here is static, with no shared fields. Each job's data travels only in its own
	/// classdata, so two jobs started together do not share state inside this class.
	/// </summary>
	public class ClassConfigFiles
	{
		/// <summary>
		/// The member names are used as text in several places. readcflstyh sends them as the
		/// device command, Save puts them in the file name, ControllaTxRx2 names its log file with
		/// them, and tryGetTipoa searches paths for them. Renaming a member changes all of these at
		/// once.
		/// </summary>
		public enum enumType
		{
			CFLST,
			FSLST,
			QSLST,
			unknown,
			HFLST
		}

		/// <summary>
		/// Holds one job's inputs and is passed as the single state object to
		/// ThreadPool.QueueUserWorkItem. Only StartLoadFile fills usrRenrorix1, pbarTot and
		/// lblcmdTot, which only loadFileTh reads. The read-job Start methods set tipo themselves,
		/// while loadFileTh overwrites tipo from the path.
		/// </summary>
		public class classdata
		{
			public Button btn;

			public string path;

			public ClassM5Dut M5Dut;

			public enumType tipo;

			public usrRenrorix usrRenrorix1;

			public bool show;

			public SmoothProgressBar pbarTot;

			public Label lblcmdTot;

			public classdata()
			{
				path = "";
				show = false;
			}
		}

		public class classindex
		{
			public int id;

			public int len;
		}

		/// <summary>
		/// CombinePath is reached only if ClassPATH.CreaDirAppdataRenrorix returns without
		/// throwing. Any exception is swallowed and the method returns null, because path is still
		/// unassigned at that point.
		/// </summary>
		public static string CreatePath()
		{
			string path = null;
			try
			{
				path = My.MyProject.Computer.FileSystem.CombinePath(ClassPATH.CreaDirAppdataRenrorix(), "ConfigFiles\\");
				return path;
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				ProjectData.ClearProjectError();
				return path;
			}
		}

		/// <summary>
		/// Returns at once; sending happens later on a pool thread. No tipo is set here because
		/// loadFileTh derives it from the file path. An exception while queuing is swallowed, so
		/// the job then simply never runs.
		/// </summary>
		public static void StartLoadFile(Button btn, string path, ClassM5Dut M5Dut, usrRenrorix usrRenrorix1, bool show, SmoothProgressBar pbarTot, Label lblcmdTot)
		{
			try
			{
				classdata obj = new classdata();
				obj.btn = btn;
				obj.path = path;
				obj.M5Dut = M5Dut;
				obj.usrRenrorix1 = usrRenrorix1;
				obj.show = show;
				obj.pbarTot = pbarTot;
				obj.lblcmdTot = lblcmdTot;
				ThreadPool.QueueUserWorkItem(loadFileTh, obj);
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// This, StartQuickFuncList and StartConfFile differ only in tipo. That value becomes the
		/// command sent and the suffix of the file Save writes into path.
		/// </summary>
		public static void StartFuncList(Button btn, string path, ClassM5Dut M5Dut, bool show)
		{
			try
			{
				classdata obj = new classdata();
				obj.btn = btn;
				obj.path = path;
				obj.M5Dut = M5Dut;
				obj.tipo = enumType.FSLST;
				obj.show = show;
				ThreadPool.QueueUserWorkItem(readcflstyh, obj);
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				ProjectData.ClearProjectError();
			}
		}

		public static void StartQuickFuncList(Button btn, string path, ClassM5Dut M5Dut, bool show)
		{
			try
			{
				classdata obj = new classdata();
				obj.btn = btn;
				obj.path = path;
				obj.M5Dut = M5Dut;
				obj.tipo = enumType.QSLST;
				obj.show = show;
				ThreadPool.QueueUserWorkItem(readcflstyh, obj);
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				ProjectData.ClearProjectError();
			}
		}

		public static void StartConfFile(Button btn, string path, ClassM5Dut M5Dut, bool show)
		{
			try
			{
				classdata obj = new classdata();
				obj.btn = btn;
				obj.path = path;
				obj.M5Dut = M5Dut;
				obj.tipo = enumType.CFLST;
				obj.show = show;
				ThreadPool.QueueUserWorkItem(readcflstyh, obj);
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// path is null and show is false because readcflstyh sends an HFLST reply to ShowF. ShowF
		/// displays the reply without writing any file, so no folder is needed.
		/// </summary>
		public static void StartHiddenConfFile(Button btn, ClassM5Dut M5Dut)
		{
			try
			{
				classdata obj = new classdata();
				obj.btn = btn;
				obj.path = null;
				obj.M5Dut = M5Dut;
				obj.tipo = enumType.HFLST;
				obj.show = false;
				ThreadPool.QueueUserWorkItem(readcflstyh, obj);
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Worker for the read job. On the send path the button is re-enabled whether or not the
		/// send succeeded. An exception goes to the catch, which skips that re-enable and shows the
		/// message and stack trace instead.
		/// </summary>
		private static void readcflstyh(object o)
		{
			try
			{
				classdata obj = (classdata)o;
				string RxPrev = "";
				string Txcmd = "";
				string Rx = "";
				// The command is the bare type name, for example "CFLST", passed through
				// ClassAcode.AccodaPwdIfNoL0 before sending.
				Txcmd = ClassAcode.AccodaPwdIfNoL0(obj.tipo.ToString());
				// SendAsyncWait reports success and fills RxPrev with the reply. When it returns
				// false, nothing is saved or shown.
				if (obj.M5Dut.SendAsyncWait(Txcmd, ref RxPrev, null, ref Rx))
				{
					// The reply is passed through ClassAcode.TogliRxOkAcode together with the sent
					// command before being checked and stored.
					RxPrev = ClassAcode.TogliRxOkAcode(Txcmd, RxPrev);
					// When the reply contains this access-level error text, it is shown in a
					// non-blocking box instead of being saved.
					if (RxPrev.IndexOf("104:MCPI ACCESS LEVEL NOT VALID") >= 0)
					{
						TopMostMessageBox.ShowNoBlock(RxPrev, "Attention!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
					else
					{
						switch (obj.tipo)
						{
						case enumType.HFLST:
							ShowF(obj.M5Dut.ConnM5.modsv, obj.M5Dut.ConnM5.srnum, RxPrev, obj.tipo);
							break;
						default:
							Save(obj.path, obj.M5Dut.ConnM5.modsv, obj.M5Dut.ConnM5.srnum, RxPrev, obj.tipo, obj.show);
							break;
						}
					}
				}
				Safe.Control.Enabled(value: true, obj.btn);
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace, "readcflstyh", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Builds the name from the first space-separated word of modsv, the serial and the type.
		/// For example, modsv "ABC 1.2", sn "77" and CFLST give "ABC_77_CFLST.txt". A null or blank
		/// modsv stops with a message and writes nothing.
		/// </summary>
		public static bool Save(string path, string modsv, string sn, string rx, enumType tipo, bool show)
		{
			bool result = false;
			string filePath = "";
			string fileName = modsv;
			if (modsv == null || Operators.CompareString(modsv.Trim(), "", TextCompare: false) == 0)
			{
				TopMostMessageBox.ShowNoBlock("File not saved: MODSV=\"\"", "Save config", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				result = false;
			}
			else
			{
				try
				{
					fileName = modsv.Split(' ')[0] + "_" + sn + "_" + tipo.ToString() + ".txt";
					// The target folder is created on first use, so any path under an existing
					// drive works.
					if (!My.MyProject.Computer.FileSystem.DirectoryExists(path))
					{
						My.MyProject.Computer.FileSystem.CreateDirectory(path);
					}
					// Nothing is written unless Overwrite allows it. A refused overwrite with a
					// cancelled rename leaves the existing file untouched.
					filePath = My.MyProject.Computer.FileSystem.CombinePath(path, fileName);
					// Overwrite may replace filePath with a new name chosen by the user. The write and
					// the dialogs then use that name.
					if (Overwrite(ref filePath))
					{
						// The reply string is turned into bytes by ClassClientM5.StringToByte and
						// replaces the file's contents.
						My.MyProject.Computer.FileSystem.WriteAllBytes(filePath, ClassClientM5.StringToByte(rx), append: false);
						// With show set, each type opens its own viewer. CFLST and HFLST go to
						// DialogRichtext with the reply text handed over directly, and only CFLST
						// gets the modify button. FSLST and QSLST go to DialogRead, which receives
						// only the file name. Without show, a message names the saved file.
						if (show)
						{
							switch (tipo)
							{
							case enumType.CFLST:
							{
								DialogRichtext dialogRichtext = new DialogRichtext();
								dialogRichtext.Nomefile = filePath;
								dialogRichtext.Title = "Configuration list";
								dialogRichtext.Testo = rx;
								dialogRichtext.ShowBtnModify = true;
								dialogRichtext.ShowDialog();
								break;
							}
							case enumType.FSLST:
							{
								DialogRead dialogRead = new DialogRead();
								dialogRead.nomefile = filePath;
								dialogRead.Title = "Enabled Function List";
								dialogRead.ShowDialog();
								break;
							}
							case enumType.QSLST:
							{
								DialogRead dialogRead2 = new DialogRead();
								dialogRead2.nomefile = filePath;
								dialogRead2.Title = "Quick Start Function List";
								dialogRead2.ShowDialog();
								break;
							}
							case enumType.HFLST:
							{
								DialogRichtext dialogRichtext2 = new DialogRichtext();
								dialogRichtext2.Nomefile = filePath;
								dialogRichtext2.Title = "Hidden Configuration list";
								dialogRichtext2.Testo = rx;
								dialogRichtext2.ShowBtnModify = false;
								dialogRichtext2.ShowDialog();
								break;
							}
							}
						}
						else
						{
							TopMostMessageBox.ShowNoBlock("File saved:\r\n" + fileName, "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
						}
					}
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					MessageBox.Show(ex.Message + "\r\nFile: " + filePath, "Save", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					ProjectData.ClearProjectError();
				}
			}
			return result;
		}

		/// <summary>
		/// Displays a reply without writing it to disk, and acts only for HFLST; any other type
		/// passes through the switch doing nothing. modsv is used as the dialog's Nomefile. A null
		/// or blank modsv shows an error and opens no dialog.
		/// </summary>
		public static bool ShowF(string modsv, string sn, string rx, enumType tipo)
		{
			bool result = false;
			if (modsv == null || Operators.CompareString(modsv.Trim(), "", TextCompare: false) == 0)
			{
				TopMostMessageBox.ShowNoBlock("Error: MODSV=\"\"", "Save config", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				result = false;
			}
			else
			{
				try
				{
					switch (tipo)
					{
					case enumType.HFLST:
					{
						DialogRichtext dialogRichtext = new DialogRichtext();
						dialogRichtext.Nomefile = modsv;
						dialogRichtext.Title = "Hidden Configuration list";
						dialogRichtext.Testo = rx;
						dialogRichtext.ShowDialog();
						break;
					}
					}
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					MessageBox.Show(ex.Message + "\r\n" + modsv, "Save", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					ProjectData.ClearProjectError();
				}
			}
			return result;
		}

		/// <summary>
		/// Returns true at once when nf does not exist. If it exists and the user answers Yes, it
		/// returns true with nf unchanged. On No, DialogNewFile is shown; OK replaces nf with its
		/// NewFile and returns true, while any other result returns false. An exception also gives
		/// false.
		/// </summary>
		private static bool Overwrite(ref string nf)
		{
			bool result = false;
			try
			{
				if (My.MyProject.Computer.FileSystem.FileExists(nf))
				{
					string parentPath = My.MyProject.Computer.FileSystem.GetParentPath(nf);
					if (TopMostMessageBox.Show(My.MyProject.Computer.FileSystem.GetName(nf) + "\r\nalready exist in \r\n" + parentPath + "\r\n\r\nOverwrite?", "Attention!", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
					{
						return true;
					}
					DialogNewFile obj = new DialogNewFile();
					obj.StartPosition = FormStartPosition.CenterScreen;
					obj.oldFile = nf;
					obj.ShowDialog();
					if (obj.DialogResult == DialogResult.OK)
					{
						nf = obj.NewFile;
						return true;
					}
					return false;
				}
				result = true;
				return result;
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				ProjectData.ClearProjectError();
				return result;
			}
		}

		/// <summary>
		/// Searches the trimmed, upper-cased path, folders included, for CFLST, then FSLST, then
		/// QSLST; the first hit wins. For example, "D:\LISTS\M_1_FSLST.TXT" gives FSLST, while any
		/// path containing CFLST anywhere gives CFLST. HFLST is never returned, and no match gives
		/// unknown. A null path throws inside the try and leaves the initial CFLST.
		/// </summary>
		private static enumType tryGetTipoa(string nomefile)
		{
			enumType result = enumType.CFLST;
			try
			{
				if (nomefile.Trim().ToUpper().IndexOf(enumType.CFLST.ToString()) >= 0)
				{
					result = enumType.CFLST;
				}
				else if (nomefile.Trim().ToUpper().IndexOf(enumType.FSLST.ToString()) >= 0)
				{
					result = enumType.FSLST;
				}
				else if (nomefile.Trim().ToUpper().IndexOf(enumType.QSLST.ToString()) >= 0)
				{
					result = enumType.QSLST;
				}
				else
				{
					result = enumType.unknown;
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				ProjectData.ClearProjectError();
			}
			return result;
		}

		/// <summary>
		/// Worker for the load job. The finally block runs on every exit, including the early
		/// returns after a failed Load or a cancelled dialog. It hides the bar, shows the total
		/// sent commands and re-enables the button.
		/// </summary>
		private static void loadFileTh(object o)
		{
			classdata classdata = null;
			string RxPrev = "";
			Stopwatch stopwatch = new Stopwatch();
			StringBuilder stringBuilder = new StringBuilder();
			int sentCmdCount = 0;
			try
			{
				classdata = (classdata)o;
				List<string> list = new List<string>();
				List<string> rxFrames = new List<string>();
				// The type comes from the file path, not from the caller, and decides the editor
				// and the log file name below.
				classdata.tipo = tryGetTipoa(classdata.path);
				classdata.pbarTot.Value = 0;
				Safe.Control.Visible(value: true, classdata.pbarTot);
				Safe.Control.Text("", classdata.lblcmdTot);
				stopwatch.Reset();
				stopwatch.Start();
				// Load shows its own error and returns false on failure, and then nothing is sent.
				if (Load(classdata.path, ref list))
				{
					stopwatch.Stop();
					StringBuilder stringBuilder2 = stringBuilder;
					string[] obj = new string[5]
					{
						"Load ",
						classdata.path,
						" in ",
						null,
						null
					};
					TimeSpan elapsed = stopwatch.Elapsed;
					obj[3] = Strings.Format(elapsed.TotalSeconds, "0.000");
					obj[4] = " sec";
					stringBuilder2.AppendLine(string.Concat(obj));
					DialogResult dialogResult;
					// Only FSLST and QSLST files with show set go through the DialogWrite editor.
					// Its descColEnable is "FNESS=" or "QSFNS=", and list becomes
					// dialogWrite.listcmdNew whatever the dialog result. Every other case goes on
					// as if OK was pressed.
					if (classdata.show)
					{
						if (classdata.tipo == enumType.FSLST || classdata.tipo == enumType.QSLST)
						{
							DialogWrite dialogWrite = new DialogWrite();
							dialogWrite.nomefile = classdata.path;
							dialogWrite.listTxCmd = list;
							if (classdata.tipo == enumType.FSLST)
							{
								dialogWrite.descColEnable = "FNESS=";
							}
							if (classdata.tipo == enumType.QSLST)
							{
								dialogWrite.descColEnable = "QSFNS=";
							}
							dialogResult = dialogWrite.ShowDialog();
							list = dialogWrite.listcmdNew;
						}
						else
						{
							dialogResult = DialogResult.OK;
						}
					}
					else
					{
						dialogResult = DialogResult.OK;
					}
					// Any result other than OK ends the job here without sending anything.
					if (dialogResult == DialogResult.OK)
					{
						StringBuilder stringBuilder3 = new StringBuilder();
						double percent = 0.0;
						stringBuilder.AppendLine("n°tot righe da file=" + list.Count);
						int num3 = 0;
						string text = "";
						// The prefix is "ACODE=" plus ClassAcode.Pwd plus ";" when the password is
						// non-blank, and empty otherwise. It is prepended to every frame, so its
						// length counts against the 1022 limit below.
						text = ((Operators.CompareString(ClassAcode.Pwd.Trim(), "", TextCompare: false) == 0) ? "" : ("ACODE=" + ClassAcode.Pwd + ";"));
						stopwatch.Reset();
						stopwatch.Start();
						List<string> list3 = new List<string>();
						int num4 = list.Count - 1;
						// Each file line may hold several commands; ClassSplitRenrorix.SplitCmd
						// breaks it up, and lines yielding no command are dropped.
						for (int i = 0; i <= num4; i++)
						{
							List<string> list4 = new List<string>();
							list4 = ClassSplitRenrorix.SplitCmd(list[i]);
							if (list4.Count > 0)
							{
								list3.AddRange(list4);
							}
						}
						list = list3;
						StringBuilder stringBuilder4 = stringBuilder;
						string[] obj2 = new string[5]
						{
							"Dividi cmds: ",
							null,
							null,
							null,
							null
						};
						elapsed = stopwatch.Elapsed;
						obj2[1] = Strings.Format(elapsed.TotalSeconds, "0.000");
						obj2[2] = " sec";
						stringBuilder4.AppendLine(string.Concat(obj2));
						List<string> frames = new List<string>();
						string frame = "";
						int cmdIndex = 0;
						stopwatch.Reset();
						stopwatch.Start();
						// Greedy packing into send frames. A command joins the current frame while
						// prefix + command + frame so far stays within 1022 characters. Otherwise
						// the frame is closed and the same command is tried again on an empty
						// frame; a command too long for any frame goes alone in one. Example with
						// a 10-char prefix and 500-char commands: 10+500+0 fits (frame 501),
						// 10+500+501=1011 fits (frame 1002), 10+500+1002 does not, so the third
						// command starts a new frame.
						while (cmdIndex <= list.Count - 1)
						{
							// The empty-frame test guarantees progress: an over-long command is
							// still placed in an empty frame, so cmdIndex always advances.
							if (text.Length + list[cmdIndex].Length + frame.Length <= 1022 || Operators.CompareString(frame, "", TextCompare: false) == 0)
							{
								frame = frame + list[cmdIndex] + ";";
								cmdIndex++;
								continue;
							}
							// Each command was added with a trailing ";", so the last one is
							// trimmed before the frame is stored.
							frame = frame.TrimEnd(';');
							frames.Add(frame);
							frame = "";
						}
						// Flushes the final partly filled frame, which the loop leaves open when
						// the commands run out.
						if (Operators.CompareString(frame, "", TextCompare: false) != 0)
						{
							frame = frame.TrimEnd(';');
							frames.Add(frame);
						}
						list = frames;
						StringBuilder stringBuilder5 = stringBuilder;
						string[] obj3 = new string[5]
						{
							"Split cmds (max: ",
							null,
							null,
							null,
							null
						};
						int num6 = 1022;
						obj3[1] = num6.ToString();
						obj3[2] = " bytes) in ";
						elapsed = stopwatch.Elapsed;
						obj3[3] = Strings.Format(elapsed.TotalSeconds, "0.000");
						obj3[4] = " sec";
						stringBuilder5.AppendLine(string.Concat(obj3));
						num6 = list.Count - 1;
						for (int j = 0; j <= num6; j++)
						{
							// Progress counts frames, not commands. With 4 frames, j=0 gives 25
							// and j=3 gives 100.
							percent = (double)(100 * (j + 1)) / (double)list.Count;
							string text3 = "";
							// The sent text is the password prefix plus the packed frame. list
							// itself keeps the frames without the prefix.
							text3 = text + list[j];
							num3 += text3.Length + 1;
							List<string> txCmds = new List<string>();
							List<string> rxCmds = new List<string>();
							stopwatch.Reset();
							stopwatch.Start();
							// Only successful sends add a reply to rxFrames. A failed send makes
							// rxFrames shorter than list, which EsitoInvio then reports as a count
							// mismatch.
							if (classdata.usrRenrorix1.AddTxtCmdFunction(text3, classdata.M5Dut, enter: true, ref RxPrev))
							{
								rxFrames.Add(RxPrev);
								txCmds = ClassSplitRenrorix.SplitCmd(text3);
								rxCmds = ClassSplitRenrorix.SplitCmd(RxPrev);
								// sentCmdCount counts the individual commands in frames that were sent
								// successfully. It is shown in the label and passed on as the
								// number of commands sent.
								sentCmdCount += txCmds.Count;
								int num7 = rxCmds.Count - 1;
								for (int k = 0; k <= num7; k++)
								{
									stringBuilder3.Append(rxCmds[k]);
								}
							}
							// Shows the percent, the frame number and, in brackets, the running
							// count of commands in successfully sent frames.
							Safe.Control.Text(Strings.Format(percent, "0") + "%, n°tx:" + (j + 1) + " (" + sentCmdCount + ")", classdata.lblcmdTot);
							// The log entry masks the password through ClassAcode.MascheraAcode.
							// It then logs RxPrev even after a failed send, in which case it holds
							// whatever the call left there.
							stringBuilder.AppendLine("{" + (j + 1) + "} " + ClassAcode.MascheraAcode(text3));
							stringBuilder.AppendLine();
							stringBuilder.AppendLine(RxPrev);
							StringBuilder stringBuilder6 = stringBuilder;
							string[] obj4 = new string[10]
							{
								"   >>> chars=",
								null,
								null,
								null,
								null,
								null,
								null,
								null,
								null,
								null
							};
							num6 = text3.Length + 1;
							obj4[1] = num6.ToString();
							obj4[2] = " [";
							elapsed = stopwatch.Elapsed;
							obj4[3] = Strings.Format(elapsed.TotalSeconds, "0.000");
							obj4[4] = " sec]  -> idcmd=";
							obj4[5] = j.ToString();
							obj4[6] = " tx=";
							num6 = txCmds.Count;
							obj4[7] = num6.ToString();
							obj4[8] = " rx=";
							num6 = rxCmds.Count;
							obj4[9] = num6.ToString();
							stringBuilder6.AppendLine(string.Concat(obj4));
							stringBuilder.AppendLine();
							// pbarTot.Value is set directly here, while visibility and text go
							// through Safe.Control.
							classdata.pbarTot.Value = (int)Math.Round(percent);
							num6 = list.Count - 1;
						}
						classdata.pbarTot.Value = 100;
						// ControllaTxRx2 receives the unprefixed frames and adds the password
						// itself. It also rewrites the entries of list in place.
						ControllaTxRx2(list, rxFrames, classdata.path, classdata.tipo, classdata.show, sentCmdCount);
						// The trace is handed to another pool item. This thread does not touch
						// stringBuilder after this point, so the writer has it alone.
						ThreadPool.QueueUserWorkItem(thSaveAllCmd, stringBuilder);
					}
					return;
				}
				return;
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace, "loadFileTh", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				ProjectData.ClearProjectError();
			}
			finally
			{
				Safe.Control.Visible(value: false, classdata.pbarTot);
				Safe.Control.Text("Total " + sentCmdCount + " cmds.", classdata.lblcmdTot);
				Safe.Control.Enabled(value: true, classdata.btn);
			}
		}

		/// <summary>
		/// Writes the full trace to LastCmdFuncList\AllCmds.txt under the application data folder,
		/// replacing the previous run's file. Any failure, including a missing folder root, is
		/// swallowed silently.
		/// </summary>
		private static void thSaveAllCmd(object o)
		{
			try
			{
				StringBuilder stringBuilder = (StringBuilder)o;
				string dir = ClassPATH.CreaDirAppdataRenrorix();
				dir = My.MyProject.Computer.FileSystem.CombinePath(dir, "LastCmdFuncList");
				if (!My.MyProject.Computer.FileSystem.DirectoryExists(dir))
				{
					My.MyProject.Computer.FileSystem.CreateDirectory(dir);
				}
				string filePath = My.MyProject.Computer.FileSystem.CombinePath(dir, "AllCmds.txt");
				My.MyProject.Computer.FileSystem.WriteAllText(filePath, stringBuilder.ToString(), append: false);
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Rewrites listTxCmd in place: each frame gets the password appended by
		/// ClassAcode.AccodaPwdAlways and is then masked. EsitoInvio and the log file therefore see
		/// masked text. It counts commands per frame (largest and total) and writes
		/// &lt;tipo&gt;.txt under LastCmdFuncList. It returns false on every path.
		/// </summary>
		private static bool ControllaTxRx2(List<string> listTxCmd, List<string> listRxCmd, string nomefile, enumType tipo, bool show, int sommaRenrorix)
		{
			try
			{
				int count = listTxCmd.Count;
				int num = count - 1;
				for (int i = 0; i <= num; i++)
				{
					listTxCmd[i] = ClassAcode.AccodaPwdAlways(listTxCmd[i]);
					listTxCmd[i] = ClassAcode.MascheraAcode(listTxCmd[i]);
				}
				int ntxMax = 0;
				List<string> frameCounts = new List<string>();
				int ntxTot = 0;
				int num4 = listTxCmd.Count - 1;
				for (int i = 0; i <= num4; i++)
				{
					List<string> frameCmds = new List<string>();
					frameCmds = ClassSplitRenrorix.SplitCmd(listTxCmd[i]);
					ntxTot += frameCmds.Count;
					frameCounts.Add("nRenrorix" + (i + 1) + ": " + frameCmds.Count);
					if (frameCmds.Count > ntxMax)
					{
						ntxMax = frameCmds.Count;
					}
				}
				string text = ClassPATH.CreaDirAppdataRenrorix();
				text = My.MyProject.Computer.FileSystem.CombinePath(text, "LastCmdFuncList");
				if (!My.MyProject.Computer.FileSystem.DirectoryExists(text))
				{
					My.MyProject.Computer.FileSystem.CreateDirectory(text);
				}
				// EsitoInvio runs before the log file is written and only with show set. Its modal
				// dialogs hold this worker until closed.
				if (show)
				{
					EsitoInvio(listTxCmd, listRxCmd, text, sommaRenrorix);
				}
				// The log file name depends only on the type, so each run of the same type
				// replaces the previous log.
				string text2 = My.MyProject.Computer.FileSystem.CombinePath(text, tipo.ToString() + ".txt");
				StreamWriter streamWriter = new StreamWriter(text2, append: false);
				try
				{
					streamWriter.WriteLine("listTxCmd=" + listTxCmd.Count + ", listRxCmd=" + listRxCmd.Count + ", ntxMax=" + ntxMax + " ntxTot=" + ntxTot);
					// Per-frame detail is written only when every frame got a reply; otherwise the
					// file holds just the header line of counts.
					if (listTxCmd.Count == listRxCmd.Count)
					{
						int num7 = listTxCmd.Count - 1;
						for (int j = 0; j <= num7; j++)
						{
							streamWriter.WriteLine("<<< " + (j + 1) + " >>> tx: " + (listTxCmd[j].Length + 1) + " b -> rx: " + listRxCmd[j].Length + " b. " + frameCounts[j]);
							streamWriter.WriteLine(listTxCmd[j] + "\r\n" + listRxCmd[j]);
							streamWriter.WriteLine();
						}
					}
				}
				finally
				{
					if (streamWriter != null)
					{
						((IDisposable)streamWriter).Dispose();
					}
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace, "ControllaTxRx", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				ProjectData.ClearProjectError();
			}
			return default(bool);
		}

		/// <summary>
		/// Pairs each frame's sent commands with its reply commands by position. The reply expected
		/// for the n-th command of a frame, counting from 1, is "n,0:OK"; for example, the second
		/// command must get "2,0:OK". Anything else is an error. Errors open DialogRenrorixErr with
		/// PassFail false and are listed in LastCmdsErr.txt. With no errors the dialog shows the OK
		/// pairs with PassFail true and LastCmdsErr.txt is emptied. LastCmds.txt always gets the
		/// full trace.
		/// </summary>
		private static void EsitoInvio(List<string> listTxCmd, List<string> listRxCmd, string path, int sommaRenrorix)
		{
			try
			{
				if (listTxCmd.Count == listRxCmd.Count)
				{
					List<string> errTx = new List<string>();
					List<string> errRx = new List<string>();
					List<string> okTx = new List<string>();
					List<string> okRx = new List<string>();
					string Nomefile = My.MyProject.Computer.FileSystem.CombinePath(path, "LastCmds.txt");
					string Nomefile2 = My.MyProject.Computer.FileSystem.CombinePath(path, "LastCmdsErr.txt");
					int cmdNumber = 0;
					StringBuilder stringBuilder = new StringBuilder();
					stringBuilder.Append("[n°tx][n°CMD] N° tx: " + listTxCmd.Count + ", N° rx: " + listTxCmd.Count + "\r\n");
					int num2 = listTxCmd.Count - 1;
					for (int frameIndex = 0; frameIndex <= num2; frameIndex++)
					{
						List<string> txCmds = new List<string>();
						txCmds = ClassSplitRenrorix.SplitCmd(listTxCmd[frameIndex]);
						List<string> rxCmds = new List<string>();
						rxCmds = ClassSplitRenrorix.SplitCmd(listRxCmd[frameIndex]);
						stringBuilder.Append("\r\n{tx" + Strings.Format(frameIndex + 1, "00") + "}[Renrorix] nRenrorixTx=" + txCmds.Count + ", nRenrorixRx=" + rxCmds.Count + "\r\n");
						int num4 = rxCmds.Count - 1;
						// The inner loop runs over the reply commands of the frame, reading the
						// sent command at the same position.
						for (int cmdIndex = 0; cmdIndex <= num4; cmdIndex++)
						{
							cmdNumber++;
							// Each trace line carries the frame number (two digits), the running
							// command number across all frames (three digits) and the position
							// inside the frame. An example is " [01] [005] [002] cmd -> reply".
							stringBuilder.Append(" [" + Strings.Format(frameIndex + 1, "00") + "] [" + Strings.Format(cmdNumber, "000") + "] [" + Strings.Format(cmdIndex + 1, "000") + "] " + txCmds[cmdIndex] + " -> " + rxCmds[cmdIndex] + "\r\n");
							if (Operators.CompareString(rxCmds[cmdIndex], cmdIndex + 1 + ",0:OK", TextCompare: false) != 0)
							{
								// Failed FNESS/QSFNS commands are reported together with the
								// command before them in the same frame. The cmdIndex-1 check keeps
								// the first command of a frame from reaching back to index -1.
								if (cmdIndex - 1 >= 0 && (txCmds[cmdIndex].ToUpper().IndexOf("FNESS") >= 0 || txCmds[cmdIndex].ToUpper().IndexOf("QSFNS") >= 0))
								{
									errTx.Add(txCmds[cmdIndex - 1] + ";" + txCmds[cmdIndex]);
								}
								else
								{
									errTx.Add(txCmds[cmdIndex]);
								}
								errRx.Add(rxCmds[cmdIndex]);
							}
							else
							{
								okTx.Add(txCmds[cmdIndex]);
								okRx.Add(rxCmds[cmdIndex]);
							}
						}
					}
					if (errTx.Count > 0)
					{
						DialogRenrorixErr dialogRenrorixErr = new DialogRenrorixErr();
						dialogRenrorixErr.listTx = errTx;
						dialogRenrorixErr.listRx = errRx;
						dialogRenrorixErr.NumCmdSend = sommaRenrorix;
						dialogRenrorixErr.PassFail = false;
						dialogRenrorixErr.ShowDialog();
						StreamWriter streamWriter = new StreamWriter(Nomefile2);
						try
						{
							int num7 = errTx.Count - 1;
							for (int i = 0; i <= num7; i++)
							{
								streamWriter.WriteLine(errTx[i] + " " + errRx[i]);
							}
						}
						finally
						{
							if (streamWriter != null)
							{
								((IDisposable)streamWriter).Dispose();
							}
						}
					}
					else
					{
						DialogRenrorixErr dialogRenrorixErr2 = new DialogRenrorixErr();
						dialogRenrorixErr2.listTx = okTx;
						dialogRenrorixErr2.listRx = okRx;
						dialogRenrorixErr2.NumCmdSend = sommaRenrorix;
						dialogRenrorixErr2.PassFail = true;
						dialogRenrorixErr2.ShowDialog();
						My.MyProject.Computer.FileSystem.WriteAllText(Nomefile2, "", append: false);
					}
					My.MyProject.Computer.FileSystem.WriteAllText(Nomefile, stringBuilder.ToString(), append: false);
				}
				else
				{
					// When frame and reply counts differ, no pairing is attempted and no files are
					// written; only this box is shown.
					TopMostMessageBox.ShowNoBlock("Num. commands tx: " + listTxCmd.Count + "\r\nNum. commands rx: " + listRxCmd.Count + "\r\n", "Error!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				MessageBox.Show(ex.Message, "ClassConfigFiles.EsitoInvio", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Appends the file's non-blank lines to lines, creating the list if null; existing items
		/// are kept. Each byte becomes one char through Strings.Chr, so no UTF-8 decoding takes
		/// place. StringReader splits on CR, LF or CRLF. Kept lines are not trimmed. Any error is
		/// shown and yields false.
		/// </summary>
		private static bool Load(string path, ref List<string> lines)
		{
			bool result = false;
			try
			{
				if (lines == null)
				{
					lines = new List<string>();
				}
				byte[] bytes = My.MyProject.Computer.FileSystem.ReadAllBytes(path);
				string content = "";
				checked
				{
					int lastIndex = bytes.Length - 1;
					for (int i = 0; i <= lastIndex; i++)
					{
						content += Conversions.ToString(Strings.Chr(bytes[i]));
					}
					StringReader stringReader = new StringReader(content);
					try
					{
						string line = "";
						while (true)
						{
							line = stringReader.ReadLine();
							if (line == null)
							{
								break;
							}
							// Lines of only whitespace are skipped, so blank separators in the
							// file never become empty commands.
							if (Operators.CompareString(line.Trim(), "", TextCompare: false) != 0)
							{
								lines.Add(line);
							}
						}
					}
					finally
					{
						if (stringReader != null)
						{
							((IDisposable)stringReader).Dispose();
						}
					}
					result = true;
				}
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				MessageBox.Show(ex.Message, "Load file", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				ProjectData.ClearProjectError();
			}
			return result;
		}
	}
}
