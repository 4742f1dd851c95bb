/*
 * Maps a DatabaseType to a provider factory, then asks that factory for a schema provider or a
 * script generator. A new factory is built on each call.
 */
namespace ZenbeVel.SPGen
{
	/// <summary>
	/// Creates the schema reader and the script generator of a database type.
	/// </summary>
	internal class DatabaseTypes
	{
		public DatabaseTypes()
		{
		}

		public enum DatabaseType
		{
			SqlServer = 0,
			Oracle = 1,
			Db2 = 2,
			PostgreSql = 3,
			MySql = 4
		}

		private ProviderFactoryBase GetFactory(DatabaseType type)
		{
			switch (type)
			{
				case DatabaseType.SqlServer:
					return new SqlServerFactory();
				case DatabaseType.Oracle:
					return new OracleFactory();
				case DatabaseType.Db2:
					return new Db2Factory();
				case DatabaseType.PostgreSql:
					return new PostgreSqlFactory();
				// MySql and any value outside the listed members, such as a cast integer, get the
				// MySQL factory.
				default:
					return new MySqlFactory();
			}
		}

		public SchemaProviderBase GetProvider(DatabaseType type)
		{
			return GetFactory(type).CreateSchemaProvider();
		}

		public ScriptGeneratorBase Create(DatabaseType type)
		{
			return GetFactory(type).CreateScriptGenerator();
		}

		public ScriptGeneratorBase GetGenerator(DatabaseType type)
		{
			return Create(type);
		}
	}
}
