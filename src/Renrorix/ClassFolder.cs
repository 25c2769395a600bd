/*
 * Opens Windows Explorer on a folder, or with a file selected. The process is started on a pool
 * thread so the caller never blocks. The thread waits for that Explorer process to exit and then
 * re-enables the given button through a thread-safe helper.
 */
using System;
using System.Windows.Forms;



namespace Renrorix
{
    public class ClassFolder
    {
        public ClassFolder()
        {
        }

        /// <summary>
        /// Folder and file name are joined by plain concatenation, so the folder must end with a
        /// separator. For example, "C:\Data\" and "a.M5F" give the argument
        /// /select,"C:\Data\a.M5F".
        /// </summary>
        public static void ApriCartellaExplorer(string cartella, string nomefile, Button btn)
        {
            try
            {
                if (!string.IsNullOrEmpty(nomefile))
                {
                    StartProcessNewThreadNoWait("explorer ", "/select,\"" + cartella + nomefile + "\"", btn);
                }
                else
                {
                    StartProcessNewThreadNoWait("explorer", "\"" + cartella + "\"", btn);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Open folder explorer:");
            }
        }




       /// <summary>
       /// Carries the launch arguments and button to the worker thread; p is filled in there after
       /// the process starts.
       /// </summary>
       public class ProcessCallParam
        {
            public string filepath;
            public string arguments;
            public System.Diagnostics.Process p;
            public Button btn;

        }

        /// <summary>
        /// Queues the launch and returns at once; the result is false on every path.
        /// </summary>
        private static bool StartProcessNewThreadNoWait(string filepath, string arguments, Button btn)
        {
            try
            {
                ProcessCallParam cpar = new ProcessCallParam();

                cpar.filepath = filepath;
                cpar.arguments = arguments;
                cpar.btn = btn;

                //Avvia il processo
                System.Threading.ThreadPool.QueueUserWorkItem(_StartProcessNoWait, cpar);

                return false;
            }
            catch (Exception ex)
            {
            }
            return false;
        }

        private static void _StartProcessNoWait(object o)
        {
            ProcessCallParam cpar = null;

            try
            {
                cpar = (ProcessCallParam)o;

                System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo();


                // Without the shell, FileName is run directly as an executable, with the arguments
                // passed unchanged.
                info.UseShellExecute = false;
                info.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
                info.ErrorDialog = true;
                info.FileName = cpar.filepath;
                info.Arguments = cpar.arguments;

                cpar.p = System.Diagnostics.Process.Start(info);



                System.Threading.Thread.Sleep(1000);

                // Blocks the pool thread until the Explorer process exits, so the button is
                // re-enabled only afterwards.
                cpar.p.WaitForExit();
                while (cpar!=null && cpar.p.HasExited == false)
                {
                    System.Threading.Thread.Sleep(200);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "ClassExcel._StartProcessNoWait", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Runs whenever the cast succeeded, so the button is re-enabled even if the launch
                // failed.
                if (cpar != null)
                {
                    LibM5.Safe.Control.Enabled(true, cpar.btn);
                }
            }
        }

    }
}
