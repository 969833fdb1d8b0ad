/*
 * Provides an MDI child window for creating a new table or altering an existing one, with a
 * read-only SQL preview and, for saved tables, server statistics. The constructor loads the
 * table's TableStructure into two DataTables, and the Columns and Indexes grids show them. Row and
 * cell events on the columns table, and the index buttons, write each edit back into that
 * structure with an Added, Modified, Deleted or Dropped mark. Most of these edits call GenerateSql
 * to rebuild the script. Create/Apply runs the script, finds the table again in system.systables
 * and reloads the structure. The Indexes page fills its parent and child lists by querying system
 * tables for the index in the current grid row, and the Statistics page polls performance counters
 * once a second while it is shown.
 */
using System;
using System.Data;
using System.Collections;
using System.Runtime.InteropServices;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using Obbetec.Manager.Forms;
using Obbetec.Manager.Data;
using Obbetec.Manager.Server;
using Obbetec.Manager.Controls;
using Obbetec.Data.ObbetecClient;

namespace Obbetec.DatabaseManager
{
	public class TableForm : Form
	{
		/// <summary>
		/// The values follow the order in which InitializeComponent adds the pages to tcTable, so
		/// they can be compared with tcTable.SelectedIndex; tcTable_SelectedIndexChanged uses
		/// Statistics to decide whether the counters timer runs.
		/// </summary>
		private enum TablePages
		{
			Columns = 0,
			Indexes = 1,
			Statistics = 2
		}

		/// <summary>
		/// The table being edited. butCreate_Click replaces it with a new Table built from its
		/// system.systables row once the script has run.
		/// </summary>
		private Table _table;
        /// <summary>
        /// The working copy of the table's columns and indexes that the grids edit, and the source
        /// of the generated script. It is empty for a new table, read from the database otherwise,
        /// and read again after a successful apply.
        /// </summary>
        private TableStructure tableStructure;

        private System.Windows.Forms.Panel panelBottom;
        private System.Windows.Forms.Panel panelTop;
        private System.Windows.Forms.Label txtTableName;
        private System.Windows.Forms.TextBox editTableName;
        private System.Windows.Forms.Label txtPath;
        private System.Windows.Forms.TextBox editPath;
        private System.Windows.Forms.Panel panelSql;
        private System.Windows.Forms.Button btnSql;
        private System.Windows.Forms.TabPage tpColumns;
        private System.Windows.Forms.TabPage tpIndexes;
        private System.Windows.Forms.DataGrid gridColumns;
        private System.Windows.Forms.GroupBox groupChildRelationship;
        private System.Windows.Forms.GroupBox groupParentRelationship;
        private System.Windows.Forms.ListView viewParent;
        private System.Windows.Forms.ListView viewChild;
        private ActiproSoftware.SyntaxEditor.SyntaxEditor textSql;
        
		/// <summary>
		/// Holds the "columns" and "indexes" tables behind the two grids. The handlers look them up
		/// here by name, so the TableName values set in InitializeComponent must stay as they are.
		/// </summary>
		private DataSet dataSet;
        private System.Data.DataTable tableColumns;
        private System.Data.DataTable tableIndexes;
        private System.Data.DataColumn columnName;
        private System.Data.DataColumn columnType;
        private System.Data.DataColumn columnNullable;
        private System.Data.DataColumn columnDefault;
        private System.Data.DataColumn columnComment;
        private System.Data.DataColumn columnPartition;
        private System.Data.DataColumn columnIndexesName;
        private System.Data.DataColumn columnIndexesColumns;
        private System.Data.DataColumn columnIndexesUnique;		
		private System.Data.DataColumn columnIndexesIndexType;
	
		/// <summary>
		/// Both strings are used by SetFormText: _noName is shown as the table name while the table
		/// is new, and _defaultText opens the window title.
		/// </summary>
		private readonly string _noName = "New Table";
        private readonly string _defaultText = "Table";
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.ColumnHeader columnHeader6;
        private System.Windows.Forms.ColumnHeader columnHeader7;
        private System.Windows.Forms.ColumnHeader columnHeader8;
        private System.Windows.Forms.TabPage tpStatistics;
        private System.Windows.Forms.GroupBox gbTableStatistics;
        private System.Windows.Forms.GroupBox gbPerformanceCounters;
        private System.Windows.Forms.Label laApproxRowsNumCaption;
        private System.Windows.Forms.Label laApproxRowsNum;
        private System.Windows.Forms.Label laLeafPagesCaption;
        private System.Windows.Forms.Label laLeafPages;
        private System.Windows.Forms.Label laLastGeneratedCaption;
        private System.Windows.Forms.Label laLastGenerated;
        private System.Windows.Forms.Button butUpdateStatistics;
        private System.Windows.Forms.Button butCreate;
        private System.Windows.Forms.Label laCacheHitRatioCaption;
        private System.Windows.Forms.Label laCacheHitRatio;
        private System.Windows.Forms.Label laReadCacheCaption;
        private System.Windows.Forms.Label laReadCache;
        private System.Windows.Forms.Label laReadDiskCaption;
        private System.Windows.Forms.Label laReadDisk;
        private System.Windows.Forms.Label laFileSizeCaption;
        private System.Windows.Forms.Label laFileSize;
        private System.Windows.Forms.Label laInsertsNumCaption;
        private System.Windows.Forms.Label laInsertsNum;
        private System.Windows.Forms.Label laDeletesNumCaption;
        private System.Windows.Forms.Label laDeletesNum;
        private System.Windows.Forms.Label laUpdatesNumCaption;
        private System.Windows.Forms.Label laUpdatesNum;
        private System.Windows.Forms.Timer timPerformance;
        private System.Windows.Forms.TabControl tcTable;

		/// <summary>
		/// Any exception, for example from GetTableStructure, is shown in an error message and ends
		/// the constructor early. The later grid setup and event hookups are then left undone.
		/// </summary>
		public TableForm(Form parent, Table table)
		{
			InitializeComponent();
            try
            {
                _table = table;
                MdiParent = parent;
                if (_table.IsNew)
                    tableStructure = new TableStructure();
                else
                    tableStructure = _table.Database.GetTableStructure(_table.Name);

                gridColumns.TableStyles.Clear();

                // Create the DataGridTableStyle
			    AutoResizeDataGridTableStyle tableStyle = new AutoResizeDataGridTableStyle();
			    // The mapping name must equal the TableName of the bound table ("columns");
			    // otherwise the DataGrid ignores this style and shows default columns.
			    tableStyle.MappingName = "columns";

		        // Style type 2 makes CreateColumnStyle return a DataGridComboBoxColumn, hence the
		        // cast. The list holds the lower-cased, sorted names of Column.ColumnTypes, and
		        // DropDownList allows only those names to be picked.
		        DataGridComboBoxColumn tsiType = (DataGridComboBoxColumn)CreateColumnStyle(2, "Type", "type");
                tsiType.ComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
                foreach (string name in Enum.GetNames(typeof(Column.ColumnTypes)))
                    tsiType.ComboBox.Items.Add(name.ToLower());
    	        tsiType.ComboBox.Sorted = true;
                tsiType.Width = 110;

                var columns = tableStyle.GridColumnStyles;
			    // The order here is the order of the grid's columns. Style type 1 makes Nullable
			    // and Partition check boxes that cannot be left in a null state.
			    columns.AddRange(new DataGridColumnStyle[] 
                {
                    CreateColumnStyle(0, "Name", "name"),
                    tsiType,
                    CreateColumnStyle(1, "Nullable", "nullable"),
                    CreateColumnStyle(0, "Default", "default"),
                    CreateColumnStyle(0, "Comment", "comment"),
                    CreateColumnStyle(1, "Partition", "partition")
                });

				gridColumns.Resize += new EventHandler(tableStyle.OnDataGridResize);
				// Mono's DataGrid adds the row typed into only when its new row is made current; an
				// empty table's new row is current from the start, so the first value typed was lost.
				gridColumns.Enter += delegate { gridColumns.CurrentCell = gridColumns.CurrentCell; };

				gridColumns.TableStyles.Add(tableStyle);

                // Load data table info.
                DataTable tableColumns = dataSet.Tables["columns"];
                // Loaded with the grid unbound, as the indexes are in SetupIndexesGrid.
                gridColumns.DataSource = null;
                // Rows are added before the RowChanged handler is attached below, so loading the
                // existing columns does not append them to tableStructure again as Added columns.
                foreach (Column column in tableStructure.Columns)
                {
                    DataRow row = tableColumns.NewRow();
                    row["name"] = column.ColumnName;
                    row["type"] = column.ColumnType;
                    row["nullable"] = column.ColumnNullable;
                    row["default"] = column.ColumnDefaultValue;
                    row["comment"] = column.ColumnComment;
                    row["partition"] = column.ColumnPartition;

                    tableColumns.Rows.Add(row);
                }
                gridColumns.DataSource = tableColumns;

                // These keep tableStructure in step with the grid. An added row becomes an Added
                // column, a deleted row is removed or marked Deleted, and a changed cell updates
                // the matching column.
                tableColumns.RowChanged += new DataRowChangeEventHandler(ColumnsRowChanged);
                tableColumns.RowDeleting += new DataRowChangeEventHandler(ColumnsRowDeleting);
                tableColumns.ColumnChanging += new DataColumnChangeEventHandler(ColumnsColumnChanging);

                SetupIndexesGrid();
            }
            catch (Exception exc)
            {
                MessageDialog.ShowErrorMessage(this, exc.Message);
            }
		}

        /// <summary>
        /// Builds the Indexes grid, adds the "id" column at run time, loads the rows, and fills
        /// both relationship lists for whichever row is current after binding. With no indexes, the
        /// current row is past the rows and both lists stay empty.
        /// </summary>
        void SetupIndexesGrid()
        {
            gridIndexes.TableStyles.Clear();

            // Create the DataGridTableStyle
            AutoResizeDataGridTableStyle tableStyle = new AutoResizeDataGridTableStyle();
            tableStyle.MappingName = "indexes";

            var columns = tableStyle.GridColumnStyles;
            columns.AddRange(new DataGridColumnStyle[] 
                {
                    CreateColumnStyle(0, "Name", "name"),
                    CreateColumnStyle(0, "Columns", "columns"),
                    CreateColumnStyle(1, "Unique", "unique"),
                    CreateColumnStyle(0, "Index Type", "index_type")
                });

            gridIndexes.TableStyles.Add(tableStyle);
            gridIndexes.Resize += new EventHandler(tableStyle.OnDataGridResize);
            // CurrentCellChanged drives both the Edit button and the relationship lists. It is
            // attached here only once, because SetupIndexesGrid runs only from the constructor.
            this.gridIndexes.CurrentCellChanged += new System.EventHandler(this.gridIndexes_CurrentCellChanged);

            DataTable tableIndexes = dataSet.Tables["indexes"];
            // The "id" column is not part of the designer table. butCreateIndex_Click never sets
            // it, so its rows get the default of -1, and gridIndexes_CurrentCellChanged enables
            // Edit only for that value.
            DataColumn id = new DataColumn();
            id.DataType = Type.GetType("System.Int32");
            id.AllowDBNull = false;
            id.ColumnName = "id";
            id.DefaultValue = -1;
            tableIndexes.Columns.Add(id);

            // Must run after the "id" column exists, because LoadIndexesTable writes row["id"].
            // Mono's DataGrid, bound to a table while that is empty, fails to take its first row, so
            // the rows are loaded with the grid unbound.
            gridIndexes.DataSource = null;
            LoadIndexesTable();
            gridIndexes.DataSource = tableIndexes;
            ShowParentIndexInfo();
            ShowChildIndexesInfo();
        }

        private System.Windows.Forms.DataGrid gridIndexes;
        private System.Windows.Forms.Button butCreateIndex;
        private System.Windows.Forms.Button butDropIndex;
        private System.Windows.Forms.Button butEditIndex;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Splitter splitter1;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Returns the table currently edited. The object changes after a successful Create/Apply,
        /// so a value read earlier may not be the one the form now holds.
        /// </summary>
        public Table Table
        {
            get 
            {
                return _table;
            }
        }

        /// <summary>
        /// The grid rows follow tableStructure.Indexes in order; a dropped index keeps its place in
        /// the structure but loses its row, so the row's name, not its number, finds the index.
        /// </summary>
        private void LoadIndexesTable()
        {
            // Each row's "id" takes index.Id; gridIndexes_CurrentCellChanged compares that value
            // with -1 to enable or disable Edit.
            DataTable tableIndexes = dataSet.Tables["indexes"];
            foreach (Index index in tableStructure.Indexes)
            {
                DataRow row = tableIndexes.NewRow();
                row["id"] = index.Id;
                row["name"] = index.IndexName;
                row["columns"] = index.Columns;
                row["unique"] = index.Unique;
                row["index_type"] = index.IndexType;

                tableIndexes.Rows.Add(row);
            }
        }

        /// <summary>
        /// components owns the performance timer, which was created with it, so disposing the form
        /// also disposes the timer.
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
		/// Apart from layout, this sets the data rules. The "name" column of the columns table is
		/// non-null with a unique constraint, so the DataTable rejects a row with a duplicate name.
		/// Nullable defaults to true, Partition to false, and index Unique to true. gridIndexes is
		/// read-only, so indexes change only through the buttons, and Edit starts disabled. The
		/// timer is set to 1000 ms but not enabled, and the SQL document is read-only.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            ActiproSoftware.SyntaxEditor.Document doc1 = new ActiproSoftware.SyntaxEditor.Document();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TableForm));
            this.panelBottom = new System.Windows.Forms.Panel();
            this.btnSql = new System.Windows.Forms.Button();
            this.butCreate = new System.Windows.Forms.Button();
            this.panelTop = new System.Windows.Forms.Panel();
            this.editPath = new System.Windows.Forms.TextBox();
            this.txtPath = new System.Windows.Forms.Label();
            this.editTableName = new System.Windows.Forms.TextBox();
            this.txtTableName = new System.Windows.Forms.Label();
            this.panelSql = new System.Windows.Forms.Panel();
            this.textSql = new ActiproSoftware.SyntaxEditor.SyntaxEditor();
            this.tcTable = new System.Windows.Forms.TabControl();
            this.tpColumns = new System.Windows.Forms.TabPage();
            this.gridColumns = new System.Windows.Forms.DataGrid();
            this.tableColumns = new System.Data.DataTable();
            this.columnName = new System.Data.DataColumn();
            this.columnType = new System.Data.DataColumn();
            this.columnNullable = new System.Data.DataColumn();
            this.columnDefault = new System.Data.DataColumn();
            this.columnComment = new System.Data.DataColumn();
            this.columnPartition = new System.Data.DataColumn();
            this.tpIndexes = new System.Windows.Forms.TabPage();
            this.panel1 = new System.Windows.Forms.Panel();
            this.butEditIndex = new System.Windows.Forms.Button();
            this.butDropIndex = new System.Windows.Forms.Button();
            this.butCreateIndex = new System.Windows.Forms.Button();
            this.gridIndexes = new System.Windows.Forms.DataGrid();
            this.tableIndexes = new System.Data.DataTable();
            this.columnIndexesName = new System.Data.DataColumn();
            this.columnIndexesColumns = new System.Data.DataColumn();
            this.columnIndexesUnique = new System.Data.DataColumn();
            this.columnIndexesIndexType = new System.Data.DataColumn();
            this.groupParentRelationship = new System.Windows.Forms.GroupBox();
            this.viewParent = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.groupChildRelationship = new System.Windows.Forms.GroupBox();
            this.viewChild = new System.Windows.Forms.ListView();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
            this.tpStatistics = new System.Windows.Forms.TabPage();
            this.gbPerformanceCounters = new System.Windows.Forms.GroupBox();
            this.laUpdatesNum = new System.Windows.Forms.Label();
            this.laUpdatesNumCaption = new System.Windows.Forms.Label();
            this.laDeletesNum = new System.Windows.Forms.Label();
            this.laDeletesNumCaption = new System.Windows.Forms.Label();
            this.laInsertsNum = new System.Windows.Forms.Label();
            this.laInsertsNumCaption = new System.Windows.Forms.Label();
            this.laFileSize = new System.Windows.Forms.Label();
            this.laFileSizeCaption = new System.Windows.Forms.Label();
            this.laReadDisk = new System.Windows.Forms.Label();
            this.laReadDiskCaption = new System.Windows.Forms.Label();
            this.laReadCache = new System.Windows.Forms.Label();
            this.laReadCacheCaption = new System.Windows.Forms.Label();
            this.laCacheHitRatio = new System.Windows.Forms.Label();
            this.laCacheHitRatioCaption = new System.Windows.Forms.Label();
            this.gbTableStatistics = new System.Windows.Forms.GroupBox();
            this.butUpdateStatistics = new System.Windows.Forms.Button();
            this.laLastGenerated = new System.Windows.Forms.Label();
            this.laLastGeneratedCaption = new System.Windows.Forms.Label();
            this.laLeafPages = new System.Windows.Forms.Label();
            this.laLeafPagesCaption = new System.Windows.Forms.Label();
            this.laApproxRowsNum = new System.Windows.Forms.Label();
            this.laApproxRowsNumCaption = new System.Windows.Forms.Label();
            this.dataSet = new System.Data.DataSet();
            this.timPerformance = new System.Windows.Forms.Timer(this.components);
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.panelBottom.SuspendLayout();
            this.panelTop.SuspendLayout();
            this.panelSql.SuspendLayout();
            this.tcTable.SuspendLayout();
            this.tpColumns.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridColumns)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tableColumns)).BeginInit();
            this.tpIndexes.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridIndexes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tableIndexes)).BeginInit();
            this.groupParentRelationship.SuspendLayout();
            this.groupChildRelationship.SuspendLayout();
            this.tpStatistics.SuspendLayout();
            this.gbPerformanceCounters.SuspendLayout();
            this.gbTableStatistics.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet)).BeginInit();
            this.SuspendLayout();
            // 
            // panelBottom
            // 
            this.panelBottom.BackColor = System.Drawing.SystemColors.Control;
            this.panelBottom.Controls.Add(this.btnSql);
            this.panelBottom.Controls.Add(this.butCreate);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBottom.Location = new System.Drawing.Point(0, 477);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(576, 48);
            this.panelBottom.TabIndex = 0;
            // 
            // btnSql
            // 
            this.btnSql.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSql.Location = new System.Drawing.Point(408, 16);
            this.btnSql.Name = "btnSql";
            this.btnSql.TabIndex = 1;
            this.btnSql.Text = "Show SQL";
            this.btnSql.Click += new System.EventHandler(this.btnSql_Click);
            // 
            // butCreate
            // 
            this.butCreate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.butCreate.Location = new System.Drawing.Point(488, 16);
            this.butCreate.Name = "butCreate";
            this.butCreate.TabIndex = 0;
            this.butCreate.Text = "Create";
            this.butCreate.Click += new System.EventHandler(this.butCreate_Click);
            // 
            // panelTop
            // 
            this.panelTop.BackColor = System.Drawing.SystemColors.Control;
            this.panelTop.Controls.Add(this.editPath);
            this.panelTop.Controls.Add(this.txtPath);
            this.panelTop.Controls.Add(this.editTableName);
            this.panelTop.Controls.Add(this.txtTableName);
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTop.Location = new System.Drawing.Point(0, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new System.Drawing.Size(576, 40);
            this.panelTop.TabIndex = 1;
            // 
            // editPath
            // 
            this.editPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.editPath.Location = new System.Drawing.Point(328, 8);
            this.editPath.Name = "editPath";
            this.editPath.ReadOnly = true;
            this.editPath.Size = new System.Drawing.Size(240, 21);
            this.editPath.TabIndex = 3;
            this.editPath.Text = "";
            // 
            // txtPath
            // 
            this.txtPath.AutoSize = true;
            this.txtPath.Location = new System.Drawing.Point(248, 8);
            this.txtPath.Name = "txtPath";
            this.txtPath.Size = new System.Drawing.Size(75, 17);
            this.txtPath.TabIndex = 2;
            this.txtPath.Text = "Path to Table:";
            // 
            // editTableName
            // 
            this.editTableName.Location = new System.Drawing.Point(80, 8);
            this.editTableName.Name = "editTableName";
            this.editTableName.Size = new System.Drawing.Size(160, 21);
            this.editTableName.TabIndex = 1;
            this.editTableName.Text = "";
            this.editTableName.TextChanged += new System.EventHandler(this.editTableName_TextChanged);
            // 
            // txtTableName
            // 
            this.txtTableName.AutoSize = true;
            this.txtTableName.Location = new System.Drawing.Point(8, 8);
            this.txtTableName.Name = "txtTableName";
            this.txtTableName.Size = new System.Drawing.Size(65, 17);
            this.txtTableName.TabIndex = 0;
            this.txtTableName.Text = "TableName:";
            // 
            // panelSql
            // 
            this.panelSql.BackColor = System.Drawing.SystemColors.Control;
            this.panelSql.Controls.Add(this.textSql);
            this.panelSql.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelSql.Location = new System.Drawing.Point(0, 397);
            this.panelSql.Name = "panelSql";
            this.panelSql.Size = new System.Drawing.Size(576, 80);
            this.panelSql.TabIndex = 2;
            // 
            // textSql
            // 
            this.textSql.Dock = System.Windows.Forms.DockStyle.Fill;
            doc1.ReadOnly = true;
            this.textSql.Document = doc1;
            this.textSql.IndicatorMarginVisible = false;
            this.textSql.Location = new System.Drawing.Point(0, 0);
            this.textSql.Name = "textSql";
            this.textSql.Size = new System.Drawing.Size(576, 80);
            this.textSql.SplitType = ActiproSoftware.SyntaxEditor.SyntaxEditorSplitType.OneWay;
            this.textSql.TabIndex = 0;
            // 
            // tcTable
            // 
            this.tcTable.Controls.Add(this.tpColumns);
            this.tcTable.Controls.Add(this.tpIndexes);
            this.tcTable.Controls.Add(this.tpStatistics);
            this.tcTable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tcTable.Location = new System.Drawing.Point(0, 40);
            this.tcTable.Name = "tcTable";
            this.tcTable.SelectedIndex = 0;
            this.tcTable.Size = new System.Drawing.Size(576, 354);
            this.tcTable.TabIndex = 3;
            this.tcTable.SelectedIndexChanged += new System.EventHandler(this.tcTable_SelectedIndexChanged);
            // 
            // tpColumns
            // 
            this.tpColumns.Controls.Add(this.gridColumns);
            this.tpColumns.Location = new System.Drawing.Point(4, 22);
            this.tpColumns.Name = "tpColumns";
            this.tpColumns.Size = new System.Drawing.Size(568, 328);
            this.tpColumns.TabIndex = 0;
            this.tpColumns.Text = "Columns";
            // 
            // gridColumns
            // 
            this.gridColumns.CaptionVisible = false;
            this.gridColumns.DataMember = "";
            this.gridColumns.DataSource = this.tableColumns;
            this.gridColumns.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridColumns.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.gridColumns.Location = new System.Drawing.Point(0, 0);
            this.gridColumns.Name = "gridColumns";
            this.gridColumns.Size = new System.Drawing.Size(568, 328);
            this.gridColumns.TabIndex = 0;
            // 
            // tableColumns
            // 
            this.tableColumns.Columns.AddRange(new System.Data.DataColumn[] {
                                                                                columnName,
                                                                                columnType,
                                                                                columnNullable,
                                                                                columnDefault,
                                                                                columnComment,
                                                                                columnPartition});
            this.tableColumns.Constraints.AddRange(new System.Data.Constraint[] {
                                                                                    new System.Data.UniqueConstraint("Constraint1", new string[] {
                                                                                                                                                     "name"}, false)});
            this.tableColumns.TableName = "columns";
            // 
            // columnName
            // 
            this.columnName.AllowDBNull = false;
            this.columnName.ColumnName = "name";
            // 
            // columnType
            // 
            this.columnType.AllowDBNull = false;
            this.columnType.ColumnName = "type";
            // 
            // columnNullable
            // 
            this.columnNullable.AllowDBNull = false;
            this.columnNullable.ColumnName = "nullable";
            this.columnNullable.DataType = typeof(bool);
            this.columnNullable.DefaultValue = true;
            // 
            // columnDefault
            // 
            this.columnDefault.ColumnName = "default";
            // 
            // columnComment
            // 
            this.columnComment.ColumnName = "comment";
            // 
            // columnPartition
            // 
            this.columnPartition.AllowDBNull = false;
            this.columnPartition.ColumnName = "partition";
            this.columnPartition.DataType = typeof(bool);
            this.columnPartition.DefaultValue = false;
            // 
            // tpIndexes
            // 
            this.tpIndexes.Controls.Add(this.panel1);
            this.tpIndexes.Controls.Add(this.groupParentRelationship);
            this.tpIndexes.Controls.Add(this.groupChildRelationship);
            this.tpIndexes.Location = new System.Drawing.Point(4, 22);
            this.tpIndexes.Name = "tpIndexes";
            this.tpIndexes.Size = new System.Drawing.Size(568, 328);
            this.tpIndexes.TabIndex = 1;
            this.tpIndexes.Text = "Indexes";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.butEditIndex);
            this.panel1.Controls.Add(this.butDropIndex);
            this.panel1.Controls.Add(this.butCreateIndex);
            this.panel1.Controls.Add(this.gridIndexes);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(568, 168);
            this.panel1.TabIndex = 3;
            // 
            // butEditIndex
            // 
            this.butEditIndex.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.butEditIndex.Enabled = false;
            this.butEditIndex.Location = new System.Drawing.Point(320, 141);
            this.butEditIndex.Name = "butEditIndex";
            this.butEditIndex.TabIndex = 6;
            this.butEditIndex.Text = "Edit...";
            this.butEditIndex.Click += new System.EventHandler(this.butEditIndex_Click);
            // 
            // butDropIndex
            // 
            this.butDropIndex.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.butDropIndex.Location = new System.Drawing.Point(488, 141);
            this.butDropIndex.Name = "butDropIndex";
            this.butDropIndex.TabIndex = 5;
            this.butDropIndex.Text = "Drop";
            this.butDropIndex.Click += new System.EventHandler(this.butDropIndex_Click);
            // 
            // butCreateIndex
            // 
            this.butCreateIndex.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.butCreateIndex.Location = new System.Drawing.Point(408, 141);
            this.butCreateIndex.Name = "butCreateIndex";
            this.butCreateIndex.TabIndex = 4;
            this.butCreateIndex.Text = "Create...";
            this.butCreateIndex.Click += new System.EventHandler(this.butCreateIndex_Click);
            // 
            // gridIndexes
            // 
            this.gridIndexes.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gridIndexes.CaptionVisible = false;
            this.gridIndexes.DataMember = "";
            this.gridIndexes.DataSource = this.tableIndexes;
            this.gridIndexes.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.gridIndexes.Location = new System.Drawing.Point(0, 0);
            this.gridIndexes.Name = "gridIndexes";
            this.gridIndexes.ReadOnly = true;
            this.gridIndexes.Size = new System.Drawing.Size(568, 133);
            this.gridIndexes.TabIndex = 3;
            // 
            // tableIndexes
            // 
            this.tableIndexes.Columns.AddRange(new System.Data.DataColumn[] {
                                                                                columnIndexesName,
                                                                                columnIndexesColumns,
                                                                                columnIndexesUnique,
                                                                                columnIndexesIndexType});
            this.tableIndexes.TableName = "indexes";
            // 
            // columnIndexesName
            // 
            this.columnIndexesName.AllowDBNull = false;
            this.columnIndexesName.ColumnName = "name";
            // 
            // columnIndexesColumns
            // 
            this.columnIndexesColumns.AllowDBNull = false;
            this.columnIndexesColumns.ColumnName = "columns";
            // 
            // columnIndexesUnique
            // 
            this.columnIndexesUnique.AllowDBNull = false;
            this.columnIndexesUnique.ColumnName = "unique";
            this.columnIndexesUnique.DataType = typeof(bool);
            this.columnIndexesUnique.DefaultValue = true;
            // 
            // columnIndexesIndexType
            // 
            this.columnIndexesIndexType.AllowDBNull = false;
            this.columnIndexesIndexType.ColumnName = "index_type";
            // 
            // groupParentRelationship
            // 
            this.groupParentRelationship.Controls.Add(this.viewParent);
            this.groupParentRelationship.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.groupParentRelationship.Location = new System.Drawing.Point(0, 168);
            this.groupParentRelationship.Name = "groupParentRelationship";
            this.groupParentRelationship.Size = new System.Drawing.Size(568, 72);
            this.groupParentRelationship.TabIndex = 1;
            this.groupParentRelationship.TabStop = false;
            this.groupParentRelationship.Text = "This index depends on the following parent table";
            // 
            // viewParent
            // 
            this.viewParent.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                         this.columnHeader1,
                                                                                         this.columnHeader2,
                                                                                         this.columnHeader3,
                                                                                         this.columnHeader4});
            this.viewParent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.viewParent.Location = new System.Drawing.Point(3, 17);
            this.viewParent.Name = "viewParent";
            this.viewParent.Size = new System.Drawing.Size(562, 52);
            this.viewParent.TabIndex = 0;
            this.viewParent.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Table";
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Index";
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Columns";
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Action";
            // 
            // groupChildRelationship
            // 
            this.groupChildRelationship.Controls.Add(this.viewChild);
            this.groupChildRelationship.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.groupChildRelationship.Location = new System.Drawing.Point(0, 240);
            this.groupChildRelationship.Name = "groupChildRelationship";
            this.groupChildRelationship.Size = new System.Drawing.Size(568, 88);
            this.groupChildRelationship.TabIndex = 0;
            this.groupChildRelationship.TabStop = false;
            this.groupChildRelationship.Text = "The following tables depends on this index";
            // 
            // viewChild
            // 
            this.viewChild.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                        this.columnHeader5,
                                                                                        this.columnHeader6,
                                                                                        this.columnHeader7,
                                                                                        this.columnHeader8});
            this.viewChild.Dock = System.Windows.Forms.DockStyle.Fill;
            this.viewChild.Location = new System.Drawing.Point(3, 17);
            this.viewChild.Name = "viewChild";
            this.viewChild.Size = new System.Drawing.Size(562, 68);
            this.viewChild.TabIndex = 0;
            this.viewChild.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "Table";
            // 
            // columnHeader6
            // 
            this.columnHeader6.Text = "Index";
            // 
            // columnHeader7
            // 
            this.columnHeader7.Text = "Columns";
            // 
            // columnHeader8
            // 
            this.columnHeader8.Text = "Action";
            // 
            // tpStatistics
            // 
            this.tpStatistics.Controls.Add(this.gbPerformanceCounters);
            this.tpStatistics.Controls.Add(this.gbTableStatistics);
            this.tpStatistics.Location = new System.Drawing.Point(4, 22);
            this.tpStatistics.Name = "tpStatistics";
            this.tpStatistics.Size = new System.Drawing.Size(568, 328);
            this.tpStatistics.TabIndex = 2;
            this.tpStatistics.Text = "Statistics";
            // 
            // gbPerformanceCounters
            // 
            this.gbPerformanceCounters.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbPerformanceCounters.Controls.Add(this.laUpdatesNum);
            this.gbPerformanceCounters.Controls.Add(this.laUpdatesNumCaption);
            this.gbPerformanceCounters.Controls.Add(this.laDeletesNum);
            this.gbPerformanceCounters.Controls.Add(this.laDeletesNumCaption);
            this.gbPerformanceCounters.Controls.Add(this.laInsertsNum);
            this.gbPerformanceCounters.Controls.Add(this.laInsertsNumCaption);
            this.gbPerformanceCounters.Controls.Add(this.laFileSize);
            this.gbPerformanceCounters.Controls.Add(this.laFileSizeCaption);
            this.gbPerformanceCounters.Controls.Add(this.laReadDisk);
            this.gbPerformanceCounters.Controls.Add(this.laReadDiskCaption);
            this.gbPerformanceCounters.Controls.Add(this.laReadCache);
            this.gbPerformanceCounters.Controls.Add(this.laReadCacheCaption);
            this.gbPerformanceCounters.Controls.Add(this.laCacheHitRatio);
            this.gbPerformanceCounters.Controls.Add(this.laCacheHitRatioCaption);
            this.gbPerformanceCounters.Location = new System.Drawing.Point(8, 112);
            this.gbPerformanceCounters.Name = "gbPerformanceCounters";
            this.gbPerformanceCounters.Size = new System.Drawing.Size(552, 96);
            this.gbPerformanceCounters.TabIndex = 1;
            this.gbPerformanceCounters.TabStop = false;
            this.gbPerformanceCounters.Text = "Performance Counters";
            // 
            // laUpdatesNum
            // 
            this.laUpdatesNum.AutoSize = true;
            this.laUpdatesNum.Location = new System.Drawing.Point(392, 48);
            this.laUpdatesNum.Name = "laUpdatesNum";
            this.laUpdatesNum.Size = new System.Drawing.Size(34, 17);
            this.laUpdatesNum.TabIndex = 13;
            this.laUpdatesNum.Text = "label1";
            // 
            // laUpdatesNumCaption
            // 
            this.laUpdatesNumCaption.AutoSize = true;
            this.laUpdatesNumCaption.Location = new System.Drawing.Point(304, 48);
            this.laUpdatesNumCaption.Name = "laUpdatesNumCaption";
            this.laUpdatesNumCaption.Size = new System.Drawing.Size(73, 17);
            this.laUpdatesNumCaption.TabIndex = 12;
            this.laUpdatesNumCaption.Text = "Updates/sec.:";
            // 
            // laDeletesNum
            // 
            this.laDeletesNum.AutoSize = true;
            this.laDeletesNum.Location = new System.Drawing.Point(392, 32);
            this.laDeletesNum.Name = "laDeletesNum";
            this.laDeletesNum.Size = new System.Drawing.Size(34, 17);
            this.laDeletesNum.TabIndex = 11;
            this.laDeletesNum.Text = "label1";
            // 
            // laDeletesNumCaption
            // 
            this.laDeletesNumCaption.AutoSize = true;
            this.laDeletesNumCaption.Location = new System.Drawing.Point(304, 32);
            this.laDeletesNumCaption.Name = "laDeletesNumCaption";
            this.laDeletesNumCaption.Size = new System.Drawing.Size(69, 17);
            this.laDeletesNumCaption.TabIndex = 10;
            this.laDeletesNumCaption.Text = "Deletes/sec.:";
            // 
            // laInsertsNum
            // 
            this.laInsertsNum.AutoSize = true;
            this.laInsertsNum.Location = new System.Drawing.Point(392, 16);
            this.laInsertsNum.Name = "laInsertsNum";
            this.laInsertsNum.Size = new System.Drawing.Size(34, 17);
            this.laInsertsNum.TabIndex = 9;
            this.laInsertsNum.Text = "label1";
            // 
            // laInsertsNumCaption
            // 
            this.laInsertsNumCaption.AutoSize = true;
            this.laInsertsNumCaption.Location = new System.Drawing.Point(304, 16);
            this.laInsertsNumCaption.Name = "laInsertsNumCaption";
            this.laInsertsNumCaption.Size = new System.Drawing.Size(67, 17);
            this.laInsertsNumCaption.TabIndex = 8;
            this.laInsertsNumCaption.Text = "Inserts/sec.:";
            // 
            // laFileSize
            // 
            this.laFileSize.AutoSize = true;
            this.laFileSize.Location = new System.Drawing.Point(208, 64);
            this.laFileSize.Name = "laFileSize";
            this.laFileSize.Size = new System.Drawing.Size(34, 17);
            this.laFileSize.TabIndex = 7;
            this.laFileSize.Text = "label1";
            // 
            // laFileSizeCaption
            // 
            this.laFileSizeCaption.AutoSize = true;
            this.laFileSizeCaption.Location = new System.Drawing.Point(16, 64);
            this.laFileSizeCaption.Name = "laFileSizeCaption";
            this.laFileSizeCaption.Size = new System.Drawing.Size(75, 17);
            this.laFileSizeCaption.TabIndex = 6;
            this.laFileSizeCaption.Text = "File size (MB):";
            // 
            // laReadDisk
            // 
            this.laReadDisk.AutoSize = true;
            this.laReadDisk.Location = new System.Drawing.Point(208, 48);
            this.laReadDisk.Name = "laReadDisk";
            this.laReadDisk.Size = new System.Drawing.Size(34, 17);
            this.laReadDisk.TabIndex = 5;
            this.laReadDisk.Text = "label1";
            // 
            // laReadDiskCaption
            // 
            this.laReadDiskCaption.AutoSize = true;
            this.laReadDiskCaption.Location = new System.Drawing.Point(16, 48);
            this.laReadDiskCaption.Name = "laReadDiskCaption";
            this.laReadDiskCaption.Size = new System.Drawing.Size(173, 17);
            this.laReadDiskCaption.TabIndex = 4;
            this.laReadDiskCaption.Text = "Reads from disk (pages per sec.):";
            // 
            // laReadCache
            // 
            this.laReadCache.AutoSize = true;
            this.laReadCache.Location = new System.Drawing.Point(208, 32);
            this.laReadCache.Name = "laReadCache";
            this.laReadCache.Size = new System.Drawing.Size(34, 17);
            this.laReadCache.TabIndex = 3;
            this.laReadCache.Text = "label1";
            // 
            // laReadCacheCaption
            // 
            this.laReadCacheCaption.AutoSize = true;
            this.laReadCacheCaption.Location = new System.Drawing.Point(16, 32);
            this.laReadCacheCaption.Name = "laReadCacheCaption";
            this.laReadCacheCaption.Size = new System.Drawing.Size(182, 17);
            this.laReadCacheCaption.TabIndex = 2;
            this.laReadCacheCaption.Text = "Reads from cache (pages per sec.):";
            // 
            // laCacheHitRatio
            // 
            this.laCacheHitRatio.AutoSize = true;
            this.laCacheHitRatio.Location = new System.Drawing.Point(208, 16);
            this.laCacheHitRatio.Name = "laCacheHitRatio";
            this.laCacheHitRatio.Size = new System.Drawing.Size(34, 17);
            this.laCacheHitRatio.TabIndex = 1;
            this.laCacheHitRatio.Text = "label1";
            // 
            // laCacheHitRatioCaption
            // 
            this.laCacheHitRatioCaption.AutoSize = true;
            this.laCacheHitRatioCaption.Location = new System.Drawing.Point(16, 16);
            this.laCacheHitRatioCaption.Name = "laCacheHitRatioCaption";
            this.laCacheHitRatioCaption.Size = new System.Drawing.Size(104, 17);
            this.laCacheHitRatioCaption.TabIndex = 0;
            this.laCacheHitRatioCaption.Text = "Cache hit ratio (%):";
            // 
            // gbTableStatistics
            // 
            this.gbTableStatistics.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbTableStatistics.Controls.Add(this.butUpdateStatistics);
            this.gbTableStatistics.Controls.Add(this.laLastGenerated);
            this.gbTableStatistics.Controls.Add(this.laLastGeneratedCaption);
            this.gbTableStatistics.Controls.Add(this.laLeafPages);
            this.gbTableStatistics.Controls.Add(this.laLeafPagesCaption);
            this.gbTableStatistics.Controls.Add(this.laApproxRowsNum);
            this.gbTableStatistics.Controls.Add(this.laApproxRowsNumCaption);
            this.gbTableStatistics.Location = new System.Drawing.Point(8, 8);
            this.gbTableStatistics.Name = "gbTableStatistics";
            this.gbTableStatistics.Size = new System.Drawing.Size(552, 100);
            this.gbTableStatistics.TabIndex = 0;
            this.gbTableStatistics.TabStop = false;
            this.gbTableStatistics.Text = "Table Statistics";
            // 
            // butUpdateStatistics
            // 
            this.butUpdateStatistics.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.butUpdateStatistics.Location = new System.Drawing.Point(464, 64);
            this.butUpdateStatistics.Name = "butUpdateStatistics";
            this.butUpdateStatistics.TabIndex = 6;
            this.butUpdateStatistics.Text = "Update";
            this.butUpdateStatistics.Click += new System.EventHandler(this.butUpdateStatistics_Click);
            // 
            // laLastGenerated
            // 
            this.laLastGenerated.AutoSize = true;
            this.laLastGenerated.Location = new System.Drawing.Point(216, 48);
            this.laLastGenerated.Name = "laLastGenerated";
            this.laLastGenerated.Size = new System.Drawing.Size(34, 17);
            this.laLastGenerated.TabIndex = 5;
            this.laLastGenerated.Text = "label1";
            // 
            // laLastGeneratedCaption
            // 
            this.laLastGeneratedCaption.AutoSize = true;
            this.laLastGeneratedCaption.Location = new System.Drawing.Point(16, 48);
            this.laLastGeneratedCaption.Name = "laLastGeneratedCaption";
            this.laLastGeneratedCaption.Size = new System.Drawing.Size(129, 17);
            this.laLastGeneratedCaption.TabIndex = 4;
            this.laLastGeneratedCaption.Text = "Last statistics generated:";
            // 
            // laLeafPages
            // 
            this.laLeafPages.AutoSize = true;
            this.laLeafPages.Location = new System.Drawing.Point(216, 32);
            this.laLeafPages.Name = "laLeafPages";
            this.laLeafPages.Size = new System.Drawing.Size(34, 17);
            this.laLeafPages.TabIndex = 3;
            this.laLeafPages.Text = "label1";
            // 
            // laLeafPagesCaption
            // 
            this.laLeafPagesCaption.AutoSize = true;
            this.laLeafPagesCaption.Location = new System.Drawing.Point(16, 32);
            this.laLeafPagesCaption.Name = "laLeafPagesCaption";
            this.laLeafPagesCaption.Size = new System.Drawing.Size(189, 17);
            this.laLeafPagesCaption.TabIndex = 2;
            this.laLeafPagesCaption.Text = "Number of data leaf pages (dpages):";
            // 
            // laApproxRowsNum
            // 
            this.laApproxRowsNum.AutoSize = true;
            this.laApproxRowsNum.Location = new System.Drawing.Point(216, 16);
            this.laApproxRowsNum.Name = "laApproxRowsNum";
            this.laApproxRowsNum.Size = new System.Drawing.Size(34, 17);
            this.laApproxRowsNum.TabIndex = 1;
            this.laApproxRowsNum.Text = "label1";
            // 
            // laApproxRowsNumCaption
            // 
            this.laApproxRowsNumCaption.AutoSize = true;
            this.laApproxRowsNumCaption.Location = new System.Drawing.Point(16, 16);
            this.laApproxRowsNumCaption.Name = "laApproxRowsNumCaption";
            this.laApproxRowsNumCaption.Size = new System.Drawing.Size(154, 17);
            this.laApproxRowsNumCaption.TabIndex = 0;
            this.laApproxRowsNumCaption.Text = "Approximate number of rows:";
            // 
            // dataSet
            // 
            this.dataSet.DataSetName = "NewDataSet";
            this.dataSet.Locale = new System.Globalization.CultureInfo("en-US");
            this.dataSet.Tables.AddRange(new System.Data.DataTable[] {
                                                                         this.tableColumns,
                                                                         this.tableIndexes});
            // 
            // timPerformance
            // 
            this.timPerformance.Interval = 1000;
            this.timPerformance.Tick += new System.EventHandler(this.timPerformance_Tick);
            // 
            // splitter1
            // 
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter1.Location = new System.Drawing.Point(0, 394);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(576, 3);
            this.splitter1.TabIndex = 4;
            this.splitter1.TabStop = false;
            // 
            // TableForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(576, 525);
            this.Controls.Add(this.tcTable);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.panelSql);
            this.Controls.Add(this.panelTop);
            this.Controls.Add(this.panelBottom);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "TableForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.WindowsDefaultBounds;
            this.Text = "TableForm";
            this.panelBottom.ResumeLayout(false);
            this.panelTop.ResumeLayout(false);
            this.panelSql.ResumeLayout(false);
            this.tcTable.ResumeLayout(false);
            this.tpColumns.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridColumns)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tableColumns)).EndInit();
            this.tpIndexes.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridIndexes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tableIndexes)).EndInit();
            this.groupParentRelationship.ResumeLayout(false);
            this.groupChildRelationship.ResumeLayout(false);
            this.tpStatistics.ResumeLayout(false);
            this.gbPerformanceCounters.ResumeLayout(false);
            this.gbTableStatistics.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataSet)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// Returns a column style by kind: 0 and 3 give a text box, 1 a check box mapped to true
        /// and false with no null state, and 2 a combo box. Every kind gets the header text and the
        /// mapping name, which is the DataTable column it shows.
        /// </summary>
        private DataGridColumnStyle CreateColumnStyle(int styleType, string headerText, string mappingName)
        {
	        DataGridColumnStyle result = null;

	        switch(styleType)
	        {
		        case 0 : result = new DataGridTextBoxColumn(); break;
		        case 1 : result = new DataGridBoolColumn(); 
                         (result as DataGridBoolColumn).AllowNull = false;
                         (result as DataGridBoolColumn).FalseValue = false;
			             (result as DataGridBoolColumn).TrueValue = true;
                         break;
		        case 2 : result = new DataGridComboBoxColumn(); break;
		        case 3 : result = new DataGridTextBoxColumn(); break;
	        }

	        result.HeaderText  = headerText;
	        result.MappingName = mappingName;

	        return result;
        }

        /// <summary>
        /// Shows the SQL preview at 80 pixels or hides it at 0, disabling the splitter while hidden
        /// so it cannot be dragged open. The button caption is derived from the resulting height,
        /// not from the argument.
        /// </summary>
        private void ShowSql(bool show)
        {
            if (show)
            {
                panelSql.Height = 80;
                splitter1.Enabled = true;
            }
            else
            {
                panelSql.Height = 0;
                splitter1.Enabled = false;
            }

            btnSql.Text = (panelSql.Height == 0) ? "Show SQL" : "Hide SQL";
        }

        /// <summary>
        /// The placeholders reorder the arguments. For a new table on host h and database d the
        /// title reads "Table (h:d) - New Table"; once the table is saved, its name replaces "New
        /// Table".
        /// </summary>
        void SetFormText()
        {
            string tableName = _table.IsNew? _noName : _table.Name;
            Text = string.Format("{0} ({2}:{3}) - {1}", _defaultText, tableName, _table.Database.DatabaseServer.HostName, _table.Database.DatabaseName);
        }

        /// <summary>
        /// Only a new table needs a non-empty name. For an existing table an empty box passes, and
        /// the preview built by GenerateSql is run as it is.
        /// </summary>
        bool ValidateTableName()
        {
            if (_table.IsNew && editTableName.Text.Length == 0)
            {
                Globals.ShowWarningMessage(this, "Table name can not be blank.");
                editTableName.Select();
                return false;
            }

            return true;
        }

        /// <summary>
        /// A height of 0 means the preview is hidden, so a click shows it; any other height,
        /// including one set by dragging the splitter, hides it.
        /// </summary>
        private void btnSql_Click(object sender, System.EventArgs e)
        {
            ShowSql(panelSql.Height == 0);
        }

        /// <summary>
        /// Rebuilds the preview from tableStructure and the typed name. Create is disabled only
        /// when the name box is empty and the structure reports zero columns and zero indexes. A
        /// new table gets a script built from the typed name alone; an existing one gets a script
        /// built from its stored name and the typed name, so a rename is reflected.
        /// </summary>
        void GenerateSql()
        {
            if (editTableName.Text.Length == 0 && tableStructure.ColumnsCount == 0 && tableStructure.IndexesCount == 0)
            {
                butCreate.Enabled = false;
                textSql.Document.Text = "";
                return;
            }

            butCreate.Enabled = true;

            if (_table.IsNew)
                textSql.Document.Text = tableStructure.GetCreateSql(editTableName.Text);
            else
                textSql.Document.Text = tableStructure.GetAlterSql(_table.Name, editTableName.Text);
        }

        /// <summary>
        /// Only DataRowAction.Add is handled; edits to existing rows reach the structure through
        /// ColumnsColumnChanging. The Column is built from the row's cells: the type name goes back
        /// through Column.TypeByName, and a null default or comment becomes an empty string through
        /// Convert.ToString.
        /// </summary>
        void ColumnsRowChanged(object sender, DataRowChangeEventArgs e)
        {
            if (e.Action == DataRowAction.Add)
            {
                Column column = new Column(
                    Convert.ToString(e.Row["name"]),
                    Column.TypeByName(Convert.ToString(e.Row["type"])),
                    Convert.ToBoolean(e.Row["nullable"]),
                    Convert.ToString(e.Row["default"]),
                    Convert.ToString(e.Row["comment"]),
                    Convert.ToBoolean(e.Row["partition"])
                    );
                column.Modified = Column.ModifiedFlags.Added;
                tableStructure.Columns.Add(column);
                this.GenerateSql();
            }
        }

        /// <summary>
        /// A column added in this session is removed from the structure, so the script no longer
        /// mentions it. A column loaded from the database is kept and marked Deleted, so the
        /// generated script still sees it.
        /// </summary>
        void ColumnsRowDeleting(object sender, DataRowChangeEventArgs e)
        {
            if (e.Action == DataRowAction.Delete)
            {
                // The row is found by its "name" cell, which ColumnsColumnChanging keeps equal to
                // the column's name in the structure.
                Column column = tableStructure.FindColumn(Convert.ToString(e.Row["name"]));
                if (column.Modified == Column.ModifiedFlags.Added)
                    tableStructure.RemoveColumn(Convert.ToString(e.Row["name"]));
                else
                    column.Modified = Column.ModifiedFlags.Deleted;
                this.GenerateSql(); 
            }
        }

        /// <summary>
        /// This runs before the cell takes the proposed value, so row["name"] still holds the old
        /// name and finds the column even when the name itself is being edited. A row that is still
        /// being typed has no column yet; for it only Create is enabled, and its values reach the
        /// structure when the row is added.
        /// </summary>
        void ColumnsColumnChanging(object sender, DataColumnChangeEventArgs e)
        {
            string columnName = Convert.ToString(e.Row["name"]);
            Column column = tableStructure.FindColumn(columnName);
            if (column != null)
            {
                if (e.Column.ColumnName == "name")
                    column.ColumnName = System.Convert.ToString(e.ProposedValue);
                else if (e.Column.ColumnName == "type")
                    column.ColumnType = System.Convert.ToString(e.ProposedValue);
                else if (e.Column.ColumnName == "nullable")
                    column.ColumnNullable = System.Convert.ToBoolean(e.ProposedValue);
				else if (e.Column.ColumnName == "default")
					column.ColumnDefaultValue = System.Convert.ToString(e.ProposedValue);
				else if (e.Column.ColumnName == "comment")
					column.ColumnComment = System.Convert.ToString(e.ProposedValue);
				else if (e.Column.ColumnName == "partition")
					column.ColumnPartition = System.Convert.ToBoolean(e.ProposedValue);
					
                // An Added column stays Added, so editing it does not turn it into a changed
                // existing column; only an unmodified loaded column becomes Modified.
                if (column.Modified == Column.ModifiedFlags.NotModified)
                    column.Modified = Column.ModifiedFlags.Modified;
                this.GenerateSql(); 
            }
            butCreate.Enabled = true;
        }

        /// <summary>
        /// Fires for each keystroke and also when OnLoad or butCreate_Click set the text, so each
        /// of those can regenerate the script and enable Create.
        /// </summary>
        private void editTableName_TextChanged(object sender, System.EventArgs e)
        {
            GenerateSql();
        }

        /// <summary>
        /// Looks up a table's name by id within catalog dbId over a separate connection, built from
        /// host and port only. The connection is closed in finally whether or not the query fails.
        /// </summary>
        private string GetTableNameById(long tableId, long dbId)
        {
            string connectionString = "";
            string sql;
            ObbetecCommand command;
            ObbetecConnection connection;

            connectionString = string.Format("host={0}; port={1}", _table.Database.DatabaseServer.HostName, _table.Database.DatabaseServer.PortNumber);
            connection = new ObbetecConnection(connectionString);
            connection.Open();
            sql = "SELECT name FROM system.systables WHERE id = {0} AND catalog_id = {1}";
            sql = string.Format(sql, tableId, dbId);
            command = new ObbetecCommand(sql, connection);
            string result;
            try
            {
                result = (string)command.ExecuteScalar();
            }
            finally
            {
                connection.Close();
            }
            return result;
        }

        /// <summary>
        /// Turns a '|'-separated list of column ids into a comma-separated list of column names,
        /// with one syscolumns query per id on a connection to the given instance. Empty parts are
        /// skipped, and unless maxCols is -1 only the first maxCols ids are used. For example, keys
        /// "4|9|" with maxCols 2 queries ids 4 and 9 and returns their two names joined by a comma.
        /// </summary>
        private string GetColumnFromKeys(string keys, long tableId, int maxCols, int instanceId)
        {
            ObbetecConnection connection = new ObbetecConnection(ServerClass.BuildConnectionString(_table.Database.DatabaseServer.HostName, _table.Database.DatabaseServer.PortNumber, instanceId, string.Empty));
            ObbetecCommand command = connection.CreateCommand();
            string result = "";
            try
            {
                connection.Open();
                string[] array = keys.Split("|".ToCharArray());
                string str = "";
                int i = 0;
                foreach (string s in array)
                {
                    if (s.Length > 0)
                    {
                        if (maxCols == -1 || i < maxCols)
                        {
                            if (str.Length > 0)
                                str += ",";
                            str += s;
                            // Each part is parsed with Convert.ToInt64 before it goes into the SQL
                            // text, so a part that is not a number throws before its query runs.
                            string sql = string.Format("select name from system.syscolumns where table_id = {0} and id = {1}", tableId, Convert.ToInt64(s));
                            if (result != string.Empty)
                                result += ",";
                            command.CommandText = sql;
                            result += command.ExecuteScalar().ToString();
                            i++;
                        }
                    }
                }
            }
            finally
            {
                // The connection is closed even when a query or a parse fails part-way through.
                connection.Close();
            }

            return result;
        }

        /// <summary>
        /// The index is found by the name in the current grid row, as Edit and Drop find it; a
        /// current row past the grid's rows, such as an empty list, leaves the list empty.
        /// </summary>
        private void ShowParentIndexInfo()
        {
            // Очищаем список.
            viewParent.Items.Clear();

            // Получаем текущий индекс.
            int currRowIndx = this.gridIndexes.CurrentCell.RowNumber;
            // Если текущего индекса нет, то выходим.
            if (currRowIndx >= dataSet.Tables["indexes"].Rows.Count) return;

            // Получаем текущий индекс в виде объекта.
            Index index = tableStructure.FindIndex(dataSet.Tables["indexes"].Rows[currRowIndx]["name"].ToString());

            // RefTableId -1 means the index refers to no parent table, and the list stays empty.
            // Otherwise the parent table is found through its creation_stamp_id, and the
            // referenced index through the parent's id and index.RefId.
            if (index.RefTableId != -1)
            {
                string []arr = index.Keys.Split('|');
                // Limits the parent columns shown to one less than the number of parts in this
                // index's Keys. For example, "2|5|" splits into three parts, giving 2.
                int maxCol = arr.Length-1;

                string sql = string.Format("select id, name from system.systables where creation_stamp_id = {0}", index.RefTableId);
                DataTable refTable = Obbetec.Manager.Data.DataClass.Select(this._table.Database.DatabaseServer.Connection_v2, sql);
                int refId = Convert.ToInt32(refTable.Rows[0]["id"]);
                string refName = refTable.Rows[0]["name"].ToString();

                // The instance id is needed for the separate connection that GetColumnFromKeys
                // opens; a value of -1 leaves the list empty.
                int instanceId = Database.GetConnectionInstanceID(this._table.Database.DatabaseServer.Connection_v2);
                if (instanceId != -1)
                {
                    sql = string.Format("select * from system.sysindexes where table_id = {0} and id = {1}", refId, index.RefId);
                    refTable = Obbetec.Manager.Data.DataClass.Select(this._table.Database.DatabaseServer.Connection_v2, sql);
                    string indexName = Convert.ToString(refTable.Rows[0]["name"]);

                    // Subitems follow viewParent's headers (table, index, columns, action); the
                    // Action cell is added only for a cascading delete.
                    ListViewItem item = new ListViewItem(this.GetTableNameById(refId, _table.Database.DatabaseId));
                    item.SubItems.Add(indexName);
                    item.SubItems.Add(this.GetColumnFromKeys(Convert.ToString(refTable.Rows[0]["keys"]), refId, maxCol, instanceId));
                    if (index.CascadeDelete)
                        item.SubItems.Add("Cascade Delete");
                    viewParent.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Lists the indexes of other tables that refer to the index in the current grid row, with
        /// the same early return as ShowParentIndexInfo. References are stored against a table's
        /// creation_stamp_id, so that value is read for this index's table first. Every sysindexes
        /// row whose ref_table_id and ref_id match it becomes one item.
        /// </summary>
        private void ShowChildIndexesInfo()
        {
            // Очищаем список.
            viewChild.Items.Clear();

            // Получаем текущий индекс.
            int currRowIndx = this.gridIndexes.CurrentCell.RowNumber;
            // Если текущего индекса нет, то выходим.
            if (currRowIndx >= dataSet.Tables["indexes"].Rows.Count) return;

            // Получаем текущий индекс в виде объекта.
            Index index = tableStructure.FindIndex(dataSet.Tables["indexes"].Rows[currRowIndx]["name"].ToString());

            long startTableId = -1;
            string sql = string.Format("select creation_stamp_id from system.systables where id = {0}",index.TableId);
            ObbetecCommand command = new ObbetecCommand(sql, this._table.Database.DatabaseServer.Connection_v2);
            startTableId = Convert.ToInt64(command.ExecuteScalar());

            if (startTableId != -1)
            {
                int instanceId = Database.GetConnectionInstanceID(this._table.Database.DatabaseServer.Connection_v2);
                if (instanceId != -1)
                {
                    sql = string.Format("select * from system.sysindexes where ref_table_id = {0} and ref_id = {1}",startTableId, index.Id);
                    DataTable refTable = Obbetec.Manager.Data.DataClass.Select(this._table.Database.DatabaseServer.Connection_v2, sql);
                    foreach(DataRow row in refTable.Rows)
                    {
                        string tableName = this.GetTableNameById(Convert.ToInt64(row["table_id"]), _table.Database.DatabaseId);
                        ListViewItem item = new ListViewItem(tableName);
                        item.SubItems.Add(Convert.ToString(row["name"]));
                        item.SubItems.Add(this.GetColumnFromKeys(Convert.ToString(row["keys"]), Convert.ToInt64(row["table_id"]), -1, instanceId));
                    
                        // Any on_delete value other than 1 leaves the Action cell absent.
                        if(Convert.ToInt32(row["on_delete"]) == 1)
                            item.SubItems.Add("Cascade Delete");
                        viewChild.Items.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Enables Edit only for rows whose "id" is -1, the default that rows added by
        /// butCreateIndex_Click keep, then refreshes both relationship lists for the new current
        /// row. butCreateIndex_Click also calls this directly after rebinding the grid.
        /// </summary>
        private void gridIndexes_CurrentCellChanged(object sender, System.EventArgs e)
        {
            int rowNum = this.gridIndexes.CurrentCell.RowNumber;

            DataTable tableIndexes = dataSet.Tables["indexes"];
            int indexId = Convert.ToInt32(tableIndexes.Rows[rowNum]["id"]);

            if (indexId != -1)
                this.butEditIndex.Enabled = false;
            else 
                this.butEditIndex.Enabled = true;

            ShowParentIndexInfo();
            ShowChildIndexesInfo();
        }

        void UpdateTableStatistics(string approxRowsNum, string leafPages, string lastGenerated)
        {
            laApproxRowsNum.Text = approxRowsNum;
            laLeafPages.Text = leafPages;
            laLastGenerated.Text = lastGenerated;
        }

        /// <summary>
        /// Blank labels are shown for a new table and when the statistics cannot be converted.
        /// </summary>
        void ResetTableStatistics()
        {
            UpdateTableStatistics(string.Empty, string.Empty, string.Empty);
        }

        /// <summary>
        /// Setting editTableName.Text below fires editTableName_TextChanged and so GenerateSql,
        /// which can enable Create. Create is disabled again near the end, so the form opens with
        /// nothing to apply. The counters show a fresh PerformanceCounters object until the timer
        /// first ticks.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Mono's autoscaling stretches the Right-anchored group box past its page, and the
            // Update button with it; it is fitted to the page again, as .NET leaves it.
            gbTableStatistics.Width = tpStatistics.ClientSize.Width - 2 * gbTableStatistics.Left;

            GetTableStatistics();
            UpdatePerformanceCounters(new PerformanceCounters());

            if(!_table.IsNew)
            {
                editTableName.Text = _table.Name;
                butCreate.Text = "Apply";
                editPath.Text = _table.Path;
            }
            else
            {
                editTableName.Select();
                butCreate.Text = "Create";
            }             

            textSql.Document.LoadLanguageFromXml(Globals.SqlSyntaxFileName, 0);
            SetFormText();

            butCreate.Enabled = false;
            ShowSql(false);
        }

        /// <summary>
        /// Fills the statistics labels for a saved table. A COMException is reported in a message
        /// and leaves the labels unchanged, while an InvalidCastException blanks them.
        /// </summary>
        void GetTableStatistics()
        {
            if (!_table.IsNew)
            {
                int approx_rows_num = 0;
                int leaf_pages_num = 0;
                DateTime last_generated = DateTime.Now;

                try
                {
                    _table.GetStatistics(ref approx_rows_num, ref leaf_pages_num, ref last_generated);
                    this.UpdateTableStatistics(approx_rows_num.ToString(), leaf_pages_num.ToString(), last_generated.ToString());
                }
                catch(COMException comexc)
                {
                    Globals.ShowErrorMessage(this, string.Format("Get statistics failed.\n{0}", comexc.Message));
                }
                catch(InvalidCastException)
                {
                    this.ResetTableStatistics();
                }
            }
            else
                this.ResetTableStatistics();            
        }

        /// <summary>
        /// Statistics are read again after the update attempt even when it failed, so the labels
        /// show what the server currently reports.
        /// </summary>
        void butUpdateStatistics_Click(object sender, System.EventArgs e)
        {
            if (!_table.IsNew)
            {
                try
                {
                    _table.UpdateStatistics();
                }
                catch (COMException comexc)
                {
                    Globals.ShowErrorMessage(this, string.Format("Update statistics failed.\n{0}", comexc.Message));
                }

                GetTableStatistics();
            }
        }

        /// <summary>
        /// Runs the previewed script, prefixed with "use &lt;database&gt; " so it runs in this
        /// table's database. The table is then looked up by the typed name, with single quotes
        /// doubled for the SQL literal ("a'b" becomes "a''b"). Finally the structure is reloaded,
        /// while the grid rows are kept and matched to it by name. Any exception shows a message; a
        /// failure after Execute leaves the script applied.
        /// </summary>
        void butCreate_Click(object sender, System.EventArgs e)
        {
            if (!ValidateTableName())
                return;

            string sqlDatabase = string.Format("use {0} ", _table.Database.DatabaseName);
            string sql = sqlDatabase + textSql.Document.Text;
            try
            {
                // Passed to AppendTable so the main window can replace its entry when the script
                // renamed the table.
                string oldTableName = _table.Name;

                Obbetec.Manager.Data.DataClass.Execute(_table.Database.DatabaseServer.Connection_v2, sql);

                butCreate.Text = "Apply";
                butCreate.Enabled = false;

                sql = string.Format("select * from system.systables where catalog_id = {0} and name = '{1}'", _table.Database.DatabaseId, editTableName.Text.Replace("'", "''"));
                DataTable table = Obbetec.Manager.Data.DataClass.Select(_table.Database.DatabaseServer.Connection_v2, sql);
                if (table.Rows.Count > 0)
                {
                    DataRow r = table.Rows[0];
                    string name = r["name"].ToString();
                    long id = Convert.ToInt64(r["id"]);
                    string path = r["path"].ToString();

                    _table = new Table(name, id, path, _table.Database);
                    editTableName.Text = _table.Name;
                    editPath.Text = _table.Path;

                    // Заменяем, если имя было изменено.
                    (MdiParent as MainForm).AppendTable(_table, oldTableName);

                    SetFormText();
                    // The preview is cleared once the script has been applied; a stored name
                    // other than the one typed regenerated it above and enabled Create again.
                    textSql.Document.Text = string.Empty;
                    butCreate.Enabled = false;
                }

                tableStructure = _table.Database.GetTableStructure(_table.Name);
                GetTableStatistics();
            }
            catch (Exception exc)
            {
                MessageDialog.ShowErrorMessage(this, exc.Message);
            }
        }

        /// <summary>
        /// Copies each counter into its label as returned, with no formatting.
        /// </summary>
        void UpdatePerformanceCounters(PerformanceCounters pc)
        {
            laCacheHitRatio.Text = pc.CacheHitRatio.ToString();
            laReadCache.Text = pc.ReadsCache.ToString();
            laReadDisk.Text = pc.ReadsDisk.ToString();
            laFileSize.Text = pc.FileSize.ToString();
            laInsertsNum.Text = pc.InsertsNum.ToString();
            laDeletesNum.Text = pc.DeletesNum.ToString();
            laUpdatesNum.Text = pc.UpdatesNum.ToString();
        }

        /// <summary>
        /// The counters timer runs only while the Statistics page is selected, so other pages cause
        /// no polling.
        /// </summary>
        private void tcTable_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (tcTable.SelectedIndex == (int)TablePages.Statistics)
                timPerformance.Enabled = true;
            else
                timPerformance.Enabled = false;
        }

		/// <summary>
		/// Reads counters only for saved, non-system tables. Any failure is ignored: the labels
		/// keep their last values and later ticks try again.
		/// </summary>
		private void timPerformance_Tick(object sender, System.EventArgs e)
		{
			if(!_table.IsNew && !_table.IsSystemTable)
			{
				try
				{
					UpdatePerformanceCounters(_table.GetPerformanceCounters());
				}
				catch(COMException)
				{
				}
				catch(Exception)
				{
				}
			}
		}

        /// <summary>
        /// Opens IndexForm with the structure's column names joined by commas; for columns id and
        /// name this gives "id,name". On OK, the new index is marked Added and appended to both the
        /// structure and the grid.
        /// </summary>
        private void butCreateIndex_Click(object sender, System.EventArgs e)
        {
            IndexForm form = new IndexForm(_table.Database);
			string availCols = string.Empty;
            foreach (Column col in tableStructure.Columns)
            {
				if (availCols != string.Empty) availCols += ",";
				availCols += col.ColumnName;
            }

			form.AvailableColumns = availCols;

            if (form.ShowDialog(this) == DialogResult.OK)
            {
                string name = form.IndexName;
                bool un = form.Unique;
                Index.IndexTypes type = form.IndexType;

                Index index = new Index(name, un, type);

                index.Columns			= form.SelectedColumns;
                index.ReferenceTable	= form.ReferenceTable;
				index.ReferenceTableColumns = form.ReferenceTableColumns;
				

                // Because it is Added, Drop removes it outright instead of marking it Dropped, and
                // its row's default id of -1 lets Edit open it.
                index.Modification = Index.ModificationFlags.Added;
                tableStructure.Indexes.Add(index);
                
                DataTable tableIndexes = dataSet.Tables["indexes"];
                DataRow row = tableIndexes.NewRow();
                row["name"] = name;
                row["columns"] = index.Columns;
                row["unique"] = un;
                row["index_type"] = type.ToString();
                // Appended last, the same position Indexes.Add used, keeping grid rows aligned
                // with the structure. The first row is added with the grid unbound (see
                // SetupIndexesGrid); bound again, the grid has it current, as .NET's grid makes it.
                if (tableIndexes.Rows.Count == 0)
                    gridIndexes.DataSource = null;
                tableIndexes.Rows.Add(row);
                if (gridIndexes.DataSource == null)
                {
                    gridIndexes.DataSource = tableIndexes;
                    gridIndexes_CurrentCellChanged(gridIndexes, EventArgs.Empty);
                }

                this.GenerateSql(); 
            }
        }

        /// <summary>
        /// Finds the index by the current row's name, and only an Added index is edited. The dialog
        /// is prefilled; on OK both the structure entry and the same grid row are overwritten.
        /// </summary>
        private void butEditIndex_Click(object sender, System.EventArgs e)
        {
            int rowIndx = this.gridIndexes.CurrentCell.RowNumber;
            DataTable tableIndexes = dataSet.Tables["indexes"];
            Index index = tableStructure.FindIndex(tableIndexes.Rows[rowIndx]["name"].ToString());

            if (index.Modification == Index.ModificationFlags.Added) // only an index added in the form, as gridIndexes_CurrentCellChanged enables the button
            {
                IndexForm form = new IndexForm(_table.Database);
                form.IndexName   = index.IndexName;
                form.IndexType   = index.IndexType;
                form.Unique      = index.Unique;

                string availCols = string.Empty;
                foreach (Column col in tableStructure.Columns)
                {
                    if (availCols != string.Empty) availCols += ",";
                    availCols += col.ColumnName;
                }

                form.AvailableColumns = availCols;
                form.SelectedColumns = index.Columns;
                form.ReferenceTable	= index.ReferenceTable;
                form.ReferenceTableColumns = index.ReferenceTableColumns;

                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    index.IndexName  = form.IndexName;
                    index.Unique     = form.Unique;
                    index.IndexType  = form.IndexType;
                    index.Columns	 = form.SelectedColumns;
                    index.ReferenceTable		= form.ReferenceTable;
                    index.ReferenceTableColumns = form.ReferenceTableColumns;

                    index.Modification = Index.ModificationFlags.Added;

                    // Writing the new name into the row keeps later lookups by name, from Edit,
                    // Drop and the relationship lists, pointing at this index.
                    tableIndexes.Rows[rowIndx]["name"] = index.IndexName;
                    tableIndexes.Rows[rowIndx]["columns"] = index.Columns;
                    tableIndexes.Rows[rowIndx]["unique"] = index.Unique;
                    tableIndexes.Rows[rowIndx]["index_type"] = index.IndexType.ToString();

                    this.GenerateSql(); 
                }
            }
        }

        /// <summary>
        /// After confirmation, an index added in this session is removed from the structure, and a
        /// loaded one is marked Dropped and stays there. In both cases its grid row is removed.
        /// </summary>
        private void butDropIndex_Click(object sender, System.EventArgs e)
        {
            DialogResult res = MessageBox.Show(this, "Drop selected index?", Globals.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (res == DialogResult.Yes)
            {
                int rowIndx = this.gridIndexes.CurrentCell.RowNumber;
                DataTable tableIndexes = dataSet.Tables["indexes"];
                Index index = tableStructure.FindIndex(tableIndexes.Rows[rowIndx]["name"].ToString());

                if (index.Modification == Index.ModificationFlags.Added)
                    tableStructure.RemoveIndex(tableIndexes.Rows[rowIndx]["name"].ToString());
                else
                    index.Modification = Index.ModificationFlags.Dropped;

                // Mono's DataGrid keeps a removed last row current and fails on the next click, so
                // the row above it is made current first.
                if (rowIndx > 0 && rowIndx == tableIndexes.Rows.Count - 1)
                    this.gridIndexes.CurrentCell = new DataGridCell(rowIndx - 1, 0);
                tableIndexes.Rows.RemoveAt(rowIndx);                
                this.GenerateSql(); 
            }
        }
    }
}
