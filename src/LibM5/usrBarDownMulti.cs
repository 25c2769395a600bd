using System.Drawing;
using System.Windows.Forms;
using LibClassSafe;

namespace LibM5
{
    /// <summary>
    /// Progress of a download of several files: one step per file and the count of files taken.
    /// ClassUpDownLoad calls it from its worker threads, so each call runs on the control's thread.
    /// </summary>
    public class usrBarDownMulti : UserControl
    {
        private readonly ProgressBar bar = new ProgressBar { Dock = DockStyle.Fill, Minimum = 0 };
        private readonly Label lbl = new Label { Dock = DockStyle.Right, Width = 110, TextAlign = ContentAlignment.MiddleCenter };
        private int _nFiles;

        public usrBarDownMulti()
        {
            Controls.Add(bar);
            Controls.Add(lbl);
            Height = 22;
        }

        public void Init(int nFiles)
        {
            classSafe.Esegui(this, () =>
            {
                _nFiles = nFiles;
                bar.Maximum = System.Math.Max(1, nFiles);
                bar.Value = 0;
                lbl.Text = "0 / " + nFiles;
            });
        }

        /// <summary>Shows that file i (0-based) is being downloaded.</summary>
        public void NextStep(int i)
        {
            classSafe.Esegui(this, () =>
            {
                bar.Value = System.Math.Min(bar.Maximum, i + 1);
                lbl.Text = (i + 1) + " / " + _nFiles;
            });
        }

        public void Finish(int nOk)
        {
            classSafe.Esegui(this, () =>
            {
                bar.Value = bar.Maximum;
                lbl.Text = "ok " + nOk + " / " + _nFiles;
                lbl.ForeColor = nOk == _nFiles ? Color.Green : Color.Red;
            });
        }

        public void OnOff(bool visible)
        {
            classSafe.Esegui(this, () => Visible = visible);
        }
    }
}
