using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using LibDownloadRenrorix;
using LibPaths;
using SPB;

namespace UpdateRenrorix
{
    /// <summary>
    /// The updater, started by Renrorix from the download folder once the update is downloaded:
    /// copies the newer files of ManifestRenrorix.ini from the download folder into the folder
    /// Renrorix runs from, then starts Renrorix again.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            // Renrorix closes after starting the updater; its files can be replaced once it is gone.
            foreach (Process p in Process.GetProcessesByName("Renrorix"))
                p.WaitForExit(10000);
            TextBox log = new TextBox();
            Aggiorna(log);
            Console.Write(log.Text);
            try
            {
                Process.Start(Path.Combine(ClassPATH.GetLastPathRenrorix(), "Renrorix.exe"));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// ClassAggiornAsoft's copy step. False when there was nothing to copy or the copy failed.
        /// </summary>
        public static bool Aggiorna(TextBox log)
        {
            ClassAggiornAsoft a = new ClassAggiornAsoft();
            string versione = "";
            a.GetFileListSourceFromManifestRenrorix(ref versione, log);
            if (!a.CreaListaFileDaAggiornareRenrorix(log))
                return false;
            return a.CopyFilesFromListManifest(log, new SmoothProgressBar(), new Label());
        }
    }
}
