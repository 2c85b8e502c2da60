/*
 * Abstract base for a two-click rotation tool. The first left click asks the subclass for the
 * geometry to rotate; if it gets some, it fixes the snapped click point as the center and starts a
 * preview. Mouse moves then set the angle through rotationTransform and redraw a rotated copy. A
 * second left click, or a typed angle from the right-click menu, passes the transform to
 * RotateObjects. Escape cancels without rotating.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;

namespace QUARONEX.LibViewer.MapTools
{
    public abstract class BaseRotationTool : BaseTool
    {
        private readonly ShapeElement CenterPointElement;
        private readonly LabelElement CenterLabelElement;
        private readonly ShapeElement movedObjectsElement;
        /// <summary>
        /// 0 while waiting for the center click, 1 while a rotation is in progress.
        /// </summary>
        private int index;
        /// <summary>
        /// Unrotated geometry; each preview transforms it again from scratch, so rotations do not
        /// add up between mouse moves.
        /// </summary>
        private DGeometryCollection movingObjects;
        private readonly SnapElementsHelper snapElementsHelper;
        private RotationTransform rotationTransform;

        protected BaseRotationTool(MapViewerManager _main, string name, System.Drawing.Image icon, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem, params string[] requiredExtensions)
            : base(_main, name, icon, arrangeable, _button, _menuItem, false, requiredExtensions)
        {
            CenterPointElement = new ShapeElement("CenterPointElement", null, main.ViewingSettings.BigCrossSymbology);
            CenterLabelElement = new LabelElement("CenterLabelElement", "", null, new Symbology());
            movedObjectsElement = new ShapeElement("Moved Objects", null, main.FeatureEditingSettings.CombinedSketchSymbology);
            snapElementsHelper = new SnapElementsHelper(main);
        }

        /// <summary>
        /// Resets to the waiting state and adds the graphic elements, which DeactivateInternal
        /// removes again.
        /// </summary>
        protected override void ActivateInternal()
        {
            base.ActivateInternal();
            CenterPointElement.geometry = null;
            CenterLabelElement.point = null;
            index = 0;
            main.GraphicElements.Add(CenterPointElement);
            main.GraphicElements.Add(CenterLabelElement);
            main.GraphicElements.Add(movedObjectsElement);
            snapElementsHelper.AddElements();
        }

        protected override void DeactivateInternal()
        {
            base.DeactivateInternal();
            main.GraphicElements.Remove(CenterPointElement);
            main.GraphicElements.Remove(CenterLabelElement);
            main.GraphicElements.Remove(movedObjectsElement);
            snapElementsHelper.RemoveElements();
            main.RefreshMaps(MapRefresh.Graphics);
        }

        public override void OnMouseLeave(MapControl mapControl, System.EventArgs e)
        {
            base.OnMouseLeave(mapControl, e);
            // Shows the unrotated geometry again when the cursor leaves the map.
            movedObjectsElement.geometry = movingObjects;
            main.RefreshMaps(MapRefresh.Graphics);
        }

        public override void OnMouseDown(MapControl mapControl, MouseEventArgs e)
        {
            base.OnMouseDown(mapControl, e);
            if (e.Button == MouseButtons.Left)
            {
                // With no rotatable objects, a message is shown and the tool stays at index 0;
                // drawing is suspended around this setup and always resumed.
                if (index == 0)
                {
                    main.SuspendDrawing();
                    try
                    {
                        var geom = CollectRotatedObjects();
                        if (geom != null)
                        {
                            var pos = mapControl.MapInfo.PixelToMap(e.X, e.Y);
                            // Vertex and edge snapping always apply here; the other two options
                            // snap only while Shift is held.
                            SnapPosition(mapControl, pos, SnappingOption.Always, SnappingOption.Always, SnappingOption.OnlyWhenShiftPressed, SnappingOption.OnlyWhenShiftPressed, true, snapElementsHelper, out pos);
                            CenterPointElement.geometry = CenterLabelElement.point = new DPoint(pos, main.SpatialReference);
                            CenterLabelElement.Text = "0 °";
                            // The rotation starts at 0 about the snapped center.
                            rotationTransform = new RotationTransform(pos, 0);
                            movingObjects = geom;
                            movedObjectsElement.geometry = movingObjects;
                            index++;
                        }
                        else
                            MessageBoxEx.Show(ResLibViewerStrings.No_rotatable_layers_selected_, Text);
                    }
                    finally
                    {
                        main.ResumeDrawing();
                    }
                }
                else if (index == 1)
                {
                    FinishRotation();
                }
            }
            else if (e.Button == MouseButtons.Right && index == 1)
            {
                // During a rotation, the right-click menu offers Set Angle; a confirmed number
                // replaces the mouse-driven angle and finishes at once.
                var cms = new LargeIconContextMenuStrip { Items = { { ResLibViewerStrings.Set_Angle, null, (sender, args) =>
                {
                    var angleForm = new GetNumberForm(ResLibViewerStrings.Angle, 0);
                    if (angleForm.ShowDialogEx() == DialogResult.OK)
                    {
                        rotationTransform.Angle = angleForm.number;
                        FinishRotation();
                    }
                }
                }
                } };
                cms.DisposeContextMenuWhenClosed();
                cms.Show(mapControl, e.Location);
            }
        }

        /// <summary>
        /// State is cleared before RotateObjects is called, and the transform keeps its last angle.
        /// </summary>
        private void FinishRotation()
        {
            index = 0;
            CenterPointElement.geometry = CenterLabelElement.point = null;
            movingObjects = null;
            movedObjectsElement.geometry = null;
            RotateObjects(rotationTransform);
        }

        public override void OnMouseMove(MapControl mapControl, MouseEventArgs e)
        {
            // Snapping runs on every move, even before a center is set.
            var pos = mapControl.MapInfo.PixelToMap(e.X, e.Y);
            SnapPosition(mapControl, pos, SnappingOption.Always, SnappingOption.Always, SnappingOption.OnlyWhenShiftPressed, SnappingOption.OnlyWhenShiftPressed, true, snapElementsHelper, out pos);
            if (index == 1)
            {
                var angle = rotationTransform.SetRotationPoint(pos);
                // Shown with at most one decimal; for example, 37.46 becomes "37.5 °".
                CenterLabelElement.Text = angle.ToString("0.#") + " °";
                movedObjectsElement.geometry = movingObjects.CreateTransformed(rotationTransform);
                main.RefreshMaps(MapRefresh.Graphics);
            }
        }

        public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
        {
            // Cancels without calling RotateObjects; the key still goes on to the base handler.
            if (e.KeyCode == Keys.Escape)
            {
                index = 0;
                CenterPointElement.geometry = CenterLabelElement.point = null;
                movingObjects = null;
                movedObjectsElement.geometry = null;
                main.RefreshMaps(MapRefresh.Graphics);
                e.Handled = true;
            }
            base.OnKeyDown(mapControl, e);
        }

        protected abstract DGeometryCollection CollectRotatedObjects();
        protected abstract void RotateObjects(RotationTransform rotationTransform);
    }
}
