using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using CristiPotlog.Controls;
using Microsoft.Win32;
using Obbetec.DatabaseManager;
using Obbetec.Manager.Forms;
using Obbetec.Manager.Properties;
using Xunit;

namespace ObbetecManager.Tests
{
	/// <summary>
	/// The Server Installation Wizard and Uninstall Server as MainForm runs them, with the
	/// stand-in server executable (stubs/obbetec-server) in Mono's registry; run as root.
	/// </summary>
	public class InstallTests
	{
		/// <summary>The first of the two ports the installed servers get, the test run's own.</summary>
		static readonly int InstallPort = Ui.Port + 1000;

		[DllImport("libc", SetLastError = true)]
		static extern int seteuid(int euid);

		/// <summary>HKLM\Obbetec "Obbetec.Server", the server executable the wizards run (null: none).</summary>
		static string Executable
		{
			get { return (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\Obbetec", "Obbetec.Server", null); }
			set
			{
				using (RegistryKey key = Registry.LocalMachine.CreateSubKey("Obbetec"))
					if (value != null)
						key.SetValue("Obbetec.Server", value);
					else
						key.DeleteValue("Obbetec.Server", false);
			}
		}

		/// <summary>
		/// The keys the tests may make that are not there yet, to be deleted at the end (Mono makes
		/// HKLM\software itself whenever it is opened).
		/// </summary>
		static string[] MissingKeys()
		{
			return new[] { "Obbetec", @"software\obbetec", @"software\obbetec\nodes" }
				.Where(key => Registry.LocalMachine.OpenSubKey(key) == null).ToArray();
		}

		static void Restore(string executable, string[] missing)
		{
			Executable = executable;
			foreach (string key in missing)
				Registry.LocalMachine.DeleteSubKeyTree(key, false);
		}

		internal static string Script()
		{
			string dir = Path.GetDirectoryName(new Uri(typeof(InstallTests).Assembly.CodeBase).LocalPath);
			while (!File.Exists(Path.Combine(dir, "stubs/obbetec-server")))
				dir = Path.GetDirectoryName(dir);
			return Path.Combine(dir, "stubs/obbetec-server");
		}

		static string Node(int id)
		{
			return string.Format(@"software\obbetec\nodes\[{0}]", id);
		}

		/// <summary>
		/// Answers the next dialog that opens and keeps what it ends on in text[0]: a wizard gets its
		/// settings, Finish, and OK on its finish page (its title and text are kept); any other dialog
		/// (a message box) is closed with Cancel (its text is kept).
		/// </summary>
		static void Answer(string[] text, Action<Form> settings = null)
		{
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && f.DialogResult == DialogResult.None);
				if (dialog == null)
					return;
				timer.Dispose();
				Wizard wizard = dialog.Controls.OfType<Wizard>().FirstOrDefault();
				if (wizard == null)
				{
					text[0] = Ui.MessageText(dialog);
					dialog.DialogResult = DialogResult.Cancel;
					return;
				}
				WizardPage page = Ui.Get<WizardPage>(dialog, "finishPage");
				if (settings != null)
					settings(dialog);
				wizard.Next();
				for (DateTime end = DateTime.Now.AddSeconds(60); wizard.SelectedPage != page && DateTime.Now < end; )
				{
					Application.DoEvents();
					System.Threading.Thread.Sleep(20);
				}
				text[0] = wizard.SelectedPage == page ? page.Title + ": " + page.Description : "not finished";
				if (wizard.SelectedPage == page)
					wizard.Next();
				else
					dialog.DialogResult = DialogResult.Cancel;
			};
			timer.Start();
		}

		static bool Answers(int port)
		{
			try
			{
				new TcpClient("127.0.0.1", port).Close();
				return true;
			}
			catch (SocketException)
			{
				return false;
			}
		}

		[Fact]
		public void InstallAddsANodeThatConnectsAndUninstallTakesItAway()
		{
			string executable = Executable;
			string[] missing = MissingKeys();
			Executable = Script();
			MainForm form = StartTests.Start("<ObjectView><ServerGroup Name=\"Local\" Index=\"0\" /></ObjectView>");
			int[] ids = { -1, -1, -1 };
			try
			{
				TreeNode group = Ui.Get<TreeView>(form, "treeView").Nodes[0];
				string[] finish = new string[1];
				// two servers, as nodes [a] and [b] with a < b
				for (int i = 0; i < 2; i++)
				{
					Answer(finish, dialog =>
					{
						Ui.Get<TextBox>(dialog, "editHostName").Text = "localhost";
						Ui.Get<TextBox>(dialog, "editPort").Text = (InstallPort + i).ToString();
						ids[i] = Convert.ToInt32(Ui.Get<TextBox>(dialog, "editServerId").Text);
					});
					Ui.Call(form, "RunServerInstallationWizard", group);
					Assert.StartsWith("Installation Complete", finish[0]);
					Assert.Equal("localhost:" + (InstallPort + i), group.Nodes[i].Text);
					Assert.Equal("127.0.0.1:" + (InstallPort + i), Registry.LocalMachine.OpenSubKey(Node(ids[i]) + @"\net").GetValue("endpoint"));
				}
				Assert.True((bool)Ui.Call(form, "ConnectToServer", group.Nodes[0]));

				// an install with a blank port is refused and leaves no node
				Answer(finish, dialog =>
				{
					Ui.Get<TextBox>(dialog, "editPort").Text = "";
					ids[2] = Convert.ToInt32(Ui.Get<TextBox>(dialog, "editServerId").Text);
				});
				Ui.Call(form, "RunServerInstallationWizard", group);
				Assert.StartsWith("Installation Failed", finish[0]);
				Assert.Null(Registry.LocalMachine.OpenSubKey(Node(ids[2])));

				// the second is still found installed here once the first is gone
				TreeNode[] nodes = group.Nodes.Cast<TreeNode>().ToArray();
				for (int i = 0; i < 2; i++)
				{
					Answer(finish);
					Ui.Call(form, "UninstallServer", nodes[i]);
					Assert.StartsWith("Uninstallation Complete", finish[0]);
					Assert.Null(nodes[i].TreeView);
					Assert.Null(Registry.LocalMachine.OpenSubKey(Node(ids[i])));
					Assert.False(Answers(InstallPort + i));
				}
			}
			finally
			{
				form.Close();
				for (int i = 0; i < 2; i++)
					if (ids[i] >= 0 && Registry.LocalMachine.OpenSubKey(Node(ids[i])) != null)
						Process.Start(Script(), string.Format("-startup/instance={0} -startup/console=1 -startup/mode=2", ids[i])).WaitForExit();
				if (ids[2] >= 0)
					Registry.LocalMachine.DeleteSubKeyTree(Node(ids[2]), false);
				Restore(executable, missing);
			}
		}

		[Fact]
		public void RefusalsWithoutExecutableRemoteServerOrAdministrator()
		{
			string executable = Executable;
			string[] missing = MissingKeys();
			Executable = null;
			MainForm form = StartTests.Start("<ObjectView><ServerGroup Name=\"Local\" Index=\"0\">" +
				"<Server HostName=\"localhost\" Port=\"" + Ui.Port + "\" Index=\"0\" ServerId=\"-1\" IpAddress=\"\" />" +
				"</ServerGroup></ObjectView>");
			int id = new ServerInstallWizard().ServerId;
			try
			{
				TreeNode group = Ui.Get<TreeView>(form, "treeView").Nodes[0];
				TreeNode node = group.Nodes[0];
				string[] text = new string[1];
				// not installed here: only removal from the group is offered (and declined)
				Answer(text);
				Ui.Call(form, "UninstallServer", node);
				Assert.Equal(Resources.UninstallRemoteServer, text[0]);

				Answer(text);
				Ui.Call(form, "RunServerInstallationWizard", group);
				Assert.Equal("Installation Failed: Unknown path to the server executable.", text[0]);
				Assert.Null(Registry.LocalMachine.OpenSubKey(Node(id)));

				// the same server as if installed here as node [id]
				using (RegistryKey net = Registry.LocalMachine.CreateSubKey(Node(id) + @"\net"))
					net.SetValue("endpoint", "127.0.0.1:" + Ui.Port);
				Answer(text);
				Ui.Call(form, "UninstallServer", node);
				Assert.Equal("Uninstallation Failed: Unknown path to the server executable.", text[0]);
				// the executable refuses it (the server was registered by hand: no node id), and the node stays
				Executable = Script();
				Answer(text);
				Ui.Call(form, "UninstallServer", node);
				Assert.StartsWith("Uninstallation Failed: obbetec-server: no endpoint", text[0]);
				// an executable path that names no file
				Executable = Script() + ".missing";
				Answer(text);
				Ui.Call(form, "UninstallServer", node);
				Assert.StartsWith("Uninstallation Failed: ", text[0]);

				// run by a user who is not root (effective uid nobody), neither wizard opens
				Assert.Equal(0, seteuid(65534));
				Answer(text);
				Ui.Call(form, "RunServerInstallationWizard", group);
				Assert.Equal(Resources.NotAdministrator, text[0]);
				Answer(text);
				Ui.Call(form, "UninstallServer", node);
				Assert.Equal(Resources.NotAdministrator, text[0]);
				Assert.Equal(new[] { node }, group.Nodes.Cast<TreeNode>());
			}
			finally
			{
				seteuid(0);
				form.Close();
				Registry.LocalMachine.DeleteSubKeyTree(Node(id), false);
				Restore(executable, missing);
			}
		}
	}
}
