using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace LibM5
{
    /// <summary>
    /// The M5's function list, the reply to FLIST: one line per mnemonic,
    /// "MNEMO,level,menu,description" (level "All" = any access level). It is shown in a tab
    /// control, one list per tab; the list loaded last is the one ClassAcode asks for each
    /// command's access level.
    /// </summary>
    public class ClassFlist
    {
        public enum enumTipo
        {
            Alphabetical,
            DividedByMenu,
            SortedByMenu
        }

        public static ClassFlist lastFlist;

        /// <summary>The entries in the order shown.</summary>
        public List<DataRENRORIX> sortList = new List<DataRENRORIX>();

        private readonly TabControl tabs;

        public class DataRENRORIX
        {
            public string Cmd = "";
            public string Level = "";
            public string Menu = "";
            public string Desc = "";

            /// <summary>
            /// The level of the mnemonic that cmd starts with ("ACODE=12" -> ACODE, "SRNUM?" ->
            /// SRNUM); "" when the list does not hold it.
            /// </summary>
            public static string GetCmdAccessLevel(string cmd, List<DataRENRORIX> sortList)
            {
                string mnemo = (cmd ?? "").Trim();
                int fine = mnemo.IndexOfAny(new[] { '=', '?', ':', ' ' });
                if (fine >= 0)
                    mnemo = mnemo.Substring(0, fine);
                foreach (DataRENRORIX d in sortList)
                {
                    if (string.Equals(d.Cmd, mnemo, StringComparison.OrdinalIgnoreCase))
                        return d.Level;
                }
                return "";
            }
        }

        public ClassFlist(TabControl tabs)
        {
            this.tabs = tabs;
        }

        /// <summary>
        /// Reads the FLIST reply rx, orders it as tipo says, shows it and makes it the list
        /// ClassAcode uses. Returns false when rx holds no entry.
        /// </summary>
        public bool Load(string rx, enumTipo tipo)
        {
            var lista = new List<DataRENRORIX>();
            foreach (string riga in ClassRENRORIX.CFLST(rx))
            {
                string[] c = riga.Split(new[] { ',' }, 4);
                if (c.Length < 2 || c[0].Trim() == "")
                    continue;
                lista.Add(new DataRENRORIX
                {
                    Cmd = c[0].Trim(),
                    Level = c[1].Trim(),
                    Menu = c.Length > 2 ? c[2].Trim() : "",
                    Desc = c.Length > 3 ? c[3].Trim() : ""
                });
            }
            if (lista.Count == 0)
                return false;
            if (tipo == enumTipo.Alphabetical)
                sortList = lista.OrderBy(d => d.Cmd, StringComparer.OrdinalIgnoreCase).ToList();
            else
                sortList = lista.OrderBy(d => d.Menu, StringComparer.OrdinalIgnoreCase).ThenBy(d => d.Cmd, StringComparer.OrdinalIgnoreCase).ToList();
            lastFlist = this;

            LibClassSafe.classSafe.Esegui(tabs, () =>
            {
                tabs.TabPages.Clear();
                var gruppi = tipo == enumTipo.DividedByMenu
                    ? sortList.GroupBy(d => d.Menu).Select(g => new KeyValuePair<string, List<DataRENRORIX>>(g.Key, g.ToList()))
                    : new[] { new KeyValuePair<string, List<DataRENRORIX>>("FLIST", sortList) };
                foreach (var g in gruppi)
                {
                    var lst = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
                    foreach (DataRENRORIX d in g.Value)
                        lst.Items.Add(d.Cmd + "  [" + d.Level + "]  " + d.Desc);
                    var page = new TabPage(g.Key == "" ? "-" : g.Key);
                    page.Controls.Add(lst);
                    tabs.TabPages.Add(page);
                }
            });
            return true;
        }

        public void ClearTabs()
        {
            LibClassSafe.classSafe.Esegui(tabs, () => tabs.TabPages.Clear());
        }
    }
}
