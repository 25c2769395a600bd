using System.Windows.Forms;

namespace Renrorix
{
    /// <summary>
    /// The main form, which MyApplication opens; the program ends when it closes.
    /// </summary>
    public partial class FormRenrorix : Form
    {
        public FormRenrorix()
        {
            Text = "Renrorix";
            Size = new System.Drawing.Size(1024, 700);
        }
    }
}
