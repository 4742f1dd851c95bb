/*
 * Builds an in-memory model of two tables and runs the generators for SQL Server, Oracle, Db2 and
 * PostgreSQL, each into its own folder under the test directory. The checks cover the listed file
 * names, the SQL script text, and the C# and VB.NET classes. The SQL Server output is then loaded
 * through CommandMappingLoader, including two threads loading one application's mapping at the
 * same time. Finally, a one-file PostgreSQL script is run against a local server.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using Dratanor.Mapping;
using Npgsql;
using NUnit.Framework;

namespace ZenbeVel.SPGen.UnitTest
{
	/// <summary>
	/// Runs each live generator on a model of two tables, category and product (with a foreign key
	/// to category), as ExtractMetaDataStep builds it.
	/// </summary>
	[TestFixture]
	public class GenerationTest
	{
		private static Column NewColumn(string name, string type, bool key, bool foreign, string sequence)
		{
			Column c = new Column();
			c.Name = name;
			c.DataType = type;
			// Length is set only for char types, and precision and scale only for types starting
			// with dec or num. So nvarchar gives length 40, and numeric, like Oracle's NUMBER even
			// for id columns, gives precision 10 and scale 2.
			c.Length = type.ToLower().Contains("char") ? "40" : "";
			c.Precision = type.ToLower().StartsWith("dec") || type.ToLower().StartsWith("num") ? "10" : "";
			c.Scale = c.Precision == "" ? "" : "2";
			c.PrimaryKey = key;
			c.ForeignKey = foreign;
			// A column is an identity exactly when a sequence name is given.
			c.Identity = sequence != null;
			c.SequenceName = sequence;
			return c;
		}

		private static Table NewTable(string name, string schema, Column[] columns, string[] types)
		{
			Table t = new Table();
			t.TableName = name;
			t.TableSchema = schema;
			t.TableType = "TABLE";
			ArrayList keys = new ArrayList();
			ArrayList foreign = new ArrayList();
			foreach (string type in types)
			{
				// Each procedure is named table_TYPE, for example product_READALLFK; a new GUID is
				// passed as the last argument.
				StoredProcedure sp = new StoredProcedure(name + "_" + type, type, name, Guid.NewGuid().ToString());
				foreach (Column c in columns)
				{
					// DELETE procedures get no columns; every other type gets all of them.
					if (type != "DELETE")
						sp.AddColumn(c);
				}
				t.AddStoredProcedure(sp);
			}
			foreach (Column c in columns)
			{
				if (c.PrimaryKey) keys.Add(c);
				if (c.ForeignKey) foreign.Add(c);
			}
			// Key columns and foreign-key columns are gathered in column order and each added as
			// one list.
			t.AddPrimaryKey(keys);
			t.AddForeignKey(foreign);
			return t;
		}

		/// <summary>
		/// category(id, title) and product(id, category_id, name, price) in the database's own type
		/// names; keys come from sequences where the database names them.
		/// </summary>
		private static Table[] Model(string integer, string text, string money, bool sequences, string schema)
		{
			// Category has no READALLFK procedure because it has no foreign key; product's
			// category_id is the model's only foreign key.
			Table category = NewTable("category", schema, new Column[] {
				NewColumn("id", integer, true, false, sequences ? "category_id_seq" : null),
				NewColumn("title", text, false, false, null) },
				new string[] { "INSERT", "UPDATE", "DELETE", "READ", "READALL" });
			Table product = NewTable("product", schema, new Column[] {
				NewColumn("id", integer, true, false, sequences ? "product_id_seq" : null),
				NewColumn("category_id", integer, false, true, null),
				NewColumn("name", text, false, false, null),
				NewColumn("price", money, false, false, null) },
				new string[] { "INSERT", "UPDATE", "DELETE", "READ", "READALL", "READALLFK" });
			return new Table[] { category, product };
		}

		private static string Generate(DatabaseTypes.DatabaseType type, Table[] tables, bool oneFile, ArrayList files)
		{
			// Each database type writes under generated/<type>/. The folder is deleted first, so
			// files from an earlier run cannot satisfy the checks.
			string output = Path.Combine(TestContext.CurrentContext.TestDirectory, "generated", type.ToString()) + "/";
			if (Directory.Exists(output))
				Directory.Delete(output, true);
			foreach (Table table in tables)
				new DatabaseTypes().Create(type).Generate(table, "spgen", files, output, AppDomain.CurrentDomain.BaseDirectory, oneFile, false, true);
			return output;
		}

		[TestCase("SqlServer", "int", "nvarchar", "decimal", "product_procedures.sql", "CREATE PROCEDURE [dbo].[product_READALLFK]\n  @category_id int\nAS", "public decimal price")]
		[TestCase("Oracle", "NUMBER", "VARCHAR2", "NUMBER", "product_package.sql", "SELECT PRODUCT_ID_SEQ.NEXTVAL INTO p_id FROM DUAL;", "public decimal price")]
		[TestCase("Db2", "INTEGER", "VARCHAR", "DECIMAL", "product_procedures.sql", "CREATE PROCEDURE product_READALLFK (IN P_category_id INTEGER)", "public decimal price")]
		[TestCase("PostgreSql", "int4", "varchar", "numeric", "spgen_product_procedures.sql", "CREATE OR REPLACE FUNCTION \"product_READALLFK\"(p_category_id int4)", "public decimal price")]
		public void GeneratorWritesScriptAndClasses(string typeName, string integer, string text, string money, string script, string sql, string property)
		{
			DatabaseTypes.DatabaseType type = (DatabaseTypes.DatabaseType)Enum.Parse(typeof(DatabaseTypes.DatabaseType), typeName);
			// Only Oracle and PostgreSQL get sequence-backed keys, which the Oracle case checks
			// through its NEXTVAL line.
			bool sequences = type == DatabaseTypes.DatabaseType.Oracle || type == DatabaseTypes.DatabaseType.PostgreSql;
			ArrayList files = new ArrayList();
			string output = Generate(type, Model(integer, text, money, sequences, "spgen"), false, files);

			// With one script per table the list holds two names, and index 1, the second table,
			// is expected to be product's script.
			Assert.AreEqual(2, files.Count);
			Assert.AreEqual(script, files[1]);
			// Line endings are normalised, so the expected text with \n also matches a script
			// written with \r\n.
			StringAssert.Contains(sql, File.ReadAllText(Path.Combine(output, "SQLScript", script)).Replace("\r\n", "\n"));
			StringAssert.Contains(property, File.ReadAllText(Path.Combine(output, "Classes", "CSharp", "product.cs")));
			StringAssert.Contains("Public Property price As Decimal", File.ReadAllText(Path.Combine(output, "Classes", "VBNET", "product.vb")));
		}

		[Test]
		public void SqlServerMappingLoadsInTheDataMapper()
		{
			// Writes the SQL Server mapping that the generatedMapping setting, read for the
			// GenerationTest application, is expected to name.
			Generate(DatabaseTypes.DatabaseType.SqlServer, Model("int", "nvarchar", "decimal", false, "dbo"), false, new ArrayList());

			CommandDefinition load = CommandMappingLoader.GetCommandMapping("product.Load", "GenerationTest", "generatedMapping");
			Assert.AreEqual("product_READ", load.CommandText);
			Assert.AreEqual("@id", ((ParameterMapping)load.Parameters[0]).name);
			Assert.AreEqual("product", load.ClassMapping.ClassName);
			Assert.AreEqual("id", load.ClassMapping.PrimaryKey);
			// All four product columns are expected as class fields.
			Assert.AreEqual(4, load.ClassMapping.ClassFields.Count);
			// Besides the product.Load alias, the READALLFK procedure is looked up by its own
			// name.
			CommandDefinition byCategory = CommandMappingLoader.GetCommandMapping("product_READALLFK", "GenerationTest", "generatedMapping");
			Assert.AreEqual("@category_id", ((ParameterMapping)byCategory.Parameters[0]).name);

			// two requests that load one application's mapping at the same time both get it
			for (int i = 0; i < 20; i++)
			{
				// Each round uses a new application name, so both threads ask for a name that has
				// not been requested before.
				string application = "Concurrent" + i;
				// Either thread may set this; the Joins make its write visible before the
				// assertion.
				Exception failed = null;
				ThreadStart request = delegate
				{
					try { CommandMappingLoader.GetCommandMapping("product.Load", application, "generatedMapping"); }
					catch (Exception ex) { failed = ex; }
				};
				Thread first = new Thread(request), second = new Thread(request);
				first.Start();
				second.Start();
				first.Join();
				second.Join();
				Assert.IsNull(failed, application);
			}
		}

		/// <summary>
		/// One-file mode writes both tables into one script, listed once; it loads into PostgreSQL
		/// and its functions insert and read rows.
		/// </summary>
		[Test]
		public void PostgreSqlScriptRunsOnPostgreSql()
		{
			ArrayList files = new ArrayList();
			string output = Generate(DatabaseTypes.DatabaseType.PostgreSql, Model("int4", "varchar", "numeric", true, "spgen"), true, files);
			// In one-file mode a single schema-prefixed script is listed, once, for both tables.
			Assert.AreEqual(new string[] { "spgen_procedures.sql" }, files.ToArray());
			string script = File.ReadAllText(Path.Combine(output, "SQLScript", "spgen_procedures.sql"));

			using (NpgsqlConnection conn = new NpgsqlConnection("Host=127.0.0.1;Username=dratanor;Password=dratanor;Database=postgres"))
			{
				conn.Open();
				// The schema and sequences are dropped and created again so each run starts empty.
				// The sequences sit outside spgen because the model names them without a schema.
				new NpgsqlCommand(
					"DROP SCHEMA IF EXISTS spgen CASCADE; DROP SEQUENCE IF EXISTS category_id_seq, product_id_seq;" +
					"CREATE SCHEMA spgen; CREATE SEQUENCE category_id_seq; CREATE SEQUENCE product_id_seq;" +
					"CREATE TABLE spgen.category (id int4 PRIMARY KEY, title varchar(40));" +
					"CREATE TABLE spgen.product (id int4 PRIMARY KEY, category_id int4 REFERENCES spgen.category (id), name varchar(40), price numeric(10,2));", conn).ExecuteNonQuery();
				// The whole generated script runs as a single command text.
				new NpgsqlCommand(script, conn).ExecuteNonQuery();

				NpgsqlCommand insert = new NpgsqlCommand("SELECT \"category_INSERT\"(@title)", conn);
				insert.Parameters.AddWithValue("title", "Beverages");
				// The insert functions are expected to return the new id as an int.
				int category = (int)insert.ExecuteScalar();
				insert = new NpgsqlCommand("SELECT \"product_INSERT\"(@category, @name, @price)", conn);
				insert.Parameters.AddWithValue("category", category);
				insert.Parameters.AddWithValue("name", "Tea");
				insert.Parameters.AddWithValue("price", 4.5m);
				int product = (int)insert.ExecuteScalar();

				NpgsqlCommand read = new NpgsqlCommand("SELECT name FROM \"product_READALLFK\"(@category)", conn);
				read.Parameters.AddWithValue("category", category);
				Assert.AreEqual("Tea", read.ExecuteScalar());
				read = new NpgsqlCommand("SELECT title FROM \"category_READ\"(@id)", conn);
				read.Parameters.AddWithValue("id", category);
				Assert.AreEqual("Beverages", read.ExecuteScalar());
				Assert.AreNotEqual(0, product);
			}
		}
	}
}
