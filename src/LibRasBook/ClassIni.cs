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
							// Substring match: a header counts as the wanted section whenever it
							// contains Gruppo anywhere, so "Work" also matches "[Work2]". Any
							// bracketed line sets the flag again, which ends the previous section.
							flag = text.IndexOf(Gruppo) >= 0;
						}
						// The key is also a substring match, so the first line containing it wins.
						if (flag && text.IndexOf('[') < 0 && text.IndexOf(']') < 0 && text.IndexOf(key) >= 0 && text.IndexOf('=') >= 0)
						{
							// Only the text between the first and second '=' is returned, so
							// "a=b=c" yields "b".
							value = text.Split(new char[1] { '=' })[1].Trim();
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
