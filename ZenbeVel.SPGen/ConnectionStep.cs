/*
 * Collects the database connection settings for one wizard step. The constructor gets a shared
 * table of Database entries keyed by type name and fills the text boxes from the "SQL Server"
 * entry. Each database-type radio handler refills the fields from its own entry, shows or hides
 * the catalog and authentication controls, sets one type flag and clears IsGoingBack on the
 * "Step4" step. On Next, ValidateInput copies the trimmed fields into the public properties, and
 * only if every check passes does SaveConfiguration write the typed values back into
 * Configuration.xml under the element of the last loaded type.
 */
using System;
using System.Data;
using System.Drawing;

using System.Windows.Forms;
using System.Data.SqlClient;
using System.Collections;

using System.Xml;

namespace ZenbeVel.SPGen
{
	internal partial class ConnectionStep : BaseStep
	{
		private System.Windows.Forms.GroupBox groupBoxDatabase;
		private System.Windows.Forms.Label labelServiceDataSource;
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.TextBox textBoxServer;
		private System.Windows.Forms.TextBox textBoxCatalog;
		private System.Windows.Forms.GroupBox groupBoxAuth;
		private System.Windows.Forms.RadioButton radioButtonSQL;
		private System.Windows.Forms.RadioButton radioButtonOracle;
		private System.Windows.Forms.Label labelCatalog;
		private System.Windows.Forms.Label labelLogin;
		private System.Windows.Forms.Label labelPort;
		private System.Windows.Forms.TextBox textBoxPort;
		private System.Windows.Forms.TextBox textBoxPassword;
		private System.Windows.Forms.TextBox textBoxLogin;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.RadioButton radioButtonSystem;
		private System.Windows.Forms.RadioButton radioButtonSpecify;
		private System.Windows.Forms.RadioButton radioButtonDB2;
		private System.Windows.Forms.RadioButton radioButtonPostgreSQL;
		private	String	serverName;
		private String	catalogName;
		private	String	userName;
		private String	password;
		private	bool	isOracle;
		private bool	isDb2;
		private bool	isSqlServer;
		private bool	isPostgres;
		private bool	isMySql;
		private bool	useWindowsAuth;
		/// <summary>
		/// The same table instance that MainWizard fills from Configuration.xml and also hands to
		/// the "Step4" step; it is keyed by the type attribute, such as "SQL Server" or "Oracle".
		/// </summary>
		private Hashtable databases;
		/// <summary>
		/// The entry last loaded by LoadDatabaseSettings; SaveConfiguration picks the XML element
		/// to overwrite by its DatabaseType.
		/// </summary>
		private Database database;
		private System.Windows.Forms.RadioButton radioButtonMySQL;
		/// <summary>
		/// A relative path, so the file is looked up in the process's current directory.
		/// </summary>
		private String configFile;

		public ConnectionStep(Hashtable newHashtable)
		{
			configFile = "Configuration.xml";
			this.InitializeComponent();
            databases = newHashtable;
			// Must come after InitializeComponent and after databases is assigned, because it
			// reads the table and writes to the text boxes.
			this.LoadDatabaseSettings("SQL Server");
			this.Logo = new System.Drawing.Bitmap(typeof(ConnectionStep), "customSideBarLogo.jpg");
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

		private void LoadDatabaseSettings(String mappingKey)
		{
		    // When the key is absent, database keeps the entry loaded before and the fields are
		    // refilled from that entry.
		    if (databases[mappingKey] != null)
			{
                database = databases[mappingKey] as Database;
			}

			textBoxServer.Text  = database.ServiceName;
			textBoxCatalog.Text = database.DatabaseName;
			textBoxLogin.Text   = database.LoginName;

			// The password box is only overwritten when the stored password is non-empty, so
			// switching to a type with no stored password keeps the text already in the box.
			if (database.Password != null && database.Password.Length > 0)
			{
				textBoxPassword.Text = database.Password;
			}
		}

		/// <summary>
		/// Validation errors are shown in a dialog; after a failed check nothing is saved and the
		/// step stays.
		/// </summary>
		protected override void OnNext()
		{
			this.Cursor = Cursors.WaitCursor;

			if (!this.ValidateInput())
			{
				this.Cursor = Cursors.Default;
				return;
			}
			// Saving only after validation keeps a failed check from touching the file, and
			// base.OnNext runs only after the file is written.
			this.SaveConfiguration();

			this.Cursor = Cursors.Default;
			base.OnNext();
		}


		private void SaveConfiguration()
		{
			// The whole file is loaded into an XmlDocument, edited in memory and written back to
			// the same path; with XmlResolver set to null, external resources are not fetched
			// while parsing.
			XmlTextReader reader = new XmlTextReader(configFile);
			reader.XmlResolver = null;
			XmlDocument doc = new XmlDocument();

			doc.Load(reader);
			reader.Close();

			XmlElement root = doc.DocumentElement;
			// An absolute path, so only database elements directly under a root element named
			// databases are visited.
			XmlNodeList nodeList = root.SelectNodes("/databases/database");
			foreach (XmlElement node in nodeList) 
			{
				String databaseType = node.GetAttribute("type");

				// The match uses the type of the entry last loaded by a radio handler, compared
				// with ordinal, case-sensitive string equality.
				if (databaseType == database.DatabaseType)
				{
					XmlNodeList children = node.ChildNodes;
					foreach (XmlElement child in children)
					{
						String currentNode = child.Name;

						// Child names are compared case-insensitively, as in
						// MainWizard.LoadConfiguration; other children such as prefix, suffix and
						// procedure elements keep their text.
						switch (currentNode.ToUpper())
						{
							case "DATABASENAME":
								child.InnerText = textBoxCatalog.Text;
								break;
							case "SERVICENAME":
								child.InnerText = textBoxServer.Text;
								break;
							case "LOGINNAME":
								child.InnerText = textBoxLogin.Text;
								break;
							case "PASSWORD":
								child.InnerText = textBoxPassword.Text;
								break;
						}
					}
				}
				
			}

			// Only the file is rewritten; the Database objects in the shared table still hold the
			// values read at startup.
			doc.Save(configFile);
		}

		/// <summary>
		/// Sets the type flags only to true, never to false, so a flag set earlier is still on
		/// after the selection changes. Returns false after showing a failed check.
		/// </summary>
		public bool ValidateInput()
		{           
			try 
			{
				// Server and catalog are trimmed, while login and password are kept exactly as
				// typed.
				this.serverName = textBoxServer.Text.Trim();
				this.catalogName = textBoxCatalog.Text.Trim();
				this.userName = textBoxLogin.Text;
				this.password = textBoxPassword.Text;
				// Reset on every call, so Windows authentication is only on when SQL Server and
				// the system option are both checked at this moment.
				this.UseWindowsAuth = false;

				if (radioButtonSQL.Checked)
				{
					 this.IsSqlServer = true;
					if (radioButtonSystem.Checked)
					{
						 this.UseWindowsAuth = true;
					}
				}
				else if (radioButtonOracle.Checked)
				{
					 this.IsOracle = true;
				}
				else if (radioButtonDB2.Checked)
				{
					 this.IsDb2 = true;
				}
				else if (radioButtonPostgreSQL.Checked)
				{
					 this.IsPostgres = true;
				}
				else if (radioButtonMySQL.Checked)
				{
					 this.IsMySql = true;
				}

				// Each failed check throws and lands in the catch below, so only the first failing
				// check is reported.
				if (this.ServerName.Length <= 0)
					throw new Exception("Database Server name is empty. Cannot connect.");

				// An empty catalog is an error only for SQL Server; Oracle falls back to the user
				// name (login "app" gives catalog "app"), DB2 to the server name, and PostgreSQL
				// and MySQL keep it empty.
				if (this.CatalogName.Length <= 0)
				{
					if (this.IsSqlServer)
					{                        						
						throw new Exception("Catalog name is empty. Cannot connect.");
					}
					else
					{
						if (this.IsOracle)
						{
							this.CatalogName = this.UserName;
						}
						else if (this.IsDb2)
						{
							this.CatalogName = this.ServerName;
						}										
					}
				}

				// Reads the radio button itself, not UseWindowsAuth, so any type without the
				// system option checked needs a user ID.
				if (!radioButtonSystem.Checked)
				{
					if (this.UserName.Length <= 0)
						throw new Exception("User ID is empty. Cannot connect.");				
				}
				return true;
			}
			catch(Exception ex)
			{
				// The dialog is modal, so the step stays frozen until it is closed; then false
				// tells OnNext to stop.
				frmException formEx = new frmException(ex);
				formEx.ShowDialog();
				return false;
			}
		}

		private void radioButtonOracle_CheckedChanged(object sender, System.EventArgs e)
		{
			this.LoadDatabaseSettings("Oracle");
			this.textBoxLogin.ReadOnly	 = false;
			this.textBoxPassword.ReadOnly = false;
			this.radioButtonSpecify.Select();
			this.labelServiceDataSource.Text = "Service Name: ";

			// Oracle hides the catalog field; ValidateInput then fills the catalog from the user
			// name.
			this.labelCatalog.Visible			= false;
			this.textBoxCatalog.Visible	= false;
			this.radioButtonSystem.Visible	= false;
			this.radioButtonSpecify.Visible	= false;

			// Unlike ValidateInput, the handlers clear every other type flag, so after any handler
			// exactly one flag is true.
			this.IsOracle				= true;
			this.IsSqlServer			= false;
			this.IsDb2					= false;
			this.IsPostgres				= false;
			this.IsMySql				= false;

			// Clearing IsGoingBack on step 4 after a type change; GetStep must return an
			// ExtractMetaDataStep, or step4 is null and this throws.
			ExtractMetaDataStep step4 = Wizard.GetStep("Step4") as ExtractMetaDataStep;
			step4.IsGoingBack				= false;
		}
		
		private void ClearFields()
		{
			this.textBoxServer.Text   = "";
			this.textBoxCatalog.Text  = "";
			this.textBoxLogin.Text	 = "";
			this.textBoxPassword.Text = "";

			ExtractMetaDataStep step4 = Wizard.GetStep("Step4") as ExtractMetaDataStep;
			step4.IsGoingBack = false;
		}
		
		private void radioButtonSQL_CheckedChanged(object sender, System.EventArgs e)
		{
			this.LoadDatabaseSettings("SQL Server");
			this.labelServiceDataSource.Text = "Server Name: ";

			// This handler does not touch ReadOnly, so login and password stay as the system or
			// specify handlers last left them.
			this.labelCatalog.Visible			= true;
			this.textBoxCatalog.Visible	= true;
			this.radioButtonSystem.Visible	= true;
			this.radioButtonSpecify.Visible	= true;

			this.IsSqlServer = true;
			this.IsOracle = false;
			this.IsDb2 = false;
			this.IsPostgres = false;
			this.IsMySql = false;

			ExtractMetaDataStep step4 = Wizard.GetStep("Step4") as ExtractMetaDataStep;
			step4.IsGoingBack		 = false;			
		}

		private void radioButtonDB2_CheckedChanged(object sender, System.EventArgs e)
		{
			this.LoadDatabaseSettings("DB2");
			this.textBoxLogin.ReadOnly	 = false;
			this.textBoxPassword.ReadOnly = false;
			this.radioButtonSpecify.Select();
			this.labelServiceDataSource.Text = "Data Source: ";

			// DB2 hides the catalog field; ValidateInput then fills the catalog from the server
			// name.
			this.labelCatalog.Visible			= false;
			this.textBoxCatalog.Visible	= false;
			this.radioButtonSystem.Visible	= false;
			this.radioButtonSpecify.Visible	= false;

			this.IsDb2					= true;
			this.IsOracle				= false;
			this.IsSqlServer			= false;
			this.IsPostgres				= false;
			this.IsMySql				= false;

			ExtractMetaDataStep step4 = Wizard.GetStep("Step4") as ExtractMetaDataStep;
			step4.IsGoingBack		 = false;
		}

		private void radioButtonSystem_CheckedChanged(object sender, System.EventArgs e)
		{
			// System authentication makes login and password read-only but keeps their text, which
			// SaveConfiguration still writes to the file.
			this.textBoxLogin.ReadOnly	 = true;
			this.textBoxPassword.ReadOnly = true;
		}

		private void radioButtonSpecify_CheckedChanged(object sender, System.EventArgs e)
		{
			this.textBoxLogin.ReadOnly	 = false;
			this.textBoxPassword.ReadOnly = false;
		}

		private void radioButtonPostgreSQL_CheckedChanged(object sender, System.EventArgs e)
		{
			this.LoadDatabaseSettings("PostgreSQL");

			this.textBoxLogin.ReadOnly = false;
			this.textBoxPassword.ReadOnly = false;
			this.radioButtonSpecify.Select();
			this.labelServiceDataSource.Text = "Data Source: ";

			// PostgreSQL shows the catalog but hides both authentication options; an empty catalog
			// gets no fallback in ValidateInput.
			this.labelCatalog.Visible			= true;
			this.textBoxCatalog.Visible	= true;
			this.radioButtonSystem.Visible	= false;
			this.radioButtonSpecify.Visible	= false;

			this.IsSqlServer			= false;
			this.IsOracle				= false;
			this.IsDb2					= false;
			this.IsPostgres				= true;
			this.IsMySql				= false;

			ExtractMetaDataStep step4 = Wizard.GetStep("Step4") as ExtractMetaDataStep;
			step4.IsGoingBack				= false;
		}

		private void radioButtonMySQL_CheckedChanged(object sender, System.EventArgs e)
		{
			this.LoadDatabaseSettings("MySQL");

			this.textBoxLogin.ReadOnly	 = false;
			this.textBoxPassword.ReadOnly = false;
			this.radioButtonSpecify.Select();
			this.labelServiceDataSource.Text = "Data Source: ";

			// MySQL uses the same layout as PostgreSQL, with the catalog shown and the
			// authentication options hidden.
			this.labelCatalog.Visible			= true;
			this.textBoxCatalog.Visible	= true;
			this.radioButtonSystem.Visible	= false;
			this.radioButtonSpecify.Visible	= false;

			this.IsSqlServer			= false;
			this.IsOracle				= false;
			this.IsDb2					= false;
			this.IsPostgres				= false;
			this.IsMySql				= true;

			ExtractMetaDataStep step4 = Wizard.GetStep("Step4") as ExtractMetaDataStep;
			step4.IsGoingBack				= false;
		}


		/// <summary>
		/// These values are set by ValidateInput, so they reflect the form only after a successful
		/// Next.
		/// </summary>
		public String ServerName
		{
			get { return this.serverName; }
			set { this.serverName = value; } 
		}

		public String CatalogName
		{
			get { return this.catalogName; }
			set { this.catalogName = value; } 
		}

		public String UserName
		{
			get { return this.userName; }
			set { this.userName = value; } 
		}

		public String Password
		{
			get { return this.password; }
			set { this.password = value; } 
		}

		public bool IsSqlServer
		{
			get { return this.isSqlServer; }
			set { this.isSqlServer = value; } 
		}

		public bool IsOracle
		{
			get { return this.isOracle; }
			set { this.isOracle = value; } 
		}
		
		public bool IsDb2
		{
			get { return this.isDb2; }
			set { this.isDb2 = value; } 
		}

		public bool IsPostgres
		{
			get { return this.isPostgres; }
			set { this.isPostgres = value; } 
		}

		public bool IsMySql
		{
			get { return this.isMySql; }
			set { this.isMySql = value; } 
		}

		public bool UseWindowsAuth
		{
			get { return this.useWindowsAuth; }
			set { this.useWindowsAuth = value; } 
		}

		/// <summary>
		/// The port typed in textBoxPort; the literal PORT means none.
		/// </summary>
		public String Port
		{
			// Read from the box on each access and never captured by ValidateInput, so it reflects
			// the current text, trimmed.
			get { return this.textBoxPort.Text.Trim(); }
		}

	}
}
