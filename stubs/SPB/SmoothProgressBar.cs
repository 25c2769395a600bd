// Stand-in for the outside SmoothProgressBar control (SPB.dll): a small working replacement with
// only the members the project calls, written from those calls.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace SPB
{
    /// <summary>
    /// A progress bar painted with a gradient. Value may be set from any thread.
    /// </summary>
    public class SmoothProgressBar : Control
    {
        public enum SigmaMode { SigmaBell }
        public enum ColorStyle { Gradient }
        public enum StretchMode { Stretch }

        private int _value;
        private int _minimum;
        private int _maximum = 100;

        public SigmaMode BackSigmaMode { get; set; }
        public Color BarColor1 { get; set; } = Color.LightCyan;
        public Color BarColor2 { get; set; } = Color.DodgerBlue;
        public ColorStyle BarColorStyle { get; set; }
        public LinearGradientMode BarGradientMode { get; set; } = LinearGradientMode.Horizontal;
        public StretchMode BarGradientStretch { get; set; }
        public int Step { get; set; } = 10;

        public int Minimum
        {
            get { return _minimum; }
            set { _minimum = value; if (_maximum < value) _maximum = value; Value = _value; }
        }

        public int Maximum
        {
            get { return _maximum; }
            set { _maximum = value; if (_minimum > value) _minimum = value; Value = _value; }
        }

        /// <summary>Clamped to Minimum..Maximum.</summary>
        public int Value
        {
            get { return _value; }
            set
            {
                _value = Math.Max(_minimum, Math.Min(_maximum, value));
                try
                {
                    if (!InvokeRequired)
                        Invalidate();
                    else if (IsHandleCreated && !IsDisposed)
                        BeginInvoke(new MethodInvoker(Invalidate));
                }
                catch (Exception)
                {
                }
            }
        }

        public SmoothProgressBar()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        public void PerformStep()
        {
            Value = _value + Step;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int range = _maximum - _minimum;
            int width = range <= 0 ? 0 : (int)((long)(Width - 2) * (_value - _minimum) / range);
            e.Graphics.DrawRectangle(Pens.Gray, 0, 0, Width - 1, Height - 1);
            if (width <= 0 || Height <= 2)
                return;
            var bar = new Rectangle(1, 1, width, Height - 2);
            using (var brush = new LinearGradientBrush(bar, BarColor1, BarColor2, BarGradientMode))
            {
                brush.SetSigmaBellShape(0.5f);
                e.Graphics.FillRectangle(brush, bar);
            }
        }
    }
}
