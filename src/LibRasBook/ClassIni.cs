using System;
using System.Collections.Generic;
using System.IO;

namespace LibRasBook
{
	public class ClassIni
	{
		private string _path;

		public bool GetValue(string Gruppo, string key, ref string value)
		{
			bool result = default(bool);
			try
			{
				string line = "";
				bool inGruppo = false;
				using (StreamReader streamReader = new StreamReader(_path))
				{
					while (!streamReader.EndOfStream)
					{
						line = streamReader.ReadLine();
						if (line.IndexOf('[') >= 0 && line.IndexOf(']') >= 0)
						{
							// A header counts as the wanted section only when its name equals
							// Gruppo. Any bracketed line sets inGruppo again, which ends the
							// previous section.
							inGruppo = line.Replace("[", "").Replace("]", "").Trim() == Gruppo;
						}
						// The key must equal the name before the first '=' on the line.
						if (inGruppo && line.IndexOf('[') < 0 && line.IndexOf(']') < 0 && line.IndexOf('=') >= 0 && line.Substring(0, line.IndexOf('=')).Trim() == key)
						{
							// Everything after the first '=' is returned, so
							// "a=b=c" yields "b=c".
							value = line.Substring(line.IndexOf('=') + 1).Trim();
							return true;
						}
					}
				}
				return false;
			}
			catch (Exception)
			{
				// Any read error reports false and leaves value untouched.
				return result;
			}
		}

		public List<string> GetEntries()
		{
			List<string> entries = default(List<string>);
			try
			{
				string line = "";
				List<string> list = new List<string>();
				string sectionName = "";
				using (StreamReader streamReader = new StreamReader(_path))
				{
					while (!streamReader.EndOfStream)
					{
						line = streamReader.ReadLine();
						if (line.IndexOf('[') >= 0 && line.IndexOf(']') >= 0)
						{
							sectionName = line.Replace("[", "");
							sectionName = sectionName.Replace("]", "");
							list.Add(sectionName);
						}
					}
				}
				return list;
			}
			catch (Exception)
			{
			}
			// Null is returned only when reading fails; an empty file gives an empty list.
			return entries;
		}

		public ClassIni(string path)
		{
			_path = "";
			_path = path;
		}
	}
}
