/*
 * A tab of buttons that turns each click into an event carrying the clicked button, which is
 * disabled first so that whoever handles the event can enable it again. The three save buttons go
 * through Salva, which passes the folder from ClassConfigFiles.CreatePath and the state of
 * chkShow. The load button first asks for a file in that same folder and raises BtnLoadFile only
 * when the dialog returns OK. The hidden-configuration button passes only itself. Nothing in this
 * file enables a button again, so with no handler attached a clicked button stays disabled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SPB;

namespace Renrorix
{
    /// <summary>
    /// The Config. Files tab: save the device's configuration list (CFLST), function list (FSLST)
    /// or quick start list (QSLST) into the ConfigFiles folder, show the hidden configuration list
    /// (HFLST), or load a list file and send it. Each button is disabled and handed on with its
    /// event; ClassConfigFiles enables it again when the job ends. pbarTot and lblcmdTot show the
    /// progress of a send.
    /// </summary>
    public class usrConfigFile : UserControl
    {
        /// <summary>
        /// The Button argument is the button that raised the event, already disabled; path is the
        /// folder from CreatePath or the chosen file, and show is chkShow.Checked at the moment of
        /// the click.
        /// </summary>
        public delegate void BtnSaveConfEventHandler(Button btn, string path, bool show);
        public delegate void BtnLoadFileEventHandler(Button btn, string filename, bool show);
        public delegate void BtnShowHiddenConfEventHandler(Button btn);

        /// <summary>
        /// The three save events share one delegate type, so Salva can raise any of them when
        /// handed the event field.
        /// </summary>
        public event BtnSaveConfEventHandler BtnSaveConf;
        public event BtnSaveConfEventHandler BtnSaveFuncList;
        public event BtnSaveConfEventHandler BtnSaveQuickStartFuncList;
        public event BtnLoadFileEventHandler BtnLoadFile;
        public event BtnShowHiddenConfEventHandler BtnShowHiddenConf;

        /// <summary>
        /// Every control is built in a field initializer with a fixed position and size; the
        /// constructor only places them in their parents.
        /// </summary>
        internal Button btnSaveConf = new Button { Name = "btnSaveConf", Text = "Save configuration (CFLST)", Location = new Point(8, 8), Size = new Size(230, 30) };
        internal Button btnSaveFuncList = new Button { Name = "btnSaveFuncList", Text = "Save function list (FSLST)", Location = new Point(8, 42), Size = new Size(230, 30) };
        internal Button btnSaveQuickStartFuncList = new Button { Name = "btnSaveQuickStartFuncList", Text = "Save quick start list (QSLST)", Location = new Point(8, 76), Size = new Size(230, 30) };
        internal Button btnLoadFile = new Button { Name = "btnLoadFile", Text = "Load file and send", Location = new Point(250, 8), Size = new Size(230, 30) };
        internal CheckBox chkShow = new CheckBox { Name = "chkShow", Text = "Show the list", Location = new Point(8, 112), AutoSize = true, Checked = true };
        internal Label lblPath = new Label { Location = new Point(8, 138), AutoSize = true, ForeColor = Color.Gray };
        /// <summary>
        /// pbarTot starts hidden and lblcmdTot empty; nothing in this file changes them, which is
        /// why they are public.
        /// </summary>
        public SmoothProgressBar pbarTot = new SmoothProgressBar { Location = new Point(250, 46), Size = new Size(230, 13), Visible = false };
        public Label lblcmdTot = new Label { Location = new Point(250, 64), AutoSize = true, Text = "" };
        public GroupBox gprxHiddenConfList = new GroupBox { Name = "gprxHiddenConfList", Text = "Hidden configuration", Location = new Point(500, 2), Size = new Size(250, 64) };
        internal Button btnShowHiddenConf = new Button { Name = "btnShowHiddenConf", Text = "Show hidden configuration", Location = new Point(10, 22), Size = new Size(230, 30) };

        public usrConfigFile()
        {
            gprxHiddenConfList.Controls.Add(btnShowHiddenConf);
            Controls.AddRange(new Control[] { btnSaveConf, btnSaveFuncList, btnSaveQuickStartFuncList, btnLoadFile, chkShow, lblPath, pbarTot, lblcmdTot, gprxHiddenConfList });
            Size = new Size(760, 160);
            // The label shows the folder as CreatePath gives it at construction; each save and the
            // load dialog call CreatePath again instead of reading this text.
            lblPath.Text = ClassConfigFiles.CreatePath();
            // The event field is read inside the lambda, so it is read at click time and handlers
            // attached after construction are still raised.
            btnSaveConf.Click += (s, e) => Salva(btnSaveConf, BtnSaveConf);
            btnSaveFuncList.Click += (s, e) => Salva(btnSaveFuncList, BtnSaveFuncList);
            btnSaveQuickStartFuncList.Click += (s, e) => Salva(btnSaveQuickStartFuncList, BtnSaveQuickStartFuncList);
            btnShowHiddenConf.Click += (s, e) =>
            {
                // Disabling before the invoke means a second click cannot raise the event again
                // while the first job is still running.
                btnShowHiddenConf.Enabled = false;
                BtnShowHiddenConf?.Invoke(btnShowHiddenConf);
            };
            btnLoadFile.Click += btnLoadFile_Click;
        }

        private void Salva(Button btn, BtnSaveConfEventHandler evento)
        {
            btn.Enabled = false;
            evento?.Invoke(btn, ClassConfigFiles.CreatePath(), chkShow.Checked);
        }

        /// <summary>
        /// If the dialog is cancelled, the button stays enabled and no event is raised.
        /// </summary>
        private void btnLoadFile_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.InitialDirectory = ClassConfigFiles.CreatePath();
                dlg.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    btnLoadFile.Enabled = false;
                    BtnLoadFile?.Invoke(btnLoadFile, dlg.FileName, chkShow.Checked);
                }
            }
        }

        /// <summary>
        /// Translates the listed controls under one chapter name; lblPath, pbarTot and lblcmdTot
        /// are not in the list and keep the text set in code.
        /// </summary>
        public void ImpostaLingua()
        {
            string capitolo = "#usrConfigFile.ImpostaLingua";
            foreach (Control c in new Control[] { btnSaveConf, btnSaveFuncList, btnSaveQuickStartFuncList, btnLoadFile, chkShow, gprxHiddenConfList, btnShowHiddenConf })
            {
                LibM5Language.ClassLingua.GetTraduction(capitolo, c);
            }
        }
    }
}
