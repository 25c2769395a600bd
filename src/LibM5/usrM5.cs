using System.Windows.Forms;

namespace LibM5
{
    /// <summary>
    /// The M5's link status: the RAS LED and the status label that ClassConnRas drives.
    /// </summary>
    public class usrM5 : UserControl
    {
        public LibCtrl.ClassLedCircle LedStatusRas = new LibCtrl.ClassLedCircle { Dock = DockStyle.Top, Height = 22 };
        public Label lblSts = new Label { Dock = DockStyle.Fill };

        public usrM5()
        {
            Controls.Add(lblSts);
            Controls.Add(LedStatusRas);
        }
    }
}
