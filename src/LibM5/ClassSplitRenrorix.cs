/*
 * Breaks a command string into parts at semicolons and, through Split, turns each part into a
 * command name, a value and an optional quoted comment. SplitCmd runs a three-state scan: between
 * single quotes every ';' is swapped for a placeholder so it does not split, and inside square
 * brackets quotes are not tracked. After the string is split on ';', the placeholders are turned
 * back into ';'. Split depends on SplitCmd and, like it, returns null if any exception occurs,
 * such as for a null input.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace LibM5
{
    // Classe di supporto per lo split del codice RenrorixLang
    public class ClassSplitRenrorix
    {
        /// <summary>
        /// One parsed part; all three fields start as empty strings, so a part with no '=' or no
        /// comment still has non-null Value and Comment.
        /// </summary>
        public class ClassRenrorixData
        {
            public string Cmd;
            public string Value;
            public string Comment;

            public ClassRenrorixData()
            {
                Cmd = "";
                Value = "";
                Comment = "";
            }
        }

        /// <summary>
        /// Example: "X=1:'abc';L0" gives {Cmd "X", Value "1", Comment "'abc'"} and {Cmd "L0", Value
        /// "", Comment ""}. Cmd and Value are not trimmed.
        /// </summary>
        public static List<ClassRenrorixData> Split(string cmd)
        {
            try
            {
                List<string> list = new List<string>();
                int pos1 = -1;

                int pos = -1;
                int poE = -1;
                List<ClassRenrorixData> sorgente = new List<ClassRenrorixData>();

                list = SplitCmd(cmd);
                for (int i = 0; i <= list.Count - 1; i++)
                {
                    ClassRenrorixData dato = new ClassRenrorixData();
                    pos = list[i].IndexOf(":'");
                    // When ":'" is absent pos is -1, so no closing quote is searched. The comment
                    // branch is then skipped by the pos test.
                    poE = pos >= 0 ? list[i].IndexOf("'", pos + 2) : -1;
                    string tmp = "";
                    if (pos >= 0 && poE >= 0)
                    {
                        // The comment keeps both quotes but not the colon; any text after the
                        // closing quote is dropped along with it.
                        dato.Comment = list[i].Substring(pos + 1, poE - pos);
                        tmp = list[i].Substring(0, pos);
                    }
                    else
                    {
                        // Without a complete :'...' pair the whole part, including any lone :'
                        // text, goes on to the '=' split.
                        tmp = list[i];
                    }

                    // Only the first '=' separates name from value, so "A=B=C" gives Cmd "A" and
                    // Value "B=C".
                    pos1 = tmp.IndexOf("=");
                    if (pos1 >= 0)
                    {
                        dato.Cmd = tmp.Substring(0, pos1);
                        dato.Value = tmp.Substring(pos1 + 1, tmp.Length - 1 - pos1);
                    }
                    else
                    {
                        dato.Cmd = tmp;
                        dato.Value = "";
                    }
                    sorgente.Add(dato);
                }
                return sorgente;
            }
            catch (Exception errore)
            {
                return null;
            }
        }

        /// <summary>
        /// Scanner states: idle copies text and watches for ' or [, inpv is inside a quoted string,
        /// and quadra is inside square brackets.
        /// </summary>
        enum enumpv
        {
            idle,
            inpv,
            quadra
        }

        /// <summary>
        /// Parts keep their original order, e.g. "A=1;B='x;y';C" gives "A=1", "B='x;y'" and "C".
        /// </summary>
        public static List<string> SplitCmd(string cmds)
        {
            try
            {
                StringBuilder list = new StringBuilder(cmds);
                StringBuilder dest = new StringBuilder(cmds.Length);

                // Nasconde i ';' presenti nei commenti tra '' (stringhe)
                enumpv statopv = enumpv.idle;
                for (int i = 0; i <= list.Length - 1; i++)
                {
                    switch (statopv)
                    {
                        case enumpv.idle:
                            dest.Append(list[i]);
                            if (Convert.ToString(list[i]) == "'")
                            {
                                statopv = enumpv.inpv;
                            }
                            if (Convert.ToString(list[i]) == "[")
                            {
                                statopv = enumpv.quadra;
                            }
                            break;

                        // An unclosed quote keeps the scan in this state to the end, so every
                        // later ';' is kept and the rest of the input forms one part.
                        case enumpv.inpv:
                            if (Convert.ToString(list[i]) == "'")
                            {
                                statopv = enumpv.idle;
                                dest.Append(list[i]);
                            }
                            else
                            {
                                if (Convert.ToString(list[i]) == ";")
                                {
                                    dest.Append('░');
                                }
                                else
                                {
                                    dest.Append(list[i]);
                                }
                            }
                            break;

                        // Inside brackets ';' is copied as is, so it still splits, and a quote
                        // does not open a string until ']' returns the scan to idle.
                        case enumpv.quadra:
                            if (Convert.ToString(list[i]) == "]")
                            {
                                statopv = enumpv.idle;
                                dest.Append(list[i]);
                            }
                            else
                            {
                                dest.Append(list[i]);
                            }
                            break;
                    }
                }

                List<string> lst = new List<string>();
                // An empty input gives one empty part, and a trailing or doubled ';' adds an empty
                // part.
                string[] tmp = dest.ToString().Split(';');
                if (tmp != null)
                {
                    for (int rig = 0; rig <= tmp.Length - 1; rig++)
                    {
                        tmp[rig] = tmp[rig].Replace('░', ';');
                    }
                    lst.AddRange(tmp);
                }
                return lst;
            }
            catch (Exception errore)
            {
                return null;
            }
        }
    }
}
