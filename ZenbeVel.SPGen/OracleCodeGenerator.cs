using System;
using System.IO;
using System.Xml;
using System.Collections;

namespace ZenbeVel.SPGen
{

	/// <summary>
	/// Summary description for OracleCodeGenerator.
	/// </summary>
	internal class OracleCodeGenerator : ScriptGeneratorBase
	{

		public OracleCodeGenerator()
		{
		}

		internal override void Generate( Table tbl , string schema , ArrayList procList , string targetPath , string basePath , 
			bool oneFile , bool saveXML , bool createClass )
		{
			// create oracle sql script
			bool combine=false;
			// create xml for each table, rename file to tablename.xml
			XmlDocument xmlDoc = BuildXmlDocument(tbl,schema);

			if(saveXML)
			{		
				// Paths are joined by plain concatenation, so basePath and targetPath must end with a
				// backslash.
				if(!Directory.Exists( basePath + @"Metadata\Oracle\" ) )
					Directory.CreateDirectory( basePath + @"Metadata\Oracle\" );

				xmlDoc.Save(basePath + @"Metadata\Oracle\" + tbl.TableName + ".xml");
			}

			// create sp for each table
			string file = "";
			// When true, every table writes into one shared file named schema_packages.sql with
			// combine set. When false, each table gets its own file, and that file is added to
			// procList.
			if(oneFile)
			{
				combine = true;
				file = schema+"_packages.sql";
				// The shared name is added only while procList is empty, so later tables in the
				// same run do not list it again.
				if(procList.Count < 1)
					procList.Add(file);
			}
			else
			{
				file = tbl.TableName + "_package.sql";
				procList.Add(file);
			}					
			GenerateStoredProcedures( xmlDoc , basePath , targetPath, file , combine );
			
			if(createClass)
			{
				// create class|dataobject for each table inside (HOST)
				GenerateCSharpClass( xmlDoc , tbl.TableName , basePath , targetPath );
				GenerateVBNetClass( xmlDoc , tbl.TableName , basePath , targetPath );

				// create mapping for each table
				GenerateMapping( xmlDoc , tbl.TableName , basePath , targetPath );
			}
		}

		private void GenerateMapping( XmlDocument xmlDoc , string tableName , string basePath , string targetPath )
		{
			/// mapping
			string templateMapping = GetTemplatePath( "MAPPING" );
			string mapFile =  tableName + ".config";
			// An empty targetPath sends output under basePath in an Oracle-specific folder. Otherwise
			// the folder under targetPath has no Oracle level.
			if(targetPath.Length == 0)
				targetPath = basePath + @"Map\Oracle\";
			else
				targetPath = targetPath + @"Map\";

			if(!Directory.Exists( targetPath ) )
				Directory.CreateDirectory( targetPath );

			Transform(xmlDoc.OuterXml , templateMapping , targetPath + mapFile , false);
			return;
		}

		private void GenerateStoredProcedures( XmlDocument xmlDoc , string basePath , string targetPath , string fileName , bool combine )
		{

			/// storedproc
			string templateSP = GetTemplatePath( "SP" );
			if(targetPath.Length == 0)
				targetPath = basePath + @"SQLScript\Oracle\";
			else
				targetPath = targetPath + @"SQLScript\";

			if(!Directory.Exists( targetPath ) )
				Directory.CreateDirectory( targetPath );

			Transform(xmlDoc.OuterXml, templateSP , targetPath + fileName , combine);
			return;
		}

		private void GenerateVBNetClass( XmlDocument xmlDoc , string tableName , string basePath , string targetPath )
		{
			/// vbnet
			string templateVBNet = GetTemplatePath( "VBNET" );
			string vbFile =  tableName + ".vb";
			if(targetPath.Length == 0)
				targetPath = basePath + @"Classes\Oracle\VBNET\";
			else
				targetPath = targetPath + @"Classes\VBNET\";

			if(!Directory.Exists( targetPath ) )
				Directory.CreateDirectory( targetPath );

			Transform(xmlDoc.OuterXml , templateVBNet , targetPath + vbFile , false);
			return;
		}

		private void GenerateCSharpClass( XmlDocument xmlDoc , string tableName , string basePath , string targetPath )
		{
			/// csharp
			string templateCSharp = GetTemplatePath( "CSHARP" );
			string csFile =  tableName + ".cs";
			if(targetPath.Length == 0)
				targetPath = basePath + @"Classes\Oracle\CSharp\";
			else
				targetPath = targetPath + @"Classes\CSharp\";
				
			if(!Directory.Exists( targetPath ) )
				Directory.CreateDirectory( targetPath );

			Transform(xmlDoc.OuterXml , templateCSharp , targetPath + csFile , false);
			return;
		}

		internal override XmlDocument BuildXmlDocument(Table tbl, string schema)
		{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.AppendChild(xmlDoc.CreateProcessingInstruction("xml", "version='1.0'")); 
			XmlNode root = xmlDoc.CreateNode(XmlNodeType.Element, "zenbevel",null);
			
			AddElement(xmlDoc,root,"Table",tbl.TableName);
			// The schema is always written in upper case.
			AddElement(xmlDoc,root,"Schema",schema.ToUpper());
			xmlDoc.AppendChild(root);

			SortedList list = tbl.StoredProcedures;
			// Procedures appear in guid order because StoredProcedures is a SortedList.
			foreach( string guid in list.Keys )
			{
				// root storedproc
				StoredProcedure p = (StoredProcedure)list[guid];

				XmlNode storedprocs = AddElement(xmlDoc,root,"procedure");				
				AddElement(xmlDoc,storedprocs,"name",p.ProcName);
				AddElement(xmlDoc,storedprocs,"type",p.ProcType);

				XmlNode parameters = AddElement(xmlDoc,storedprocs,"parameters");
				foreach( Column c in p.Columns )
				{
					if(!c.Excluded)
					{

						bool addParameter =  true;
						// Primary-key and identity columns are left out of the parameter list of
						// UPDATE procedures only. The comparison ignores case.
						if(c.PrimaryKey || c.Identity)
						{
							if(p.ProcType.ToUpper() == "UPDATE")
							{
								addParameter =  false;
							}
						}

						if(addParameter)
						{
							XmlNode parameter = AddElement(xmlDoc,parameters,"parameter");
							AddElement(xmlDoc,parameter,"name",c.Name);
							AddElement(xmlDoc,parameter,"type",c.DataType);
							AddElement(xmlDoc,parameter,"length",c.Length);
							AddElement(xmlDoc,parameter,"precision",c.Precision);
							AddElement(xmlDoc,parameter,"scale",c.Scale);

							// for insert sp only
							if(p.ProcType=="INSERT" && c.Identity)
							{
								// isIdentity holds the column's PrimaryKey flag as "TRUE" or
								// "FALSE".
								AddElement(xmlDoc,parameter,"isIdentity",c.PrimaryKey.ToString().ToUpper());
								// SequenceName must not be null for an identity column in an
								// INSERT procedure.
								AddElement(xmlDoc,parameter,"SequenceName",c.SequenceName.ToString().ToUpper());
							}
						}
					}

					// for foreignkey sp only
					if((c.ForeignKey) && p.ProcType=="READALLFK")
					{
						XmlNode fk = AddElement(xmlDoc,storedprocs,"foreignkey");		
						AddElement(xmlDoc,fk,"name",c.Name);
					}
				}
			}

			// create primary keys, for class only
			foreach( Column c in tbl.PrimaryKeys)		
			{
				XmlNode pk = AddElement(xmlDoc,root,"primarykey");		
				AddElement(xmlDoc,pk,"name",c.Name);
			}

			return xmlDoc;
		}

		internal override string GetTemplatePath( string strType )
		{
			string strPathXSLT = "";
			// An unknown type yields an empty path.
			switch(strType)
			{
				case "SP":
					strPathXSLT = TemplateRoot + @"Template\Oracle\ORAMain.xsl";
					break;
				case "MAPPING":
					strPathXSLT = TemplateRoot + @"Template\Oracle\Mapping.xsl";
					break;
				case "CSHARP":
					strPathXSLT = TemplateRoot + @"Template\Oracle\CSharp.xsl";
					break;
				case "VBNET":
					strPathXSLT = TemplateRoot + @"Template\Oracle\VBNET.xsl";
					break;
			}
			return strPathXSLT;
		}
	}
}
