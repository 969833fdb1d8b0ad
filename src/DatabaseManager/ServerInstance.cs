namespace Obbetec.DatabaseManager
{
	/// <summary>
	/// One instance of a server's cluster, as listed in system.sysinstances.
	/// </summary>
	public class ServerInstance
	{
		private Server server;
		private int id;
		private string endPoint;

		public ServerInstance(Server server, int id, string endPoint)
		{
			this.server = server;
			this.id = id;
			this.endPoint = endPoint;
		}

		public Server Server
		{
			get {return server;}
		}

		public int ID
		{
			get {return id;}
		}

		public string EndPoint
		{
			get {return endPoint;}
		}
	}
}
