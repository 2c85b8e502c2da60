/*
 * Samples time-series layer values at a clicked map position and lists them in a results window
 * per map control. A left click snaps the pointer position, looks up its height and passes the
 * resulting point to ShowPixelInfo. ShowPixelInfo stores the point in the highlight element and
 * refills that control's PixelValuesForm with one row per collected value for each configured
 * timestamp. Initialize must supply the timestamps before ShowPixelInfo runs, since it iterates
 * dateTimes directly. Closing a window, or the map control it belongs to, removes the dictionary
 * entry and clears the highlight point when it was the last clicked one.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapTools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Extensions.TimeLine
{
    public sealed class ShowTimeValuesTool : BaseTool
    {
        /// <summary>
        /// One results window per map control; entries are added in ShowPixelInfo and removed only
        /// in form_Closed.
        /// </summary>
        private Dictionary<IMapControl, PixelValuesForm> forms = new Dictionary<IMapControl, PixelValuesForm>();
        private Cursor mapCursor = null;
        private IMapControl lastClickedMapControl = null;
        /// <summary>
        /// Drawn with the highlight symbology; its geometry holds the last sampled point and is
        /// reset to null when that point's window closes.
        /// </summary>
        private readonly ShapeElement clickedPointElement;
        private List<DateTime> dateTimes = null;
        private BaseLayer groupLayer = null;
        private readonly SnapElementsHelper snapElementsHelper;

        public override Cursor MapCursor
        {
            get
            {
                if (mapCursor == null)
                {
                    // Built lazily from the embedded cursor bytes on first access and reused
                    // afterwards.
                    mapCursor = new Cursor(new MemoryStream(ResLibViewerCursors.PixelInfoCursor));
                }
                return mapCursor;
            }
        }

        public ShowTimeValuesTool(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, null, null, false, _button, _menuItem, false)
        {
            clickedPointElement = new ShapeElement("PixelInfo Point", null, main.ViewingSettings.HighlightSymbology);

            snapElementsHelper = new SnapElementsHelper(main);

            // Closing the form raises FormClosed, so form_Closed also runs here and drops the
            // dictionary entry.
            main.MapControlClosedEvent += Main_MapControlClosedEvent;
        }

        private void Main_MapControlClosedEvent(MapViewerManager manager, IMapControl mapControl)
        {
            if (forms.TryGetValue(mapControl, out PixelValuesForm form))
            {
                form.Close();
            }
        }

        /// <summary>
        /// A null groupLayer falls back to the manager's LayerGroup, so ShowPixelInfo always has a
        /// layer to query.
        /// </summary>
        public void Initialize(List<DateTime> dateTimes, BaseLayer groupLayer)
        {
            this.dateTimes = dateTimes;
            this.groupLayer = groupLayer;

            if (this.groupLayer == null)
            {
                this.groupLayer = main.LayerGroup;
            }
        }

        protected override void ActivateInternal()
        {
            base.ActivateInternal();

            // Snap elements exist only while the tool is active; deactivation removes them and
            // refreshes graphics so they disappear from the maps.
            snapElementsHelper.AddElements();
        }

        protected override void DeactivateInternal()
        {
            base.DeactivateInternal();

            snapElementsHelper.RemoveElements();

            main.RefreshMaps(MapRefresh.Graphics);
        }

        #region commands code
        public override bool AllowKeyShortCut { get { return false; } }

        public override void OnMouseDown(MapControl mapControl, MouseEventArgs e)
        {
            try
            {
                base.OnMouseDown(mapControl, e);
                if (e.Button == MouseButtons.Left)
                {
                    DVector2 clickPt = mapControl.MapInfo.PixelToMap(e.X, e.Y);
                    // The snapped clickPos, not the raw clickPt, is what gets sampled; shape
                    // elements already on this map control are offered as snap targets.
                    SnapPosition(
                     mapControl, // map control
                     clickPt, // current position
                     SnappingOption.Always, // snapping options
                     SnappingOption.Always, // snapping options
                     SnappingOption.OnlyWhenShiftPressed, // snapping options
                     SnappingOption.OnlyWhenShiftPressed, // snapping options
                     true, // draw snap indicator
                     snapElementsHelper, // list of elements to exclude
                     out DVector2 clickPos,
                     new GeometriesSnappingHelper(main, mapControl.GraphicElements.OfType<ShapeElement>().Select(p => (p.geometry, true, false, (ISnapInfo)new SimpleSnapInfo(p.Name))))
                    );

                    // The point is built even when no height is found, with the success flag
                    // passed to DPoint next to the height.
                    bool getHeightp = main.TryGetPointHeight(clickPos, out double height);

                    DPoint clickedPoint = new DPoint(clickPos.X, clickPos.Y, height, main.SpatialReference, getHeightp);
                    ShowPixelInfo(clickedPoint, mapControl);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged instead of rethrown, so one bad click leaves the tool
                // usable.
                GlobalLog.LogError(ex);
            }
        }

        public override void OnMouseMove(MapControl mapControl, MouseEventArgs e)
        {
            base.OnMouseMove(mapControl, e);

            DVector2 clickPt = mapControl.MapInfo.PixelToMap(e.X, e.Y);
            // Same snapping as a click, but the result is discarded; it runs only to draw the snap
            // indicator under the pointer.
            SnapPosition(
                mapControl, // map control
                clickPt, // current position
                SnappingOption.Always, // snapping options
                SnappingOption.Always, // snapping options
                SnappingOption.OnlyWhenShiftPressed, // snapping options
                SnappingOption.OnlyWhenShiftPressed, // snapping options
                true, // draw snap indicator
                snapElementsHelper, // list of elements to exclude
                out DVector2 clickPos,
                new GeometriesSnappingHelper(main, mapControl.GraphicElements.OfType<ShapeElement>().Select(p => (p.geometry, true, false, (ISnapInfo)new SimpleSnapInfo(p.Name))))
                );
        }

        public void ShowPixelInfo(DPoint point, IMapControl mapControl)
        {
            clickedPointElement.geometry = point;

            lastClickedMapControl = mapControl;

            main.RefreshMaps(MapRefresh.Graphics);

            if (!forms.TryGetValue(mapControl, out PixelValuesForm promptForm))
            {
                promptForm = new PixelValuesForm(mapControl);
                // Column 2 receives the formatted timestamp in each row added below.
                promptForm.DataGridView.Columns[2].HeaderText = ResLibGoStrings.Timestamp;

                promptForm.FormClosed += form_Closed;

                forms.Add(mapControl, promptForm);

                // Only a newly created window is shown on top of the main form; an existing one is
                // only restored and refilled.
                promptForm.ShowOnTopOf(main.Form);
            }

            //	Pop to top if window is minimized.
            if (promptForm.WindowState == FormWindowState.Minimized)
            {
                promptForm.WindowState = FormWindowState.Normal;
            }

            promptForm.Point = point;
            mapControl.RefreshMap(MapRefresh.Graphics);

            // Old rows are cleared so the grid shows only the current point's values.
            promptForm.DataGridView.Rows.Clear();

            // The lock spans all lookups, and finally releases it even when CollectTimeLineValues
            // throws.
            main.EnterLock();
            try
            {
                foreach (DateTime dt in dateTimes)
                {
                    List<(BaseLayer, double)> values = new List<(BaseLayer, double)>();
                    // A fresh list per timestamp keeps rows grouped by time: for example, 3
                    // timestamps that each yield 2 layer values give 6 rows in dateTimes order.
                    groupLayer.CollectTimeLineValues(dt, point.Vec2, values);

                    foreach (var val in values)
                    {
                        promptForm.DataGridView.Rows.Add(new object[]
                        {
                            val.Item1.Name,
                            val.Item2,
                            dt.ToString("yyyy-MM-dd HH:mm:ss")
                        });
                    }
                }

            }
            finally
            {
                main.ExitLock();
            }

            promptForm.Text = "PixelInfo  " + Rendering.MiscViewerHelpers.GetCoordinateString(point, main.ViewingSettings.CoordinateDisplayFormat, main.ViewingSettings.CustomSpatRef);

            promptForm.Focus();
            // The form is focused first, then focus goes back to the map control.
            mapControl.Focus();
        }

        private void form_Closed(object sender, FormClosedEventArgs e)
        {
            IMapControl mapControl = null;
            // The dictionary is keyed by map control, so the closed form is found by scanning the
            // values by reference.
            foreach (IMapControl key in forms.Keys)
            {
                if (forms[key] == sender)
                {
                    mapControl = key;
                    break;
                }
            }

            if (mapControl != null)
            {
                // The highlight is cleared only when the closed window belongs to the control that
                // was clicked last; otherwise the point belongs to another window.
                if (lastClickedMapControl == mapControl)
                {
                    clickedPointElement.geometry = null;
                    lastClickedMapControl = null;
                    main.RefreshMaps(MapRefresh.Graphics);
                }
                forms.Remove(mapControl);
            }
        }
        #endregion
    }
}
