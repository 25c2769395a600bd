using System;
using System.IO;
using System.Windows.Forms;

namespace Libm5Pad
{
    /// <summary>
    /// A window that shows a text file taken from the M5.
    /// </summary>
    public class FormRenrorixPad : Form
    {
        public usrM5pad UsrM5pad1 = new usrM5pad { Dock = DockStyle.Fill };

        public FormRenrorixPad()
        {
            Width = 800;
            Height = 600;
            Controls.Add(UsrM5pad1);
        }

        /// <summary>
        /// Loads the file and shows the window; it may be called from any thread: with an owner it
        /// opens on the owner's thread, without one it is shown modally on the calling thread.
        /// </summary>
        public void Mostra(Form owner)
        {
            UsrM5pad1.Carica();
            Text = Path.GetFileName(UsrM5pad1.nomefile);
            if (owner != null && owner.IsHandleCreated && owner.InvokeRequired)
                owner.BeginInvoke(new MethodInvoker(() => Show(owner)));
            else if (owner != null && owner.IsHandleCreated)
                Show(owner);
            else
                ShowDialog();
        }
    }

    /// <summary>
    /// The text of nomefile; a relative name is taken from RootFolder.
    /// </summary>
    public class usrM5pad : UserControl
    {
        public string RootFolder = "";
        public string nomefile = "";

        private readonly TextBox txt = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill, Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 9f) };

        public usrM5pad()
        {
            Controls.Add(txt);
        }

        public void Carica()
        {
            string file = Path.IsPathRooted(nomefile) ? nomefile : Path.Combine(RootFolder ?? "", nomefile);
            txt.Text = File.ReadAllText(file);
        }
    }
}
