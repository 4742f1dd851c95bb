/*
 * Runs ADO.NET commands through a provider factory and turns the rows of mapped commands into
 * objects. BuildCommand either looks a name up through CommandMappingLoader or runs the text it is
 * given. The Execute methods open a new connection on each call. Find rewrites the criteria to the
 * mapped command, reads rows through ReadRows, which may use the cache, and hands them to
 * ObjectFactory. Create, Update and Delete only add to the work list; Persist runs that list in
 * order in one transaction and empties it whether the work succeeds or fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Web.Caching;
using Dratanor.Common;

namespace Dratanor.Mapping
{
  /// <summary>
  /// The data mapper. The ADO.NET provider and connection string come from the connection string
  /// named "DataMapper" in the application's config; the mapping document from the app setting
  /// "commandMapping". Commands of a type are named after it: Customer.Load, Customer.Create,
  /// Customer.Update and Customer.Delete.
  /// </summary>
  internal class DataMapper : IDataMapper
  {
    /// <summary>
    /// Passed to the mapping loader on every lookup and used as the prefix of each cache key in
    /// ReadRows.
    /// </summary>
    private const string ApplicationName = "Dratanor.DataMapper";
    /// <summary>
    /// The app setting that names the mapping document, passed to the loader with each lookup.
    /// </summary>
    private const string SectionName = "commandMapping";

    /// <summary>
    /// Read once: under Mono, a secondary AppDomain loses its config once System.Web's cache starts.
    /// </summary>
    private static readonly ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings["DataMapper"];

    /// <summary>
    /// Set from the DataMapper connection string in the constructor; every OpenConnection uses it.
    /// </summary>
    private DbProviderFactory factory;
    private string connectionString;
    /// <summary>
    /// Queued work in order: { operation, record or type, key }.
    /// </summary>
    private ArrayList work = new ArrayList();

    public DataMapper()
    {
      // The static settings are read once for the type, so a missing entry makes every
      // construction throw, not just the first command.
      if (settings == null)
      {
        throw new MappingException("No connection string named DataMapper in the application's config.");
      }
      // DbProviderFactories.GetFactory throws if no provider with that invariant name is
      // registered.
      factory = DbProviderFactories.GetFactory(settings.ProviderName);
      connectionString = settings.ConnectionString;
    }

    #region commands

    private CommandDefinition GetMapping(string commandName)
    {
      return CommandMappingLoader.GetCommandMapping(commandName, ApplicationName, SectionName);
    }

    /// <summary>
    /// The mapping's type attribute (StoredProcedure, Text) as a CommandType.
    /// </summary>
    private static CommandType TypeOf(CommandDefinition mapping)
    {
      // The parse ignores case, so "storedprocedure" and "StoredProcedure" both work; a name that
      // is not a CommandType member makes Enum.Parse throw.
      return (CommandType)Enum.Parse(typeof(CommandType), mapping.CommandType, true);
    }

    private IDbConnection OpenConnection()
    {
      // Each call returns a new open connection, and the caller is responsible for closing it.
      IDbConnection conn = factory.CreateConnection();
      conn.ConnectionString = connectionString;
      conn.Open();
      return conn;
    }

    private static void AddParameter(IDbCommand cmd, string name, object value, string direction)
    {
      IDbDataParameter param = cmd.CreateParameter();
      param.ParameterName = name;
      // A null value is sent as DBNull.Value, the ADO.NET form of SQL NULL.
      param.Value = value == null ? DBNull.Value : value;
      // A null direction keeps the parameter's default, Input. Any other name, such as OUTPUT, is
      // parsed without regard to case.
      if (direction != null)
      {
        param.Direction = (ParameterDirection)Enum.Parse(typeof(ParameterDirection), direction, true);
      }
      cmd.Parameters.Add(param);
    }

    /// <summary>
    /// A criteria with a CommandType runs its CommandName as given; without one the name is looked up
    /// in the mapping.
    /// </summary>
    private IDbCommand BuildCommand(IDbConnection conn, Criteria criteria)
    {
      IDbCommand cmd = conn.CreateCommand();
      // 0 is not a CommandType member (Text is 1), so an unset CommandType marks a name that must
      // be looked up in the mapping.
      if (criteria.CommandType == 0)
      {
        CommandDefinition mapping = GetMapping(criteria.CommandName);
        cmd.CommandText = mapping.CommandText.Trim();
        cmd.CommandType = TypeOf(mapping);
      }
      else
      {
        cmd.CommandText = criteria.CommandName;
        cmd.CommandType = criteria.CommandType;
      }
      foreach (Parameter param in criteria.Parameters)
      {
        AddParameter(cmd, param.Name, param.DataValue, param.Direction);
      }
      return cmd;
    }

    public IDataReader ExecuteReader(Criteria criteria)
    {
      IDbConnection conn = OpenConnection();
      try
      {
        // With CloseConnection, the reader takes over the connection: disposing the reader closes
        // it, so the caller must dispose the reader.
        return BuildCommand(conn, criteria).ExecuteReader(CommandBehavior.CloseConnection);
      }
      catch (Exception ex)
      {
        // On failure no reader owns the connection, so it is closed here before the error is
        // logged and rethrown.
        conn.Close();
        DratanorLogging.Instance.Log("DataMapper::ExecuteReader error: " + ex.Message, DratanorLogging.LoggingType.ERROR);
        throw;
      }
    }

    public DataSet ExecuteDataSet(Criteria criteria)
    {
      using (IDbConnection conn = OpenConnection())
      {
        DbDataAdapter adapter = factory.CreateDataAdapter();
        adapter.SelectCommand = (DbCommand)BuildCommand(conn, criteria);
        DataSet ds = new DataSet();
        // Fill uses the connection already opened above; disposing it in the using block closes it
        // once the DataSet is filled.
        adapter.Fill(ds);
        return ds;
      }
    }

    public object ExecuteScalar(Criteria criteria)
    {
      using (IDbConnection conn = OpenConnection())
      {
        // The result is the first column of the first row, and the connection is disposed as soon
        // as it returns.
        return BuildCommand(conn, criteria).ExecuteScalar();
      }
    }

    #endregion

    #region objects

    /// <summary>
    /// Reads the rows of a mapped command as Hashtables of column name and value; NULL columns are
    /// left out. With cache="true,..." the rows are kept in Dratanor.Common.Cache until they expire.
    /// </summary>
    private IList ReadRows(CommandDefinition mapping, Criteria criteria)
    {
      // The key joins the command name with each parameter value in order. For example,
      // getCustomers with one parameter ALFKI gives Dratanor.DataMapper:getCustomers:ALFKI, and a
      // null value adds an empty part.
      string cacheKey = ApplicationName + ":" + mapping.CommandName;
      foreach (Parameter param in criteria.Parameters)
      {
        cacheKey += ":" + param.DataValue;
      }
      // Only commands mapped with caching consult the cache; all others always go to the database.
      if (mapping.IsCache && Dratanor.Common.Cache.GetCache(cacheKey) != null)
      {
        return (IList)Dratanor.Common.Cache.GetCache(cacheKey);
      }

      IList rows = new ArrayList();
      using (IDataReader reader = ExecuteReader(criteria))
      {
        while (reader.Read())
        {
          Hashtable row = new Hashtable();
          for (int i = 0; i < reader.FieldCount; i++)
          {
            // NULL columns are skipped, so the row lacks those keys instead of holding DBNull.
            if (!reader.IsDBNull(i))
            {
              row[reader.GetName(i)] = reader.GetValue(i);
            }
          }
          rows.Add(row);
        }
      }

      if (mapping.IsCache)
      {
        DateTime expires = System.Web.Caching.Cache.NoAbsoluteExpiration;
        // With TimeSpan at its default of -1 the rows never expire by time. Otherwise TimeType
        // picks the unit: cache="true,15,M" gives now plus 15 minutes, and an unknown unit counts
        // as hours.
        if (mapping.TimeSpan >= 0)
        {
          switch (mapping.TimeType)
          {
            case "S": expires = DateTime.Now.AddSeconds(mapping.TimeSpan); break;
            case "M": expires = DateTime.Now.AddMinutes(mapping.TimeSpan); break;
            case "D": expires = DateTime.Now.AddDays(mapping.TimeSpan); break;
            default: expires = DateTime.Now.AddHours(mapping.TimeSpan); break;
          }
        }
        // A CacheDependency on the named file removes the entry when that file changes.
        CacheDependency dependency = mapping.CacheDependency == null ? null : new CacheDependency(mapping.CacheDependency);
        Dratanor.Common.Cache.SetCache(cacheKey, rows, dependency, expires, System.Web.Caching.Cache.NoSlidingExpiration);
      }
      return rows;
    }

    public IList<T> Find<T>(Criteria criteria)
    {
      CommandDefinition mapping = GetMapping(criteria.CommandName);
      // The new criteria carries the mapped text and type, so BuildCommand runs it directly
      // instead of looking the name up again.
      Criteria mapped = new Criteria();
      mapped.CommandName = mapping.CommandText.Trim();
      mapped.CommandType = TypeOf(mapping);
      foreach (Parameter param in criteria.Parameters)
      {
        mapped.AddParameter(param);
      }
      try
      {
        // ReadRows gets the mapping for its cache settings and the rewritten criteria for the
        // command and its parameters.
        return ObjectFactory.Instance.BuildGroupedCollections<T>(ReadRows(mapping, mapped), mapping.ClassMapping);
      }
      finally
      {
        // Runs in finally, so ObjectFactory's cache is cleared whether building succeeds or
        // throws.
        ObjectFactory.Instance.ClearCache();
      }
    }

    public object Load(Type type, object key)
    {
      // type.Name is used, not FullName, so the command name carries no namespace: Customer gives
      // Customer.Load.
      CommandDefinition mapping = GetMapping(type.Name + ".Load");
      Criteria criteria = new Criteria();
      criteria.CommandName = mapping.CommandName;
      // Every parameter of the Load command receives the same key value.
      foreach (ParameterMapping param in mapping.Parameters)
      {
        criteria.AddParameter(param.name, key);
      }
      // Find<object> leaves the result type to the command's class mapping; the first object is
      // returned, or null when there are no rows.
      IList<object> found = Find<object>(criteria);
      return found.Count > 0 ? found[0] : null;
    }

    public void Create(object record)
    {
      // Only queued; nothing reaches the database until Persist.
      work.Add(new object[] { "Create", record, null });
    }

    public void Update(object record)
    {
      work.Add(new object[] { "Update", record, null });
    }

    public void Delete(Type type, object key)
    {
      // A Delete queues the type and the key, because there is no record to read values from.
      work.Add(new object[] { "Delete", type, key });
    }

    public void Persist()
    {
      // TimeSpan.Zero leaves every command at the provider's default timeout.
      Persist(TimeSpan.Zero);
    }

    /// <summary>
    /// Runs the queued work in order in one transaction. A non-zero timeout limits each command.
    /// Parameter values are read from the record's properties when it runs; a null value is sent as
    /// NULL, and an identity parameter of a Create is read back into the record.
    /// </summary>
    public void Persist(TimeSpan timeout)
    {
      using (IDbConnection conn = OpenConnection())
      {
        IDbTransaction transaction = conn.BeginTransaction();
        try
        {
          foreach (object[] item in work)
          {
            string operation = (string)item[0];
            // item[1] is a Type for a Delete and a record otherwise. The record's runtime type
            // names the command, for example Customer.Update.
            Type type = item[1] as Type ?? item[1].GetType();
            CommandDefinition mapping = GetMapping(type.Name + "." + operation);

            IDbCommand cmd = conn.CreateCommand();
            cmd.Transaction = transaction;
            cmd.CommandText = mapping.CommandText.Trim();
            cmd.CommandType = TypeOf(mapping);
            if (timeout > TimeSpan.Zero)
            {
              // The cast drops any fraction, so a 2.9 s timeout gives 2.
              cmd.CommandTimeout = (int)timeout.TotalSeconds;
            }

            foreach (ParameterMapping param in mapping.Parameters)
            {
              // A Delete sends its key to every parameter; the other operations read each
              // parameter's field property from the record.
              object value = item[2];
              if (operation != "Delete")
              {
                value = type.GetProperty(param.field).GetValue(item[1], null);
              }
              // An identity parameter of a Create becomes OUTPUT, so the value the database
              // assigns can be read back.
              string direction = param.identity && operation == "Create" ? "OUTPUT" : param.direction;
              AddParameter(cmd, param.name, value, direction);
              // The parameter just added is the last one in the collection.
              IDbDataParameter added = (IDbDataParameter)cmd.Parameters[cmd.Parameters.Count - 1];
              if (param.dbType != null)
              {
                added.DbType = (DbType)Enum.Parse(typeof(DbType), param.dbType, true);
              }
              if (param.size > 0)
              {
                added.Size = param.size;
              }
            }

            // Runs inside the transaction; any failure goes to the catch, which rolls back all the
            // queued work.
            cmd.ExecuteNonQuery();

            foreach (ParameterMapping param in mapping.Parameters)
            {
              // Output and input-output values that are not NULL are written back to the record,
              // converted to the property's type with Nullable unwrapped. For example, an identity
              // returned as decimal 7 becomes 7 in an int? property.
              IDbDataParameter result = (IDbDataParameter)cmd.Parameters[param.name];
              if (operation != "Delete" && result.Direction != ParameterDirection.Input && result.Value != DBNull.Value)
              {
                PropertyInfo pi = type.GetProperty(param.field);
                pi.SetValue(item[1], Convert.ChangeType(result.Value, Nullable.GetUnderlyingType(pi.PropertyType) ?? pi.PropertyType), null);
              }
            }
          }
          transaction.Commit();
        }
        catch (Exception ex)
        {
          transaction.Rollback();
          DratanorLogging.Instance.Log("DataMapper::Persist error: " + ex.Message, DratanorLogging.LoggingType.ERROR);
          throw;
        }
        finally
        {
          // The queue is emptied after either commit or rollback, so the next Persist does not run
          // a failed batch again.
          work.Clear();
        }
      }
    }

    #endregion
  }
}
