/*
 * Builds an in-memory mosaic layer from raster layers the user picks, without writing a new
 * raster. OnClick shows a tree of eligible raster layers and checks each pick for a matching band
 * count and no skew or RPC. It merges the pixel types and checks whether all rasters share one
 * no-data value. It then wraps every file as an active catalog item in a shared cache, creates a
 * catalog layer named "Mosaic", copies the first raster's symbology and adds the layer to the map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers;

namespace QUARONEX.LibViewer.MapCommands
{
    public class CreateMosaicLayerCommand : ButtonBaseCommand
    {
        public CreateMosaicLayerCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.Create_Mosaic_Layer, null, true, _button, _menuItem, true, GlobalLicensing.ModuleNameCaseSensitive.MosaicCreation)
        {
        }

        public override void OnClick(object sender, EventArgs e)
        {
            // Only raster layers that are not temporary, not in edit mode and not on a path
            // flagged by IsSecretFilePath appear in the tree.
            var root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup,
                new PredicateLayerClassifier(l => l is RasterLayer q && !q.RasterLevels.IsTempRaster && !q.RasterLevels.EditMode &&
                                                !RasterHelpers.IsSecretFilePath(q.FilePath)));
            // At least one layer must be picked and there is no upper limit; the layers already
            // selected in the viewer start out preselected.
            var frm = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, SelectFromTreeMode.OnlyParentDoubleClick, 1, int.MaxValue, main.LayerSelection.SelectedLayers.ToArray());
            // Cancelling the dialog or picking nothing leaves the map unchanged.
            if (frm.ShowDialogEx() != DialogResult.OK || frm.SelectedObjects.Length == 0) return;
            // The first picked raster sets the reference band count, pixel type and no-data value
            // that the loop checks the others against.
            var refInfo = ((RasterLayer)(frm.SelectedObjects)[0]).RasterLevels.FullRasterInfo;

            int bandCount = refInfo.BandCount;
            var pixeltype = refInfo.PixelType;
            double noDataValue = refInfo.DoubleNoDataValue;
            bool hasUniformNoDataValue = refInfo.HasNoDataVal;
            var rasters = new List<RasterLayer>();
            foreach (var rf in frm.SelectedObjects.Cast<RasterLayer>())
            {
                // One mismatched band count aborts the whole command, and no layer is added.
                if (bandCount != rf.RasterLevels.FullRasterInfo.BandCount)
                {
                    MessageBoxEx.Show(ResLibGoStrings.All_Rasters_must_have_the_same_band_count, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
                    return;
                }

                // Skewed rasters and rasters drawn through RPC are rejected, since the catalog
                // needs rasters that are aligned to the axes.
                if (rf.RasterLevels.FullRasterInfo.Skew != null || rf.UseRpc)
                {
                    MessageBoxEx.Show(ResLibViewerStrings.The_raster_has_a_skew_and_can_t_be_used_in_this_function__Please_rectify_the_raster_by_using_the_export_function_first_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
                    return;
                }

                // Folds every raster's pixel type into one type that can hold them all.
                pixeltype = RasterHelpers.GetCombinedPixelType(pixeltype, rf.PixelType);
                // One differing no-data value is enough to clear the flag; the values are compared
                // as doubles.
                if (noDataValue != rf.RasterLevels.FullRasterInfo.DoubleNoDataValue)
                    hasUniformNoDataValue = false;
                rasters.Add(rf);
            }

            // The using statement disposes this method's usage of the cache on exit; the catalog
            // layer gets the cache through OfferShare when it is created.
            using var catalogCacheUsage = new SharedResourcePool<RasterCatalogCache>().MakeShared(new RasterCatalogCache());
            var catalogRasters = rasters.Select(r => SimpleRasterCatalogItem.Create(catalogCacheUsage.Resource, r.FilePath)).ToList();
            // Every item is marked active, so all picked rasters take part in the mosaic.
            catalogRasters.ForEach(r => r.IsActive = true);  // let all rfs be active because mosaic functionality

            // Example: rasters with no-data values 0 and 255 clear the flag, so the mosaic
            // switches to float pixels and takes the default no-data value for float.
            if (!hasUniformNoDataValue)
            {
                pixeltype = RasterPixelType.PT_FLOAT;
                noDataValue = RasterHelpers.GetDefaultNoDataValue(pixeltype);
            }

            catalogCacheUsage.Resource.CatalogNoDataValue = noDataValue;
            // Pixels resampled on the fly are averaged.
            catalogCacheUsage.Resource.OnTheFlyResampleType = ResamplingTypes.Average;
            var mosaicLayer = SimpleRasterCatalogLayer.CreateRasterCatalogLayer(catalogCacheUsage.OfferShare(), catalogRasters, bandCount, pixeltype, main, "Mosaic");
            // The mosaic starts with the symbology of the first picked raster.
            mosaicLayer.ApplySymbologyFrom(rasters[0]);
            main.AddLayers(mosaicLayer);
            // The new layer is expanded in every map control.
            foreach (var c in main.MapControls)
                c.SetExpanded(mosaicLayer, true);
        }

        public override bool AllowKeyShortCut => false;
    }
}
