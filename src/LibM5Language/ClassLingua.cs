/*
 * Loads a semicolon-separated translation table from an embedded resource into static chapter
 * lists, then looks up translated strings by chapter and entry name for the language held in
 * Language. LoadTable must run first. It fills RigheTabella with the resource's non-empty lines,
 * records each '#' header line as a chapter with its row index, and then collects the entry rows
 * up to the next header. The GetTraduction overloads all lead to _getTraduction, which finds the
 * first chapter and first entry that match exactly through ConfrontaStringhe and returns the
 * column for the current language. The control overloads use the control's Name as the entry key
 * and apply the result to the control or to its tooltip.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using LibM5Language.My.Resources;
using Microsoft.VisualBasic;

using System.Diagnostics;

namespace LibM5Language
{
    public class ClassLingua
    {
        /// <summary>
        /// This value is read on every lookup, so changing it only affects texts fetched
        /// afterwards; controls already translated keep their text until an overload runs again.
        /// </summary>
        public static enumLingua Language = enumLingua.English;
        /// <summary>
        /// Holds the non-empty resource lines with tabs replaced by spaces; the chapter indice
        /// values are positions in this list.
        /// </summary>
        public static List<string> RigheTabella=new List<string>();
        /// <summary>
        /// Rebuilt by LoadTable and empty until then, so every lookup returns null before it has
        /// run.
        /// </summary>
        public static List<classCapitolo> Capitoli = new List<classCapitolo>();

        public class classCapitolo
        {
            /// <summary>
            /// Holds the header line trimmed of spaces, so it keeps its leading '#': a header "
            /// #Main " is stored as "#Main", and lookups must pass "#Main".
            /// </summary>
            public string NomeCapitolo;
            public List<classVoce> ListaVoci;
            /// <summary>
            /// Row index of the header in RigheTabella, -1 until LoadTable sets it; entry rows
            /// start at indice + 1.
            /// </summary>
            public int indice;

            public classCapitolo()
            {
                NomeCapitolo = "";
                ListaVoci = new List<classVoce>();
                indice = -1;
            }
            public class classVoce
            {
                /// <summary>
                /// Key matched against a control's Name by the control overloads; the four language
                /// fields come from columns 1 to 4 of the row.
                /// </summary>
                public string Voce;
                public string English;
                public string Chinese;
                public string French;
                public string Italian;
                public classVoce()
                {
                    Voce = "";
                    English = "";
                    Chinese = "";
                    French = "";
                    Italian = "";
                }
            }
        }


        /// <summary>
        /// Numbered in the same order as the columns after the key; _getTraduction falls back to
        /// English for any other value cast to this type.
        /// </summary>
        public enum enumLingua
        {
            English = 0,
            Chinese = 1,
            French = 2,
            Italian=3
        }

         /// <summary>
         /// Returns true only when both strings give identical UTF-7 byte sequences, which makes
         /// this an exact, case-sensitive match; a null argument makes GetBytes throw, and the
         /// catch turns that into false.
         /// </summary>
         public static bool ConfrontaStringhe(string s1,string s2)
        {
            try
            {
                System.Text.UTF7Encoding ASCII = new System.Text.UTF7Encoding();
                System.Text.UTF7Encoding Unicode = new System.Text.UTF7Encoding();
                byte[] ascii = ASCII.GetBytes(s1);
                byte[] unicode = Unicode.GetBytes(s2);
                if (ascii != null  && unicode != null  &&  ascii.Length == unicode.Length)
                {
                    bool uguali;

                    uguali = true;
                    for (int i = 0; i <= ascii.Length - 1; i++)
                    {
                        if (ascii[i] != unicode[i])
                        {
                            uguali = false;
                            break;
                        }
                    }
                    return uguali;
                }
            }
             catch (Exception ex)
            {
                
            }
            return false;
        }


        /// <summary>
        /// Traduce il testo passato come tooltip in base alla voce selezionata
        /// </summary>
        /// <param name="NomeCapitolo"></param>
        /// <param name="tooltip"></param>
        /// <param name="ctrl"></param>
        /// <returns></returns>
        public static string GetTraduction(string NomeCapitolo, ToolTip tooltip, Control ctrl)
        {
            string ret;

            try
            {
                // The tooltip gets whatever the lookup returns, so a missing entry passes null to
                // SetToolTip; the method returns null in every case.
                ret = "";
                ret = ClassLingua.GetTraduction(NomeCapitolo, ctrl.Name);
                tooltip.SetToolTip(ctrl, ret);
            }
            catch (Exception ex)
            {

            }
            return null;
        }

        /// <summary>
        /// Traduce il testo passato come control in base alla voce selezionata
        /// </summary>
        /// <param name="NomeCapitolo"></param>
        /// <param name="ctrl"></param>
        /// <returns></returns>
        public static string GetTraduction(string NomeCapitolo, Control ctrl)
        {
            try
            {

                // The translation, which is null when no entry matches, is handed to
                // Safe.Control.Text together with the control; this overload always returns null.
                Safe.Control.Text(ClassLingua.GetTraduction(NomeCapitolo,ctrl.Name), ctrl);
            }
            catch (Exception ex)
            {

            }
            return null;
        }

        /// <summary>
        /// Traduce il testo passato come Groupbox in base alla voce selezionata
        /// </summary>
        /// <param name="NomeCapitolo"></param>
        /// <param name="ctrl"></param>
        /// <returns></returns>
        public static string GetTraduction(string NomeCapitolo, ref GroupBox ctrl)
        {
            try
            {
                // The ref parameter is only read here and never reassigned.
                Safe.Control.Text(ClassLingua.GetTraduction(NomeCapitolo, ctrl.Name), ctrl);
            }
            catch (Exception ex)
            {

            }
            return null;
        }


         /// <summary>
        /// Traduce il testo passato come ToolStripMenuItem in base alla voce selezionata
        /// </summary>
        /// <param name="NomeCapitolo"></param>
        /// <param name="ctrl"></param>
        /// <returns></returns>
        public static string GetTraduction(string NomeCapitolo, ref ToolStripMenuItem ctrl)
        {
            string strTesto;

            try
            {
                strTesto = ClassLingua.GetTraduction(NomeCapitolo, ctrl.Name);
                // Only a found entry replaces the text, so a menu item without a table row keeps
                // its current text; an empty column still overwrites it with "".
                if (strTesto != null)
                {
                    ctrl.Text = strTesto;
                }
            }
            catch (Exception ex)
            {

            }
            return null;
        }


        /// <summary>
        /// Restituisce il testo tradotto della voce nel capitolo indicato
        /// </summary>
        /// <param name="NomeCapitolo"></param>
        /// <param name="Voce"></param>
        /// <returns></returns>
        public static string GetTraduction(string NomeCapitolo, string Voce)
        {
            try
            {
                // _getTraduction already catches its own exceptions, so this catch only turns
                // anything else into null.
                return _getTraduction(NomeCapitolo, Voce);
            }
            catch (Exception ex)
            {

            }
            return null;

        }


        private static string _getTraduction(string NomeCapitolo, string Voce)
        {
            try
            {
                int i, j;

                int idCapitolo = -1;
                // Linear scan; if two chapters share a name, the first one wins.
                for (i = 0; i <= Capitoli.Count - 1; i++)
                {
                    if (ConfrontaStringhe(Capitoli[i].NomeCapitolo, NomeCapitolo))
                    {
                        idCapitolo = i;
                        break;
                    }
                }

                if (idCapitolo >= 0)
                {
                    // The first matching key is used, so a repeated key in the same chapter is
                    // shadowed by its earlier row.
                    for (j = 0; j <= Capitoli[idCapitolo].ListaVoci.Count - 1; j++)
                    {
                        if (ConfrontaStringhe(Capitoli[idCapitolo].ListaVoci[j].Voce, Voce))
                        {
                            switch (Language)
                            {
                                case enumLingua.English: return Capitoli[idCapitolo].ListaVoci[j].English;
                                case enumLingua.Chinese: return Capitoli[idCapitolo].ListaVoci[j].Chinese;
                                case enumLingua.French: return Capitoli[idCapitolo].ListaVoci[j].French;
                                case enumLingua.Italian: return Capitoli[idCapitolo].ListaVoci[j].Italian;
                                default: return Capitoli[idCapitolo].ListaVoci[j].English;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                // After this message the method falls through and returns null, as it does for a
                // missed lookup.
                MessageBox.Show("GetTraduction error: \r\n\r\n" + ex.Message, "Debug", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            return null;
        }

     

        public static bool LoadTable()
        {
            int idCapitolo = -1;
            classCapitolo Capitolo;

            try
            {
                // Loads the table.
                RigheTabella.Clear();
                // Empty lines are dropped before indexing, so positions in RigheTabella differ
                // from resource line numbers.
                string[] split = LibM5Language.My.Resources.Resources.Software_reference.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string s in split)
                {
                    // Tabs become spaces so that the Trim(' ') calls below also strip them.
                    RigheTabella.Add(s.Replace("\t", " "));
                }


                int i = 0, j;

                // Legge indici capitoli
                Capitoli = new List<classCapitolo>();
                for (i = 0; i <= RigheTabella.Count - 1; i++)
                {
                    // Trim() here strips all whitespace, so indented headers are still recognised.
                    if (RigheTabella[i].Trim().StartsWith("#"))
                    {
                        // Esiste receives the untrimmed row while stored names are trimmed of
                        // spaces. A flagged duplicate is reported and skipped, which keeps the
                        // first chapter.
                        if (Esiste(RigheTabella[i], Capitoli) == false)
                        {
                            Capitolo = new classCapitolo();
                            Capitolo.NomeCapitolo = RigheTabella[i].Trim(' ');
                            Capitolo.indice = i;
                            Capitoli.Add(Capitolo);
                        }
                        else
                        {
                            MessageBox.Show("File lingue con capitolo doppio: \r\n\r\n" + RigheTabella[i], "Debug", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        }
                    }
                }

                if (Capitoli.Count > 0)
                {
                    for (idCapitolo = 0; idCapitolo <= Capitoli.Count - 1; idCapitolo++)
                    {
                        // Scans rows after the header until the next '#' row or the end of the
                        // list; for example, a header at row 3 and the next one at row 7 give rows
                        // 4 to 6 as entries.
                        for (j = Capitoli[idCapitolo].indice + 1; j <= RigheTabella.Count - 1; j++)
                        {
                            if (RigheTabella[j].Trim().StartsWith("#")) break;
                            string[] split1 = RigheTabella[j].Split(';');
                            if (split1 != null)
                            {
                                // A row such as btnOk; "Ok"; "a"; "b"; "c" gives Voce "btnOk" and
                                // English "Ok"; rows with fewer than five fields are ignored, and
                                // fields beyond the fifth are dropped.
                                if (split1.Length >= 5)
                                {
                                    classCapitolo.classVoce voce = new classCapitolo.classVoce();
                                    voce.Voce = split1[0].Trim(' ');
                                    // Spaces are trimmed before quotes, so the quotes come off
                                    // only when no spaces sit just inside them.
                                    voce.English = split1[1].Trim(' ').Trim('"');
                                    voce.Chinese = split1[2].Trim(' ').Trim('"');
                                    voce.French = split1[3].Trim(' ').Trim('"');
                                    voce.Italian = split1[4].Trim(' ').Trim('"');
                                    Capitoli[idCapitolo].ListaVoci.Add(voce);
                                }
                            }
                        }
                    }
                    // Reports success whenever at least one chapter exists, even if no entries
                    // were parsed.
                    return true;
                }
                else
                {
                    MessageBox.Show("File lingue vuoto", "Debug", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
            }
            catch (Exception ex)
            {
                // idCapitolo stays -1 while rows and headers are read, so the message names a
                // chapter only for failures during entry parsing.
                MessageBox.Show("File lingue error: \r\n\r\n" + ex.Message + "\r\n\r\nidCapitolo: " + idCapitolo + "\r\nNomeCapitolo: " + (idCapitolo >= 0 ? Capitoli[idCapitolo].NomeCapitolo : ""), "Debug", MessageBoxButtons.OK, MessageBoxIcon.Stop);

            }
            return false;
        }

        /// <summary>
        /// Strings.StrComp uses binary comparison by default and returns 0 only for equal strings;
        /// any exception counts as not found.
        /// </summary>
        private static bool Esiste(string capitolo,List<classCapitolo> Capitoli)
        {
            try
            {
                foreach (classCapitolo c in Capitoli)
                {
                    if (Strings.StrComp(capitolo, c.NomeCapitolo) == 0)
                        return true;
                }
                return false;
            }
            catch (Exception EX)
            { }
            return false;

        }
    }
}
