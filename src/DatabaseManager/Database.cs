/*
 * Wraps one catalog on a Server, known by databaseId, and reads the catalog's system tables
 * through the server's Connection_v2 to build Table, Procedure, Column and Index objects. Names go
 * into SQL text in one of two ways: literals have single quotes doubled by EscapeLiteral, and
 * identifiers are bracketed with ] doubled. GetTableStructure runs its queries in order: the
 * partition column id, then the columns, then the indexes through SelectTableIndexes. The catch
 * blocks rethrow, so exceptions reach the caller unchanged.
 */
using System;
using System.Data;
using System.Collections;
using Obbetec.Data.ObbetecClient;
using Obbetec.Manager;
using Obbetec.Manager.Data;
using Obbetec.Manager.Server;

namespace Obbetec.DatabaseManager
{
	public class Database
	{

		private string databaseName;
		private Server server;
		private long databaseId;
		private string path;
		private int locale;

		public string DatabaseName
		{
			get	{return databaseName;}
		}
		public Server DatabaseServer
		{
			get	{return server;}
		}
		public long DatabaseId
		{
			get	{return databaseId;}
		}
		public string Path
		{
			get	{return path;}
		}
		public int Locale
		{
			get	{return locale;}
		}

		#region constructor
		public Database(string databaseName, long databaseId, string path, int locale, Server server)
		{
			this.databaseName = databaseName;
			this.databaseId = databaseId;
			this.path = path;
			this.locale = locale;
			this.server = server;
		}
		#endregion

		#region instance methods

		/// <summary>
		/// Each row becomes a Table that keeps this Database as its parent, in name order; an empty
		/// catalog gives an empty list.
		/// </summary>
		public ArrayList GetTableList()
		{
			ArrayList tableList = new ArrayList();

			string statement = string.Format(
				"SELECT [name], [id], [path], [count], [part_fld] " +
				"FROM system.systables WHERE catalog_id = {0} ORDER BY [name]", 
				this.databaseId);

			try
			{
				DataTable table = DataClass.Select(server.Connection_v2, statement);

				Table t;
				foreach(DataRow row in table.Rows)
				{ 
					t = new Table(row["name"].ToString(), Convert.ToInt64(row["id"]),
						row["path"].ToString(),
						this);
					tableList.Add(t);
				}
			}
			catch(Exception)
			{
				throw;
			}
			return tableList;
		}

		public ArrayList GetProcedureList()
		{
			ArrayList procedureList = new ArrayList();

			string statement = string.Format(
				"SELECT name, proc_id, [sql] " +
				"FROM system.sysprocedures WHERE catalog_id = {0} ORDER BY name", 
				this.databaseId);

			try
			{
				DataTable table = DataClass.Select(server.Connection_v2, statement);

				Procedure p;
				foreach(DataRow row in table.Rows)
				{ 
					p = new Procedure(row["name"].ToString(), Convert.ToInt64(row["proc_id"]), 
						row["sql"].ToString(), this);
					procedureList.Add(p);
				}
			}
			catch(Exception)
			{
				throw;
			}

			return procedureList;
		}

		/// <summary>
		/// The caller's sql runs as given. The procedure is then found by procedureName, so the
		/// result is null when no row matches, for example when the sql created a procedure under
		/// another name.
		/// </summary>
		public Procedure CreateProcedure(string procedureName, string sql)
		{
			
			DataClass.Execute(server.Connection_v2, sql);

			string statement = string.Format(
				"SELECT proc_id, [sql], name FROM system.sysprocedures " +
				"WHERE catalog_id = {0} AND name = '{1}'", 
				this.databaseId, EscapeLiteral(procedureName));
			
			Procedure p = null;
			try
			{
				DataTable table = DataClass.Select(server.Connection_v2, statement);

				if(table.Rows.Count > 0)
				{
					DataRow row = table.Rows[0];
					p = new Procedure(row["name"].ToString(), Convert.ToInt64(row["proc_id"]), 
						row["sql"].ToString(), this);
				}
			}
			catch(Exception)
			{
				throw;
			}
			return p;
		}

		public void DropProcedure(string procedureName)
		{
			// A name such as a]b becomes [a]]b], so the bracketed identifier cannot end early.
			string statement = string.Format(
				"DROP PROCEDURE [{0}].[{1}]", 
				this.databaseName.Replace("]", "]]"), procedureName.Replace("]", "]]"));

			try
			{
				DataClass.Execute(server.Connection_v2, statement);
			}
			catch(Exception)
			{
				throw;
			}
		}

		public void DropTable(string tableName)
		{
			string statement = string.Format(
				"DROP TABLE [{0}].[{1}]", 
				this.databaseName.Replace("]", "]]"), tableName.Replace("]", "]]"));

			try
			{
				DataClass.Execute(server.Connection_v2, statement);
			}
			catch(Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Adds one Index to ts for each sysindexes row of the named table in this catalog. The
		/// current instance id is read once, before the loop, and passed with host, port and table
		/// id to SetColumnsFromKeys.
		/// </summary>
		private void SelectTableIndexes(TableStructure ts, string tableName)
		{
			string statement = string.Format(
				"select i.table_id, i.id, i.name, i.keys, i.ref_table_id, " +
				"i.ref_id, i.on_update, i.on_delete, i.unique " + 
				"from system.sysindexes i, system.systables t " + 
				"where t.id = i.table_id " +
				"and t.catalog_id = {0} " +
				"and t.name = '{1}'", 
				this.databaseId, EscapeLiteral(tableName));

			int instanceID = GetConnectionInstanceID(server.Connection_v2);

			try
			{
				DataTable table = DataClass.Select(server.Connection_v2, statement);
				foreach(DataRow row in table.Rows)
				{
					int indexId = Convert.ToInt32(row["id"]);
					string indexName = row["name"].ToString();
					bool indexUnique = Convert.ToBoolean(row["unique"]);
					long refTableId = Convert.ToInt64(row["ref_table_id"]);
					int refId = Convert.ToInt32(row["ref_id"]);
					Index.IndexTypes indexType;
					// The id test comes first, so an index with id 0 is a primary key even when
					// ref_table_id is not -1. Any other index with a referenced table is a foreign
					// key; the rest are secondary.
					if(indexId == 0)
						indexType = Index.IndexTypes.PrimaryKey;
					else if(refTableId != -1L)
						indexType = Index.IndexTypes.ForeignKey;
					else
						indexType = Index.IndexTypes.Secondary;

					// Only an on_delete value of 1 counts as cascading.
					bool cascadeDelete = (Convert.ToInt32(row["on_delete"]) == 1);
					Index index = new Index(indexName, indexUnique, indexType);
					long tableId = Convert.ToInt64(row["table_id"]);
					string keys = row["keys"].ToString();
					index.SetColumnsFromKeys(keys, server.HostName, server.PortNumber, tableId, instanceID);
					index.RefTableId = refTableId;
					index.Keys = keys;
					index.RefId = refId;
					index.CascadeDelete = cascadeDelete;
					index.Id = indexId;
					index.TableId = tableId;
					ts.Indexes.Add(index);
				}
			}
			catch(Exception)
			{
				throw;
			}
		}

		public TableStructure GetTableStructure(string tableName)
		{
			TableStructure ts = new TableStructure();
			string statement = string.Empty;
			int partitionID = -1;

			statement = string.Format(
				"select part_fld " +
				"from system.systables " +
				"where catalog_id = {0} " +
				"and name = '{1}'", 
				this.databaseId, EscapeLiteral(tableName));

			ObbetecCommand command = new ObbetecCommand(statement, server.Connection_v2);
			partitionID = Convert.ToInt32(command.ExecuteScalar());

			statement = string.Format(
				"select c.table_id, c.position, c.id, c.name, c.type, c.type_sz, " +
				"c.default, c.default_func, c.nullable, c.comment, c.unique, c.avg " +
				"from system.syscolumns c, system.systables t " +
				"where c.table_id = t.id " +
				"and t.catalog_id = {0} " +
				"and t.name = '{1}'", 
				this.databaseId, EscapeLiteral(tableName));

			DataTable table = DataClass.Select(server.Connection_v2, statement);
			string columnName;
			Column.ColumnTypes columnType;
			string columnComment;
			string defaultValue;
			bool nullable;
			int columnId;
			bool partition;

			foreach(DataRow row in table.Rows)
			{
				columnName = row["name"].ToString();
				// The code is cast without a check, so a code that is not a ColumnTypes member
				// makes the column's ColumnType read "".
				columnType = (Column.ColumnTypes)(Convert.ToInt32(row["type"]));
				columnComment = row["comment"].ToString();
				defaultValue = row["default"].ToString();
				nullable = Convert.ToBoolean(row["nullable"]);
				columnId = Convert.ToInt32(row["id"]);
				// A column is the partition column when its id equals the table's part_fld value
				// read above.
				partition = (columnId == partitionID);

				Column column = new Column(columnName, columnType, nullable,
					defaultValue, columnComment, partition);

				ts.Columns.Add(column);
			}

			SelectTableIndexes(ts, tableName);

			return ts;
		}

		/// <summary>
		/// Returns the id of the sysinstances row marked current on the given connection; errors
		/// propagate to the caller.
		/// </summary>
		public static int GetConnectionInstanceID(ObbetecConnection connection)
		{
			int id = ServerClass.AutoInstance;
			try
			{
				ObbetecCommand command = connection.CreateCommand();
				command.CommandText = "SELECT id FROM system.sysinstances WHERE current = 1" ;
				id = Convert.ToInt32(command.ExecuteScalar());
			}
			catch(Exception)
			{
				throw;
			}
			return id;
		}

		/// <summary>
		/// Doubles single quotes, so it's becomes it''s inside a '...' literal; null passes through
		/// as null.
		/// </summary>
		private static string EscapeLiteral(string value)
		{
			if(value == null)
				return null;
			return value.Replace("'", "''");
		}

		#endregion
	}
}
