namespace ZenbeVel.SPGen
{
	/// <summary>
	/// Pairs the default script generator with the Db2 schema provider.
	/// </summary>
	internal class DefaultFactory : ProviderFactoryBase
	{
		public DefaultFactory()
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
	internal class KeyedFactory : ProviderFactoryBase
	{
		public KeyedFactory()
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
	internal class ExtendedFactory : ProviderFactoryBase
	{
		public ExtendedFactory()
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
	internal class LegacyFactory : ProviderFactoryBase
	{
		public LegacyFactory()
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
	internal class ModernFactory : ProviderFactoryBase
	{
		public ModernFactory()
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
