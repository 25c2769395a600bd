using LibClassSafe;
using WF = System.Windows.Forms;

namespace LibM5Language
{
    /// <summary>
    /// Thread-safe control text; hands on to LibClassSafe.classSafe.
    /// </summary>
    public static class Safe
    {
        public static class Control
        {
            public static void Text(string value, WF.Control ctrl)
            {
                classSafe.ControlText(value, ctrl);
            }
        }
    }
}
