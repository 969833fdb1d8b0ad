using System.Windows.Forms;

namespace Obbetec.Manager.Forms
{
	/// <summary>
	/// The base of the manager's dialogs: a fixed dialog centred on its owner, with no minimize or
	/// maximize box, not shown in the taskbar.
	/// </summary>
	public class BaseDialog : Form
	{
		public BaseDialog()
		{
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
		}

		/// <summary>
		/// Selects the whole text of the box and gives it the focus, so a refused value can be
		/// typed again.
		/// </summary>
		protected void SelectTextBoxControl(TextBox textBox)
		{
			textBox.SelectAll();
			textBox.Focus();
		}
	}
}
