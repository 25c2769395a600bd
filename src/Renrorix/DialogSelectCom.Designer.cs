namespace Renrorix
{
    public partial class DialogSelectCom
    {
        #region "codice generato da Progettazione Windows Form"

        [System.Diagnostics.DebuggerNonUserCode()]
		protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components != null) {
					components.Dispose();
				}
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {

            OK_Button = new System.Windows.Forms.Button();
            ListView1 = new System.Windows.Forms.ListView();
            lblWarn = new System.Windows.Forms.Label();
            Label1 = new System.Windows.Forms.Label();
            lblDesc = new System.Windows.Forms.Label();
            SuspendLayout();
            //
            //OK_Button
            //
            OK_Button.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
            OK_Button.Enabled = false;
            OK_Button.Location = new System.Drawing.Point(141, 136);
			OK_Button.Name = "OK_Button";
            OK_Button.Size = new System.Drawing.Size(67, 23);
			OK_Button.TabIndex = 0;
            OK_Button.Text = "OK";
            //
            //ListView1
            //
            ListView1.GridLines = true;
            ListView1.Location = new System.Drawing.Point(12, 28);
            ListView1.MultiSelect = false;
			ListView1.Name = "ListView1";
            ListView1.Size = new System.Drawing.Size(325, 88);
			ListView1.TabIndex = 44;
			ListView1.UseCompatibleStateImageBehavior = false;
			ListView1.View = System.Windows.Forms.View.List;
            //
            //lblWarn
            //
            lblWarn.AutoSize = true;
            lblWarn.ForeColor = System.Drawing.Color.Red;
            lblWarn.Location = new System.Drawing.Point(16, 119);
            lblWarn.Name = "lblWarn";
            lblWarn.Size = new System.Drawing.Size(43, 13);
            lblWarn.TabIndex = 45;
            lblWarn.Text = "lblWarn";
            //
            //Label1
            //
            Label1.AutoSize = true;
            Label1.Location = new System.Drawing.Point(16, 12);
			Label1.Name = "Label1";
			Label1.Size = new System.Drawing.Size(142, 13);
			Label1.TabIndex = 46;
			Label1.Text = "n°, COM, Ras Entry, Device:";
            //
            //lblDesc
            //
            lblDesc.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			lblDesc.AutoSize = true;
			lblDesc.ForeColor = System.Drawing.Color.Silver;
			lblDesc.Location = new System.Drawing.Point(16, 160);
            lblDesc.Name = "lblDesc";
			lblDesc.Size = new System.Drawing.Size(42, 13);
			lblDesc.TabIndex = 47;
			lblDesc.Text = "lblDesc";
            //
            //DialogSelectCom
			//
            AcceptButton = OK_Button;
            AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(349, 182);
            Controls.Add(lblDesc);
            Controls.Add(Label1);
            Controls.Add(lblWarn);
            Controls.Add(OK_Button);
            Controls.Add(ListView1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
			Name = "DialogSelectCom";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "DialogSelectCom";
            ResumeLayout(false);
            PerformLayout();
		}
        internal virtual System.Windows.Forms.Button OK_Button
        {
            get { return _OK_Button; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                System.EventHandler obj = OK_Button_Click;
                System.Windows.Forms.Button tmp = _OK_Button;
                if (tmp != null) {
					tmp.Click -= obj;
				}
                _OK_Button = value;
                tmp = _OK_Button;
                if (tmp != null) {
					tmp.Click += obj;
				}
            }
        }

        internal virtual System.Windows.Forms.ListView ListView1
        {
            get { return _ListView1; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                System.EventHandler obj = ListView1_SelectedIndexChanged;
                System.Windows.Forms.ListView tmp = _ListView1;
                if (tmp != null) {
					tmp.SelectedIndexChanged -= obj;
				}
                _ListView1 = value;
                tmp = _ListView1;
                if (tmp != null) {
					tmp.SelectedIndexChanged += obj;
				}
            }
        }

        internal virtual System.Windows.Forms.Label lblWarn
        {
            get { return _lblWarn; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set { _lblWarn = value; }
        }

        internal virtual System.Windows.Forms.Label Label1
        {
            get { return _Label1; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set { _Label1 = value; }
        }

        internal virtual System.Windows.Forms.Label lblDesc
        {
            get { return _lblDesc; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set { _lblDesc = value; }
        }

        private System.ComponentModel.IContainer components;

        [System.Runtime.CompilerServices.AccessedThroughProperty("OK_Button")]
        private System.Windows.Forms.Button _OK_Button;

        [System.Runtime.CompilerServices.AccessedThroughProperty("ListView1")]
        private System.Windows.Forms.ListView _ListView1;

        [System.Runtime.CompilerServices.AccessedThroughProperty("lblWarn")]
        private System.Windows.Forms.Label _lblWarn;

        [System.Runtime.CompilerServices.AccessedThroughProperty("Label1")]
        private System.Windows.Forms.Label _Label1;

        [System.Runtime.CompilerServices.AccessedThroughProperty("lblDesc")]
        private System.Windows.Forms.Label _lblDesc;
        #endregion
    }

}
