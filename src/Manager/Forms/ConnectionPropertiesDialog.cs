/*
 * Dialog that edits a connection's auto-commit flag, isolation level, query language and target
 * instance. The constructor fills the isolation and instance combos, the second from a short query
 * to the server, then applies the passed values. The read-only properties map the controls back to
 * values, falling back to ObbetecConnection defaults when nothing matches. When an active
 * transaction is passed, the instance group is disabled and a warning area appears, and later
 * transaction-behavior edits add a note that they apply only from the next transaction.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Obbetec.Data.ObbetecClient;

namespace Obbetec.Manager.Forms
{
	public class ConnectionPropertiesDialog : BaseDialog
	{
		private const string AutoInstance = "Auto";
		/// <summary>
		/// Form heights with the warning icon and label shown by DisplayWarning and hidden by the
		/// constructor.
		/// </summary>
		private const int HeightWithWarning = 244;
		private const int HeightWithOutWarning = 191;
		private const string TransactionWarning = "· There is active transaction.";
		private const string TransactionInstanceWarning = "· Option 'Connect to instance' is disabled.";
		private const string TransactionBehaviorWarning = "· Transaction behavior changes do not take effect until next transaction.";

		/// <summary>
		/// Only tested for null: non-null means a transaction is open, which turns on the warnings.
		/// </summary>
		private ObbetecTransaction transaction;

		private System.Windows.Forms.GroupBox groupTransactionsBehavior;
		private System.Windows.Forms.GroupBox groupQueryLanguage;
		private System.Windows.Forms.GroupBox groupInstance;
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.CheckBox checkAutoCommit;
		private System.Windows.Forms.ComboBox comboIsolationLevel;
		private System.Windows.Forms.RadioButton radioDql;
		private System.Windows.Forms.RadioButton radioSql;
		private System.Windows.Forms.ComboBox comboInstance;
		private System.Windows.Forms.PictureBox pictureWarning;
		private System.Windows.Forms.Label labelWarning;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public bool AutoCommit
		{
			get { return checkAutoCommit.Checked; }
		}

		public IsolationLevel TransactionIsolationLevel
		{
			get
			{
				// Indices follow the order of items added in InitComboIsolationLevel. Index -1,
				// left when the constructor received another level, yields the connection default.
				switch (comboIsolationLevel.SelectedIndex)
				{
					case 0:
						return IsolationLevel.ReadCommitted;
					case 1:
						return IsolationLevel.RepeatableRead;
					case 2:
						return IsolationLevel.Serializable;
					default:
						return ObbetecConnection.DefaultIsolationLevel();
				}
			}
		}

		public ConnectionLanguage Language
		{
			get 
			{
				if (radioSql.Checked)
				{
					return ConnectionLanguage.Sql;
				}
				if (radioDql.Checked)
				{
					return ConnectionLanguage.Dql;
				}
				// Neither button is checked when the constructor's language was neither Sql nor
				// Dql.
				return ObbetecConnection.DefaultLanguage();
			}
		}

		public int Instance
		{
			get 
			{
				// Index 0 is the Auto entry; later items are instance ids read as strings, e.g.
				// items Auto, "1", "2" with "2" chosen return 2.
				if (comboInstance.SelectedIndex > 0)
				{
					return Convert.ToInt32( comboInstance.SelectedItem );
				}
				return ObbetecConnection.AutoInstance();
			}
		}

		public ConnectionPropertiesDialog(  bool autoCommit,
											IsolationLevel iso,
											ConnectionLanguage language,
											int instance,
											string serverName,
											int serverPort,
											ObbetecTransaction transaction )
		{
			InitializeComponent();

			pictureWarning.Visible = false;
			labelWarning.Visible = false;
			labelWarning.Text = string.Empty;
			// Starts without the warning; DisplayWarning enlarges the form later if needed.
			this.Height = HeightWithOutWarning;

			// Both combos are filled before the values are applied, since a SelectedIndex needs
			// existing items.
			InitComboIsolationLevel();
			InitComboInstance( serverName, serverPort );

			//setting values
			checkAutoCommit.Checked = autoCommit;
			switch (iso)
			{
				case IsolationLevel.ReadCommitted:
					comboIsolationLevel.SelectedIndex = 0;
					break;
				case IsolationLevel.RepeatableRead:
					comboIsolationLevel.SelectedIndex = 1;
					break;
				case IsolationLevel.Serializable:
					comboIsolationLevel.SelectedIndex = 2;
					break;
				default:
					break;
			}
			// Attached only after the initial selection, so applying the passed level raises no
			// warning.
			comboIsolationLevel.SelectedIndexChanged += new EventHandler(comboIsolationLevel_SelectedIndexChanged);

			radioSql.Checked = language == ConnectionLanguage.Sql;
			radioDql.Checked = language == ConnectionLanguage.Dql;

			// Matched as text against the loaded ids; an instance absent from the list falls back
			// to index 0, the Auto entry.
			int index = comboInstance.Items.IndexOf( instance.ToString() );
			comboInstance.SelectedIndex = index == -1 ? 0 : index;
			
			// Assigned only after the initial values are applied, so the auto-commit handler fired
			// while applying them shows no warning.
			this.transaction = transaction;
			if (transaction != null)
			{
				groupInstance.Enabled = false;
				// Empty third line: only the active-transaction and disabled-instance notes appear
				// at first.
				DisplayWarning(String.Empty);
			}
		}

		/// <summary>
		/// Fills combo box with possible choices to where connect
		/// </summary>
		private void InitComboInstance( string serverName, int serverPort )
		{
			comboInstance.Items.Add( AutoInstance );
			// A separate connection built from server name and port only; the finally block closes
			// it whether or not the query succeeds.
			ObbetecConnection conn = new ObbetecConnection(String.Format("Data Source={0}; Port={1}", serverName, serverPort));
			ObbetecCommand cmd = new ObbetecCommand( "SELECT id FROM system.sysinstances", conn );
			try
			{
				conn.Open();
				using( ObbetecDataReader reader = cmd.ExecuteReader() )
				{
					while( reader.Read() )
					{
						// Ids are kept as strings; the Instance property converts the chosen one
						// back to int.
						comboInstance.Items.Add( reader.GetString( 0 ) );
					}
				}
			}
			catch (Exception x)
			{
				// After an error the combo holds only the Auto entry.
				MessageDialog.ShowErrorMessage( this, x.Message );
			}
			finally
			{
				conn.Close();
			}
		}

		/// <summary>
		/// Fills combo box with isolation levels available
		/// </summary>
		private void InitComboIsolationLevel()
		{
			comboIsolationLevel.Items.Add("Read Committed");
			comboIsolationLevel.Items.Add("Repeatable Read");
			comboIsolationLevel.Items.Add("Serializable");
		}

		/// <summary>
		/// Changes labelWarning to 
		/// "* There is active transaction.
		///  * Option 'Connect to instance' is disabled.
		///  * + warning paramater
		///  </summary>
		private void DisplayWarning( string warning )
		{
			// Rewrites the whole text on each call, so repeated calls do not stack notes; the
			// first two lines never change.
			labelWarning.Text = String.Format( "{0}\n{1}\n{2}", TransactionWarning, TransactionInstanceWarning, warning );
			labelWarning.Visible = true;
			pictureWarning.Visible = true;
			this.Height = HeightWithWarning;
		}

		private void checkAutoCommit_CheckedChanged(object sender, EventArgs e)
		{
			// With auto-commit on, the isolation combo is disabled and reset to Read Committed;
			// once its handler is attached, that reset can raise the warning as well.
			comboIsolationLevel.Enabled = !checkAutoCommit.Checked;
			if (checkAutoCommit.Checked)
			{
				comboIsolationLevel.SelectedIndex = 0;
			}
			if (transaction != null)
			{
				DisplayWarning( TransactionBehaviorWarning );
			}
		}

		private void comboIsolationLevel_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (transaction != null)
			{
				DisplayWarning( TransactionBehaviorWarning );
			}
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectionPropertiesDialog));
			this.groupTransactionsBehavior = new System.Windows.Forms.GroupBox();
			this.comboIsolationLevel = new System.Windows.Forms.ComboBox();
			this.checkAutoCommit = new System.Windows.Forms.CheckBox();
			this.groupQueryLanguage = new System.Windows.Forms.GroupBox();
			this.radioDql = new System.Windows.Forms.RadioButton();
			this.radioSql = new System.Windows.Forms.RadioButton();
			this.groupInstance = new System.Windows.Forms.GroupBox();
			this.comboInstance = new System.Windows.Forms.ComboBox();
			this.buttonOk = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.pictureWarning = new System.Windows.Forms.PictureBox();
			this.labelWarning = new System.Windows.Forms.Label();
			this.groupTransactionsBehavior.SuspendLayout();
			this.groupQueryLanguage.SuspendLayout();
			this.groupInstance.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureWarning)).BeginInit();
			this.SuspendLayout();
			// 
			// groupTransactionsBehavior
			// 
			this.groupTransactionsBehavior.Controls.Add(this.comboIsolationLevel);
			this.groupTransactionsBehavior.Controls.Add(this.checkAutoCommit);
			this.groupTransactionsBehavior.Location = new System.Drawing.Point(12, 12);
			this.groupTransactionsBehavior.Name = "groupTransactionsBehavior";
			this.groupTransactionsBehavior.Size = new System.Drawing.Size(253, 80);
			this.groupTransactionsBehavior.TabIndex = 0;
			this.groupTransactionsBehavior.TabStop = false;
			this.groupTransactionsBehavior.Text = "Transactions behavior";
			// 
			// comboIsolationLevel
			// 
			this.comboIsolationLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboIsolationLevel.FormattingEnabled = true;
			this.comboIsolationLevel.Location = new System.Drawing.Point(6, 43);
			this.comboIsolationLevel.Name = "comboIsolationLevel";
			this.comboIsolationLevel.Size = new System.Drawing.Size(241, 21);
			this.comboIsolationLevel.TabIndex = 1;
			// 
			// checkAutoCommit
			// 
			this.checkAutoCommit.AutoSize = true;
			this.checkAutoCommit.Location = new System.Drawing.Point(6, 20);
			this.checkAutoCommit.Name = "checkAutoCommit";
			this.checkAutoCommit.Size = new System.Drawing.Size(85, 17);
			this.checkAutoCommit.TabIndex = 0;
			this.checkAutoCommit.Text = "Auto commit";
			this.checkAutoCommit.UseVisualStyleBackColor = true;
			this.checkAutoCommit.CheckedChanged += new System.EventHandler(this.checkAutoCommit_CheckedChanged);
			// 
			// groupQueryLanguage
			// 
			this.groupQueryLanguage.Controls.Add(this.radioDql);
			this.groupQueryLanguage.Controls.Add(this.radioSql);
			this.groupQueryLanguage.Location = new System.Drawing.Point(12, 98);
			this.groupQueryLanguage.Name = "groupQueryLanguage";
			this.groupQueryLanguage.Size = new System.Drawing.Size(104, 55);
			this.groupQueryLanguage.TabIndex = 1;
			this.groupQueryLanguage.TabStop = false;
			this.groupQueryLanguage.Text = "Query language";
			// 
			// radioDql
			// 
			this.radioDql.AutoSize = true;
			this.radioDql.Location = new System.Drawing.Point(56, 20);
			this.radioDql.Name = "radioDql";
			this.radioDql.Size = new System.Drawing.Size(45, 17);
			this.radioDql.TabIndex = 1;
			this.radioDql.TabStop = true;
			this.radioDql.Text = "DQL";
			this.radioDql.UseVisualStyleBackColor = true;
			// 
			// radioSql
			// 
			this.radioSql.AutoSize = true;
			this.radioSql.Location = new System.Drawing.Point(6, 20);
			this.radioSql.Name = "radioSql";
			this.radioSql.Size = new System.Drawing.Size(44, 17);
			this.radioSql.TabIndex = 0;
			this.radioSql.TabStop = true;
			this.radioSql.Text = "SQL";
			this.radioSql.UseVisualStyleBackColor = true;
			// 
			// groupInstance
			// 
			this.groupInstance.Controls.Add(this.comboInstance);
			this.groupInstance.Location = new System.Drawing.Point(122, 98);
			this.groupInstance.Name = "groupInstance";
			this.groupInstance.Size = new System.Drawing.Size(143, 55);
			this.groupInstance.TabIndex = 2;
			this.groupInstance.TabStop = false;
			this.groupInstance.Text = "Connect to instance";
			// 
			// comboInstance
			// 
			this.comboInstance.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboInstance.FormattingEnabled = true;
			this.comboInstance.Location = new System.Drawing.Point(6, 20);
			this.comboInstance.Name = "comboInstance";
			this.comboInstance.Size = new System.Drawing.Size(131, 21);
			this.comboInstance.TabIndex = 0;
			// 
			// buttonOk
			// 
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOk.Location = new System.Drawing.Point(271, 12);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new System.Drawing.Size(75, 23);
			this.buttonOk.TabIndex = 3;
			this.buttonOk.Text = "OK";
			this.buttonOk.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(271, 41);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 4;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// pictureWarning
			// 
			this.pictureWarning.Image = ((System.Drawing.Image)(resources.GetObject("pictureWarning.Image")));
			this.pictureWarning.Location = new System.Drawing.Point(12, 159);
			this.pictureWarning.Name = "pictureWarning";
			this.pictureWarning.Size = new System.Drawing.Size(16, 16);
			this.pictureWarning.TabIndex = 2;
			this.pictureWarning.TabStop = false;
			// 
			// labelWarning
			// 
			this.labelWarning.Location = new System.Drawing.Point(34, 159);
			this.labelWarning.Name = "labelWarning";
			this.labelWarning.Size = new System.Drawing.Size(312, 51);
			this.labelWarning.TabIndex = 3;
			this.labelWarning.Text = "There is active transaction.";
			// 
			// ConnectionPropertiesDialog
			// 
			this.AcceptButton = this.buttonOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(358, 166);
			this.Controls.Add(this.labelWarning);
			this.Controls.Add(this.pictureWarning);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.groupInstance);
			this.Controls.Add(this.groupQueryLanguage);
			this.Controls.Add(this.groupTransactionsBehavior);
			this.Name = "ConnectionPropertiesDialog";
			this.Text = "Connection Properties";
			this.groupTransactionsBehavior.ResumeLayout(false);
			this.groupTransactionsBehavior.PerformLayout();
			this.groupQueryLanguage.ResumeLayout(false);
			this.groupQueryLanguage.PerformLayout();
			this.groupInstance.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureWarning)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
