/*
 * Selects table-of-contents layers from 2D map drags and clicks and from 3D picks. Each path reads
 * the modifier keys when the gesture finishes, collects layers into a LayerCollection and hands
 * them to a selection with the append and invert flags. It then scrolls the table of contents to
 * the collected layers that are now selected. Ctrl appends, Shift inverts and Alt narrows the
 * result to one layer; the Delete key removes the current selection.
 */
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;

using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.View3D.Controls;
using QUARONEX.LibViewer.View3D.Drawables;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;

namespace QUARONEX.LibViewer.MapTools
{
    public class LayerSelectTool : BaseExtentTool
    {
        /// <summary>
        /// Built like the identify tool's base except for the select-layer text and image and -1
        /// for the numeric argument; snapping is off for all three options.
        /// </summary>
        public LayerSelectTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) :
            base(_main, ResLibViewerStrings.Select_Layer, ResLibViewerImages.layer_select, arrangeable, _button, _menuItem, true, -1,
                SnappingOption.Never, SnappingOption.Never, SnappingOption.Never, _main.ViewingSettings.DragRectangleSymbology, false, true)
        {
        }

        protected override bool useSquare
        {
            get { return false; }
        }

        protected override bool AsGlobalElement => base.AsGlobalElement && main.ShowMultiCursor;

        /// <summary>
        /// Unlike identify, there is no way to skip the check states here, and whether background
        /// layers count comes from OtherSettings.IncludeBackgroundInLayerSelect.
        /// </summary>
        protected override void extentFinished(MapControl mapControl, Extent extent)
        {
            bool append = CurrentKeyState.IsControlPressed();
            // Ctrl appends; Shift toggles inversion, and Ctrl+Shift together cancel inversion
            // because of the XOR.
            bool invert = append ^ CurrentKeyState.IsShiftPressed();
            bool allBelow = CurrentKeyState.IsAltPressed();

            LayerCollection layerCollection = new LayerCollection();

            this.main.RootLayer.GetLayers(
                this.main.ShowMultiCursor ? this.main.CombinedLayerCheckStates : mapControl.LayerNodeStates,
                mapControl.MapInfo, extent, main.OtherSettings.IncludeBackgroundInLayerSelect,
                layerCollection);

            // With Alt only the first collected layer is kept when the drag hits several.
            if (allBelow)
            {
                // The guard also keeps First() from running on an empty collection, where it would
                // throw; zero or one layer passes through unchanged.
                if (layerCollection.Count > 1)
                {
                    layerCollection = new LayerCollection(new BaseLayer[] { layerCollection.First() });
                }
            }

            main.LayerSelection.AddToSelection(layerCollection, append, invert);
            // Only layers that ended up selected are scrolled to, so inverted, deselected layers
            // are skipped.
            BaseLayer.ScrollTOCToLayers(mapControl.TreeViewAdv,
                layerCollection.Where(l => l.IsSelected).ToArray());
        }

        protected override void pointFinished(MapControl mapControl, int mouseX, int mouseY)
        {
            bool append = CurrentKeyState.IsControlPressed();
            bool invert = append ^ CurrentKeyState.IsShiftPressed();
            bool allBelow = CurrentKeyState.IsAltPressed();

            LayerCollection layerCollection = new LayerCollection();

            // Alt picks only the single topmost layer under the point instead of every layer
            // there.
            if (allBelow)
            {
                object featureInfo;
                BaseLayer layer = this.main.RootLayer.GetTopMostLayer(
                    this.main.ShowMultiCursor ? this.main.CombinedLayerCheckStates : mapControl.LayerNodeStates,
                    mapControl.MapInfo, mapControl.MapInfo.PixelToMap(mouseX, mouseY), out featureInfo);

                // When no layer lies under the point, an empty collection is still passed on with
                // the same append and invert flags.
                if (layer != null)
                {
                    layerCollection.Add(layer);
                }

                main.LayerSelection.AddToSelection(layerCollection, append, invert);
            }
            else
            {
                // Like the Alt branch, multi-cursor mode uses the combined layer check states.
                this.main.RootLayer.GetLayers(
                    this.main.ShowMultiCursor ? this.main.CombinedLayerCheckStates : mapControl.LayerNodeStates,
                    mapControl.MapInfo,
                    mapControl.MapInfo.PixelToMap(mouseX, mouseY), layerCollection);
                main.LayerSelection.AddToSelection(layerCollection, append, invert);
            }

            // Shared by both branches, so a single-layer Alt pick and a full point pick scroll the
            // same way.
            BaseLayer.ScrollTOCToLayers(mapControl.TreeViewAdv,
                layerCollection.Where(l => l.IsSelected).ToArray());
        }

        /// <summary>
        /// Delete is marked handled and returns early so the base tool never sees it; every other
        /// key goes to the base handler.
        /// </summary>
        public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                e.Handled = true;
                main.LayerSelection.RemoveSelected(false);
                return;
            }

            base.OnKeyDown(mapControl, e);
        }

        /// <summary>
        /// The 3D path ignores Alt, discards the intersection details and writes to the viewer
        /// session's own selection rather than main.LayerSelection.
        /// </summary>
        public override void OnMainButtonUp(ViewerControl viewer, in DRay ray, in System.Drawing.Point? mousePos)
        {
            BaseLayer layer = viewer.Session.UserInput.getObjectAt(IntersectMode.Approx, in ray, out IntersectInformation _);
            bool append = CurrentKeyState.IsControlPressed();
            bool invert = append ^ CurrentKeyState.IsShiftPressed();

            LayerCollection selection = new LayerCollection();
            if (layer != null)
            {
                 selection.Add(layer);
            }
            else
            {
                // An empty 3D click adds the root layer to the selection instead of selecting
                // nothing.
                selection.Add(main.RootLayer);
            }

            viewer.Session.Selection.AddToSelection(selection, append, invert);
            // Selected layers are scrolled to in the viewer's own tree view. Example: Ctrl without
            // Shift gives append true and invert false, so the picked layer joins the existing
            // selection and is scrolled to.
            BaseLayer.ScrollTOCToLayers(viewer.TreeViewAdv,
                selection.Cast<BaseLayer>().Where(l => l.IsSelected).ToArray());

            // Status message stays visible for 2000 ms.
            main.ShowMessage((layer != null ? layer.Name + " selected" : "No Object selected"), 2000);
        }

    }
}
