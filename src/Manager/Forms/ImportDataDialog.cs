/*
 * Collects the settings for importing a text file: the file path, plus an options string built
 * from the header checkbox, the CSV choice and the delimiter box. OK closes the dialog with
 * DialogResult.OK only after the path passes validation, and the browse button fills the path from
 * a file picker.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.IO;
using Obbetec.Manager.Server;
using Obbetec.Manager;
using Obbetec.Manager.Data;
using Obbetec.Data.ObbetecClient;

namespace Obbetec.Manager.Forms
{
	public class ImportDataDialog : BaseDialog
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox columnHeaderGroup;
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

		public ImportDataDialog()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.columnHeaderGroup = new System.Windows.Forms.GroupBox();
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
			this.columnHeaderGroup.SuspendLayout();
			this.outputFileFormatGroup.SuspendLayout();
			this.SuspendLayout();
			// 
			// columnHeaderGroup
			// 
			this.columnHeaderGroup.Controls.Add(this.browseButton);
			this.columnHeaderGroup.Controls.Add(this.fileNameEdit);
			this.columnHeaderGroup.Location = new System.Drawing.Point(12, 113);
			this.columnHeaderGroup.Name = "columnHeaderGroup";
			this.columnHeaderGroup.Size = new System.Drawing.Size(268, 56);
			this.columnHeaderGroup.TabIndex = 7;
			this.columnHeaderGroup.TabStop = false;
			this.columnHeaderGroup.Text = "Input file name";
			// 
			// browseButton
			// 
			this.browseButton.Location = new System.Drawing.Point(232, 20);
			this.browseButton.Name = "browseButton";
			this.browseButton.Size = new System.Drawing.Size(30, 23);
			this.browseButton.TabIndex = 1;
			this.browseButton.Text = "...";
			this.browseButton.UseVisualStyleBackColor = true;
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
			this.columnCheck.Size = new System.Drawing.Size(209, 17);
			this.columnCheck.TabIndex = 6;
			this.columnCheck.Text = "Input file includes columns header row";
			this.columnCheck.UseVisualStyleBackColor = true;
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
			this.outputFileFormatGroup.Text = "Input file format";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(51, 22);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(92, 13);
			this.label1.TabIndex = 5;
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
			this.tabRadioButton.Size = new System.Drawing.Size(136, 17);
			this.tabRadioButton.TabIndex = 1;
			this.tabRadioButton.TabStop = true;
			this.tabRadioButton.Text = "Tab delemeted text file";
			this.tabRadioButton.UseVisualStyleBackColor = true;
			// 
			// csvRadioButton
			// 
			this.csvRadioButton.AutoSize = true;
			this.csvRadioButton.Checked = true;
			this.csvRadioButton.Location = new System.Drawing.Point(6, 20);
			this.csvRadioButton.Name = "csvRadioButton";
			this.csvRadioButton.Size = new System.Drawing.Size(44, 17);
			this.csvRadioButton.TabIndex = 0;
			this.csvRadioButton.TabStop = true;
			this.csvRadioButton.Text = "CSV";
			this.csvRadioButton.UseVisualStyleBackColor = true;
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
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.okButton.Location = new System.Drawing.Point(124, 184);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 8;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.OKButton_Click);
			// 
			// ImportDataDialog
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(292, 219);
			this.Controls.Add(this.columnHeaderGroup);
			this.Controls.Add(this.columnCheck);
			this.Controls.Add(this.outputFileFormatGroup);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Name = "ImportDataDialog";
			this.Text = "Import Data";
			this.columnHeaderGroup.ResumeLayout(false);
			this.columnHeaderGroup.PerformLayout();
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
		/// Options are joined in a fixed order. With header checked, CSV chosen and ";" typed, the
		/// result is "header csv  delimiter as ';'", with two spaces before delimiter; with nothing
		/// checked it is " delimiter as ','".
		/// </summary>
		public string ImportFormat
		{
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
			if (ValidateInput())
				DialogResult = DialogResult.OK;
		}

		private bool ValidateInput()
		{
			string msg;
			// ValidFileName always sets msg, and sets it to empty when the name is accepted, so
			// msg decides the result; on failure the file box is selected before the warning
			// appears.
			if (!ValidFileName(fileNameEdit.Text, out msg))
				SelectTextBoxControl(fileNameEdit);
			
			if (msg.Length == 0)
				return true;
			
			MessageDialog.ShowWarningMessage(this, msg);
			return false;
		}

		private bool ValidFileName(string fileName, out string errorMessage)
		{
			// Only an empty string is refused; a name made of spaces passes.
			if (fileName.Length == 0)
			{
				errorMessage = "File name can not be blank.";
				return false;
			}
			errorMessage = string.Empty;
			return true;
		}

		private void BrowseButton_Click(object sender, EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Title = "Select File Name";
			dlg.Filter = "All files|*.*";
			dlg.FilterIndex = 1;
			if (dlg.ShowDialog(this) == DialogResult.OK)
				fileNameEdit.Text = dlg.FileName;
			dlg.Dispose();
		}
	}
}
