/*
 * Declares a class with no fields and a constructor that does nothing.
 */
using System.Windows.Forms;

using ActiproSoftware.SyntaxEditor;

using Obbetec.Manager.Data;

namespace Obbetec.DatabaseManager
{
	public class TableGroup
	{
		public TableGroup()
		{

		}
	}
}
