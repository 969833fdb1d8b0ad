using System.Windows.Forms;

namespace Obbetec.Manager.Forms
{
	/// <summary>
	/// The base of the manager's windows.
	/// </summary>
	public class BaseForm : Form
	{
	}
}
