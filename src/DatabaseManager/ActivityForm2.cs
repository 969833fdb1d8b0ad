/*
 * Shows an Activity2's parameter list as rows of name and value in a child window of the given MDI
 * parent. OnLoad sets the title from the server's host name and, for an instance, its endpoint,
 * then loads the rows. The Refresh button and F5 reload them through the same RefreshListView
 * path, which asks the activity to update its list before the view is redrawn.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Obbetec.Manager.Forms;

namespace Obbetec.DatabaseManager
{
	/// <summary>
	/// Lists the figures of a server's or an instance's activity, one row per parameter, with the
	/// group rows set apart. Loaded on open, and again by Refresh or F5.
	/// </summary>
	public class ActivityForm2 : Form
	{
		private Activity2 _activity;
		private readonly string Caption = "Current activity";
		private ListView lvParameters;
		private ColumnHeader colName;
		private ColumnHeader colValue;
		private Panel panControls;
		private Button btnRefresh;

		public ActivityForm2(Form parent, Activity2 activity)
		{
			InitializeComponent();

			MdiParent = parent;
			_activity = activity;
			Tag = _activity;
		}

		private void InitializeComponent()
		{
			this.lvParameters = new System.Windows.Forms.ListView();
			this.colName = new System.Windows.Forms.ColumnHeader();
			this.colValue = new System.Windows.Forms.ColumnHeader();
			this.panControls = new System.Windows.Forms.Panel();
			this.btnRefresh = new System.Windows.Forms.Button();
			this.panControls.SuspendLayout();
			this.SuspendLayout();
			// 
			// lvParameters
			// 
			this.lvParameters.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.colName,
			this.colValue});
			this.lvParameters.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvParameters.FullRowSelect = true;
			this.lvParameters.HideSelection = false;
			this.lvParameters.MultiSelect = false;
			this.lvParameters.Name = "lvParameters";
			this.lvParameters.TabIndex = 0;
			this.lvParameters.View = System.Windows.Forms.View.Details;
			this.lvParameters.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvParameters_KeyDown);
			// 
			// colName
			// 
			this.colName.Text = "Parameter";
			this.colName.Width = 380;
			// 
			// colValue
			// 
			this.colValue.Text = "Value";
			this.colValue.Width = 100;
			// 
			// panControls
			// 
			this.panControls.Controls.Add(this.btnRefresh);
			this.panControls.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panControls.Name = "panControls";
			this.panControls.Size = new System.Drawing.Size(496, 48);
			this.panControls.TabIndex = 1;
			// 
			// btnRefresh
			// 
			this.btnRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnRefresh.Location = new System.Drawing.Point(408, 12);
			this.btnRefresh.Name = "btnRefresh";
			this.btnRefresh.TabIndex = 0;
			this.btnRefresh.Text = "Refresh";
			this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
			// 
			// ActivityForm2
			// 
			this.ClientSize = new System.Drawing.Size(496, 446);
			this.Controls.Add(this.lvParameters);
			this.Controls.Add(this.panControls);
			this.Name = "ActivityForm2";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.WindowsDefaultBounds;
			this.panControls.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private void RefreshListView()
		{
			try
			{
				// The activity updates its list before anything is cleared, so if
				// UpdateParameterList throws, the old rows stay and the error is shown instead.
				_activity.UpdateParameterList();
				lvParameters.BeginUpdate();
				lvParameters.Items.Clear();
				foreach(ActivityParameter parameter in _activity.ParameterList)
				{
					ListViewItem item = new ListViewItem(new string[] {parameter.Name, parameter.Value});
					if(parameter.IsGroup)
					{
						item.Font = new Font(lvParameters.Font, FontStyle.Bold);
						item.BackColor = SystemColors.Control;
					}
					lvParameters.Items.Add(item);
				}
				lvParameters.EndUpdate();
			}
			catch(Exception e)
			{
				MessageDialog.ShowErrorMessage(this, e.Message);
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// A server's activity has no endpoint; an instance's adds its endpoint to the title.
			string endpoint = _activity.GetEndpoint();
			if(endpoint == string.Empty)
				Text = String.Format("{0} [{1}]", Caption, _activity.GetServer().HostName);
			else
				Text = String.Format("{0} [{1}-{2}]", Caption, _activity.GetServer().HostName, endpoint);

			RefreshListView();
		}

		private void btnRefresh_Click(object sender, EventArgs e)
		{
			RefreshListView();
		}

		private void lvParameters_KeyDown(object sender, KeyEventArgs e)
		{
			// F5 reloads only while the list view has the keyboard focus.
			if(e.KeyCode == Keys.F5)
			{
				RefreshListView();
			}
		}
	}
}
