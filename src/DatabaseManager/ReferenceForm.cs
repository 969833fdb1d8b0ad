/*
 * Dialog for choosing a reference table and an ordered set of its columns. The constructor fills
 * the table combo from the database's table list. Each change of the chosen table reloads the
 * available columns from the server catalog and empties the selected list. The arrow buttons move
 * names between the two lists. OK closes the dialog only after a table and at least one column are
 * chosen. Callers that preset the dialog must assign SelectedTable before SelectedColumns, because
 * loading a table's columns clears any selection.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;

using Obbetec.Manager.Data;
using Obbetec.Manager.Forms;


namespace Obbetec.DatabaseManager
{

	public class ReferenceForm : System.Windows.Forms.Form
	{

		/// <summary>
		/// Supplies both the table list and the server connection used for the column query; it is
		/// set once in the constructor.
		/// </summary>
		private Database _db;

		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label laReferenceTable;
		private System.Windows.Forms.ComboBox cbReferenceTable;
		private System.Windows.Forms.Label laAvailableColumns;
		private System.Windows.Forms.ListBox lbAvailableColumns;
		private System.Windows.Forms.Button btnSelectColumn;
		private System.Windows.Forms.Button btnRemoveColumn;
		private System.Windows.Forms.ListBox lbSelectedColumns;
		private System.Windows.Forms.Label laSelectedColumns;
		private System.ComponentModel.Container components = null;


		public ReferenceForm( Database db )
		{
			InitializeComponent();
			_db = db;
			// Runs after InitializeComponent because the combo it fills must already exist.
			LoadTableList();
		}


		private void LoadTableList()
		{
			ArrayList tables = _db.GetTableList();
			cbReferenceTable.Items.Clear();
			foreach( Obbetec.DatabaseManager.Table t in tables )
			{
				cbReferenceTable.Items.Add( t.Name );
			}
		}


		private void LoadTableColumns()
		{
			// Both lists are cleared, so columns chosen for the previous table are dropped on
			// every reload.
			lbAvailableColumns.Items.Clear();
			lbSelectedColumns.Items.Clear();

			// Doubles single quotes so the name stays inside the quoted literal, e.g. it's becomes
			// it''s.
			string tableName = cbReferenceTable.Text.Replace( "'", "''" );
			// Matches on table name only; the catalog join does not narrow to one catalog, so
			// same-named tables in several catalogs all contribute columns.
			string select = string.Format( "select c.name from system.syscolumns c, system.systables t, system.syscatalogs d where d.id = t.catalog_id and c.table_id = t.id and t.name = '{0}'", tableName );
			try
			{
				System.Data.DataTable dt = DataClass.Select( _db.DatabaseServer.Connection_v2, select );
				foreach( System.Data.DataRow r in dt.Rows )
				{
					lbAvailableColumns.Items.Add( r["name"].ToString() );
				}
			}
			catch( Exception x )
			{
				// On failure the available list stays empty, since it was cleared before the
				// query.
				MessageDialog.ShowErrorMessage( this, x.Message );
			}
		}


		private void SelectColumn()
		{
			Globals.MoveColumn( lbAvailableColumns, lbSelectedColumns );
		}


		private void RemoveColumn()
		{
			Globals.MoveColumn( lbSelectedColumns, lbAvailableColumns );
		}


		protected override void OnLoad( EventArgs e )
		{
			base.OnLoad( e );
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
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.laReferenceTable = new System.Windows.Forms.Label();
			this.cbReferenceTable = new System.Windows.Forms.ComboBox();
			this.laAvailableColumns = new System.Windows.Forms.Label();
			this.lbAvailableColumns = new System.Windows.Forms.ListBox();
			this.btnSelectColumn = new System.Windows.Forms.Button();
			this.btnRemoveColumn = new System.Windows.Forms.Button();
			this.lbSelectedColumns = new System.Windows.Forms.ListBox();
			this.laSelectedColumns = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// btnOk
			// 
			this.btnOk.Location = new System.Drawing.Point(144, 184);
			this.btnOk.Name = "btnOk";
			this.btnOk.TabIndex = 0;
			this.btnOk.Text = "OK";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(224, 184);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "Cancel";
			// 
			// laReferenceTable
			// 
			this.laReferenceTable.AutoSize = true;
			this.laReferenceTable.Location = new System.Drawing.Point(8, 8);
			this.laReferenceTable.Name = "laReferenceTable";
			this.laReferenceTable.Size = new System.Drawing.Size(87, 16);
			this.laReferenceTable.TabIndex = 2;
			this.laReferenceTable.Text = "Reference table:";
			// 
			// cbReferenceTable
			// 
			this.cbReferenceTable.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbReferenceTable.Location = new System.Drawing.Point(8, 24);
			this.cbReferenceTable.Name = "cbReferenceTable";
			this.cbReferenceTable.Size = new System.Drawing.Size(288, 21);
			this.cbReferenceTable.TabIndex = 3;
			this.cbReferenceTable.SelectedIndexChanged += new System.EventHandler(this.cbReferenceTable_SelectedIndexChanged);
			this.cbReferenceTable.SelectionChangeCommitted += new System.EventHandler(this.cbReferenceTable_SelectionChangeCommitted);
			// 
			// laAvailableColumns
			// 
			this.laAvailableColumns.AutoSize = true;
			this.laAvailableColumns.Location = new System.Drawing.Point(8, 56);
			this.laAvailableColumns.Name = "laAvailableColumns";
			this.laAvailableColumns.Size = new System.Drawing.Size(99, 16);
			this.laAvailableColumns.TabIndex = 4;
			this.laAvailableColumns.Text = "Available columns:";
			// 
			// lbAvailableColumns
			// 
			this.lbAvailableColumns.Location = new System.Drawing.Point(8, 72);
			this.lbAvailableColumns.Name = "lbAvailableColumns";
			this.lbAvailableColumns.Size = new System.Drawing.Size(120, 95);
			this.lbAvailableColumns.TabIndex = 5;
			// 
			// btnSelectColumn
			// 
			this.btnSelectColumn.Location = new System.Drawing.Point(136, 72);
			this.btnSelectColumn.Name = "btnSelectColumn";
			this.btnSelectColumn.Size = new System.Drawing.Size(32, 23);
			this.btnSelectColumn.TabIndex = 6;
			this.btnSelectColumn.Text = ">";
			this.btnSelectColumn.Click += new System.EventHandler(this.btnSelectColumn_Click);
			// 
			// btnRemoveColumn
			// 
			this.btnRemoveColumn.Location = new System.Drawing.Point(136, 104);
			this.btnRemoveColumn.Name = "btnRemoveColumn";
			this.btnRemoveColumn.Size = new System.Drawing.Size(32, 23);
			this.btnRemoveColumn.TabIndex = 7;
			this.btnRemoveColumn.Text = "<";
			this.btnRemoveColumn.Click += new System.EventHandler(this.btnRemoveColumn_Click);
			// 
			// lbSelectedColumns
			// 
			this.lbSelectedColumns.Location = new System.Drawing.Point(176, 72);
			this.lbSelectedColumns.Name = "lbSelectedColumns";
			this.lbSelectedColumns.Size = new System.Drawing.Size(120, 95);
			this.lbSelectedColumns.TabIndex = 8;
			// 
			// laSelectedColumns
			// 
			this.laSelectedColumns.AutoSize = true;
			this.laSelectedColumns.Location = new System.Drawing.Point(176, 56);
			this.laSelectedColumns.Name = "laSelectedColumns";
			this.laSelectedColumns.Size = new System.Drawing.Size(97, 16);
			this.laSelectedColumns.TabIndex = 9;
			this.laSelectedColumns.Text = "Selected columns:";
			// 
			// ReferenceForm
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(306, 215);
			this.Controls.Add(this.laSelectedColumns);
			this.Controls.Add(this.laAvailableColumns);
			this.Controls.Add(this.laReferenceTable);
			this.Controls.Add(this.lbSelectedColumns);
			this.Controls.Add(this.btnRemoveColumn);
			this.Controls.Add(this.btnSelectColumn);
			this.Controls.Add(this.lbAvailableColumns);
			this.Controls.Add(this.cbReferenceTable);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ReferenceForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Reference Information";
			this.ResumeLayout(false);
		}
		#endregion


		private void cbReferenceTable_SelectionChangeCommitted( object sender, System.EventArgs e )
		{
	
		}


		private void btnSelectColumn_Click( object sender, System.EventArgs e )
		{
			SelectColumn();
		}


		private void btnRemoveColumn_Click( object sender, System.EventArgs e )
		{
			RemoveColumn();
		}


		private void cbReferenceTable_SelectedIndexChanged( object sender, System.EventArgs e )
		{
			// Fires for user and programmatic changes alike, including the SelectedTable setter.
			LoadTableColumns();
		}


		private void btnOk_Click( object sender, System.EventArgs e )
		{
			// The OK button has no DialogResult of its own: Mono starts closing a modal form as soon
			// as its DialogResult is set, so it is set only once the input passed.
			if( ValidateInput() )
			{
				// Reached only when ValidateInput passed; setting DialogResult closes the modal
				// form.
				DialogResult = DialogResult.OK;
			}
		}


		public string SelectedTable
		{
			get 
			{ 
				// Precondition: a table must be selected, otherwise SelectedItem is null and
				// ToString throws.
				return cbReferenceTable.SelectedItem.ToString(); 
			}
			set 
			{ 
				// Needs an exact match among the loaded names; an unknown name leaves the current
				// selection and lists as they were.
				int index = cbReferenceTable.Items.IndexOf( value );
				if( index != -1 )
				{
					cbReferenceTable.SelectedIndex = index;
					LoadTableColumns();
				}
			}
		}

		
		public string SelectedColumns
		{
			get
			{
				// Joins names in list order with commas, e.g. id and name give "id,name"; an empty
				// list gives an empty string.
				string res = string.Empty;
				foreach( string column in lbSelectedColumns.Items )
				{
					if( res != string.Empty )
					{
						res += ",";
					}
					res += column;
				}

				return res;
			}
			set
			{
				// Splitting "id,,name" yields id, an empty entry and name; the empty entry is
				// skipped. A name is added to the selected list even when the available list lacks
				// it.
				string[] columns = value.Split( ',' );
				foreach( string column in columns )
				{
					if( column != string.Empty )
					{
						lbSelectedColumns.Items.Add( column );
						int index = lbAvailableColumns.Items.IndexOf( column );
						if( index != -1 )
						{
							lbAvailableColumns.Items.RemoveAt( index );
						}
					}
				}
			}
		}
		
		
		private bool ValidateInput()
		{
			// The table is checked first, so only one warning is shown per click.
			if( !CheckForReferenceTable() )
			{
				return false;
			}

			if( !CheckForSelectedColumns() )
			{
				return false;
			}



			return true;
		}


		private bool CheckForReferenceTable()
		{
			if( cbReferenceTable.SelectedIndex == -1 )
			{
				MessageDialog.ShowWarningMessage( this, "The reference table name is not selected." );
				// Moves focus to the combo so the user can correct it straight away.
				cbReferenceTable.Select();
				return false;
			}

			return true;
		}


		private bool CheckForSelectedColumns()
		{
			if( lbSelectedColumns.Items.Count == 0 )
			{
				MessageDialog.ShowWarningMessage( this, "Select at least one table's column." );
				return false;
			}

			return true;
		}
	}
}
