// Stand-in for Obbetec.Data.ObbetecClient.ObbetecConnection (the Obbetec client library's
// connection), over Npgsql 4.1 and the stand-in server (stubs/obbetec-server).
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.InteropServices;
using Npgsql;

namespace Obbetec.Data.ObbetecClient
{
	/// <summary>
	/// Connection string keys (any case): Data Source or host, Port, Instance (-1 = auto),
	/// Initial Catalog. An Obbetec database is a schema of the server's one PostgreSQL database.
	/// </summary>
	public class ObbetecConnection
	{
		/// <summary>The PostgreSQL database of the stand-in server that holds everything.</summary>
		internal const string ServerDatabase = "obbetec";

		string connectionString = string.Empty;
		string database = string.Empty;
		NpgsqlConnection connection;
		ConnectionLanguage language = ConnectionLanguage.Sql;

		/// <summary>The command running asynchronously, if any.</summary>
		internal ObbetecCommand Running;

		public ObbetecConnection()
		{
		}

		public ObbetecConnection(string connectionString)
		{
			ConnectionString = connectionString;
		}

		public static int DefaultPort()
		{
			return 999;
		}

		public static int AutoInstance()
		{
			return -1;
		}

		public static IsolationLevel DefaultIsolationLevel()
		{
			return IsolationLevel.ReadCommitted;
		}

		public static ConnectionLanguage DefaultLanguage()
		{
			return ConnectionLanguage.Sql;
		}

		public string ConnectionString
		{
			get { return connectionString; }
			set
			{
				connectionString = value ?? string.Empty;
				string catalog;
				database = Keys().TryGetValue("initial catalog", out catalog) ? catalog : string.Empty;
			}
		}

		public ConnectionState State
		{
			get
			{
				if (connection == null || connection.State != ConnectionState.Open)
					return ConnectionState.Closed;
				return Running != null ? ConnectionState.Executing : ConnectionState.Open;
			}
		}

		/// <summary>
		/// Dql is only kept: the stand-in server speaks SQL alone.
		/// </summary>
		public ConnectionLanguage Language
		{
			get { return language; }
			set { language = value; }
		}

		internal NpgsqlConnection Npgsql
		{
			get
			{
				if (State == ConnectionState.Closed)
					throw new InvalidOperationException("The connection is not open.");
				return connection;
			}
		}

		public void Open()
		{
			if (State != ConnectionState.Closed)
				return;
			Dictionary<string, string> keys = Keys();
			string value;
			NpgsqlConnectionStringBuilder builder = new NpgsqlConnectionStringBuilder();
			builder.Host = keys.TryGetValue("data source", out value) || keys.TryGetValue("host", out value) ? value : "localhost";
			builder.Port = keys.TryGetValue("port", out value) ? int.Parse(value) : DefaultPort();
			builder.Username = "postgres";
			builder.Database = ServerDatabase;
			builder.Pooling = false;
			builder.CommandTimeout = 0;
			if (database.Length > 0)
				builder.SearchPath = SqlRewriter.Quote(database);
			NpgsqlConnection opened = new NpgsqlConnection(builder.ConnectionString);
			try
			{
				opened.Open();
			}
			catch (NpgsqlException e)
			{
				opened.Dispose();
				throw Error(e);
			}
			connection = opened;
		}

		public void Close()
		{
			if (Running != null)
				Running.Cancel();
			if (connection != null)
			{
				connection.Dispose();
				connection = null;
			}
		}

		public ObbetecCommand CreateCommand()
		{
			return new ObbetecCommand(string.Empty, this);
		}

		/// <summary>
		/// An empty name means no database. On a closed connection it takes effect on Open.
		/// </summary>
		public void ChangeDatabase(string databaseName)
		{
			database = databaseName ?? string.Empty;
			if (State == ConnectionState.Closed)
				return;
			using (NpgsqlCommand command = new NpgsqlCommand("select set_config('search_path', @path, false)", connection))
			{
				command.Parameters.AddWithValue("path", database.Length > 0 ? SqlRewriter.Quote(database) : string.Empty);
				Run(delegate { return command.ExecuteNonQuery(); });
			}
		}

		public ObbetecTransaction BeginTransaction(IsolationLevel isolationLevel)
		{
			return new ObbetecTransaction(Run(delegate { return Npgsql.BeginTransaction(isolationLevel); }));
		}

		/// <summary>
		/// The EXPLAIN output of the statement, one line of the plan a line.
		/// </summary>
		public string GetExecutionPlan(string commandText)
		{
			using (NpgsqlCommand command = SqlRewriter.Build(commandText, Npgsql, true))
			{
				return Run(delegate
				{
					List<string> lines = new List<string>();
					using (NpgsqlDataReader reader = command.ExecuteReader())
					{
						do
						{
							while (reader.Read())
								lines.Add(reader.GetString(0));
						}
						while (reader.NextResult());
					}
					return string.Join(Environment.NewLine, lines.ToArray());
				});
			}
		}

		/// <summary>
		/// Writes the table's rows to fileName; format is a COPY option list such as
		/// "header csv  delimiter as ','".
		/// </summary>
		public void ExportData(string tableName, string fileName, string format)
		{
			string sql = "copy " + SqlRewriter.Generic(tableName) + " to stdout " + format;
			string data = Run(delegate
			{
				using (TextReader reader = Npgsql.BeginTextExport(sql))
					return reader.ReadToEnd();
			});
			File.WriteAllText(fileName, data);
		}

		/// <summary>
		/// Reads fileName's rows into the table; format as for ExportData.
		/// </summary>
		public void ImportData(string tableName, string fileName, string format)
		{
			string data = File.ReadAllText(fileName);
			string sql = "copy " + SqlRewriter.Generic(tableName) + " from stdin " + format;
			Run(delegate
			{
				using (TextWriter writer = Npgsql.BeginTextImport(sql))
					writer.Write(data);
				return 0;
			});
		}

		Dictionary<string, string> Keys()
		{
			Dictionary<string, string> keys = new Dictionary<string, string>();
			foreach (string part in connectionString.Split(';'))
			{
				int equals = part.IndexOf('=');
				if (equals > 0)
					keys[part.Substring(0, equals).Trim().ToLowerInvariant()] = part.Substring(equals + 1).Trim();
			}
			return keys;
		}

		/// <summary>
		/// Runs a call to the server; its errors come out as COMException, as the callers expect
		/// from the Obbetec client library.
		/// </summary>
		internal static T Run<T>(Func<T> call)
		{
			try
			{
				return call();
			}
			catch (NpgsqlException e)
			{
				throw Error(e);
			}
		}

		internal static COMException Error(Exception e)
		{
			return new COMException(ErrorText(e), e);
		}

		internal static string ErrorText(Exception e)
		{
			PostgresException server = e as PostgresException;
			if (server != null)
				return server.MessageText;
			if (e.InnerException != null)
				return e.Message + ": " + e.InnerException.Message;
			return e.Message;
		}
	}
}
