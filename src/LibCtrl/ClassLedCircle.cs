/*
 * Draws a round LED, with a diameter of twice the radius and centred top to bottom, and the
 * caption to its right. Each property setter stores its value and then calls Ridisegna. Ridisegna
 * repaints at once on the control's own thread. From another thread it posts the repaint only when
 * the window exists; otherwise the value is kept and shows at the next paint. A click flips Stato
 * only when AllowClick is set.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace LibCtrl
{
    /// <summary>
    /// A round LED with a caption beside it. Worker threads set its state, so it repaints itself on
    /// its own thread.
    /// </summary>
    public class ClassLedCircle : Control
    {
        private bool _stato;
        private Color _coloreOn = Color.Lime;
        private Color _coloreOff = Color.DarkGray;
        private string _caption = "";
        private int _raggio = 8;

        public bool AllowClick { get; set; }

        public bool Stato
        {
            get { return _stato; }
            set { _stato = value; Ridisegna(); }
        }

        public Color ColoreOn
        {
            get { return _coloreOn; }
            set { _coloreOn = value; Ridisegna(); }
        }

        public Color ColoreOff
        {
            get { return _coloreOff; }
            set { _coloreOff = value; Ridisegna(); }
        }

        public string Caption
        {
            get { return _caption; }
            set { _caption = value ?? ""; Ridisegna(); }
        }

        public int raggio
        {
            get { return _raggio; }
            set { _raggio = value; Ridisegna(); }
        }

        public ClassLedCircle()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
        }

        /// <summary>
        /// An exception here, for example a control disposed between the check and BeginInvoke, is
        /// ignored, so a setter called from a worker never throws.
        /// </summary>
        private void Ridisegna()
        {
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

        protected override void OnClick(EventArgs e)
        {
            // Going through Stato repaints the LED; base.OnClick runs afterwards, so Click
            // handlers already see the new state.
            if (AllowClick)
                Stato = !Stato;
            base.OnClick(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // For example, raggio 8 and Height 30 give d=16 and y=7. If Height is under d, y stays
            // 0 and the circle is cut at the bottom. The caption box starts at d+4=20 and its
            // width is clamped at 0.
            int d = _raggio * 2;
            int y = Math.Max(0, (Height - d) / 2);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            using (var brush = new SolidBrush(_stato ? _coloreOn : _coloreOff))
                e.Graphics.FillEllipse(brush, 1, y, d, d);
            e.Graphics.DrawEllipse(Pens.Gray, 1, y, d, d);
            TextRenderer.DrawText(e.Graphics, _caption, Font, new Rectangle(d + 4, 0, Math.Max(0, Width - d - 4), Height), ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
        }
    }
}
