/*
 * Builds the wizard's main form and its seven steps. The constructor lays out the form, then reads
 * Configuration.xml with a forward-only reader into a table of Database entries keyed by their
 * type attribute. The LoadSteps handler registers the steps under the names "Step1" to "Step7" and
 * hands the same table to the connection step and the "Step4" step, while FirstStepName makes
 * "Step1" the start.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Xml;

namespace ZenbeVel.SPGen
{
	internal class MainWizard : BaseWizard 
	{
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Filled in the constructor, before MainWizard_LoadSteps creates the steps that read it.
		/// </summary>
		private    Hashtable        databases = new Hashtable();
		/// <summary>
		/// Parser state holding the entry being built between a database start tag and its end tag.
		/// </summary>
		private    Database         currentDatabase;

		public MainWizard()
		{
			this.InitializeComponent();

			LoadConfiguration();            
			
		}

		private void InitializeComponent()
		{
			this.wizardTop.SuspendLayout();
			this.SuspendLayout();
			this.wizardTop.Size = new System.Drawing.Size(490, 64);
			this.wizardTop.Visible = true;
			this.cancel.Location = new System.Drawing.Point(10, 8);
			this.cancel.Visible = true;
			this.back.Location = new System.Drawing.Point(298, 8);
			this.back.Visible = true;
			this.next.Location = new System.Drawing.Point(394, 8);
			this.next.Visible = true;
			this.panelStep.Location = new System.Drawing.Point(0, 64);
			this.panelStep.Size = new System.Drawing.Size(490, 293);
			this.panelStep.Visible = true;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			base.ClientSize = new System.Drawing.Size(490, 357);
			base.Controls.AddRange(new System.Windows.Forms.Control[]
			{
			this.panelStep,
			this.wizardTop});
			base.FirstStepName = "Step1";
			base.MaximizeBox = false;
			base.Name = "frmMain";
			base.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Quillon.SPGen - Stored Procedures Generator";
			this.LoadSteps += new System.EventHandler(this.MainWizard_LoadSteps);
			this.wizardTop.ResumeLayout(false);
			base.ResumeLayout(false);
		}

		private void LoadConfiguration()
		{
			// Names the field that the next text node fills; it is cleared after each use so only
			// the first text node after a recognised start tag is stored, as in loginName
			// containing "app" setting LoginName to "app".
			String currentItem = String.Empty;
			XmlTextReader reader = new XmlTextReader("Configuration.xml");
			reader.XmlResolver = null;
			try
			{
				while (reader.Read())
				{
					switch (reader.NodeType)
					{
						case XmlNodeType.Element:
							// Element names are matched case-insensitively through ToUpper, and
							// unknown elements are skipped.
							switch (reader.LocalName.ToUpper())
							{
								case "DATABASE":
									currentDatabase = new Database();
									currentDatabase.DatabaseType = reader.GetAttribute("type");
									break;
								case "DATABASENAME":
									currentItem = "DATABASENAME";
									break;
								case "SERVICENAME":
									currentItem = "SERVICENAME";
									break;
								case "LOGINNAME":
									currentItem = "LOGINNAME";
									break;
								case "PASSWORD":
									currentItem = "PASSWORD";
									break;
								case "PREFIX":
									currentItem = "PREFIX";
									break;
								case "SUFFIX":
									currentItem = "SUFFIX";
									break;
								case "PROCEDURE":
									// Procedure elements are told apart by their type attribute,
									// and an unrecognised type leaves currentItem unchanged.
									String currentType = reader.GetAttribute("type");
									switch (currentType.ToUpper())
									{
										case "INSERT":
											currentItem = "INSERT";
											break;
										case "UPDATE":
											currentItem = "UPDATE";
											break;
										case "DELETE":
											currentItem = "DELETE";
											break;
										case "READ":
											currentItem = "READ";
											break;
										case "READALL":
											currentItem = "READALL";
											break;
										case "READALLBYFK":
											currentItem = "READALLBYFK";
											break;
										case "VIEW":
											currentItem = "VIEW";
											break;
									}
									break;
							}
							break;
						case XmlNodeType.Text:
							switch (currentItem)
							{
								case "DATABASENAME":
									currentDatabase.DatabaseName = reader.Value;
									currentItem = String.Empty;
									break;
								case "SERVICENAME":
									currentDatabase.ServiceName = reader.Value;
									currentItem = String.Empty;
									break;
								case "LOGINNAME":
									currentDatabase.LoginName = reader.Value;
									currentItem = String.Empty;
									break;
								case "PASSWORD":
									currentDatabase.Password = reader.Value;
									currentItem = String.Empty;
									break;
								case "PREFIX":
									currentDatabase.Prefix = reader.Value;
									currentItem = String.Empty;
									break;
								case "SUFFIX":
									currentDatabase.Suffix = reader.Value;
									currentItem = String.Empty;
									break;
								case "INSERT":
									currentDatabase.InsertProc = reader.Value;
									currentItem = String.Empty;
									break;
								case "UPDATE":
									currentDatabase.UpdateProc = reader.Value;
									currentItem = String.Empty;
									break;
								case "DELETE":
									currentDatabase.DeleteProc = reader.Value;
									currentItem = String.Empty;
									break;
								case "READ":
									currentDatabase.ReadProc = reader.Value;
									currentItem = String.Empty;
									break;
								case "READALL":
									currentDatabase.ReadAllProc = reader.Value;
									currentItem = String.Empty;
									break;
								case "READALLBYFK":
									currentDatabase.ReadByFKProc = reader.Value;
									currentItem = String.Empty;
									break;
								case "VIEW":
									currentDatabase.ViewProc = reader.Value;
									currentItem = String.Empty;
									break;
							}
							break;
						case XmlNodeType.EndElement:
							switch (reader.Name.ToUpper())
							{
								case "DATABASE":
									// An entry reaches the table only at its closing tag, so a
									// database element cut short is never added.
									databases.Add(currentDatabase.DatabaseType, currentDatabase);
									break;
							}
							break;
					}
				}
			}
			finally
			{
				// Closed also when a malformed or duplicate entry stops the loading.
				reader.Close();
			}
		}

		private void MainWizard_LoadSteps(object sender, System.EventArgs e)
		{
			// These names are used by FirstStepName, by LicenseStep's NextStep and by
			// ConnectionStep's GetStep("Step4"), so renaming a step means updating those too.
			this.AddStep("Step1", new LicenseStep());
			this.AddStep("Step2", new ConnectionStep(databases));
			this.AddStep("Step3", new TableSelectionStep());
			// Receives the same table instance as the connection step.
			this.AddStep("Step4", new ExtractMetaDataStep(databases));
			this.AddStep("Step5", new Step5());
			this.AddStep("Step6", new ScriptGenerationStep());
			this.AddStep("Step7", new SummaryStep());
		}
	}
}
