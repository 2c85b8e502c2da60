using QUARONEX.CyraVel;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Drawing.Vector.Graphics;
using QUARONEX.LibGo.Settings;
using QUARONEX.LibGo.ZLogging;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Base;
using QUARONEX.LibViewer.Data;
using QUARONEX.LibViewer.Data.File;
using QUARONEX.LibViewer.Data.File.Raster;
using QUARONEX.LibViewer.Data.File.Vector;
using QUARONEX.LibViewer.Graphics;
using QUARONEX.LibViewer.Graphics.Symbology;
using QUARONEX.LibViewer.GraphicsInternal;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.MapTools;
using QUARONEX.LibViewer.Raster;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.Rendering.ViewFunctions;
using QUARONEX.LibViewer.Settings;
using QUARONEX.LibViewer.Symbology;
using QUARONEX.LibViewer.Tools;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.Management;
using System.Runtime.Versioning;
using System.Security.Policy;
using System.Security.Principal;
using System.Windows.Forms;

namespace QUARONEX.CyraVel.Forms
{
    public partial class CyraVelForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Builds every map command and tool against manager. Most instances are not kept in a
        /// variable, so only those assigned to fields can be reached from this form later. The one
        /// ordering rule visible here is that a command handed to another constructor must be
        /// created before it.
        /// </summary>
        private void createMapCommands()
        {
            // Lines 43 and 44 bind the add-data commands to their menu items. The layer command
            // also takes a localized caption and an image from the library resources.
            new AddLayersCommand(manager, ResLibViewerStrings.Add_Layer, ResLibViewerImages.AddLayer, true, null, menuItem_AddData_FromFile);
            new AddRasterLayersCommand(manager, null, menuItem_add_raster);

            // The project commands take their menu items as the last argument. The templates
            // command passes null there, so it has no menu item bound from this method.
            new NewProjectCommand(manager, true, null, menuItem_File_New);
            new OpenProjectTemplatesCommand(manager, true, null, null);
            new SaveProjectCommand(manager, true, null, menuItem_File_Save);
            // Save As passes false where the neighbouring project commands pass true. Reload on
            // lines 121 and 122 does the same.
            new SaveProjectAsCommand(manager, false, null, menuItem_File_SaveAs);
            new OpenRecentProjectCommand(manager, true, null, menuItem_OpenRecent);

            new NewPrintLayoutCommand(manager, true, null);
            new CreatePrintLayoutCommand(manager, true, null);

            PanTool panTool = new PanTool(manager, true);
            // The cast throws InvalidCastException if manager is not a MapViewerManagerSettings.
            // The pan tool is held in a local only so it can also be bound to the InstantPan
            // special key, in addition to its normal registration.
            manager.SetOtherTool(panTool, ((MapViewerManagerSettings)manager).SpecialKeyControls.InstantPan);

            new ZoomInTool(manager, true);
            new ZoomOutTool(manager, true);
            // The extent, scale, undo and redo commands are stored in fields so that other code in
            // this form can reach them. The tools created on lines 58 and 59 are not stored.
            lastExtentCommand = new LastExtentCommand(manager);
            nextExtentCommand = new NextExtentCommand(manager);
            zoomToFullExtentCommand = new ZoomToFullExtentCommand(manager);
            mapScaleCommand = new MapScaleCommand(manager);
            new GotoCommand(manager);
            undoCommand = new UndoCommand(manager);
            redoCommand = new RedoCommand(manager);

            new IdentifyTool(manager);
            new LayerSelectTool(manager);
            new GoogleMapsTool(manager);
            new BingMapsTool(manager);
            new KmlOpenerTool(manager);

            new PixelInfoTool(manager, true, null, null);
            new PixelInspectorTool(manager);

            new ShowSpectralDiagramTool(manager);

            new MeasureTool(manager);
            new MeasureLengthTool(manager);
            new MeasureAreaTool(manager);
            new MeasureAngleTool(manager);
            new MeasureDistanceToSelectedFeaturesTool(manager);

            new ProfileTool(manager);
            new MultiProfileTool(manager);

            new Show3DViewerCommand(manager);
            new Show3DViewerFullExtentCommand(manager, true, null, menuItem_Window_3DViewer);

            new CreateShapeFileCommand(manager);

            new ShowSelectedFeaturesAttributesCommand(manager);
            new ShowSelectedFeaturesCoordinatesCommand(manager);

            new FeatureSelectTool(manager);
            new FeatureSelectWithPolygonIntersectsTool(manager);
            new FeatureSelectWithPolygonCompletelyWithinTool(manager);
            new ClearFeatureSelectionCommand(manager);
            new ZoomToFeatureSelectionCommand(manager);
            new ShowFeatureSelectionFormCommand(manager);

            new ShowFeatureListFormCommand(manager);

            new CompareAttributesCommand(manager);

            new StartFeatureEditingCommand(manager);
            new StartMultipleFeatureEditingCommand(manager);
            new SaveFeatureEditingCommand(manager);
            new SaveAllFeatureEditingCommand(manager);
            new StopFeatureEditingCommand(manager);
            new StopAllFeatureEditingCommand(manager);

            // The edited-layer command is the only editing command kept in a field. The other
            // editing commands are created and not referenced again here.
            editedLayerCommand = new EditedLayerCommand(manager);
            new ShowEditedLayerFormCommand(manager);

            new FeatureSketchTool(manager);
            new FeatureEditTool(manager);
            new MultiLayerFeatureEditTool(manager);

            new ReloadLayersCommand(manager, false, null, null);
            new ReloadSelectedLayersCommand(manager, false, null, null);

            new CutTool(manager);
            new ExtendAndTrimTool(manager);
            new AddAreaTool(manager);
            new FeatureRectangleTool(manager);
            new ReshapeTool(manager);
            new MultiReshapeTool(manager);
            new MultiMoveVertexTool(manager);
            new FeatureRotationTool(manager);
            new AutoCompleteTool(manager);
            new CompleteTool(manager);
            new FillWorkLayerTool(manager);
            new WorkLayerSnapFeatureSketchTool(manager);
            new CenterLineTool(manager);
            new FeatureBrushTool(manager);
            new StampTool(manager);
            new SeedAndGrowCommand(manager);

            // The GPS feature command is kept in a local because the vertex command below takes it
            // as an argument, so this line must stay before line 142. The same two group names are
            // repeated on lines 141, 142 and 152, so a change to one of these arrays should be
            // made to all three.
            StartEndGpsFeatureCommand gpsFeatureCommand = new StartEndGpsFeatureCommand(manager, true, null, null, new string[] { "GPSConnection", "BasicFeatureEditTools" });
            new AddGpsVertexCommand(manager, true, null, null, gpsFeatureCommand, new string[] { "GPSConnection", "BasicFeatureEditTools" });

            new CopySelectedFeaturesCommand(manager);
            new SmoothSelectedFeaturesCommand(manager);
            new DensifySelectedFeaturesCommand(manager);
            new BufferSelectedFeaturesCommand(manager);
            new CreateBufferedFeaturesCommand(manager);
            new SimplifySelectedFeaturesCommand(manager);
            new FlipLineDirectionCommand(manager);

            new AddGpsPointCommand(manager, true, null, null, new string[] { "GPSConnection", "BasicFeatureEditTools" });
            new VertexHeightsToDemCommand(manager);
            new MoveSelectedFeaturesCommand(manager);
            new MultiMoveSelectedFeaturesCommand(manager);
            new MergeCommand(manager);
            new MergeToBiggerCommand(manager);
            new MergeToNeighborWithBiggestAreaCommand(manager);
            new MergeToNeighborWithLongestBorderCommand(manager);
            new MergeIntersectingToSelectedCommand(manager);
            new DissolveCommand(manager);
            new ExplodeMultipartsCommand(manager);
            new RemoveInnerRingsCommand(manager);
            new RemoveInnerRingsByClickTool(manager);
            new CreateIntersectionFeatureCommand(manager);
            new ClipOtherFeaturesCommand(manager);
            new ClipSelectionCommand(manager);
            new IntersectWithOtherLayerCommand(manager);
            new ClipWithOtherLayerCommand(manager);
            new FillAngleAttributeTool(manager);

            new PredefinedAttributesComboBoxCommand(manager);
            new ApplyPredefinedAttributesCommand(manager);
            new AddPredefinedAttributeCommand(manager);
            new EditPredefinedAttributeCommand(manager);
            new AddPredefinedAttributesFromFieldCommand(manager);
            new SortPredefinedAttributesCommand(manager);
            new RemovePredefinedAttributesCommand(manager);
            new SavePredefinedAttributesCommand(manager);
            new ImportPredefinedAttributesCommand(manager);
            new ShowPredefinedAttributesFormCommand(manager);

            new SearchFeaturesCommand(manager);

            
            // One combo box command is shared by the flicker, transparency, swipe and toggle
            // commands below. It has to be created first, and all four must receive this same
            // instance, not separate ones.
            FlickerLayerComboBoxCommand flickerLayerComboBoxCommand = new FlickerLayerComboBoxCommand(manager, true, null);
            new LayerFlickerCommand(manager, true, null, null, flickerLayerComboBoxCommand, null);
            new LayerTransparencyCommand(manager, true, null, null, flickerLayerComboBoxCommand);
            new LayerSwipeTool(manager, true, null, null, flickerLayerComboBoxCommand);
            new LayerToggleCommand(manager, true, null, null, flickerLayerComboBoxCommand);

            new SetRasterPropsCommand(manager);

            new ToggleTopLevelLayerCommand(manager);
            new LoadSavedWindowLayoutCommand(manager);

            //Graphics
            new GraphicsEditTool(manager, true, null, null, false, new string[] { "BasicGraphicsEditTools" });
            // Every graphics tool from here on is given the "BasicGraphicsEditTools" group. Some
            // also get "AddData" or "View3D", and these extra names differ from line to line, so
            // copy the exact array when adding a similar tool.
            new GraphicsRotationTool(manager, true, null, null, new string[] { "BasicGraphicsEditTools" });
            new GraphicsAoiRectangleTool(manager, true, null, null, new string[] { "BasicGraphicsEditTools" });
            new GraphicsReferencePointTool(manager, true, null, null, new string[] { "BasicGraphicsEditTools" });
            new GraphicsPointTool(manager, true, null, null, new string[] { "BasicGraphicsEditTools" });
            new GraphicsLineTool(manager, true, null, null, new string[] { "BasicGraphicsEditTools" });
            new GraphicsRectangleTool(manager, true, null, null, new string[] { "BasicGraphicsEditTools" });
            new GraphicsPolygonTool(manager, true, null, null, new string[] { "BasicGraphicsEditTools" });
            new GraphicsEllipseTool(manager, true, null, null, new string[] { "BasicGraphicsEditTools" });
            new GraphicsLabelTool(manager, true, null, null, new string[] { "BasicGraphicsEditTools" });
            new GraphicsImageTool(manager, true, null, null, new string[] { "BasicGraphicsEditTools", "AddData" });
            // This command takes one more null argument than the graphics tools before the group
            // array.
            new AddGridCommand(manager, true, null, null, null, new string[] { "BasicGraphicsEditTools", "AddData" });
            new GraphicsLoadModelTool(manager, true, null, null, new string[] { "BasicGraphicsEditTools", "View3D", "AddData" });
            new GraphicsViewPointTool(manager, true, null, null, new string[] { "BasicGraphicsEditTools", "View3D" });
            new GraphicsFlightLineTool(manager, true, null, null, new string[] { "BasicGraphicsEditTools", "View3D", "AddData" });
            new ViewPointsToFlightLineCommand(manager, true, null, null, new string[] { "BasicGraphicsEditTools", "View3D", "AddData" });
            // The view-shed and sight-line tools use the short constructor, so they receive no
            // group names, unlike the graphics tools around them.
            new GraphicsViewShedTool(manager);
            new GraphicsSightLineTool(manager);
            new GraphicsMultimediaTool(manager, true, null, null, new string[] { "BasicGraphicsEditTools", "AddData" });
            new ConvertFeaturesToMultimediaLayerCommand(manager, true, null, null, new string[] { "BasicGraphicsEditTools", "AddData" });
            new AddGeoTaggedPhotoMultimediaLayerCommand(manager, true, null, null, new string[] { "BasicGraphicsEditTools", "AddData" });
            new OpenMultimediaTool(manager, true, null, null, new string[] { "BasicGraphicsEditTools" });

            new InsertSelectedFeaturesToGraphicsCommand(manager, true, null, null, new string[] { "BasicGraphicsEditTools", "AddData" });
            new InsertSelectedFeatureLabelsAsGraphicsCommand(manager, true, null, null, new string[] { "BasicGraphicsEditTools", "AddData" });
            new ShowGraphicsSymbologyPropertiesCommand(manager, true, null, null, new string[] { "BasicGraphicsEditTools" });
        }
    }
}
