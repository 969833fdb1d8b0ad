// Stand-in for Obbetec.Data.ObbetecClient.ObbetecDataAdapter (the Obbetec client library's data
// adapter).
using System.Data;
using System.Data.Common;

namespace Obbetec.Data.ObbetecClient
{
	/// <summary>
	/// Fills a DataTable from a statement or from a reader. A closed connection is opened for
	/// the fill and closed again.
	/// </summary>
	public class ObbetecDataAdapter : DataAdapter
	{
		string commandText;
		ObbetecConnection connection;

		public ObbetecDataAdapter()
		{
		}

		public ObbetecDataAdapter(string commandText, string connectionString)
			: this(commandText, new ObbetecConnection(connectionString))
		{
		}

		public ObbetecDataAdapter(string commandText, ObbetecConnection connection)
		{
			this.commandText = commandText;
			this.connection = connection;
		}

		public int Fill(DataTable dataTable)
		{
			bool closed = connection.State == ConnectionState.Closed;
			if (closed)
				connection.Open();
			try
			{
				using (ObbetecDataReader reader = new ObbetecCommand(commandText, connection).ExecuteReader())
					return Fill(dataTable, reader);
			}
			finally
			{
				if (closed)
					connection.Close();
			}
		}

		public new int Fill(DataTable dataTable, IDataReader dataReader)
		{
			return base.Fill(dataTable, dataReader);
		}
	}
}
