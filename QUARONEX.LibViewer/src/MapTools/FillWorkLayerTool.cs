/*
 * Creates a polygon feature in the edited layer from the closed area of the topmost active work
 * layer that surrounds a mouse click. On release, the work layer's edit constraint supplies point
 * and line spatial indexes and a precision, from which a helper traces the polygon containing the
 * click. The edited layer is captured on activation and reused by clicks and by Delete. GetStatus
 * deactivates the tool once that layer stops editing or is no longer the edited one. The new
 * feature is selected, drawn and, on request, opened in the attributes form.
 */
using System;
using System.Windows.Forms;
using QUARONEX.LibGo;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.FeatureEditConstraints;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.MapTools
{
    public sealed class FillWorkLayerTool : BaseTool
    {
        #region members

        /// <summary>
        /// Edited layer captured when the tool is activated; creation, selection and deletion in
        /// this tool all go through it.
        /// </summary>
        private FeatureLayer layer;

        #endregion members


        public FillWorkLayerTool(MapViewerManager _main, bool arrangeable,
            ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.FillWorkLayer, ResLibViewerImages.Fill_Worklayer,
                arrangeable, _button, _menuItem, false, "WorklayerEditing")
        {
            Category = ResLibViewerStrings.Feature_Editing;
        }

        #region ITool Members

        public override Cursor MapCursor
        {
            get { return Cursors.Cross; }
        }

        public override void OnMouseUp(MapControl mapControl, MouseEventArgs e)
        {
            base.OnMouseUp(mapControl, e);
            // The work layer must carry a WorkLayerEditConstraint; without one, or without any
            // active work layer, an error box ends the click.
            var l = main.GetTopActiveWorkLayer();
            WorkLayerEditConstraint c = null;
            if (l != null)
            {
                c = l.FeatureEditConstraint as WorkLayerEditConstraint;
            }
            if (l == null || c == null)
            {
                MessageBoxEx.Show(ResLibViewerStrings.No_WorkLayer_found, ResLibGoStrings.Error, icon: MessageBoxExIcon.Error);
                return;
            }
            try
            {
                var mouseCoords = mapControl.MapInfo.PixelToMap(e.X, e.Y);
                var poly = default(DMultiPolygon);
                // An empty work layer skips the search and leaves poly null, so the not-closed
                // message is shown.
                if (l.FeatureCount > 0)
                {
                    // The polygon is built in the edited layer's destination spatial reference and
                    // with its Z awareness, so it matches the layer that stores it.
                    var lastLayerSpatRef = layer.FeatureTable.DestSpatRef;
                    var lastLayerZaware = layer.FeatureTable.ZAware;
                    PointSpatialIndex<LinesToPolygonsHelpers.PointEntry> ps = c.GetPointSpatialIndex();
                    ExtentSpatialIndex<DLine> lines = c.GetLineSpatialIndex();
                    var timer = new DebugTimer("FillWorkLayerHelpers.GetPolygon");
                    poly = LinesToPolygonsHelpers.GetPolygon(ProcessInfo.NoDialog, c.Precision, lastLayerSpatRef, lastLayerZaware, mouseCoords, lines, ps);
                    // The elapsed time of the polygon search is shown as a status message.
                    main.ShowMessage("FillWorkLayer: " + timer.elap() + " ms", 2000);
                }
                if (poly != null)
                {
                    FeatureRow feat = null;
                    // Updates are batched between BeginUpdate and EndUpdate; the finally block
                    // makes EndUpdate run even when creating the feature throws.
                    main.BeginUpdate();
                    try
                    {
                        // The old selection is cleared so that afterwards only the new feature is
                        // selected.
                        layer.ClearFeatureSelection();
                        feat = layer.CreateAndAttachNewFeature(true);
                        if (feat != null)
                        {
                            feat.Geometry = poly;
                            layer.SetFeatureSelection(true, false, feat);
                            main.RefreshMapsIfNeeded(layer, layer.UsedDrawPhasesEx);
                            main.RefreshMaps(MapRefresh.Graphics);
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalLog.LogError(ex);
                    }
                    finally
                    {
                        main.EndUpdate();
                    }
                    // The attributes form opens only for a valid new feature, and only if editing
                    // settings ask for it or Alt is held.
                    if (feat != null && feat.IsValid() && (main.FeatureEditingSettings.OpenFeatureAttributes || CurrentKeyState.IsAltPressed()))
                    {
                        //ShowAttributes
                        main.EditedFeatureLayer.ShowAttributesForm(feat);
                    }
                }
                else
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Worklayer_not_closed, ResLibViewerStrings.Fill_WorkLayer, icon: MessageBoxExIcon.Information);
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        protected override void ActivateInternal()
        {
            layer = main.EditedFeatureLayer;
            base.ActivateInternal();
        }

        public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
        {
            // Delete with a selection is consumed even when the layer forbids deleting, so it
            // never reaches the base tool; the selection is handed over as an array.
            if (e.KeyCode == Keys.Delete && layer.SelectedFeatures.Count > 0)
            {
                e.Handled = true;
                if (layer.AllowDeleteFeatures)
                {
                    layer.AskAndDeleteFeatures(layer.SelectedFeatures.ToArray());
                }
            }
            else
            {
                base.OnKeyDown(mapControl, e);
            }
        }

        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);
            // A change of edited layer or leaving edit mode deactivates the tool, because the
            // layer captured at activation no longer matches.
            if (layer == null || !layer.Editing || main.EditedFeatureLayer != layer)
            {
                Deactivate();
            }
            // Enabling further needs an edited layer that allows new features, has multipolygon
            // shape type, and an active work layer to fill from.
            enabled = enabled && main.EditedFeatureLayer != null && main.EditedFeatureLayer.Editing && main.EditedFeatureLayer.AllowCreateFeatures && main.EditedFeatureLayer.ShapeType == GeometryType.MultiPolygon && main.GetTopActiveWorkLayer() != null;
        }

        #endregion ITool Members
    }
}
