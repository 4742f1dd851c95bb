using System;
using System.Collections;
using System.Configuration;
using System.IO;
using System.Web;
using System.Xml;
using System.Xml.Serialization;
using Dratanor.Common;
using Dratanor.Configuration;

namespace Dratanor.Mapping
{
  /// <summary>
  /// CommandMappingLoader is used to load or fetch command mapping configuration data items.
  /// </summary>
  internal class CommandMappingLoader
  {
    /// <summary>
    /// These are static, shared by all callers, and overwritten by each call. buildMapping reads
    /// them while parsing, so one call at a time runs under syncRoot.
    /// </summary>
    static readonly object syncRoot = new object();
    static string sm_ContainerName = "";
    static string sm_ConfigSectionName = "";

    private const string ms_CommandsSectionName = "commands";


    static CommandDefinition commandMapping = null;
    static ClassMapping classMapping = null;
    static ClassMapping sub_classMapping = null;

    static Hashtable commandMappings = null;
    
    static Hashtable commandMapData = null;

    private CommandMappingLoader()
    {
    }

    /// <summary>
    /// Returns the command mapping with the given name, loading the configuration section when needed.
    /// </summary>
    /// <param name="commandName">The name of the command</param>
    /// <param name="applicationName">The application (container) name</param>
    /// <param name="sectionName">The configuration section name</param>
    /// <returns>The command mapping</returns>
    static internal CommandDefinition GetCommandMapping(string commandName, string applicationName, string sectionName)
    {
      lock (syncRoot)
      {
        // The names are stored before loading because buildMapping builds its cache key from them.
        sm_ContainerName = applicationName;
        sm_ConfigSectionName = sectionName;

        if (commandMapData != null)
        {
          // The cache key is the application name and section name joined, for example "App" and
          // "Sec" give "AppSec".
          commandMappings = (Hashtable)commandMapData[sm_ContainerName + sm_ConfigSectionName];
        }
        else
        {
          commandMapData = new Hashtable();
        }

        CommandDefinition mapping = null;

        if (commandMappings == null)
        {
          // Load the delegate
          Dratanor.Configuration.ConfigurationLoader.loadConfiguration(sm_ConfigSectionName, sm_ContainerName, ms_CommandsSectionName, new LoadXMLHandler(buildMapping));

          // commandMappings is still null if the handler never ran.
          if (commandMappings == null)
          {
            DratanorLogging.Instance.Log("getCommandMapping Error: No CommandMapping config data found.", DratanorLogging.LoggingType.ERROR);
            throw new MappingException("No command mapping config data found.");
          }
        }

        mapping = commandMappings[commandName] as CommandDefinition;

        if (mapping == null)
        {
          DratanorLogging.Instance.Log("commandMapping with name '" + commandName + "' not found.", DratanorLogging.LoggingType.ERROR);
          throw new MappingException("CommandMapping with name '" + commandName + "' not found.");
        }

        return mapping;
      }
    }

    /// <summary>
    /// Builds the command mappings from the configuration XML.
    /// </summary>
    /// <param name="xmlData">The configuration XML</param>
    static private void buildMapping(string xmlData)
    {
      bool is_commandText = false;
      string paramPrefix = null;

      XmlTextReader reader = new XmlTextReader(new StringReader(xmlData));
      // A null resolver means no external DTDs or entities are fetched while reading.
      reader.XmlResolver = null;
      reader.WhitespaceHandling = WhitespaceHandling.None;

      Hashtable command_mappings = new Hashtable();

      while (reader.Read())
      {
        switch (reader.NodeType)
        {
          case XmlNodeType.Element:
            switch (reader.LocalName)
            {
              case "commands":
                // The prefix is prepended to the names of later parameters. A null prefix adds
                // nothing.
                paramPrefix = reader.GetAttribute("parameterPrefix");
                break;
              case "command":
                commandMapping = new CommandDefinition();

                commandMapping.CommandName = reader.GetAttribute("name");
                // The type attribute is required, because Trim on a missing attribute throws
                // NullReferenceException.
                commandMapping.CommandType = reader.GetAttribute("type").Trim().ToUpper();

                if (reader.GetAttribute("returnType") != null)
                {
                  commandMapping.CommandReturnType = reader.GetAttribute("returnType").Trim().ToUpper();
                }

                if (reader.GetAttribute("cache") != null)
                {
                  // Cache is formatted as true,15,D
                  // "true,15,D" gives IsCache true, TimeSpan 15 and TimeType D. "true" alone gives
                  // TimeSpan -1 and TimeType H. Any first value other than FALSE turns caching on.
                  string[] set = reader.GetAttribute("cache").Split(new char[] { ',' });

                  commandMapping.IsCache = set[0].ToUpper() == "FALSE" ? false : true;
                  commandMapping.TimeSpan = set.Length > 1 && set[1] != string.Empty ? int.Parse(set[1]) : -1;		// number of time units
                  commandMapping.TimeType = set.Length > 2 && set[2] != string.Empty ? set[2].ToUpper() : "H";		// (S | M | H | D)
                }

                if (reader.GetAttribute("cacheDependency") != null)
                {
                  commandMapping.CacheDependency = reader.GetAttribute("cacheDependency");
                }
                break;
              case "commandtext":
                is_commandText = true;
                break;
              case "parameter":
                ParameterMapping parameter = new ParameterMapping();
                parameter.name = paramPrefix + reader.GetAttribute("name");
                parameter.field = reader.GetAttribute("fieldName");
                
                if (reader.GetAttribute("direction") != null)
                {
                  parameter.direction = reader.GetAttribute("direction").Trim().ToUpper();
                }
                
                if (reader.GetAttribute("dbType") != null)
                {
                  parameter.dbType = reader.GetAttribute("dbType").Trim().ToUpper();
                }
                
                if (reader.GetAttribute("size") != null)
                {
                  // int.Parse throws FormatException if size is not numeric.
                  parameter.size = int.Parse(reader.GetAttribute("size"));
                }
                
                if (reader.GetAttribute("objectType") != null)
                {
                  parameter.objType = reader.GetAttribute("objectType");
                }
                
                if (reader.GetAttribute("identity") != null)
                {
                  if (reader.GetAttribute("identity").ToUpper() == "TRUE")
                  {
                    parameter.identity = true;
                  }
                  else
                  {
                    parameter.identity = false;
                  }
                }

                commandMapping.AddParameter(parameter);

                break;
              case "class":
                classMapping = new ClassMapping();

                classMapping.ClassName = reader.GetAttribute("name");
                classMapping.ClassAssembly = reader.GetAttribute("assemblyName");

                if (reader.GetAttribute("pk") != null)
                {
                  classMapping.PrimaryKey = reader.GetAttribute("pk");
                }
                break;
              case "property":
                // Name for the class, column/fieldName, field type, subclass, pk from subclass, fk from root class, relationship,  lazyload/fetch
                // The type will always be there: Root || Subclass
                string sql_name = reader.GetAttribute("name");
                string sql_database_field = reader.GetAttribute("column");
                

                // Here are our data mapping parameters
                string sql_field_type = string.Empty;
                string sql_subclass_var = string.Empty;
                string sql_primary_key = string.Empty;
                string sql_foreign_key = string.Empty;
                string sql_relationship = string.Empty;
                bool lazyLoad = false;
                string sql_class_type = reader.GetAttribute("type");

                if (reader.GetAttribute("fieldType") != null)
                {
                  sql_field_type = reader.GetAttribute("fieldType");
                }

                if (reader.GetAttribute("subclass") != null)
                {
                  sql_subclass_var = reader.GetAttribute("subclass");
                }

                if (reader.GetAttribute("pk") != null)
                {
                  sql_primary_key = reader.GetAttribute("pk");
                }
                if (reader.GetAttribute("fk") != null)
                {
                  sql_foreign_key = reader.GetAttribute("fk");

                  // Because the datafield needs to be unique we replace it with the fk
                  // Assumes there is no Database specific stuff in the fk
                  sql_database_field = sql_foreign_key;

                }

                if (reader.GetAttribute("relationship") != null)
                {
                  sql_relationship = reader.GetAttribute("relationship");
                }

                if (reader.GetAttribute("lazyload") != null)
                {
                  string sql_lazy_load = reader.GetAttribute("lazyload");
                  if (sql_lazy_load.ToUpper() == "TRUE")
                  {
                    lazyLoad = true;
                  }
                }

                // Add the field map to the collection
                PropertyMapping fieldMap = new PropertyMapping(sql_name, sql_database_field, sql_field_type, sql_subclass_var, sql_primary_key, sql_foreign_key, sql_relationship, lazyLoad, sql_class_type);

                // SUBCLASS properties go to the most recent subclass element, so they must follow
                // it in the XML.
                if (sql_class_type != null && sql_class_type.ToUpper() == "SUBCLASS")
                {
                  sub_classMapping.AddClassField(fieldMap);
                }
                else
                {
                  classMapping.AddClassField(fieldMap);
                }
                break;
              case "subclass":
                sub_classMapping = new ClassMapping();

                sub_classMapping.ClassName = reader.GetAttribute("name");
                sub_classMapping.ClassAssembly = reader.GetAttribute("assemblyName");

                break;
              default:
                break;
            }
            break;
          case XmlNodeType.Text:
            if (is_commandText)
            {
              // Each text node inside commandtext overwrites CommandText, so only the last one is
              // kept.
              commandMapping.CommandText = reader.Value;
            }
            break;
          case XmlNodeType.EndElement:
            switch (reader.Name)
            {
              case "command":
                commandMapping.ClassMapping = classMapping;
                // Duplicate command names make Hashtable.Add throw ArgumentException.
                command_mappings.Add(commandMapping.CommandName, commandMapping);
                break;
              case "commandtext":
                is_commandText = false;
                break;
              case "class":
                // Register the root class mapping under its own class name
                classMapping.AddClassMapping(classMapping.ClassName, classMapping);
                break;
              case "subclass":
                // Just one, saved to root class name; key is class name value is maps
                classMapping.AddClassMapping(sub_classMapping.ClassName, sub_classMapping);
                break;
              default:
                break;
            }
            break;
          case XmlNodeType.Attribute:
            break;
        }
      }

      reader.Close();

      // Results are published only after the whole document has been parsed.
      commandMappings = command_mappings;

      // Belongs to the appdomain
      commandMapData.Add(sm_ContainerName + sm_ConfigSectionName, commandMappings);
    }

  }
}
