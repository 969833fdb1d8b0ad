/*
 * Shows database sessions from a SessionList as an MDI child window, with a details panel for the
 * selected row. On load it sets the caption, clears the details and fills the list.
 * RefreshListView asks the session list to reload, passing a filter string built from the View
 * submenu checks, then rebuilds every row. Selecting a row or pressing the Refresh button looks
 * the session up by ID and fills the details labels. The View submenu handlers keep "All
 * Transactions" checked in step with the individual state items.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Obbetec.Manager.Forms;

namespace Obbetec.DatabaseManager
{
	public class SessionListForm : Form
	{
	    /// <summary>
	    /// Session source shared by the list refresh, the lookup by ID and the caption; it is also
	    /// stored in the form's Tag.
	    /// </summary>
	    private SessionList           _sessions;
        /// <summary>
        /// Array position is the number written into the filter string, so the order set in the
        /// constructor matters.
        /// </summary>
        private MenuItem[]            ViewTransactionMenuItems;
        private readonly string       Caption = "Sessions";
		private ListView              lvSessions;
		private Panel                 panDetails;
		private Panel                 panControls;
		private Button                btnRefresh;
        private ColumnHeader          colSessionID;
        private ColumnHeader          colRunningState;
        private ColumnHeader          colTransactionID;
        private ColumnHeader          colTransactionState;
        private ColumnHeader          colBlockedByTransactionID;
        private Label                 laSessionIDCaption;
        private Label                 laSessionID;
        private Label                 laRunningStateCaption;
        private Label                 laRunningState;
        private Label                 laTransactionStateCaption;
        private Label                 laTransactionState;
        private Label                 laTransactionIsolationLevelCaption;
        private Label                 laTransactionIsolationLevel;
        private Label                 laAutoCommitCaption;
        private Label                 laAutoCommit;
        private Label                 laLocksCaption;
        private Label                 laLocks;
        private Label                 laBlockedByTransactionCaption;
        private Label                 laBlockedByTransaction;
        private Label                 laDiskReadsCaption;
        private Label                 laDiskReads;
        private Label                 laMemoryReadsCaption;
        private Label                 laMemoryReads;
        private Label                 laErrorMessage;
        private TextBox               txtErrorMessage;
        private Label                 laSql;
        private TextBox               txtSql;
        private ContextMenu           contextMenu;
        private MenuItem              miRefreshList;
        private MenuItem              miView;
        private MenuItem              miViewAllTransactions;
        private MenuItem              miViewPending;
        private MenuItem              menuItem1;
        private MenuItem              miViewWaitingNET;
        private MenuItem              miViewWaitingIO;
        private MenuItem              miViewWaitingGrantLock;
        private MenuItem              miViewWaitingGrantLatchLock;
        

        private System.ComponentModel.Container components = null;

		public SessionListForm(Form parent, SessionList sessions)
		{
			InitializeComponent();

            MdiParent  = parent;
            _sessions   = sessions;
            Tag         = _sessions;
		    // Gives Pending index 0, Waiting NET 1, Waiting IO 2, Waiting Grant Lock 3 and Waiting
		    // Grant Latch Lock 4 in the filter string.
		    ViewTransactionMenuItems = new MenuItem[] { miViewPending, 
                                                        miViewWaitingNET, 
                                                        miViewWaitingIO, 
                                                        miViewWaitingGrantLock, 
                                                        miViewWaitingGrantLatchLock };
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SessionListForm));
            this.lvSessions = new System.Windows.Forms.ListView();
            this.colSessionID = new System.Windows.Forms.ColumnHeader();
            this.colRunningState = new System.Windows.Forms.ColumnHeader();
            this.colTransactionID = new System.Windows.Forms.ColumnHeader();
            this.colTransactionState = new System.Windows.Forms.ColumnHeader();
            this.colBlockedByTransactionID = new System.Windows.Forms.ColumnHeader();
            this.contextMenu = new System.Windows.Forms.ContextMenu();
            this.miRefreshList = new System.Windows.Forms.MenuItem();
            this.miView = new System.Windows.Forms.MenuItem();
            this.miViewAllTransactions = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.miViewPending = new System.Windows.Forms.MenuItem();
            this.miViewWaitingNET = new System.Windows.Forms.MenuItem();
            this.miViewWaitingIO = new System.Windows.Forms.MenuItem();
            this.miViewWaitingGrantLock = new System.Windows.Forms.MenuItem();
            this.miViewWaitingGrantLatchLock = new System.Windows.Forms.MenuItem();
            this.panDetails = new System.Windows.Forms.Panel();
            this.txtSql = new System.Windows.Forms.TextBox();
            this.laSql = new System.Windows.Forms.Label();
            this.txtErrorMessage = new System.Windows.Forms.TextBox();
            this.laErrorMessage = new System.Windows.Forms.Label();
            this.laMemoryReads = new System.Windows.Forms.Label();
            this.laMemoryReadsCaption = new System.Windows.Forms.Label();
            this.laDiskReads = new System.Windows.Forms.Label();
            this.laDiskReadsCaption = new System.Windows.Forms.Label();
            this.laBlockedByTransaction = new System.Windows.Forms.Label();
            this.laBlockedByTransactionCaption = new System.Windows.Forms.Label();
            this.laLocks = new System.Windows.Forms.Label();
            this.laLocksCaption = new System.Windows.Forms.Label();
            this.laAutoCommit = new System.Windows.Forms.Label();
            this.laAutoCommitCaption = new System.Windows.Forms.Label();
            this.laTransactionIsolationLevel = new System.Windows.Forms.Label();
            this.laTransactionIsolationLevelCaption = new System.Windows.Forms.Label();
            this.laTransactionState = new System.Windows.Forms.Label();
            this.laTransactionStateCaption = new System.Windows.Forms.Label();
            this.laRunningState = new System.Windows.Forms.Label();
            this.laSessionID = new System.Windows.Forms.Label();
            this.laRunningStateCaption = new System.Windows.Forms.Label();
            this.laSessionIDCaption = new System.Windows.Forms.Label();
            this.panControls = new System.Windows.Forms.Panel();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.panDetails.SuspendLayout();
            this.panControls.SuspendLayout();
            this.SuspendLayout();
            // 
            // lvSessions
            // 
            this.lvSessions.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colSessionID,
            this.colRunningState,
            this.colTransactionID,
            this.colTransactionState,
            this.colBlockedByTransactionID});
            this.lvSessions.ContextMenu = this.contextMenu;
            this.lvSessions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvSessions.FullRowSelect = true;
            this.lvSessions.GridLines = true;
            this.lvSessions.HideSelection = false;
            this.lvSessions.Location = new System.Drawing.Point(0, 0);
            this.lvSessions.MultiSelect = false;
            this.lvSessions.Name = "lvSessions";
            this.lvSessions.Size = new System.Drawing.Size(496, 158);
            this.lvSessions.TabIndex = 0;
            this.lvSessions.View = System.Windows.Forms.View.Details;
            this.lvSessions.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvSessions_KeyDown);
            this.lvSessions.SelectedIndexChanged += new System.EventHandler(this.lvSessions_SelectedIndexChanged);
            // 
            // colSessionID
            // 
            this.colSessionID.Text = "Session ID";
            this.colSessionID.Width = 116;
            // 
            // colRunningState
            // 
            this.colRunningState.Text = "Running State";
            this.colRunningState.Width = 85;
            // 
            // colTransactionID
            // 
            this.colTransactionID.Text = "Transaction ID";
            this.colTransactionID.Width = 86;
            // 
            // colTransactionState
            // 
            this.colTransactionState.Text = "Transaction State";
            this.colTransactionState.Width = 100;
            // 
            // colBlockedByTransactionID
            // 
            this.colBlockedByTransactionID.Text = "Blocked by Transaction";
            this.colBlockedByTransactionID.Width = 133;
            // 
            // contextMenu
            // 
            this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miRefreshList,
            this.miView});
            // 
            // miRefreshList
            // 
            this.miRefreshList.Index = 0;
            this.miRefreshList.Text = "&Refresh";
            this.miRefreshList.Click += new System.EventHandler(this.miRefreshList_Click);
            // 
            // miView
            // 
            this.miView.Index = 1;
            this.miView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miViewAllTransactions,
            this.menuItem1,
            this.miViewPending,
            this.miViewWaitingNET,
            this.miViewWaitingIO,
            this.miViewWaitingGrantLock,
            this.miViewWaitingGrantLatchLock});
            this.miView.Text = "&View";
            // 
            // miViewAllTransactions
            // 
            this.miViewAllTransactions.Checked = true;
            this.miViewAllTransactions.Index = 0;
            this.miViewAllTransactions.Text = "&All Transactions";
            this.miViewAllTransactions.Click += new System.EventHandler(this.miViewAllTransactions_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 1;
            this.menuItem1.Text = "-";
            // 
            // miViewPending
            // 
            this.miViewPending.Checked = true;
            this.miViewPending.Index = 2;
            this.miViewPending.Text = "&Pending";
            this.miViewPending.Click += new System.EventHandler(this.miViewPending_Click);
            // 
            // miViewWaitingNET
            // 
            this.miViewWaitingNET.Checked = true;
            this.miViewWaitingNET.Index = 3;
            this.miViewWaitingNET.Text = "Waiting &NET";
            this.miViewWaitingNET.Click += new System.EventHandler(this.miViewWaitingNET_Click);
            // 
            // miViewWaitingIO
            // 
            this.miViewWaitingIO.Checked = true;
            this.miViewWaitingIO.Index = 4;
            this.miViewWaitingIO.Text = "Waiting &IO";
            this.miViewWaitingIO.Click += new System.EventHandler(this.miViewWaitingIO_Click);
            // 
            // miViewWaitingGrantLock
            // 
            this.miViewWaitingGrantLock.Checked = true;
            this.miViewWaitingGrantLock.Index = 5;
            this.miViewWaitingGrantLock.Text = "Waiting Grant &Lock";
            this.miViewWaitingGrantLock.Click += new System.EventHandler(this.miViewWaitingGrantLock_Click);
            // 
            // miViewWaitingGrantLatchLock
            // 
            this.miViewWaitingGrantLatchLock.Checked = true;
            this.miViewWaitingGrantLatchLock.Index = 6;
            this.miViewWaitingGrantLatchLock.Text = "Waiting &Grant Latch Lock";
            this.miViewWaitingGrantLatchLock.Click += new System.EventHandler(this.miViewWaitingGrantLatchLock_Click);
            // 
            // panDetails
            // 
            this.panDetails.Controls.Add(this.txtSql);
            this.panDetails.Controls.Add(this.laSql);
            this.panDetails.Controls.Add(this.txtErrorMessage);
            this.panDetails.Controls.Add(this.laErrorMessage);
            this.panDetails.Controls.Add(this.laMemoryReads);
            this.panDetails.Controls.Add(this.laMemoryReadsCaption);
            this.panDetails.Controls.Add(this.laDiskReads);
            this.panDetails.Controls.Add(this.laDiskReadsCaption);
            this.panDetails.Controls.Add(this.laBlockedByTransaction);
            this.panDetails.Controls.Add(this.laBlockedByTransactionCaption);
            this.panDetails.Controls.Add(this.laLocks);
            this.panDetails.Controls.Add(this.laLocksCaption);
            this.panDetails.Controls.Add(this.laAutoCommit);
            this.panDetails.Controls.Add(this.laAutoCommitCaption);
            this.panDetails.Controls.Add(this.laTransactionIsolationLevel);
            this.panDetails.Controls.Add(this.laTransactionIsolationLevelCaption);
            this.panDetails.Controls.Add(this.laTransactionState);
            this.panDetails.Controls.Add(this.laTransactionStateCaption);
            this.panDetails.Controls.Add(this.laRunningState);
            this.panDetails.Controls.Add(this.laSessionID);
            this.panDetails.Controls.Add(this.laRunningStateCaption);
            this.panDetails.Controls.Add(this.laSessionIDCaption);
            this.panDetails.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panDetails.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.panDetails.Location = new System.Drawing.Point(0, 158);
            this.panDetails.Name = "panDetails";
            this.panDetails.Size = new System.Drawing.Size(496, 240);
            this.panDetails.TabIndex = 2;
            // 
            // txtSql
            // 
            this.txtSql.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSql.Location = new System.Drawing.Point(8, 184);
            this.txtSql.Multiline = true;
            this.txtSql.Name = "txtSql";
            this.txtSql.ReadOnly = true;
            this.txtSql.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtSql.Size = new System.Drawing.Size(472, 48);
            this.txtSql.TabIndex = 21;
            this.txtSql.Text = "";
            // 
            // laSql
            // 
            this.laSql.AutoSize = true;
            this.laSql.Location = new System.Drawing.Point(8, 168);
            this.laSql.Name = "laSql";
            this.laSql.Size = new System.Drawing.Size(80, 17);
            this.laSql.TabIndex = 20;
            this.laSql.Text = "Executing SQL:";
            // 
            // txtErrorMessage
            // 
            this.txtErrorMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtErrorMessage.Location = new System.Drawing.Point(8, 128);
            this.txtErrorMessage.Multiline = true;
            this.txtErrorMessage.Name = "txtErrorMessage";
            this.txtErrorMessage.ReadOnly = true;
            this.txtErrorMessage.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtErrorMessage.Size = new System.Drawing.Size(472, 32);
            this.txtErrorMessage.TabIndex = 19;
            this.txtErrorMessage.Text = "";
            // 
            // laErrorMessage
            // 
            this.laErrorMessage.AutoSize = true;
            this.laErrorMessage.Location = new System.Drawing.Point(8, 112);
            this.laErrorMessage.Name = "laErrorMessage";
            this.laErrorMessage.Size = new System.Drawing.Size(80, 17);
            this.laErrorMessage.TabIndex = 18;
            this.laErrorMessage.Text = "Error message:";
            // 
            // laMemoryReads
            // 
            this.laMemoryReads.AutoSize = true;
            this.laMemoryReads.BackColor = System.Drawing.SystemColors.Control;
            this.laMemoryReads.ForeColor = System.Drawing.Color.Maroon;
            this.laMemoryReads.Location = new System.Drawing.Point(440, 88);
            this.laMemoryReads.Name = "laMemoryReads";
            this.laMemoryReads.Size = new System.Drawing.Size(34, 17);
            this.laMemoryReads.TabIndex = 17;
            this.laMemoryReads.Text = "label1";
            // 
            // laMemoryReadsCaption
            // 
            this.laMemoryReadsCaption.AutoSize = true;
            this.laMemoryReadsCaption.Location = new System.Drawing.Point(312, 88);
            this.laMemoryReadsCaption.Name = "laMemoryReadsCaption";
            this.laMemoryReadsCaption.Size = new System.Drawing.Size(107, 17);
            this.laMemoryReadsCaption.TabIndex = 16;
            this.laMemoryReadsCaption.Text = "Memory read pages:";
            // 
            // laDiskReads
            // 
            this.laDiskReads.AutoSize = true;
            this.laDiskReads.BackColor = System.Drawing.SystemColors.Control;
            this.laDiskReads.ForeColor = System.Drawing.Color.Maroon;
            this.laDiskReads.Location = new System.Drawing.Point(160, 88);
            this.laDiskReads.Name = "laDiskReads";
            this.laDiskReads.Size = new System.Drawing.Size(34, 17);
            this.laDiskReads.TabIndex = 15;
            this.laDiskReads.Text = "label1";
            // 
            // laDiskReadsCaption
            // 
            this.laDiskReadsCaption.AutoSize = true;
            this.laDiskReadsCaption.Location = new System.Drawing.Point(8, 88);
            this.laDiskReadsCaption.Name = "laDiskReadsCaption";
            this.laDiskReadsCaption.Size = new System.Drawing.Size(88, 17);
            this.laDiskReadsCaption.TabIndex = 14;
            this.laDiskReadsCaption.Text = "Disk read pages:";
            // 
            // laBlockedByTransaction
            // 
            this.laBlockedByTransaction.AutoSize = true;
            this.laBlockedByTransaction.BackColor = System.Drawing.SystemColors.Control;
            this.laBlockedByTransaction.ForeColor = System.Drawing.Color.Maroon;
            this.laBlockedByTransaction.Location = new System.Drawing.Point(440, 72);
            this.laBlockedByTransaction.Name = "laBlockedByTransaction";
            this.laBlockedByTransaction.Size = new System.Drawing.Size(34, 17);
            this.laBlockedByTransaction.TabIndex = 13;
            this.laBlockedByTransaction.Text = "label1";
            // 
            // laBlockedByTransactionCaption
            // 
            this.laBlockedByTransactionCaption.AutoSize = true;
            this.laBlockedByTransactionCaption.Location = new System.Drawing.Point(312, 72);
            this.laBlockedByTransactionCaption.Name = "laBlockedByTransactionCaption";
            this.laBlockedByTransactionCaption.Size = new System.Drawing.Size(121, 17);
            this.laBlockedByTransactionCaption.TabIndex = 12;
            this.laBlockedByTransactionCaption.Text = "Blocked by transaction:";
            // 
            // laLocks
            // 
            this.laLocks.AutoSize = true;
            this.laLocks.BackColor = System.Drawing.SystemColors.Control;
            this.laLocks.ForeColor = System.Drawing.Color.Maroon;
            this.laLocks.Location = new System.Drawing.Point(160, 72);
            this.laLocks.Name = "laLocks";
            this.laLocks.Size = new System.Drawing.Size(34, 17);
            this.laLocks.TabIndex = 11;
            this.laLocks.Text = "label1";
            // 
            // laLocksCaption
            // 
            this.laLocksCaption.AutoSize = true;
            this.laLocksCaption.Location = new System.Drawing.Point(8, 72);
            this.laLocksCaption.Name = "laLocksCaption";
            this.laLocksCaption.Size = new System.Drawing.Size(89, 17);
            this.laLocksCaption.TabIndex = 10;
            this.laLocksCaption.Text = "Number of locks:";
            // 
            // laAutoCommit
            // 
            this.laAutoCommit.AutoSize = true;
            this.laAutoCommit.BackColor = System.Drawing.SystemColors.Control;
            this.laAutoCommit.ForeColor = System.Drawing.Color.Maroon;
            this.laAutoCommit.Location = new System.Drawing.Point(440, 56);
            this.laAutoCommit.Name = "laAutoCommit";
            this.laAutoCommit.Size = new System.Drawing.Size(34, 17);
            this.laAutoCommit.TabIndex = 9;
            this.laAutoCommit.Text = "label1";
            // 
            // laAutoCommitCaption
            // 
            this.laAutoCommitCaption.AutoSize = true;
            this.laAutoCommitCaption.Location = new System.Drawing.Point(312, 56);
            this.laAutoCommitCaption.Name = "laAutoCommitCaption";
            this.laAutoCommitCaption.Size = new System.Drawing.Size(72, 17);
            this.laAutoCommitCaption.TabIndex = 8;
            this.laAutoCommitCaption.Text = "Auto commit:";
            // 
            // laTransactionIsolationLevel
            // 
            this.laTransactionIsolationLevel.AutoSize = true;
            this.laTransactionIsolationLevel.BackColor = System.Drawing.SystemColors.Control;
            this.laTransactionIsolationLevel.ForeColor = System.Drawing.Color.Maroon;
            this.laTransactionIsolationLevel.Location = new System.Drawing.Point(160, 56);
            this.laTransactionIsolationLevel.Name = "laTransactionIsolationLevel";
            this.laTransactionIsolationLevel.Size = new System.Drawing.Size(34, 17);
            this.laTransactionIsolationLevel.TabIndex = 7;
            this.laTransactionIsolationLevel.Text = "label1";
            // 
            // laTransactionIsolationLevelCaption
            // 
            this.laTransactionIsolationLevelCaption.AutoSize = true;
            this.laTransactionIsolationLevelCaption.Location = new System.Drawing.Point(8, 56);
            this.laTransactionIsolationLevelCaption.Name = "laTransactionIsolationLevelCaption";
            this.laTransactionIsolationLevelCaption.Size = new System.Drawing.Size(137, 17);
            this.laTransactionIsolationLevelCaption.TabIndex = 6;
            this.laTransactionIsolationLevelCaption.Text = "Transaction isolation level:";
            // 
            // laTransactionState
            // 
            this.laTransactionState.AutoSize = true;
            this.laTransactionState.BackColor = System.Drawing.SystemColors.Control;
            this.laTransactionState.ForeColor = System.Drawing.Color.Maroon;
            this.laTransactionState.Location = new System.Drawing.Point(160, 40);
            this.laTransactionState.Name = "laTransactionState";
            this.laTransactionState.Size = new System.Drawing.Size(34, 17);
            this.laTransactionState.TabIndex = 5;
            this.laTransactionState.Text = "label1";
            // 
            // laTransactionStateCaption
            // 
            this.laTransactionStateCaption.AutoSize = true;
            this.laTransactionStateCaption.Location = new System.Drawing.Point(8, 40);
            this.laTransactionStateCaption.Name = "laTransactionStateCaption";
            this.laTransactionStateCaption.Size = new System.Drawing.Size(94, 17);
            this.laTransactionStateCaption.TabIndex = 4;
            this.laTransactionStateCaption.Text = "Transaction state:";
            // 
            // laRunningState
            // 
            this.laRunningState.AutoSize = true;
            this.laRunningState.BackColor = System.Drawing.SystemColors.Control;
            this.laRunningState.ForeColor = System.Drawing.Color.Maroon;
            this.laRunningState.Location = new System.Drawing.Point(160, 24);
            this.laRunningState.Name = "laRunningState";
            this.laRunningState.Size = new System.Drawing.Size(34, 17);
            this.laRunningState.TabIndex = 3;
            this.laRunningState.Text = "label1";
            // 
            // laSessionID
            // 
            this.laSessionID.AutoSize = true;
            this.laSessionID.BackColor = System.Drawing.SystemColors.Control;
            this.laSessionID.ForeColor = System.Drawing.Color.Maroon;
            this.laSessionID.Location = new System.Drawing.Point(160, 8);
            this.laSessionID.Name = "laSessionID";
            this.laSessionID.Size = new System.Drawing.Size(34, 17);
            this.laSessionID.TabIndex = 2;
            this.laSessionID.Text = "label1";
            // 
            // laRunningStateCaption
            // 
            this.laRunningStateCaption.AutoSize = true;
            this.laRunningStateCaption.Location = new System.Drawing.Point(8, 24);
            this.laRunningStateCaption.Name = "laRunningStateCaption";
            this.laRunningStateCaption.Size = new System.Drawing.Size(77, 17);
            this.laRunningStateCaption.TabIndex = 1;
            this.laRunningStateCaption.Text = "Running state:";
            // 
            // laSessionIDCaption
            // 
            this.laSessionIDCaption.AutoSize = true;
            this.laSessionIDCaption.Location = new System.Drawing.Point(8, 8);
            this.laSessionIDCaption.Name = "laSessionIDCaption";
            this.laSessionIDCaption.Size = new System.Drawing.Size(61, 17);
            this.laSessionIDCaption.TabIndex = 0;
            this.laSessionIDCaption.Text = "Session ID:";
            // 
            // panControls
            // 
            this.panControls.Controls.Add(this.btnRefresh);
            this.panControls.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panControls.Location = new System.Drawing.Point(0, 398);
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
            // SessionListForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(496, 446);
            this.Controls.Add(this.lvSessions);
            this.Controls.Add(this.panDetails);
            this.Controls.Add(this.panControls);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "SessionListForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.WindowsDefaultBounds;
            this.Text = "SessionListForm";
            this.panDetails.ResumeLayout(false);
            this.panControls.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion
        
        /// <summary>
        /// Builds a comma-separated list of the checked items' array positions. When All
        /// Transactions is checked it returns an empty string without looking at the items. For
        /// example, with only Pending and Waiting IO checked it returns "0,2". If every item is
        /// unchecked, the result is also empty: the same string sent for All Transactions.
        /// </summary>
        private string GetViewRunningStates()
        {
            string runningStates = "";
            if (!miViewAllTransactions.Checked)
            {
                for (int i = 0; i < ViewTransactionMenuItems.Length; i++)
                {
                    if (ViewTransactionMenuItems[i].Checked)
                    {
                        if (runningStates != "")
                        {
                            runningStates += ",";
                        }
                        runningStates += i.ToString();
                    }
                }
            }
            return runningStates;
        }

		/// <summary>
		/// Reloads the session list with the current filter, then rebuilds the rows from scratch.
		/// Only COM exceptions are caught and shown here; any other exception goes to the caller.
		/// </summary>
		private void RefreshListView()
		{
		    try
		    {
                string runningStates = GetViewRunningStates();
                _sessions.RefreshSessionList(runningStates);
    			// BeginUpdate and EndUpdate stop the list from redrawing once per added row during
    			// the rebuild.
    			lvSessions.BeginUpdate();
    			lvSessions.Items.Clear();
    			foreach(Session info in _sessions.Sessions)
    			{
                    ListViewItem   item = new ListViewItem(info.ID);
                    // Without this, the per-subitem colours set below are ignored and the row's
                    // style is used for every cell.
                    item.UseItemStyleForSubItems = false;
                    item.SubItems.AddRange(new string[] {Convert.ToString(info.SessionRunningState), 
                                                         info.TransactionID.ToString(),
                                                         info.SessionTransactionState.ToString(),
                                                         info.BlockedByTransactionID.ToString()});
                    // SubItems[1] is the Running State column, because index 0 is the item text,
                    // the session ID. Sessions waiting to be granted a lock get white text on red
                    // in that cell.
                    if (info.SessionRunningState == Session.RunningState.WaitingGrantLock)
                    {
                        item.SubItems[1].BackColor = Color.Red;
                        item.SubItems[1].ForeColor = Color.White;
                    }
                    lvSessions.Items.Add(item);
    			}
    			lvSessions.EndUpdate();

                // Clearing the items drops the selection, so the details panel is emptied to
                // match.
                ResetDetailsView();
		    }
			catch (System.Runtime.InteropServices.COMException e)
			{
				MessageDialog.ShowErrorMessage(this, e.Message);
			}
        }

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Compares the exact type, so any subclass takes the else branch. That branch adds the
			// instance end point to the caption through the InstanceSessionList cast.
			if (_sessions.GetType() == typeof(SessionList))
			{
				Text = String.Format("{0} [{1}]", Caption, _sessions.Server.HostName);
			}
			else
			{
				Text = String.Format("{0} [{1}-{2}]", Caption, _sessions.Server.HostName, (_sessions as InstanceSessionList).ServerInstance.EndPoint);
			}
			
            // The designer fills the value labels with placeholder text. Clearing them here keeps
            // that text hidden even when RefreshListView fails before it resets the panel itself.
            ResetDetailsView();
			RefreshListView();
		}

        /// <summary>
        /// The button only re-reads the selected session's details and does not reload the list;
        /// the menu item and F5 do that.
        /// </summary>
        private void btnRefresh_Click(object sender, EventArgs e)
        {
            RefreshSessionInformation();
        }

        private void lvSessions_SelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshSessionInformation();
        }

        /// <summary>
        /// MultiSelect is off, so the count is 0 or 1. With no selection the panel is cleared. The
        /// lookup uses the row text, which is the session ID. If no session matches, the panel
        /// keeps whatever it showed before. Any exception is caught and reported, not only COM
        /// ones.
        /// </summary>
        private void RefreshSessionInformation()
        {
            try
            {
                if (lvSessions.SelectedItems.Count == 1)
                {
                    Session info = _sessions.SessionByID(lvSessions.SelectedItems[0].Text);
                    if (info != null)
                    {
                        // SessionInfo is called again on each refresh, so the details can be newer
                        // than the row shown in the list.
                        UpdateDetailsView(info.SessionInfo());
                    }
                }
                else
                {
                    ResetDetailsView();
                }
            }
            catch (Exception exc)
            {
                MessageDialog.ShowErrorMessage(this, exc.Message);
            }
        }

        /// <summary>
        /// Copies every field of the fetched information into its label or text box.
        /// ResetDetailsView clears the same set of controls.
        /// </summary>
        private void UpdateDetailsView(Session.SessionInformation si)
        {
            laSessionID.Text = si.sessionID;
            laRunningState.Text = si.RunningStateToString();
            laTransactionState.Text = si.TransactionStateToString();
            laTransactionIsolationLevel.Text = si.transactionIsolationLevel.ToString();
            laAutoCommit.Text = si.autoCommit.ToString();
            laLocks.Text = si.locks.ToString();
            laBlockedByTransaction.Text = si.blockedByTransactionID;
            laDiskReads.Text = si.diskPages.ToString();
            laMemoryReads.Text = si.memoryPages.ToString();
            txtErrorMessage.Text = si.errorMessage;
            txtSql.Text = si.ExecutingSQLToString();
        }

        private void ResetDetailsView()
        {
            laSessionID.Text = "";
            laRunningState.Text = "";
            laTransactionState.Text = "";
            laTransactionIsolationLevel.Text = "";
            laAutoCommit.Text = "";
            laLocks.Text = "";
            laBlockedByTransaction.Text = "";
            laDiskReads.Text = "";
            laMemoryReads.Text = "";
            txtErrorMessage.Text = "";
            txtSql.Text = "";
        }

        private void miRefreshList_Click(object sender, EventArgs e)
        {
            RefreshListView();
        }

        /// <summary>
        /// Clicking All Transactions while it is already checked does nothing, so it cannot be
        /// unchecked directly. Checking it re-checks every state item and reloads the list once.
        /// </summary>
        private void miViewAllTransactions_Click(object sender, EventArgs e)
        {
            if (!miViewAllTransactions.Checked)
            {
                miViewAllTransactions.Checked = true;
                foreach (MenuItem mi in ViewTransactionMenuItems)
                {
                    mi.Checked = true;
                }
                RefreshListView();
            }
        }

        /// <summary>
        /// MenuItem does not toggle its own check mark, so the flip is done here. Unchecking any
        /// item clears All Transactions. Checking the last unchecked item sets it again. The list
        /// then reloads with the new filter.
        /// </summary>
        private void ViewTransactionMenuItemChecked(MenuItem mi)
        {
            mi.Checked = !mi.Checked;
            if (!mi.Checked)
            {
                miViewAllTransactions.Checked = false;
            }
            else
            {
                bool isChecked = true;
                foreach (MenuItem mit in ViewTransactionMenuItems)
                {
                    if (!mit.Checked)
                    {
                        isChecked = false;
                        break;
                    }
                }
                if (isChecked)
                {
                    miViewAllTransactions.Checked = true;
                }
            }
            RefreshListView();
        }

        private void miViewPending_Click(object sender, EventArgs e)
        {
            ViewTransactionMenuItemChecked(miViewPending);
        }

        private void miViewWaitingNET_Click(object sender, EventArgs e)
        {
            ViewTransactionMenuItemChecked(miViewWaitingNET);
        }

        private void miViewWaitingIO_Click(object sender, EventArgs e)
        {
            ViewTransactionMenuItemChecked(miViewWaitingIO);
        }

        private void miViewWaitingGrantLock_Click(object sender, EventArgs e)
        {
            ViewTransactionMenuItemChecked(miViewWaitingGrantLock);
        }

        private void miViewWaitingGrantLatchLock_Click(object sender, EventArgs e)
        {
            ViewTransactionMenuItemChecked(miViewWaitingGrantLatchLock);
        }

        /// <summary>
        /// F5 reloads the whole list, the same as the context menu's Refresh.
        /// </summary>
        private void lvSessions_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F5)
            {
                RefreshListView();
            }
        }
    }
}
