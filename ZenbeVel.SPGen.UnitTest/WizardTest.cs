/*
 * Drives the real wizard form end to end on an STA thread, against a local MariaDB sample schema.
 * Each test gets a fresh temporary working folder holding a copy of Configuration.xml, and the
 * process's current directory is set to that folder. The tests then read the settings the steps
 * saved from that copy, and TearDown deletes the folder with any generated output. A Windows Forms
 * timer closes every open form other than MainForm and records its type name in closedDialogs, so
 * the tests can assert which error or message boxes appeared. Private controls are reached by
 * reflection through Field, and Until and Next pump the message loop so the timer and step events
 * run while a test waits.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using MySql.Data.MySqlClient;
using NUnit.Framework;

namespace ZenbeVel.SPGen.UnitTest
{
	/// <summary>
	/// Drives the real MainForm under a display (Xvfb). Without a licence Step1 shows its error box
	/// and stays restricted; the tests close that box and begin behind Step1, at Step2, on the
	/// MariaDB schema spgen_sample (spgen_sample.sql).
	/// </summary>
	[TestFixture, Apartment(ApartmentState.STA)]
	public class WizardTest
	{
		/// <summary>
		/// Used only where the tests run generated scripts or the column query against the server;
		/// port 3306 here is the value typed into Step2.
		/// </summary>
		private const string Connection = "server=127.0.0.1;port=3306;database=spgen_sample;uid=dratanor;pwd=dratanor;SslMode=None";
		private string work;
		private MainForm form;
		/// <summary>
		/// Type names of the forms the timer closed, in closing order. Tests clear it just before
		/// the action they check, so a box raised earlier cannot satisfy the assertion.
		/// </summary>
		private List<string> closedDialogs = new List<string>();
		private System.Windows.Forms.Timer closer;

		[SetUp]
		public void SetUp()
		{
			work = Path.Combine(Path.GetTempPath(), "spgen-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(work);
			// The tests later load this copy to check what Step2 and Step4 saved, which relies on
			// the current directory being set to work on the next line.
			File.Copy(Path.Combine(TestContext.CurrentContext.TestDirectory, "Configuration.xml"), Path.Combine(work, "Configuration.xml"));
			Environment.CurrentDirectory = work;
			closedDialogs.Clear();
			// This timer ticks on the UI thread, so it fires only while messages are pumped: in a
			// modal box's own loop, or in DoEvents inside Until and Next. That is how a box opened
			// during a click gets closed without blocking the test.
			closer = new System.Windows.Forms.Timer();
			closer.Interval = 100;
			closer.Tick += delegate { CloseDialogs(); };
			closer.Start();
		}

		[TearDown]
		public void TearDown()
		{
			closer.Stop();
			if (form != null)
			{
				form.Dispose();
				form = null;
			}
			// The current directory leaves work before the recursive delete, which also removes
			// any output folder a test created there.
			Environment.CurrentDirectory = TestContext.CurrentContext.TestDirectory;
			Directory.Delete(work, true);
		}

		private void CloseDialogs()
		{
			// Application.OpenForms is copied first because Close removes forms from it, and
			// enumerating the live collection while it changes would throw.
			foreach (Form open in new ArrayList(Application.OpenForms))
			{
				if (!(open is MainForm))
				{
					closedDialogs.Add(open.GetType().Name);
					open.Close();
				}
			}
		}

		/// <summary>
		/// Walks from the runtime type up through each base type, because GetField on one type does
		/// not return private fields declared on its bases. It throws MissingFieldException naming
		/// the runtime type if no type in the chain has the field, and the cast to T throws if the
		/// field holds another type.
		/// </summary>
		private static T Field<T>(object target, string name)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
				if (field != null)
				{
					return (T)field.GetValue(target);
				}
			}
			throw new MissingFieldException(target.GetType().Name, name);
		}

		/// <summary>
		/// Pumps messages every 20 ms until done is true or the time runs out. It never fails on a
		/// timeout, so the caller's next assertion reports it; the last DoEvents lets events queued
		/// by the final check run.
		/// </summary>
		private static void Until(Func<bool> done, int seconds)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!done() && DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
			Application.DoEvents();
		}

		/// <summary>
		/// Clicks Next as a user would, so the current step's OnNext and its ValidateStep handlers
		/// decide whether the wizard moves.
		/// </summary>
		private void Next()
		{
			Field<Button>(form, "next").PerformClick();
			Application.DoEvents();
		}

		/// <summary>
		/// Opens the wizard, checks that Step1 holds it without a licence, and goes on to Step2
		/// with the MySQL entry of Configuration.xml (reached through Oracle) and the port.
		/// </summary>
		private ConnectionStep OpenAtStep2()
		{
			// Show raises Load; BaseWizard.OnLoad then lets the LoadSteps handler add the steps
			// and shows FirstStepName.
			form = new MainForm();
			form.Show();
			// While this waits, the timer closes the licence error box that Step1 opens, which the
			// assertion on closedDialogs below depends on.
			Until(() => form.GetStep("Step1") != null && form.GetStep("Step1").Visible, 10);
			Assert.IsTrue(((LicenseStep)form.GetStep("Step1")).IsRestricted);
			Assert.IsFalse(Field<Button>(form, "next").Enabled, "Step1 lets no one on without a licence");
			Assert.Contains("MessageBoxForm", closedDialogs);

			// Step1's designer sets no NextStep. Setting one and calling MoveNext directly skips
			// the disabled button and Step1's own OnNext.
			form.GetStep("Step1").NextStep = "Step2";
			form.MoveNext();
			ConnectionStep step2 = (ConnectionStep)form.GetStep("Step2");
			Assert.IsTrue(step2.Visible);
			// Checking Oracle first means the MySQL handler runs after Oracle's changes rather
			// than after the SQL Server default.
			Field<RadioButton>(step2, "radioButtonOracle").Checked = true;
			Field<RadioButton>(step2, "radioButtonMySQL").Checked = true;
			// The designer leaves the placeholder text "PORT" in this box.
			Field<TextBox>(step2, "textBoxPort").Text = "3306";
			return step2;
		}

		[Test]
		public void Step2ToStep3AndBackListsThreeTablesInEvaluation()
		{
			ConnectionStep step2 = OpenAtStep2();
			// Oracle hid the catalog; MySQL filters tables by it, so it is back
			Assert.IsTrue(Field<TextBox>(step2, "textBoxCatalog").Visible);
			Assert.IsTrue(Field<Label>(step2, "labelCatalog").Visible);
			Next();
			TableSelectionStep step3 = (TableSelectionStep)form.GetStep("Step3");
			Assert.IsTrue(step3.Visible);
			ListView tables = Field<ListView>(step3, "lvTable");
			// The count and the names at indexes 0 and 2 pin both the table set of the sample
			// schema and its order in the list.
			Assert.AreEqual(3, tables.Items.Count);
			Assert.AreEqual("category", tables.Items[0].Text);
			Assert.AreEqual("product", tables.Items[2].Text);
			Assert.AreEqual("product_list", Field<ListView>(step3, "lvView").Items[0].Text);

			// No pumping is needed here: OnBack calls MoveBack synchronously, which hides step3
			// and shows Step2 before the assertions run.
			Field<Button>(form, "back").PerformClick();
			Assert.IsTrue(form.GetStep("Step2").Visible);
			Assert.IsFalse(step3.Visible);
		}

		/// <summary>
		/// Windows authentication holds only while its button is checked; an empty server shows the
		/// error and keeps Step2 and the saved settings; once it is valid, Next saves the fields.
		/// </summary>
		[Test]
		public void EmptyServerStaysAtStep2AndValidFieldsAreSaved()
		{
			ConnectionStep step2 = OpenAtStep2();
			// With SQL Server chosen, UseWindowsAuth follows whichever authentication button is
			// checked at the time ValidateInput runs.
			Field<RadioButton>(step2, "radioButtonSQL").Checked = true;
			Field<RadioButton>(step2, "radioButtonSystem").Checked = true;
			Assert.IsTrue(step2.ValidateInput());
			Assert.IsTrue(step2.UseWindowsAuth);
			Field<RadioButton>(step2, "radioButtonSpecify").Checked = true;
			Assert.IsTrue(step2.ValidateInput());
			Assert.IsFalse(step2.UseWindowsAuth);

			Field<RadioButton>(step2, "radioButtonMySQL").Checked = true;
			Field<TextBox>(step2, "textBoxServer").Text = "";
			Field<TextBox>(step2, "textBoxCatalog").Text = "othercatalog";
			// Cleared so that the frmException checked below can only come from this Next.
			closedDialogs.Clear();
			Next();
			Until(() => closedDialogs.Contains("frmException"), 5);
			Assert.Contains("frmException", closedDialogs);
			Assert.IsTrue(step2.Visible);
			XmlDocument config = new XmlDocument();
			config.Load(Path.Combine(work, "Configuration.xml"));
			// The server value still equals the copy's original one, so the failed validation
			// wrote nothing.
			Assert.AreEqual("127.0.0.1", config.SelectSingleNode("/databases/database[@type='MySQL']/ServiceName").InnerText);

			Field<TextBox>(step2, "textBoxServer").Text = "127.0.0.1";
			Next();
			Assert.IsTrue(form.GetStep("Step3").Visible);
			config.Load(Path.Combine(work, "Configuration.xml"));
			// The catalog typed before the failed attempt is what gets written once the server is
			// valid.
			Assert.AreEqual("othercatalog", config.SelectSingleNode("/databases/database[@type='MySQL']/DatabaseName").InnerText);
		}

		/// <summary>
		/// Step6 fails on an output folder that is a file: the error is shown, and Step7 still shows
		/// its summary, with no scripts. No folder is picked yet, and the browser's path is empty.
		/// </summary>
		[Test]
		public void FailedGenerationStillShowsSummary()
		{
			Assert.AreEqual("", new FolderBrowser().DirectoryPath);
			Assert.AreEqual("", new ShellFolderBrowser().DirectoryPath);
			OpenAtStep2();
			// The two clicks go from Step2 to Step3, then on to Step4.
			Next();
			Next();
			// The copied Configuration.xml is an existing file, so it cannot serve as an output
			// folder.
			Field<TextBox>(form.GetStep("Step4"), "txtSQLOutputPath").Text = Path.Combine(work, "Configuration.xml");
			// btnExtract leaves Step4 for Step5, as the next test shows; the Next below then
			// starts generation.
			Field<Button>(form.GetStep("Step4"), "btnExtract").PerformClick();
			closedDialogs.Clear();
			Next();
			Until(() => form.GetStep("Step7").Visible, 30);
			Assert.Contains("frmException", closedDialogs);
			// The summary text ends right after its heading and a blank line, so no script file
			// names are listed.
			StringAssert.EndsWith("generated:\r\n\r\n", Field<TextBox>(form.GetStep("Step7"), "txtSP").Text);
		}

		[Test]
		public void ProcedureNamesFollowTheRules()
		{
			// An empty Hashtable is enough to build the step outside the wizard, so its private
			// naming helpers can be called by reflection.
			ExtractMetaDataStep step4 = new ExtractMetaDataStep(new Hashtable());
			MethodInfo replace = typeof(ExtractMetaDataStep).GetMethod("ReplaceSPName", BindingFlags.NonPublic | BindingFlags.Instance);
			MethodInfo name = typeof(ExtractMetaDataStep).GetMethod("GetSPName", BindingFlags.NonPublic | BindingFlags.Instance);
			// %TableName% and %ColumnName% are replaced; an unknown token is dropped
			// ("%TableName%_%Other%" gives "Orders_"); text without tokens comes back unchanged.
			// GetSPName joins prefix, name and suffix: "sp_" + "Orders_Insert" + "_v1".
			Assert.AreEqual("usp_Orders_GetByCustomerID", replace.Invoke(step4, new object[] { "usp_%TableName%_GetBy%ColumnName%", "Orders", "CustomerID" }));
			Assert.AreEqual("Orders_", replace.Invoke(step4, new object[] { "%TableName%_%Other%", "Orders", "" }));
			Assert.AreEqual("GetAll", replace.Invoke(step4, new object[] { "GetAll", "Orders", "" }));
			Assert.AreEqual("sp_Orders_Insert_v1", name.Invoke(step4, new object[] { "Orders_Insert", "sp_", "_v1" }));
		}

		[Test]
		public void StepsTwoToSevenGenerateWorkingMySqlProcedures()
		{
			// The output folder sits under work, so TearDown removes it.
			string output = Path.Combine(work, "out");
			OpenAtStep2();
			Next();
			Next();
			ExtractMetaDataStep step4 = (ExtractMetaDataStep)form.GetStep("Step4");
			Assert.IsTrue(step4.Visible);
			Field<TextBox>(step4, "txtSQLOutputPath").Text = output;
			// Extracting saves this prefix to Configuration.xml, and the procedure names in Step5
			// and in the scripts carry it.
			Field<TextBox>(step4, "txtPrefix").Text = "sp_";
			Field<Button>(step4, "btnExtract").PerformClick();
			XmlDocument config = new XmlDocument();
			config.Load(Path.Combine(work, "Configuration.xml"));
			Assert.AreEqual("sp_", config.SelectSingleNode("/databases/database[@type='MySQL']/Prefix").InnerText);

			// Step5: rename product's INSERT and leave its "added" column out
			Step5 step5 = (Step5)form.GetStep("Step5");
			Assert.IsTrue(step5.Visible);
			TreeView tree = Field<TreeView>(step5, "tvTables");
			TreeNode insert = FindNode(tree, "sp_product_Insert");
			Assert.IsNotNull(insert);
			Assert.IsNotNull(FindNode(tree, "sp_product_GetBycategory_id"));
			tree.SelectedNode = insert;
			// The rename and the unchecked column apply to the selected INSERT node once btnSave
			// is clicked.
			Field<TextBox>(step5, "txtProcName").Text = "product_Add";
			foreach (ListViewItem column in Field<ListView>(step5, "lvColumn").Items)
				if (column.Text == "added")
					column.Checked = false;
			Field<Button>(step5, "btnSave").PerformClick();

			Next();
			// Generation runs in Step6, so the test waits up to 60 s for the summary step to
			// appear.
			Until(() => form.GetStep("Step7").Visible, 60);
			Assert.IsTrue(form.GetStep("Step7").Visible);
			StringAssert.Contains("product_procedures.sql", Field<TextBox>(form.GetStep("Step7"), "txtSP").Text);

			string script = File.ReadAllText(Path.Combine(output, "SQLScript", "product_procedures.sql"));
			// renamed, and without the excluded column
			StringAssert.Contains("PROCEDURE `product_Add`(IN p_id int, IN p_category_id int, IN p_name varchar(40), IN p_price decimal(10,2))", script);
			using (MySqlConnection conn = new MySqlConnection(Connection))
			{
				conn.Open();
				// Runs the whole generated file so that its procedures exist on the server before
				// the calls below.
				new MySqlScript(conn, script).Execute();

				// A null p_id is sent as SQL NULL through Procedure, and the INSERT's first result
				// value is read as the new id.
				MySqlCommand add = Procedure(conn, "product_Add", "p_id", null, "p_category_id", 1, "p_name", "Tea", "p_price", 4.5m);
				long id = Convert.ToInt64(add.ExecuteScalar());

				// Only the INSERT left out "added", so the update still takes p_added.
				Procedure(conn, "sp_product_Update", "p_id", id, "p_category_id", 2, "p_name", "Green tea", "p_price", 5m, "p_added", null).ExecuteNonQuery();
				using (IDataReader row = Procedure(conn, "sp_product_GetSingle", "p_id", id).ExecuteReader())
				{
					Assert.IsTrue(row.Read());
					Assert.AreEqual("Green tea", row["name"]);
				}
				// After the update the product is in category 2, and the test expects it to be the
				// only product there.
				Assert.AreEqual(1, Count(Procedure(conn, "sp_product_GetBycategory_id", "p_category_id", 2)));
				Procedure(conn, "sp_product_Delete", "p_id", id).ExecuteNonQuery();
				// After the delete, GetAll must return no rows, so the sample table is expected to
				// hold no other products.
				Assert.AreEqual(0, Count(Procedure(conn, "sp_product_GetAll")));
			}

			// Compiles the generated class in memory with no extra references, then checks for
			// zero errors and a price property on product.
			CompilerResults compiled = CodeDomProvider.CreateProvider("CSharp").CompileAssemblyFromFile(
				new CompilerParameters { GenerateInMemory = true }, Path.Combine(output, "Classes", "CSharp", "product.cs"));
			Assert.AreEqual(0, compiled.Errors.Count);
			Assert.IsNotNull(compiled.CompiledAssembly.GetType("product").GetProperty("price"));
		}

		/// <summary>
		/// The ODBC reader's column query, run on MariaDB, reads spgen_sample's product alone, not
		/// the product table of spgen_other.
		/// </summary>
		[Test]
		public void OdbcColumnQueryReadsOneTable()
		{
			string sql = new MySqlOdbcProvider().BuildQuery(SchemaProviderBase.SchemaObjectType.Column, "spgen_sample", "product", null);
			// The ODBC provider's query text is run here through the MySQL data provider; five
			// columns and one primary key mean only spgen_sample's product was read.
			DataTable columns = new MySqlDataProvider().ExecuteQuery(Connection, sql);
			Assert.AreEqual(5, columns.Rows.Count);
			Assert.AreEqual(1, columns.Select("IsPrimaryKey = 1").Length);
		}

		/// <summary>
		/// Searches only the table nodes under the first root and returns the first procedure node
		/// whose text matches, or null.
		/// </summary>
		private static TreeNode FindNode(TreeView tree, string text)
		{
			foreach (TreeNode table in tree.Nodes[0].Nodes)
				foreach (TreeNode proc in table.Nodes)
					if (proc.Text == text)
						return proc;
			return null;
		}

		/// <summary>
		/// Takes its arguments as name/value pairs, so an odd count throws at parameters[i + 1].
		/// Null values become DBNull.Value, which the driver sends as SQL NULL.
		/// </summary>
		private static MySqlCommand Procedure(MySqlConnection conn, string name, params object[] parameters)
		{
			MySqlCommand cmd = new MySqlCommand(name, conn);
			cmd.CommandType = CommandType.StoredProcedure;
			for (int i = 0; i < parameters.Length; i += 2)
				cmd.Parameters.AddWithValue((string)parameters[i], parameters[i + 1] ?? DBNull.Value);
			return cmd;
		}

		/// <summary>
		/// Counts rows by reading them all. The reader is disposed before returning, so the
		/// connection is free for the next command.
		/// </summary>
		private static int Count(MySqlCommand cmd)
		{
			int rows = 0;
			using (IDataReader reader = cmd.ExecuteReader())
				while (reader.Read())
					rows++;
			return rows;
		}
	}
}
