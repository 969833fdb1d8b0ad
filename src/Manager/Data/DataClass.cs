using Obbetec.Data.ObbetecClient;
using System.Data;

namespace Obbetec.Manager.Data
{
	/// <summary>
	/// Select always returns a new DataTable, never null. A query with no rows gives a table with
	/// no rows.
	/// </summary>
	class DataClass
	{
        /// <summary>
        /// Executes commandText on specified connection and data adapter.
        /// </summary>
        /// <param name="connectionString">Connection string.</param>
        /// <param name="commandText">SQL command string.</param>
        /// <returns>Result <see cref="System.Data.DataTable"/> object.</returns>
        public static DataTable Select(string connectionString, string commandText)
        {
            DataTable result = new DataTable();
            // The adapter is disposed after Fill. Given only a connection string, Fill opens and
            // closes its own connection.
            using (ObbetecDataAdapter adapter = new ObbetecDataAdapter(commandText, connectionString))
            {
                adapter.Fill(result);
            }

            return result;
        }
        /// <summary>
        /// Executes commandText on specified connection and data adapter.
        /// </summary>
        /// <param name="connection">ObbetecConnection object.</param>
        /// <param name="commandText">SQL command string.</param>
        /// <returns>Result <see cref="System.Data.DataTable"/> object.</returns>
        public static DataTable Select(ObbetecConnection connection, string commandText)
        {
            DataTable result = new DataTable();
            // Fill leaves the passed connection in the state it found it in. A closed connection
            // is opened for the fill and closed again afterwards.
            using (ObbetecDataAdapter adapter = new ObbetecDataAdapter(commandText, connection))
            {
                adapter.Fill(result);
            }

            return result;
        }

        /// <summary>
        /// Executes commandText on the specified connectionString.
        /// Opens and closes connection automatically.
        /// </summary>
        public static void Execute(string connectionString, string commandText)
        {
            // A new connection is made on every call. Open runs before the try block, so a failed
            // Open leaves nothing to close, while a failing command still closes the connection.
            ObbetecCommand sc = new ObbetecCommand(commandText, new ObbetecConnection(connectionString));
            sc.Connection.Open();
            try
            {
                sc.ExecuteNonQuery();
            }
            finally
            {
                sc.Connection.Close();
            }
        }

        /// <summary>
        /// The caller must supply an already open connection. It is neither opened nor closed here.
        /// </summary>
        public static void Execute(ObbetecConnection connection, string commandText)
        {
            ObbetecCommand sc = connection.CreateCommand();
            sc.CommandText = commandText;
            sc.ExecuteNonQuery();
        }
    }
}
