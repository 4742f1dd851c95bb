namespace ZenbeVel.SPGen
{
	internal partial class ConnectionStep
	{
		private void InitializeComponent()
		{
			this.groupBoxDatabase = new System.Windows.Forms.GroupBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.radioButtonSQL = new System.Windows.Forms.RadioButton();
			this.radioButtonOracle = new System.Windows.Forms.RadioButton();
			this.radioButtonDB2 = new System.Windows.Forms.RadioButton();
			this.radioButtonPostgreSQL = new System.Windows.Forms.RadioButton();
			this.radioButtonMySQL = new System.Windows.Forms.RadioButton();
			this.labelServiceDataSource = new System.Windows.Forms.Label();
			this.textBoxServer = new System.Windows.Forms.TextBox();
			this.labelCatalog = new System.Windows.Forms.Label();
			this.textBoxCatalog = new System.Windows.Forms.TextBox();
			this.labelPort = new System.Windows.Forms.Label();
			this.textBoxPort = new System.Windows.Forms.TextBox();
			this.groupBoxAuth = new System.Windows.Forms.GroupBox();
			this.radioButtonSystem = new System.Windows.Forms.RadioButton();
			this.radioButtonSpecify = new System.Windows.Forms.RadioButton();
			this.labelLogin = new System.Windows.Forms.Label();
			this.textBoxLogin = new System.Windows.Forms.TextBox();
			this.textBoxPassword = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// radio buttons of the database types
			// 
			this.radioButtonSQL.Text = "SQL Server";
			this.radioButtonSQL.Location = new System.Drawing.Point(8, 0);
			this.radioButtonSQL.Checked = true;
			this.radioButtonOracle.Text = "Oracle";
			this.radioButtonOracle.Location = new System.Drawing.Point(8, 24);
			this.radioButtonDB2.Text = "DB2";
			this.radioButtonDB2.Location = new System.Drawing.Point(8, 48);
			this.radioButtonPostgreSQL.Text = "PostgreSQL";
			this.radioButtonPostgreSQL.Location = new System.Drawing.Point(8, 72);
			this.radioButtonMySQL.Text = "MySQL";
			this.radioButtonMySQL.Location = new System.Drawing.Point(8, 96);
			this.panel1.Location = new System.Drawing.Point(8, 16);
			this.panel1.Size = new System.Drawing.Size(120, 124);
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
						this.radioButtonSQL, this.radioButtonOracle, this.radioButtonDB2, this.radioButtonPostgreSQL, this.radioButtonMySQL});
			this.groupBoxDatabase.Text = "Database";
			this.groupBoxDatabase.Location = new System.Drawing.Point(8, 8);
			this.groupBoxDatabase.Size = new System.Drawing.Size(136, 148);
			this.groupBoxDatabase.Controls.Add(this.panel1);
			// 
			// server, catalog and port
			// 
			this.labelServiceDataSource.Text = "Server Name: ";
			this.labelServiceDataSource.Location = new System.Drawing.Point(160, 12);
			this.labelServiceDataSource.Size = new System.Drawing.Size(100, 20);
			this.textBoxServer.Name = "textBoxServer";
			this.textBoxServer.Location = new System.Drawing.Point(264, 10);
			this.textBoxServer.Size = new System.Drawing.Size(200, 20);
			this.labelCatalog.Text = "Catalog: ";
			this.labelCatalog.Location = new System.Drawing.Point(160, 40);
			this.labelCatalog.Size = new System.Drawing.Size(100, 20);
			this.textBoxCatalog.Name = "textBoxCatalog";
			this.textBoxCatalog.Location = new System.Drawing.Point(264, 38);
			this.textBoxCatalog.Size = new System.Drawing.Size(200, 20);
			this.labelPort.Text = "Port: ";
			this.labelPort.Location = new System.Drawing.Point(160, 68);
			this.labelPort.Size = new System.Drawing.Size(100, 20);
			this.textBoxPort.Name = "textBoxPort";
			this.textBoxPort.Text = "PORT";
			this.textBoxPort.Location = new System.Drawing.Point(264, 66);
			this.textBoxPort.Size = new System.Drawing.Size(80, 20);
			// 
			// authentication
			// 
			this.radioButtonSystem.Text = "Windows authentication";
			this.radioButtonSystem.Location = new System.Drawing.Point(8, 16);
			this.radioButtonSystem.Size = new System.Drawing.Size(180, 20);
			this.radioButtonSpecify.Text = "Login name and password";
			this.radioButtonSpecify.Location = new System.Drawing.Point(8, 36);
			this.radioButtonSpecify.Size = new System.Drawing.Size(180, 20);
			this.radioButtonSpecify.Checked = true;
			this.labelLogin.Text = "Login / password:";
			this.labelLogin.Location = new System.Drawing.Point(8, 62);
			this.labelLogin.Size = new System.Drawing.Size(100, 20);
			this.textBoxLogin.Name = "textBoxLogin";
			this.textBoxLogin.Location = new System.Drawing.Point(112, 60);
			this.textBoxLogin.Size = new System.Drawing.Size(90, 20);
			this.textBoxPassword.Name = "textBoxPassword";
			this.textBoxPassword.PasswordChar = '*';
			this.textBoxPassword.Location = new System.Drawing.Point(208, 60);
			this.textBoxPassword.Size = new System.Drawing.Size(90, 20);
			this.groupBoxAuth.Text = "Authentication";
			this.groupBoxAuth.Location = new System.Drawing.Point(160, 96);
			this.groupBoxAuth.Size = new System.Drawing.Size(310, 90);
			this.groupBoxAuth.Controls.AddRange(new System.Windows.Forms.Control[] {
						this.radioButtonSystem, this.radioButtonSpecify, this.labelLogin, this.textBoxLogin, this.textBoxPassword});
			// 
			// handlers, attached once the initial choices are made
			// 
			this.radioButtonSQL.CheckedChanged += new System.EventHandler(this.radioButtonSQL_CheckedChanged);
			this.radioButtonOracle.CheckedChanged += new System.EventHandler(this.radioButtonOracle_CheckedChanged);
			this.radioButtonDB2.CheckedChanged += new System.EventHandler(this.radioButtonDB2_CheckedChanged);
			this.radioButtonPostgreSQL.CheckedChanged += new System.EventHandler(this.radioButtonPostgreSQL_CheckedChanged);
			this.radioButtonMySQL.CheckedChanged += new System.EventHandler(this.radioButtonMySQL_CheckedChanged);
			this.radioButtonSystem.CheckedChanged += new System.EventHandler(this.radioButtonSystem_CheckedChanged);
			this.radioButtonSpecify.CheckedChanged += new System.EventHandler(this.radioButtonSpecify_CheckedChanged);
			// 
			// Step2
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
						this.groupBoxDatabase, this.labelServiceDataSource, this.textBoxServer, this.labelCatalog, this.textBoxCatalog,
						this.labelPort, this.textBoxPort, this.groupBoxAuth});
			this.Name = "Step2";
			this.NextStep = "Step3";
			this.PreviousStep = "Step1";
			this.StepTitle = "Connect to the database";
			this.StepDescription = "Choose the database type and enter the server, catalog, port and login.";
			this.ResumeLayout(false);
		}
	}
}
