/*
 * Reads database settings from Configuration.xml into Database objects, stored in a table keyed by
 * database type, then registers the wizard's seven steps as Step1 to Step7. The constructor parses
 * the file, and the LoadSteps handler hands the resulting table to the connection step and the
 * metadata step. Element names are matched case-insensitively. Each text node goes to the property
 * named by the element opened just before it.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Xml;
using Microsoft.Win32;

namespace ZenbeVel.SPGen
{
	/// <summary>
	/// The SPGen wizard: reads Configuration.xml and registers the seven steps.
	/// </summary>
	internal class MainForm : BaseWizard
	{
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Maps each DATABASE element's type attribute to its Database; the same instance is passed
		/// to ConnectionStep and ExtractMetaDataStep.
		/// </summary>
		private Hashtable htDatabase = new Hashtable();
		/// <summary>
		/// The Database being filled: replaced at each DATABASE start tag and stored into
		/// htDatabase at its end tag.
		/// </summary>
		private Database db = null;
		
		public MainForm()
		{
			this.InitializeComponent();
			// Parsing happens during construction, so an unreadable or malformed Configuration.xml
			// raises its exception out of this constructor.
			LoadConfiguration();
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// wizardTop
			// 
			wizardTop.Size=new System.Drawing.Size(544, 64);
			cancel.Anchor=((AnchorStyles.Top | AnchorStyles.Left));
			cancel.Location=new System.Drawing.Point(19, 8);
			back.Anchor=((AnchorStyles.Top | AnchorStyles.Left));
			back.Location=new System.Drawing.Point(388, 9);
			next.Anchor=((AnchorStyles.Top | AnchorStyles.Left));
			next.AutoSizeMode=AutoSizeMode.GrowAndShrink;
			next.Location=new System.Drawing.Point(466, 9);
			panelStep.BackColor=System.Drawing.SystemColors.Control;
			panelStep.Location=new System.Drawing.Point(0, 66);
			panelStep.Size=new System.Drawing.Size(544, 251);
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(544, 357);
			this.FirstStepName = "Step1";
			this.MaximizeBox = false;
			this.Name = "frmMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Fabrikam.SPGen - Stored Procedures Generator";
			this.LoadSteps += new System.EventHandler(this.MainForm_LoadSteps);
			this.ResumeLayout(false);

		}

		#endregion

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
		
		/// <summary>
		/// Loads the database settings from the configuration file.
		/// </summary>
		private void LoadConfiguration()
		{
			// Names the setting the next text node belongs to; empty means text is ignored. It is
			// set at a recognized start tag and cleared once its value is taken, so only the first
			// text node after that tag counts.
			string strElementType = string.Empty;
			/// connected to config
			XmlTextReader reader = new XmlTextReader("Configuration.xml");		
			// With no resolver, external entities and DTD references in the file are not fetched.
			reader.XmlResolver = null;
			try
			{
				while (reader.Read())
				{
					string strAttr;

					// Get the node type.
					XmlNodeType nType = reader.NodeType;

					// If the node has value
					switch (nType)
					{
						case XmlNodeType.Element:
							switch(reader.LocalName.ToUpper())
							{
								case "DATABASE":
									// A fresh object per DATABASE element keeps one block's
									// settings out of the next.
									db = new Database();
									db.DatabaseType = reader.GetAttribute("type");
									break;
								case "DATABASENAME":
									strElementType = "DATABASENAME";
									break;
								case "SERVICENAME":
									strElementType = "SERVICENAME";
									break;
								case "LOGINNAME":
									strElementType = "LOGINNAME";
									break;
								case "PASSWORD":
									strElementType = "PASSWORD";
									break;
								case "PREFIX":
									strElementType = "PREFIX";
									break;
								case "SUFFIX":
									strElementType = "SUFFIX";
									break;
								case "PROCEDURE":
									// The target is chosen by the type attribute: <Procedure
									// type="Insert">sp_ins</Procedure> routes "sp_ins" to
									// InsertProc. An unrecognized type leaves the previous target
									// unchanged.
									strAttr = reader.GetAttribute("type");
									switch(strAttr.ToUpper())
									{
										case "INSERT":
											strElementType = "INSERT";
											break;
										case "UPDATE":
											strElementType = "UPDATE";
											break;
										case "DELETE":
											strElementType = "DELETE";
											break;
										case "READ":
											strElementType = "READ";
											break;
										case "READALL":
											strElementType = "READALL";
											break;
										case "READALLBYFK":
											strElementType = "READALLBYFK";
											break;
										case "VIEW":
											strElementType = "VIEW";
											break;
									};
									break;
							};					
							break;
						// Values are written to db, so these elements must sit inside a DATABASE
						// element.
						case XmlNodeType.Text:
							switch(strElementType)
							{
								case "DATABASENAME":
									db.DatabaseName = reader.Value;
									strElementType=string.Empty;
									break;
								case "SERVICENAME":
									db.ServiceName = reader.Value;
									strElementType=string.Empty;
									break;
								case "LOGINNAME":
									db.LoginName = reader.Value;
									strElementType=string.Empty;
									break;
								case "PASSWORD":
									db.Password = reader.Value;
									strElementType=string.Empty;
									break;
								case "PREFIX":
									db.Prefix = reader.Value;
									strElementType=string.Empty;
									break;
								case "SUFFIX":
									db.Suffix = reader.Value;
									strElementType=string.Empty;
									break;
								case "INSERT":
									db.InsertProc = reader.Value;
									strElementType=string.Empty;
									break;
								case "UPDATE":
									db.UpdateProc = reader.Value;
									strElementType=string.Empty;
									break;
								case "DELETE":
									db.DeleteProc = reader.Value;
									strElementType=string.Empty;
									break;
								case "READ":
									db.ReadProc = reader.Value;
									strElementType=string.Empty;
									break;
								case "READALL":
									db.ReadAllProc = reader.Value;
									strElementType=string.Empty;
									break;
								case "READALLBYFK":
									db.ReadByFKProc = reader.Value;
									strElementType=string.Empty;
									break;
								case "VIEW":
									db.ViewProc = reader.Value;
									strElementType=string.Empty;
									break;
							}
							break;
						case XmlNodeType.EndElement:
							string strEndTag = reader.Name.ToUpper();
							switch(strEndTag)
							{
								case "DATABASE":
									// Hashtable.Add throws on a second DATABASE block with the
									// same type, so each type may appear only once.
									htDatabase.Add(db.DatabaseType,db);
									break;
							}
							break;
						case XmlNodeType.Attribute:						  
							break;
					}
				}
			}
			finally
			{
				// Close and clean up the XmlTextReader, also when parsing throws
				reader.Close();
			}
		}
		
		/// <summary>
		/// Add all the custom steps to the application
		/// </summary>
		private void MainForm_LoadSteps(object sender, System.EventArgs e)
		{
			// These names must match FirstStepName and each step's NextStep/PreviousStep strings,
			// as Step5 uses "Step4" and "Step6".
			AddStep( "Step1" , new LicenseStep() );
			AddStep( "Step2" , new ConnectionStep( htDatabase ) );
			AddStep( "Step3" , new TableSelectionStep() );
			AddStep( "Step4" , new ExtractMetaDataStep( htDatabase ) );
			AddStep( "Step5" , new Step5( ) );
			AddStep( "Step6" , new ScriptGenerationStep( ) );
			AddStep( "Step7" , new SummaryStep( ) );
		
		}
	}
}
