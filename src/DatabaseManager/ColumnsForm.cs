/*
 * Runs a fixed tool-window dialog that moves column names between an Available list and a Selected
 * list, using the > and < buttons. Callers fill the lists and read the result through
 * AvailableColumns and SelectedColumns. Escape closes the dialog with Cancel and Enter closes it
 * with OK.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Obbetec.DatabaseManager
{
	public class ColumnsForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox listBoxAvailableColumns;
		private System.Windows.Forms.ListBox listBoxSelectedColumns;
		private System.Windows.Forms.Button buttonAddColumn;
		private System.Windows.Forms.Button buttonRemoveColumn;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.ComponentModel.Container components = null;

		public ColumnsForm()
		{
			InitializeComponent();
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

		private void InitializeComponent()
		{
			this.listBoxAvailableColumns = new System.Windows.Forms.ListBox();
			this.listBoxSelectedColumns = new System.Windows.Forms.ListBox();
			this.buttonAddColumn = new System.Windows.Forms.Button();
			this.buttonRemoveColumn = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// listBoxAvailableColumns
			// 
			this.listBoxAvailableColumns.Location = new System.Drawing.Point(8, 24);
			this.listBoxAvailableColumns.Name = "listBoxAvailableColumns";
			this.listBoxAvailableColumns.Size = new System.Drawing.Size(120, 121);
			this.listBoxAvailableColumns.TabIndex = 0;
			// 
			// listBoxSelectedColumns
			// 
			this.listBoxSelectedColumns.Location = new System.Drawing.Point(176, 24);
			this.listBoxSelectedColumns.Name = "listBoxSelectedColumns";
			this.listBoxSelectedColumns.Size = new System.Drawing.Size(120, 121);
			this.listBoxSelectedColumns.TabIndex = 1;
			// 
			// buttonAddColumn
			// 
			this.buttonAddColumn.Location = new System.Drawing.Point(136, 24);
			this.buttonAddColumn.Name = "buttonAddColumn";
			this.buttonAddColumn.Size = new System.Drawing.Size(32, 23);
			this.buttonAddColumn.TabIndex = 2;
			this.buttonAddColumn.Text = ">";
			this.buttonAddColumn.Click += new System.EventHandler(this.buttonAddColumn_Click);
			// 
			// buttonRemoveColumn
			// 
			this.buttonRemoveColumn.Location = new System.Drawing.Point(136, 56);
			this.buttonRemoveColumn.Name = "buttonRemoveColumn";
			this.buttonRemoveColumn.Size = new System.Drawing.Size(32, 23);
			this.buttonRemoveColumn.TabIndex = 3;
			this.buttonRemoveColumn.Text = "<";
			this.buttonRemoveColumn.Click += new System.EventHandler(this.buttonRemoveColumn_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(50, 16);
			this.label1.TabIndex = 4;
			this.label1.Text = "Available";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(176, 8);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(48, 16);
			this.label2.TabIndex = 5;
			this.label2.Text = "Selected";
			// 
			// ColumnsForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(306, 162);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonRemoveColumn);
			this.Controls.Add(this.buttonAddColumn);
			this.Controls.Add(this.listBoxSelectedColumns);
			this.Controls.Add(this.listBoxAvailableColumns);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ColumnsForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Columns";
			this.ResumeLayout(false);

		}

		#region properties

		public ListBox AvailableColumns
		{
			get {return listBoxAvailableColumns;}
		}

		public ListBox SelectedColumns
		{
			get {return listBoxSelectedColumns;}
		}

		#endregion

		#region overrides

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown (e);
			// The form sees these keys even when a list box has focus because InitializeComponent
			// sets KeyPreview to true.
			if(e.KeyCode == Keys.Escape)
			{
				this.DialogResult = DialogResult.Cancel;
				this.Close();
			}
			else if(e.KeyCode == Keys.Enter)
			{
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}
		#endregion

		private void buttonAddColumn_Click(object sender, EventArgs e)
		{
			// SelectedIndex is -1 when nothing is selected, and then the click does nothing.
			int idx = listBoxAvailableColumns.SelectedIndex;
			if(idx != -1)
			{
				string columnName = listBoxAvailableColumns.Items[idx].ToString();
				// The name is appended at the end of the target list, so the lists do not keep
				// their original order.
				listBoxSelectedColumns.Items.Add(columnName);
				// Remove takes out the first item equal to the name, so with duplicate names that
				// may not be the selected row.
				listBoxAvailableColumns.Items.Remove(columnName);
			}
		}

		private void buttonRemoveColumn_Click(object sender, EventArgs e)
		{
			int idx = listBoxSelectedColumns.SelectedIndex;
			if(idx != -1)
			{
				string columnName = listBoxSelectedColumns.Items[idx].ToString();
				listBoxSelectedColumns.Items.Remove(columnName);
				listBoxAvailableColumns.Items.Add(columnName);
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
		}
    }
}
