/*
 * Exports each input table to one output. That output is a single GeoPackage for all tables or,
 * when the output path is an existing directory that does not end in ".gpkg", one shapefile per
 * table named after the table. Each export goes through FeatureTableHelpers.ExportFeatureTable. An
 * error on one table is logged and the others continue, while cancellation stops the loop. The
 * exported tables are disposed before returning.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using CommandLine;
using QUARONEX.LibGo.AppRunner;
using QUARONEX.LibGo.Data.AppRunner;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;

namespace QUARONEX.LibGo.Data;

[Description("Creates a Multi-Table Database.")]
public class CreateMultiTableDatabaseApp : LibGoApp<AppResult>
{
	[PathProp(PathType.FileOpen, "<VECTOR>", returnIfInvalid: true)]
	[Option("table", Required = true, HelpText = "The path to the input tables.")]
	public IEnumerable<EventualTable>? InputTables { get; set;}
	
	[PathProp(PathType.FileCreate, "GeoPackage|*.gpkg", "VectorOutput", returnIfInvalid: true)]
	[Option("output", Required = true, HelpText = "The path for the output file. If the output is a directory, the input will be exported as shapes.")]
	public string OutputPath { get; set;}

	protected override AppResult RunInternal(ProcessInfo processInfo)
	{
		using var pb = processInfo.Pbc?.Create("Processing", ProgressStyle.Continuous);

		// For example, "out.gpkg" always means one GeoPackage, while an existing folder "out"
		// produces files such as "out/roads.shp".
		var isShpOutput = !OutputPath.EndsWith(".gpkg", StringComparison.InvariantCultureIgnoreCase) && Directory.Exists(OutputPath);

		var inputTables = new List<FeatureTable>();

		foreach (var item in InputTables!.Select(p => p.Get()))
		{
			try
			{
				var curOutputPath = OutputPath;

				if (isShpOutput)
				{
					// Each table gets its own .shp file in the directory, while for a GeoPackage
					// every table goes to the same path under its own table name.
					curOutputPath = Path.Combine(OutputPath, item.TableName + ".shp");
				}
				
				// The exported tables are kept only so that they can be disposed once every export
				// is done.
				inputTables.Add(FeatureTableHelpers.ExportFeatureTable(processInfo, curOutputPath, item.TableName, item, null, item.DestSpatRef, item.ShapeType, item.ZAware, null, new FeatureTableCreationOptions(true, null, null), null));

				// Each table adds 1/n of the progress, where n is the number of input tables.
				pb?.IncrementProgress(1d / InputTables.Count());

				processInfo.ThrowIfCancellationRequested();
			}
			catch (OperationCanceledException)
			{
				// Breaking instead of rethrowing lets the tables exported so far still be
				// disposed, and the app then returns a normal result.
				break;
			}
			catch (Exception ex)
			{
				processInfo.LogWarning(ex, "Error processing ID " + item.TableName);
			}
		}

		inputTables.ForEach(p => p.Dispose());

		return new AppResult();
	}
}
