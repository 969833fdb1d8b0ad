/*
 * Drives the main window's monitor and cluster windows against the running test server: the
 * session list, the current activity figures and the Alter Cluster dialog. Every test starts a
 * MainForm from tree XML, and connects through Connect. It then opens windows with DoubleClick,
 * which selects a tree node, calls the double-click handler and returns the active MDI child.
 * Child<T> finds a server's folder by the type of its node Tag, and Item finds a list row by its
 * first column. Each test closes the main window in finally, and the cluster test also puts both
 * servers back as single-server clusters.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Obbetec.DatabaseManager;
using Obbetec.Manager.Forms;
using Xunit;

namespace ObbetecManager.Tests
{
	public class MonitorTests
	{
		/// <summary>Opens the main window on the test server and connects it from its context menu.</summary>
		static TreeNode Connect(MainForm main)
		{
			// The first server of the first group; QueryTests.Tree makes it the test server at
			// Ui.Port, and the cluster test adds its second server after it.
			TreeNode server = Ui.Get<TreeView>(main, "treeView").Nodes[0].Nodes[0];
			Select(main, server);
			// The handler is called by its name, not through the context menu, so no menu has to
			// be shown.
			Ui.Click(main, "ConnectServerContextMenuItem_Click");
			return server;
		}

		static void Select(MainForm main, TreeNode node)
		{
			Ui.Get<TreeView>(main, "treeView").SelectedNode = node;
		}

		static Form DoubleClick(MainForm main, TreeNode node)
		{
			Select(main, node);
			Ui.Click(main, "TreeView_DoubleClick");
			// Pumps pending messages so that the window the handler opened is in place before
			// ActiveMdiChild is read.
			Application.DoEvents();
			return main.ActiveMdiChild;
		}

		static TreeNode Child<T>(TreeNode node)
		{
			// First throws when no child has a Tag of type T, so a server without that folder
			// fails the test there.
			return node.Nodes.Cast<TreeNode>().First(child => child.Tag is T);
		}

		static ListViewItem Item(ListView list, string text)
		{
			// Null when no row has that first-column text; the filter test uses this to show that
			// a session is absent.
			return list.Items.Cast<ListViewItem>().FirstOrDefault(item => item.Text == text);
		}

		[Fact]
		public void SessionsShowTheQueryWindowsSessionWithDetailsFilterAndF5()
		{
			Ui.InstallProgramFiles();
			MainForm main = StartTests.Start(QueryTests.Tree("localhost"));
			try
			{
				TreeNode server = Connect(main);
				QueryForm query = QueryTests.Open(main);
				// The backend process id of the query window's connection is the key the session
				// list shows in its first column.
				QueryTests.Run(query, "select pg_backend_pid()");
				string id = QueryTests.Results(query).Rows[0][0].ToString();

				TreeNode instance = Child<InstanceGroup>(server).Nodes[0];
				// The same session is looked up twice: through the Monitor folder's first node
				// (server-wide) and through the cluster instance's first node.
				foreach (TreeNode node in new[] { Child<Monitor>(server).Nodes[0], instance.Nodes[0] })
				{
					Form sessions = DoubleClick(main, node);
					Assert.IsType<SessionListForm>(sessions);
					ListView list = Ui.Get<ListView>(sessions, "lvSessions");
					// The second column holds the session's state.
					Assert.Equal("Pending", Item(list, id).SubItems[1].Text);
					Item(list, id).Selected = true;
					Assert.Equal(id, Ui.Get<Label>(sessions, "laSessionID").Text);
					Assert.Equal("select pg_backend_pid()", Ui.Get<TextBox>(sessions, "txtSql").Text);
				}
				// After the loop the active window is the one opened from the instance node, so
				// its title carries the instance's name.
				Assert.Equal("Sessions [localhost-" + instance.Text + "]", main.ActiveMdiChild.Text);

				// The View items filter by running state; All brings every session back.
				Form form = main.ActiveMdiChild;
				ListView sessionList = Ui.Get<ListView>(form, "lvSessions");
				Ui.Click(form, "miViewPending_Click");
				Assert.Null(Item(sessionList, id));
				// The Pending filter must hide every Pending row, not only this session's.
				Assert.DoesNotContain(sessionList.Items.Cast<ListViewItem>(), item => item.SubItems[1].Text == "Pending");
				Ui.Click(form, "miViewAllTransactions_Click");
				Assert.NotNull(Item(sessionList, id));

				// F5 lists a session opened since.
				QueryForm second = QueryTests.Open(main);
				QueryTests.Run(second, "select pg_backend_pid()");
				string secondId = QueryTests.Results(second).Rows[0][0].ToString();
				// The KeyDown handler is called with an F5 key event, as a key press in the list
				// would raise it.
				Ui.Call(form, "lvSessions_KeyDown", sessionList, new KeyEventArgs(Keys.F5));
				Assert.NotNull(Item(sessionList, secondId));

				// The server-wide details of a session that has ended since are the defaults.
				Session ended = Ui.Get<SessionList>(DoubleClick(main, Child<Monitor>(server).Nodes[0]), "_sessions").SessionByID(id);
				query.Close();
				Ui.WaitFor(() => ended.SessionInfo().sessionID == null);
			}
			finally
			{
				main.Close();
			}
		}

		static string[] Groups(ListView list)
		{
			// Bold rows are the group headers of the parameter list, returned in list order.
			return list.Items.Cast<ListViewItem>().Where(item => item.Font.Bold).Select(item => item.Text).ToArray();
		}

		static long Inserted(ListView list)
		{
			// The figure is in the second column. A missing row throws NullReferenceException, and
			// a non-integer throws FormatException.
			return long.Parse(Item(list, "Number of inserted rows per second").SubItems[1].Text);
		}

		[Fact]
		public void CurrentActivityShowsTheGroupsAndLargerInsertFiguresOnRefresh()
		{
			Ui.InstallProgramFiles();
			MainForm main = StartTests.Start(QueryTests.Tree("localhost"));
			try
			{
				TreeNode server = Connect(main);
				QueryForm query = QueryTests.Open(main);
				QueryTests.Run(query, "drop schema if exists qact cascade; create schema qact; create table qact.t (id int)");

				TreeNode activity = Child<Monitor>(server).Nodes[1];
				Form form = DoubleClick(main, activity);
				Assert.Equal("Current activity [localhost]", form.Text);
				ListView list = Ui.Get<ListView>(form, "lvParameters");
				Assert.Equal(new[] { "Tables Activity", "Transactions Activity" }, Groups(list));
				long before = Inserted(list);

				QueryTests.Run(query, "insert into qact.t select generate_series(1, 50)");
				query.Close();
				// Each poll clicks Refresh before reading, so the test passes as soon as a refresh
				// shows at least 50 more inserted rows than before the insert.
				Ui.WaitFor(() =>
				{
					Ui.Click(form, "btnRefresh_Click");
					return Inserted(list) >= before + 50;
				});

				// Double-clicking again brings the same window forward.
				DoubleClick(main, Child<InstanceGroup>(server).Nodes[0].Nodes[1]);
				Assert.Same(form, DoubleClick(main, activity));
				Assert.Equal(2, main.MdiChildren.OfType<ActivityForm2>().Count());

				Form instance = main.MdiChildren.OfType<ActivityForm2>().First(child => child != form);
				// The instance window lists seven groups, while the server-wide window lists only
				// two.
				Assert.Equal(new[] { "Tables Activity", "Transactions Activity", "Transaction Log Activity", "Locks Activity",
					"Cache Manager Activity", "Network Activity", "Process Activity" }, Groups(Ui.Get<ListView>(instance, "lvParameters")));
				Assert.Contains(Ui.Get<ListView>(instance, "lvParameters").Items.Cast<ListViewItem>(),
					item => item.Text == "Number of connections on the process" && long.Parse(item.SubItems[1].Text) > 0);
			}
			finally
			{
				main.Close();
			}
		}

		/// <summary>Selects the server in one of ClusterForm's lists and moves it with the button.</summary>
		static void Move(Form dialog, string list, string server, string button)
		{
			ListBox box = Ui.Get<ListBox>(dialog, list);
			// IndexOf gives -1 when the server is not in the list, which leaves nothing selected,
			// so the button then has nothing to move.
			box.SelectedIndex = box.Items.Cast<object>().Select(item => item.ToString()).ToList().IndexOf(server);
			Ui.Click(dialog, button);
		}

		static string[] Texts(TreeNode node)
		{
			return node.Nodes.Cast<TreeNode>().Select(child => child.Text).ToArray();
		}

		[Fact]
		public void AlterClusterAddsAndDropsASecondServer()
		{
			Ui.InstallProgramFiles();
			MainForm main = StartTests.Start(QueryTests.Tree("localhost").Replace("</ServerGroup>",
				"<Server HostName=\"localhost\" Port=\"" + Ui.Port2 + "\" Index=\"1\" ServerId=\"-1\" IpAddress=\"\" /></ServerGroup>"));
			// Server entries are listed as "host:port", the form the lists and tree nodes use.
			string own = "localhost:" + Ui.Port, other = "localhost:" + Ui.Port2;
			// Opened before try so that the finally block can use it to reset the cluster.
			QueryForm query = QueryTests.Open(main);
			try
			{
				// Alter Cluster adds the second server; both Cluster nodes list both at once.
				TreeNode server = Connect(main);
				TreeNode cluster = Child<InstanceGroup>(server);
				Select(main, cluster);
				// The step acts on the dialog opened by the click below: it moves the second
				// server into the cluster and applies.
				Ui.Steps(dialog =>
				{
					Move(dialog, "availableServersList", other, "buttonAdd_Click");
					Ui.Get<Button>(dialog, "buttonAlter").PerformClick();
				});
				Ui.Click(main, "AlterClusterContextMenuItem_Click");
				Assert.Equal(new[] { own, other }, Texts(cluster));
				// The second server's own tree node, connected so that its Cluster folder can be
				// read too.
				TreeNode second = Ui.Get<TreeView>(main, "treeView").Nodes[0].Nodes[1];
				Select(main, second);
				Ui.Click(main, "ConnectServerContextMenuItem_Click");
				Assert.Equal(new[] { own, other }, Texts(Child<InstanceGroup>(second)));

				Select(main, cluster.Nodes[1]);
				string endpoint = null;
				// The properties dialog is only read and then cancelled, so nothing changes.
				Ui.OnNextDialog(dialog =>
				{
					endpoint = Ui.Get<TextBox>(dialog, "editEndPoint").Text;
					dialog.DialogResult = DialogResult.Cancel;
				});
				Ui.Click(main, "PropertiesClusterInstanceContextMenuItem_Click");
				Assert.Equal(other, endpoint);

				// Dropping the server's own instance is refused and the dialog stays open; then the
				// second server is dropped and is left a cluster of its own.
				string refusal = null;
				Select(main, cluster);
				Func<int> steps = Ui.Steps(
					dialog =>
					{
						// Removing the server's own instance is refused. The message box is
						// answered OK and its text kept, and the dialog stays open for the second
						// step.
						Move(dialog, "clusterServersList", own, "buttonRemove_Click");
						Ui.Answer(DialogResult.OK, text => refusal = text);
						Ui.Get<Button>(dialog, "buttonAlter").PerformClick();
					},
					dialog =>
					{
						// The first step left the own server in the available list, so it is moved
						// back before the second server is removed.
						Move(dialog, "availableServersList", own, "buttonAdd_Click");
						Move(dialog, "clusterServersList", other, "buttonRemove_Click");
						Ui.Get<Button>(dialog, "buttonAlter").PerformClick();
					});
				Ui.Click(main, "AlterClusterContextMenuItem_Click");
				// Two steps ran, which the test takes to mean the dialog was not closed by the
				// refusal.
				Assert.Equal(2, steps());
				Assert.Contains("cannot be dropped", refusal);
				Assert.Equal(new[] { own }, Texts(cluster));
				Select(main, second);
				Ui.Click(main, "RefreshServerContextMenuItem_Click");
				// The second server needs a refresh before its Cluster folder shows that it now
				// stands alone.
				Assert.Equal(new[] { other }, Texts(Child<InstanceGroup>(second)));

				// Added again, the second server is stopped and then dropped all the same.
				Select(main, cluster);
				Ui.Steps(dialog =>
				{
					Move(dialog, "availableServersList", other, "buttonAdd_Click");
					Ui.Get<Button>(dialog, "buttonAlter").PerformClick();
				});
				Ui.Click(main, "AlterClusterContextMenuItem_Click");
				Process.Start(InstallTests.Script(), "stop " + Ui.Port2).WaitForExit();
				Select(main, cluster);
				Ui.Steps(dialog =>
				{
					Move(dialog, "clusterServersList", other, "buttonRemove_Click");
					Ui.Get<Button>(dialog, "buttonAlter").PerformClick();
				});
				Ui.Click(main, "AlterClusterContextMenuItem_Click");
				Assert.Equal(new[] { own }, Texts(cluster));
			}
			finally
			{
				// Restarts the second server, drops every instance that is not current on the test
				// server, and sends the second server an instance list naming only itself. For an
				// endpoint "localhost:P" the JSON sent is [{"id": 0, "endpoint": "localhost:P"}],
				// since the doubled braces in the format string become single braces.
				Process.Start(InstallTests.Script(), "start " + Ui.Port2).WaitForExit();
				QueryTests.Run(query, "select system.drop_instance(id) from system.instances where current = 0");
				QueryTests.Run(query, string.Format("select system.send_instances('{0}', '[{{\"id\": 0, \"endpoint\": \"{0}\"}}]')", other));
				main.Close();
			}
		}
	}
}
