/*
 * Holds a registered server's address and its one connection, and runs the catalog statements for
 * it. Connect opens the connection that GetDatabaseList, GetInstanceList, CreateDatabase and
 * DropDatabase all send their statements through, so those need Connect to have run first;
 * Disconnect closes it. The Database and ServerInstance objects built from query results carry a
 * reference back to this Server.
 */
using System;
using System.Collections;
using System.Data;
using Obbetec.Data.ObbetecClient;
using Obbetec.Manager.Data;
using Obbetec.Manager.Server;

namespace Obbetec.DatabaseManager
{
	/// <summary>
	/// A server registered in a server group, shown in the tree as "host:port". It holds one
	/// connection, opened by Connect and closed by Disconnect.
	/// </summary>
	public class Server
	{
		private ServerGroup serverGroup;
		private string hostName;
		private int portNumber;
		private int serverIndex;
		private int serverId = -1;
		private string ipAddress = string.Empty;
		private ObbetecConnection connection;

		public Server(ServerGroup serverGroup, string hostName, int portNumber, int serverIndex)
		{
			this.serverGroup = serverGroup;
			this.hostName = hostName;
			this.portNumber = portNumber;
			this.serverIndex = serverIndex;
		}

		public ServerGroup ServerGroup
		{
			get {return serverGroup;}
			set {serverGroup = value;}
		}

		public string HostName
		{
			get {return hostName;}
			set {hostName = value;}
		}

		public int PortNumber
		{
			get {return portNumber;}
			set {portNumber = value;}
		}

		public int ServerIndex
		{
			get {return serverIndex;}
			set {serverIndex = value;}
		}

		/// <summary>
		/// The node number of a server installed on this machine; -1 until known.
		/// </summary>
		public int ServerId
		{
			get {return serverId;}
			set {serverId = value;}
		}

		public string IpAddress
		{
			get {return ipAddress;}
			set {ipAddress = value;}
		}

		public string Label
		{
			get {return string.Format("{0}:{1}", hostName, portNumber);}
		}

		public bool IsConnected
		{
			// Disconnect closes the connection but keeps the object, so the State test, not the
			// null test, tells a closed server from an open one.
			get {return connection != null && connection.State != ConnectionState.Closed;}
		}

		public ObbetecConnection Connection_v2
		{
			get {return connection;}
		}

		public void Connect()
		{
			connection = new ObbetecConnection(
				ServerClass.BuildConnectionString(hostName, portNumber, ServerClass.AutoInstance, string.Empty));
			connection.Open();
		}

		public void Disconnect()
		{
			if(connection != null)
				connection.Close();
		}

		public ArrayList GetDatabaseList()
		{
			ArrayList databaseList = new ArrayList();
			// Rows come sorted by name, with id read as Int64 and locale as Int32 for each
			// Database.
			DataTable table = DataClass.Select(connection,
				"select [id], [name], [path], [locale] from system.syscatalogs order by [name]");
			foreach(DataRow row in table.Rows)
			{
				databaseList.Add(new Database(row["name"].ToString(), Convert.ToInt64(row["id"]),
					row["path"].ToString(), Convert.ToInt32(row["locale"]), this));
			}
			return databaseList;
		}

		public ArrayList GetInstanceList()
		{
			ArrayList instanceList = new ArrayList();
			DataTable table = DataClass.Select(connection, "select id, [endpoint] from system.sysinstances");
			foreach(DataRow row in table.Rows)
			{
				// Columns are read by position: 0 is id, 1 is endpoint.
				instanceList.Add(new ServerInstance(this, Convert.ToInt32(row[0]), row[1].ToString()));
			}
			return instanceList;
		}

		/// <summary>
		/// Returns null when the new database is not in the catalog afterwards.
		/// </summary>
		public Database CreateDatabase(string databaseName)
		{
			DataClass.Execute(connection, string.Format("create database {0}", databaseName));
			foreach(Database database in GetDatabaseList())
			{
				// The new database is found by re-reading the whole catalog and comparing names
				// without case, so creating "Sales" matches a row "sales".
				if(database.DatabaseName.ToLower() == databaseName.ToLower())
					return database;
			}
			return null;
		}

		public void DropDatabase(Database database)
		{
			DataClass.Execute(connection, string.Format("drop database {0}", database.DatabaseName));
		}
	}
}
