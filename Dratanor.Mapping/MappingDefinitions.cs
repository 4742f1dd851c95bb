using System;
using System.Collections;

namespace Dratanor.Mapping
{
  /// <summary>
  /// One command of the mapping document: its text, type, parameters, caching and class mapping.
  /// </summary>
  internal class CommandDefinition
  {
    public string CommandName;
    public string CommandType;
    public string CommandReturnType;
    public string CommandText;
    public bool IsCache = false;
    /// <summary>
    /// Number of TimeType units (S | M | H | D) a cached result lives; -1 keeps it until removed.
    /// </summary>
    public int TimeSpan = -1;
    public string TimeType = "H";
    public string CacheDependency;
    public ClassMapping ClassMapping;
    public IList Parameters = new ArrayList();

    public void AddParameter(ParameterMapping parameter)
    {
      Parameters.Add(parameter);
    }
  }

  /// <summary>
  /// A command parameter; field names the object property that gives its value.
  /// </summary>
  internal class ParameterMapping
  {
    public string name;
    public string field;
    public string direction = "INPUT";
    public string dbType;
    public int size;
    public string objType;
    public bool identity;
  }

  /// <summary>
  /// The class a command builds, its fields and the class mappings of its subclasses.
  /// </summary>
  internal class ClassMapping
  {
    public string ClassName;
    public string ClassAssembly;
    public string PrimaryKey;
    public IList ClassFields = new ArrayList();
    public Hashtable ClassMappings = new Hashtable();

    public void AddClassField(PropertyMapping fieldMap)
    {
      ClassFields.Add(fieldMap);
    }

    public void AddClassMapping(string className, ClassMapping classMapping)
    {
      ClassMappings[className] = classMapping;
    }
  }

  /// <summary>
  /// Maps a data field (Name) to an object property, or a property to a subclass collection.
  /// </summary>
  internal class PropertyMapping
  {
    public string Name;
    public string Property;
    public string FieldType;
    public string Subclass;
    public string PrimaryKey;
    public string ForeignKey;
    public string Relationship;
    public bool LazyLoad;
    public string ClassType;

    public PropertyMapping(string property, string name, string fieldType, string subclass, string primaryKey, string foreignKey, string relationship, bool lazyLoad, string classType)
    {
      Property = property;
      Name = name;
      FieldType = fieldType;
      Subclass = subclass;
      PrimaryKey = primaryKey;
      ForeignKey = foreignKey;
      Relationship = relationship;
      LazyLoad = lazyLoad;
      ClassType = classType;
    }
  }

  /// <summary>
  /// Raised when a command mapping is missing or cannot be applied.
  /// </summary>
  [Serializable]
  public class MappingException : Exception
  {
    public MappingException(string message) : base(message)
    {
    }
  }
}
