/*
 * Shows the extracted database as a tree of tables and their stored procedures, and lets the user
 * rename a selected procedure and tick the columns it uses. Oracle or PostgreSQL inserts with one
 * numeric key can also be given a sequence. ShowStep takes the Database from Step4 and fills the
 * tree. Selecting a procedure stores its guid in a static field and fills the editor. Save looks
 * the procedure up by that guid, rebuilds its column flags from the controls and puts it back
 * under the same key in the Database that EditedDatabase hands on.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Collections;

namespace ZenbeVel.SPGen
{
	/// <summary>
	/// Lets the user rename the generated stored procedures and choose the columns they use.
	/// </summary>
	public class ProcedureEditStep : BaseStep
	{
		private TreeView tvTables;
		private ImageList imgTree;
		private IContainer components = null;
		/// <summary>
		/// Set each time the step is shown; the selection, save and sequence handlers read its
		/// database-type flags and login details, so ShowStep must run before them.
		/// </summary>
		private ConnectionStep step2;
		private Splitter splitter2;
		private Database database;
		Database db=new Database();
		private ZenbeVel.SPGen.FolderBrowser folderBrowser;
		private string spname;
		
		private ListView lvColumn;
		private System.Windows.Forms.ColumnHeader colName;
		private System.Windows.Forms.TextBox txtProcName;
		private System.Windows.Forms.Label lblTableName;
		private System.Windows.Forms.Label lblProcType;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.ColumnHeader colType;
		private System.Windows.Forms.ColumnHeader colNullable;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox chkSequence;
		private System.Windows.Forms.ComboBox cmbSequence;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel panel1;
		private string sqlOutPath="";
		/// <summary>
		/// Guid of the procedure last found by GetStoredProcedure; static, so every instance shares
		/// it, and Save acts on whichever procedure it names.
		/// </summary>
		private static string procGuid;


		/// <summary>
		/// Creates the step.
		/// </summary>
		public ProcedureEditStep()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Component Designer generated code
		
		private void InitializeComponent()
		{
			this.components = new Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Step5));
			this.tvTables = new TreeView();
			this.imgTree = new ImageList(this.components);
			this.splitter2 = new Splitter();
			this.folderBrowser = new FolderBrowser();
			this.lvColumn = new System.Windows.Forms.ListView();
			this.colName = new System.Windows.Forms.ColumnHeader();
			this.colType = new System.Windows.Forms.ColumnHeader();
			this.colNullable = new System.Windows.Forms.ColumnHeader();
			this.txtProcName = new System.Windows.Forms.TextBox();
			this.lblTableName = new System.Windows.Forms.Label();
			this.lblProcType = new System.Windows.Forms.Label();
			this.btnSave = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.cmbSequence = new System.Windows.Forms.ComboBox();
			this.chkSequence = new System.Windows.Forms.CheckBox();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.panel1 = new System.Windows.Forms.Panel();
			this.groupBox1.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// Description
			// 
			this.Description.Name = "Description";
			this.Description.Text = "This step allow you to change stored procedure\'s name and exclude column(s).";
			// 
			// tvTables
			// 
			this.tvTables.Dock = DockStyle.Left;
			this.tvTables.ImageList = this.imgTree;
			this.tvTables.Location = new System.Drawing.Point(0, 0);
			this.tvTables.Name = "tvTables";
			this.tvTables.Size = new System.Drawing.Size(170, 236);
			this.tvTables.TabIndex = 1;
			this.tvTables.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvTables_AfterSelect);
			// 
			// imgTree
			// 
			this.imgTree.ImageSize = new System.Drawing.Size(16, 16);
			this.imgTree.ImageStream = ((ImageListStreamer)(resources.GetObject("imgTree.ImageStream")));
			this.imgTree.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// splitter2
			// 
			this.splitter2.Location = new System.Drawing.Point(170, 0);
			this.splitter2.Name = "splitter2";
			this.splitter2.Size = new System.Drawing.Size(5, 236);
			this.splitter2.TabIndex = 5;
			this.splitter2.TabStop = false;
			// 
			// lvColumn
			// 
			this.lvColumn.Anchor = ((AnchorStyles)((AnchorStyles.Top 
				| AnchorStyles.Left) 
				| AnchorStyles.Right));
			this.lvColumn.CheckBoxes = true;
			this.lvColumn.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					   this.colName,
																					   this.colType,
																					   this.colNullable});
			this.lvColumn.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F,
				System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lvColumn.FullRowSelect = true;
			this.lvColumn.Location = new System.Drawing.Point(8, 40);
			this.lvColumn.Name = "lvColumn";
			this.lvColumn.Size = new System.Drawing.Size(272, 152);
			this.lvColumn.TabIndex = 23;
			this.lvColumn.View = System.Windows.Forms.View.Details;
			// 
			// colName
			// 
			this.colName.Text = "Name";
			this.colName.Width = 109;
			// 
			// colType
			// 
			this.colType.Text = "Type";
			this.colType.Width = 72;
			// 
			// colNullable
			// 
			this.colNullable.Text = "Nullable";
			this.colNullable.Width = 63;
			// 
			// txtProcName
			// 
			this.txtProcName.Anchor = ((AnchorStyles)((AnchorStyles.Top 
				| AnchorStyles.Left) 
				| AnchorStyles.Right));
			this.txtProcName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F,
				System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtProcName.Location = new System.Drawing.Point(8, 16);
			this.txtProcName.Name = "txtProcName";
			this.txtProcName.Size = new System.Drawing.Size(272, 20);
			this.txtProcName.TabIndex = 25;
			this.txtProcName.Text = "";
			// 
			// lblTableName
			// 
			this.lblTableName.Location = new System.Drawing.Point(440, 56);
			this.lblTableName.Name = "lblTableName";
			this.lblTableName.TabIndex = 26;
			this.lblTableName.Visible = false;
			// 
			// lblProcType
			// 
			this.lblProcType.Location = new System.Drawing.Point(352, 208);
			this.lblProcType.Name = "lblProcType";
			this.lblProcType.Size = new System.Drawing.Size(46, 23);
			this.lblProcType.TabIndex = 27;
			this.lblProcType.Visible = false;
			// 
			// btnSave
			// 
			this.btnSave.Enabled = false;
			this.btnSave.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F,
				System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnSave.Location = new System.Drawing.Point(8, 200);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(56, 23);
			this.btnSave.TabIndex = 28;
			this.btnSave.Text = "Save";
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.cmbSequence);
			this.groupBox1.Controls.Add(this.chkSequence);
			this.groupBox1.Controls.Add(this.txtProcName);
			this.groupBox1.Controls.Add(this.lvColumn);
			this.groupBox1.Controls.Add(this.btnSave);
			this.groupBox1.Dock = DockStyle.Fill;
			this.groupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F,
				System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.groupBox1.Location = new System.Drawing.Point(0, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(293, 236);
			this.groupBox1.TabIndex = 29;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Edit stored procedure";
			// 
			// cmbSequence
			// 
			this.cmbSequence.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
				| AnchorStyles.Right)));
			this.cmbSequence.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cmbSequence.Location = new System.Drawing.Point(152, 200);
			this.cmbSequence.Name = "cmbSequence";
			this.cmbSequence.Size = new System.Drawing.Size(128, 21);
			this.cmbSequence.TabIndex = 30;
			this.cmbSequence.Visible = false;
			// 
			// chkSequence
			// 
			this.chkSequence.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.chkSequence.Location = new System.Drawing.Point(72, 200);
			this.chkSequence.Name = "chkSequence";
			this.chkSequence.Size = new System.Drawing.Size(80, 24);
			this.chkSequence.TabIndex = 29;
			this.chkSequence.Text = "Sequence";
			this.chkSequence.Visible = false;
			this.chkSequence.CheckedChanged += new System.EventHandler(this.chkSequence_CheckedChanged);
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(175, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(4, 236);
			this.splitter1.TabIndex = 30;
			this.splitter1.TabStop = false;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.groupBox1);
			this.panel1.Dock = DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(179, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(293, 236);
			this.panel1.TabIndex = 31;
			// 
			// Step5
			// 
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.lblProcType);
			this.Controls.Add(this.lblTableName);
			this.Controls.Add(this.splitter2);
			this.Controls.Add(this.tvTables);
			this.Name = "Step5";
			this.NextStep = "Step6";
			this.PreviousStep = "Step4";
			this.ShowStep += new ShowStepEventHandler(this.Step5_ShowStep);
			this.StepDescription = "This step allow you to change stored procedure\'s name and exclude column(s).";
			this.StepTitle = "Edit stored procedure(s)";
			this.Controls.SetChildIndex(this.tvTables, 0);
			this.Controls.SetChildIndex(this.splitter2, 0);
			this.Controls.SetChildIndex(this.Description, 0);
			this.Controls.SetChildIndex(this.lblTableName, 0);
			this.Controls.SetChildIndex(this.lblProcType, 0);
			this.Controls.SetChildIndex(this.splitter1, 0);
			this.Controls.SetChildIndex(this.panel1, 0);
			this.groupBox1.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		private void Step5_ShowStep(object sender, ShowStepEventArgs e)
		{
			ExtractMetaDataStep step4 = Wizard.GetStep("Step4") as ExtractMetaDataStep;
			step2= Wizard.GetStep("Step2") as ConnectionStep;
			if(step4 == null)
			{
				throw new System.ApplicationException("Step3 of the wizard wasn't really step2");
			}

			// Both fields point at the same Database object, so saves made through db are what
			// Step6 later reads through EditedDatabase.
			db=step4.ExtractedDatabase;
			database=db;
			this.LoadDatabase(db);
		}

		private TreeNode AddNode(TreeNode tn, string key, string value, int index)
		{
			TreeNode leaf = new TreeNode();
			leaf.Text = key;
			leaf.Tag = value;
			leaf.ImageIndex = index;
			leaf.SelectedImageIndex = index;
			tn.Nodes.Add(leaf);
			return leaf;
		}
		private void LoadDatabase(Database database)
		{
			// Clearing first keeps a second showing of the step from adding the database twice.
			tvTables.Nodes.Clear();
			
			tvTables.BeginUpdate();

			// Add database to the tree
			TreeNode TopNode = new TreeNode(database.DatabaseName.ToUpper(),0,0);
			TopNode.Text=database.DatabaseName.ToUpper();
			TopNode.Tag="DATABASE";

			// Add each table to the tree with its stored procedures
			System.Collections.ArrayList al=database.Tables;
			foreach(Table tbl in al)
			{
				TreeNode tn=new TreeNode();
				string tblName=tbl.TableName;
				string tblType="Table";
				// Image 1 marks plain tables and image 2 every other table type; both kinds get
				// the tag Table.
				if(tbl.TableType=="TABLE")
				{
					tn=AddNode(TopNode,tblName,tblType,1);
				}
				else
				{
					tn=AddNode(TopNode,tblName,tblType,2);
				}
				SortedList sl=tbl.StoredProcedures;
				// Each procedure node is tagged with its ProcGuid, which is how selection and Save
				// find it again.
				foreach(string key in sl.Keys)
				{
					StoredProcedure sp=(StoredProcedure)sl[key];
					string nodeLabel=sp.ProcName;
					string nodeKey=sp.ProcGuid;
					AddNode(tn,nodeLabel,nodeKey,3);
				}

			}
			
			tvTables.Nodes.Add(TopNode);
			tvTables.EndUpdate();
		}
		#endregion

		
		private void tvTables_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// Only procedure nodes react: their tag is the 36-character ProcGuid, while the Table
			// and DATABASE tags are shorter.
			if(tvTables.SelectedNode.Tag.ToString().Length==36)
			{
				// Unticked as well as hidden, so Save gives no other procedure this one's sequence.
				chkSequence.Checked=false;
				chkSequence.Visible=false;
				cmbSequence.Visible=false;
				btnSave.Enabled=true;
				string tag=tvTables.SelectedNode.Tag.ToString();
				
				StoredProcedure sp=GetStoredProcedure(tag);
				
				lblProcType.Text=sp.ProcType.ToString();
				lblTableName.Text=sp.TableName.ToString();
				txtProcName.Text=sp.ProcName;
				if(step2.IsOracle || step2.IsPostgres)
				{
					if(sp.ProcType.Equals("INSERT"))
					{
						GetPrimaryKeyColumn(sp);
					}
				}

				PopulateListView(sp);
			}
		}
		
		private void PopulateListView(StoredProcedure sp)
		{
			lvColumn.Items.Clear();
			lvColumn.BeginUpdate();
			foreach(Column col in sp.Columns)
			{
				string[] lvData=new string[3];
				lvData[0]=col.Name;
				lvData[1]=col.DataType;
				lvData[2]=col.Nullable;
				ListViewItem item = new System.Windows.Forms.ListViewItem(lvData);
				lvColumn.Items.Add(item); 
				item.Font = new System.Drawing.Font("tahoma", 8F);
				// A ticked row means the column is used; IsExcluded reads these ticks back by the
				// row text, which is the column name.
				if(!col.Excluded)
				{
					item.Checked=true;
				}
			}
			lvColumn.EndUpdate();
		}

		
		private StoredProcedure GetStoredProcedure(string procGuid)
		{
			// The blank placeholder comes back only when there are no tables; otherwise each
			// table's lookup overwrites sp, so a guid found nowhere yields null.
			StoredProcedure sp=new StoredProcedure("",	"","",procGuid);
			foreach(Table table in db.Tables)
			{
				sp=(StoredProcedure)table.StoredProcedures[procGuid];
				if(sp!=null)
				{
					// Only a hit updates the static guid that Save relies on.
					ProcedureEditStep.procGuid=procGuid;
					break;
				}
			}
			return sp;
		}

		private void SaveStoredProcedure(string procGuid, StoredProcedure sp)
		{
			foreach(Table table in db.Tables)
			{
				if(table.TableName == sp.TableName)
				{
					// Stored in the table whose name matches the procedure's TableName; if none
					// matches, the procedure ends up in no table.
					table.StoredProcedures.Add(procGuid, sp);
					break;
				}
			}
		}

		private void RemoveStoredProcedure(string procGuid)
		{
			StoredProcedure sp;
			foreach(Table table in db.Tables)
			{
				sp=(StoredProcedure)table.StoredProcedures[procGuid];
				if(sp!=null)
				{
					table.StoredProcedures.Remove(procGuid);
					break;
				}
			}
		}
		private void btnSave_Click(object sender, System.EventArgs e)
		{
			// A ticked sequence box needs a sequence; the procedure stays as it is until one is picked.
			if((step2.IsOracle || step2.IsPostgres) && chkSequence.Checked && cmbSequence.SelectedItem==null)
			{
				MessageBox.Show(this, "Select the sequence that fills the key column.", "Sequence", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			StoredProcedure sp=GetStoredProcedure(ProcedureEditStep.procGuid);
			// SortedList.Add throws on a key already present, so the procedure is taken out before
			// SaveStoredProcedure adds it back under the same guid.
			RemoveStoredProcedure(ProcedureEditStep.procGuid);
			sp.ProcName=txtProcName.Text;
			// The clone keeps the old columns to walk while sp.Columns is emptied and refilled
			// through AddColumn.
			ArrayList al=(ArrayList)sp.Columns.Clone();
			sp.Columns.Clear();
					
			foreach(Column col in al)
			{
				//Setting Identity Property.
				if((step2.IsOracle || step2.IsPostgres) && chkSequence.Checked && col.PrimaryKey)
				{
					col.Identity=true;
					col.SequenceName=cmbSequence.SelectedItem.ToString();
				}
				else if((step2.IsSqlServer || step2.IsDb2) && col.PrimaryKey)
				{
					// SQL Server and DB2 mark every key column as identity without a sequence;
					// every other case, such as a MySQL key or an Oracle key with the box
					// unticked, resets Identity to false.
					col.Identity=true;
				}
				else
				{
					col.Identity=false;
				}

				//Setting Excluded property
				if(IsExcluded(col.Name))
				{
					col.Excluded=true;
				}
				else
				{
					col.Excluded=false;
				}

				//All key column must be nonexcluded in Update and Insert 
				//.. type of stored procedures.
				if(col.PrimaryKey)
				{
					// Example: an unticked key column ends up Excluded false in an UPDATE or
					// INSERT, but stays excluded in any other procedure type.
					if(sp.ProcType=="UPDATE" || sp.ProcType=="INSERT")
					{
						col.Excluded=false;
					}
				}
				
				sp.AddColumn(col);
			}
			SaveStoredProcedure(ProcedureEditStep.procGuid,sp);
			btnSave.Enabled=false;
			btnSave.Enabled=true;
		}
		
		/// <summary>
		/// Also returns true for a name that has no row in the list.
		/// </summary>
		private bool IsExcluded(string strCol)
		{
			foreach(ListViewItem item in lvColumn.CheckedItems)
			{
				if(item.Text==strCol)
				{
					return false;// If checked that means false, not to exclude.
				}
			}
			return true;// If not checked that means true, .. to exclude
		}
		public string SQLOutPath
		{
			get {return sqlOutPath;}
			set {sqlOutPath=value;}
		}
		
		public string SPName
		{
			get {return spname;}
			set {spname=value;}
		}
		public Database EditedDatabase
		{
			get {return database;}
			set {database=value;}
		}

		private void chkSequence_CheckedChanged(object sender, System.EventArgs e)
		{
			// Clearing drops any earlier pick, so unticking and reticking means choosing the
			// sequence again.
			cmbSequence.Items.Clear();
			if(chkSequence.Checked)
			{
				GetSequence();
			}
		}
		
		private void GetSequence()
		{
			// Reached only through the sequence box, which GetPrimaryKeyColumn shows only for
			// Oracle or PostgreSQL, so one of the two branches applies.
			SchemaProviderBase provider=null;
			if(step2.IsOracle)
			{
				 provider=new OracleProvider();
			}
			else if(step2.IsPostgres)
			{
				provider=new PostgreSqlSchemaProvider();
			}
			provider.ServerName=step2.ServerName;
			provider.DatabaseName=step2.CatalogName;
			provider.UserId=step2.UserName;
			provider.Password=step2.Password;
			DataTable dt=provider.GetSequences();
			for(int i=0;i<dt.Rows.Count;i++)
			{
				
				// Each row's name column becomes one choice; Save writes the chosen text into the
				// key column's SequenceName.
				cmbSequence.Items.Add(dt.Rows[i]["name"].ToString());
			}
		}
		private void GetPrimaryKeyColumn(StoredProcedure sp)
		{
			string dataType="";
			bool valid=false;
			// Count primary key columns
			int keyCount=0;
			foreach(Column col in sp.Columns)
			{
				if(col.PrimaryKey)
				{
					keyCount++;
					// With several key columns this keeps the last one's type, but keyCount then rules
					// the choice out anyway.
					dataType=col.DataType.ToString().Trim();
				}
			}
			// now validate the single primary key column data type
			if(dataType.Length>=3)
			{
				dataType=dataType.Substring(0,3).ToUpper();
			}
			// Example: a single key of type NUMBER gives NUM and integer gives INT, both accepted;
			// varchar2 gives VAR and is refused, as is a type under three characters or any second
			// key column.
			if(keyCount==1)
			{
				if(dataType=="NUM" || dataType=="INT")
				{
					valid=true;
				}
			}
			if(valid)
			{
				chkSequence.Visible=true;
				cmbSequence.Visible=true;
			}
		}
	}
}
