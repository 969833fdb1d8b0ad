/*
 * Static helpers for WinForms toolbars: one disables every toolbar button, the other shows or
 * hides a toolbar and mirrors that in a menu check mark.
 */
using System.Windows.Forms;

namespace Obbetec.DatabaseManager
{
	/// <summary>
	/// Utility for toolbars
	/// </summary>
	public class ToolBarUtils
	{
		public ToolBarUtils()
		{
		}
		public static void DisableAllButtons(ToolBar toolBar)
		{
			foreach (ToolBarButton button in toolBar.Buttons)
			{
				button.Enabled = false;
			}
		}
		public static void ShowToolBar(Control toolBar, MenuItem menuItem, bool show)
		{
			toolBar.Visible = show;
			// Copies Visible back rather than show, so while a parent is hidden the check mark
			// stays clear even when show is true.
			menuItem.Checked = toolBar.Visible;
		}
	}
}
