/*
 * Supplies the PostgreSQL parts a schema provider needs: an OLE DB connection string, catalogue
 * queries for each object type, and query execution through OleDbHelper. BuildQuery only returns
 * SQL text. ExecuteQuery runs that text against a connection string the caller passes, while
 * GetSequences builds its own from the inherited server, database and login properties. Table and
 * view lists are limited to the public schema.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace ZenbeVel.SPGen
{
  /// <summary>
  /// PostgreSQL implementation of SchemaProviderBase.
  /// </summary>
  internal class PostgreSqlSchemaProvider : SchemaProviderBase
  {  
	public PostgreSqlSchemaProvider():base(){}

	/// <summary>
	/// Joins the inherited values into keyword pairs exactly as they are. For example, ServerName
	/// "srv" and DatabaseName "shop" give "Provider=PostgreSQL;Data Source=srv;Location=shop;User
	/// Id=…;Password=…".
	/// </summary>
	internal override string BuildConnectionString()
	{
		string strConnection = "";
		strConnection = "Provider=PostgreSQL";
		strConnection += ";Data Source=" + this.ServerName;
		strConnection += ";Location=" + this.DatabaseName;
		strConnection += ";User Id=" + this.UserId;
		strConnection += ";Password=" + Password;

		return strConnection;
	}

	internal override DataTable ExecuteQuery(string oleDBConnectionString, string commandText)
	{
		return OleDbHelper.ExecuteDataTable(oleDBConnectionString, CommandType.Text, commandText);
	}


	internal override DataTable GetSequences()
	{
		// Returns one row per user sequence, with its name in a column called name.
		string strSql = @"select relname as name from pg_statio_user_sequences;";
		return OleDbHelper.ExecuteDataTable(this.BuildConnectionString(), CommandType.Text, strSql);
	}

	/// <summary>
	/// The database and tableSchema arguments are not read, and viewName names the table for Column
	/// queries. Any other SchemaObjectType leaves text null, so the method returns null.
	/// </summary>
	internal override string BuildQuery(SchemaObjectType type, string database, string viewName, string tableSchema)
	{
		string text = null;

		switch (type)
		{
			//Gets a list of tables
			case SchemaObjectType.Table: 
				text = "SELECT TABLE_NAME, TABLE_SCHEMA FROM INFORMATION_SCHEMA.TABLES WHERE  TABLE_SCHEMA = 'public' AND TABLE_TYPE = 'BASE TABLE' ORDER BY TABLE_NAME ASC"; 			
				break;

			//Gets a list of views
			case SchemaObjectType.View:
				text = "SELECT TABLE_NAME, TABLE_SCHEMA FROM INFORMATION_SCHEMA.TABLES WHERE  TABLE_SCHEMA = 'public' AND TABLE_TYPE = 'VIEW' ORDER BY TABLE_NAME ASC"; 
				break;
			
			//Gets all field of a table
			case SchemaObjectType.Column:
        // Single quotes are doubled so the name stays inside the SQL literal, so order's becomes
        // order''s. A null name concatenates as an empty string, which gives TABLE_NAME = '' and
        // no rows.
        string safeTablename = viewName == null ? null : viewName.Replace("'", "''");
        // Each key flag is a correlated subquery that joins key column usage to table constraints
        // by constraint name, matched on this table and on the outer column's name. LIMIT 1 keeps
        // a single row when a column belongs to several such constraints. When no row is found the
        // comparison is null, so the CASE yields 0. udt_name returns PostgreSQL's internal type
        // names, IsIdentity is always 0, and columns come back in ordinal_position order.
        text = 
	  	  "SELECT INFORMATION_SCHEMA.COLUMNS.column_name," +
	  	  "INFORMATION_SCHEMA.COLUMNS.udt_name as data_type, " +
	  	  "INFORMATION_SCHEMA.COLUMNS.numeric_precision as data_precision, INFORMATION_SCHEMA.COLUMNS.numeric_scale as data_scale, "+ 
	  	  "INFORMATION_SCHEMA.COLUMNS.is_nullable as IsNullable, INFORMATION_SCHEMA.COLUMNS.CHARACTER_MAXIMUM_LENGTH as Data_Length, " + 
	  	  " (CASE WHEN (" +
            "SELECT CASE INFORMATION_SCHEMA.TABLE_CONSTRAINTS.CONSTRAINT_TYPE WHEN 'PRIMARY KEY' THEN 1" +
  	  	    "\tEND" +
  	  	    "\tFROM INFORMATION_SCHEMA.KEY_COLUMN_USAGE " +
  	  	    "INNER JOIN INFORMATION_SCHEMA.TABLE_CONSTRAINTS " +
              "ON INFORMATION_SCHEMA.KEY_COLUMN_USAGE.CONSTRAINT_NAME=INFORMATION_SCHEMA.TABLE_CONSTRAINTS.CONSTRAINT_NAME " +
            "WHERE INFORMATION_SCHEMA.KEY_COLUMN_USAGE.TABLE_NAME = '" + safeTablename + @"' AND " +
            "INFORMATION_SCHEMA.KEY_COLUMN_USAGE.COLUMN_NAME = INFORMATION_SCHEMA.COLUMNS.COLUMN_NAME AND " +
            "INFORMATION_SCHEMA.TABLE_CONSTRAINTS.CONSTRAINT_TYPE = 'PRIMARY KEY' " +
            "LIMIT 1)=1 THEN 1 ELSE 0 END) AS IsPrimaryKey, " +
          "(CASE WHEN (" +
            "SELECT CASE INFORMATION_SCHEMA.TABLE_CONSTRAINTS.CONSTRAINT_TYPE WHEN 'FOREIGN KEY' THEN 1 END " +
            "FROM INFORMATION_SCHEMA.KEY_COLUMN_USAGE " +
            "INNER JOIN INFORMATION_SCHEMA.TABLE_CONSTRAINTS " +
              "ON INFORMATION_SCHEMA.KEY_COLUMN_USAGE.CONSTRAINT_NAME=INFORMATION_SCHEMA.TABLE_CONSTRAINTS.CONSTRAINT_NAME " +
            "WHERE INFORMATION_SCHEMA.KEY_COLUMN_USAGE.TABLE_NAME = '" + safeTablename + @"' AND " +
            "INFORMATION_SCHEMA.KEY_COLUMN_USAGE.COLUMN_NAME = INFORMATION_SCHEMA.COLUMNS.COLUMN_NAME AND " +
            "INFORMATION_SCHEMA.TABLE_CONSTRAINTS.CONSTRAINT_TYPE = 'FOREIGN KEY' " +
            "LIMIT 1)=1 THEN 1 ELSE 0 END) AS IsForeignKey, " +
          "(CASE WHEN (" +
          "SELECT CASE INFORMATION_SCHEMA.TABLE_CONSTRAINTS.CONSTRAINT_TYPE WHEN 'UNIQUE' THEN 1 END " +
          "FROM INFORMATION_SCHEMA.KEY_COLUMN_USAGE " +
          "INNER JOIN INFORMATION_SCHEMA.TABLE_CONSTRAINTS " +
            "ON INFORMATION_SCHEMA.KEY_COLUMN_USAGE.CONSTRAINT_NAME=INFORMATION_SCHEMA.TABLE_CONSTRAINTS.CONSTRAINT_NAME " +
          "WHERE INFORMATION_SCHEMA.KEY_COLUMN_USAGE.TABLE_NAME = '" + safeTablename + @"' AND " +
            "INFORMATION_SCHEMA.KEY_COLUMN_USAGE.COLUMN_NAME = INFORMATION_SCHEMA.COLUMNS.COLUMN_NAME AND " +
            "INFORMATION_SCHEMA.TABLE_CONSTRAINTS.CONSTRAINT_TYPE = 'UNIQUE' " +
            "LIMIT 1)=1 THEN 1 ELSE 0 END) AS HasUniqueConstraint, " +
          "(SELECT 0) as IsIdentity  " +
           "FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = '" + safeTablename + "' ORDER BY ordinal_position ";
			break;
		}
		return text;
	}
  }
}
