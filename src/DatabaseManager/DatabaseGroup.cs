namespace Obbetec.DatabaseManager
{
	/// <summary>
	/// Tags the Databases folder of a server node; it holds no state.
	/// </summary>
	public class DatabaseGroup
	{
		public DatabaseGroup()
		{
		}
	}
}
