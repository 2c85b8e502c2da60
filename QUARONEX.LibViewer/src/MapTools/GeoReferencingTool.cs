/*
 * Map tool for setting georeferencing points, bound to a form that supplies custom transformation
 * settings. It keeps one line graphic and a set of snap elements that go onto the map while the
 * tool is active and come off when it is deactivated. The line graphic is emptied on activation,
 * on deactivation and whenever the mouse leaves the map.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;

namespace QUARONEX.LibViewer.MapTools
{
    public class GeoReferencingTool : BaseTool
    {
        #region members

        private readonly ShapeElement lineElement;

        public event LineChangedEventHandler LineChanged;
        private readonly DVector2[] points = new DVector2[2];

        private readonly CustomTransformationSettings customTransformationSettings;
        private readonly IGeoReferencingForm form;
        private int index;
        private readonly SnapElementsHelper snapElementsHelper;
        private int dragPointIndex = -1;

        #endregion members

        public delegate void LineChangedEventHandler(object sender, DVector2[] points);

        public GeoReferencingTool(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem, IGeoReferencingForm form)
            : base(_main, ResLibViewerStrings.SetGeoreferencingPoints, null, false, _button, _menuItem, false)
        {
            this.form = form;
            customTransformationSettings = form.CustomTransformationSettings;
            // Line graphic drawn with the sketch line symbology from editing settings; it starts
            // with no geometry.
            lineElement = new ShapeElement("LineElement", null, main.FeatureEditingSettings.SketchLineSymbology);
            snapElementsHelper = new SnapElementsHelper(main);
        }

        #region ITool Members

        public override bool AllowKeyShortCut
        {
            // Keyboard shortcuts are turned off for this tool.
            get { return false; }
        }

        #endregion ITool Members

        #region BaseTool methods

        protected override void ActivateInternal()
        {
            base.ActivateInternal();
            // Clearing the geometry before adding the element keeps a line from an earlier
            // activation from showing again.
            lineElement.geometry = null;
            index = 0;
            main.GraphicElements.Add(lineElement);

            snapElementsHelper.AddElements();
        }

        protected override void DeactivateInternal()
        {
            base.DeactivateInternal();
            // Geometry is cleared and both graphics removed before the refresh, so the redraw no
            // longer shows them.
            lineElement.geometry = null;
            main.GraphicElements.Remove(lineElement);
            snapElementsHelper.RemoveElements();
            main.RefreshMaps(MapRefresh.Graphics);
        }

        #endregion BaseTool methods

        #region ITool Members

        public override Cursor MapCursor
        {
            get { return Cursors.Cross; }
        }

        public override void OnMouseLeave(MapControl mapControl, EventArgs e)
        {
            base.OnMouseLeave(mapControl, e);
            // Clearing the line and redrawing the graphics hides it while the pointer is outside
            // the map.
            lineElement.geometry = null;
            main.RefreshMaps(MapRefresh.Graphics);
        }

        #endregion ITool Members
    }
}
