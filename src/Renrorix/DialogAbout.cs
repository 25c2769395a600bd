/*
 * Shows an about dialog whose Load handler sets the title and translated captions and puts the
 * root folder path in a read-only box. It then queues thInfo on the thread pool, which fills
 * lblWin with version, user, machine and OS lines. The background is a diagonal gradient from
 * _Color1 to _Color2, and the colour setters invalidate the form so it repaints. The load, worker,
 * copy and info-button code catch exceptions and record then clear them through ProjectData, so a
 * failure leaves the dialog partly filled instead of stopping it.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;


namespace Renrorix
{
    public partial class DialogAbout
    {
        private Color _Color1;
        private Color _Color2;
        private float _ColorAngle;
        public DialogAbout() : base()
        {
            Load += DialogAbout_Load;
            _Color1 = Color.WhiteSmoke;
            _Color2 = Color.White;
            _ColorAngle = 10.0f;
            InitializeComponent();
        }
        public Color Color1
        {
            get
            {
                return _Color1;
            }

            // Invalidate forces a repaint, so OnPaintBackground redraws the gradient with the new
            // colour.
            set
            {
                _Color1 = value;
                Invalidate();
            }
        }

        public Color Color2
        {
            get
            {
                return _Color2;
            }

            set
            {
                _Color2 = value;
                Invalidate();
            }
        }

        public float ColorAngle
        {
            get
            {
                return _ColorAngle;
            }

            set
            {
                _ColorAngle = value;
                Invalidate();
            }
        }

        private void OK_Button_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void Cancel_Button_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void DialogAbout_Load(object sender, EventArgs e)
        {
            try
            {
                btnInfoMod.Visible = false;
                // The title is set before thInfo is queued because the worker builds its first
                // line from Text.
                Text = GetAppName();
                // ResizeRedraw repaints the whole area on resize, so the gradient is recomputed
                // for the new size instead of only the newly exposed strip.
                SetStyle(ControlStyles.ResizeRedraw, true);
                LibM5.Safe.Control.Text("", lblWin);
                LibM5.Safe.Control.Text(LibM5.ClassImpostazioniRenrorix.GetRootFolder(), TextBox1);
                // thInfo runs on a thread-pool thread, so Load returns and the dialog shows while
                // the system details are gathered.
                ThreadPool.QueueUserWorkItem(new WaitCallback(thInfo));
                var ls1 = LibM5Language.ClassLingua.GetTraduction("#DialogAbout", "ApplicationData");
                var ls2 = LibM5Language.ClassLingua.GetTraduction("#DialogAbout", "OK_Button");
                OK_Button.Text = ls2;
                Label1.Text = ls1;
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
        }

        public static string GetAppName()
        {
            try
            {
                return "Renrorix";
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
                return "";
            }
        }

        /// <summary>
        /// On any failure this returns an empty string, so the heading line in thInfo still forms
        /// without a version.
        /// </summary>
        public static string GetLAstVersion()
        {
            try
            {
                return My.MyProject.Application.Info.Version.ToString();
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
                return "";
            }
        }

        private void thInfo(object o)
        {
            try
            {
                // The label first shows a placeholder, which the next call replaces with the
                // heading. The remaining lines are then appended in order: user, machine, OS name
                // with bitness, OS version and installed UI culture.
                LibM5.Safe.Control.Text("...", lblWin);
                var ls1 = LibM5Language.ClassLingua.GetTraduction("#thInfo", "lblWin1");
                var ls2 = LibM5Language.ClassLingua.GetTraduction("#thInfo", "lblWin2");
                var ls3 = LibM5Language.ClassLingua.GetTraduction("#thInfo", "lblWin3");
                LibM5.Safe.Control.Text(Text + ls1 + GetLAstVersion() + "\r\n\r\n", lblWin);
                LibM5.Safe.Control.TextAdd(ls2 + My.MyProject.User.Name + "\r\n", lblWin);
                LibM5.Safe.Control.TextAdd(ls3 + Environment.MachineName + "\r\n\r\n", lblWin);
                LibM5.Safe.Control.TextAdd(My.MyProject.Computer.Info.OSFullName + " " + Get32or64bit() + "\r\n", lblWin);
                LibM5.Safe.Control.TextAdd(My.MyProject.Computer.Info.OSVersion + "\r\n", lblWin);
                LibM5.Safe.Control.TextAdd(My.MyProject.Computer.Info.InstalledUICulture.EnglishName + "\r\n", lblWin);
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                // The message is appended after whatever lines were already written, so earlier
                // details stay visible.
                LibM5.Safe.Control.TextAdd(ex.Message, lblWin);
                ProjectData.ClearProjectError();
            }
        }

        public static string Get32or64bit()
        {
            try
            {
                // IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one, so 8 * 8 = 64 gives
                // "64 bit"; this reports the process, not the OS.
                int i = checked(IntPtr.Size * 8);
                return Convert.ToString(i) + " bit";
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
                // This returns null on failure where the other helpers return an empty string; the
                // concatenation in thInfo treats null as empty.
                return null;
            }
        }

        /// <summary>
        /// Fills the rectangle sized by Width and Height, not the client size, with a
        /// BackwardDiagonal gradient. Base is not called, so the designer's BackColor is not
        /// painted here. A new brush is made on each paint and disposed after the fill.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            var g = pevent.Graphics;
            var r = new Rectangle(0, 0, Width, Height);
            var b = new System.Drawing.Drawing2D.LinearGradientBrush(r, _Color1, _Color2, System.Drawing.Drawing2D.LinearGradientMode.BackwardDiagonal);
            g.FillRectangle(b, r);
            b.Dispose();
        }

        private void TextBox1_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                // Trimmed text is copied; Clipboard.SetText throws on an empty string, which the
                // catch absorbs.
                My.MyProject.Computer.Clipboard.SetText(TextBox1.Text.Trim());
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
        }


        private void TextBox1_TextChanged(object sender, EventArgs e)
        {
        }

        private void btnInfoMod_Click(object sender, EventArgs e)
        {
            try
            {
                // The button stays disabled while the folder is resolved and the file opened, and
                // it is re-enabled after the try block whether or not an exception occurred.
                btnInfoMod.Enabled = false;
                string s = LibPaths.ClassPATH.CreaDirAppdataDownload();
                string f = My.MyProject.Computer.FileSystem.CombinePath(s, "InfoRenrorix.txt");
                // Only an existing file is started; if it is missing, the click has no visible
                // effect.
                if (My.MyProject.Computer.FileSystem.FileExists(f))
                {
                    Process.Start(f);
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }

            btnInfoMod.Enabled = true;
        }
    }
}
