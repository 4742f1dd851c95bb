namespace ZenbeVel.SPGen
{
	internal partial class ScriptGenerationStep
	{
		private void InitializeComponent()
		{
			this.miscLabel2 = new System.Windows.Forms.Label();
			this.miscLabel1 = new System.Windows.Forms.Label();
			this.pbSaveSP = new System.Windows.Forms.ProgressBar();
			this.SuspendLayout();
			this.miscLabel2.Text = "Table or view :";
			this.miscLabel2.Location = new System.Drawing.Point(24, 80);
			this.miscLabel2.Size = new System.Drawing.Size(120, 16);
			this.miscLabel1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
			this.miscLabel1.Location = new System.Drawing.Point(184, 80);
			this.miscLabel1.Size = new System.Drawing.Size(260, 16);
			this.pbSaveSP.Location = new System.Drawing.Point(24, 104);
			this.pbSaveSP.Size = new System.Drawing.Size(424, 23);
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.miscLabel2, this.miscLabel1, this.pbSaveSP });
			this.Name = "Step6";
			this.StepTitle = "Now generating!";
			this.StepDescription = "SPGen is now generating stored procedures, please wait...";
			this.ShowStep += new ShowStepEventHandler(this.Step6_ShowStep);
			this.ResumeLayout(false);
		}
	}
}
