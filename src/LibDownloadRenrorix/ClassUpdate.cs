using System;
using System.Collections.Generic;
using System.IO;

namespace LibDownloadRenrorix
{
    /// <summary>
    /// Fetches the update from the server into the download folder: the two manifests, then the
    /// files they list.
    /// </summary>
    public class ClassUpdate
    {
        public delegate void DownLoadFilesListFinishLogSavedEventHandler(int nFilesToDownload, int NfilesDownloaded);

        /// <summary>
        /// Raised when the download has ended and its log is saved.
        /// </summary>
        public event DownLoadFilesListFinishLogSavedEventHandler DownLoadFilesListFinishLogSaved;

        private string _pathDownload;

        public ClassUpdate(string pathDownload)
        {
            _pathDownload = pathDownload;
        }

        /// <summary>
        /// The host of the url, shown while a file is fetched.
        /// </summary>
        public static string GetServerName(string url)
        {
            try
            {
                return new Uri(url).Host;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Downloads ManifestRenrorix.ini and FTDI/ManifestFtdi.ini from the server into the
        /// download folder, never from the cache. showMsgErr shows a failed download in a message
        /// box. True when both came (a manifest may be empty).
        /// </summary>
        public bool DownloadManifestRenrorixFtdi(bool showMsgErr)
        {
            string renrorix = Path.Combine(_pathDownload, "ManifestRenrorix.ini");
            string ftdi = Path.Combine(_pathDownload, "ManifestFtdi.ini");
            File.Delete(renrorix);
            File.Delete(ftdi);
            ClassNet.DownloadFile(ClassHTTP.ConnParams.FtpPath_Renrorix + "ManifestRenrorix.ini", renrorix, null, null, 0, true, showMsgErr);
            ClassNet.DownloadFile(ClassHTTP.ConnParams.FtpPath_FTDI + "ManifestFtdi.ini", ftdi, null, null, 0, true, showMsgErr);
            return File.Exists(renrorix) && File.Exists(ftdi);
        }

        /// <summary>
        /// Downloads every file of ManifestRenrorix.ini into the download folder (UpdateRenrorix.exe
        /// runs from there and copies them) and the files of ManifestFtdi.ini missing from its FTDI
        /// folder, saves LogDownload.txt there and raises DownLoadFilesListFinishLogSaved. It runs on
        /// the caller's thread; o (the thread-start argument) is not used.
        /// </summary>
        public void StartDownload(object o)
        {
            List<ClassManifest.classDataManifest> lista = new List<ClassManifest.classDataManifest>();
            string pathFtdi = Path.Combine(_pathDownload, "FTDI");
            int scaricati = 0;
            try
            {
                Directory.CreateDirectory(pathFtdi);
                ClassManifest.LoadManifestRenrorix(_pathDownload, Path.Combine(_pathDownload, "ManifestRenrorix.ini"), ref lista);
                ClassManifest.LoadManifestFtdi(pathFtdi, Path.Combine(_pathDownload, "ManifestFtdi.ini"), true, ref lista);
                foreach (ClassManifest.classDataManifest d in lista)
                {
                    int n = ClassNet.DownloadFile(d.pathSource + d.nomefileSource, Path.Combine(d.pathDest, d.nomefileSource), null, null, d.sizeByte, true, false);
                    if (n == d.sizeByte)
                        scaricati++;
                    ClassLog.Addtext(d.pathSource + d.nomefileSource + ": " + n + "/" + d.sizeByte + " bytes\r\n");
                }
            }
            catch (Exception ex)
            {
                ClassLog.Addtext("StartDownload: " + ex.Message + "\r\n");
            }
            ClassLog.Addtext("Downloaded " + scaricati + "/" + lista.Count + " files.\r\n");
            ClassLog.Save(Path.Combine(_pathDownload, "LogDownload.txt"));
            DownLoadFilesListFinishLogSaved?.Invoke(lista.Count, scaricati);
        }
    }
}
