/*
 * Runs database statements typed into a syntax-highlighting editor against one server, keeping a
 * single connection and command for the life of the window. BeginExecute opens the connection,
 * begins a transaction when auto-commit is off and starts the command asynchronously. Completion
 * comes back as window messages to WndProc, and EndExecute then stops the stopwatch, refreshes the
 * enabled state of every command and fills the result grid. The fields asyncReader and
 * asyncExecuteMessage carry the outcome between these steps: a reader means there are rows to
 * read, and a non-empty message means there is something to report. Toolbar, main menu and hidden
 * menu strip all call the same private methods, and the window also lists databases, changes
 * connection properties, and opens and saves scripts, results and plans.
 */
using System;
using System.Text;
using System.Timers;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Obbetec.Data.ObbetecClient;
using ActiproSoftware.SyntaxEditor;

namespace Obbetec.Manager.Forms
{
    public class QueryForm : BaseForm
    {
        const int MaxRowsToSelect = 50;
        /// <summary>
        /// Put first in the database combo; picking it (index 0) leaves databaseName empty, as
        /// toolComboDatabase_DropDownClosed shows, and UpdateDatabaseList keeps it in the list even
        /// when listing fails.
        /// </summary>
        const string EmptyDatabaseText = "[none]";
        const string WindowTitle = "Query";

        /// <summary>
        /// Both syntax files are looked for in the application's startup folder and loaded in
        /// OnLoad; if either cannot be loaded, only a warning is shown and editing still works.
        /// </summary>
        string SyntaxSQL = Application.StartupPath + "\\Syntax.SQL.xml";
        string SyntaxDQL = Application.StartupPath + "\\Syntax.DQL.xml";

        /// <summary>
        /// This connection and command are shared by every run, execution plan, transaction and
        /// database change in this window; the constructor binds the command to the connection.
        /// </summary>
        Obbetec.Data.ObbetecClient.ObbetecConnection connection = new Obbetec.Data.ObbetecClient.ObbetecConnection();
        Obbetec.Data.ObbetecClient.ObbetecCommand command = new Obbetec.Data.ObbetecClient.ObbetecCommand();
        /// <summary>
        /// Set by BeginExecute when the command starts. Null means the run failed to start, failed
        /// on the server or was cancelled, and DisplayExecuteResults then shows only the message.
        /// </summary>
        Obbetec.Data.ObbetecClient.ObbetecDataReader asyncReader;
        /// <summary>
        /// Non-null only while a transaction begun with auto-commit off is open; commit and
        /// rollback set it back to null even when they throw, and UpdateCommandStates enables
        /// Commit and Rollback from it.
        /// </summary>
        Obbetec.Data.ObbetecClient.ObbetecTransaction transaction;

        /// <summary>
        /// Holds the table of the last run at index 0; BeginExecute empties it, and
        /// DisplayExecuteResults adds one new table only when a reader is present, so after a
        /// failed start it has no tables.
        /// </summary>
        DataSet dataSet = new DataSet();
        /// <summary>
        /// Set only from the row count of the filled table, so it counts rows read into the grid,
        /// not a count reported by the server; BeginExecute resets it to 0.
        /// </summary>
        long affectedRows;
        /// <summary>
        /// Empty means success so far; any other text replaces the row count message and sends the
        /// user to the Messages page.
        /// </summary>
        string asyncExecuteMessage = String.Empty;

        Stopwatch stopwatch;
        /// <summary>
        /// Height of the bottom panel as a fraction of the form height, kept so resizing scales the
        /// panel: a 400 pixel form with a 200 pixel panel gives 0.5, and growing the form to 600
        /// makes the panel 300. It stays 0 until OnLoad computes it.
        /// </summary>
        float splitterRatio;
        string serverName = String.Empty;
        int serverPort;
        string databaseName = String.Empty;
        /// <summary>
        /// Instance, isolation level and language start from the connection defaults and are
        /// changed only through the properties dialog; the instance is also part of the connection
        /// string.
        /// </summary>
        int instance = Obbetec.Data.ObbetecClient.ObbetecConnection.AutoInstance();
        IsolationLevel iso = Obbetec.Data.ObbetecClient.ObbetecConnection.DefaultIsolationLevel();
        Obbetec.Data.ObbetecClient.ConnectionLanguage language = Obbetec.Data.ObbetecClient.ObbetecConnection.DefaultLanguage();
        /// <summary>
        /// While true no transaction is begun, and the Begin Transaction command stays disabled.
        /// </summary>
        bool autoCommit = true;

        private System.Windows.Forms.ToolStrip toolCommands;
        private System.Windows.Forms.ToolStripButton toolCommandExecute;
        private System.Windows.Forms.ToolStripButton toolCommandCancel;
        private System.Windows.Forms.ToolStripSeparator toolSeparator1;
        private System.Windows.Forms.ToolStripButton toolCommandExecutionPlan;
        private System.Windows.Forms.ToolStripComboBox toolComboDatabase;
        private System.Windows.Forms.ToolStripSeparator toolSeparator3;
        private System.Windows.Forms.ToolStripButton toolCommandBeginTransaction;
        private System.Windows.Forms.ToolStripButton toolCommandCommit;
        private System.Windows.Forms.ToolStripButton toolCommandRollback;
        private System.Windows.Forms.ToolStripSeparator toolSeparator4;
        private System.Windows.Forms.ToolStripButton toolCommandProperties;
        private System.Windows.Forms.ToolStripSeparator toolSeparator2;
        private System.Windows.Forms.Panel bottomPanel;
        private System.Windows.Forms.Splitter splitter;
        private ActiproSoftware.SyntaxEditor.SyntaxEditor queryEditor;
        private System.Windows.Forms.DataGrid dataGrid;
        private System.Windows.Forms.RichTextBox messages;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage messagesPage;
        private System.Windows.Forms.TabPage resultsPage;
        private ActiproSoftware.SyntaxEditor.SyntaxEditor executionPlanView;
        private System.Windows.Forms.TabPage executionPlanPage;
        private System.Windows.Forms.Panel topPanel;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private System.Windows.Forms.MenuStrip menuQuery;
        private System.Windows.Forms.ToolStripMenuItem miQuery;
        private System.Windows.Forms.ToolStripMenuItem miExecute;
        private System.Windows.Forms.ToolStripMenuItem miCancelExecute;
        private System.Windows.Forms.ToolStripSeparator miSeparator1;
        private System.Windows.Forms.ToolStripMenuItem miExecutionPlan;
        private System.Windows.Forms.ToolStripSeparator miSeparator2;
        private System.Windows.Forms.ToolStripMenuItem miBeginTransaction;
        private System.Windows.Forms.ToolStripMenuItem miCommit;
        private System.Windows.Forms.ToolStripMenuItem miRollback;
        private System.Windows.Forms.ToolStripSeparator miSeparator3;
        private System.Windows.Forms.ToolStripMenuItem miConnectionProperties;
        private System.Windows.Forms.StatusStrip statusBar;
        private System.Windows.Forms.ToolStripStatusLabel messagePanel;
        private System.Windows.Forms.ToolStripStatusLabel timePanel;
        private System.Windows.Forms.ToolStripStatusLabel rowsPanel;
        private System.Windows.Forms.ToolStripButton openQueryToolbarButton;
        private System.Windows.Forms.ToolStripSeparator toolbarSeparator1;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.ToolStripSplitButton saveToolbarButton;
        private System.Windows.Forms.ToolStripMenuItem saveQueryScriptToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveResultsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveExecutionPlanToolStripMenuItem;
        private System.Windows.Forms.MainMenu queryMenu;
        private System.Windows.Forms.MenuItem queryMenuItem;
        private System.Windows.Forms.MenuItem openQueryScriptMenuItem;
        private System.Windows.Forms.MenuItem saveMenuItem;
        private System.Windows.Forms.MenuItem saveQueryScriptMenuItem;
        private System.Windows.Forms.MenuItem saveResultsMenuItem;
        private System.Windows.Forms.MenuItem saveExecutionPlanMenuItem;
        private System.Windows.Forms.MenuItem menuSeparator1;
        private System.Windows.Forms.MenuItem executeQueryMenuItem;
        private System.Windows.Forms.MenuItem cancelExecutingQueryMenuItem;
        private System.Windows.Forms.MenuItem menuSeparator2;
        private System.Windows.Forms.MenuItem showExecutionPlanMenuItem;
        private System.Windows.Forms.MenuItem menuSeparator3;
        private System.Windows.Forms.MenuItem beginTransactionMenuItem;
        private System.Windows.Forms.MenuItem commitTransactionMenuItem;
        private System.Windows.Forms.MenuItem rollbackTransactionMenuItem;
        private System.Windows.Forms.MenuItem menuSeparator4;
        private System.Windows.Forms.MenuItem connectionPropertiesMenuItem;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The connection string is built from the server, port and instance, but the connection is
        /// not opened here; ShowQueryForm and the later operations open it.
        /// </summary>
        public QueryForm(string serverName, int serverPort)
            : base()
        {
            InitializeComponent();
            this.serverName = serverName;
            this.serverPort = serverPort;
            stopwatch = new Stopwatch();
            // Each tick of the stopwatch refreshes the time panel, so the clock moves during a
            // long run.
            stopwatch.TimerElapsed += new TimerElapsedEventHandler(this.stopwatch_TimerElapsed);
            connection.ConnectionString = BuildConnectionString();
            command.Connection = connection;
        }

        /// <summary>
        /// Frees the result data, the command and the connection only on explicit disposal; the
        /// rows and tables are cleared before the set is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                if (dataSet != null)
                {
                    dataSet.Clear();
                    dataSet.Tables.Clear();
                    dataSet.Dispose();
                }

                if (command != null)
                {
                    command.Dispose();
                }

                if (connection != null)
                {
                    connection.Close();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both completion messages end in EndExecute. The error path first drops the reader and
        /// takes the command's error text, so DisplayExecuteResults reports that text instead of
        /// reading rows; any other message goes to the base form.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == ObbetecCommand.WM_ASYNC_EXECUTE_DONE)
            {
                EndExecute();
            }
            else if (m.Msg == ObbetecCommand.WM_ASYNC_EXECUTE_ERROR)
            {
                asyncReader = null; 
                asyncExecuteMessage = command.AsyncErrorMessage;
                EndExecute();    
            }
            else
            {
                base.WndProc(ref m);
            } 
        }

        /// <summary>
        /// The stopwatch starts first so the time shown includes opening the connection. Any
        /// exception before the command is running goes straight to EndExecute with its message,
        /// leaving the window in the same state as a finished run that failed.
        /// </summary>
        private void BeginExecute()
        {
            stopwatch.Start();
            DisplayExecutionTime();

            command.CommandText = GetCommandText();
            dataSet.Clear();
            dataSet.Tables.Clear();
            // The grid is unbound after the old table is removed; CreateStyles binds it again to
            // the new table.
            dataGrid.DataSource = null;
            asyncExecuteMessage = String.Empty;
            affectedRows = 0;
            try
            {
                connection.Open();
                // A transaction is started before the command runs so that, with auto-commit off,
                // the statement executes inside it; with auto-commit on this does nothing. When it
                // could not be started, the statement does not run and its error is shown.
                TransactionBegin();
                if (!autoCommit && transaction == null)
                {
                    // messages.Text now holds the error TransactionBegin wrote, so the catch below
                    // turns it into asyncExecuteMessage.
                    throw new InvalidOperationException(messages.Text);
                }
                // The window handle is the target of the completion messages that WndProc handles.
                asyncReader = command.ExecuteAsynchronous(Handle.ToInt32());
            }
            catch (Exception e)
            {
                asyncReader = null;
                asyncExecuteMessage = e.Message;
                EndExecute();
            }
            // After a successful start the connection is executing, so Execute is disabled and
            // Cancel enabled; after a failed start EndExecute has already run, and this repeats
            // the same state.
            UpdateCommandStates();

        }

        /// <summary>
        /// For server "srv", port 5000 and instance 1 this yields "Data Source=srv; Port=5000;
        /// Instance=1".
        /// </summary>
        private string BuildConnectionString()
        {
            return String.Format("Data Source={0}; Port={1}; Instance={2}",
                serverName, serverPort, instance);
        }

        /// <summary>
        /// A non-empty selection wins over the whole document. Execution and execution plan both
        /// use this, so the plan always matches the text that would run.
        /// </summary>
        private string GetCommandText()
        {
            if (queryEditor.SelectedView.SelectedText != String.Empty)
            {
                return queryEditor.SelectedView.SelectedText;
            }
            else
            {
                return queryEditor.Document.Text;
            }
        }

        /// <summary>
        /// The stopwatch stops before anything else, so the final time excludes reading the rows.
        /// The command states are refreshed before the results are read, so the buttons reflect the
        /// finished run while the grid fills.
        /// </summary>
        private void EndExecute()
        {
            stopwatch.Stop();
            DisplayExecutionTime();
            UpdateCommandStates();
            DisplayExecuteResults();
        }

        /// <summary>
        /// Does nothing unless a command is executing. The reader is dropped so
        /// DisplayExecuteResults shows the cancel message, or the error from Cancel when it throws,
        /// instead of rows.
        /// </summary>
        private void CancelExecute()
        {
            if (connection.State == ConnectionState.Executing)
            {
                try
                {
                    command.Cancel();
                    asyncExecuteMessage = "Command execution cancelled by the user";
                }
                catch (Exception e)
                {
                    asyncExecuteMessage = e.Message;
                }
                asyncReader = null;
                EndExecute();

            }
        }

        /// <summary>
        /// Does nothing while a command is executing. The plan text goes to the plan view and that
        /// page is shown; errors go to the Messages page, and the grid and result set are left as
        /// they were.
        /// </summary>
        private void ShowExecutionPlan()
        {
            if (connection.State != ConnectionState.Executing)
            {
                try
                {
                    connection.Open();
                    executionPlanView.Document.Text = connection.GetExecutionPlan(GetCommandText());
                    SwitchToPage(executionPlanPage);

                }
                catch (Exception e)
                {
                    messages.Text = e.Message;
                    SwitchToPage(messagesPage);
                }
            }
        }

        /// <summary>
        /// Each style's column styles are removed before the styles themselves, so a style the grid
        /// still holds on to comes out empty.
        /// </summary>
        private void ClearStyles(DataGrid grid)
        {
            for (int i = 0; i < grid.TableStyles.Count; i++)
            {
                grid.TableStyles[i].GridColumnStyles.Clear();
            }
            grid.TableStyles.Clear();
        }

        private void CreateStyles(DataGrid grid, DataTable table)
        {
            // Exactly one table style is added, after ClearStyles, once the grid is bound to the
            // table: Mono's grid keeps showing a removed style of the same name otherwise, which
            // ClearStyles has emptied, so no columns would show from the second run on.
            DataGridTableStyle style = new DataGridTableStyle();
            for (int i = 0; i < table.Columns.Count; i++)
            {
                DataGridTextBoxColumn column = new DataGridTextBoxColumn();
                // Date-time columns show day, month and four-digit year, then a 24-hour time with
                // seconds; other types use the grid's default text.
                if (table.Columns[i].DataType == typeof(DateTime)) 
                {
                    column.Format = "dd-MM-yyyy HH:mm:ss";
                }
                column.MappingName = table.Columns[i].ColumnName;
                column.HeaderText = column.MappingName;
                style.GridColumnStyles.Add(column);
            }
            // The grid applies a style only to the table whose name matches MappingName, so it
            // takes the table's own name.
            style.MappingName = table.TableName;
            grid.DataSource = table;
            grid.TableStyles.Add(style);
        }

        /// <summary>
        /// With a reader present, a new table is filled from it, the reader is closed, the grid is
        /// rebound and the rows are counted. If no error text was set, the message becomes, for 3
        /// rows, "3 row(s) affected" and the Results page is shown; otherwise, or with no reader,
        /// the Messages page is shown. The wait cursor is reset in the finally block even when
        /// something throws.
        /// </summary>
        private void DisplayExecuteResults()
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                if (asyncReader != null)
                {
                    using (ObbetecDataAdapter adapter = new ObbetecDataAdapter())
                    {
                        dataSet.Tables.Add(new DataTable());
                        try
                        {
                            // A read failure partway through leaves the rows filled before it in
                            // the grid, and its message is shown instead of the row count.
                            adapter.Fill(dataSet.Tables[0], asyncReader);
                        }
                        catch (Exception e)
                        {
                            asyncExecuteMessage = e.Message;
                        }
                        // The reader is closed and dropped even after a failed fill, so a later
                        // run starts without it.
                        asyncReader.Close();
                        asyncReader = null;
                        ClearStyles(dataGrid);
                        CreateStyles(dataGrid, dataSet.Tables[0]);
                        // Rows filled before a read failure are counted too.
                        affectedRows = dataSet.Tables[0].Rows.Count;
                    }
                    if (asyncExecuteMessage == String.Empty)
                    {
                        asyncExecuteMessage = String.Format("{0} row(s) affected", affectedRows);
                        SwitchToPage(resultsPage);
                    }
                    else
                    {
                        SwitchToPage(messagesPage);
                    }
                }
                else
                {
                    SwitchToPage(messagesPage);
                }
                messages.Text = asyncExecuteMessage;
                UpdateRowsPanelText();
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        private void UpdateRowsPanelText()
        {
            rowsPanel.Text = String.Format("{0} row(s)", affectedRows);
        }

        private void DisplayExecutionTime()
        {
            timePanel.Text = stopwatch.StringValue;
        }

        /// <summary>
        /// Every flag follows from three facts: whether the connection is executing, whether a
        /// transaction is open, and auto-commit. For example, when idle with auto-commit off and no
        /// transaction, Begin is enabled while Commit and Rollback are not; during a run only
        /// Cancel is enabled. The main menu items copy the toolbar flags, so the two can never
        /// disagree.
        /// </summary>
        private void UpdateCommandStates()
        {
            toolCommandExecute.Enabled          = !(connection.State == ConnectionState.Executing);
            toolCommandCancel.Enabled           =   connection.State == ConnectionState.Executing;
            toolCommandExecutionPlan.Enabled    = !(connection.State == ConnectionState.Executing);
            toolCommandBeginTransaction.Enabled = !(connection.State == ConnectionState.Executing) && transaction == null && autoCommit != true;
            toolCommandCommit.Enabled           = !(connection.State == ConnectionState.Executing) && transaction != null;
            toolCommandRollback.Enabled         = !(connection.State == ConnectionState.Executing) && transaction != null;
            toolComboDatabase.Enabled           = !(connection.State == ConnectionState.Executing);
            toolCommandProperties.Enabled       = !(connection.State == ConnectionState.Executing);

            executeQueryMenuItem.Enabled            = toolCommandExecute.Enabled;
            cancelExecutingQueryMenuItem.Enabled    = toolCommandCancel.Enabled;
            showExecutionPlanMenuItem.Enabled       = toolCommandExecutionPlan.Enabled;
            beginTransactionMenuItem.Enabled        = toolCommandBeginTransaction.Enabled;
            commitTransactionMenuItem.Enabled       = toolCommandCommit.Enabled;
            rollbackTransactionMenuItem.Enabled     = toolCommandRollback.Enabled;
            connectionPropertiesMenuItem.Enabled    = toolCommandProperties.Enabled;
            // The main window shows merged copies of the Query menu; under Mono they do not follow
            // the items above, so they are set too (on .NET Framework they share the same state).
            if (MergedMenu != null)
                foreach (MenuItem merged in MergedMenu.MenuItems)
                    if (merged.Text == queryMenuItem.Text)
                        for (int i = 0; i < merged.MenuItems.Count; i++)
                            merged.MenuItems[i].Enabled = queryMenuItem.MenuItems[i].Enabled;

            // Repainting at once shows the new states before the caller goes on, for example
            // before DisplayExecuteResults fills the grid after EndExecute.
            toolCommands.Update();
            menuQuery.Update();
        }

        /// <summary>
        /// A list is filled from the server's catalog each time the combo opens; on error the
        /// message is shown in a dialog and the list holds only the placeholder.
        /// </summary>
        private void UpdateDatabaseList()
        {
            // The selection index is kept across the refill; a list that shrinks below it gets its
            // last entry selected.
            int selectedIndex = toolComboDatabase.SelectedIndex;
            if (selectedIndex < 0)
            {
                selectedIndex = 0;
            }
            toolComboDatabase.Items.Clear();
            toolComboDatabase.Items.Add(EmptyDatabaseText);
            // These locals hide the fields, so the listing uses its own short-lived connection,
            // closed in the finally block, and leaves the shared connection and any open
            // transaction alone.
            ObbetecConnection connection = new ObbetecConnection(BuildConnectionString());
            ObbetecCommand command = new ObbetecCommand("SELECT name FROM system.syscatalogs ORDER BY name", connection);
            try
            {
                connection.Open();
                using (ObbetecDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        toolComboDatabase.Items.Add(reader.GetString(0));
                    }
                }
            }
            catch (Exception e)
            {
                MessageDialog.ShowErrorMessage(this, e.Message);
            }
            finally
            {
                connection.Close();
            }
            // With index 3 selected and the list now holding 2 entries, Math.Min(3, 1) selects
            // index 1; with nothing selected before, index 0, the placeholder, is selected.
            toolComboDatabase.SelectedIndex = Math.Min(selectedIndex, toolComboDatabase.Items.Count - 1);
        }

        /// <summary>
        /// The focused control is remembered and focused again after the tab changes, so switching
        /// pages does not take the keyboard away from, for example, the editor.
        /// </summary>
        private void SwitchToPage(TabPage page)
        {
            Control activeControl = ActiveControl;
            tabControl.SelectedTab = page;
            activeControl.Focus();
        }

        /// <summary>
        /// Gives "Query - srv:5000" without a database and "Query - srv:5000.sales" with database
        /// "sales".
        /// </summary>
        private void SetWindowTitle()
        {
            StringBuilder buffer = new StringBuilder();
            buffer.AppendFormat("{0} - {1}:{2}", WindowTitle, serverName, serverPort);
            if (databaseName != String.Empty)
            {
                buffer.AppendFormat(".{0}", databaseName);
            }
            Text = buffer.ToString();
        }

        /// <summary>
        /// The dialog gets the current settings and the open transaction. On OK, auto-commit and
        /// isolation level take effect the next time a transaction begins, a language change is
        /// applied at once with any error shown on the Messages page, and an instance change
        /// reconnects. The states are refreshed even on Cancel.
        /// </summary>
        private void DisplayConnectionProperties()
        {
            ConnectionPropertiesDialog dialog = new ConnectionPropertiesDialog(autoCommit, iso, language, instance, serverName, serverPort, transaction);
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                autoCommit = dialog.AutoCommit;
                iso = dialog.TransactionIsolationLevel;
                try
                {
                    if (dialog.Language != language)
                    {
                        ChangeConnectionLanguage(dialog.Language);
                    }
                }
                catch (Exception e)
                {
                    messages.Text = e.Message;
                    SwitchToPage(messagesPage);
                }
                if (dialog.Instance != instance)
                {
                    ChangeConnectionInstance(dialog.Instance);
                }
            }
            UpdateCommandStates();
        }

        private void ChangeConnectionInstance(int newInstance)
        {
            // The old instance, and the connection string made from it, are restored if
            // reconnecting fails.
            int oldInstance = instance;
            try
            {
                connection.Close();
                instance = newInstance;
                connection.ConnectionString = BuildConnectionString();
                connection.Open();
                // The reopened connection selects the window's current database again, so the
                // chosen database carries over to the new instance.
                connection.ChangeDatabase(databaseName);
            }
            catch (Exception e)
            {
                instance = oldInstance;
                connection.Close();
                connection.ConnectionString = BuildConnectionString();
                messages.Text = e.Message;
                SwitchToPage(messagesPage);
            }
        }

        /// <summary>
        /// The field is updated only after the connection accepts the language, so on an exception
        /// it keeps the old value and the dialog shows that value next time.
        /// </summary>
        private void ChangeConnectionLanguage(ConnectionLanguage newLanguage)
        {
            connection.Open();
            connection.Language = newLanguage;
            language = newLanguage;
        }

        /// <summary>
        /// Begins a transaction only with auto-commit off and none open, using the current
        /// isolation level. On failure the error is shown and the transaction stays null, which
        /// BeginExecute checks before running a statement.
        /// </summary>
        private void TransactionBegin()
        {
            try
            {
                if (!autoCommit && transaction == null)
                {
                    transaction = connection.BeginTransaction(iso);
                }
            }
            catch (Exception e)
            {
                messages.Text = e.Message;
                SwitchToPage(messagesPage);
            }
            UpdateCommandStates();
        }

        /// <summary>
        /// The transaction is cleared even if the rollback throws, so the window stops offering
        /// Commit and Rollback for it; with no open transaction this only refreshes the states.
        /// </summary>
        private void TransactionRollback()
        {
            try
            {
                if (transaction != null)
                {
                    transaction.Rollback();
                }
            }
            catch (Exception e)
            {
                messages.Text = e.Message;
                SwitchToPage(messagesPage);
            }
            transaction = null;
            UpdateCommandStates();
        }

        /// <summary>
        /// As with rollback, the transaction is cleared and the states refreshed whether or not the
        /// commit succeeds.
        /// </summary>
        private void TransactionCommit()
        {
            try
            {
                if (transaction != null)
                {
                    transaction.Commit();
                }
            }
            catch (Exception e)
            {
                messages.Text = e.Message;
                SwitchToPage(messagesPage);
            }
            transaction = null;
            UpdateCommandStates();
        }

        /// <summary>
        /// Both heights are whole pixels, so they are divided as floats; an int division would
        /// always give 0 while the panel is shorter than the form.
        /// </summary>
        private void UpdateSplitterRatio()
        {
            splitterRatio = (float) bottomPanel.Height / Height;
        }

        /// <summary>
        /// The connection is opened before the window is shown, so a connection error reaches the
        /// caller and the window does not appear.
        /// </summary>
        public void ShowQueryForm()
        {
            connection.Open();
            Show();
        }

        /// <summary>
        /// Builds the layout and menus. A main menu and a hidden menu strip both carry the Query
        /// commands; the main menu items use the toolbar's click handlers, and UpdateCommandStates
        /// copies the toolbar flags onto them.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ActiproSoftware.SyntaxEditor.Document document = new ActiproSoftware.SyntaxEditor.Document();
            ActiproSoftware.SyntaxEditor.Document document2 = new ActiproSoftware.SyntaxEditor.Document();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QueryForm));
            this.topPanel = new System.Windows.Forms.Panel();
            this.queryEditor = new ActiproSoftware.SyntaxEditor.SyntaxEditor();
            this.bottomPanel = new System.Windows.Forms.Panel();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.resultsPage = new System.Windows.Forms.TabPage();
            this.dataGrid = new System.Windows.Forms.DataGrid();
            this.messagesPage = new System.Windows.Forms.TabPage();
            this.messages = new System.Windows.Forms.RichTextBox();
            this.executionPlanPage = new System.Windows.Forms.TabPage();
            this.executionPlanView = new ActiproSoftware.SyntaxEditor.SyntaxEditor();
            this.splitter = new System.Windows.Forms.Splitter();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.toolCommands = new System.Windows.Forms.ToolStrip();
            this.openQueryToolbarButton = new System.Windows.Forms.ToolStripButton();
            this.saveToolbarButton = new System.Windows.Forms.ToolStripSplitButton();
            this.saveQueryScriptToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveResultsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveExecutionPlanToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolbarSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolCommandExecute = new System.Windows.Forms.ToolStripButton();
            this.toolCommandCancel = new System.Windows.Forms.ToolStripButton();
            this.toolSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolCommandExecutionPlan = new System.Windows.Forms.ToolStripButton();
            this.toolSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolCommandBeginTransaction = new System.Windows.Forms.ToolStripButton();
            this.toolCommandCommit = new System.Windows.Forms.ToolStripButton();
            this.toolCommandRollback = new System.Windows.Forms.ToolStripButton();
            this.toolSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.toolComboDatabase = new System.Windows.Forms.ToolStripComboBox();
            this.toolSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolCommandProperties = new System.Windows.Forms.ToolStripButton();
            this.menuQuery = new System.Windows.Forms.MenuStrip();
            this.miQuery = new System.Windows.Forms.ToolStripMenuItem();
            this.miExecute = new System.Windows.Forms.ToolStripMenuItem();
            this.miCancelExecute = new System.Windows.Forms.ToolStripMenuItem();
            this.miSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.miExecutionPlan = new System.Windows.Forms.ToolStripMenuItem();
            this.miSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.miBeginTransaction = new System.Windows.Forms.ToolStripMenuItem();
            this.miCommit = new System.Windows.Forms.ToolStripMenuItem();
            this.miRollback = new System.Windows.Forms.ToolStripMenuItem();
            this.miSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.miConnectionProperties = new System.Windows.Forms.ToolStripMenuItem();
            this.statusBar = new System.Windows.Forms.StatusStrip();
            this.messagePanel = new System.Windows.Forms.ToolStripStatusLabel();
            this.timePanel = new System.Windows.Forms.ToolStripStatusLabel();
            this.rowsPanel = new System.Windows.Forms.ToolStripStatusLabel();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.queryMenu = new System.Windows.Forms.MainMenu(this.components);
            this.queryMenuItem = new System.Windows.Forms.MenuItem();
            this.openQueryScriptMenuItem = new System.Windows.Forms.MenuItem();
            this.saveMenuItem = new System.Windows.Forms.MenuItem();
            this.saveQueryScriptMenuItem = new System.Windows.Forms.MenuItem();
            this.saveResultsMenuItem = new System.Windows.Forms.MenuItem();
            this.saveExecutionPlanMenuItem = new System.Windows.Forms.MenuItem();
            this.menuSeparator1 = new System.Windows.Forms.MenuItem();
            this.executeQueryMenuItem = new System.Windows.Forms.MenuItem();
            this.cancelExecutingQueryMenuItem = new System.Windows.Forms.MenuItem();
            this.menuSeparator2 = new System.Windows.Forms.MenuItem();
            this.showExecutionPlanMenuItem = new System.Windows.Forms.MenuItem();
            this.menuSeparator3 = new System.Windows.Forms.MenuItem();
            this.beginTransactionMenuItem = new System.Windows.Forms.MenuItem();
            this.commitTransactionMenuItem = new System.Windows.Forms.MenuItem();
            this.rollbackTransactionMenuItem = new System.Windows.Forms.MenuItem();
            this.menuSeparator4 = new System.Windows.Forms.MenuItem();
            this.connectionPropertiesMenuItem = new System.Windows.Forms.MenuItem();
            this.topPanel.SuspendLayout();
            this.bottomPanel.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.resultsPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
            this.messagesPage.SuspendLayout();
            this.executionPlanPage.SuspendLayout();
            this.toolCommands.SuspendLayout();
            this.menuQuery.SuspendLayout();
            this.statusBar.SuspendLayout();
            this.SuspendLayout();
            // 
            // topPanel
            // 
            this.topPanel.Controls.Add(this.queryEditor);
            this.topPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.topPanel.Location = new System.Drawing.Point(0, 25);
            this.topPanel.Name = "topPanel";
            this.topPanel.Size = new System.Drawing.Size(504, 204);
            this.topPanel.TabIndex = 2;
            // 
            // queryEditor
            // 
            this.queryEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.queryEditor.Document = document;
            this.queryEditor.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.queryEditor.Location = new System.Drawing.Point(0, 0);
            this.queryEditor.Name = "queryEditor";
            this.queryEditor.Size = new System.Drawing.Size(504, 204);
            this.queryEditor.TabIndex = 0;
            // 
            // bottomPanel
            // 
            this.bottomPanel.Controls.Add(this.tabControl);
            this.bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomPanel.Location = new System.Drawing.Point(0, 232);
            this.bottomPanel.Name = "bottomPanel";
            this.bottomPanel.Size = new System.Drawing.Size(504, 136);
            this.bottomPanel.TabIndex = 3;
            // 
            // tabControl
            // 
            this.tabControl.Alignment = System.Windows.Forms.TabAlignment.Bottom;
            this.tabControl.Controls.Add(this.resultsPage);
            this.tabControl.Controls.Add(this.messagesPage);
            this.tabControl.Controls.Add(this.executionPlanPage);
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.Location = new System.Drawing.Point(0, 0);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(504, 136);
            this.tabControl.TabIndex = 0;
            // 
            // resultsPage
            // 
            this.resultsPage.Controls.Add(this.dataGrid);
            this.resultsPage.Location = new System.Drawing.Point(4, 4);
            this.resultsPage.Name = "resultsPage";
            this.resultsPage.Size = new System.Drawing.Size(496, 110);
            this.resultsPage.TabIndex = 0;
            this.resultsPage.Text = "Results";
            this.resultsPage.UseVisualStyleBackColor = true;
            // 
            // dataGrid
            // 
            this.dataGrid.AllowSorting = false;
            this.dataGrid.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGrid.CaptionVisible = false;
            this.dataGrid.DataMember = "";
            this.dataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGrid.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dataGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dataGrid.Location = new System.Drawing.Point(0, 0);
            this.dataGrid.Name = "dataGrid";
            this.dataGrid.ReadOnly = true;
            this.dataGrid.Size = new System.Drawing.Size(496, 110);
            this.dataGrid.TabIndex = 0;
            // 
            // messagesPage
            // 
            this.messagesPage.Controls.Add(this.messages);
            this.messagesPage.Location = new System.Drawing.Point(4, 4);
            this.messagesPage.Name = "messagesPage";
            this.messagesPage.Size = new System.Drawing.Size(496, 110);
            this.messagesPage.TabIndex = 2;
            this.messagesPage.Text = "Messages";
            this.messagesPage.UseVisualStyleBackColor = true;
            // 
            // messages
            // 
            this.messages.Dock = System.Windows.Forms.DockStyle.Fill;
            this.messages.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.messages.Location = new System.Drawing.Point(0, 0);
            this.messages.Name = "messages";
            this.messages.Size = new System.Drawing.Size(496, 110);
            this.messages.TabIndex = 0;
            this.messages.Text = "";
            // 
            // executionPlanPage
            // 
            this.executionPlanPage.Controls.Add(this.executionPlanView);
            this.executionPlanPage.Location = new System.Drawing.Point(4, 4);
            this.executionPlanPage.Name = "executionPlanPage";
            this.executionPlanPage.Size = new System.Drawing.Size(496, 110);
            this.executionPlanPage.TabIndex = 1;
            this.executionPlanPage.Text = "Execution Plan";
            this.executionPlanPage.UseVisualStyleBackColor = true;
            // 
            // executionPlanView
            // 
            this.executionPlanView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.executionPlanView.Document = document2;
            this.executionPlanView.Location = new System.Drawing.Point(0, 0);
            this.executionPlanView.Name = "executionPlanView";
            this.executionPlanView.Size = new System.Drawing.Size(496, 110);
            this.executionPlanView.TabIndex = 0;
            // 
            // splitter
            // 
            this.splitter.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter.Location = new System.Drawing.Point(0, 229);
            this.splitter.Name = "splitter";
            this.splitter.Size = new System.Drawing.Size(504, 3);
            this.splitter.TabIndex = 5;
            this.splitter.TabStop = false;
            this.splitter.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitter_SplitterMoved);
            // 
            // toolCommands
            // 
            this.toolCommands.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openQueryToolbarButton,
            this.saveToolbarButton,
            this.toolbarSeparator1,
            this.toolCommandExecute,
            this.toolCommandCancel,
            this.toolSeparator1,
            this.toolCommandExecutionPlan,
            this.toolSeparator2,
            this.toolCommandBeginTransaction,
            this.toolCommandCommit,
            this.toolCommandRollback,
            this.toolSeparator4,
            this.toolComboDatabase,
            this.toolSeparator3,
            this.toolCommandProperties});
            this.toolCommands.Location = new System.Drawing.Point(0, 0);
            this.toolCommands.Name = "toolCommands";
            this.toolCommands.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolCommands.Size = new System.Drawing.Size(504, 25);
            this.toolCommands.TabIndex = 7;
            // 
            // openQueryToolbarButton
            // 
            this.openQueryToolbarButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.openQueryToolbarButton.Image = ((System.Drawing.Image)(resources.GetObject("openQueryToolbarButton.Image")));
            this.openQueryToolbarButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.openQueryToolbarButton.Name = "openQueryToolbarButton";
            this.openQueryToolbarButton.Size = new System.Drawing.Size(23, 22);
            this.openQueryToolbarButton.Text = "openQueryToolbarButton";
            this.openQueryToolbarButton.ToolTipText = "Open Query Script";
            this.openQueryToolbarButton.Click += new System.EventHandler(this.OpenQueryToolbarButton_Click);
            // 
            // saveToolbarButton
            // 
            this.saveToolbarButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.saveToolbarButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveQueryScriptToolStripMenuItem,
            this.saveResultsToolStripMenuItem,
            this.saveExecutionPlanToolStripMenuItem});
            this.saveToolbarButton.Image = ((System.Drawing.Image)(resources.GetObject("saveToolbarButton.Image")));
            this.saveToolbarButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.saveToolbarButton.Name = "saveToolbarButton";
            this.saveToolbarButton.Size = new System.Drawing.Size(32, 22);
            this.saveToolbarButton.Text = "saveToolbarButton";
            this.saveToolbarButton.ToolTipText = "Save";
            this.saveToolbarButton.ButtonClick += new System.EventHandler(this.SaveToolbarButton_Click);
            // 
            // saveQueryScriptToolStripMenuItem
            // 
            this.saveQueryScriptToolStripMenuItem.Name = "saveQueryScriptToolStripMenuItem";
            this.saveQueryScriptToolStripMenuItem.Size = new System.Drawing.Size(183, 22);
            this.saveQueryScriptToolStripMenuItem.Text = "Save Query Script...";
            this.saveQueryScriptToolStripMenuItem.Click += new System.EventHandler(this.SaveQueryScriptToolStripMenuItem_Click);
            // 
            // saveResultsToolStripMenuItem
            // 
            this.saveResultsToolStripMenuItem.Name = "saveResultsToolStripMenuItem";
            this.saveResultsToolStripMenuItem.Size = new System.Drawing.Size(183, 22);
            this.saveResultsToolStripMenuItem.Text = "Save Results...";
            this.saveResultsToolStripMenuItem.Click += new System.EventHandler(this.SaveResultsToolStripMenuItem_Click);
            // 
            // saveExecutionPlanToolStripMenuItem
            // 
            this.saveExecutionPlanToolStripMenuItem.Name = "saveExecutionPlanToolStripMenuItem";
            this.saveExecutionPlanToolStripMenuItem.Size = new System.Drawing.Size(183, 22);
            this.saveExecutionPlanToolStripMenuItem.Text = "Save Execution Plan...";
            this.saveExecutionPlanToolStripMenuItem.Click += new System.EventHandler(this.SaveExecutionPlanToolStripMenuItem_Click);
            // 
            // toolbarSeparator1
            // 
            this.toolbarSeparator1.Name = "toolbarSeparator1";
            this.toolbarSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // toolCommandExecute
            // 
            this.toolCommandExecute.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolCommandExecute.Image = ((System.Drawing.Image)(resources.GetObject("toolCommandExecute.Image")));
            this.toolCommandExecute.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolCommandExecute.Name = "toolCommandExecute";
            this.toolCommandExecute.Size = new System.Drawing.Size(23, 22);
            this.toolCommandExecute.Text = "toolStripButton1";
            this.toolCommandExecute.ToolTipText = "Execute Query";
            this.toolCommandExecute.Click += new System.EventHandler(this.toolCommandExecute_Click);
            // 
            // toolCommandCancel
            // 
            this.toolCommandCancel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolCommandCancel.Image = ((System.Drawing.Image)(resources.GetObject("toolCommandCancel.Image")));
            this.toolCommandCancel.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolCommandCancel.Name = "toolCommandCancel";
            this.toolCommandCancel.Size = new System.Drawing.Size(23, 22);
            this.toolCommandCancel.Text = "toolStripButton1";
            this.toolCommandCancel.ToolTipText = "Cancel Executing Query";
            this.toolCommandCancel.Click += new System.EventHandler(this.toolCommandCancel_Click);
            // 
            // toolSeparator1
            // 
            this.toolSeparator1.Name = "toolSeparator1";
            this.toolSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // toolCommandExecutionPlan
            // 
            this.toolCommandExecutionPlan.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolCommandExecutionPlan.Image = ((System.Drawing.Image)(resources.GetObject("toolCommandExecutionPlan.Image")));
            this.toolCommandExecutionPlan.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolCommandExecutionPlan.Name = "toolCommandExecutionPlan";
            this.toolCommandExecutionPlan.Size = new System.Drawing.Size(23, 22);
            this.toolCommandExecutionPlan.Text = "toolStripButton1";
            this.toolCommandExecutionPlan.ToolTipText = "Show Execution Plan";
            this.toolCommandExecutionPlan.Click += new System.EventHandler(this.toolCommandExecutionPlan_Click);
            // 
            // toolSeparator2
            // 
            this.toolSeparator2.Name = "toolSeparator2";
            this.toolSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // toolCommandBeginTransaction
            // 
            this.toolCommandBeginTransaction.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolCommandBeginTransaction.Image = ((System.Drawing.Image)(resources.GetObject("toolCommandBeginTransaction.Image")));
            this.toolCommandBeginTransaction.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolCommandBeginTransaction.Name = "toolCommandBeginTransaction";
            this.toolCommandBeginTransaction.Size = new System.Drawing.Size(23, 22);
            this.toolCommandBeginTransaction.Text = "toolStripButton1";
            this.toolCommandBeginTransaction.ToolTipText = "Begin Transaction";
            this.toolCommandBeginTransaction.Click += new System.EventHandler(this.toolCommandBeginTransaction_Click);
            // 
            // toolCommandCommit
            // 
            this.toolCommandCommit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolCommandCommit.Image = ((System.Drawing.Image)(resources.GetObject("toolCommandCommit.Image")));
            this.toolCommandCommit.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolCommandCommit.Name = "toolCommandCommit";
            this.toolCommandCommit.Size = new System.Drawing.Size(23, 22);
            this.toolCommandCommit.Text = "toolStripButton1";
            this.toolCommandCommit.ToolTipText = "Commit Active Transaction";
            this.toolCommandCommit.Click += new System.EventHandler(this.toolCommandCommit_Click);
            // 
            // toolCommandRollback
            // 
            this.toolCommandRollback.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolCommandRollback.Image = ((System.Drawing.Image)(resources.GetObject("toolCommandRollback.Image")));
            this.toolCommandRollback.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolCommandRollback.Name = "toolCommandRollback";
            this.toolCommandRollback.Size = new System.Drawing.Size(23, 22);
            this.toolCommandRollback.Text = "toolStripButton1";
            this.toolCommandRollback.ToolTipText = "Rollback Active Transaction";
            this.toolCommandRollback.Click += new System.EventHandler(this.toolCommandRollback_Click);
            // 
            // toolSeparator4
            // 
            this.toolSeparator4.Name = "toolSeparator4";
            this.toolSeparator4.Size = new System.Drawing.Size(6, 25);
            // 
            // toolComboDatabase
            // 
            this.toolComboDatabase.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolComboDatabase.Name = "toolComboDatabase";
            this.toolComboDatabase.Size = new System.Drawing.Size(121, 25);
            this.toolComboDatabase.ToolTipText = "Selected Database";
            this.toolComboDatabase.DropDownClosed += new System.EventHandler(this.toolComboDatabase_DropDownClosed);
            this.toolComboDatabase.DropDown += new System.EventHandler(this.toolComboDatabase_DropDown);
            // 
            // toolSeparator3
            // 
            this.toolSeparator3.Name = "toolSeparator3";
            this.toolSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // toolCommandProperties
            // 
            this.toolCommandProperties.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolCommandProperties.Image = ((System.Drawing.Image)(resources.GetObject("toolCommandProperties.Image")));
            this.toolCommandProperties.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolCommandProperties.Name = "toolCommandProperties";
            this.toolCommandProperties.Size = new System.Drawing.Size(23, 22);
            this.toolCommandProperties.Text = "toolStripButton1";
            this.toolCommandProperties.ToolTipText = "Display Connection Properties";
            this.toolCommandProperties.Click += new System.EventHandler(this.toolCommandProperties_Click);
            // 
            // menuQuery
            // 
            this.menuQuery.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miQuery});
            this.menuQuery.Location = new System.Drawing.Point(0, 0);
            this.menuQuery.Name = "menuQuery";
            this.menuQuery.Size = new System.Drawing.Size(504, 24);
            this.menuQuery.TabIndex = 8;
            this.menuQuery.Text = "menuStrip1";
            this.menuQuery.Visible = false;
            // 
            // miQuery
            // 
            this.miQuery.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miExecute,
            this.miCancelExecute,
            this.miSeparator1,
            this.miExecutionPlan,
            this.miSeparator2,
            this.miBeginTransaction,
            this.miCommit,
            this.miRollback,
            this.miSeparator3,
            this.miConnectionProperties});
            this.miQuery.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.miQuery.MergeIndex = 3;
            this.miQuery.Name = "miQuery";
            this.miQuery.Size = new System.Drawing.Size(49, 20);
            this.miQuery.Text = "&Query";
            // 
            // miExecute
            // 
            this.miExecute.Name = "miExecute";
            this.miExecute.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.E | System.Windows.Forms.Keys.Control)));
            this.miExecute.Size = new System.Drawing.Size(192, 22);
            this.miExecute.Text = "&Execute Query";
            this.miExecute.Click += new System.EventHandler(this.miExecute_Click);
            // 
            // miCancelExecute
            // 
            this.miCancelExecute.Name = "miCancelExecute";
            this.miCancelExecute.Size = new System.Drawing.Size(192, 22);
            this.miCancelExecute.Text = "&Cancel Executing Query";
            this.miCancelExecute.Click += new System.EventHandler(this.miCancelExecute_Click);
            // 
            // miSeparator1
            // 
            this.miSeparator1.Name = "miSeparator1";
            this.miSeparator1.Size = new System.Drawing.Size(189, 6);
            // 
            // miExecutionPlan
            // 
            this.miExecutionPlan.Name = "miExecutionPlan";
            this.miExecutionPlan.Size = new System.Drawing.Size(192, 22);
            this.miExecutionPlan.Text = "Show Execution P&lan";
            this.miExecutionPlan.Click += new System.EventHandler(this.miExecutionPlan_Click);
            // 
            // miSeparator2
            // 
            this.miSeparator2.Name = "miSeparator2";
            this.miSeparator2.Size = new System.Drawing.Size(189, 6);
            // 
            // miBeginTransaction
            // 
            this.miBeginTransaction.Name = "miBeginTransaction";
            this.miBeginTransaction.Size = new System.Drawing.Size(192, 22);
            this.miBeginTransaction.Text = "Begin &Transaction";
            this.miBeginTransaction.Click += new System.EventHandler(this.miBeginTransaction_Click);
            // 
            // miCommit
            // 
            this.miCommit.Name = "miCommit";
            this.miCommit.Size = new System.Drawing.Size(192, 22);
            this.miCommit.Text = "C&ommit";
            this.miCommit.Click += new System.EventHandler(this.miCommit_Click);
            // 
            // miRollback
            // 
            this.miRollback.Name = "miRollback";
            this.miRollback.Size = new System.Drawing.Size(192, 22);
            this.miRollback.Text = "&Rollback";
            this.miRollback.Click += new System.EventHandler(this.miRollback_Click);
            // 
            // miSeparator3
            // 
            this.miSeparator3.Name = "miSeparator3";
            this.miSeparator3.Size = new System.Drawing.Size(189, 6);
            // 
            // miConnectionProperties
            // 
            this.miConnectionProperties.Name = "miConnectionProperties";
            this.miConnectionProperties.Size = new System.Drawing.Size(192, 22);
            this.miConnectionProperties.Text = "Connection &Properties...";
            this.miConnectionProperties.Click += new System.EventHandler(this.miConnectionProperties_Click);
            // 
            // statusBar
            // 
            this.statusBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.messagePanel,
            this.timePanel,
            this.rowsPanel});
            this.statusBar.Location = new System.Drawing.Point(0, 368);
            this.statusBar.Name = "statusBar";
            this.statusBar.Size = new System.Drawing.Size(504, 22);
            this.statusBar.TabIndex = 9;
            // 
            // messagePanel
            // 
            this.messagePanel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.messagePanel.Name = "messagePanel";
            this.messagePanel.Size = new System.Drawing.Size(385, 17);
            this.messagePanel.Spring = true;
            this.messagePanel.Text = "Ready";
            this.messagePanel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // timePanel
            // 
            this.timePanel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.timePanel.Name = "timePanel";
            this.timePanel.Size = new System.Drawing.Size(57, 17);
            this.timePanel.Text = "00:00.000";
            this.timePanel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // rowsPanel
            // 
            this.rowsPanel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.rowsPanel.Name = "rowsPanel";
            this.rowsPanel.Size = new System.Drawing.Size(47, 17);
            this.rowsPanel.Text = "0 row(s)";
            this.rowsPanel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // openFileDialog
            // 
            this.openFileDialog.DefaultExt = "sql";
            this.openFileDialog.FileName = "openFileDialog";
            this.openFileDialog.Filter = "SQL files|*.sql|All files|*.*";
            // 
            // queryMenu
            // 
            this.queryMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.queryMenuItem});
            // 
            // queryMenuItem
            // 
            this.queryMenuItem.Index = 0;
            this.queryMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.openQueryScriptMenuItem,
            this.saveMenuItem,
            this.menuSeparator1,
            this.executeQueryMenuItem,
            this.cancelExecutingQueryMenuItem,
            this.menuSeparator2,
            this.showExecutionPlanMenuItem,
            this.menuSeparator3,
            this.beginTransactionMenuItem,
            this.commitTransactionMenuItem,
            this.rollbackTransactionMenuItem,
            this.menuSeparator4,
            this.connectionPropertiesMenuItem});
            this.queryMenuItem.MergeOrder = 1;
            this.queryMenuItem.Text = "&Query";
            // 
            // openQueryScriptMenuItem
            // 
            this.openQueryScriptMenuItem.Index = 0;
            this.openQueryScriptMenuItem.Text = "&Open Query Script...";
            this.openQueryScriptMenuItem.Click += new System.EventHandler(this.OpenQueryScriptMenuItem_Click);
            // 
            // saveMenuItem
            // 
            this.saveMenuItem.Index = 1;
            this.saveMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.saveQueryScriptMenuItem,
            this.saveResultsMenuItem,
            this.saveExecutionPlanMenuItem});
            this.saveMenuItem.Text = "Save";
            // 
            // saveQueryScriptMenuItem
            // 
            this.saveQueryScriptMenuItem.Index = 0;
            this.saveQueryScriptMenuItem.Text = "Save Query &Script...";
            this.saveQueryScriptMenuItem.Click += new System.EventHandler(this.SaveQueryScriptMenuItem_Click);
            // 
            // saveResultsMenuItem
            // 
            this.saveResultsMenuItem.Index = 1;
            this.saveResultsMenuItem.Text = "Save &Results...";
            this.saveResultsMenuItem.Click += new System.EventHandler(this.SaveResultsMenuItem_Click);
            // 
            // saveExecutionPlanMenuItem
            // 
            this.saveExecutionPlanMenuItem.Index = 2;
            this.saveExecutionPlanMenuItem.Text = "Save Execution &Plan...";
            this.saveExecutionPlanMenuItem.Click += new System.EventHandler(this.SaveExecutionPlanMenuItem_Click);
            // 
            // menuSeparator1
            // 
            this.menuSeparator1.Index = 2;
            this.menuSeparator1.Text = "-";
            // 
            // executeQueryMenuItem
            // 
            this.executeQueryMenuItem.Index = 3;
            this.executeQueryMenuItem.Text = "&Execute Query";
            this.executeQueryMenuItem.Click += new System.EventHandler(this.toolCommandExecute_Click);
            // 
            // cancelExecutingQueryMenuItem
            // 
            this.cancelExecutingQueryMenuItem.Index = 4;
            this.cancelExecutingQueryMenuItem.Text = "&Cancel Executing Query";
            this.cancelExecutingQueryMenuItem.Click += new System.EventHandler(this.toolCommandCancel_Click);
            // 
            // menuSeparator2
            // 
            this.menuSeparator2.Index = 5;
            this.menuSeparator2.Text = "-";
            // 
            // showExecutionPlanMenuItem
            // 
            this.showExecutionPlanMenuItem.Index = 6;
            this.showExecutionPlanMenuItem.Text = "Show Execution &Plan";
            this.showExecutionPlanMenuItem.Click += new System.EventHandler(this.toolCommandExecutionPlan_Click);
            // 
            // menuSeparator3
            // 
            this.menuSeparator3.Index = 7;
            this.menuSeparator3.Text = "-";
            // 
            // beginTransactionMenuItem
            // 
            this.beginTransactionMenuItem.Index = 8;
            this.beginTransactionMenuItem.Text = "&Begin Transaction";
            this.beginTransactionMenuItem.Click += new System.EventHandler(this.toolCommandBeginTransaction_Click);
            // 
            // commitTransactionMenuItem
            // 
            this.commitTransactionMenuItem.Index = 9;
            this.commitTransactionMenuItem.Text = "Co&mmit Active Transaction";
            this.commitTransactionMenuItem.Click += new System.EventHandler(this.toolCommandCommit_Click);
            // 
            // rollbackTransactionMenuItem
            // 
            this.rollbackTransactionMenuItem.Index = 10;
            this.rollbackTransactionMenuItem.Text = "Ro&llback Active Transaction";
            this.rollbackTransactionMenuItem.Click += new System.EventHandler(this.toolCommandRollback_Click);
            // 
            // menuSeparator4
            // 
            this.menuSeparator4.Index = 11;
            this.menuSeparator4.Text = "-";
            // 
            // connectionPropertiesMenuItem
            // 
            this.connectionPropertiesMenuItem.Index = 12;
            this.connectionPropertiesMenuItem.Text = "Connection P&roperties";
            this.connectionPropertiesMenuItem.Click += new System.EventHandler(this.toolCommandProperties_Click);
            // 
            // QueryForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(504, 390);
            this.Controls.Add(this.topPanel);
            this.Controls.Add(this.toolCommands);
            this.Controls.Add(this.splitter);
            this.Controls.Add(this.bottomPanel);
            this.Controls.Add(this.menuQuery);
            this.Controls.Add(this.statusBar);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Menu = this.queryMenu;
            this.Name = "QueryForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.WindowsDefaultBounds;
            this.Text = "QueryForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.QueryForm_FormClosing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.QueryForm_KeyDown);
            this.topPanel.ResumeLayout(false);
            this.bottomPanel.ResumeLayout(false);
            this.tabControl.ResumeLayout(false);
            this.resultsPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
            this.messagesPage.ResumeLayout(false);
            this.executionPlanPage.ResumeLayout(false);
            this.toolCommands.ResumeLayout(false);
            this.toolCommands.PerformLayout();
            this.menuQuery.ResumeLayout(false);
            this.menuQuery.PerformLayout();
            this.statusBar.ResumeLayout(false);
            this.statusBar.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Selects the database, updates the title, replaces the editor text with the statement and
        /// starts it like a click on Execute.
        /// </summary>
        internal void ExecuteStatement(string statement, string databaseName)
        {
            SelectDatabase(databaseName);
            SetWindowTitle();
            queryEditor.Document.Text = statement;
            BeginExecute();
        }

        /// <summary>
        /// The combo follows only when the name is already listed, but the connection switches
        /// database either way.
        /// </summary>
        private void SelectDatabase(string databaseName)
        {
            this.databaseName = databaseName;
            int itemIndex = toolComboDatabase.Items.IndexOf(databaseName);
            if (itemIndex != -1)
            {
                toolComboDatabase.SelectedIndex = itemIndex;
            }
            connection.ChangeDatabase(databaseName);
        }

        private void toolCommandExecute_Click(object sender, EventArgs e)
        {
            BeginExecute();
        }

        private void toolCommandCancel_Click(object sender, EventArgs e)
        {
            CancelExecute();
        }

        private void toolCommandExecutionPlan_Click(object sender, EventArgs e)
        {
            ShowExecutionPlan();
        }

        /// <summary>
        /// The list is refreshed every time the combo opens, so databases created since the last
        /// look appear.
        /// </summary>
        private void toolComboDatabase_DropDown(object sender, EventArgs e)
        {
            UpdateDatabaseList();
        }

        /// <summary>
        /// No selection or index 0, the placeholder, leaves databaseName empty and the title
        /// without a database part; any other entry becomes the current database. Focus goes back
        /// to the editor.
        /// </summary>
        private void toolComboDatabase_DropDownClosed(object sender, EventArgs e)
        {
            databaseName = String.Empty;
            if (toolComboDatabase.SelectedIndex > 0)
            {
                databaseName = toolComboDatabase.SelectedItem.ToString();
            }
            SetWindowTitle();
            queryEditor.Focus();
            connection.ChangeDatabase(databaseName);
        }

        /// <summary>
        /// These handlers serve the hidden menu strip, whose Query menu is set to be merged; each
        /// calls the same method as its toolbar button.
        /// </summary>
        private void miExecute_Click(object sender, EventArgs e)
        {
            BeginExecute();
        }

        private void miCancelExecute_Click(object sender, EventArgs e)
        {
            CancelExecute();
        }

        private void miExecutionPlan_Click(object sender, EventArgs e)
        {
            ShowExecutionPlan();
        }

        private void miConnectionProperties_Click(object sender, EventArgs e)
        {
            DisplayConnectionProperties();
        }

        private void toolCommandProperties_Click(object sender, EventArgs e)
        {
            DisplayConnectionProperties();
        }

        private void miBeginTransaction_Click(object sender, EventArgs e)
        {
            TransactionBegin();
        }

        private void miCommit_Click(object sender, EventArgs e)
        {
            TransactionCommit();
        }

        private void miRollback_Click(object sender, EventArgs e)
        {
            TransactionRollback();
        }
        private void toolCommandBeginTransaction_Click(object sender, EventArgs e)
        {
            TransactionBegin();
        }

        private void toolCommandCommit_Click(object sender, EventArgs e)
        {
            TransactionCommit();
        }

        private void toolCommandRollback_Click(object sender, EventArgs e)
        {
            TransactionRollback();
        }


        /// <summary>
        /// An empty table is bound so the grid shows nothing before the first run. The bottom panel
        /// is then set to half the form height and the ratio taken from it, so a 400 pixel form
        /// starts with a 200 pixel panel and a ratio of 0.5.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            dataSet.Tables.Add(new DataTable());
            dataGrid.DataSource = dataSet.Tables[0];

            SetWindowTitle();

            try
            {
                queryEditor.Document.LoadLanguageFromXml(SyntaxSQL, 0);
                executionPlanView.Document.LoadLanguageFromXml(SyntaxDQL, 0);
            }
            catch (Exception)
            {
                MessageDialog.ShowWarningMessage(this, "Could not locate syntax file definition.\nSyntax highlighting will be not available.");
            }

            UpdateRowsPanelText();
            DisplayExecutionTime();
            UpdateDatabaseList();
            UpdateCommandStates();
            bottomPanel.Height = Height / 2;
            UpdateSplitterRatio();
        }

        /// <summary>
        /// Scales the bottom panel with the saved ratio, so the split between editor and results
        /// keeps its proportion as the form grows or shrinks.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            bottomPanel.Height = (int) (Height * splitterRatio);
        }

        /// <summary>
        /// Dragging the splitter stores the new proportion for later resizes.
        /// </summary>
        private void splitter_SplitterMoved(object sender, SplitterEventArgs e)
        {
            UpdateSplitterRatio();
        }

        private void stopwatch_TimerElapsed(object sender, ElapsedEventArgs e)
        {
            DisplayExecutionTime();
        }

        /// <summary>
        /// Closing the window rolls back any open transaction, so uncommitted work is discarded.
        /// </summary>
        private void QueryForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            TransactionRollback();
        }
        private void OpenQueryToolbarButton_Click(object sender, EventArgs e)
        {
            OpenQueryScript();
        }

        /// <summary>
        /// The file name is cleared so the dialog opens without the name set in the designer; a
        /// chosen file replaces the whole editor text.
        /// </summary>
        private void OpenQueryScript()
        {
            openFileDialog.FileName = String.Empty;
            openFileDialog.Title = "Open Query Script";
            DialogResult result = openFileDialog.ShowDialog(this);
            if(result == DialogResult.OK) 
            {
                queryEditor.Document.LoadFile(openFileDialog.FileName);
            }

        }

        private void SaveQueryScriptToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveQueryScript();
        }
        
        /// <summary>
        /// Saves the whole editor text, not just a selection, with Windows line endings; the SQL
        /// filter is selected first.
        /// </summary>
        private void SaveQueryScript()
        {
            InitializeSaveFileDialog(
                "Save Query Script",
                "SQL files|*.sql|DQL files|*.dql|All files|*.*",
                "sql");
            DialogResult result = saveFileDialog.ShowDialog(this);
            if (result == DialogResult.OK)
            {
                queryEditor.Document.SaveFile(saveFileDialog.FileName, ActiproSoftware.SyntaxEditor.LineEndStyle.Windows);
            }
        }

        /// <summary>
        /// One save dialog serves all three save commands, so each call resets title, filter and
        /// extension; FilterIndex counts from 1, so 1 selects the first filter.
        /// </summary>
        private void InitializeSaveFileDialog(string title, string filter, string defaultExt)
        {
            saveFileDialog.Title = title;
            saveFileDialog.Filter = filter;
            saveFileDialog.FilterIndex = 1;
            saveFileDialog.DefaultExt = defaultExt;
        }

        private void SaveResultsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveResults();
        }
        
        /// <summary>
        /// Saves only the table at index 0, and only when it has at least one row; otherwise a
        /// warning is shown and no dialog opens.
        /// </summary>
        private void SaveResults()
        {
            DataTable table = null;
            if (dataSet.Tables.Count > 0)
            {
                table = dataSet.Tables[0];
            }
            if ((table != null) &&(table.Rows.Count > 0))
            {
                InitializeSaveFileDialog(
                    "Save Results",
                    "Text files|*.txt|All files|*.*",
                    "txt");
                DialogResult result = saveFileDialog.ShowDialog(this);
                if (result == DialogResult.OK)
                {
                    SaveDataTableToFile(table, saveFileDialog.FileName);
                }
            }
            else
            {
                MessageDialog.ShowWarningMessage(this, "There are no results to save.");
            }

        }
        
        /// <summary>
        /// Writes one line per row, with tabs between values and no header line; an existing file
        /// is overwritten. Closing the writer also closes the file stream.
        /// </summary>
        private void SaveDataTableToFile(DataTable table, string fileName)
        {
            FileStream f = new FileStream(fileName, FileMode.Create);
            StreamWriter w = new StreamWriter(f);
            StringBuilder buf = new StringBuilder();
            int n = table.Columns.Count;
            foreach (DataRow row in table.Rows)
            {
                // One buffer is reused for every row and emptied before each.
                buf.Remove(0, buf.Length);
                for (int i = 0; i < n; ++i) {
                    // A tab goes before each value after the first, so rows have no leading or
                    // trailing tab, even where the first values are empty. For three columns "a",
                    // "b", "c" the line is "a\tb\tc".
                    if (i > 0) {
                        buf.Append('\x0009');
                    }
                    buf.Append(row[i].ToString());
                }
                w.WriteLine(buf.ToString());
            }
            w.Close();
        }
        
        private void SaveExecutionPlanToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveExecutionPlan();
        }

        /// <summary>
        /// Saves whatever the plan view holds, with Windows line endings.
        /// </summary>
        private void SaveExecutionPlan()
        {
            InitializeSaveFileDialog(
                "Save Execution Plan",
                "DQL files|*.dql|All files|*.*",
                "dql");
            DialogResult result = saveFileDialog.ShowDialog(this);
            if (result == DialogResult.OK)
            {
                executionPlanView.Document.SaveFile(saveFileDialog.FileName, ActiproSoftware.SyntaxEditor.LineEndStyle.Windows);
            }
        }

        /// <summary>
        /// A click on the main part of the split button saves the script; the drop-down offers
        /// results and plan.
        /// </summary>
        private void SaveToolbarButton_Click(object sender, EventArgs e)
        {
            SaveQueryScript();
        }

        private void OpenQueryScriptMenuItem_Click(object sender, EventArgs e)
        {
            OpenQueryScript();
        }

        private void SaveQueryScriptMenuItem_Click(object sender, EventArgs e)
        {
            SaveQueryScript();
        }
        
        private void SaveResultsMenuItem_Click(object sender, EventArgs e)
        {
            SaveResults();
        }

        private void SaveExecutionPlanMenuItem_Click(object sender, EventArgs e)
        {
            SaveExecutionPlan();
        }

        /// <summary>
        /// The form previews keys, so these work whatever has focus. Ctrl+Alt+D opens the database
        /// list; F6 moves editor, grid, messages and plan view in turn and then back to the editor,
        /// switching tab pages along the way, and does nothing while another control has focus.
        /// </summary>
        private void QueryForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.Alt && (e.KeyCode == Keys.D)) 
            {
                toolComboDatabase.Focus();
                toolComboDatabase.DroppedDown = true;
            }
            else if (e.KeyCode == Keys.F6)
            {
                if (ActiveControl == queryEditor)
                {
                    SwitchToPage(resultsPage) ;
                    dataGrid.Focus();
                }
                else if (ActiveControl == dataGrid)
                {
                    SwitchToPage(messagesPage);
                    messages.Focus();
                }
                else if (ActiveControl == messages)
                {
                    SwitchToPage(executionPlanPage);
                    executionPlanView.Focus();
                }                
                else if (ActiveControl == executionPlanView)
                {
                    queryEditor.Focus();
                }
            }
        }
    }
}
