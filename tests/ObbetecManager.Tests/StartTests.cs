/*
 * Opens the main window the way the program starts it, on a tree file written for the test, and
 * checks the tree it builds and the window and splitter settings it keeps across Exit.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Obbetec.DatabaseManager;
using Obbetec.Manager.Forms;
using Xunit;

namespace ObbetecManager.Tests
{
	public class StartTests
	{
		/// <summary>Opens the main window as TheApp.Main does, on the given tree file.</summary>
		public static MainForm Start(string objectViewContent)
		{
			// A null content deletes the file named by ObjectViewContent.FileName, so the window
			// starts with no saved groups.
			if (objectViewContent == null)
				File.Delete(ObjectViewContent.FileName);
			else
				File.WriteAllText(Ui.BesideProgram("ObjectViewContent.xml"), objectViewContent);
			MainForm form = new MainForm();
			form.Show();
			// DoEvents runs the queued window messages, so the form has loaded its tree before it
			// is returned.
			Application.DoEvents();
			return form;
		}

		[Fact]
		public void StartBuildsTheTreeFromTheFileBesideTheProgram()
		{
			MainForm form = Start("<ObjectView><ServerGroup Name=\"Prod\" Index=\"0\">" +
				"<Server HostName=\"localhost\" Port=\"5990\" Index=\"0\" ServerId=\"-1\" IpAddress=\"\" /></ServerGroup>" +
				"<ServerGroup Name=\"Test\" Index=\"1\" /></ObjectView>");
			try
			{
				TreeView tree = Ui.Get<TreeView>(form, "treeView");
				Assert.Equal(new[] { "Prod", "Test" }, new[] { tree.Nodes[0].Text, tree.Nodes[1].Text });
				TreeNode server = tree.Nodes[0].Nodes[0];
				Assert.Equal("localhost:5990", server.Text);
				// The first child of a server node carries a DatabaseGroup; the second is the
				// Monitor folder, with Sessions and Current activity under it.
				Assert.IsType<DatabaseGroup>(server.Nodes[0].Tag);
				Assert.Equal("Monitor", server.Nodes[1].Text);
				Assert.Equal(new[] { "Sessions", "Current activity" }, new[] { server.Nodes[1].Nodes[0].Text, server.Nodes[1].Nodes[1].Text });
				Assert.Equal("Obbetec Server Manager", form.Text);
			}
			finally
			{
				form.Close();
			}
		}

		[Fact]
		public void ExitKeepsTheWindowAndSplitterSettings()
		{
			MainForm form = Start(null);
			form.WindowState = FormWindowState.Normal;
			form.Bounds = new Rectangle(40, 30, 640, 480);
			Ui.Get<Splitter>(form, "splitter").SplitPosition = 230;
			Ui.Click(form, "ExitMenuItem_Click");
			Assert.False(form.Visible);

			// Start(null) deletes only the tree file, so the bounds and splitter position saved by
			// Exit are read back by the new window.
			form = Start(null);
			try
			{
				Assert.Equal(new Size(640, 480), form.Size);
				Assert.Equal(new Point(40, 30), form.Location);
				Assert.Equal(230, Ui.Get<Splitter>(form, "splitter").SplitPosition);
			}
			finally
			{
				form.Close();
			}
		}
	}
}
