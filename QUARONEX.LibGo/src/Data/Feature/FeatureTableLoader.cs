/*
 * Keeps a static registry of providers that turn a connection string into a concrete loader, and
 * defines the loader base: connection, name, query, filters and settings, plus opening, sharing
 * and creating of feature tables. The static lookups walk the providers array in order and take
 * the first answer. Instances are fixed after construction except for FilterGeometry and the two
 * check flags, and subclasses supply the open and create internals and the adjusted copies.
 * Definitions round-trip through XML: ExportToXml writes a CreationInfo node that names a type,
 * and ImportLoaderFromNode finds that type's static ImportFromXml by reflection, which by default
 * reads the node back with ImportInfoFromXml and goes through CreateLoader again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Reflection;
using System.Xml;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Data.Feature;

/// <summary>
/// Describes how a feature table is opened or created (connection, table name or query, filters
/// and settings) and holds the registry of providers that turn a connection into a loader.
/// </summary>
public abstract class FeatureTableLoader
{
	#region Providers

	/// <summary>
	/// Built-in providers; lower Priority values are tried first once AddProvider sorts the list.
	/// </summary>
	private static IFeatureTableLoaderProvider[] providers = new IFeatureTableLoaderProvider[] {
		new AtomFeatureTableLoaderProvider(),
		new EOLiFeatureTableLoaderProvider()
	};

	/// <summary>
	/// Stays null until SetGpxDatasetCreator is called; CreateNewGpxDataset throws while it is
	/// null.
	/// </summary>
	private static IGpxDatasetCreator gpxDatasetCreator;

	private static readonly Encryption ConnectionEncryption = new Encryption(new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });

	/// <summary>
	/// Keeps one provider per concrete type (a new instance replaces the old one), sorted by
	/// Priority. The array is swapped in whole, so running loops keep the old list.
	/// </summary>
	public static void AddProvider(IFeatureTableLoaderProvider provider)
	{
		// A null provider is ignored without an error.
		if (provider == null)
			return;

		// Matching is on the exact runtime type, so an instance of a subclass of a registered
		// provider is added next to it instead of replacing it.
		Type type = provider.GetType();
		List<IFeatureTableLoaderProvider> list = new List<IFeatureTableLoaderProvider>(providers);
		bool found = false;
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].GetType() == type)
			{
				// The replacement takes the old entry's place in the list before sorting.
				list[i] = provider;
				found = true;
				break;
			}
		}
		if (!found)
		{
			list.Add(provider);
		}
		// List.Sort is not stable, so providers with equal Priority can end up in either order.
		list.Sort((a, b) => a.Priority.CompareTo(b.Priority));
		providers = list.ToArray();
	}

	/// <summary>
	/// Returns the loader of the first provider that accepts the connection.
	/// </summary>
	public static FeatureTableLoader CreateLoader(string connection, string name = null, string query = null, SpecialColumnNames overwriteSpecialColumnNames = null,
		string filterWhereClause = null, DGeometry env = null, WorkingUnitFilter workingUnitFilter = null,
		Setting<GeometryType> shapeTypeSetting = default, Setting<bool> zAwareSetting = default, Setting<ISpatRef> srcSpatRefSetting = default,
		OverrideColumnProperty[] overrideColumnProperties = null)
	{
		// The first non-null loader wins, so among providers that accept the same connection the
		// lowest Priority decides.
		foreach (var provider in providers)
		{
			var loader = provider.CreateLoader(connection, name, query, overwriteSpecialColumnNames, filterWhereClause, env, workingUnitFilter,
				shapeTypeSetting, zAwareSetting, srcSpatRefSetting, overrideColumnProperties);
			if (loader != null)
				return loader;
		}
		// Unlike GetFeatureTableInfoSource, a connection that no provider accepts is an error
		// here, not a null result.
		throw new NotSupportedException($"No feature table provider can open '{connection}'.");
	}

	/// <summary>
	/// The caller's extra extensions go in first, then every provider adds its own to the same
	/// collection.
	/// </summary>
	public static KnownFileExtensions GetSupportedFileExtensions(params KnownFileExtension[] additionalExtensions)
	{
		var extensions = new KnownFileExtensions();
		foreach (var extension in additionalExtensions)
		{
			extensions.Add(extension);
		}
		foreach (var provider in providers)
		{
			provider.AddSupportedFileExtensions(extensions);
		}
		return extensions;
	}

	/// <summary>
	/// Returns null when no provider knows the connection.
	/// </summary>
	public static IFeatureTableInfoSource GetFeatureTableInfoSource(string connection)
	{
		foreach (var provider in providers)
		{
			var source = provider.GetFeatureTableInfoSource(connection);
			if (source != null)
				return source;
		}
		return null;
	}

	public static bool TryGetFullConnectionString(string partialConnectionString, out string fullConnectionString)
	{
		foreach (var provider in providers)
		{
			if (provider.TryGetFullConnectionString(partialConnectionString, out fullConnectionString))
				return true;
		}
		// On failure the input is passed back unchanged, so callers can use the out value whether
		// or not a provider recognised it.
		fullConnectionString = partialConnectionString;
		return false;
	}

	/// <summary>
	/// Keeps the creator with the lowest Priority value.
	/// </summary>
	public static void SetGpxDatasetCreator(IGpxDatasetCreator creator)
	{
		// The <= lets a later creator with an equal Priority replace the earlier one; for example,
		// with a creator of Priority 5 registered, another of Priority 5 replaces it and one of
		// Priority 7 is ignored.
		if (creator != null && (gpxDatasetCreator == null || creator.Priority <= gpxDatasetCreator.Priority))
		{
			gpxDatasetCreator = creator;
		}
	}

	public static void CreateNewGpxDataset(string filePath, ISpatRef destSpatRef, IEnumerable<FeatureRow> waypoints, IEnumerable<FeatureRow> tracks, IEnumerable<FeatureRow> routes)
	{
		if (gpxDatasetCreator == null)
			throw new NotSupportedException("No GPX dataset creator is registered.");
		gpxDatasetCreator.CreateNewGpxDataset(filePath, destSpatRef, waypoints, tracks, routes);
	}

	public static string EncryptConnection(string connection) => ConnectionEncryption.EncryptString(connection);

	#endregion

	#region Instance

	public string Connection { get; }

	public string FilePath { get; }

	/// <summary>
	/// Without a name the file name of the path is used.
	/// </summary>
	public string Name { get; }

	public string Query { get; }

	public SpecialColumnNames SpecialColumnNames { get; }

	public string FilterWhereClause { get; }

	/// <summary>
	/// FeatureTable replaces it by the filter in its source spatial reference on initialization.
	/// </summary>
	public DGeometry FilterGeometry { get; set; }

	public WorkingUnitFilter WorkingUnitFilter { get; }

	public Setting<GeometryType> ShapeTypeSetting { get; }

	public Setting<bool> ZAwareSetting { get; }

	public Setting<ISpatRef> SrcSpatRefSetting { get; }

	public OverrideColumnProperty[] OverrideColumnProperties { get; }

	public bool CheckForSourceLookUpTables { get; set; } = true;

	public bool CheckForSourceDefaultValues { get; set; } = true;

	public abstract bool IsTempFeatureTable { get; }

	public abstract bool SupportsFilterWhereClause { get; }

	public abstract bool SupportsFilterGeometry { get; }

	protected FeatureTableLoader(string connection, string filePath, string name, string query, SpecialColumnNames specialColumnNames, string filterWhereClause,
		DGeometry filterGeometry, WorkingUnitFilter workingUnitFilter, Setting<GeometryType> shapeTypeSetting, Setting<bool> zAwareSetting,
		Setting<ISpatRef> srcSpatRefSetting, OverrideColumnProperty[] overrideColumnProperties)
	{
		Connection = connection;
		FilePath = filePath;
		// For example, a null name with file path "roads.shp" gives "roads"; with both name and
		// file path null, Name stays null.
		Name = name ?? (filePath != null ? Path.GetFileNameWithoutExtension(filePath) : null);
		Query = query;
		SpecialColumnNames = specialColumnNames;
		FilterWhereClause = filterWhereClause;
		FilterGeometry = filterGeometry;
		WorkingUnitFilter = workingUnitFilter;
		ShapeTypeSetting = shapeTypeSetting;
		ZAwareSetting = zAwareSetting;
		SrcSpatRefSetting = srcSpatRefSetting;
		OverrideColumnProperties = overrideColumnProperties;
	}

	/// <summary>
	/// Identifies the source (connection, table and query); the cache of opened tables uses it.
	/// </summary>
	public string Key => Connection + "||" + Name + "||" + Query;

	/// <summary>
	/// The whole exported definition, filters and settings included.
	/// </summary>
	public string GetFullKey() => ExportToXml(new ExportImportSettings(null), new XmlDocument()).OuterXml;

	/// <summary>
	/// Returns a copy of this loader that uses another connection; each subclass builds it.
	/// </summary>
	public abstract FeatureTableLoader GetWithAdjustedConnection(string adjustedConnection);

	/// <summary>
	/// The three adjusted copies throw by default; only subclasses that override them support
	/// changing that filter.
	/// </summary>
	public virtual FeatureTableLoader GetWithAdjustedFilterGeometry(DGeometry newFilterGeometry) => throw new NotSupportedException();

	public virtual FeatureTableLoader GetWithAdjustedWhereClause(string newFilterWhereClause) => throw new NotSupportedException();

	public virtual FeatureTableLoader GetWithAdjustedWorkingUnitFilter(WorkingUnitFilter newWorkingUnitFilter) => throw new NotSupportedException();

	public FeatureTable OpenExisting(ProcessInfo processInfo, ISpatRef destSpatRef = null, ICoordTransform fwTransform = null, ICoordTransform bwTransform = null)
		=> OpenExistingInternal(processInfo, destSpatRef, fwTransform, bwTransform);

	protected abstract FeatureTable OpenExistingInternal(ProcessInfo processInfo, ISpatRef destSpatRef, ICoordTransform fwTransform, ICoordTransform bwTransform);

	/// <summary>
	/// Without custom transforms a table of the cache opened by an equal loader is shared.
	/// </summary>
	public SharedUsage<FeatureTable> OpenExistingShared(ProcessInfo processInfo, OpenedFeatureTablesCache featureTableCache, ISpatRef defaultSrcSpatRef = null,
		ICoordTransform forwardTransform = null, ICoordTransform backwardTransform = null)
	{
		// Any custom transform skips the cache, so the table is opened freshly through
		// OpenExistingSharedInternal.
		if (forwardTransform == null && backwardTransform == null &&
			featureTableCache.TryGetOpenedFeatureTable(this, defaultSrcSpatRef, out SharedUsage<FeatureTable> usage))
		{
			return usage;
		}
		// On a cache miss, the default internal opens a new table and hands it to the cache with
		// MakeShared.
		return OpenExistingSharedInternal(processInfo, featureTableCache, defaultSrcSpatRef, forwardTransform, backwardTransform);
	}

	/// <summary>
	/// Receives OpenExistingShared's defaultSrcSpatRef in its destSpatRef parameter and passes it
	/// on to OpenExistingInternal in that position unchanged.
	/// </summary>
	protected virtual SharedUsage<FeatureTable> OpenExistingSharedInternal(ProcessInfo processInfo, OpenedFeatureTablesCache cache, ISpatRef destSpatRef,
		ICoordTransform fwTransform, ICoordTransform bwTransform)
		=> cache.MakeShared(OpenExistingInternal(processInfo, destSpatRef, fwTransform, bwTransform));

	/// <summary>
	/// The columns are copied into a new list for the provider; this overload discards the field
	/// mapping and passes no creation options.
	/// </summary>
	public FeatureTable CreateNew(GeometryType geometryType, bool zAware, IEnumerable<DataColumn> columns, ISpatRef srcSpatRef = null, ISpatRef destSpatRef = null)
		=> CreateNewInternal(geometryType, zAware, new List<DataColumn>(columns), srcSpatRef, destSpatRef, out _, null);

	/// <summary>
	/// fieldMapping maps the provider's field names to the given column names where they differ.
	/// </summary>
	public FeatureTable CreateNew(GeometryType geometryType, bool zAware, IEnumerable<DataColumn> columns, ISpatRef srcSpatRef, ISpatRef destSpatRef,
		out Dictionary<string, string> fieldMapping, FeatureTableCreationOptions creationOptions = null)
		=> CreateNewInternal(geometryType, zAware, new List<DataColumn>(columns), srcSpatRef, destSpatRef, out fieldMapping, creationOptions);

	/// <summary>
	/// Loaders that cannot create tables keep this default, so CreateNew throws for them.
	/// </summary>
	protected virtual FeatureTable CreateNewInternal(GeometryType geoType, bool zAware, List<DataColumn> fields, ISpatRef srcSpatRef, ISpatRef destSpatRef,
		out Dictionary<string, string> fieldMapping, FeatureTableCreationOptions creationOptions)
		=> throw new NotSupportedException($"'{Connection}' cannot be created by {GetType().Name}.");

	/// <summary>
	/// The filter geometry in the given spatial reference.
	/// </summary>
	public DGeometry GetFilterGeometry(ISpatRef srcSpatRef)
	{
		// A missing geometry, or one without a spatial reference, is returned as it is, because
		// there is nothing to reproject from.
		if (FilterGeometry?.SpatRef == null)
			return FilterGeometry;
		// Reprojects from the geometry's own spatial reference to srcSpatRef.
		return FilterGeometry.CreateTransformed(SpatRefHelpers.GetReprojectionTransformIfNeededAndPossible(FilterGeometry.SpatRef, srcSpatRef));
	}

	/// <summary>
	/// The filter where clause joined with the working unit attribute filter (when its column is in
	/// the table).
	/// </summary>
	public string GetFullFilterWhereClause(DataColumnCollection dataColumnCollection)
	{
		// For example, with FilterWhereClause "TYPE = 2", column "WU" present in the table and
		// unit "North's", the result is "(TYPE = 2) AND (WU = 'North''s')"; when
		// ExcludeWorkingUnit is set, "<>" is used instead of "=". Without a clause, only the unit
		// clause is returned. If the column is missing or the unit is null, the clause is returned
		// unchanged, which can be null.
		string clause = FilterWhereClause;
		var wuf = WorkingUnitFilter;
		if (wuf != null && wuf.UseWorkingUnitAttributeFilter && wuf.WorkingUnit != null && dataColumnCollection.Contains(wuf.WorkingUnitColumnName))
		{
			// Single quotes in the unit are doubled so that they stay inside the quoted literal.
			string wuClause = wuf.WorkingUnitColumnName + (wuf.ExcludeWorkingUnit ? " <> '" : " = '") + wuf.WorkingUnit.Replace("'", "''") + "'";
			clause = string.IsNullOrEmpty(clause) ? wuClause : "(" + clause + ") AND (" + wuClause + ")";
		}
		return clause;
	}

	#endregion

	#region Xml

	/// <summary>
	/// The type whose static ImportFromXml reads the exported node back.
	/// </summary>
	protected virtual Type getExportType() => GetType();

	public virtual XmlNode ExportToXml(ExportImportSettings exportSettings, XmlDocument xmlDoc)
	{
		XmlNode node = xmlDoc.CreateElement("CreationInfo");
		// The type comes from getExportType, so that ImportLoaderFromNode later calls the right
		// static ImportFromXml.
		XmlHelper.exportAttribute(exportSettings, xmlDoc, node, "Type", XmlHelper.GetTypeString(getExportType()));
		// Only a connection that equals FilePath is written relative to the settings; other
		// connections are written as they are, and ImportFromXml makes the value absolute again.
		XmlHelper.exportValue(exportSettings, xmlDoc, node, "Connection", Connection != null && Connection == FilePath ? exportSettings.GetRelativePath(Connection) : Connection);
		XmlHelper.exportOptionalValue(exportSettings, xmlDoc, node, "Name", Name);
		XmlHelper.exportOptionalValue(exportSettings, xmlDoc, node, "Query", Query);
		XmlHelper.exportOptionalValue(exportSettings, xmlDoc, node, "FilterWhereClause", FilterWhereClause);
		if (FilterGeometry != null)
			XmlHelper.exportDGeometry(exportSettings, xmlDoc, node, "FilterGeometry", FilterGeometry);
		if (WorkingUnitFilter != null)
		{
			// the filter's column and kind; the unit comes from the project's working unit setting when it is read back
			XmlNode wufNode = XmlHelper.createNode(xmlDoc, node, "WorkingUnitFilter");
			XmlHelper.exportAttribute(exportSettings, xmlDoc, wufNode, "ColumnName", WorkingUnitFilter.WorkingUnitColumnName);
			XmlHelper.exportAttribute(exportSettings, xmlDoc, wufNode, "AttributeFilter", WorkingUnitFilter.UseWorkingUnitAttributeFilter);
			XmlHelper.exportAttribute(exportSettings, xmlDoc, wufNode, "Exclude", WorkingUnitFilter.ExcludeWorkingUnit);
			XmlHelper.exportAttribute(exportSettings, xmlDoc, wufNode, "GeometryFilter", WorkingUnitFilter.UseWorkingUnitGeometryFilter);
			XmlHelper.exportAttribute(exportSettings, xmlDoc, wufNode, "LockingTable", WorkingUnitFilter.UseAsLockingTable);
			XmlHelper.exportAttribute(exportSettings, xmlDoc, wufNode, "LockPerTable", WorkingUnitFilter.LockPerTable);
		}
		if (SpecialColumnNames != null)
			SpecialColumnNames.ExportToXml(exportSettings, XmlHelper.createNode(xmlDoc, node, "SpecialColumnNames"));
		// Each setting is written only when it is set, and an absent node is read back as an unset
		// setting.
		if (ShapeTypeSetting.IsSet)
			XmlHelper.exportValue(exportSettings, xmlDoc, node, "ShapeType", ShapeTypeSetting.Value);
		if (ZAwareSetting.IsSet)
			XmlHelper.exportValue(exportSettings, xmlDoc, node, "ZAware", ZAwareSetting.Value);
		// A set setting holding null writes a null WKT, and an empty WKT is read back as a set
		// setting holding null.
		if (SrcSpatRefSetting.IsSet)
			XmlHelper.exportValue(exportSettings, xmlDoc, node, "SpatRef", SrcSpatRefSetting.Value?.GetSpatRefWkt());
		// Each override gets its own child node under OverrideColumnProperties, in array order.
		if (OverrideColumnProperties != null)
		{
			XmlNode propsNode = XmlHelper.createNode(xmlDoc, node, "OverrideColumnProperties");
			foreach (var prop in OverrideColumnProperties)
				prop.ExportToXml(exportSettings, XmlHelper.createNode(xmlDoc, propsNode, "OverrideColumnProperty"));
		}
		return node;
	}

	/// <summary>
	/// The exported definition, HTML-encoded so it passes as one argument.
	/// </summary>
	public string ExportToCommandLine() => WebUtility.HtmlEncode(ExportToXml(new ExportImportSettings(null), new XmlDocument()).OuterXml);

	/// <summary>
	/// Reads the loader from the "CreationInfo" child of parentNode.
	/// </summary>
	public static FeatureTableLoader ImportLoader(ExportImportSettings importSettings, XmlNode parentNode, ImportErrorLogger errorLogger)
		=> ImportLoaderFromNode(importSettings, XmlHelper.GetFirstChildNode(parentNode, "CreationInfo"), errorLogger);

	/// <summary>
	/// Calls the static ImportFromXml of the type the node names.
	/// </summary>
	public static FeatureTableLoader ImportLoaderFromNode(ExportImportSettings importSettings, XmlNode node, ImportErrorLogger errorLogger)
	{
		string typeString = null;
		XmlHelper.importAttribute(importSettings, node, "Type", ref typeString, errorLogger);
		// An unresolvable type name is an error, not a null loader.
		Type type = XmlHelper.GetGlobalType(typeString) ?? throw new NotSupportedException($"Unknown feature table loader type '{typeString}'.");
		// FlattenHierarchy lets a subclass without its own ImportFromXml find the public static
		// one on this base class, which rebuilds the loader through the providers.
		MethodInfo import = type.GetMethod("ImportFromXml", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy, null,
			new[] { typeof(ExportImportSettings), typeof(XmlNode), typeof(ImportErrorLogger) }, null)
			?? throw new NotSupportedException($"'{typeString}' cannot be imported.");
		try
		{
			// import is static, so it is invoked with a null target.
			return (FeatureTableLoader)import.Invoke(null, new object[] { importSettings, node, errorLogger });
		}
		catch (TargetInvocationException e) when (e.InnerException != null)
		{
			// Reflection wraps exceptions in TargetInvocationException; rethrowing the inner one
			// lets callers see the exception that ImportFromXml itself threw.
			throw e.InnerException;
		}
	}

	/// <summary>
	/// Recreates the loader through the providers.
	/// </summary>
	public static FeatureTableLoader ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
	{
		ImportInfoFromXml(importSettings, xmlNode, errorLogger, out string connection, out string name, out string query, out SpecialColumnNames specialColumnNames,
			out string filterWhereClause, out DGeometry filterGeometry, out WorkingUnitFilter workingUnitFilter, out Setting<GeometryType> shapeTypeSetting,
			out Setting<bool> zAwareSetting, out Setting<ISpatRef> srcSpatRefSetting, out OverrideColumnProperty[] overrideColumnProperties);
		// The connection may have been exported relative, so it is made absolute before the
		// providers see it.
		connection = importSettings.GetAbsolutePath(connection, true);
		return CreateLoader(connection, name, query, specialColumnNames, filterWhereClause, filterGeometry, workingUnitFilter,
			shapeTypeSetting, zAwareSetting, srcSpatRefSetting, overrideColumnProperties);
	}

	/// <summary>
	/// Reads what ExportToXml wrote. A working unit filter takes its unit from the import settings' working unit setting
	/// of its column (none without one).
	/// </summary>
	protected static void ImportInfoFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger,
		out string connection, out string name, out string query, out SpecialColumnNames specialColumnNames, out string filterWhereClause,
		out DGeometry filterGeometry, out WorkingUnitFilter workingUnitFilter, out Setting<GeometryType> shapeTypeSetting, out Setting<bool> zAwareSetting,
		out Setting<ISpatRef> srcSpatRefSetting, out OverrideColumnProperty[] overrideColumnProperties)
	{
		// These out values are passed by ref below, and C# requires ref arguments to be definitely
		// assigned first.
		connection = null;
		name = null;
		query = null;
		filterWhereClause = null;
		filterGeometry = null;
		workingUnitFilter = null;
		XmlHelper.importValue(importSettings, xmlNode, "Connection", ref connection, errorLogger);
		XmlHelper.importOptionalValue(importSettings, xmlNode, "Name", ref name, errorLogger);
		XmlHelper.importOptionalValue(importSettings, xmlNode, "Query", ref query, errorLogger);
		XmlHelper.importOptionalValue(importSettings, xmlNode, "FilterWhereClause", ref filterWhereClause, errorLogger);
		XmlHelper.importOptionalDGeometry(importSettings, xmlNode, "FilterGeometry", ref filterGeometry, errorLogger);

		XmlNode wufNode = XmlHelper.GetFirstChildNode(xmlNode, "WorkingUnitFilter");
		if (wufNode != null)
		{
			string columnName = null;
			bool attributeFilter = false, exclude = false, geometryFilter = false, lockingTable = false, lockPerTable = false;
			XmlHelper.importAttribute(importSettings, wufNode, "ColumnName", ref columnName, errorLogger);
			XmlHelper.importAttribute(importSettings, wufNode, "AttributeFilter", ref attributeFilter, errorLogger);
			XmlHelper.importAttribute(importSettings, wufNode, "Exclude", ref exclude, errorLogger);
			XmlHelper.importAttribute(importSettings, wufNode, "GeometryFilter", ref geometryFilter, errorLogger);
			XmlHelper.importAttribute(importSettings, wufNode, "LockingTable", ref lockingTable, errorLogger);
			XmlHelper.importAttribute(importSettings, wufNode, "LockPerTable", ref lockPerTable, errorLogger);
			// the unit chosen for the project's setting of that column (and its geometry), as the layer's Change Working Unit sets it
			string unit = null;
			DGeometry unitGeometry = null;
			// unit stays null when there is no column name, no working unit settings or no setting
			// for that column; GetFullFilterWhereClause then adds no attribute filter.
			if (columnName != null && importSettings.WorkingUnitSettings != null && importSettings.WorkingUnitSettings.TryGetSetting(columnName, out var setting))
			{
				unit = setting.SelectedWorkingUnit;
				// A unit geometry is looked up only for a geometry filter with a non-empty unit.
				if (geometryFilter && !string.IsNullOrEmpty(unit))
					unitGeometry = setting.GetWorkingUnitGeometry(unit);
			}
			workingUnitFilter = new WorkingUnitFilter(columnName, unit, attributeFilter, exclude, geometryFilter, unitGeometry, lockingTable, lockPerTable);
		}

		XmlNode specialColumnsNode = XmlHelper.GetFirstChildNode(xmlNode, "SpecialColumnNames");
		specialColumnNames = specialColumnsNode != null ? SpecialColumnNames.ImportFromXml(importSettings, specialColumnsNode, errorLogger) : null;

		GeometryType shapeType = GeometryType.None;
		// The boolean result of importOptionalValue decides between set and unset, so a missing
		// node gives an unset setting rather than GeometryType.None.
		shapeTypeSetting = XmlHelper.importOptionalValue(importSettings, xmlNode, "ShapeType", ref shapeType, errorLogger) ? new Setting<GeometryType>(shapeType) : default;
		bool zAware = false;
		zAwareSetting = XmlHelper.importOptionalValue(importSettings, xmlNode, "ZAware", ref zAware, errorLogger) ? new Setting<bool>(zAware) : default;
		string wkt = null;
		// An empty or missing WKT value in a present node gives a set setting holding null rather
		// than an unset one.
		srcSpatRefSetting = XmlHelper.importOptionalValue(importSettings, xmlNode, "SpatRef", ref wkt, errorLogger)
			? new Setting<ISpatRef>(string.IsNullOrEmpty(wkt) ? null : SpatRefHelpers.CreateFromWkt(wkt, true))
			: default;

		// A missing node gives null, while a present node without children gives an empty array.
		XmlNode propsNode = XmlHelper.GetFirstChildNode(xmlNode, "OverrideColumnProperties");
		if (propsNode != null)
		{
			var props = new List<OverrideColumnProperty>();
			foreach (XmlNode propNode in XmlHelper.GetChildNodes(propsNode, "OverrideColumnProperty"))
				props.Add(OverrideColumnProperty.ImportFromXml(importSettings, propNode, errorLogger));
			overrideColumnProperties = props.ToArray();
		}
		else
		{
			overrideColumnProperties = null;
		}
	}

	#endregion
}
