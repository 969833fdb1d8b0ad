/*
 * Tests drive the main window's server tree by selecting nodes and calling MainForm's menu,
 * toolbar and drag-drop handlers by name. Each test checks both the tree nodes and the groups
 * written back to ObjectViewContent.xml beside the program. Start writes that file through
 * StartTests.Start, so the tree is rebuilt from a known layout. Saved reads the file back into
 * compact Index:Name:servers strings for the assertions. Message boxes are answered before the
 * action that raises them, and their texts are gathered in messages. Dispose disconnects each
 * server node's Server and closes the form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Obbetec.Data.ObbetecClient;
using Obbetec.DatabaseManager;
using Obbetec.Manager.Forms;
using Xunit;

namespace ObbetecManager.Tests
{
	/// <summary>
	/// The server tree of the main window (groups, servers, databases, Window and Help menus),
	/// driven through MainForm's own handlers against the stand-in server.
	/// </summary>
	public class ServerTreeTests : IDisposable
	{
		MainForm form;
		TreeView tree;
		/// <summary>
		/// Texts of the message boxes answered through Answer, in the order they were shown; xUnit
		/// builds a new instance for each test, so the list starts empty every time.
		/// </summary>
		List<string> messages = new List<string>();

		/// <summary>
		/// Builds one ServerGroup element in which each port becomes a Server on localhost, indexed
		/// by its position in the call. Group("A", 0, 1, 2) gives Port 1 at Index 0 and Port 2 at
		/// Index 1; a call with no ports gives an empty group.
		/// </summary>
		static string Group(string name, int index, params int[] ports)
		{
			return string.Format("<ServerGroup Name=\"{0}\" Index=\"{1}\">", name, index) + string.Concat(ports.Select((port, i) =>
				string.Format("<Server HostName=\"localhost\" Port=\"{0}\" Index=\"{1}\" ServerId=\"-1\" IpAddress=\"\" />", port, i))) + "</ServerGroup>";
		}

		void Start(params string[] groups)
		{
			// With no groups the tree file is deleted rather than written, so the window starts
			// with no saved groups; otherwise the groups are wrapped in one ObjectView root.
			form = StartTests.Start(groups.Length == 0 ? null : "<ObjectView>" + string.Concat(groups) + "</ObjectView>");
			tree = Ui.Get<TreeView>(form, "treeView");
		}

		public void Dispose()
		{
			// Every child of a group node is taken to carry a Server in its Tag; each one is
			// disconnected before the form closes, so no connection is left open for the next
			// test.
			foreach (TreeNode group in tree.Nodes)
				foreach (TreeNode server in group.Nodes)
					((Server)server.Tag).Disconnect();
			form.Close();
		}

		/// <summary>Runs a menu handler on the node, as a right click and a menu click do.</summary>
		void Menu(TreeNode node, string handler)
		{
			tree.SelectedNode = node;
			Ui.Click(form, handler);
		}

		/// <summary>Answers the next message box with the given button, keeping its text.</summary>
		void Answer(DialogResult result)
		{
			Ui.Answer(result, messages.Add);
		}

		/// <summary>Types a name into the label edit box of the tree and presses Enter.</summary>
		void TypeLabel(string text)
		{
			// Single throws unless exactly one edit box is visible, so a call made while no label
			// edit is in progress fails here instead of typing into nothing.
			TextBox box = tree.Controls.OfType<TextBox>().Single(b => b.Visible);
			box.Text = text;
			// Enter ends the label edit, and that is when the name is checked and saved, as the
			// blank-name test shows by asserting right after it.
			Ui.Call(box, "OnKeyDown", new KeyEventArgs(Keys.Enter));
		}

		/// <summary>Drops the source node on the target node.</summary>
		void Drag(TreeNode source, TreeNode target)
		{
			// Node bounds are in the tree's client coordinates while a drop carries screen
			// coordinates, hence PointToScreen. The 3 by 3 offset puts the point inside the
			// target's label, so a node at (20, 40) is dropped at client point (23, 43).
			Point point = tree.PointToScreen(target.Bounds.Location + new Size(3, 3));
			// The data object wraps the dragged TreeNode itself, and Move is both the allowed and
			// the chosen effect.
			Ui.Call(form, "objectView_DragDrop", tree, new DragEventArgs(new DataObject(source), 0, point.X, point.Y, DragDropEffects.Move, DragDropEffects.Move));
		}

		/// <summary>The groups of ObjectViewContent.xml as "Index:Name:server indexes and ports".</summary>
		static string[] Saved()
		{
			// The file is read from disk after the action, so the assertions check what was saved
			// and not only the tree. A group with Index 1, Name B and one server of Index 0 on
			// port 5 gives "1:B:0=5"; an empty group ends with its colon, as "0:Prod:".
			XmlDocument document = new XmlDocument();
			document.Load(Ui.BesideProgram("ObjectViewContent.xml"));
			return document.DocumentElement.SelectNodes("ServerGroup").Cast<XmlElement>().Select(group =>
				group.GetAttribute("Index") + ":" + group.GetAttribute("Name") + ":" + string.Join(",",
				group.SelectNodes("Server").Cast<XmlElement>().Select(s => s.GetAttribute("Index") + "=" + s.GetAttribute("Port")))).ToArray();
		}

		static Control Find(Form dialog, string name)
		{
			// Searches nested controls too and takes the first match; an absent name throws
			// IndexOutOfRangeException instead of returning null.
			return dialog.Controls.Find(name, true)[0];
		}

		[Fact]
		public void NewServerGroupRefusesABlankNameAndKeepsTheGroupAndItsNewName()
		{
			Start();
			Ui.Click(form, "NewServerGroupMenuItem_Click");
			Answer(DialogResult.OK);
			// A blank name draws the refusal answered above and leaves the node in edit mode, so
			// the next TypeLabel can still find the edit box.
			TypeLabel("");
			Assert.Equal(new[] { "Server Group name can not be blank." }, messages);
			Assert.True(tree.Nodes[0].IsEditing);
			TypeLabel("Prod");
			// The toolbar button makes a second group the same way; the saved indexes follow
			// creation order, 0 then 1.
			Ui.Click(form, "NewServerGroupToolbarButton_Click");
			TypeLabel("Test");
			Assert.Equal(new[] { "0:Prod:", "1:Test:" }, Saved());

			// Renaming keeps the group's index and position; only its name changes, in the file
			// and in the tree.
			Menu(tree.Nodes[0], "RenameServerGroupContextMenuItem_Click");
			TypeLabel("Live");
			Assert.Equal(new[] { "0:Live:", "1:Test:" }, Saved());
			Assert.Equal(new[] { "Live", "Test" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
		}

		[Fact]
		public void GroupsDraggedAndDeletedAreRenumberedAndDeletingANonEmptyGroupAsks()
		{
			Start(Group("A", 0, Ui.Port), Group("B", 1), Group("C", 2));
			// Dropping A on B puts A after B and carries its server along; the saved indexes are
			// renumbered from the new order, 0 to 2.
			Drag(tree.Nodes[0], tree.Nodes[1]);
			Assert.Equal(new[] { "0:B:", "1:A:0=" + Ui.Port, "2:C:" }, Saved());

			Answer(DialogResult.No);
			// A now sits at index 1 and holds a server, so deleting it asks; answering No leaves
			// all three groups saved.
			Menu(tree.Nodes[1], "DeleteServerGroupContextMenuItem_Click");
			Assert.Single(messages);
			Assert.Equal(3, Saved().Length);
			Answer(DialogResult.Yes);
			Menu(tree.Nodes[1], "DeleteServerGroupContextMenuItem_Click");
			// B, now at index 0, is empty and is deleted without asking. That is why three delete
			// commands showed only two messages, and C is renumbered to 0.
			Menu(tree.Nodes[0], "DeleteServerGroupContextMenuItem_Click");
			Assert.Equal(2, messages.Count);
			Assert.Equal(new[] { "0:C:" }, Saved());
		}

		[Fact]
		public void ServerRegistrationRefusesABadNameAndPortAndKeepsTheServer()
		{
			Start(Group("Prod", 0));
			Func<int> steps = Ui.Steps(
				dialog =>
				{
					// A name with a space and "!" is refused; the answer is arranged before OK is
					// pressed.
					Find(dialog, "editServerName").Text = "bad name!";
					Answer(DialogResult.OK);
					((Button)Find(dialog, "okButton")).PerformClick();
				},
				dialog =>
				{
					Find(dialog, "editServerName").Text = "localhost";
					// 70000 lies above 65535, the largest TCP port, so it is refused while the
					// name now passes.
					Find(dialog, "editPort").Text = "70000";
					Answer(DialogResult.OK);
					((Button)Find(dialog, "okButton")).PerformClick();
				},
				dialog =>
				{
					// Only the port changes in the last step. The host typed in the second step is
					// still in the box, which shows the dialog stayed open.
					Find(dialog, "editPort").Text = Ui.Port.ToString();
					((Button)Find(dialog, "okButton")).PerformClick();
				});
			Menu(tree.Nodes[0], "ServerRegistrationContextMenuItem_Click");
			// the dialog stayed open after each refusal, for the next step
			Assert.Equal(3, steps());
			Assert.Equal(2, messages.Count);
			TreeNode server = tree.Nodes[0].Nodes[0];
			Assert.Equal("localhost:" + Ui.Port, server.Text);
			// Before any connection a server node has only these two children; Cluster is added on
			// connect, as the expanding test shows.
			Assert.Equal(new[] { "Databases", "Monitor" }, server.Nodes.Cast<TreeNode>().Select(n => n.Text));
			Assert.Equal(new[] { "0:Prod:0=" + Ui.Port }, Saved());

			Ui.OnNextDialog(dialog =>
			{
				Find(dialog, "editPort").Text = "1";
				((Button)Find(dialog, "okButton")).PerformClick();
			});
			// Changing the port in Properties renames the node to host:port and rewrites the saved
			// port, while the server keeps index 0.
			Menu(server, "PropertiesServerContextMenuItem_Click");
			Assert.Equal("localhost:1", server.Text);
			Assert.Equal(new[] { "0:Prod:0=1" }, Saved());
		}

		[Fact]
		public void ServersDraggedAndRemovedAreRenumberedAndRemovingAsks()
		{
			Start(Group("A", 0, 1, 2, 3), Group("B", 1));
			Drag(tree.Nodes[0].Nodes[0], tree.Nodes[1]);
			Drag(tree.Nodes[0].Nodes[1], tree.Nodes[1].Nodes[0]);
			Assert.Equal(new[] { "0:A:0=2", "1:B:0=1,1=3" }, Saved());

			Answer(DialogResult.No);
			Menu(tree.Nodes[1].Nodes[0], "DeleteFromGroupServerContextMenuItem_Click");
			Assert.Equal(new[] { "0:A:0=2", "1:B:0=1,1=3" }, Saved());
			Answer(DialogResult.Yes);
			Menu(tree.Nodes[1].Nodes[0], "DeleteFromGroupServerContextMenuItem_Click");
			Assert.Equal(2, messages.Count);
			Assert.Equal(new[] { "0:A:0=2", "1:B:0=3" }, Saved());
			Assert.Equal(new[] { "localhost:3" }, tree.Nodes[1].Nodes.Cast<TreeNode>().Select(n => n.Text));
		}

		[Fact]
		public void UninstallingAServerWhoseNameDoesNotResolveOffersRemoval()
		{
			// The .invalid top-level domain is reserved and never resolves, so the host cannot be
			// looked up. Answering No declines the removal that is offered, and only the message
			// text is checked.
			Start(Group("Prod", 0, 1).Replace("localhost", "gone.invalid"));
			Answer(DialogResult.No);
			Menu(tree.Nodes[0].Nodes[0], "UninstallServerContextMenuItem_Click");
			Assert.Equal(new[] { Obbetec.Manager.Properties.Resources.UninstallRemoteServer }, messages);
		}

		[Fact]
		public void ExpandingAServerConnectsItAndDisconnectRemovesTheCluster()
		{
			Start(Group("Prod", 0, Ui.Port));
			TreeNode server = tree.Nodes[0].Nodes[0];
			// Expanding connects the server; the Cluster folder then lists the server itself as
			// host:port.
			server.Expand();
			Assert.True(server.IsExpanded);
			Assert.Equal(Color.Blue, server.ForeColor);
			Assert.Equal(new[] { "Databases", "Monitor", "Cluster" }, server.Nodes.Cast<TreeNode>().Select(n => n.Text));
			Assert.Equal(new[] { "localhost:" + Ui.Port }, server.Nodes[2].Nodes.Cast<TreeNode>().Select(n => n.Text));

			// Disconnecting removes the Cluster folder but keeps Databases and Monitor; Refresh
			// reconnects and adds Cluster back as the third child.
			Menu(server, "DisconnectServerContextMenuItem_Click");
			Assert.False(((Server)server.Tag).IsConnected);
			Assert.Equal(new[] { "Databases", "Monitor" }, server.Nodes.Cast<TreeNode>().Select(n => n.Text));
			Menu(server, "RefreshServerContextMenuItem_Click");
			Assert.True(((Server)server.Tag).IsConnected);
			Assert.Equal("Cluster", server.Nodes[2].Text);
		}

		[Fact]
		public void ARefusedConnectionShowsTheHostAndMessageInRedAndDoesNotExpand()
		{
			// The test expects nothing to listen on port 1, so the connection is refused. The node
			// turns red, its text becomes the host followed by the error in parentheses, and the
			// expansion is cancelled.
			Start(Group("Prod", 0, 1));
			TreeNode server = tree.Nodes[0].Nodes[0];
			server.Expand();
			Assert.False(server.IsExpanded);
			Assert.Equal(Color.Red, server.ForeColor);
			Assert.Matches(@"^localhost \(.+\)$", server.Text);
		}

		[Fact]
		public void DatabasesAreCreatedShownExpandedAndDropped()
		{
			Start(Group("Prod", 0, Ui.Port));
			TreeNode server = tree.Nodes[0].Nodes[0];
			server.Expand();
			TreeNode databases = server.Nodes[0];
			// Taking the tick count modulo 100000 keeps the name short and varies it between runs;
			// a count of 1234567 gives "tree34567".
			string name = "tree" + Environment.TickCount % 100000;
			Func<int> steps = Ui.Steps(
				dialog =>
				{
					// The first OK, with the name left blank, is refused and the dialog stays open
					// for the second step, which types the name.
					Answer(DialogResult.OK);
					((Button)Find(dialog, "btnOk")).PerformClick();
				},
				dialog =>
				{
					Find(dialog, "editDatabaseName").Text = name;
					((Button)Find(dialog, "btnOk")).PerformClick();
				});
			Menu(databases, "CreateDatabaseGroupContextMenuItem_Click");
			Assert.Equal(2, steps());
			Assert.Equal(new[] { "Database name can not be blank" }, messages);
			TreeNode database = databases.Nodes.Cast<TreeNode>().Single(n => n.Text == name);
			Ui.OnNextDialog(dialog =>
			{
				Answer(DialogResult.OK);
				Find(dialog, "editDatabaseName").Text = name;
				((Button)Find(dialog, "btnOk")).PerformClick();
			});
			// Creating the same name again fails on the server; the error is shown and the tree
			// still holds a single node of that name.
			Menu(databases, "CreateDatabaseGroupContextMenuItem_Click");
			Assert.StartsWith("Error creating database.", messages[1]);
			Assert.Single(databases.Nodes.Cast<TreeNode>(), n => n.Text == name);

			string[] shown = null;
			Ui.OnNextDialog(dialog =>
			{
				// Each entry is "ReadOnly Text", so all three boxes must be read-only and must
				// show the Database object's name, path and locale.
				shown = new[] { "editDatabaseName", "editPath", "editLocale" }.Select(box => ((TextBox)Find(dialog, box)).ReadOnly + " " + Find(dialog, box).Text).ToArray();
				dialog.DialogResult = DialogResult.Cancel;
			});
			Menu(database, "PropertiesDatabaseContextMenuItem_Click");
			Database db = (Database)database.Tag;
			Assert.Equal(new[] { "True " + name, "True " + db.Path, "True " + db.Locale }, shown);

			// The table and procedure are made over the server's own connection, bypassing the
			// tree. The database node is therefore collapsed and expanded to reload its folders;
			// Nodes[0] is Tables and Nodes[1] holds the procedure.
			ObbetecConnection connection = ((Server)server.Tag).Connection_v2;
			new ObbetecCommand("create table " + name + ".items (id int)", connection).ExecuteNonQuery();
			new ObbetecCommand("create procedure " + name + ".touch() language sql as $$ select 1 $$", connection).ExecuteNonQuery();
			database.Collapse();
			database.Expand();
			TreeNode tables = database.Nodes[0];
			Assert.Equal(new[] { "items" }, tables.Nodes.Cast<TreeNode>().Select(n => n.Text));
			Assert.Equal(new[] { "touch" }, database.Nodes[1].Nodes.Cast<TreeNode>().Select(n => n.Text));
			tables.Expand();
			// The Tables folder shows the open-folder image while expanded and the closed one
			// after collapsing.
			int openImage = tables.ImageIndex;
			tables.Collapse();
			Assert.Equal(new[] { MainForm.FolderOpenImageIndex, MainForm.FolderClosedImageIndex }, new[] { openImage, tables.ImageIndex });

			Answer(DialogResult.No);
			Menu(database, "DropDatabaseContextMenuItem_Click");
			Assert.Contains(database, databases.Nodes.Cast<TreeNode>());
			Answer(DialogResult.Yes);
			Menu(database, "DropDatabaseContextMenuItem_Click");
			// Four messages in all: the blank-name refusal, the create error and the two drop
			// confirmations, of which only the Yes removes the node.
			Assert.Equal(4, messages.Count);
			Assert.DoesNotContain(database, databases.Nodes.Cast<TreeNode>());
			// Refreshing re-reads the list from the server, so the name's absence shows the drop
			// took place there too.
			Menu(databases, "RefreshDatabaseGroupContextMenuItem_Click");
			Assert.DoesNotContain(name, databases.Nodes.Cast<TreeNode>().Select(n => n.Text));
		}

		[Fact]
		public void AboutShowsTheTitleAndVersion()
		{
			Start();
			string[] shown = null;
			Ui.OnNextDialog(dialog =>
			{
				shown = new[] { dialog.Text, Find(dialog, "appTitle").Text, Find(dialog, "version").Text };
				((Button)Find(dialog, "okButton")).PerformClick();
			});
			Ui.Click(form, "AboutMenuItem_Click");
			// The dialog title and appTitle both show the window's name, and the version shown is
			// the assembly's informational version.
			Assert.Equal(new[] { "Obbetec Server Manager", "Obbetec Server Manager", typeof(MainForm).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion }, shown);
		}

		[Fact]
		public void CloseWindowAndCloseAllWindowsCloseTheWindows()
		{
			Start();
			Form[] windows = Enumerable.Range(0, 3).Select(i => new Form { MdiParent = form }).ToArray();
			foreach (Form window in windows)
				window.Show();
			// Of three MDI children, Close Window closes one; Close All closes the rest, and every
			// one of the three ends disposed.
			Ui.Click(form, "CloseWindowMenuItem_Click");
			Assert.Equal(2, form.MdiChildren.Length);
			Ui.Click(form, "CloseAllWindowsMenuItem_Click");
			Assert.Empty(form.MdiChildren);
			Assert.True(windows.All(w => w.IsDisposed));
		}

		[Fact]
		public void HelpContentsHandsTheHelpFileToTheViewer()
		{
			string folder = Path.Combine(Path.GetTempPath(), "help-viewer-" + Ui.Port);
			Directory.CreateDirectory(folder);
			string viewer = Path.Combine(folder, "viewer"), record = Path.Combine(folder, "record");
			File.Delete(record);
			// The viewer script writes its working directory and its arguments to a temporary
			// file, then renames it. The record therefore appears complete at once and is never
			// read half-written.
			File.WriteAllText(viewer, "#!/bin/sh\n{ pwd; echo \"$@\"; } > " + record + ".tmp && mv " + record + ".tmp " + record + "\n");
			// chmod marks the script executable so it can be started as a program.
			System.Diagnostics.Process.Start("chmod", "+x " + viewer).WaitForExit();
			string current = Environment.CurrentDirectory;
			// started as the README says: from the program's folder
			Environment.CurrentDirectory = Path.GetDirectoryName(new Uri(typeof(MainForm).Assembly.CodeBase).LocalPath);
			// The test relies on the help viewer being taken from MONO_HELP_VIEWER. The variable
			// and the current directory are both restored in finally, so other tests see neither.
			Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", viewer);
			try
			{
				Start();
				Ui.Click(form, "HelpContentsMenuItem_Click");
				Ui.WaitFor(() => File.Exists(record));
				string[] lines = File.ReadAllLines(record);
				// The first record line is the viewer's working directory and the second its
				// arguments: only the help file name, which must exist in that directory.
				Assert.Equal("obbetec-manager.chm", lines[1]);
				Assert.True(File.Exists(Path.Combine(lines[0], lines[1])));
			}
			finally
			{
				Environment.CurrentDirectory = current;
				Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", null);
			}
		}
	}
}
