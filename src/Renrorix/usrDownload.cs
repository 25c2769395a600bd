/*
 * A settings panel that moves the download settings between the form and
 * impostazioniRenrorix.DownloadFile, and turns them into a job. Init gives each setting a default,
 * passes it by ref to the matching loader, which may overwrite it, and then sets the radio buttons
 * and fields from the result. SaveSetting goes the other way: it turns the radio buttons into the
 * three enums, saves them along with the trimmed texts and both dates, then fills the JobFile of
 * upDownLoadFile and calls CreaJob last. Both properties must be set by the host before either
 * method is called, since both dereference them. The using aliases only shorten the nested enum
 * names.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LibM5;
using TipoDataSource = LibM5.ClassImpostazioniRenrorix.classDownloadFile.enumTipoDataSource;
using When = LibM5.ClassImpostazioniRenrorix.classDownloadFile.enumWhen;
using Today = LibM5.ClassImpostazioniRenrorix.classDownloadFile.enumToday;

namespace Renrorix
{
    /// <summary>
    /// The Datalogger settings (DownloadFiles.ini): what to take from the device (events, the
    /// datalogger's daily files, the sensor check or a file by name), which days (today or a date
    /// range; of the range the last day only or all of it) and where to save. Init shows the saved
    /// settings; SaveSetting saves them and makes the download job of upDownLoadFile from them.
    /// </summary>
    public class usrDownload : UserControl
    {
        /// <summary>
        /// Write-only from outside because of the private getter; must be set before Init or
        /// SaveSetting.
        /// </summary>
        public ClassImpostazioniRenrorix impostazioniRenrorix { private get; set; }
        public ClassUpDownLoad upDownLoadFile { private get; set; }

        internal GroupBox gbDataSource = new GroupBox { Name = "gbDataSource", Text = "Data source:", Location = new Point(6, 4), Size = new Size(280, 150) };
        internal RadioButton rbEvents = new RadioButton { Name = "rbEvents", Text = "Events", Location = new Point(10, 20), AutoSize = true, Checked = true };
        /// <summary>
        /// Unlike the other options, this box is neither loaded nor saved to the ini; only its
        /// Checked state reaches CreaJob.
        /// </summary>
        public CheckBox chkevent2 = new CheckBox { Name = "chkevent2", Text = "Events 2", Location = new Point(140, 20), AutoSize = true };
        internal RadioButton rbDatalogger = new RadioButton { Name = "rbDatalogger", Text = "Datalogger", Location = new Point(10, 46), AutoSize = true };
        internal RadioButton rbSensorVerify = new RadioButton { Name = "rbSensorVerify", Text = "Sensor verify", Location = new Point(10, 72), AutoSize = true };
        internal RadioButton rbGenericFile = new RadioButton { Name = "rbGenericFile", Text = "Generic file", Location = new Point(10, 98), AutoSize = true };
        internal TextBox txtGenericFile = new TextBox { Location = new Point(140, 96), Size = new Size(130, 22) };

        internal GroupBox gbWhen = new GroupBox { Name = "gbWhen", Text = "Date:", Location = new Point(292, 4), Size = new Size(290, 90) };
        internal RadioButton rbToday = new RadioButton { Name = "rbToday", Text = "Today", Location = new Point(10, 20), AutoSize = true, Checked = true };
        internal RadioButton rbDataRange = new RadioButton { Name = "rbDataRange", Text = "Date range", Location = new Point(10, 46), AutoSize = true };
        internal DateTimePicker dtpFrom = new DateTimePicker { Format = DateTimePickerFormat.Short, Location = new Point(120, 44), Size = new Size(75, 22) };
        internal DateTimePicker dtpTo = new DateTimePicker { Format = DateTimePickerFormat.Short, Location = new Point(205, 44), Size = new Size(75, 22) };

        /// <summary>
        /// Used only for a date range: Last keeps only the range's final day, All keeps every day
        /// from dtpFrom to dtpTo.
        /// </summary>
        internal GroupBox gbToday = new GroupBox { Name = "gbToday", Text = "Datalogger days:", Location = new Point(292, 98), Size = new Size(290, 56) };
        internal RadioButton rbLast = new RadioButton { Name = "rbLast", Text = "Last", Location = new Point(10, 22), AutoSize = true, Checked = true };
        internal RadioButton rbAll = new RadioButton { Name = "rbAll", Text = "All", Location = new Point(120, 22), AutoSize = true };

        internal Label lblSavePath = new Label { Name = "lblSavePath", Text = "Save to:", Location = new Point(8, 166), AutoSize = true };
        internal TextBox txtSavePath = new TextBox { Location = new Point(90, 163), Size = new Size(490, 22) };

        public usrDownload()
        {
            gbDataSource.Controls.AddRange(new Control[] { rbEvents, chkevent2, rbDatalogger, rbSensorVerify, rbGenericFile, txtGenericFile });
            gbWhen.Controls.AddRange(new Control[] { rbToday, rbDataRange, dtpFrom, dtpTo });
            gbToday.Controls.AddRange(new Control[] { rbLast, rbAll });
            Controls.AddRange(new Control[] { gbDataSource, gbWhen, gbToday, lblSavePath, txtSavePath });
            Size = new Size(592, 200);
        }

        /// <summary>Shows the settings of DownloadFiles.ini; what is not saved keeps its default.</summary>
        public void Init()
        {
            ClassImpostazioniRenrorix.classDownloadFile ini = impostazioniRenrorix.DownloadFile;
            // Events stays the value if the loader leaves the ref argument unchanged.
            TipoDataSource tipo = TipoDataSource.Events;
            ini.LoadTipoDataSource(ref tipo);
            // All four buttons are assigned, so a value matching none of them leaves all four
            // unchecked.
            rbEvents.Checked = tipo == TipoDataSource.Events;
            rbDatalogger.Checked = tipo == TipoDataSource.Datalogger;
            rbSensorVerify.Checked = tipo == TipoDataSource.SensorVerify;
            rbGenericFile.Checked = tipo == TipoDataSource.GenericFile;
            string s = "";
            // The text box keeps whatever it holds when the loader returns false.
            if (ini.LoadFileGeneric(ref s))
                txtGenericFile.Text = s;
            When when = When.Today;
            ini.LoadWhen(ref when);
            rbToday.Checked = when == When.Today;
            rbDataRange.Checked = when == When.DataRange;
            // Both dates start as today and keep that value unless LoadDate overwrites them.
            DateTime from = DateTime.Today, to = DateTime.Today;
            ini.LoadDate(ref from, ref to);
            dtpFrom.Value = from;
            dtpTo.Value = to;
            Today today = Today.Last;
            ini.LoadToday(ref today);
            rbLast.Checked = today == Today.Last;
            rbAll.Checked = today == Today.All;
            // The save path defaults to the user's Documents folder and is replaced only if the
            // ini holds one.
            s = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            ini.LoadPathSave(ref s);
            txtSavePath.Text = s;
        }

        /// <summary>Saves the settings and makes the download job from them.</summary>
        public void SaveSetting()
        {
            ClassImpostazioniRenrorix.classDownloadFile ini = impostazioniRenrorix.DownloadFile;
            // The checks run Datalogger, SensorVerify, GenericFile in that order; Events is the
            // fallback whenever none of those three is checked.
            TipoDataSource tipo = rbDatalogger.Checked ? TipoDataSource.Datalogger : rbSensorVerify.Checked ? TipoDataSource.SensorVerify : rbGenericFile.Checked ? TipoDataSource.GenericFile : TipoDataSource.Events;
            When when = rbDataRange.Checked ? When.DataRange : When.Today;
            Today today = rbAll.Checked ? Today.All : Today.Last;
            ini.SaveTipoDataSource(tipo);
            // The generic file name and the save path are trimmed both here and for the job, so
            // the ini and the job always hold the same value.
            ini.SaveFileGeneric(txtGenericFile.Text.Trim());
            ini.SaveWhen(when);
            ini.SaveDate(dtpFrom.Value, dtpTo.Value);
            ini.SaveToday(today);
            ini.SavePathSave(txtSavePath.Text.Trim());

            // The job object belongs to upDownLoadFile; its fields are overwritten in place, not
            // replaced.
            ClassJobFile job = upDownLoadFile.JobFile;
            job.TipoDataSource = tipo;
            job.GenericFile = txtGenericFile.Text.Trim();
            job.PathSavePc = txtSavePath.Text.Trim();
            // .Date drops any time of day from the pickers. Example: Today gives dateTo and
            // dateFrom both equal to today. A range from 1 to 5 March with Last gives 5 March to 5
            // March, and with All gives 1 March to 5 March. dateTo is read through .Value, so it
            // must have been set on the line above.
            job.dateTo = when == When.Today ? DateTime.Today : dtpTo.Value.Date;
            job.dateFrom = when == When.Today || today == Today.Last ? job.dateTo.Value : dtpFrom.Value.Date;
            // CreaJob runs after every job field is set and receives the Events 2 choice.
            job.CreaJob(chkevent2.Checked);
        }

        /// <summary>
        /// The text boxes and date pickers are not in the list, so their text is never translated.
        /// </summary>
        public void ImpostaLingua()
        {
            string capitolo = "#usrDownload.ImpostaLingua";
            foreach (Control c in new Control[] { gbDataSource, rbEvents, chkevent2, rbDatalogger, rbSensorVerify, rbGenericFile, gbWhen, rbToday, rbDataRange, gbToday, rbLast, rbAll, lblSavePath })
            {
                LibM5Language.ClassLingua.GetTraduction(capitolo, c);
            }
        }
    }
}
