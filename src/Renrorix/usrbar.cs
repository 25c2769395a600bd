using System.Drawing;
using System.Windows.Forms;
using LibClassSafe;
using LibCtrl;

namespace Renrorix
{
    /// <summary>
    /// The status bar at the bottom of usrRenrorix: a LED and the text of the USB modem in use
    /// (ClassGestioneUsb sets them).
    /// </summary>
    public class usrbar : UserControl
    {
        internal ClassLedCircle ledUsb = new ClassLedCircle { AllowClick = false, ColoreOn = Color.Lime, ColoreOff = Color.DarkGray, raggio = 8, Size = new Size(16, 16), Location = new Point(4, 4) };
        internal Label lblUsb = new Label { AutoSize = true, Location = new Point(24, 5), Text = "USB" };

        public usrbar()
        {
            Controls.Add(ledUsb);
            Controls.Add(lblUsb);
        }

        /// <summary>LED on with the port's name when a modem is active, off otherwise; from any thread.</summary>
        public void SetUsbStatus(bool on, string text)
        {
            classSafe.Esegui(this, () =>
            {
                ledUsb.Stato = on;
                lblUsb.Text = text;
            });
        }
    }
}
