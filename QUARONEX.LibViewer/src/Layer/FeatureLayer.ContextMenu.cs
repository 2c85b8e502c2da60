/*
 * Builds the feature layer's context menu and runs the actions behind its entries. The three
 * Create*ContextMenuItems overrides add entries only when the layer's state allows them: its
 * geometry type, definition query, work-layer status, custom transformation, selection and the
 * enabled application extensions. Each entry is wired to a handler in this class. The selection
 * forms and the georeferencing form are kept in fields, created once and reused until disposed.
 * Changing the working-unit filter or the where clause unloads the feature table, swaps the
 * immutable creation info and reloads the table, which requires the layer not to be editing and
 * not to use a temporary table.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.FeatureEditConstraints;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using Microsoft.Extensions.Logging;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.UndoRedo;

namespace QUARONEX.LibViewer.Layer
{
   public partial class FeatureLayer : BaseFeatureLayer<FeatureRow, FeatureRow, DataColumn>, IFeatureRowList, IWorkingUnitLayer, IExpressionCreator
   {
      /// <summary>
      /// Fills the Selection submenu; if the base class passes no selectionItem, nothing is added.
      /// </summary>
      protected override void CreateSelectionContextMenuItems(LargeIconContextMenuStrip menu, IMapControl mapControl, ToolStripMenuItem selectionItem)
      {
         if (selectionItem != null)
         {
            selectionItem.DropDownItems.Add(ResLibViewerStrings.Select_by_Attribute___ + "...", null, OnSelectByAttribute);
            selectionItem.DropDownItems.Add(ResLibViewerStrings.Select_duplicate_features + "...", null, (_, _) => ShowSelectDuplicatesForm());

            // Selecting by location needs a geometry to compare, so layers of unknown geometry
            // type, such as plain tables, get no entry.
            if (this.ShapeType != GeometryType.Unknown)
            {
               selectionItem.DropDownItems.Add(ResLibViewerStrings.Select_by_Location___ + "...", null, OnSelectByLocation);
            }
            if (Main.AppConfig.IsExtensionEnabled("AddData"))
            {
               selectionItem.DropDownItems.Add(ResLibViewerStrings.Select_with_Expression, null, OnSelectByExpression);
            }
         }
      }


      protected override void CreateLoadingContextMenuItems(
         LargeIconContextMenuStrip menu, IMapControl mapControl)
      {
         // The definition-query entries are offered only when a query exists and the layer may be
         // adjusted. The third entry toggles, so the menu shows either "do not use" or "use"
         // depending on the current UseDefinitionQuery.
         if (this.HasDefinitionQuery && this.IsLayerAdjustable)
         {
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add(ResLibViewerStrings.Remove_Definition_Query, ResLibViewerImages.Filter_Remove, OnRemoveDefinitionQuery);


            if (this.UseDefinitionQuery)
               menu.Items.Add(ResLibViewerStrings.Do_not_use_the_Definition_Query, ResLibViewerImages.Filter_Pause, OnNotUseDefinitionQuery);
            else
               menu.Items.Add(ResLibViewerStrings.Use_the_Definition_Query, ResLibViewerImages.Filter, OnUseDefinitionQuery);
         }

         // Work-layer checks need both the work-layer role and the WorklayerEditing extension. The
         // consistency check is added only when an edit session could be started, because its
         // handler may start one.
         if (this.IsWorkLayer && Main.AppConfig.IsExtensionEnabled("WorklayerEditing"))
         {
            menu.Items.Add(new ToolStripSeparator());

            menu.Items.Add(ResLibViewerStrings.Show_list_of_loose_ends, ResLibViewerImages.XY, OnShowLooseEnds);
            menu.Items.Add(ResLibViewerStrings.Show_list_of_unconnected_line_segments, ResLibViewerImages.XY, OnShowUnconnectedLines);

            if (this.IsEditSessionPossible)
               menu.Items.Add(ResLibViewerStrings.Check_worklayer_consistency, null, OnCheckWorkLayerConsistency);
         }

         // Georeferencing needs a table that accepts a custom transformation and has a real
         // geometry type. Applying the transformation to other layers is offered only once this
         // layer already holds one, since OnApplyGeoReferencing copies its points.
         if (featureTable != null && featureTable.CanUseCustomTransformation &&
             featureTable.ShapeType != GeometryType.Unknown &&
            Main.AppConfig.IsExtensionEnabled("AddData"))
         {
            menu.Items.Add(new ToolStripSeparator());

            menu.Items.Add(ResLibViewerStrings.GeoReferencing, ResLibViewerImages.georectify, OnGeoReferencing);
            if (this.customTransformation != null)
            {
               menu.Items.Add(ResLibViewerStrings.Apply_GeoReferencing_to_other_Layer, null, OnApplyGeoReferencing);
            }
         }
      }


      protected override void CreateAdditionalContextMenuItems(LargeIconContextMenuStrip menu, IMapControl mapControl)
      {
         if (Main.AppConfig.IsExtensionEnabled("AddData") && this.FilePath != null)
         {
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add(ResLibViewerStrings.Open_Containing_Folder, ResLibViewerImages.Folder, OpenContainingFolder);
         }

         if (Main.AppConfig.IsExtensionEnabled("AddData"))
         {
            menu.Items.Add(new ToolStripSeparator());

            menu.Items.Add(ResLibViewerStrings.Create_Joined_Feature_Layer, null, OnCreateJoinedFeatureLayer);
         }

         // The layer-info entry appears only for a non-empty LayerInfo string, and its title joins
         // the layer name with the property's display name.
         if (!String.IsNullOrEmpty(LayerInfo))
         {
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add(ResLibViewerStrings.Show_Layer_Info, null,
               delegate (object e, EventArgs args)
               {
                  ShowLayerInfo(LayerInfo, this.Name + " " + ResLayerProperties.LayerInfo_DisplayName, ResLayerProperties.LayerInfo_DisplayName);
               });
         }

         if (Main.AppConfig.IsExtensionEnabled("DEMProfile") || Main.AppConfig.IsExtensionEnabled("MultiProfile"))
         {
            // Point layers always qualify for profiles. A polyline layer qualifies only when
            // exactly one feature is selected, that feature is a DPolyline with exactly one line
            // part, and heights are available from a DEM layer or from the layer's own Z values.
            // For example, two selected lines, or one selected line with two parts, add no profile
            // entries.
            if (ShapeType == GeometryType.Point || ((ShapeType == GeometryType.Polyline) && (SelectedFeatures.Count == 1) && (SelectedFeatures.GetFirst().Geometry is DPolyline ls) && (ls.Lines.Length == 1) && (Main.DemLayers.Any() || this.ZAware)))
            {
               menu.Items.Add(new ToolStripSeparator());
               if (Main.AppConfig.IsExtensionEnabled("DEMProfile"))
               {
                  menu.Items.Add(ResLibViewerStrings.Create_Height_Profile, ResLibViewerImages.ElevationProfile, OnCreateProfile);
               }
               // The multi-profile entry also needs a DEM or surface layer and a Z-aware layer,
               // which is stricter than the outer check. The lambda captures mapControl so the
               // handler knows which map to use.
               if ((Main.DemOrSurfaceLayers.Any()) && ZAware && (Main.AppConfig.IsExtensionEnabled("MultiProfile")))
               {
                  menu.Items.Add(ResLibViewerStrings.CreateMultiProfile, ResLibViewerImages.MultiProfile, (s, e) => OnCreateMultiProfile(mapControl));
               }
            }
         }

         // File-path loading needs a text column named RelPath on a polyline layer. With a
         // selection, the label shows the number of selected features and loads those.
         if (this.ShapeType == GeometryType.Polyline && featureTable.FindTextColumn("RelPath") != null && Main.AppConfig.IsExtensionEnabled("AddData"))
         {
            menu.Items.Add(new ToolStripSeparator());
            if (SelectedFeatures.Count > 0)
               menu.Items.Add(ResLibViewerStrings.Add_selected_filepaths_as_layer + " (" + SelectedFeatures.Count + ")", ResLibViewerImages.plus, OnLoadAttributeAsLayer);
            else
            {
               // With no selection, the first layer in the layer tree that reports a working-unit
               // polygon decides the label. That layer's name is shown and its working unit is
               // loaded; otherwise the label shows the layer's total feature count.
               string wuName = "";
               bool hasWU = false;
               foreach (var layer in Main.EnumerateLayers<BaseLayer>())
               {
                  // wuName is overwritten by every call, but it is read only after a match has
                  // stopped the loop, so it always belongs to the matching layer.
                  if ((layer is IWorkingUnitLayer wul) && (wul.GetWorkingUnitPolygon(out wuName) != null))
                  {
                     hasWU = true;
                     break;
                  }
               }
               if (hasWU)
                  menu.Items.Add(ResLibViewerStrings.Add_filepaths_as_layer + " (WU: " + wuName + ")", ResLibViewerImages.plus, OnLoadWUAttributeAsLayer);
               else
                  menu.Items.Add(ResLibViewerStrings.Add_filepaths_as_layer + " (" + FeatureCount + ")", ResLibViewerImages.plus, OnLoadAttributeAsLayer);
            }
         }
      }


      private void OnRemoveDefinitionQuery(object sender, EventArgs e)
      {
         this.SetDefinitionQuery(null, true, true, true);
      }

      private void OnUseDefinitionQuery(object sender, EventArgs e)
      {
         this.UseDefinitionQuery = true;
      }

      private void OnNotUseDefinitionQuery(object sender, EventArgs e)
      {
         this.UseDefinitionQuery = false;
      }

      public void ShowSelectByAttributeForm()
      {
         // The form is created on first use or after the user has closed and disposed it.
         // Otherwise the existing instance is reused, so repeated clicks do not open duplicate
         // windows.
         if (SelectByAttributeForm == null || SelectByAttributeForm.IsDisposed)
         {
            this.SelectByAttributeForm = new SelectByAttributeForm(this);
            this.SelectByAttributeForm.SelectionChanging += new SelectByAttributeForm.SelectionChangingEventHandler(this.form_SelectionChanging);
            SelectByAttributeForm.ShowOnTopOf(this.Main.Form);
         }
         // A reused form may be hidden or minimized, so it is shown, focused and restored to
         // normal size before the user sees it again.
         if (!SelectByAttributeForm.Visible)
            SelectByAttributeForm.Show(this.Main.Form);
         SelectByAttributeForm.Focus();
         if (SelectByAttributeForm.WindowState == FormWindowState.Minimized)
            SelectByAttributeForm.WindowState = FormWindowState.Normal;
      }

      public void ShowSelectByLocationForm()
      {
         if (SelectByLocationForm == null || SelectByLocationForm.IsDisposed)
         {
            // The location form takes a layer array; passing only this layer limits the selection
            // to it.
            this.SelectByLocationForm = new SelectByLocationForm(Main, new FeatureLayer[] { this });
            this.SelectByLocationForm.SelectionChanging += new SelectByLocationForm.SelectionChangingEventHandler(this.form_SelectionChanging);
            SelectByLocationForm.ShowOnTopOf(this.Main.Form);
         }
         if (!SelectByLocationForm.Visible)
            SelectByLocationForm.Show(this.Main.Form);
         SelectByLocationForm.Focus();
         if (SelectByLocationForm.WindowState == FormWindowState.Minimized)
            SelectByLocationForm.WindowState = FormWindowState.Normal;
      }

      public void ShowSelectByExpressionForm()
      {
         if (SelectByExpressionForm == null || SelectByExpressionForm.IsDisposed)
         {
            this.SelectByExpressionForm = new SelectByExpressionForm(this);
            this.SelectByExpressionForm.SelectionChanging += new SelectByExpressionForm.SelectionChangingEventHandler(this.form_SelectionChanging);
            SelectByExpressionForm.ShowOnTopOf(this.Main.Form);
         }
         if (!SelectByExpressionForm.Visible)
            SelectByExpressionForm.Show(this.Main.Form);
         SelectByExpressionForm.Focus();
         if (SelectByExpressionForm.WindowState == FormWindowState.Minimized)
            SelectByExpressionForm.WindowState = FormWindowState.Normal;
      }

      public void ShowSelectDuplicatesForm()
      {
         if (SelectDuplicateFeaturesForm == null || SelectDuplicateFeaturesForm.IsDisposed)
         {
            this.SelectDuplicateFeaturesForm = new SelectDuplicateFeaturesForm(this);
            this.SelectDuplicateFeaturesForm.SelectionChanging += new SelectDuplicateFeaturesForm.SelectionChangingEventHandler(this.form_SelectionChanging);
            SelectDuplicateFeaturesForm.ShowOnTopOf(this.Main.Form);
         }
         if (!SelectDuplicateFeaturesForm.Visible)
            SelectDuplicateFeaturesForm.Show(this.Main.Form);
         SelectDuplicateFeaturesForm.Focus();
         if (SelectDuplicateFeaturesForm.WindowState == FormWindowState.Minimized)
            SelectDuplicateFeaturesForm.WindowState = FormWindowState.Normal;
      }

      private void form_SelectionChanging(object sender)
      {
      }

      private void OnSelectByLocation(object sender, EventArgs e)
      {
         this.ShowSelectByLocationForm();
      }

      private void OnSelectByAttribute(object sender, EventArgs e)
      {
         this.ShowSelectByAttributeForm();
      }

      private void OnSelectByExpression(object sender, EventArgs e)
      {
         this.ShowSelectByExpressionForm();
      }

      /// <summary>
      /// Reloads the table while keeping the user's selection and definition query. Failures are
      /// logged through the process info instead of being thrown to the menu handler.
      /// </summary>
      public override void ReloadData()
      {
         using (ProcessInfo.Create(out ProcessInfo process_info, ResLibViewerStrings.Reload_Data))
         { try {
            if (this.AllowReloadData)
               using (MapViewerManagerSuspension suspension = this.Main.Suspension())
               {
                  // The selection can be carried across the reload only when rows have at least an
                  // informal primary key. Keys are stored as strings because row objects are not
                  // reused after the reload.
                  UniqueList<String> selected = null;
                  if (this.featureTable.HasAtLeastInformalPrimaryKey)
                     selected = this.selection.Select(p => p.GetFeatureKey().ToString()).ToUniqueList();

                  // The definition query is switched off for the reload and switched back on
                  // afterwards. A failure to switch it back on is logged, and the reload and
                  // selection restore still complete.
                  bool usedef = UseDefinitionQuery;
                  if (usedef)
                     UseDefinitionQuery = false;
                  featureTable.ReloadData(process_info);
                  if (usedef)
                    try
                    {
                        UseDefinitionQuery = true;
                     } catch (Exception e)
                    {
                        process_info.LogError(e, ResLibViewerStrings.CouldNotSetDefinitionQuery + " " + e.Message);
                    }
                  // Rows are reselected by matching their key strings. For example, if keys "3"
                  // and "7" were selected and row 7 no longer exists after the reload, only row 3
                  // is selected again.
                  if ((selected != null) && (selected.Count > 0))
                     this.SetFeatureSelection(false, false, this.Where(p => selected.Contains(p.GetFeatureKey().ToString())));
               }
            else
               process_info.LogError(LoggingStackTrace.Create(),"Cannot Reload Data while Editing.");
        } catch (Exception ex)
           { process_info.LogError(ex, "Reload failed."); } 
         }
      }

      /// <summary>
      /// Returns the working-unit geometry as a multipolygon and reports the unit's name through
      /// wuName. Without a filter or filter geometry, both the return value and wuName are null.
      /// </summary>
      public virtual DMultiPolygon GetWorkingUnitPolygon(out String wuName)
      {
         wuName = null;

         if (creationInfo.WorkingUnitFilter?.WorkingUnitGeometry != null)
         {
            wuName = this.creationInfo.WorkingUnitFilter.WorkingUnit;
            return creationInfo.WorkingUnitFilter.WorkingUnitGeometry.ToMultiPolygon(false, false);
         }

         return null;
      }

      protected virtual void OnChangeWorkingUnitFilter(object sender, EventArgs e)
      {
         // Asks the user for a new working-unit name and builds a replacement filter that keeps
         // every flag of the current one. It runs only when the layer is not editing, does not use
         // a temporary table and already has a filter.
         if (this.Editing == false && this.IsTempFeatureTable == false && this.creationInfo.WorkingUnitFilter != null)
         {
            var wuf = this.creationInfo.WorkingUnitFilter;
            String wu = GuiHelpers.GetUserString("Working Unit", wuf.WorkingUnit);

            DGeometry geo = null;
            // The geometry is looked up only for a non-empty name, with the geometry filter
            // enabled and a working-unit setting registered for the filter's column. In every
            // other case the new filter carries a null geometry.
            if (!String.IsNullOrEmpty(wu) && wuf.UseWorkingUnitGeometryFilter && this.Main.WorkingUnitSettings != null && this.Main.WorkingUnitSettings.TryGetSetting(this.creationInfo.WorkingUnitFilter.WorkingUnitColumnName, out var setting))
               geo = setting.GetWorkingUnitGeometry(wu);

            WorkingUnitFilter newWorkingUnitFilter = new WorkingUnitFilter(wuf.WorkingUnitColumnName, wu, wuf.UseWorkingUnitAttributeFilter, wuf.ExcludeWorkingUnit,
               wuf.UseWorkingUnitGeometryFilter, geo, wuf.UseAsLockingTable, wuf.LockPerTable);

            this.ChangeWorkingUnitFilter(newWorkingUnitFilter);
         }
         else
            GlobalLog.LogError(LoggingStackTrace.Create(), "Cannot change Working Unit Filter.");
      }

      public void ChangeWorkingUnitFilter(WorkingUnitFilter newWorkingUnitFilter)
      {
         // Returns early when no filter exists now and none is requested, which avoids a reload.
         // Every other case, including removing a filter by passing null, goes through the reload
         // below.
         if (newWorkingUnitFilter == null && creationInfo.WorkingUnitFilter == null)
            return;

         if (this.Editing == false && this.IsTempFeatureTable == false)
         {
            // The creation info is replaced only while the table is unloaded. The table is then
            // reloaded and the maps refreshed for the layer's draw phases.
            this.unloadFeatureTable();
            this.creationInfo = this.creationInfo.GetWithAdjustedWorkingUnitFilter(newWorkingUnitFilter);
            this.reloadFeatureTable();
            this.RefreshMapsIfNeeded(UsedDrawPhasesEx);
         }
         else
            GlobalLog.LogError(LoggingStackTrace.Create(), "Cannot change Working Unit Filter.");
      }

      public void ChangeWhereClause(String newWhereClause)
      {
         // Uses string equality, so an unchanged clause, or null compared with null, skips the
         // unload and reload.
         if (creationInfo.FilterWhereClause == newWhereClause)
            return;

         if (this.Editing == false && this.IsTempFeatureTable == false)
         {
            this.unloadFeatureTable();
            this.creationInfo = this.creationInfo.GetWithAdjustedWhereClause(newWhereClause);
            this.reloadFeatureTable();
            this.RefreshMapsIfNeeded(UsedDrawPhasesEx);
         }
         else
            GlobalLog.LogError(LoggingStackTrace.Create(), "Cannot change Where Clause Filter.");
      }

      private void OnGeoReferencing(object sender, EventArgs e)
      {
         this.ShowGeoReferencing();
      }

      public void ShowGeoReferencing()
      {
         // Loads the current transformation only when the form is created. A reused form keeps
         // whatever state it had.
         if (this.form_GeoReferencing == null || this.form_GeoReferencing.IsDisposed)
         {
            this.form_GeoReferencing = new VectorGeoReferencingForm(this);
            this.form_GeoReferencing.LoadCustomTransformation(this.CustomTransformation);
            this.form_GeoReferencing.ShowOnTopOf(this.Main.Form);
         }
         if (!form_GeoReferencing.Visible)
            form_GeoReferencing.Show(this.Main.Form);
         form_GeoReferencing.Focus();
         if (form_GeoReferencing.WindowState == FormWindowState.Minimized)
            form_GeoReferencing.WindowState = FormWindowState.Normal;
      }

      private void OnApplyGeoReferencing(object sender, EventArgs e)
      {
         // Lists candidate target layers from the layer tree: every feature layer except this one
         // whose source spatial reference equals this layer's or cannot be transformed to it.
         var node = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(this.Main.LayerGroup, new PredicateLayerClassifier(l => l != this && l is FeatureLayer fl && SpatRefHelpers.IsEqualOrCannotTransform(fl.FeatureTable.SrcSpatRef, this.FeatureTable.SrcSpatRef)));

         // The user may pick any number of targets, from zero up to Int32.MaxValue, and nothing is
         // preselected.
         var form = new SelectFromTreeForm(ResLibViewerStrings.Select_target_Layers,
                                node,
                                SelectFromTreeMode.SelectSubsetFromTree,
                                0,
                                Int32.MaxValue,
                                new object[] { });
         if (GuiHelpers.ShowDialogEx(form) == DialogResult.OK && form.SelectedObjects.Length > 0)
         {
            // Drawing is suspended while the targets are changed and resumed in the finally block,
            // even if applying a transformation throws.
            Main.SuspendDrawing();
            try
            {
               // All target changes go into one undo group, so a single undo reverts every layer.
               // The group is registered only if the loop finishes without an exception.
               QUARONEX.LibGo.UndoRedo.UndoRedoOperationGroup undo = new QUARONEX.LibGo.UndoRedo.UndoRedoOperationGroup();
               foreach (FeatureLayer fl in form.SelectedObjects.Cast<FeatureLayer>())
               {
                  var prop = fl.propbag["CustomTransformation"];
                  // The undo operation is built before the assignment below, so prop.Value here is
                  // the target layer's old transformation.
                  undo.Add(new PropertyChangeOperation(fl, prop.Name, prop.DisplayName, prop.Value, true));
                  DVector2[] newFromPoints, newToPoints;
                  // The point arrays are cloned so that each target layer gets its own array
                  // instances and does not share them with this layer's transformation.
                  newFromPoints = (DVector2[])customTransformation.EnteredFromPoints.Clone();
                  newToPoints = (DVector2[])customTransformation.FromPoints.Clone();
                  fl.CustomTransformation = new CustomTransformation(newFromPoints, customTransformation.EnteredToPoints,
                     newToPoints, customTransformation.ToPoints,
                     true, customTransformation.SpatRef, customTransformation.PointCoordTansformType);

                  // Refreshes using the target layer's draw phases, since that layer's geometry is
                  // the one that changed.
                  this.RefreshMapsIfNeeded(fl.UsedDrawPhasesEx);
               }
               Main.UndoRedoManager.AddUndo(undo);
            }
            catch (Exception ex)
            {
               GlobalLog.LogError(ex);
            }
            finally
            {
               Main.ResumeDrawing();
            }
         }
      }


      public override DataLayer DuplicateLayer()
      {
         try
         {
            // The new layer shares this layer's feature table through OfferShare rather than
            // loading the data again.
            FeatureLayer new_layer = new FeatureLayer(this.featureTableUsage.OfferShare(), this.Main, this.Name);
            LayerExportImportSettings settings_export_default = new LayerExportImportSettings(this.Main, new QUARONEX.LibGo.Xml.ExportImportSettings(null), false);

            LayerExportImportSettings settings_import =
               new LayerExportImportSettings(this.Main, new ExportImportSettings(null), true);

            // Layer properties are copied by exporting this layer to XML and importing that XML
            // into the new layer. Import problems go to a fresh ImportErrorLogger that nothing
            // here reads.
            System.Xml.XmlNode xml_node = this.CreatePropertiesXmlNode(settings_export_default);
            new_layer.ApplyPropertiesFrom(settings_import, xml_node, new ImportErrorLogger(), null);

            // The copy is inserted directly below this layer in the same parent node. If any step
            // throws, the error is logged and null is returned.
            this.Main.AddLayersToParent(this.ParentNode, this.NodeIndex + 1, true, new[] { new_layer });

            return new_layer;
         }
         catch (Exception ex)
         {
            GlobalLog.LogError(ex);
         }
         return null;
      }

      private void OnShowLooseEnds(object sender, EventArgs e)
      {
         // Both list dialogs open only when the layer's edit constraint is a work-layer
         // constraint. The using block disposes each modal form after it closes.
         if (this.FeatureEditConstraint is WorkLayerEditConstraint wlec)
         {
            using (var frm = new LooseEndsForm(ResLibViewerStrings.List_of_loose_ends, this.Main,
               wlec.GetLooseEnds(), wlec.LooseEndSymbology,
               "LooseEndsHelp"))
            {
               frm.ShowDialogEx();
            }
         }
      }

      private void OnShowUnconnectedLines(object sender, EventArgs e)
      {
         if (this.FeatureEditConstraint is WorkLayerEditConstraint wlec)
         {
            // Uses the same dialog as the loose-ends list but fills it with unconnected segments,
            // their own symbology and a different help key.
            using (var frm = new LooseEndsForm(ResLibViewerStrings.List_of_unconnected_line_segments, this.Main,
               wlec.GetUnconnectedEntries(), wlec.UnconnectedSymbology,
               "UnConnectedLinesHelp"))
            {
               frm.ShowDialogEx();
            }
         }
      }

      private void OnCheckWorkLayerConsistency(object sender, EventArgs e)
      {
         if (this.FeatureEditConstraint is WorkLayerEditConstraint wlec && this.IsEditSessionPossible)
         {
            // ConsistencyChecked is reset before fixing, so the check starts afresh rather than
            // relying on an earlier result.
            wlec.ConsistencyChecked = false;

            // Fixing requires an edit session. If none is active, the user is told that one will
            // start, and it is started before FixWorkLayer runs.
            if (!Editing)
            {
               MessageBoxEx.Show(ResLibViewerStrings.Starting_Edit_Session_, ResLibViewerStrings.Check_worklayer_consistency,
                  MessageBoxExButtons.OK, MessageBoxExIcon.Information);
               FeatureTable.StartEditing();
            }
            wlec.FixWorkLayer();
            MessageBoxEx.Show(ResLibGoStrings.Done, ResLibViewerStrings.Check_worklayer_consistency,
                  MessageBoxExButtons.OK, MessageBoxExIcon.Information);
         }
      }
   }
}
