/*
 * Tests the query window and its connect dialog through MainForm against the test server. Open
 * answers the connect dialog with localhost and Ui.Port and returns the new query window. Run puts
 * text into the editor, selects a range, clicks Execute and waits until the window's asyncReader
 * field is cleared before it reads the messages. Results reads the grid's DataTable. The tests
 * read private fields and call handlers by name through Ui, and they use reflection on Mono's
 * FileDialog to answer file dialogs. Each test closes the main window in finally.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using Obbetec.Manager.Forms;
using Xunit;

namespace ObbetecManager.Tests
{
	public class QueryTests
	{
		/// <summary>A tree with the test server in one group.</summary>
		public static string Tree(string host)
		{
			// Tree("localhost") gives group G holding one server, localhost at Ui.Port, with Index
			// 0.
			return string.Format("<ObjectView><ServerGroup Name=\"G\" Index=\"0\"><Server HostName=\"{0}\" Port=\"{1}\" " +
				"Index=\"0\" ServerId=\"-1\" IpAddress=\"\" /></ServerGroup></ObjectView>", host, Ui.Port);
		}

		/// <summary>File > New Query Window on the test server, through ServerConnectForm.</summary>
		public static QueryForm Open(MainForm main)
		{
			// Registered before the click, so that it answers the connect dialog the click opens.
			Ui.OnNextDialog(dialog =>
			{
				Ui.Get<ComboBox>(dialog, "comboHostName").Text = "localhost";
				Ui.Get<TextBox>(dialog, "editPort").Text = Ui.Port.ToString();
				Ui.Get<Button>(dialog, "btnOk").PerformClick();
			});
			Ui.Click(main, "NewQueryMenuItem_Click");
			// The cast throws if the active child is not a query window, for example when the
			// connection was refused.
			return (QueryForm)main.ActiveMdiChild;
		}

		/// <summary>Runs the text (or its selected part) with the Execute button; gives the messages.</summary>
		public static string Run(QueryForm query, string text, int selectFrom = 0, int selectLength = 0)
		{
			Editor(query).Document.Text = text;
			((TextBox)Editor(query).Controls[0]).Select(selectFrom, selectLength);
			Ui.Click(query, "toolCommandExecute_Click");
			// Execution has ended once the asyncReader field is null; the messages are read only
			// after that.
			Ui.WaitFor(() => Ui.Get<object>(query, "asyncReader") == null);
			return Ui.Get<RichTextBox>(query, "messages").Text;
		}

		public static DataTable Results(QueryForm query)
		{
			return (DataTable)Ui.Get<DataGrid>(query, "dataGrid").DataSource;
		}

		static SyntaxEditor Editor(QueryForm query)
		{
			return Ui.Get<SyntaxEditor>(query, "queryEditor");
		}

		static string Status(QueryForm query, string panel)
		{
			return Ui.Get<ToolStripStatusLabel>(query, panel).Text;
		}

		static bool Enabled(QueryForm query, string button)
		{
			return Ui.Get<ToolStripButton>(query, button).Enabled;
		}

		/// <summary>An item of the Query menu that the main window shows, merged from the active query window.</summary>
		static MenuItem QueryMenu(MainForm main, string text)
		{
			// Searches the active child's merged menu, matching texts with their & mnemonics.
			// Returns null when nothing matches, and ClickQueryMenu then throws at item.Enabled.
			foreach (MenuItem menu in main.ActiveMdiChild.MergedMenu.MenuItems)
				if (menu.Text == "&Query")
					foreach (MenuItem item in menu.MenuItems)
						if (item.Text == text)
							return item;
			return null;
		}

		/// <summary>Clicks the item of the main window's Query menu, as a user can only while it is enabled.</summary>
		static void ClickQueryMenu(MainForm main, string text)
		{
			MenuItem item = QueryMenu(main, text);
			// The item's text is the failure message, so a disabled item is named in the test
			// output.
			Assert.True(item.Enabled, text);
			item.PerformClick();
		}

		[Fact]
		public void BlankHostNameAndBadPortAreRefusedAndTheConnectDialogStaysOpen()
		{
			MainForm main = StartTests.Start(Tree("localhost"));
			try
			{
				string warning = null, portWarning = null;
				// Three dialogs in turn: an empty host name is warned about, then a port of
				// 99999999999 (out of range) is warned about, then the dialog is cancelled. The
				// test expects steps() to report all three.
				Func<int> steps = Ui.Steps(
					dialog =>
					{
						Ui.Answer(DialogResult.OK, text => warning = text);
						Ui.Get<Button>(dialog, "btnOk").PerformClick();
					},
					dialog =>
					{
						Ui.Get<ComboBox>(dialog, "comboHostName").Text = "localhost";
						Ui.Get<TextBox>(dialog, "editPort").Text = "99999999999";
						Ui.Answer(DialogResult.OK, text => portWarning = text);
						Ui.Get<Button>(dialog, "btnOk").PerformClick();
					},
					dialog => dialog.DialogResult = DialogResult.Cancel);
				Ui.Click(main, "NewQueryMenuItem_Click");
				Assert.Equal(3, steps());
				Assert.Equal("Host name can not be blank.", warning);
				Assert.Equal("Port number is not valid.", portWarning);
				// No query window opened, since every attempt was refused or cancelled.
				Assert.Empty(main.MdiChildren);
			}
			finally
			{
				main.Close();
			}
		}

		[Fact]
		public void QueryWindowRunsAnInsertAndASelectInTheChosenDatabase()
		{
			Ui.InstallProgramFiles();
			MainForm main = StartTests.Start(Tree("localhost"));
			try
			{
				QueryForm query = Open(main);
				Assert.Equal("Query - localhost:" + Ui.Port, query.Text);
				Run(query, "drop schema if exists qwin cascade; create schema qwin; create table qwin.items (id int, name text)");

				// The database list is read again when it drops down; choosing one sets the title.
				ToolStripComboBox databases = Ui.Get<ToolStripComboBox>(query, "toolComboDatabase");
				// The DropDown handler reads the list again, which is how the new schema qwin
				// appears; DropDownClosed applies the choice.
				Ui.Click(query, "toolComboDatabase_DropDown");
				databases.SelectedIndex = databases.Items.IndexOf("qwin");
				Ui.Click(query, "toolComboDatabase_DropDownClosed");
				Assert.Equal("Query - localhost:" + Ui.Port + ".qwin", query.Text);

				// The unqualified name items resolves in qwin, the chosen database.
				Run(query, "insert into items values (1, 'one'), (2, 'two')");
				Assert.Equal("2 row(s) affected", Run(query, "select id, name from items order by id"));
				Assert.Equal(new object[] { 2, "two" }, Results(query).Rows[1].ItemArray);
				Assert.Equal("2 row(s)", Status(query, "rowsPanel"));
				// The DataGrid indexer is [row, column], so [1, 1] is the name of the second row.
				Assert.Equal("two", Ui.Get<DataGrid>(query, "dataGrid")[1, 1]);

				// The chosen database, last in the list, is dropped: the list shrinks below the choice.
				Run(query, "drop schema if exists zzqdrop; create schema zzqdrop");
				Ui.Click(query, "toolComboDatabase_DropDown");
				databases.SelectedIndex = databases.Items.Count - 1;
				Assert.Equal("zzqdrop", databases.SelectedItem);
				Run(query, "drop schema zzqdrop");
				Ui.Click(query, "toolComboDatabase_DropDown");
				// With n items and n-1 selected, the drop leaves n-1 items, and the selection must
				// end on the new last index, n-2.
				Assert.Equal(databases.Items.Count - 1, databases.SelectedIndex);
			}
			finally
			{
				main.Close();
			}
		}

		/// <summary>Answers the next file dialog with the given file, as its Open/Save button does under Mono.</summary>
		static void AnswerFile(QueryForm query, string dialog, string file)
		{
			FileDialog fileDialog = Ui.Get<FileDialog>(query, dialog);
			Ui.OnNextDialog(form =>
			{
				// Mono's FileDialog keeps its name box and Open/Save button in private fields; the
				// file name is typed in and the button pressed.
				FieldInfo box = typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.Instance | BindingFlags.NonPublic);
				((ComboBox)box.GetValue(fileDialog)).Text = file;
				FieldInfo button = typeof(FileDialog).GetField("openSaveButton", BindingFlags.Instance | BindingFlags.NonPublic);
				((Button)button.GetValue(fileDialog)).PerformClick();
			});
		}

		[Fact]
		public void SelectionRunsAloneAndScriptResultsAndPlanGoToFiles()
		{
			Ui.InstallProgramFiles();
			MainForm main = StartTests.Start(Tree("localhost"));
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			try
			{
				QueryForm query = Open(main);
				string text = "select 'whole' as w\nselect n, 'part' as p from generate_series(1, 2) n";
				// Only the second statement is selected, from its start to the end, so only it
				// runs, giving rows (1, part) and (2, part).
				int part = text.IndexOf("select n");
				Run(query, text, part, text.Length - part);
				Assert.Equal(new object[] { 2, "part" }, Results(query).Rows[1].ItemArray);
				AnswerFile(query, "saveFileDialog", file + ".txt");
				Ui.Click(query, "SaveResultsMenuItem_Click");
				// Results are saved as tab-separated lines; line endings are normalized before
				// comparing.
				Assert.Equal("1\tpart\n2\tpart\n", File.ReadAllText(file + ".txt").Replace("\r\n", "\n"));

				Ui.Click(query, "toolCommandExecutionPlan_Click");
				Assert.Same(Ui.Get<TabPage>(query, "executionPlanPage"), Ui.Get<TabControl>(query, "tabControl").SelectedTab);
				AnswerFile(query, "saveFileDialog", file + ".dql");
				Ui.Click(query, "SaveExecutionPlanMenuItem_Click");
				Assert.StartsWith("Function Scan on generate_series", File.ReadAllText(file + ".dql"));

				AnswerFile(query, "saveFileDialog", file + ".sql");
				Ui.Click(query, "SaveQueryScriptMenuItem_Click");
				Editor(query).Document.Text = "";
				AnswerFile(query, "openFileDialog", file + ".sql");
				Ui.Click(query, "OpenQueryScriptMenuItem_Click");
				// The script comes back from the file with \r\n line endings.
				Assert.Equal(text.Replace("\n", "\r\n"), Editor(query).Document.Text);

				Run(query, "select '' as e, null as n, 'x' as x");
				// Deleted first, so the file read below can only come from this save.
				File.Delete(file + ".txt");
				AnswerFile(query, "saveFileDialog", file + ".txt");
				Ui.Click(query, "SaveResultsMenuItem_Click");
				// An empty string and a null are both saved as empty fields.
				Assert.Equal("\t\tx\n", File.ReadAllText(file + ".txt").Replace("\r\n", "\n"));
			}
			finally
			{
				main.Close();
				foreach (string ext in new[] { ".txt", ".dql", ".sql" })
					File.Delete(file + ext);
			}
		}

		[Fact]
		public void ConnectionPropertiesTurnOffAutoCommitSoRollbackUndoesWhatCommitKeeps()
		{
			Ui.InstallProgramFiles();
			MainForm main = StartTests.Start(Tree("localhost"));
			try
			{
				QueryForm query = Open(main);
				Ui.OnNextDialog(dialog =>
				{
					Ui.Get<CheckBox>(dialog, "checkAutoCommit").Checked = false;
					// Index 1 of the isolation list is the one the server then reports as
					// repeatable read.
					Ui.Get<ComboBox>(dialog, "comboIsolationLevel").SelectedIndex = 1;
					Ui.Get<ComboBox>(dialog, "comboInstance").SelectedIndex = 1;
					Ui.Get<Button>(dialog, "buttonOk").PerformClick();
				});
				Ui.Click(query, "toolCommandProperties_Click");
				Assert.True(Enabled(query, "toolCommandBeginTransaction"));

				// A temporary table: row 1 is committed and row 2 rolled back, so one row with 1
				// must remain.
				Run(query, "create temporary table tx (id int); insert into tx values (1)");
				Assert.True(Enabled(query, "toolCommandCommit"));
				Run(query, "show transaction_isolation");
				Assert.Equal("repeatable read", Results(query).Rows[0][0]);
				Ui.Click(query, "toolCommandCommit_Click");
				Run(query, "insert into tx values (2)");
				Ui.Click(query, "toolCommandRollback_Click");
				// Rollback is disabled once no transaction is open.
				Assert.False(Enabled(query, "toolCommandRollback"));

				Run(query, "select id from tx");
				Assert.Equal(1, Results(query).Rows.Count);
				Assert.Equal(1, Results(query).Rows[0][0]);
			}
			finally
			{
				main.Close();
			}
		}

		[Fact]
		public void AutoCommitOffStopsTheStatementWhenItsTransactionCannotBegin()
		{
			Ui.InstallProgramFiles();
			MainForm main = StartTests.Start(Tree("localhost"));
			try
			{
				QueryForm query = Open(main);
				// A raw begin leaves the session inside a transaction. With auto-commit off, the
				// window's own begin then fails, and the statement is not run.
				Run(query, "begin"); // a transaction the window does not know of
				Ui.OnNextDialog(dialog =>
				{
					Ui.Get<CheckBox>(dialog, "checkAutoCommit").Checked = false;
					Ui.Get<Button>(dialog, "buttonOk").PerformClick();
				});
				Ui.Click(query, "toolCommandProperties_Click");
				Assert.StartsWith("A transaction is already in progress", Run(query, "select 1"));
				Assert.Equal("0 row(s)", Status(query, "rowsPanel"));
			}
			finally
			{
				main.Close();
			}
		}

		[Fact]
		public void CancelStopsALongQueryWhileTheTimeRuns()
		{
			Ui.InstallProgramFiles();
			MainForm main = StartTests.Start(Tree("localhost"));
			try
			{
				QueryForm query = Open(main);
				// Set directly rather than through Run, which would wait for the 60-second sleep
				// to end.
				Editor(query).Document.Text = "select pg_sleep(60)";
				Ui.Click(query, "toolCommandExecute_Click");
				Assert.True(Enabled(query, "toolCommandCancel"));
				Assert.False(Enabled(query, "toolCommandExecute"));
				// The fixed-width h:m:s text compares in time order as a string, so this waits
				// until the clock shows more than 0.3 seconds.
				Ui.WaitFor(() => Status(query, "timePanel").CompareTo("00:00:00.300") > 0);

				Ui.Click(query, "toolCommandCancel_Click");
				Assert.Equal("Command execution cancelled by the user", Ui.Get<RichTextBox>(query, "messages").Text);
				Assert.True(Enabled(query, "toolCommandExecute"));
				string stopped = Status(query, "timePanel");
				// The clock must have stopped well short of the 60-second sleep.
				Assert.True(stopped.CompareTo("00:00:10") < 0, stopped);
				// The window still runs a statement after the cancel.
				Assert.Equal("1 row(s) affected", Run(query, "select 1"));
			}
			finally
			{
				main.Close();
			}
		}

		[Fact]
		public void QueryMenuBeginsRollsBackAndCommitsWithAutoCommitOff()
		{
			Ui.InstallProgramFiles();
			MainForm main = StartTests.Start(Tree("localhost"));
			try
			{
				QueryForm query = Open(main);
				Run(query, "drop schema if exists qmenu cascade; create schema qmenu; create table qmenu.t (id int)");
				Ui.OnNextDialog(dialog =>
				{
					Ui.Get<CheckBox>(dialog, "checkAutoCommit").Checked = false;
					Ui.Get<Button>(dialog, "buttonOk").PerformClick();
				});
				// Item texts include their & mnemonics, as QueryMenu matches them.
				ClickQueryMenu(main, "Connection P&roperties");
				ClickQueryMenu(main, "&Begin Transaction");
				Run(query, "insert into qmenu.t values (1)");
				ClickQueryMenu(main, "Ro&llback Active Transaction");
				Assert.False(QueryMenu(main, "Ro&llback Active Transaction").Enabled);
				ClickQueryMenu(main, "&Begin Transaction");
				Run(query, "insert into qmenu.t values (2)");
				ClickQueryMenu(main, "Co&mmit Active Transaction");

				Run(query, "select id from qmenu.t");
				Assert.Equal(1, Results(query).Rows.Count);
				// Only the committed row 2 remains; row 1 was rolled back.
				Assert.Equal(2, Results(query).Rows[0][0]);
			}
			finally
			{
				main.Close();
			}
		}

		[Fact]
		public void QueryMenuOffersOnlyCancelWhileAQueryRuns()
		{
			Ui.InstallProgramFiles();
			MainForm main = StartTests.Start(Tree("localhost"));
			try
			{
				QueryForm query = Open(main);
				Editor(query).Document.Text = "select pg_sleep(20)";
				ClickQueryMenu(main, "&Execute Query");
				// While the query runs, Execute is disabled and Cancel must be enabled, which
				// ClickQueryMenu asserts.
				Assert.False(QueryMenu(main, "&Execute Query").Enabled);
				ClickQueryMenu(main, "&Cancel Executing Query");
				Assert.Equal("Command execution cancelled by the user", Ui.Get<RichTextBox>(query, "messages").Text);
				Assert.True(QueryMenu(main, "&Execute Query").Enabled);
			}
			finally
			{
				main.Close();
			}
		}

		[Fact]
		public void MaximizedWindowLeavesTheMenuBarWhoseQueryMenuExecutes()
		{
			Ui.InstallProgramFiles();
			MainForm main = StartTests.Start(Tree("localhost"));
			try
			{
				QueryForm query = Open(main);
				// Taken before maximizing: a maximized MDI child must not change the main window's
				// client area.
				System.Drawing.Size client = main.ClientSize;
				query.WindowState = FormWindowState.Maximized;
				Application.DoEvents();
				Assert.Equal(client, main.ClientSize); // the menu bar keeps its height above the client area
				Editor(query).Document.Text = "select 7 as n";
				ClickQueryMenu(main, "&Execute Query");
				// A menu click does not wait as Run does, so the wait is done here.
				Ui.WaitFor(() => Ui.Get<object>(query, "asyncReader") == null);
				Assert.Equal(7, Results(query).Rows[0]["n"]);
			}
			finally
			{
				main.Close();
			}
		}

		[Fact]
		public void MissingSyntaxFileAndRefusedStatementLeaveTheWindowWorking()
		{
			Ui.InstallProgramFiles();
			MainForm main = StartTests.Start(Tree("localhost"));
			try
			{
				// Built directly so that its private SyntaxSQL path can point at a missing file
				// before ShowQueryForm; the warning box is answered OK.
				QueryForm query = new QueryForm("localhost", Ui.Port);
				typeof(QueryForm).GetField("SyntaxSQL", BindingFlags.Instance | BindingFlags.NonPublic)
					.SetValue(query, Ui.BesideProgram("Missing.SQL.xml"));
				query.MdiParent = main;
				string warning = null;
				Ui.Answer(DialogResult.OK, text => warning = text);
				query.ShowQueryForm();
				Assert.StartsWith("Could not locate syntax file definition", warning);

				// The server's error becomes the message text, the Messages tab is selected, and
				// no rows are counted; the window still runs the next statement.
				Assert.Equal("relation \"no_such_table\" does not exist", Run(query, "select * from no_such_table"));
				Assert.Same(Ui.Get<TabPage>(query, "messagesPage"), Ui.Get<TabControl>(query, "tabControl").SelectedTab);
				Assert.Equal("0 row(s)", Status(query, "rowsPanel"));
				Assert.Equal("1 row(s) affected", Run(query, "select 1"));
			}
			finally
			{
				main.Close();
			}
		}
	}
}
