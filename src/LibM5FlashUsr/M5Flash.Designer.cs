namespace LibM5FlashUsr
{
    partial class M5Flash
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblFile = new System.Windows.Forms.Label();
            this.txtFile = new System.Windows.Forms.TextBox();
            this.btnFile = new System.Windows.Forms.Button();
            this.lblCom = new System.Windows.Forms.Label();
            this.cmbCom = new System.Windows.Forms.ComboBox();
            this.btnStart = new System.Windows.Forms.Button();
            this.pbarFlash = new SPB.SmoothProgressBar();
            this.lblStatus = new System.Windows.Forms.Label();
            this.txtLog = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            //
            // lblFile
            //
            this.lblFile.Location = new System.Drawing.Point(4, 8);
            this.lblFile.Name = "lblFile";
            this.lblFile.Size = new System.Drawing.Size(40, 18);
            this.lblFile.Text = "File:";
            //
            // txtFile
            //
            this.txtFile.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.txtFile.Location = new System.Drawing.Point(44, 5);
            this.txtFile.Name = "txtFile";
            this.txtFile.Size = new System.Drawing.Size(188, 20);
            this.txtFile.TabIndex = 0;
            //
            // btnFile
            //
            this.btnFile.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnFile.Location = new System.Drawing.Point(236, 4);
            this.btnFile.Name = "btnFile";
            this.btnFile.Size = new System.Drawing.Size(28, 22);
            this.btnFile.TabIndex = 1;
            this.btnFile.Text = "...";
            this.btnFile.Click += new System.EventHandler(this.btnFile_Click);
            //
            // lblCom
            //
            this.lblCom.Location = new System.Drawing.Point(4, 36);
            this.lblCom.Name = "lblCom";
            this.lblCom.Size = new System.Drawing.Size(40, 18);
            this.lblCom.Text = "COM:";
            //
            // cmbCom
            //
            this.cmbCom.Location = new System.Drawing.Point(44, 33);
            this.cmbCom.Name = "cmbCom";
            this.cmbCom.Size = new System.Drawing.Size(140, 21);
            this.cmbCom.TabIndex = 2;
            //
            // btnStart
            //
            this.btnStart.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnStart.Location = new System.Drawing.Point(190, 32);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(74, 23);
            this.btnStart.TabIndex = 3;
            this.btnStart.Text = "Start";
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            //
            // pbarFlash
            //
            this.pbarFlash.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.pbarFlash.Location = new System.Drawing.Point(4, 62);
            this.pbarFlash.Name = "pbarFlash";
            this.pbarFlash.Size = new System.Drawing.Size(260, 16);
            //
            // lblStatus
            //
            this.lblStatus.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.lblStatus.Location = new System.Drawing.Point(4, 82);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(260, 18);
            //
            // txtLog
            //
            this.txtLog.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.txtLog.Location = new System.Drawing.Point(4, 104);
            this.txtLog.Multiline = true;
            this.txtLog.Name = "txtLog";
            this.txtLog.ReadOnly = true;
            this.txtLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtLog.Size = new System.Drawing.Size(260, 230);
            //
            // M5Flash
            //
            this.Controls.Add(this.lblFile);
            this.Controls.Add(this.txtFile);
            this.Controls.Add(this.btnFile);
            this.Controls.Add(this.lblCom);
            this.Controls.Add(this.cmbCom);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.pbarFlash);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.txtLog);
            this.Name = "M5Flash";
            this.Size = new System.Drawing.Size(268, 338);
            this.Load += new System.EventHandler(this.M5Flash_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblFile;
        private System.Windows.Forms.TextBox txtFile;
        private System.Windows.Forms.Button btnFile;
        private System.Windows.Forms.Label lblCom;
        private System.Windows.Forms.ComboBox cmbCom;
        private System.Windows.Forms.Button btnStart;
        private SPB.SmoothProgressBar pbarFlash;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.TextBox txtLog;
    }
}
