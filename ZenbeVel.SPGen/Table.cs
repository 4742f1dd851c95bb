using System.Collections;

namespace ZenbeVel.SPGen
{
	/// <summary>
	/// Summary description for Table.
	/// </summary>
	public class Table
	{
		private string tableName;
		private string tableSchema;
		private string tableType;
		private SortedList storedProcedures;
		private ArrayList primaryKeys;
		private ArrayList foreignKeys;
		
		public Table( )
		{
			storedProcedures = new SortedList();
			primaryKeys = new ArrayList();
			foreignKeys = new ArrayList();
		}

		public string TableName
		{
			get { return tableName; }
			set { tableName = value; }
		}

		public string TableSchema
		{
			get { return tableSchema; }
			set { tableSchema = value; }
		}

		public string TableType
		{
			get { return tableType; }
			set { tableType = value; }
		}

		public SortedList StoredProcedures
		{
			get { return storedProcedures;}
			set { storedProcedures = value; }
		}

		public ArrayList PrimaryKeys
		{
			get { return primaryKeys; }
		}

		public ArrayList ForeignKeys
		{
			get { return foreignKeys; }
		}

		public void AddStoredProcedure( StoredProcedure sp )
		{
			// Keyed by ProcGuid, so a duplicate guid throws. Enumeration follows guid order, not
			// the order procedures were added.
			storedProcedures.Add( sp.ProcGuid , sp );
		}

		public void AddPrimaryKey( ArrayList pk )
		{
			// Replaces the list rather than appending to it. The caller's list is held by
			// reference.
			primaryKeys = pk;
		}

		public void AddForeignKey( ArrayList fk )
		{
			// Also a replacement, not an append.
			foreignKeys = fk;
		}
	}
}
