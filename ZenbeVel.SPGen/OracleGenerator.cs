using System;
using System.Collections;
using System.IO;
using System.Xml;

namespace ZenbeVel.SPGen
{
	/// <summary>
	/// Summary description for OracleGenerator.
	/// </summary>
	class OracleGenerator:ScriptGeneratorBase
	{
		/// <summary>
		///		Constructor
		/// </summary>
		public OracleGenerator()
		{
		}

		/// <summary>
		/// Build XmlDocument and transform it with related XSL
		/// </summary>
		/// <param name="table">Table</param>
		/// <param name="schema">Schema</param>
		internal override void Generate(Table table, string schema, ArrayList spList, string targetPath, string basePath, bool isOneFile, bool saveMetadata, bool createClassFromTemplate)
		{			
			// Set only in one-file mode, telling the SP template that many tables share one output
			// file.
			bool append = false;
			// Create metadata xml document
			XmlDocument metaDataDocument = BuildXmlDocument(table, schema);
			
			// Save metadata document if it's required
			if(saveMetadata)
			{
				// Create metadata directory if not exists.
				if(!Directory.Exists(basePath + "Metadata\\Oracle\\"))
				{
					Directory.CreateDirectory(basePath + "Metadata\\Oracle\\");
				}
				metaDataDocument.Save(basePath + "Metadata\\Oracle\\" + table.TableName + ".xml");
			}

			// Check if 1table/file is on
			string fileName = "";
			if(isOneFile)
			{
				append = true;
				// The shared file is named after the schema; it is listed in spList only on the
				// first table.
				fileName = schema + "_packages.sql";
				if(spList.Count < 1) spList.Add(fileName);
			}
			else
			{
				fileName = table.TableName + "_package.sql";
				spList.Add(fileName);
			}

			//	Save sp file
			SaveSPFile(metaDataDocument, basePath, targetPath, fileName, append);

			if(createClassFromTemplate == true)
			{
				BuildCSharpClass(metaDataDocument, table.TableName, basePath, targetPath);
				BuildVBNetClass(metaDataDocument, table.TableName, basePath, targetPath);
				// Oracle also writes a mapping .config file per table, which the MySQL generator
				// does not.
				BuildMapping(metaDataDocument, table.TableName, basePath, targetPath);
			}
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
				targetPath = basePath + "Classes\\Oracle\\CSharp\\";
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
				targetPath = basePath + "Classes\\Oracle\\VBNET\\";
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
			if(targetPath.Length == 0)
			{
				targetPath = basePath + "Map\\Oracle\\";
			}
			else
			{
				targetPath = targetPath + "Map\\";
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
			if(targetPath.Length == 0)
			{
				targetPath = basePath + "SQLScript\\Oracle\\";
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
		/// <param name="schema">Database Name</param>
		/// <returns>XmlDocument</returns>
		internal override XmlDocument BuildXmlDocument(Table table, string schema)
		{
			XmlDocument doc = new XmlDocument();
			doc.AppendChild(doc.CreateProcessingInstruction("xml", "version='1.0'"));

			XmlNode root = doc.CreateNode(XmlNodeType.Element, "zenbevel", null);

			this.AddElement(doc, root, "Table", table.TableName);
			// The schema is upper-cased to match how Oracle stores unquoted owner names.
			this.AddElement(doc, root, "Schema", schema.ToUpper());
			
			doc.AppendChild(root);

			SortedList storedProcs	= table.StoredProcedures;
			StoredProcedure sp;
			
			foreach(string s in storedProcs.Keys)
			{
				sp = (StoredProcedure)storedProcs[s];
				XmlNode node = this.AddElement(doc, root, "procedure");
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
						if(col.PrimaryKey || col.Identity)
						{
							// For UPDATE, primary key and identity columns are omitted from
							// parameters; the ProcType test is case-insensitive.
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

							// Only INSERT procedures carry identity details, since the template
							// needs the sequence name to fill the key.
							if(sp.ProcType == "INSERT") {
								if(col.Identity) {
									// isIdentity holds the column's PrimaryKey flag, upper-cased,
									// e.g. "TRUE" or "FALSE", not its Identity flag.
									this.AddElement(doc, arg, "isIdentity", col.PrimaryKey.ToString().ToUpper());
									// A null SequenceName throws here whenever an identity column
									// reaches an INSERT.
									this.AddElement(doc, arg, "SequenceName", col.SequenceName.ToString().ToUpper());
								}
							}
							
						}
					}
					// Runs for excluded columns too; only the name is written, unlike the MySQL
					// output.
					if(col.ForeignKey && (sp.ProcType == "READALLFK"))
					{
						XmlNode foreignkeyNode = this.AddElement(doc, node, "foreignkey");
						this.AddElement(doc, foreignkeyNode, "name", col.Name);
					}
				}
			}
			foreach(Column col in table.PrimaryKeys)
			{
				XmlNode primaryKeyNode = this.AddElement(doc, root,"primarykey");
				this.AddElement(doc, primaryKeyNode, "name", col.Name);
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
			string path = "";
			switch(type)
			{
				case "SP":
					path = this.TemplateRoot + @"Template\Oracle\ORAMain.xsl";
					break;
				case "CSHARP":
					path = this.TemplateRoot + @"Template\Oracle\CSharp.xsl";
					break;
				case "VBNET":
					path = this.TemplateRoot + @"Template\Oracle\VBNET.xsl";
					break;
				// Only Oracle defines a MAPPING template; other types not listed give an empty
				// path.
				case "MAPPING":
					path = this.TemplateRoot + @"Template\Oracle\Mapping.xsl";
					break;				
			}

			return path;
		}
	}
}
