/*
 * Turns the tables and views picked in the previous wizard step into an in-memory model of stored
 * procedures and columns, which it exposes through ExtractedDatabase and the option properties.
 * When the step is shown, Step4_ShowStep loads the table list from Step3, picks a schema provider
 * and a naming format from the connection kind chosen in Step2, and copies the connection settings
 * onto the provider. Clicking Extract first saves the edited prefix into Configuration.xml.
 * GetDatabase then asks the provider for each table's columns and names the procedures by filling
 * TableName and ColumnName tokens into the format's rules, before the wizard moves on to Step5.
 * StoredProcedure and Column are plain holders for that model.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Xml;
using System.IO;
using System.Collections;
using System.ComponentModel;
using Npgsql;
using MySql.Data.MySqlClient;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Text;
namespace ZenbeVel.SPGen{
	/// <summary>
	/// Summary description for Step4.
	/// </summary>
	internal class ExtractMetaDataStep : BaseStep
	{
		#region default	
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListView lvTable;
		private System.Windows.Forms.ColumnHeader chTableName;
		private System.Windows.Forms.Splitter splitter1;
		/// <summary>
		/// Schema provider chosen in Step4_ShowStep; GetDatabase needs it to fetch column rows, so
		/// the step must be shown before Extract is clicked.
		/// </summary>
		private SchemaProviderBase _provider;
		private System.Windows.Forms.ColumnHeader chType;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button btnBrowser;
		private System.Windows.Forms.TextBox txtSQLOutputPath;
		private FolderBrowser sqlOutPutFolderBrowser;
		private String _sqlOutPutPath = "";
		private DatabaseTypes _connectionFactory = new DatabaseTypes();
		private System.Windows.Forms.Button btnExtract;
		private System.Windows.Forms.Label lblMessage;
		/// <summary>
		/// Replaced by Step3's result when the step is shown; GetDatabase then clears and refills
		/// the Tables of whatever object this holds.
		/// </summary>
		private Database _database = new Database();
		/// <summary>
		/// Null until GetDatabase runs, then the same object as _database.
		/// </summary>
		private Database _extractedDatabase;
		/// <summary>
		/// Naming rules, prefix and suffix for the connected database kind; its DatabaseType also
		/// picks the element that WritePrefix updates.
		/// </summary>
		private Database _databaseFormat;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Splitter splitter2;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Splitter splitter3;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.TextBox txtPrefix;
		private System.Windows.Forms.ColumnHeader chSchema;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.CheckBox chkOneFile;
		private System.Windows.Forms.CheckBox chkMetaData;
		private bool _back;
		private bool _oneFile;
		private bool _metaData;
		private System.Windows.Forms.CheckBox chkValueObject;
		/// <summary>
		/// Starts true to match chkValueObject, which the designer creates checked; the handlers
		/// only run on a change.
		/// </summary>
		private bool _valueObject = true;
		/// <summary>
		/// Database formats keyed by display name ("SQL Server", "Oracle", "DB2", "PostgreSQL",
		/// "MySQL"), as looked up in Step4_ShowStep.
		/// </summary>
		private Hashtable _databases;
		private ConnectionStep _step2;
		#endregion
				
		/// <summary>
		/// A relative path, so the file is read and written in the process's current directory.
		/// </summary>
		private string configFile = "Configuration.xml";

		#region Method
		public ExtractMetaDataStep(Hashtable databases)
		{
			InitializeComponent();
			// Loads an embedded resource resolved relative to TableSelectionStep's namespace.
			Logo = new Bitmap(typeof(TableSelectionStep),"customLogo.jpg");
			this._databases = databases;	
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lvTable = new System.Windows.Forms.ListView();
			this.chTableName = new System.Windows.Forms.ColumnHeader();
			this.chType = new System.Windows.Forms.ColumnHeader();
			this.chSchema = new System.Windows.Forms.ColumnHeader();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.btnBrowser = new System.Windows.Forms.Button();
			this.txtSQLOutputPath = new System.Windows.Forms.TextBox();
			this.sqlOutPutFolderBrowser = new FolderBrowser();
			this.btnExtract = new System.Windows.Forms.Button();
			this.lblMessage = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.splitter2 = new System.Windows.Forms.Splitter();
			this.panel2 = new System.Windows.Forms.Panel();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.chkValueObject = new System.Windows.Forms.CheckBox();
			this.chkMetaData = new System.Windows.Forms.CheckBox();
			this.chkOneFile = new System.Windows.Forms.CheckBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.txtPrefix = new System.Windows.Forms.TextBox();
			this.splitter3 = new System.Windows.Forms.Splitter();
			this.groupBox1.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// Description
			// 
			this.Description.Size = new System.Drawing.Size(534, 168);
			this.Description.Text = "Extract meta data based on table(s) or view(s) selected.";
			// 
			// lvTable
			// 
			this.lvTable.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					   this.chTableName,
																					   this.chType,
																					   this.chSchema});
			this.lvTable.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvTable.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lvTable.Location = new System.Drawing.Point(0, 0);
			this.lvTable.Name = "lvTable";
			this.lvTable.Size = new System.Drawing.Size(259, 236);
			this.lvTable.TabIndex = 1;
			this.lvTable.UseCompatibleStateImageBehavior = false;
			this.lvTable.View = System.Windows.Forms.View.Details;
			// 
			// chTableName
			// 
			this.chTableName.Text = "Name";
			this.chTableName.Width = 106;
			// 
			// chType
			// 
			this.chType.Text = "Type";
			this.chType.Width = 56;
			// 
			// chSchema
			// 
			this.chSchema.Text = "Schema";
			this.chSchema.Width = 78;
			// 
			// splitter1
			// 
			this.splitter1.BackColor = System.Drawing.SystemColors.Control;
			this.splitter1.Location = new System.Drawing.Point(0, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(8, 236);
			this.splitter1.TabIndex = 2;
			this.splitter1.TabStop = false;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.btnBrowser);
			this.groupBox1.Controls.Add(this.txtSQLOutputPath);
			this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.groupBox1.Location = new System.Drawing.Point(0, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(277, 48);
			this.groupBox1.TabIndex = 9;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "SQL Script Output Path";
			// 
			// btnBrowser
			// 
			this.btnBrowser.Location = new System.Drawing.Point(224, 16);
			this.btnBrowser.Name = "btnBrowser";
			this.btnBrowser.Size = new System.Drawing.Size(24, 16);
			this.btnBrowser.TabIndex = 2;
			this.btnBrowser.Text = "..";
			this.btnBrowser.Click += new System.EventHandler(this.btnBrowser_Click);
			// 
			// txtSQLOutputPath
			// 
			this.txtSQLOutputPath.Location = new System.Drawing.Point(10, 16);
			this.txtSQLOutputPath.Name = "txtSQLOutputPath";
			this.txtSQLOutputPath.Size = new System.Drawing.Size(208, 20);
			this.txtSQLOutputPath.TabIndex = 1;
			this.txtSQLOutputPath.Text = "";
			// 
			// btnExtract
			// 
			this.btnExtract.Location = new System.Drawing.Point(32, 184);
			this.btnExtract.Name = "btnExtract";
			this.btnExtract.Size = new System.Drawing.Size(168, 23);
			this.btnExtract.TabIndex = 10;
			this.btnExtract.Text = "Extract Meta Data";
			this.btnExtract.Click += new System.EventHandler(this.btnExtract_Click);
			// 
			// lblMessage
			// 
			this.lblMessage.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblMessage.ForeColor = System.Drawing.Color.RoyalBlue;
			this.lblMessage.Location = new System.Drawing.Point(0, 216);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(240, 16);
			this.lblMessage.TabIndex = 11;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.lvTable);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
			this.panel1.Location = new System.Drawing.Point(8, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(259, 236);
			this.panel1.TabIndex = 12;
			// 
			// splitter2
			// 
			this.splitter2.Location = new System.Drawing.Point(267, 0);
			this.splitter2.Name = "splitter2";
			this.splitter2.Size = new System.Drawing.Size(6, 236);
			this.splitter2.TabIndex = 13;
			this.splitter2.TabStop = false;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.groupBox3);
			this.panel2.Controls.Add(this.groupBox2);
			this.panel2.Controls.Add(this.splitter3);
			this.panel2.Controls.Add(this.groupBox1);
			this.panel2.Controls.Add(this.btnExtract);
			this.panel2.Controls.Add(this.lblMessage);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point(273, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(277, 236);
			this.panel2.TabIndex = 14;
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.chkValueObject);
			this.groupBox3.Controls.Add(this.chkMetaData);
			this.groupBox3.Controls.Add(this.chkOneFile);
			this.groupBox3.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBox3.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.groupBox3.Location = new System.Drawing.Point(0, 104);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(277, 72);
			this.groupBox3.TabIndex = 14;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Other Options";
			// 
			// chkValueObject
			// 
			this.chkValueObject.Checked = true;
			this.chkValueObject.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkValueObject.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.chkValueObject.Location = new System.Drawing.Point(8, 48);
			this.chkValueObject.Name = "chkValueObject";
			this.chkValueObject.Size = new System.Drawing.Size(232, 16);
			this.chkValueObject.TabIndex = 2;
			this.chkValueObject.Text = "Generate tansfer object class and mapping file";
			this.chkValueObject.CheckedChanged += new System.EventHandler(this.chkValueObject_CheckedChanged);
			// 
			// chkMetaData
			// 
			this.chkMetaData.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.chkMetaData.Location = new System.Drawing.Point(120, 24);
			this.chkMetaData.Name = "chkMetaData";
			this.chkMetaData.Size = new System.Drawing.Size(128, 16);
			this.chkMetaData.TabIndex = 1;
			this.chkMetaData.Text = "Generate xml metadata";
			this.chkMetaData.CheckedChanged += new System.EventHandler(this.chkMetaData_CheckedChanged);
			// 
			// chkOneFile
			// 
			this.chkOneFile.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.chkOneFile.Location = new System.Drawing.Point(8, 24);
			this.chkOneFile.Name = "chkOneFile";
			this.chkOneFile.Size = new System.Drawing.Size(104, 16);
			this.chkOneFile.TabIndex = 0;
			this.chkOneFile.Text = "Output as one file";
			this.chkOneFile.CheckedChanged += new System.EventHandler(this.chkOneFile_CheckedChanged);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.txtPrefix);
			this.groupBox2.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBox2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.groupBox2.Location = new System.Drawing.Point(0, 56);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(277, 48);
			this.groupBox2.TabIndex = 13;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Stored Procedures Prefix";
			// 
			// txtPrefix
			// 
			this.txtPrefix.Location = new System.Drawing.Point(8, 16);
			this.txtPrefix.Name = "txtPrefix";
			this.txtPrefix.Size = new System.Drawing.Size(208, 21);
			this.txtPrefix.TabIndex = 0;
			this.txtPrefix.Text = "";
			// 
			// splitter3
			// 
			this.splitter3.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter3.Location = new System.Drawing.Point(0, 48);
			this.splitter3.Name = "splitter3";
			this.splitter3.Size = new System.Drawing.Size(277, 8);
			this.splitter3.TabIndex = 12;
			this.splitter3.TabStop = false;
			// 
			// Step4
			// 
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.splitter2);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.splitter1);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Name = "Step4";
			this.PreviousStep = "Step3";
			this.Size = new System.Drawing.Size(550, 236);
			this.StepDescription = "Extract meta data based on table(s) or view(s) selected.";
			this.StepTitle = "Extract meta data";
			this.ShowStep += new ZenbeVel.SPGen.ShowStepEventHandler(this.Step4_ShowStep);
			this.Controls.SetChildIndex(this.splitter1, 0);
			this.Controls.SetChildIndex(this.panel1, 0);
			this.Controls.SetChildIndex(this.splitter2, 0);
			this.Controls.SetChildIndex(this.panel2, 0);
			this.Controls.SetChildIndex(this.Description, 0);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		#region Xml Operate
		/// <summary>
		/// Copies the prefix text box into the PREFIX child of every database element whose type
		/// attribute equals _databaseFormat.DatabaseType, then rewrites the whole file. Requires
		/// _databaseFormat to be set by Step4_ShowStep.
		/// </summary>
		private void WritePrefix()
		{
			XmlTextReader reader = new XmlTextReader(configFile);
			// With no resolver, the reader fetches no external resources such as DTDs while
			// loading.
			reader.XmlResolver = null;
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.Load(reader);
			reader.Close();

			XmlElement root = xmlDoc.DocumentElement;
			XmlNodeList nodes = root.SelectNodes("/databases/database");

			foreach(XmlElement n in nodes)
			{				
				string type = n.GetAttribute("type");				
				if(type == _databaseFormat.DatabaseType)
				{
					XmlNodeList child = n.ChildNodes;
					foreach(XmlElement c in child)
					{
						string node = c.Name;
						// Tag names match case-insensitively, so "prefix" and "Prefix" are both
						// updated.
						switch(node.ToUpper())
						{
							case "PREFIX":
								c.InnerText =  txtPrefix.Text;
								break;
						}					
					}
				}	
			}
			// Saved even when no element matched, leaving the content unchanged.
			xmlDoc.Save(configFile);

		}
		#endregion
		#region Generate SP
		/// <summary>
		/// Runs every time the step is shown, so it reloads the table list and rebuilds the
		/// provider setup on each visit, including after going back.
		/// </summary>
		private void Step4_ShowStep(object sender, ShowStepEventArgs e)
		{
			try
			{
				this.Cursor = Cursors.WaitCursor;
				TableSelectionStep step3 = Wizard.GetStep("Step3") as TableSelectionStep;
				LicenseStep step1 = Wizard.GetStep("Step1") as LicenseStep;
				_step2 = Wizard.GetStep("Step2") as ConnectionStep;
				// In restricted mode the metadata option is disabled, though its current value
				// stays as it was.
				if(step1.IsRestricted)
				{
					chkMetaData.Enabled = false;
				}
				if(step1 == null)
				{
					throw new System.ApplicationException("Step1 of the wizard wasn't really step1");
				}
				if(step3 == null)
				{
					throw new System.ApplicationException("Step3 of the wizard wasn't really step3");
				}
				// Loaded before the provider is set up, so the list shows even if the later
				// database-kind setup fails.
				_database = step3.ResultDatabase;
				ShowTables();
				if(_step2 == null)
				{
					throw new System.ApplicationException("Step2 of the wizard wasn't really step2");
				}
				// The flags are tested in this order and the first true one wins.
				if(_step2.IsSqlServer)
				{
					_provider = _connectionFactory.GetProvider(DatabaseTypes.DatabaseType.SqlServer);
					_databaseFormat   = _databases["SQL Server"] as Database;
				}
				else if(_step2.IsOracle)
				{
					_provider = _connectionFactory.GetProvider(DatabaseTypes.DatabaseType.Oracle);
					_databaseFormat   = _databases["Oracle"] as Database;

				}
				else if(_step2.IsDb2)
				{
					_provider = _connectionFactory.GetProvider(DatabaseTypes.DatabaseType.Db2);
					_databaseFormat   = _databases["DB2"] as Database;

				}
				else if(_step2.IsPostgres)
				{
					_provider = _connectionFactory.GetProvider(DatabaseTypes.DatabaseType.PostgreSql);
					_databaseFormat   = _databases["PostgreSQL"] as Database;

				}
				else if(_step2.IsMySql)
				{
					_provider = _connectionFactory.GetProvider(DatabaseTypes.DatabaseType.MySql);
					_databaseFormat   = _databases["MySQL"] as Database;

				}
				// _databaseFormat is null when none of the type flags match or the databases has no
				// entry for that key. This line then throws, and the error goes to the catch
				// below.
				txtPrefix.Text = _databaseFormat.Prefix;
				
				// Copies the Step2 connection settings onto the provider; the port travels as
				// AdditionalOptions.
				_provider.ServerName = _step2.ServerName;
				_provider.DatabaseName = _step2.CatalogName;
				_provider.UserId = _step2.UserName;
				_provider.Password = _step2.Password;
				_provider.AdditionalOptions = _step2.Port;
				if(_step2.UseWindowsAuth)
				{
					_provider.IntegratedSecurity = true;
				}
				
				txtPrefix.Text = _databaseFormat.Prefix;
		
			}
			catch(Exception ex)
			{
			
				// Any failure here, including a missing step or format, is shown in a dialog, and
				// the step stays open with whatever setup was finished.
				frmException exc = new frmException(ex);
				exc.ShowDialog();
			}
			finally
			{
				this.Cursor = Cursors.Default;
			
			}			
		}

		#region Operate
		public Database ExtractedDatabase
		{
			get{return _extractedDatabase;}
			set{_extractedDatabase = value;}
		}
		protected override void OnBack()
		{			
			_back = true;
			Wizard.MoveBack();
		}
		/// <summary>
		/// Replaces %TOKEN% pairs in a naming rule. For example, "%TableName%By%ColumnName%" has %
		/// at 0, 10, 13 and 24. Pair 0–10 gives "Orders", the gap 11–12 gives "By", and pair 13–24
		/// gives "CustomerId", so the result is "OrdersByCustomerId". A rule with no % comes back
		/// unchanged.
		/// </summary>
		private string ReplaceSPName(string rule, string tableName, string columnName)
		{
			ArrayList percentPos = new ArrayList();
			for(int i=0; i<rule.Length; i++)
			{
				string character = rule.Substring(i, 1);
				if(character == "%") percentPos.Add(i);					
			}
			StringBuilder spName = new StringBuilder();
			if(percentPos.Count > 0) 
			{   
				// Copies any literal text before the first %, e.g. "Ins_" in "Ins_%TableName%".
				if((int)percentPos[0] != 0) spName.Append(rule.Substring(0, (int)percentPos[0]));

				// Steps two % positions at a time; a last % without a partner encloses no token.
				for(int i=0; i+1<percentPos.Count; i+=2)
				{
					int length = (int)percentPos[i+1]-(int)percentPos[i];
					string token = rule.Substring((int)percentPos[i] + 1, length - 1);
		
					// Tokens compare case-insensitively; any other token name adds nothing, so its
					// text disappears from the result.
					if(token.ToUpper()=="TABLENAME") 
					{
						spName.Append(tableName);
					}
					else if(token.ToUpper()=="COLUMNNAME") 
					{
						spName.Append(columnName);
					}

					// Adds the literal text between this pair's closing % and the next pair's
					// opening %; after the last pair, the tail code below handles the rest.
					if(i+2 != percentPos.Count)  
						spName.Append(rule.Substring((int)percentPos[i+1]+1, (int)percentPos[i+2] - (int)percentPos[i+1]-1));
					
				}				
				// The text after the last % runs to the end of the rule. When the rule ends in %,
				// tailLength is 0 and nothing is added.
				int tailStart = ((int)percentPos[percentPos.Count-1])+1;
				int tailLength = rule.Length - tailStart;
				spName.Append(rule.Substring(tailStart, tailLength));					
			}
			else 
			{
				spName.Append(rule);
			}
			return spName.ToString();
		}
		/// <summary>
		/// Plain concatenation: prefix "usp_", name "Ins_Orders" and an empty suffix give
		/// "usp_Ins_Orders".
		/// </summary>
		private string GetSPName(string spName, string prefix, string suffix)
		{
			return prefix+spName+suffix;

		}
		/// <summary>
		/// Each procedure gets its own fresh GUID, so rerunning the extract gives new identifiers.
		/// </summary>
		private string GetGUID()
		{
			return Guid.NewGuid().ToString();
		}
		/// <summary>
		/// Fills the three columns Name, Type and Schema; GetDatabase reads them back as Text,
		/// SubItems[1] and SubItems[2], so this order must match.
		/// </summary>
		private void ShowTables() 
		{
			lvTable.Items.Clear();
			lvTable.BeginUpdate();

			foreach(Table table in _database.Tables)
			{
				string[] item = new String[3];
				item[0] = table.TableName;
				item[1] = table.TableType;
				item[2] = table.TableSchema;
				ListViewItem lvItem = new ListViewItem(item);
				lvTable.Items.Add(lvItem);
			}
			lvTable.EndUpdate();
		}
		/// <summary>
		/// Exact, case-sensitive name match over the list; it is used to skip provider rows whose
		/// column name has already been added.
		/// </summary>
		private bool IsColumnExist(string colName, ArrayList columns)
		{
			foreach(Column c in columns)
			{
				if(colName == c.Name)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Builds a new Column from each provider row and appends it to sp unless a column with
		/// that name is already there. IsForeignKey and IsPrimaryKey must hold numbers because they
		/// are converted without a DBNull check; IsComputed and IsIdentity may be DBNull and are
		/// then left false.
		/// </summary>
		private void AddColumn(StoredProcedure sp, DataTable dt)
		{
			for(int i = 0; i<dt.Rows.Count; i++)
			{
				Column c = new Column();
				c.Name = dt.Rows[i]["column_name"].ToString();
				c.DataType = dt.Rows[i]["data_type"].ToString();
				c.Nullable = dt.Rows[i]["isNullable"].ToString();    
				c.ForeignKey= Convert.ToInt32(dt.Rows[i]["IsForeignKey"]) == 1 ? true : false;
				c.PrimaryKey = Convert.ToInt32(dt.Rows[i]["IsPrimaryKey"]) == 1 ? true : false;
				// IsComputed is read only for SQL Server, so computed columns are recognised only
				// there.
				if(_step2.IsSqlServer)
				{
					if(dt.Rows[i]["IsComputed"] != System.DBNull.Value)
					{
						c.ComputeColumn = Convert.ToInt32(dt.Rows[i]["IsComputed"]) == 1 ? true : false;
					}
				}
				if(dt.Rows[i]["IsIdentity"] != System.DBNull.Value)
				{
					c.Identity = Convert.ToInt32(dt.Rows[i]["IsIdentity"]) == 1 ? true : false;
				}
				c.Scale = dt.Rows[i]["data_scale"].ToString();
				c.Precision = dt.Rows[i]["data_precision"].ToString();
				c.Length = dt.Rows[i]["data_length"].ToString();
				if(_step2.IsSqlServer)
				{
					if( (c.DataType.ToLower() == "nvarchar") || (c.DataType.ToLower() == "nchar")
						|| (c.DataType.ToLower() == "varchar") || (c.DataType.ToLower() == "char"))
					{
						// For character types, the "length" field overrides data_length when it is
						// present.
						if(dt.Rows[i]["length"] != System.DBNull.Value)
						{
							c.Length = dt.Rows[i]["length"].ToString();
						}
					}
					if( (c.DataType.ToLower() == "varbinary") || (c.DataType.ToLower() == "nvarchar"))
					{
						// A length of -1 marks a max-sized type. It applies to varbinary and
						// nvarchar, here and in the copies of this check in GetDatabase.
						if(dt.Rows[i]["length"].ToString() == "-1")
						{
							c.Length = "max";
						}
					}
				}
				c.Excluded = false;
				if(IsColumnExist(c.Name, sp.Columns) == false)
				{
					// INSERT and UPDATE leave out computed columns because their values cannot be
					// written; READ and READALL keep every column.
					if(sp.ProcType=="INSERT" || sp.ProcType=="UPDATE")
					{
						if(!c.ComputeColumn) sp.AddColumn(c);
					}
					else
					{
						sp.AddColumn(c);
					}				
				}
			}
		}
		/// <summary>
		/// Rebuilds the model from the list view rows, not from _database.Tables, because it clears
		/// those first. Each row costs one provider call. The results give five procedure names,
		/// per-procedure column lists, the primary and foreign key sets, and then the choice of
		/// procedures to attach to the table.
		/// </summary>
		public  void GetDatabase()
		{
			_database.Tables.Clear();
			Table t;
			ArrayList readpks, readfks;
			foreach(ListViewItem item in lvTable.Items)
			{
				t = new Table();
				t.TableName =item.Text;
				t.TableType =item.SubItems[1].Text;
				t.TableSchema =item.SubItems[2].Text;
				readpks = new ArrayList();
				readfks = new ArrayList();

				//get table's meta data
 				DataTable dt = _provider.GetColumns(_database.DatabaseName, 
					t.TableName, t.TableSchema);

				String insertProc = String.Empty, viewProc = String.Empty, deleteProc = String.Empty, 
					updateProc = String.Empty, readProc = String.Empty;
				
				// The ColumnName token is passed empty for these five names, so a rule that uses
				// it simply loses that part.
				String replaceableString = t.TableName;

				insertProc	= GetSPName(ReplaceSPName(_databaseFormat.InsertProc, 
					replaceableString, ""), txtPrefix.Text,_databaseFormat.Suffix);

				updateProc  = GetSPName(ReplaceSPName(_databaseFormat.UpdateProc,
					replaceableString, ""), txtPrefix.Text,_databaseFormat.Suffix);

				deleteProc	= GetSPName(ReplaceSPName(_databaseFormat.DeleteProc,
					replaceableString, ""), txtPrefix.Text,_databaseFormat.Suffix);

				readProc	= GetSPName(ReplaceSPName(_databaseFormat.ReadProc,
					replaceableString, ""), txtPrefix.Text,_databaseFormat.Suffix);

				// A type of TABLE in any letter case uses the ReadAll rule; anything else, such as
				// a view, uses the View rule.
				if(t.TableType.ToUpper()=="TABLE")
				{
					viewProc = GetSPName(ReplaceSPName(_databaseFormat.ReadAllProc,
						replaceableString, ""), txtPrefix.Text,_databaseFormat.Suffix);
				}
				else
				{
					viewProc = GetSPName(ReplaceSPName(_databaseFormat.ViewProc,
						replaceableString, ""), txtPrefix.Text,_databaseFormat.Suffix);
				}													

				StoredProcedure spInsert = new StoredProcedure(insertProc, "INSERT", 
					item.Text, GetGUID());

				StoredProcedure spView = new StoredProcedure(viewProc, 
					"READALL", item.Text, GetGUID());

				StoredProcedure spSelect = new StoredProcedure(readProc, "READ", 
					item.Text, GetGUID());

				StoredProcedure spUpdate = new StoredProcedure(updateProc, 
					"UPDATE", item.Text, GetGUID());

				StoredProcedure spDelete = new StoredProcedure(deleteProc, 
					"DELETE", item.Text, GetGUID());

				// Each call makes its own Column objects, so the procedures never share column
				// instances. spDelete gets no column list here.
				AddColumn(spSelect, dt);

				AddColumn(spUpdate, dt);

				AddColumn(spInsert, dt);

				AddColumn(spView, dt);
				
				// A second pass over the same rows that only collects primary key and foreign key
				// columns, with duplicates removed by name.
				for(int i = 0; i<dt.Rows.Count; i++) 
				{
					Column c = new Column();
					c.Name = dt.Rows[i]["column_name"].ToString();
					c.DataType = dt.Rows[i]["data_type"].ToString();
					c.Nullable = dt.Rows[i]["isNullable"].ToString();
					
					c.ForeignKey= Convert.ToInt32(dt.Rows[i]["IsForeignKey"]) == 1 ? true : false;
					c.PrimaryKey = Convert.ToInt32(dt.Rows[i]["IsPrimaryKey"]) == 1 ? true : false;
					if(dt.Rows[i]["IsIdentity"] != System.DBNull.Value)
					{
						c.Identity = Convert.ToInt32(dt.Rows[i]["IsIdentity"]) == 1 ? true : false;
					}
					c.Scale = dt.Rows[i]["data_scale"].ToString();
					c.Precision = dt.Rows[i]["data_precision"].ToString();
					c.Length = dt.Rows[i]["data_length"].ToString();
					if(_step2.IsSqlServer)
					{
						if( (c.DataType.ToLower() == "nvarchar") || (c.DataType.ToLower() == "nchar")
							|| (c.DataType.ToLower() == "varchar") || (c.DataType.ToLower() == "char"))
						{
							if(dt.Rows[i]["length"] != System.DBNull.Value)
							{
								c.Length = dt.Rows[i]["length"].ToString();
							}
						}
						if( (c.DataType.ToLower() == "varbinary" || c.DataType.ToLower() == "nvarchar") && dt.Rows[i]["length"].ToString() == "-1")
						{
							c.Length = "max";
						}
					}
					c.Excluded = false;
					if((c.PrimaryKey)&&(IsColumnExist(c.Name, readpks) == false)) readpks.Add(c);
					if((c.ForeignKey)&&(IsColumnExist(c.Name, readfks) == false)) readfks.Add(c);
				}
				// Read, Update and Delete are attached only when a primary key exists. Update is
				// skipped when the number of distinct key columns equals the number of rows; for
				// example, two rows that are both key columns leave nothing to set.
				if(readpks.Count>0)
				{
					t.AddStoredProcedure(spSelect);
					if(readpks.Count!=dt.Rows.Count) t.AddStoredProcedure(spUpdate);
					t.AddStoredProcedure(spDelete);
					t.AddPrimaryKey(readpks);	
				}

				// Creates one READALLFK procedure for each distinct foreign key column, naming it
				// with both the table and the column.
				if(readfks.Count>0)
				{
                    for(int j = 0; j<readfks.Count; j++)
                    {
                        Column ckey = (Column)readfks[j];
				    
                        string readbyFKProc = String.Empty;

                        // The read-by-FK name takes the prefix the user edits, like the other names.
                        readbyFKProc = GetSPName(ReplaceSPName(_databaseFormat.ReadByFKProc,
                            item.Text,ckey.Name), txtPrefix.Text, _databaseFormat.Suffix);
 
                        StoredProcedure spSelectByFK = new StoredProcedure(readbyFKProc, 
                            "READALLFK", item.Text, GetGUID());

                        spSelectByFK.AddForeignKey(ckey);
						
                        // Every column of the table is listed, with ForeignKey set only on the key
                        // column this procedure filters by; primary key and identity flags are not
                        // read in this loop.
                        for(int k = 0; k<dt.Rows.Count; k++)
                        {
                            Column c = new Column();
                            c.Name = dt.Rows[k]["column_name"].ToString();
                            c.DataType = dt.Rows[k]["data_type"].ToString();
                            c.Nullable = dt.Rows[k]["isNullable"].ToString();
                            
                            c.Scale = dt.Rows[k]["data_scale"].ToString();
                            c.Precision = dt.Rows[k]["data_precision"].ToString();
                            c.Length = dt.Rows[k]["data_length"].ToString();
                            if(_step2.IsSqlServer)
                            {
                                if( (c.DataType.ToLower() == "nvarchar") || (c.DataType.ToLower() == "nchar")
                                    || (c.DataType.ToLower() == "varchar") || (c.DataType.ToLower() == "char"))
                                {
                                    if(dt.Rows[k]["length"] != System.DBNull.Value)
                                    {
                                        c.Length = dt.Rows[k]["length"].ToString();
                                    }
                                }
                                if( (c.DataType.ToLower() == "varbinary" || c.DataType.ToLower() == "nvarchar") && dt.Rows[k]["length"].ToString() == "-1")
                                {
                                    c.Length = "max";
                                }
                            }
                            c.Excluded = false;
							if(ckey.Name == c.Name)
							{
								c.ForeignKey = true;
							}
							else
							{
								c.ForeignKey = false;
							}
                            if(IsColumnExist(c.Name, spSelectByFK.Columns)==false) spSelectByFK.AddColumn(c);
                   
                        }
                        t.AddStoredProcedure(spSelectByFK);
                    }
				}

				// Insert is attached only when the type text is exactly "TABLE"; this check is
				// case-sensitive, unlike the ReadAll/View choice above.
				if(item.SubItems[1].Text=="TABLE") 
				{
					t.AddStoredProcedure(spInsert);
				}
				
				// The ReadAll or View procedure is attached to every table and view, whatever keys
				// it has.
				t.AddStoredProcedure(spView);

				t.AddForeignKey(readfks);
		
				_database.AddTable(t);
			}
			// Publishes the same object that was just filled, not a copy.
			_extractedDatabase = _database;
		}

		public string SQLOutPath
		{
			get{return _sqlOutPutPath;}
			set{_sqlOutPutPath = value;}
		}
		#endregion
		#region Events
		/// <summary>
		/// Copies DirectoryPath into the text box whatever the dialog returned.
		/// </summary>
		private void btnBrowser_Click(object sender, System.EventArgs e)
		{
			sqlOutPutFolderBrowser.ShowDialog();			
			txtSQLOutputPath.Text = sqlOutPutFolderBrowser.DirectoryPath;
			SQLOutPath = txtSQLOutputPath.Text;
		}

		/// <summary>
		/// Saves the prefix before extracting, and calls Refresh so the wait message is painted
		/// before GetDatabase blocks the UI thread. After the wizard has moved on, Oracle
		/// connections get a separate, non-modal window listing procedure names that are too long.
		/// </summary>
		private void btnExtract_Click(object sender, System.EventArgs e)
		{
			
			SQLOutPath = txtSQLOutputPath.Text;
			WritePrefix();
			lblMessage.Text = "Extract meta data, wait...";
			this.Refresh();
			this.Cursor = Cursors.WaitCursor;
			GetDatabase();	
			lblMessage.Text = "";
			this.Cursor = Cursors.Default;
			NextStep = "Step5";
			Wizard.MoveNext();

			if(_step2.IsOracle)
			{
				ArrayList longNames = FindLongProcedureNames(_extractedDatabase);
				if( longNames.Count > 0)
				{
					frmCheckOracle frm = new frmCheckOracle(longNames);
					frm.Show();
				}
			}
		}
		/// <summary>
		/// Collects the procedures of every table whose name is longer than 30 characters; a
		/// 31-character name is listed and a 30-character one is not.
		/// </summary>
		private ArrayList FindLongProcedureNames(Database database)
		{
			ArrayList longNames = new ArrayList();
			ArrayList tables = database.Tables;
			foreach(Table t in tables)
			{
			    
				SortedList sp = t.StoredProcedures;
				foreach(string o in sp.Keys)
				{
					StoredProcedure newSP =(StoredProcedure) (sp[o]);
					if(newSP.ProcName.Length>30)
					{
						longNames.Add(newSP);
					}
				}
			}
			return longNames;
		}
		#endregion

		/// <summary>
		/// Keeps _valueObject in step with the checkbox for GenerateTransferObject.
		/// </summary>
		private void chkValueObject_CheckedChanged(object sender, System.EventArgs e)
		{
			if(chkValueObject.Checked)
			{
				_valueObject = true;
			}
			else
			{
				_valueObject = false;
			}
		}



		/// <summary>
		/// Keeps _metaData in step with the checkbox for GenerateMetaData.
		/// </summary>
		private void chkMetaData_CheckedChanged(object sender, System.EventArgs e)
		{
			
			if(chkMetaData.Checked)
			{ 
				_metaData = true;
			}
			else
			{
				_metaData = false;
			}
	
		}

		/// <summary>
		/// Keeps _oneFile in step with the checkbox for OutputAsOneFile.
		/// </summary>
		private void chkOneFile_CheckedChanged(object sender, System.EventArgs e)
		{
			if(chkOneFile.Checked)
			{
				_oneFile = true;
			}
			else
			{
				_oneFile = false;
			}
			
	
		}
		#region Properties
		/// <summary>
		/// Set to true by OnBack and never cleared here, so the setter is the only way to reset it.
		/// </summary>
		public bool IsGoingBack
		{
			get{return _back;}
			set{_back = value;}
		}

		public bool OutputAsOneFile
		{
			get{return _oneFile;}
		}
		public bool GenerateMetaData
		{
			get{ return _metaData;}
		}
		public bool GenerateTransferObject
		{
			get{ return _valueObject;}
		}
		#endregion
		#endregion
		#endregion
	}
		#region StoredProcedure
	/// <summary>
	/// One procedure in the model: its name, its kind string (INSERT, UPDATE, READ, READALL, DELETE
	/// or READALLFK as created in this file), the table it belongs to, a GUID, and lists of columns
	/// and keys. The constructor creates all three lists empty; ForeignKeys has no setter, so it
	/// can only grow through AddForeignKey.
	/// </summary>
	public class StoredProcedure
	{
		private string		_tableName;
		private string		_name;
		private string		_type;
		private string		_guid;
		private ArrayList	_columns;
		private ArrayList	_primaryKeys;
		private ArrayList	_foreignKeys;
		public StoredProcedure(string name, string type, string tableName, string procGuid)
		{
			_columns = new ArrayList();
			_primaryKeys = new ArrayList();
			_foreignKeys = new ArrayList();
			_name = name;
			_type = type;
			_tableName = tableName;
			_guid = procGuid;
		}
		public string ProcGuid
		{
			get{return _guid;}
			set{_guid = value;}
		}
		public string ProcName
		{
			get{return _name;}
			set{_name = value;}
		}
		public string ProcType
		{
			get{return _type;}
			set{_type = value;}
		}
		public string TableName
		{
			get{return _tableName;}
			set{_tableName = value;}
		}
		public ArrayList Columns
		{
			get{return _columns;}
			set{_columns = value;}
		}
		public ArrayList PrimaryKeys
		{
			get{return _primaryKeys;}
			set{_primaryKeys = value;}
		}
		public ArrayList ForeignKeys
		{
			get{return _foreignKeys;}
		}
		public void AddColumn(Column c)
		{
			_columns.Add(c);
		}
		public void AddPrimaryKey(Column c)
		{
			_primaryKeys.Add(c);
		}
		public void AddForeignKey(Column c)
		{
			_foreignKeys.Add(c);
		}
	}
	#endregion
	/// <summary>
	/// Column metadata as read from the provider. Nullable, Length, Precision and Scale are kept as
	/// the provider's text, and Length may also be "max" for SQL Server's max-sized varbinary and
	/// nvarchar.
	/// </summary>
	public class Column
	{
		private string		_columnName;
		private string		_columnType;
		private string		_nullable;
		private string		_sequenceName;
		private bool		_rowGuidCol;
		private bool		_indentity;
		private bool		_primaryKey;
		private bool		_foreignKey;
		private bool		_computColumn;
		private string      _length;
		private string      _precision;
		private string      _scale;
		private bool		_excluded;
		public Column()
		{
		}

		public string Name
		{
			get{return _columnName;}
			set{_columnName = value;}
		}
		public string DataType
		{
			get{return _columnType;}
			set{_columnType = value;}
		}
		public string Nullable
		{
			get{return _nullable;}
			set{_nullable = value;}
		}
		public string SequenceName
		{
			get{return _sequenceName;}
			set{_sequenceName = value;}
		}
		public bool Excluded
		{
			get{return _excluded;}
			set{_excluded = value;}
		}
		public bool RowGuidCol
		{
			get{return _rowGuidCol;}
			set{_rowGuidCol = value;}
		}
		public bool Identity
		{
			get{return _indentity;}
			set{_indentity = value;}
		}
		public bool ComputeColumn
		{
			get{return _computColumn;}
			set{_computColumn = value;}
		}
		public bool PrimaryKey
		{
			get{return _primaryKey;}
			set{_primaryKey = value;}
		}
		public bool ForeignKey
		{
			get{return _foreignKey;}
			set{_foreignKey = value;}
		}

		public string Length
		{
			get{return _length;}
			set{_length = value;}
		}

		public string Precision
		{
			get{return _precision;}
			set{_precision = value;}
		}

		public string Scale
		{
			get{return _scale;}
			set{_scale = value;}
		}
		
	}


}
