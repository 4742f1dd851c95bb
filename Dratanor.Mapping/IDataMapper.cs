using System;
using System.Collections.Generic;
using System.Data;
using Dratanor.Common;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Dratanor.DataMapper.UnitTest")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ZenbeVel.SPGen.UnitTest")]

namespace Dratanor.Mapping
{
  /// <summary>
  /// Runs commands and maps their rows to objects; Create, Update and Delete are queued until Persist.
  /// </summary>
  public interface IDataMapper
  {
    IDataReader ExecuteReader(Criteria criteria);
    DataSet ExecuteDataSet(Criteria criteria);
    object ExecuteScalar(Criteria criteria);
    object Load(Type type, object key);
    IList<T> Find<T>(Criteria criteria);
    void Create(object record);
    void Update(object record);
    void Delete(Type type, object key);
    void Persist();
    void Persist(TimeSpan timeout);
  }

  /// <summary>
  /// Hands out data mappers.
  /// </summary>
  public sealed class DataManager
  {
    private static readonly DataManager sm_Instance = new DataManager();

    private DataManager()
    {
    }

    public static DataManager Instance
    {
      get { return sm_Instance; }
    }

    public IDataMapper Create()
    {
      return new DataMapper();
    }
  }
}
