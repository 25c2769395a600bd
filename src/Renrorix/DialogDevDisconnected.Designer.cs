using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace Renrorix
{
    [global::Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
    public partial class DialogDevDisconnected : global::System.Windows.Forms.Form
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
        [AccessedThroughProperty("ListBox1")]
        private global::System.Windows.Forms.ListBox _ListBox1;
        [AccessedThroughProperty("Label1")]
        private global::System.Windows.Forms.Label _Label1;

        // NOTE: The following procedure is required by the Windows Form Designer
        // It can be modified using the Windows Form Designer.  
        // Do not modify it using the code editor.
        [global::System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(DialogDevDisconnected));
            this.OK_Button = new global::System.Windows.Forms.Button();
            this.ListBox1 = new global::System.Windows.Forms.ListBox();
            this.Label1 = new global::System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // OK_Button
            // 
            this.OK_Button.Anchor = (global::System.Windows.Forms.AnchorStyles)(global::System.Windows.Forms.AnchorStyles.Bottom | global::System.Windows.Forms.AnchorStyles.Right);
            this.OK_Button.Enabled = false;
            this.OK_Button.Location = new global::System.Drawing.Point(132, 115);
            this.OK_Button.Name = "OK_Button";
            this.OK_Button.Size = new global::System.Drawing.Size(67, 23);
            this.OK_Button.TabIndex = 0;
            this.OK_Button.Text = "OK";
            // 
            // ListBox1
            // 
            this.ListBox1.Anchor = (global::System.Windows.Forms.AnchorStyles)(((global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Bottom) 
            | global::System.Windows.Forms.AnchorStyles.Left) 
            | global::System.Windows.Forms.AnchorStyles.Right);
            this.ListBox1.FormattingEnabled = true;
            this.ListBox1.Location = new global::System.Drawing.Point(12, 12);
            this.ListBox1.Name = "ListBox1";
            this.ListBox1.Size = new global::System.Drawing.Size(187, 95);
            this.ListBox1.TabIndex = 1;
            // 
            // Label1
            // 
            this.Label1.AutoSize = true;
            this.Label1.Location = new global::System.Drawing.Point(12, 120);
            this.Label1.Name = "Label1";
            this.Label1.Size = new global::System.Drawing.Size(39, 13);
            this.Label1.TabIndex = 2;
            this.Label1.Text = "Label1";
            // 
            // DialogDevDisconnected
            // 
            this.AutoScaleDimensions = new global::System.Drawing.SizeF(6.0f, 13.0f);
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            this.AcceptButton = this.OK_Button;
            this.ClientSize = new global::System.Drawing.Size(211, 150);
            this.Controls.Add(this.Label1);
            this.Controls.Add(this.OK_Button);
            this.Controls.Add(this.ListBox1);
            this.FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = (global::System.Drawing.Icon)resources.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DialogDevDisconnected";
            this.StartPosition = global::System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Device disconnected";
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
        internal virtual global::System.Windows.Forms.ListBox ListBox1
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _ListBox1;
            }
            [global::System.Diagnostics.DebuggerNonUserCode()]
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler obj = ListBox1_SelectedIndexChanged;
                global::System.Windows.Forms.ListBox temp = default;
                temp = _ListBox1;
                if (temp != null)
                {
                    temp.SelectedIndexChanged -= obj;
                }

                _ListBox1 = value;
                temp = _ListBox1;
                if (temp != null)
                {
                    temp.SelectedIndexChanged += obj;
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
    }
}
