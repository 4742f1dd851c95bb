using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;
using System.Text;
namespace ZenbeVel.SPGen
{
	/// <summary>
	/// This is the final step where SPGen exits.
	/// This step shows the following:
	/// <p> - Path of stored generated SQL scripts</p>
	/// <p> - SQL scripts generated i.e. InsertSP,UpdateSP etc</p>
	/// </summary>
	internal partial class SummaryStep : BaseExteriorStep
	{
		// Components defined by the user.
		private System.Windows.Forms.CheckBox cbNoThanks;
		private System.ComponentModel.IContainer components = null;
		private Label lblFinished;
		private System.Windows.Forms.TextBox txtSP;
		private Database tables;
		private ArrayList fileName;
		/// <summary>
		/// Creates the final step.
		/// </summary>
		public SummaryStep()
		{	components=null;
			tables=new Database();
			this.InitializeComponent();
			
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		
		/// <summary>
		/// Prepares texts for text field.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void ShowSummary(object sender, ShowStepEventArgs e)
		{
			Step5 step5=Wizard.GetStep("Step5") as Step5;
			if(step5 == null)
			{
				throw new System.ApplicationException("Step4 of the wizard wasn't really step4");
			}
			ScriptGenerationStep step6=Wizard.GetStep("Step6") as ScriptGenerationStep;
			if(step6 == null)
			{
				throw new System.ApplicationException("Step5 of the wizard wasn't really step5");
			}
			// Null when Step6 failed before any scripts were recorded; the list is then empty.
			fileName=step6.GeneratedScripts;
			StringBuilder sb=new StringBuilder();
			sb.Append("SQL script files were created in following directory:\r\n");
			// Ends with a backslash whenever a path was given, since Step6 appended one.
			sb.Append(step6.SQLOutPath);
			sb.Append("\r\n\r\n");
			sb.Append("-The following SQL scripts were generated:\r\n\r\n");
			for(int i=0;fileName!=null && i<fileName.Count;i++)
			{
				sb.Append(fileName[i] + "\r\n");	
			}			
			// Fill Text Field
			txtSP.Text=sb.ToString();
			
		}
		
	}	
}
