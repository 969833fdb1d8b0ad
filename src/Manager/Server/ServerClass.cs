/*
 * Static helpers that pass through the client library's default port and auto-instance value and
 * build a connection string from server, port, instance and optional database.
 */
using System.Text;
using System.Security.Principal;
using System.ServiceProcess;
using System.Net.NetworkInformation;

using Obbetec.Data.ObbetecClient;

namespace Obbetec.Manager.Server
{
	internal class ServerClass
	{
		public static int DefaultPort
		{
			get { return ObbetecConnection.DefaultPort(); }
		}

		public static int AutoInstance
		{
			get { return ObbetecConnection.AutoInstance(); }
		}

		public static string BuildConnectionString( string serverName, int port, int instance, string databaseName )
		{
			StringBuilder cn = new StringBuilder();
			cn.AppendFormat( "Data Source={0}; ", serverName );
			cn.AppendFormat( "Port={0}; ", port );
			cn.AppendFormat( "Instance={0}; ", instance );
			// Example: ("srv", 5000, 1, "") gives "Data Source=srv; Port=5000; Instance=1; " with
			// a trailing space. Only an empty string omits the catalog part; null still appends
			// "Initial Catalog=; ".
			if( databaseName != string.Empty )
			{
				cn.AppendFormat( "Initial Catalog={0}; ", databaseName );
			}
			return cn.ToString();
		}

	}
}
