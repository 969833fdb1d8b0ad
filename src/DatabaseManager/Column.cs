/*
 * Holds one table column's definition as two snapshots: the state given to the constructor and a
 * current state that every property setter changes. IsRenamed compares the current name with the
 * constructed one, and OriginalName keeps the name the column was built with. Type names convert
 * to and from ColumnTypes by the enum's member names.
 */
using System;

namespace Obbetec.DatabaseManager
{
	public class Column
	{
		/// <summary>
		/// The numbers are the server's type codes, because Database.GetTableStructure casts the
		/// syscolumns type value straight to this enum.
		/// </summary>
		public enum ColumnTypes{ SmallInt=2, Int=3, 
				BigInt=32769, Double=6, Float=4, 
				DateTime=7, VarChar=8, 
				Blob=32771, Text=32770,
				UniqueIdentifier=32768, Guid=72};
		public enum ModifiedFlags {NotModified=0, Modified=1, Added=2, Deleted=3};

		public struct ColumnState
		{
			public string name;
			public ColumnTypes type;
			public bool nullable;
			public string defaultValue;
			public string comment;
			public bool partition;
		}


		private ColumnState originalState;
		private ColumnState currentState;

		/// <summary>
		/// Nothing in this class sets the flag when a property changes, so it stays NotModified (0)
		/// until a caller assigns it.
		/// </summary>
		private ModifiedFlags _modified;
		public ModifiedFlags Modified
		{
			get {return _modified;}
			set {_modified = value;}
		}

		public string ColumnName
		{
			get	{ return currentState.name;}
			set {currentState.name = value;}
		}
		public string ColumnType
		{
			// TypeById gives null for a value that is not a member, such as the 0 from an unknown
			// name, so the ?? turns it into "" before lowercasing; VarChar reads "varchar".
			get	{ return (TypeById(currentState.type) ?? "").ToLower();}
			set {currentState.type = TypeByName(value);}
		}
		public bool ColumnNullable
		{
			get	{ return currentState.nullable;}
			set {currentState.nullable = value;}
		}
		public string ColumnDefaultValue
		{
			get	{ return currentState.defaultValue;}
			set {currentState.defaultValue = value;}
		}
		public string ColumnComment
		{
			get	{ return currentState.comment;}
			set {currentState.comment = value;}
		}
		public bool ColumnPartition
		{
			get {return currentState.partition;}
			set {currentState.partition = value;}
		}



		#region constructors
		public Column(string name, ColumnTypes type, bool nullable, string defaultValue, 
			string comment, bool partition)
		{
            this.currentState.name = name;
            this.currentState.type = type;
            this.currentState.nullable = nullable;
            this.currentState.defaultValue = defaultValue;
			this.currentState.comment = comment;
			this.currentState.partition = partition;

			// ColumnState is a struct, so this assignment copies every field, and later setter
			// changes to currentState leave originalState as constructed.
			this.originalState = this.currentState;
		}
		#endregion

		public bool IsRenamed
		{
			get	{return this.currentState.name != this.originalState.name;}
		}

		public string OriginalName
		{
			get	{return this.originalState.name;}
		}

		/// <summary>
		/// Matching ignores case, so "varchar" gives VarChar (8). An unknown name gives 0, which is
		/// not a defined member; ColumnType then reads "".
		/// </summary>
		public static ColumnTypes TypeByName(string typeName)
		{
			foreach(ColumnTypes ct in Enum.GetValues(typeof(ColumnTypes)))
			{
				// A null typeName throws here on ToLower rather than giving 0.
				if(ct.ToString().ToLower() == typeName.ToLower())
					return ct;
			}
			return 0;
		}

		public static string TypeById(ColumnTypes id)
		{
			return Enum.GetName(typeof(ColumnTypes), id);
		}

	}
}
