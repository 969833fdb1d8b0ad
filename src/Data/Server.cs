/*
 * Describes one database server endpoint and reads its system.sysinstances table. ClusterInstances
 * turns each row into a new Server built from its parsed endpoint. MyInstance, MyEndpoint and
 * MyAddress rerun ReadInstanceInfo on every read to find the row whose port and address match this
 * object. Both queries open their own connection, retry Open once after a failure and close it in
 * a finally block.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using Obbetec.Manager.Data;
using Obbetec.Manager.Server;
using Obbetec.Data.ObbetecClient;

namespace Obbetec.Data
{
	internal class Server
	{
		/// <summary>
		/// Values used by the two-argument constructor; the longer constructors chain down to it
		/// first and then overwrite these.
		/// </summary>
		private const int defaultPortNumber = 999;
		private const int defaultInstanceId = -1;

		private string hostName;
		private int portNumber;
		private int instanceId;
		private string serverName;

		/// <summary>
		/// Holds only the host name, so IsMyAddress is an exact string match against it.
		/// </summary>
		private ArrayList addressList;

		/// <summary>
		/// Results of the last ReadInstanceInfo match; when no row matches, earlier values (or null
		/// and 0) are kept.
		/// </summary>
		private string myEndpoint;
		private int myInstance;
		private string myAddress;

		public Server(string serverName, string hostName)
		{
			this.serverName = serverName;
			this.hostName = hostName;
			portNumber = defaultPortNumber;
			instanceId = defaultInstanceId;
			CreateHostAddressList();
		}

		public Server(string serverName, string hostName, int portNumber): this(serverName, hostName)
		{
			this.portNumber = portNumber;
		}

		public Server(string serverName, string hostName, int portNumber, int instanceId): this(serverName, hostName, portNumber)
		{
			this.instanceId = instanceId;
		}
		
		public string ServerName
		{
			get
			{
				return serverName;
			}
			set
			{
				this.serverName = value;
			}
		}
		
		public string HostName
		{
			get
			{
				return hostName;
			}
		}

		public int PortNumber
		{
			get
			{
				return portNumber;
			}
		}

		public int InstanceId
		{
			get
			{
				return instanceId;
			}
		}

		public int MyInstance
		{
			get
			{
				ReadInstanceInfo();
				return myInstance;
			}
		}

		public string MyEndpoint
		{
			get
			{
				ReadInstanceInfo();
				return myEndpoint;
			}
		}

		public string MyAddress
		{
			get
			{
				ReadInstanceInfo();
				return myAddress;
			}
		}

		public ArrayList ClusterInstances
		{
			get
			{
				ArrayList instanceList = new ArrayList();

				ObbetecConnection connection = new ObbetecConnection(
					ServerClass.BuildConnectionString(this.hostName, this.portNumber, this.instanceId, string.Empty));

				try
				{
					try
					{
						// A failed first Open is retried once; a second failure propagates, and
						// the finally block still closes the connection.
						connection.Open();
					}
					catch(Exception )
					{
						connection.Open();
					}
					
					DataTable instances = DataClass.Select(connection, "select id, [endpoint] from system.sysinstances");

					string address;
					int port;
					int id;
					Server server;

					foreach (DataRow row in instances.Rows)
					{
						ParseEndpoint(row[1].ToString(), out address, out port);

						id = Convert.ToInt32(row[0]);
						server = new Server(address + ":" + port, address, port, id);
						instanceList.Add(server);
					}
				}
				finally
				{
					connection.Close();
				}

				return instanceList;
			}
		}

		public bool IsMyAddress(string address)
		{
			if (addressList.IndexOf(address) < 0) 
			{
				return false;
			}
			return true;
		}

		public override string ToString()
		{
			return ServerName;
		}

		internal void Test()
		{
			Console.WriteLine(this.ToString());
		}

		private void CreateHostAddressList()
		{
			addressList = new ArrayList();

			try
			{
				addressList.Add(hostName);
			}
			catch (System.Net.Sockets.SocketException)
			{
				addressList.Add(hostName);
			}
		}
			
		/// <summary>
		/// Splits on every colon and reads the first two parts, so "host:1433" gives host and 1433;
		/// text with no colon throws IndexOutOfRangeException and a non-numeric port throws
		/// FormatException.
		/// </summary>
		private void ParseEndpoint(string endpoint, out string address, out int port)
		{
			string[] values = endpoint.Split( ':' );
			address = values[0];
			port = Convert.ToInt32(values[1]);
		}

		private void ReadInstanceInfo()
		{
			ObbetecConnection connection = new ObbetecConnection(
				ServerClass.BuildConnectionString(this.hostName, this.portNumber, this.instanceId, string.Empty));

			try
			{
				try
				{
					connection.Open();
				}
				catch(Exception )
				{
					connection.Open();
				}
				
				DataTable instances = DataClass.Select(connection, "select id, [endpoint] from system.sysinstances");

				string address;
				int port;

				foreach (DataRow row in instances.Rows) 
				{
					ParseEndpoint(row[1].ToString(), out address, out port);
					
					// The first row with both this port and a known address wins, and the loop
					// stops there.
					if(port == this.portNumber && IsMyAddress(address))
					{
						myInstance = Convert.ToInt32(row[0]);
						myEndpoint = row[1].ToString();
						myAddress = address;
						break;
					}
				}
			}
			catch (Exception)
			{
				myEndpoint = string.Empty;
				myInstance = -1;
				myAddress = string.Empty;
				throw;
			}
			finally
			{
				connection.Close();
			}
		}
	}
}
