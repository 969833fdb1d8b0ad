/*
 * Shows a ServerInstance's ID, endpoint and server label in read-only boxes. The boxes are filled
 * once, at construction, and nothing is written back.
 */
using System;
using System.Windows.Forms;
using Obbetec.DatabaseManager;

namespace Obbetec.Manager.Forms
{
	/// <summary>
	/// Shows a cluster instance's id, endpoint and server, read-only.
	/// </summary>
	public class InstancePropertiesForm : BaseDialog
	{
		private System.Windows.Forms.Label labelId;
		private System.Windows.Forms.TextBox editId;
		private System.Windows.Forms.Label labelEndPoint;
		private System.Windows.Forms.TextBox editEndPoint;
		private System.Windows.Forms.Label labelServer;
		private System.Windows.Forms.TextBox editServer;
		private System.Windows.Forms.Button closeButton;

		public InstancePropertiesForm(ServerInstance instance)
		{
			InitializeComponent();
			editId.Text = Convert.ToString(instance.ID);
			editEndPoint.Text = instance.EndPoint;
			editServer.Text = instance.Server.Label;
		}

		/// <summary>
		/// closeButton is both AcceptButton and CancelButton, so Enter and Esc both close the
		/// dialog with DialogResult.Cancel.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelId = new System.Windows.Forms.Label();
			this.editId = new System.Windows.Forms.TextBox();
			this.labelEndPoint = new System.Windows.Forms.Label();
			this.editEndPoint = new System.Windows.Forms.TextBox();
			this.labelServer = new System.Windows.Forms.Label();
			this.editServer = new System.Windows.Forms.TextBox();
			this.closeButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelId
			// 
			this.labelId.AutoSize = true;
			this.labelId.Location = new System.Drawing.Point(12, 15);
			this.labelId.Name = "labelId";
			this.labelId.Text = "Instance ID:";
			// 
			// editId
			// 
			this.editId.Location = new System.Drawing.Point(96, 12);
			this.editId.Name = "editId";
			this.editId.ReadOnly = true;
			this.editId.Size = new System.Drawing.Size(184, 21);
			this.editId.TabIndex = 0;
			// 
			// labelEndPoint
			// 
			this.labelEndPoint.AutoSize = true;
			this.labelEndPoint.Location = new System.Drawing.Point(12, 42);
			this.labelEndPoint.Name = "labelEndPoint";
			this.labelEndPoint.Text = "Endpoint:";
			// 
			// editEndPoint
			// 
			this.editEndPoint.Location = new System.Drawing.Point(96, 39);
			this.editEndPoint.Name = "editEndPoint";
			this.editEndPoint.ReadOnly = true;
			this.editEndPoint.Size = new System.Drawing.Size(184, 21);
			this.editEndPoint.TabIndex = 1;
			// 
			// labelServer
			// 
			this.labelServer.AutoSize = true;
			this.labelServer.Location = new System.Drawing.Point(12, 69);
			this.labelServer.Name = "labelServer";
			this.labelServer.Text = "Server:";
			// 
			// editServer
			// 
			this.editServer.Location = new System.Drawing.Point(96, 66);
			this.editServer.Name = "editServer";
			this.editServer.ReadOnly = true;
			this.editServer.Size = new System.Drawing.Size(184, 21);
			this.editServer.TabIndex = 2;
			// 
			// closeButton
			// 
			this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.closeButton.Location = new System.Drawing.Point(205, 102);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new System.Drawing.Size(75, 23);
			this.closeButton.TabIndex = 3;
			this.closeButton.Text = "Close";
			// 
			// InstancePropertiesForm
			// 
			this.AcceptButton = this.closeButton;
			this.CancelButton = this.closeButton;
			this.ClientSize = new System.Drawing.Size(292, 137);
			this.Controls.Add(this.labelId);
			this.Controls.Add(this.editId);
			this.Controls.Add(this.labelEndPoint);
			this.Controls.Add(this.editEndPoint);
			this.Controls.Add(this.labelServer);
			this.Controls.Add(this.editServer);
			this.Controls.Add(this.closeButton);
			this.Name = "InstancePropertiesForm";
			this.Text = "Instance Properties";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
