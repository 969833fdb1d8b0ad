/*
 * MDI child form for writing a stored procedure in a syntax editor. Loading fills the editor from
 * ProcedureTemplate, using the existing procedure's name and SQL when one was passed. The
 * Create/Apply button is enabled by edits. On click it parses the database and procedure names
 * from the text, drops any existing procedure, creates the new one and updates the main form's
 * procedure list, restoring the old procedure if creation raises a COMException.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Obbetec.Manager;
using ActiproSoftware.SyntaxEditor;
using Obbetec.Manager.Data;
using Obbetec.Manager.Forms;

namespace Obbetec.DatabaseManager
{
	public class ProcedureForm : System.Windows.Forms.Form
	{
		Database database;
		Procedure procedure;
		private string NoName = "New Procedure";

		public static string DefaultText {
			get {
				return "Procedure";
			}
		}

		private System.Windows.Forms.Panel panelBottom;
		private string syntaxFileSql = Globals.SqlSyntaxFileName;
		private ActiproSoftware.SyntaxEditor.SyntaxEditor procedureEditor;
		private System.Windows.Forms.Button btnCreate;
		private System.ComponentModel.Container components = null;
		
		public ProcedureForm(Form parentForm, Database database, Procedure procedure)
		{
			InitializeComponent();
			this.MdiParent = parentForm;
			this.database = database;
			this.procedure = procedure;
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ProcedureForm));
			this.panelBottom = new System.Windows.Forms.Panel();
			this.procedureEditor = new ActiproSoftware.SyntaxEditor.SyntaxEditor();
			this.btnCreate = new System.Windows.Forms.Button();
			this.panelBottom.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelBottom
			// 
			this.panelBottom.BackColor = System.Drawing.SystemColors.Control;
			this.panelBottom.Controls.Add(this.btnCreate);
			this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelBottom.Location = new System.Drawing.Point(0, 270);
			this.panelBottom.Name = "panelBottom";
			this.panelBottom.Size = new System.Drawing.Size(424, 48);
			this.panelBottom.TabIndex = 0;
			// 
			// procedureEditor
			// 
			this.procedureEditor.Dock = System.Windows.Forms.DockStyle.Fill;
			this.procedureEditor.Document = new ActiproSoftware.SyntaxEditor.Document();
			this.procedureEditor.Location = new System.Drawing.Point(0, 0);
			this.procedureEditor.Name = "procedureEditor";
			this.procedureEditor.Size = new System.Drawing.Size(424, 270);
			this.procedureEditor.TabIndex = 1;
			this.procedureEditor.DocumentTextChanged += new ActiproSoftware.SyntaxEditor.DocumentModificationEventHandler(this.procedureEditor_DocumentTextChanged);
			// 
			// btnCreate
			// 
			this.btnCreate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCreate.Location = new System.Drawing.Point(336, 16);
			this.btnCreate.Name = "btnCreate";
			this.btnCreate.TabIndex = 0;
			this.btnCreate.Text = "Create";
			this.btnCreate.Click += new System.EventHandler(this.btnCreate_Click);
			// 
			// ProcedureForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Window;
			this.ClientSize = new System.Drawing.Size(424, 318);
			this.Controls.Add(this.procedureEditor);
			this.Controls.Add(this.panelBottom);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "ProcedureForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.WindowsDefaultBounds;
			this.Text = "ProcedureForm";
			this.Load += new System.EventHandler(this.ProcedureForm_Load);
			this.panelBottom.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		
		private void SetFormText()
		{
			string procName = procedure == null ? NoName : procedure.ProcedureName;
			// Format slots are reordered: for host "srv", database "sales" and no procedure, the
			// title is "Procedure (srv:sales) - New Procedure".
			this.Text = string.Format("{0} ({2}:{3}) - {1}", DefaultText, procName, 
										database.DatabaseServer.HostName, database.DatabaseName);
		}

		private void ProcedureForm_Load(object sender, System.EventArgs e)
		{
			SetFormText();

			procedureEditor.Document.LoadLanguageFromXml(syntaxFileSql, 0);
			
			CreateNewProcedureTemplate();		

			if(procedure != null)
			{
				btnCreate.Text = "Apply";
			}

			// Disabled after the template is written, so the button stays off until the user
			// edits.
			btnCreate.Enabled = false;
			procedureEditor.Select();
		}

		/// <summary>
		/// Slots are {0} database, {2} procedure name and {1} body: "sales", "p1" and "select 1"
		/// give "use sales", a blank line, "create procedure p1", then begin, the body and end on
		/// their own lines.
		/// </summary>
		const string ProcedureTemplate =
			"use {0}\n\n" +
			"create procedure {2}\n" +
			"begin\n\t--\n" +
			"{1}\n\t--\n" +
			"end\n";

		private void CreateNewProcedureTemplate()
		{
			string procedureSql = "\t-- TODO: Add SQL statements";
			string procedureName = "-- TODO: Add procedure name";

			if(procedure != null)
			{
				procedureSql = procedure.ProcedureSql;
				procedureName = procedure.ProcedureName;
			}
			
			procedureEditor.Document.Text = string.Format(ProcedureTemplate, database.DatabaseName, procedureSql, procedureName);
		}

		private void procedureEditor_DocumentTextChanged(object sender, ActiproSoftware.SyntaxEditor.DocumentModificationEventArgs e)
		{
			btnCreate.Enabled = true;
		}

		/// <summary>
		/// Words split on space, '(', newline and tab, so "create" and "procedure" must be
		/// separated by exactly one of them. The first "use" sets the database, and the loop ends
		/// once a name follows "create procedure". A dotted name overrides the database: "create
		/// procedure sales.p1" gives "sales" and "p1".
		/// </summary>
		private void AnalyzeProcedureText(string text, ref string databaseName, ref string procedureName)
		{
			databaseName = "";
			procedureName = "";

			string[] words = text.Split(" (\n\t".ToCharArray());

			int i = 0;
			for(; procedureName == "" && i < words.Length; i++ )
			{
				if(databaseName.Length == 0 && words[i] == "use" && i + 1 < words.Length)
					databaseName = words[i + 1];

				if(words[i] == "create" && i + 2 < words.Length && words[i + 1] == "procedure")
					procedureName = words[i + 2];
			}

			if(procedureName.Length > 0)
			{
				i = procedureName.IndexOf(".");
				if(i != -1)
				{
					databaseName = procedureName.Substring(0, i);
					procedureName = procedureName.Substring(i + 1);
				}
			}
		}

		private void btnCreate_Click(object sender, System.EventArgs e)
		{
			string procSql = procedureEditor.Document.Text;
			Procedure oldProcedure = procedure;

			string procName = "";
			string databaseName = "";

			// Names come from lowercased text, so procName is lowercase, while the SQL sent to
			// CreateProcedure keeps its original case.
			AnalyzeProcedureText(procSql.ToLower(), ref databaseName, ref procName);

			if (procName.Length == 0) 
			{
				MessageBox.Show(this, "Error parsing procedure text.", Globals.AppName, 
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			try
			{
				// The old procedure is dropped only once the new text has parsed.
				if(procedure != null)
				{
					database.DropProcedure(procedure.ProcedureName);
					(this.MdiParent as MainForm).RemoveProcedure(procedure);
					procedure = null;
				}

				// A different database named in the text, compared case-insensitively, is fetched
				// from the same server before creating.
				if (databaseName.Length > 0 && databaseName.ToLower() != database.DatabaseName.ToLower())
				{
					database = (this.MdiParent as MainForm).GetServerDatabase(database.DatabaseServer, databaseName);
				}

				procedure = database.CreateProcedure(procName, procSql);

				if(procedure != null)
				{
					(this.MdiParent as MainForm).AppendProcedure(procedure);
					SetFormText();
				}

				btnCreate.Text = "Apply";
				btnCreate.Enabled = false;
			}
			catch(System.Runtime.InteropServices.COMException ex)
			{
				// A refused create puts the dropped procedure back, in the template's form.
				if(procedure == null && oldProcedure != null)
				{
					// This runs only after a successful drop; if DropProcedure itself threw,
					// procedure is still set and nothing is recreated.
					database = oldProcedure.ProcedureDatabase;
					procedure = database.CreateProcedure(oldProcedure.ProcedureName, string.Format(ProcedureTemplate,
						database.DatabaseName, oldProcedure.ProcedureSql, oldProcedure.ProcedureName));
					(this.MdiParent as MainForm).AppendProcedure(procedure);
				}
				string errorMessage = "Error creating procedure.\n" + ex.Message;
				MessageBox.Show(this, errorMessage, Globals.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		
		public Procedure ProcedureObject 
		{ 
			get 
			{
				return procedure;
			} 
		}
	}
}
