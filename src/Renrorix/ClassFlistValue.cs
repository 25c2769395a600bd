/*
 * StartFlistValues disables the button on the caller's thread and hands a classdata bundle to
 * FlistValuesTh on the thread pool. FlistValuesTh queries each sortList entry in order and
 * collects the answers in memory. It writes the file only after the last reply, then shows the
 * result. Its finally re-enables the button even when a query or the write fails.
 */
using System;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using LibM5;
using LibPaths;

namespace Renrorix
{
    /// <summary>
    /// Reads the value of every mnemonic of the function list (MNEMO?) on a pool thread and writes
    /// "MNEMO;level;menu;value" lines to &lt;AppData Renrorix&gt;\FlistValues\FlistValues_&lt;SRNUM&gt;.txt;
    /// with show the list is then shown. btn is disabled meanwhile.
    /// </summary>
    public class ClassFlistValue
    {
        /// <summary>
        /// Carries the four arguments through QueueUserWorkItem's single object parameter.
        /// </summary>
        private class classdata
        {
            public Button btn;
            public ClassM5Dut M5Dut;
            public ClassFlist Flist;
            public bool show;
        }

        public static void StartFlistValues(Button btn, ClassM5Dut M5Dut, ClassFlist Flist, bool show)
        {
            Safe.Control.Enabled(false, btn);
            ThreadPool.QueueUserWorkItem(FlistValuesTh, new classdata { btn = btn, M5Dut = M5Dut, Flist = Flist, show = show });
        }

        private static void FlistValuesTh(object o)
        {
            classdata d = (classdata)o;
            try
            {
                var sb = new StringBuilder();
                foreach (ClassFlist.DataRENRORIX f in d.Flist.sortList)
                {
                    string rx = "";
                    string dtms = "";
                    // The query is the mnemonic plus "?" passed through AccodaPwdIfNoL0. The same
                    // cmd is later given to TogliRxOkAcode together with the reply.
                    string cmd = ClassAcode.AccodaPwdIfNoL0(f.Cmd + "?");
                    d.M5Dut.SendAsyncWait(cmd, ref rx, null, ref dtms);
                    sb.AppendLine(f.Cmd + ";" + f.Level + ";" + f.Menu + ";" + ClassAcode.TogliRxOkAcode(cmd, rx));
                }
                string dir = My.MyProject.Computer.FileSystem.CombinePath(ClassPATH.CreaDirAppdataRenrorix(), "FlistValues");
                if (!My.MyProject.Computer.FileSystem.DirectoryExists(dir))
                    My.MyProject.Computer.FileSystem.CreateDirectory(dir);
                // There is one file per device srnum. An existing file for that srnum is replaced,
                // since append is false.
                string nomefile = My.MyProject.Computer.FileSystem.CombinePath(dir, "FlistValues_" + d.M5Dut.ConnM5.srnum + ".txt");
                My.MyProject.Computer.FileSystem.WriteAllText(nomefile, sb.ToString(), false);
                // ShowDialog blocks the pool thread, so the finally, and with it the re-enabled
                // button, waits until the dialog is closed.
                if (d.show)
                    new DialogRichtext { Nomefile = nomefile, Title = "Function list values", Testo = sb.ToString() }.ShowDialog();
                else
                    TopMostMessageBox.ShowNoBlock("File saved:\r\n" + nomefile, "FLIST", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            catch (Exception ex)
            {
                TopMostMessageBox.ShowNoBlock(ex.Message, "ClassFlistValue", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            finally
            {
                Safe.Control.Enabled(true, d.btn);
            }
        }
    }
}
