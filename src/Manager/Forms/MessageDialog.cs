/*
 * Shows modal, OK-only message boxes over an owner window, captioned with the AppTitle resource
 * string: one method for errors, one for warnings.
 */
using System.Windows.Forms;

namespace Obbetec.Manager.Forms
{
	/// <summary>
	/// Message boxes titled with the application's name.
	/// </summary>
	public class MessageDialog
	{
		public static void ShowErrorMessage(IWin32Window owner, string text)
		{
			MessageBox.Show(owner, text, Obbetec.Manager.Properties.Resources.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		public static void ShowWarningMessage(IWin32Window owner, string text)
		{
			MessageBox.Show(owner, text, Obbetec.Manager.Properties.Resources.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}
	}
}
