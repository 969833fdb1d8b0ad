/*
 * Pairs a server with the session list and server activity objects created for it; each receives
 * this Monitor, and SessionList reads its server back through it.
 */
using Obbetec.Manager;

namespace Obbetec.DatabaseManager
{
	public class Monitor
	{
		private Server _server;
		private SessionList _sessions;
		private ServerActivity _activity;
		
		public Monitor(Server server)
		{
			_server = server;
			_sessions = new SessionList(this);
			_activity = new ServerActivity(this);
		}

		public SessionList SessionList
		{
			get
			{
				return _sessions;
			}
		}

        public ServerActivity Activity
		{
			get
			{
				return _activity;
			}
		}

		public Server Server
		{
			get
			{
				return _server;
			}
		}
	}
}
