using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Obbetec.DatabaseManager
{
	public class DatabaseForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label txtDatabaseName;
		private System.Windows.Forms.TextBox editDatabaseName;
		private System.Windows.Forms.Label txtPath;
		private System.Windows.Forms.TextBox editPath;
		private System.Windows.Forms.Label txtLocale;
		private System.Windows.Forms.TextBox editLocale;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		private System.ComponentModel.Container components = null;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="DatabaseForm"/> class.
		/// </summary>
		/// <param name="readOnly">if set to <c>true</c> [read only].</param>
		public DatabaseForm(bool readOnly)
		{
			InitializeComponent();
			// The default locale shows until a caller sets Locale.
			editLocale.Text = Convert.ToString(Globals.DefaultDatabaseLocale);
			editDatabaseName.ReadOnly = readOnly;
			// The path is never editable here, whatever readOnly is; it changes only through the
			// Path property.
			editPath.ReadOnly = true;
			editLocale.ReadOnly = readOnly;
			if (readOnly)
			{
				btnOk.Visible = false;
				btnCancel.Text = "Close";
				// With OK hidden, Enter closes the dialog through the Close button instead.
				this.AcceptButton = btnCancel;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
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
			this.txtDatabaseName = new System.Windows.Forms.Label();
			this.editDatabaseName = new System.Windows.Forms.TextBox();
			this.txtPath = new System.Windows.Forms.Label();
			this.editPath = new System.Windows.Forms.TextBox();
			this.txtLocale = new System.Windows.Forms.Label();
			this.editLocale = new System.Windows.Forms.TextBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// txtDatabaseName
			// 
			this.txtDatabaseName.AutoSize = true;
			this.txtDatabaseName.Location = new System.Drawing.Point(8, 8);
			this.txtDatabaseName.Name = "txtDatabaseName";
			this.txtDatabaseName.Size = new System.Drawing.Size(89, 16);
			this.txtDatabaseName.TabIndex = 0;
			this.txtDatabaseName.Text = "Database Name:";
			// 
			// editDatabaseName
			// 
			this.editDatabaseName.Location = new System.Drawing.Point(8, 24);
			this.editDatabaseName.Name = "editDatabaseName";
			this.editDatabaseName.Size = new System.Drawing.Size(272, 20);
			this.editDatabaseName.TabIndex = 1;
			this.editDatabaseName.Text = "";
			// 
			// txtPath
			// 
			this.txtPath.AutoSize = true;
			this.txtPath.Location = new System.Drawing.Point(8, 48);
			this.txtPath.Name = "txtPath";
			this.txtPath.Size = new System.Drawing.Size(27, 16);
			this.txtPath.TabIndex = 2;
			this.txtPath.Text = "Path";
			// 
			// editPath
			// 
			this.editPath.Location = new System.Drawing.Point(8, 64);
			this.editPath.Name = "editPath";
			this.editPath.Size = new System.Drawing.Size(272, 20);
			this.editPath.TabIndex = 3;
			this.editPath.Text = "";
			// 
			// txtLocale
			// 
			this.txtLocale.AutoSize = true;
			this.txtLocale.Location = new System.Drawing.Point(8, 88);
			this.txtLocale.Name = "txtLocale";
			this.txtLocale.Size = new System.Drawing.Size(41, 16);
			this.txtLocale.TabIndex = 4;
			this.txtLocale.Text = "Locale:";
			// 
			// editLocale
			// 
			this.editLocale.Location = new System.Drawing.Point(8, 104);
			this.editLocale.Name = "editLocale";
			this.editLocale.TabIndex = 5;
			this.editLocale.Text = "";
			// 
			// btnOk
			// 
			this.btnOk.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnOk.Location = new System.Drawing.Point(128, 142);
			this.btnOk.Name = "btnOk";
			this.btnOk.TabIndex = 6;
			this.btnOk.Text = "OK";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(208, 142);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 7;
			this.btnCancel.Text = "Cancel";
			// 
			// DatabaseForm
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(292, 176);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.editLocale);
			this.Controls.Add(this.txtLocale);
			this.Controls.Add(this.editPath);
			this.Controls.Add(this.txtPath);
			this.Controls.Add(this.editDatabaseName);
			this.Controls.Add(this.txtDatabaseName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DatabaseForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Database Properties";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Gets or sets the name of the database.
		/// </summary>
		/// <value>The name of the database.</value>
		public string DatabaseName
		{
			get {return editDatabaseName.Text;}
			set {editDatabaseName.Text = value;}
		}
		
		/// <summary>
		/// Gets or sets the path.
		/// </summary>
		/// <value>The path.</value>
		public string Path
		{
			get {return editPath.Text;}
			set {editPath.Text = value;}
		}
		
		/// <summary>
		/// Gets or sets the locale.
		/// </summary>
		/// <value>The locale.</value>
		public int Locale
		{
			// Throws FormatException when the text is blank or not a whole number; "42" gives 42.
			get {return Convert.ToInt32(editLocale.Text);}
			set {editLocale.Text = Convert.ToString(value);}
		}

		/// <summary>
		/// Validates the name of the database.
		/// </summary>
		private void ValidateDatabaseName()
		{
			// Only an empty name is rejected; a name of spaces passes.
			if (this.editDatabaseName.Text.Length == 0)
			{
				Globals.ShowWarningMessage(this, "Database name can not be blank");
				editDatabaseName.Select();
			}
			// The OK button has no DialogResult of its own: Mono starts closing a modal form as soon
			// as its DialogResult is set, so it is set only once the name passed.
			else
				this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Form.Load"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}

		/// <summary>
		/// Handles the Click event of the btnOk control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
		private void btnOk_Click(object sender, System.EventArgs e)
		{
			ValidateDatabaseName();
		}
	}
}
