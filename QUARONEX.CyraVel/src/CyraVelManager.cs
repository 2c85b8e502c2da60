/*
 * Runs the CyraVel main window on top of GuiMapViewerManager. The constructor builds the form, the
 * root layers and the 3D extension, passes the load arguments to the form, starts the extensions,
 * restores the saved settings and opens the first map viewer. Map viewer windows sit in a list of
 * 1-based slots, and a slot whose window was closed or never used is reused before a new number is
 * added. At most one layout viewer is held at a time, and the active map control is tracked so
 * that the scale display and map commands follow it. Window geometry, layout window geometry,
 * split-button selections and custom toolbars are saved to and restored from XML files in the
 * product-specific user folder.
 */
using QUARONEX.CyraVel.Forms;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.ArrangeableCommands;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.Project;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.Settings;
using QUARONEX.LibViewer.ViewerForms;
using QUARONEX.LibViewer.View3D;
using QUARONEX.LibViewer.View3D.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace QUARONEX.CyraVel;

public class CyraVelManager : GuiMapViewerManager
{
    #region Fields
    private readonly CyraVelForm form;
    #endregion

    #region Properties
    public LayoutViewerManager LayoutViewerManager { get; protected set; }
    public override bool UseSettingsGraphicsSymbology => true;
    /// <summary>
    /// When set, GetDefaultToolbars uses the express toolbar resource, .xmp is left out of
    /// ReadableProjectExtensions, and the last two drop settings passed to the base constructor are
    /// turned off.
    /// </summary>
    public readonly bool IsExpress;
    #endregion

    public CyraVelManager( bool isExpress, AppConfig appConfig, List<CommandLineArg> loadArgs )
        : base(
            new MapViewerManagerSettings(appConfig, null, null,
                true, true, new MapViewerManagerDropSettings(true, !isExpress, !isExpress), true, true, false),
            new object() )
    {
        this.IsExpress = isExpress;

        // The form must exist before form.Init and the extension loader, which are handed this
        // manager and form.plugInControls.
        form = new CyraVelForm();

        InitializeRootLayers( new MapLayer(this), new MainGraphicsGroup(this), new MainLayerGroup(this) );

        this.View3dExtension = new View3DExtension( this );

        form.Init( this, loadArgs );

        LibViewerExtensionLoaderHelper.InitializeLibViewerExtensions( AppConfig, this, form.plugInControls );

        // Reads the saved window geometry into the form's _normalWindow fields before the first
        // map viewer is opened.
        LoadFormConfigSettings();
        // the user's settings and key shortcuts SaveSettings wrote when the program last closed
        LoadSettings();

        // The slot list is still empty here, so this opens map viewer number 1.
        AddNewMapViewer();
    }

    /// <summary>
    /// The base disposal runs first, and extensions are shut down only on an explicit
    /// Dispose(true), never from the finalizer path.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
        base.Dispose( disposing );

        if ( disposing )
        {
            LibViewerExtensionLoaderHelper.ShutdownLibViewerExtensions( AppConfig );
        }
    }

    public override Form Form
    {
        get { return form; }
    }

    public override global::WeifenLuo.WinFormsUI.Docking.DockPanel DockPanel
    {
        get { return form.dockPanel1; }
    }

    public override List<ToolStripPanel> GetToolStripPanels()
    {
        return form.GetToolStripPanels();
    }

    /// <summary>
    /// Maps a split button name to the name of its selected item. LoadFormConfigSettings refills it
    /// from Settings_Form.xml, and SaveFormConfigSettings writes it back.
    /// </summary>
    internal readonly Dictionary<string, string> splitButtonsSelectedItems = new Dictionary<string, string>();

    #region Extended

    /// <summary>
    /// Passed to each new LayoutViewerManager and saved under the LayoutWindow node. It is replaced
    /// on load only when that node exists.
    /// </summary>
    private FormLocationAndSize layoutFormLocationAndSize = new FormLocationAndSize();

    public override HiddenArrangeableRootNode GetDefaultToolbars()
    {
        bool hasMissingCommands = false;
        HiddenArrangeableRootNode commandsNode = null;

        if ( File.Exists( Path.Combine( MiscHelpers.ProgramFolder, "Toolbars", @"default.xml" ) ) )
        {
            commandsNode = HiddenArrangeableRootNode.LoadFromXmlString(
                File.ReadAllText( Path.Combine( MiscHelpers.ProgramFolder, "Toolbars", @"default.xml" ) ),
                this, false, out hasMissingCommands );
        }

        // The embedded definition is loaded only when default.xml is absent or its load returned
        // null. hasMissingCommands then reflects this second load alone.
        commandsNode ??= HiddenArrangeableRootNode.LoadFromXmlString(
            IsExpress ? ResCyraVelImages.DefaultToolbarsExpress : ResCyraVelImages.DefaultToolbars,
            this, true, out hasMissingCommands );

        if ( hasMissingCommands )
        {
            GlobalLog.LogWarning( "The default toolbars have missing commands" );
        }

        return commandsNode;
    }

    #endregion

    #region Event overrides

    /// <summary>
    /// Builds the window title from an optional "[DBG] " prefix, the project name, each working
    /// unit with a selection, and the app name and version. For example, project "Roads" with
    /// column "District" set to "North" gives "Roads - District: North - " followed by the app name
    /// and version.
    /// </summary>
    public override void OnProjectChanged()
    {
        base.OnProjectChanged();

        var title = new StringBuilder();

        if ( Debugger.IsAttached )
        {
            title.Append( "[DBG] " );
        }

        if ( Project != null )
        {
            title.Append( Project.Name );
            title.Append( " - " );

            if ( !string.IsNullOrWhiteSpace( Project.ProjectFolder ) )
            {
                // Remembers the project folder under the "ProjectDirectory" key whenever it is not
                // blank.
                GuiHelpers.StoreDirectory( "ProjectDirectory", Project.ProjectFolder, true );
            }
        }

        if ( WorkingUnitSettings != null )
        {
            foreach ( WorkingUnitSetting setting in WorkingUnitSettings )
            {
                if ( !String.IsNullOrEmpty( setting.SelectedWorkingUnit ) )
                {
                    title.Append( setting.ColumnName );
                    title.Append( ": " );
                    title.Append( setting.SelectedWorkingUnit );
                    title.Append( " - " );
                }
            }
        }

        title.Append( AppConfig.FullAppName + " " + AppConfig.InformationalVersion );
        form.Text = title.ToString();

        form.OnUpdateGui();
    }

    /// <summary>
    /// From a non-UI thread, the message is queued to the form's thread with BeginInvoke, and the
    /// call returns without waiting for it to appear.
    /// </summary>
    public override void ShowMessage( string msg, int timeMs = 2000 )
    {
        if ( form.InvokeRequired )
        {
            form.BeginInvoke( new CyraVelForm.showMessageDelegate( form.showMessage ), msg, timeMs );
        }
        else
        {
            form.showMessage( msg, timeMs );
        }
    }

    protected override void layerSelectionChanged()
    {
        base.layerSelectionChanged();

        form.SetSelectedLayerCountInfo();
    }

    protected override void ChangeEventSuspender_ChangesProcessedEvent( CollectableChanges[] changesArr )
    {
        base.ChangeEventSuspender_ChangesProcessedEvent( changesArr );

        // When any change set created a feature row, the measurement info is always refreshed.
        // Otherwise it is refreshed only if a geometry change hit the measured feature's table and
        // covered either every feature (ChangedFeatures is null) or that feature.
        if ( !changesArr.OfType<FeatureLayerChanges>().Any( changes => changes.HasFlag( FeatureLayerChangeFlags.FeatureRowCreated ) ) )
        {
            var feature = form.MeasurementFeature;

            if ( feature == null
                 || !changesArr.OfType<FeatureLayerChanges>().Any( changes =>
                     changes.HasFlag( FeatureLayerChangeFlags.GeometryChanged )
                     && feature.Table == changes.FeatureTable
                     && ( changes.ChangedFeatures == null || changes.ChangedFeatures.Contains( feature ) ) ) )
                return;
        }

        form.SetSelectedFeatureMeasurementInfo();
    }

    #endregion

    #region AddNewMapViewer

    private readonly List<DockableMapViewerForm> dockableMapViewerForms = new();

    /// <summary>
    /// Picks the first slot whose UserControl is null, or else the next new number. With slots 1
    /// and 2 in use and slot 3 unused, mapIndex is 3; with all three in use, it is 4.
    /// </summary>
    public override MapControl AddNewMapViewer()
    {
        int mapIndex = dockableMapViewerForms.Count + 1;

        for ( int i = 0; i < dockableMapViewerForms.Count; i++ )
        {
            if ( dockableMapViewerForms[i].UserControl != null )
                continue;

            mapIndex = i + 1;

            break;
        }

        var form = GetOrCreateDockableMapViewerForm( mapIndex );
        form.CopyStates = true;
        form.Show( DockPanel, Form );
        UpdateGui();

        return form.UserControl.MapControl;
    }

    /// <summary>
    /// Unlike AddNewMapViewer, this targets the given slot and initializes its map control without
    /// showing the window.
    /// </summary>
    public override MapControl CreateEmptyMapViewer( int mapIndex )
    {
        var form = GetOrCreateDockableMapViewerForm( mapIndex );
        form.InitMapControl();

        return form.UserControl.MapControl;
    }

    #endregion

    #region Layout

    public override string LayoutProjectExtension => ".xmt";

    /// <summary>
    /// Returns the layout manager only while neither it nor its form is disposed; otherwise it
    /// returns null without clearing the property.
    /// </summary>
    public override MapViewerManager GetLayoutManager()
    {
        return null != LayoutViewerManager
               && !LayoutViewerManager.Disposed
               && !LayoutViewerManager.Form.IsDisposed
            ? LayoutViewerManager
            : null;
    }

    /// <summary>
    /// Returns true when AskSave returns true: the layout viewer stays open and callers abort.
    /// Returns false when there was no viewer or it was closed. A reference to an already disposed
    /// form is dropped first.
    /// </summary>
    public bool CloseLayoutViewer()
    {
        if ( LayoutViewerManager?.Form != null && LayoutViewerManager.Form.IsDisposed )
        {
            LayoutViewerManager = null;
        }

        if ( LayoutViewerManager != null )
        {
            // When AskSave returns false, the form is closed with CloseWithoutAsking set, so
            // closing does not ask again.
            bool stop = LayoutViewerManager.AskSave();

            if ( !stop )
            {
                LayoutViewerManager.CloseWithoutAsking = true;

                LayoutViewerManager.Form.Close();

                LayoutViewerManager = null;
            }

            return stop;
        }

        return false;
    }

    public override MapViewerManager CreateLayoutViewer( string printProject, bool showForm = true )
    {
        // Layout needs at least one map control of type MapControl; with none, no layout viewer is
        // created.
        if ( !MapControls.OfType<MapControl>().Any() )
            return null;

        if ( CloseLayoutViewer() )
            return null;

        LayoutViewerManager = new LayoutViewerManager( ResCyraVelStrings.LayoutViewer, this, printProject, layoutFormLocationAndSize );

        if ( showForm )
        {
            LayoutViewerManager.Form.ShowEx();
        }

        // Map commands are refreshed after the property is set, so they can see the new layout
        // viewer.
        UpdateMapCommands();

        return LayoutViewerManager;
    }

    public override MapViewerManager SetupLayoutViewer()
    {
        // The existing viewer is closed before the paper-size dialog opens. The CloseLayoutViewer
        // call inside CreateLayoutViewer then finds nothing and does not ask again. If the dialog
        // is cancelled, the old viewer is already gone.
        if ( CloseLayoutViewer() )
            return null;

        var selectPsf = new SelectPaperSizeForm( null, false, false, false );
        if ( selectPsf.ShowDialogEx( Form ) != DialogResult.OK )
            return null;

        var layoutManager = CreateLayoutViewer( null );

        if ( null == layoutManager )
            return null;

        LayoutViewerManager.SetupPage( selectPsf.SelectedPaperSize, selectPsf.Landscape, selectPsf.RasterizeAll, selectPsf.RasterizeMaps );

        return LayoutViewerManager;
    }

    #endregion

    #region XML
    /// <summary>
    /// Any failure is logged rather than thrown, so saving settings never interrupts the caller.
    /// </summary>
    public void SaveFormConfigSettings()
    {
        try
        {
            var destFileInfos = new ExportImportSettings( AppConfig.UserFolderPath );

            XmlDocument projectDoc = XmlHelper.CreateEmptyDoc();

            XmlNode root = XmlHelper.createNode( projectDoc, projectDoc, "Settings" );

            var windowState = form.WindowState;
            // A minimized window is saved as Normal, so the next start does not open minimized.
            if ( windowState == FormWindowState.Minimized )
                windowState = FormWindowState.Normal;

            var windowNode = projectDoc.CreateElement( "Window" );
            root.AppendChild( windowNode );


            // The _normalWindow fields are stored without DPI scaling. LoadFormConfigSettings
            // scales them back for the display it runs on.
            var location = GuiHelpers.GetDpiUnscaledLocation( new Point( form._normalWindowLeft, form._normalWindowTop ) );
            var size = GuiHelpers.GetDpiUnscaledSize( new Size( form._normalWindowWidth, form._normalWindowHeight ) );

            XmlHelper.exportValue( destFileInfos, projectDoc, windowNode, "Location", location );
            XmlHelper.exportValue( destFileInfos, projectDoc, windowNode, "Size", size );
            XmlHelper.exportValue( destFileInfos, projectDoc, windowNode, "WindowState", windowState );


            var layoutWindowNode = projectDoc.CreateElement( "LayoutWindow" );
            root.AppendChild( layoutWindowNode );

            layoutFormLocationAndSize.ExportToXml( layoutWindowNode, destFileInfos, projectDoc );


            // This runs before the loop, so any change it makes to the dictionary is included in
            // the file.
            SepVisManager.SaveSplitButtonsSelectedItems( splitButtonsSelectedItems );

            var splitButtonsElement = projectDoc.CreateElement( "CustomToolStripSplitButtons" );
            root.AppendChild( splitButtonsElement );

            foreach ( var kv in splitButtonsSelectedItems )
            {
                var splitButtonElement = projectDoc.CreateElement( "CustomToolStripSplitButton" );
                splitButtonsElement.AppendChild( splitButtonElement );

                XmlHelper.exportAttribute( destFileInfos, projectDoc, splitButtonElement, "Name", kv.Key );
                XmlHelper.exportAttribute( destFileInfos, projectDoc, splitButtonElement, "SelectedItem", kv.Value );
            }


            // This is the same folder that LoadFormConfigSettings reads Settings_Form.xml from.
            var exportPath = AppConfig.GetProductSpecificUserFolderPath( true, out var error );

            projectDoc.Save( Path.Combine( exportPath, @"Settings_Form.xml" ) );

            // Toolbars are written only when they are custom, were changed, and the
            // CustomizeToolbars extension is present; toolbars reset to the defaults remove the file.
            if ( ArrangeableCommandsNode.IsCustomToolbars && ArrangeableCommandsNode.WasChanged
                 && AppConfig.ContainsExtension( "CustomizeToolbars" ) )
            {
                var destFile = Path.Combine( exportPath, @"Settings_Toolbars.xml" );
                ArrangeableCommandsNode.SaveToFile( destFile );
            }
            else if ( ArrangeableCommandsNode.WasChanged && AppConfig.ContainsExtension( "CustomizeToolbars" ) )
                FileHelpers.DeleteFile( Path.Combine( exportPath, @"Settings_Toolbars.xml" ) );
        }
        catch ( Exception ex )
        {
            GlobalLog.LogError( ex, "Could not save Settings.xml" );
        }
    }

    /// <summary>
    /// Starts from the form's current _normalWindow values, so a missing file or element keeps
    /// them. Import problems are collected in the logger and reported once, in the finally block.
    /// </summary>
    public void LoadFormConfigSettings()
    {
        var logger = new ImportErrorLogger();

        Point location = new Point( form._normalWindowLeft, form._normalWindowTop );
        Size size = new Size( form._normalWindowWidth, form._normalWindowHeight );
        try
        {
            string settingsPath = Path.Combine( AppConfig.GetProductSpecificUserFolderPath( false, out _ ), @"Settings_Form.xml" );

            if ( File.Exists( settingsPath ) )
            {
                var root = XmlHelper.LoadFromFile(settingsPath, out var destFileInfos ).SelectSingleNode( "Settings" );

                var windowNode = root.SelectSingleNode( "Window" );


                if ( windowNode != null )
                {
                    var windowState = form.WindowState;

                    XmlHelper.importOptionalValue( destFileInfos, windowNode, "WindowState", ref windowState, logger );
                    XmlHelper.importOptionalValue( destFileInfos, windowNode, "Size", ref size, logger );
                    XmlHelper.importOptionalValue( destFileInfos, windowNode, "Location", ref location, logger );

                    // The stored state goes to _normalWindowState and is not applied to
                    // form.WindowState here.
                    form._normalWindowState = windowState;
                }

                var layoutWindowNode = root.SelectSingleNode( "LayoutWindow" );
                if ( layoutWindowNode != null )
                {
                    layoutFormLocationAndSize = FormLocationAndSize.LoadFromXml( layoutWindowNode, destFileInfos, logger );
                }

                // Cleared only when the file exists, so afterwards the dictionary holds exactly
                // the file's entries.
                splitButtonsSelectedItems.Clear();

                var splitButtonsElement = root.SelectSingleNode( "CustomToolStripSplitButtons" );
                if ( splitButtonsElement != null )
                {
                    foreach ( XmlNode node in splitButtonsElement.ChildNodes )
                    {
                        string name = null;
                        string selectedItem = null;

                        // An entry is kept only if both attributes import and are non-empty. For a
                        // duplicate name the first value wins and a warning is logged.
                        if ( XmlHelper.importAttribute( destFileInfos, node, "Name", ref name, logger ) 
                             && XmlHelper.importAttribute( destFileInfos, node, "SelectedItem", ref selectedItem, logger ) 
                             && !string.IsNullOrEmpty( name ) && !string.IsNullOrEmpty( selectedItem ) )
                        {
                            if ( !splitButtonsSelectedItems.TryAdd( name, selectedItem ) )
                            {
                                GlobalLog.LogWarning( "Duplicate CustomToolStripSplitButton Name: " + name );
                            }
                        }
                    }
                }
            }
        }
        catch ( Exception ex )
        {
            logger.LogException( ex );
        }
        finally
        {
            logger.GlobalLogErrorIfAny( null );
        }

        try
        {
            // Location and size are scaled first, and CheckFormLocation then adjusts the location
            // against the scaled size before the form fields are written.
            location = GuiHelpers.GetDpiScaledLocation( location );
            size = GuiHelpers.GetDpiScaledSize( size );
            location = GuiHelpers.CheckFormLocation( location, size );

            form._normalWindowLeft = location.X;
            form._normalWindowTop = location.Y;

            form._normalWindowWidth = size.Width;
            form._normalWindowHeight = size.Height;
        }
        catch ( Exception ex )
        {
            logger.LogException( ex );
        }
    }
    #endregion

    /// <summary>
    /// The map set through SetActiveMapControl. While it is null, GetActiveMapControl falls back to
    /// the base choice.
    /// </summary>
    private IMapControl activeMapControl;

    public void SetActiveMapControl( IMapControl mapControl )
    {
        activeMapControl = mapControl;

        // Brings the map's tree form to the front of its pane only when the pane is currently
        // showing another map or 3D tree form, so other kinds of content in the pane are not
        // replaced.
        if ( mapControl?.TreeViewAdv.FindForm() is DockableWindow dockableForm
             && dockableForm is DockableMapViewerTreeForm or DockableView3DTreeForm )
        {
            if ( !ReferenceEquals( dockableForm.Pane.ActiveContent, dockableForm ) )
            {
                if ( dockableForm.Pane.ActiveContent is DockableMapViewerTreeForm or DockableView3DTreeForm )
                {
                    dockableForm.Pane.ActiveContent = dockableForm;
                }
            }
        }

        // Calls UpdateMapVierName on every map control after the active map changes.
        MapControls.ForEach( m => { m.UpdateMapVierName(); } );
    }

    public override IMapControl GetActiveMapControl()
    {
        return activeMapControl ?? base.GetActiveMapControl();
    }

    /// <summary>
    /// Does nothing when the control is null or not placed on a form.
    /// </summary>
    public override void SetActiveControl( MapControl control )
    {
        var form = control?.FindForm();
        if ( form != null )
        {
            form.ActiveControl = control;
        }
    }

    public override void OnMapMouseMove( MapControl mapControl, MouseEventArgs e )
    {
        // Coordinates are not updated while the map is being panned.
        if ( mapControl.IsPanning ) return;

        DPoint p = new DPoint( mapControl.MapInfo.DPixelToMap( e.X, e.Y ), SpatialReference );

        form.toolStripStatusLabelXY.Text = MiscViewerHelpers.GetCoordinateString( p, ViewingSettings.CoordinateDisplayFormat, ViewingSettings.CustomSpatRef );
        // The Z label is cleared on every move. It is refilled only when ShowZCoordinate is on and
        // a height is found; for example, 123.46 is shown as "123.5" followed by the
        // ResLibGoStrings.m text.
        form.toolStripStatusLabelZ.Text = string.Empty;

        if ( ViewingSettings.ShowZCoordinate && TryGetApproxPointHeight( p.Vec2, mapControl.MapInfo, out var z ) )
        {
            form.toolStripStatusLabelZ.Text = z.ToString( "0.#" ) + ResLibGoStrings.m;
        }
    }

    public override bool IsSingleMapViewer => false;

    /// <summary>
    /// CloseWithoutAsking suppresses prompts while closing, and the finally block resets it even if
    /// a close throws.
    /// </summary>
    public override void CloseAllMapViewers()
    {
        CloseWithoutAsking = true;
        try
        {
            CloseLayoutViewer();
            // Iterates over a snapshot, so the loop is unaffected if closing a form changes
            // MapControls.
            foreach ( var mapControl in MapControls.ToArray() )
            {
                mapControl.FindForm()?.Close();
            }
        }
        finally
        {
            CloseWithoutAsking = false;
        }
    }

    public override void UpdateGui()
    {
        form.OnUpdateGui();
    }

    public override void SetUndoButtonEnabled( bool enabled, string tooltip )
    {
        form.undoCommand?.SetUndoRedoButtonStatus( enabled, tooltip );
    }

    public override void SetRedoButtonEnabled( bool enabled, string tooltip )
    {
        form.redoCommand?.SetUndoRedoButtonStatus( enabled, tooltip );
    }

    public override void OnMapWasDrawn( MapControl mapControl, long ms, MapRefresh mapRefresh )
    {
        // For example, 85 ms drawn in low quality shows "[LQ] 85 ms".
        form.toolStripStatusLabelRenderTime.Text = ( form.useLowQuality ? "[LQ] " : "" ) + ms.ToString() + @" ms";
    }

    #region Project

    public override string ProjectExtension => ".xmp";

    /// <summary>
    /// Full editions list three extensions and express editions list two, without .xmp.
    /// </summary>
    public override List<(string, string, string)> ReadableProjectExtensions
    {
        get
        {
            List<(string FileExtension, string Description, string DocumentType)> ret = new(2);
            if ( !IsExpress )
            {
                ret.Add( (ProjectExtension, "CyraVel Project", "QUARONEX.CyraVel") );
            }

            ret.Add( (".cmp", "CyraVel Container Project", "QUARONEX.CyraVel.Container") );
            ret.Add( (".cmpaux", "CyraVel Auxiliary Container Project File", "QUARONEX.CyraVel.AuxiliaryContainerProject") );

            return ret;
        }
    }

    public override string RecentProjectsListFile => AppConfig.UserFolderPath + @"RecentProjects.xml";

    public override void ShowExtensionDialog()
    {
        ExtensionsForm extForm = new( AppConfig );
        if ( extForm.ShowDialogEx( form ) == DialogResult.OK )
        {
            // After the dialog is confirmed, the form reacts to the new extension states and the
            // current toolbar arrangement is applied again.
            form.OnExtensionStatesChanged();
            SetArrangeableCommands( ArrangeableCommandsNode, true );
        }
    }
    #endregion

    public override LastExtentCommand LastExtentCommand => form.lastExtentCommand;

    public override NextExtentCommand NextExtentCommand => form.nextExtentCommand;

    public override ZoomToFullExtentCommand ZoomToFullExtentCommand => form.zoomToFullExtentCommand;

    /// <summary>
    /// Expects mapIndex of 1 or more and converts it to a 0-based slot. Missing slots are filled so
    /// that slot i holds viewer number i + 1. With one slot and mapIndex 3, viewers 2 and 3 are
    /// added and slot 2 is returned.
    /// </summary>
    public override DockableMapViewerForm GetOrCreateDockableMapViewerForm( int mapIndex )
    {
        mapIndex--;
        while ( mapIndex >= dockableMapViewerForms.Count )
        {
            dockableMapViewerForms.Add( new DockableMapViewerForm( this, dockableMapViewerForms.Count + 1 ) );
        }

        // A closed viewer window is disposed (its HideOnClose is off): its slot gets a new window.
        if ( dockableMapViewerForms[mapIndex].IsDisposed )
            dockableMapViewerForms[mapIndex] = new DockableMapViewerForm( this, mapIndex + 1 );

        return dockableMapViewerForms[mapIndex];
    }

    private void MapControl_MapExtentChanged( MapControl mapControl, RasterInformation mapInfo )
    {
        // Only the active map's extent changes update the scale display.
        if ( ReferenceEquals( GetActiveMapControl(), mapControl ) )
        {
            form.mapScaleCommand?.UpdateCurrentScale();
        }
    }

    public override void AddMapControlInternal( IMapControl mapControl )
    {
        base.AddMapControlInternal( mapControl );

        if ( mapControl is MapControl mControl )
        {
            // Matched by the unsubscription in OnMapClosed, so a closed map no longer reaches the
            // handler.
            mControl.MapExtentChanged += MapControl_MapExtentChanged;
        }
    }

    public override void OnMapClosed( IMapControl mapControl )
    {
        if ( mapControl is MapControl mControl )
        {
            mControl.MapExtentChanged -= MapControl_MapExtentChanged;
        }

        base.OnMapClosed( mapControl );

        // After the last map closes, every other docked window is closed and the slot list
        // cleared, so numbering starts at 1 again. Closing them may activate the closing map's own
        // window (left open here), which makes its map active again: so it is reset after this.
        if ( MapControls.Count == 0 )
        {
            foreach ( var content in DockPanel.Contents.ToArray() )
            {
                if ( ReferenceEquals( mapControl.FindForm(), content ) )
                    continue;
                content.DockHandler.Close();
            }

            dockableMapViewerForms.Clear();
        }

        // The field is cleared before the call, so GetActiveMapControl returns the base choice,
        // which then becomes the active map.
        if ( ReferenceEquals( activeMapControl, mapControl ) )
        {
            activeMapControl = null;
            SetActiveMapControl( GetActiveMapControl() );

            form.mapScaleCommand?.UpdateCurrentScale();
            
            UpdateMapCommands();
        }
    }
}
