/*
 * Describes a scene search's settings and builds the column schema for its result table.
 * Subclasses fix the column type, the property bag, the connection count, extent-search support
 * and how the search is split into separate runs. GetColumns then joins the type's fixed column
 * list, whatever extra columns the subclass yields and, on request, an internal SensorId column,
 * in that order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;

namespace QUARONEX.LibGo.SatelliteSceneSearch;

public abstract class BaseSearchSettings : IProperties
{
	public abstract SearchResultColumnType SearchResultColumnType { get; }

	/// <summary>
	/// Returns the settings to run as separate searches, one or more per call.
	/// </summary>
	public abstract IEnumerable<BaseSearchSettings> PerYear();

	public abstract PropBag PropBag { get; }

	public abstract byte GetNumberOfSimultaneousConnections();

	public abstract bool SupportsExtentSearch { get; }

	/// <summary>
	/// Yields no columns by default, so GetColumns adds nothing after the fixed list unless a
	/// subclass overrides this.
	/// </summary>
	public virtual IEnumerable<DataColumn> GetAdditionalResultColumns()
	{
		yield break;
	}

	public virtual List<DataColumn> GetColumns(bool internalFields)
	{
		// Only Optical selects the optical list; any other column type value gets the radar list.
		// Each getter builds a new list, so appending to it here leaves later calls unaffected.
		var columns = SearchResultColumnType == SearchResultColumnType.Optical ? GetOpticalColumns() : GetRadarColumns();
		columns.AddRange(GetAdditionalResultColumns());
		// SensorId goes last, after the subclass columns, so the other columns keep their
		// positions whether or not internal fields are asked for.
		if (internalFields)
		{
			columns.Add(DataTableHelpers.CreateColumn("SensorId", typeof(string), null, true, 50));
		}

		return columns;
	}

	/// <summary>
	/// No-op by default; subclasses override these only if they need to react to property-bag
	/// notifications.
	/// </summary>
	public virtual void PropValueEdited(PropBag.APropSpec name)
	{
	}

	public virtual void PropValueEditing(PropBag.APropSpec name)
	{
	}

	/// <summary>
	/// Both lists start with Satellite, ID, StripId, Date and Resolution, and share the SatAz,
	/// SatEl, TarAz and OffNadir angles and the QL_Image, QL_wf, Download, StereoMate and Misc
	/// columns. The optical list adds CloudCover and the two sun angles, while the radar list adds
	/// ImagingMode, Polarisation, Product, RelativeOrbit and OrbitDirection.
	/// </summary>
	public static List<DataColumn> GetOpticalColumns()
	{
		return new List<DataColumn>
		{
			DataTableHelpers.CreateColumn("Satellite", typeof(string), null, true, 50),
			DataTableHelpers.CreateColumn("ID", typeof(string), null, true, 254),
			DataTableHelpers.CreateColumn("StripId", typeof(string), null, true, 254),
			DataTableHelpers.CreateColumn("Date", typeof(DateTime), null, true),
			DataTableHelpers.CreateColumn("CloudCover", typeof(double), null, true),
			DataTableHelpers.CreateColumn("Resolution", typeof(double), null, true),
			DataTableHelpers.CreateColumn("SatAz", typeof(double), null, true),
			DataTableHelpers.CreateColumn("SatEl", typeof(double), null, true),
			DataTableHelpers.CreateColumn("TarAz", typeof(double), null, true),
			DataTableHelpers.CreateColumn("OffNadir", typeof(double), null, true),
			DataTableHelpers.CreateColumn("SunAz", typeof(double), null, true),
			DataTableHelpers.CreateColumn("SunEl", typeof(double), null, true),
			DataTableHelpers.CreateColumn("QL_Image", typeof(string), null, true, 2046),
			DataTableHelpers.CreateColumn("QL_wf", typeof(string), null, true, 4094),
			DataTableHelpers.CreateColumn("Download", typeof(string), null, true, 2046),
			DataTableHelpers.CreateColumn("StereoMate", typeof(string), null, true, 1022),
			DataTableHelpers.CreateColumn("Misc", typeof(string), null, true, 1022)
		};
	}

	public static List<DataColumn> GetRadarColumns()
	{
		return new List<DataColumn>
		{
			DataTableHelpers.CreateColumn("Satellite", typeof(string), null, true, 50),
			DataTableHelpers.CreateColumn("ID", typeof(string), null, true, 254),
			DataTableHelpers.CreateColumn("StripId", typeof(string), null, true, 254),
			DataTableHelpers.CreateColumn("Date", typeof(DateTime), null, true),
			DataTableHelpers.CreateColumn("Resolution", typeof(double), null, true),
			DataTableHelpers.CreateColumn("ImagingMode", typeof(string), null, true, 50),
			DataTableHelpers.CreateColumn("Polarisation", typeof(string), null, true, 50),
			DataTableHelpers.CreateColumn("Product", typeof(string), null, true, 50),
			DataTableHelpers.CreateColumn("RelativeOrbit", typeof(int), null, true),
			DataTableHelpers.CreateColumn("OrbitDirection", typeof(string), null, true, 50),
			DataTableHelpers.CreateColumn("SatAz", typeof(double), null, true),
			DataTableHelpers.CreateColumn("SatEl", typeof(double), null, true),
			DataTableHelpers.CreateColumn("TarAz", typeof(double), null, true),
			DataTableHelpers.CreateColumn("OffNadir", typeof(double), null, true),
			DataTableHelpers.CreateColumn("QL_Image", typeof(string), null, true, 2046),
			DataTableHelpers.CreateColumn("QL_wf", typeof(string), null, true, 4094),
			DataTableHelpers.CreateColumn("Download", typeof(string), null, true, 2046),
			DataTableHelpers.CreateColumn("StereoMate", typeof(string), null, true, 1022),
			DataTableHelpers.CreateColumn("Misc", typeof(string), null, true, 1022)
		};
	}
}
