using System;
using System.Data;

namespace ZenbeVel.SPGen
{
	/// <summary>
	/// Base class for reading schema information from a database.
	/// </summary>
	internal abstract class SchemaProviderBase
	{
		#region Enumerators
		/// <summary>
		/// The DB2 and SQL Server BuildQuery overrides have no case for None, so it yields a null
		/// query.
		/// </summary>
		public enum SchemaObjectType
		{
			/// <summary>
			/// Used as a invalid value
			/// </summary>
			None,

			/// <summary>
			/// Gets information about which tables are contained in a specified database
			/// </summary>
			Table,

			/// <summary>
			/// Gets information about which views are contained in a specified database.
			/// </summary>
			View,

			/// <summary>
			/// Gets information about which columns a specified table contains.
			/// </summary>
			Column
		};
		#endregion

		#region Private Members
		/// <summary>
		/// The name of the server containing the database to connect to.
		/// </summary>
		private string serverName;

		/// <summary>
		/// The default database to connect to.
		/// </summary>
		private string databaseName;

		/// <summary>
		/// The login to pass when connecting to the database.
		/// </summary>
		private string userId;

		/// <summary>
		/// The password to pass when connecting to the database.
		/// </summary>
		private string password;

		/// <summary>
		/// Additional options for the connection.
		/// </summary>
		private string additionalOptions;

		/// <summary>
		/// Indicates wether to use Integrated Security with
		/// This connection or to use the login and password.
		/// </summary>
		private bool integratedSecurity;
		#endregion

		#region Constructors
		public SchemaProviderBase()
		{

		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Gets information about what tables make up a specified database.
		/// </summary>
		/// <returns>
		/// A <see cref="DataTable"/> that contains information about what tables a specified database contains.
		/// </returns>
		public DataTable GetTables()
		{
			// A new connection string is built on every call, so changed connection properties
			// apply to the next query.
			string strConnection		= this.BuildConnectionString();

			// Table and view queries take no object name. Null is passed, and EscapeLiteral keeps
			// it null.
			string strSQL				= this.BuildQuery(SchemaProviderBase.SchemaObjectType.Table,
													  DatabaseName, null, null);

			return ExecuteQuery(strConnection, strSQL);
		}

		/// <summary>
		/// Gets information about what views make up a specified database.
		/// </summary>
		/// <returns>
		/// A <see cref="DataTable"/> that contains information about what views a specified database contains.
		/// </returns>
		public DataTable GetViews()
		{
			string strConnection		= this.BuildConnectionString();

			string strSQL				= this.BuildQuery(SchemaProviderBase.SchemaObjectType.View,
													  DatabaseName, null, null);

			return ExecuteQuery(strConnection, strSQL);
		}

		/// <summary>
		/// Gets information about what columns make up a specified table or view.
		/// </summary>
		/// <param name="database">The database of the table/view.</param>
		/// <param name="viewName">The name of the table/view.</param>
		/// <param name="tableSchema">The schema of the table/view.</param>
		/// <returns>
		/// A <see cref="DataTable"/> that contains information about what columns a specified database contains.
		/// </returns>
		public DataTable GetColumns(string database, string viewName, string tableSchema)
		{
			string strConnection = this.BuildConnectionString();

			// Columns use the database argument, not the DatabaseName property.
			string strSQL = this.BuildQuery(SchemaProviderBase.SchemaObjectType.Column, database, viewName, tableSchema);

			return ExecuteQuery(strConnection, strSQL);
		}
		#endregion

		#region Public Properties
		public string ServerName
		{
			get
			{
				return serverName;
			}
			set
			{
				serverName = value;
			}
		}

		public string DatabaseName
		{
			get
			{
				return databaseName;
			}
			set
			{
				databaseName = value;
			}
		}

		public string UserId
		{
			get
			{
				return userId;
			}
			set
			{
				userId = value;
			}
		}

		public string Password
		{
			get
			{
				return password;
			}
			set
			{
				password = value;
			}
		}

		public string AdditionalOptions
		{
			get
			{
				return additionalOptions;
			}
			set
			{
				additionalOptions = value;
			}
		}

		public bool IntegratedSecurity
		{
			get
			{
				return integratedSecurity;
			}
			set
			{
				integratedSecurity = value;
			}
		}
		#endregion

		#region Abstract Methods
		/// <summary>
		/// Builds the connection string for the database.
		/// </summary>
		/// <returns>
		/// The connection string.
		/// </returns>
		internal abstract string BuildConnectionString();

		/// <summary>
		/// Gets the SQL.
		/// </summary>
		/// <returns>
		/// The SQL.
		/// </returns>
		internal abstract string BuildQuery(SchemaObjectType target, string database, string viewName, string tableSchema);

		/// <summary>
		/// Both the DB2 and SQL Server providers return null here, so callers must handle null.
		/// </summary>
		internal virtual DataTable GetDatabaseTable()
		{
			return null;
		}

		/// <summary>
		/// Gets the names of the database's sequences in a "name" column; null where the database has none.
		/// </summary>
		internal virtual DataTable GetSequences()
		{
			return null;
		}

		/// <summary>
		/// Reads Data from the database
		/// </summary>
		/// <param name="connectionString">Set the connection string</param>
		/// <param name="strSQL">Set the apropriate SQL</param>
		/// <returns>
		/// Returns the data in as respect to the given SQL.
		/// </returns>
		abstract internal DataTable ExecuteQuery(string connectionString, string strSQL);
		#endregion

		/// <summary>
		/// Doubles single quotes so the value can be placed inside an SQL string literal.
		/// </summary>
		protected static string EscapeLiteral(string value)
		{
			// Doubles each quote for use inside an SQL string literal: O'Brien becomes O''Brien.
			// Only quotes are changed, and null stays null.
			return value == null ? null : value.Replace("'", "''");
		}
	}
}
