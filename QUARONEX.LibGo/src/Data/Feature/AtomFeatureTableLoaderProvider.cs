/*
 * Registers the Atom loader with the feature-table framework. It claims connection strings that
 * begin with "Atom:", ignoring case, and returns null for all others. It adds no file extensions
 * and does not complete partial connection strings, so Atom feeds are reached only through that
 * explicit prefix. Loaders it creates carry the full connection and the file path derived from it.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Feature;

public sealed class AtomFeatureTableLoaderProvider : IFeatureTableLoaderProvider
{
    #region Constructors

    /// <summary>
    /// Creates an AtomFeatureTableLoaderProvider
    /// </summary>
    /// <param name="priority"> Sets the Priority property (defaults to 397) </param>
    public AtomFeatureTableLoaderProvider(int priority = 397)
    {
        Priority = priority;
    }

    #endregion // Constructors

    #region Public properties

    /// <summary>
    /// Gets the priority: The lower the value, the sooner it will be used
    /// </summary>
    public int Priority { get; }

    #endregion // Public properties

    #region Public methods

    /// <inheritdoc/>
    public void AddSupportedFileExtensions(KnownFileExtensions extensions)
    {
    }

    /// <inheritdoc/>
    public bool TryGetFullConnectionString(string partialConnectionString, out string fullConnectionString)
    {
        // Reports no completion and hands the input back unchanged.
        fullConnectionString = partialConnectionString;
        return false;
    }

    /// <inheritdoc/>
    public IFeatureTableInfoSource? GetFeatureTableInfoSource(string connection)
    {
        // The info source keeps the full connection, prefix included, and strips it itself when
        // opening.
        return connection.StartsWith(AtomFeatureTableLoader.PrefixAtom, StringComparison.InvariantCultureIgnoreCase)
                   ? new AtomFeatureTableInfoSource(connection)
                   : null;
    }

    /// <inheritdoc/>
    public FeatureTableLoader? CreateLoader(
        string connection,
        string name,
        string? query,
        SpecialColumnNames? specialColumnNames,
        string? filterWhereClause,
        DGeometry? filterGeometry,
        WorkingUnitFilter? workingUnitFilter,
        Setting<GeometryType> shapeTypeSetting,
        Setting<bool> zAwareSetting,
        Setting<ISpatRef?> srcSpatRefSetting,
        OverrideColumnProperty[]? overrideColumnProperties
    )
    {
        // Query, filter and working-unit arguments are ignored, and the file path passed on is
        // null for remote feeds.
        return connection.StartsWith(AtomFeatureTableLoader.PrefixAtom, StringComparison.InvariantCultureIgnoreCase) 
                   ? new AtomFeatureTableLoader(connection,
                                                AtomFeatureTableInfoSource.ExtractFilePath(connection)!, name,
                                                specialColumnNames, shapeTypeSetting, zAwareSetting, srcSpatRefSetting, overrideColumnProperties) 
                   : null;
    }

    #endregion // Public methods
}
