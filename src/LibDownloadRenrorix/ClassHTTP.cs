/*
 * Builds the server addresses used for updates. The base folder is read from Update.ini, with
 * subfolders for FTDI files and logs, and a local file's remote address is chosen by its type.
 */
namespace LibDownloadRenrorix
{
	using LibPaths;
	using Microsoft.VisualBasic.CompilerServices;
	using FileSystem = Microsoft.VisualBasic.FileIO.FileSystem;

	public class ClassHTTP
	{
		/// <summary>
		/// Holds a local file name and its type, which together form the remote address where that
		/// file belongs.
		/// </summary>
		public class ConnParams
		{
			public enum enumTipo
			{
				Renrorix,
				Ftdi
			}

			public const string user = "UPDATE_USER";

			public const string pwd = "UPDATE_PASSWORD";

			private string _fileLocaleToUpload;

			private enumTipo _tipo;

			/// <summary>
			/// Appends year and month folders under the log folder, each with a trailing slash; the
			/// arguments are used as given, with no padding or checks.
			/// </summary>
			public string FtpPath_RenrorixLogAnnoMese(string anno, string mese)
			{
				return FtpPath_RenrorixLogAnno(anno) + mese + "/";
			}

			public string FtpPath_RenrorixLogAnno(string anno)
			{
				return FtpPath_RenrorixLog + anno + "/";
			}

			public string FtpPath_RenrorixLog
			{
				get
				{
					return FtpPath_Renrorix + "Log/";
				}
			}

			/// <summary>
			/// The server's folder: the setting FtpPath_Renrorix of section [Update] in Update.ini in
			/// the program's app-data folder, by default the one below.
			/// </summary>
			public static string FtpPath_Renrorix
			{
				get
				{
					string path = "http://update.example/sw_update/Renrorix/";
					// If the app-data folder path is null, the ini file name is used alone and
					// resolves against the current directory.
					new LibRasBook.ClassIni(System.IO.Path.Combine(ClassPATH.CreaDirAppdataRenrorix() ?? "", "Update.ini")).GetValue("Update", "FtpPath_Renrorix", ref path);
					return path;
				}
			}

			public static string FtpPath_FTDI
			{
				get
				{
					return FtpPath_Renrorix + "FTDI/";
				}
			}

			/// <summary>
			/// Only the file name of the local path is kept and appended to the base folder of its
			/// type; a value outside the two enum members gives null.
			/// </summary>
			public string FileRemoto
			{
				get
				{
					enumTipo tipo = this._tipo;
					string result;
					if (tipo != enumTipo.Renrorix)
					{
						if (tipo != enumTipo.Ftdi)
						{
							result = null;
						}
						else
						{
							result = FtpPath_FTDI + FileSystem.GetName(this._fileLocaleToUpload);
						}
					}
					else
					{
						result = FtpPath_Renrorix + FileSystem.GetName(this._fileLocaleToUpload);
					}
					return result;
				}
			}

			public ConnParams(string fileLocaleToUpload, enumTipo tipo)
			{
				_fileLocaleToUpload = "";
				_fileLocaleToUpload = fileLocaleToUpload;
				_tipo = tipo;
			}
		}
	}

}
