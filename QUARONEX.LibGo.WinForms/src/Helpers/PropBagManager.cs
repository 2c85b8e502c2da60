/*
 * Binds either one PropBag or a merged view of several PropBags to a WinForms PropertyGrid. A
 * single bag is shown as it is. Several bags are merged into a newly built bag that holds only the
 * properties they all share, and edits made on it are written back to each source bag by name.
 * Change events from the bags either refresh the grid or rebuild the merged bag; they are moved
 * onto the UI thread and held back while a nested suspend counter is above zero. Every load
 * unloads the previous bag first and carries over the selected property and, when a tracker is
 * given, the scroll position.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.UndoRedo;

namespace QUARONEX.LibGo.WinForms.Helpers
{
    public class PropBagManager : IProperties
    {
        protected readonly PropertyGrid propertyGrid;
        public readonly UndoRedoManager UndoRedoManager;
        /// <summary>
        /// Either the single loaded bag or the merged bag built in LoadCombinedProperties; null
        /// when nothing is loaded.
        /// </summary>
        protected PropBag currentPropBag;
        /// <summary>
        /// Source bags of a multi-bag load, or null in single-bag mode; ResumePropBagChanges,
        /// ReloadProperties and UnloadProperties use it to tell the two modes apart.
        /// </summary>
        protected PropBag[] combinedPropBags;
        /// <summary>
        /// Nesting depth of SuspendPropBagChanges calls; changes are deferred while it is above
        /// zero.
        /// </summary>
        private int suspended;
        /// <summary>
        /// Set by the change handlers while suspended, so the outermost resume knows whether a
        /// refresh or rebuild is owed.
        /// </summary>
        private bool propBagChangedWhileSuspended;
        /// <summary>
        /// Tracker whose ScrollPosition is restored after a load and written back on unload.
        /// </summary>
        private IRememberScrollPosition rememberScrollPosition;

        public bool EditInProgress => currentPropBag != null && currentPropBag.EditInProgress;

        public event PropBag.PropertyEditModeChangedEventHandler? PropertyEditingStarted;
        public event PropBag.PropertyEditModeChangedEventHandler? PropertyEditingFinished;

        public bool IsSuspended => suspended > 0;

        public void SuspendPropBagChanges()
        {
            // The flag is reset only on the outermost suspend, so a nested suspend cannot discard
            // a change recorded earlier in the same suspension.
            suspended++;
            if (suspended == 1)
            {
                propBagChangedWhileSuspended = false;
            }
        }

        public void ResumePropBagChanges()
        {
            suspended--;

            // Only the outermost resume flushes: a merged view is rebuilt from its sources, while
            // a single bag only needs a grid repaint.
            if (suspended == 0)
            {
                if (propBagChangedWhileSuspended)
                {
                    if (combinedPropBags != null)
                    {
                        LoadCombinedProperties(onlyCombineable, combinedPropBags);
                    }
                    else if (currentPropBag != null)
                    {
                        propertyGrid.Refresh();
                    }
                }
            }
            else if (suspended < 0)
            {
                GlobalLog.LogError(LoggingStackTrace.Create(), "PropBagManager ResumePropBagChanges was called too many times.");
                // An unbalanced resume is logged and the counter clamped to zero, so that a later
                // suspend/resume pair still works.
                suspended = 0;
            }
        }

        /// <summary>
        /// When true, each PropertyEdited from the current bag is turned into a PropBag change
        /// notification via OnPropBagChanged.
        /// </summary>
        private bool multiControlManager;
        /// <summary>
        /// Records that this manager has suspended every source bag for an edit in progress, so
        /// that exactly one matching resume is sent later.
        /// </summary>
        private bool suspendedCombined;

        private readonly PropertyContextMenuHelper contextMenuHelper;

        public string Name { get; set; }

        public PropBagManager(PropertyGrid propertyGrid)
            : this(propertyGrid, null, false, false)
        {
        }

        public PropBagManager(PropertyGrid propertyGrid, UndoRedoManager undoRedoManager)
            : this(propertyGrid, undoRedoManager, false, false)
        {
        }

        /// <summary>
        /// A default PropertyContextMenuHelper is created only when useDefaultContextMenu is true;
        /// otherwise no context menu is managed.
        /// </summary>
        public PropBagManager(PropertyGrid propertyGrid, UndoRedoManager undoRedoManager, bool useDefaultContextMenu, bool multiControlManager = false)
            : this(propertyGrid, undoRedoManager, useDefaultContextMenu ? new PropertyContextMenuHelper() : null, multiControlManager)
        {
        }

        /// <summary>
        /// Remembers the filter of the last multi-bag load, so rebuilds triggered by change events
        /// apply the same rule.
        /// </summary>
        bool onlyCombineable = true;
        /// <summary>
        /// Only stores its arguments; the grid stays empty until LoadProperties or
        /// LoadCombinedProperties is called.
        /// </summary>
        public PropBagManager(PropertyGrid propertyGrid, UndoRedoManager undoRedoManager, PropertyContextMenuHelper contextMenuHelper, bool multiControlManager = false)
        {
            this.propertyGrid = propertyGrid;
            UndoRedoManager = undoRedoManager;
            this.contextMenuHelper = contextMenuHelper;
            this.multiControlManager = multiControlManager;
        }

        /// <summary>
        /// Reverses everything a load did: saves the scroll position, clears the grid, detaches all
        /// handlers and forgets the bags. It does nothing when no bag is loaded.
        /// </summary>
        public virtual void UnloadProperties()
        {
            if (currentPropBag != null)
            {
                if (rememberScrollPosition != null)
                {
                    // Finds the grid's inner view by its Table accessible role and takes its
                    // vertical scrollbar; the position is saved only if that scrollbar is visible.
                    VScrollBar vscroll = propertyGrid.Controls
                        .OfType<Control>()
                        .FirstOrDefault(ctl => ctl.AccessibilityObject?.Role == AccessibleRole.Table)
                        ?.Controls
                        .OfType<VScrollBar>()
                        .FirstOrDefault();
                    if (vscroll != null && vscroll.Visible)
                    {
                        rememberScrollPosition.ScrollPosition = vscroll.Value;
                    }
                    // Cleared so that a later load without a tracker cannot write into this one.
                    rememberScrollPosition = null;
                }

                contextMenuHelper?.Unload();

                // The grid may already be disposed while its form closes, so SelectedObject is set
                // only on a live grid.
                if (!propertyGrid.IsDisposed)
                {
                    propertyGrid.SelectedObject = null;
                }

                currentPropBag.PropBagChangedEvent -= currentPropBagChangedEvent;
                currentPropBag.PropertyEditingStarted -= currentPropBag_PropertyEditingStarted;
                currentPropBag.PropertyEditingFinished -= currentPropBag_PropertyEditingFinished;
                if (multiControlManager)
                {
                    currentPropBag.PropertyEdited -= currentPropBag_OnPropertyEdited;
                }

                currentPropBag = null;

                if (combinedPropBags != null)
                {
                    // If unloading happens during an edit, the source bags are resumed here so
                    // their suspend counts stay balanced.
                    if (suspendedCombined)
                    {
                        suspendedCombined = false;
                        combinedPropBags?.ForEach(p => p.ResumePropBagChanges());
                    }

                    // Detaches the rebuild handler from each source so changes to bags that are no
                    // longer shown stop rebuilding this view.
                    foreach (PropBag m in combinedPropBags)
                    {
                        m.PropBagChangedEvent -= combinedPropBagChangedEvent;

                    }
                    combinedPropBags = null;
                }
            }
        }

        /// <summary>
        /// Wraps the bag in a one-element array, so it takes the single-bag path; a null bag
        /// becomes a null array, which only unloads.
        /// </summary>
        public void LoadProperties(PropBag propBag, IRememberScrollPosition? rememberScrollPosition = null)
        {
            LoadCombinedProperties(
                false,
                rememberScrollPosition,
                propBag != null ?
                    [propBag] :
                    null);
        }

        public void LoadCombinedProperties(bool onlyCombineable, PropBag[] propBags)
        {
            LoadCombinedProperties(onlyCombineable, null, propBags);
        }

        /// <summary>
        /// Main load path; with no bags or an empty array it ends after unloading, leaving the grid
        /// empty.
        /// </summary>
        public virtual void LoadCombinedProperties(bool onlyCombineable, IRememberScrollPosition? rememberScrollPosition, PropBag[] propBags)
        {
            // Captured before UnloadProperties clears SelectedObject, so the same property can be
            // selected again once the grid is refilled.
            string selectedPropName = propertyGrid.SelectedGridItem?.PropertyDescriptor?.Name;

            UnloadProperties();
            this.rememberScrollPosition = rememberScrollPosition;

            if (propBags != null && propBags.Length > 0)
            {
                PropBag propBag;

                if (propBags.Length > 1)
                {
                    propBag = new PropBag();
                    this.onlyCombineable = onlyCombineable;
                    combinedPropBags = propBags;

                    PropBag combinedPropBag = propBags[0];
                    PropBag.APropSpec[] propSpecs = new PropBag.APropSpec[propBags.Length];
                    List<Attribute> attributes = new List<Attribute>();

                    // Only names found in the first bag are candidates; a property that exists
                    // only in later bags is never shown.
                    foreach (string propName in combinedPropBag.PropSpecs.Keys)
                    {
                        bool combinable = true;

                        // The spec array is reused for each name and filled with each bag's spec;
                        // the first bag without the name ends the check.
                        for (int i = 0; i < propSpecs.Length; i++)
                        {
                            if (!propBags[i].PropSpecs.TryGetValue(propName, out propSpecs[i]))
                            {
                                combinable = false;
                                break;
                            }
                        }

                        if (combinable)
                        {
                            PropBag.APropSpec propSpec = propSpecs[0];
                            object propValue = propSpec.Value;
                            string category = propSpec.Category;
                            string categoryKey = propSpec.CategoryKey;
                            string description = propSpec.Description;
                            bool hasReadOnly = false;

                            foreach (var pSpec in propSpecs)
                            {
                                // A property is dropped if any source hides it, has a different
                                // type, or, under onlyCombineable, is not marked combineable.
                                if (!pSpec.Browsable || pSpec.PropertyType != propSpec.PropertyType ||
                                    (onlyCombineable && !pSpec.IsCombineable))
                                {
                                    combinable = false;
                                    break;
                                }

                                hasReadOnly |= pSpec.IsUserReadOnly;

                                // Differing values blank the shared value: sources holding 5, 5, 5
                                // show 5, but 5, 7, 5 shows null, and once null it stays null for
                                // the remaining specs.
                                if (propValue != null && !propValue.Equals(pSpec.Value))
                                {
                                    propValue = null;
                                }

                                // A category mismatch clears both the category and its key, so the
                                // key never refers to a category that was dropped.
                                if (category != null && category != pSpec.Category)
                                {
                                    category = null;
                                    categoryKey = null;
                                }

                                if (description != null && description != pSpec.Description)
                                {
                                    description = null;
                                }
                            }

                            if (combinable)
                            {
                                // Properties whose categories differ, or that have none, are
                                // grouped under one fallback category.
                                if (string.IsNullOrEmpty(category))
                                {
                                    category = "[Combined Properties]";
                                }

                                // hasReadOnly is true if any single source is user-read-only, so
                                // the merged property is read-only whenever one source would
                                // refuse the edit.
                                PropBag.PropSpecVal newPropSpec = propBag.addProperty(this, propName, propSpec.DisplayName, category,
                                    categoryKey, propSpec.PropertyType, propValue, hasReadOnly);
                                if (!string.IsNullOrEmpty(description))
                                {
                                    newPropSpec.Description = description;
                                }

                                attributes.Clear();

                                // Only combineable, editor and type-converter attributes are
                                // copied, and only from the first bag's spec.
                                foreach (Attribute attribute in propSpec.Attributes)
                                {
                                    if (attribute is ICombineableAttribute || attribute is EditorAttribute || attribute is TypeConverterAttribute)
                                    {
                                        attributes.Add(attribute);
                                    }
                                }

                                newPropSpec.SetAttribute(attributes.ToArray());
                            }
                        }
                    }

                    // Any change in any source rebuilds the whole merged bag through
                    // combinedPropBagChangedEvent.
                    foreach (PropBag m in combinedPropBags)
                    {
                        m.PropBagChangedEvent += combinedPropBagChangedEvent;
                    }
                }
                else
                {
                    propBag = propBags[0];
                }

                currentPropBag = propBag;

                // The grid is bound before the handlers are attached.
                propertyGrid.SelectedObject = currentPropBag;
                currentPropBag.PropBagChangedEvent += currentPropBagChangedEvent;
                currentPropBag.PropertyEditingStarted += currentPropBag_PropertyEditingStarted;
                currentPropBag.PropertyEditingFinished += currentPropBag_PropertyEditingFinished;
                if (multiControlManager)
                {
                    currentPropBag.PropertyEdited += currentPropBag_OnPropertyEdited;
                }

                // The context menu is offered only for a single bag; in merged mode any existing
                // menu strip is removed from the grid.
                if (contextMenuHelper != null)
                {
                    if (combinedPropBags == null)
                    {
                        contextMenuHelper.Initialize(propertyGrid, currentPropBag);
                    }
                    else
                    {
                        propertyGrid.ContextMenuStrip = null;
                    }
                }

                // A ScrollPosition of -1 or less means nothing is stored; a stored value is
                // clamped into the scrollbar's current range, which can be smaller after a
                // rebuild.
                if (this.rememberScrollPosition != null && this.rememberScrollPosition.ScrollPosition > -1)
                {
                    VScrollBar vscroll = propertyGrid.Controls
                        .OfType<Control>()
                        .FirstOrDefault(ctl => ctl.AccessibilityObject?.Role == AccessibleRole.Table)
                        ?.Controls
                        .OfType<VScrollBar>()
                        .FirstOrDefault();
                    if (vscroll != null && vscroll.Visible)
                    {
                        vscroll.Value = this.rememberScrollPosition.ScrollPosition.Clamp(vscroll.Minimum, vscroll.Maximum);
                    }
                }

                // The grid has new GridItem objects after a load, so the old selection is found
                // again by property name; if that name is gone, the grid's default selection
                // stays.
                if (selectedPropName != null)
                {
                    GridItem? newGridItem = IteratePropertyGrid()
                        .FirstOrDefault(g => g.PropertyDescriptor?.Name == selectedPropName);
                    if (newGridItem != null)
                    {
                        propertyGrid.SelectedGridItem = newGridItem;
                    }
                }
            }
        }

        /// <summary>
        /// Walks up from the selected item to the root and then yields all items below it
        /// depth-first; when nothing is selected it yields nothing.
        /// </summary>
        private IEnumerable<GridItem> IteratePropertyGrid()
        {
            GridItem? root = propertyGrid.SelectedGridItem;
            if (root != null)
            {
                while (root.Parent != null)
                {
                    root = root.Parent;
                }

                foreach (GridItem item in enumerateSubNodes(root))
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Yields each child before its own children, so items come out in the grid's top-to-bottom
        /// order.
        /// </summary>
        private static IEnumerable<GridItem> enumerateSubNodes(GridItem item)
        {
            foreach (GridItem subItem in item.GridItems.Cast<GridItem>())
            {
                yield return subItem;

                if (subItem.GridItems.Count > 0)
                {
                    foreach (GridItem item2 in enumerateSubNodes(subItem))
                    {
                        yield return item2;
                    }
                }
            }
        }

        void currentPropBag_OnPropertyEdited(PropBag.APropSpec obj)
        {
            currentPropBag.OnPropBagChanged();
        }

        /// <summary>
        /// Raises the public event and then suspends each source bag once per edit; the flag stops
        /// a second start from suspending them again.
        /// </summary>
        private void currentPropBag_PropertyEditingStarted(PropBag.APropSpec propSpec)
        {
            PropertyEditingStarted?.Invoke(propSpec);

            if (suspendedCombined == false)
            {
                suspendedCombined = true;
                combinedPropBags?.ForEach(p => p.SuspendPropBagChanges());
            }
        }

        private void currentPropBag_PropertyEditingFinished(PropBag.APropSpec propSpec)
        {
            // The resume mirrors the start handler and runs only if that handler suspended the
            // sources.
            PropertyEditingFinished?.Invoke(propSpec);

            if (suspendedCombined == true)
            {
                suspendedCombined = false;
                combinedPropBags?.ForEach(p => p.ResumePropBagChanges());
            }
        }

        /// <summary>
        /// Events may come from other threads; BeginInvoke queues the work on the grid's UI thread
        /// without waiting for it.
        /// </summary>
        protected virtual void currentPropBagChangedEvent(PropBag propBag)
        {
            if (propertyGrid.InvokeRequired)
            {
                propertyGrid.BeginInvoke(new Action<PropBag>(currentPropBagChangedEventInternal), propBag);
            }
            else
            {
                currentPropBagChangedEventInternal(propBag);
            }
        }

        protected virtual void currentPropBagChangedEventInternal(PropBag propBag)
        {
            // Events from a bag that is no longer current, for example queued before a reload, are
            // ignored.
            if (currentPropBag == propBag && currentPropBag != null)
            {
                if (IsSuspended)
                {
                    propBagChangedWhileSuspended = true;
                }
                else
                {
                    propertyGrid.Refresh();
                }
            }
        }

        protected virtual void combinedPropBagChangedEvent(PropBag propBag)
        {
            if (propertyGrid.InvokeRequired)
            {
                propertyGrid.BeginInvoke(new Action<PropBag>(combinedPropBagChangedEventInternal), propBag);
            }
            else
            {
                combinedPropBagChangedEventInternal(propBag);
            }
        }

        /// <summary>
        /// Outside a suspension, each source change rebuilds the merged bag, which replaces
        /// currentPropBag and re-attaches all handlers.
        /// </summary>
        protected virtual void combinedPropBagChangedEventInternal(PropBag propBag)
        {
            if (combinedPropBags != null)
            {
                if (IsSuspended)
                {
                    propBagChangedWhileSuspended = true;
                }
                else
                {
                    LoadCombinedProperties(onlyCombineable, combinedPropBags);
                }
            }
        }

        /// <summary>
        /// Runs only for specs of the bag currently shown; it calls Editing on the spec of the same
        /// name in every source bag inside one undo operation.
        /// </summary>
        public virtual void PropValueEditing(PropBag.APropSpec propSpec)
        {
            if (currentPropBag != null && propSpec.PropBag == currentPropBag)
            {
                UndoRedoManager?.StartOperation();

                try
                {
                    string propName = propSpec.Name;

                    foreach (PropBag propBag in combinedPropBags)
                    {
                        if (propBag.PropSpecs.TryGetValue(propName, out PropBag.APropSpec combinedPropSpec))
                        {
                            combinedPropSpec.Editing();
                        }
                    }
                }
                finally
                {
                    UndoRedoManager?.StopOperation();
                }
            }
        }

        public virtual void PropValueEdited(PropBag.APropSpec propSpec)
        {
            // Suspending first means the change events raised by each source are gathered into one
            // rebuild at ResumePropBagChanges instead of one rebuild per bag.
            SuspendPropBagChanges();

            UndoRedoManager?.StartOperation();

            try
            {
                string propName = propSpec.Name;
                object value = propSpec.Value;

                // Example: with three sources and a new value of 10, each matching spec is set to
                // 10 and marked edited, all inside one undo operation; sources without the name
                // are skipped.
                foreach (PropBag propBag in combinedPropBags)
                {
                    if (propBag.PropSpecs.TryGetValue(propName, out PropBag.APropSpec combinedPropSpec))
                    {
                        combinedPropSpec.Value = value;
                        combinedPropSpec.Edited();
                    }
                }
            }
            finally
            {
                // Both run in finally, so an exception in a source still closes the undo operation
                // and restores the suspend count.
                UndoRedoManager?.StopOperation();
                ResumePropBagChanges();
            }
        }

        /// <summary>
        /// Rebuilds a merged view, repaints a single bag, or clears the grid when nothing is
        /// loaded.
        /// </summary>
        public void ReloadProperties()
        {
            if (combinedPropBags != null)
            {
                LoadCombinedProperties(onlyCombineable, combinedPropBags);
            }
            else if (currentPropBag != null)
            {
                propertyGrid.Refresh();
            }
            else
            {
                UnloadProperties();
            }
        }

        public void RefreshPropertyGrid()
        {
            propertyGrid.Refresh();
        }

        /// <summary>
        /// Falls back to the default type name when no Name has been set.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrWhiteSpace(Name))
            {
                return Name;
            }

            return base.ToString();
        }
    }
}
