/*
 * A wizard step that lists the tables and views chosen in the previous step and turns each into a
 * set of stored procedure descriptions. When the step is shown, Step4_ShowStep reads "Step1" to
 * "Step3" from the wizard, picks a schema provider and a name-template entry from _dbList by
 * database kind, and copies the connection details into the provider. Pressing Extract calls
 * GetDatabase, which asks the provider for each listed table's columns and builds insert, read,
 * read-all, update, delete and per-foreign-key procedures, named by expanding the entry's
 * templates. The result replaces the tables of _tableDatabase in place and is exposed as
 * ExtractedDatabase, while the option checkboxes are mirrored into bool fields behind read-only
 * properties.
 */
using System;
using System.Drawing;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace ZenbeVel.SPGen
{
	internal class MetaDataExtractionStep : BaseStep
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListView lvTable;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.Splitter splitter1;
		private string _SQLOutPath;
		private DatabaseTypes _databaseTypes = new DatabaseTypes();
		/// <summary>
		/// Database taken from Step3's ResultDatabase; GetDatabase clears and refills its Tables,
		/// so it holds the extraction result afterwards.
		/// </summary>
		private Database _tableDatabase;
		private SchemaProviderBase _provider;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button btnBrowser;
		private System.Windows.Forms.TextBox txtSQLOutputPath;
		private FolderBrowser folderBrowser;
		private System.Windows.Forms.Button btnExtract;
		private System.Windows.Forms.Label lblMessage;
		/// <summary>
		/// After GetDatabase this is the same object as _tableDatabase, not a copy.
		/// </summary>
		private Database _extractedDatabase;
		/// <summary>
		/// The _dbList entry chosen by database kind in Step4_ShowStep; it supplies the procedure
		/// name templates, the prefix, the suffix and the DatabaseType matched in WritePrefix.
		/// </summary>
		private Database _spDatabase;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Splitter splitter2;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Splitter splitter3;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.TextBox txtPrefix;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.CheckBox chkOneFile;
		private System.Windows.Forms.CheckBox chkMetaData;
		private bool _goBack = false;
		private bool _OneFile = false;
		private bool _Meta = false;
		/// <summary>
		/// Starts true to match chkValueObject, which the designer code creates already checked.
		/// </summary>
		private bool _ValueObject = true;
		private System.Windows.Forms.CheckBox chkValueObject;
		/// <summary>
		/// Keyed by "SQL Server", "Oracle", "DB2", "PostgreSQL" and "MySQL"; values are cast to
		/// Database with as, so a key of another type yields null.
		/// </summary>
		private Hashtable _dbList;

		private ConnectionStep _step2 = null;
		private string _configFile = null;
		public MetaDataExtractionStep(Hashtable dbList)
		{
			InitializeComponent();
			// The Bitmap(Type, string) overload loads "customLogo.jpg" as a manifest resource
			// scoped to TableSelectionStep's namespace in its assembly.
			this.Logo = new Bitmap(typeof(TableSelectionStep),"customLogo.jpg");
			this._dbList = dbList;
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// This method is required for Windows Form Designer support.
		/// Do not change the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lvTable = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.btnBrowser = new System.Windows.Forms.Button();
			this.txtSQLOutputPath = new System.Windows.Forms.TextBox();
			this.folderBrowser = new FolderBrowser();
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
			this.Description.Name = "Description";
			this.Description.Text = "Extract meta data based on table(s) or view(s) selected.";
			// 
			// lvTable
			// 
			this.lvTable.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					  this.columnHeader1,
																					  this.columnHeader2,
																					  this.columnHeader3});
			this.lvTable.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvTable.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lvTable.Location = new System.Drawing.Point(0, 0);
			this.lvTable.Name = "lvTable";
			this.lvTable.Size = new System.Drawing.Size(200, 236);
			this.lvTable.TabIndex = 1;
			this.lvTable.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Name";
			this.columnHeader1.Width = 119;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Type";
			this.columnHeader2.Width = 76;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Schema";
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
			this.groupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.groupBox1.Location = new System.Drawing.Point(0, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(258, 48);
			this.groupBox1.TabIndex = 9;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "SQL script Output Path";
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
			this.txtSQLOutputPath.Location = new System.Drawing.Point(8, 16);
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
			this.panel1.Size = new System.Drawing.Size(200, 236);
			this.panel1.TabIndex = 12;
			// 
			// splitter2
			// 
			this.splitter2.Location = new System.Drawing.Point(208, 0);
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
			this.panel2.Location = new System.Drawing.Point(214, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(258, 236);
			this.panel2.TabIndex = 14;
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.chkValueObject);
			this.groupBox3.Controls.Add(this.chkMetaData);
			this.groupBox3.Controls.Add(this.chkOneFile);
			this.groupBox3.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBox3.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.groupBox3.Location = new System.Drawing.Point(0, 104);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(258, 72);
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
			this.groupBox2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.groupBox2.Location = new System.Drawing.Point(0, 56);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(258, 48);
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
			this.splitter3.Size = new System.Drawing.Size(258, 8);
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
			this.StepDescription = "Extract meta data based on table(s) or view(s) selected.";
			this.StepTitle = "Extract meta data";
			this.ShowStep += new ShowStepEventHandler(this.Step4_ShowStep);
			this.Controls.SetChildIndex(this.splitter1, 0);
			this.Controls.SetChildIndex(this.panel1, 0);
			this.Controls.SetChildIndex(this.splitter2, 0);
			this.Controls.SetChildIndex(this.panel2, 0);
			this.Controls.SetChildIndex(this.Description, 0);
			this.groupBox1.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Runs each time the wizard shows this step, so the list view, provider and prefix are
		/// refreshed on every visit, including after coming back from a later step. Any exception
		/// is shown in frmException, and the cursor is reset in finally.
		/// </summary>
		private void Step4_ShowStep(object sender, ShowStepEventArgs e)
		{
			try
			{
				this.Cursor = Cursors.WaitCursor;
				// GetStep results are cast with as, so a step of an unexpected type gives null,
				// which the checks below turn into an ApplicationException.
				TableSelectionStep previous = Wizard.GetStep("Step3") as TableSelectionStep;
				LicenseStep st1 = Wizard.GetStep("Step1") as LicenseStep;
				this._step2 = Wizard.GetStep("Step2") as ConnectionStep;

				if (st1.IsRestricted)
				{
					this.chkMetaData.Enabled = false;
				}

				if (st1 == null)
					throw new ApplicationException("Step1 of the wizard wasn't really step1");

				if (previous == null)
					throw new ApplicationException("Step3 of the wizard wasn't really step3");

				this._tableDatabase = previous.ResultDatabase;				
				// Bind runs before the Step2 check, so the table list is filled even if that check
				// throws.
				Bind();

				if (this._step2 == null)
					throw new ApplicationException("Step2 of the wizard wasn't really step2");

				// Each database kind picks both the matching provider and the _dbList entry with
				// its name templates; the first matching flag wins.
				if (this._step2.IsSqlServer)
				{
					this._provider = this._databaseTypes.GetProvider(DatabaseTypes.DatabaseType.SqlServer);
					this._spDatabase = this._dbList["SQL Server"] as Database;
				}
				else if (this._step2.IsOracle)
				{
					this._provider = this._databaseTypes.GetProvider(DatabaseTypes.DatabaseType.Oracle);
					this._spDatabase = this._dbList["Oracle"] as Database;
				}
				else if (this._step2.IsDb2)
				{
					this._provider = this._databaseTypes.GetProvider(DatabaseTypes.DatabaseType.Db2);
					this._spDatabase = this._dbList["DB2"] as Database;
				}
				else if (this._step2.IsPostgres)
				{
					this._provider = this._databaseTypes.GetProvider(DatabaseTypes.DatabaseType.PostgreSql);
					this._spDatabase = this._dbList["PostgreSQL"] as Database;
				}
				else if (this._step2.IsMySql)
				{
					this._provider = this._databaseTypes.GetProvider(DatabaseTypes.DatabaseType.MySql);
					this._spDatabase = this._dbList["MySQL"] as Database;
				}

				this.txtPrefix.Text = this._spDatabase.Prefix;

				// These connection settings are what GetColumns in GetDatabase uses to reach the
				// server.
				this._provider.ServerName = this._step2.ServerName;
				this._provider.DatabaseName = this._step2.CatalogName;
				this._provider.UserId = this._step2.UserName;
				this._provider.Password = this._step2.Password;

				if (this._step2.UseWindowsAuth)
				{
					this._provider.IntegratedSecurity = true;
				}
				
				this.txtPrefix.Text = this._spDatabase.Prefix;
			}
			catch(Exception ex)
			{
				frmException fe = new frmException(ex);
				fe.ShowDialog();
			}
			finally
			{
				this.Cursor = Cursors.Default;
			}
		}

		protected override void OnBack()
		{
			this._goBack = true;
			this.Wizard.MoveBack();
		}

		#region Utilities

		/// <summary>
		/// Expands a name template by collecting the index of every '%' and pairing them in order
		/// (1st with 2nd, 3rd with 4th and so on); the text inside a pair is a token. TABLENAME and
		/// COLUMNNAME, in any case, become the given names, other tokens are dropped, and literal
		/// text before, between and after the pairs is kept. For example "%TableName%_Read" with
		/// tableName "Customer" gives '%' at 0 and 10, token "TableName", then the tail from index
		/// 11, "_Read", so the result is "Customer_Read".
		/// </summary>
		private string ReplaceSPName(string input, string tableName, string columnName)
		{
			ArrayList arrPlace = new ArrayList();
			for(int i = 0; i < input.Length; i++)
			{
				string str = input.Substring(i, 1);
				if(str == "%")
				{
					arrPlace.Add(i);
				}
			}

			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			if(arrPlace.Count > 0)
			{
				if((int)arrPlace[0] != 0)
				{
					sb.Append(input.Substring(0, (int)arrPlace[0]));
				}
				// Steps two at a time so that i and i+1 are the opening and closing '%' of one
				// token; an odd last '%' is never opened as a pair.
				for(int i = 0; i + 1 < arrPlace.Count; i = i + 2)
				{
					int length = (int)arrPlace[i+1] - (int)arrPlace[i];
					string token = input.Substring((int)arrPlace[i] + 1, length - 1);
					if(token.ToUpper() == "TABLENAME")
					{
						sb.Append(tableName);
					}
					else if(token.ToUpper() == "COLUMNNAME")
					{
						sb.Append(columnName);
					}
					// Copies the literal text between this pair's closing '%' and the next '%',
					// but only when another '%' follows.
					if(i + 2 != arrPlace.Count)
					{
						sb.Append(input.Substring((int)arrPlace[i+1] + 1, (int)arrPlace[i+2] - (int)arrPlace[i+1] - 1));
					}
				}
				// Everything after the last '%' is appended, which is empty when the template ends
				// with '%'.
				int secondindex = (int)arrPlace[arrPlace.Count - 1] + 1;
				int remaining = input.Length - secondindex;
				sb.Append(input.Substring(secondindex, remaining));
			}
			else
			{
				sb.Append(input);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Note the order: prefix, then the expanded name, then suffix, e.g. "usp_" +
		/// "Customer_Read" + "" gives "usp_Customer_Read".
		/// </summary>
		private string ConcatPrefix(string input, string prefix, string suffix)
		{
			return prefix + input + suffix; 
		}

		private string GetGuid()
		{
			return Guid.NewGuid().ToString();
		}
		
		/// <summary>
		/// Fills one row per table with name, type and schema in that order; GetDatabase reads them
		/// back through Text, SubItems[1] and SubItems[2], so the column order must stay in step
		/// with it.
		/// </summary>
		private void Bind()
		{
			this.lvTable.Items.Clear();
			this.lvTable.BeginUpdate();
			foreach(Table tb in this._tableDatabase.Tables)
			{
				string[] TableArray = new string[3];
				TableArray[0] = tb.TableName;
				TableArray[1] = tb.TableType;
				TableArray[2] = tb.TableSchema;
				ListViewItem item = new ListViewItem(TableArray);
				item.Font = new Font("tahoma", 8);
				this.lvTable.Items.Add(item);
			}
			this.lvTable.EndUpdate();
		}

		/// <summary>
		/// Linear, case-sensitive search on Column.Name; callers use it to keep only the first row
		/// for a repeated column name.
		/// </summary>
		private bool _mContainsColumn(string columnName, ArrayList columns)
		{
			bool _result = false;
			foreach(Column col in columns)
			{
				if(columnName == col.Name)
				{
					_result = true;
					break;
				}
			}
			return _result;
		}

		/// <summary>
		/// Converts each row of the provider's column table into a Column on sp, skipping names
		/// already present. IsForeignKey and IsPrimaryKey go through Convert.ToInt32 with no DBNull
		/// check, while a DBNull IsIdentity leaves Identity at its default.
		/// </summary>
		private void AddColumn(StoredProcedure sp, System.Data.DataTable dt)
		{
			for(int j = 0; j < dt.Rows.Count; j++)
			{
				Column column = new Column();
				column.Name = dt.Rows[j]["column_name"].ToString();
				column.DataType = dt.Rows[j]["data_type"].ToString();
				column.Nullable = dt.Rows[j]["isNullable"].ToString();

				column.ForeignKey = Convert.ToInt32(dt.Rows[j]["IsForeignKey"]) == 1;
				column.PrimaryKey = Convert.ToInt32(dt.Rows[j]["IsPrimaryKey"]) == 1;
				
				if(dt.Rows[j]["IsIdentity"] != System.DBNull.Value)
				{
					column.Identity = Convert.ToInt32(dt.Rows[j]["IsIdentity"]) == 1;
				}

				column.Scale = dt.Rows[j]["data_scale"].ToString();
				column.Precision = dt.Rows[j]["data_precision"].ToString();
				column.Length = dt.Rows[j]["data_length"].ToString();
				// For nvarchar and nchar the "length" field, when not DBNull, replaces data_length
				// as the column length.
				if(column.DataType.ToLower() == "nvarchar" || column.DataType.ToLower() == "nchar")
				{
					if(dt.Rows[j]["length"] != System.DBNull.Value)
					{
						column.Length = dt.Rows[j]["length"].ToString();
					}
				}
				
				column.Excluded = false;

				if(!this._mContainsColumn(column.Name, sp.Columns))
				{
					sp.AddColumn(column);
				}
			}
		}

		/// <summary>
		/// Throws away the current tables and rebuilds each one from the list view, querying the
		/// provider once per table, so repeated extractions always re-read the schema.
		/// </summary>
		public void GetDatabase()
		{
			this._tableDatabase.Tables.Clear();
			foreach(ListViewItem item in this.lvTable.Items)
			{
				Table table = new Table();
				table.TableName = item.Text;
				table.TableType = item.SubItems[1].Text;
				table.TableSchema = item.SubItems[2].Text;

				ArrayList primaryKey = new ArrayList();
				ArrayList foreignKey = new ArrayList();
				
				System.Data.DataTable dt = this._provider.GetColumns(this._tableDatabase.DatabaseName, item.Text, table.TableSchema);

				string insertSPName = string.Empty;
				string readAllSPName = string.Empty;
				string readSPName = string.Empty;
				string updateSPName = string.Empty;
				string deleteSPName = string.Empty;

				insertSPName = ConcatPrefix(ReplaceSPName(this._spDatabase.InsertProc, item.Text,""), this.txtPrefix.Text, this._spDatabase.Suffix);
				updateSPName = ConcatPrefix(ReplaceSPName(this._spDatabase.UpdateProc, item.Text,""), this.txtPrefix.Text, this._spDatabase.Suffix);
				deleteSPName = ConcatPrefix(ReplaceSPName(this._spDatabase.DeleteProc, item.Text,""), this.txtPrefix.Text, this._spDatabase.Suffix);
				readSPName = ConcatPrefix(ReplaceSPName(this._spDatabase.ReadProc, item.Text,""), this.txtPrefix.Text, this._spDatabase.Suffix);
				// Type "TABLE" in any case takes ReadAllProc as its read-all template; any other
				// type, such as a view, takes ViewProc.
				if(table.TableType.ToUpper() == "TABLE")
				{
					readAllSPName = ConcatPrefix(ReplaceSPName(this._spDatabase.ReadAllProc, item.Text,""), this.txtPrefix.Text, this._spDatabase.Suffix);
				}
				else
				{
					readAllSPName = ConcatPrefix(ReplaceSPName(this._spDatabase.ViewProc, item.Text,""), this.txtPrefix.Text, this._spDatabase.Suffix);
				}
				StoredProcedure spInsert = new StoredProcedure(insertSPName, "INSERT", item.Text, GetGuid());
				StoredProcedure spReadAll = new StoredProcedure(readAllSPName, "READALL", item.Text, GetGuid());
				StoredProcedure spRead = new StoredProcedure(readSPName, "READ", item.Text, GetGuid());
				StoredProcedure spUpdate = new StoredProcedure(updateSPName, "UPDATE", item.Text, GetGuid());
				StoredProcedure spDelete = new StoredProcedure(deleteSPName, "DELETE", item.Text, GetGuid());

				// spDelete is not given columns here; the other four procedures receive every
				// distinct column.
				this.AddColumn(spRead, dt);
				this.AddColumn(spUpdate, dt);
				this.AddColumn(spInsert, dt);
				this.AddColumn(spReadAll, dt);

				// A second pass over the same rows collects the distinct primary key and foreign
				// key columns for this table.
				for(int i = 0; i < dt.Rows.Count; i++)
				{
					Column column = new Column();
					column.Name = dt.Rows[i]["column_name"].ToString();
					column.DataType = dt.Rows[i]["data_type"].ToString();
					column.Nullable = dt.Rows[i]["isNullable"].ToString();

					column.ForeignKey = Convert.ToInt32(dt.Rows[i]["IsForeignKey"]) == 1;
					column.PrimaryKey = Convert.ToInt32(dt.Rows[i]["IsPrimaryKey"]) == 1;
					
					if(dt.Rows[i]["IsIdentity"] != System.DBNull.Value)
					{
						column.Identity = Convert.ToInt32(dt.Rows[i]["IsIdentity"]) == 1;
					}

					column.Scale = dt.Rows[i]["data_scale"].ToString();
					column.Precision = dt.Rows[i]["data_precision"].ToString();
					column.Length = dt.Rows[i]["data_length"].ToString();
					column.Excluded = false;

					if(column.PrimaryKey)
					{
						if(!this._mContainsColumn(column.Name, primaryKey))
						{
							primaryKey.Add(column);
						}
					}
					if(column.ForeignKey)
					{
						if(!this._mContainsColumn(column.Name, foreignKey))
						{
							foreignKey.Add(column);
						}
					}
				}

				// Read, delete and the key list are added only when the table has a primary key.
				// Update is added only if some column lies outside the key: with 3 columns and 1
				// key column it is added, with 2 columns that are both keys it is not.
				if(primaryKey.Count > 0)
				{
					table.AddStoredProcedure(spRead);

					if(primaryKey.Count != dt.Rows.Count)
					{
						table.AddStoredProcedure(spUpdate);
					}
					
					table.AddStoredProcedure(spDelete);
					table.AddPrimaryKey(primaryKey);
				}
				if(foreignKey.Count > 0)
				{
					// One READALLFK procedure per foreign key column, named by passing that column
					// as columnName to ReadByFKProc; e.g. two foreign key columns give two such
					// procedures.
					for(int k = 0; k < foreignKey.Count; k++)
					{
						Column tb = (Column)foreignKey[k];
						
						// SP Name
						string readAllbyFKSPName = string.Empty;
						readAllbyFKSPName = ConcatPrefix(ReplaceSPName(this._spDatabase.ReadByFKProc, item.Text, tb.Name), this.txtPrefix.Text, this._spDatabase.Suffix);

						// Another Store Procedure
						StoredProcedure spReadAllbyFK = new StoredProcedure(readAllbyFKSPName, "READALLFK", item.Text, GetGuid());
						spReadAllbyFK.AddForeignKey(tb);
						for(int j = 0; j < dt.Rows.Count; j++)
						{
							Column column = new Column();
							column.Name = dt.Rows[j]["column_name"].ToString();
							column.DataType = dt.Rows[j]["data_type"].ToString();
							column.Nullable = dt.Rows[j]["isNullable"].ToString();
							column.Scale = dt.Rows[j]["data_scale"].ToString();
							column.Precision = dt.Rows[j]["data_precision"].ToString();
							column.Length = dt.Rows[j]["data_length"].ToString();
							column.Excluded = false;
							
							// Within each of these procedures only the column it filters on is
							// flagged as a foreign key.
							if (tb.Name == column.Name)
							{
								column.ForeignKey = true;
							}
							else
							{
								column.ForeignKey = false;
							}

							if(!this._mContainsColumn(column.Name, spReadAllbyFK.Columns))
							{
								spReadAllbyFK.AddColumn(column);
							}
						}
						
						table.AddStoredProcedure(spReadAllbyFK);
					}
				}
				// Insert is added only for rows whose type text is exactly "TABLE"; read-all is
				// added for every table and view.
				if(item.SubItems[1].Text == "TABLE")
				{
					table.AddStoredProcedure(spInsert);
				}
				table.AddStoredProcedure(spReadAll);
				table.AddForeignKey(foreignKey);

				this._tableDatabase.AddTable(table);
			}
			this._extractedDatabase = this._tableDatabase;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Set from the text box both when a folder is browsed and when Extract is pressed.
		/// </summary>
		public string SQLOutPath
		{
			get
			{
				return this._SQLOutPath;
			}
			set
			{
				this._SQLOutPath = value;
			}
		}

		#endregion

		#region Events

		private void btnBrowser_Click(object sender, System.EventArgs e)
		{
			this.folderBrowser.ShowDialog();
			this.txtSQLOutputPath.Text = this.folderBrowser.DirectoryPath;
			this.SQLOutPath = this.txtSQLOutputPath.Text;
		}

		private void btnExtract_Click(object sender, System.EventArgs e)
		{
			// The path is re-read from the text box here, so text typed in by hand is picked up
			// too.
			this.SQLOutPath = this.txtSQLOutputPath.Text;
			this.lblMessage.Text = "Extract meta data, wait...";
			// Refresh repaints now so the wait message is visible before GetDatabase blocks the UI
			// thread.
			this.Refresh();
			this.Cursor = Cursors.WaitCursor;

			this.GetDatabase();
			this.lblMessage.Text = "";
			this.Cursor = Cursors.Default;
			this.NextStep = "Step5";
			this.Wizard.MoveNext();

			// The Oracle name-length check runs after the wizard has moved on, and frmCheckOracle
			// is opened modeless with Show.
			if (this._step2.IsOracle)
			{
				ArrayList longNames = LengthExceededLimit(this._extractedDatabase);
				if (longNames.Count > 0)
				{
					frmCheckOracle frm = new frmCheckOracle(longNames);
					frm.Show();
				}
			}
		}

		/// <summary>
		/// Collects every procedure, across all tables, whose ProcName is longer than 30
		/// characters; an empty list means none exceed it.
		/// </summary>
		private ArrayList LengthExceededLimit(Database database)
		{
			ArrayList longNames = new ArrayList();
			ArrayList arrTable = database.Tables;
			foreach (Table t in arrTable)
			{

				SortedList sp = t.StoredProcedures;
				foreach (string key in sp.Keys)
				{
					StoredProcedure sp1 = (StoredProcedure)sp[key];
					if (sp1.ProcName.Length > 30)
					{
						longNames.Add(sp1);
					}
				}			
			}
			return longNames;

		}

		/// <summary>
		/// The three checkbox handlers copy each Checked state into the field behind the matching
		/// read-only property.
		/// </summary>
		private void chkValueObject_CheckedChanged(object sender, System.EventArgs e)
		{
			if(this.chkValueObject.Checked)
			{
				this._ValueObject = true;
			}
			else
			{
				this._ValueObject = false;
			}
		}

		private void chkMetaData_CheckedChanged(object sender, System.EventArgs e)
		{
			if(this.chkMetaData.Checked)
			{
				this._Meta = true;
			}
			else
			{
				this._Meta = false;
			}
		}

		private void chkOneFile_CheckedChanged(object sender, System.EventArgs e)
		{
			if(this.chkOneFile.Checked)
			{
				this._OneFile = true;
			}
			else
			{
				this._OneFile = false;
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// True once OnBack has run; the setter lets outside code clear it again.
		/// </summary>
		public bool IsGoingBack
		{
			get
			{
				return this._goBack;
			}
			set
			{
				this._goBack = value;
			}
		}

		public bool GenerateOneFile
		{
			get
			{
				return this._OneFile;
			}
		}

		public bool GenerateXmlMetaData
		{
			get
			{
				return this._Meta;
			}
		}

		public bool GenerateValueObjects
		{
			get
			{
				return this._ValueObject;
			}
		}

		public Database ExtractedDatabase
		{
			get
			{
				return this._extractedDatabase;
			}
			set
			{
				this._extractedDatabase = value;
			}
		}

		#endregion
	
		#region Other code, no relation to what was made in the designer

		/// <summary>
		/// Rewrites the PREFIX child of the config entry whose type attribute equals
		/// _spDatabase.DatabaseType with the text box value, then saves the whole document back to
		/// the same file.
		/// </summary>
		private void WritePrefix()
		{
			System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(this._configFile);
			// With XmlResolver set to null the reader does not resolve external resources such as
			// DTDs or external entities while loading.
			reader.XmlResolver = null;
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			doc.Load(reader);
			reader.Close();

			
			System.Xml.XmlElement databases = doc.DocumentElement;
			System.Xml.XmlNodeList databaseNodeList = databases.SelectNodes("/databases/database");
			foreach (System.Xml.XmlElement database in databaseNodeList)
			{
				string type = database.GetAttribute("type");
				if (type == this._spDatabase.DatabaseType)
				{
					System.Xml.XmlNodeList subChildren = database.ChildNodes;
					foreach (System.Xml.XmlElement subChild in subChildren)
					{
						string name = subChild.Name;
						// Element names are compared in upper case, so "Prefix" and "prefix" match
						// too; other children are left unchanged.
						switch (name.ToUpper())
						{
							case "PREFIX":
								subChild.InnerText = this.txtPrefix.Text;
								break;
						}
					}
				}
			}
			doc.Save(this._configFile);
		}

		#endregion 
	}
}
