/*
 * Parses semicolon-separated function-list lines into classDataWrite records, adds each one as a
 * row to a DataGridView, colors rows and cells by their enabled flag, and turns records back into
 * short text lines. ReadLines is the entry point for each input line: it fills a record, appends
 * the grid row, then calls SetColor with the new row index. getVal writes the reverse text but
 * keeps only the command code, the name before '=' and the flag. Each static method swallows
 * exceptions, so a failure shows only as a null return or a grid left unchanged.
 */
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace LibEditFuncList
{
    public class ClassFuncEdit
    {


        /// <summary>
        /// Clears the grid's cell selection, walking SelectedCells from the last index down so that
        /// cells leaving the collection as they are deselected do not shift the indices still to
        /// visit; any exception is ignored.
        /// </summary>
        public static void UnselectDgw(DataGridView dgw)
        {

            try
            {
                if (dgw.SelectedCells != null)
                {
                    for (int i = dgw.SelectedCells.Count - 1; i >= 0; i += -1)
                    {
                        dgw.SelectedCells[i].Selected = false;
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Holds one parsed function entry; the constructor sets every string to empty and enabled
        /// to false, so parts that are never parsed are not left null.
        /// </summary>
        public class classDataWrite
        {
            public string FuncCodeCmd;
            public string FuncEnName;
            public string FuncCode;
            public bool enabled;
            public string menu;
            public string DisplayName;
            public string Desc;
            public classDataWrite()
            {
                FuncCodeCmd = "";
                FuncEnName = "";
                FuncCode = "";
                enabled = false;
                menu = "";
                DisplayName = "";
                Desc = "";
            }

            /// <summary>
            /// Turns each record into "FuncCodeCmd;FuncEnName=1", or "=0" when disabled; for
            /// example, cmd "A=12", name "Eng" and enabled true give "A=12;Eng=1". Menu,
            /// DisplayName and Desc are not written. An empty list yields an empty list, while a
            /// null list or null element throws inside the try and returns null.
            /// </summary>
            public static List<string> getVal(List<classDataWrite> l)
            {
                List<string> ret = null;
                List<string> lines;
                string strEnabled;

                try
                {
                    lines = new List<string>();
                    strEnabled = "";
                    for (int I = 0; I <= l.Count - 1; I += 1)
                    {
                        if (l[I].enabled == true)
                            strEnabled = "=1";
                        else
                            strEnabled = "=0";
                        lines.Add(l[I].FuncCodeCmd + ";" + l[I].FuncEnName + strEnabled);
                    }
                    ret = lines;
                }
                catch (Exception ex)
                {

                }
                return ret; 
            }   
        }

        /// <summary>
        /// Parses one line shaped like "cmd=code;name=flag,menu,display,desc", adds it as a grid
        /// row and returns the record. It returns null if the line is blank, has no ';', or
        /// anything throws. For "A=12;Eng=1,File,Open,Opens a file" the record gets FuncCodeCmd
        /// "A=12", FuncCode "12", FuncEnName "Eng", enabled true, menu "File", DisplayName "Open"
        /// and Desc "Opens a file".
        /// </summary>
        public static classDataWrite ReadLines(string r, DataGridView DataGridView1, bool IsColEnableBoolean)
        {

            string cmdCode, nextCode, EnginCode, funcCode;
            bool endCode;
            string menu, displayName, desc;

            string[] ss1;
            string[] ss2;
            classDataWrite cl = null;
            classDataWrite result = null;
            int ntxRow = -1;
            try
            {
                cmdCode = "";
                nextCode = "";
                EnginCode = "";
                funcCode = "";
                endCode = false;
                menu = "";
                desc = "";
                displayName = "";

                if (r != null && r.Trim() != "")
                {
                    ss1 = r.Split(';');
                    if (ss1 != null && ss1.Length >= 2)
                    {
                        cmdCode = ss1[0].Trim();
                        // FuncCode is the untrimmed text between the first and second '=' of the
                        // first field, so for "A=1=2" it is "1".
                        if (cmdCode != "" && cmdCode.IndexOf('=') >= 0)
                        {
                            ss2 = ss1[0].Split('=');
                            if (ss2 != null && ss2.Length >= 2)
                            {
                                funcCode = ss2[1];
                            }                        
                        }

                        nextCode = ss1[1].Trim();
                        if (nextCode != "" && nextCode.IndexOf(',') >= 0)
                        {
                            ss2 = ss1[1].Split(',');
                            // Fewer than four comma fields leave the name, flag, menu, display and
                            // desc at their defaults; fields past the fourth are ignored.
                            if (ss2 != null && ss2.Length >= 4)
                            {
                                {
                                    if (ss2[0].Trim() != "" && ss2[0].IndexOf('=') >= 0)
                                    {
                                        EnginCode = ss2[0].Split('=')[0];
                                        // The flag counts as enabled when the trimmed text after
                                        // '=' begins with "1", so "1" and "10" both enable, and
                                        // anything else disables.
                                        if (ss2[0].Split('=')[1].Trim().StartsWith("1") == true)
                                            endCode = true;
                                    }
                                }
                                menu = ss2[1];
                                displayName = ss2[2];
                                desc = ss2[3];

                            }
                        }



                        cl = new classDataWrite();
                        cl.FuncCodeCmd = cmdCode;
                        cl.FuncEnName = EnginCode;
                        cl.FuncCode = funcCode;
                        cl.enabled = endCode;
                        cl.menu = menu;
                        cl.DisplayName = displayName;
                        cl.Desc = desc;
                        ntxRow = 0;
                        // The second column gets the bool itself when the grid uses a boolean
                        // column, otherwise the text "Yes" or "No"; cells are filled in the order
                        // code, flag, menu, display, desc.
                        if (IsColEnableBoolean == true)
                            ntxRow = DataGridView1.Rows.Add(funcCode, cl.enabled, menu, displayName, desc);
                        else if (cl.enabled == true)
                            ntxRow = DataGridView1.Rows.Add(funcCode, "Yes", menu, displayName, desc);
                        else
                            ntxRow = DataGridView1.Rows.Add(funcCode, "No", menu, displayName, desc);

                        // Rows.Add returned the new row's index, which SetColor paints white when
                        // the row is enabled and red when it is not.
                        SetColor(ntxRow, endCode, DataGridView1);
                        result = cl;
                    }
                }
            }
            catch (Exception ex)
            {
                

            }

            return result;
        }

        /// <summary>
        /// Sets the text color of every cell in row r by column band: column 0 DimGray, columns 1
        /// through ntxMax Blue, and later columns DarkGreen; a disabled row gets white text in all
        /// columns. With ntxMax 2, columns 1 and 2 turn blue and column 3 onward green. A bad row
        /// index throws and is ignored.
        /// </summary>
        public static void SetColorCells(int r, bool enabled, DataGridView DataGridView1, int ntxMax)
        {
            try
            {
                for (int i = DataGridView1.ColumnCount - 1; i >= 0; i += -1)
                {
                    if (i == 0)     //col1   'cmd functioncode
                    {
                        if (enabled == true)
                            DataGridView1.Rows[r].Cells[i].Style.ForeColor = Color.DimGray;
                        else
                            DataGridView1.Rows[r].Cells[i].Style.ForeColor = Color.White;
                    }
                    if (i >= 1 && i <= ntxMax)     //col2,3  'Language101,Language102
                    {
                        if (enabled == true)
                            DataGridView1.Rows[r].Cells[i].Style.ForeColor = Color.Blue;
                        else
                            DataGridView1.Rows[r].Cells[i].Style.ForeColor = Color.White;
                    }
                    if (i > ntxMax)     //col4,5.... 'MenuExeLan101 MenuExeLan102 
                    {
                        if (enabled == true)
                            DataGridView1.Rows[r].Cells[i].Style.ForeColor = Color.DarkGreen;
                        else
                            DataGridView1.Rows[r].Cells[i].Style.ForeColor = Color.White;
                    }
                }
            }
            catch (Exception ex)
            {
                
            }
        }

        /// <summary>
        /// Paints the same background as SetColor: white across row r when enabled, red when not.
        /// </summary>
        public static void SetColorTest(int r, bool enabled, DataGridView DataGridView1)
        {

            try
            {
                if (enabled == true)
                {
                    for (int i = DataGridView1.ColumnCount - 1; i >= 0; i += -1)
                    {
                        DataGridView1.Rows[r].Cells[i].Style.BackColor = Color.White;
                    }
                }
                else
                {
                    for (int i = DataGridView1.ColumnCount - 1; i >= 0; i += -1)
                    {
                        DataGridView1.Rows[r].Cells[i].Style.BackColor = Color.Red;
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Sets the background of every cell in row r, white when enabled and red when disabled; an
        /// out-of-range r throws on the first cell and leaves the grid unchanged.
        /// </summary>
        public static void SetColor(int r, bool enabled, DataGridView DataGridView1)
        {
            try
            {
                if (enabled == true)
                {
                    for (int i = DataGridView1.ColumnCount - 1; i >= 0; i += -1)
                    {
                        DataGridView1.Rows[r].Cells[i].Style.BackColor = Color.White;
                    }
                }
                else
                {
                    for (int i = DataGridView1.ColumnCount - 1; i >= 0; i += -1)
                    {
                        DataGridView1.Rows[r].Cells[i].Style.BackColor = Color.Red;
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

    }
}
