/*
 * Decides which update files to take from a downloaded set and copies them into place. Two text
 * manifests, located through ClassManifest, are parsed into lists of classDataFileManifest kept in
 * the class's two list fields. The filtering methods then replace each list with only the entries
 * whose destination file is missing or out of date, and CopyFilesFromListManifest copies the
 * remaining Renrorix entries from the download folder to the installation folder. The calls must
 * run in that order on one instance, because each step reads the field the previous step rewrote.
 * Every method catches its errors and reports them through the log box, a message box or its
 * return value.
 */
namespace LibDownloadRenrorix
{
	using LibPaths;
	using Safe;
	using SPB;
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.Windows.Forms;
	using Microsoft.VisualBasic;
	using Microsoft.VisualBasic.CompilerServices;
	using FileSystem = Microsoft.VisualBasic.FileIO.FileSystem;

	public class ClassAggiornAsoft
	{
		/// <summary>
		/// One manifest row. Each field keeps the raw text from the file, and the constructor sets
		/// each one to "" so a row without a date/time part still has non-null fields.
		/// </summary>
		public class classDataFileManifest
		{
			public string nomefile;

			public string data;

			public string ora;

			/// <summary>
			/// Byte length copied from the third column as text; nothing here parses or checks it.
			/// </summary>
			public string lenghtBytes;

			public string fileProductVersion;

			/// <summary>
			/// Version taken from the file name after "_v" by NomeFileToVer; only the FTDI parser
			/// fills it.
			/// </summary>
			public string fileNameVersion;

			public classDataFileManifest()
			{
				nomefile = "";
				data = "";
				ora = "";
				lenghtBytes = "";
				fileProductVersion = "";
				fileNameVersion = "";
			}
		}

		/// <summary>
		/// Holds the parsed Renrorix manifest, and after CreaListaFileDaAggiornareRenrorix only the
		/// entries to update; CopyFilesFromListManifest reads it in that later state.
		/// </summary>
		public List<classDataFileManifest> ListaFileSourceManifestRenrorix;

		/// <summary>
		/// Same role for the FTDI manifest, narrowed by CreaListaFileDaAggiornareFtdi.
		/// </summary>
		public List<classDataFileManifest> ListaFileSourceManifestFtdi;

		/// <summary>
		/// Reads manifest rows of the form name;date_time;length;version and keeps those that
		/// EscludeFileSpeciali lets through. It reports the main executable's version through
		/// ServerSoftwareVersion. Returns the list, or null on any error.
		/// </summary>
		public List<classDataFileManifest> GetFileListSourceFromManifestRenrorix(ref string ServerSoftwareVersion, TextBox log)
		{
			string text = "";
			string text2;
			int num;
			StreamReader streamReader;
			string[] array;
			classDataFileManifest item;
			List<classDataFileManifest> result;
			try
			{
				text2 = "";
				num = 0;
				text = ClassManifest.GetPathManifest(ClassManifest.enumTipo.Renrorix);
				Textbox.AppendText("Load file: " + text + "\r\n", log);
				// The field is replaced before the file is opened, so if opening or reading fails
				// it stays empty or partly filled while the method returns null.
				ListaFileSourceManifestRenrorix = new List<classDataFileManifest>();
				streamReader = new StreamReader(text);
				try
				{
					while (!streamReader.EndOfStream)
					{
						text2 = streamReader.ReadLine();
						// Blank lines and lines without a semicolon are skipped silently; so are
						// lines with fewer than four fields below.
						if ((text2 != null) && (Operators.CompareString(text2, "", false) != 0) && (text2.IndexOf(Conversions.ToChar(";")) >= 0))
						{
							array = text2.Split(new char[] { ';' });
							if ((array != null) && (array.Length >= 4))
							{
								item = new classDataFileManifest();
								item.nomefile = array[0];
								// With "D_T" in the second column, data gets "D" and ora gets "T";
								// with no underscore both stay "". Parts after a second underscore
								// are dropped.
								if (array[1].IndexOf(Conversions.ToChar("_")) >= 0)
								{
									item.data = array[1].Split(new char[] { '_' })[0];
									item.ora = array[1].Split(new char[] { '_' })[1];
								}
								item.lenghtBytes = array[2];
								item.fileProductVersion = array[3].Trim();
								// A true result means include; the updater and its own libraries
								// are left out here.
								if (EscludeFileSpeciali(item.nomefile, log))
								{
									num = checked(num + 1);
									Textbox.AppendText("GetFileListSourceFromManifestRenrorix: " + Conversions.ToString(num) + ") : " + item.nomefile + " " + item.fileProductVersion + "\r\n", log);
									ListaFileSourceManifestRenrorix.Add(item);
									// Matched case-insensitively on the end of the name.
									// "UpdateRenrorix.exe" also ends this way but was already
									// excluded above. If several rows match, the last one sets the
									// version.
									if (item.nomefile.ToLower().EndsWith("Renrorix".ToLower() + ".exe"))
									{
										ServerSoftwareVersion = item.fileProductVersion;
									}
								}
							}
						}
					}
				}
				finally
				{
					if (streamReader != null)
					{
						((IDisposable)streamReader).Dispose();
					}
				}
				Textbox.AppendText("n° files in manifest: " + FileSystem.GetName(text) + " " + Conversions.ToString(ListaFileSourceManifestRenrorix.Count) + "\r\n", log);
				result = ListaFileSourceManifestRenrorix;
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				Textbox.AppendText("GetFileListSource: " + FileSystem.GetName(text) + " " + ex.Message + "\r\n", log);
				result = null;
				ProjectData.ClearProjectError();
			}
			return result;
		}

		/// <summary>
		/// Returns the text after the first "_v" in the name without its last extension, e.g.
		/// "drv_v2.12.28.zip" gives "2.12.28". A name with no "_v", or any exception, gives "".
		/// </summary>
		private string NomeFileToVer(string nomefile)
		{
			int indexVer;
			string nomeSenzaExt;
			string result;
			try
			{
				indexVer = -1;
				nomeSenzaExt = Path.GetFileNameWithoutExtension(nomefile);
				indexVer = nomeSenzaExt.IndexOf("_v");
				if (indexVer >= 0)
				{
					result = nomeSenzaExt.Substring(checked(indexVer + 2));
					return result;
				}
				result = "";
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				result = "";
				ProjectData.ClearProjectError();
			}
			return result;
		}

		/// <summary>
		/// Uses the same row format as the Renrorix parser, but every well-formed row is kept with
		/// no exclusion, and fileNameVersion is filled from the name. No server version is
		/// reported.
		/// </summary>
		public List<classDataFileManifest> GetFileListSourceFromManifestFtdi(TextBox log)
		{
			string text = "";
			string text2;
			int num;
			StreamReader streamReader;
			string[] array;
			classDataFileManifest item;
			List<classDataFileManifest> result;
			try
			{
				text2 = "";
				num = 0;
				text = ClassManifest.GetPathManifest(ClassManifest.enumTipo.Ftdi);
				Textbox.AppendText("Load file: " + text + "\r\n", log);
				ListaFileSourceManifestFtdi = new List<classDataFileManifest>();
				streamReader = new StreamReader(text);
				try
				{
					while (!streamReader.EndOfStream)
					{
						text2 = streamReader.ReadLine();
						if ((text2 != null) && (Operators.CompareString(text2, "", false) != 0) && (text2.IndexOf(Conversions.ToChar(";")) >= 0))
						{
							array = text2.Split(new char[] { ';' });
							if ((array != null) && (array.Length >= 4))
							{
								item = new classDataFileManifest();
								item.nomefile = array[0];
								if (array[1].IndexOf(Conversions.ToChar("_")) >= 0)
								{
									item.data = array[1].Split(new char[] { '_' })[0];
									item.ora = array[1].Split(new char[] { '_' })[1];
								}
								item.lenghtBytes = array[2];
								item.fileProductVersion = array[3].Trim();
								item.fileNameVersion = NomeFileToVer(array[0]);
								num = checked(num + 1);
								Textbox.AppendText(Conversions.ToString(num) + ") : " + item.nomefile + " " + item.fileProductVersion + "\r\n", log);
								ListaFileSourceManifestFtdi.Add(item);
							}
						}
					}
				}
				finally
				{
					if (streamReader != null)
					{
						((IDisposable)streamReader).Dispose();
					}
				}
				Textbox.AppendText("n° files in manifest: " + FileSystem.GetName(text) + " " + Conversions.ToString(ListaFileSourceManifestFtdi.Count) + "\r\n", log);
				result = ListaFileSourceManifestFtdi;
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				Textbox.AppendText("GetFileListSource: " + FileSystem.GetName(text) + " " + ex.Message + "\r\n", log);
				result = null;
				ProjectData.ClearProjectError();
			}
			return result;
		}

		/// <summary>
		/// Copies each remaining Renrorix entry, by file name only, from the download folder to the
		/// last Renrorix installation path, overwriting existing files and updating the progress
		/// bar and status control. The first failing file stops the loop and returns false; files
		/// already copied stay in place.
		/// </summary>
		public bool CopyFilesFromListManifest(TextBox log, SmoothProgressBar progbar, System.Windows.Forms.Control stato)
		{
			string sourceFile = "";
			string destFile = "";
			int fileNumber;
			double percent;
			int loopTo;
			int i;
			bool result;
			try
			{
				fileNumber = 0;
				percent = 0.0;
				Safe.Control.Text("Copying..\r\n", stato);
				progbar.Value = 0;
				progbar.Maximum = ListaFileSourceManifestRenrorix.Count;
				progbar.Step = 1;
				Safe.Control.Visible(true, progbar);
				Textbox.AppendText("Date: " + DateAndTime.Now.ToString() + "\r\n", log);
				if (ListaFileSourceManifestRenrorix != null)
				{
					if (ListaFileSourceManifestRenrorix.Count > 0)
					{
						Textbox.AppendText("Destination path: " + ClassPATH.GetLastPathRenrorix() + "\r\n", log);
					}
					loopTo = checked(ListaFileSourceManifestRenrorix.Count - 1);
					i = 0;
					while (i <= loopTo)
					{
						fileNumber = checked(fileNumber + 1);
						if (ListaFileSourceManifestRenrorix.Count != 0)
						{
							// Percent done after this file, e.g. the 2nd of 3 files gives 200/3 =
							// 66.7.
							percent = (double)checked(100 * fileNumber) / (double)ListaFileSourceManifestRenrorix.Count;
						}
						// Only the name part of the manifest path is used, so the manifest's
						// folder has no effect on where the file is read or written.
						sourceFile = FileSystem.GetName(ListaFileSourceManifestRenrorix[i].nomefile);
						destFile = FileSystem.CombinePath(ClassPATH.GetLastPathRenrorix(), sourceFile);
						sourceFile = FileSystem.CombinePath(ClassPATH.GetPathDownload(), sourceFile);
						Safe.Control.Text(Strings.Format(percent, "0.0") + "% (" + Conversions.ToString(fileNumber) + "/" + Conversions.ToString(ListaFileSourceManifestRenrorix.Count) + ")  coping ... " + sourceFile, stato);
						// GetFileInfo on the source runs before the copy, so a failure here is
						// reported by the catch with both paths.
						Textbox.AppendText("Copy : (" + Strings.Format(percent, "0.0") + "% : " + Conversions.ToString(fileNumber) + "/" + Conversions.ToString(ListaFileSourceManifestRenrorix.Count) + ") " + sourceFile + " \"" + FileSystem.GetFileInfo(sourceFile).LastWriteTime.ToString() + "\" ... ", log);
						FileSystem.CopyFile(sourceFile, destFile, true);
						Textbox.AppendText("ok \r\n", log);
						progbar.PerformStep();
						checked
						{
							i++;
						}
					}
					Safe.Control.Text("Copied " + Conversions.ToString(ListaFileSourceManifestRenrorix.Count) + " files.", stato);
				}
				result = true;
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				string str = "Source: " + sourceFile + "\r\nDest. : " + destFile + "\r\n" + ex.Message;
				Textbox.AppendText(str + "\r\n", log);
				MessageBox.Show(str, "CopyFilesFromListManifest", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				result = false;
				ProjectData.ClearProjectError();
			}
			return result;
		}

		/// <summary>
		/// Narrows the FTDI list to entries whose file under the download folder's FTDI subfolder
		/// is missing or whose name-based version differs, compared case-insensitively. Returns
		/// true if any entries remain, false if none remain or on error, and true when the list was
		/// never loaded.
		/// </summary>
		public bool CreaListaFileDaAggiornareFtdi(TextBox log)
		{
			string text;
			string text2;
			bool result;
			string text3;
			string text4;
			List<classDataFileManifest> list;
			int num;
			int num2;
			int num3;
			bool result2;
			try
			{
				text = "";
				text2 = "";
				result = false;
				text3 = "";
				text4 = "";
				list = new List<classDataFileManifest>();
				num = 0;
				if (ListaFileSourceManifestFtdi != null)
				{
					num2 = checked(ListaFileSourceManifestFtdi.Count - 1);
					// The whole source list is walked before the field is replaced, so the loop
					// reads the original entries.
					for (num3 = 0; num3 <= num2; num3 = checked(num3 + 1))
					{
						Textbox.AppendText("Create file list to upload ...\r\n", log);
						text = FileSystem.GetName(ListaFileSourceManifestFtdi[num3].nomefile);
						text2 = FileSystem.CombinePath(ClassPATH.GetPathDownload(), "FTDI");
						text2 = FileSystem.CombinePath(text2, text);
						text3 = NomeFileToVer(text);
						text4 = NomeFileToVer(text2);
						// A missing file always counts as needing an update, with no version
						// check.
						if (FileSystem.FileExists(text2))
						{
							if (Operators.CompareString(text3.ToUpper(), text4.ToUpper(), false) != 0)
							{
								num = checked(num + 1);
								list.Add(ListaFileSourceManifestFtdi[num3]);
								Textbox.AppendText("(" + Conversions.ToString(num) + ")" + ListaFileSourceManifestFtdi[num3].nomefile + " " + ListaFileSourceManifestFtdi[num3].fileNameVersion + ". ver. file manifest=" + text3 + " <> ver. file dest. =" + text4 + "\r\n", log);
							}
							else
							{
								Textbox.AppendText("  FTDi file with version =, then esclude " + ListaFileSourceManifestFtdi[num3].nomefile + " " + ListaFileSourceManifestFtdi[num3].fileProductVersion + ". ver. file manifest=" + text3 + " = ver. file dest. =" + text4 + "\r\n", log);
							}
						}
						else
						{
							num = checked(num + 1);
							list.Add(ListaFileSourceManifestFtdi[num3]);
							Textbox.AppendText("(" + Conversions.ToString(num) + ")" + ListaFileSourceManifestFtdi[num3].nomefile + " " + ListaFileSourceManifestFtdi[num3].fileProductVersion + ". File not exist.\r\n", log);
						}
					}
					// The field now holds only the selected entries; a second call filters this
					// shorter list again.
					ListaFileSourceManifestFtdi = list;
					if (list.Count > 0)
					{
						result = true;
						Textbox.AppendText("n° files to upload=" + Conversions.ToString(list.Count) + "\r\n", log);
					}
					else
					{
						result = false;
						Textbox.AppendText("No files to upldoad!\r\n", log);
					}
					result2 = result;
					return result2;
				}
				// Reached only when no manifest list was loaded, which reports true rather than
				// false.
				result2 = true;
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				MessageBox.Show(ex.Message, "CreaListaFileDaAggiornareFtdi", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				result2 = false;
				ProjectData.ClearProjectError();
			}
			return result2;
		}

		/// <summary>
		/// Narrows the Renrorix list to files that are missing from the installation folder or
		/// whose ProductVersion there is lower than the manifest's, as decided by
		/// ConfrontaProductVersion. Return values follow the same pattern as the FTDI method.
		/// </summary>
		public bool CreaListaFileDaAggiornareRenrorix(TextBox log)
		{
			string text;
			string text2;
			bool result;
			string text3;
			string text4;
			List<classDataFileManifest> list;
			int num;
			int num2;
			int num3;
			bool result2;
			try
			{
				text = "";
				text2 = "";
				result = false;
				text3 = "";
				text4 = "";
				list = new List<classDataFileManifest>();
				num = 0;
				if (ListaFileSourceManifestRenrorix != null)
				{
					num2 = checked(ListaFileSourceManifestRenrorix.Count - 1);
					for (num3 = 0; num3 <= num2; num3 = checked(num3 + 1))
					{
						Textbox.AppendText("Create file list to upload ...\r\n", log);
						text = FileSystem.GetName(ListaFileSourceManifestRenrorix[num3].nomefile);
						// The log prefix does not change the result, because EscludeFileSpeciali
						// matches by substring.
						if (EscludeFileSpeciali("CreaListaFileDaAggiornareRenrorix: " + text, log))
						{
							text2 = FileSystem.CombinePath(ClassPATH.GetLastPathRenrorix(), text);
							FileSystem.GetFileInfo(ListaFileSourceManifestRenrorix[num3].nomefile).LastWriteTimeUtc.ToString();
							FileSystem.GetFileInfo(text2).LastWriteTimeUtc.ToString();
							text3 = ListaFileSourceManifestRenrorix[num3].fileProductVersion;
							text4 = "";
							if (FileSystem.FileExists(text2))
							{
								// The installed file's version comes from its embedded version
								// resource. If it is missing or does not have four numeric parts,
								// the comparison returns false and the file is not updated.
								text4 = FileVersionInfo.GetVersionInfo(text2).ProductVersion;
								if (ConfrontaProductVersion(text3, text4))
								{
									num = checked(num + 1);
									list.Add(ListaFileSourceManifestRenrorix[num3]);
									Textbox.AppendText("(" + Conversions.ToString(num) + ")" + ListaFileSourceManifestRenrorix[num3].nomefile + " " + ListaFileSourceManifestRenrorix[num3].fileProductVersion + ". ver. file manifest=" + text3 + " > ver. file dest. =" + text4 + "\r\n", log);
								}
								else
								{
									Textbox.AppendText(" don't up. file: " + ListaFileSourceManifestRenrorix[num3].nomefile + " " + ListaFileSourceManifestRenrorix[num3].fileProductVersion + ". ver. file manifest=" + text3 + " <= ver. file dest. =" + text4 + "\r\n", log);
								}
							}
							else
							{
								num = checked(num + 1);
								list.Add(ListaFileSourceManifestRenrorix[num3]);
								Textbox.AppendText("(" + Conversions.ToString(num) + ")" + ListaFileSourceManifestRenrorix[num3].nomefile + " " + ListaFileSourceManifestRenrorix[num3].fileProductVersion + ". File not exist.\r\n", log);
							}
						}
					}
					ListaFileSourceManifestRenrorix = list;
					if (list.Count > 0)
					{
						result = true;
						Textbox.AppendText("n° files to upload=" + Conversions.ToString(list.Count) + "\r\n", log);
					}
					else
					{
						result = false;
						Textbox.AppendText("No files to upldoad!\r\n", log);
					}
					result2 = result;
					return result2;
				}
				result2 = true;
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace, "CreaListaFileDaAggiornareRenrorix", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				result2 = false;
				ProjectData.ClearProjectError();
			}
			return result2;
		}

		public static bool ConfrontaProductVersion(string ProductVersionManifestFile, string ProductVersionDestFile)
		{
			bool result = default(bool);
			try
			{
				List<int> arrayVersionManifest = GetArrayVersion(ProductVersionManifestFile.Trim());
				List<int> arrayVersionDest = GetArrayVersion(ProductVersionDestFile.Trim());

				// If either version lacks exactly four numeric parts, as "1.2.3" does, the result
				// is false, so such files are never replaced on version grounds.
				if ((arrayVersionManifest.Count == 4) && (arrayVersionDest.Count == 4))
				{
					if (arrayVersionManifest[0] != arrayVersionDest[0])
					{
						result = arrayVersionManifest[0] > arrayVersionDest[0];
					}
					else if (arrayVersionManifest[1] != arrayVersionDest[1])
					{
						result = arrayVersionManifest[1] > arrayVersionDest[1];
					}
					else if (arrayVersionManifest[2] != arrayVersionDest[2])
					{
						result = arrayVersionManifest[2] > arrayVersionDest[2];
					}
					else
					{
						result = arrayVersionManifest[3] > arrayVersionDest[3];
					}
				}
				else
				{
					result = false;
				}
			}
			catch (Exception ex)
			{
				// A null input, or a non-numeric part that makes GetArrayVersion return null, ends
				// here with the result still false.
				ProjectData.SetProjectError(ex);
				ProjectData.ClearProjectError();
			}
			return result;
		}

		/// <summary>
		/// Splits a dotted version into four integers. Returns an empty list when there is no dot
		/// or the part count is not four, and null when a part cannot be converted, since result is
		/// assigned only after the loop.
		/// </summary>
		public static List<int> GetArrayVersion(string ver)
		{
			int partValue;
			List<int> list;
			string[] parts;
			int loopTo;
			int i;
			List<int> result = default(List<int>);
			try
			{
				partValue = 0;
				list = new List<int>();
				if ((ver != null) && (ver.IndexOf(Conversions.ToChar(".")) >= 0))
				{
					parts = ver.Split(new char[] { '.' });
					if ((parts != null) && (parts.Length == 4))
					{
						loopTo = checked(parts.Length - 1);
						i = 0;
						while (i <= loopTo)
						{
							partValue = Conversions.ToInteger(parts[i]);
							list.Add(partValue);
							checked
							{
								i++;
							}
						}
					}
				}
				result = list;
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				ProjectData.ClearProjectError();
			}
			return result;
		}

		/// <summary>
		/// Loads both manifests and filters both lists. The non-short-circuit | makes the FTDI
		/// filter run even when the Renrorix one already returned true. Any failure leaves the
		/// result false.
		/// </summary>
		public bool IsAlmenoUnFileDaAggiornare(TextBox txtLog, ref string ServerSoftwareVersion)
		{
			bool result = default(bool);
			try
			{
				GetFileListSourceFromManifestRenrorix(ref ServerSoftwareVersion, txtLog);
				GetFileListSourceFromManifestFtdi(txtLog);
				result = CreaListaFileDaAggiornareRenrorix(txtLog) | CreaListaFileDaAggiornareFtdi(txtLog);
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				ProjectData.ClearProjectError();
			}
			return result;
		}

		/// <summary>
		/// Returns false for names that contain any of five fixed file names, ignoring case and
		/// matching anywhere in the string, and true for everything else. A null argument throws,
		/// and the catch returns false.
		/// </summary>
		private bool EscludeFileSpeciali(string origine, TextBox log)
		{
			bool result;
			try
			{
				if (origine.ToUpper().IndexOf("UpdateRenrorix.exe".ToUpper()) >= 0)
				{
					Textbox.AppendText("   Esclude file: " + "UpdateRenrorix.exe".ToUpper() + "\r\n", log);
					result = false;
					return result;
				}
				if (origine.ToUpper().IndexOf("LibDownloadRenrorix.dll".ToUpper()) >= 0)
				{
					Textbox.AppendText("   Esclude file: " + "LibDownloadRenrorix.dll".ToUpper() + "\r\n", log);
					result = false;
					return result;
				}
				if (origine.ToUpper().IndexOf("LibPaths.dll".ToUpper()) >= 0)
				{
					Textbox.AppendText("   Esclude file: " + "LibPaths.dll".ToUpper() + "\r\n", log);
					result = false;
					return result;
				}
				if (origine.ToUpper().IndexOf("SPB.dll".ToUpper()) >= 0)
				{
					Textbox.AppendText("   Esclude file: " + "SPB.dll".ToUpper() + "\r\n", log);
					result = false;
					return result;
				}
				if (origine.ToUpper().IndexOf("InfoRenrorix.txt".ToUpper()) >= 0)
				{
					Textbox.AppendText("   Esclude file: " + "InfoRenrorix.txt".ToUpper() + "\r\n", log);
					result = false;
					return result;
				}
				Textbox.AppendText("   Include file: " + origine.ToUpper() + "\r\n", log);
				result = true;
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				result = false;
				ProjectData.ClearProjectError();
			}
			return result;
		}
	}
}
