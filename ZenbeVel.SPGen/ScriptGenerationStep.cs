using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Data.SqlClient;

namespace ZenbeVel.SPGen
{
	/// <summary>
	/// This step generates the SQL scripts for all tables.
	/// </summary>
	internal partial class ScriptGenerationStep : BaseStep
	{
		private System.Windows.Forms.Label lblTableCaption;
		private System.Windows.Forms.Label lblTableName;
		private System.Windows.Forms.ProgressBar pbSaveSP;
		// Variables
		#region variables
		private System.ComponentModel.IContainer components = null;
		private Database db;
		private DatabaseTypes databaseTypes;
		private ScriptGeneratorBase generator;
		private ArrayList generatedScripts;
		#endregion
		private string sqlOutPath;

		
		/// <summary>
		/// Creates and initializes the step.
		/// </summary>
		public ScriptGenerationStep()
		{
			components = null;
			db=new Database();
			databaseTypes=new DatabaseTypes();
			sqlOutPath="";
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Generation
		/// <summary>
		/// Starts the script generation in the background.
		/// </summary>
		private void Step6_ShowStep(object sender, ShowStepEventArgs e)
		{
			// SaveSP runs on a thread-pool thread; when it ends, the callback overload of
			// Step6_ShowStep moves the wizard on.
			System.Threading.ThreadStart invoker=new ThreadStart(SaveSP);
			invoker.BeginInvoke(new AsyncCallback(Step6_ShowStep),null);
		}
		
		/// <summary>
		/// Generates the SQL scripts of every table into the output path
		/// .. and reports the progress.
		/// </summary>
		private void SaveSP()
		{
			string appPath=AppDomain.CurrentDomain.BaseDirectory;
			
			string path="";

			Step5 step5=Wizard.GetStep("Step5") as Step5;
			ExtractMetaDataStep step4=Wizard.GetStep("Step4") as ExtractMetaDataStep;

			try
			{

				// Wherever generated SQL scripts need to stored i.e. "Out Path"
				if(step4.SQLOutPath.Length > 0)
				{
					path=step4.SQLOutPath;
					path=path + @"\";
				}
				SQLOutPath=path;
				ConnectionStep step2 = Wizard.GetStep("Step2") as ConnectionStep;
				if(step2 == null)
				{
					throw new System.ApplicationException("Step2 of the wizard wasn't really step2");
				}
				
				// Pick the script generator for the selected database
				if(step2.IsSqlServer)
				{
					generator=databaseTypes.Create(DatabaseTypes.DatabaseType.SqlServer);
				}
				else if(step2.IsOracle)
				{
					generator=databaseTypes.Create(DatabaseTypes.DatabaseType.Oracle);
				}
				else if(step2.IsDb2)
				{
					generator=databaseTypes.Create(DatabaseTypes.DatabaseType.Db2);
				}
				else if(step2.IsPostgres)
				{
					generator=databaseTypes.Create(DatabaseTypes.DatabaseType.PostgreSql);
				}
				else if(step2.IsMySql)
				{
					generator=databaseTypes.Create(DatabaseTypes.DatabaseType.MySql);
				}
				db=step5.EditedDatabase;
				
				ArrayList scripts=new ArrayList();
				// The maximum is ten per table; this suits PerformStep only if the bar's Step is
				// 10, e.g. 4 tables give a maximum of 40.
				MinMax(db.Tables.Count);
				
				// Loop through tables
				foreach(Table tbl in db.Tables)
				{
					showTableName(tbl.TableName);
					// Pauses one second per table, so the wizard takes at least that many seconds
					// to finish.
					System.Threading.Thread.Sleep(1000);
					generator.Generate(tbl,db.DatabaseName,scripts,path,appPath,step4.OutputAsOneFile,step4.GenerateMetaData,step4.GenerateTransferObject);
					StepPerformed();
				}
				// Not reached after an exception, so GeneratedScripts keeps its earlier value.
				this.GeneratedScripts=scripts;
			}
			catch(Exception sp_exp)
			{
				// The dialog is shown on the UI thread, owned by the wizard; afterwards the wizard
				// still moves on to Step7.
				this.Invoke(new MethodInvoker(delegate { new frmException(sp_exp).ShowDialog(Wizard); }));
			}
		}

		/// <summary>
		/// Generates the scripts on the calling thread.
		/// </summary>
		public void Run()
		{
			SaveSP();
		}
		
		private void showTableName(string tableName)
		{
			if(this.InvokeRequired)
			{
				SetTextCallback d=new SetTextCallback(showTableName);
				this.Invoke(d, new object[] {tableName});
			}
			else
			{
				lblTableName.Text=tableName;
			}
		}
		private void MinMax(int MaxValue)
		{
			if(this.InvokeRequired)
			{
				SetIntegerCallback d=new SetIntegerCallback(MinMax);
				this.Invoke(d, new object[] {MaxValue});
			}
			else
			{
				pbSaveSP.Maximum=MaxValue*10;
				pbSaveSP.Value=0;
			}
		}
		
		private void StepPerformed()
		{
			if(this.InvokeRequired)
			{
				MethodInvoker d=new MethodInvoker(StepPerformed);
				this.Invoke(d,new object[] {});
			}
			else
			{
				pbSaveSP.PerformStep();
			}
		}
		#endregion
		
		#region Completion
		
		/// <summary>
		/// Moves on to the final step once the scripts are generated.
		/// </summary>
		/// <param name="result"></param>
		private void Step6_ShowStep(System.IAsyncResult result)
		{
			// The async callback arrives on a worker thread and so is marshalled to the UI thread
			// before changing steps.
			if(this.InvokeRequired)
			{
				AsyncCallback d=new AsyncCallback(Step6_ShowStep);
				this.Invoke(d, new object[] {result});
			}
			else
			{
				NextStep="Step7";
				Wizard.MoveNext();
			}
		}
		
		#endregion
		/// <summary>
		/// The names of the generated script files.
		/// </summary>
		public ArrayList GeneratedScripts
		{
			get {return generatedScripts;}
			set {generatedScripts=value;}
		}


		public string SQLOutPath
		{
			get {return sqlOutPath;}
			set {sqlOutPath=value;}
		}
		// Delegates for sub and functions to communicate with  the object container from others
		// Minimum and maximum for the progress bar
		private delegate void SetIntegerCallback(int val);

		private delegate void SetTextCallback(string text);
	}
}
