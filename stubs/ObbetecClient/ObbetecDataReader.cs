// Stand-in for Obbetec.Data.ObbetecClient.ObbetecDataReader (the Obbetec client library's data
// reader), over Npgsql 4.1.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Npgsql;

namespace Obbetec.Data.ObbetecClient
{
	/// <summary>
	/// Holds every result of a command, read at once, and reads them like any data reader.
	/// GetString gives any column's value as text.
	/// </summary>
	public class ObbetecDataReader : DbDataReader
	{
		DataTableReader reader;
		int recordsAffected = -1;

		internal ObbetecDataReader()
		{
		}

		internal void Load(NpgsqlCommand command)
		{
			List<DataTable> tables = new List<DataTable>();
			using (command)
			using (NpgsqlDataReader source = command.ExecuteReader())
			{
				do
				{
					DataTable table = new DataTable();
					for (int i = 0; i < source.FieldCount; i++)
					{
						string name = source.GetName(i);
						for (int n = 1; table.Columns.Contains(name); n++)
							name = source.GetName(i) + n;
						// A void column (as pg_sleep gives) cannot be a DataColumn's type.
						Type type = source.GetFieldType(i);
						table.Columns.Add(name, type == typeof(DBNull) ? typeof(object) : type);
					}
					object[] values = new object[source.FieldCount];
					while (source.Read())
					{
						source.GetValues(values);
						table.Rows.Add(values);
					}
					tables.Add(table);
				}
				while (source.NextResult());
				source.Close();
				recordsAffected = source.RecordsAffected;
			}
			reader = new DataTableReader(tables.ToArray());
		}

		public override string GetString(int ordinal)
		{
			return Convert.ToString(reader.GetValue(ordinal));
		}

		public override void Close()
		{
			if (reader != null)
				reader.Close();
		}

		public override int RecordsAffected
		{
			get { return recordsAffected; }
		}

		public override int Depth { get { return reader.Depth; } }
		public override int FieldCount { get { return reader.FieldCount; } }
		public override bool HasRows { get { return reader.HasRows; } }
		public override bool IsClosed { get { return reader == null || reader.IsClosed; } }
		public override object this[int ordinal] { get { return reader[ordinal]; } }
		public override object this[string name] { get { return reader[name]; } }
		public override bool Read() { return reader.Read(); }
		public override bool NextResult() { return reader.NextResult(); }
		public override DataTable GetSchemaTable() { return reader.GetSchemaTable(); }
		public override bool GetBoolean(int ordinal) { return reader.GetBoolean(ordinal); }
		public override byte GetByte(int ordinal) { return reader.GetByte(ordinal); }
		public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { return reader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length); }
		public override char GetChar(int ordinal) { return reader.GetChar(ordinal); }
		public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { return reader.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); }
		public override string GetDataTypeName(int ordinal) { return reader.GetDataTypeName(ordinal); }
		public override DateTime GetDateTime(int ordinal) { return reader.GetDateTime(ordinal); }
		public override decimal GetDecimal(int ordinal) { return reader.GetDecimal(ordinal); }
		public override double GetDouble(int ordinal) { return reader.GetDouble(ordinal); }
		public override IEnumerator GetEnumerator() { return reader.GetEnumerator(); }
		public override Type GetFieldType(int ordinal) { return reader.GetFieldType(ordinal); }
		public override float GetFloat(int ordinal) { return reader.GetFloat(ordinal); }
		public override Guid GetGuid(int ordinal) { return reader.GetGuid(ordinal); }
		public override short GetInt16(int ordinal) { return reader.GetInt16(ordinal); }
		public override int GetInt32(int ordinal) { return reader.GetInt32(ordinal); }
		public override long GetInt64(int ordinal) { return reader.GetInt64(ordinal); }
		public override string GetName(int ordinal) { return reader.GetName(ordinal); }
		public override int GetOrdinal(string name) { return reader.GetOrdinal(name); }
		public override object GetValue(int ordinal) { return reader.GetValue(ordinal); }
		public override int GetValues(object[] values) { return reader.GetValues(values); }
		public override bool IsDBNull(int ordinal) { return reader.IsDBNull(ordinal); }
	}
}
