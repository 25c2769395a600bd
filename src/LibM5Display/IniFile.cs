/*
 * Each read or write loads the whole file as lines, finds the section and key with Cerca, and, for
 * a write, saves all the lines back, all under one lock. Cerca serves both operations: it reports
 * where the section header is, which line holds the key, and where the section ends.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace LibM5Display.Ini
{
    /// <summary>
    /// Reads and writes one .ini file: "[section]" lines, then "key=value" lines. Section and key
    /// names match whole and ignore case; a missing file, section or key reads as "".
    /// </summary>
    public class IniFile
    {
        /// <summary>
        /// Static, so the lock is shared by every IniFile, whatever its path.
        /// </summary>
        private static readonly object _lock = new object();
        private readonly string _path;

        public IniFile(string INIPath)
        {
            _path = INIPath;
        }

        /// <summary>
        /// Finds the section's header line and the key's line; -1 where absent.
        /// </summary>
        private static void Cerca(List<string> lines, string section, string key, out int header, out int line, out int end)
        {
            header = -1;
            line = -1;
            // End stays at the line count when the section runs to the end of the file.
            end = lines.Count;
            for (int i = 0; i < lines.Count; i++)
            {
                string t = lines[i].Trim();
                if (t.StartsWith("[") && t.EndsWith("]"))
                {
                    // Reaching the next header after the wanted one ends the search, so only the
                    // first section with that name is used.
                    if (header >= 0)
                    {
                        end = i;
                        return;
                    }
                    if (string.Equals(t.Substring(1, t.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase))
                        header = i;
                }
                else if (header >= 0 && line < 0)
                {
                    int eq = t.IndexOf('=');
                    // A line with no '=', or one starting with '=', never matches, and only the
                    // first matching key in the section counts.
                    if (eq > 0 && string.Equals(t.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                        line = i;
                }
            }
        }

        private List<string> Righe()
        {
            return File.Exists(_path) ? new List<string>(File.ReadAllLines(_path)) : new List<string>();
        }

        public void IniWriteValue(string Section, string Key, string Value)
        {
            lock (_lock)
            {
                List<string> lines = Righe();
                Cerca(lines, Section, Key, out int header, out int line, out int end);
                string text = Key + "=" + Value;
                // Replaces the key's line if there is one; otherwise inserts before the next
                // section; otherwise appends a new section. Writing y=2 to [A] in "[A]", "x=1",
                // "[B]" inserts at index 2, before [B].
                if (line >= 0)
                    lines[line] = text;
                else if (header >= 0)
                    lines.Insert(end, text);
                else
                {
                    lines.Add("[" + Section + "]");
                    lines.Add(text);
                }
                // The whole file is rewritten on every write.
                File.WriteAllLines(_path, lines);
            }
        }

        public string IniReadValue(string Section, string Key)
        {
            lock (_lock)
            {
                List<string> lines = Righe();
                Cerca(lines, Section, Key, out int header, out int line, out int end);
                if (line < 0)
                    return "";
                string t = lines[line];
                // The value is everything after the first '=', trimmed, so "k = a=b" reads as
                // "a=b".
                return t.Substring(t.IndexOf('=') + 1).Trim();
            }
        }
    }
}
