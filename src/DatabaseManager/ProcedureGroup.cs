/*
 * An empty class with only a parameterless constructor and no state.
 */
using System.Windows.Forms;
using Obbetec.Manager.Data;

namespace Obbetec.DatabaseManager
{
	public class ProcedureGroup
	{
		public ProcedureGroup()
		{}
	}
}
