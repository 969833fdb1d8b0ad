/*
 * Collects an output file name and a COPY option string for writing a table's rows. The name is
 * typed or picked in a save dialog. OK closes the dialog with DialogResult.OK only when the name
 * is not empty; the caller then reads FileName and ExportFormat.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace Obbetec.Manager.Forms
{
	/// <summary>
	/// Asks where and in which format a table's rows are written; the twin of ImportDataDialog.
	/// </summary>
	public class ExportDataDialog : BaseDialog
	{
		private System.Windows.Forms.GroupBox fileNameGroup;
		private System.Windows.Forms.Button browseButton;
		private System.Windows.Forms.TextBox fileNameEdit;
		private System.Windows.Forms.CheckBox columnCheck;
		private System.Windows.Forms.GroupBox outputFileFormatGroup;
		private System.Windows.Forms.RadioButton tabRadioButton;
		private System.Windows.Forms.RadioButton csvRadioButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox delimiterEdit;

		public ExportDataDialog()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.fileNameGroup = new System.Windows.Forms.GroupBox();
			this.browseButton = new System.Windows.Forms.Button();
			this.fileNameEdit = new System.Windows.Forms.TextBox();
			this.columnCheck = new System.Windows.Forms.CheckBox();
			this.outputFileFormatGroup = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.delimiterEdit = new System.Windows.Forms.TextBox();
			this.tabRadioButton = new System.Windows.Forms.RadioButton();
			this.csvRadioButton = new System.Windows.Forms.RadioButton();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.fileNameGroup.SuspendLayout();
			this.outputFileFormatGroup.SuspendLayout();
			this.SuspendLayout();
			// 
			// fileNameGroup
			// 
			this.fileNameGroup.Controls.Add(this.browseButton);
			this.fileNameGroup.Controls.Add(this.fileNameEdit);
			this.fileNameGroup.Location = new System.Drawing.Point(12, 113);
			this.fileNameGroup.Name = "fileNameGroup";
			this.fileNameGroup.Size = new System.Drawing.Size(268, 56);
			this.fileNameGroup.TabIndex = 7;
			this.fileNameGroup.TabStop = false;
			this.fileNameGroup.Text = "Output file name";
			// 
			// browseButton
			// 
			this.browseButton.Location = new System.Drawing.Point(232, 20);
			this.browseButton.Name = "browseButton";
			this.browseButton.Size = new System.Drawing.Size(30, 23);
			this.browseButton.TabIndex = 1;
			this.browseButton.Text = "...";
			this.browseButton.Click += new System.EventHandler(this.BrowseButton_Click);
			// 
			// fileNameEdit
			// 
			this.fileNameEdit.Location = new System.Drawing.Point(6, 20);
			this.fileNameEdit.Name = "fileNameEdit";
			this.fileNameEdit.Size = new System.Drawing.Size(220, 21);
			this.fileNameEdit.TabIndex = 0;
			// 
			// columnCheck
			// 
			this.columnCheck.AutoSize = true;
			this.columnCheck.Location = new System.Drawing.Point(18, 90);
			this.columnCheck.Name = "columnCheck";
			this.columnCheck.TabIndex = 6;
			this.columnCheck.Text = "Output file includes columns header row";
			// 
			// outputFileFormatGroup
			// 
			this.outputFileFormatGroup.Controls.Add(this.label1);
			this.outputFileFormatGroup.Controls.Add(this.delimiterEdit);
			this.outputFileFormatGroup.Controls.Add(this.tabRadioButton);
			this.outputFileFormatGroup.Controls.Add(this.csvRadioButton);
			this.outputFileFormatGroup.Location = new System.Drawing.Point(12, 12);
			this.outputFileFormatGroup.Name = "outputFileFormatGroup";
			this.outputFileFormatGroup.Size = new System.Drawing.Size(268, 72);
			this.outputFileFormatGroup.TabIndex = 5;
			this.outputFileFormatGroup.TabStop = false;
			this.outputFileFormatGroup.Text = "Output file format";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(51, 22);
			this.label1.Name = "label1";
			this.label1.Text = "fields delimited by";
			// 
			// delimiterEdit
			// 
			this.delimiterEdit.Location = new System.Drawing.Point(149, 19);
			this.delimiterEdit.Name = "delimiterEdit";
			this.delimiterEdit.Size = new System.Drawing.Size(27, 21);
			this.delimiterEdit.TabIndex = 4;
			this.delimiterEdit.Text = ",";
			// 
			// tabRadioButton
			// 
			this.tabRadioButton.AutoSize = true;
			this.tabRadioButton.Enabled = false;
			this.tabRadioButton.Location = new System.Drawing.Point(6, 43);
			this.tabRadioButton.Name = "tabRadioButton";
			this.tabRadioButton.TabIndex = 1;
			this.tabRadioButton.Text = "Tab delemeted text file";
			// 
			// csvRadioButton
			// 
			this.csvRadioButton.AutoSize = true;
			this.csvRadioButton.Checked = true;
			this.csvRadioButton.Location = new System.Drawing.Point(6, 20);
			this.csvRadioButton.Name = "csvRadioButton";
			this.csvRadioButton.TabIndex = 0;
			this.csvRadioButton.TabStop = true;
			this.csvRadioButton.Text = "CSV";
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(205, 184);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 9;
			this.cancelButton.Text = "Cancel";
			// 
			// okButton
			// 
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.okButton.Location = new System.Drawing.Point(124, 184);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 8;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.OKButton_Click);
			// 
			// ExportDataDialog
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(292, 219);
			this.Controls.Add(this.fileNameGroup);
			this.Controls.Add(this.columnCheck);
			this.Controls.Add(this.outputFileFormatGroup);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Name = "ExportDataDialog";
			this.Text = "Export Data";
			this.fileNameGroup.ResumeLayout(false);
			this.fileNameGroup.PerformLayout();
			this.outputFileFormatGroup.ResumeLayout(false);
			this.outputFileFormatGroup.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public string FileName
		{
			get { return fileNameEdit.Text; }
		}

		/// <summary>
		/// Built the same way as ImportDataDialog.ImportFormat, e.g. "header csv  delimiter as ','".
		/// </summary>
		public string ExportFormat
		{
			// Rebuilt from the controls on each read. With the header box checked, CSV chosen and
			// delimiter ",", it gives "header csv  delimiter as ','", with two spaces, because
			// "csv " is followed by " delimiter". With the header box unchecked it gives "csv
			// delimiter as ','".
			get
			{
				StringBuilder format = new StringBuilder();
				if (columnCheck.Checked) format.Append("header ");
				if (csvRadioButton.Checked) format.Append("csv ");
				format.AppendFormat(" delimiter as '{0}'", delimiterEdit.Text);
				return format.ToString();
			}
		}

		private void OKButton_Click(object sender, EventArgs e)
		{
			// The OK button has no DialogResult of its own: Mono starts closing a modal form as soon
			// as its DialogResult is set, before this handler could refuse the input.
			if (fileNameEdit.Text.Length == 0)
			{
				MessageDialog.ShowWarningMessage(this, "File name can not be blank.");
				SelectTextBoxControl(fileNameEdit);
			}
			else
				DialogResult = DialogResult.OK;
		}

		private void BrowseButton_Click(object sender, EventArgs e)
		{
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.Title = "Select File Name";
			dlg.Filter = "All files|*.*";
			// Only OK copies the chosen path; Cancel leaves the typed name as it was.
			if (dlg.ShowDialog(this) == DialogResult.OK)
				fileNameEdit.Text = dlg.FileName;
			dlg.Dispose();
		}
	}
}
