/*
 * Builds the form's map commands and tools in one pass, handing each the shared manager object
 * and, for a few, a menu item of this form. Most instances are created and dropped at once, so any
 * lasting effect of theirs must come from what their constructors do with manager or the menu
 * item. Seven are kept in fields of the partial class for use by other code. Where one object
 * needs another, the needed object is built first and passed into the later constructors, which
 * fixes the order of those lines. The manager and menu-item fields are read here, so they must
 * hold their intended values before this method runs.
 */
using QUARONEX.CyraVel;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.MapTools;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.Settings;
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
        /// Every call constructs a fresh set of objects and overwrites the seven stored fields, so
        /// the objects from an earlier call stay reachable only through whatever their constructors
        /// did with manager.
        /// </summary>
        private void createMapCommands()
        {
            // This is the only command here given a localized caption and an image from the viewer
            // resources as well as a menu item; the others pass null or nothing in those places.
            new AddLayersCommand(manager, ResLibViewerStrings.Add_Layer, ResLibViewerImages.AddLayer, true, null, menuItem_AddData_FromFile);
            // Unlike its neighbours this constructor takes no boolean, only manager, a null and
            // the raster menu item.
            new AddRasterLayersCommand(manager, null, menuItem_add_raster);
            new OpenCsvImportCommand(manager, true, null, null);

            // Four of these five project commands are tied to File menu items; only the template
            // command gets null. SaveProjectAsCommand is also the one that passes false where the
            // rest pass true.
            new NewProjectCommand(manager, true, null, menuItem_File_New);
            new OpenProjectTemplatesCommand(manager, true, null, null);
            new SaveProjectCommand(manager, true, null, menuItem_File_Save);
            new SaveProjectAsCommand(manager, false, null, menuItem_File_SaveAs);
            new OpenRecentProjectCommand(manager, true, null, menuItem_OpenRecent);

            new NewPrintLayoutCommand(manager, true, null, null);
            new CreatePrintLayoutCommand(manager, true, null, null);

            PanTool panTool = new PanTool(manager, true, null, null);
            // The pan tool is held in a local only so it can also be bound to the InstantPan
            // special key, in addition to its normal registration.
            manager.SetOtherTool(panTool, manager.SpecialKeyControls.InstantPan);

            new ZoomInTool(manager, true, null, null);
            new ZoomOutTool(manager, true, null, null);
            // These objects are kept in fields rather than dropped, since other members of the
            // form refer to them later; replacing any of these lines with a bare constructor call
            // would leave its field unset.
            lastExtentCommand = new LastExtentCommand(manager, true, null, null);
            nextExtentCommand = new NextExtentCommand(manager, true, null, null);
            zoomToFullExtentCommand = new ZoomToFullExtentCommand(manager, true, null, null);
            // MapScaleCommand takes one argument fewer than the commands around it, with no fourth
            // parameter after the null.
            mapScaleCommand = new MapScaleCommand(manager, true, null);
            new GotoCommand(manager, true, null, null);
            // Undo and redo are stored in fields like the extent commands above, so the form can
            // reach them after construction.
            undoCommand = new UndoCommand(manager, true, null, null);
            redoCommand = new RedoCommand(manager, true, null, null);

            new IdentifyTool(manager, true, null, null);
            new LayerSelectTool(manager, true, null, null);
            new GoogleMapsTool(manager, true, null, null);
            new BingMapsTool(manager, true, null, null);
            new KmlOpenerTool(manager, true, null, null);

            new PixelInfoTool(manager, true, null, null);
            new PixelInspectorTool(manager, true, null, null);

            new ShowSpectralDiagramTool(manager, true, null, null);

            // The four measure tools take the same three SnappingOption values in the same
            // positions: Always, Always, then OnlyWhenShiftPressed. Since the parameters are
            // positional, reordering them would change which setting each slot gets.
            new MeasureTool(manager, true, null, null, SnappingOption.Always, SnappingOption.Always, SnappingOption.OnlyWhenShiftPressed);
            new MeasureLengthTool(manager, true, null, null, SnappingOption.Always, SnappingOption.Always, SnappingOption.OnlyWhenShiftPressed);
            new MeasureAreaTool(manager, true, null, null, SnappingOption.Always, SnappingOption.Always, SnappingOption.OnlyWhenShiftPressed);
            new MeasureAngleTool(manager, true, null, null, SnappingOption.Always, SnappingOption.Always, SnappingOption.OnlyWhenShiftPressed);
            // This measure tool is built without the three snapping arguments the other measure
            // tools receive.
            new MeasureDistanceToSelectedFeaturesTool(manager, true, null, null);

            new ProfileTool(manager, true, null, null);
            new MultiProfileTool(manager, true, null, null);

            new Show3DViewerCommand(manager, true, null, null);
            // Only the full-extent variant of the 3D viewer command is bound to the Window menu
            // item; the plain one gets null.
            new Show3DViewerFullExtentCommand(manager, true, null, menuItem_Window_3DViewer);

            new CreateShapeFileCommand(manager, true, null, null);

            new ShowSelectedFeaturesAttributesCommand(manager, true, null, null);
            new ShowSelectedFeaturesCoordinatesCommand(manager, true, null, null);

            new FeatureSelectTool(manager, true, null, null);
            new FeatureSelectWithPolygonIntersectsTool(manager, true, null, null);
            new FeatureSelectWithPolygonCompletelyWithinTool(manager, true, null, null);
            new ClearFeatureSelectionCommand(manager, true, null, null);
            new ZoomToFeatureSelectionCommand(manager, true, null, null);
            new ShowFeatureSelectionFormCommand(manager, true, null, null);

            new ShowFeatureListFormCommand(manager, true, null, null);

            new CompareAttributesCommand(manager, true, null, null);

            new StartFeatureEditingCommand(manager, true, null, null);
            new StartMultipleFeatureEditingCommand(manager, true, null, null);
            new SaveFeatureEditingCommand(manager, true, null, null);
            new SaveAllFeatureEditingCommand(manager, true, null, null);
            new StopFeatureEditingCommand(manager, true, null, null);
            new StopAllFeatureEditingCommand(manager, true, null, null);

            // The edited-layer command is kept in a field and, like MapScaleCommand, takes only
            // three arguments.
            editedLayerCommand = new EditedLayerCommand(manager, true, null);
            new ShowEditedLayerFormCommand(manager, true, null, null);

            new FeatureSketchTool(manager, true, null, null);
            new FeatureEditTool(manager, true, null, null);
            new MultiLayerFeatureEditTool(manager, true, null, null);

            // Both reload commands pass false as the second argument, unlike the editing commands
            // around them.
            new ReloadLayersCommand(manager, false, null, null);
            new ReloadSelectedLayersCommand(manager, false, null, null);

            new CutTool(manager, true, null, null);
            new ExtendAndTrimTool(manager, true, null, null);
            new AddAreaTool(manager, true, null, null);
            new FeatureRectangleTool(manager, true, null, null);
            new ReshapeTool(manager, true, null, null);
            new MultiReshapeTool(manager, true, null, null);
            new MultiMoveVertexTool(manager, true, null, null);
            new FeatureRotationTool(manager, true, null, null);
            new AutoCompleteTool(manager, true, null, null);
            new CompleteTool(manager, true, null, null);
            new FillWorkLayerTool(manager, true, null, null);
            new WorkLayerSnapFeatureSketchTool(manager, true, null, null);
            new CenterLineTool(manager, true, null, null);
            new FeatureBrushTool(manager, true, null, null);
            new StampTool(manager, true, null, null);
            new SeedAndGrowCommand(manager, true, null, null);

            // The GPS feature command is held in a local so the same instance can be passed to
            // AddGpsVertexCommand on the next line; it must therefore be constructed first.
            StartEndGpsFeatureCommand gpsFeatureCommand = new StartEndGpsFeatureCommand(manager, true, null, null, new string[] { "GPSConnection", "BasicFeatureEditTools" });
            // Each string array here is a new instance with the same two entries as the one above,
            // so the two commands never share an array object.
            new AddGpsVertexCommand(manager, true, null, null, gpsFeatureCommand, new string[] { "GPSConnection", "BasicFeatureEditTools" });

            new CopySelectedFeaturesCommand(manager, true, null, null);
            new SmoothSelectedFeaturesCommand(manager, true, null, null);
            new DensifySelectedFeaturesCommand(manager, true, null, null);
            new BufferSelectedFeaturesCommand(manager, true, null, null);
            new CreateBufferedFeaturesCommand(manager, true, null, null);
            new SimplifySelectedFeaturesCommand(manager, true, null, null);
            new FlipLineDirectionCommand(manager, true, null, null);

            // AddGpsPointCommand gets the same two strings as the GPS vertex command but is not
            // handed the GPS feature command.
            new AddGpsPointCommand(manager, true, null, null, new string[] { "GPSConnection", "BasicFeatureEditTools" });
            new VertexHeightsToDemCommand(manager, true, null, null);
            new MoveSelectedFeaturesCommand(manager, true, null, null);
            new MultiMoveSelectedFeaturesCommand(manager, true, null, null);
            new MergeCommand(manager, true, null, null);
            new MergeToBiggerCommand(manager, true, null, null);
            new MergeToNeighborWithBiggestAreaCommand(manager, true, null, null);
            new MergeToNeighborWithLongestBorderCommand(manager, true, null, null);
            new MergeIntersectingToSelectedCommand(manager, true, null, null);
            new DissolveCommand(manager, true, null, null);
            new ExplodeMultipartsCommand(manager, true, null, null);
            new RemoveInnerRingsCommand(manager, true, null, null);
            new RemoveInnerRingsByClickTool(manager, true, null, null);
            new CreateIntersectionFeatureCommand(manager, true, null, null);
            new ClipOtherFeaturesCommand(manager, true, null, null);
            new ClipSelectionCommand(manager, true, null, null);
            new IntersectWithOtherLayerCommand(manager, true, null, null);
            new ClipWithOtherLayerCommand(manager, true, null, null);
            new FillAngleAttributeTool(manager, true, null, null);

            // The predefined-attribute combo box command takes three arguments, while the commands
            // after it take four.
            new PredefinedAttributesComboBoxCommand(manager, true, null);
            new ApplyPredefinedAttributesCommand(manager, true, null, null);
            new AddPredefinedAttributeCommand(manager, true, null, null);
            new EditPredefinedAttributeCommand(manager, true, null, null);
            new AddPredefinedAttributesFromFieldCommand(manager, true, null, null);
            new SortPredefinedAttributesCommand(manager, true, null, null);
            new RemovePredefinedAttributesCommand(manager, true, null, null);
            new SavePredefinedAttributesCommand(manager, true, null, null);
            new ImportPredefinedAttributesCommand(manager, true, null, null);
            new ShowPredefinedAttributesFormCommand(manager, true, null, null);

            // SearchFeaturesCommand is the only command here with a fifth argument, which is
            // passed as null.
            new SearchFeaturesCommand(manager, true, null, null, null);

            
            // This combo box command is created first and held in a local because the flicker,
            // transparency, swipe and toggle objects below all receive this same instance; its own
            // trailing argument is true.
            FlickerLayerComboBoxCommand flickerLayerComboBoxCommand = new FlickerLayerComboBoxCommand(manager, true, null, true);
            // LayerFlickerCommand receives the shared combo box plus one more trailing null, which
            // the other three consumers of the combo box do not take.
            new LayerFlickerCommand(manager, true, null, null, flickerLayerComboBoxCommand, null);
            new LayerTransparencyCommand(manager, true, null, null, flickerLayerComboBoxCommand);
            new LayerSwipeTool(manager, true, null, null, flickerLayerComboBoxCommand);
            new LayerToggleCommand(manager, true, null, null, flickerLayerComboBoxCommand);

            new SetRasterPropsCommand(manager, true, null, null);

            // These two commands are built with manager alone, with no boolean, image or menu
            // item.
            new ToggleTopLevelLayerCommand(manager);
            new LoadSavedWindowLayoutCommand(manager);

            //Graphics
            new GraphicsEditTool(manager, true, null, null, false, new string[] { "BasicGraphicsEditTools" });
            // Each graphics tool from here on gets a string array; every one contains
            // "BasicGraphicsEditTools", and a new array is built for each call.
            new GraphicsRotationTool(manager, true, null, null, new string[] { "BasicGraphicsEditTools" });
            new GraphicsAoiRectangleTool(manager, true, null, null, new string[] { "BasicGraphicsEditTools" });
            new GraphicsReferencePointTool(manager, true, null, null, new string[] { "BasicGraphicsEditTools" });
            new GraphicsPointTool(manager, true, null, null, new string[] { "BasicGraphicsEditTools" });
            new GraphicsLineTool(manager, true, null, null, new string[] { "BasicGraphicsEditTools" });
            new GraphicsRectangleTool(manager, true, null, null, new string[] { "BasicGraphicsEditTools" });
            new GraphicsPolygonTool(manager, true, null, null, new string[] { "BasicGraphicsEditTools" });
            new GraphicsEllipseTool(manager, true, null, null, new string[] { "BasicGraphicsEditTools" });
            new GraphicsLabelTool(manager, true, null, null, new string[] { "BasicGraphicsEditTools" });
            // The image tool, the grid command and the multimedia objects below add "AddData" to
            // their arrays.
            new GraphicsImageTool(manager, true, null, null, new string[] { "BasicGraphicsEditTools", "AddData" });
            new AddGridCommand(manager, true, null, null, null, new string[] { "BasicGraphicsEditTools", "AddData" });
            // The model, view-point and flight-line objects also carry "View3D", and the three
            // that create or load content carry "AddData" as well.
            new GraphicsLoadModelTool(manager, true, null, null, new string[] { "BasicGraphicsEditTools", "View3D", "AddData" });
            new GraphicsViewPointTool(manager, true, null, null, new string[] { "BasicGraphicsEditTools", "View3D" });
            new GraphicsFlightLineTool(manager, true, null, null, new string[] { "BasicGraphicsEditTools", "View3D", "AddData" });
            new ViewPointsToFlightLineCommand(manager, true, null, null, new string[] { "BasicGraphicsEditTools", "View3D", "AddData" });
            // The view-shed and sight-line tools are built without any string array, unlike the
            // graphics tools around them.
            new GraphicsViewShedTool(manager, true, null, null);
            new GraphicsSightLineTool(manager, true, null, null);
            new GraphicsMultimediaTool(manager, true, null, null, new string[] { "BasicGraphicsEditTools", "AddData" });
            new ConvertFeaturesToMultimediaLayerCommand(manager, true, null, null, new string[] { "BasicGraphicsEditTools", "AddData" });
            new AddGeoTaggedPhotoMultimediaLayerCommand(manager, true, null, null, new string[] { "BasicGraphicsEditTools", "AddData" });
            new OpenMultimediaTool(manager, true, null, null, new string[] { "BasicGraphicsEditTools" });

            // These last three commands reuse the graphics group names; the two insert commands
            // also list "AddData", while the symbology command lists only
            // "BasicGraphicsEditTools".
            new InsertSelectedFeaturesToGraphicsCommand(manager, true, null, null, new string[] { "BasicGraphicsEditTools", "AddData" });
            new InsertSelectedFeatureLabelsAsGraphicsCommand(manager, true, null, null, new string[] { "BasicGraphicsEditTools", "AddData" });
            new ShowGraphicsSymbologyPropertiesCommand(manager, true, null, null, new string[] { "BasicGraphicsEditTools" });
        }
    }
}
