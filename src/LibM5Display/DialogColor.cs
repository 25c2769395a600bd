/*
 * Lets the user change the display's foreground and background colours. On load it adds one button
 * per array entry; each button opens a ColorDialog and writes the chosen colour back into that
 * entry.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LibM5Display
{
    /// <summary>
    /// Edits the display's two palettes: a button per colour opens the colour chooser.
    /// </summary>
    public class DialogColor : Form
    {
        /// <summary>
        /// Must be set before the form loads. Its two arrays are edited in place, so each choice
        /// goes straight into the display's own arrays, with no OK step for the whole form.
        /// </summary>
        public usrM5Display display;

        public DialogColor()
        {
            Text = "Display colors";
            Size = new Size(420, 300);
            Load += DialogColor_Load;
        }

        private void DialogColor_Load(object sender, EventArgs e)
        {
            var pannello = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true };
            Controls.Add(pannello);
            AggiungiColori(pannello, "Fg", display.afObjColorForeground);
            AggiungiColori(pannello, "Bg", display.afObjColorBackground);
        }

        private void AggiungiColori(FlowLayoutPanel pannello, string nome, Color[] colori)
        {
            for (int i = 0; i < colori.Length; i++)
            {
                // A copy is taken on each pass because the for variable is shared by all the click
                // lambdas and would hold colori.Length by the time one of them runs.
                int indice = i;
                // The caption is white on dark colours (brightness below 0.5) and black on light
                // ones.
                var b = new Button { Text = nome + " " + i, BackColor = colori[i], ForeColor = colori[i].GetBrightness() < 0.5f ? Color.White : Color.Black, Width = 90 };
                b.Click += (s, ev) =>
                {
                    using (var dlg = new ColorDialog { Color = colori[indice] })
                    {
                        if (dlg.ShowDialog(this) == DialogResult.OK)
                        {
                            colori[indice] = dlg.Color;
                            b.BackColor = dlg.Color;
                        }
                    }
                };
                pannello.Controls.Add(b);
            }
        }
    }
}
