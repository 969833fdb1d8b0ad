/*
 * Holds one table index (name, uniqueness, kind, column list, reference table and its columns,
 * cascade flag and a Modification mark) in settable properties. SetColumnsFromKeys opens its own
 * connection from host, port and instance, turns a '|'-separated list of column ids into
 * comma-separated column names read from system.syscolumns, and closes that connection on every
 * path.
 */
using System;
using Obbetec.Manager.Data;
using System.Data.SqlClient;
using Obbetec.Manager.Properties;
using Obbetec.Manager.Forms;
using System.Windows.Forms;
using Obbetec.Manager.Server;
using Obbetec.Data.ObbetecClient;

namespace Obbetec.DatabaseManager
{
	public class Index
	{
        
		private string indexName;
		private bool unique;
		private IndexTypes indexType;

		private int _id = -1;
		private long _tableId = -1;
		private string columns = "";
		private bool _cascadeDelete;
		private long _refTableId = -1;
		private int _refId = -1;
		private string _keys = string.Empty;
		private string _referenceTable = string.Empty;
		private string _referenceTableColumns = string.Empty;

		private ModificationFlags _modification = ModificationFlags.NotChanged;

        public Index(string indexName, bool unique, IndexTypes indexType)
		{
			this.indexName = indexName;
			this.unique = unique;
			this.indexType = indexType;
		}

		public string ReferenceTable
		{
			get{ return _referenceTable;}
			set{ _referenceTable = value;}
		}

		public string ReferenceTableColumns
		{
			get{ return this._referenceTableColumns;}
			set{ this._referenceTableColumns = value;}
		}

		public string IndexName
		{
			get{ return this.indexName;}
			set{ this.indexName = value;}
		}

		public  bool Unique
		{
			get{ return this.unique;}
			set{ this.unique = value;}
		}

		public IndexTypes IndexType
		{
			get{ return this.indexType;}
			set{ this.indexType = value;}
		}

		public string Columns
		{
			get{ return this.columns;}
			set{ this.columns = value;} 
		}

		public long RefTableId
		{
			get{ return this._refTableId;}
			set{ this._refTableId = value;}
		}

		public int RefId
		{
			get{ return this._refId;}
			set{ this._refId = value;}
		}

		public string Keys
		{
			get{ return this._keys;}
			set{ this._keys = value;}
		}

		public bool CascadeDelete
		{
			get{ return this._cascadeDelete;}
			set{ _cascadeDelete = value;}
		}

		public long TableId
		{
			get{ return this._tableId;}
			set{ this._tableId = value;}
		}

		public int Id
		{
			get{ return this._id;}
			set{ this._id = value;}
		}

		public ModificationFlags Modification
		{
			get{return _modification;}
			set{_modification = value;}
		}

    
		/// <summary>
		/// Columns is emptied first and then grown name by name, so if a lookup throws, Columns
		/// holds only the names found before the failure.
		/// </summary>
		public void SetColumnsFromKeys(string keys, string hostName, int portNumber, long tableId, int instanceID)
		{
			columns = string.Empty;
			ObbetecConnection connection = new ObbetecConnection(
                ServerClass.BuildConnectionString(hostName, portNumber, instanceID, string.Empty));
			
			try
			{
				connection.Open();

				ObbetecCommand command = connection.CreateCommand();

				string[] keyIds = keys.Split('|');
				// maxIds caps how many non-empty ids are read: "3|5|" splits to ["3","5",""],
				// maxIds is 2, so ids 3 and 5 are both looked up.
				int maxIds = keyIds.Length-1;

				string tmpKeys = "";
				int i = 0;

				foreach(string columnId in keyIds)
				{
					if(columnId.Length > 0)
					{
						if(maxIds == -1 || ( i < maxIds))
						{
							if(tmpKeys.Length > 0)
								tmpKeys += ",";
							tmpKeys += columnId;

							command.CommandText = string.Format("select name from system.syscolumns where table_id = {0} and id = {1}", tableId, columnId);
							if(this.columns != string.Empty )
								this.columns += ","; 
							// ExecuteScalar gives null when no row matches the table and id, and
							// ToString on that null then throws.
							this.columns += command.ExecuteScalar().ToString();

							i++;
						}
					}
				}
			}
			catch(Exception)
			{
				throw;
			}
			finally
			{
				// Runs both after success and before the rethrow, so the connection opened above
				// is closed either way.
				connection.Close();
			}
		}

        /// <summary>
        /// Kept in the same order as the IndexTypes members, so a member's integer value, e.g. 2
        /// for ForeignKey, is the index of its label.
        /// </summary>
        public static string[] IndexTypeNames = new string[] { "Primary key", "Secondary", "Foreign key" };

		public enum IndexTypes{PrimaryKey, Secondary, ForeignKey}
		public enum ModificationFlags{Added, Dropped, NotChanged}
    }
}
