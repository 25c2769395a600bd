/*
 * Builds and reads plain-text manifests of downloadable files. Each line has the form
 * name;dd/MM/yyyy_HH:mm:ss;n bytes; version. CreaManifestRenrorixFtdi scans a source folder and
 * rewrites the Renrorix or Ftdi manifest in that folder. GetPathManifest gives the location of the
 * local manifest inside the download folder. LoadManifestRenrorix and LoadManifestFtdi parse a
 * manifest into classDataManifest entries and stamp each entry with its server path and local
 * destination; the Ftdi loader also takes a version from the file name and can drop files already
 * present locally. GetTimeStr and StringToDate convert between a file's UTC write time and the
 * manifest's time text.
 */
using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;

namespace LibDownloadRenrorix
{

	//
	// Class per la gestione del manifest
	//
	public class ClassManifest
	{

		//
		// Costruttore (presente solo x avere documentazione funz.)
		//
		public ClassManifest()
		{
		}


		//
		// Tipologia di aggiornamento
		//
		public enum enumTipo
		{
			/// <summary>
			/// Selects which manifest file name and which server path the methods below use.
			/// </summary>
			Renrorix,
			Ftdi
		}


		//
		// Ritorna path del file manifest
		//
		public static string GetPathManifest(ClassManifest.enumTipo tipo)
		{
			try {
				switch (tipo) {
					case enumTipo.Renrorix:
						// Both kinds live in the folder returned by
						// LibPaths.ClassPATH.GetPathDownload and differ only in file name.
						return My.MyProject.Computer.FileSystem.CombinePath(LibPaths.ClassPATH.GetPathDownload(), "ManifestRenrorix.ini");
					case enumTipo.Ftdi:
						return My.MyProject.Computer.FileSystem.CombinePath(LibPaths.ClassPATH.GetPathDownload(), "ManifestFtdi.ini");
				}
			} catch (Exception ex) {
			}
			// Reached for an enum value with no case, or after an exception while building the
			// path.
			return null;
		}


		//
		// Crea Manifest esempio: xxx.pdf;13/02/2017_10:25:05;350172 bytes; 1.0.0.0
		// nel file manifest (scrive tutto da capo rimpiazzando il vecchio manifest)
		//
		// return: true=OK; false=NO
		//
		public static bool CreaManifestRenrorixFtdi(string PathSourceServer, ClassManifest.enumTipo tipo, ListBox lstBox)
		{
			// Any exception, such as an unreadable folder or a failed write, is shown in a message
			// box and becomes false.
			try {
				//
				// Crea la lista dei file
				//
				var files = new List<string>();
				// The list box is optional; when given, it is cleared and then gets one readable
				// line per file.
				if (lstBox != null) {
					lstBox.Items.Clear();
				}
				foreach (string data in My.MyProject.Computer.FileSystem.GetFiles(PathSourceServer)) {
					// Keeps the manifest files out of the listing. This is a substring match, so
					// any name containing one is skipped too.
					if (data.IndexOf("ManifestRenrorix.ini") < 0 && data.IndexOf("ManifestFtdi.ini") < 0) {
						files.Add(data);
					}
				}
				
				//
				// Aggiungo alla lista
				//
				if (files.Count == 0) {
					// With no files, nothing is written, so an existing manifest is left as it was
					// and false is returned.
					if (lstBox != null) {
						lstBox.Items.Add("no files!");
					}
					return false;
				}
				
				string data_ora = "";
				string sData = "";
				string size = "";
				
				for (int i = 0; i <= files.Count - 1; i++) {
					data_ora = GetTimeStr(files[i]);
					//
					string ProductVersion = FileVersionInfo.GetVersionInfo(files[i]).ProductVersion;
					// Files without version resources report a null ProductVersion. Using an empty
					// string instead keeps the fourth field, so the loaders, which require four
					// fields, still accept the line.
					if (ProductVersion == null) {
						ProductVersion = "";
					}
	
					// The size text is the byte count followed by " bytes", e.g. "350172 bytes".
					// The loaders turn it back into 350172 by taking the part before the first
					// space.
					size = Strings.Format(My.MyProject.Computer.FileSystem.GetFileInfo(files[i]).Length, "0") + " bytes";
					if (lstBox != null) {
						lstBox.Items.Add(My.MyProject.Computer.FileSystem.GetName(files[i]) + " " + data_ora + " [" + size + "] " + ProductVersion);
					}
					// Fields are joined with ';', and the version field starts with a space that
					// the loaders remove by trimming every field.
					sData = sData + My.MyProject.Computer.FileSystem.GetName(files[i]) + ";" + data_ora + ";" + size + "; " + ProductVersion + "\r\n";
				}
				
				//
				// Scrive il file manifest
				//
				string nomeFileManifest = My.MyProject.Computer.FileSystem.CombinePath(PathSourceServer, "ManifestRenrorix.ini");
				// Any other enum value keeps the Renrorix name set above. The manifest is written
				// into the scanned folder itself, not the download folder.
				switch (tipo) {
					case enumTipo.Renrorix:
						nomeFileManifest = My.MyProject.Computer.FileSystem.CombinePath(PathSourceServer, "ManifestRenrorix.ini");
						break;
					case enumTipo.Ftdi:
						nomeFileManifest = My.MyProject.Computer.FileSystem.CombinePath(PathSourceServer, "ManifestFtdi.ini");
						break;
				}
				
				// Passing false for append replaces the whole file on every call.
				My.MyProject.Computer.FileSystem.WriteAllText(nomeFileManifest, sData, false);
				return true;
				
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, "CreaManifest", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			return false;
		}
		
		
		//
		// Ritorna data ora di un file
		//
		public static string GetTimeStr(string nomeFile)
		{
			// Uses the last write time in UTC, not local time.
			try {
				System.DateTime data_ora = new FileInfo(nomeFile).LastWriteTimeUtc;
				// Each part is padded to at least two digits and the year keeps all its digits,
				// which gives dd/MM/yyyy_HH:mm:ss, the form StringToDate parses back. On error the
				// method returns null.
				return Strings.Format(data_ora.Day, "00") + "/" + Strings.Format(data_ora.Month, "00") + "/" + Strings.Format(data_ora.Year, "00") + "_" + Strings.Format(data_ora.Hour, "00") + ":" + Strings.Format(data_ora.Minute, "00") + ":" + Strings.Format(data_ora.Second, "00");
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, "GetTimeStr", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			return null;
		}


		//
		// RENRORIX
		// Load manifest caricando in una lista di stringhe nomi+data_ora dei files da scaricare
		//
		// return true=ok; false=no
		//
		public static bool LoadManifestRenrorix(string pathdest, string nomeFileManifest, ref List<classDataManifest> List)
		{
			// A null list is created here; otherwise entries are appended to the caller's list, so
			// repeated calls accumulate. The ref parameter hands a newly created list back to the
			// caller.
			try {
				
				string data = "";
				if (List == null) {
					List = new List<classDataManifest>();
				}
				
				// FileShare.ReadWrite allows reading while another handle has the file open for
				// writing. Disposing the StreamReader also closes this stream.
				var fs = new FileStream(nomeFileManifest, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				using (StreamReader sr = new StreamReader(fs)) {
					while (!sr.EndOfStream) {
						data = sr.ReadLine();
						if (data != null) {
							data = data.Trim();
							if (data != "" && data.IndexOf(";") >= 0) {
								var ss = data.Split(';');
								// Only lines with at least four ';'-separated fields are used, so
								// the Length checks below always pass; any fields after the fourth
								// are ignored.
								if (ss != null && ss.Length > 3) {
									classDataManifest data_manifest = new classDataManifest();
									if (ss.Length > 0) {
										data_manifest.nomefileSource = ss[0].Trim();
									}
									if (ss.Length > 1) {
										data_manifest.data_ora = ss[1].Trim();
									}
									if (ss.Length > 2) {
										data_manifest.size = ss[2].Trim();
										// A size whose first word is not a number throws. That
										// ends the whole load with false, and entries added so far
										// stay in the list.
										data_manifest.sizeByte = Conversions.ToInteger(data_manifest.size.Split(' ')[0]);
									}
									if (ss.Length > 3) {
										data_manifest.productVersion = ss[3].Trim();
									}
									data_manifest.pathSource = ClassHTTP.ConnParams.FtpPath_Renrorix;
									data_manifest.pathDest = pathdest;
									// Skips names that are empty, "." or "..", or that contain
									// characters invalid in file names such as path separators, so
									// every kept entry is a plain name joined to pathDest.
									if (!IsNomeFileSemplice(data_manifest.nomefileSource)) {
										continue;
									}
									List.Add(data_manifest);
								}
							}
						}
					}
				}
				// Also true when no line qualified, in which case nothing was added.
				return true;
				
			} catch (Exception ex) {
				ClassLog.Addtext("LoadManifest: \"" + ex.Message + "\"\r\n");
				MessageBox.Show(ex.Message, "LoadManifest", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			return false;
		}
		
		
		//
		// FTDI
		// Load manifest caricando in una lista di stringhe nomi+data_ora dei files da scaricare
		//
		// return true=ok; false=no
		//
		public static bool LoadManifestFtdi(string pathdest, string nomeFileManifest, bool ControllaIfExitLocal, ref List<classDataManifest> List)
		{
			try {
				
				string manifestData;
				if (List == null) {
					List = new List<classDataManifest>();
				}
				
				// Same parsing rules as LoadManifestRenrorix, plus version extraction from the
				// name and an optional local-existence filter.
				var fs = new FileStream(nomeFileManifest, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				using (StreamReader sr = new StreamReader(fs)) {
					while (!sr.EndOfStream) {
						manifestData = sr.ReadLine();
						if (manifestData != null) {
							manifestData = manifestData.Trim();
							if (manifestData != "" && manifestData.IndexOf(";") >= 0) {
								var ss = manifestData.Split(';');
								if (ss != null && ss.Length > 3) {
									classDataManifest data_manifest = new classDataManifest();
									if (ss.Length > 0) {
										data_manifest.nomefileSource = ss[0].Trim();
										//
										// Versione da nome 
										//
										if (ss[0].IndexOf("_v") >= 0) {
											string s_vers = Path.GetFileNameWithoutExtension(ss[0]);
											int indexVer = -1;
											indexVer = s_vers.IndexOf("_v");
											if (indexVer >= 0) {
												string vers = s_vers.Substring(indexVer + 2);
												data_manifest.sourceNomeFileVers = vers;
											}
										}
									}
									if (ss.Length > 1) {
										data_manifest.data_ora = ss[1].Trim();
									}
									if (ss.Length > 2) {
										data_manifest.size = ss[2].Trim();
										data_manifest.sizeByte = Conversions.ToInteger(data_manifest.size.Split(' ')[0]);
									}
									if (ss.Length > 3) {
										data_manifest.productVersion = ss[3].Trim();
									}
									data_manifest.pathSource = ClassHTTP.ConnParams.FtpPath_FTDI;
									data_manifest.pathDest = pathdest;
									if (!IsNomeFileSemplice(data_manifest.nomefileSource)) {
										continue;
									}
									// With the check on, the list gets only entries whose file is
									// not yet present under pathDest.
									if (ControllaIfExitLocal) {
										//
										// Controlla se esiste in locale
										//
										string nomeFile = My.MyProject.Computer.FileSystem.CombinePath(data_manifest.pathDest, data_manifest.nomefileSource);
										if (!My.MyProject.Computer.FileSystem.FileExists(nomeFile)) {
											// not exist
											List.Add(data_manifest);
										}
									} else {
										List.Add(data_manifest);
									}
								}
							}
						}
					}
				}
				return true;
				
			} catch (Exception ex) {
				ClassLog.Addtext("LoadManifestFtdi: \"" + ex.Message + "\"\r\n");
				MessageBox.Show(ex.Message, "LoadManifestFtdi", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			return false;
		}



		//
		// Verifica che il nome sia un semplice nome di file (senza cartelle)
		//
		private static bool IsNomeFileSemplice(string nome)
		{
			// Helper for both loaders; true only for a non-empty single file name.
			if (string.IsNullOrEmpty(nome)) {
				return false;
			}
			if (nome.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) {
				return false;
			}
			return nome != "." && nome != "..";
		}



		// Convert da
		// dd/mm/yyyy_hh:mm:ss
		// to time
		//
		public static System.DateTime StringToDate(string str)
		{
			try {
				// Splits at '_' into date and time, then at '/' and ':'. The date parts go to the
				// constructor in reverse order, so the third '/' part is the year and the first is
				// the day.
				string[] ss = str.Split('_');
				// Text without '_' returns the current local time instead of an error.
				if (ss != null && ss.Length >= 2) {
					string[] ww = ss[0].Split('/');
					string[] hh = ss[1].Split(':');
					return new System.DateTime(Conversions.ToInteger(ww[2]), Conversions.ToInteger(ww[1]), Conversions.ToInteger(ww[0]), Conversions.ToInteger(hh[0]), Conversions.ToInteger(hh[1]), Conversions.ToInteger(hh[2]));
				} else {
					//
					// Errore: Ritorna ora corrente
					//
					return DateAndTime.Now;
				}
				
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, "StringToDate", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			// Missing parts or non-numeric text throw, show a message and return DateTime's
			// default value, year 1.
			return new System.DateTime();
		}



		//
		// Class con i dati del manifest
		//
		public class classDataManifest
		{
			/// <summary>
			/// File name from the first manifest field; after loading it is always a plain name.
			/// </summary>
			public string nomefileSource;
			/// <summary>
			/// Server folder, taken from ClassHTTP.ConnParams according to the loader used.
			/// </summary>
			public string pathSource;
			public string pathDest;
			/// <summary>
			/// Time text as written by GetTimeStr; StringToDate converts it to a DateTime.
			/// </summary>
			public string data_ora;
			public string size;
			/// <summary>
			/// Byte count parsed from size; stays 0 only when the text says 0.
			/// </summary>
			public int sizeByte;
			public string productVersion;
			/// <summary>
			/// Version found after "_v" in the name; only LoadManifestFtdi sets it.
			/// </summary>
			public string sourceNomeFileVers;
			//
			public classDataManifest()
			{
				// Every string starts empty rather than null, so unset fields read as "".
				nomefileSource = "";
				pathSource = "";
				pathDest = "";
				data_ora = "";
				size = "";
				sizeByte = 0;
				productVersion = "";
				sourceNomeFileVers = "";
			}

		}

	}

}
