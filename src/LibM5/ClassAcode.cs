/*
 * Adds a password prefix of the form ACODE=<Pwd>; to command strings, hides the digits that follow
 * ACODE= in text, cuts text at its first colon and strips a leading 1,0:OK; acknowledgement from a
 * reply. The static Pwd is shared by every call, so it must be set before the prefixing methods
 * add anything; while it is blank they return the command unchanged. AccodaPwdIfNoL0 splits the
 * command with ClassSplitRenrorix.SplitCmd and checks each part's access level through ClassFlist.
 * Every method catches any exception, including one raised by a null argument, and returns null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace LibM5
{
    public class ClassAcode
    {
        /// <summary>
        /// Backing store for Pwd; it starts empty, so no prefix is added until a value is assigned.
        /// </summary>
        static string _lastPwd = "";
        public static int LastAccessLevel = 0;
        public static string Pwd
        {
            get
            {
                return _lastPwd;
            }
            set
            {
                _lastPwd = value;
            }
        }

        /// <summary>
        /// Prefixes the command only when it has no ACODE= already (any case), Pwd is not blank
        /// and, if a command list is loaded, at least one split part has a level other than empty,
        /// "0" or "All". Example: Pwd "1234", cmd "L0;X1=5", X1 at level "2" gives
        /// "ACODE=1234;L0;X1=5"; if every part is at level "0" the command comes back unchanged.
        /// </summary>
        public static string AccodaPwdIfNoL0(string cmd)
        {
            try
            {
                if (cmd.ToUpper().IndexOf("ACODE=") < 0 && Pwd.Trim() != "")
                {
                    // With no list loaded the levels cannot be checked, so the prefix is added
                    // regardless of the parts.
                    if (
                    ClassFlist.lastFlist != null)
                    {
                        // Aggiunge ACODE=password per i comandi diversi da L0 e if L0 solo se presenti nella lista anche comandi diversi
                        string livello = "";
                        bool ok = false;
                        List<string> lst = new List<string>();
                        lst = ClassSplitRenrorix.SplitCmd(cmd);
                        for (int j = 0; j <= lst.Count - 1; j++)
                        {
                            livello = ClassFlist.DataRENRORIX.GetCmdAccessLevel(lst[j], ClassFlist.lastFlist.sortList);
                            // A Pwd of exactly "0" never triggers the prefix here; one part above
                            // level 0 is enough, so the loop stops at the first one found.
                            if (livello != "" && livello != "0" && livello != "All" && Pwd != "0")
                            {
                                ok = true;
                                break;
                            }
                        }
                        if (ok)
                        {
                            if (Pwd.Trim() == "")
                            {
                                cmd = "ACODE=0;" + cmd;
                            }
                            else
                            {
                                cmd = "ACODE=" + Pwd + ";" + cmd;
                            }
                        }
                    }
                    else
                    {
                        if (Pwd.Trim() == "")
                        {
                            cmd = "ACODE=0;" + cmd;
                        }
                        else
                        {
                            cmd = "ACODE=" + Pwd + ";" + cmd;
                        }
                    }
                }
                return cmd;
            }
            catch (Exception errore)
            {
                return null;
            }
        }

        /// <summary>
        /// Replaces each digit run that directly follows ACODE= (any case) with the same number of
        /// asterisks, so "ACODE=1234;L0" becomes "ACODE=****;L0"; masking stops at the first
        /// non-digit and the string length does not change.
        /// </summary>
        public static string MascheraAcode(string tx)
        {
            try
            {
                int pos = 0;
                int posFine = -1;
                string temp = tx;
                for (int i = 0; i <= temp.Length - 1; i++)
                {
                    posFine = temp.ToUpper().IndexOf("ACODE=", i);
                    if (posFine >= 0)
                    {
                        // Jumps past the marker so the search resumes after the masked digits
                        // instead of matching the same ACODE= again.
                        i = posFine + "ACODE=".Length;
                        while (i <= temp.Length - 1 && char.IsDigit(temp[i]))
                        {
                            temp = temp.Remove(i, 1);
                            temp = temp.Insert(i, "*");
                            i++;
                        }
                    }
                }

                return temp;
            }
            catch (Exception errore)
            {
                return null;
            }
        }

        /// <summary>
        /// Cuts the command at its first colon, so "L0:note" gives "L0"; text without a colon is
        /// returned as is.
        /// </summary>
        public static string TogliCommento(string cmd)
        {
            try
            {
                int pos = -1;
                pos = cmd.IndexOf(':');
                if (pos >= 0)
                {
                    cmd = cmd.Substring(0, pos);
                }
                return cmd;
            }
            catch (Exception errore)
            {
                return null;
            }
        }

        /// <summary>
        /// Same prefix rule as AccodaPwdIfNoL0 but with no access-level check: any command lacking
        /// ACODE= gets the prefix while Pwd is not blank.
        /// </summary>
        public static string AccodaPwdAlways(string cmd)
        {
            try
            {
                if (cmd.ToUpper().IndexOf("ACODE=") < 0 && Pwd.Trim() != "")
                {
                    cmd = "ACODE=" + Pwd + ";" + cmd;
                }

                return cmd;
            }
            catch (Exception errore)
            {
                return null;
            }
        }

        /// <summary>
        /// Only when the sent text contained ACODE= and the reply is not blank is the reply trimmed
        /// and a leading 1,0:OK; (any case) removed, e.g. " 1,0:OK;5,0:OK " becomes "5,0:OK";
        /// otherwise rx is returned untrimmed.
        /// </summary>
        public static string TogliRxOkAcode(string tx, string rx)
        {
            try
            {
                if (tx.Trim().ToUpper().IndexOf("ACODE=") >= 0 && rx != null && rx.Trim() != "")
                {
                    rx = rx.Trim();
                    if (rx.ToUpper().StartsWith("1,0:OK;")){
                        rx = rx.Substring("1,0:OK;".Length);
                    }
                }
                return rx;
            }
            catch (Exception errore)
            {
                return null;
            }
        }
    } // fine
}
