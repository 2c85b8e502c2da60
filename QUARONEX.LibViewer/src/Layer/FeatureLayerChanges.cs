/*
 * Turns events from a feature layer and its feature table into FeatureLayerChanges batches and
 * hands each batch to the layer's ChangeEventSuspender. WireFeatureTableEvents must run before any
 * events arrive, and UnwireFeatureTableEvents undoes it. While a batch is collecting,
 * StartCollecting has stored it in the handler's _currentChanges, so every event adds its flags
 * and affected rows or columns to that one batch. Otherwise each event builds a fresh batch. Once
 * a batch holds a complete reload, most handlers return without adding detail or submitting. The
 * batch's ProcessChanges passes it to FeatureLayer.ProcessChanges.
 */
using System;
using System.ComponentModel;
using System.Data;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.Layer
{
   public class FeatureLayerChangeHandler
   {
      #region properties

      /// <summary>
      /// Taken from the layer's Main at construction; every handler that does not return early
      /// passes its batch to this suspender's HandleChanges.
      /// </summary>
      public readonly ChangeEventSuspender Suspender;
      public readonly FeatureLayer FeatureLayer;
      /// <summary>
      /// Non-null exactly while events are wired. Unwiring detaches from this captured instance
      /// rather than reading FeatureLayer.FeatureTable again.
      /// </summary>
      public FeatureTable FeatureTable { get; private set; }
      /// <summary>
      /// The batch now collecting: set by FeatureLayerChanges.StartCollecting and cleared by its
      /// StopCollecting. While null, each event produces its own batch.
      /// </summary>
      internal FeatureLayerChanges _currentChanges;

      #endregion

      #region  constructor

      public FeatureLayerChangeHandler(FeatureLayer featureLayer)
      {
         Suspender = featureLayer.Main.ChangeEventSuspender;
         FeatureLayer = featureLayer;
      }

      /// <summary>
      /// A second call without unwiring first throws a plain Exception. The layer's filter,
      /// selection and view events are wired here too, so the same guard covers them.
      /// </summary>
      public void WireFeatureTableEvents()
      {
         if (FeatureTable != null)
            throw new Exception("FeatureTableEvents are already wired.");
         FeatureTable = FeatureLayer.FeatureTable;


         FeatureLayer.FilterChanged += FeatureLayer_FilterChanged;
         FeatureLayer.SelectionChanged += FeatureLayer_SelectionChanged;
         FeatureLayer.FeatureViewChanged += FeatureLayer_FeatureViewChanged;


         FeatureTable.ColumnChanged += FeatureTable_ColumnChanged;
         FeatureTable.ColumnDefinitionsChanged += FeatureTable_ColumnDefinitionsChanged;
         FeatureTable.ColumnHelpersChanged += FeatureTable_ColumnHelpersChanged;
         FeatureTable.DestSpatRefChanged += FeatureTable_DestSpatRefChanged;
         FeatureTable.EditingStarted += FeatureTable_EditingStarted;
         FeatureTable.EditingStopped += FeatureTable_EditingStopped;
         FeatureTable.FeatureReCreated += FeatureTable_FeatureReCreated;
         FeatureTable.GeometryChanged += FeatureTable_GeometryChanged;
         FeatureTable.RowChanged += FeatureTable_RowChanged;
         FeatureTable.RowDeleted += FeatureTable_RowDeleted;
         FeatureTable.ReloadedData += FeatureTable_ReloadedData;
      }

      /// <summary>
      /// Does nothing when not wired. Setting FeatureTable to null at the end allows
      /// WireFeatureTableEvents to run again.
      /// </summary>
      public void UnwireFeatureTableEvents()
      {
         if (FeatureTable != null)
         {
            FeatureLayer.FilterChanged -= FeatureLayer_FilterChanged;
            FeatureLayer.SelectionChanged -= FeatureLayer_SelectionChanged;
            FeatureLayer.FeatureViewChanged -= FeatureLayer_FeatureViewChanged;


            FeatureTable.ColumnChanged -= FeatureTable_ColumnChanged;
            FeatureTable.ColumnDefinitionsChanged -= FeatureTable_ColumnDefinitionsChanged;
            FeatureTable.ColumnHelpersChanged -= FeatureTable_ColumnHelpersChanged;
            FeatureTable.DestSpatRefChanged -= FeatureTable_DestSpatRefChanged;
            FeatureTable.EditingStarted -= FeatureTable_EditingStarted;
            FeatureTable.EditingStopped -= FeatureTable_EditingStopped;
            FeatureTable.FeatureReCreated -= FeatureTable_FeatureReCreated;
            FeatureTable.GeometryChanged -= FeatureTable_GeometryChanged;
            FeatureTable.RowChanged -= FeatureTable_RowChanged;
            FeatureTable.RowDeleted -= FeatureTable_RowDeleted;
            FeatureTable.ReloadedData -= FeatureTable_ReloadedData;

            FeatureTable = null;
         }
      }

      #endregion


      /// <summary>
      /// The new batch is not stored in _currentChanges, so two events outside a collecting phase
      /// produce two separate batches.
      /// </summary>
      FeatureLayerChanges getOrCreateChanges()
      {
         FeatureLayerChanges changes = _currentChanges;
         if (changes != null)
         {
            return changes;
         }

         return new FeatureLayerChanges(this);
      }

      void submitChanges(FeatureLayerChanges changes)
      {
         Suspender.HandleChanges(changes);
      }


      void FeatureLayer_FilterChanged(FeatureLayer featureLayer)
      {
         FeatureLayerChanges changes = getOrCreateChanges();
         changes.ChangeFlags |= FeatureLayerChangeFlags.FilterChanged;
         submitChanges(changes);
      }

      void FeatureLayer_SelectionChanged(FeatureLayer featureLayer)
      {
         FeatureLayerChanges changes = getOrCreateChanges();
         changes.ChangeFlags |= FeatureLayerChangeFlags.SelectionChanged;
         submitChanges(changes);
      }

      /// <summary>
      /// View changes are dropped once the batch is a complete reload, because a reload makes the
      /// per-entry change redundant.
      /// </summary>
      void FeatureLayer_FeatureViewChanged(FeatureLayer featureLayer, ListChangedEventArgs args)
      {
         FeatureLayerChanges changes = getOrCreateChanges();
         if (changes.IsCompleteReload)
            return;

         changes.ChangeFlags |= FeatureLayerChangeFlags.FilteredEntriesChanged;
         submitChanges(changes);
      }

      void FeatureTable_EditingStarted(FeatureTable featClass)
      {
         FeatureLayerChanges changes = getOrCreateChanges();
         changes.ChangeFlags |= FeatureLayerChangeFlags.EditingStarted;
         submitChanges(changes);
      }

      /// <summary>
      /// Stopping without saving adds EditingStopped and turns the batch into a complete reload.
      /// This drops any row and column lists gathered so far, but the flag still reaches the
      /// suspender.
      /// </summary>
      void FeatureTable_EditingStopped(FeatureTable featClass, bool changesSaved)
      {
         FeatureLayerChanges changes = getOrCreateChanges();
         changes.ChangeFlags |= FeatureLayerChangeFlags.EditingStopped;
         if (!changesSaved)
            changes.SetCompleteReload();
         submitChanges(changes);
      }

      void FeatureTable_ColumnHelpersChanged(FeatureTable featClass, DataColumn column)
      {
         FeatureLayerChanges changes = getOrCreateChanges();
         if (changes.IsCompleteReload)
            return;
         changes.ChangeFlags |= FeatureLayerChangeFlags.ColumnHelperChanged;
         // Each list is created on first use, so a null list means the batch has no change of that
         // kind.
         if (changes.ChangedColumnHelper == null)
            changes.ChangedColumnHelper = new UniqueList<DataColumn>();

         changes.ChangedColumnHelper.Add(column);
         submitChanges(changes);
      }

      /// <summary>
      /// Only added rows are recorded here; other row actions are ignored, and deletions arrive
      /// through RowDeleted instead.
      /// </summary>
      void FeatureTable_RowChanged(object sender, DataRowChangeEventArgs e)
      {
         if (e.Action == DataRowAction.Add)
         {
            FeatureLayerChanges changes = getOrCreateChanges();
            if (changes.IsCompleteReload)
               return;
            changes.ChangeFlags |= FeatureLayerChangeFlags.FeatureRowCreated;
            if (changes.CreatedFeatures == null)
               changes.CreatedFeatures = new UniqueList<FeatureRow>();
            changes.CreatedFeatures.Add((FeatureRow)e.Row);
            submitChanges(changes);
         }
      }


      /// <summary>
      /// When the batch already holds the reload flags nothing is submitted. Otherwise the batch is
      /// switched to a reload and submitted once.
      /// </summary>
      void FeatureTable_ReloadedData(FeatureTable featClass)
      {
         FeatureLayerChanges changes = getOrCreateChanges();
         if (changes.IsCompleteReload)
            return;
         changes.SetCompleteReload();
         submitChanges(changes);
      }

      void FeatureTable_RowDeleted(object sender, DataRowChangeEventArgs e)
      {
         FeatureLayerChanges changes = getOrCreateChanges();
         if (changes.IsCompleteReload)
            return;

         changes.ChangeFlags |= FeatureLayerChangeFlags.FeatureRowDeleted;
         if (changes.DeletedFeatures == null)
            changes.DeletedFeatures = new UniqueList<FeatureRow>();
         changes.DeletedFeatures.Add((FeatureRow)e.Row);

         submitChanges(changes);
      }

      void FeatureTable_GeometryChanged(FeatureTable featureTable, FeatureRow changedFeature, DGeometry oldGeometry, DGeometry newGeometry)
      {
         FeatureLayerChanges changes = getOrCreateChanges();
         if (changes.IsCompleteReload)
            return;
         changes.ChangeFlags |= FeatureLayerChangeFlags.GeometryChanged;
         if (changes.ChangedFeatures == null)
            changes.ChangedFeatures = new UniqueList<FeatureRow>();
         changes.ChangedFeatures.Add(changedFeature);

         submitChanges(changes);
      }

      /// <summary>
      /// A recreated feature counts as both created and geometry-changed. It gets three flags and
      /// lands in both CreatedFeatures and ChangedFeatures.
      /// </summary>
      void FeatureTable_FeatureReCreated(FeatureTable featClass, FeatureRow feature)
      {
         FeatureLayerChanges changes = getOrCreateChanges();
         if (changes.IsCompleteReload)
            return;
         changes.ChangeFlags |= FeatureLayerChangeFlags.GeometryChanged |
                                FeatureLayerChangeFlags.FeatureRowCreated |
                                FeatureLayerChangeFlags.FeatureRowReCreated;
         if (changes.CreatedFeatures == null)
            changes.CreatedFeatures = new UniqueList<FeatureRow>();
         changes.CreatedFeatures.Add(feature);
         if (changes.ChangedFeatures == null)
            changes.ChangedFeatures = new UniqueList<FeatureRow>();
         changes.ChangedFeatures.Add(feature);

         submitChanges(changes);
      }

      /// <summary>
      /// Like the filter, selection and editing-started handlers, this one has no reload check, so
      /// its flag is added even to a complete-reload batch.
      /// </summary>
      void FeatureTable_DestSpatRefChanged(FeatureTable featureTable, ISpatRef oldDestSpatRef, ISpatRef newDestSpatRef)
      {
         FeatureLayerChanges changes = getOrCreateChanges();
         changes.ChangeFlags |= FeatureLayerChangeFlags.DestSpatRefChanged;
         submitChanges(changes);
      }

      void FeatureTable_ColumnDefinitionsChanged(FeatureTable featClass)
      {
         FeatureLayerChanges changes = getOrCreateChanges();
         if (changes.IsCompleteReload)
            return;
         changes.ChangeFlags |= FeatureLayerChangeFlags.ColumnDefinitionChanged;
         submitChanges(changes);
      }

      /// <summary>
      /// Records both the column and the row. Editing columns A and B of one row in a collecting
      /// batch gives ChangedAttributes A and B and that row in ChangedFeatures.
      /// </summary>
      void FeatureTable_ColumnChanged(object sender, DataColumnChangeEventArgs e)
      {
         FeatureLayerChanges changes = getOrCreateChanges();
         if (changes.IsCompleteReload)
            return;
         changes.ChangeFlags |= FeatureLayerChangeFlags.AttributeChanged;
         if (changes.ChangedAttributes == null)
            changes.ChangedAttributes = new UniqueList<DataColumn>();
         changes.ChangedAttributes.Add(e.Column);
         if (changes.ChangedFeatures == null)
            changes.ChangedFeatures = new UniqueList<FeatureRow>();
         changes.ChangedFeatures.Add((FeatureRow)e.Row);

         submitChanges(changes);
      }


      /// <summary>
      /// Goes through the same path as a table reload, including the early return when the batch is
      /// already a complete reload.
      /// </summary>
      public void RaiseCompleteReload()
      {
         FeatureTable_ReloadedData(FeatureTable);
      }
   }

   /// <summary>
   /// One batch of layer changes: flag bits plus optional lists of affected columns and rows,
   /// filled by FeatureLayerChangeHandler.
   /// </summary>
   public class FeatureLayerChanges : CollectableChanges
   {
      #region  properties

      public readonly FeatureLayerChangeHandler Handler;

      public FeatureLayer FeatureLayer
      {
         get { return Handler.FeatureLayer; }
      }

      public FeatureTable FeatureTable
      {
         get { return Handler.FeatureTable; }
      }

      public FeatureLayerChangeFlags ChangeFlags;

      public UniqueList<DataColumn> ChangedColumnHelper;
      public UniqueList<DataColumn> ChangedAttributes;
      public UniqueList<FeatureRow> ChangedFeatures;
      public UniqueList<FeatureRow> DeletedFeatures;
      public UniqueList<FeatureRow> CreatedFeatures;

      #endregion

      #region constructor

      public FeatureLayerChanges(FeatureLayerChangeHandler handler)
      {
         Handler = handler;
      }

      #endregion

      /// <summary>
      /// Makes this the handler's current batch so later events merge into it; Collected is a
      /// member of the base class.
      /// </summary>
      public override void StartCollecting()
      {
         Handler._currentChanges = this;
         Collected = true;
      }

      /// <summary>
      /// Clears the handler only if it still points here, so a batch that started collecting later
      /// stays current.
      /// </summary>
      public override void StopCollecting()
      {
         if (Handler._currentChanges == this)
            Handler._currentChanges = null;
      }

      public override void ProcessChanges()
      {
         FeatureLayer.ProcessChanges(this);
      }

      #region  ~codeBlock:BasicFunctions

      /// <summary>
      /// True only when every bit of flag is set: with ChangeFlags holding only FilterChanged,
      /// HasFlag(FilterChanged | SelectionChanged) is false while HasAnyOf of the same value is
      /// true.
      /// </summary>
      public bool HasFlag(FeatureLayerChangeFlags flag) => (ChangeFlags & flag) == flag;

      public bool HasAnyOf(FeatureLayerChangeFlags flag) => (ChangeFlags & flag) != 0;

      /// <summary>
      /// The handlers test this before adding detail to a batch.
      /// </summary>
      public bool IsCompleteReload => HasFlag(FeatureLayerChangeFlags.CompleteReload);


      /// <summary>
      /// Adds PartOfCompleteReload and discards all five lists, while keeping the flags already
      /// set.
      /// </summary>
      public void SetCompleteReload()
      {
         ChangeFlags |= FeatureLayerChangeFlags.PartOfCompleteReload;
         ChangedColumnHelper = null;
         ChangedAttributes = null;
         ChangedFeatures = null;
         DeletedFeatures = null;
         CreatedFeatures = null;
      }

      #endregion
   }
}
