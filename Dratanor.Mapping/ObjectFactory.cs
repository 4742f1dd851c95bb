using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using System.Data.SqlTypes;
using Dratanor.Common;

namespace Dratanor.Mapping
{
  /// <summary>
  /// Object creation and manipulation for Dratanor.Mapping
  /// </summary>
  internal sealed class ObjectFactory
  {
    /// <summary>
    ///   Static instance of this class
    /// </summary>
    static private ObjectFactory sm_Instance = null;
    /// <summary>
    ///   Thread synchronization variable
    /// </summary>
    static private readonly object syncRoot = new Object();
    /// <summary>
    ///   <c>true</c>, skip loading the subclass; <c>false</c>, load the subclass
    /// </summary>
    private bool sf_ForceLoad = false;
    /// <summary>
    ///   A list of many-to-many objects already loaded
    /// </summary>
    private System.Collections.Hashtable ManyToMany = new Hashtable();

    /// <summary>
    ///   A private constructor to prevent clients from instantiating the object
    /// </summary>
    private ObjectFactory()
    {
    }

    /// <summary>
    ///   The singleton ObjectFactory instance.
    /// </summary>
    /// <remarks>The thread-safe and exception-safe singleton property accessor.</remarks>
    internal static ObjectFactory Instance
    {
      // Double-checked locking: every caller gets the same factory, so the ManyToMany table and
      // sf_ForceLoad are shared by all loads until ClearCache.
      get
      {
        // This first check skips the lock once the instance exists.
        if (sm_Instance == null)
        {
          // Only one thread at a time can enter this part of the code
          // Only one instance of the object can ever be created
          lock (syncRoot)
          {
            // A second check is needed because another thread may have created the instance while
            // this one waited for the lock.
            if (sm_Instance == null)
            {
              sm_Instance = new ObjectFactory();
            }
          }
        }
        return sm_Instance;
      }
    }

    #region private methods

    /// <summary>
    /// Builds a hashtable of the property mappings that are not subclasses of the main object.
    /// </summary>
    /// <param name="classMapping">The class map.</param>
    /// <returns>A hashtable of property mappings keyed by name</returns>
    private System.Collections.Hashtable BuildSubclassMapHash(ClassMapping classMapping)
    {
      // Only fields with an empty Subclass are kept. Hashtable.Add throws ArgumentException if two
      // such fields share a Name.
      System.Collections.Hashtable hashSubclassMap = new Hashtable();
      foreach (PropertyMapping fieldMap in classMapping.ClassFields)
      {
        if (fieldMap.Subclass == string.Empty)
        {
          hashSubclassMap.Add(fieldMap.Name, fieldMap);
        }
      }
      return hashSubclassMap;
    }

    /// <summary>
    ///   Builds an initialized top-level object and all children.
    /// </summary>
    /// <param name="classMaps">The rows of data for this object and its children.</param>
    /// <param name="classMapping">The class map that build this object.</param>
    /// <param name="subclassMaps">The subclass maps containing all namespaces.</param>
    /// <param name="top">The top-level object loading these children.</param>
    /// <param name="objectData">A hashtable of data fields to load into this object.</param>
    /// <returns>An initialized object</returns>
    internal object BuildObject(IList classMaps, ClassMapping classMapping, System.Collections.Hashtable subclassMaps, ref object top, System.Collections.Hashtable objectData)
    {
      PropertyInfo pi = null;
      Type t = null;
      object loadObject = null;

      try
      {
        // Create the instance from the mapped assembly and class.
        loadObject = Activator.CreateInstance(classMapping.ClassAssembly, classMapping.ClassName).Unwrap();

        // Grab the top level object in the hierarchy. This is the object that
        // we will return.
        if (top == null)
        {
          // top is passed by reference through the recursion. The first object created becomes
          // top, and every nested call sees that same object.
          top = loadObject;
        }

        // The type is resolved once and used for every property lookup on this object.
        t = loadObject.GetType();
        // Loop through the entire list of properties, which includes all subclasses
        foreach (PropertyMapping fieldMap in classMapping.ClassFields)
        {
          // Unpack the values
          string classType = fieldMap.ClassType;
          string propertyName = fieldMap.Property;
          string dataField = fieldMap.Name;
          string Subclass = fieldMap.Subclass;
          bool lazyLoad = fieldMap.LazyLoad;

          // We don't load subclasses when lazyLoad == true.
          // If subclass, build that list of objects.
          if (Subclass != string.Empty)
          {
            string primaryKey = fieldMap.PrimaryKey;
            string foreignKey = fieldMap.ForeignKey;
            string relationship = fieldMap.Relationship;

            // A many-to-many subclass is not loaded again inside its own load, which would recurse
            // without end.
            if (relationship.ToUpper() == "MANY-TO-MANY")
            {
              // The key is the loaded type's full name plus the subclass name. It stays in the
              // table while this subclass loads, so nested builds of the same type skip it.
              if (ManyToMany.ContainsKey(loadObject.GetType().FullName + Subclass))
              {
                // Only this field is skipped; the object's later fields are still set.
                continue;
              }
              else
              {
                ManyToMany.Add(loadObject.GetType().FullName + Subclass, true);
              }
            }

            // A ROOT field with lazyLoad set is always skipped. Any other field follows its own
            // lazyLoad flag.
            if (classType.ToUpper() == "ROOT" && lazyLoad != false)
            {
              sf_ForceLoad = true;
            }
            else
            {
              sf_ForceLoad = lazyLoad;

            }

            if (sf_ForceLoad == false)
            {
              IList arrayListSubclassMaps = null;

              // Determine the rows to load
              if (primaryKey != string.Empty)
              {
                // With a primary key, rows are reduced to one per change of key value in row
                // order.
                arrayListSubclassMaps = this.FilterDistinctByKey(classMaps, primaryKey);

              }
              else if (foreignKey != string.Empty)
              {
                // With a foreign key, the parent's value under this field's Name selects the child
                // rows whose foreign-key column matches it.
                object pk = objectData[dataField];
                arrayListSubclassMaps = this.FilterByValue(classMaps, foreignKey, pk);

              }
              else
              {
                // With neither key, every row in the group builds a child.
                arrayListSubclassMaps = classMaps;

              }

              IList subClassTarget = new ArrayList();
              object subClassObject = null;

              // The lookup is by subclass name. It must match the name under which the subclass
              // mapping was registered, or the recursive call gets a null mapping.
              ClassMapping sub_class_map = (ClassMapping)subclassMaps[Subclass];

              // Now, arrayListSubclassMaps is the filtered, finalized collection of data to build.

              // Call out to build all members of the collection.
              foreach (Hashtable subclassMap in arrayListSubclassMaps)
              {
                // The full classMaps is passed down, not the filtered rows, so nested filters run
                // over the whole group. top passes through unchanged.
                subClassObject = this.BuildObject(classMaps, sub_class_map, subclassMaps, ref top, subclassMap);

                // For one-to-one mapping we're done when the first object is loaded
                if (relationship.ToUpper() == "ONE-TO-ONE")
                {
                  // For ONE-TO-ONE only the first row's object is kept, and it is not added to the
                  // list.
                  break;
                }

                subClassTarget.Add(subClassObject);
              }

              pi = t.GetProperty(propertyName);

              if (pi != null)
              {
                // Special handling for ONE-TO-ONE relationship
                if (relationship.ToUpper() == "ONE-TO-ONE" && subClassObject != null)
                {
                  // ONE-TO-ONE sets the single object. Every other relationship sets the list,
                  // which may be empty.
                  pi.SetValue(loadObject, subClassObject, null);
                }
                else
                {
                  pi.SetValue(loadObject, subClassTarget, null);
                }
              }
              else
              {
                DratanorLogging.Instance.Log("ObjectFactory::buildObject error: Property " + propertyName + " not found", DratanorLogging.LoggingType.ERROR);
              }
            }
            // Loaded: the next object of this type gets its own many-to-many list.
            ManyToMany.Remove(loadObject.GetType().FullName + Subclass);
          }
          else
          {

            // Try to load the property. Property name must exist.
            pi = t.GetProperty(propertyName);

            if (pi != null)
            {
              // Look up the value for this property in the row data.
              object obj_var = objectData[fieldMap.Name];

              // The Hashtable indexer returns null for a missing column. The property then keeps
              // its default value.
              if (obj_var == null)
              {
                continue;
              }

              // Pick based type off of the string in the mapping value
              string strPropType = pi.PropertyType.ToString();

              // Nullables and other types required special handling
              string nullableType = fieldMap.FieldType;
              // When FieldType is set, the row value must already be that boxed Sql type.
              // Otherwise the cast throws and the outer catch logs it.
              if (nullableType != string.Empty)
              {
                object nullableVar = objectData[fieldMap.Name];
                switch (nullableType.ToLower())
                {
                  case "sqlstring":
                    SqlString sqlStrVar = (SqlString)nullableVar;
                    pi.SetValue(loadObject, sqlStrVar, null);
                    break;
                  case "sqlboolean":
                    SqlBoolean sqlBooleanVar = (SqlBoolean)nullableVar;
                    pi.SetValue(loadObject, sqlBooleanVar, null);
                    break;
                  case "sqldecimal":
                    SqlDecimal sqlDecimalVar = (SqlDecimal)nullableVar;
                    pi.SetValue(loadObject, sqlDecimalVar, null);
                    break;
                  case "sqldouble":
                    SqlDouble sqlDoubleVar = (SqlDouble)nullableVar;
                    pi.SetValue(loadObject, sqlDoubleVar, null);
                    break;
                  case "sqlint16":
                    SqlInt16 sqlInt16Var = (SqlInt16)nullableVar;
                    pi.SetValue(loadObject, sqlInt16Var, null);
                    break;
                  case "sqlint32":
                    SqlInt32 sqlInt32Var = (SqlInt32)nullableVar;
                    pi.SetValue(loadObject, sqlInt32Var, null);
                    break;
                  case "sqlint64":
                    SqlInt64 sqlInt64Var = (SqlInt64)nullableVar;
                    pi.SetValue(loadObject, sqlInt64Var, null);
                    break;
                  case "sqldatetime":
                    SqlDateTime sqlDateTimeVar = (SqlDateTime)nullableVar;
                    pi.SetValue(loadObject, sqlDateTimeVar, null);
                    break;
                  default:
                    // An unknown FieldType throws here. The catch below logs it and raises a
                    // MappingException.
                    throw new Exception("Invalid SqlDateType specified: " + nullableType);
                }
                continue;
              }

              // Take the object we fetched as a variant and pass it on to the property as type, expected type.
              switch (strPropType)
              {
                case "System.Int16":
                  // Numeric values go through ToString and Parse, so the row value's text must
                  // parse in the current culture. For example, "12.0" into an Int32 throws
                  // FormatException.
                  pi.SetValue(loadObject, short.Parse(objectData[fieldMap.Name].ToString()), null);
                  break;
                case "System.Int32":
                  pi.SetValue(loadObject, int.Parse(objectData[fieldMap.Name].ToString()), null);
                  break;
                case "System.Int64":
                  pi.SetValue(loadObject, long.Parse(objectData[fieldMap.Name].ToString()), null);
                  break;
                case "System.Single":
                  pi.SetValue(loadObject, float.Parse(objectData[fieldMap.Name].ToString()), null);
                  break;
                case "System.Double":
                  pi.SetValue(loadObject, double.Parse(objectData[fieldMap.Name].ToString()), null);
                  break;
                case "System.Decimal":
                  pi.SetValue(loadObject, decimal.Parse(objectData[fieldMap.Name].ToString()), null);
                  break;
                default:
                  //The type didn't match any of the predefined types, so we're assuming the user
                  //created their own type. We will silently attempt to use the native type, or
                  //it will throw an exception if it's a type mismatch.
                  pi.SetValue(loadObject, objectData[fieldMap.Name], null);
                  break;
              }
            }
            else
            {
              DratanorLogging.Instance.Log("ObjectFactory::buildObject error: Property " + propertyName + " not found", DratanorLogging.LoggingType.ERROR);
            }
          }
        }
      }
      catch (Exception ex)
      {
        // Every error is logged and raised, so no partly filled object reaches the results.
        DratanorLogging.Instance.Log("ObjectFactory::buildObject error: " + ex.Message, DratanorLogging.LoggingType.ERROR);
        throw new MappingException("ObjectFactory::buildObject error: " + ex.Message);
      }

      return loadObject;
    }

    /// <summary>
    /// Returns a subset of a table's rows that have the datafield and value specified.
    /// (doesn't hit the database).
    /// </summary>
    /// <param name="readData">IList of rows.</param>
    /// <param name="dataField">Datafield containing the value you want to match.</param>
    /// <param name="value">The value to match.</param>
    /// <returns>An IList of matched rows.</returns>
    internal IList FilterByValue(IList readData, string dataField, object value)
    {
      IList filterTransportData = new ArrayList();

      // Every row must be a Hashtable, or the foreach cast throws InvalidCastException.
      foreach (Hashtable data in readData)
      {
        IDictionaryEnumerator de = data.GetEnumerator();

        while (de.MoveNext())
        {
          if (de.Key.ToString() == dataField)
          {
            // Values are compared by their string form, so an int 5 and the string "5" match.
            if (de.Value.ToString() != value.ToString())
            {
              break;
            }
            else
            {
              filterTransportData.Add(data);
            }
            break;
          }
        }
      }
      return filterTransportData;
    }

    /// <summary>
    ///   Retrieves a subset of rows from a resultset whose value in the datafield differs from the previous row's.
    /// </summary>
    /// <param name="readData">The resultset to filter.</param>
    /// <param name="dataField">The datafield to filter on.</param>
    /// <returns>A subset of the rows filtered.</returns>
    internal IList FilterDistinctByKey(IList readData, string dataField)
    {
      IList filterTransportData = new ArrayList();
      string firstValueFound = string.Empty;

      foreach (Hashtable data in readData)
      {
        IDictionaryEnumerator de = data.GetEnumerator();

        while (de.MoveNext())
        {
          if (de.Key.ToString() == dataField)
          {

            // Only adjacent repeats are dropped. Key values 1,1,2,1 yield the rows for 1, 2 and 1,
            // so rows must arrive sorted by the key.
            if (firstValueFound != de.Value.ToString())
            {
              firstValueFound = de.Value.ToString();
              filterTransportData.Add(data);
            }
            break;
          }
        }
      }
      return filterTransportData;
    }

    /// <summary>
    /// Groups rows by datafield column(s).
    /// </summary>
    /// <param name="readData">The IList of rows to group.</param>
    /// <param name="dataField">The column(s) to group by.</param>
    /// <returns>An IList of grouped rows.</returns>
    /// <remarks>
    ///   <see cref="System.Collections.IList" />
    /// </remarks>
    internal IList GroupRowsByKey(IList readData, string dataField)
    {
      IList filterTransportData = new ArrayList();
      IList filterResultData = new ArrayList();

      string firstValueFound = string.Empty;

      // count counts rows, so only the first row's key value seeds the first group.
      int count = 0;

      foreach (Hashtable data in readData)
      {
        count++;
        IDictionaryEnumerator de = data.GetEnumerator();

        while (de.MoveNext())
        {
          if (de.Key.ToString() == dataField)
          {
            // On the first pass, we don't know what the first value will be, so we need to grab it
            if (count == 1)
            {
              firstValueFound = de.Value.ToString();
            }

            // Groups are contiguous runs. Key values A,A,B,A give [A,A], [B], [A], so rows must be
            // sorted by the key to get one group per key.
            if (firstValueFound == de.Value.ToString())
            {
              filterResultData.Add(data);
            }
            else
            {
              // Clone (objects (ArrayList)) cast (to IList) variable to avoid boxing errors.
              IList arrayList = (IList)((ArrayList)filterResultData).Clone();

              // Add list of IList rows to IList
              filterTransportData.Add(arrayList);

              // Clear the IList result container for the next row
              filterResultData.Clear();

              // Set the first value to the new group's value
              firstValueFound = de.Value.ToString();

              // Add the new IList
              filterResultData.Add(data);

            }
          }
        }
      }

      // Here's the last result
      if (filterResultData.Count > 0)
      {
        // The final group is added without a clone because the list is not reused after the loop.
        filterTransportData.Add(filterResultData);
      }

      return filterTransportData;
    }

    /// <summary>
    /// Factory method to create a collection of objects with data from <c>objectData</c>.
    /// </summary>
    /// <typeparam name="T">The type of objects to create within this generic collection</typeparam>
    /// <param name="objectData">The object data</param>
    /// <param name="classMapping">The class mapping</param>
    /// <returns>A collection of objects filled with data</returns>
    internal IList<T> GetCollections<T>(IList objectData, ClassMapping classMapping)
    {
      // One object is built per row with no subclass handling. Unlike BuildObject, any mapping
      // error here propagates as a MappingException.
      IList<T> results = new List<T>();

      object obj = null;
      Type t = null;
      PropertyInfo pi = null;

      // Loop through all the result rows
      foreach (Hashtable element in objectData)
      {
        // Make sure the we created the object
        obj = Activator.CreateInstance(classMapping.ClassAssembly, classMapping.ClassName).Unwrap();

        // The type is taken from the first row's object, which assumes every row maps to the same
        // class.
        if (t == null)
        {
          t = obj.GetType();
        }

        try
        {

          // Loop through the entire list of properties, which includes all subclasses
          foreach (PropertyMapping fieldMap in classMapping.ClassFields)
          {

            // Unpack the values
            string propertyName = fieldMap.Property;
            string dataField = fieldMap.Name;

            if (propertyName != null)
            {
              // GetProperty returns null for an unknown name. Reading PropertyType on that null
              // throws, and the catch rethrows it as MappingException.
              pi = t.GetProperty(propertyName);

              // Pick based off of the string in the mapping value
              string strPropType = pi.PropertyType.ToString();

              // Nullables and other types required special handling
              string nullableType = fieldMap.FieldType;
              if (nullableType != string.Empty)
              {
                object nullableVar = element[dataField];
                switch (nullableType.ToLower())
                {
                  case "sqlstring":
                    SqlString sqlStrVar = (SqlString)nullableVar;
                    pi.SetValue(obj, sqlStrVar, null);
                    break;
                  case "sqlboolean":
                    SqlBoolean sqlBooleanVar = (SqlBoolean)nullableVar;
                    pi.SetValue(obj, sqlBooleanVar, null);
                    break;
                  case "sqldecimal":
                    SqlDecimal sqlDecimalVar = (SqlDecimal)nullableVar;
                    pi.SetValue(obj, sqlDecimalVar, null);
                    break;
                  case "sqldouble":
                    SqlDouble sqlDoubleVar = (SqlDouble)nullableVar;
                    pi.SetValue(obj, sqlDoubleVar, null);
                    break;
                  case "sqlint16":
                    SqlInt16 sqlInt16Var = (SqlInt16)nullableVar;
                    pi.SetValue(obj, sqlInt16Var, null);
                    break;
                  case "sqlint32":
                    SqlInt32 sqlInt32Var = (SqlInt32)nullableVar;
                    pi.SetValue(obj, sqlInt32Var, null);
                    break;
                  case "sqlint64":
                    SqlInt64 sqlInt64Var = (SqlInt64)nullableVar;
                    pi.SetValue(obj, sqlInt64Var, null);
                    break;
                  case "sqldatetime":
                    SqlDateTime sqlDateTimeVar = (SqlDateTime)nullableVar;
                    pi.SetValue(obj, sqlDateTimeVar, null);
                    break;
                  default:
                    throw new Exception("Invalid SqlDateType specified: " + nullableType);
                }
                continue;
              }

              // Take the object we fetched as a variant and pass it on to the property as type, expected type.
              switch (strPropType)
              {
                case "System.Int16":
                  pi.SetValue(obj, short.Parse(element[dataField].ToString()), null);
                  break;
                case "System.Int32":
                  pi.SetValue(obj, int.Parse(element[dataField].ToString()), null);
                  break;
                case "System.Int64":
                  pi.SetValue(obj, long.Parse(element[dataField].ToString()), null);
                  break;
                case "System.Single":
                  pi.SetValue(obj, float.Parse(element[dataField].ToString()), null);
                  break;
                case "System.Double":
                  pi.SetValue(obj, double.Parse(element[dataField].ToString()), null);
                  break;
                case "System.Decimal":
                  pi.SetValue(obj, decimal.Parse(element[dataField].ToString()), null);
                  break;
                default:
                  pi.SetValue(obj, element[dataField], null);
                  break;
              }
            }
          }
        }
        catch (Exception ex)
        {
          //This means it couldn't find the property name; most likely a spelling, or a type mismatch
          DratanorLogging.Instance.Log(" ObjectFactory::getCollections::ERROR:: " + ex.Message, DratanorLogging.LoggingType.ERROR);
          throw new MappingException(" ObjectFactory::getCollections::ERROR:: " + ex.Message);
        }

        // The created class must be assignable to T, or this cast throws InvalidCastException.
        results.Add((T)obj);
      }

      return results;
    }

    #endregion

    #region public methods

    /// <summary>
    /// Loads a collection of objects of a given type.
    /// </summary>
    /// <typeparam name="T">The type of objects to load</typeparam>
    /// <param name="objectData">The data to load the objects with</param>
    /// <param name="classMapping">The class mapping information</param>
    /// <returns>A collection of objects with properties loaded</returns>
    internal IList<T> BuildGroupedCollections<T>(IList objectData, ClassMapping classMapping)
    {
      // With no primary key, each row becomes one flat object.
      if (classMapping.PrimaryKey == null)
      {
        return this.GetCollections<T>(objectData, classMapping);
      }

      IList<T> results = new List<T>();

      // Group the rows by the primary key; each group builds one parent object
      IList group_by = this.GroupRowsByKey(objectData, classMapping.PrimaryKey);

      object current_object = null;

      // By reference we get back the parent object, and an individual child object will be mapped to that parent
      foreach (IList group in group_by)
      {
        // The reset is needed so each group's first built object becomes that group's top, not the
        // previous group's.
        current_object = null;  // start with no parent

        // Given the subset of data to load, this is the first object in the group, which is the parent
        this.BuildObject(group, classMapping, classMapping.ClassMappings, ref current_object, (Hashtable)group[0]);

        // BuildObject's return value is ignored. The result is top, the object built from the
        // group's first row.
        results.Add((T)current_object);
      }

      return results;
    }

    // Tear down the structure so it can be rebuilt
    internal void ClearCache()
    {
      // Without this, a many-to-many subclass whose load failed is skipped on every later build.
      ManyToMany.Clear();
    }

    #endregion
  }
}
