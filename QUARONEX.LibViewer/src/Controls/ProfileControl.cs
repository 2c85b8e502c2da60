/*
 * Draws a height profile of a map line inside a panel and lets the user add a map point from it.
 * Init hands over the profile and fill shapes, the vertex positions, the line's map vertices and
 * the map manager, then repaints. Each paint rebuilds the scaling, hands exaggeration and height
 * range back to the form, and draws the fill, vertex lines, profile, slope labels and mouse
 * marker. The drawing info built while painting is kept in a field, so the add-point menu does
 * nothing until a paint has set it. A right click records the pixel that the menu item later turns
 * into a map position along the line.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Rendering;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Controls
{
   public partial class ProfileControl : Panel
   {
      private ShapeElement profileShape;
      private ShapeElement polygonShape;
      /// <summary>
      /// Profile positions of the line's vertices; only X is read.
      /// </summary>
      private List<DVector2> vertexXs;
      private ProfileForm form;
      private MapViewerManager main;
      /// <summary>
      /// Vertices of the profiled line in map coordinates, paired with origSpatRef; sub-lines for
      /// slopes and added points are built from them.
      /// </summary>
      private System.Collections.Immutable.ImmutableArray<DVector2> mapPoints;
      /// <summary>
      /// Scaling of the last paint, read by the slope labels and the add-point handler.
      /// </summary>
      private DrawMapInfo mapInfo;
      private ShapeElement mouseRect;
      private ShapeElement mapMouseRect;
      private ContextMenuStrip contextMenuStrip;
      private ToolStripMenuItem toolStripMenuItem_AddPoint;
      private Symbology vertexSymbology;
      private Symbology labelSymbology;
      /// <summary>
      /// Length of the line in map units; dividing it by the profile extent width gives map units
      /// per profile X unit.
      /// </summary>
      private double length;
      /// <summary>
      /// Map spatial reference captured in Init and used for every line and point built here.
      /// </summary>
      private ISpatRef origSpatRef;
      /// <summary>
      /// Pixel of the last right click, read by the add-point handler.
      /// </summary>
      private int lastX;
      private int lastY;
      private IContainer components;

      public ProfileControl()
      {
         InitializeComponent();
         this.DoubleBuffered = true;

         vertexSymbology = new Symbology() { LinePen = MultiPen.Create("Simple Red Dashed", null, SimpleSinglePen.Create(Color.Red, 1f, [3, 2])) };
         // Takes its font from the vertex symbology's labeling, so both share one font.
         labelSymbology = new Symbology() { Labeling = Labeling.Create("slope", string.Empty, vertexSymbology.Labeling.Font, Color.Red, ContentAlignment.TopCenter, 0f, 0f, TextAlignment.Center, false, Color.White, Color.Black, false, true, Color.White, 2, 0) };

         mouseRect = new ShapeElement("Mouse Height", null, null);
      }

      public void Init(ProfileForm form, ShapeElement profileShape, double length, ShapeElement polygonShape, List<DVector2> vertexXs, MapViewerManager main, System.Collections.Immutable.ImmutableArray<DVector2> mapPoints, ShapeElement mapMouseRect)
      {
         this.form = form;
         this.profileShape = profileShape;
         this.polygonShape = polygonShape;
         this.vertexXs = vertexXs;
         this.main = main;
         this.origSpatRef = this.main.SpatialReference;
         this.mapPoints = mapPoints;
         this.mapMouseRect = mapMouseRect;
         // The profile's mouse marker is drawn with the same symbology as its map counterpart.
         mouseRect.Symbology = mapMouseRect.Symbology;
         this.length = length;
         this.Refresh();
      }

      protected override void OnPaint(PaintEventArgs e)
      {
         DrawProfile(e);
      }

      public void DrawProfile(PaintEventArgs e)
      {
         if (profileShape != null)
         {
            var extent = profileShape.geometry.Extent;
            // A zero width would make dx and the X scale divide by zero, so nothing is drawn.
            if (extent.Width == 0)
            {
               return;
            }

            // A flat profile would give a zero vertical scale; widening it by one unit each way
            // keeps the scale finite.
            if (extent.Height < 0.0000000001d)
            {
               // single height
               extent.Min.Y--;
               extent.Max.Y++;
            }

            // The using declaration disposes the renderer when the method ends.
            using var renderer = main.RenderingCore.StartRendering(SymbolCacheInstance.DefaultSymbolCacheInstance, e.Graphics, false, RendererFlag.None);
            {
               var dx = length / extent.Width; // distance in map units per raster unit
               var drawZoomScale = new DVector2(extent.Width / this.ClientRectangle.Width, extent.Height / this.ClientRectangle.Height);

               double exageration = 5;
               double minHeight = extent.Min.Y;
               double maxHeight = extent.Max.Y;

               if (form.AutoExaggeration == false)
               {
                  exageration = form.Exaggeration;
                  // Picks the top height so that a vertical pixel covers exaggeration times fewer
                  // units than a horizontal one. Example: length 1000, width 100 (dx 10), client
                  // 500x200, exaggeration 2: X scale 0.2, maxHeight = min + 0.2*10/2*200 = min +
                  // 200, so one pixel is 2 map units across and 1 height unit up.
                  maxHeight = minHeight + drawZoomScale.X * dx / exageration * this.ClientRectangle.Height;
                  drawZoomScale.Y = (maxHeight - minHeight) / this.ClientRectangle.Height;
               }

               // Set bounds override the derived range, including the manual exaggeration's
               // maxHeight, and the Y scale follows them.
               if (form.MinHeight.HasValue || form.MaxHeight.HasValue)
               {
                  if (form.MinHeight.HasValue)
                  {
                     minHeight = form.MinHeight.Value;
                  }

                  if (form.MaxHeight.HasValue)
                  {
                     maxHeight = form.MaxHeight.Value;
                  }

                  drawZoomScale.Y = (maxHeight - minHeight) / this.ClientRectangle.Height;
               }

               if (form.AutoExaggeration == true)
               {
                  // Map units per horizontal pixel over height units per vertical pixel; with 2
                  // and 0.5 the result is 4.
                  exageration = drawZoomScale.X * dx / drawZoomScale.Y;
               }

               // Written back so the form shows them; on later paints, bounds still set on the
               // form are what the check above reads.
               form.Exaggeration = exageration;
               form.MaxHeight = maxHeight;
               form.MinHeight = minHeight;

               // Maps profile X from extent.Min.X and heights from minHeight, using the scales
               // above.
               mapInfo = new QUARONEX.LibGo.Drawing.Vector.DrawMapInfo(this.ClientRectangle.Width, this.ClientRectangle.Height, new DVector2(extent.Min.X, minHeight), drawZoomScale, null, Symbology.DisplayDpi);

               // draw profilepolygon - fill

               if (polygonShape != null)
               {
                  // Pen and brush are rebuilt each paint because the gradient spans the current
                  // client rectangle.
                  polygonShape.Symbology.LinePen = MultiPen.CreateSimplePen("Profile Pen", null, Color.Black, 1f);

                  // The gradient spans the client rectangle at 90 degrees, white to blue.
                  var fill = FillBrush.Create("Profile Gradient Brush", null, LinearGradientFillBrush.Create(new System.Drawing.Drawing2D.LinearGradientBrush(this.ClientRectangle, Color.White, Color.Blue, 90)));
                  polygonShape.Symbology.FillBrush = fill;
                  polygonShape.DrawGraphics(null, mapInfo, renderer);
               }

               // Dense lines skip the vertex markers; the loop also skips the first and last
               // vertex, the profile's ends.
               if (vertexXs != null && vertexXs.Count < 20)
               {
                  // draw lines to vertexes
                  for (int i = 1; i < vertexXs.Count - 1; i++)
                  {
                     var vX = vertexXs[i];
                     // Each marker spans the full drawn height range at the vertex's X.
                     var sh = new ShapeElement("Vertex", new DLine([new DVector2(vX.X, mapInfo.Extent.Max.Y), new DVector2(vX.X, mapInfo.Extent.Min.Y)], null), vertexSymbology);
                     sh.DrawGraphics(null, mapInfo, renderer);
                  }
               }

               if (profileShape != null)
               {
                  profileShape.DrawGraphics(null, mapInfo, renderer);
               }

               // draw slope angles
               foreach (var label in GetSlopeLabels())
               {
                  label.DrawGraphics(null, mapInfo, renderer);
               }

               // draw mouse pos
               mouseRect.DrawGraphics(null, mapInfo, renderer);
            }
         }
      }

      /// <summary>
      /// Yields slope labels lazily; it reads mapInfo, so it must be enumerated after the paint has
      /// set it. Fewer than three map points yield nothing.
      /// </summary>
      private IEnumerable<LabelElement> GetSlopeLabels()
      {
         if (this.profileShape != null)
         {
            var dx = length / this.profileShape.geometry.Extent.Width; // distance in map units per raster unit
            for (int i = 1; i < mapPoints.Length - 1; i++)
            {
               // Every pair with j >= i is profiled: four map points give five GetProfileLine
               // calls per paint.
               for (int j = i; j < mapPoints.Length; j++)
               {
                  // When j equals i the line repeats its last point.
                  var ml = new DLine([mapPoints[i - 1], mapPoints[i], mapPoints[j]], this.origSpatRef);
                  var profil = this.main.GetProfileLine(ml, this.origSpatRef);
                  var firstVertXdiff = Math.Abs(profil.VertexX[1] - profil.VertexX[0]);
                  var slopes = new List<double>();
                  var dhs = new List<double>();
                  var divideBy10 = 1.0;
                  // divideBy10 is still 1 here, so this requires a first step longer than dx.
                  if (firstVertXdiff > dx* divideBy10)
                  {
                     for (int k = 1; k < profil.VertexX.Length; k++)
                     {
                        var dvx = profil.VertexX[k] - profil.VertexX[k - 1];
                        var dvy = profil.VertexY[k] - profil.VertexY[k - 1];

                        // Steps shorter than one profile unit in map terms are ignored.
                        if (dvx < dx)
                        {
                           continue;
                        }

                        // The minimum step grows with the line: length 1000 and cell size 2 give
                        // 1000/(50/2) = 40, so steps must exceed 40*dx.
                        divideBy10 = length / (50 / mapInfo.CellSize.X);
                        if (dvx > dx * divideBy10) // minimum dx for measuring. Otherwise too noisy 
                        {
                           // Slope in percent: a rise of 5 over 100 gives 5.
                           slopes.Add(dvy / dvx * 100);
                           dhs.Add(dvy);
                        }

                        // Sorting inside the loop leaves both lists sorted when it ends.
                        slopes.Sort(); dhs.Sort();
                     }

                     if (slopes.Count > 0)
                     {
                        const int k = 10;
                        // The sorted slopes pass an index- and sign-based SkipWhile and TakeWhile
                        // with k = 10 before averaging, and the mean is scaled by the first step
                        // relative to half the three-point line's width.
                        var slope = QUARONEX.LibGo.Helpers.MathEx.Mean(slopes
                                                           .SkipWhile((x, i) => ((i < k && x < 0) || (i - 1 > slopes.Count - k)))
                                                           .TakeWhile((x, i) => ((i < slopes.Count - k && x > 0) || (i - 1 < k))).ToArray()) * firstVertXdiff / (ml.Extent.Width / 2);

                        // The label sits at the center of the profiled sub-line.
                        var pos = QUARONEX.LibGo.Helpers.GeometryEx.Center(profil.Geometry);
                        yield return new LabelElement("label slope", slope.ToString("0.#") + " %", new DPoint(pos, null), labelSymbology);
                     }
                  }
               }
            }
         }
      }

      protected override void OnMouseLeave(System.EventArgs e)
      {
         base.OnMouseLeave(e);
         // Clears both markers and the form's cursor height so nothing stale stays shown.
         mouseRect.geometry = null;
         if(mapMouseRect != null)
            mapMouseRect.geometry = null;

         form?.SetHeightAtCursor(null);

         this.Refresh();
      }

      protected override void OnMouseClick(MouseEventArgs e)
      {
         base.OnMouseClick(e);
         if (e.Button == MouseButtons.Right)
         {
            // Kept for toolStripMenuItem_AddPoint_Click, which runs after the menu closes.
            lastX = e.X;
            lastY = e.Y;
            this.contextMenuStrip.Show(this, e.X, e.Y);
         }
      }

      /// <summary>
      /// Adds a graphics point on the map where the line passes the profile position at which the
      /// menu was opened.
      /// </summary>
      private void toolStripMenuItem_AddPoint_Click(object sender, System.EventArgs e)
      {
         // Needs a painted scaling and at least one segment to walk.
         if (profileShape == null || mapInfo == null || mapPoints.Length < 2)
         {
            return;
         }
         var extent = profileShape.geometry.Extent;
         // Only the profile X is used; the height at the click is ignored.
         mapInfo.PixelToMap(lastX, lastY, out double profileX, out _);
         // The profile position as a share of the line's length, walked along its segments.
         double distance = Math.Clamp((profileX - extent.Min.X) / extent.Width, 0, 1) * length;
         // Fallback when the distance exceeds every segment, so the point lands on the last
         // vertex.
         DVector2 point = mapPoints[^1];
         for (int i = 1; i < mapPoints.Length; i++)
         {
            double segmentLength = (mapPoints[i] - mapPoints[i - 1]).Length();
            // Zero-length segments are passed without changing the distance. Example: points
            // (0,0), (30,0), (30,40), length 70, click at half: distance 35, minus 30 leaves 5,
            // giving (30,5).
            if (distance <= segmentLength && segmentLength > 0)
            {
               point = mapPoints[i - 1] + (mapPoints[i] - mapPoints[i - 1]) * (distance / segmentLength);
               break;
            }
            distance -= segmentLength;
         }
         string name = main.SuggestLayerName(ResLibViewerStrings.Point);
         // An empty suggested name adds no layer.
         if (!string.IsNullOrEmpty(name))
         {
            main.AddGraphicsLayers(new QUARONEX.LibViewer.Layer.PointLayer(main, name, new DPoint(point, origSpatRef), main.GraphicsSymbology.PointSymbology.Create()));
         }
      }

      protected override void Dispose(bool disposing)
      {
         // The components container owns the context menu created in InitializeComponent.
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      #region Component Designer generated code

      /// <summary> 
      /// Required method for Designer support - do not modify 
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new Container();
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProfileControl));
         contextMenuStrip = new QUARONEX.LibViewer.Helpers.LargeIconContextMenuStrip(this.components);
         toolStripMenuItem_AddPoint = new ToolStripMenuItem();
         contextMenuStrip.SuspendLayout();
         this.SuspendLayout();
         // 
         // contextMenuStrip1
         // 
         contextMenuStrip.AccessibleDescription = null;
         contextMenuStrip.AccessibleName = null;
         resources.ApplyResources(contextMenuStrip, "contextMenuStrip");
         contextMenuStrip.BackgroundImage = null;
         contextMenuStrip.Font = null;
         contextMenuStrip.Items.AddRange(new ToolStripItem[] { toolStripMenuItem_AddPoint });
         contextMenuStrip.Name = "contextMenuStrip1";
      
         // 
         // toolStripMenuItem_AddPoint
         // 
         toolStripMenuItem_AddPoint.AccessibleDescription = null;
         toolStripMenuItem_AddPoint.AccessibleName = null;
         resources.ApplyResources(toolStripMenuItem_AddPoint, "toolStripMenuItem_AddPoint");
         toolStripMenuItem_AddPoint.BackgroundImage = null;
         toolStripMenuItem_AddPoint.Name = "toolStripMenuItem_AddPoint";
         toolStripMenuItem_AddPoint.ShortcutKeyDisplayString = null;
         toolStripMenuItem_AddPoint.Click += new System.EventHandler(toolStripMenuItem_AddPoint_Click);

         // 
         // ProfileControl
         // 
         this.AccessibleDescription = null;
         this.AccessibleName = null;
         resources.ApplyResources(this, "$this");
         this.BackgroundImage = null;

         contextMenuStrip.ResumeLayout(false);
         this.ResumeLayout(false);
      }
      #endregion
   }
}
