/*
 * Root of the map commands: binds each command to a MapViewerManager, registering it during
 * construction and removing it on dispose. All constructor overloads end in the last one, which
 * turns nothing, one extension name or a list of names into an ExtensionRequirement. Status checks
 * add a rule that disables commands without 3D support while a 3D viewer is active. OnClickWrapped
 * runs the subclass OnClick only when enabled, after usage logging and split-button selection,
 * followed by AfterClicked. Subclasses supply AddGuiElements and RemoveGuiElements.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibViewer.View3D.Controls;

namespace QUARONEX.LibViewer.MapCommands
{
    public abstract class BaseCommand : BaseKeyControl
    {
        /// <summary>
        /// The manager this command registered with; it supplies configuration, the active map
        /// control and map focus.
        /// </summary>
        protected readonly MapViewerManager main;

        /// <summary>
        /// Cleared by ResetCustomIcon.
        /// </summary>
        protected Image CustomIcon;

        protected BaseCommand(MapViewerManager _main,
             string name, Image icon, bool arrangeable, bool alsoWorksIn3D)
            : this(_main, name, icon, arrangeable, alsoWorksIn3D, (ExtensionRequirement)null)
        { }
        /// <summary>
        /// A single extension name becomes a requirement through ExtensionRequirement.Create with
        /// the app configuration.
        /// </summary>
        protected BaseCommand(MapViewerManager _main,
             string name, Image icon, bool arrangeable, bool alsoWorksIn3D, string requiredExtension)
            : this(_main, name, icon, arrangeable, alsoWorksIn3D, QUARONEX.LibGo.Helpers.ExtensionRequirement.Create(_main.AppConfig, requiredExtension))
        { }

        protected BaseCommand(MapViewerManager _main,
             string name, Image icon, bool arrangeable, bool alsoWorksIn3D, string[] requiredExtensions)
            : this(_main, name, icon, arrangeable, alsoWorksIn3D, QUARONEX.LibGo.Helpers.ExtensionRequirement.Create(_main.AppConfig, true, requiredExtensions))
        { }

        protected BaseCommand(MapViewerManager _main,
            string name, Image icon, string typeString, bool arrangeable, bool alsoWorksIn3D, string[] requiredExtensions)
            : this(_main, name, icon, typeString, arrangeable, alsoWorksIn3D, QUARONEX.LibGo.Helpers.ExtensionRequirement.Create(_main.AppConfig, true, requiredExtensions))
        { }

        protected BaseCommand(MapViewerManager _main,
             string name, Image icon, bool arrangeable, bool alsoWorksIn3D, ExtensionRequirement extensionRequirement)
            : this(_main, name, icon, null, arrangeable, alsoWorksIn3D, extensionRequirement)
        { }

        protected BaseCommand(MapViewerManager _main,
            string name, Image icon, string typeString, bool arrangeable, bool alsoWorksIn3D, ExtensionRequirement extensionRequirement)
            : base(name, icon, typeString, extensionRequirement)
        {
            main = _main;
            IsArrangeable = arrangeable;
            AlsoWorksIn3D = alsoWorksIn3D;
            // The base constructor body runs before any subclass constructor body, so the manager
            // receives the command before the subclass has finished initializing.
            main.AddMapCommand(this);
        }

        /// <summary>
        /// Sealed, so no subclass can lift the 3D rule added here.
        /// </summary>
        protected sealed override void GetStatusWrapped(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatusWrapped(out licensed, out available, out visible, out enabled);
            // Only an already enabled state is changed: a command without 3D support is disabled
            // while the active map control is a ViewerControl.
            if (enabled && !AlsoWorksIn3D && main.GetActiveMapControl() is ViewerControl)
                enabled = false;
        }

        public virtual bool AllowKeyShortCut => false;

        public virtual void OnGlobalKeyDown(KeyEventArgs e)
        {
        }

        protected void OnClickWrapped(object sender, EventArgs e)
        {
            if (IsEnabled)
            {
                // Each enabled click is logged once, with a count of 1, under the command's type
                // string.
                if (this.main.AppConfig.CreateUsageLog)
                    this.main.AppConfig.LogUsage(GetTypeString(), 1u);
                // A clicked menu entry inside a custom split button becomes that button's selected
                // item.
                if (sender is ToolStripMenuItem menuItem && menuItem.OwnerItem is CustomToolStripSplitButton splitButton)
                    splitButton.SelectedToolStripItem = menuItem;
                this.OnClick(sender, e);
                AfterClicked(sender, e);
            }
        }

        protected virtual void AfterClicked(object sender, EventArgs e)
        {
            // Focus goes back to the map only when a tool strip item sent the event with non-null
            // args; a call with null args leaves focus where it is.
            if (e != null && sender is ToolStripItem)
                this.main.ReturnFocusToMap();
        }

        protected override void Dispose(bool disposing)
        {
            // Only explicit disposal unregisters the command from the manager.
            if(disposing)
                this.main.RemoveMapCommand(this);
        }

        public bool IsArrangeable { get; }

        public virtual bool AllowInSplitButton => false;

        public bool AlsoWorksIn3D { get; }

        public string UserFolderIconPath
        {
            get
            {
                // For type string "Zoom" this gives the user folder path plus Icons\Zoom.png;
                // ProgramFolderIconPath below builds the same name under the program folder.
                return Path.Combine(main.AppConfig.UserFolderPath, "Icons", GetTypeString() + ".png");
            }
        }

        public string ProgramFolderIconPath
        {
            get
            {
                return Path.Combine(MiscHelpers.ProgramFolder, "Icons", GetTypeString() + ".png");
            }
        }

        public abstract void AddGuiElements(object parent);

        public abstract void RemoveGuiElements();

        public void ResetCustomIcon()
        {
            this.CustomIcon = null;
        }
    }
}
