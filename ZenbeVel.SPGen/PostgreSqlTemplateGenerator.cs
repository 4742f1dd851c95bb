/*
 * Turns one table's stored-procedure metadata into an XML document and runs XSL templates over it.
 * The output is a PostgreSQL procedure script and, when enableTransformation is set, C# and VB.NET
 * classes. Generate builds the document first, optionally saves it as
 * Metadata\PostgreSQL\TableName.xml under basePath, chooses the script name and records it in
 * spFileNames, a list the caller keeps across tables. Each Create method resolves its template
 * through GetTemplatePath and creates the output folder before calling Transform. Paths are joined
 * by plain concatenation, so basePath and a non-empty targetPath need a trailing backslash.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;

namespace ZenbeVel.SPGen
{
 
  internal class PostgreSqlTemplateGenerator : ScriptGeneratorBase
  {
	public PostgreSqlTemplateGenerator()
		: base()
	{
	}

	internal override void Generate(Table table, string databaseName, ArrayList spFileNames, string targetPath, string basePath, bool mergeMode, bool saveMetadata, bool enableTransformation)
	{
	  bool append = false;
		XmlDocument xd = this.BuildXmlDocument(table, databaseName);

	  // Save metadata into an external file located at Metadata directory
		if(saveMetadata)
		{
		  if (!Directory.Exists(basePath + @"Metadata\PostgreSQL\"))
		  {
				Directory.CreateDirectory(basePath + @"Metadata\PostgreSQL\");
		  }
			xd.Save(basePath + @"Metadata\PostgreSQL\" + table.TableName + ".xml");
		}

		string spFilename = "";
		// In merge mode every table writes to databaseName_procedures.sql with append on. The name
		// is added only while spFileNames is empty, so it is listed once. Otherwise each call adds
		// its own TableName_procedures.sql.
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

		this.CreateScriptSP(xd, basePath, targetPath, spFilename, append);

		if(enableTransformation)
		{
			// Class files are passed to Transform with append off, unlike the merged procedure
			// script.
			CreateCS(xd, table.TableName, basePath, targetPath);
			CreateVB(xd, table.TableName, basePath, targetPath);
		}
	}
	
	private void CreateVB(XmlDocument xd, string tableName, string basePath, string targetPath)
	{
		string xslFilename = this.GetTemplatePath("VBNET");
		string scriptName = tableName + ".vb";

	  // An empty targetPath puts output under basePath in a PostgreSQL folder. A given targetPath
	  // gets Classes\VBNET\ with no database folder, the same folder the SQL Server generator
	  // uses.
	  if(targetPath.Length == 0)
	  {
			targetPath = basePath + @"Classes\PostgreSQL\VBNET\";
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
			targetPath = basePath + @"Classes\PostgreSQL\CSharp\";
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
	
	private void CreateScriptSP(XmlDocument xd, string basePath, string targetPath, String spFilename, bool append)
	{
		string xslFilename = this.GetTemplatePath("SP");
    if(targetPath.Length == 0)
    {
			targetPath = basePath + @"SQLScript\PostgreSQL\";
    }
    else
    {
        targetPath = targetPath +  @"SQLScript\";
    }

    if(!Directory.Exists(targetPath))
    {
      Directory.CreateDirectory(targetPath);
    }
    Transform(xd.OuterXml, xslFilename, targetPath + spFilename, append);
	}

	/// <summary>
	/// Produces the &lt;zenbevel&gt; document the XSL templates read: Table and Database names, one
	/// &lt;procedure&gt; per stored procedure in key order, then one &lt;primarykey&gt; per key
	/// column.
	/// </summary>
	internal override XmlDocument BuildXmlDocument(Table table, string databaseName)
	{
		XmlDocument xmlDoc = new XmlDocument();  
		
		// Adds the XML declaration as a processing instruction ahead of the root element.
		xmlDoc.AppendChild(xmlDoc.CreateProcessingInstruction("xml", "version='1.0'"));
		XmlNode node =  xmlDoc.CreateNode(XmlNodeType.Element, "zenbevel", null); 
	
		AddElement(xmlDoc, node, "Table", table.TableName); 
		AddElement(xmlDoc, node, "Database", databaseName); 
		
		xmlDoc.AppendChild(node); 
		
		// SortedList yields its keys in sorted order, so procedures appear ordered by key, not by
		// insertion.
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
					// UPDATE procedures leave key and identity columns out of their parameter
					// list. This type test ignores case, while the INSERT and READALLFK tests
					// below match case exactly.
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
						AddElement(xmlDoc, columnNode, "isIdentity", c.Identity.ToString());

            // Identity columns of INSERT procedures also get a SequenceName element.
            if(sp.ProcType == "INSERT")
            {
              if(c.Identity)
              {
                AddElement(xmlDoc, columnNode, "isIdentity", c.PrimaryKey.ToString());
                AddElement(xmlDoc, columnNode, "SequenceName", c.SequenceName.ToString());
              }
            }
					}
				}

				// This check sits outside the Excluded test, so an excluded foreign key column
				// still appears as a foreignkey element of a READALLFK procedure, next to its
				// parameters.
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

		// Primary key elements follow all procedures and come straight from table.PrimaryKeys,
		// with no Excluded check.
		ArrayList primaryKeys = table.PrimaryKeys;
		foreach (Column c in primaryKeys) 
		{ 
			XmlNode columnNode1 = AddElement(xmlDoc, node, "primarykey"); 
			
			AddElement(xmlDoc, columnNode1, "name", c.Name); 
			AddElement(xmlDoc, columnNode1, "type",c.DataType); 
			AddElement(xmlDoc, columnNode1, "length",c.Length); 
			AddElement(xmlDoc, columnNode1, "precision",c.Precision); 
			AddElement(xmlDoc, columnNode1, "scale",c.Scale);
            
		}
		return xmlDoc;
	}

	/// <summary>
	/// An unknown type leaves the file name empty, and TemplateRoot is prefixed as it is.
	/// </summary>
	internal override string GetTemplatePath(string type)
	{
		string filename = "";
		switch(type)
		{			
			case "SP": { filename = this.TemplateRoot + @"Template\PostgreSQL\PostgreSQLMain.xsl"; break;}
			case "CSHARP": { filename = this.TemplateRoot + @"Template\PostgreSQL\CSharp.xsl"; break;}
			case "VBNET": { filename = this.TemplateRoot + @"Template\PostgreSQL\VBNET.xsl"; break;}
		}
		return filename;
	}
  }
}
