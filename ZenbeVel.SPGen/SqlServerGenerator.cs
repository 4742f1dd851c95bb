/*
 * Builds the same per-table XML document shape as the PostgreSQL generator and runs SQL Server XSL
 * templates over it. The output is a procedure script and, with enableTransformation, C# and
 * VB.NET classes plus a mapping .config file. Generate builds the document, optionally saves it as
 * Metadata\SQLServer\TableName.xml, chooses the script file and records it in the caller's
 * spFileNames, then calls the Create methods. Each of these resolves a template through
 * GetTemplatePath and creates its folder before Transform. Unlike the PostgreSQL version, the
 * parameter identity flag element is named IsIdentity and no SequenceName is written.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;

namespace ZenbeVel.SPGen
{
 
	internal class SqlServerGenerator : ScriptGeneratorBase
	{
		public SqlServerGenerator() : base(){	}

		internal override void Generate(Table table, string databaseName, ArrayList spFileNames, string targetPath, string basePath, bool mergeMode, bool saveMetadata, bool enableTransformation)
		{
			bool append = false;

			// Create XmlDocument based on the Table's stored procedures
			XmlDocument xd = this.BuildXmlDocument(table, databaseName);

			// Save metadata into an external file located at Metadata directory
			if(saveMetadata)
			{
				if (!Directory.Exists(basePath + @"Metadata\SQLServer\"))
				{
					Directory.CreateDirectory(basePath + @"Metadata\SQLServer\");
				}
				xd.Save(basePath + @"Metadata\SQLServer\" + table.TableName + ".xml");
			}

			string spFilename = "";
			// Merge mode sends every table to databaseName_procedures.sql with append on, and
			// records that name only when spFileNames is empty. So a run over three tables lists
			// it once. Otherwise each table adds its own TableName_procedures.sql.
			if(mergeMode)
			{
				append = true;
				spFilename = databaseName + "_procedures.sql";
				if(spFileNames.Count < 1)
				{
					spFileNames.Add(spFilename);
				}
			}
			else
			{
				spFilename = table.TableName + "_procedures.sql";
				spFileNames.Add(spFilename);
			}

			// Create SQL Stored Procedures
			this.CreateScriptSP(xd, basePath, targetPath, spFilename, append);

			// Output all the Classes and Configuration
			if(enableTransformation)
			{
				this.CreateCS(xd, table.TableName, basePath, targetPath);
				this.CreateVB(xd, table.TableName, basePath, targetPath);
				// The mapping output is TableName.config, produced by the MAPPING template, which
				// only this generator resolves.
				this.CreateMap(xd, table.TableName, basePath, targetPath);
			}
		}
		
		
		private void CreateVB(XmlDocument xd, string tableName, string basePath, string targetPath)
		{
			string xslFilename = this.GetTemplatePath("VBNET");
			string scriptName = tableName + ".vb";
		
			// With no targetPath, output goes under basePath in a SQLServer folder. A given
			// targetPath gets Classes\VBNET\ directly, the same folder the PostgreSQL generator
			// uses.
			if(targetPath.Length == 0)
			{
				targetPath = basePath + @"Classes\SQLServer\VBNET\";
			}
			else
			{
				targetPath = targetPath + @"Classes\VBNET\";
			}
		
			if(!Directory.Exists(targetPath))
			{
				Directory.CreateDirectory(targetPath);
			}
			Transform(xd.OuterXml, xslFilename, targetPath + scriptName, false);
		}


		private void CreateCS(XmlDocument xd, string tableName, string basePath, string targetPath)
		{
			string xslFilename = this.GetTemplatePath("CSHARP");
			string scriptName = tableName + ".cs";
		
			if(targetPath.Length == 0)
			{
				targetPath = basePath + @"Classes\SQLServer\CSharp\";
			}
			else
			{
				targetPath = targetPath + @"Classes\CSharp\";
			}
		
			if(!Directory.Exists(targetPath))
			{
				Directory.CreateDirectory(targetPath);
			}
			Transform(xd.OuterXml, xslFilename, targetPath + scriptName, false);
		}



		private void CreateMap(XmlDocument xd, string tableName, string basePath, string targetPath)
		{
			string xslFilename = this.GetTemplatePath("MAPPING");
			string scriptName = tableName + ".config";
		
			if(targetPath.Length == 0)
			{
				// The same rule applies here: basePath gives Map\SQLServer\, and a given
				// targetPath gives Map\.
				targetPath = basePath + @"Map\SQLServer\";
			}
			else
			{
				targetPath = targetPath + @"Map\";
			}
		
			if(!Directory.Exists(targetPath))
			{
				Directory.CreateDirectory(targetPath);
			}
			Transform(xd.OuterXml, xslFilename, targetPath +  scriptName, false);
		}

	
		
		/// <summary>
		/// The append flag is passed to Transform as it is. It is true only in merge mode.
		/// </summary>
		private void CreateScriptSP(XmlDocument xd, string basePath, string targetPath, String spFilename, bool append)
		{
			string xslFilename = this.GetTemplatePath("SP");
			// The script folder is basePath with SQLScript\SQLServer\ when targetPath is empty,
			// otherwise targetPath with SQLScript\.
			if(targetPath.Length == 0)
			{
				targetPath = basePath + @"SQLScript\SQLServer\";
			}
			else
			{
				targetPath = targetPath +  @"SQLScript\";
			}

			if(!Directory.Exists(targetPath))
			{
				Directory.CreateDirectory(targetPath);
			}
			this.Transform(xd.OuterXml, xslFilename, targetPath + spFilename, append);
		}

		/// <summary>
		/// The root element zenbevel holds Table and Database first. Then comes one procedure
		/// element per stored procedure in SortedList key order, each with name, type, parameters
		/// and any foreignkey entries. Last comes one primarykey element per key column.
		/// </summary>
		internal override XmlDocument BuildXmlDocument(Table table, string databaseName)
		{
			XmlDocument xmlDoc = new XmlDocument();  
		
			xmlDoc.AppendChild(xmlDoc.CreateProcessingInstruction("xml", "version='1.0'"));
			XmlNode node =  xmlDoc.CreateNode(XmlNodeType.Element, "zenbevel", null); 
	
			AddElement(xmlDoc, node, "Table", table.TableName); 
			AddElement(xmlDoc, node, "Database", databaseName); 
		
			// The root is filled before it is attached, and appending it after the declaration
			// makes it the document element.
			xmlDoc.AppendChild(node); 
		
			SortedList storedProcedures = table.StoredProcedures;
			foreach(string key in storedProcedures.Keys) 
			{
				StoredProcedure sp = (StoredProcedure) storedProcedures[key] ;

				XmlNode proceduresNode  = AddElement(xmlDoc, node, "procedure");
				AddElement(xmlDoc, proceduresNode, "name", sp.ProcName); 
				AddElement(xmlDoc, proceduresNode, "type", sp.ProcType); 

				XmlNode parametersNode = AddElement(xmlDoc, proceduresNode, "parameters"); 

				foreach (Column c in sp.Columns) 
				{ 
					if (!c.Excluded)
					{
						bool isVisible = true;
						// UPDATE procedures drop key and identity columns from their parameters,
						// using a type test that ignores case. The READALLFK test below matches
						// case exactly.
						if(c.PrimaryKey || c.Identity) 
						{
							if(sp.ProcType.ToUpper() == "UPDATE") 
							{
								isVisible = false; 
							}
						} 

						if (isVisible)
						{
							XmlNode columnNode = AddElement(xmlDoc, parametersNode, "parameter"); 
							AddElement(xmlDoc, columnNode, "name", c.Name); 
							AddElement(xmlDoc, columnNode, "type", c.DataType); 
							AddElement(xmlDoc, columnNode, "length",c.Length); 
							AddElement(xmlDoc, columnNode, "precision",c.Precision); 
							AddElement(xmlDoc, columnNode, "scale",c.Scale);
							AddElement(xmlDoc, columnNode, "IsIdentity", c.Identity.ToString());
						}
					}

					// This check is outside the Excluded test, so excluded foreign key columns
					// still reach READALLFK procedures.
					if(c.ForeignKey) 
					{ 
						if(sp.ProcType == "READALLFK") 
						{ 

							XmlNode foreignKeyNode = AddElement(xmlDoc, proceduresNode, "foreignkey"); 

							AddElement(xmlDoc, foreignKeyNode, "name", c.Name);
							AddElement(xmlDoc, foreignKeyNode, "type",c.DataType); 
							AddElement(xmlDoc, foreignKeyNode,"length", c.Length); 
							AddElement(xmlDoc, foreignKeyNode,"precision", c.Precision); 
							AddElement(xmlDoc, foreignKeyNode, "scale",c.Scale);
						} 
					}
				} 
			}  

			// Primary keys are listed after all procedures, taken from table.PrimaryKeys without
			// the Excluded check.
			ArrayList primaryKeys = table.PrimaryKeys;
			foreach (Column c in primaryKeys) 
			{ 
				XmlNode primarykeyNode = AddElement(xmlDoc, node, "primarykey"); 
			
				AddElement(xmlDoc, primarykeyNode, "name", c.Name); 
				AddElement(xmlDoc, primarykeyNode, "type",c.DataType); 
				AddElement(xmlDoc, primarykeyNode, "length",c.Length); 
				AddElement(xmlDoc, primarykeyNode, "precision",c.Precision); 
				AddElement(xmlDoc, primarykeyNode, "scale",c.Scale);
		            
			}
			return xmlDoc;
		}

		/// <summary>
		/// The recognised keys are SP, CSHARP, VBNET and MAPPING; any other key gives an empty
		/// string.
		/// </summary>
		internal override string GetTemplatePath(string type)
		{
			string filename = "";
			switch(type)
			{			
				case "SP": { filename = this.TemplateRoot + @"Template\SQLServer\MSSQLMain.xsl"; break;}
				case "CSHARP": { filename = this.TemplateRoot + @"Template\SQLServer\CSharp.xsl"; break;}
				case "VBNET": { filename = this.TemplateRoot + @"Template\SQLServer\VBNET.xsl"; break;}
				case "MAPPING": { filename = this.TemplateRoot + @"Template\SQLServer\Mapping.xsl"; break;}	
			}
			return filename;
		}

	}
}
