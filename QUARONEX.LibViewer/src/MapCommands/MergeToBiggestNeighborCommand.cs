/*
 * Merges each selected polygon of the edited layer into one unselected neighbour from the same
 * layer, then deletes the selected originals. The two concrete subclasses choose the scoring rule
 * through the constructor flag: longest shared boundary, or largest neighbour by its own area.
 * OnClick finishes any open sketch and scores every unselected row against each selected row. It
 * replaces the winning neighbour's geometry with the union, deletes the source rows and selects
 * the grown neighbours, all inside one BeginUpdate/EndUpdate pair.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Windows.Forms;

using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Layer;

#endregion

namespace QUARONEX.LibViewer.MapCommands;

public abstract class MergeToBiggestNeighborCommand : ButtonBaseCommand {
   /// <summary>
   /// True scores neighbours by shared boundary length; false scores them by the neighbour's whole
   /// area. Each subclass sets it once.
   /// </summary>
   private readonly bool longestBorder;

   protected MergeToBiggestNeighborCommand(bool longestBorder, MapViewerManager _main, string name, System.Drawing.Image icon, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem, bool alsoWorksIn3D, params string[] requiredExtensions) : base(_main, name, icon, arrangeable, _button, _menuItem, alsoWorksIn3D, requiredExtensions) {
      this.longestBorder = longestBorder;
   }

   public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled) {
      base.GetStatus(out licensed, out available, out visible, out enabled);
      // Enabling needs an edited, editing, non-Z polygon layer that allows deletes, because the
      // merged source rows are deleted.
      enabled = enabled && main.EditedFeatureLayer != null && main.EditedFeatureLayer.Editing && !main.EditedFeatureLayer.ZAware &&
                main.EditedFeatureLayer.AllowDeleteFeatures && main.EditedFeatureLayer.ShapeType == GeometryType.Polygon;
   }

   public override void OnClick(object? sender, EventArgs e) {
      FeatureLayer? fl = main.EditedFeatureLayer;
      if (fl == null || !fl.Editing) { return; }

      if (fl.SelectedFeatures.Count < 1) {
         _ = MessageBoxEx.Show(ResLibViewerStrings.No_features_selected_in_this_Layer, ResLibViewerStrings.Merge, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
         return;
      }

      fl.Main.BeginUpdate();
      // EndUpdate sits in finally, so the update pair stays balanced when merging throws; the
      // exception is logged, not rethrown.
      try {
         fl.Main.FinishFeatureEditSketch();

         // Source rows are collected here and deleted only after the loop, so the selection is not
         // changed while it is enumerated. A neighbour chosen by several sources is kept once in
         // merged.
         List<FeatureRow> remove = new List<FeatureRow>();
         UniqueList<FeatureRow> merged = new UniqueList<FeatureRow>();
         foreach (FeatureRow row in fl.SelectedFeatures) {
            if (row.Geometry == null) { continue; }
            // A candidate must beat the running maximum strictly, so a zero score never wins and
            // ties keep the first row found.
            double maxIntersection = 0;
            FeatureRow? chosenRow = null;
            foreach (FeatureRow mrow in fl) {
               // Selected rows are never candidates, so sources never merge into each other.
               if (!fl.SelectedFeatures.Contains(mrow)) {
                  DGeometry intersection = GeometryOperator.ComputeIntersection(row.Geometry, mrow.Geometry);
                  if (intersection != null) {
                     DPolyline borders = intersection.GetLineComponents();
                     DMultiPolygon areas = intersection.GetPolygonComponents();
                     if (borders != null || areas != null) {
                        if (longestBorder) {
                           double value = 0;
                           if (borders != null) { value += borders.TotalLength; }
                           // Overlapping area counts with half its perimeter. Example: a shared
                           // edge of length 40 plus an overlap square of side 5 (perimeter 20)
                           // scores 40 + 10 = 50.
                           if (areas != null) { value += areas.TotalLength * 0.5; }
                           if (value > maxIntersection) {
                              maxIntersection = value;
                              chosenRow = mrow;
                           }
                        }
                        else {
                           // Area mode ranks by the neighbour's full area, not by the size of the
                           // intersection; the intersection only needs a line or polygon part.
                           if (((DMultiPolygon)mrow.Geometry!).Area > maxIntersection) {
                              maxIntersection = ((DMultiPolygon)mrow.Geometry!).Area;
                              chosenRow = mrow;
                           }
                        }
                     }
                  }
               }
            }
            if (chosenRow != null) {
               // The union replaces the neighbour's geometry in place, so later sources in the
               // same loop compare against the enlarged shape.
               chosenRow.Geometry = DGeometry.GetPolygonComponents(GeometryOperator.ComputeUnion(chosenRow.Geometry, row.Geometry, GeoOpCheckMode.FullCheck));
               merged.Add(chosenRow);
               remove.Add(row);
            }
         }
         // Rows that found no neighbour are not in remove, so they stay in the layer and are not
         // reselected.
         fl.DeleteFeatures(remove.ToArray());
         fl.SetFeatureSelection(false, false, merged.ToArray());
      }
      catch (Exception ex) {
         GlobalLog.LogError(ex, "Could not merge geometries!");
      }
      finally {
         fl.Main.EndUpdate();
      }
   }
}
