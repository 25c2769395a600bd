using System;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic.CompilerServices;
namespace Renrorix
{
    [global::Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
    public partial class DialogAbout : global::System.Windows.Forms.Form
    {
        // Form overrides dispose to clean up the component list.
        [global::System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components is object)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        // Required by the Windows Form Designer
        private System.ComponentModel.IContainer components;

        [AccessedThroughProperty("OK_Button")]
        private global::System.Windows.Forms.Button _OK_Button;
        [AccessedThroughProperty("lblWin")]
        private global::System.Windows.Forms.Label _lblWin;
        [AccessedThroughProperty("PictureBox1")]
        private global::System.Windows.Forms.PictureBox _PictureBox1;
        [AccessedThroughProperty("Panel1")]
        private global::System.Windows.Forms.Panel _Panel1;
        [AccessedThroughProperty("TextBox1")]
        private global::System.Windows.Forms.TextBox _TextBox1;
        [AccessedThroughProperty("Label1")]
        private global::System.Windows.Forms.Label _Label1;
        [AccessedThroughProperty("btnInfoMod")]
        private global::System.Windows.Forms.Button _btnInfoMod;

        // NOTE: The following procedure is required by the Windows Form Designer
        // It can be modified using the Windows Form Designer.  
        // Do not modify it using the code editor.
        [global::System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.OK_Button = new global::System.Windows.Forms.Button();
            this.lblWin = new global::System.Windows.Forms.Label();
            this.PictureBox1 = new global::System.Windows.Forms.PictureBox();
            this.Panel1 = new global::System.Windows.Forms.Panel();
            this.btnInfoMod = new global::System.Windows.Forms.Button();
            this.Label1 = new global::System.Windows.Forms.Label();
            this.TextBox1 = new global::System.Windows.Forms.TextBox();
            ((global::System.ComponentModel.ISupportInitialize)this.PictureBox1).BeginInit();
            this.Panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // OK_Button
            // 
            this.OK_Button.Anchor = (global::System.Windows.Forms.AnchorStyles)(global::System.Windows.Forms.AnchorStyles.None);
            this.OK_Button.Location = new global::System.Drawing.Point(125, 192);
            this.OK_Button.Name = "OK_Button";
            this.OK_Button.Size = new global::System.Drawing.Size(67, 23);
            this.OK_Button.TabIndex = 0;
            this.OK_Button.Text = "OK";
            // 
            // lblWin
            // 
            this.lblWin.AutoSize = true;
            this.lblWin.BackColor = global::System.Drawing.Color.Transparent;
            this.lblWin.Font = new global::System.Drawing.Font("Verdana", 9.0f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblWin.Location = new global::System.Drawing.Point(12, 10);
            this.lblWin.Name = "lblWin";
            this.lblWin.Size = new global::System.Drawing.Size(54, 14);
            this.lblWin.TabIndex = 1;
            this.lblWin.Text = "Version";
            // 
            // PictureBox1
            // 
            this.PictureBox1.Image = global::Renrorix.My.Resources.Resources.M51;
            this.PictureBox1.Location = new global::System.Drawing.Point(12, 12);
            this.PictureBox1.Name = "PictureBox1";
            this.PictureBox1.Size = new global::System.Drawing.Size(163, 218);
            this.PictureBox1.SizeMode = global::System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.PictureBox1.TabIndex = 2;
            this.PictureBox1.TabStop = false;
            // 
            // Panel1
            // 
            this.Panel1.Controls.Add(this.btnInfoMod);
            this.Panel1.Controls.Add(this.Label1);
            this.Panel1.Controls.Add(this.TextBox1);
            this.Panel1.Controls.Add(this.lblWin);
            this.Panel1.Controls.Add(this.OK_Button);
            this.Panel1.Location = new global::System.Drawing.Point(174, 12);
            this.Panel1.Name = "Panel1";
            this.Panel1.Size = new global::System.Drawing.Size(316, 218);
            this.Panel1.TabIndex = 3;
            // 
            // btnInfoMod
            // 
            this.btnInfoMod.Anchor = (global::System.Windows.Forms.AnchorStyles)(global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Right);
            this.btnInfoMod.Location = new global::System.Drawing.Point(271, 10);
            this.btnInfoMod.Name = "btnInfoMod";
            this.btnInfoMod.Size = new global::System.Drawing.Size(36, 23);
            this.btnInfoMod.TabIndex = 4;
            this.btnInfoMod.Text = "?";
            this.btnInfoMod.UseVisualStyleBackColor = true;
            this.btnInfoMod.Visible = false;
            // 
            // Label1
            // 
            this.Label1.AutoSize = true;
            this.Label1.Location = new global::System.Drawing.Point(12, 138);
            this.Label1.Name = "Label1";
            this.Label1.Size = new global::System.Drawing.Size(86, 13);
            this.Label1.TabIndex = 3;
            this.Label1.Text = "Application data:";
            // 
            // TextBox1
            // 
            this.TextBox1.Location = new global::System.Drawing.Point(9, 154);
            this.TextBox1.Multiline = true;
            this.TextBox1.Name = "TextBox1";
            this.TextBox1.ReadOnly = true;
            this.TextBox1.Size = new global::System.Drawing.Size(298, 34);
            this.TextBox1.TabIndex = 2;
            // 
            // DialogAbout
            // 
            this.AutoScaleDimensions = new global::System.Drawing.SizeF(6.0f, 13.0f);
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            this.AcceptButton = this.OK_Button;
            this.BackColor = global::System.Drawing.Color.WhiteSmoke;
            this.ClientSize = new global::System.Drawing.Size(502, 247);
            this.Controls.Add(this.Panel1);
            this.Controls.Add(this.PictureBox1);
            this.FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DialogAbout";
            this.ShowInTaskbar = false;
            this.StartPosition = global::System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Renrorix";
            ((global::System.ComponentModel.ISupportInitialize)this.PictureBox1).EndInit();
            this.Panel1.ResumeLayout(false);
            this.Panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        internal virtual global::System.Windows.Forms.Button OK_Button
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _OK_Button;
            }
            [global::System.Diagnostics.DebuggerNonUserCode()]
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler obj = OK_Button_Click;
                global::System.Windows.Forms.Button temp = default;
                temp = _OK_Button;
                if (temp != null)
                {
                    temp.Click -= obj;
                }

                _OK_Button = value;
                temp = _OK_Button;
                if (temp != null)
                {
                    temp.Click += obj;
                }
            }
        }

        internal virtual global::System.Windows.Forms.Label lblWin
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _lblWin;
            }
            [global::System.Diagnostics.DebuggerNonUserCode()]
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _lblWin = value;
            }
        }

        internal virtual global::System.Windows.Forms.PictureBox PictureBox1
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _PictureBox1;
            }
            [global::System.Diagnostics.DebuggerNonUserCode()]
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _PictureBox1 = value;
            }
        }

        internal virtual global::System.Windows.Forms.Panel Panel1
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _Panel1;
            }
            [global::System.Diagnostics.DebuggerNonUserCode()]
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _Panel1 = value;
            }
        }

        internal virtual global::System.Windows.Forms.TextBox TextBox1
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _TextBox1;
            }
            [global::System.Diagnostics.DebuggerNonUserCode()]
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                global::System.Windows.Forms.MouseEventHandler obj = TextBox1_MouseClick;
                global::System.EventHandler obj1 = TextBox1_TextChanged;
                global::System.Windows.Forms.TextBox temp = default;
                temp = _TextBox1;
                if (temp != null)
                {
                    temp.MouseClick -= obj;
                    temp.TextChanged -= obj1;
                }

                _TextBox1 = value;
                temp = _TextBox1;
                if (temp != null)
                {
                    temp.MouseClick += obj;
                    temp.TextChanged += obj1;
                }
            }
        }

        internal virtual global::System.Windows.Forms.Label Label1
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _Label1;
            }
            [global::System.Diagnostics.DebuggerNonUserCode()]
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _Label1 = value;
            }
        }

        internal virtual global::System.Windows.Forms.Button btnInfoMod
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _btnInfoMod;
            }
            [global::System.Diagnostics.DebuggerNonUserCode()]
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler obj = btnInfoMod_Click;
                global::System.Windows.Forms.Button temp = default;
                temp = _btnInfoMod;
                if (temp != null)
                {
                    temp.Click -= obj;
                }

                _btnInfoMod = value;
                temp = _btnInfoMod;
                if (temp != null)
                {
                    temp.Click += obj;
                }
            }
        }
    }
}
