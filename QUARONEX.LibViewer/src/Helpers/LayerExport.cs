/*
 * Writes a raster or feature layer to a file and places its properties beside it in a file with
 * the .prop extension. The raster path copies the full raster, then reopens the written file to
 * build pyramids and band statistics before exporting properties. The feature path exports the
 * exportable columns and then the symbology. GetExistingLayerPropertiesFile finds a properties
 * file that already sits beside a layer file.
 */
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;

using QUARONEX.LibViewer.Layer;

using System.Data;

namespace QUARONEX.LibViewer.Helpers
{
    public static class LayerExport
    {
        public static RasterInformation ExportAndPrepareRasterLayer(ProcessInfo processInfo, string filePath, RasterLayer rasterLayer, bool rectifyRaster, PyramidResampleType pyramidResampleType)
        {
            RasterInformation rasterInfo;

            // The projected levels are exported only when rectification is requested and the layer
            // has an RPC model in use with parameters, a skew, or a custom transformation.
            // Otherwise RasterLevels are copied.
            if (rectifyRaster && ((rasterLayer.UseRpc && rasterLayer.RasterInfo.RpcParameters != null) || rasterLayer.RasterInfo.Skew != null || rasterLayer.CustomTransformation != null))
            {
                rasterLayer.ProjectedLevels.GetFullRaster().CreateDirectCopy(processInfo, filePath, RasterCreationOptions.Optimal);
                rasterInfo = new RasterInformation(rasterLayer.ProjectedLevels.FullRasterInfo);
            }
            else
            {
                rasterLayer.RasterLevels.GetFullRaster().CreateDirectCopy(processInfo, filePath, RasterCreationOptions.Optimal);
                rasterInfo = new RasterInformation(rasterLayer.RasterLevels.FullRasterInfo);
            }

            // Pyramids and statistics are built from the written file, so this step must follow
            // the copy.
            CreatePyramidsAndStats(processInfo, filePath, pyramidResampleType);

            // RpcDem is cleared only around ExportProperties and put back afterwards. Restoring
            // only a non-null backup leaves a null value as it was.
            LayerGuid? rpcDemBackup = rasterLayer.RpcDem;
            rasterLayer.RpcDem = null; // force to use default filename
            filePath = Path.ChangeExtension(filePath, ".prop");
            rasterLayer.ExportProperties(filePath);
            if (rpcDemBackup != null)
            {
                rasterLayer.RpcDem = rpcDemBackup;
            }
            // The returned information describes the source levels used for the copy, not a read
            // of the written file.
            return rasterInfo;
        }

        public static void CreatePyramidsAndStats(ProcessInfo processInfo, string filePath, PyramidResampleType pyramidResampleType)
        {
            using var reader = RasterCreator.OpenRasterReader(filePath, false, new AlwaysCreatePyramid(new PyramidOptions(pyramidResampleType), true, 3602));
            
            // Each band gets a full-scan statistics pass; the result of TryGetBandStats is not
            // checked.
            for (int band = 0; band < reader.Info.BandCount; band++)
            {
                reader.TryGetBandStats(processInfo, band, true, true, GetStatsMode.FullScan);
            }
        }

        public static void ExportAndPrepareFeatureLayer(ProcessInfo processInfo, string filePath, FeatureLayer featureLayer)
        {
            // Only columns whose data type passes IsExportableColumnType are written, and the
            // object returned by the export is disposed at once.
            FeatureTableHelpers.ExportFeatureTable(processInfo, filePath, featureLayer.FeatureTable,
                featureLayer, featureLayer.FeatureTable.SrcSpatRef, featureLayer.ShapeType,
                featureLayer.ZAware, featureLayer.Columns.Where(f => FeatureTableHelpers.IsExportableColumnType(f.DataType)),
                null).Dispose();
            featureLayer.ExportSymbology(Path.ChangeExtension(filePath, ".prop"));
        }

        public static string? GetExistingLayerPropertiesFile(string layerFilepath, out string extensionWithDot)
        {
            // The out value defaults to .prop even when null is returned. When both files exist
            // .prop wins over .sym; for example, roads.shp is checked as roads.prop first and then
            // as roads.sym.
            extensionWithDot = ".prop";
            if (File.Exists(Path.ChangeExtension(layerFilepath, "prop")))
            {
                return Path.ChangeExtension(layerFilepath, "prop");
            }
            if (File.Exists(Path.ChangeExtension(layerFilepath, "sym")))
            {
                extensionWithDot = ".sym";
                return Path.ChangeExtension(layerFilepath, "sym");
            }
            return null;
        }
    }
}
