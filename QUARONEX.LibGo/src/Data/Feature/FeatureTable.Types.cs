/*
 * Shared enums, event delegate signatures and a row-list interface for feature tables. They cover
 * column value types, dissolve aggregations, text column separators and extended column
 * properties. The delegates are callbacks for schema, column helper, geometry, destination spatial
 * reference and editing changes, and each one passes the raising table as its first argument.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using Newtonsoft.Json;

namespace QUARONEX.LibGo.Data.Feature;

public enum FeatureFieldType
{
	Boolean,
	DateTime,
	Double,
	Float,
	Integer,
	ShortInteger,
	LongInteger,
	String,
	Binary,
	Other
}

public enum DissolveStatsOperation
{
	Min,
	Max,
	Mean,
	Sum,
	Concatenate,
	FirstSet,
	Empty
}

public enum ColumnSeparatorString
{
	Comma,
	Semicolon,
	Tabulator,
	Space
}

public enum ExtendedColumnProperty
{
	Precision,
	Width,
	DateTimeFormat,
	ArrayElementType,

	// names the GDAL feature helpers use: the decimals of a number column (OGR field precision), the format of a date/time column
	UnnecessaryDecimals = Precision,
	/// <summary>
	/// UnnecessaryDecimals has the same value as Precision, and CustomFormat the same as
	/// DateTimeFormat. A switch can therefore hold only one label of each pair, and ToString may
	/// print either name.
	/// </summary>
	CustomFormat = DateTimeFormat
}

public delegate void ColumnDefinitionsChangedEventHandler(FeatureTable featClass);

public delegate void ColumnHelperChangedEventHandler(FeatureTable featClass, DataColumn column);

public delegate void BigChangesComingEventHandler(FeatureTable featClass);

public delegate void FeatureReCreatedEventHandler(FeatureTable featClass, FeatureRow feature);

/// <summary>
/// Either geometry may be null, so handlers must check both before use.
/// </summary>
public delegate void GeometryChangeEventHandler(FeatureTable featureTable, FeatureRow changedFeature, DGeometry? oldGeometry, DGeometry? newGeometry);

public delegate void DestSpatRefChangeEventHandler(FeatureTable featureTable, ISpatRef? oldDestSpatRef, ISpatRef? newDestSpatRef);

public delegate void FeatureTableUpdateEventHandler(FeatureTable featureTable);

public delegate void EditingStartingEventHandler(FeatureTable featClass);

public delegate void EditingStartedEventHandler(FeatureTable featClass);

public delegate void EditingStoppedEventHandler(FeatureTable featClass, bool changesSaved);

public interface IFeatureRowList : ICollection, IEnumerable, IReadOnlyList<FeatureRow>, IEnumerable<FeatureRow>, IReadOnlyCollection<FeatureRow>
{
	int FeatureCount { get; }
}
