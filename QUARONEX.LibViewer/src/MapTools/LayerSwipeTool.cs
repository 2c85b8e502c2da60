/*
 * Clips the drawing of the selected layers to one side of a line that follows the mouse, so the
 * layers beneath show on the other side. A left press fixes the swipe direction from the nearest
 * map edge. Each move then sets a SwipeInfo with that direction and the mouse coordinate as the
 * GraphicsClipExtent of every current layer, and a release clears them again. GetStatus keeps
 * currentLayers in step with the select-layer command and removes clips from layers that are no
 * longer tracked. Maps are refreshed only when a layer's clip actually changes.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.Rendering;

namespace QUARONEX.LibViewer.MapTools
{
    public partial class LayerSwipeTool : BaseTool
    {
        private enum SwipeDirection
        {
            None,
            Up,
            Down,
            Left,
            Right,
        }

        /// <summary>
        /// Describes one clip by direction and coordinate. Value equality lets setSwipeExtent skip
        /// redundant refreshes.
        /// </summary>
        private class SwipeInfo : IGraphicsClipExtent
        {
            private readonly SwipeDirection SwipeDirection;
            private readonly double SwipePosition;

            public SwipeInfo(SwipeDirection swipeDirection, double swipePosition)
            {
                SwipeDirection = swipeDirection;
                SwipePosition = swipePosition;
            }

            /// <summary>
            /// Moves one side of the extent to the swipe coordinate and keeps the rest. For Y from
            /// 0 to 100, Down at 60 keeps 0 to 60, while Down at 120 clips nothing and returns
            /// false.
            /// </summary>
            private bool IsClipping(Extent extent, out Extent clippedExtent)
            {
                clippedExtent = extent;

                switch (SwipeDirection)
                {
                    case SwipeDirection.Down:
                        if (SwipePosition < extent.Max.Y)
                        {
                            clippedExtent.Max.Y = SwipePosition;
                            return true;
                        }
                        break;
                    case SwipeDirection.Up:
                        if (SwipePosition > extent.Min.Y)
                        {
                            clippedExtent.Min.Y = SwipePosition;
                            return true;
                        }
                        break;
                    case SwipeDirection.Right:
                        if (SwipePosition > extent.Min.X)
                        {
                            clippedExtent.Min.X = SwipePosition;
                            return true;
                        }
                        break;
                    case SwipeDirection.Left:
                        if (SwipePosition < extent.Max.X)
                        {
                            clippedExtent.Max.X = SwipePosition;
                            return true;
                        }
                        break;
                }

                return false;
            }

            public AppliedRendererClip ApplyClip(DrawMapInfo mapInfo, Renderer renderer)
            {
                // The clipped map extent is turned into a pixel range and intersected with the
                // renderer's clip. Null is returned when nothing needs clipping.
                if (IsClipping(mapInfo.Extent, out Extent extent))
                {
                    IndexExtent indexExtent = mapInfo.getRelevantPixelRange(extent);

                    // The old region is captured before intersecting so that AppliedRendererClip
                    // can restore it.
                    Region originalRegion = renderer.Clip;
                    renderer.IntersectClip(new RectangleF(indexExtent.Start.X - 0.5f, indexExtent.Start.Y - 0.5f,
                        indexExtent.Width, indexExtent.Height));

                    return new AppliedRendererClip(renderer, originalRegion);
                }

                return null;
            }

            private bool Equals(SwipeInfo other)
            {
                return this.SwipeDirection == other.SwipeDirection && this.SwipePosition.Equals(other.SwipePosition);
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj)) return false;
                if (ReferenceEquals(this, obj)) return true;
                if (obj.GetType() != this.GetType()) return false;
                return Equals((SwipeInfo)obj);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // The direction is multiplied by 397 before XOR so that direction and position
                    // both spread the hash.
                    return ((int)this.SwipeDirection * 397) ^ SwipePosition.GetHashCode();
                }
            }
        }

        protected readonly BaseSelectLayerCommand selectLayerCommand;
        /// <summary>
        /// The layers that currently carry swipe clips. GetStatus compares this array by reference.
        /// </summary>
        protected BaseLayer[] currentLayers;

        /// <summary>
        /// None means no drag is in progress; mouse moves then only update the cursor.
        /// </summary>
        private SwipeDirection swipeDirection = SwipeDirection.None;

        public LayerSwipeTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem, BaseSelectLayerCommand _selectLayerCommand) :
            base(_main, ResLibViewerStrings.Swipe, ResLibViewerImages.Swipe, arrangeable, _button, _menuItem, false, "LayerEffects")
        {
            Category = ResLibViewerStrings.Map_Viewing_Controls;
            selectLayerCommand = _selectLayerCommand;
        }

        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);

            BaseLayer[] selectedLayers = null;
            if (selectLayerCommand != null)
            {
                selectedLayers = selectLayerCommand.SelectedLayers;
            }

            // The tool is disabled when there is no select-layer command or nothing is selected.
            enabled = enabled && (selectedLayers != null);

            // When the selection array changes, the old layers lose their clips directly, without
            // a refresh, so none keeps a stale clip.
            if (selectedLayers != currentLayers)
            {
                if (currentLayers != null)
                {
                    foreach (BaseLayer currentLayer in currentLayers)
                    {
                        currentLayer.GraphicsClipExtent = null;
                    }
                }

                currentLayers = selectedLayers;
            }
        }

        protected override void DeactivateInternal()
        {
            base.DeactivateInternal();

            // Clips are cleared on deactivation so no layer stays partly hidden.
            clearSwipeExtent();
        }

        public override void OnMouseDown(MapControl mapControl, MouseEventArgs e)
        {
            base.OnMouseDown(mapControl, e);

            if (e.Button == MouseButtons.Left)
            {
                DVector2 pos = mapControl.MapInfo.PixelToMap(e.X, e.Y);

                // The direction stays fixed for the whole drag; a press outside the map gives
                // None, and no clip is set.
                swipeDirection = getSwipeDirection(mapControl, pos);

                foreach (MapControl map in main.MapControls.OfType<MapControl>())
                {
                    // The wait cursor is turned off for the drag and turned back on at left mouse
                    // up.
                    map.UseWaitCursorWhenDrawing = false;
                }

                // The clip is applied at the press position at once, before any movement.
                OnMouseMove(mapControl, e);
            }
        }

        public override void OnMouseMove(MapControl mapControl, MouseEventArgs e)
        {
            base.OnMouseMove(mapControl, e);

            DVector2 pos = mapControl.MapInfo.PixelToMap(e.X, e.Y);

            if (swipeDirection != SwipeDirection.None)
            {
                if (currentLayers != null)
                {
                    // Drawing is suspended while all layers are updated, and the finally block
                    // resumes it even if an update throws.
                    main.SuspendDrawing();
                    try
                    {
                        foreach (BaseLayer currentLayer in currentLayers)
                        {
                            double swipePos;

                            // Up and Down follow the mouse Y, while Left and Right follow its X.
                            if (swipeDirection == SwipeDirection.Down)
                            {
                                swipePos = pos.Y;
                                main.SetMapCursor(Cursors.SizeNS);
                            }
                            else if (swipeDirection == SwipeDirection.Up)
                            {
                                swipePos = pos.Y;
                                main.SetMapCursor(Cursors.SizeNS);
                            }
                            else if (swipeDirection == SwipeDirection.Left)
                            {
                                swipePos = pos.X;
                                main.SetMapCursor(Cursors.SizeWE);
                            }
                            else
                            {
                                swipePos = pos.X;
                                main.SetMapCursor(Cursors.SizeWE);
                            }

                            setSwipeExtent(currentLayer,
                                new SwipeInfo(swipeDirection, swipePos));
                        }
                    }
                    finally
                    {
                        main.ResumeDrawing();
                    }
                }
            }
            else
            {
                // While hovering, the cursor shows which way a drag would swipe; outside the map
                // it is left unchanged.
                SwipeDirection result = getSwipeDirection(mapControl, pos);

                if (result == SwipeDirection.Down)
                {
                    main.SetMapCursor(Cursors.PanSouth);
                }
                else if (result == SwipeDirection.Up)
                {
                    main.SetMapCursor(Cursors.PanNorth);
                }
                else if (result == SwipeDirection.Right)
                {
                    main.SetMapCursor(Cursors.PanEast);
                }
                else if (result == SwipeDirection.Left)
                {
                    main.SetMapCursor(Cursors.PanWest);
                }
            }
        }

        public override void OnMouseUp(MapControl mapControl, MouseEventArgs e)
        {
            base.OnMouseUp(mapControl, e);

            if (e.Button == MouseButtons.Left)
            {
                // On release the clips are removed, so the layers draw in full again.
                clearSwipeExtent();

                swipeDirection = SwipeDirection.None;

                foreach (MapControl map in main.MapControls.OfType<MapControl>())
                {
                    map.UseWaitCursorWhenDrawing = true;
                }
            }
        }

        /// <summary>
        /// A swipe starts from the map edge nearest pos: from the top edge it swipes down, from the
        /// bottom up, from the left edge right and from the right edge left. Distances are taken
        /// relative to the extent's height and width, so the diagonals divide the map. Outside the
        /// map there is no swipe.
        /// </summary>
        private static SwipeDirection getSwipeDirection(MapControl mapControl, DVector2 pos)
        {
            Extent extent = mapControl.MapInfo.Extent;
            if (!extent.isPointInside(pos) || extent.Width <= 0 || extent.Height <= 0)
            {
                return SwipeDirection.None;
            }
            // For an extent of 200 by 100 from the origin and pos (20,60), the values are top 0.4,
            // bottom 0.6, left 0.1 and right 0.9, so the result is Right. On ties, top wins, then
            // bottom, then left.
            double top = (extent.Max.Y - pos.Y) / extent.Height;
            double bottom = (pos.Y - extent.Min.Y) / extent.Height;
            double left = (pos.X - extent.Min.X) / extent.Width;
            double right = (extent.Max.X - pos.X) / extent.Width;
            double nearest = Math.Min(Math.Min(top, bottom), Math.Min(left, right));
            if (nearest == top)
            {
                return SwipeDirection.Down;
            }
            if (nearest == bottom)
            {
                return SwipeDirection.Up;
            }
            return nearest == left ? SwipeDirection.Right : SwipeDirection.Left;
        }

        /// <summary>
        /// Removes the swipe clip from every current layer, refreshing only those that had one.
        /// </summary>
        private void clearSwipeExtent()
        {
            if (currentLayers != null)
            {
                main.SuspendDrawing();
                try
                {
                    foreach (BaseLayer currentLayer in currentLayers)
                    {
                        setSwipeExtent(currentLayer, null);
                    }
                }
                finally
                {
                    main.ResumeDrawing();
                }
            }
        }

        private void setSwipeExtent(BaseLayer currentLayer, SwipeInfo swipeExtent)
        {
            // The layer changes only when exactly one of the old and new clips is null, or when
            // the new clip differs by value. The refresh covers just the draw phases the layer
            // uses.
            if (currentLayer.GraphicsClipExtent == null !=
                (swipeExtent == null) || (swipeExtent != null && !swipeExtent.Equals(currentLayer.GraphicsClipExtent)))
            {
                currentLayer.GraphicsClipExtent = swipeExtent;
                main.RefreshMaps(currentLayer.GetUsedDrawPhasesExRecursive());
            }
        }
    }
}
