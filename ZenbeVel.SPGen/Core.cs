using System;
using System.Collections;
using System.Data;
using System.Xml;
using System.Xml.Xsl;
using System.IO;
using System.Xml.XPath;
using System.Windows.Forms;

namespace ZenbeVel.SPGen
{

/// <summary>
/// Creates the generator and the schema reader for a data provider
/// </summary>
internal abstract class ProviderFactoryBase
{
  /// <summary>
  /// Each subclass pairs a script generator with the schema reader for one data provider.
  /// </summary>
  public abstract ScriptGeneratorBase CreateScriptGenerator();

  public abstract SchemaProviderBase CreateSchemaProvider();

  public ProviderFactoryBase()
  {
  }
}

/// <summary>
/// Base class for Code template engine input generator
/// </summary>
internal abstract class ScriptGeneratorBase
{
  private string binPath;

  private string tableName;

  public string TableName
  {
    get { return tableName; }
    set { tableName = value; }
  }

  public string TemplateRoot
  {
    // The base directory ends with a separator, so relative template paths are appended to it
    // directly.
    get { return AppDomain.CurrentDomain.BaseDirectory; }
  }
  /// <summary>
  /// Generate XML file (just by passing the table name)
  /// </summary>
  /// <param name="table"></param>
  /// <param name="dbname"></param>
  /// <param name="spFile"></param>
  /// <param name="targetPath"></param>
  /// <param name="basePath"></param>
  /// <param name="oneFile"></param>
  /// <param name="generateMetaData"></param>
  /// <param name="generateCode"></param>
  abstract internal void Generate(Table table, String dbname, ArrayList spFile, String targetPath, String basePath, Boolean oneFile, Boolean generateMetaData, Boolean generateCode);

  /// <summary>
  /// Creates the XML document describing the table
  /// </summary>
  /// <param name="table"></param>
  /// <param name="dbname"></param>
  /// <returns></returns>
  abstract internal XmlDocument BuildXmlDocument(Table table, string dbname);

  /// <summary>
  /// Gets the style sheet used to generate code for a language
  /// </summary>
  /// <param name="Lang"></param>
  /// <returns></returns>
  abstract internal string GetTemplatePath(string Lang);

  /// <summary>
  /// Adds an attribute with the given value to the node.
  /// </summary>
  /// <param name="doc">XmlDocument - xml document that owns the node</param>
  /// <param name="parentNode">XmlNode - the node that receives the attribute</param>
  /// <param name="name">string - attribute name</param>
  /// <param name="value">string - attribute value</param>
  internal void AddAttribute(XmlDocument doc, XmlNode parentNode, string name, string value)
  {
    XmlAttribute someNode = doc.CreateAttribute(name);
    someNode.InnerText = value;
    // XmlAttributeCollection.Append replaces an existing attribute of the same name, so adding the
    // same name twice keeps only the last value.
    parentNode.Attributes.Append(someNode);
  }

  /// <summary>
  /// Helper method to create new nodes based on a name
  /// </summary>
  /// <param name="doc"></param>
  /// <param name="parentNode"></param>
  /// <param name="name"></param>
  /// <returns>XmlNode</returns>
  internal XmlNode AddElement(XmlDocument doc, XmlNode parentNode, string name)
  {
    // The element is created without a namespace, so the XSL templates must match unprefixed
    // names.
    XmlNode someNode = doc.CreateNode(XmlNodeType.Element, name, null);
    
    parentNode.AppendChild(someNode);
    return someNode;
  }

  /// <summary>
  /// Creates a child element that holds the given text
  /// </summary>
  internal XmlNode AddElement(XmlDocument doc, XmlNode parentNode, string name, string text)
  {
    XmlNode someNode = AddElement(doc, parentNode, name);
    someNode.InnerText = text;
    return someNode;
  }


  /// <summary>
  /// Generic XSL transform for use for all the generators. The Xml code and the resultXSL code is the only 2 things being requested here.
  /// </summary>
  /// <param name="v_xmlSource"></param>
  /// <param name="pc_xslPath"></param>
  /// <param name="pc_filePath"></param>
  /// <param name="append"></param>
  internal void Transform(string v_xmlSource, 
    string pc_xslPath, 
    string pc_filePath, 
    bool append)
  {
    // FIRST step parse the string in v_xmlSource as an XML Doc
    XPathDocument xpathDocument = new XPathDocument(new StringReader(v_xmlSource));
    
    // SECOND get XSLT for used to transform it from XML to this language
    XslTransform xslTransform = new XslTransform();
    xslTransform.Load(pc_xslPath);

    // LAST write the transformation to the file in the pc_filePath
    using (StreamWriter streamWriter = new StreamWriter(pc_filePath, append))
    {
      // With a null XmlResolver, the stylesheet cannot load external documents or includes while
      // transforming.
      xslTransform.Transform(
        xpathDocument, 
        (XsltArgumentList) null, 
        streamWriter 
        ,
        (XmlResolver) null);

      streamWriter.Close();
    }
    
  }// End: Transform
  
}// End: ScriptGeneratorBase

/// <summary>
/// Summary description for Db2Generator.
/// </summary>
internal class Db2Generator : ScriptGeneratorBase
{
  public Db2Generator()
  {
    
  }

  /// <summary>
  /// Converts the table schemas to a function  (CRUD Template OPTIONS)
  /// <ul>
  ///		<LI>READALL</LI>
  ///		<LI>READBYPK</LI>
  ///		<LI>READALLFK</LI>
  ///		<LI>INSERT</LI>
  ///		<LI>UPDATE</LI>
  ///		<LI>DELETE</LI>
  /// </ul>
  /// </summary>
  /// <param name="table"></param>
  /// <param name="dbname"></param>
  /// <returns>XmlDocument</returns>
  internal override XmlDocument BuildXmlDocument(Table table, string dbname)
  {
    XmlDocument doc = new XmlDocument();
    // This "xml" processing instruction becomes the document's XML declaration.
    doc.AppendChild(doc.CreateProcessingInstruction("xml", "version='1.0'"));

    // The root name "zenbevel" and every element and attribute name below are what the DB2 XSL
    // templates match on. Renaming any of them breaks generation.
    XmlNode root = doc.CreateNode(XmlNodeType.Element, "zenbevel", null);
    AddAttribute(doc, root, "Table", table.TableName);
    AddAttribute(doc, root, "TableSchema", table.TableSchema);
    AddAttribute(doc, root, "Database", dbname);
    doc.AppendChild(root);

    SortedList storedProcedures = table.StoredProcedures;

    // SortedList enumerates its keys in sorted order, so procedures appear in key order, not in
    // the order they were added.
    foreach (string procName in storedProcedures.Keys)
    {
            
      StoredProcedure sp = (StoredProcedure)storedProcedures[procName];

      //Store Procedure Info
      XmlNode procNode = AddElement(doc, root, "procedure");
      AddAttribute(doc, procNode, "name", sp.ProcName);
      AddAttribute(doc, procNode, "type", sp.ProcType);
      XmlNode paramNode = AddElement(doc, procNode, "parameters");

      foreach (Column col in sp.Columns)
      {
        // Excluded columns are left out of the parameter list, but the foreign key check below
        // still runs for them.
        if (!col.Excluded)
        {
          bool includeColumn = true;
          // Primary Keys and Identity cannot not be in the update parameter list
          if (col.PrimaryKey || col.Identity)
          {
            // This comparison ignores case. The READALLFK check below is an exact, case-sensitive
            // match.
            if (sp.ProcType.ToUpper() == "UPDATE")
              includeColumn = false;
          }

          if (includeColumn)
          {
            XmlNode column = AddElement(doc, paramNode, "parameter");
            AddAttribute(doc, column, "name", col.Name);
            AddAttribute(doc, column, "type", col.DataType);
            AddAttribute(doc, column, "length", col.Length);
            AddAttribute(doc, column, "precision", col.Precision);
            AddAttribute(doc, column, "scale", col.Scale);
            AddAttribute(doc, column, "IsIdentity", col.Identity.ToString());
          }
        }
             
        //Add Foreign Keys to XML
        if (col.ForeignKey && sp.ProcType == "READALLFK")
        {
          XmlNode GenWhereCol = AddElement(doc, procNode, "foreignkey");
          AddAttribute(doc, GenWhereCol, "name", col.Name);
          AddAttribute(doc, GenWhereCol, "type", col.DataType);
          AddAttribute(doc, GenWhereCol, "length", col.Length);
          AddAttribute(doc, GenWhereCol, "precision", col.Precision);
          AddAttribute(doc, GenWhereCol, "scale", col.Scale);
        }
      }
    }
    // Primary keys are written once under the root, after all procedures, whether or not the
    // column is excluded.
    foreach (Column col in table.PrimaryKeys)
    {
      XmlNode GenWhere = AddElement(doc, root, "primarykey");
      AddAttribute(doc, GenWhere, "name", col.Name);
      AddAttribute(doc, GenWhere, "type", col.DataType);
      AddAttribute(doc, GenWhere, "length", col.Length);
      AddAttribute(doc, GenWhere, "precision", col.Precision);
      AddAttribute(doc, GenWhere, "scale", col.Scale);

    }
    return doc;
  }

  /// <summary>
  /// Gets the style sheet used to generate code for this language
  /// </summary>
  /// <param name="Lang"></param>
  /// <returns></returns>
  internal override string GetTemplatePath(string Lang)
  {
    string ssPath = "";
    // Any other value leaves the path empty.
    switch (Lang)
    {
      case "SP":
        ssPath = this.TemplateRoot + "Template\\DB2\\DB2Main.xsl";
        break;
      case "CSHARP":
        ssPath = this.TemplateRoot + "Template\\DB2\\CSharp.xsl";
        break;
      case "VBNET":
        ssPath = this.TemplateRoot + "Template\\DB2\\VBNET.xsl";
        break;
    }
    return ssPath;
  }

  /// <summary>
  /// Generates the metadata, the stored procedure script and the classes for a table
  /// </summary>
  /// <param name="table"></param>
  /// <param name="dbname"></param>
  /// <param name="spFile"></param>
  /// <param name="targetPath"></param>
  /// <param name="basePath"></param>
  /// <param name="oneFile"></param>
  /// <param name="generateMetaData"></param>
  /// <param name="generateCode"></param>
  internal override void Generate(Table table, string dbname, ArrayList spFile, string targetPath, string basePath, bool oneFile, bool generateMetaData, bool generateCode)
  {
    bool append = false;
    

    // The document is built once and reused for the metadata, the script and both classes.
    XmlDocument doc = BuildXmlDocument(table, dbname);

    if (generateMetaData)
    {
            
      if (!Directory.Exists(basePath + "Metadata\\DB2\\"))
        Directory.CreateDirectory(basePath + "Metadata\\DB2\\");

      // There is one metadata file per table, overwritten on each run.
      doc.Save(basePath + "Metadata\\DB2\\" + table.TableName + ".xml");
    }

    string FileName = "";
    if (oneFile)
    {
      // In this mode every table appends to a single file named after the database, which is
      // recorded in spFile only while the list is empty. For example, three tables in database
      // Sales give one file, Sales_procedures.sql, and one spFile entry. Because the file is
      // appended to, it also keeps output from earlier runs.
      append = true;
      FileName = dbname + "_procedures.sql";
      if (spFile.Count < 1)
      {
        spFile.Add(FileName);
      }
    }
    else
    {
      // In this mode each table gets its own script, which is overwritten, and each file name is
      // added to spFile, duplicates included.
      FileName = table.TableName + "_procedures.sql";
      spFile.Add(FileName);
    }

    CreateSprocScript(doc, basePath, targetPath, FileName, append);

    if (generateCode)
    {
      //Generate Code
      CreateCSharpClass(doc, table.TableName, basePath, targetPath);
    
      CreateVBClass(doc, table.TableName, basePath, targetPath);
    }
  }

  private void CreateSprocScript(XmlDocument doc, string basePath, string targetPath, string pc_FilePath, bool append)
  {
    
    string pc_XslPath = GetTemplatePath("SP");
    
    // With an empty targetPath, output goes under basePath in a DB2 folder. Otherwise it goes
    // under targetPath with no DB2 level. Either way the path must end with a separator.
    if (targetPath.Length  == 0)
      targetPath = basePath + "SQLScript\\DB2\\";
    else
      targetPath = targetPath + "SQLScript\\";

    if (!Directory.Exists(targetPath))
      Directory.CreateDirectory(targetPath);

    // The document is passed as text and parsed again inside Transform.
    Transform(doc.OuterXml, pc_XslPath, targetPath + pc_FilePath, append);
  }

  private void CreateCSharpClass(XmlDocument doc, string className, string basePath, string targetPath)
  {
    string pc_XslPath = GetTemplatePath("CSHARP");
    string pc_FilePath = className + ".cs";

    if (targetPath.Length == 0)
      targetPath = basePath + "Classes\\DB2\\CSharp\\";
    else
      targetPath = targetPath + "Classes\\CSharp\\";

    if (!Directory.Exists(targetPath))
      Directory.CreateDirectory(targetPath);

    Transform(doc.OuterXml, pc_XslPath, targetPath + pc_FilePath, false);
  }
 
  private void CreateVBClass(XmlDocument doc, string className, string basePath, string targetPath)
  {
    string pc_XslPath = GetTemplatePath("VBNET");
    string pc_FilePath = className + ".vb";

    if (targetPath.Length == 0)
      targetPath = basePath + "Classes\\DB2\\VBNET\\";
    else
      targetPath = targetPath + "Classes\\VBNET\\";


    if (!Directory.Exists(targetPath))
      Directory.CreateDirectory(targetPath);

    Transform(doc.OuterXml, pc_XslPath, targetPath + pc_FilePath, false);
  }
}// End: class Db2Generator : ScriptGeneratorBase

}
