/*
 * A modal dialog that edits which server instances belong to a cluster. The constructor rebuilds
 * Server objects for the cluster's own server and for each known server. OnLoad then fills the
 * right list with the cluster's current members, and the left list with known servers that stand
 * alone as a one-instance cluster. The arrow buttons move entries between the two lists. Alter
 * compares the right list with the starting members and sends one "alter cluster" statement to the
 * cluster's server. clusterServers itself is never changed by the list moves, so it stays the
 * baseline for that comparison.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using Obbetec.Data;
using Obbetec.Manager.Data;
using Obbetec.Manager.Forms;

namespace Obbetec.DatabaseManager
{
	/// <summary>
	/// Summary description for ClusterForm.
	/// </summary>
	public class ClusterForm : System.Windows.Forms.Form
	{
		private Obbetec.DatabaseManager.InstanceGroup cluster;
		private System.Windows.Forms.ListBox availableServersList;
		private System.Windows.Forms.Label labelAvailableServers;
		private System.Windows.Forms.Label labelClusterServers;
		private System.Windows.Forms.ListBox clusterServersList;
		private System.Windows.Forms.Button buttonAdd;
		private System.Windows.Forms.Button buttonRemove;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonAlter;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Instance number that the cluster's server reports as its own. It is passed as the
		/// instance id when connecting to run the alter statement.
		/// </summary>
		private int currentInstance = -1;

		/// <summary>
		/// Starting members as reported by the cluster's server. Only read after the constructor,
		/// so it is the reference point for building drops and adds.
		/// </summary>
		ArrayList clusterServers;
		ArrayList knownServers;

		public ClusterForm(InstanceGroup cluster, ArrayList knownServers)
		{
			InitializeComponent();
			this.cluster = cluster;
			// A new Server is built from the label, host and port of the group's server, and its
			// MyInstance and ClusterInstances are read from it right after.
			Obbetec.Data.Server s = new Obbetec.Data.Server(cluster.Server.Label, cluster.Server.HostName, cluster.Server.PortNumber);
			currentInstance = s.MyInstance;
			clusterServers = s.ClusterInstances;
			this.knownServers = new ArrayList();
			foreach(Server knownServer in knownServers)
			{
				// Each known server is rebuilt from label, host and port, and MakeClusterList
				// queries these copies.
				this.knownServers.Add(new Obbetec.Data.Server(knownServer.Label, knownServer.HostName, knownServer.PortNumber));
			}

			// setup form properties
			StartPosition = FormStartPosition.CenterParent;
			Text = string.Format("Alter Cluster [{0}]", this.cluster.Server.Label);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.availableServersList = new System.Windows.Forms.ListBox();
			this.labelAvailableServers = new System.Windows.Forms.Label();
			this.labelClusterServers = new System.Windows.Forms.Label();
			this.clusterServersList = new System.Windows.Forms.ListBox();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.buttonRemove = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonAlter = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// availableServersList
			// 
			this.availableServersList.HorizontalScrollbar = true;
			this.availableServersList.Location = new System.Drawing.Point(8, 24);
			this.availableServersList.Name = "availableServersList";
			this.availableServersList.Size = new System.Drawing.Size(144, 160);
			this.availableServersList.TabIndex = 1;
			// 
			// labelAvailableServers
			// 
			this.labelAvailableServers.AutoSize = true;
			this.labelAvailableServers.Location = new System.Drawing.Point(8, 8);
			this.labelAvailableServers.Name = "labelAvailableServers";
			this.labelAvailableServers.Size = new System.Drawing.Size(96, 16);
			this.labelAvailableServers.TabIndex = 0;
			this.labelAvailableServers.Text = "Available Servers:";
			// 
			// labelClusterServers
			// 
			this.labelClusterServers.AutoSize = true;
			this.labelClusterServers.Location = new System.Drawing.Point(208, 8);
			this.labelClusterServers.Name = "labelClusterServers";
			this.labelClusterServers.Size = new System.Drawing.Size(135, 16);
			this.labelClusterServers.TabIndex = 4;
			this.labelClusterServers.Text = "Servers already in cluster:";
			// 
			// clusterServersList
			// 
			this.clusterServersList.HorizontalScrollbar = true;
			this.clusterServersList.Location = new System.Drawing.Point(208, 24);
			this.clusterServersList.Name = "clusterServersList";
			this.clusterServersList.Size = new System.Drawing.Size(152, 160);
			this.clusterServersList.TabIndex = 5;
			this.clusterServersList.SelectedIndexChanged += new System.EventHandler(this.clusterServersList_SelectedIndexChanged);
			// 
			// buttonAdd
			// 
			this.buttonAdd.Location = new System.Drawing.Point(168, 32);
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.Size = new System.Drawing.Size(24, 23);
			this.buttonAdd.TabIndex = 2;
			this.buttonAdd.Text = ">";
			this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
			// 
			// buttonRemove
			// 
			this.buttonRemove.Location = new System.Drawing.Point(168, 64);
			this.buttonRemove.Name = "buttonRemove";
			this.buttonRemove.Size = new System.Drawing.Size(24, 23);
			this.buttonRemove.TabIndex = 3;
			this.buttonRemove.Text = "<";
			this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(288, 208);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 7;
			this.buttonCancel.Text = "Cancel";
			// 
			// buttonAlter
			// 
			this.buttonAlter.Location = new System.Drawing.Point(208, 208);
			this.buttonAlter.Name = "buttonAlter";
			this.buttonAlter.TabIndex = 6;
			this.buttonAlter.Text = "Alter";
			this.buttonAlter.Click += new System.EventHandler(this.buttonAlter_Click);
			// 
			// ClusterForm
			// 
			this.AcceptButton = this.buttonAlter;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(368, 238);
			this.Controls.Add(this.buttonAlter);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonRemove);
			this.Controls.Add(this.buttonAdd);
			this.Controls.Add(this.clusterServersList);
			this.Controls.Add(this.labelClusterServers);
			this.Controls.Add(this.labelAvailableServers);
			this.Controls.Add(this.availableServersList);
			this.Name = "ClusterForm";
			this.Text = "ClusterForm";
			this.ResumeLayout(false);

		}
		#endregion

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);

			try
			{
				// The wait cursor covers the server queries made while filling the lists, and the
				// finally block restores it even if MakeClusterList throws.
				Cursor = Cursors.WaitCursor;

				MakeClusterList();
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		void ExecuteAlterClusterStatement(Server server, string statement, int instanceId)
		{
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				// Connects to the given server's host and port at the chosen instance id.
				string conn = Obbetec.Manager.Server.ServerClass.BuildConnectionString(server.HostName, server.PortNumber, instanceId, string.Empty);
				DataClass.Execute(conn, statement);
				// The Alter button has no DialogResult of its own: Mono starts closing a modal form
				// as soon as its DialogResult is set, so a failed statement keeps the dialog open.
				DialogResult = DialogResult.OK;
			}
			catch(Exception x)
			{
				MessageDialog.ShowErrorMessage(this, x.Message);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// Matches by MyEndpoint rather than by reference, so two separately built objects for the
		/// same instance count as the same member.
		/// </summary>
		private bool IsInstanceInCluster(ListBox list, Obbetec.Data.Server instance)
		{
			foreach(Obbetec.Data.Server listInstance in list.Items)
				if(instance.MyEndpoint == listInstance.MyEndpoint)
					return true;

			return false;
		}

		private void MakeClusterList()
		{
			// Both lists are cleared first, so calling this again rebuilds them instead of
			// appending duplicates.
			clusterServersList.Items.Clear();
			availableServersList.Items.Clear();

			foreach(Obbetec.Data.Server server in clusterServers)
				clusterServersList.Items.Add(server);

			ArrayList list;

			Obbetec.Data.Server server2;
			foreach(Obbetec.Data.Server server in knownServers)
			{
				try
				{
					// Only a known server whose cluster list has exactly one entry is offered, and
					// it is that entry that is added rather than the known server object. An
					// exception while querying one server skips just that server.
					list = server.ClusterInstances;
					if(list.Count == 1)
					{
						server2 = (Obbetec.Data.Server)list[0];
						if(!IsInstanceInCluster(clusterServersList, server2))
							availableServersList.Items.Add(server2);
					}
				}
				catch(Exception)
				{
				}
			}
		}


		#region GUI event handlers
		private void buttonAdd_Click(object sender, System.EventArgs e)
		{
			// With no selection the index is -1 and nothing moves; removing by object after adding
			// keeps both lists consistent.
			int index = availableServersList.SelectedIndex;
			if(index != -1)
			{
				Obbetec.Data.Server s = (Obbetec.Data.Server)availableServersList.Items[index];
				clusterServersList.Items.Add(s);
				availableServersList.Items.Remove(s);
			}
		}

		private void buttonRemove_Click(object sender, System.EventArgs e)
		{
			int index = clusterServersList.SelectedIndex;
			if(index != -1)
			{
				Obbetec.Data.Server s = (Obbetec.Data.Server)clusterServersList.Items[index];
				availableServersList.Items.Add(s);
				clusterServersList.Items.Remove(s);
			}
		}
		#endregion

		private void clusterServersList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(clusterServersList.SelectedIndex == -1)
			{}
		}

		/// <summary>
		/// Compares the cluster's starting members with the list now shown. A starting member
		/// missing from the list becomes a drop by the instance number this server lists for it
		/// (no query to that member, which may be down), and a listed server that was not a
		/// starting member becomes an add by endpoint. Two drops of instances 2 and 5 give
		/// "alter cluster ( drop instance 2,  drop instance 5)". When nothing differs, no statement
		/// is sent and the dialog still closes with OK.
		/// </summary>
		private void buttonAlter_Click(object sender, System.EventArgs e)
		{
			string alterStatement = string.Empty;
			foreach(Obbetec.Data.Server server in clusterServers)
			{
				if(clusterServersList.Items.IndexOf(server) == -1)
				{
					// The separator goes before every clause but the first, so the clauses end up
					// comma-joined.
					if(alterStatement != string.Empty)
						alterStatement += ", ";
					alterStatement = string.Format("{0} drop instance {1}", alterStatement, server.InstanceId);
				}
			}
			foreach(Obbetec.Data.Server server in clusterServersList.Items)
			{
				// An entry moved out and back in is the same object as in clusterServers, so it
				// yields neither a drop nor an add.
				if(clusterServers.IndexOf(server) == -1)
				{
					if(alterStatement != string.Empty)
						alterStatement += ", ";
					alterStatement = string.Format("{0} add endpoint '{1}'", alterStatement, server.MyEndpoint);
				}
			}

			if(alterStatement != string.Empty)
			{
				alterStatement = string.Format("alter cluster ({0})", alterStatement);
				ExecuteAlterClusterStatement(cluster.Server, alterStatement, currentInstance);
			}
			else
				DialogResult = DialogResult.OK;
		}
	}
}
