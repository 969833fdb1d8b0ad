using System.Windows.Forms;
using Obbetec.Manager.Forms;
using Obbetec.Manager.Server;

namespace Obbetec.DatabaseManager
{
	/// <summary>
	/// Values and helpers shared by the forms of the manager.
	/// </summary>
	public class Globals
	{
		public static string AppName
		{
			get {return Obbetec.Manager.Properties.Resources.AppTitle;}
		}

		public static int DefaultPortNumber
		{
			get {return ServerClass.DefaultPort;}
		}

		public static int DefaultDatabaseLocale
		{
			get {return 0;}
		}

		public static string SqlSyntaxFileName
		{
			get {return Application.StartupPath + "\\Syntax.SQL.xml";}
		}

		public static void ShowWarningMessage(IWin32Window owner, string text)
		{
			MessageDialog.ShowWarningMessage(owner, text);
		}

		public static void ShowErrorMessage(IWin32Window owner, string text)
		{
			MessageDialog.ShowErrorMessage(owner, text);
		}

		/// <summary>
		/// Moves the selected item of one list to the end of the other.
		/// </summary>
		public static void MoveColumn(ListBox from, ListBox to)
		{
			int idx = from.SelectedIndex;
			if(idx != -1)
			{
				object column = from.Items[idx];
				from.Items.RemoveAt(idx);
				to.Items.Add(column);
			}
		}

		/// <summary>
		/// Adds the Databases folder under a server node.
		/// </summary>
		public static void MakeServerObjectStructure(MainForm form, TreeNode serverNode, int imageIndex)
		{
			serverNode.Nodes.Add(MakeFolderNode("Databases", new DatabaseGroup(), form.databaseGroupContextMenu, imageIndex));
		}

		/// <summary>
		/// Adds the Tables and Procedures folders under a database node.
		/// </summary>
		public static void MakeDatabaseObjectStructure(MainForm form, TreeNode databaseNode, int imageIndex)
		{
			databaseNode.Nodes.Add(MakeFolderNode("Tables", new TableGroup(), form.tableGroupContextMenu, imageIndex));
			databaseNode.Nodes.Add(MakeFolderNode("Procedures", new ProcedureGroup(), form.procedureGroupContextMenu, imageIndex));
		}

		private static TreeNode MakeFolderNode(string text, object tag, ContextMenu menu, int imageIndex)
		{
			TreeNode node = new TreeNode(text, imageIndex, imageIndex);
			node.Tag = tag;
			node.ContextMenu = menu;
			return node;
		}
	}
}
