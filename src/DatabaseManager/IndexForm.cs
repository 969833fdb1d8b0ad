/*
 * A modal dialog that edits one index through plain properties: the caller fills IndexName,
 * IndexType, Unique, AvailableColumns and the column and reference strings before showing it, and
 * reads them back after OK. The column and reference boxes are read-only, so they change only
 * through the two "..." pickers, which take the current comma-separated text in and write the
 * picked values back on OK. OK checks the fields in a fixed order and closes the form only when
 * every check passes.
 */
using System;
using System.Windows.Forms;
using Obbetec.Manager.Forms;
using Obbetec.Manager.Properties;

namespace Obbetec.DatabaseManager
{
	/// <summary>
	/// Edits one index of a table: its name, type, uniqueness and columns, and for a foreign key
	/// the referenced table and its columns. Column lists are comma-separated.
	/// </summary>
	public class IndexForm : System.Windows.Forms.Form
	{
		private Database _db;
		private string availableColumns = string.Empty;

		private System.Windows.Forms.Label laIndexName;
		private System.Windows.Forms.TextBox editIndexName;
		private System.Windows.Forms.Label laIndexType;
		private System.Windows.Forms.ComboBox cbIndexType;
		private System.Windows.Forms.CheckBox checkUnique;
		private System.Windows.Forms.Label laColumns;
		private System.Windows.Forms.TextBox editColumns;
		private System.Windows.Forms.Button btnColumns;
		private System.Windows.Forms.Label laReference;
		private System.Windows.Forms.TextBox editReferenceTable;
		private System.Windows.Forms.TextBox editReferenceColumns;
		private System.Windows.Forms.Button btnReference;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;

		public IndexForm(Database db)
		{
			InitializeComponent();
			_db = db;
			// The combo's entry order must follow the numeric values of Index.IndexTypes, because
			// IndexType casts SelectedIndex to the enum and back.
			cbIndexType.Items.AddRange(Index.IndexTypeNames);
		}

		private void InitializeComponent()
		{
			this.laIndexName = new System.Windows.Forms.Label();
			this.editIndexName = new System.Windows.Forms.TextBox();
			this.laIndexType = new System.Windows.Forms.Label();
			this.cbIndexType = new System.Windows.Forms.ComboBox();
			this.checkUnique = new System.Windows.Forms.CheckBox();
			this.laColumns = new System.Windows.Forms.Label();
			this.editColumns = new System.Windows.Forms.TextBox();
			this.btnColumns = new System.Windows.Forms.Button();
			this.laReference = new System.Windows.Forms.Label();
			this.editReferenceTable = new System.Windows.Forms.TextBox();
			this.editReferenceColumns = new System.Windows.Forms.TextBox();
			this.btnReference = new System.Windows.Forms.Button();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// laIndexName
			// 
			this.laIndexName.AutoSize = true;
			this.laIndexName.Location = new System.Drawing.Point(8, 11);
			this.laIndexName.Text = "Index name:";
			// 
			// editIndexName
			// 
			this.editIndexName.Location = new System.Drawing.Point(96, 8);
			this.editIndexName.Size = new System.Drawing.Size(188, 20);
			this.editIndexName.TabIndex = 0;
			// 
			// laIndexType
			// 
			this.laIndexType.AutoSize = true;
			this.laIndexType.Location = new System.Drawing.Point(8, 38);
			this.laIndexType.Text = "Index type:";
			// 
			// cbIndexType
			// 
			this.cbIndexType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbIndexType.Location = new System.Drawing.Point(96, 35);
			this.cbIndexType.Size = new System.Drawing.Size(120, 21);
			this.cbIndexType.TabIndex = 1;
			// 
			// checkUnique
			// 
			this.checkUnique.Location = new System.Drawing.Point(224, 35);
			this.checkUnique.Size = new System.Drawing.Size(64, 21);
			this.checkUnique.TabIndex = 2;
			this.checkUnique.Text = "Unique";
			// 
			// laColumns
			// 
			this.laColumns.AutoSize = true;
			this.laColumns.Location = new System.Drawing.Point(8, 65);
			this.laColumns.Text = "Columns:";
			// 
			// editColumns
			// 
			this.editColumns.Location = new System.Drawing.Point(96, 62);
			this.editColumns.ReadOnly = true;
			this.editColumns.Size = new System.Drawing.Size(152, 20);
			this.editColumns.TabIndex = 3;
			// 
			// btnColumns
			// 
			this.btnColumns.Location = new System.Drawing.Point(254, 61);
			this.btnColumns.Size = new System.Drawing.Size(30, 22);
			this.btnColumns.TabIndex = 4;
			this.btnColumns.Text = "...";
			this.btnColumns.Click += new System.EventHandler(this.btnColumns_Click);
			// 
			// laReference
			// 
			this.laReference.AutoSize = true;
			this.laReference.Location = new System.Drawing.Point(8, 92);
			this.laReference.Text = "References:";
			// 
			// editReferenceTable
			// 
			this.editReferenceTable.Location = new System.Drawing.Point(96, 89);
			this.editReferenceTable.ReadOnly = true;
			this.editReferenceTable.Size = new System.Drawing.Size(152, 20);
			this.editReferenceTable.TabIndex = 5;
			// 
			// editReferenceColumns
			// 
			this.editReferenceColumns.Location = new System.Drawing.Point(96, 115);
			this.editReferenceColumns.ReadOnly = true;
			this.editReferenceColumns.Size = new System.Drawing.Size(152, 20);
			this.editReferenceColumns.TabIndex = 6;
			// 
			// btnReference
			// 
			this.btnReference.Location = new System.Drawing.Point(254, 88);
			this.btnReference.Size = new System.Drawing.Size(30, 22);
			this.btnReference.TabIndex = 7;
			this.btnReference.Text = "...";
			this.btnReference.Click += new System.EventHandler(this.btnReference_Click);
			// 
			// btnOk
			// 
			this.btnOk.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnOk.Location = new System.Drawing.Point(128, 148);
			this.btnOk.TabIndex = 8;
			this.btnOk.Text = "OK";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(209, 148);
			this.btnCancel.TabIndex = 9;
			this.btnCancel.Text = "Cancel";
			// 
			// IndexForm
			// 
			this.AcceptButton = this.btnOk;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(292, 180);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.laIndexName, this.editIndexName, this.laIndexType, this.cbIndexType, this.checkUnique,
				this.laColumns, this.editColumns, this.btnColumns, this.laReference, this.editReferenceTable,
				this.editReferenceColumns, this.btnReference, this.btnOk, this.btnCancel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "IndexForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Index";
			this.ResumeLayout(false);
		}

		public string IndexName
		{
			get {return editIndexName.Text;}
			set {editIndexName.Text = value;}
		}

		public bool Unique
		{
			get {return checkUnique.Checked;}
			set {checkUnique.Checked = value;}
		}

		public Index.IndexTypes IndexType
		{
			get {return (Index.IndexTypes)cbIndexType.SelectedIndex;}
			set {cbIndexType.SelectedIndex = (int)value;}
		}

		/// <summary>
		/// The table's columns the picker offers, for example "a,b,c".
		/// </summary>
		public string AvailableColumns
		{
			get {return availableColumns;}
			set {availableColumns = value;}
		}

		public string SelectedColumns
		{
			get {return editColumns.Text;}
			set {editColumns.Text = value;}
		}

		public string ReferenceTable
		{
			get {return editReferenceTable.Text;}
			set {editReferenceTable.Text = value;}
		}

		public string ReferenceTableColumns
		{
			get {return editReferenceColumns.Text;}
			set {editReferenceColumns.Text = value;}
		}

		private void btnColumns_Click(object sender, EventArgs e)
		{
			ColumnsForm form = new ColumnsForm();
			// Example: AvailableColumns "a,b,c" and SelectedColumns "b" give the picker a and c on
			// its available side and b on its selected side. Names are matched exactly, so spaces
			// around commas count, and empty entries are dropped.
			string[] selected = SelectedColumns.Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries);
			foreach(string column in availableColumns.Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries))
			{
				if(Array.IndexOf(selected, column) == -1)
					form.AvailableColumns.Items.Add(column);
			}
			form.SelectedColumns.Items.AddRange(selected);
			if(form.ShowDialog(this) == DialogResult.OK)
			{
				string[] columns = new string[form.SelectedColumns.Items.Count];
				form.SelectedColumns.Items.CopyTo(columns, 0);
				// On OK the picked order is joined with plain commas; Cancel leaves the text as it
				// was.
				SelectedColumns = string.Join(",", columns);
			}
		}

		private void btnReference_Click(object sender, EventArgs e)
		{
			ReferenceForm form = new ReferenceForm(_db);
			// The reference picker gets the current table and columns and hands its choice back as
			// strings only on OK.
			form.SelectedTable = ReferenceTable;
			form.SelectedColumns = ReferenceTableColumns;
			if(form.ShowDialog(this) == DialogResult.OK)
			{
				ReferenceTable = form.SelectedTable;
				ReferenceTableColumns = form.SelectedColumns;
			}
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			string message = string.Empty;
			// The first failing check decides the message; the reference is required only when the
			// type is ForeignKey.
			if(IndexName.Length == 0)
				message = Resources.BlankIndexName;
			else if(cbIndexType.SelectedIndex == -1)
				message = Resources.BlankIndexType;
			else if(SelectedColumns.Length == 0)
				message = Resources.BlankIndexColumns;
			else if(IndexType == Index.IndexTypes.ForeignKey && (ReferenceTable.Length == 0 || ReferenceTableColumns.Length == 0))
				message = Resources.BlankIndexReference;
			// The OK button has no DialogResult of its own: Mono starts closing a modal form as soon
			// as its DialogResult is set, so it is set only once the input passed.
			if(message.Length > 0)
				MessageDialog.ShowWarningMessage(this, message);
			else
				this.DialogResult = DialogResult.OK;
		}
	}
}
