/*
 * Edits a server's host name and port. The parameterless constructor sets the title and the
 * Globals default port; the other constructor runs it first and then overwrites both boxes. OK
 * closes the dialog with DialogResult.OK only when ValidateInput passes.
 */
using System;
using System.Windows.Forms;
using Obbetec.DatabaseManager;

namespace Obbetec.Manager.Forms
{
	/// <summary>
	/// Asks for the host name and port of a server to register, or to change.
	/// </summary>
	public class ServerPropertiesForm : BaseDialog
	{
		private System.Windows.Forms.Label labelServerName;
		private System.Windows.Forms.TextBox editServerName;
		private System.Windows.Forms.Label labelPort;
		private System.Windows.Forms.TextBox editPort;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;

		public ServerPropertiesForm()
		{
			InitializeComponent();
			this.Text = Obbetec.Manager.Properties.Resources.ServerPropertiesFormText;
			editPort.Text = Convert.ToString(Globals.DefaultPortNumber);
		}

		public ServerPropertiesForm(string hostName, int port) : this()
		{
			editServerName.Text = hostName;
			editPort.Text = Convert.ToString(port);
		}

		private void InitializeComponent()
		{
			this.labelServerName = new System.Windows.Forms.Label();
			this.editServerName = new System.Windows.Forms.TextBox();
			this.labelPort = new System.Windows.Forms.Label();
			this.editPort = new System.Windows.Forms.TextBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelServerName
			// 
			this.labelServerName.AutoSize = true;
			this.labelServerName.Location = new System.Drawing.Point(12, 15);
			this.labelServerName.Name = "labelServerName";
			this.labelServerName.Text = "Server name:";
			// 
			// editServerName
			// 
			this.editServerName.Location = new System.Drawing.Point(96, 12);
			this.editServerName.Name = "editServerName";
			this.editServerName.Size = new System.Drawing.Size(184, 21);
			this.editServerName.TabIndex = 0;
			// 
			// labelPort
			// 
			this.labelPort.AutoSize = true;
			this.labelPort.Location = new System.Drawing.Point(12, 42);
			this.labelPort.Name = "labelPort";
			this.labelPort.Text = "Port:";
			// 
			// editPort
			// 
			this.editPort.Location = new System.Drawing.Point(96, 39);
			this.editPort.Name = "editPort";
			this.editPort.Size = new System.Drawing.Size(64, 21);
			this.editPort.TabIndex = 1;
			// 
			// okButton
			// 
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.okButton.Location = new System.Drawing.Point(124, 76);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 2;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.OKButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(205, 76);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 3;
			this.cancelButton.Text = "Cancel";
			// 
			// ServerPropertiesForm
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(292, 111);
			this.Controls.Add(this.labelServerName);
			this.Controls.Add(this.editServerName);
			this.Controls.Add(this.labelPort);
			this.Controls.Add(this.editPort);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.Name = "ServerPropertiesForm";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public string ServerName
		{
			get { return editServerName.Text; }
		}

		public int Port
		{
			// Parses the box again on each read. Convert.ToInt32 throws FormatException on
			// non-numeric text, so read Port only after the dialog closed with OK.
			get { return Convert.ToInt32(editPort.Text); }
		}

		private void OKButton_Click(object sender, EventArgs e)
		{
			// The OK button has no DialogResult of its own: Mono starts closing a modal form as soon
			// as its DialogResult is set, so it is set only once the input passed.
			if (ValidateInput())
				DialogResult = DialogResult.OK;
		}

		private bool ValidateInput()
		{
			int port;
			if (Uri.CheckHostName(editServerName.Text) == UriHostNameType.Unknown)
			{
				MessageDialog.ShowWarningMessage(this, Obbetec.Manager.Properties.Resources.ServerPropertiesFormInvalidServerName);
				SelectTextBoxControl(editServerName);
				return false;
			}
			// The range is inclusive: "0" and "65535" pass, while "70000" or "abc" is refused.
			if (!int.TryParse(editPort.Text, out port) || port < 0 || port > 65535)
			{
				MessageDialog.ShowWarningMessage(this, Obbetec.Manager.Properties.Resources.ServerPropertiesFormInvalidPort);
				SelectTextBoxControl(editPort);
				return false;
			}
			return true;
		}
	}
}
