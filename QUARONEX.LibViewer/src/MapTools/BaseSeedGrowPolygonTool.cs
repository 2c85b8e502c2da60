/*
 * Grows a polygon from a clicked raster position, using tolerances from a settings window.
 * Activating opens SimpleSeedGrowSettingsForm. Each mouse release stores the control and map
 * position and calls the subclass's Extract, and every SettingsChanged event calls Extract again
 * with the stored click. ExtractPolygon picks a visible raster layer under the click and runs
 * region growing within the raster extent or its overlap with the view. Closing the form
 * deactivates the tool, and deactivating closes the form and forgets the click.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms.PolygonExtraction;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibGo.WinForms;
using System.Collections.Immutable;

namespace QUARONEX.LibViewer.MapTools
{
    public abstract class BaseSeedGrowPolygonTool : BaseTool
    {
        /// <summary>
        /// null while the tool is inactive; ExtractPolygon returns null then.
        /// </summary>
        private SimpleSeedGrowSettingsForm settingsForm;
        private MapControl clickedMapControl;
        /// <summary>
        /// null until the first release and again after deactivation.
        /// </summary>
        private DVector2? clickedPosition;

        // ---------------------------------------------------------------------

        protected BaseSeedGrowPolygonTool(MapViewerManager _main, string name, Image icon, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem, params string[] requiredExtensions) :
            base(_main, name, icon, arrangeable, _button, _menuItem, false, requiredExtensions)
        {
        }

        // ---------------------------------------------------------------------

        public override void OnMouseUp(MapControl mapControl, MouseEventArgs e)
        {
            // Every release, whatever the button, replaces the stored click and starts a new
            // extraction.
            this.clickedMapControl = mapControl;
            this.clickedPosition = mapControl.MapInfo.PixelToMap(e.X, e.Y);
            this.Extract();
        }
        protected abstract void Extract();

        protected DMultiPolygon ExtractPolygon()
        {
            // Returns null before any click, or while no settings form is open.
            if ((this.clickedMapControl == null) || (!this.clickedPosition.HasValue) || (this.settingsForm == null))
            {
                return null;
            }

            // The manager's lock is held for the whole extraction; finally releases it on every
            // return and on exceptions.
            this.main.EnterLock();
            try
            {
                var raster = this.findClickedRaster(this.clickedPosition.Value, this.clickedMapControl, this.settingsForm.CellSize);
                if (raster == null)
                {
                    return null;
                }

                var extent = raster.Extent;

                // With ViewExtent set, growth is limited to the visible part of the raster; if
                // that overlap is empty the method returns null.
                if (this.settingsForm.ViewExtent)
                {
                    extent = Extent.Intersect(this.clickedMapControl.MapInfo.Extent, raster.Extent);
                }

                if (!extent.isEmpty)
                {
                    using (var extractor = new SimpleRegionGrowingPolygonExtractor(raster.BandCount, 0, this.settingsForm.GlobalTolerance, this.settingsForm.LocalTolerance) { OnlyConnected = true, GrowToleranceMode = GrowToleranceMode.GlobalTolerance })
                    {
                        // Both checked gives the combined mode and only local gives local;
                        // otherwise the global mode set above stays, including when neither is
                        // checked.
                        if (this.settingsForm.GrowGlobal && this.settingsForm.GrowLocal)
                        {
                            extractor.GrowToleranceMode = GrowToleranceMode.GlobalAndLocalTolerance;
                        }
                        else if (this.settingsForm.GrowLocal)
                        {
                            extractor.GrowToleranceMode = GrowToleranceMode.LocalTolerance;
                        }

                        // Generalizing, weeding, buffering, shrinking and the minimum polygon and
                        // hole filters are all switched off.
                        extractor.GeneralizeFactor = 0;
                        extractor.WeedPolygons = false;
                        extractor.BufferFactor = 0;
                        extractor.ShrinkFactor = 0;
                        extractor.MinPolyFactor = 0;
                        extractor.MinHoleFactor = 0;

                        // A cancelled progress run gives null instead of a partial result.
                        using (ProcessInfo.Create(out var processInfo, Text, true))
                        {
                            var polies = extractor.ExtractPolygons(processInfo, raster, extent, this.clickedPosition.Value, 0, null);

                            if ((polies != null) && (!processInfo.Canceled))
                            {
                                // The single polygons of every extracted result are collected into
                                // one multipolygon.
                                var polygons = new List<DSinglePolygon>();
                                foreach (var poly in polies)
                                {
                                    polygons.AddRange(poly.Polygons);
                                }

                                return new DMultiPolygon(ImmutableArray.Create(polygons.ToArray()));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and the method falls through to return null.
                GlobalLog.LogError(ex);
            }
            finally
            {
                this.main.ExitLock();
            }

            return null;
        }
        private DataRaster findClickedRaster(DVector2 clickPosition, MapControl clickedMapControl, double cellsize)
        {
            if (clickedMapControl != null)
            {
                if (clickedMapControl.MapInfo.SpatRef != null)
                {
                    if (clickedMapControl.MapInfo.SpatRef.IsGeographic())
                    {
                        // Converts metres to degrees on a geographic reference: dividing by the
                        // equatorial radius 6378137 gives radians, then times 180/π. 10 m becomes
                        // about 0.0000898°.
                        cellsize = cellsize / 6378137.0 / Math.PI * 180;
                    }
                }

                // The first layer in RasterLayers order that passes every test below is used.
                foreach (RasterLayer rLayer in this.main.RasterLayers)
                {
                    if (clickedMapControl.LayerNodeStates.IsFullyChecked(rLayer))
                    {
                        if (rLayer.GetMapExtent().isPointInside(ref clickPosition))
                        {
                            // The pyramid level is chosen for the converted cell size.
                            var levelIndex = rLayer.ProjectedLevels.GetSuggestedLevel(cellsize, 1.7, 0);
                            var raster = rLayer.ProjectedLevels.GetLevelRaster(levelIndex);
                            var pixel = raster.MapToPixel(clickPosition);
                            if (raster.IsInside(pixel))
                            {
                                // Only band 0 is read to decide whether the clicked cell counts.
                                using (var pixels = raster[0].GetPixels())
                                {
                                    var value = pixels.GetDouble(pixel.X, pixel.Y);
                                    // A no-data cell skips this layer and the search moves on.
                                    if (value != raster.DoubleNoDataValue)
                                    {
                                        // The cell must differ from the layer's background by more
                                        // than its tolerance: with background 0 and tolerance 5, a
                                        // value of 3 is rejected and 8 accepted.
                                        if (Math.Abs(rLayer.BackGroundValue - value) > rLayer.BackGroundTolerance)
                                        {
                                            return raster;
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
            }
            return null;
        }

        public override Cursor MapCursor
        {
            get { return Cursors.Cross; }
        }

        protected override void ActivateInternal()
        {
            base.ActivateInternal();
            // A new form is created on each activation, and its events drive re-extraction and
            // deactivation.
            this.settingsForm = new SimpleSeedGrowSettingsForm(main);
            this.settingsForm.FormClosed += this.settingsForm_Closed;
            this.settingsForm.SettingsChanged += settingsForm_SettingsChanged;

            GuiHelpers.ShowOnTopOf(this.settingsForm, main.Form);
        }

        /// <summary>
        /// Re-runs the extraction with the last stored click, so changed tolerances show at once.
        /// </summary>
        private void settingsForm_SettingsChanged(object sender)
        {
            this.Extract();
        }

        protected override void DeactivateInternal()
        {
            base.DeactivateInternal();
            this.clickedPosition = null;
            this.clickedMapControl = null;

            if (this.settingsForm != null)
            {
                // On a shown form, Close raises FormClosed, so settingsForm_Closed runs and
                // detaches both handlers.
                this.settingsForm.Close();
            }
            this.settingsForm = null;
        }

        void settingsForm_Closed(object sender, FormClosedEventArgs e)
        {
            if (this.settingsForm != null)
            {
                this.settingsForm.FormClosed -= this.settingsForm_Closed;
                this.settingsForm.SettingsChanged -= settingsForm_SettingsChanged;
                this.settingsForm = null;
            }
            // Closing the settings window turns the tool off as well.
            this.Deactivate();
        }
    }
}
