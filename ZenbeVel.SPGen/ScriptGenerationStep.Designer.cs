namespace ZenbeVel.SPGen
{
	internal partial class ScriptGenerationStep
	{
		private void InitializeComponent()
		{
			this.lblTableCaption = new System.Windows.Forms.Label();
			this.lblTableName = new System.Windows.Forms.Label();
			this.pbSaveSP = new System.Windows.Forms.ProgressBar();
			this.SuspendLayout();
			this.lblTableCaption.Text = "Table or view :";
			this.lblTableCaption.Location = new System.Drawing.Point(24, 80);
			this.lblTableCaption.Size = new System.Drawing.Size(120, 16);
			this.lblTableName.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblTableName.Location = new System.Drawing.Point(184, 80);
			this.lblTableName.Size = new System.Drawing.Size(260, 16);
			this.pbSaveSP.Location = new System.Drawing.Point(24, 104);
			this.pbSaveSP.Size = new System.Drawing.Size(424, 23);
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.lblTableCaption, this.lblTableName, this.pbSaveSP });
			this.Name = "Step6";
			this.StepTitle = "Now generating!";
			this.StepDescription = "SPGen is now generating stored procedures, please wait...";
			this.ShowStep += new ShowStepEventHandler(this.Step6_ShowStep);
			this.ResumeLayout(false);
		}
	}
}
