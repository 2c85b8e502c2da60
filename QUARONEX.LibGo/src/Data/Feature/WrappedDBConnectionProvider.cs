/*
 * Base class for database connection providers. Each provider registers itself with
 * FeatureTableLoader, together with its priority, as soon as it is constructed.
 * GetFeatureTableInfoSource opens a connection only long enough to read the table names. It then
 * returns a source that reopens connections from the stored string when asked for table details.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Feature;

public abstract class WrappedDBConnectionProvider : IWrappedDBConnectionProvider, IFeatureTableLoaderProvider
{
  public abstract WrappedDBConnection OpenConnection(string connectionStr);

  public abstract void AddSupportedFileExtensions(KnownFileExtensions extensions);
  
  public abstract bool TryGetFullConnectionString(string partialConnectionString, out string fullConnectionString);

  public abstract FeatureTableLoader CreateLoader(string connection, string name, string query, SpecialColumnNames specialColumnNames, string filterWhereClause, DGeometry filterGeometry, WorkingUnitFilter workingUnitFilter, Setting<GeometryType> shapeTypeSetting, Setting<bool> zAwareSetting, Setting<ISpatRef> srcSpatRefSetting, OverrideColumnProperty[] overrideColumnProperties);

  public int Priority { get; }

  protected WrappedDBConnectionProvider(int priority) 
  {
    Priority = priority;
    // Registration runs in the base constructor, before any derived constructor body, so derived
    // fields are not yet set at that point.
    FeatureTableLoader.AddProvider(this);
  }

  public IFeatureTableInfoSource GetFeatureTableInfoSource(string connection)
  {
    using WrappedDBConnection conn = OpenConnection(connection);
    // A provider may return no connection; the caller then gets null.
    if (conn != null)
      return new DBFeatureTableInfoSource(conn);
    return null;
  }
}
