using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using Obbetec.Manager.Data;
using Obbetec.Data.ObbetecClient;

namespace Obbetec.Server
{
	/// <summary>
	/// Wraps a single ObbetecConnection. The constructor opens it straight away, so every instance
	/// has already tried to connect.
	/// </summary>
	public class Server
    {
        #region constants
        /// <summary>
        /// WM_USER is 0x0400, so this is 0x0464, which is 1124.
        /// </summary>
        public const int WM_ASYNC_EXECUTE = 0x0400 + 100; // WM_USER + 100
        #endregion constants

        #region constructors & destructor
        public Server(string hostName, int port, int instanceId) 
        {
            this.connection.ConnectionString = Obbetec.Manager.Server.ServerClass.BuildConnectionString(hostName, port, instanceId, string.Empty);
            this.connection.Open();
            this.hostName = hostName;
            this.port = port;    
        }
        
        ~Server()
        {
        }
        #endregion constructors & destructor

        #region methods
        public void SetAsyncExecute(int windowHandler)
        {
        }

        public void CancelExecute()
        {
        }

        /// <summary>
        /// Fetches the name of each database from the system catalogs.
        /// </summary>
        /// <returns>An ArrayList that contains the name of each database.</returns>
        public System.Collections.ArrayList GetDatabaseNames()
        {
            // One entry per catalog row, taken from its name column. An empty catalog gives an
            // empty list, and a DBNull name becomes an empty string.
            ArrayList names = new ArrayList();
            string selectString = "select * from system.syscatalogs";
            DataTable dataTable = DataClass.Select(this.connection, selectString);
            foreach ( DataRow row in dataTable.Rows)
            {
                names.Add( row["name"].ToString());
            }
            return names;
        }

        public string ShowDQL(string statement)
        {
            return string.Empty;
		}

		#endregion methods

        #region properties
        /// <summary>
        /// Gets the host name of the the machine where the database server runs.
        /// </summary>
        /// <value>The value of this property is string</value>
        public string HostName 
        {
            get { return this.hostName; }
        }

		public static int DefaultPort
		{
			get {return 999;}
		}

		public static int DefaultInstanceId
		{
			get {return -1;}
		}

        /// <summary>
        /// The number of the port that is used to communicate with the database server.
        /// </summary>
        public int Port 
        {
            get { return this.port; }
        }
        /// <summary>
        /// Gets a Boolean value that indicates if an execution is in progress.
        /// </summary>
        /// <value>The value of this property is true if an execution is in progress; otherwise false.</value>
        public bool StillExecuting 
        {
            get
            {
                // True only while the connection state is exactly Executing.
                if (this.connection.State != ConnectionState.Executing)
                    return false;
                else
                    return true;
            }
        }
        #endregion properties

        #region members
        private ObbetecConnection connection = new ObbetecConnection(); 
        private string hostName = string.Empty;
        /// <summary>
        /// Holds DefaultPort until the constructor stores the port actually used.
        /// </summary>
        private int port = Obbetec.Server.Server.DefaultPort;
        #endregion members

        // instance methods
        public void Open(string serverName,  int port,  int instance) 
        {
            // Reuses the same connection object with a new connection string. hostName and port
            // are not updated, so HostName and Port still report the constructor's values.
            connection.ConnectionString =
			 Obbetec.Manager.Server.ServerClass.BuildConnectionString(serverName, port, instance, string.Empty);
            connection.Open();
        }


        public void Close()
        {
           connection.Close();
        }
        public void CommitTransaction() 
        {
        }
        public void AbortTransaction()
        {
        }
        public void BeginTransaction(int il)
        {
        }
        public void SetStatementLanguage(int language)
        {
        }
        
    }
}
