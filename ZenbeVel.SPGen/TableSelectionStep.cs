using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZenbeVel.SPGen
{
	/// <summary>
	/// Summary description for Step3.
	/// This control listbox tables and views depending on user choice
	/// </summary>
	internal class TableSelectionStep : BaseStep
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ListView lvView;
		private DatabaseTypes databaseTypes = new DatabaseTypes();
		private Database database;
		private SchemaProviderBase provider;
		private System.Windows.Forms.CheckBox chkView;
		private Database resultDatabase;
		private System.Windows.Forms.Splitter splitter2;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.ListView lvTable;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.CheckBox chkTable;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Splitter splitter1;
		const int InitialTables = 3;  // Total Tables listed in restricted mode
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		
		// Constructor
		public TableSelectionStep()
		{
			InitializeComponent();

			// The logo is loaded as an embedded resource named relative to this type's namespace.
			this.Logo = new Bitmap(typeof(TableSelectionStep), "customLogo.jpg");
		}

		/// <summary>
		/// Method InitializeComponent
		/// </summary>
		private void InitializeComponent()
		{
			this.lvView = new System.Windows.Forms.ListView();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.chkView = new System.Windows.Forms.CheckBox();
			this.splitter2 = new System.Windows.Forms.Splitter();
			this.panel2 = new System.Windows.Forms.Panel();
			this.lvTable = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.chkTable = new System.Windows.Forms.CheckBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.panel2.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// Description
			// 
			this.Description.Name = "Description";
			this.Description.Text = "Select one or more tables/views you wish to create procedures for.";
			// 
			// lvView
			// 
			this.lvView.CheckBoxes = true;
			this.lvView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
						this.columnHeader2,
						this.columnHeader3});
			this.lvView.Dock = System.Windows.Forms.DockStyle.Top;
			this.lvView.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lvView.Location = new System.Drawing.Point(0, 0);
			this.lvView.Name = "lvView";
			this.lvView.Size = new System.Drawing.Size(234, 200);
			this.lvView.TabIndex = 3;
			this.lvView.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "View Name";
			this.columnHeader2.Width = 129;
			// 
			// chkView
			// 
			this.chkView.Checked = true;
			this.chkView.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkView.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.chkView.Location = new System.Drawing.Point(0, 212);
			this.chkView.Name = "chkView";
			this.chkView.Size = new System.Drawing.Size(234, 24);
			this.chkView.TabIndex = 31;
			this.chkView.Text = "Select All";
			this.chkView.CheckedChanged += new System.EventHandler((sender, e) => {
						 
				// check Check Box value and do according to it
				if(chkView.Checked == false)
					unchecklvView();
				else
					checklvView();
					});
			// 
			// splitter2
			// 
			this.splitter2.Location = new System.Drawing.Point(230, 0);
			this.splitter2.Name = "splitter2";
			this.splitter2.Size = new System.Drawing.Size(8, 236);
			this.splitter2.TabIndex = 33;
			this.splitter2.TabStop = false;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.lvView);
			this.panel2.Controls.Add(this.chkView);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point(238, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(234, 236);
			this.panel2.TabIndex = 34;
			// 
			// lvTable
			// 
			this.lvTable.CheckBoxes = true;
			this.lvTable.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
						this.columnHeader1,
						this.columnHeader4});
			this.lvTable.Dock = System.Windows.Forms.DockStyle.Top;
			this.lvTable.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lvTable.Location = new System.Drawing.Point(0, 0);
			this.lvTable.Name = "lvTable";
			this.lvTable.Size = new System.Drawing.Size(228, 200);
			this.lvTable.TabIndex = 1;
			this.lvTable.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Table Name";
			this.columnHeader1.Width = 109;
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "Table Schema";
			this.columnHeader4.Width = 109;
			// 
			// chkTable
			// 
			this.chkTable.Checked = true;
			this.chkTable.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkTable.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.chkTable.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.chkTable.Location = new System.Drawing.Point(0, 212);
			this.chkTable.Name = "chkTable";
			this.chkTable.Size = new System.Drawing.Size(228, 24);
			this.chkTable.TabIndex = 29;
			this.chkTable.Text = "Select All";
			this.chkTable.CheckedChanged += new System.EventHandler((sender, e) => {
				//  check Check Box value and do according to it
				
				if(chkTable.Checked == false)
					unchecklvTable();
				else
					checklvTable();
				
			});
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.lvTable);
			this.panel1.Controls.Add(this.chkTable);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
			this.panel1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.panel1.Location = new System.Drawing.Point(2, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(228, 236);
			this.panel1.TabIndex = 32;
			// 
			// splitter1
			// 
			this.splitter1.BackColor = System.Drawing.SystemColors.Control;
			this.splitter1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.splitter1.Location = new System.Drawing.Point(0, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(2, 236);
			this.splitter1.TabIndex = 2;
			this.splitter1.TabStop = false;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Table Schema";
			this.columnHeader3.Width = 100;
			// 
			// Step3
			// 
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.splitter2);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.splitter1);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Name = "Step3";
			this.NextStep = "Step4";
			this.PreviousStep = "Step2";
			this.StepDescription = "Select one or more tables/views you wish to create procedures for.";
			this.StepTitle = "Select the table(s) or view(s)";
			this.ValidateStep += new CancelEventHandler(step3_ValidateStep);
			this.ShowStep += new ShowStepEventHandler(step3_ShowStep);
			// 
			// Bring child control forward
			// 
			this.Controls.SetChildIndex(this.splitter1,0);
			this.Controls.SetChildIndex(this.panel1,0);
			this.Controls.SetChildIndex(this.splitter2,0);
			this.Controls.SetChildIndex(this.panel2,0);
			this.Controls.SetChildIndex(this.Description,0);
			this.panel2.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		/// <summary>
		/// This event triggers on showing the step
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void step3_ShowStep(object sender, ShowStepEventArgs e)
		{
			try
			{
				// set cursor as wait cursor
				this.Cursor = Cursors.WaitCursor;
				// gives reference of the step2 to read the radio button value 
				// to check the type of tables you wish to generate
				ConnectionStep step2 = Wizard.GetStep("Step2") as ConnectionStep;
				// gives reference of the step4 to check whether the user is coming back from it
				ExtractMetaDataStep step4 = Wizard.GetStep("Step4") as ExtractMetaDataStep;
				// The "as" cast yields null when Step2 is not a ConnectionStep, so this guards the
				// property reads below.
				if (step2 == null)
				{
					throw new System.ApplicationException("Step2 of the wizard wasn't really step2");
				}
				if (step2.IsSqlServer == true)
				{
					provider = databaseTypes.GetProvider(DatabaseTypes.DatabaseType.SqlServer);
				}
				else if (step2.IsOracle == true)
				{
					provider = databaseTypes.GetProvider(DatabaseTypes.DatabaseType.Oracle);
				}
				else if (step2.IsDb2 == true)
				{
					provider = databaseTypes.GetProvider(DatabaseTypes.DatabaseType.Db2);
				}
				else if (step2.IsPostgres == true)
				{
					provider = databaseTypes.GetProvider(DatabaseTypes.DatabaseType.PostgreSql);
				}
				else if (step2.IsMySql == true)
				{
					provider = databaseTypes.GetProvider(DatabaseTypes.DatabaseType.MySql);
				}

				// Pass the connection details provided to the provider
				provider.ServerName = step2.ServerName;
				provider.DatabaseName = step2.CatalogName;
				provider.UserId = step2.UserName;
				provider.Password=step2.Password;
				provider.AdditionalOptions = step2.Port;

				// With Windows authentication the provider is told to use default credentials. The
				// user name and password are still copied above.
				if (step2.UseWindowsAuth == true)
				{
					provider.IntegratedSecurity = true;
				}

				// The lists are refilled only when the user is not coming back from Step4. This
				// keeps their earlier picks, because refilling would check every item again.
				if (!step4.IsGoingBack)
				{
					//Populate Table Name & Procedures Info
					PopulateTable(lvTable,true);
					//Populate View Name & Procedures Info 
					PopulateTable(lvView,false);
				}
			}
			catch (Exception ex)
			{
				// Any failure while loading is shown in a dialog instead of escaping the ShowStep
				// handler, so the step still appears with whatever was filled.
				frmException exceptionForm = new frmException(ex);
				exceptionForm.ShowDialog();
			}
			finally
			{
				// in any case at the end set cursor to default cursor
				this.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// This event triggers on validating the step and populates the 
		/// selected tables in the Database class object
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void step3_ValidateStep(object sender, CancelEventArgs e)
		{
			// Without a provider, loading failed before one was made: there is nothing to pick from.
			if (provider == null)
			{
				e.Cancel = true;
				return;
			}
			this.Cursor = Cursors.WaitCursor;
			try
			{
				// Populate the User's Selections into the Database Object
				GetDatabase();
			}
			finally
			{
				this.Cursor = Cursors.Default;
			}
		}
		/// <summary>
		/// This function populates table in two grids of the step depending on the option selected
		/// </summary>
		/// <param name="list"></param>
		/// <param name="tables">true for the tables, false for the views</param>
		private void PopulateTable(ListView list,bool tables)
		{
			//Populate Table Name & Procedures Info
			int i = 0;
			DataTable dt = new DataTable();
			LicenseStep ObjStep1 = Wizard.GetStep("Step1") as LicenseStep;
			if(tables == true)
			{
				try
				{
					dt = provider.GetTables();
				}
				catch (Exception ex)
				{
					// The prefix shows which call failed, and the original exception is kept as
					// the inner one.
					throw new Exception("GetTables:: " + ex.Message,ex);
				}

			}
			else
			{
				try
				{
					dt = provider.GetViews();
				}
				catch (Exception ex)
				{
					throw new Exception("GetViewss:: " + ex.Message,ex);
				}

			}
			if(ObjStep1.IsRestricted == true)
			{
				// Restricted mode caps the list at InitialTables rows. For example, 5 rows give 3
				// items and 2 rows give 2, so it never indexes past the table.
				if (InitialTables > dt.Rows.Count)
				{
					i = dt.Rows.Count;
				}
				else
				{
					i = InitialTables;
				}
			}
			else
			{
				i = dt.Rows.Count;
			}
			// Clearing first means repeated fills replace the items rather than append duplicates.
			list.Items.Clear();
			list.BeginUpdate();
			for (int j=0; j < i; j++)
			{
				string[] items = new string[2];
				// Column 0 holds the name and column 1 the schema. GetDatabase reads SubItems[1]
				// as the schema, so this order must stay in step with it.
				items[0] = dt.Rows[j][0].ToString();
				items[1] = dt.Rows[j][1].ToString();
				System.Windows.Forms.ListViewItem listItem = new System.Windows.Forms.ListViewItem(items);
				listItem.Font = new System.Drawing.Font("tahoma",8);
				// Every item starts checked to match the "Select All" boxes, which start checked.
				listItem.Checked = true;
				list.Items.Add(listItem);

			}
			list.EndUpdate();
		}
		/// <summary>
		/// This function gets the database after checking the user's options and populate it 
		///  to the private member of step data via Properties
		/// </summary>
		public void GetDatabase()
		{
			// A new Database is built on each validation, so earlier selections are replaced, not
			// merged.
			database = new Database();
			database.DatabaseName = provider.DatabaseName;

			// Populate User's selections in Database class object
			Table table;
			foreach(System.Windows.Forms.ListViewItem itm in lvTable.CheckedItems)
			{
				table = new Table();
				table.TableName = itm.Text;
				// TableType records whether the pick came from the table list or the view list,
				// and views get "VIEW" below.
				table.TableType = "TABLE";
				table.TableSchema = itm.SubItems[1].Text;
				database.AddTable(table);
			}
			foreach(System.Windows.Forms.ListViewItem itm in lvView.CheckedItems)
			{
				table = new Table();
				table.TableName = itm.Text;
				table.TableType = "VIEW";
				table.TableSchema = itm.SubItems[1].Text;
				database.AddTable(table);
			}
			// The result is stored in the field that ResultDatabase returns, so it holds the picks
			// of the last validation.
			this.resultDatabase = database;
		}

		/// <summary>
		/// This function part of the code to select all rows for the Table
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void chkAll_CheckedChanged(object sender, System.EventArgs e)
		{
			// check Check Box value and do according to it
			if(chkTable.Checked == false)
				unchecklvTable();
			else
				checklvTable();	
		}

		private void checklvTable()
		{
			foreach(System.Windows.Forms.ListViewItem c in lvTable.Items)
			{
				c.Checked = true;
			}
		}

		private void unchecklvTable()
		{
			foreach(System.Windows.Forms.ListViewItem c in lvTable.CheckedItems)
			{
				c.Checked = false;
			}
			
		}
		/// <summary>
		/// This function part of the code to select all rows in View
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void chkView_CheckedChanged(object sender, System.EventArgs e)
		{
			//  check Check Box value and do according to it
			if(chkView.Checked == false)
				unchecklvView();
			else
				checklvView();
			
		}

		private void checklvView()
		{
			foreach(System.Windows.Forms.ListViewItem c in lvView.Items)
			{
				c.Checked = true;
			}
		}

		private void unchecklvView()
		{
			foreach(System.Windows.Forms.ListViewItem c in lvView.CheckedItems)
				{
					c.Checked = false;
				}
		}

		// allows the method to get/set the system value of table
		public Database ResultDatabase
		{
			get
			{
				return resultDatabase;
			}
			set
			{
				resultDatabase = value;
			}
		}

	}
}
