/*
 * Writes a polygon dataset with one feature whose geometry is the outer data rings of the raster's
 * first band. The table has a single "Name" text column and uses the raster's spatial reference.
 * The name is filled with the raster's file name without extension when the raster has a file
 * path. The new table and its path are returned so that the caller can load the layer.
 */
using System.ComponentModel;
using System.IO;
using CommandLine;
using QUARONEX.LibGo;
using QUARONEX.LibGo.AppRunner;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.AppRunner;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data;

[Description("An App that create a polygon vector dataset with the exact data extent of the raster.")]
public class DataExtentApp : LibGoApp<TableAppResult>
{
	[PathProp(PathType.FileOpen, returnIfInvalid: true)]
	[Option("input", Required = true, HelpText = "The path to the raster file to be processed.")]
	public EventualRaster InputRaster { get; set;}

	[PathProp(PathType.FileCreate, "<VECTOR>", "VectorOutput", returnIfInvalid: true)]
	[Option("output", Required = true, HelpText = "The path for the output file.")]
	public string OutputPath { get; set;}

	protected override TableAppResult RunInternal(ProcessInfo processInfo)
	{
		var raster = InputRaster.Get();

		var rBand = raster[0];
		// Passes 0 as the value to treat as empty when the raster defines no NoData value, and
		// null otherwise.
		var dataRings = DataMasks.ComputeOuterDataRings(rBand, !raster.HasNoDataVal ? 0 : null, 1.0);

		// Creates a polygon table without Z, with a "Name" string column of length 254, in the
		// raster's spatial reference.
		var table = FeatureTableLoader.CreateLoader(OutputPath).CreateNew(GeometryType.Polygon, false, [ DataTableHelpers.CreateColumn("Name", typeof(string), null, true, 254) ], raster.SpatRef, null);

		table.StartEditing();

		var newFt = table.CreateAndAttachNewFeature();

		newFt.Geometry = dataRings;

		if (!string.IsNullOrEmpty(raster.FilePath))
			newFt["Name"] = Path.GetFileNameWithoutExtension(raster.FilePath);

		// Ends editing without a dialog, with true passed to keep the new feature.
		table.StopEditing(ProcessInfo.NoDialog, true);
		
		return new TableAppResult() { Table = new EventualTable(table), LayersToBeLoaded = { OutputPath }};
	}
}
