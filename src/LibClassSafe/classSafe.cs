using System;
using System.Drawing;
using System.Windows.Forms;

namespace LibClassSafe
{
    /// <summary>
    /// Thread-safe setters for controls: the work runs on the control's own thread.
    /// </summary>
    public class classSafe
    {
        /// <summary>
        /// Runs the action on the thread that owns the control; a null control, or one whose window is
        /// gone, is skipped. From another thread it is posted, not waited for: the UI thread itself
        /// waits for workers (ClassConnM5.SendAsyncWait), and a worker waiting for it would hang both.
        /// </summary>
        public static void Esegui(Control ctrl, Action action)
        {
            if (ctrl == null)
                return;
            try
            {
                // A control whose window is not made yet (a hidden one) belongs to the thread of the
                // nearest parent that has one (Mono does not look there for InvokeRequired).
                Control owner = ctrl;
                while (owner.Parent != null && !owner.IsHandleCreated)
                    owner = owner.Parent;
                if (owner.InvokeRequired)
                {
                    if (!owner.IsDisposed && owner.IsHandleCreated)
                        owner.BeginInvoke(action);
                }
                else
                    action();
            }
            catch (Exception)
            {
            }
        }

        public static void ControlText(string value, Control ctrl)
        {
            Esegui(ctrl, () => ctrl.Text = value);
        }

        public static void Image(Image value, PictureBox ctrl)
        {
            Esegui(ctrl, () => ctrl.Image = value);
        }

        public static void ChekboxCheked(bool value, CheckBox ctrl)
        {
            Esegui(ctrl, () => ctrl.Checked = value);
        }
    }
}
