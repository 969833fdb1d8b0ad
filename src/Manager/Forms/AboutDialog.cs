using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Obbetec.Manager.Forms
{
	public class AboutDialog : BaseDialog
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.PictureBox logo;
		private System.Windows.Forms.Label appTitle;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Label versionLabel;
		private System.Windows.Forms.Label version;
		private System.Windows.Forms.Label copyright;

		public AboutDialog()
		{
			InitializeComponent();
			// The resource title becomes the window caption and is copied into the bold label, and
			// the version label shows TheApp.GetVersion().
			this.Text = Obbetec.Manager.Properties.Resources.AppTitle;
			appTitle.Text = this.Text;
			version.Text = TheApp.GetVersion();
		}

		private void okButton_Click(object sender, EventArgs e)
		{
            Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.logo = new System.Windows.Forms.PictureBox();
			this.appTitle = new System.Windows.Forms.Label();
			this.okButton = new System.Windows.Forms.Button();
			this.versionLabel = new System.Windows.Forms.Label();
			this.version = new System.Windows.Forms.Label();
			this.copyright = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.logo)).BeginInit();
			this.SuspendLayout();
			// 
			// logo
			// 
			this.logo.Image = Obbetec.Manager.Properties.Resources.database_manager__32_x_32___Windows_XP_;
			this.logo.Location = new System.Drawing.Point(12, 12);
			this.logo.Name = "logo";
			this.logo.Size = new System.Drawing.Size(32, 32);
			this.logo.TabIndex = 0;
			this.logo.TabStop = false;
			// 
			// appTitle
			// 
			this.appTitle.AutoSize = true;
			this.appTitle.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.appTitle.Location = new System.Drawing.Point(50, 12);
			this.appTitle.Name = "appTitle";
			this.appTitle.Size = new System.Drawing.Size(52, 16);
			this.appTitle.TabIndex = 1;
			this.appTitle.Text = "label1";
			// 
			// okButton
			// 
			this.okButton.Location = new System.Drawing.Point(200, 83);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 2;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// versionLabel
			// 
			this.versionLabel.AutoSize = true;
			this.versionLabel.Location = new System.Drawing.Point(50, 31);
			this.versionLabel.Name = "versionLabel";
			this.versionLabel.Size = new System.Drawing.Size(42, 13);
			this.versionLabel.TabIndex = 3;
			this.versionLabel.Text = "Version";
			// 
			// version
			// 
			this.version.AutoSize = true;
			this.version.Location = new System.Drawing.Point(98, 31);
			this.version.Name = "version";
			this.version.Size = new System.Drawing.Size(35, 13);
			this.version.TabIndex = 4;
			this.version.Text = "label1";
			// 
			// copyright
			// 
			this.copyright.AutoSize = true;
			this.copyright.Location = new System.Drawing.Point(50, 44);
			this.copyright.Name = "copyright";
			this.copyright.Size = new System.Drawing.Size(182, 13);
			this.copyright.TabIndex = 5;
			this.copyright.Text = "© 2005 Obbetec. All rights reserved.";
			// 
			// AboutDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(289, 114);
			this.Controls.Add(this.copyright);
			this.Controls.Add(this.version);
			this.Controls.Add(this.versionLabel);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.appTitle);
			this.Controls.Add(this.logo);
			this.Name = "AboutDialog";
			((System.ComponentModel.ISupportInitialize)(this.logo)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
