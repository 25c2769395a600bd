/*
 * Stores user settings in INI files inside the folder returned by GetRootFolder. Each nested group
 * owns one IniFile on its own file: AspectRenrorix.ini, DownloadFiles.ini, Flist.ini and
 * UploadFiles.ini. Save methods write values as text and return true when the write did not throw.
 * Most Load methods return false and leave their ref argument untouched when the key is missing or
 * blank; otherwise they parse the text, matching enum names case-insensitively and falling back to
 * a fixed default. Exceptions are recorded and cleared through ProjectData, so callers see a
 * failure only as a false return.
 */
using System;
using System.Drawing;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace LibM5
{
	/// <summary>
	/// Entry point that groups the settings. The constructor creates the aspect, download and
	/// function-list groups, so each of those three fields is set after construction.
	/// </summary>
	public class ClassImpostazioniRenrorix
	{
		/// <summary>
		/// Layout, language, zoom, split and aspect-ratio settings, backed by AspectRenrorix.ini.
		/// </summary>
		public ClassImpostazioniRenrorix.classAspect Aspect;

		/// <summary>
		/// Download-dialog settings (date range, today mode, when mode, paths, data source), backed
		/// by DownloadFiles.ini.
		/// </summary>
		public ClassImpostazioniRenrorix.classDownloadFile DownloadFile;

		/// <summary>
		/// Function-list frame minimum, backed by Flist.ini.
		/// </summary>
		public ClassImpostazioniRenrorix.classImpFlist ImpFlist;

		/// <summary>
		/// Shared by every group constructor to build its INI path. It returns null when creating
		/// or locating the folder throws, because text keeps its initial null.
		/// </summary>
		public static string GetRootFolder()
		{
			string text = null;
			string result;
			try
			{
				text = LibPaths.ClassPATH.CreaDirAppdataRenrorix();
			}
			catch (Exception ex)
			{
				// SetProjectError followed at once by ClearProjectError records the exception in
				// the VB Err state and discards it, so the method continues with text still null.
				ProjectData.SetProjectError(ex);
				ProjectData.ClearProjectError();
			}
			result = text;
			return result;
		}

		/// <summary>
		/// Builds the three groups before logging, in the order Aspect, DownloadFile, ImpFlist.
		/// Only the log call is guarded here, so an exception thrown by the classImpFlist
		/// constructor escapes from this constructor.
		/// </summary>
		public ClassImpostazioniRenrorix()
		{
			this.Aspect = new ClassImpostazioniRenrorix.classAspect();
			this.DownloadFile = new ClassImpostazioniRenrorix.classDownloadFile();
			this.ImpFlist = new ClassImpostazioniRenrorix.classImpFlist();
			try
			{
				Log.printFile("ClassImpostazioniRenrorix New");
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>
		/// Reads the minimum frame count for the function list from the StartAfter section of
		/// Flist.ini.
		/// </summary>
		public class classImpFlist
		{
			/// <summary>
			/// Always gives the caller a usable value, unless an exception occurs. A parsable value
			/// is returned through nFrameReadMin with true. An unparsable value gives the default
			/// with false. A missing or blank value gives the default, writes it back to the file
			/// and also returns false. Example: "25" gives 25 and true, "abc" gives 10 and false,
			/// and a blank key gives 10, writes "10" and returns false.
			/// </summary>
			public bool Load(ref int nFrameReadMin)
			{
				bool result;
				try
				{
					int nFrameMin = 0;
					string text = this.iniObj.IniReadValue("StartAfter", "nFrameDisplayMin");
					// A value of only spaces counts as missing, so it is overwritten with the
					// default below rather than parsed.
					if (text != null && Operators.CompareString(text.Trim(), "", false) != 0)
					{
						// int.TryParse with its default style accepts surrounding whitespace, so "
						// 25 " parses as 25 without trimming.
						if (int.TryParse(text, out nFrameMin))
						{
							nFrameReadMin = nFrameMin;
							result = true;
							return result;
						}
						// The stored text is not numeric. The default is handed back, but the file
						// keeps its bad value and is not rewritten.
						nFrameReadMin = nFrameMinDefault;
						result = false;
						return result;
					}
					else
					{
						nFrameReadMin = nFrameMinDefault;
						// Seeds the file so later reads find an explicit value. The method still
						// falls through to the false return below.
						this.iniObj.IniWriteValue("StartAfter", "nFrameDisplayMin", nFrameReadMin.ToString());
					}
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				// Reached after the default was written, or after an exception. In the exception
				// case nFrameReadMin may still hold the caller's value.
				result = false;
				return result;
			}

			public classImpFlist()
			{
				this._fn = "";
				this._nomefile = "Flist.ini";
				Log.printFile("classImpFlist New");
				// Unlike the other groups this constructor has no try block, so a failure in
				// logging, path combining or IniFile creation propagates to the
				// ClassImpostazioniRenrorix constructor.
				this._fn = My.MyProject.Computer.FileSystem.CombinePath(ClassImpostazioniRenrorix.GetRootFolder(), this._nomefile);
				this.iniObj = new LibM5Display.Ini.IniFile(this._fn);
			}

			/// <summary>
			/// Fallback frame minimum, used both for bad text and for seeding a missing key.
			/// </summary>
			private const int nFrameMinDefault = 10;

			/// <summary>
			/// Null if construction failed before assignment. Load then throws internally and
			/// returns false.
			/// </summary>
			private LibM5Display.Ini.IniFile iniObj;

			private string _fn;

			private string _nomefile;
		}

		/// <summary>
		/// Remembers the choices of the download dialog in DownloadFiles.ini. Enum values are
		/// written by name and read back by a case-insensitive comparison of names.
		/// </summary>
		public class classDownloadFile
		{
			/// <summary>
			/// Formats a date as year/month/day, with the year zero-padded to four digits and the
			/// month and day to two. For example, year 987, month 3, day 7 gives "0987/03/07".
			/// ToDate splits this same layout back apart.
			/// </summary>
			private string ToDateStr(DateTime d)
			{
				string result = "";
				try
				{
					result = Strings.Format(d.Year, "0000") + "/" + Strings.Format(d.Month, "00") + "/" + Strings.Format(d.Day, "00");
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				return result;
			}

			/// <summary>
			/// Never throws and never returns an invalid date. Text with fewer than three
			/// slash-separated parts, non-numeric parts, or an impossible date such as month 13 all
			/// yield the current date and time instead. Parts after the third are ignored.
			/// </summary>
			private DateTime ToDate(string dstr)
			{
				string[] parts = null;
				DateTime result;
				try
				{
					parts = dstr.Split(new char[]
					{
						'/'
					});
					if (parts != null && parts.Length >= 3)
					{
						// Parts are taken in year, month, day order, which matches the layout
						// written by ToDateStr.
						result = new DateTime(Conversions.ToInteger(parts[0]), Conversions.ToInteger(parts[1]), Conversions.ToInteger(parts[2]));
					}
					else
					{
						// The fallback carries the current time of day, unlike parsed dates, which
						// are at midnight.
						result = Conversions.ToDate(DateAndTime.Now);
					}
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					result = Conversions.ToDate(DateAndTime.Now);
					ProjectData.ClearProjectError();
				}
				return result;
			}

			/// <summary>
			/// Writes both ends of the range in section Date. It does not check that datefrom
			/// precedes dateto.
			/// </summary>
			public bool SaveDate(DateTime datefrom, DateTime dateto)
			{
				bool result = false;
				try
				{
					this.iniObj.IniWriteValue("Date", "From", this.ToDateStr(datefrom));
					this.iniObj.IniWriteValue("Date", "To", this.ToDateStr(dateto));
					result = true;
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				return result;
			}

			/// <summary>
			/// Both keys must be non-blank, or neither ref argument is changed and the method
			/// returns false. When both are present, the method returns true even if a value falls
			/// back to the current date inside ToDate.
			/// </summary>
			public bool LoadDate(ref DateTime datefrom, ref DateTime dateto)
			{
				bool result = false;
				try
				{
					string strFrom = this.iniObj.IniReadValue("Date", "From");
					string strTo = this.iniObj.IniReadValue("Date", "To");
					if (strFrom != null && Operators.CompareString(strFrom.Trim(), "", false) != 0 && strTo != null && Operators.CompareString(strTo.Trim(), "", false) != 0)
					{
						// These assignments are overwritten at once by the ToDate results. ToDate
						// catches its own failures, so both arguments always receive a date on
						// this path.
						datefrom = DateAndTime.Now;
						dateto = DateAndTime.Now;
						datefrom = this.ToDate(strFrom);
						dateto = this.ToDate(strTo);
						result = true;
						return result;
					}
					result = false;
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				return result;
			}

			/// <summary>
			/// Stores the enum name, for example "All", in section Today.
			/// </summary>
			public bool SaveToday(ClassImpostazioniRenrorix.classDownloadFile.enumToday tipo)
			{
				bool result = false;
				try
				{
					this.iniObj.IniWriteValue("Today", "value", tipo.ToString());
					result = true;
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				return result;
			}

			/// <summary>
			/// Any non-blank text returns true. A stored name that matches neither Last nor All
			/// leaves tipo as Last rather than failing.
			/// </summary>
			public bool LoadToday(ref ClassImpostazioniRenrorix.classDownloadFile.enumToday tipo)
			{
				bool result = false;
				try
				{
					string text = this.iniObj.IniReadValue("Today", "value");
					if (text != null && Operators.CompareString(text.Trim(), "", false) != 0)
					{
						tipo = ClassImpostazioniRenrorix.classDownloadFile.enumToday.Last;
						// Trimmed, upper-cased comparison, so "  all " still maps to All.
						if (Operators.CompareString(text.Trim().ToUpper(), ClassImpostazioniRenrorix.classDownloadFile.enumToday.Last.ToString().ToUpper(), false) == 0)
						{
							tipo = ClassImpostazioniRenrorix.classDownloadFile.enumToday.Last;
						}
						if (Operators.CompareString(text.Trim().ToUpper(), ClassImpostazioniRenrorix.classDownloadFile.enumToday.All.ToString().ToUpper(), false) == 0)
						{
							tipo = ClassImpostazioniRenrorix.classDownloadFile.enumToday.All;
						}
						result = true;
						return result;
					}
					result = false;
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				return result;
			}

			/// <summary>
			/// Stores the enum name in section When.
			/// </summary>
			public bool SaveWhen(ClassImpostazioniRenrorix.classDownloadFile.enumWhen tipo)
			{
				bool result = false;
				try
				{
					this.iniObj.IniWriteValue("When", "value", tipo.ToString());
					result = true;
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				return result;
			}

			/// <summary>
			/// Any non-blank text returns true. Unrecognised text yields Today, and only a
			/// case-insensitive match of DataRange selects the other member.
			/// </summary>
			public bool LoadWhen(ref ClassImpostazioniRenrorix.classDownloadFile.enumWhen tipo)
			{
				bool result = false;
				try
				{
					string text = this.iniObj.IniReadValue("When", "value");
					if (text != null && Operators.CompareString(text.Trim(), "", false) != 0)
					{
						tipo = ClassImpostazioniRenrorix.classDownloadFile.enumWhen.Today;
						if (Operators.CompareString(text.Trim().ToUpper(), ClassImpostazioniRenrorix.classDownloadFile.enumWhen.Today.ToString().ToUpper(), false) == 0)
						{
							tipo = ClassImpostazioniRenrorix.classDownloadFile.enumWhen.Today;
						}
						if (Operators.CompareString(text.Trim().ToUpper(), ClassImpostazioniRenrorix.classDownloadFile.enumWhen.DataRange.ToString().ToUpper(), false) == 0)
						{
							tipo = ClassImpostazioniRenrorix.classDownloadFile.enumWhen.DataRange;
						}
						result = true;
						return result;
					}
					result = false;
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				return result;
			}

			/// <summary>
			/// Stores the path exactly as given. Surrounding spaces are kept in the file but
			/// removed by LoadFileGeneric.
			/// </summary>
			public bool SaveFileGeneric(string GenericFile)
			{
				bool result = false;
				try
				{
					this.iniObj.IniWriteValue("Paths", "GenericFile", GenericFile);
					result = true;
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				return result;
			}

			/// <summary>
			/// Returns the trimmed path and true, or false with GenericFile unchanged when the key
			/// is blank or missing.
			/// </summary>
			public bool LoadFileGeneric(ref string GenericFile)
			{
				bool result = false;
				try
				{
					string text = this.iniObj.IniReadValue("Paths", "GenericFile");
					if (text != null && Operators.CompareString(text.Trim(), "", false) != 0)
					{
						GenericFile = text.Trim();
						result = true;
						return result;
					}
					result = false;
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				return result;
			}

			/// <summary>
			/// Writes the save folder to key SavePath in section Paths, the same section as
			/// GenericFile.
			/// </summary>
			public bool SavePathSave(string pathsave)
			{
				bool result = false;
				try
				{
					this.iniObj.IniWriteValue("Paths", "SavePath", pathsave);
					result = true;
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				return result;
			}

			/// <summary>
			/// Trims the stored path. A blank or missing key leaves pathsave as the caller passed
			/// it.
			/// </summary>
			public bool LoadPathSave(ref string pathsave)
			{
				bool result = false;
				try
				{
					string text = this.iniObj.IniReadValue("Paths", "SavePath");
					if (text != null && Operators.CompareString(text.Trim(), "", false) != 0)
					{
						pathsave = text.Trim();
						result = true;
						return result;
					}
					result = false;
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				return result;
			}

			/// <summary>
			/// Stores the data-source enum name in section DataSource, key Type.
			/// </summary>
			public bool SaveTipoDataSource(ClassImpostazioniRenrorix.classDownloadFile.enumTipoDataSource tipo)
			{
				bool result = false;
				try
				{
					this.iniObj.IniWriteValue("DataSource", "Type", tipo.ToString());
					result = true;
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				return result;
			}

			/// <summary>
			/// Checks all four enum names case-insensitively. Unrecognised non-blank text leaves
			/// tipo as Events and still returns true.
			/// </summary>
			public bool LoadTipoDataSource(ref ClassImpostazioniRenrorix.classDownloadFile.enumTipoDataSource tipo)
			{
				bool result = false;
				try
				{
					string text = this.iniObj.IniReadValue("DataSource", "Type");
					if (text != null && Operators.CompareString(text.Trim(), "", false) != 0)
					{
						tipo = ClassImpostazioniRenrorix.classDownloadFile.enumTipoDataSource.Events;
						if (Operators.CompareString(text.Trim().ToUpper(), ClassImpostazioniRenrorix.classDownloadFile.enumTipoDataSource.Events.ToString().ToUpper(), false) == 0)
						{
							tipo = ClassImpostazioniRenrorix.classDownloadFile.enumTipoDataSource.Events;
						}
						if (Operators.CompareString(text.Trim().ToUpper(), ClassImpostazioniRenrorix.classDownloadFile.enumTipoDataSource.Datalogger.ToString().ToUpper(), false) == 0)
						{
							tipo = ClassImpostazioniRenrorix.classDownloadFile.enumTipoDataSource.Datalogger;
						}
						if (Operators.CompareString(text.Trim().ToUpper(), ClassImpostazioniRenrorix.classDownloadFile.enumTipoDataSource.SensorVerify.ToString().ToUpper(), false) == 0)
						{
							tipo = ClassImpostazioniRenrorix.classDownloadFile.enumTipoDataSource.SensorVerify;
						}
						if (Operators.CompareString(text.Trim().ToUpper(), ClassImpostazioniRenrorix.classDownloadFile.enumTipoDataSource.GenericFile.ToString().ToUpper(), false) == 0)
						{
							tipo = ClassImpostazioniRenrorix.classDownloadFile.enumTipoDataSource.GenericFile;
						}
						result = true;
						return result;
					}
					result = false;
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				return result;
			}

			/// <summary>
			/// A failure in GetRootFolder, path combination or IniFile creation is swallowed here.
			/// iniObj then stays null, and every later Save or Load returns false.
			/// </summary>
			public classDownloadFile()
			{
				this._nomefile = "DownloadFiles.ini";
				this._fn = "";
				try
				{
					Log.printFile("classDownloadFile New");
					this._fn = My.MyProject.Computer.FileSystem.CombinePath(ClassImpostazioniRenrorix.GetRootFolder(), this._nomefile);
					this.iniObj = new LibM5Display.Ini.IniFile(this._fn);
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
			}

			/// <summary>
			/// Stored by name, so renaming a member makes previously saved values read back as
			/// Last.
			/// </summary>
			public enum enumToday
			{
				Last,
				All
			}

			/// <summary>
			/// Stored by name. Renaming a member makes saved values read back as Today.
			/// </summary>
			public enum enumWhen
			{
				Today,
				DataRange
			}

			private string _nomefile;

			private string _fn;

			private LibM5Display.Ini.IniFile iniObj;

			/// <summary>
			/// Stored by name. Renaming a member makes saved values read back as Events.
			/// </summary>
			public enum enumTipoDataSource
			{
				Events,
				Datalogger,
				SensorVerify,
				GenericFile
			}
		}

		/// <summary>
		/// Holds the upload source path in its own file, UploadFiles.ini. The ClassImpostazioniRenrorix
		/// constructor never creates an instance, so callers must construct one themselves.
		/// </summary>
		public class classUploadFile
		{
			/// <summary>
			/// Writes the upload source path to key Source in section Paths of UploadFiles.ini.
			/// </summary>
			public bool Save(string path)
			{
				bool result = false;
				try
				{
					this.iniObj.IniWriteValue("Paths", "Source", path);
					result = true;
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				return result;
			}

			/// <summary>
			/// Returns the trimmed path, or false with path unchanged when the key is blank or
			/// missing.
			/// </summary>
			public bool Load(ref string path)
			{
				bool result = false;
				try
				{
					string text = this.iniObj.IniReadValue("Paths", "Source");
					if (text != null && Operators.CompareString(text.Trim(), "", false) != 0)
					{
						path = text.Trim();
						result = true;
						return result;
					}
					result = false;
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				return result;
			}

			/// <summary>
			/// Swallows construction failures the same way as the other groups, leaving iniObj
			/// null.
			/// </summary>
			public classUploadFile()
			{
				this._nomefile = "UploadFiles.ini";
				this._fn = "";
				try
				{
					Log.printFile("classUploadFile New");
					this._fn = My.MyProject.Computer.FileSystem.CombinePath(ClassImpostazioniRenrorix.GetRootFolder(), this._nomefile);
					this.iniObj = new LibM5Display.Ini.IniFile(this._fn);
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
			}

			public enum enumPaths
			{
				PathSource
			}

			private string _nomefile;

			private string _fn;

			private LibM5Display.Ini.IniFile iniObj;
		}

		public class classAspect
		{
			/// <summary>
			/// Stores the ClassFormAspect.enumType name in section FormAspect.
			/// </summary>
			public bool SaveFormAspect(ClassFormAspect.enumType tipo)
			{
				bool result = false;
				try
				{
					this.iniObj.IniWriteValue("FormAspect", "Type", tipo.ToString());
					result = true;
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				return result;
			}

			/// <summary>
			/// Recognises All, DisplayEConsolRenrorix and SoloDisplay case-insensitively. Other
			/// non-blank text gives All and true.
			/// </summary>
			public bool LoadFormAspect(ref ClassFormAspect.enumType tipo)
			{
				bool result = false;
				try
				{
					string text = this.iniObj.IniReadValue("FormAspect", "Type");
					if (text != null && Operators.CompareString(text.Trim(), "", false) != 0)
					{
						tipo = ClassFormAspect.enumType.All;
						if (Operators.CompareString(text.Trim().ToUpper(), ClassFormAspect.enumType.All.ToString().ToUpper(), false) == 0)
						{
							tipo = ClassFormAspect.enumType.All;
						}
						if (Operators.CompareString(text.Trim().ToUpper(), ClassFormAspect.enumType.DisplayEConsolRenrorix.ToString().ToUpper(), false) == 0)
						{
							tipo = ClassFormAspect.enumType.DisplayEConsolRenrorix;
						}
						if (Operators.CompareString(text.Trim().ToUpper(), ClassFormAspect.enumType.SoloDisplay.ToString().ToUpper(), false) == 0)
						{
							tipo = ClassFormAspect.enumType.SoloDisplay;
						}
						result = true;
						return result;
					}
					result = false;
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				return result;
			}

			/// <summary>
			/// Stores the ClassFlist.enumTipo name in section FunctionList.
			/// </summary>
			public bool SaveFunctionList(ClassFlist.enumTipo tipo)
			{
				bool result = false;
				try
				{
					this.iniObj.IniWriteValue("FunctionList", "Type", tipo.ToString());
					result = true;
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				return result;
			}

			/// <summary>
			/// Unrecognised non-blank text gives SortedByMenu and true. The three checks are
			/// exclusive, so their order does not matter.
			/// </summary>
			public bool LoadFunctionList(ref ClassFlist.enumTipo tipo)
			{
				bool result = false;
				try
				{
					string text = this.iniObj.IniReadValue("FunctionList", "Type");
					if (text != null && Operators.CompareString(text.Trim(), "", false) != 0)
					{
						tipo = ClassFlist.enumTipo.SortedByMenu;
						if (Operators.CompareString(text.Trim().ToUpper(), ClassFlist.enumTipo.Alphabetical.ToString().ToUpper(), false) == 0)
						{
							tipo = ClassFlist.enumTipo.Alphabetical;
						}
						if (Operators.CompareString(text.Trim().ToUpper(), ClassFlist.enumTipo.DividedByMenu.ToString().ToUpper(), false) == 0)
						{
							tipo = ClassFlist.enumTipo.DividedByMenu;
						}
						if (Operators.CompareString(text.Trim().ToUpper(), ClassFlist.enumTipo.SortedByMenu.ToString().ToUpper(), false) == 0)
						{
							tipo = ClassFlist.enumTipo.SortedByMenu;
						}
						result = true;
						return result;
					}
					result = false;
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				return result;
			}

			/// <summary>
			/// bool.ToString writes "True" or "False", which LoadFormIsMaximized compares
			/// case-insensitively.
			/// </summary>
			public bool SaveFormIsMaximized(bool ismaximized)
			{
				bool result = false;
				try
				{
					this.iniObj.IniWriteValue("Form", "IsMaximized", ismaximized.ToString());
					result = true;
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				return result;
			}

			/// <summary>
			/// Only text equal to TRUE, ignoring case and surrounding spaces, gives true. Any other
			/// non-blank text, such as "yes" or "1", gives false, and the method still returns
			/// true.
			/// </summary>
			public bool LoadFormIsMaximized(ref bool ismaximized)
			{
				bool result = false;
				try
				{
					string text = this.iniObj.IniReadValue("Form", "IsMaximized");
					if (text != null && Operators.CompareString(text.Trim(), "", false) != 0)
					{
						if (Operators.CompareString(text.Trim().ToUpper(), "TRUE", false) == 0)
						{
							ismaximized = true;
						}
						else
						{
							ismaximized = false;
						}
						result = true;
						return result;
					}
					result = false;
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				return result;
			}

			/// <summary>
			/// Writes Width and Height as separate integer keys in section FormSize.
			/// </summary>
			public bool SaveFormSize(Size size)
			{
				bool result = false;
				try
				{
					this.iniObj.IniWriteValue("FormSize", "Width", size.Width.ToString());
					this.iniObj.IniWriteValue("FormSize", "Height", size.Height.ToString());
					result = true;
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				return result;
			}

			/// <summary>
			/// Both keys must be non-blank. Non-numeric text makes Conversions.ToInteger throw, and
			/// the method returns false.
			/// </summary>
			public bool LoadFormSize(ref Size size)
			{
				bool result = false;
				try
				{
					string strWidth = this.iniObj.IniReadValue("FormSize", "Width");
					string strHeight = this.iniObj.IniReadValue("FormSize", "Height");
					if (strWidth != null && strHeight != null && Operators.CompareString(strWidth.Trim(), "", false) != 0 && Operators.CompareString(strHeight.Trim(), "", false) != 0)
					{
						// Width is assigned before Height is converted, so a bad Height leaves
						// size with the new Width and the old Height.
						size.Width = Conversions.ToInteger(strWidth);
						size.Height = Conversions.ToInteger(strHeight);
						result = true;
						return result;
					}
					result = false;
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				return result;
			}

			/// <summary>
			/// Reads x and y in section FormLocation, written by SaveFormLocation. It behaves the
			/// same as LoadFormSize.
			/// </summary>
			public bool LoadFormLocation(ref Point loc)
			{
				bool result = false;
				try
				{
					string strX = this.iniObj.IniReadValue("FormLocation", "x");
					string strY = this.iniObj.IniReadValue("FormLocation", "y");
					if (strX != null && strY != null && Operators.CompareString(strX.Trim(), "", false) != 0 && Operators.CompareString(strY.Trim(), "", false) != 0)
					{
						// X is set before Y is converted, so a non-numeric y leaves loc half
						// updated while the method returns false.
						loc.X = Conversions.ToInteger(strX);
						loc.Y = Conversions.ToInteger(strY);
						result = true;
						return result;
					}
					result = false;
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				return result;
			}

			/// <summary>
			/// A null language throws on ToString inside the try, so the method returns false and
			/// writes nothing.
			/// </summary>
			public bool SaveLanguage(string language)
			{
				bool result = false;
				try
				{
					this.iniObj.IniWriteValue("Language", "Menu", language.ToString());
					result = true;
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				return result;
			}

			/// <summary>
			/// Writes the form's top-left corner as integers. Negative values, for example on a
			/// secondary screen, are stored as they are.
			/// </summary>
			public bool SaveFormLocation(Point loc)
			{
				bool result = false;
				try
				{
					this.iniObj.IniWriteValue("FormLocation", "x", loc.X.ToString());
					this.iniObj.IniWriteValue("FormLocation", "y", loc.Y.ToString());
					result = true;
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				return result;
			}

			/// <summary>
			/// Writes through ClassConvertToDuble, and LoadRenrorixConsoleZoomText reads back through
			/// the same class, keeping the stored number format consistent in both directions.
			/// </summary>
			public bool SaveRenrorixConsoleZoomText(double value)
			{
				bool result = false;
				try
				{
					this.iniObj.IniWriteValue("RenrorixConsole", "ZoomText", ClassConvertToDuble.ToString(value));
					result = true;
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				return result;
			}

			/// <summary>
			/// The stored double is narrowed to float, so the value read can differ slightly from
			/// the value saved. Text that ClassConvertToDuble cannot parse is expected to surface
			/// as an exception and a false return.
			/// </summary>
			public bool LoadRenrorixConsoleZoomText(ref float value)
			{
				bool result = false;
				try
				{
					string text = this.iniObj.IniReadValue("RenrorixConsole", "ZoomText");
					if (text != null && Operators.CompareString(text.Trim(), "", false) != 0)
					{
						value = (float)ClassConvertToDuble.ToDouble(text);
						result = true;
						return result;
					}
					result = false;
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				return result;
			}

			/// <summary>
			/// Writes three keys, but LoadAspectSplit reads only Vertical and Horizontal; Renrorix is
			/// read separately by LoadAspectSplitRenrorix.
			/// </summary>
			public bool SaveAspectSplit(int vertical, int horizontal, int renrorix)
			{
				bool result = false;
				try
				{
					this.iniObj.IniWriteValue("Split", "Vertical", vertical.ToString());
					this.iniObj.IniWriteValue("Split", "Horizontal", horizontal.ToString());
					this.iniObj.IniWriteValue("Split", "Renrorix", renrorix.ToString());
					result = true;
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				return result;
			}

			/// <summary>
			/// Ignores the Renrorix key. Both keys must be non-blank, and vertical is assigned
			/// before horizontal is converted.
			/// </summary>
			public bool LoadAspectSplit(ref int vertical, ref int horizontal)
			{
				bool result = false;
				try
				{
					string strVertical = this.iniObj.IniReadValue("Split", "Vertical");
					string strHorizontal = this.iniObj.IniReadValue("Split", "Horizontal");
					if (strVertical != null && strHorizontal != null && Operators.CompareString(strVertical.Trim(), "", false) != 0 && Operators.CompareString(strHorizontal.Trim(), "", false) != 0)
					{
						vertical = Conversions.ToInteger(strVertical);
						horizontal = Conversions.ToInteger(strHorizontal);
						result = true;
						return result;
					}
					result = false;
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				return result;
			}

			/// <summary>
			/// Reads only the Renrorix splitter value written by SaveAspectSplit. A non-numeric
			/// value throws and the method returns false with renrorix unchanged.
			/// </summary>
			public bool LoadAspectSplitRenrorix(ref int renrorix)
			{
				bool result = false;
				try
				{
					string text = this.iniObj.IniReadValue("Split", "Renrorix");
					if (text != null && Operators.CompareString(text.Trim(), "", false) != 0)
					{
						renrorix = Conversions.ToInteger(text);
						result = true;
						return result;
					}
					result = false;
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				return result;
			}

			/// <summary>
			/// Stores the enum name, Zoom or Strech, in section Display.
			/// </summary>
			public bool SaveAspectRatio(ClassImpostazioniRenrorix.classAspect.enumDisplayAspectRatio tipoDislay)
			{
				bool result = false;
				try
				{
					this.iniObj.IniWriteValue("Display", "AspectRatio", tipoDislay.ToString());
					result = true;
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				return result;
			}

			/// <summary>
			/// Any non-blank text other than Zoom, ignoring case, selects Strech. The method
			/// returns true in both cases.
			/// </summary>
			public bool LoadAspectRatio(ref ClassImpostazioniRenrorix.classAspect.enumDisplayAspectRatio tipoDislay)
			{
				bool result = false;
				try
				{
					string text = this.iniObj.IniReadValue("Display", "AspectRatio");
					if (text != null && Operators.CompareString(text.Trim(), "", false) != 0)
					{
						if (Operators.CompareString(text.Trim().ToUpper(), ClassImpostazioniRenrorix.classAspect.enumDisplayAspectRatio.Zoom.ToString().ToUpper(), false) == 0)
						{
							tipoDislay = ClassImpostazioniRenrorix.classAspect.enumDisplayAspectRatio.Zoom;
						}
						else
						{
							tipoDislay = ClassImpostazioniRenrorix.classAspect.enumDisplayAspectRatio.Strech;
						}
						result = true;
						return result;
					}
					result = false;
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				return result;
			}

			/// <summary>
			/// Returns one of four canonical spellings whatever the stored casing. For example, "
			/// italian " becomes "Italian".
			/// </summary>
			public bool LoadLanguage(ref string lingua)
			{
				bool result = false;
				try
				{
					string text = this.iniObj.IniReadValue("Language", "Menu");
					if (text != null && Operators.CompareString(text.Trim(), "", false) != 0)
					{
						if (Operators.CompareString(text.Trim().ToUpper(), "Chinese".ToUpper(), false) == 0)
						{
							lingua = "Chinese";
						}
						else if (Operators.CompareString(text.Trim().ToUpper(), "French".ToUpper(), false) == 0)
						{
							lingua = "French";
						}
						else if (Operators.CompareString(text.Trim().ToUpper(), "Italian".ToUpper(), false) == 0)
						{
							lingua = "Italian";
						}
						else
						{
							// Any non-blank value not in the list, including a misspelling, falls
							// back to English and still returns true.
							lingua = "English";
						}
						result = true;
						return result;
					}
					result = false;
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
				return result;
			}

			/// <summary>
			/// Stores layout, language, zoom and split settings in AspectRenrorix.ini. A failure here
			/// leaves iniObj null, so every Save and Load on this object returns false.
			/// </summary>
			public classAspect()
			{
				this._nomefile = "AspectRenrorix.ini";
				this._fn = "";
				try
				{
					Log.printFile("classAspect New");
					this._fn = My.MyProject.Computer.FileSystem.CombinePath(ClassImpostazioniRenrorix.GetRootFolder(), this._nomefile);
					this.iniObj = new LibM5Display.Ini.IniFile(this._fn);
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
			}

			/// <summary>
			/// Stored by name. Renaming Zoom makes saved values read back as Strech.
			/// </summary>
			public enum enumDisplayAspectRatio
			{
				Zoom,
				Strech
			}

			private string _nomefile;

			private string _fn;

			private LibM5Display.Ini.IniFile iniObj;
		}
	}
}
