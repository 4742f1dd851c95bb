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
		internal override void Generate(Table table, string db, ArrayList spList, string namespaces, string userpath, bool isOneFile, bool saveMetadata, bool createClassFromTemplate)
		{
			// Only set in one-file mode, where the template must treat the output as a shared file
			// for all tables.
			bool masterPage = false;
			// Create metadata xml document
			XmlDocument metaDataDocument = BuildXmlDocument(table, db);
			
			// Save metadata document if it's required
			if(saveMetadata)
			{
				// Create metadata directory if not exists.
				if(!Directory.Exists(userpath + "Metadata\\MySQL\\"))
				{
					Directory.CreateDirectory(userpath + "Metadata\\MySQL\\");
				}
				metaDataDocument.Save(userpath + "Metadata\\MySQL\\" + table.TableName + ".xml");
			}

			// Check if 1table/file is on
			string fileName = "";
			// In one-file mode every table writes to the same file name, so it is added to spList
			// only once, when the list is still empty.
			if(isOneFile)
			{
				masterPage = true;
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
			SaveSPFile(metaDataDocument, userpath, namespaces, fileName, masterPage);

			// Only the C# and VB.NET classes are built here; no mapping file is written for MySQL.
			if(createClassFromTemplate == true)
			{
				BuildCShpClass(metaDataDocument, table.TableName, userpath, namespaces);
				BuildVBNetClass(metaDataDocument, table.TableName, userpath, namespaces);
			}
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
			// An empty namespaces value means no custom output root, so files go under userpath
			// with a MySQL subfolder; otherwise namespaces is used as the root path.
			if(namespaces.Length == 0)
			{
				namespaces = userpath + "Map\\MySQL\\";
			}
			else
			{
				namespaces = namespaces + "Map\\";
			}

			if(!Directory.Exists(namespaces))
				Directory.CreateDirectory(namespaces);

			// The XML is passed as a string, so the template sees a fresh copy of the document
			// each time.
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
				namespaces = userpath + "Classes\\MySQL\\VBNET\\";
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
				namespaces = userpath + "Classes\\MySQL\\CSharp\\";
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
			// serverpath receives the namespaces argument from GenerateFiles; empty means output
			// goes under userpath in SQLScript\MySQL.
			if(serverpath.Length == 0)
			{
				serverpath = userpath + "SQLScript\\MySQL\\";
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
				sp = new StoredProcedure("","","","");
				// The object created on the line above is replaced at once by the list entry.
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
