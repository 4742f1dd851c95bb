namespace ZenbeVel.SPGen
{
	internal partial class LicenseStep
	{
		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.textBoxLicense = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.checkBoxLicense = new System.Windows.Forms.CheckBox();
			this.linkUrl = new System.Windows.Forms.LinkLabel();
			this.linkUserManual = new System.Windows.Forms.LinkLabel();
			this.linkBuy = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			this.label8.Text = "Welcome to SPGen, the stored procedure generator.";
			this.label8.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label8.Location = new System.Drawing.Point(176, 8);
			this.label8.Size = new System.Drawing.Size(350, 30);
			this.label1.Text = "Licensed to:";
			this.label1.Location = new System.Drawing.Point(8, 18);
			this.label1.Size = new System.Drawing.Size(100, 16);
			this.textBoxLicense.Multiline = true;
			this.textBoxLicense.ReadOnly = true;
			this.textBoxLicense.Location = new System.Drawing.Point(8, 36);
			this.textBoxLicense.Size = new System.Drawing.Size(330, 56);
			this.groupBox1.Text = "License";
			this.groupBox1.Location = new System.Drawing.Point(176, 40);
			this.groupBox1.Size = new System.Drawing.Size(350, 100);
			this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] { this.label1, this.textBoxLicense });
			this.checkBoxLicense.Text = "I agree to the license terms";
			this.checkBoxLicense.Location = new System.Drawing.Point(176, 144);
			this.checkBoxLicense.Size = new System.Drawing.Size(250, 20);
			this.linkUrl.Text = "Web site";
			this.linkUrl.Location = new System.Drawing.Point(176, 176);
			this.linkUrl.Size = new System.Drawing.Size(100, 16);
			this.linkUrl.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkUrl_LinkClicked);
			this.linkUserManual.Text = "User manual";
			this.linkUserManual.Location = new System.Drawing.Point(290, 176);
			this.linkUserManual.Size = new System.Drawing.Size(100, 16);
			this.linkUserManual.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkUserManual_LinkClicked);
			this.linkBuy.Text = "Buy";
			this.linkBuy.Location = new System.Drawing.Point(404, 176);
			this.linkBuy.Size = new System.Drawing.Size(100, 16);
			this.linkBuy.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkBuy_LinkClicked);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
						this.label8, this.groupBox1, this.checkBoxLicense, this.linkUrl, this.linkUserManual, this.linkBuy});
			this.Name = "Step1";
			this.StepTitle = "Welcome";
			this.StepDescription = "SPGen writes stored procedures, transfer classes and mapping files from a database schema.";
			this.ResumeLayout(false);
		}
	}
}
