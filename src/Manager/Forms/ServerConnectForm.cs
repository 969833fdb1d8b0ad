/*
 * Dialog that asks for a server host name and port. On load, the host combo lists the known
 * servers' host names; picking one copies its port into the port box. OK first validates the port,
 * putting the default in place of blank text, then the host name, and only then sets the dialog
 * result. Callers read HostName and PortNumber after an OK result.
 */
using System;
using System.Drawing;
using System.Collections;

using System.ComponentModel;
using System.Windows.Forms;

using Obbetec.Manager.Forms;

namespace Obbetec.Manager.Forms
{

	public class ServerConnectForm : System.Windows.Forms.Form
	{

		/// <summary>
		/// Server objects whose order must match the combo items, since a chosen item's index is
		/// used directly as an index into this list.
		/// </summary>
		private ArrayList knownServers;

		private System.Windows.Forms.Label txtHostName;
		private System.Windows.Forms.ComboBox comboHostName;
		private System.Windows.Forms.Label txtPort;
		private System.Windows.Forms.TextBox editPort;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;

		private System.ComponentModel.Container components = null;

		public string HostName
		{
			get
			{
				return comboHostName.Text;
			}
		}

		public int PortNumber
		{
			get
			{
				// Convert.ToInt32 throws on non-numeric or out-of-range text, which OK refuses. OK
				// also puts the default in place of blank text.
				return Convert.ToInt32( editPort.Text );
			}
		}

		public ServerConnectForm( ArrayList knownServers )
		{
			InitializeComponent();
			// Prefills the port box so an untouched box already holds a valid port.
			editPort.Text = Convert.ToString( Obbetec.DatabaseManager.Globals.DefaultPortNumber );
			this.knownServers = knownServers;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
            txtHostName = new System.Windows.Forms.Label();
            comboHostName = new System.Windows.Forms.ComboBox();
            txtPort = new System.Windows.Forms.Label();
            editPort = new System.Windows.Forms.TextBox();
            btnOk = new System.Windows.Forms.Button();
            btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // txtHostName
            // 
            this.txtHostName.AutoSize = true;
            this.txtHostName.Location = new System.Drawing.Point(12, 9);
            this.txtHostName.Name = "txtHostName";
            this.txtHostName.Size = new System.Drawing.Size(63, 13);
            this.txtHostName.TabIndex = 0;
            this.txtHostName.Text = "Host Name:";
            // 
            // comboHostName
            // 
            this.comboHostName.Location = new System.Drawing.Point(15, 25);
            this.comboHostName.Name = "comboHostName";
            this.comboHostName.Size = new System.Drawing.Size(265, 21);
            this.comboHostName.TabIndex = 1;
            this.comboHostName.SelectionChangeCommitted += new System.EventHandler(this.comboHostName_SelectionChangeCommitted);
            // 
            // txtPort
            // 
            this.txtPort.AutoSize = true;
            this.txtPort.Location = new System.Drawing.Point(12, 49);
            this.txtPort.Name = "txtPort";
            this.txtPort.Size = new System.Drawing.Size(69, 13);
            this.txtPort.TabIndex = 2;
            this.txtPort.Text = "Port Number:";
            // 
            // editPort
            // 
            this.editPort.Location = new System.Drawing.Point(15, 65);
            this.editPort.Name = "editPort";
            this.editPort.Size = new System.Drawing.Size(100, 20);
            this.editPort.TabIndex = 3;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Location = new System.Drawing.Point(124, 105);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 4;
            this.btnOk.Text = "OK";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(205, 105);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            // 
            // ServerConnectForm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(292, 140);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.editPort);
            this.Controls.Add(this.txtPort);
            this.Controls.Add(this.comboHostName);
            this.Controls.Add(this.txtHostName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ServerConnectForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Connect to Server";
            this.Load += new System.EventHandler(this.ServerConnectForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion


		private void btnOk_Click( object sender, System.EventArgs e )
		{
			// Port validation runs first, even when the host name is blank, so a blank port is reset
			// to the default while the dialog stays open; a port that is not a number keeps it open.
			if( ValidatePortNumber() )
				ValidateHostName();
		}


		private void ValidateHostName()
		{
			if( comboHostName.Text.Length == 0 )
			{				
				Obbetec.DatabaseManager.Globals.ShowWarningMessage( this, "Host name can not be blank." );
				comboHostName.Select();				
			}			
			// btnOk has no DialogResult of its own: Mono starts closing a modal form as soon as its
			// DialogResult is set, so it is set only once the host name passed.
			else
				this.DialogResult = DialogResult.OK;
		}


		private bool ValidatePortNumber()
		{
			if( editPort.Text.Length == 0 )
			{
				// Blank text becomes the default port before parsing, so a blank field passes.
				editPort.Text = Convert.ToString( Obbetec.DatabaseManager.Globals.DefaultPortNumber );
			}
			int port;
			// Any text that parses as Int32 passes, e.g. -5 or 99999; text such as abc keeps the
			// dialog open.
			if( !int.TryParse( editPort.Text, out port ) )
			{
				Obbetec.DatabaseManager.Globals.ShowWarningMessage( this, "Port number is not valid." );
				editPort.Select();
				return false;
			}
			return true;
		}


		private void ServerConnectForm_Load( object sender, System.EventArgs e )
		{
			comboHostName.Items.Clear();
			for( int i=0; i < knownServers.Count; i++ )
			{
				comboHostName.Items.Add( ( knownServers[i] as Obbetec.DatabaseManager.Server ).HostName );
			}

			// Puts focus in the host combo when the dialog opens.
			comboHostName.Select();
		}


		private void comboHostName_SelectionChangeCommitted( object sender, System.EventArgs e )
		{
			// Load added the host names in knownServers order, so SelectedIndex picks the matching
			// Server.
			Obbetec.DatabaseManager.Server server = knownServers[comboHostName.SelectedIndex] as Obbetec.DatabaseManager.Server;
			editPort.Text = Convert.ToString( server.PortNumber );
		}
		
	}
}
