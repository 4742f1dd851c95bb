using System;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;
using System.Data.Odbc;

namespace ZenbeVel.SPGen
{
	/// <summary>
	/// Summary description for Db2Provider.
	/// </summary>
	class Db2Provider:SchemaProviderBase
	{
		/// <summary>
		///		Constructor
		/// </summary>
		public Db2Provider()
		{
		}

		/// <summary>
		///		List Columns in a Table
		/// </summary>
		/// <param name="ConnString">ConnectionString used to connect to Database</param>
		/// <param name="strCommand">Query used for listing columns in a table</param>
		/// <returns>DataTable of Columns for the table</returns>
		internal override DataTable ExecuteQuery(string ConnString, string strCommand)
		{			
			// The query goes through OleDbHelper with no parameters, so any table name must
			// already be quoted inside strCommand.
			return  OleDbHelper.ExecuteDataTable(ConnString,CommandType.Text,strCommand,null);
		}

		/// <summary>
		/// Returns null rather than an empty table; callers must check for null before reading
		/// rows.
		/// </summary>
		internal override DataTable GetSequences()
		{
			// no sequences for db2
			return null;
		}

		/// <summary>
		///		Default Connection String
		/// </summary>
		internal override string BuildConnectionString()	
		{
			string ls_NewConnectionString = "";

			// The IBM OLE DB provider is used, so the resulting string is only valid for OLE DB,
			// not for the ODBC classes.
			ls_NewConnectionString = @"Provider=IBMDADB2.1"; 
			ls_NewConnectionString = ls_NewConnectionString + ";User Id=" + UserId;
			ls_NewConnectionString = ls_NewConnectionString + ";Password=" + Password; 
			ls_NewConnectionString = ls_NewConnectionString + ";Data Source=" + ServerName; 

			return ls_NewConnectionString;			
		}

		/// <summary>
		///		Get Query for the type and database name provided.
		/// </summary>
		/// <param name="type">Type of the Query - Table, View, Column</param>
		/// <param name="databaseName">database on which the query will be executed</param>
		/// <param name="viewName">table or view whose columns are listed</param>
		/// <returns>Query of correesponding type</returns>
		internal override string BuildQuery(SchemaObjectType type, string databaseName, string viewName, string tableSchema)
		{
			string strCommand = null;

			// Single quotes are doubled so a table name can be embedded in a quoted SQL literal
			// without ending it early.
			if(viewName != null) viewName = viewName.Replace("'", "''");

			switch(type)
			{
				case SchemaObjectType.Table:
					// Note: Most of queries here force the type caps. This does not mean that the field names must be all caps on the 
					// tables in a DB2 database; it's just that all DB2 system tables have a field names in all caps... Since our query
					// is based on system tables, we must match their usage.
					strCommand = @"SELECT TABNAME AS TABLE_NAME, TABSCHEMA as TABLE_SCHEMA FROM SYSCAT.TABLES WHERE TYPE = 'T' AND DEFINER != 'SYSIBM' " +
						" ORDER BY TABLE_NAME ASC" ;
					break;
				case SchemaObjectType.View:
					strCommand = @"SELECT TABNAME AS TABLE_NAME, TABSCHEMA as TABLE_SCHEMA FROM SYSCAT.TABLES WHERE TYPE = 'V' AND DEFINER != 'SYSIBM' " +
						" ORDER BY TABLE_NAME ASC" ;					
					break;
				case SchemaObjectType.Column:
					// data_length and data_precision both come from LENGTH, so the two values are
					// always equal for DB2 columns.
					strCommand = @"SELECT c.COLNAME as column_name, c.TYPENAME as data_type, c.LENGTH as data_length, " +
						"c.LENGTH as data_precision, c.SCALE as data_scale, " +
						"CASE c.NULLS WHEN 'Y' THEN 1 ELSE 0 END AS ISNULLABLE, " + 
						"CASE  "+
							"WHEN c.KEYSEQ > 0 THEN 1 ELSE 0 END AS ISPRIMARYKEY, " +
						"CASE c.IDENTITY WHEN 'Y' THEN 1 ELSE 0 END AS ISIDENTITY, " +
						"CASE WHEN (SELECT CASE b.TYPE WHEN 'F' THEN 1 END " +
							"from SYSCAT.KEYCOLUSE a inner join SYSCAT.TABCONST b " +
							"on a.CONSTNAME = b.CONSTNAME " +
							"where a.TABNAME = '" + viewName.ToUpper() + "' and a.COLNAME = c.COLNAME and b.TYPE = 'F' FETCH FIRST ROW ONLY) = 1 THEN 1 ELSE 0 END as IsForeignKey, " +
						"CASE WHEN (SELECT CASE b.TYPE WHEN 'U' THEN 1 END " +
							"from SYSCAT.KEYCOLUSE a inner join SYSCAT.TABCONST b " +
						"on "+
							"a.CONSTNAME = b.CONSTNAME " +
						"where "+
							"a.TABNAME = '" + viewName.ToUpper() + "' and a.COLNAME = c.COLNAME and b.TYPE = 'U' FETCH FIRST ROW ONLY) =1 THEN 1 ELSE 0 END as HasUniqueConstraint " +
						"FROM SYSCAT.COLUMNS AS c " +
						"WHERE c.TABNAME = '" + viewName.ToUpper() + "'" ;
					break;
				default:
					strCommand = null;
					break;
			}
			return strCommand;
		}
	}
}
