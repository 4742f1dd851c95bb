using System;
using System.Collections;
using System.IO;
using System.Xml;

namespace ZenbeVel.SPGen
{
	/// <summary>
	/// Summary description for MySqlGenerator.
	/// </summary>
	class MySqlGenerator:ScriptGeneratorBase
	{
		/// <summary>
		///		Constructor
		/// </summary>
		public MySqlGenerator()
		{

		}
		/// <summary>
		/// Build XmlDocument and transform it with related XSL
		/// </summary>
		/// <param name="table">Table</param>
		/// <param name="db">Database</param>
		internal override void Generate(Table table, string db, ArrayList spList, string targetPath, string basePath, bool isOneFile, bool saveMetadata, bool createClassFromTemplate)
		{
			// Only set in one-file mode, where the template must treat the output as a shared file
			// for all tables.
			bool append = false;
			// Create metadata xml document
			XmlDocument metaDataDocument = BuildXmlDocument(table, db);
			
			// Save metadata document if it's required
			if(saveMetadata)
			{
				// Create metadata directory if not exists.
				if(!Directory.Exists(basePath + "Metadata\\MySQL\\"))
				{
					Directory.CreateDirectory(basePath + "Metadata\\MySQL\\");
				}
				metaDataDocument.Save(basePath + "Metadata\\MySQL\\" + table.TableName + ".xml");
			}

			// Check if 1table/file is on
			string fileName = "";
			// In one-file mode every table writes to the same file name, so it is added to spList
			// only once, when the list is still empty.
			if(isOneFile)
			{
				append = true;
				fileName = db + "_procedures.sql";
				if(spList.Count < 1) spList.Add(fileName);
			}
			else
			{
				// In per-table mode each call adds a new entry, so spList grows by one per table.
				fileName = table.TableName + "_procedures.sql";
				spList.Add(fileName);
			}

			//	Save sp file
			SaveSPFile(metaDataDocument, basePath, targetPath, fileName, append);

			// Only the C# and VB.NET classes are built here; no mapping file is written for MySQL.
			if(createClassFromTemplate == true)
			{
				BuildCSharpClass(metaDataDocument, table.TableName, basePath, targetPath);
				BuildVBNetClass(metaDataDocument, table.TableName, basePath, targetPath);
			}
		}

		/// <summary>
		///		Build Mapping XML from metadata XML
		/// </summary>
		/// <param name="metaDataDocument">metadata XML</param>
		/// <param name="className">table name</param>
		/// <param name="basePath">application folder, used when no target path is given</param>
		/// <param name="targetPath">output folder, or empty</param>
		private void BuildMapping(XmlDocument metaDataDocument, string className, string basePath, string targetPath)
		{
			string templatePath = this.GetTemplatePath("MAPPING");
			string fileDestName = className + ".config";
			// An empty targetPath value means no custom output root, so files go under basePath
			// with a MySQL subfolder; otherwise targetPath is used as the root path.
			if(targetPath.Length == 0)
			{
				targetPath = basePath + "Map\\MySQL\\";
			}
			else
			{
				targetPath = targetPath + "Map\\";
			}

			if(!Directory.Exists(targetPath))
				Directory.CreateDirectory(targetPath);

			// The XML is passed as a string, so the template sees a fresh copy of the document
			// each time.
			this.Transform(metaDataDocument.OuterXml, templatePath, targetPath + fileDestName, false);
		}

		/// <summary>
		///		Build VB.Net class from metaData XmlDocument
		/// </summary>
		/// <param name="metaDataDocument">MetaData Xml</param>
		/// <param name="className">table name</param>
		/// <param name="basePath">application folder, used when no target path is given</param>
		/// <param name="targetPath">output folder, or empty</param>
		private void BuildVBNetClass(XmlDocument metaDataDocument, string className, string basePath, string targetPath)
		{
			string templatePath = this.GetTemplatePath("VBNET");
			string fileDestName = className + ".vb";
			if(targetPath.Length == 0)
			{
				targetPath = basePath + "Classes\\MySQL\\VBNET\\";
			}
			else
			{
				targetPath = targetPath + "Classes\\VBNET\\";
			}

			if(!Directory.Exists(targetPath))
				Directory.CreateDirectory(targetPath);

			this.Transform(metaDataDocument.OuterXml, templatePath, targetPath + fileDestName, false);
		}
		/// <summary>
		///		Build C# class from metaData XmlDocument
		/// </summary>
		/// <param name="metaDataDocument">MetaData Xml</param>
		/// <param name="className">table name</param>
		/// <param name="basePath">application folder, used when no target path is given</param>
		/// <param name="targetPath">output folder, or empty</param>
		private void BuildCSharpClass(XmlDocument metaDataDocument, string className, string basePath, string targetPath)
		{
			string templatePath = this.GetTemplatePath("CSHARP");
			string fileDestName = className + ".cs";
			if(targetPath.Length == 0)
			{
				targetPath = basePath + "Classes\\MySQL\\CSharp\\";
			}
			else
			{
				targetPath = targetPath + "Classes\\CSharp\\";
			}

			if(!Directory.Exists(targetPath))
				Directory.CreateDirectory(targetPath);

			this.Transform(metaDataDocument.OuterXml, templatePath, targetPath + fileDestName, false);
		}
		/// <summary>
		///		Save SP into a file
		/// </summary>
		/// <param name="metaDataDocument">XML Metadata Document</param>
		/// <param name="basePath">application folder, used when no target path is given</param>
		/// <param name="targetPath">output folder, or empty</param>
		/// <param name="fileName">script file name</param>
		/// <param name="append">append to the file (one file for all tables)</param>
		private void SaveSPFile(XmlDocument metaDataDocument, string basePath, string targetPath, string fileName, bool append)
		{
			string templatePath = this.GetTemplatePath("SP");
			// An empty targetPath means output goes under basePath in SQLScript\MySQL.
			if(targetPath.Length == 0)
			{
				targetPath = basePath + "SQLScript\\MySQL\\";
			}
			else
			{
				targetPath = targetPath + "SQLScript\\";
			}

			if(!Directory.Exists(targetPath))
				Directory.CreateDirectory(targetPath);

			this.Transform(metaDataDocument.OuterXml, templatePath, targetPath + fileName, append);
		}
		/// <summary>
		///		Build Metadata from Table
		/// </summary>
		/// <param name="table">Table Metadata</param>
		/// <param name="database">Database Name</param>
		/// <returns>XmlDocument</returns>
		internal override XmlDocument BuildXmlDocument(Table table, string database)
		{
			XmlDocument doc = new XmlDocument();
			// The XML declaration is added by hand as a processing instruction before the root
			// element.
			doc.AppendChild(doc.CreateProcessingInstruction("xml", "version='1.0'"));

			XmlNode root = doc.CreateNode(XmlNodeType.Element, "zenbevel", null);

			this.AddElement(doc, root, "Table", table.TableName);
			this.AddElement(doc, root, "Database", database);	
			doc.AppendChild(root);

			SortedList storedProcs	= table.StoredProcedures;
			StoredProcedure sp;
			XmlNode node;
			// SortedList keys are iterated in sorted order, so procedures appear in the XML
			// ordered by key rather than by insertion.
			foreach(string s in storedProcs.Keys)
			{
				sp = (StoredProcedure)storedProcs[s];
				
				// Create Stored Procedure tags
				node = this.AddElement(doc, root, "procedure");
				this.AddElement(doc, node, "name", sp.ProcName);
				this.AddElement(doc, node, "type", sp.ProcType);
				XmlNode proc = this.AddElement(doc, node, "parameters");
				XmlNode arg;
				bool includeParam;
				foreach(Column col in sp.Columns)
				{
					if(!col.Excluded)
					{
						includeParam = true;
						// For UPDATE procedures, primary key and identity columns are left out of
						// the parameter list; the comparison is case-insensitive here.
						if(col.PrimaryKey || col.Identity)
						{
							if(sp.ProcType.ToUpper()=="UPDATE"){
								includeParam = false;
							}
						}
						if(includeParam)
						{
							arg = this.AddElement(doc, proc, "parameter");
							this.AddElement(doc, arg, "name", col.Name);
							this.AddElement(doc, arg, "type", col.DataType);
							this.AddElement(doc, arg, "length", col.Length);
							this.AddElement(doc, arg, "precision", col.Precision);
							this.AddElement(doc, arg, "scale", col.Scale);
							this.AddElement(doc, arg, "IsIdentity", col.Identity.ToString());
						}
					}
					// Foreign keys are listed even for excluded columns, and the type test is
					// case-sensitive, so only exactly "READALLFK" matches.
					if(col.ForeignKey && (sp.ProcType == "READALLFK"))
					{
						XmlNode foreignkeyNode = this.AddElement(doc, node, "foreignkey");
						this.AddElement(doc, foreignkeyNode, "name", col.Name);
						this.AddElement(doc, foreignkeyNode, "type", col.DataType);
						this.AddElement(doc, foreignkeyNode, "length", col.Length);
						this.AddElement(doc, foreignkeyNode, "precision", col.Precision);
						this.AddElement(doc, foreignkeyNode, "scale", col.Scale);
					}
				}
			}

			// Primary keys are written after all procedures, as direct children of the root.
			foreach(Column col in table.PrimaryKeys)
			{
				XmlNode primaryKeyNode = this.AddElement(doc, root,"primarykey");
				this.AddElement(doc, primaryKeyNode, "name", col.Name);
				this.AddElement(doc, primaryKeyNode, "type", col.DataType);
				this.AddElement(doc, primaryKeyNode, "length", col.Length);
				this.AddElement(doc, primaryKeyNode, "precision", col.Precision);
				this.AddElement(doc, primaryKeyNode, "scale", col.Scale);
			}

			return doc;
		}
		/// <summary>
		///		Get Template path
		/// </summary>
		/// <param name="type">Type of the template</param>
		/// <returns>Correct template path</returns>
		internal override string GetTemplatePath(string type)
		{
			String path = "";
			// An unknown type, including MAPPING, yields an empty path.
			switch(type)
			{
				case "SP":
					path = this.TemplateRoot + @"Template\MySQL\MySQLMain.xsl";
					break;
				case "CSHARP":
					path = this.TemplateRoot + @"Template\MySQL\CSharp.xsl";
					break;
				case "VBNET":
					path = this.TemplateRoot + @"Template\MySQL\VBNET.xsl";
					break;
			}

			return path;
		}
	}
}
