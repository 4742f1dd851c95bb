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
		/// <param name="sh">Database</param>
		internal override void Generate(Table table, string sh, ArrayList spList, string namespaces, string userpath, bool isOneFile, bool saveMetadata, bool createClassFromTemplate)
		{			
			// Set only in one-file mode, telling the SP template that many tables share one output
			// file.
			bool masterPage = false;
			// Create metadata xml document
			XmlDocument metaDataDocument = BuildXmlDocument(table, sh);
			
			// Save metadata document if it's required
			if(saveMetadata)
			{
				// Create metadata directory if not exists.
				if(!Directory.Exists(userpath + "Metadata\\Oracle\\"))
				{
					Directory.CreateDirectory(userpath + "Metadata\\Oracle\\");
				}
				metaDataDocument.Save(userpath + "Metadata\\Oracle\\" + table.TableName + ".xml");
			}

			// Check if 1table/file is on
			string fileName = "";
			if(isOneFile)
			{
				masterPage = true;
				// The shared file is named after the schema; it is listed in spList only on the
				// first table.
				fileName = sh + "_packages.sql";
				if(spList.Count < 1) spList.Add(fileName);
			}
			else
			{
				fileName = table.TableName + "_package.sql";
				spList.Add(fileName);
			}

			//	Save sp file
			SaveSPFile(metaDataDocument, userpath, namespaces, fileName, masterPage);

			if(createClassFromTemplate == true)
			{
				BuildCShpClass(metaDataDocument, table.TableName, userpath, namespaces);
				BuildVBNetClass(metaDataDocument, table.TableName, userpath, namespaces);
				// Oracle also writes a mapping .config file per table, which the MySQL generator
				// does not.
				BuildMapping(metaDataDocument, table.TableName, userpath, namespaces);
			}
		}

		/// <summary>
		///		Build C# class from metaData XmlDocument
		/// </summary>
		/// <param name="c">MetaData Xml</param>
		/// <param name="db">Database or Table name (if 1 table/file is true)</param>
		/// <param name="userpath">path where to store</param>
		/// <param name="namespaces">Namespace</param>
		private void BuildCShpClass(XmlDocument c, string db, string userpath, string namespaces)
		{
			string templatePath = this.GetTemplatePath("CSHARP");
			string fileDestName = db + ".cs";
			if(namespaces.Length == 0)
			{
				namespaces = userpath + "Classes\\Oracle\\CSharp\\";
			}
			else
			{
				namespaces = namespaces + "Classes\\CSharp\\";
			}

			if(!Directory.Exists(namespaces))
				Directory.CreateDirectory(namespaces);

			this.Transform(c.OuterXml, templatePath, namespaces + fileDestName, false);
		}
		/// <summary>
		///		Build VB.Net class from metaData XmlDocument
		/// </summary>
		/// <param name="c">MetaData Xml</param>
		/// <param name="db">Database or Table name (if 1 table/file is true)</param>
		/// <param name="userpath">path where to store</param>
		/// <param name="namespaces">Namespace</param>
		private void BuildVBNetClass(XmlDocument c, string db, string userpath, string namespaces)
		{
			string templatePath = this.GetTemplatePath("VBNET");
			string fileDestName = db + ".vb";
			if(namespaces.Length == 0)
			{
				namespaces = userpath + "Classes\\Oracle\\VBNET\\";
			}
			else
			{
				namespaces = namespaces + "Classes\\VBNET\\";
			}

			if(!Directory.Exists(namespaces))
				Directory.CreateDirectory(namespaces);

			this.Transform(c.OuterXml, templatePath, namespaces + fileDestName, false);
		}

		/// <summary>
		///		Build Mapping XML from metadata XML
		/// </summary>
		/// <param name="c">metadata XML</param>
		/// <param name="db">database name or table name (if 1 table/file)</param>
		/// <param name="userpath">store option path</param>
		/// <param name="namespaces">namespace</param>
		private void BuildMapping(XmlDocument c, string db, string userpath, string namespaces)
		{
			string templatePath = this.GetTemplatePath("MAPPING");
			string fileDestName = db + ".config";
			if(namespaces.Length == 0)
			{
				namespaces = userpath + "Map\\Oracle\\";
			}
			else
			{
				namespaces = namespaces + "Map\\";
			}

			if(!Directory.Exists(namespaces))
				Directory.CreateDirectory(namespaces);

			this.Transform(c.OuterXml, templatePath, namespaces + fileDestName, false);
		}

		/// <summary>
		///		Save SP into a file
		/// </summary>
		/// <param name="c">XML Metadata Document</param>
		/// <param name="serverpath">Path on Server</param>
		/// <param name="userpath">Path on Application</param>
		/// <param name="db">Database Name</param>
		/// <param name="isMasterPage">type of sp file</param>
		private void SaveSPFile(XmlDocument c, string userpath, string serverpath, string db, bool isMasterPage)
		{
			string templatePath = this.GetTemplatePath("SP");
			if(serverpath.Length == 0)
			{
				serverpath = userpath + "SQLScript\\Oracle\\";
			}
			else
			{
				serverpath = serverpath + "SQLScript\\";
			}

			if(!Directory.Exists(serverpath))
				Directory.CreateDirectory(serverpath);

			this.Transform(c.OuterXml, templatePath, serverpath + db, isMasterPage);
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
