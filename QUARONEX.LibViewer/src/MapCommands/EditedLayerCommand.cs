/*
 * Lets the user choose which feature layer is being edited from a drop-down, ten shortcut slots or
 * a dockable list form, and reminds them to save long edit sessions. The selection is not stored
 * here: SelectedLayers reads and writes the manager's edited feature layer. Manager events for
 * edited-layer and editing-state changes repaint the button and call checkEditingTimer. That
 * method runs a one-minute timer only while some layer that allows an edit session is being
 * edited. Each tick lists the layers edited longer than the reminder setting in one top-most
 * message box, which is reused while it is not disposed.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.KeyShortCuts;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using System;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    public class EditedLayerCommand : BaseSelectLayerCommand
    {
        /// <summary>
        /// Created on demand by GetOrCreateForm and reset to null when the form closes.
        /// </summary>
        private DockableEditedLayerListForm dockableEditedLayerListForm;

        /// <summary>
        /// Ten shortcut slots; slot i selects the (i+1)-th layer that allows an edit session.
        /// </summary>
        protected readonly SpecialKeyControl[] SetEditedLayer;
        
        protected readonly Timer timer;
        /// <summary>
        /// Set for the duration of a tick, so a tick that arrives before the previous one finishes
        /// returns at once.
        /// </summary>
        private bool currentlyShowingMsg;
        /// <summary>
        /// Single-element array reused by the SelectedLayers getter, so every call returns the same
        /// instance with its one entry overwritten.
        /// </summary>
        private readonly BaseLayer[] selectedLayersCache = new BaseLayer[1];
        /// <summary>
        /// Kept so later ticks update the open reminder instead of opening another box.
        /// </summary>
        private WinFormsMessageBox msgBox;

        internal DockableEditedLayerListForm GetOrCreateForm()
        {
            // Returns null when there is no button or no license; a closed form clears the field,
            // so the next call builds a new one.
            if (dockableEditedLayerListForm == null && dropDownButton != null && IsLicensed)
            {
                dockableEditedLayerListForm = new DockableEditedLayerListForm(this);
                dockableEditedLayerListForm.FormClosed += (sender, args) => dockableEditedLayerListForm = null;
            }
            return dockableEditedLayerListForm;
        }

        public EditedLayerCommand(MapViewerManager _main, bool arrangeable, SelectLayerToolStripDropDownButton _dropDownButton)
            : base(_main, ResLibViewerStrings.Select_Edit_Target_Layer, arrangeable, _dropDownButton, true, "BasicFeatureEditTools")
        {
            Category = ResLibViewerStrings.Feature_Editing;
            if (_dropDownButton != null)
            {
                main.EditedFeatureLayerChangedEvent += main_EditedFeatureLayerChanged;
                main.FeatureLayerEditingChangedEvent += main_FeatureLayerEditingChangedEvent;
            }

            // Each slot starts with Keys.None for both keys and is registered under an id ending
            // in its zero-based index.
            SetEditedLayer = new SpecialKeyControl[10];
            for (int i = 0; i < SetEditedLayer.Length; i++)
                SetEditedLayer[i] = new SpecialKeyControl(main.SpecialKeyControls, ResLibViewerStrings.Set_Edited_FeatureLayer_ + " " + (i + 1), ResLibViewerStrings.Feature_Editing, ResLibViewerImages.keyboard_command, "QUARONEX.LibViewer.SpecialKeyControls.SetEditedLayer" + i, Keys.None, Keys.None, ExtensionRequirement);

            // 1000 * 60 * 1 ms is one tick per minute; the timer is started and stopped only by
            // checkEditingTimer.
            timer = new Timer { Interval = 1000 * 60 * 1 };
            timer.Tick += timer_Tick;
        }

        public override void AddGuiElements(object parent)
        {
            base.AddGuiElements(parent);
            main.EditedFeatureLayerChangedEvent += main_EditedFeatureLayerChanged;
            main.FeatureLayerEditingChangedEvent += main_FeatureLayerEditingChangedEvent;
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // A reminder setting of zero or less turns the reminder off.
            if (dropDownButton == null || currentlyShowingMsg || main.FeatureEditingSettings.SaveEditsReminder <= 0)
                return;

            currentlyShowingMsg = true;
            try
            {
                DateTime now = DateTime.Now;
                string msg = null;
                foreach (var layer in main.FeatureLayers)
                {
                    if (layer.IsEditSessionPossible && layer.Editing)
                    {
                        // Minutes are truncated. For example, an edit started 14.9 minutes ago
                        // counts as 14 and does not yet trigger a 15-minute reminder.
                        int diffMinutes = (int)(now - layer.LastEditingStartTimestamp).TotalMinutes;
                        if (diffMinutes >= main.FeatureEditingSettings.SaveEditsReminder)
                        {
                            // msg starts as null, so the first entry also begins with a newline;
                            // msg still being null afterwards means no layer is overdue.
                            msg += Environment.NewLine + string.Format(ResLibViewerStrings.FeatureLayer_is_being_edited_for_minutes_, layer.Name, diffMinutes);
                        }
                    }
                }

                if (msg != null)
                {
                    // An open box gets the new text and is restored if minimized, rather than a
                    // second box being stacked on top.
                    if (msgBox != null && !msgBox.Form.IsDisposed)
                    {
                        msgBox.Text = ResLibViewerStrings.You_should_consider_saving_your_edits_ + Environment.NewLine + msg;
                        if (msgBox.Form.WindowState == FormWindowState.Minimized)
                            msgBox.Form.WindowState = FormWindowState.Normal;
                    }
                    else
                    {
                        msgBox = new WinFormsMessageBox();
                        msgBox.AddButtons(MessageBoxExButtons.OK);
                        msgBox.Icon = MessageBoxExIcon.Warning;
                        msgBox.Caption = ResLibViewerStrings.Feature_Editing;
                        msgBox.Text = ResLibViewerStrings.You_should_consider_saving_your_edits_ + Environment.NewLine + msg;
                        msgBox.Form.ShowInTaskbar = true;
                        msgBox.Form.TopLevel = true;
                        msgBox.Form.TopMost = true;
                        msgBox.Form.StartPosition = FormStartPosition.CenterScreen;
                        GuiHelpers.ShowAtCenterOf(msgBox.Form, main.Form);
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
            // Reset after the catch, so a failure inside the body does not block later ticks.
            currentlyShowingMsg = false;
        }

        private void checkEditingTimer()
        {
            bool haveToRun = false;
            if (dropDownButton != null)
            {
                foreach (var layer in main.FeatureLayers)
                {
                    if (layer.IsEditSessionPossible && layer.Editing)
                    {
                        haveToRun = true;
                        break;
                    }
                }
            }
            // Without a button the desired state is false, so the timer is stopped.
            if (haveToRun != timer.Enabled)
            {
                if (haveToRun)
                {
                    timer.Start();
                }
                else
                {
                    timer.Stop();
                }
            }
        }

        public override void OnGlobalKeyDown(KeyEventArgs e)
        {
            if (dropDownButton != null)
            {
                Keys pressed = CurrentKeyState.GetPressedKeyCode(e);
                for (int i = 0; i < SetEditedLayer.Length; i++)
                {
                    if (CurrentKeyState.WasPressed(SetEditedLayer[i], pressed))
                    {
                        // Slot i picks the zero-based i-th layer allowing an edit session, in
                        // FeatureLayers order, e.g. i = 2 picks the third. If fewer exist nothing
                        // changes, but the key still counts as handled.
                        FeatureLayer theLayer = main.FeatureLayers.Where(l => l.IsEditSessionPossible).Skip(i).FirstOrDefault();
                        if (theLayer != null)
                        {
                            main.SetEditedFeatureLayerKeepTool(theLayer);
                        }
                        e.Handled = true;
                        break;
                    }
                }
            }
        }

        public override LibGo.WinForms.TreeViewAdv.WrappedObjectNodes.IWrappedNodeClassifier LayerClassifier
        {
            get
            {
                // A new classifier per call that accepts only feature layers whose edit session is
                // possible; any other layer fails the test.
                return new PredicateLayerClassifier(l => (l as FeatureLayer)?.IsEditSessionPossible == true);
            }
        }

        public override BaseLayer RootLayer
        {
            get
            {
                // The tree is rooted at the layer group instead of the manager's root layer.
                return main.LayerGroup;
            }
        }

        public override BaseLayer[] SelectedLayers
        {
            get
            {
                // Reads the manager's edited layer on every call; no edited layer gives null,
                // never an empty array.
                selectedLayersCache[0] = main.EditedFeatureLayer;
                if (selectedLayersCache[0] != null)
                    return selectedLayersCache;
                else
                    return null;
            }
            set
            {
                // Only a one-element selection holding a FeatureLayer sets the edited layer. Null,
                // several layers or a non-feature layer clear it; for example, a two-layer
                // selection sets null.
                main.SetEditedFeatureLayerKeepTool(value != null && value.Length == 1 ? value[0] as FeatureLayer : null);
            }
        }

        public override void RemoveGuiElements()
        {
            base.RemoveGuiElements();
            main.EditedFeatureLayerChangedEvent -= main_EditedFeatureLayerChanged;
            main.FeatureLayerEditingChangedEvent -= main_FeatureLayerEditingChangedEvent;
            // Unhooks, stops and disposes the timer, and closes any reminder box still open.
            timer.Tick -= timer_Tick;
            timer.Stop();
            timer.Dispose();
            if (msgBox != null && !msgBox.Form.IsDisposed)
            {
                msgBox.Form.Dispose();
                msgBox = null;
            }
        }

        private void main_FeatureLayerEditingChangedEvent(MapViewerManager manager, FeatureLayer[] layers)
        {
            // Editing-state changes both repaint the button and start or stop the reminder timer.
            main_EditedFeatureLayerChanged(main);
            checkEditingTimer();
        }

        private void main_EditedFeatureLayerChanged(MapViewerManager manager)
        {
            if (dropDownButton != null && IsVisible)
                dropDownButton.Invalidate();
        }
    }
}
