/*
 * Tests drive TableForm and its dialogs from the main window against a fresh database made for
 * each test by TestDatabase, whose Dispose drops the database and closes the window. Helpers read
 * the form's DataSet tables, SQL editor text and grids. They answer the nested dialogs, IndexForm
 * then ColumnsForm and ReferenceForm, by arranging each answer before the click that opens it.
 * Tables are made either through the form, as a user would, or directly with Sql followed by
 * Refresh. Most checks reopen the table from the tree, so they test what the server stored rather
 * than what the form still holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using Obbetec.DatabaseManager;
using Obbetec.Manager.Controls;
using Obbetec.Manager.Data;
using Obbetec.Manager.Forms;
using Obbetec.Manager.Properties;
using Xunit;

namespace ObbetecManager.Tests
{
	public class TableTests
	{
		/// <summary>
		/// The main window with the test server connected and a new database in it, expanded;
		/// the database is dropped when the returned object is disposed.
		/// </summary>
		internal class TestDatabase : IDisposable
		{
			/// <summary>
			/// Both fields are set once in the constructor; DatabaseNode is the tree node of the
			/// new database, already expanded.
			/// </summary>
			public MainForm Main;
			public TreeNode DatabaseNode;

			public TestDatabase()
			{
				Ui.InstallProgramFiles();
				Main = StartTests.Start("<ObjectView><ServerGroup Name=\"G\" Index=\"0\"><Server HostName=\"localhost\" Port=\"" +
					Ui.Port + "\" Index=\"0\" ServerId=\"-1\" IpAddress=\"\" /></ServerGroup></ObjectView>");
				TreeView tree = Ui.Get<TreeView>(Main, "treeView");
				TreeNode serverNode = tree.Nodes[0].Nodes[0];
				tree.SelectedNode = serverNode;
				// The server is connected explicitly before the database is created through its
				// Server object.
				Ui.Click(Main, "ConnectServerContextMenuItem_Click");
				Server server = (Server)serverNode.Tag;
				// A name made of "t" and eight hex digits of a new GUID, such as "t3f2a9c01",
				// differs between tests and starts with a letter.
				string name = "t" + Guid.NewGuid().ToString("N").Substring(0, 8);
				server.CreateDatabase(name);
				// The database was created outside the tree, so the server node is refreshed
				// before its node can be found under Databases.
				Ui.Click(Main, "RefreshServerContextMenuItem_Click");
				DatabaseNode = serverNode.Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text == name);
				DatabaseNode.Expand();
			}

			/// <summary>
			/// Read from the node's Tag on each use rather than stored.
			/// </summary>
			public Database Database { get { return (Database)DatabaseNode.Tag; } }

			public TreeNode Folder(int index)
			{
				// After expansion, index 0 is the Tables folder; TableNode and New rely on that.
				return DatabaseNode.Nodes[index];
			}

			/// <summary>Runs a context menu handler of the main window on the node.</summary>
			public void Menu(TreeNode node, string handler)
			{
				Ui.Get<TreeView>(Main, "treeView").SelectedNode = node;
				Ui.Click(Main, handler);
			}

			public TreeNode TableNode(string name)
			{
				return Folder(0).Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == name);
			}

			/// <summary>Runs a statement in the database, as a user's own script would.</summary>
			public void Sql(string statement)
			{
				// The statement is prefixed with "use" and the database name, so Sql("create table
				// t (a int)") runs as "use t3f2a9c01 create table t (a int)" in the test database.
				// Tables made this way appear in the tree only after Refresh.
				DataClass.Execute(Database.DatabaseServer.Connection_v2, "use " + Database.DatabaseName + " " + statement);
			}

			public DataTable Select(string statement)
			{
				return DataClass.Select(Database.DatabaseServer.Connection_v2, "use " + Database.DatabaseName + " " + statement);
			}

			public void Refresh()
			{
				Menu(DatabaseNode, "RefreshDatabaseContextMenuItem_Click");
			}

			/// <summary>The window a context menu handler opens.</summary>
			public T Opened<T>(TreeNode node, string handler) where T : Form
			{
				// The MDI children are snapshotted before the click, so the new window is the one
				// missing from the snapshot. Single fails if the handler opened no window of type
				// T, or more than one.
				Form[] before = Main.MdiChildren;
				Menu(node, handler);
				return Main.MdiChildren.OfType<T>().Single(f => !before.Contains(f));
			}

			public TableForm Open(string table)
			{
				return Opened<TableForm>(TableNode(table), "AlterTableContextMenuItem_Click");
			}

			public TableForm New()
			{
				return Opened<TableForm>(Folder(0), "CreateTableGroupContextMenuItem_Click");
			}

			public void Dispose()
			{
				// The window is closed in finally, so it closes even when dropping the database
				// throws.
				try
				{
					Database.DatabaseServer.DropDatabase(Database);
				}
				finally
				{
					Main.Close();
				}
			}
		}

		static DataTable Grid(TableForm form, string name)
		{
			// The form's DataSet holds the "columns" and "indexes" tables behind its grids;
			// CreateTable adds rows here as if they were typed into the grid.
			return Ui.Get<DataSet>(form, "dataSet").Tables[name];
		}

		static string Sql(TableForm form)
		{
			// The SQL editor's text, which the tests read to see the statements the form's edits
			// produce before Create runs.
			return Ui.Get<SyntaxEditor>(form, "textSql").Document.Text;
		}

		static IEnumerable<object> Column(DataTable table, string name)
		{
			return table.Rows.Cast<DataRow>().Select(r => r[name]);
		}

		/// <summary>Shows the Indexes page, where the index buttons are.</summary>
		static void IndexesPage(TableForm form)
		{
			// Page 1 is Indexes; DoEvents lets the page be laid out before its buttons and grid
			// are used.
			Ui.Get<TabControl>(form, "tcTable").SelectedIndex = 1;
			Application.DoEvents();
		}

		static void DropIndex(TableForm form, int row)
		{
			IndexesPage(form);
			// The current row chooses the index to drop, and the confirmation is answered Yes
			// before the button is clicked.
			Ui.Get<DataGrid>(form, "gridIndexes").CurrentCell = new DataGridCell(row, 0);
			Ui.Answer(DialogResult.Yes);
			Ui.Click(form, "butDropIndex_Click");
		}

		/// <summary>The index names as the indexes grid shows them.</summary>
		static string[] IndexRows(TableForm form)
		{
			DataGrid grid = Ui.Get<DataGrid>(form, "gridIndexes");
			// Reads the grid's own cells rather than the DataSet, so it checks what is displayed;
			// column 0 holds the name.
			return Enumerable.Range(0, grid.VisibleRowCount).Select(i => (string)grid[i, 0]).ToArray();
		}

		/// <summary>Answers Export or Import Data: file, header row and delimiter, then OK.</summary>
		static void AnswerDataDialog(string file, string delimiter, Action then = null)
		{
			// With columnCheck on, the file's first line holds the column names. The then action
			// runs after the fields are filled and before OK, so it can arrange an answer to a
			// message that OK raises.
			Ui.OnNextDialog(dialog =>
			{
				Ui.Get<TextBox>(dialog, "fileNameEdit").Text = file;
				Ui.Get<CheckBox>(dialog, "columnCheck").Checked = true;
				Ui.Get<TextBox>(dialog, "delimiterEdit").Text = delimiter;
				then?.Invoke();
				Ui.Get<Button>(dialog, "okButton").PerformClick();
			});
		}

		static string[] Items(ListView view)
		{
			// Each item becomes its subitems joined by spaces, such as "parent pk_parent id".
			return view.Items.Cast<ListViewItem>().Select(i => string.Join(" ", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(x => x.Text))).ToArray();
		}

		/// <summary>Create Index in the form, answering IndexForm and its pickers.</summary>
		static void AddIndex(TableForm form, string name, Index.IndexTypes type, bool unique, string column, string refTable = null)
		{
			IndexesPage(form);
			Ui.OnNextDialog(dialog =>
			{
				// Each picker is arranged before the click that opens it: ColumnsForm through
				// btnColumns, then ReferenceForm through btnReference only when a referenced table
				// is given, and OK comes last.
				IndexForm index = (IndexForm)dialog;
				index.IndexName = name;
				index.IndexType = type;
				index.Unique = unique;
				Ui.OnNextDialog(picker =>
				{
					ColumnsForm columns = (ColumnsForm)picker;
					// The column is chosen by its text in the available list and moved across
					// before the picker closes with OK.
					columns.AvailableColumns.SelectedItem = column;
					Ui.Click(columns, "buttonAddColumn_Click");
					columns.DialogResult = DialogResult.OK;
				});
				Ui.Click(index, "btnColumns_Click");
				if (refTable != null)
				{
					Ui.OnNextDialog(picker =>
					{
						ReferenceForm reference = (ReferenceForm)picker;
						// The referenced table is chosen by name and its first listed column is
						// taken; the child test picks parent, whose only column is id.
						reference.SelectedTable = refTable;
						Ui.Get<ListBox>(reference, "lbAvailableColumns").SelectedIndex = 0;
						Ui.Click(reference, "btnSelectColumn_Click");
						Ui.Get<Button>(reference, "btnOk").PerformClick();
					});
					Ui.Click(index, "btnReference_Click");
				}
				Ui.Get<Button>(index, "btnOk").PerformClick();
			});
			Ui.Click(form, "butCreateIndex_Click");
		}

		/// <summary>Create Table on the Tables folder; fills the form as a user does and presses Create.</summary>
		static TableForm CreateTable(TestDatabase s, string name, object[][] columns, Action<TableForm> indexes)
		{
			// Each columns row holds six values in the grid's column order. The indexes action
			// runs after the columns exist, because the column picker lists them.
			TableForm form = s.New();
			Ui.Get<TextBox>(form, "editTableName").Text = name;
			foreach (object[] column in columns)
				Grid(form, "columns").Rows.Add(column);
			indexes(form);
			Ui.Click(form, "butCreate_Click");
			return form;
		}

		[Fact]
		public void TableMadeInTableFormOpensAgainWithItsColumnsIndexesAndRelations()
		{
			using (TestDatabase s = new TestDatabase())
			{
				// parent is made first, with its primary key, because child's foreign key refers
				// to it.
				CreateTable(s, "parent", new[] { new object[] { "id", "int", false, null, null, false } },
					f => AddIndex(f, "pk_parent", Index.IndexTypes.PrimaryKey, true, "id")).Close();
				TableForm form = CreateTable(s, "child", new[]
				{
					new object[] { "id", "int", false, null, null, false },
					new object[] { "name", "varchar", true, "none", "the name", false },
					new object[] { "born", "datetime", true, null, null, false },
					new object[] { "parent_id", "int", true, null, null, false },
				}, f =>
				{
					AddIndex(f, "pk_child", Index.IndexTypes.PrimaryKey, true, "id");
					AddIndex(f, "ix_name", Index.IndexTypes.Secondary, false, "name");
					AddIndex(f, "fk_parent", Index.IndexTypes.ForeignKey, false, "parent_id", "parent");
				});
				form.Close();

				Assert.NotNull(s.TableNode("parent"));
				form = s.Open("child");
				// Take(5) joins the first five values and nulls join as empty strings, hence "id
				// int False" followed by two spaces.
				Assert.Equal(new[] { "id int False  ", "name varchar True none the name", "born datetime True  ", "parent_id int True  " },
					Grid(form, "columns").Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray.Take(5))));
				Assert.Equal(new[] { "pk_child id True PrimaryKey", "ix_name name False Secondary", "fk_parent parent_id False ForeignKey" },
					Grid(form, "indexes").Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray.Take(4))));
				IndexesPage(form);
				// Row 2 is fk_parent; making it current fills viewParent with the referenced
				// table, its key and the column.
				Ui.Get<DataGrid>(form, "gridIndexes").CurrentCell = new DataGridCell(2, 0);
				Assert.Equal(new[] { "parent pk_parent id" }, Items(Ui.Get<ListView>(form, "viewParent")));
				form.Close();

				form = s.Open("parent");
				// The same reference is listed from the other side, in parent's viewChild.
				Assert.Equal(new[] { "child fk_parent parent_id" }, Items(Ui.Get<ListView>(form, "viewChild")));
			}
		}

		[Fact]
		public void ApplyRenamesAddsAndDropsColumnsAndDropsALoadedIndex()
		{
			using (TestDatabase s = new TestDatabase())
			{
				CreateTable(s, "t", new[]
				{
					new object[] { "a", "int", false, null, null, false },
					new object[] { "b", "int", true, null, null, false },
					new object[] { "c", "int", true, null, null, false },
				}, f =>
				{
					AddIndex(f, "pk_t", Index.IndexTypes.PrimaryKey, true, "a");
					AddIndex(f, "ix_b", Index.IndexTypes.Secondary, false, "b");
				}).Close();

				TableForm form = s.Open("t");
				DataTable columns = Grid(form, "columns");
				columns.Rows[1]["name"] = "b2";
				columns.Rows[2]["name"] = "c2"; // renamed, then deleted: c is dropped
				columns.Rows[2].Delete();
				columns.Rows.Add("d", "varchar", true, null, null, false);
				AddIndex(form, "ix_new", Index.IndexTypes.Secondary, false, "a");
				// The rows are pk_t, ix_b and the new ix_new. Row 2 is dropped first so that row 1
				// still means ix_b, and ix_new, never applied, leaves no trace in the SQL.
				DropIndex(form, 2);
				DropIndex(form, 1);
				Assert.DoesNotContain("ix_new", Sql(form));
				// The column is dropped by its loaded name c, not by the typed c2.
				Assert.Contains("drop [c]\n", Sql(form));
				Ui.Click(form, "butCreate_Click");
				form.Close();

				form = s.Open("t");
				Assert.Equal(new object[] { "a", "b2", "d" }, Column(Grid(form, "columns"), "name"));
				Assert.Equal(new object[] { "pk_t" }, Column(Grid(form, "indexes"), "name"));
			}
		}

		[Fact]
		public void IndexFormRefusesBlanksAndItsIndexGoesIntoTheSql()
		{
			using (TestDatabase s = new TestDatabase())
			{
				TableForm form = s.New();
				Ui.Get<TextBox>(form, "editTableName").Text = "t";
				Grid(form, "columns").Rows.Add("a", "int", false, null, null, false);
				List<string> refusals = new List<string>();
				// The edits pile up in one dialog. First comes a blank name, then a blank type,
				// then a foreign key with no columns, then a column but no reference. Last, a
				// primary key needs no reference and is accepted.
				Action<IndexForm>[] edits =
				{
					index => { },
					index => index.IndexName = "pk",
					index => index.IndexType = Index.IndexTypes.ForeignKey,
					index => index.SelectedColumns = "a",
					index => index.IndexType = Index.IndexTypes.PrimaryKey,
				};
				// each answer in a tick of its own, as a user's clicks come, so the dialog's own loop
				// runs in between
				Func<int> steps = Ui.Steps(edits.Select((edit, i) => (Action<Form>)(dialog =>
				{
					edit((IndexForm)dialog);
					// Only the first four OKs are refused, so no answer is arranged for the last
					// one.
					if (i < edits.Length - 1)
						Ui.Answer(DialogResult.OK, refusals.Add);
					Ui.Get<Button>(dialog, "btnOk").PerformClick();
				})).ToArray());
				Ui.Click(form, "butCreateIndex_Click");
				Assert.Equal(edits.Length, steps());
				// One refusal for each failed step, in the order in which the edits fill the
				// fields.
				Assert.Equal(new[] { Resources.BlankIndexName, Resources.BlankIndexType, Resources.BlankIndexColumns, Resources.BlankIndexReference }, refusals);
				Assert.Equal(new object[] { "pk" }, Column(Grid(form, "indexes"), "name"));
				Assert.Contains("constraint pk primary key (a)", Sql(form));
			}
		}

		/// <summary>Types an int column's name into the current row of the columns grid, and leaves the row.</summary>
		static void TypeColumn(DataGrid columns, string name)
		{
			// Style 0 is the name text box of the grid and style 1 its type combo box.
			GridColumnStylesCollection styles = columns.TableStyles[0].GridColumnStyles;
			int row = columns.CurrentCell.RowNumber;
			((DataGridTextBoxColumn)styles[0]).TextBox.Text = name;
			columns.CurrentCell = new DataGridCell(row, 1);
			ComboBox type = ((DataGridComboBoxColumn)styles[1]).ComboBox;
			type.SelectedItem = "int";
			// Setting SelectedItem from code does not raise SelectionChangeCommitted in Windows
			// Forms, so the method is called directly, as a user's pick would raise it.
			Ui.Call(type, "OnSelectionChangeCommitted", EventArgs.Empty);
			// Moving to the next row ends the edit and commits the typed row.
			columns.CurrentCell = new DataGridCell(row + 1, 0);
		}

		[Fact]
		public void TheGridsShowTheFirstIndexAndColumnAndEditChangesAnAddedIndex()
		{
			using (TestDatabase s = new TestDatabase())
			{
				s.Sql("create table one (a int, constraint pk_one primary key (a))");
				s.Refresh();
				TableForm form = s.Open("one");
				IndexesPage(form);
				Assert.Equal(new[] { "pk_one" }, IndexRows(form));
				// its one column's row, and Down from it to the new row, where a column is typed
				DataGrid columns = Ui.Get<DataGrid>(form, "gridColumns");
				Ui.Get<TabControl>(form, "tcTable").SelectedIndex = 0;
				columns.Focus();
				columns.CurrentCell = new DataGridCell(0, 0);
				// Down from the last row moves to the grid's new row, where the column is then
				// typed.
				Ui.Call(columns, "ProcessGridKey", new KeyEventArgs(Keys.Down));
				TypeColumn(columns, "note");
				Ui.Click(form, "butCreate_Click");
				form.Close();
				form = s.Open("one");
				Assert.Equal(new object[] { "a", "note" }, Column(Grid(form, "columns"), "name"));
				form.Close();

				// a new table's first column, clicked and typed into its grid
				form = s.New();
				Ui.Get<TextBox>(form, "editTableName").Text = "t";
				columns = Ui.Get<DataGrid>(form, "gridColumns");
				columns.Focus();
				columns.CurrentCell = new DataGridCell(0, 0);
				TypeColumn(columns, "a");
				// The cell reads "a" only if the typed row was committed.
				Assert.Equal("a", columns[0, 0]);

				AddIndex(form, "pk_t", Index.IndexTypes.PrimaryKey, true, "a");
				Assert.Equal(new[] { "pk_t" }, IndexRows(form));
				AddIndex(form, "ix_t", Index.IndexTypes.Secondary, false, "a");
				Assert.Equal(new[] { "pk_t", "ix_t" }, IndexRows(form));

				// Edit... on the added primary key, current since it was added
				string shown = null;
				Ui.OnNextDialog(dialog =>
				{
					IndexForm index = (IndexForm)dialog;
					shown = index.IndexName + " " + index.SelectedColumns;
					index.IndexName = "pk_a";
					Ui.Get<Button>(index, "btnOk").PerformClick();
				});
				Ui.Get<Button>(form, "butEditIndex").PerformClick();
				// The dialog opens on the current index, pk_t with its column a; the new name
				// replaces it in the grid and in the SQL.
				Assert.Equal("pk_t a", shown);
				Assert.Equal(new[] { "pk_a", "ix_t" }, IndexRows(form));
				Assert.Contains("constraint pk_a primary key (a)", Sql(form));
				Ui.Click(form, "butCreate_Click");
				form.Close();

				form = s.Open("t");
				Assert.Equal("a", Ui.Get<DataGrid>(form, "gridColumns")[0, 0]);
				IndexesPage(form);
				Assert.Equal(new[] { "pk_a", "ix_t" }, IndexRows(form));
			}
		}

		[Fact]
		public void UpdateStatisticsFillsRowsPagesAndDateAndTheCountersFollowTheTable()
		{
			using (TestDatabase s = new TestDatabase())
			{
				s.Sql("create table t (a int)");
				s.Sql("insert into t values (1), (2), (3)");
				s.Refresh();
				TableForm form = s.Open("t");
				// Page 2 is Statistics; before any update no generation date is shown.
				Ui.Get<TabControl>(form, "tcTable").SelectedIndex = 2;
				Assert.Equal("", Ui.Get<Label>(form, "laLastGenerated").Text);

				Button update = Ui.Get<Button>(form, "butUpdateStatistics");
				Rectangle bounds = update.Bounds;
				// The button's bounds are relative to its parent, so the parent's location is
				// added before comparing them with the page; the whole button must lie on the
				// page.
				bounds.Offset(update.Parent.Location);
				Assert.True(Ui.Get<TabPage>(form, "tpStatistics").ClientRectangle.Contains(bounds), bounds.ToString());
				update.PerformClick();
				Assert.Equal("3", Ui.Get<Label>(form, "laApproxRowsNum").Text);
				Assert.True(int.Parse(Ui.Get<Label>(form, "laLeafPages").Text) > 0);
				// The date shown must parse and be less than a minute old.
				Assert.True(DateTime.Now - DateTime.Parse(Ui.Get<Label>(form, "laLastGenerated").Text) < TimeSpan.FromMinutes(1));
				// The counter is waited for rather than read once, since it follows the table over
				// time; three rows were inserted.
				Ui.WaitFor(() => Ui.Get<Label>(form, "laInsertsNum").Text == "3");
				s.Sql("drop table t"); // no counters left to sum
				Ui.WaitFor(() => Ui.Get<Label>(form, "laInsertsNum").Text == "0");
			}
		}

		[Fact]
		public void DoubleClickOnATableSelectsItInAQueryWindow()
		{
			using (TestDatabase s = new TestDatabase())
			{
				s.Sql("create table t (a int)");
				s.Sql("insert into t values (1), (2)");
				s.Refresh();
				QueryForm query = s.Opened<QueryForm>(s.TableNode("t"), "TreeView_DoubleClick");
				// A non-empty messages box shows the query has finished; the editor holds the
				// generated SELECT and the result table holds the two rows.
				Ui.WaitFor(() => Ui.Get<RichTextBox>(query, "messages").Text != "");
				Assert.Equal("SELECT * FROM t", Ui.Get<SyntaxEditor>(query, "queryEditor").Document.Text);
				Assert.Equal(new object[] { 1, 2 }, Column(Ui.Get<DataSet>(query, "dataSet").Tables[0], "a"));
			}
		}

		[Fact]
		public void DropTableDropsItOnTheServerAndInTheTree()
		{
			using (TestDatabase s = new TestDatabase())
			{
				s.Sql("create table t (a int)");
				// A quoted name with a space and an apostrophe. Its statistics update and its drop
				// go through the Database API, while t is dropped through the menu.
				s.Sql("create table \"the user's table\" (a int)");
				s.Refresh();
				Table named = (Table)s.TableNode("the user's table").Tag;
				named.UpdateStatistics();
				s.Database.DropTable(named.Name);
				Ui.Answer(DialogResult.Yes);
				s.Menu(s.TableNode("t"), "DropTableContextMenuItem_Click");
				Assert.Null(s.TableNode("t"));
				// Neither table is left on the server, and t's node is gone from the tree.
				Assert.Empty(s.Database.GetTableList());
			}
		}

		[Fact]
		public void GridsFillTheirWidthWhenTheWindowIsResized()
		{
			using (TestDatabase s = new TestDatabase())
			{
				TableForm form = s.New();
				// A window in Normal state can be resized; the widths at 500 are compared with the
				// widths at 800.
				form.WindowState = FormWindowState.Normal;
				form.Width = 500;
				Application.DoEvents();
				DataGrid[] grids = { Ui.Get<DataGrid>(form, "gridColumns"), Ui.Get<DataGrid>(form, "gridIndexes") };
				Func<DataGrid, int> widths = g => g.TableStyles[0].GridColumnStyles.Cast<DataGridColumnStyle>().Sum(c => c.Width);
				int[] columnWidths = grids.Select(widths).ToArray(), clientWidths = grids.Select(g => g.ClientSize.Width).ToArray();
				form.Width = 800;
				Application.DoEvents();
				for (int i = 0; i < grids.Length; i++)
				{
					Assert.True(grids[i].ClientSize.Width > clientWidths[i]);
					// Whatever a grid gains in client width, its columns gain in total width: a
					// grid 280 pixels wider has column widths that sum to 280 more.
					Assert.Equal(grids[i].ClientSize.Width - clientWidths[i], widths(grids[i]) - columnWidths[i]);
				}
			}
		}

		[Fact]
		public void ExportWritesTheRowsToACsvFileThatImportReadsIntoAnEmptyCopy()
		{
			using (TestDatabase s = new TestDatabase())
			{
				s.Sql("create table t (a int, b varchar)");
				s.Sql("insert into t values (1, 'x'), (2, 'y')");
				s.Sql("create table u (a int, b varchar)");
				s.Refresh();
				string file = Path.GetTempFileName();
				string refusal = null;
				Ui.OnNextDialog(dialog =>
				{
					// The first OK has no file name and is refused; the answer for the data dialog
					// that follows, with the file and a comma, is arranged inside this one.
					Ui.Answer(DialogResult.OK, text => refusal = text);
					Ui.Get<Button>(dialog, "okButton").PerformClick();
					AnswerDataDialog(file, ",");
				});
				s.Menu(s.TableNode("t"), "ExportDataMenuItem_Click");
				Assert.Equal("File name can not be blank.", refusal);
				// The header row comes from the column names, then one line for each row in insert
				// order.
				Assert.Equal(new[] { "a,b", "1,x", "2,y" }, File.ReadAllLines(file));

				AnswerDataDialog(file, ",");
				// Import reads the same file, with its header row, into the empty table u, which
				// has matching columns.
				s.Menu(s.TableNode("u"), "ImportDataTableContextMenuItem_Click");
				Assert.Equal(new object[] { "x", "y" }, Column(s.Select("select b from u order by a"), "b"));
				File.Delete(file);
			}
		}

		[Fact]
		public void TheServersErrorsAreShown()
		{
			using (TestDatabase s = new TestDatabase())
			{
				s.Sql("create table t (a int)");
				s.Refresh();
				List<string> errors = new List<string>();

				// a statement the server refuses: the table exists already
				TableForm form = s.New();
				Ui.Get<TextBox>(form, "editTableName").Text = "t";
				Grid(form, "columns").Rows.Add("a", "int", true, null, null, false);
				Ui.Answer(DialogResult.OK, errors.Add);
				Ui.Click(form, "butCreate_Click");
				// The server refuses a second table t; the error is shown and the button still
				// reads Create, so the form did not move on.
				Assert.Equal("Create", Ui.Get<Button>(form, "butCreate").Text);

				// an empty delimiter on import
				string file = Path.GetTempFileName();
				File.WriteAllText(file, "a\n1\n");
				// An empty delimiter raises a message and nothing is imported, so t stays empty.
				AnswerDataDialog(file, "", () => Ui.Answer(DialogResult.OK, errors.Add));
				s.Menu(s.TableNode("t"), "ImportDataTableContextMenuItem_Click");
				File.Delete(file);
				Assert.Empty(s.Select("select a from t").Rows);

				// a missing table
				s.Sql("drop table t");
				Ui.OnNextDialog(dialog =>
				{
					// The confirmation is answered Yes, then the message about the missing table
					// is answered OK.
					dialog.DialogResult = DialogResult.Yes;
					Ui.Answer(DialogResult.OK, errors.Add);
				});
				s.Menu(s.TableNode("t"), "DropTableContextMenuItem_Click");
				// Three messages, one for each case, and each has some text.
				Assert.Equal(3, errors.Count);
				Assert.All(errors, e => Assert.NotEqual("", e));
			}
		}
	}
}

