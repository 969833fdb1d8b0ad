/*
 * Plain data holders for the database manager. ActivityParameter is a record of id, name, value
 * and group flag, where only the value can change after construction. TableStructure keeps lists
 * of Column and Index objects and turns them into SQL text. GetCreateSql renders every column and
 * index into a full create statement. GetAlterSql renders only the entries whose flags mark them
 * as changed, and returns an empty string when nothing changed and the name stays the same. The
 * find and remove helpers match by exact name and act on the first hit.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace Obbetec.DatabaseManager
{
	/// <summary>
	/// ActivityParameter data.
	/// </summary>
	public class ActivityParameter
	{
		int id;
		string name;
		string parameterValue;
		bool isGroup;

		public int ID
		{
			get { return this.id; }
		}

		public string Name
		{
			get { return this.name; }
		}

		public string Value
		{
			get { return this.parameterValue; }
			// Value is the only member that can be changed once the object exists.
			set { this.parameterValue = value; }
		}

		public bool IsGroup
		{
			get { return this.isGroup; }
		}

		public ActivityParameter(int id, string name, string parameterValue, bool isGroup)
		{
			this.id = id;
			this.name = name;
			this.parameterValue = parameterValue;
			this.isGroup = isGroup;
		}
	}

	/// <summary>
	/// Structure of the table.
	/// </summary>
	public class TableStructure
	{
		ArrayList columns;
		ArrayList indexes;

		public TableStructure()
		{
			columns = new ArrayList();
			indexes = new ArrayList();
		}

		/// <summary>
		/// Returns the list itself rather than a copy, so entries added through it are what the SQL
		/// builders read.
		/// </summary>
		public ArrayList Columns
		{
			get { return columns; }
		}

		public int ColumnsCount
		{
			get { return columns.Count; }
		}

		public int IndexesCount
		{
			get { return indexes.Count; }
		}

		public ArrayList Indexes
		{
			get { return indexes; }
		}

		/// <summary>
		/// Each column becomes "name type[ not null][ default '...'][ comment '...'][ partition]",
		/// and columns are joined by ",\n". For example, id int not null plus name varchar with
		/// default O'Neil gives "id int not null,\nname varchar(0) default 'O''Neil'". Single
		/// quotes inside default and comment text are doubled so the literal stays closed.
		/// </summary>
		public string GetCreateSql(string tableName)
		{
			string columnsSql = "";
			string clause;

			foreach(Column column in columns)
			{
				string nn = "";
				if(!column.ColumnNullable)
					nn = " not null";
				
				string defaultValue = column.ColumnDefaultValue;
				if(defaultValue.Length > 0)
					defaultValue = string.Format(" default '{0}'", defaultValue.Replace("'", "''"));

				string comments = column.ColumnComment;
				if(comments.Length > 0)
					comments = string.Format(" comment '{0}'", comments.Replace("'", "''"));
				
				string part = "";
				if(column.ColumnPartition)
					part = " partition";

				string ct = column.ColumnType;
				// Only the exact type string "varchar" gets "(0)" appended; every other type is
				// written as stored.
				if(ct == "varchar")
					ct = ct + "(0)";

				clause = string.Format("{0} {1}{2}{3}{4}{5}", column.ColumnName, ct, nn, defaultValue, comments, part);
				
				if(columnsSql.Length > 0)
					columnsSql = columnsSql + ",\n";
				columnsSql = columnsSql + clause;
			}

			string indexesSql = "";
			foreach(Index index in indexes)
			{
				// Unlike columnsSql, this string starts with ",\n" before the first constraint,
				// which separates the constraints from the last column; with no indexes it stays
				// empty.
				if(indexesSql == "")
					 indexesSql = ",\n";
				else
					indexesSql = indexesSql + ",\n";
			
				string kind = "";

				if(index.IndexType == Index.IndexTypes.PrimaryKey)
				{
					kind = " primary key";
				}
				else if(index.IndexType == Index.IndexTypes.Secondary)
				{
					if(index.Unique)
						kind = " unique index";
					else
						kind = " not unique index";
				}
				else if(index.IndexType == Index.IndexTypes.ForeignKey)
				{
					kind = " foreign key";
				}

				// For example, a primary key PK on id gives "constraint PK primary key (id)". An
				// index type other than the three checked gets no kind word.
				clause = string.Format("constraint {0}{1} ({2})", index.IndexName, kind, index.Columns);
				if(index.IndexType == Index.IndexTypes.ForeignKey)
					clause = string.Format("{0} references {1} ({2})", clause, index.ReferenceTable, index.ReferenceTableColumns);
				indexesSql = indexesSql + clause;
			}

			// Yields "create table T (\n<columns><constraints>\n)"; the table name is not
			// bracketed here, unlike in GetAlterSql.
			return String.Format("create table {0} (\n{1}{2}\n)", tableName, columnsSql, indexesSql);
		}

		public string GetAlterSql(string tableName, string newTableName)
		{
			string sql = string.Empty;
			string add = string.Empty;
			string drop = string.Empty;
			string modify = string.Empty;
			string dropIdx = string.Empty;
			string addIdx = string.Empty;

			string clause;
			string ct;

			foreach(Column column in columns)
			{
				// Added columns are named by ColumnName, while dropped and altered columns are
				// referenced by OriginalName, so a rename can be expressed with "rename to".
				if(column.Modified == Column.ModifiedFlags.Added)
				{
					ct = column.ColumnType;
					if(ct == "varchar")
						ct = ct + "(0)";
					clause = string.Format("add [{0}] {1}", column.ColumnName, ct);
					if(!column.ColumnNullable)
						clause += " not null";
					if(column.ColumnDefaultValue != string.Empty)
						clause = string.Format("{0} default '{1}'", clause, column.ColumnDefaultValue.Replace("'", "''"));
					if(column.ColumnComment != string.Empty)
						clause = string.Format("{0} comment '{1}'", clause, column.ColumnComment.Replace("'", "''"));
					if(column.ColumnPartition)
						clause += " partition";
					if(add != string.Empty)
						add += ",\n";
					add += clause;
				}
				else if(column.Modified == Column.ModifiedFlags.Deleted)
				{
					if(drop != string.Empty)
						drop += ",\n";
					drop += string.Format("drop [{0}]", column.OriginalName);
				}
				else if(column.Modified == Column.ModifiedFlags.Modified)
				{
					ct = column.ColumnType;
					if(ct == "varchar")
						ct = ct + "(0)";
					clause = string.Format("alter column [{0}] {1}", column.OriginalName, ct);
					if(!column.ColumnNullable)
						clause += " not null";
					if(column.ColumnDefaultValue != string.Empty)
						clause = string.Format("{0} default '{1}'", clause, column.ColumnDefaultValue.Replace("'", "''"));
					if(column.ColumnComment != string.Empty)
						clause = string.Format("{0} comment '{1}'", clause, column.ColumnComment.Replace("'", "''"));
					if(column.ColumnPartition)
						clause += " partition";
					if(column.IsRenamed)
						clause += string.Format(" rename to [{0}]", column.ColumnName);
					if(modify != string.Empty)
						modify += ",\n";
					modify += clause;
				}
			}

			// Only indexes flagged Added or Dropped produce SQL; any other flag leaves the index
			// out of the statement.
			foreach(Index index in indexes)
			{
				if(index.Modification == Index.ModificationFlags.Added)
				{
					clause = string.Empty;
					string kind = string.Empty;
					if(index.IndexType == Index.IndexTypes.PrimaryKey)
					{
						kind = " primary key";
					}
					else if(index.IndexType == Index.IndexTypes.Secondary)
					{
						if(index.Unique)
							kind = " unique index";
						else
							kind = " not unique index";
					}
					else if(index.IndexType == Index.IndexTypes.ForeignKey)
					{
						kind = " foreign key";
					}
					clause = string.Format("add constraint {0}{1} ({2})", index.IndexName, kind, index.Columns);
					if(index.IndexType == Index.IndexTypes.ForeignKey)
						clause = string.Format("{0} references {1} ({2})", clause, index.ReferenceTable, index.ReferenceTableColumns);
					if(addIdx != string.Empty)
						addIdx += ",\n";
					addIdx += clause;
				}
				else if(index.Modification == Index.ModificationFlags.Dropped)
				{
					if(dropIdx != string.Empty)
						dropIdx += ",\n";
					dropIdx += string.Format("drop constraint {0}", index.IndexName);
				}
			}

			// When nothing changed and the name is unchanged, sql stays empty and the caller gets
			// an empty string.
			if(add != string.Empty || drop != string.Empty || modify != string.Empty || dropIdx != string.Empty || addIdx != string.Empty || tableName != newTableName)
			{
				// The groups are appended in this order: drops, column alters, adds, constraint
				// drops, constraint adds, then the table rename. Items within a group are joined
				// by ",\n", while groups are separated by a bare "\n". Dropping column old and
				// adding c int gives "alter table [T]\n(\ndrop [old]\nadd [c] int\n)".
				sql = string.Format("alter table [{0}]\n(\n", tableName);
				if(drop != string.Empty)
				{
					sql += drop;
					sql += "\n";
				}
				if(modify != string.Empty)
				{
					sql += modify;
					sql += "\n";
				}
				if(add != string.Empty)
				{
					sql += add;
					sql += "\n";
				}
				if(dropIdx != string.Empty)
				{
					sql += dropIdx;
					sql += "\n";
				}
				if(addIdx != string.Empty)
				{
					sql += addIdx;
					sql += "\n";
				}	
				if(tableName != newTableName)
				{
					sql += string.Format("rename table to [{0}]", newTableName);
					sql += "\n";
				}
				
				
				sql += ")";
			}
			return sql;
		}

		public void RemoveColumn(string columnName)
		{
			// The break right after Remove is required, because changing an ArrayList while
			// foreach is enumerating it makes the next step throw InvalidOperationException. Only
			// the first match is removed, and no match does nothing.
			foreach(Column column in columns)
			{
				if(column.ColumnName == columnName)
				{
					columns.Remove(column);
					break;
				}
			}
		}

		public void RemoveIndex(string indexName)
		{
			foreach(Index index in indexes)
			{
				if(index.IndexName == indexName)
				{
					indexes.Remove(index);
					break;
				}
			}
		}

		public Column FindColumn(string columnName)
		{
			// Returns the first column whose name matches exactly, or null if none does.
			foreach(Column column in columns)
			{
				if(column.ColumnName == columnName)
					return column;
			}
			return null;
		}

		public Index FindIndex(string indexName)
		{
			foreach(Index index in indexes)
			{
				if(index.IndexName == indexName)
					return index;
			}
			return null;
		}
	}
}
