namespace ZenbeVel.SPGen
{
	internal partial class SummaryStep
	{
		private void InitializeComponent()
		{
			this.lblFinished = new System.Windows.Forms.Label();
			this.txtSP = new System.Windows.Forms.TextBox();
			this.cbNoThanks = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			this.lblFinished.Text = "SPGen has finished.";
			this.lblFinished.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblFinished.Location = new System.Drawing.Point(176, 8);
			this.lblFinished.Size = new System.Drawing.Size(350, 20);
			this.txtSP.Multiline = true;
			this.txtSP.ReadOnly = true;
			this.txtSP.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtSP.Location = new System.Drawing.Point(176, 32);
			this.txtSP.Size = new System.Drawing.Size(350, 170);
			this.cbNoThanks.Text = "Do not show this summary again";
			this.cbNoThanks.Location = new System.Drawing.Point(176, 208);
			this.cbNoThanks.Size = new System.Drawing.Size(300, 20);
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.lblFinished, this.txtSP, this.cbNoThanks });
			this.Name = "Step7";
			this.StepTitle = "Summary";
			this.StepDescription = "The output folder and the generated files.";
			this.ShowStep += new ShowStepEventHandler(this.ShowSummary);
			this.ResumeLayout(false);
		}
	}
}
