using System;
using System.Collections.Generic;
using System.IO;
using TipoDataSource = LibM5.ClassImpostazioniRenrorix.classDownloadFile.enumTipoDataSource;

namespace LibM5
{
    /// <summary>
    /// The download job: the files to take from the M5 (source), the MCPI command that asks the M5
    /// for each one, and the file each goes to on the PC, for the data source and date range of the
    /// download settings. The M5's files: the event log EVENTS.TXT (EVENTS2.TXT is the second one),
    /// one datalogger file per day DLyyMMdd.CSV, the sensor check SENSVER.TXT, or any file by name.
    /// A datalogger job over several days gives one PC file, the days appended in order.
    /// </summary>
    public class ClassJobFile
    {
        /// <summary>The download command: FSEND=&lt;8.3 name&gt;, answered "FT DOWNLOAD READY [n]".</summary>
        public const string CmdDownload = "FSEND=";

        public string SN = "";
        public List<string> listFilesSource = new List<string>();
        public List<string> listCmdRenrorix = new List<string>();
        /// <summary>Destinations; 'SRNUM' stands for the serial number, known only at download time.</summary>
        public List<string> listFilesDest = new List<string>();

        public TipoDataSource TipoDataSource = TipoDataSource.Events;
        public DateTime dateFrom = DateTime.Today;
        public DateTime? dateTo = DateTime.Today;
        /// <summary>The M5 file taken when the data source is GenericFile.</summary>
        public string GenericFile = "";
        public string PathSavePc = "";
        /// <summary>True: files go straight into PathSavePc; false: into a folder per serial number.</summary>
        public bool CustomConvPath = false;

        private int _nAppend;

        /// <summary>
        /// Fills the three lists from the settings above, one entry per M5 file.
        /// </summary>
        public void CreaJob(bool events2)
        {
            listFilesSource.Clear();
            listCmdRenrorix.Clear();
            listFilesDest.Clear();
            _nAppend = 0;
            if (TipoDataSource == TipoDataSource.Datalogger)
            {
                DateTime fine = (dateTo ?? dateFrom).Date;
                for (DateTime d = dateFrom.Date; d <= fine; d = d.AddDays(1))
                    listFilesSource.Add(NomeFileSorgente(d, events2));
            }
            else
            {
                listFilesSource.Add(NomeFileSorgente(dateTo, events2));
            }
            for (int i = 0; i < listFilesSource.Count; i++)
            {
                listCmdRenrorix.Add(CreaCmdNomeFileDownload(i, events2));
                listFilesDest.Add(CreaPathNomeFileDest(CustomConvPath, PathSavePc, "'SRNUM'", dateTo, events2));
            }
        }

        /// <summary>
        /// Whether the file being downloaded goes at the end of the PC file: true from the second
        /// day of a datalogger job on, so the first day replaces an older file of the same name.
        /// </summary>
        public bool AppendFile()
        {
            bool append = TipoDataSource == TipoDataSource.Datalogger && listFilesSource.Count > 1 && _nAppend > 0;
            _nAppend++;
            return append;
        }

        public string CreaCmdNomeFileDownload(int idx, bool events2)
        {
            if (idx >= 0 && idx < listFilesSource.Count)
                return CmdDownload + listFilesSource[idx];
            return CmdDownload + NomeFileSorgente(dateTo, events2);
        }

        /// <summary>
        /// &lt;PathSavePc&gt;[\&lt;SN&gt;]\&lt;SN&gt;_&lt;kind&gt;_&lt;yyyyMMdd of dateTo&gt;.&lt;ext&gt;;
        /// a generic file keeps its own name: &lt;SN&gt;_&lt;name&gt;.
        /// </summary>
        public string CreaPathNomeFileDest(bool CustomConvPath, string PathSavePc, string SN, DateTime? dateTo, bool events2)
        {
            string cartella = CustomConvPath ? PathSavePc : Path.Combine(PathSavePc, SN);
            string sorgente = NomeFileSorgente(dateTo, events2);
            string nome;
            switch (TipoDataSource)
            {
                case TipoDataSource.GenericFile:
                    nome = SN + "_" + sorgente;
                    break;
                case TipoDataSource.Datalogger:
                    nome = SN + "_DATALOG";
                    break;
                default:
                    nome = SN + "_" + Path.GetFileNameWithoutExtension(sorgente);
                    break;
            }
            if (TipoDataSource != TipoDataSource.GenericFile && dateTo.HasValue)
                nome += "_" + dateTo.Value.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
            if (TipoDataSource != TipoDataSource.GenericFile)
                nome += Path.GetExtension(sorgente);
            return Path.Combine(cartella, nome);
        }

        private string NomeFileSorgente(DateTime? giorno, bool events2)
        {
            switch (TipoDataSource)
            {
                case TipoDataSource.Datalogger:
                    return "DL" + (giorno ?? DateTime.Today).ToString("yyMMdd", System.Globalization.CultureInfo.InvariantCulture) + ".CSV";
                case TipoDataSource.SensorVerify:
                    return "SENSVER.TXT";
                case TipoDataSource.GenericFile:
                    return Path.GetFileName(GenericFile);
                default:
                    return events2 ? "EVENTS2.TXT" : "EVENTS.TXT";
            }
        }
    }
}
