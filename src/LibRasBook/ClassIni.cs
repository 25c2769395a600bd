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
				string text = "";
				bool flag = false;
				using (StreamReader streamReader = new StreamReader(_path))
				{
					while (!streamReader.EndOfStream)
					{
						text = streamReader.ReadLine();
						if (text.IndexOf('[') >= 0 && text.IndexOf(']') >= 0)
						{
							// A header counts as the wanted section only when its name equals
							// Gruppo. Any bracketed line sets the flag again, which ends the
							// previous section.
							flag = text.Replace("[", "").Replace("]", "").Trim() == Gruppo;
						}
						// The key must equal the name before the first '=' on the line.
						if (flag && text.IndexOf('[') < 0 && text.IndexOf(']') < 0 && text.IndexOf('=') >= 0 && text.Substring(0, text.IndexOf('=')).Trim() == key)
						{
							// Everything after the first '=' is returned, so
							// "a=b=c" yields "b=c".
							value = text.Substring(text.IndexOf('=') + 1).Trim();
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
				string text = "";
				List<string> list = new List<string>();
				string text2 = "";
				using (StreamReader streamReader = new StreamReader(_path))
				{
					while (!streamReader.EndOfStream)
					{
						text = streamReader.ReadLine();
						if (text.IndexOf('[') >= 0 && text.IndexOf(']') >= 0)
						{
							text2 = text.Replace("[", "");
							text2 = text2.Replace("]", "");
							list.Add(text2);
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
