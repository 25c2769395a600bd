/*
 * A borderless popup list that lets the user pick one string from a list the caller supplies. The
 * caller fills l before the form loads, and Load copies it into the list box. Each time the form
 * becomes visible, the last entry is selected, which through SelectedIndexChanged also puts that
 * entry into cmd. A mouse click closes with OK; Enter or Right arrow closes with Cancel but keeps
 * cmd, while Escape clears cmd before closing with Cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;


namespace Renrorix
{
    public class DialogLastCmd : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        internal System.Windows.Forms.ListBox ListBox1;

        /// <summary>
        /// Text of the selected item; empty until a selection is made, and reset to empty by
        /// Escape.
        /// </summary>
        public string cmd;
        /// <summary>
        /// Items to show; read only once, on Load, so later changes never reach the list box.
        /// </summary>
        public List<string> l;

        const int hr = 16;

        public DialogLastCmd()
        {
            Load += Dialog2_Load;
            VisibleChanged += DialogLastCmd_VisibleChanged;
            cmd = "";
            l = new List<string>();
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private void InitializeComponent()
        {
            this.ListBox1 = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // ListBox1
            // 
            this.ListBox1.BackColor = System.Drawing.Color.FromArgb(192, 255, 255);
            this.ListBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ListBox1.FormattingEnabled = true;
            this.ListBox1.ItemHeight = 15;
            this.ListBox1.Location = new System.Drawing.Point(0, 0);
            this.ListBox1.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.ListBox1.Name = "ListBox1";
            this.ListBox1.Size = new System.Drawing.Size(116, 109);
            this.ListBox1.TabIndex = 1;
            this.ListBox1.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ListBox1_KeyUp);
            this.ListBox1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ListBox1_MouseClick);
            this.ListBox1.SelectedIndexChanged += new System.EventHandler(this.ListBox1_SelectedIndexChanged);
            // 
            // DialogLastCmd
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Blue;
            this.ClientSize = new System.Drawing.Size(116, 109);
            this.Controls.Add(this.ListBox1);
            this.Font = new System.Drawing.Font("Arial Narrow", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DialogLastCmd";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Select cmd:";
            this.ResumeLayout(false);
        }


        private void Dialog2_Load(object sender, System.EventArgs e)
        {
            try
            {
                
                
                // Any exception here is swallowed, which leaves the list empty.
                ListBox1.Items.AddRange(l.ToArray());


            }
            catch (System.Exception excep)
            {
            }

        }
        /// <summary>
        /// Shifts the form left and up by however far its bottom-right corner passes the working
        /// area. For example, X 1900 plus width 116 against a width of 1920 overflows by 96, which
        /// moves X to 1804. A corner exactly on the edge leaves the overflow at the initial -1, so
        /// the form does not move.
        /// </summary>
        public void FuoriSchermo()
        {
            try
            {
                var br = new System.Drawing.Point(Location.X + Size.Width, Location.Y + Size.Height);
                int fuoriLrg = -1;
                int fuoriH = -1;
                if (br.X > Renrorix.My.MyProject.Computer.Screen.WorkingArea.Width)
                {
                    fuoriLrg = br.X - Renrorix.My.MyProject.Computer.Screen.WorkingArea.Width;
                }
                if (br.Y > Renrorix.My.MyProject.Computer.Screen.WorkingArea.Height)
                {
                    fuoriH = br.Y - Renrorix.My.MyProject.Computer.Screen.WorkingArea.Height;
                }
                if (fuoriLrg > 0)
                {
                    Location = new System.Drawing.Point(Location.X - fuoriLrg, Location.Y);
                }
                if (fuoriH > 0)
                {
                    Location = new System.Drawing.Point(Location.X, Location.Y - fuoriH);
                }
            }
            catch (System.Exception excep)
            {
            }
        }

        private void ListBox1_KeyUp(Object sender, System.Windows.Forms.KeyEventArgs e)
        {
            try
            {
                // Returns Cancel here, but unlike Escape this leaves cmd holding the selected
                // text.
                if (e.KeyCode == System.Windows.Forms.Keys.Return | e.KeyCode == System.Windows.Forms.Keys.Right)
                {
                    DialogResult = System.Windows.Forms.DialogResult.Cancel;
                    Close();
                }
                if (e.KeyCode == System.Windows.Forms.Keys.Escape)
                {
                    cmd = "";
                    DialogResult = System.Windows.Forms.DialogResult.Cancel;
                    Close();
                }
            }
            catch (System.Exception excep)
            {
            }
        }

        private void ListBox1_MouseClick(Object eventSender, System.Windows.Forms.MouseEventArgs eventArgs)
        {
            // cmd already holds whatever SelectedIndexChanged stored for the current selection.
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        private void ListBox1_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            try
            {
                // Index -1 means nothing is selected, and the Items lookup would throw.
                if (ListBox1.SelectedIndex >= 0)
                {
                    cmd = ListBox1.Items[ListBox1.SelectedIndex].ToString();


                }


            }
            catch (System.Exception excep)
            {
            }

        }


private void DialogLastCmd_VisibleChanged( object sender, EventArgs e ) {
{
            try {
                // Selecting the last item raises SelectedIndexChanged, so cmd holds that item as
                // soon as the form is shown.
                if (Visible && ListBox1.Items.Count > 0) {
                    ListBox1.SelectedIndex = ListBox1.Items.Count - 1;
                }

            } catch (System.Exception excep) {
            }

        }
}


}
}
