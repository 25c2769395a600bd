using System.Windows.Forms;
using LibClassSafe;

namespace LibM5Display
{
    /// <summary>
    /// The display's errors: shows the last one and how many there have been.
    /// </summary>
    public class ClassErrbuff
    {
        public Label lblLastErr;
        public Label lblNumErr;
        private int _numErr;

        public void Add(string err)
        {
            int n;
            lock (this)
                n = ++_numErr;
            classSafe.ControlText(err, lblLastErr);
            classSafe.ControlText("n° errors: " + n, lblNumErr);
        }
    }
}
