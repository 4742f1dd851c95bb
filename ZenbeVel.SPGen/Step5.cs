/*
 * Lets the user rename each generated stored procedure and choose which of its columns are
 * excluded. For Oracle or PostgreSQL it also lets the user pick a sequence for a single numeric
 * key. On show, it takes the Database extracted by Step4 and draws its tables with their
 * procedures beneath them. Selecting a procedure records its guid in a static field. Save then
 * finds the procedure by that guid, removes it from its table, rewrites its name and column flags,
 * and adds it back to the same table object.
 */
using System;
using System.Data;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZenbeVel.SPGen
{
	public class Step5 : BaseStep
	{

		// Setter and getter
		public string SQLOutPath
		{
			set
			{
				sqlPath = value;
			}
			get
			{
				return sqlPath;
			}
		}

		public string SPName
		{
			set
			{
				spName = value;
			}
			get
			{
				return spName;
			}
		}

		public Database EditedDatabase
		{
			set
			{
				dBase = value;
			}
			get
			{
				return dBase;
			}
		}

		#region " Default declarations "

		private Database db = new Database();
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Guid of the last procedure found by getStoredProc. It is static, so it is shared by all
		/// Step5 instances, and Save acts on whichever procedure was found last.
		/// </summary>
		static string storedProcGuid;
		// the table that Save took the procedure out of, and puts it back into
		private Table storedProcTable;
		private System.Windows.Forms.TreeView tvTables;
		private ConnectionStep step2;
		private System.Windows.Forms.ImageList imgTree;
		private System.Windows.Forms.Splitter splitter2;
		private Database dBase; 
		private string sqlPath = "";
		private FolderBrowser fbBrowser;
		private string spName;
		private System.Windows.Forms.ListView lvColumn;
		private System.Windows.Forms.ColumnHeader colName;
		private System.Windows.Forms.ColumnHeader colType;
		private System.Windows.Forms.ColumnHeader colNullable;
		private System.Windows.Forms.TextBox txtProcName;
		private System.Windows.Forms.Label lblTableName;
		private System.Windows.Forms.Label lblProcType;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox chkSequence;
		private System.Windows.Forms.ComboBox cmbSequence;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel panel1;
		#endregion

		#region " Windows Form Designer generated code "

		public Step5()
		{
			//This call is required by the Windows Form Designer.
			InitializeComponent();
		}

		//Clean up any resources being used.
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

		//Required method for Designer support - do not modify
		//the contents of this method with the code editor.
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container ();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager (typeof (Step5));
			this.tvTables = new System.Windows.Forms.TreeView ();
			this.imgTree = new System.Windows.Forms.ImageList (this.components);
			this.splitter2 = new System.Windows.Forms.Splitter ();
			this.fbBrowser = new FolderBrowser ();
			this.lvColumn = new System.Windows.Forms.ListView ();
			this.colName = new System.Windows.Forms.ColumnHeader ();
			this.colType = new System.Windows.Forms.ColumnHeader ();
			this.colNullable = new System.Windows.Forms.ColumnHeader ();
			this.txtProcName = new System.Windows.Forms.TextBox ();
			this.lblTableName = new System.Windows.Forms.Label ();
			this.lblProcType = new System.Windows.Forms.Label ();
			this.btnSave = new System.Windows.Forms.Button ();
			this.groupBox1 = new System.Windows.Forms.GroupBox ();
			this.cmbSequence = new System.Windows.Forms.ComboBox ();
			this.chkSequence = new System.Windows.Forms.CheckBox ();
			this.splitter1 = new System.Windows.Forms.Splitter ();
			this.panel1 = new System.Windows.Forms.Panel ();
			this.groupBox1.SuspendLayout ();
			this.panel1.SuspendLayout ();
			this.SuspendLayout ();
			// 
			// Description
			// 
			this.Description.Size = new System.Drawing.Size (534, 168);
			this.Description.Text = "This step allow you to change stored procedure\'s name and exclude column(s).";
			// 
			// tvTables
			// 
			this.tvTables.Dock = System.Windows.Forms.DockStyle.Left;
			this.tvTables.ImageIndex = 0;
			this.tvTables.ImageList = this.imgTree;
			this.tvTables.Location = new System.Drawing.Point (0, 0);
			this.tvTables.Name = "tvTables";
			this.tvTables.SelectedImageIndex = 0;
			this.tvTables.Size = new System.Drawing.Size (231, 236);
			this.tvTables.TabIndex = 1;
			this.tvTables.AfterSelect += new System.Windows.Forms.TreeViewEventHandler (this.tvTables_AfterSelect);
			// 
			// imgTree
			// 
			this.imgTree.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject ("imgTree.ImageStream")));
			this.imgTree.TransparentColor = System.Drawing.Color.Transparent;
			this.imgTree.Images.SetKeyName (0, "");
			this.imgTree.Images.SetKeyName (1, "");
			this.imgTree.Images.SetKeyName (2, "");
			this.imgTree.Images.SetKeyName (3, "");
			// 
			// splitter2
			// 
			this.splitter2.Location = new System.Drawing.Point (231, 0);
			this.splitter2.Name = "splitter2";
			this.splitter2.Size = new System.Drawing.Size (5, 236);
			this.splitter2.TabIndex = 5;
			this.splitter2.TabStop = false;
			// 
			// lvColumn
			// 
			this.lvColumn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lvColumn.CheckBoxes = true;
			this.lvColumn.Columns.AddRange (new System.Windows.Forms.ColumnHeader[] {
            this.colName,
            this.colType,
            this.colNullable});
			this.lvColumn.Font = new System.Drawing.Font ("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lvColumn.FullRowSelect = true;
			this.lvColumn.Location = new System.Drawing.Point (8, 40);
			this.lvColumn.Name = "lvColumn";
			this.lvColumn.Size = new System.Drawing.Size (289, 152);
			this.lvColumn.TabIndex = 23;
			this.lvColumn.UseCompatibleStateImageBehavior = false;
			this.lvColumn.View = System.Windows.Forms.View.Details;
			// 
			// colName
			// 
			this.colName.Text = "Name";
			this.colName.Width = 112;
			// 
			// colType
			// 
			this.colType.Text = "Type";
			this.colType.Width = 67;
			// 
			// colNullable
			// 
			this.colNullable.Text = "Nullable";
			this.colNullable.Width = 63;
			// 
			// txtProcName
			// 
			this.txtProcName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtProcName.Font = new System.Drawing.Font ("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtProcName.Location = new System.Drawing.Point (8, 16);
			this.txtProcName.Name = "txtProcName";
			this.txtProcName.Size = new System.Drawing.Size (289, 20);
			this.txtProcName.TabIndex = 25;
			// 
			// lblTableName
			// 
			this.lblTableName.Location = new System.Drawing.Point (440, 56);
			this.lblTableName.Name = "lblTableName";
			this.lblTableName.Size = new System.Drawing.Size (100, 23);
			this.lblTableName.TabIndex = 26;
			this.lblTableName.Visible = false;
			// 
			// lblProcType
			// 
			this.lblProcType.Location = new System.Drawing.Point (352, 208);
			this.lblProcType.Name = "lblProcType";
			this.lblProcType.Size = new System.Drawing.Size (46, 23);
			this.lblProcType.TabIndex = 27;
			this.lblProcType.Visible = false;
			// 
			// btnSave
			// 
			this.btnSave.Enabled = false;
			this.btnSave.Font = new System.Drawing.Font ("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnSave.Location = new System.Drawing.Point (8, 200);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size (56, 23);
			this.btnSave.TabIndex = 28;
			this.btnSave.Text = "Save";
			this.btnSave.Click += new System.EventHandler (this.btnSave_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add (this.cmbSequence);
			this.groupBox1.Controls.Add (this.chkSequence);
			this.groupBox1.Controls.Add (this.txtProcName);
			this.groupBox1.Controls.Add (this.lvColumn);
			this.groupBox1.Controls.Add (this.btnSave);
			this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBox1.Font = new System.Drawing.Font ("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.groupBox1.Location = new System.Drawing.Point (0, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size (310, 236);
			this.groupBox1.TabIndex = 29;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Edit Stored Procedure";
			// 
			// cmbSequence
			// 
			this.cmbSequence.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.cmbSequence.Font = new System.Drawing.Font ("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cmbSequence.Location = new System.Drawing.Point (152, 200);
			this.cmbSequence.Name = "cmbSequence";
			this.cmbSequence.Size = new System.Drawing.Size (145, 21);
			this.cmbSequence.TabIndex = 30;
			this.cmbSequence.Visible = false;
			// 
			// chkSequence
			// 
			this.chkSequence.Font = new System.Drawing.Font ("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.chkSequence.Location = new System.Drawing.Point (72, 200);
			this.chkSequence.Name = "chkSequence";
			this.chkSequence.Size = new System.Drawing.Size (80, 24);
			this.chkSequence.TabIndex = 29;
			this.chkSequence.Text = "Sequence";
			this.chkSequence.Visible = false;
			this.chkSequence.CheckedChanged += new System.EventHandler (this.chkSequence_CheckedChanged);
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point (236, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size (4, 236);
			this.splitter1.TabIndex = 30;
			this.splitter1.TabStop = false;
			// 
			// panel1
			// 
			this.panel1.Controls.Add (this.groupBox1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point (240, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size (310, 236);
			this.panel1.TabIndex = 31;
			// 
			// Step5
			// 
			this.Controls.Add (this.panel1);
			this.Controls.Add (this.splitter1);
			this.Controls.Add (this.lblProcType);
			this.Controls.Add (this.lblTableName);
			this.Controls.Add (this.splitter2);
			this.Controls.Add (this.tvTables);
			this.Name = "Step5";
			this.NextStep = "Step6";
			this.PreviousStep = "Step4";
			this.Size = new System.Drawing.Size (550, 236);
			this.StepDescription = "This step allow you to change stored procedure\'s name and exclude column(s).";
			this.StepTitle = "Edit stored procedure(s)";
			this.ShowStep += new ZenbeVel.SPGen.ShowStepEventHandler (this.Step5_ShowStep);
			this.Controls.SetChildIndex (this.tvTables, 0);
			this.Controls.SetChildIndex (this.splitter2, 0);
			this.Controls.SetChildIndex (this.Description, 0);
			this.Controls.SetChildIndex (this.lblTableName, 0);
			this.Controls.SetChildIndex (this.lblProcType, 0);
			this.Controls.SetChildIndex (this.splitter1, 0);
			this.Controls.SetChildIndex (this.panel1, 0);
			this.groupBox1.ResumeLayout (false);
			this.groupBox1.PerformLayout ();
			this.panel1.ResumeLayout (false);
			this.ResumeLayout (false);

		}
		#endregion

		#region " Events "
		private void Step5_ShowStep(object sender, ShowStepEventArgs e)
		{
			ExtractMetaDataStep step4 = Wizard.GetStep("Step4") as ExtractMetaDataStep;
			step2 = Wizard.GetStep("Step2") as ConnectionStep;

			if(step4 == null) 
			{
				throw new ApplicationException("Step3 of the wizard wasn't really step2");
			}
				
			// The tree is rebuilt on every show from the database Step4 currently holds; edits
			// change those same objects in place.
			db = step4.ExtractedDatabase;
			dBase = db;
		
			CreateTreeviews(db);
		}
		#endregion

		#region " Methods "
		private TreeNode addChildNode(TreeNode pNode, string key, string tag, int img)
		{			
			TreeNode childNode = new TreeNode();	
						
			childNode.Text = key;
			childNode.Tag = tag;	
			childNode.ImageIndex = img;
			childNode.SelectedImageIndex = img;	

			pNode.Nodes.Add(childNode);
			return childNode;
		}		

		// Create tree nodes of database structure
		private void CreateTreeviews(Database database)
		{
			tvTables.Nodes.Clear();
			tvTables.BeginUpdate();

			string key, tag;

			TreeNode node = new TreeNode(database.DatabaseName.ToUpper() , 0, 0);
			node.Text = database.DatabaseName.ToUpper();	
			// Tags tell node kinds apart: "DATABASE" for the root, "Table" for tables and ProcGuid
			// for procedures, which tvTables_AfterSelect tests by length.
			node.Tag = "DATABASE";				

			ArrayList tables = database.Tables;
			TreeNode tNode = new TreeNode();
			foreach(Table tbl in tables)
			{																		
				tNode = new TreeNode();
				key = tbl.TableName;
				// Schema dbo and name Orders display as dbo.Orders; with an empty schema the node
				// shows just Orders.
				if(tbl.TableSchema.Length > 0)
					key = String.Format("{0}.{1}", tbl.TableSchema, tbl.TableName);

				tag = "Table";
				
				// Image 1 marks TableType TABLE, image 2 any other type, and image 3 a procedure.
				if(tbl.TableType == "TABLE")
				{
					tNode = addChildNode(node, key, tag , 1);
				} 
				else 
				{
					tNode = addChildNode(node, key, tag , 2);
				}

				// Add Stored Procedures
				SortedList oSPs = tbl.StoredProcedures;

				foreach(string sKey in oSPs.Keys)
				{
					StoredProcedure oStoredProc = (StoredProcedure)oSPs[sKey];

					string procName = oStoredProc.ProcName;
					string procGuid = oStoredProc.ProcGuid;

					addChildNode(tNode, procName, procGuid, 3);
				}				
			}

			tvTables.Nodes.Add(node);
			tvTables.EndUpdate();
		}

		private void populateSequence()
		{		
			SchemaProviderBase provider = null;

			// The checkbox that leads here is shown only for Oracle or PostgreSQL connections, the
			// two cases given a provider.
			if(step2.IsOracle)
			{			
				provider = new OracleProvider();
			}
			else if(step2.IsPostgres)
			{
				provider = new PostgreSqlSchemaProvider();
			}

			provider.ServerName = step2.ServerName;
			provider.DatabaseName = step2.CatalogName;
			provider.UserId = step2.UserName;
			provider.Password = step2.Password;

			DataTable dt = provider.GetSequences();
			
			for(int i=0; i<dt.Rows.Count; i++)
			{
				// Each row's name column becomes one combo entry.
				cmbSequence.Items.Add(dt.Rows[i]["name"].ToString());
			}			
		}

		private void CheckPK(StoredProcedure storedProc)
		{
			string strDataType = "";
			bool isNumeric = false;
			int iCountPK = 0;
			foreach(Column col in storedProc.Columns)
			{
				if(col.PrimaryKey)
				{
					iCountPK++;
					strDataType = col.DataType.ToString().Trim();		
				}							
			}

			// Only the last key column's type is kept, and its first three letters decide:
			// "number(10)" gives NUM and "integer" gives INT. With no key column, the empty string
			// stays empty.
			strDataType = strDataType.Substring(0, Math.Min(3, strDataType.Length)).ToUpper();

			if(iCountPK == 1 ) 
			{
				if(strDataType == "NUM" || strDataType == "INT")
				{
					isNumeric = true;				
				}				
			}
			
			// The controls are only revealed here; tvTables_AfterSelect hides them before each
			// call.
			if(isNumeric)
			{
				chkSequence.Visible = true;
				cmbSequence.Visible = true;
			}
		}

		// get selected stored procedure
		private void tvTables_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// Only procedure nodes pass this test. The root and table tags, "DATABASE" and
			// "Table", are too short, while procedure nodes carry ProcGuid.
			if(tvTables.SelectedNode.Tag.ToString().Length == 36)
			{
				// Unticked as well as hidden, so Save gives no other procedure this one's sequence.
				chkSequence.Checked = false;
				chkSequence.Visible = false;
				cmbSequence.Visible = false;
				btnSave.Enabled = true;
				string procGuid = tvTables.SelectedNode.Tag.ToString();

				StoredProcedure oStoredProc = getStoredProc(procGuid);

				lblProcType.Text = oStoredProc.ProcType.ToString();
				lblTableName.Text = oStoredProc.TableName.ToString();

				txtProcName.Text = oStoredProc.ProcName;

				// Sequence controls are offered only for INSERT procedures on Oracle or
				// PostgreSQL.
				if(step2.IsOracle || step2.IsPostgres)				
				{
					if(oStoredProc.ProcType.Equals("INSERT"))
					{
						CheckPK(oStoredProc);
					}
				}

				BindColumn(oStoredProc);
			}
		}

		// bind Listview
		private void BindColumn(StoredProcedure storedProc)
		{
			lvColumn.Items.Clear();
			lvColumn.BeginUpdate();

			string[] arr;

			foreach(Column col in storedProc.Columns)
			{
				arr = new string[3];
				arr[0] = col.Name;
				arr[1] = col.DataType;
				arr[2] = col.Nullable;
					
				ListViewItem itm = new ListViewItem(arr);
					
				lvColumn.Items.Add(itm);

				// An item is ticked unless its column is already excluded; isExcluded later reads
				// the ticks back by column name.
				if(!col.Excluded)
				{
					itm.Checked = true;
				}
			}

			lvColumn.EndUpdate();
		}		
		
		//get stored procedure
		private StoredProcedure getStoredProc(string procGuid)
		{
			// This placeholder is returned only when db has no tables. Otherwise the result is the
			// last table's lookup, which is null when no table holds the guid.
			StoredProcedure strProc = new StoredProcedure("","","",procGuid); 
			foreach(Table table in db.Tables)
			{
				strProc = (StoredProcedure)table.StoredProcedures[procGuid];
				if(strProc != null)
				{
					storedProcGuid = procGuid;
					break;
				}
			}			
			return strProc;
		}

		//delete stored procedure on SP-tree
		private void deleteStoredProc(string procGuid)
		{
			StoredProcedure strProc;
			foreach(Table table in db.Tables)
			{
				strProc = (StoredProcedure)table.StoredProcedures[procGuid];
				if(strProc != null)
				{
					// Remembered so that insertStoredProc returns the procedure to this exact
					// table object.
					storedProcTable = table;
					table.StoredProcedures.Remove(procGuid);
					break;
				}
			}
		}

		// add stored procedure on Tree to true database structure
		private void insertStoredProc(string procGuid, StoredProcedure storedProc)
		{
			foreach(Table table in db.Tables)
			{
				// The table it was taken out of, so a same-named table of another schema keeps its own.
				if(table == storedProcTable)
				{
					table.StoredProcedures.Add(procGuid, storedProc);
					break;
				}
			}
		}

		// update stored procedure on databse structure
		private void btnSave_Click(object sender, System.EventArgs e)
		{
			// A ticked sequence box needs a sequence; the procedure stays as it is until one is picked.
			if((step2.IsOracle || step2.IsPostgres) && chkSequence.Checked && cmbSequence.SelectedItem == null)
			{
				MessageBox.Show(this, "Select the sequence that fills the key column.", "Sequence", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			// This lookup must run before deleteStoredProc, because afterwards the procedure is no
			// longer in any table.
			StoredProcedure oStoredProc = getStoredProc(storedProcGuid);

			deleteStoredProc(storedProcGuid);

			oStoredProc.ProcName = txtProcName.Text;
			// ArrayList.Clone is shallow, so the same Column objects are modified and re-added
			// through AddColumn after the list is emptied.
			ArrayList columnTMP = (ArrayList)oStoredProc.Columns.Clone();
			oStoredProc.Columns.Clear();
			foreach(Column col in columnTMP)
			{
				// With a sequence ticked, every key column gets that sequence. On SQL Server or
				// DB2, key columns are always identity. All other columns have identity cleared.
				if((step2.IsOracle || step2.IsPostgres) && chkSequence.Checked && col.PrimaryKey)
				{
					col.Identity = true;
					col.SequenceName = cmbSequence.SelectedItem.ToString();
				}
				else if((step2.IsSqlServer || step2.IsDb2) && col.PrimaryKey)
				{
					col.Identity = true;
				}
				else
				{
					col.Identity = false;
				}
				
				// An unticked column becomes excluded.
				if(isExcluded(col.Name))
				{
					col.Excluded = true;
				}
				else
				{
					col.Excluded = false;
				}

				// Key columns stay included in UPDATE and INSERT procedures even when unticked; an
				// unticked Id in an UPDATE procedure is still kept.
				if(col.PrimaryKey)
				{
					if(oStoredProc.ProcType == "UPDATE" || oStoredProc.ProcType == "INSERT")
					{
						col.Excluded = false;
					}
				}
				
				oStoredProc.AddColumn(col);
			}

			insertStoredProc(storedProcGuid, oStoredProc);

			btnSave.Enabled = false;
			btnSave.Enabled = true;
		}

		// true when the column is not ticked in the list view
		private bool isExcluded(string colData)
		{
			bool excluded = true;
			foreach(ListViewItem li in lvColumn.CheckedItems)
			{
				// Compares the item's first cell, the column name, exactly; a name listed twice
				// counts as included if either copy is ticked.
				if(li.Text == colData)
				{
					excluded = false;
					break;
				}
			}
			return excluded;
		}
		
		private void chkSequence_CheckedChanged(object sender, System.EventArgs e)
		{
				// Clearing on every toggle means unticking empties the list and ticking again
				// queries the sequences anew. The untick done in tvTables_AfterSelect also clears
				// it.
				cmbSequence.Items.Clear();
				if(chkSequence.Checked)
				{
					populateSequence();				
				}
		}
		#endregion
	}
}
