using System;
using System.ComponentModel;
using Microsoft.VisualBasic.CompilerServices;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;

namespace Renrorix
{
	[DesignerGenerated()]
	public sealed partial class SplashScreen1 : Form
	{

		// Form override dispose used to clean up the component list.
		[DebuggerNonUserCode()]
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

		// Required by the Windows Form Designer
		private IContainer components;

		// NOTE: The following procedure is required by the Windows Form Designer
		// It can be modified using the Windows Form Designer.  
		// Do not modify it using the code editor.
		[DebuggerStepThrough()]
		private void InitializeComponent()
		{
			this.MainLayoutPanel = new TableLayoutPanel();
			this.DetailsLayoutPanel = new TableLayoutPanel();
			this.Version = new Label();
			this.Copyright = new Label();
			this.ApplicationTitle = new Label();
			this.MainLayoutPanel.SuspendLayout();
			this.DetailsLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			//MainLayoutPanel
			this.MainLayoutPanel.BackgroundImage = My.Resources.Resources.M51;
			this.MainLayoutPanel.BackgroundImageLayout = ImageLayout.None;
			this.MainLayoutPanel.ColumnCount = 2;
			this.MainLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 163.0f));
			this.MainLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100.0f));
			this.MainLayoutPanel.Controls.Add(this.DetailsLayoutPanel, 1, 1);
			this.MainLayoutPanel.Controls.Add(this.ApplicationTitle, 1, 0);
			this.MainLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.MainLayoutPanel.Name = "MainLayoutPanel";
			this.MainLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 66.81615f));
			this.MainLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 33.18386f));
			this.MainLayoutPanel.Size = new System.Drawing.Size(415, 220);
			this.MainLayoutPanel.TabIndex = 0;
			//DetailsLayoutPanel
			this.DetailsLayoutPanel.BackColor = System.Drawing.Color.Transparent;
			this.DetailsLayoutPanel.ColumnCount = 1;
			this.DetailsLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 247.0f));
			this.DetailsLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 142.0f));
			this.DetailsLayoutPanel.Controls.Add(this.Version, 0, 0);
			this.DetailsLayoutPanel.Controls.Add(this.Copyright, 0, 1);
			this.DetailsLayoutPanel.Location = new System.Drawing.Point(166, 149);
			this.DetailsLayoutPanel.Name = "DetailsLayoutPanel";
			this.DetailsLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 33.0f));
			this.DetailsLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 33.0f));
			this.DetailsLayoutPanel.Size = new System.Drawing.Size(225, 68);
			this.DetailsLayoutPanel.TabIndex = 1;
			//Version
			this.Version.Anchor = AnchorStyles.None;
			this.Version.AutoSize = true;
			this.Version.BackColor = System.Drawing.Color.Transparent;
			this.Version.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.0f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.Version.Location = new System.Drawing.Point(63, 9);
			this.Version.Name = "Version";
			this.Version.Size = new System.Drawing.Size(120, 15);
			this.Version.TabIndex = 1;
			this.Version.Text = "Version {0}.{1}.{2}.{3}";
			//Copyright
			this.Copyright.Anchor = AnchorStyles.None;
			this.Copyright.AutoSize = true;
			this.Copyright.BackColor = System.Drawing.Color.Transparent;
			this.Copyright.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.0f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.Copyright.Location = new System.Drawing.Point(94, 43);
			this.Copyright.Name = "Copyright";
			this.Copyright.Size = new System.Drawing.Size(58, 15);
			this.Copyright.TabIndex = 2;
			this.Copyright.Text = "Copyright";
			//ApplicationTitle
			this.ApplicationTitle.Anchor = AnchorStyles.None;
			this.ApplicationTitle.AutoSize = true;
			this.ApplicationTitle.BackColor = System.Drawing.Color.Transparent;
			this.ApplicationTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 18.0f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.ApplicationTitle.Location = new System.Drawing.Point(259, 58);
			this.ApplicationTitle.Name = "ApplicationTitle";
			this.ApplicationTitle.Size = new System.Drawing.Size(59, 29);
			this.ApplicationTitle.TabIndex = 0;
			this.ApplicationTitle.Text = "Renrorix";
			this.ApplicationTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			//SplashScreen
			this.AutoScaleDimensions = new SizeF(6.0f, 13.0f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(417, 218);
			this.ControlBox = false;
			this.Controls.Add(this.MainLayoutPanel);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SplashScreen1";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.MainLayoutPanel.ResumeLayout(false);
			this.MainLayoutPanel.PerformLayout();
			this.DetailsLayoutPanel.ResumeLayout(false);
			this.DetailsLayoutPanel.PerformLayout();
			this.ResumeLayout(false);
		}

		internal Label ApplicationTitle { get; set; }

		internal Label Version { get; set; }

		internal Label Copyright { get; set; }

		internal TableLayoutPanel MainLayoutPanel { get; set; }

		internal TableLayoutPanel DetailsLayoutPanel { get; set; }
	}
}
