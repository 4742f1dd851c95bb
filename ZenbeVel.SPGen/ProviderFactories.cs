namespace ZenbeVel.SPGen
{
	/// <summary>
	/// Pairs the DB2 generator with the DB2 schema provider.
	/// </summary>
	internal class Db2Factory : ProviderFactoryBase
	{
		public Db2Factory()
		{
		}

		public override ScriptGeneratorBase CreateScriptGenerator()
		{
			return new Db2Generator();
		}

		public override SchemaProviderBase CreateSchemaProvider()
		{
			return new Db2Provider();
		}
	}

	/// <summary>
	/// Pairs the MySQL generator with the MySQL schema provider.
	/// </summary>
	internal class MySqlFactory : ProviderFactoryBase
	{
		public MySqlFactory()
		{
		}

		public override ScriptGeneratorBase CreateScriptGenerator()
		{
			return new MySqlGenerator();
		}

		public override SchemaProviderBase CreateSchemaProvider()
		{
			return new MySqlDataProvider();
		}
	}

	/// <summary>
	/// Pairs the Oracle generator with the Oracle schema provider.
	/// </summary>
	internal class OracleFactory : ProviderFactoryBase
	{
		public OracleFactory()
		{
		}

		public override ScriptGeneratorBase CreateScriptGenerator()
		{
			return new OracleGenerator();
		}

		public override SchemaProviderBase CreateSchemaProvider()
		{
			return new OracleProvider();
		}
	}

	/// <summary>
	/// Pairs the PostgreSQL generator with the PostgreSQL schema provider.
	/// </summary>
	internal class PostgreSqlFactory : ProviderFactoryBase
	{
		public PostgreSqlFactory()
		{
		}

		public override ScriptGeneratorBase CreateScriptGenerator()
		{
			return new PostgreSqlGenerator();
		}

		public override SchemaProviderBase CreateSchemaProvider()
		{
			return new PostgreSqlSchemaProvider();
		}
	}

	/// <summary>
	/// Pairs the SQL Server generator with the SQL Server schema provider.
	/// </summary>
	internal class SqlServerFactory : ProviderFactoryBase
	{
		public SqlServerFactory()
		{
		}

		public override ScriptGeneratorBase CreateScriptGenerator()
		{
			return new SqlServerGenerator();
		}

		public override SchemaProviderBase CreateSchemaProvider()
		{
			return new SqlServerSchemaProvider();
		}
	}
}
