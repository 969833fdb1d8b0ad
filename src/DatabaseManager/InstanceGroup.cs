namespace Obbetec.DatabaseManager
{
	/// <summary>
	/// The Cluster folder of a connected server; its children are the server's instances.
	/// </summary>
	public class InstanceGroup
	{
		private Server server;

		public InstanceGroup(Server server)
		{
			this.server = server;
		}

		public Server Server
		{
			get {return server;}
		}
	}
}
