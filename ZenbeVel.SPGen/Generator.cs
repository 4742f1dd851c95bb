/*
 * Turns database schema metadata into generated output, and holds the controls and wizard step
 * that drive the work. GenerationProgressStep runs on a worker thread. It picks a
 * ScriptGeneratorBase from the database type chosen in the connection step, then calls Generate
 * once per table of the edited database, passing one shared file list. PostgreSqlGenerator builds
 * an XML document per table and runs it through XSL templates to write SQL scripts, metadata and
 * C#/VB.NET classes. The Db2 and SQL Server providers build OLE DB connection strings and catalog
 * queries for tables, views and columns. Defining TRACE keeps the Trace.WriteLine call in
 * BulletList.OnPaint compiled in.
 */
#define TRACE
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Drawing.Text;
using System.Data.OleDb;

using Npgsql;
using MySql.Data.MySqlClient;

namespace ZenbeVel.SPGen
{

	#region Postgres
	/// <summary>
	/// PostgreSQL generator: the XML document built for a table is the single input to every
	/// template, and GetTemplatePath selects the PostgreSQL XSL files.
	/// </summary>
	internal class PostgreSqlGenerator: ScriptGeneratorBase
	{
		public PostgreSqlGenerator()
		{
		}

		/// <summary>
		/// Writes every output for one table. The metadata XML is saved only when saveMetadata is
		/// true, and generateCode alone decides whether the C# and VB.NET class files are produced.
		/// spList collects script file names across calls, so the caller passes the same list for
		/// every table.
		/// </summary>
		override internal void Generate(Table table,
										string databaseName,
										ArrayList spList,
										string targetPath,
										string basePath,
										bool oneScript,
										bool saveMetadata,
										bool generateCode)
		{
			// Stays false unless oneScript is set, and is passed on to Transform together with the
			// shared file name.
			bool oneScriptFile = false;
			XmlDocument tableDoc;

			// The same document feeds the metadata file, the SQL script and both class files, so
			// it is built once per table.
			tableDoc = BuildXmlDocument(table, databaseName);

			if(saveMetadata)
			{
				// Paths are joined by plain concatenation, so basePath must already end with a
				// backslash.
				if(!System.IO.Directory.Exists(basePath + @"Metadata\PostgreSQL\"))
				{
					System.IO.Directory.CreateDirectory(basePath + @"Metadata\PostgreSQL\");
				}

				// The file name is schema and table joined by an underscore: schema "public" and
				// table "orders" give Metadata\PostgreSQL\public_orders.xml under basePath.
				tableDoc.Save(basePath + @"Metadata\PostgreSQL\"
					+ String.Format("{0}_{1}",
							  		table.TableSchema,
									table.TableName) + ".xml");
			}
			//generate the stored procedures
			//we need to know the sp name
			string spFileName = "";

			// In one-script mode every table shares one file name. For database "shop" that name
			// is shop_procedures.sql, and it is listed only once, when the first table finds
			// spList empty.
			if (oneScript)
			{
				//name the SQL output file
				oneScriptFile = true;
				spFileName = databaseName + "_procedures.sql";
				if(spList.Count < 1) //if spList has been used for spFiles
					spList.Add(spFileName);
			}
			else
			{
				// In per-table mode each call adds its own name, for example
				// public_orders_procedures.sql for schema public and table orders.
				spFileName = table.TableSchema + "_" + table.TableName + "_procedures.sql";
				spList.Add(spFileName);
			}

			// Scripts are always written. The class files further down depend on generateCode
			// alone.
			GenerateStoredProcedures(tableDoc, basePath, targetPath, spFileName, oneScriptFile);

			if(generateCode)
			{
				GenerateCSharpClassFiles(tableDoc, table.TableName, basePath, targetPath);
				GenerateVBClassFiles(tableDoc, table.TableName, basePath, targetPath);
			}
		}

		/// <summary>
		/// With an empty targetPath the class goes under basePath in a PostgreSQL-specific folder.
		/// Otherwise it goes under targetPath without the database folder. The folder is created when
		/// missing, and the file is named after the table alone, without its schema.
		/// </summary>
		private void GenerateVBClassFiles(XmlDocument tableDoc,
											string tableName,
											string basePath,
											string targetPath)
		{
			string xsltString = GetTemplatePath("VBNET");
			string fileName =  tableName + ".vb";
			// Example: basePath C:\App\ with an empty targetPath gives
			// C:\App\Classes\PostgreSQL\VBNET\orders.vb, and targetPath D:\Out\ gives
			// D:\Out\Classes\VBNET\orders.vb.
			if (targetPath.Length == 0)
			{
				 targetPath = basePath + @"Classes\PostgreSQL\VBNET\";
			}
			else
			{
				targetPath = targetPath + @"Classes\VBNET\";
			}

			if(!System.IO.Directory.Exists(targetPath))
			{
				System.IO.Directory.CreateDirectory(targetPath);
			}

			base.Transform(tableDoc.OuterXml, xsltString, targetPath + fileName, false);
		}

		private void GenerateCSharpClassFiles(XmlDocument tableDoc,
											string tableName,
											string basePath,
											string targetPath)
		{
			string xsltString = GetTemplatePath("CSHARP");
			string fileName =  tableName + ".cs";
			if (targetPath.Length == 0)
			{
				 targetPath = basePath + @"Classes\PostgreSQL\CSharp\";
			}
			else
			{
				targetPath = targetPath + @"Classes\CSharp\";
			}

			if(!System.IO.Directory.Exists(targetPath))
			{
				System.IO.Directory.CreateDirectory(targetPath);
			}

			base.Transform(tableDoc.OuterXml, xsltString, targetPath + fileName, false);
		}

		private void GenerateStoredProcedures(XmlDocument tableDoc,
												string basePath,
												string targetPath,
												string fileName,
												bool oneScriptFile)
		{
			string xsltString = GetTemplatePath("SP");
			//so now we have the xml, now time to generate the sp from the sql template xslt
			if (targetPath.Length == 0)
			{
				 targetPath = basePath + @"SQLScript\PostgreSQL\";
			}
			else
			{
				targetPath = targetPath + @"SQLScript\";
			}

			if(!System.IO.Directory.Exists(targetPath))
			{
				System.IO.Directory.CreateDirectory(targetPath);
			}

			base.Transform(tableDoc.OuterXml, xsltString, targetPath + fileName, oneScriptFile);
		}

		/// <summary>
		/// Builds the document the templates receive. A zenbevel root holds Table, TableSchema and
		/// Database, then one procedure element per stored procedure, then one primarykey element
		/// per key column.
		/// </summary>
		override internal XmlDocument BuildXmlDocument(Table table, string databaseName)
		{
			XmlDocument doc		  = new XmlDocument();
			// Adds the XML declaration before the root element.
			doc.AppendChild(doc.CreateProcessingInstruction("xml",
															"version='1.0'"));

			XmlNode zenbevel = doc.CreateNode(XmlNodeType.Element, "zenbevel", null);
			AddElement(doc, zenbevel, "Table", table.TableName);
			AddElement(doc, zenbevel, "TableSchema", table.TableSchema);
			AddElement(doc, zenbevel, "Database", databaseName);
			doc.AppendChild(zenbevel);

			//generate sp xml segment
			SortedList storedProcs = table.StoredProcedures;

			// SortedList enumerates its keys in sorted order, so procedure elements appear in key
			// order rather than in the order they were added.
			foreach(string key in storedProcs.Keys)
			{
				StoredProcedure spElem = (StoredProcedure)storedProcs[key];

				XmlNode procedure = AddElement(doc, zenbevel, "procedure");

				AddElement(doc, procedure, "name", spElem.ProcName);
				AddElement(doc, procedure, "type", spElem.ProcType);

				XmlNode parameters = AddElement(doc, procedure, "parameters");

				foreach (Column column in spElem.Columns)
				{
					// Excluded columns get no parameter element, but the foreign key check below
					// sits outside this test and still runs for them.
					if(!column.Excluded)
					{
						bool isValidPara = true;
						// For UPDATE procedures, primary key and identity columns are left out of
						// the parameter list. The type is upper-cased first, so "update" matches
						// as well.
						if (column.PrimaryKey || column.Identity)
						{
							if (spElem.ProcType.ToUpper() == "UPDATE")
							{
								isValidPara = false;
							}
						}

						if (isValidPara)
						{
						XmlNode parameter = AddElement(doc, parameters, "parameter");

						AddElement(doc, parameter, "name", column.Name);
						AddElement(doc, parameter, "type", column.DataType);
						AddElement(doc, parameter, "length", column.Length);
						AddElement(doc, parameter, "precision", column.Precision);
						AddElement(doc, parameter, "scale", column.Scale);
						AddElement(doc, parameter, "isIdentity", column.Identity.ToString());

						// This comparison is case-sensitive, unlike the UPDATE test above. Only
						// identity columns of a procedure typed exactly "INSERT" get the extra
						// elements, including the sequence name.
						if (spElem.ProcType == "INSERT" && column.Identity)
						{
							AddElement(doc, parameter, "isIdentity", column.PrimaryKey.ToString());
							AddElement(doc, parameter, "SequenceName", column.SequenceName.ToString());
						}
						}
					}

					// READALLFK procedures get one foreignkey element per foreign key column, as a
					// direct child of the procedure rather than of parameters.
					if (column.ForeignKey && spElem.ProcType == "READALLFK")
					{
						XmlNode foreignkey = AddElement(doc, procedure, "foreignkey");

						AddElement(doc, foreignkey, "name", column.Name);
						AddElement(doc, foreignkey, "type", column.DataType);
						AddElement(doc, foreignkey, "length", column.Length);
						AddElement(doc, foreignkey, "precision", column.Precision);
						AddElement(doc, foreignkey, "scale", column.Scale);
					}
				}
			}

			// Primary key elements go under the root after all procedure elements, in the order of
			// table.PrimaryKeys.
			foreach(Column pkElem in table.PrimaryKeys)
			{
				XmlNode primarykey = AddElement(doc, zenbevel, "primarykey");

				AddElement(doc, primarykey, "name", pkElem.Name);
				AddElement(doc, primarykey, "type", pkElem.DataType);
				AddElement(doc, primarykey, "length", pkElem.Length);
				AddElement(doc, primarykey, "precision", pkElem.Precision);
				AddElement(doc, primarykey, "scale", pkElem.Scale);
			}

			return doc;
		}

		/// <summary>
		/// Maps a template key to an XSL file under TemplateRoot. Any key other than SP,
		/// CSHARP or VBNET yields an empty string.
		/// </summary>
		internal override string GetTemplatePath(string key)
		{
			string xslFile = "";
			// Keys are matched exactly and case-sensitively, so "sp" falls to the default and
			// yields an empty path.
			switch (key)
			{
				case "SP":
					xslFile = this.TemplateRoot + @"Template\PostgreSQL\PostgreSQLMain.xsl";
					break;
				case "CSHARP":
					xslFile = this.TemplateRoot + @"Template\PostgreSQL\CSharp.xsl";
					break;
				case "VBNET":
					xslFile = this.TemplateRoot + @"Template\PostgreSQL\VBNET.xsl";
					break;
				default :
					break;
			}

			return xslFile;
		}
	}
	#endregion

	#region Db2
	/// <summary>
	/// Db2 provider: runs its catalog queries through OLE DB with the IBMDADB2 provider.
	/// </summary>
	internal class Db2SchemaProvider: SchemaProviderBase
	{
		public Db2SchemaProvider():base()
		{
		}

		/// <summary>
		/// OleDbHelper is given the whole connection string and the query text with no parameters,
		/// so any values must already be inside the SQL.
		/// </summary>
		override internal DataTable ExecuteQuery(string strConnection, string strSQL)
		{
			return OleDbHelper.ExecuteDataTable(
											strConnection,
											CommandType.Text,
											strSQL,
											null
										);
		}

		override internal System.Data.DataTable GetDatabaseTable()
		{
			return null;
		}

		/// <summary>
		/// The string holds only the provider, credentials and ServerName as the data source.
		/// DatabaseName and IntegratedSecurity do not take part.
		/// </summary>
		override internal string BuildConnectionString()
		{
			string connectionString		= "";
			connectionString			= "Provider=IBMDADB2.1";
			connectionString			+= ";User Id=" + UserId;
			connectionString			+= ";Password=" + Password;
			connectionString			+= ";Data Source=" + ServerName;

			return connectionString;

		}

		override internal string BuildQuery(SchemaObjectType target,
										string database,
										string viewName,
										string tableSchema)
		{
			string strSQL = null;
			// Quotes are doubled before the name is spliced into the literals below, so a name
			// such as O'Neil stays inside its quotes.
			viewName = EscapeLiteral(viewName);

			switch(target)
			{
				case SchemaProviderBase.SchemaObjectType.Table:

					// Table and view listings ignore database and viewName. They filter on TYPE
					// ('T' tables, 'V' views) and drop objects whose DEFINER is SYSIBM.
					strSQL = "SELECT TABNAME AS TABLE_NAME, TABSCHEMA as TABLE_SCHEMA FROM SYSCAT.TABLES WHERE TYPE = 'T' AND DEFINER != 'SYSIBM'  ORDER BY TABLE_NAME ASC";
					break;

				case SchemaProviderBase.SchemaObjectType.View:

					strSQL = "SELECT TABNAME AS TABLE_NAME, TABSCHEMA as TABLE_SCHEMA FROM SYSCAT.TABLES WHERE TYPE = 'V' AND DEFINER != 'SYSIBM'  ORDER BY TABLE_NAME ASC";
					break;

				case SchemaProviderBase.SchemaObjectType.Column:

					// The name is upper-cased before it is compared with TABNAME. Each flag is
					// returned as 1 or 0. The foreign key and unique subqueries stop at the first
					// row, so a column in several such constraints still gets a single value. A
					// column with KEYSEQ above zero counts as a primary key column.
					strSQL = "SELECT c.COLNAME as column_name, c.TYPENAME as data_type, c.LENGTH as data_length, c.LENGTH as data_precision, c.SCALE as data_scale, " +
							 "CASE c.NULLS WHEN 'Y' THEN 1 ELSE 0 END AS ISNULLABLE, CASE  WHEN c.KEYSEQ > 0 THEN 1 ELSE 0 END AS ISPRIMARYKEY, " +
							 "CASE c.IDENTITY WHEN 'Y' THEN 1 ELSE 0 END AS ISIDENTITY, CASE WHEN (SELECT CASE b.TYPE WHEN 'F' THEN 1 END from SYSCAT.KEYCOLUSE a " +
							 "inner join SYSCAT.TABCONST b on a.CONSTNAME = b.CONSTNAME where a.TABNAME = '" + viewName.ToUpper() +
							 "' and a.COLNAME = c.COLNAME and b.TYPE = 'F' FETCH FIRST ROW ONLY) = 1 THEN 1 ELSE 0 END as IsForeignKey, " +
							 "CASE WHEN (SELECT CASE b.TYPE WHEN 'U' THEN 1 END from SYSCAT.KEYCOLUSE a inner join SYSCAT.TABCONST b on a.CONSTNAME = b.CONSTNAME " +
							 "where a.TABNAME = '" + viewName.ToUpper() +
							 "' and a.COLNAME = c.COLNAME and b.TYPE = 'U' FETCH FIRST ROW ONLY) =1 THEN 1 ELSE 0 END as HasUniqueConstraint " +
							 "FROM SYSCAT.COLUMNS AS c WHERE c.TABNAME = '" + viewName.ToUpper() + "'";

					break;
			}

			// Any target other than Table, View or Column leaves strSQL null.
			return strSQL;
		}

	}
	#endregion

	#region BulletList
	/// <summary>
	/// Summary description for BulletList.
	/// </summary>
	public class BulletList : System.Windows.Forms.Label
	{
		/// <summary>
		/// Created in the constructor and exposed only through a getter. The designer attribute on
		/// Items serializes the collection's content, not a new instance.
		/// </summary>
		private StringCollection items;
		private Char bulletCharacter = '•';

		/// <summary>
		/// Control that supports displaying a bullet and bulletted lists.
		/// </summary>
		public BulletList()
		{
			items = new StringCollection();
		}

		/// <summary>
		/// Gets or sets the Items to display with bullets
		/// </summary>
		[
			Editor("System.Windows.Forms.Design.StringCollectionEditor, System.Design",
			typeof(System.Drawing.Design.UITypeEditor)),
			Category("Appearance"),
			Browsable(true),
			Description("A collection of items to appear with a bullet"),
			DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)
		]
		public virtual StringCollection Items
		{
			get
			{
				return items;
			}
		}

		/// <summary>
		/// Gets/Sets the character that will be displayed before each bulleted item
		/// </summary>
		[
			Category("Appearance"),
			Browsable(true),
			DefaultValue('•'),
			Description("Gets/Sets the character that will be displayed before each bulleted item")
		]
		public virtual char BulletCharacter
		{
			get
			{
				return bulletCharacter;
			}
			set
			{
				bulletCharacter = value;
			}
		}

		/// <summary>
		/// OnPaint paints the BulletList.
		/// </summary>
		/// <param name="e">PaintEventArgs</param>
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			// Drawing starts at the top-left corner and only Y moves, so every line starts at X =
			// 0.
			PointF p = new PointF(0, 0);

			using(Brush brush = new SolidBrush(ForeColor))
			{
				StringFormat fmt = StringFormat.GenericTypographic;
				// Holds the size of the last string drawn. Each item is placed below it, so a
				// taller wrapped line pushes the rest down.
				SizeF bulletSize = g.MeasureString(Text, Font);

				g.DrawString(Text, Font, brush, p, fmt);

				// Example: if Text measures 13 high, the first item is drawn at Y = 13. The next
				// one goes 13 lower again if that item also measures 13.
				foreach (string item in items)
				{
					string BulletedItem = BulletCharacter.ToString() + " " + item;
					p.Y += bulletSize.Height;
					bulletSize = g.MeasureString(BulletedItem, Font);

					// Writes each item's position. TRACE is defined at the top of the file, so the
					// call is not compiled away.
					Trace.WriteLine(p.ToString());
					g.DrawString(BulletedItem, Font, brush, p, fmt);
				}
			}
		}
	}
	#endregion

	#region GenerationProgressStep
	/// <summary>
	/// Wizard step that generates the output for every selected table and shows the progress.
	/// </summary>
	internal class GenerationProgressStep : BaseStep
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label preparing;
		private System.Windows.Forms.ProgressBar progress;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Chosen in Generate from the database type flags of the connection step. It stays unset
		/// if none of those flags is true.
		/// </summary>
		private ScriptGeneratorBase generator;
		/// <summary>
		/// Backing store for GeneratedFiles. It is filled only when every table has been generated
		/// without an exception.
		/// </summary>
		private ArrayList spList;
		private Database database = new Database();
		private DatabaseTypes connectionFactory = new DatabaseTypes();
		/// <summary>
		/// Set to the wizard's output folder with a trailing backslash, or to an empty string when
		/// no folder was given.
		/// </summary>
		private string sqlOutPath = "";

		public GenerationProgressStep()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The step is named Step6, in the same scheme as the names Generate passes to
		/// Wizard.GetStep. ShowStep is hooked here, so generation starts each time the step is
		/// shown.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.preparing = new System.Windows.Forms.Label();
			this.progress = new System.Windows.Forms.ProgressBar();
			this.SuspendLayout();
			// Description
			this.Description.Name = "Description";
			this.Description.Text = "Dratanor.SPGen is now generating stored procedures, please wait...";
			// label1
			this.label1.Location = new System.Drawing.Point(24, 80);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(120, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "Table or view :";
			// preparing
			this.preparing.AutoSize = true;
			this.preparing.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.preparing.Location = new System.Drawing.Point(184, 80);
			this.preparing.Name = "preparing";
			this.preparing.Size = new System.Drawing.Size(118, 16);
			this.preparing.TabIndex = 2;
			this.preparing.Text = "{TABLES OR VIEWS}";
			// progress
			this.progress.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.progress.Location = new System.Drawing.Point(24, 104);
			this.progress.Name = "progress";
			this.progress.Size = new System.Drawing.Size(424, 23);
			this.progress.TabIndex = 3;
			// GenerationProgressStep
			this.Controls.Add(this.progress);
			this.Controls.Add(this.preparing);
			this.Controls.Add(this.label1);
			this.Name = "Step6";
			this.StepDescription = "Dratanor.SPGen is now generating stored procedures, please wait...";
			this.StepTitle = "Now generating!";
			this.ShowStep += new ShowStepEventHandler(this.GenerationProgressStep_ShowStep);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.preparing, 0);
			this.Controls.SetChildIndex(this.progress, 0);
			this.Controls.SetChildIndex(this.Description, 0);
			this.ResumeLayout(false);
		}

		private void GenerationProgressStep_ShowStep(object sender, ShowStepEventArgs e)
		{
			// Delegate BeginInvoke runs StartGeneration on a thread-pool thread, so the UI keeps
			// painting. GenerationCompleted is called on that worker thread when Generate returns.
			MethodInvoker invoker = new MethodInvoker(StartGeneration);
			invoker.BeginInvoke(new AsyncCallback(GenerationCompleted), null);
		}

		private void Generate()
		{
			try
			{
				string appPath = AppDomain.CurrentDomain.BaseDirectory;
				string outPath = "";
				// The steps are fetched by name and cast with as, so a step of a different type
				// comes back null.
				Step5 step5 = Wizard.GetStep("Step5") as Step5;
				ExtractMetaDataStep step4 = Wizard.GetStep("Step4") as ExtractMetaDataStep;

				// The backslash is appended so the generators can concatenate their subfolders
				// directly onto outPath.
				if(step4.SQLOutPath.Length > 0)
				{
					outPath = step4.SQLOutPath + "\\";
				}
				sqlOutPath = outPath;

				ConnectionStep step2 = Wizard.GetStep("Step2") as ConnectionStep;
				if(step2 == null)
				{
					throw new ApplicationException("Step2 of the wizard wasn't really step2");
				}

				// The first true flag wins, checked in this order: SQL Server, Oracle, Db2,
				// PostgreSQL, MySQL.
				if(step2.IsSqlServer)
				{
					generator = connectionFactory.GetGenerator(DatabaseTypes.DatabaseType.SqlServer);
				}
				else if(step2.IsOracle)
				{
					generator = connectionFactory.GetGenerator(DatabaseTypes.DatabaseType.Oracle);
				}
				else if(step2.IsDb2)
				{
					generator = connectionFactory.GetGenerator(DatabaseTypes.DatabaseType.Db2);
				}
				else if(step2.IsPostgres)
				{
					generator = connectionFactory.GetGenerator(DatabaseTypes.DatabaseType.PostgreSql);
				}
				else if(step2.IsMySql)
				{
					generator = connectionFactory.GetGenerator(DatabaseTypes.DatabaseType.MySql);
				}

				database = step5.EditedDatabase;
				ArrayList files = new ArrayList();

				// The maximum is ten times the table count. Each table advances the bar by one
				// step of the ProgressBar's Step value.
				SetProgressMaximum(database.Tables.Count);

				foreach(Table table in database.Tables)
				{
					SetStatusText(table.TableName);
					// Each table takes at least one second in addition to its generation time.
					Thread.Sleep(1000);
					// The wizard's output folder goes to targetPath and the application base
					// directory to basePath, so an empty output folder makes the generator use its
					// own folders under the base directory.
					generator.Generate(table,
											database.DatabaseName,
											files,
											outPath,
											appPath,
											step4.OutputAsOneFile,
											step4.GenerateMetaData,
											step4.GenerateTransferObject);
					PerformProgressStep();
				}

				// Reached only when every table succeeded. An exception skips this, and
				// GeneratedFiles keeps its earlier value.
				GeneratedFiles = files;
			}
			catch(Exception ex)
			{
				// Shown on the UI thread, owned by the wizard. The wizard still moves to Step7 after
				// this dialog closes.
				this.Invoke(new MethodInvoker(delegate { new frmException(ex).ShowDialog(Wizard); }));
			}
		}

		public void StartGeneration()
		{
			Generate();
		}

		private void SetProgressMaximum(int count)
		{
			// The helpers are called from the worker thread. Each one re-invokes itself on the UI
			// thread, because controls may only be touched from the thread that created them.
			if(this.InvokeRequired)
			{
				ProgressMaximumDelegate callback = new ProgressMaximumDelegate(SetProgressMaximum);
				this.Invoke(callback, new object[] { count });
				return;
			}

			// Example: 3 tables give a maximum of 30. With the ProgressBar default Step of 10,
			// three PerformStep calls fill the bar.
			progress.Maximum = count * 10;
			progress.Value = 0;
		}

		private void SetStatusText(string text)
		{
			if(this.InvokeRequired)
			{
				StatusTextDelegate callback = new StatusTextDelegate(SetStatusText);
				this.Invoke(callback, new object[] { text });
				return;
			}

			preparing.Text = text;
		}

		private void PerformProgressStep()
		{
			if(this.InvokeRequired)
			{
				this.Invoke(new MethodInvoker(PerformProgressStep), new object[0]);
				return;
			}

			progress.PerformStep();
		}

		private void GenerationCompleted(IAsyncResult result)
		{
			// The async callback runs on the worker thread, so it marshals itself to the UI thread
			// before touching the wizard.
			if(this.InvokeRequired)
			{
				AsyncCallback callback = new AsyncCallback(GenerationCompleted);
				this.Invoke(callback, new object[] { result });
				return;
			}

			// Step7 is the next step after both a successful run and a caught exception.
			NextStep = "Step7";
			Wizard.MoveNext();
		}

		public ArrayList GeneratedFiles
		{
			get
			{
				return spList;
			}
			set
			{
				spList = value;
			}
		}

		public string SQLOutPath
		{
			get
			{
				return sqlOutPath;
			}
			set
			{
				sqlOutPath = value;
			}
		}

		private delegate void ProgressMaximumDelegate(int maximum);
		private delegate void StatusTextDelegate(string text);
	}
	#endregion

	#region SQLServer
	/// <summary>
	/// SQL Server provider: reads INFORMATION_SCHEMA and the COLUMNPROPERTY, OBJECT_ID and
	/// COL_LENGTH functions through the sqloledb OLE DB provider.
	/// </summary>
	internal class SqlServerSchemaProvider: SchemaProviderBase
	{
		public SqlServerSchemaProvider()
		{
		}

		override internal DataTable ExecuteQuery(string strConnection, string strSQL)
		{
			return OleDbHelper.ExecuteDataTable(
											strConnection,
											CommandType.Text,
											strSQL,
											null
										);
		}

		override internal System.Data.DataTable GetDatabaseTable()
		{
			return null;
		}

		override internal string BuildConnectionString()
		{
			string connectionString = "";

			// With integrated security the Windows login is used through SSPI and no user or
			// password is added. Otherwise UserId and Password go into the string.
			if(IntegratedSecurity)
			{
				  connectionString = "Provider=sqloledb; Data Source=" + ServerName;
				  connectionString = connectionString + ";Initial Catalog=" + DatabaseName;
				  connectionString += ";integrated security=SSPI;persist security info=False;packet size=4096";
			}
			else
			{
				connectionString = "Provider=sqloledb; Data Source=" + ServerName;

				connectionString = connectionString + ";Initial Catalog=" + DatabaseName;
				connectionString = connectionString + ";User Id=" + UserId;
				connectionString = connectionString + ";Password=" + Password;
			}

			return connectionString;
		}

		override internal string BuildQuery(SchemaObjectType target, string database, string viewName, string tableSchema)
		{
			string strSQL = null;
			viewName = EscapeLiteral(viewName);
			tableSchema = EscapeLiteral(tableSchema);
			// Escaped schema-qualified name, for example dbo.orders, used by OBJECT_ID and
			// COL_LENGTH. The key subqueries below use the bare name in viewName, which differs
			// from this variable only in case.
			string ViewName = string.Format("{0}.{1}", tableSchema, viewName);

			switch(target)
			{
				case SchemaProviderBase.SchemaObjectType.Table:

					// Tables are listed by schema, then name. Known system tables are filtered out
					// by name.
					strSQL = "SELECT TABLE_NAME, TABLE_SCHEMA FROM INFORMATION_SCHEMA.TABLES WHERE " +
							 " TABLE_NAME != 'dtproperties' AND TABLE_NAME != 'sysconstraints' " +
							 " AND TABLE_NAME != 'syssegments' AND TABLE_NAME != 'sysdiagrams' " +
							 " AND TABLE_TYPE = 'BASE TABLE' ORDER BY TABLE_SCHEMA, TABLE_NAME ASC";

					break;

				case SchemaProviderBase.SchemaObjectType.View:

					// Views are sorted by name only, and sysdiagrams is not filtered here.
					strSQL = "SELECT TABLE_NAME, TABLE_SCHEMA FROM INFORMATION_SCHEMA.TABLES WHERE " +
							 " TABLE_NAME != 'dtproperties' AND TABLE_NAME != 'sysconstraints' " +
							 " AND TABLE_NAME != 'syssegments' AND TABLE_TYPE = 'VIEW'"+
							 " ORDER BY TABLE_NAME ASC";

					break;

				case SchemaProviderBase.SchemaObjectType.Column:

					// ISNULL turns a missing key match into 0, so IsPrimaryKey, IsForeignKey and
					// HasUniqueConstraint are always 0 or 1. The key subqueries match on table
					// name without schema. Rows come back in ordinal_position order, which is the
					// column order of the table.
					strSQL = "SELECT INFORMATION_SCHEMA.COLUMNS.column_name,INFORMATION_SCHEMA.COLUMNS.data_type, " +
							"INFORMATION_SCHEMA.COLUMNS.numeric_precision as data_precision, INFORMATION_SCHEMA.COLUMNS.numeric_scale as data_scale, INFORMATION_SCHEMA.COLUMNS.is_nullable as IsNullable, " +
							"INFORMATION_SCHEMA.COLUMNS.CHARACTER_MAXIMUM_LENGTH as length, " +
							"(SELECT COLUMNPROPERTY(OBJECT_ID('" + ViewName + "'), INFORMATION_SCHEMA.COLUMNS.COLUMN_NAME, 'IsComputed')) AS IsComputed, " +
							"(SELECT COL_LENGTH('" + ViewName + "', INFORMATION_SCHEMA.COLUMNS.COLUMN_NAME)) AS Data_Length, " +
							"(SELECT COLUMNPROPERTY(OBJECT_ID('" + ViewName + "'), INFORMATION_SCHEMA.COLUMNS.COLUMN_NAME, 'IsIdentity')) AS IsIdentity, " +
							"(SELECT COLUMNPROPERTY(OBJECT_ID('" + ViewName + "'), INFORMATION_SCHEMA.COLUMNS.COLUMN_NAME, 'IsRowGuidCol')) AS IsRowGuidC, " +
							"(ISNULL(" +
								"(SELECT TOP 1 CASE INFORMATION_SCHEMA.TABLE_CONSTRAINTS.CONSTRAINT_TYPE WHEN 'PRIMARY KEY' THEN 1\tEND\t" +
								"FROM INFORMATION_SCHEMA.KEY_COLUMN_USAGE INNER JOIN INFORMATION_SCHEMA.TABLE_CONSTRAINTS " +
								"ON INFORMATION_SCHEMA.KEY_COLUMN_USAGE.CONSTRAINT_NAME=INFORMATION_SCHEMA.TABLE_CONSTRAINTS.CONSTRAINT_NAME " +
								"WHERE INFORMATION_SCHEMA.KEY_COLUMN_USAGE.TABLE_NAME = '" + viewName + "' " +
								"AND INFORMATION_SCHEMA.KEY_COLUMN_USAGE.COLUMN_NAME = INFORMATION_SCHEMA.COLUMNS.COLUMN_NAME " +
								"AND INFORMATION_SCHEMA.TABLE_CONSTRAINTS.CONSTRAINT_TYPE = 'PRIMARY KEY'), 0)) AS IsPrimaryKey," +
							"(ISNULL(" +
								"(SELECT TOP 1 CASE INFORMATION_SCHEMA.TABLE_CONSTRAINTS.CONSTRAINT_TYPE WHEN 'FOREIGN KEY' THEN 1 END " +
								"FROM INFORMATION_SCHEMA.KEY_COLUMN_USAGE INNER JOIN INFORMATION_SCHEMA.TABLE_CONSTRAINTS " +
								"ON INFORMATION_SCHEMA.KEY_COLUMN_USAGE.CONSTRAINT_NAME=INFORMATION_SCHEMA.TABLE_CONSTRAINTS.CONSTRAINT_NAME " +
								"WHERE INFORMATION_SCHEMA.KEY_COLUMN_USAGE.TABLE_NAME = '" + viewName + "' " +
								"AND INFORMATION_SCHEMA.KEY_COLUMN_USAGE.COLUMN_NAME = INFORMATION_SCHEMA.COLUMNS.COLUMN_NAME " +
								"AND INFORMATION_SCHEMA.TABLE_CONSTRAINTS.CONSTRAINT_TYPE = 'FOREIGN KEY'), 0)) AS IsForeignKey, " +
							"(ISNULL(" +
								"(SELECT TOP 1 CASE INFORMATION_SCHEMA.TABLE_CONSTRAINTS.CONSTRAINT_TYPE WHEN 'UNIQUE' THEN 1 END " +
								"FROM INFORMATION_SCHEMA.KEY_COLUMN_USAGE INNER JOIN INFORMATION_SCHEMA.TABLE_CONSTRAINTS " +
								"ON INFORMATION_SCHEMA.KEY_COLUMN_USAGE.CONSTRAINT_NAME=INFORMATION_SCHEMA.TABLE_CONSTRAINTS.CONSTRAINT_NAME " +
								"WHERE INFORMATION_SCHEMA.KEY_COLUMN_USAGE.TABLE_NAME = '" + viewName + "' AND " +
								"INFORMATION_SCHEMA.KEY_COLUMN_USAGE.COLUMN_NAME = INFORMATION_SCHEMA.COLUMNS.COLUMN_NAME " +
								"AND INFORMATION_SCHEMA.TABLE_CONSTRAINTS.CONSTRAINT_TYPE = 'UNIQUE'), 0)) AS HasUniqueConstraint " +
							" FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = '" + viewName + "' AND TABLE_SCHEMA = '" +
							tableSchema + "'  ORDER BY ordinal_position ";

					break;
			}

			// Any target other than Table, View or Column returns null.
			return strSQL;
		}

	}
	#endregion
}
