/*
 * Writes a copy of the input raster in which every pixel inside or outside the union of the
 * polygon features is set to one value. If that value is to become the NoData value and differs
 * from the current one, a new raster with that NoData value is created and filled with the input
 * data. Otherwise the file is copied directly and reopened.
 */
using QUARONEX.LibGo.Data.AppRunner;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using CommandLine;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Linq;
using QUARONEX.LibGo.Raster;
using vec = QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data;

[Description("Sets all pixels inside or outside of the polygon to the specified value. " +
             "The new value can also be used as new NoData value.")]
public class SetToValueApp : RasterCreationApp<RasterAppResult>
{
    [PathProp(PathType.FileOpen)]
    [Option("input", Required = true, HelpText = "The path to the raster file to be processed.")]
    public EventualRaster InputRaster { get; set; }

    [PathProp(PathType.FileCreate, "<RASTER>", "RasterOutput")] //overwriting output file type with RASTER FILE
    [Option("output", Required = true, HelpText = "The path for the output raster file.")]
    public string OutputRasterPath { get; set; }

    [PathProp(PathType.FileOpen, "<VECTOR>")] //overwriting output file type with VECTOR FILE
    [Option("polygons", Required = true, HelpText = "The path to the polygon layer to be used.")]
    public EventualTable Polygons { get; set; }

    [Option("value", Required = true, HelpText = "The value to be used.")]
    public double Value { get; set; }

    [Option("valueIsNewNoData", HelpText = "Whether the value should be the new NoData value.")]
    public bool ValueIsNewNoData { get; set; }

    [Option("inside", HelpText = "Whether the inside or the outside of the polygons should be set to the value.")]
    public bool SetInside { get; set; }

    protected override RasterAppResult RunInternal(ProcessInfo processInfo)
    {
        var inputRaster = this.InputRaster.Get();

        DataRaster outputRaster;
        // A new raster is needed only when the NoData value actually changes. For example, NoData
        // -9999 with Value 0 takes this branch, while NoData 0 with Value 0 falls through to the
        // direct copy.
        if (this.ValueIsNewNoData && inputRaster.DoubleNoDataValue != this.Value)
        {
            //create new raster and use the value as new NDV
            outputRaster = RasterCreator.CreateRaster(
                this.OutputRasterPath,
                new RasterInformation(inputRaster, inputRaster.PixelType, this.Value, inputRaster.BandCount),
                RasterCreationOptions);
            // The default mapping feeds each input band into the matching output band, starting at
            // pixel offset (0,0).
            outputRaster.InsertData(processInfo, inputRaster, RasterHelpers.GetDefaultMapping(inputRaster.BandCount), true, new Indices.Index2(0, 0), false);
        }
        else
        {
            inputRaster.CreateDirectCopy(processInfo, this.OutputRasterPath, this.RasterCreationOptions);
            outputRaster = RasterCreator.OpenRasterFromFile(this.OutputRasterPath, true);
        }

        // merge all polygons into one merged polygon
        var inputPolygons =
            this.Polygons.Get().Features.Where(f => f.Geometry is vec.DMultiPolygon or vec.DSinglePolygon)
                .SelectMany(f => f.Geometry.ToMultiPolygon(true).Polygons).ToImmutableArray();
        // The filter above drops points, lines and other non-polygon features, so a layer without
        // polygons yields a multipolygon with no parts.
        var polygon = new vec.DMultiPolygon(inputPolygons);

        // SetInside decides which side of the merged polygon receives Value in each band.
        using (var outRaster = outputRaster.GetPixels())
            for (var band = 0; band < outRaster.BandCount; band++)
                outRaster[band].CutWithPolygon(polygon, this.SetInside, this.Value);

        return new RasterAppResult { Raster = new EventualRaster(outputRaster) };
    }
}
