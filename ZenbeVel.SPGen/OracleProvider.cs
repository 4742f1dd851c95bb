using System;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;

namespace ZenbeVel.SPGen
{
	class OracleProvider : SchemaProviderBase
	{
		/// <summary>
		///		Constructor
		/// </summary>
		public OracleProvider()
		{
		}

		/// <summary>
		///		List Columns in a Table
		/// </summary>
		/// <param name="ConnString">Connection String to Connect to Database</param>
		/// <param name="strCommand">Query used for listing the columns in a table</param>
		/// <returns>Datable of columns onto a table</returns>
		internal override DataTable ExecuteQuery(string ConnString, string strCommand)
		{
			return OleDbHelper.ExecuteDataTable(ConnString, CommandType.Text, strCommand, null);
		}

		/// <summary>
		///		List available sequences
		/// </summary>
		/// <returns></returns>
		internal override DataTable GetSequences() 
		{
			// Owner names are stored upper case in Oracle, so the schema is upper-cased and quotes
			// doubled before being embedded.
			string sql = "select sequence_name as name from all_sequences where sequence_owner ='"
						+ this.DatabaseName.ToUpper().Replace("'", "''") + "'";
			return OleDbHelper.ExecuteDataTable(BuildConnectionString(), CommandType.Text, sql, null);
		}

		/// <summary>
		///		Default Connection String
		/// </summary>
		internal override string BuildConnectionString()	
		{
			string ls_NewConnectionString = "";

			// Uses the msdaora OLE DB provider, so the string is for OleDbHelper only.
			ls_NewConnectionString = "Provider=msdaora;"; 
			ls_NewConnectionString = ls_NewConnectionString + "Data Source=" + ServerName;
			ls_NewConnectionString = ls_NewConnectionString + ";User Id=" + UserId;
			ls_NewConnectionString = ls_NewConnectionString + ";Password=" + Password; 

			return ls_NewConnectionString;					
		}

		/// <summary>
		///		Get Query for a type 
		/// </summary>
		/// <param name="type">Type of the Query (Table,View,Column)</param>
		/// <param name="databaseName">Database On which the query will be executed</param>
		/// <param name="resultFromListTable">Required value of the Query</param>
		/// <returns>Oracle Query</returns>
		internal override string BuildQuery(SchemaObjectType type, string databaseName, string viewName, string tableSchema)
		{
			string strCommand = null;

			if(databaseName != null) databaseName = databaseName.Replace("'", "''");
			if(viewName != null) viewName = viewName.Replace("'", "''");

			switch(type)
			{
				case SchemaObjectType.Table:
					// Views are returned with column VIEW_NAME, not TABLE_NAME, so readers must
					// handle both names.
					strCommand = "SELECT TABLE_NAME, OWNER as TABLE_SCHEMA FROM ALL_TABLES WHERE OWNER = '" + databaseName.ToUpper() + "' ORDER BY TABLE_NAME ASC";
					break;
				case SchemaObjectType.View:
					strCommand = "SELECT VIEW_NAME, OWNER as TABLE_SCHEMA FROM ALL_VIEWS WHERE OWNER = '" + databaseName.ToUpper() + "' ORDER BY VIEW_NAME ASC";
					break;
				case SchemaObjectType.Column:
					strCommand = "SELECT "+
						"all_tab_columns.column_name,"+
						"all_tab_columns.data_type,"+
						"all_tab_columns.data_length,"+
						"all_tab_columns.data_precision,"+
						"all_tab_columns.data_scale,"+
						"all_tab_columns.nullable as IsNullable,"+
						"DECODE"+
						"((SELECT b.constraint_type "+
						"FROM all_cons_columns a, all_constraints b "+
						"WHERE a.owner = '" + databaseName.ToUpper() + "' "+
						"and a.constraint_name = b.constraint_name "+
							"AND a.table_name = '" + viewName.ToUpper() + "' "+
							"and b.constraint_type = 'P' "+
							"AND a.column_name = all_tab_columns.column_name "+
							"and rownum = 1), "+
						"'P', 1, 0) as IsPrimaryKey,"+
						"DECODE"+
						"((select b.constraint_type "+
						"from all_cons_columns a, all_constraints b "+
						"WHERE a.owner = '" + databaseName.ToUpper() + "' "+
						"and a.constraint_name = b.constraint_name "+
							"AND a.table_name = '" + viewName.ToUpper() + "' "+
							"and b.constraint_type = 'R' "+
							"AND a.column_name = all_tab_columns.column_name "+
							"and rownum = 1), "+
						"'R', 1, 0) as IsForeignKey, "+
						"DECODE"+
						"((select b.constraint_type "+
						"from all_cons_columns a, all_constraints b "+
						"WHERE a.owner = '" + databaseName.ToUpper() + "' "+
						"and a.constraint_name = b.constraint_name "+
							"AND a.table_name = '" + viewName.ToUpper() + "' "+
							"and b.constraint_type = 'U' "+
							"AND a.column_name = all_tab_columns.column_name "+
							"and rownum = 1), "+
						"'U', 1, 0) as HasUniqueConstraint, "+
						"DECODE((select sequence_name from all_sequences where sequence_owner = '" + databaseName.ToUpper() + "' and rownum = 1), null, 0, 0) as IsIdentity "+
						"FROM all_tab_columns WHERE all_tab_columns.table_name = '" + viewName.ToUpper() + "' " +
						"AND all_tab_columns.owner = '" + databaseName.ToUpper() + "'";					
					break;
				default:
					strCommand = null;
					break;
			}
			return strCommand;
		}
	}
}
