/*
 * Runs the main MDI window of the database manager. A tree on the left shows server groups and
 * servers, and under them databases, tables, procedures and monitor nodes. Each node's Tag holds
 * the model object it stands for, and the context menus, double-click and key handlers act
 * according to that object's type. Changes to groups and servers are copied into an
 * ObjectViewContent so its order matches node positions. Databases, tables and procedures are
 * loaded from the connected server when a node is expanded or refreshed. Context-menu actions work
 * on the selected node, which a right click sets first.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Obbetec.Manager;
using Obbetec.DatabaseManager;
using Microsoft.Win32;
using ActiproSoftware.SyntaxEditor;
using Obbetec.Data.ObbetecClient;
using Obbetec.Manager.Server;

namespace Obbetec.Manager.Forms
{
	using Server = Obbetec.DatabaseManager.Server;

	public class MainForm : SavingSettingsForm
	{
		// these numbers refer to the TreeView image list indexes
		internal const int ServerGroupImageIndex = 0;
		/// <summary>
		/// FolderClosedImageIndex uses image 0, the same image as ServerGroupImageIndex.
		/// TreeView_BeforeExpand and TreeView_AfterCollapse swap folder nodes between the open and
		/// closed images. Each value must match the SetKeyName order in InitializeComponent.
		/// </summary>
		internal const int FolderOpenImageIndex = 1;
		internal const int FolderClosedImageIndex = 0;
		internal const int ServerImageIndex = 2;
		internal const int DatabaseImageIndex = 3;
		internal const int MonitorImageIndex = 4;
		internal const int SessionsImageIndex = 5;
		internal const int ActivityImageIndex = 6;
		internal const int ClusterImageIndex = 7;
		internal const int ProcedureImageIndex = 8;
		internal const int TableImageIndex = 9;

		/// <summary>
		/// Values are cast to int to set node images. FolderClosed 0, Server 2 and Database 3 are
		/// the members the code uses, and they equal the matching constants above.
		/// </summary>
		enum ObjectViewImages
		{
			FolderClosed = 0,
			FolderOpened,
			Server,
			Database,
			Table,
			Procedure,
			Instance,
			Manager = 10,
		}

		/// <summary>
		/// Wraps treeView and builds or refreshes the monitor, instance group and cluster nodes
		/// when the form asks.
		/// </summary>
		private Obbetec.DatabaseManager.DatabaseObjectView _objectView;
		int queryWindowCount;
		private System.Windows.Forms.MenuItem closeAllWindowsMenuItem;
		private System.Windows.Forms.MenuItem menuSeparator5;
		private System.Windows.Forms.MenuItem exportDataTableContextMenuItem;
		private System.Windows.Forms.MenuItem tableMenuItem;
		private System.Windows.Forms.MenuItem exportDataMenuItem;
		private System.Windows.Forms.MenuItem importDataTableContextMenuItem;
		private System.Windows.Forms.MenuItem executeProcedureContextMenuItem;

		/// <summary>
		/// Model of server groups and servers that is kept in step with the tree. It is updated on
		/// every group or server change, rebuilt after a drag, and read in OnLoad to fill the tree.
		/// </summary>
		private ObjectViewContent objectViewContent;
		/// <summary>
		/// Set by a right click on a node and cleared by GetContextMenuNode; the handlers
		/// themselves read SelectedNode.
		/// </summary>
		private System.Windows.Forms.TreeNode rightClickedNode;
		private System.Windows.Forms.ToolStrip toolbar;
		private System.Windows.Forms.ToolStripButton newServerGroupToolbarButton;
		private System.Windows.Forms.ToolStripButton newQueryToolbarButton;
		private System.Windows.Forms.MenuItem helpContentsMenuItem;
		private System.Windows.Forms.MenuItem menuSeparator4;
		private System.Windows.Forms.MainMenu managerMenu;
		private System.Windows.Forms.MenuItem fileMenuItem;
		private System.Windows.Forms.MenuItem windowMenuItem;
		private System.Windows.Forms.MenuItem helpMenuItem;
		private System.Windows.Forms.MenuItem newServerGroupMenuItem;
		private System.Windows.Forms.MenuItem newQueryMenuItem;
		private System.Windows.Forms.MenuItem separator1;
		private System.Windows.Forms.MenuItem exitMenuItem;
		private System.Windows.Forms.MenuItem closeWindowMenuItem;
		private System.Windows.Forms.MenuItem aboutMenuItem;
		private System.Windows.Forms.StatusStrip statusBar;
		private System.Windows.Forms.ToolStripStatusLabel messagesPanel;
		internal System.Windows.Forms.ContextMenu serverGroupContextMenu;
		internal System.Windows.Forms.ContextMenu serverContextMenu;
		internal System.Windows.Forms.ContextMenu databaseGroupContextMenu;
		private System.Windows.Forms.ContextMenu databaseContextMenu;
		internal System.Windows.Forms.ContextMenu tableGroupContextMenu;
		private System.Windows.Forms.ContextMenu tableContextMenu;
		internal System.Windows.Forms.ContextMenu procedureGroupContextMenu;
		private System.Windows.Forms.ContextMenu procedureContextMenu;
		internal System.Windows.Forms.ContextMenu clusterContextMenu;
		internal System.Windows.Forms.ContextMenu clusterInstanceContextMenu;
		private System.Windows.Forms.MenuItem serverRegistrationServerGroupContextMenuItem;
		private System.Windows.Forms.MenuItem serverInstallationServerGroupContextMenuItem;
		private System.Windows.Forms.MenuItem separator2;
		private System.Windows.Forms.MenuItem renameServerGroupContextMenuItem;
		private System.Windows.Forms.MenuItem deleteServerGroupServerGroupContextMenuItem;
		private System.Windows.Forms.MenuItem connectServerContextMenuItem;
		private System.Windows.Forms.MenuItem disconnectServerContextMenuItem;
		private System.Windows.Forms.MenuItem separator3;
		private System.Windows.Forms.MenuItem refreshServerContextMenuItem;
		private System.Windows.Forms.MenuItem separator4;
		private System.Windows.Forms.MenuItem deleteServerGroupServerContextMenuItem;
		private System.Windows.Forms.MenuItem uninstallServerContextMenuItem;
		private System.Windows.Forms.MenuItem separator5;
		private System.Windows.Forms.MenuItem propertiesServerContextMenuItem;
		private System.Windows.Forms.MenuItem createDatabaseDatabaseGroupContextMenuItem;
		private System.Windows.Forms.MenuItem separator6;
		private System.Windows.Forms.MenuItem refreshDatabaseGroupContextMenuItem;
		private System.Windows.Forms.MenuItem refreshDatabaseContextMenuItem;
		private System.Windows.Forms.MenuItem separator7;
		private System.Windows.Forms.MenuItem dropDatabaseContextMenuItem;
		private System.Windows.Forms.MenuItem separator8;
		private System.Windows.Forms.MenuItem propertiesDatabaseContextMenuItem;
		private System.Windows.Forms.MenuItem CreateTableTableGroupContextMenuItem;
		private System.Windows.Forms.MenuItem alterTableContextMenuItem;
		private System.Windows.Forms.MenuItem separator9;
		private System.Windows.Forms.MenuItem dropTableContextMenuItem;
		private System.Windows.Forms.MenuItem createProcedureProcedureGroupContextMenuItem;
		private System.Windows.Forms.MenuItem alterProcedureContextMenuItem;
		private System.Windows.Forms.MenuItem separator10;
		private System.Windows.Forms.MenuItem dropProcedureContextMenuItem;
		private System.Windows.Forms.MenuItem alterClusterContextMenuItem;
		private System.Windows.Forms.MenuItem propertiesClusterInstanceContextMenuItem;
		private System.Windows.Forms.Splitter splitter;
		private System.Windows.Forms.TreeView treeView;
		private System.Windows.Forms.ImageList treeViewImageList;

		private string helpFile = "obbetec-manager.chm";

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Shared default settings object; its SplitPosition is restored in OnLoad and saved in
		/// OnClosing.
		/// </summary>
		private Obbetec.Manager.Properties.Settings privateSettings = Obbetec.Manager.Properties.Settings.Default;

		/// <summary>
		/// Exposes the DatabaseObjectView made in the constructor.
		/// </summary>
		public Obbetec.DatabaseManager.DatabaseObjectView ObjectView
		{
			get
			{
				return _objectView;
			}
		}

		public MainForm()
		{
			// InitializeComponent must run first because it creates treeView, which the
			// DatabaseObjectView wraps. The tree is only filled later, in OnLoad.
			InitializeComponent();
			_objectView = new Obbetec.DatabaseManager.DatabaseObjectView(treeView);
			objectViewContent = new Obbetec.DatabaseManager.ObjectViewContent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// components owns the image list and main menu created against it, so disposing it
				// releases them along with the form.
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Forms Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.treeView = new System.Windows.Forms.TreeView();
			this.treeViewImageList = new System.Windows.Forms.ImageList(this.components);
			this.splitter = new System.Windows.Forms.Splitter();
			this.managerMenu = new System.Windows.Forms.MainMenu(this.components);
			this.fileMenuItem = new System.Windows.Forms.MenuItem();
			this.newServerGroupMenuItem = new System.Windows.Forms.MenuItem();
			this.newQueryMenuItem = new System.Windows.Forms.MenuItem();
			this.separator1 = new System.Windows.Forms.MenuItem();
			this.exitMenuItem = new System.Windows.Forms.MenuItem();
			this.windowMenuItem = new System.Windows.Forms.MenuItem();
			this.closeWindowMenuItem = new System.Windows.Forms.MenuItem();
			this.closeAllWindowsMenuItem = new System.Windows.Forms.MenuItem();
			this.helpMenuItem = new System.Windows.Forms.MenuItem();
			this.helpContentsMenuItem = new System.Windows.Forms.MenuItem();
			this.menuSeparator4 = new System.Windows.Forms.MenuItem();
			this.aboutMenuItem = new System.Windows.Forms.MenuItem();
			this.tableMenuItem = new System.Windows.Forms.MenuItem();
			this.exportDataMenuItem = new System.Windows.Forms.MenuItem();
			this.statusBar = new System.Windows.Forms.StatusStrip();
			this.messagesPanel = new System.Windows.Forms.ToolStripStatusLabel();
			this.serverGroupContextMenu = new System.Windows.Forms.ContextMenu();
			this.serverRegistrationServerGroupContextMenuItem = new System.Windows.Forms.MenuItem();
			this.serverInstallationServerGroupContextMenuItem = new System.Windows.Forms.MenuItem();
			this.separator2 = new System.Windows.Forms.MenuItem();
			this.renameServerGroupContextMenuItem = new System.Windows.Forms.MenuItem();
			this.deleteServerGroupServerGroupContextMenuItem = new System.Windows.Forms.MenuItem();
			this.serverContextMenu = new System.Windows.Forms.ContextMenu();
			this.connectServerContextMenuItem = new System.Windows.Forms.MenuItem();
			this.disconnectServerContextMenuItem = new System.Windows.Forms.MenuItem();
			this.separator3 = new System.Windows.Forms.MenuItem();
			this.refreshServerContextMenuItem = new System.Windows.Forms.MenuItem();
			this.separator4 = new System.Windows.Forms.MenuItem();
			this.deleteServerGroupServerContextMenuItem = new System.Windows.Forms.MenuItem();
			this.uninstallServerContextMenuItem = new System.Windows.Forms.MenuItem();
			this.separator5 = new System.Windows.Forms.MenuItem();
			this.propertiesServerContextMenuItem = new System.Windows.Forms.MenuItem();
			this.databaseGroupContextMenu = new System.Windows.Forms.ContextMenu();
			this.createDatabaseDatabaseGroupContextMenuItem = new System.Windows.Forms.MenuItem();
			this.separator6 = new System.Windows.Forms.MenuItem();
			this.refreshDatabaseGroupContextMenuItem = new System.Windows.Forms.MenuItem();
			this.databaseContextMenu = new System.Windows.Forms.ContextMenu();
			this.refreshDatabaseContextMenuItem = new System.Windows.Forms.MenuItem();
			this.separator7 = new System.Windows.Forms.MenuItem();
			this.dropDatabaseContextMenuItem = new System.Windows.Forms.MenuItem();
			this.separator8 = new System.Windows.Forms.MenuItem();
			this.propertiesDatabaseContextMenuItem = new System.Windows.Forms.MenuItem();
			this.tableGroupContextMenu = new System.Windows.Forms.ContextMenu();
			this.CreateTableTableGroupContextMenuItem = new System.Windows.Forms.MenuItem();
			this.tableContextMenu = new System.Windows.Forms.ContextMenu();
			this.alterTableContextMenuItem = new System.Windows.Forms.MenuItem();
			this.menuSeparator5 = new System.Windows.Forms.MenuItem();
			this.exportDataTableContextMenuItem = new System.Windows.Forms.MenuItem();
			this.importDataTableContextMenuItem = new System.Windows.Forms.MenuItem();
			this.separator9 = new System.Windows.Forms.MenuItem();
			this.dropTableContextMenuItem = new System.Windows.Forms.MenuItem();
			this.procedureGroupContextMenu = new System.Windows.Forms.ContextMenu();
			this.createProcedureProcedureGroupContextMenuItem = new System.Windows.Forms.MenuItem();
			this.procedureContextMenu = new System.Windows.Forms.ContextMenu();
			this.alterProcedureContextMenuItem = new System.Windows.Forms.MenuItem();
			this.executeProcedureContextMenuItem = new System.Windows.Forms.MenuItem();
			this.separator10 = new System.Windows.Forms.MenuItem();
			this.dropProcedureContextMenuItem = new System.Windows.Forms.MenuItem();
			this.clusterContextMenu = new System.Windows.Forms.ContextMenu();
			this.alterClusterContextMenuItem = new System.Windows.Forms.MenuItem();
			this.clusterInstanceContextMenu = new System.Windows.Forms.ContextMenu();
			this.propertiesClusterInstanceContextMenuItem = new System.Windows.Forms.MenuItem();
			this.toolbar = new System.Windows.Forms.ToolStrip();
			this.newServerGroupToolbarButton = new System.Windows.Forms.ToolStripButton();
			this.newQueryToolbarButton = new System.Windows.Forms.ToolStripButton();
			this.statusBar.SuspendLayout();
			this.toolbar.SuspendLayout();
			this.SuspendLayout();
			// 
			// treeView
			// 
			this.treeView.AllowDrop = true;
			this.treeView.Dock = System.Windows.Forms.DockStyle.Left;
			this.treeView.HideSelection = false;
			this.treeView.ImageIndex = 0;
			this.treeView.ImageList = this.treeViewImageList;
			this.treeView.Location = new System.Drawing.Point(0, 25);
			this.treeView.Name = "treeView";
			this.treeView.SelectedImageIndex = 0;
			this.treeView.Size = new System.Drawing.Size(144, 346);
			this.treeView.TabIndex = 2;
			this.treeView.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.TreeView_AfterCollapse);
			this.treeView.DragDrop += new System.Windows.Forms.DragEventHandler(this.objectView_DragDrop);
			this.treeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.TreeView_BeforeExpand);
			this.treeView.DragOver += new System.Windows.Forms.DragEventHandler(this.objectView_DragOver);
			this.treeView.DoubleClick += new System.EventHandler(this.TreeView_DoubleClick);
			this.treeView.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.objectView_AfterLabelEdit);
			this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.objectView_AfterSelect);
			this.treeView.DragEnter += new System.Windows.Forms.DragEventHandler(this.objectView_DragEnter);
			this.treeView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TreeView_KeyDown);
			this.treeView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.objectView_ItemDrag);
			this.treeView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TreeView_MouseDown);
			// 
			// treeViewImageList
			// 
			this.treeViewImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("treeViewImageList.ImageStream")));
			this.treeViewImageList.TransparentColor = System.Drawing.Color.Transparent;
			this.treeViewImageList.Images.SetKeyName(0, "folder_closed.ico");
			this.treeViewImageList.Images.SetKeyName(1, "folder_open.ico");
			this.treeViewImageList.Images.SetKeyName(2, "server.bmp");
			this.treeViewImageList.Images.SetKeyName(3, "database.bmp");
			this.treeViewImageList.Images.SetKeyName(4, "monitor.ico");
			this.treeViewImageList.Images.SetKeyName(5, "sessions.ico");
			this.treeViewImageList.Images.SetKeyName(6, "activity.ico");
			this.treeViewImageList.Images.SetKeyName(7, "cluster.ico");
			this.treeViewImageList.Images.SetKeyName(8, "procedure.ico");
			this.treeViewImageList.Images.SetKeyName(9, "table.ico");
			// 
			// splitter
			// 
			this.splitter.Location = new System.Drawing.Point(144, 25);
			this.splitter.Name = "splitter";
			this.splitter.Size = new System.Drawing.Size(3, 346);
			this.splitter.TabIndex = 3;
			this.splitter.TabStop = false;
			// 
			// managerMenu
			// 
			this.managerMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.fileMenuItem,
            this.windowMenuItem,
            this.helpMenuItem,
            this.tableMenuItem});
			// 
			// fileMenuItem
			// 
			this.fileMenuItem.Index = 0;
			this.fileMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.newServerGroupMenuItem,
            this.newQueryMenuItem,
            this.separator1,
            this.exitMenuItem});
			this.fileMenuItem.Text = "&File";
			// 
			// newServerGroupMenuItem
			// 
			this.newServerGroupMenuItem.Index = 0;
			this.newServerGroupMenuItem.Text = "New Server &Group";
			this.newServerGroupMenuItem.Click += new System.EventHandler(this.NewServerGroupMenuItem_Click);
			// 
			// newQueryMenuItem
			// 
			this.newQueryMenuItem.Index = 1;
			this.newQueryMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlQ;
			this.newQueryMenuItem.Text = "New &Query Window";
			this.newQueryMenuItem.Click += new System.EventHandler(this.NewQueryMenuItem_Click);
			// 
			// separator1
			// 
			this.separator1.Index = 2;
			this.separator1.Text = "-";
			// 
			// exitMenuItem
			// 
			this.exitMenuItem.Index = 3;
			this.exitMenuItem.Text = "E&xit";
			this.exitMenuItem.Click += new System.EventHandler(this.ExitMenuItem_Click);
			// 
			// windowMenuItem
			// 
			this.windowMenuItem.Index = 1;
			this.windowMenuItem.MdiList = true;
			this.windowMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.closeWindowMenuItem,
            this.closeAllWindowsMenuItem});
			this.windowMenuItem.MergeOrder = 2;
			this.windowMenuItem.Text = "&Window";
			// 
			// closeWindowMenuItem
			// 
			this.closeWindowMenuItem.Index = 0;
			this.closeWindowMenuItem.Text = "&Close Active Window";
			this.closeWindowMenuItem.Click += new System.EventHandler(this.CloseWindowMenuItem_Click);
			// 
			// closeAllWindowsMenuItem
			// 
			this.closeAllWindowsMenuItem.Index = 1;
			this.closeAllWindowsMenuItem.Text = "C&lose All Windows";
			this.closeAllWindowsMenuItem.Click += new System.EventHandler(this.CloseAllWindowsMenuItem_Click);
			// 
			// helpMenuItem
			// 
			this.helpMenuItem.Index = 2;
			this.helpMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.helpContentsMenuItem,
            this.menuSeparator4,
            this.aboutMenuItem});
			this.helpMenuItem.MergeOrder = 2;
			this.helpMenuItem.Text = "&Help";
			// 
			// helpContentsMenuItem
			// 
			this.helpContentsMenuItem.Index = 0;
			this.helpContentsMenuItem.Text = "&Contents";
			this.helpContentsMenuItem.Click += new System.EventHandler(this.HelpContentsMenuItem_Click);
			// 
			// menuSeparator4
			// 
			this.menuSeparator4.Index = 1;
			this.menuSeparator4.Text = "-";
			// 
			// aboutMenuItem
			// 
			this.aboutMenuItem.Index = 2;
			this.aboutMenuItem.Text = "&About Obbetec Database Manager";
			this.aboutMenuItem.Click += new System.EventHandler(this.AboutMenuItem_Click);
			// 
			// tableMenuItem
			// 
			this.tableMenuItem.Index = 3;
			this.tableMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.exportDataMenuItem});
			this.tableMenuItem.Text = "Table";
			this.tableMenuItem.Visible = false;
			// 
			// exportDataMenuItem
			// 
			this.exportDataMenuItem.Index = 0;
			this.exportDataMenuItem.Text = "Export Data...";
			this.exportDataMenuItem.Click += new System.EventHandler(this.ExportDataMenuItem_Click);
			// 
			// statusBar
			// 
			this.statusBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.messagesPanel});
			this.statusBar.Location = new System.Drawing.Point(0, 371);
			this.statusBar.Name = "statusBar";
			this.statusBar.Size = new System.Drawing.Size(610, 22);
			this.statusBar.TabIndex = 12;
			this.statusBar.Text = "statusStrip1";
			// 
			// messagesPanel
			// 
			this.messagesPanel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.messagesPanel.Name = "messagesPanel";
			this.messagesPanel.Size = new System.Drawing.Size(595, 17);
			this.messagesPanel.Spring = true;
			this.messagesPanel.Text = "Ready";
			this.messagesPanel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// serverGroupContextMenu
			// 
			this.serverGroupContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.serverRegistrationServerGroupContextMenuItem,
            this.serverInstallationServerGroupContextMenuItem,
            this.separator2,
            this.renameServerGroupContextMenuItem,
            this.deleteServerGroupServerGroupContextMenuItem});
			// 
			// serverRegistrationServerGroupContextMenuItem
			// 
			this.serverRegistrationServerGroupContextMenuItem.Index = 0;
			this.serverRegistrationServerGroupContextMenuItem.Text = "New Obbetec Server Registration...";
			this.serverRegistrationServerGroupContextMenuItem.Click += new System.EventHandler(this.ServerRegistrationContextMenuItem_Click);
			// 
			// serverInstallationServerGroupContextMenuItem
			// 
			this.serverInstallationServerGroupContextMenuItem.Index = 1;
			this.serverInstallationServerGroupContextMenuItem.Text = "Server Installation Wizard...";
			this.serverInstallationServerGroupContextMenuItem.Click += new System.EventHandler(this.ServerInstallationContextMenuItem_Click);
			// 
			// separator2
			// 
			this.separator2.Index = 2;
			this.separator2.Text = "-";
			// 
			// renameServerGroupContextMenuItem
			// 
			this.renameServerGroupContextMenuItem.Index = 3;
			this.renameServerGroupContextMenuItem.Text = "Rename";
			this.renameServerGroupContextMenuItem.Click += new System.EventHandler(this.RenameServerGroupContextMenuItem_Click);
			// 
			// deleteServerGroupServerGroupContextMenuItem
			// 
			this.deleteServerGroupServerGroupContextMenuItem.Index = 4;
			this.deleteServerGroupServerGroupContextMenuItem.Text = "Delete Server Group";
			this.deleteServerGroupServerGroupContextMenuItem.Click += new System.EventHandler(this.DeleteServerGroupContextMenuItem_Click);
			// 
			// serverContextMenu
			// 
			this.serverContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.connectServerContextMenuItem,
            this.disconnectServerContextMenuItem,
            this.separator3,
            this.refreshServerContextMenuItem,
            this.separator4,
            this.deleteServerGroupServerContextMenuItem,
            this.uninstallServerContextMenuItem,
            this.separator5,
            this.propertiesServerContextMenuItem});
			// 
			// connectServerContextMenuItem
			// 
			this.connectServerContextMenuItem.Index = 0;
			this.connectServerContextMenuItem.Text = "Connect to Server";
			this.connectServerContextMenuItem.Click += new System.EventHandler(this.ConnectServerContextMenuItem_Click);
			// 
			// disconnectServerContextMenuItem
			// 
			this.disconnectServerContextMenuItem.Index = 1;
			this.disconnectServerContextMenuItem.Text = "Disconnect from Server";
			this.disconnectServerContextMenuItem.Click += new System.EventHandler(this.DisconnectServerContextMenuItem_Click);
			// 
			// separator3
			// 
			this.separator3.Index = 2;
			this.separator3.Text = "-";
			// 
			// refreshServerContextMenuItem
			// 
			this.refreshServerContextMenuItem.Index = 3;
			this.refreshServerContextMenuItem.Text = "Refresh";
			this.refreshServerContextMenuItem.Click += new System.EventHandler(this.RefreshServerContextMenuItem_Click);
			// 
			// separator4
			// 
			this.separator4.Index = 4;
			this.separator4.Text = "-";
			// 
			// deleteServerGroupServerContextMenuItem
			// 
			this.deleteServerGroupServerContextMenuItem.Index = 5;
			this.deleteServerGroupServerContextMenuItem.Text = "Delete Server from Group";
			this.deleteServerGroupServerContextMenuItem.Click += new System.EventHandler(this.DeleteFromGroupServerContextMenuItem_Click);
			// 
			// uninstallServerContextMenuItem
			// 
			this.uninstallServerContextMenuItem.Index = 6;
			this.uninstallServerContextMenuItem.Text = "Uninstall Server...";
			this.uninstallServerContextMenuItem.Click += new System.EventHandler(this.UninstallServerContextMenuItem_Click);
			// 
			// separator5
			// 
			this.separator5.Index = 7;
			this.separator5.Text = "-";
			// 
			// propertiesServerContextMenuItem
			// 
			this.propertiesServerContextMenuItem.Index = 8;
			this.propertiesServerContextMenuItem.Text = "Properties";
			this.propertiesServerContextMenuItem.Click += new System.EventHandler(this.PropertiesServerContextMenuItem_Click);
			// 
			// databaseGroupContextMenu
			// 
			this.databaseGroupContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.createDatabaseDatabaseGroupContextMenuItem,
            this.separator6,
            this.refreshDatabaseGroupContextMenuItem});
			// 
			// createDatabaseDatabaseGroupContextMenuItem
			// 
			this.createDatabaseDatabaseGroupContextMenuItem.Index = 0;
			this.createDatabaseDatabaseGroupContextMenuItem.Text = "Create Database...";
			this.createDatabaseDatabaseGroupContextMenuItem.Click += new System.EventHandler(this.CreateDatabaseGroupContextMenuItem_Click);
			// 
			// separator6
			// 
			this.separator6.Index = 1;
			this.separator6.Text = "-";
			// 
			// refreshDatabaseGroupContextMenuItem
			// 
			this.refreshDatabaseGroupContextMenuItem.Index = 2;
			this.refreshDatabaseGroupContextMenuItem.Text = "Refresh";
			this.refreshDatabaseGroupContextMenuItem.Click += new System.EventHandler(this.RefreshDatabaseGroupContextMenuItem_Click);
			// 
			// databaseContextMenu
			// 
			this.databaseContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.refreshDatabaseContextMenuItem,
            this.separator7,
            this.dropDatabaseContextMenuItem,
            this.separator8,
            this.propertiesDatabaseContextMenuItem});
			// 
			// refreshDatabaseContextMenuItem
			// 
			this.refreshDatabaseContextMenuItem.Index = 0;
			this.refreshDatabaseContextMenuItem.Text = "Refresh";
			this.refreshDatabaseContextMenuItem.Click += new System.EventHandler(this.RefreshDatabaseContextMenuItem_Click);
			// 
			// separator7
			// 
			this.separator7.Index = 1;
			this.separator7.Text = "-";
			// 
			// dropDatabaseContextMenuItem
			// 
			this.dropDatabaseContextMenuItem.Index = 2;
			this.dropDatabaseContextMenuItem.Text = "Drop Database";
			this.dropDatabaseContextMenuItem.Click += new System.EventHandler(this.DropDatabaseContextMenuItem_Click);
			// 
			// separator8
			// 
			this.separator8.Index = 3;
			this.separator8.Text = "-";
			// 
			// propertiesDatabaseContextMenuItem
			// 
			this.propertiesDatabaseContextMenuItem.Index = 4;
			this.propertiesDatabaseContextMenuItem.Text = "Properties";
			this.propertiesDatabaseContextMenuItem.Click += new System.EventHandler(this.PropertiesDatabaseContextMenuItem_Click);
			// 
			// tableGroupContextMenu
			// 
			this.tableGroupContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.CreateTableTableGroupContextMenuItem});
			// 
			// CreateTableTableGroupContextMenuItem
			// 
			this.CreateTableTableGroupContextMenuItem.Index = 0;
			this.CreateTableTableGroupContextMenuItem.Text = "Create Table...";
			this.CreateTableTableGroupContextMenuItem.Click += new System.EventHandler(this.CreateTableGroupContextMenuItem_Click);
			// 
			// tableContextMenu
			// 
			this.tableContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.alterTableContextMenuItem,
            this.menuSeparator5,
            this.exportDataTableContextMenuItem,
            this.importDataTableContextMenuItem,
            this.separator9,
            this.dropTableContextMenuItem});
			// 
			// alterTableContextMenuItem
			// 
			this.alterTableContextMenuItem.Index = 0;
			this.alterTableContextMenuItem.Text = "Alter Table";
			this.alterTableContextMenuItem.Click += new System.EventHandler(this.AlterTableContextMenuItem_Click);
			// 
			// menuSeparator5
			// 
			this.menuSeparator5.Index = 1;
			this.menuSeparator5.Text = "-";
			// 
			// exportDataTableContextMenuItem
			// 
			this.exportDataTableContextMenuItem.Index = 2;
			this.exportDataTableContextMenuItem.Text = "Export Data...";
			this.exportDataTableContextMenuItem.Click += new System.EventHandler(this.ExportDataMenuItem_Click);
			// 
			// importDataTableContextMenuItem
			// 
			this.importDataTableContextMenuItem.Index = 3;
			this.importDataTableContextMenuItem.Text = "Import Data...";
			this.importDataTableContextMenuItem.Click += new System.EventHandler(this.ImportDataTableContextMenuItem_Click);
			// 
			// separator9
			// 
			this.separator9.Index = 4;
			this.separator9.Text = "-";
			// 
			// dropTableContextMenuItem
			// 
			this.dropTableContextMenuItem.Index = 5;
			this.dropTableContextMenuItem.Text = "Drop Table";
			this.dropTableContextMenuItem.Click += new System.EventHandler(this.DropTableContextMenuItem_Click);
			// 
			// procedureGroupContextMenu
			// 
			this.procedureGroupContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.createProcedureProcedureGroupContextMenuItem});
			// 
			// createProcedureProcedureGroupContextMenuItem
			// 
			this.createProcedureProcedureGroupContextMenuItem.Index = 0;
			this.createProcedureProcedureGroupContextMenuItem.Text = "Create Procedure";
			this.createProcedureProcedureGroupContextMenuItem.Click += new System.EventHandler(this.CreateProcedureProcedureGroupContextMenuItem_Click);
			// 
			// procedureContextMenu
			// 
			this.procedureContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.alterProcedureContextMenuItem,
            this.executeProcedureContextMenuItem,
            this.separator10,
            this.dropProcedureContextMenuItem});
			// 
			// alterProcedureContextMenuItem
			// 
			this.alterProcedureContextMenuItem.Index = 0;
			this.alterProcedureContextMenuItem.Text = "Alter Procedure";
			this.alterProcedureContextMenuItem.Click += new System.EventHandler(this.AlterProcedureContextMenuItem_Click);
			// 
			// executeProcedureContextMenuItem
			// 
			this.executeProcedureContextMenuItem.Index = 1;
			this.executeProcedureContextMenuItem.Text = "Execute";
			this.executeProcedureContextMenuItem.Click += new System.EventHandler(this.ExecuteProcedureContextMenuItem_Click);
			// 
			// separator10
			// 
			this.separator10.Index = 2;
			this.separator10.Text = "-";
			// 
			// dropProcedureContextMenuItem
			// 
			this.dropProcedureContextMenuItem.Index = 3;
			this.dropProcedureContextMenuItem.Text = "Drop Procedure";
			this.dropProcedureContextMenuItem.Click += new System.EventHandler(this.DropProcedureContextMenuItem_Click);
			// 
			// clusterContextMenu
			// 
			this.clusterContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.alterClusterContextMenuItem});
			// 
			// alterClusterContextMenuItem
			// 
			this.alterClusterContextMenuItem.Index = 0;
			this.alterClusterContextMenuItem.Text = "Alter Cluster";
			this.alterClusterContextMenuItem.Click += new System.EventHandler(this.AlterClusterContextMenuItem_Click);
			// 
			// clusterInstanceContextMenu
			// 
			this.clusterInstanceContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.propertiesClusterInstanceContextMenuItem});
			// 
			// propertiesClusterInstanceContextMenuItem
			// 
			this.propertiesClusterInstanceContextMenuItem.Index = 0;
			this.propertiesClusterInstanceContextMenuItem.Text = "Properties";
			this.propertiesClusterInstanceContextMenuItem.Click += new System.EventHandler(this.PropertiesClusterInstanceContextMenuItem_Click);
			// 
			// toolbar
			// 
			this.toolbar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newServerGroupToolbarButton,
            this.newQueryToolbarButton});
			this.toolbar.Location = new System.Drawing.Point(0, 0);
			this.toolbar.Name = "toolbar";
			this.toolbar.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.toolbar.Size = new System.Drawing.Size(610, 25);
			this.toolbar.TabIndex = 14;
			this.toolbar.Text = "toolbar";
			// 
			// newServerGroupToolbarButton
			// 
			this.newServerGroupToolbarButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.newServerGroupToolbarButton.Image = ((System.Drawing.Image)(resources.GetObject("newServerGroupToolbarButton.Image")));
			this.newServerGroupToolbarButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.newServerGroupToolbarButton.Name = "newServerGroupToolbarButton";
			this.newServerGroupToolbarButton.Size = new System.Drawing.Size(23, 22);
			this.newServerGroupToolbarButton.Text = "newServerGroupToolbarButton";
			this.newServerGroupToolbarButton.ToolTipText = "New Server Group";
			this.newServerGroupToolbarButton.Click += new System.EventHandler(this.NewServerGroupToolbarButton_Click);
			// 
			// newQueryToolbarButton
			// 
			this.newQueryToolbarButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.newQueryToolbarButton.Image = ((System.Drawing.Image)(resources.GetObject("newQueryToolbarButton.Image")));
			this.newQueryToolbarButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.newQueryToolbarButton.Name = "newQueryToolbarButton";
			this.newQueryToolbarButton.Size = new System.Drawing.Size(23, 22);
			this.newQueryToolbarButton.Text = "newQueryToolbarButton";
			this.newQueryToolbarButton.ToolTipText = "New Query Window";
			this.newQueryToolbarButton.Click += new System.EventHandler(this.NewQueryToolbarButton_Click);
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(610, 393);
			this.Controls.Add(this.splitter);
			this.Controls.Add(this.treeView);
			this.Controls.Add(this.statusBar);
			this.Controls.Add(this.toolbar);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.IsMdiContainer = true;
			this.KeyPreview = true;
			this.Menu = this.managerMenu;
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.WindowsDefaultBounds;
			this.Text = "MainForm";
			this.statusBar.ResumeLayout(false);
			this.statusBar.PerformLayout();
			this.toolbar.ResumeLayout(false);
			this.toolbar.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		void CreateQueryWindow()
		{
			// Offers the servers already in the tree as choices and does nothing if the dialog is
			// cancelled. If ShowQueryForm throws, the error is shown and the new form is closed;
			// the wait cursor is always reset.
			ServerConnectForm form = new ServerConnectForm(MakeKnownServersList());
			if(form.ShowDialog(this) == DialogResult.OK)
			{
				Cursor.Current = Cursors.WaitCursor;
                QueryForm queryForm = new QueryForm(form.HostName, form.PortNumber);
				queryForm.MdiParent = this;
				try
				{
					queryForm.ShowQueryForm();
				}
                catch (Exception exception)
				{
					MessageDialog.ShowErrorMessage(this, exception.Message);
					queryForm.Close();
				}
				finally
				{
					Cursor.Current = Cursors.Default;
				}
			}
		}

		// closes the main window
		void ExitApplication()
		{
			Close();
		}

		// stores the edited server group name, adding the group if it is new
		void objectView_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
		{
			// A null Label means the edit ended with no change, so only an empty string is
			// rejected. Rejecting cancels the edit and restarts it, so the user must type a name.
			if(e.Label != null && e.Label.Length == 0)
			{
				e.CancelEdit = true;
				Globals.ShowWarningMessage(this, "Server Group name can not be blank.");
				e.Node.BeginEdit();
				return;
			}
			// LabelEdit is turned off again, so only RenameServerGroup and CreateNewServerGroup
			// can start an edit. When Label is null the node's current text is kept as the name.
			e.Node.EndEdit(false);
			treeView.LabelEdit = false;
			string groupName = e.Label != null ? e.Label : e.Node.Text;
			ServerGroup serverGroup;
			// A tagged node is an existing group being renamed. An untagged node is the
			// placeholder from CreateNewServerGroup; it gets its ServerGroup here, with its tree
			// position as the group index.
			if(e.Node.Tag != null)
			{
				serverGroup = e.Node.Tag as ServerGroup;
				serverGroup.GroupName = groupName;
				objectViewContent.ReplaceServerGroup(serverGroup);
			}
			else
			{
				serverGroup = new ServerGroup(groupName, e.Node.Index);
				e.Node.Tag = serverGroup;
				objectViewContent.AddServerGroup(serverGroup);
			}
			// refresh displayed group name
			treeView.SelectedNode = null;
			treeView.SelectedNode = e.Node;
		}

		// disable buttons in toolbar
		void DisableToolBarButtons(System.Windows.Forms.ToolBar toolBar)
		{
			// Disables every button of a classic ToolBar except separators.
			for(int i = 0; i < toolBar.Buttons.Count; i++)
				if(toolBar.Buttons[i].Style != ToolBarButtonStyle.Separator)
					toolBar.Buttons[i].Enabled = false;
		}

		void objectView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
		}

		// deal with drag and drop server group and server reordering
		void objectView_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
		{
			// Only a left-button drag of a group or server node starts a move; every other drag is
			// ignored.
			if(e.Button == MouseButtons.Left)
			{
				TreeNode node = e.Item as TreeNode;
				if(node.Tag is ServerGroup || node.Tag is Server)
					DoDragDrop(e.Item, DragDropEffects.Move);
			}
		}

		// when a node is pulled over
		void objectView_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Accepts any effect the source allows; DragOver then narrows it for each target.
			e.Effect = e.AllowedEffect;
		}

		void objectView_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// where did we drag it to?
			Point cp = treeView.PointToClient(new Point(e.X, e.Y));
			// The event's screen coordinates are converted to tree coordinates before the hit
			// test.
			TreeNode target = treeView.GetNodeAt(cp);
			TreeNode source = (TreeNode)e.Data.GetData(typeof(TreeNode));
			// can only re-order server groups or drag a server from one group to another
			if(target != null && source != null && (target.Tag is ServerGroup || (target.Tag is Server && source.Tag is Server)) && !source.Equals(target))
			{
				// The target under the pointer is selected to show where the drop would land. When
				// the drop is refused, the selection goes back to the dragged node.
				treeView.SelectedNode = target;
				e.Effect = e.AllowedEffect;
			}
			else
			{
				e.Effect = DragDropEffects.None;
				treeView.SelectedNode = source;
			}
		}

		void objectView_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// where did we drag it to?
			Point cp = treeView.PointToClient(new Point(e.X, e.Y));
			TreeNode target = treeView.GetNodeAt(cp);
			TreeNode source = (TreeNode)e.Data.GetData(typeof(TreeNode));
			// Only checks that source and target differ; DragOver has already refused the other
			// targets by setting the effect to None.
			if(!source.Equals(target))
			{
				// The node is detached before the target's index is read and before it is
				// inserted: a TreeNode can belong to only one collection, and a node dragged down
				// past the target must not be counted in the target's index.
				source.Remove();
				TreeNodeCollection nodes;
				int index = 0;
				// A group is placed right after the target group among the root nodes. For
				// example, if the target sits at index 1 after the source is removed, the group is
				// inserted at 2. The GroupIndex set here is not final, because
				// RecreateObjectViewContent later renumbers every group and server.
				if(source.Tag is ServerGroup)
				{
					nodes = treeView.Nodes;
					index = target.Index + 1;
					(source.Tag as ServerGroup).GroupIndex = index;
				}
				else  // source is a server
				{
					// Dropped on a group, a server becomes that group's first child. Dropped on a
					// server, it goes right after that server in the same group and takes that
					// server's ServerGroup.
					if(target.Tag is ServerGroup)
					{
						nodes = target.Nodes;
						index = 0;
						(source.Tag as Server).ServerGroup = target.Tag as ServerGroup;
					}
					else
					{
						nodes = target.Parent.Nodes;
						index = target.Index + 1;
						(source.Tag as Server).ServerGroup = (target.Tag as Server).ServerGroup;
					}
					(source.Tag as Server).ServerIndex = index;
				}
				// The tree is changed first and the content model is rebuilt from it afterwards,
				// so the model's order follows the tree.
				nodes.Insert(index, source);
				treeView.SelectedNode = source;
				RecreateObjectViewContent();
			}
		}

		/// <summary>
		/// Recreate object view content from the tree view
		/// </summary>
		void RecreateObjectViewContent()
		{
			// Walks the tree in display order and gives each group its root position and each
			// server its position within its group. All of them are re-added between BeginUpdate
			// and EndUpdate, after LoadDefaultContent. For example, the second server under the
			// third group gets GroupIndex 2 and ServerIndex 1. Every root node must carry a
			// ServerGroup and every child a Server.
			objectViewContent.BeginUpdate();
			objectViewContent.LoadDefaultContent();
			for(int i = 0; i < treeView.Nodes.Count; i++)
			{
				ServerGroup group = treeView.Nodes[i].Tag as ServerGroup;
				group.GroupIndex = i;
				objectViewContent.AddServerGroup(group);
				for(int j = 0; j < treeView.Nodes[i].Nodes.Count; j++)
				{
					Server server = treeView.Nodes[i].Nodes[j].Tag as Server;
					server.ServerIndex = j;
					objectViewContent.AddServer(server);
				}
			}
			objectViewContent.EndUpdate();
		}

		// show properties dialog
		void ShowDatabaseProperties(TreeNode node)
		{
			Database database = node.Tag as Database;
			// Fills DatabaseForm from the node's Database. The dialog result is not read, so
			// nothing is written back.
			DatabaseForm form = new DatabaseForm(true);
			form.DatabaseName = database.DatabaseName;
			form.Path = database.Path;
			form.Locale = database.Locale;
			form.ShowDialog(this);
		}

		// loads tables and procedures for given database node, but replacing
		// any existing nodes
		void RefreshDatabase(TreeNode node)
		{
			// Rebuilds the table and procedure nodes under a database from fresh server lists. The
			// old children are cleared first, so repeated refreshes do not pile up nodes. Any
			// exception is shown in a message box, and the cursor is always reset.
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				// find any existing table group for adding child nodes
				TreeNode tableGroup = null;
				// Both searches share this index: the procedure-group search continues where the
				// table-group search stopped. The procedure group is therefore expected to come
				// after the table group among the database node's children.
				int index = 0;
				// find table group node
				while(tableGroup == null && index < node.Nodes.Count)
				{
					if(node.Nodes[index].Tag is TableGroup)
						tableGroup = node.Nodes[index];
					index++;
				}
				if(tableGroup != null)
				{
					// clear all child nodes
					tableGroup.Nodes.Clear();
					Database database = node.Tag as Database;
					ArrayList tables = database.GetTableList();
					int iconIndex = TableImageIndex;
					foreach(Table table in tables)
					{
						// create table node
						TreeNode newNode = new TreeNode(table.Name, iconIndex, iconIndex);
						// Each table node carries its Table in Tag and uses the table context
						// menu; the table handlers and double-click depend on both.
						newNode.Tag = table;
						newNode.ContextMenu = tableContextMenu;
						tableGroup.Nodes.Add(newNode);
					}
				}

				// find any existing procedure list for adding child nodes
				TreeNode procGroup = null;
				// find the procedure group
				while(procGroup == null && index < node.Nodes.Count)
				{
					if(node.Nodes[index].Tag is ProcedureGroup)
						procGroup = node.Nodes[index];
					index++;
				}
				if(procGroup != null)
				{
					// clear all child nodes
					procGroup.Nodes.Clear();
					Database database = node.Tag as Database;
					ArrayList procedures = database.GetProcedureList();
					int iconIndex = ProcedureImageIndex;
					foreach(Procedure procedure in procedures)
					{
						// create procedure node
						TreeNode newNode = new TreeNode(procedure.ProcedureName, iconIndex, iconIndex);
						// Procedure nodes carry the Procedure in Tag, which RemoveProcedure,
						// AlterProcedure and the execute handler cast back.
						newNode.Tag = procedure;
						newNode.ContextMenu = procedureContextMenu;
						procGroup.Nodes.Add(newNode);
					}
				}
			}
            catch (System.Runtime.InteropServices.COMException exception)
			{
                MessageDialog.ShowErrorMessage(this, exception.Message);
			}
            catch (Exception exception)
            {
                MessageDialog.ShowErrorMessage(this, exception.Message);
            }
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// Collects only servers two levels deep: the children of each root group node, in tree
		/// order. Deeper nodes such as databases are not visited.
		/// </summary>
		private ArrayList MakeKnownServersList()
		{
			// list of previously connected to servers
			ArrayList servers = new ArrayList();
			// list of servers we can select from
			for(int i = 0; i < treeView.Nodes.Count; i++)
			{
				for(int j = 0; j < treeView.Nodes[i].Nodes.Count; j++)
				{
					Server server = treeView.Nodes[i].Nodes[j].Tag as Server;
					servers.Add(server);
				}
			}
			return servers;
		}

		// reload instance list
		void RefreshInstancesList(TreeNode serverNode)
		{
			// Uses the first child of the server node tagged InstanceGroup, which the server node
			// must have. Its children are replaced with one node per instance, labelled with
			// EndPoint and shown with the server image.
			Server server = serverNode.Tag as Server;
			ArrayList instances = server.GetInstanceList();
			TreeNode clusterNode = null;
			int index;
			for(index = 0; clusterNode == null && index < serverNode.Nodes.Count; index++)
			{
				if(serverNode.Nodes[index].Tag is InstanceGroup)
					clusterNode = serverNode.Nodes[index];
			}
			clusterNode.Nodes.Clear();
			// Instance nodes use the server image rather than a separate instance image.
			int iconIndex = ServerImageIndex;
			foreach(ServerInstance instance in instances)
			{
				TreeNode node = new TreeNode(instance.EndPoint, iconIndex, iconIndex);
				node.Tag = instance;
				clusterNode.Nodes.Add(node);
			}
		}

		bool ConnectToServer(TreeNode node)
		{
			Server server = node.Tag as Server;
			// Returns true only if connecting, relabelling, loading the databases and creating the
			// instance group node all succeed. An exception at any of these steps, even after
			// success was set, is caught: it sets false and marks the node red with the message.
			bool success = false;
			this.Cursor = Cursors.WaitCursor;
			try
			{
				// Connect must succeed before the node expands. The Expand below raises
				// BeforeExpand again, which now finds the server connected and so does not connect
				// a second time.
				server.Connect();  // open connection
				// change displayed text for server
				node.Text = server.Label;
				// change node color to indicate a connection
				node.ForeColor = Color.Blue;
				// expand the node
				node.Expand();
				success = true;
				// update database list
				RefreshDatabaseList(node);

				// make instance group node
				_objectView.CreateInstanceGroupNode(this, server);
			}
			catch(Exception exception)
			{
				// For example, host "db1" with the message "refused" is shown as "db1 (refused)".
				// change displayed text for server
				node.Text = string.Format("{0} ({1})", server.HostName, exception.Message);
				// change node color to indicate no connection
				node.ForeColor = Color.Red;	  
				success = false;
			}
			finally
			{
				this.Cursor = Cursors.Default;
			}
			return success;
		}

		/// <summary>
		/// Counts only MDI children with Visible set, so the result can be lower than
		/// MdiChildren.Length.
		/// </summary>
		private int VisibleFormCount()
		{
			int count = 0;
			foreach(Form childForm in MdiChildren)
				if(childForm.Visible)
					count++;
			return count;
		}

		// find the tree node with the given database
		private TreeNode FindDatabaseNode(TreeNodeCollection root, Database database)
		{
			// Searches the whole subtree depth-first and stops at the first match in display
			// order. It compares using Equals on the tagged Database and returns null when nothing
			// matches.
			TreeNode found = null;
			for(int i = 0; found == null && i < root.Count; i++)
			{
				if(root[i].Tag is Database && (root[i].Tag as Database).Equals(database))
					found = root[i];
				else
					found = FindDatabaseNode(root[i].Nodes, database);
			}
			return found;
		}

		// find the tree node with the given server
		private TreeNode FindServerNode(TreeNodeCollection root, Server server)
		{
			// Same depth-first search as FindDatabaseNode, matching Server tags with Equals.
			TreeNode found = null;
			for(int i = 0; found == null && i < root.Count; i++)
			{
				if(root[i].Tag is Server && (root[i].Tag as Server).Equals(server))
					found = root[i];
				else
					found = FindServerNode(root[i].Nodes, server);
			}
			return found;
		}

		// gets the database object of the server with given name
		public Database GetServerDatabase(Server server, string databaseName)
		{
			// Looks only in the first DatabaseGroup child of the server's node, so a database is
			// found only once that list has been loaded by a connect or refresh. Names are
			// compared case-insensitively, so "Sales" matches "SALES". It returns null if the
			// server node or the name is not found.
			TreeNode node = FindServerNode(treeView.Nodes, server);
			if(node == null)
				return null;
			TreeNode dbGroup = null;
			int index = 0;
			while(dbGroup == null && index < node.Nodes.Count)
			{
				if(node.Nodes[index].Tag is DatabaseGroup)
					dbGroup = node.Nodes[index];
				index++;
			}
			Database db = null;
			if(dbGroup != null)
			{
				index = 0;
				while(db == null && index < dbGroup.Nodes.Count)
				{
					Database d = dbGroup.Nodes[index].Tag as Database;
					if(d.DatabaseName.ToLower() == databaseName.ToLower())
						db = d; // found it
					index++;
				}
			}
			return db;
		}

		// add a new procedure to the list of database procedures
		public void AppendProcedure(Procedure procedure)
		{
			// Adds a node at the end of the database's procedure group. Nothing happens if the
			// database node or its procedure group is not in the tree.
			TreeNode node = FindDatabaseNode(treeView.Nodes, procedure.ProcedureDatabase);
			if(node == null)
				return;
			// find any existing procedure list for adding child nodes
			TreeNode procGroup = null;
			int index = 0;
			// find the procedure group
			while(procGroup == null && index < node.Nodes.Count)
			{
				if(node.Nodes[index].Tag is ProcedureGroup)
					procGroup = node.Nodes[index];
				index++;
			}
			if(procGroup != null)
			{
				// add new node
				int ndx = ProcedureImageIndex;
				TreeNode newNode = new TreeNode(procedure.ProcedureName, ndx, ndx);
				newNode.Tag = procedure;
				newNode.ContextMenu = procedureContextMenu;
				procGroup.Nodes.Add(newNode);
			}
		}

		/// <summary>
		/// Appends the given new or renamed table to the database object list.
		/// </summary>
		/// <param name="table">The new or modified table</param>
		/// <param name="oldTableName">The name of a previous table being replaced, if any.</param>
		public void AppendTable(Table table, string oldTableName)
		{
			// Finds the old node by its displayed text. For example, renaming t1 to t2 passes
			// oldTableName t1, and that node gets the new Table and the text t2. A name that no
			// node shows adds a new node at the end of the group instead.
			TreeNode node = FindDatabaseNode(treeView.Nodes, table.Database);
			if(node == null)
				return;
			// find any existing table group for adding child nodes
			TreeNode tableGroup = null;
			int index = 0;
			// find table group node
			while(tableGroup == null && index < node.Nodes.Count)
			{
				if(node.Nodes[index].Tag is TableGroup)
					tableGroup = node.Nodes[index];
				index++;
			}
			if(tableGroup != null)
			{
				TreeNode newNode = null;
				index = 0;
				while(newNode == null && index < tableGroup.Nodes.Count)
				{
					if(tableGroup.Nodes[index].Text == oldTableName)
						newNode = tableGroup.Nodes[index];
					index++;
				}
				if(newNode != null)
				{
					// replace existing node (altered table)
					newNode.Tag = table;
					newNode.Text = table.Name;
				}
				else
				{
					// create a new table node
					int iconIndex = TableImageIndex;
					newNode = new TreeNode(table.Name, iconIndex, iconIndex);
					newNode.Tag = table;
					newNode.ContextMenu = tableContextMenu;
					tableGroup.Nodes.Add(newNode);
				}
			}
		}

		/// <summary>
		/// Finds a ProcedureForm with the given procedure, if it exists
		/// </summary>
		/// <param name="proc">The procedure to find a procedure form for</param>
		/// <returns>The existing procedure form, or null</returns>
		private ProcedureForm FindProcedureForm(Procedure proc)
		{
			// Returns the first MDI child that is a ProcedureForm whose ProcedureObject equals
			// proc. AlterProcedure uses this to reuse an editor, and DropProcedure uses it to
			// close one.
			ProcedureForm procForm = null;
			for(int i = 0; i < base.MdiChildren.Length; ++i)
				if(this.MdiChildren[i] is ProcedureForm && proc.Equals((this.MdiChildren[i] as ProcedureForm).ProcedureObject))
				{
					procForm = this.MdiChildren[i] as ProcedureForm;
					break;
				}
			return procForm;
		}

		/// <summary>
		/// Finds a TableForm with the given table, if it exists
		/// </summary>
		/// <param name="table">The table to find a table form for</param>
		/// <returns>The existing table form, or null</returns>
		private TableForm FindTableForm(Table table)
		{
			// TableForms whose Table is still null are skipped before Equals is called.
			TableForm tableForm = null;
			for(int i = 0; i < base.MdiChildren.Length; ++i)
				if(this.MdiChildren[i] is TableForm && (this.MdiChildren[i] as TableForm).Table != null && (this.MdiChildren[i] as TableForm).Table.Equals(table))
				{
					tableForm = this.MdiChildren[i] as TableForm;
					break;
				}
			return tableForm;
		}

		/// <summary>
		/// removes a procedure from the list of database procedures
		/// </summary>
		/// <param name="proc">The procedure to remove.</param>
		public void RemoveProcedure(Procedure proc)
		{
			// Removes the first node in the procedure group whose Procedure equals proc. Every
			// child there must carry a Procedure for the cast and Equals call.
			TreeNode node = FindDatabaseNode(treeView.Nodes, proc.ProcedureDatabase);
			if(node == null)
				return;
			// find any existing procedure list for adding child nodes
			TreeNode procGroup = null;
			int index = 0;
			// find the procedure group
			while(procGroup == null && index < node.Nodes.Count)
			{
				if(node.Nodes[index].Tag is ProcedureGroup)
					procGroup = node.Nodes[index];
				index++;
			}
			if(procGroup != null)
			{
				// find node
				TreeNode remove = null;
				index = 0;
				while(index < procGroup.Nodes.Count)
				{
					if((procGroup.Nodes[index].Tag as Procedure).Equals(proc))
					{
						remove = procGroup.Nodes[index];
						break;
					}
					index++;
				}
				// remove it
				if(remove != null)
					remove.Remove();
			}
		}

		void OnCloseQueryWindow(object sender, EventArgs e)
		{
			queryWindowCount--;
		}

		/// <summary>
		/// Matches a visible MDI child whose Tag has exactly the given type and equals obj. Hidden
		/// children are skipped, so a hidden match makes the caller create a new window.
		/// </summary>
		private Form FindMdiForm(object obj, Type type)
		{
			foreach(Form child in this.MdiChildren)
			{
				if(child.Visible && child.Tag != null && child.Tag.GetType() == type)
				{
					if(child.Tag.Equals(obj))
						return child;
				}
			}
			return null;
		}

		/// <summary>
		/// A minimized child is restored before Activate so it can be seen when brought to the
		/// front.
		/// </summary>
		private void ActivateMdiForm(Form form)
		{
			// activate the form
            if (form.WindowState == FormWindowState.Minimized)
                form.WindowState = FormWindowState.Normal;
            form.Activate();
		}

		private void ShowSessionListForm(SessionList sessions)
		{
			// Brings forward the open window for the same session list, or creates one. The other
			// three Show methods below follow the same pattern, matching on their own Tag type.
			Form form = FindMdiForm(sessions, typeof(SessionList));
			
			if(form == null)
			{
				form = new Obbetec.DatabaseManager.SessionListForm(this, sessions);
				form.Show();
			}
			else
			{
				ActivateMdiForm(form);
			}
		}

		private void ShowInstanceSessionListForm(InstanceSessionList sessions)
		{
			Form form = FindMdiForm(sessions, typeof(InstanceSessionList));
			
			if(form == null)
			{
				form = new Obbetec.DatabaseManager.SessionListForm(this, sessions);
				form.Show();
			}
			else
			{
				ActivateMdiForm(form);
			}
		}

		private void ShowActivityForm(ServerActivity activity)
		{
			Form form = FindMdiForm(activity, typeof(ServerActivity));
			
			if(form == null)
			{
                form = new Obbetec.DatabaseManager.ActivityForm2(this, activity);
				form.Show();
			}
			else
			{
				ActivateMdiForm(form);
			}
		}

        private void ShowInstanceActivityForm(InstanceActivity2 activity)
		{
            Form form = FindMdiForm(activity, typeof(InstanceActivity2));
			
			if(form == null)
			{
                form = new ActivityForm2(this, activity);
				form.Show();
			}
			else
			{
				ActivateMdiForm(form);
			}
		}

        void QueryTable(Table table)
        {
            // For example, a table named orders runs SELECT * FROM orders in a new query window on
            // the table's database, host and port. The name is inserted as it is.
            string host = table.Database.DatabaseServer.HostName;
            int port = table.Database.DatabaseServer.PortNumber;
            string database = table.Database.DatabaseName;
            ExecuteStatement(string.Format("SELECT * FROM {0}", table.Name), database, host, port);
        }

        void ExecuteProcedure(Procedure procedure)
        {
            // Follows the same route as QueryTable, running EXEC and the procedure name with no
            // arguments, e.g. EXEC daily_totals.
            string host = procedure.ProcedureDatabase.DatabaseServer.HostName;
            int port = procedure.ProcedureDatabase.DatabaseServer.PortNumber;
            string database = procedure.ProcedureDatabase.DatabaseName;
            ExecuteStatement(string.Format("EXEC {0}", procedure.ProcedureName), database, host, port);
        }

        void ExecuteStatement(string statement, string databaseName, string host, int port)
        {
            // The form is made an MDI child and shown before the statement runs. Any exception in
            // these steps is shown and the form closed; the cursor is always reset.
            Cursor.Current = Cursors.WaitCursor;
            QueryForm query = new QueryForm(host, port);
            try
            {
                query.MdiParent = this;
                query.ShowQueryForm();
                query.ExecuteStatement(statement, databaseName);
            }
            catch (Exception exception)
            {
                MessageDialog.ShowErrorMessage(this, exception.Message);
                query.Close();
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

		/// <summary>
		/// Treats a server as local when some node key under HKLM software\obbetec\nodes has a net
		/// subkey whose endpoint value contains both the server's port number and one of the
		/// addresses its host name resolves to. Both tests are substring searches on the endpoint
		/// text. A host that does not resolve, or a missing nodes key, gives false.
		/// </summary>
		private bool CheckForLocalServer(Server server)
		{
			// get ip addresses for the server host; a name that does not resolve is not local
			IPHostEntry entry;
			try
			{
				entry = Dns.GetHostEntry(server.HostName);
			}
			catch(System.Net.Sockets.SocketException)
			{
				return false;
			}
			bool isLocal = false;
			// load registry settings
			RegistryKey cobraRoot = Registry.LocalMachine;			
			// get the nodes key
			RegistryKey cobrasKey = cobraRoot.OpenSubKey("software\\obbetec\\nodes");
			if(cobrasKey != null)
			{
				// search subkeys for server instances
				foreach(string name in cobrasKey.GetSubKeyNames())
				{
					// get the next instance key
					RegistryKey instance = cobrasKey.OpenSubKey(name + @"\net");
					// Node keys without a net subkey are skipped. A missing endpoint reads as an
					// empty string, which contains neither port nor address.
					if(instance != null)
					{
						// extract values
						string endpoint = instance.GetValue("endpoint", string.Empty).ToString();
						instance.Close();
						if(endpoint.IndexOf(server.PortNumber.ToString()) >= 0)
						{
							// check ip addresses
							bool found = false;
							for(int ndx = 0; ndx < entry.AddressList.Length; ndx++)
							{
								if(endpoint.IndexOf(entry.AddressList[ndx].ToString()) >= 0)
								{
									isLocal = true;
									found = true;
									break;
								}
							}
							// found ends the outer loop at the first match, so the remaining node
							// keys are not opened.
							if(found)
								break;
						}
					}
				}
				cobrasKey.Close();
			}
			return isLocal;
		}

		private void OpenClusterForm(InstanceGroup cluster)
		{
			// The cluster node is rebuilt only when the dialog closes with OK.
			ClusterForm form = new ClusterForm(cluster, MakeKnownServersList());
			DialogResult result = form.ShowDialog(this);
			if(result == DialogResult.OK) _objectView.RefreshInstanceGroupNode(this, cluster);
		}

		private void newFolderMenuItem_Click(object sender, System.EventArgs e)
		{
		}

		private void installServerMenuItem_Click(object sender, System.EventArgs e)
		{
			
		}

		private void uninstallServerMenuItem_Click(object sender, System.EventArgs e)
		{
		}

		private void deleteMenuItem_Click(object sender, System.EventArgs e)
		{
			
		}

		private void propertiesMenuItem_Click(object sender, System.EventArgs e)
		{
		}

		private void toolbarMenuItem_Click(object sender, System.EventArgs e)
		{
		}

		private void statusBarMenuItem_Click(object sender, System.EventArgs e)
		{
		}

		private void cloaseWindowMenuItem_Click(object sender, System.EventArgs e)
		{
		}

		private void aboutProgramMenuItem_Click(object sender, System.EventArgs e)
		{
		}

		bool IsFolderNode(TreeNode node)
		{
			// use tag names to determine folder nodes
			if(node.Tag is ServerGroup || node.Tag is DatabaseGroup || node.Tag is TableGroup || node.Tag is ProcedureGroup || node.Tag is InstanceGroup)
				return true;
			else return false;
		}

		void RegisterNewServer(TreeNode serverGroupNode)
		{
			// The node is added to its group before the Server is built, so node.Index gives its
			// position and becomes ServerIndex. Tag, menu and label are set after the node
			// structure exists. The server is then added to the content model and a monitor node
			// is created.
			ServerPropertiesForm form = new ServerPropertiesForm();
			if(form.ShowDialog(this) == DialogResult.OK)
			{
				// create new server node
				TreeNode node = new TreeNode(form.ServerName, (int)ObjectViewImages.Server, (int)ObjectViewImages.Server);
				Globals.MakeServerObjectStructure(this, node, FolderClosedImageIndex);
				// add the new server node to the given group
				serverGroupNode.Nodes.Add(node);
				treeView.SelectedNode = node;
				ServerGroup group = serverGroupNode.Tag as ServerGroup;
				Server server = new Server(group, form.ServerName, form.Port, node.Index);
				node.Tag = server;
				node.ContextMenu = serverContextMenu;
				node.Text = server.Label;
				objectViewContent.AddServer(server);
				// create the monitor node as well
				_objectView.CreateMonitorNode(server);
			}
		}

		void ShowServerProperties(TreeNode serverNode)
		{
			// A connected server is disconnected, given the new host and port, saved with
			// ReplaceServer and connected again. A disconnected server stays disconnected.
			// Cancelling changes nothing.
			Server server = serverNode.Tag as Server;
			ServerPropertiesForm form = new ServerPropertiesForm(server.HostName, server.PortNumber);
			if(form.ShowDialog(this) == DialogResult.OK)
			{
				TreeNode serverGroupNode = serverNode.Parent;
				bool connected = server.IsConnected;
				if(server.IsConnected)
					server.Disconnect();
				server.HostName = form.ServerName;
				server.PortNumber = form.Port;
				serverNode.Text = server.Label;
				objectViewContent.ReplaceServer(server);
				if(connected)
					server.Connect();
			}
		}

		// remove the selected server group node
		void DeleteServerGroup(TreeNode node)
		{
			// A group with servers in it is removed only after the user answers Yes; an empty
			// group is removed without asking.
			if(node.Nodes.Count > 0)
			{
				string text = string.Format(Obbetec.Manager.Properties.Resources.NotEmptyServerGroup, node.Text);
				DialogResult result = MessageBox.Show(this, text, 
					Obbetec.Manager.Properties.Resources.AppTitle, 
					MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if(result == DialogResult.No)
					return;
			}
			// Renumbering starts at the vacated slot. For example, deleting the group at index 1
			// of four turns the groups at 2 and 3 into 1 and 2, so GroupIndex keeps matching tree
			// position.
			int index = node.Index;
			objectViewContent.RemoveServerGroup(node.Tag as ServerGroup);
			treeView.Nodes.Remove(node);
			// reset all other server group indices
			for(int ndx = index; ndx < treeView.Nodes.Count; ndx++)
			{
				ServerGroup group = treeView.Nodes[ndx].Tag as ServerGroup;
				group.GroupIndex = ndx;
			}
		}

		// force a label edit to occur
		void RenameServerGroup(TreeNode node)
		{
			// BeginEdit needs LabelEdit on. objectView_AfterLabelEdit turns it off again and
			// stores the new name.
			treeView.LabelEdit = true;
			node.BeginEdit();
		}

		// remove the selected server from its group
		void RemoveServerFromGroup(TreeNode node)
		{
			string text = string.Format(Obbetec.Manager.Properties.Resources.RemoveServerFromGroup, node.Text);
			DialogResult result = MessageBox.Show(this, text, 
				Obbetec.Manager.Properties.Resources.AppTitle, 
				MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			// After a Yes, the server leaves the model and the tree, and the servers after it in
			// the group are renumbered. For example, removing the first of three makes the other
			// two 0 and 1.
			if(result == DialogResult.Yes)
			{
				int index = node.Index;
				TreeNode group = node.Parent;
				objectViewContent.RemoveServer(node.Tag as Server);
				node.Remove();
				// reset all other server indices in group
				for(int ndx = index; ndx < group.Nodes.Count; ndx++)
				{
					Server server = group.Nodes[ndx].Tag as Server;
					server.ServerIndex = ndx;
				}
			}
		}

		void RunServerInstallationWizard(TreeNode serverGroupNode)
		{
			try
			{
				// The admin check runs before the wizard. An UnauthorizedAccessException from the
				// check or any later step shows the NotAdministrator text. Only an OK result with
				// Success set adds a node; it is built like RegisterNewServer's but also keeps the
				// wizard's ServerId and IpAddress.
				ObbetecUnmanaged.CheckUserAdmin();
				ServerInstallWizard wizard = new ServerInstallWizard();
				if(wizard.ShowDialog(this) == DialogResult.OK && wizard.Success)
				{
					// create new server node
					TreeNode serverNode = new TreeNode(wizard.HostName, (int)ObjectViewImages.Server, (int)ObjectViewImages.Server);
					Globals.MakeServerObjectStructure(this, serverNode, FolderClosedImageIndex);
					// add the new server node to the given group
					serverGroupNode.Nodes.Add(serverNode);
					treeView.SelectedNode = serverNode;
					ServerGroup serverGroup = serverGroupNode.Tag as ServerGroup;
					Server server = new Server(serverGroup, wizard.HostName, wizard.PortNumber, serverNode.Index);
					server.ServerId = wizard.ServerId;
					server.IpAddress = wizard.IpAddress;
					serverNode.Tag = server;
					serverNode.ContextMenu = serverContextMenu;
					serverNode.Text = server.Label;
					objectViewContent.AddServer(server);
					// create the monitor node as well
					_objectView.CreateMonitorNode(server);
				}
			}
			catch(UnauthorizedAccessException)
			{
				MessageDialog.ShowErrorMessage(this, Obbetec.Manager.Properties.Resources.NotAdministrator);
			}
		}

		void UninstallServer(TreeNode node)
		{
			Server server = node.Tag as Server;
			// Only a server found to be local goes through the uninstall wizard, after the admin
			// check. On success it is removed and its group renumbered without further prompts.
			// For any other server the user is asked whether to drop it from the group, and
			// RemoveServerFromGroup then asks its own confirmation too.
			if(CheckForLocalServer(server))
			{
				try
				{
					ObbetecUnmanaged.CheckUserAdmin();
					ServerUninstallWizard wizard = new ServerUninstallWizard(server);
					if(wizard.ShowDialog(this) == DialogResult.OK && wizard.Success)
					{
						// remove from tree view
						int index = node.Index;
						TreeNode serverGroupNode = node.Parent;
						objectViewContent.RemoveServer(server);
						node.Remove();
						// reset all other server indices in group
						for(int ndx = index; ndx < serverGroupNode.Nodes.Count; ndx++)
						{
							Server s = serverGroupNode.Nodes[ndx].Tag as Server;
							s.ServerIndex = ndx;
						}
					}
				}
				catch(UnauthorizedAccessException)
				{
					MessageDialog.ShowErrorMessage(this, Obbetec.Manager.Properties.Resources.NotAdministrator);
				}
			}
			else
			{
				DialogResult result = MessageBox.Show(this, 
						Obbetec.Manager.Properties.Resources.UninstallRemoteServer, 
						Obbetec.Manager.Properties.Resources.AppTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if(result == DialogResult.Yes)
				{	
					RemoveServerFromGroup(node);
				}

			}
		}

		// disconnect the given server
		void DisconnectFromServer(TreeNode node)
		{
			Server server = node.Tag as Server;
			// disconnect (can ignore errors)
			server.Disconnect();
			// The instance group node is deleted and the node collapsed. The colour returns to the
			// tree default, but the label keeps whatever ConnectToServer set.
			_objectView.DeleteInstanceGroupNode(server);
			node.Collapse();
			// change node color to indicate no connection
			node.ForeColor = treeView.ForeColor;	   
		}

		void RefreshServer(TreeNode node)
		{
			// A full disconnect and reconnect, so the database list and instance group are built
			// from scratch. If the reconnect fails, the node is marked red as in ConnectToServer.
			DisconnectFromServer(node);
			ConnectToServer(node);
		}

		// add a list of databases to the given server node
		void RefreshDatabaseList(TreeNode serverNode)
		{
			// Called on connect. Only the first DatabaseGroup child is filled. Each database node
			// gets its folder structure from MakeDatabaseObjectStructure, so its tables and
			// procedures can load when it is expanded.
			TreeNode dbGroup = null;
			for(int index = 0; dbGroup == null && index < serverNode.Nodes.Count; index++)
			{
				if(serverNode.Nodes[index].Tag is DatabaseGroup)
					dbGroup = serverNode.Nodes[index];
			}
			if(dbGroup != null)
			{
				// remove all child nodes
				dbGroup.Nodes.Clear();
				Server server = serverNode.Tag as Server;
				ArrayList databases = server.GetDatabaseList();
				int imageIndex = (int)ObjectViewImages.Database;
				foreach(Database database in databases)
				{
					TreeNode node = new TreeNode(database.DatabaseName, imageIndex, imageIndex);
					node.Tag = database;
					node.ContextMenu = databaseContextMenu;
					Globals.MakeDatabaseObjectStructure(this, node, FolderClosedImageIndex);
					dbGroup.Nodes.Add(node);
				}
			}
		}

		void RefreshDatabaseGroup(TreeNode node)
		{
			// Unlike RefreshDatabaseList, this receives the group node itself and takes the Server
			// from its parent. After refilling, it selects and expands the group.
			node.Nodes.Clear();
			TreeNode serverNode = node.Parent;
			Server server = serverNode.Tag as Server;
			ArrayList databases = server.GetDatabaseList();
			int imageIndex = (int)ObjectViewImages.Database;
			foreach(Database database in databases)
			{
				TreeNode databaseNode = new TreeNode(database.DatabaseName, imageIndex, imageIndex);
				databaseNode.Tag = database;
				databaseNode.ContextMenu = databaseContextMenu;
				Globals.MakeDatabaseObjectStructure(this, databaseNode, FolderClosedImageIndex);
				node.Nodes.Add(databaseNode);
			}
			treeView.SelectedNode = node;
			node.Expand();
		}

		// create new database
		void CreateDatabase(TreeNode node)
		{
			DatabaseForm form = new DatabaseForm(false);
			if(form.ShowDialog(this) == DialogResult.OK)
			{
				// The node is the database group and its parent holds the Server. A node is added,
				// selected and expanded only when CreateDatabase returns an object. A COMException
				// is reported with its message.
				Server server = node.Parent.Tag as Server;
				try
				{
					Database database = server.CreateDatabase(form.DatabaseName);
					if(database != null)
					{
						int imageIndex = (int)ObjectViewImages.Database;
						TreeNode databaseNode = new TreeNode(form.DatabaseName, imageIndex, imageIndex);
						databaseNode.Tag = database;
						databaseNode.ContextMenu = databaseContextMenu;
						Globals.MakeDatabaseObjectStructure(this, databaseNode, FolderClosedImageIndex);
						node.Nodes.Add(databaseNode);
						treeView.SelectedNode = databaseNode;
						databaseNode.Expand();
					}
				}
				catch(System.Runtime.InteropServices.COMException e)
				{
					string text = string.Format("Error creating database.\n{0}", e.Message);
					MessageBox.Show(this, text, Globals.AppName, 
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// determine which item was clicked to display popup menus
		/// </summary>
		private void TreeView_MouseDown(object sender, MouseEventArgs ea)
		{
			if(ea.Button == MouseButtons.Right)
			{
				// A right click selects the node under the pointer before its context menu opens.
				// Every context handler relies on this, since they read SelectedNode through
				// GetContextMenuNode.
				rightClickedNode = treeView.GetNodeAt(ea.X, ea.Y);
				if(rightClickedNode != null)
				{
					treeView.SelectedNode = rightClickedNode;
				}
			}
		}

		private void TreeView_BeforeExpand(object sender, TreeViewCancelEventArgs ea)
		{
			// Folders switch to the open icon. A server that is not connected connects first, and
			// the expand is cancelled if that fails. A database reloads its tables and procedures
			// on every expand.
			if(IsFolderNode(ea.Node))
			{
				ea.Node.ImageIndex = FolderOpenImageIndex;
				ea.Node.SelectedImageIndex = ea.Node.ImageIndex;
			}
			else if(ea.Node.Tag is Server)
			{
				// connect and load databases
				Server server = ea.Node.Tag as Server;
				if(!server.IsConnected)
				{
					if(!ConnectToServer(ea.Node))
						ea.Cancel = true;
				}
			}
			else if(ea.Node.Tag is Database)
			{
				// load database object list
				RefreshDatabase(ea.Node);
			}
		}

		private void TreeView_AfterCollapse(object sender, TreeViewEventArgs ea)
		{
			// Only folders go back to the closed icon; servers and databases keep their images.
			if(IsFolderNode(ea.Node))
			{
				ea.Node.ImageIndex = FolderClosedImageIndex;
				ea.Node.SelectedImageIndex = ea.Node.ImageIndex;
			}
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// save settings
			privateSettings.SplitPosition = splitter.SplitPosition;
			privateSettings.Save();
			base.OnClosing(e);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Restores the splitter, builds the tree from the content model, and selects the first
			// root node if there is one.
			this.Text = Obbetec.Manager.Properties.Resources.AppTitle;
			splitter.SplitPosition = privateSettings.SplitPosition;
			objectViewContent.RefreshObjectView(this, treeView, ServerGroupImageIndex, (int)ObjectViewImages.Server);
			if(treeView.Nodes.Count > 0)
				treeView.SelectedNode = treeView.Nodes[0];
		}

		void DisplayAboutDialog()
		{
			AboutDialog dialog = new AboutDialog();
			dialog.ShowDialog(this);
		}

		void DeleteSelectedNode()
		{
			TreeNode node = treeView.SelectedNode;
			// This is the Delete-key path, and it only acts on groups and servers; other node
			// types are ignored.
			if(node != null)
			{
				if(node.Tag is ServerGroup)
					DeleteServerGroup(node);
				else if(node.Tag is Server)
					RemoveServerFromGroup(node);
			}
		}

		void CreateNewServerGroup()
		{
			TreeNode node = treeView.SelectedNode;
			// Adds an untagged placeholder node at the end and starts editing it;
			// objectView_AfterLabelEdit creates the ServerGroup when the edit ends. No node is
			// added while the selected node is being edited.
			if(node == null || ! node.IsEditing)
			{
				treeView.LabelEdit = true;
				node = new TreeNode(Obbetec.Manager.Properties.Resources.NewServerGroupText, (int)ObjectViewImages.FolderClosed, (int)ObjectViewImages.FolderClosed);
				node.ContextMenu = serverGroupContextMenu;
				treeView.Nodes.Add(node);
				node.BeginEdit();
			}
		}

		void DropDatabase(TreeNode node)
		{
			Database database = node.Tag as Database;
			string message = string.Format("Database \"{0}\" will be dropped.\nContinue?", database.DatabaseName);
			DialogResult result = MessageBox.Show(this, message, Globals.AppName, 
				MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			// After a Yes, the server drops the database and only then is the node removed, so a
			// COMException leaves the node in place and shows the error.
			if(result == DialogResult.Yes)
			{
				this.Cursor = Cursors.WaitCursor;
				try
				{
					// drop the database
					database.DatabaseServer.DropDatabase(database);
					// remove the database node
					node.Remove();
				}
				catch(System.Runtime.InteropServices.COMException exception)
				{
					message = string.Format("Error dropping database.\n{0}", exception.Message);
					MessageBox.Show(this, message, Globals.AppName, 
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				this.Cursor = Cursors.Default;  
			}
		}

		void DropProcedure(TreeNode node)
		{
			Procedure procedure = node.Tag as Procedure;
			Database database = procedure.ProcedureDatabase;
			string message = string.Format("Procedure \"{0}\" will be dropped.\nContinue?", procedure.ProcedureName);
			DialogResult result = MessageBox.Show(this, message, Globals.AppName, 
				MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			// The node is removed and any open editor closed only after the drop succeeds, so a
			// COMException leaves both as they were.
			if(result == DialogResult.Yes)
			{
				try
				{
					// drop the procedure
					database.DropProcedure(procedure.ProcedureName);
					// remove the procedure node
					node.Remove();
					// close any procedure editor forms
					ProcedureForm form = this.FindProcedureForm(procedure);
					if(form != null)
						form.Close();
				}
				catch(System.Runtime.InteropServices.COMException exception)
				{
					message = string.Format("Error dropping procedure.\n{0}", exception.Message);
					MessageBox.Show(this, message, Globals.AppName, 
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		void AlterProcedure(TreeNode node)
		{
			// The database is two levels up: procedure node, procedure group, database. An editor
			// already open for the procedure is brought forward instead of opening a second one.
			Database database = node.Parent.Parent.Tag as Database;
			Procedure procedure = node.Tag as Procedure;
			ProcedureForm form = this.FindProcedureForm(procedure);
			// if there is no form for the selected procedure, create one
			if(form == null)
			{
				form = new ProcedureForm(this, database, procedure);
				form.Show();
			}
			else
			{
				// activate the procedure form
                if (form.WindowState == FormWindowState.Minimized)
                    form.WindowState = FormWindowState.Normal;
                form.Activate();
			}
		}

		/// <summary>
		/// Drops the table for the given tree node
		/// </summary>
		/// <param name="node">The tree node for a table</param>
		void DropTable(TreeNode node)
		{
			Table table = node.Tag as Table;
			Database database = table.Database;
			string message = string.Format("Table \"{0}\" will be dropped.\nContinue?", table.Name);
			DialogResult result = MessageBox.Show(this, message, Globals.AppName, 
				MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			// Same order as DropProcedure: drop first, then remove the node and close any
			// TableForm showing this table.
			if(result == DialogResult.Yes)
			{
				try
				{
					// drop the table
					database.DropTable(table.Name);
					// remove the table node
					node.Remove();
					// close any table editor forms
					TableForm form = this.FindTableForm(table);
					if(form != null)
						form.Close();
				}
				catch(System.Runtime.InteropServices.COMException exception)
				{
					message = string.Format("Error dropping table.\n{0}", exception.Message);
					MessageBox.Show(this, message, Globals.AppName, 
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// Inspects the table given by the input tree node
		/// </summary>
		/// <param name="node">The tree node for a table</param>
		void AlterTable(TreeNode node)
		{
			object db = node.Parent.Parent.Tag;
			Table table = node.Tag as Table;
			// Reuses the TableForm already showing this table, restoring it if minimized;
			// otherwise a new form is opened for the Table.
			TableForm form = this.FindTableForm(table);
			// if there is no form for the selected table, create one
			if(form == null)
			{
				form = new TableForm(this, table);
				form.Show();
			}
			else
			{
				// activate the table form
                if (form.WindowState == FormWindowState.Minimized)
                    form.WindowState = FormWindowState.Normal;
                form.Activate();
			}
		}

		private void NewServerGroupMenuItem_Click(object sender, EventArgs e)
		{
			CreateNewServerGroup();
		}

		private void NewQueryMenuItem_Click(object sender, EventArgs e)
		{
			CreateQueryWindow();
		}

		private void ExitMenuItem_Click(object sender, EventArgs e)
		{
			ExitApplication();
		}

		private void CloseWindowMenuItem_Click(object sender, EventArgs e)
		{
			// Nothing happens when no child window is active.
			if(this.ActiveMdiChild != null)
				this.ActiveMdiChild.Close();
		}

		private void AboutMenuItem_Click(object sender, EventArgs e)
		{
			DisplayAboutDialog();
		}

		private void ServerRegistrationContextMenuItem_Click(object sender, EventArgs e)
		{
			// All the context-menu handlers below act on the node that the right click selected,
			// read through GetContextMenuNode.
			TreeNode node = GetContextMenuNode();
			RegisterNewServer(node);
		}

		private void ServerInstallationContextMenuItem_Click(object sender, EventArgs e)
		{
			TreeNode node = GetContextMenuNode();
			RunServerInstallationWizard(node);
		}

		private void RenameServerGroupContextMenuItem_Click(object sender, EventArgs e)
		{
			TreeNode node = GetContextMenuNode();
			RenameServerGroup(node);
		}

		private void DeleteServerGroupContextMenuItem_Click(object sender, EventArgs e)
		{
			TreeNode node = GetContextMenuNode();
			DeleteServerGroup(node);
		}

		private void ConnectServerContextMenuItem_Click(object sender, EventArgs e)
		{
			TreeNode node = GetContextMenuNode();
			ConnectToServer(node);
		}

		private void DisconnectServerContextMenuItem_Click(object sender, EventArgs e)
		{
			TreeNode node = GetContextMenuNode();
			DisconnectFromServer(node);
		}

		private void RefreshServerContextMenuItem_Click(object sender, EventArgs e)
		{
			TreeNode node = GetContextMenuNode();
			RefreshServer(node);
		}

		private void DeleteFromGroupServerContextMenuItem_Click(object sender, EventArgs e)
		{
			TreeNode node = GetContextMenuNode();
			RemoveServerFromGroup(node);
		}

		private void UninstallServerContextMenuItem_Click(object sender, EventArgs e)
		{
			TreeNode node = GetContextMenuNode();
			UninstallServer(node);
		}

		private void PropertiesServerContextMenuItem_Click(object sender, EventArgs e)
		{
			TreeNode node = GetContextMenuNode();
			ShowServerProperties(node);
		}

		private void CreateDatabaseGroupContextMenuItem_Click(object sender, EventArgs e)
		{
			TreeNode node = GetContextMenuNode();
			CreateDatabase(node);
		}

		private void RefreshDatabaseGroupContextMenuItem_Click(object sender, EventArgs e)
		{
			TreeNode node = GetContextMenuNode();
			RefreshDatabaseGroup(node);
		}

		private void RefreshDatabaseContextMenuItem_Click(object sender, EventArgs e)
		{
			TreeNode node = GetContextMenuNode();
			RefreshDatabase(node);
		}

		private void DropDatabaseContextMenuItem_Click(object sender, EventArgs e)
		{
			TreeNode node = GetContextMenuNode();
			DropDatabase(node);
		}

		private void PropertiesDatabaseContextMenuItem_Click(object sender, EventArgs e)
		{
			TreeNode node = GetContextMenuNode();
			ShowDatabaseProperties(node);
		}

		private void CreateTableGroupContextMenuItem_Click(object sender, EventArgs e)
		{
			TreeNode node = GetContextMenuNode();
			// The context node is the table group and its parent holds the Database. The form
			// starts with a new, empty Table for that database.
			Database database = node.Parent.Tag as Database;
			TableForm form = new TableForm(this, new Table(database));
			form.Show();
		}

		private void AlterTableContextMenuItem_Click(object sender, EventArgs e)
		{
			TreeNode node = GetContextMenuNode();
			AlterTable(node);
		}

		private void DropTableContextMenuItem_Click(object sender, EventArgs e)
		{
			TreeNode node = GetContextMenuNode();
			DropTable(node);
		}

		private void CreateProcedureProcedureGroupContextMenuItem_Click(object sender, EventArgs e)
		{
			TreeNode node = GetContextMenuNode();
			// A null procedure opens the editor for a new procedure in the database above the
			// group.
			Database database = node.Parent.Tag as Database;
			ProcedureForm form = new ProcedureForm(this, database, null);
			form.Show();
		}

		private void AlterProcedureContextMenuItem_Click(object sender, EventArgs e)
		{
			TreeNode node = GetContextMenuNode();
			AlterProcedure(node);
		}

		private void DropProcedureContextMenuItem_Click(object sender, EventArgs e)
		{
			TreeNode node = GetContextMenuNode();
			DropProcedure(node);
		}

		private void AlterClusterContextMenuItem_Click(object sender, EventArgs e)
		{
			TreeNode node = GetContextMenuNode();
			// The cluster dialog edits the InstanceGroup tagged on the node.
			InstanceGroup cluster = node.Tag as InstanceGroup;
			OpenClusterForm(cluster);
		}

		private void PropertiesClusterInstanceContextMenuItem_Click(object sender, EventArgs e)
		{
			TreeNode node = GetContextMenuNode();
			ServerInstance instance = node.Tag as ServerInstance;
			// Shows the properties of the ServerInstance tagged on the node; the dialog result is
			// not used.
			InstancePropertiesForm form = new InstancePropertiesForm(instance);
			form.ShowDialog(this);
		}

		// gets the selected node, and clears the context menu reference
		private TreeNode GetContextMenuNode()
		{
			// Returns the selected node, not rightClickedNode, which is only cleared here;
			// TreeView_MouseDown has already made the right-clicked node the selection. The main
			// menu's Export Data item also calls this and gets whatever node is selected.
			TreeNode node = treeView.SelectedNode;
			rightClickedNode = null;
			return node;
		}

		// determines if the type of the given node matches the given type
		private bool IsNodeOfType(TreeNode node, Type type)
		{
			// Compares the Tag's exact type, so a derived type does not match; a null node gives
			// false.
			if(node != null && node.Tag.GetType() == type)
				return true;
			return false;
		}

		// define keyboard handlers
		private void TreeView_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Enter does the same as a double-click on the selected node.
			if(e.KeyCode == Keys.Delete)
				DeleteSelectedNode();
			else if(e.KeyCode == Keys.Return)
				TreeView_DoubleClick(sender, e);
		}

		private void TreeView_DoubleClick(object sender, EventArgs e)
		{
			// Acts on the exact runtime type of the selected node's Tag. Monitor nodes open or
			// bring forward their windows, a table runs a query of all its rows, and a procedure
			// opens its editor. Other types, and nodes without a Tag, do nothing.
			if(treeView.SelectedNode == null || treeView.SelectedNode.Tag == null)
				return;
			Type type = treeView.SelectedNode.Tag.GetType();
			if(type == typeof(SessionList))
			{
				ShowSessionListForm(treeView.SelectedNode.Tag as SessionList);
			}
			else if(type == typeof(ServerActivity))
			{
				ShowActivityForm(treeView.SelectedNode.Tag as ServerActivity);
			}
			else if(type == typeof(InstanceActivity2))
			{
				ShowInstanceActivityForm(treeView.SelectedNode.Tag as InstanceActivity2);
			}
			else if(type == typeof(InstanceSessionList))
			{
				ShowInstanceSessionListForm(treeView.SelectedNode.Tag as InstanceSessionList);
			}
            else if (type == typeof(Table))
            {
                QueryTable(treeView.SelectedNode.Tag as Table);
            }
            else if (type == typeof(Procedure))
            {
                AlterProcedure(treeView.SelectedNode);
            }
		}

		private void NewServerGroupToolbarButton_Click(object sender, EventArgs e)
		{
			CreateNewServerGroup();
		}

		private void NewQueryToolbarButton_Click(object sender, EventArgs e)
		{
			CreateQueryWindow();
		}

		private void HelpContentsMenuItem_Click(object sender, EventArgs e)
		{
			Help.ShowHelp(this, this.helpFile);
		}

		private void CloseAllWindowsMenuItem_Click(object sender, EventArgs e)
		{
            // Closes child windows one at a time until none is active.
            while (this.ActiveMdiChild != null)
				this.ActiveMdiChild.Close();
		}

		private void ExportDataMenuItem_Click(object sender, EventArgs e)
		{
			// Used by both the table context menu and the main menu. The selected node's Tag must
			// be a Table for the cast. After OK, a connection string is built from the table's
			// host, port and database with ServerClass.AutoInstance, and the table is exported to
			// the chosen file and format. Errors are shown, and the connection is closed in
			// finally even if Open failed.
			TreeNode node = this.GetContextMenuNode();
			Table table = (Table)node.Tag;
			ExportDataDialog dialog = new ExportDataDialog();
			if(dialog.ShowDialog(this) == DialogResult.OK)
			{
                ObbetecConnection connection = new ObbetecConnection();
				Cursor.Current = Cursors.WaitCursor;
				try
				{
                    connection.ConnectionString = ServerClass.BuildConnectionString(table.Database.DatabaseServer.HostName, 
                        table.Database.DatabaseServer.PortNumber, ServerClass.AutoInstance, table.Database.DatabaseName);
					connection.Open();
					connection.ExportData(table.Name, dialog.FileName, dialog.ExportFormat);
				}
				catch(Exception exception)
				{
					MessageDialog.ShowErrorMessage(this, exception.Message);
				}
				finally
				{
					// make sure we close any lingering connection
					connection.Close();
					Cursor.Current = Cursors.Default;
				}
			}
		}

		private void ImportDataTableContextMenuItem_Click(object sender, EventArgs e)
		{
			// Works like export in reverse, loading dialog.FileName in ImportFormat into the
			// selected table over its own connection, which is closed in finally.
			TreeNode node = this.GetContextMenuNode();
			Table table = (Table)node.Tag;
			ImportDataDialog dialog = new ImportDataDialog();
			if(dialog.ShowDialog(this) == DialogResult.OK)
			{
                ObbetecConnection connection = new ObbetecConnection();
				Cursor.Current = Cursors.WaitCursor;
				try
				{
                    connection.ConnectionString = ServerClass.BuildConnectionString(table.Database.DatabaseServer.HostName, 
                        table.Database.DatabaseServer.PortNumber, ServerClass.AutoInstance, table.Database.DatabaseName);
					connection.Open();
					connection.ImportData(table.Name, dialog.FileName, dialog.ImportFormat);
				}
				catch(Exception exception)
				{
					MessageDialog.ShowErrorMessage(this, exception.Message);
				}
				finally
				{
					// make sure we close any lingering connection
					connection.Close();
					Cursor.Current = Cursors.Default;
				}
			}
		}

        private void ExecuteProcedureContextMenuItem_Click(object sender, EventArgs e)
        {
            // Runs EXEC for the procedure on the selected node through ExecuteProcedure, in a new
            // query window.
            Procedure procedure = this.GetContextMenuNode().Tag as Procedure;
            this.ExecuteProcedure(procedure);
        }
	}
}
