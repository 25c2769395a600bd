using System.Windows.Forms;

namespace Renrorix
{
    /// <summary>
    /// A ListView that does not flicker while ClassGestioneUsb refills it: painted double-buffered.
    /// </summary>
    public class ListViewNF : ListView
    {
        public ListViewNF()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
        }
    }
}
