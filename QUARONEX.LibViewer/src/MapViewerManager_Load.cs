/*
 * Resolves a file path or connection string into viewer layers and adds them to the map.
 * LoadLayers picks a loader from the enabled LoadLayerMode flags and the extension: layer files,
 * KML, 3D models, XGL graphics, GPX, and then raster and vector sources tried in turn. The feature
 * and raster loaders list the sub-datasets of a source. They load a single one directly, or gather
 * several into a GroupLayer chosen by the user or taken all at once. Every loader receives
 * targetSpatRef by ref, and a null value is filled from the first loaded layer, so later loads in
 * a batch reuse that reference. AddLayersFromFile shares one pyramid prompt and one target
 * reference across its files before handing the layers to AddLayers.
 */
using CommandLine;
using QUARONEX.LibGo;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Project;
using QUARONEX.LibViewer.View3D.Drawables.Components;
using QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Silk.NET.Maths;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Numerics;
using System.Windows.Forms;
using System.Xml;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer;

public partial class MapViewerManager : QUARONEX.LibViewer.Settings.MapViewerManagerSettings, QUARONEX.LibGo.UndoRedo.IHasUndoRedoButtons, QUARONEX.LibGo.UndoRedo.ICanUndoRedo, System.IDisposable
{
    #region LoadLayers
    /// <summary>
    /// Tries to determine the <see cref="Layer"/> by the file extension.
    /// Other methods specifying which type of <see cref="Layer"/> to load must be used for remote sources or files not recognized.
    /// </summary>
    public Layer.BaseLayer LoadLayers(LoadLayerMode loadLayerMode, string connection, IAskToCreatePyramid askToCreatePyramid, ref ISpatRef targetSpatRef, out Exception exception)
    {
        // The out parameter starts as null so that a successful return carries no stale error;
        // when null is returned, it holds the most relevant failure, if any.
        exception = null;
        try
        {
            // The .layer check runs before every other check, so a layer file is always routed to
            // LoadLayersFromLayerFile while LayerFile mode is enabled.
            if (IsModeEnabled(loadLayerMode, LoadLayerMode.LayerFile) && connection.EndsWith(".layer", StringComparison.InvariantCultureIgnoreCase))
            {
                return LoadLayersFromLayerFile(connection, ref targetSpatRef);
            }
            else if (OtherSettings.LoadKMLAsGraphics)
            {
                if (IsModeEnabled(loadLayerMode, LoadLayerMode.KmlFile))
                {
                    if (connection.EndsWith(".kml", StringComparison.InvariantCultureIgnoreCase) ||
                        connection.EndsWith(".kmz", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return LoadLayersFromKmlFile(connection, ref targetSpatRef);
                    }
                }
            }
            // Tiled or single model paths are only tried when IsModeEnabled accepts
            // LoadLayerMode.All.
            if (IsModeEnabled(loadLayerMode, LoadLayerMode.All))
            {
                if (ModelInstanceLoader.IsTiledModelPath(connection) || ModelInstanceLoader.IsSingleModelPath(connection))
                {
                    try
                    {
                        BaseModelInstance modelInstance = ModelInstanceLoader.Instance.LoadModelInstance(connection);
                        return new ModelLayer(this, modelInstance.Name, connection, modelInstance, modelInstance.Reference);
                    }
                    catch (Exception ex)
                    {
                        // A failed model load is only logged, and the connection continues to the
                        // extension checks below.
                        GlobalLog.LogError(ex);
                    }
                }
            }
            if (IsModeEnabled(loadLayerMode, LoadLayerMode.XglFile) && connection.EndsWith(".xgl", StringComparison.InvariantCultureIgnoreCase))
            {
                return LoadGroupedGraphicsLayersFromXmlFile(connection, ref targetSpatRef);
            }
            else if (IsModeEnabled(loadLayerMode, LoadLayerMode.GpxFile) && connection.EndsWith(".gpx", StringComparison.InvariantCultureIgnoreCase))
            {
                bool userCanceled;
                // The cancel flag is discarded here, so a cancelled GPX selection returns null
                // with no exception.
                return LoadFeatureLayers(connection, LoadSubDatasetsMode.AskIfMultiple, null, null, null, ref targetSpatRef, out userCanceled);
            }
            else
            {
                // Path.GetExtension includes the leading dot, e.g. "C:\data\dem.tif" gives ".tif",
                // and gives an empty string when there is none.
                string extension = Path.GetExtension(connection);

                bool rasterMode = IsModeEnabled(loadLayerMode, LoadLayerMode.RasterFile);
                bool canOpenRaster = false;
                if (rasterMode)
                {
                    // Raster is tried before vector only when the raster creator lists this
                    // extension; otherwise raster is tried last, after vector.
                    canOpenRaster = RasterCreator.GetSupportedFileExtensions().CanOpen(extension);
                    if (canOpenRaster)
                    {
                        try
                        {
                            bool userCanceled;
                            var layer = LoadRasterLayers(connection, null, LoadSubDatasetsMode.AskIfMultiple, askToCreatePyramid, ref targetSpatRef, out userCanceled);
                            // A cancel returns null at once, so no other loader opens a dialog; a
                            // plain null with no cancel falls through to the vector attempt.
                            if (layer != null || userCanceled)
                            {
                                return layer;
                            }
                        }
                        catch (Exception ex)
                        {
                            // The raster error is kept so it can still be reported if the vector
                            // attempt also fails.
                            exception = ex;
                        }
                    }
                }
                if (IsModeEnabled(loadLayerMode, LoadLayerMode.VectorFile))
                {
                    // This flag does not gate the vector attempt, which always runs in VectorFile
                    // mode; it only decides which error is reported.
                    bool canOpenFeatureTable = FeatureTableLoader.GetSupportedFileExtensions().CanOpen(extension);
                    try
                    {
                        bool userCanceled;
                        var layer = LoadFeatureLayers(connection, LoadSubDatasetsMode.AskIfMultiple, null, null, null, ref targetSpatRef, out userCanceled);
                        if (layer != null || userCanceled)
                        {
                            // Clears any error left by the earlier raster attempt, because the
                            // vector load succeeded.
                            exception = null;
                            return layer;
                        }
                    }
                    catch (Exception ex2)
                    {
                        // The vector error replaces the raster error only when the feature loader
                        // claims the extension, or when there is no raster error yet.
                        if (canOpenFeatureTable || exception == null)
                        {
                            exception = ex2;
                        }
                    }
                }
                // When canOpenRaster is true, the raster attempt already ran above and is not
                // repeated here.
                if (rasterMode && !canOpenRaster)
                {
                    try
                    {
                        bool userCanceled;
                        var layer = LoadRasterLayers(connection, null, LoadSubDatasetsMode.AskIfMultiple, askToCreatePyramid, ref targetSpatRef, out userCanceled);
                        if (layer != null || userCanceled)
                        {
                            exception = null;
                            return layer;
                        }
                    }
                    catch (Exception ex2)
                    {
                        // An error from an earlier attempt takes precedence over this late raster
                        // fallback.
                        if (exception == null)
                        {
                            exception = ex2;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // This catch also covers the layer-file, KML, XGL and GPX branches, which have no
            // catch of their own.
            exception = ex;
        }
        // Reached when no loader produced a layer; exception tells the caller whether that was a
        // failure or simply no match.
        return null;
    }

    /// <summary>
    /// Builds the loader before the progress scope opens, creates the layer, then applies a
    /// side-car properties file if one sits next to the connection.
    /// </summary>
    public FeatureLayer LoadFeatureLayer(string connection, string name, SpecialColumnNames specialColumnNames, string filterWhereClause, DGeometry filterGeometry, ref ISpatRef targetSpatRef)
    {
        var loader = FeatureTableLoader.CreateLoader(connection, name, null, specialColumnNames, filterWhereClause, filterGeometry);
        using (ProcessInfo.Create(out ProcessInfo trackProcess, ResLibGoDataStrings.Loading_Data___))
        {
            // The caller's current target reference is passed to the layer wrapped in a Setting.
            var layer = FeatureLayer.CreateFromLoader(trackProcess, loader, this, targetSpatRef: new Setting<ISpatRef>(targetSpatRef));
            string path = null;
            try
            {
                // A .prop file is preferred over .sym; if neither exists, path ends as null and no
                // properties are loaded. Any exception during the lookup is ignored.
                path = connection.ChangeExtension(".prop");
                if (!FS.FileExists(path))
                {
                    path = connection.ChangeExtension(".sym");
                    if (!FS.FileExists(path))
                        path = null;
                }
            }
            catch (Exception) { }
            if (path != null)
            {
                layer.LoadProperties(path);
            }
            // Only a null target is filled, so the first layer of a batch fixes the reference that
            // later loads reuse.
            if (targetSpatRef == null)
            {
                targetSpatRef = layer.SpatialReference;
            }
            return layer;
        }
    }

    /// <summary>
    /// Lists the tables of the source and loads one directly unless AlwaysAsk is set; otherwise it
    /// loads all of them or the user's selection into a GroupLayer. The out flag is true only on
    /// cancel or when every selected table failed.
    /// </summary>
    public BaseLayer LoadFeatureLayers(string connection, LoadSubDatasetsMode subDatasetsMode, SpecialColumnNames specialColumnNames, string filterWhereClause, DGeometry filterGeometry, ref ISpatRef targetSpatRef, out bool userCanceledOrErrorOnAll)
    {
        // An unrecognized connection returns null with the flag false, so LoadLayers can still try
        // raster.
        var info = FeatureTableLoader.GetFeatureTableInfoSource(connection);
        if (info == null)
        {
            userCanceledOrErrorOnAll = false;
            return null;
        }
        // Names are sorted with the default comparer, so the dialog and the group list them in
        // that order.
        string[] tableNames = info.GetTableNames().Order().ToArray();
        if (tableNames == null || (tableNames?.Length == 0))
        {
            userCanceledOrErrorOnAll = false;
            return null;
        }

        // For example, a source with one table under AskIfMultiple yields that single FeatureLayer
        // with no dialog and no group.
        if (subDatasetsMode != LoadSubDatasetsMode.AlwaysAsk && tableNames.Length == 1)
        {
            userCanceledOrErrorOnAll = false;
            return LoadFeatureLayer(connection, tableNames[0], specialColumnNames, filterWhereClause, filterGeometry, ref targetSpatRef);
        }

        string filename = null;
        string name = ResLibViewerStrings.Layer_Group;
        try
        {
            // Only when info.Connection exists as a file or directory is the group named after it;
            // otherwise the generic group name stays and the dialog title shows no file name.
            if (FileHelpers.CheckFileExists(info.Connection, 300) || FileHelpers.CheckDirectoryExists(info.Connection, 300))
            {
                name = Path.GetFileNameWithoutExtension(info.Connection);
                filename = Path.GetFileName(info.Connection);
            }
        }
        catch (Exception) { }
        var groupLayer = new GroupLayer(this, name);

        string[] tableNamesToLoad;
        if (subDatasetsMode == LoadSubDatasetsMode.LoadAll)
        {
            tableNamesToLoad = tableNames;
        }
        else
        {
            var form = new MultiSelectFromTreeForm(ResLibViewerStrings.Select_Layer + (!string.IsNullOrEmpty(filename) ? " (" + filename + ")" : ""),
                ResLibViewerStrings.Layers + ":", tableNames, null);
            // OK with nothing selected is treated the same as cancel.
            if (form.ShowDialogEx(Form) == DialogResult.OK && form.SelectedObjects != null && form.SelectedObjects.Count > 0)
            {
                tableNamesToLoad = new string[form.SelectedObjects.Count];
                for (int i = 0; i < tableNamesToLoad.Length; i++)
                {
                    tableNamesToLoad[i] = (string)form.SelectedObjects[i];
                }
            }
            else
            {
                userCanceledOrErrorOnAll = true;
                return null;
            }
        }

        // A failing table is logged and skipped so that the rest still load into the group.
        bool errorOnOne = false;
        foreach (string name2 in tableNamesToLoad)
        {
            try
            {
                using (ProcessInfo.Create(out ProcessInfo trackProcess, ResLibGoDataStrings.Loading_Data___))
                {
                    var loader = FeatureTableLoader.CreateLoader(connection, name2, null, specialColumnNames, filterWhereClause, filterGeometry);
                    var layer = FeatureLayer.CreateFromLoader(trackProcess, loader, this, targetSpatRef: new Setting<ISpatRef>(targetSpatRef));
                    // The first table loaded sets a null target, and the tables after it are
                    // created with that reference.
                    if (targetSpatRef == null)
                    {
                        targetSpatRef = layer.SpatialReference;
                    }
                    groupLayer.SubNodes.Add(layer);
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex, name2 + ": " + ex.Message);
                errorOnOne = true;
            }
        }
        // For example, three tables selected and one fails gives a group of two with the flag
        // false; only when all fail is null returned with the flag true.
        if (errorOnOne && groupLayer.SubNodes.Count == 0)
        {
            userCanceledOrErrorOnAll = true;
            return null;
        }
        userCanceledOrErrorOnAll = false;
        return groupLayer;
    }

    /// <summary>
    /// Convenience overload that opens the raster without open options.
    /// </summary>
    public RasterLayer LoadRasterLayer(string connection, string name, IAskToCreatePyramid askToCreatePyramid, ref ISpatRef targetSpatRef)
    {
        return LoadRasterLayer(connection, null, name, askToCreatePyramid, ref targetSpatRef);
    }
    public RasterLayer LoadRasterLayer(string connection, string[] openOptions, string name, IAskToCreatePyramid askToCreatePyramid, ref ISpatRef targetSpatRef)
    {
        // The non-batch pyramid prompt is the default, because this overload opens one raster.
        askToCreatePyramid ??= GetAskToCreatePyramid(false);
        // The layer is built from levels.OfferShare() inside the using, so the opened levels
        // handle is disposed after the layer has taken its share.
        using (var levels = RasterCreator.OpenRasterLevelsShared(SharedRasterLevelsPool.Shared, connection, openOptions, ResamplingTypes.Bicubic, askToCreatePyramid))
            return LoadRasterLayer(levels.OfferShare(), name, ref targetSpatRef);
    }
    /// <summary>
    /// Creates the layer, then adjusts it by file type: DTED files may be renamed, and elevation
    /// formats are flagged as DEM before side-car properties are applied.
    /// </summary>
    public RasterLayer LoadRasterLayer(SharedUsageOffer<ManagedRasterLevels> rasterLevelsOffer, string name, ref ISpatRef targetSpatRef)
    {
        var layer = RasterLayer.CreateRasterLayer(rasterLevelsOffer, this, name);
        var rw = rasterLevelsOffer.Resource.RasterReaderWriter;
        // Only real raw files with a known path get the extension-based handling.
        if (rw.IsRealRawFile && rw.FilePath != null)
        {
            string file = rw.FilePath;
            // DTED levels .dt0, .dt1 and .dt2 are renamed from RasterHelpers.GetDtedName when it
            // returns a name, and are always flagged as DEM.
            if (file.EndsWith(".dt0", StringComparison.InvariantCultureIgnoreCase) || file.EndsWith(".dt1", StringComparison.InvariantCultureIgnoreCase) ||
                file.EndsWith(".dt2", StringComparison.InvariantCultureIgnoreCase))
            {
                name = RasterHelpers.GetDtedName(file);
                if (name != null)
                {
                    layer.SetName(name);
                }
                layer.UseAsDem = true;
            }
            // The .hgt and .dem files are flagged as DEM but keep their name.
            if (file.EndsWith(".hgt", StringComparison.InvariantCultureIgnoreCase) || file.EndsWith(".dem", StringComparison.InvariantCultureIgnoreCase))
            {
                layer.UseAsDem = true;
            }
        }
        string path = null;
        try
        {
            // This uses the same .prop-then-.sym lookup as LoadFeatureLayer, but starts from the
            // reader's file path rather than the connection.
            path = rw.FilePath.ChangeExtension(".prop");
            if (!FS.FileExists(path))
            {
                path = rw.FilePath.ChangeExtension(".sym");
                if (!FS.FileExists(path))
                    path = null;
            }
        }
        catch (Exception) { }
        if (path != null)
        {
            layer.LoadProperties(path);
        }
        if (targetSpatRef == null)
        {
            targetSpatRef = layer.SpatialReference;
        }
        return layer;
    }

    /// <summary>
    /// Open a raster layer, load to grouped layer if multiple raster layer inside the provided raster
    /// </summary>
    public BaseLayer LoadRasterLayers(string connection, string[] openOptions, LoadSubDatasetsMode subDatasetsMode, IAskToCreatePyramid askToCreatePyramid, ref ISpatRef targetSpatRef, out bool userCanceled)
    {
        // No sub-datasets returns null without cancel, so LoadLayers moves on to its other
        // loaders.
        var subDatasets = RasterCreator.GetSubDatasets(connection, openOptions);
        if (subDatasets == null || subDatasets.Length == 0)
        {
            userCanceled = false;
            return null;
        }

        // A single sub-dataset is loaded directly with the single-raster pyramid prompt, and no
        // group is made.
        if (subDatasetsMode != LoadSubDatasetsMode.AlwaysAsk && subDatasets.Length == 1)
        {
            askToCreatePyramid ??= GetAskToCreatePyramid(false);
            userCanceled = false;
            return LoadRasterLayer(subDatasets[0].Connection, subDatasets[0].OpenOptions, null, askToCreatePyramid, ref targetSpatRef);
        }
        var subLayers = new List<RasterLayer>(subDatasets.Length);
        if (subDatasetsMode == LoadSubDatasetsMode.LoadAll)
        {
            // LoadAll uses the batch prompt and has no per-item catch, so one failing sub-dataset
            // throws out of the whole call.
            askToCreatePyramid ??= GetAskToCreatePyramid(true);
            foreach (var sub in subDatasets)
            {
                subLayers.Add(LoadRasterLayer(sub.Connection, sub.OpenOptions, null, askToCreatePyramid, ref targetSpatRef));
            }
        }
        else
        {
            // Sub-datasets are keyed by name; TryAdd keeps the first of any duplicate names, so
            // later duplicates are never offered.
            var dic = new Dictionary<string, RasterSubDataset>();
            foreach (var sub in subDatasets)
            {
                dic.TryAdd(sub.Name, sub);
            }
            var form = new MultiSelectFromTreeForm(ResLibViewerStrings.Select_Layer, ResLibViewerStrings.Layer, new List<string>(dic.Keys), null);
            if (form.ShowDialogEx() == DialogResult.OK && form.SelectedObjects.Count > 0)
            {
                // The batch prompt is used only when more than one sub-dataset is selected.
                askToCreatePyramid ??= GetAskToCreatePyramid(form.SelectedObjects.Count > 1);
                foreach (string name in form.SelectedObjects.Cast<string>())
                {
                    try
                    {
                        var sub = dic[name];
                        subLayers.Add(LoadRasterLayer(sub.Connection, sub.OpenOptions, null, askToCreatePyramid, ref targetSpatRef));
                    }
                    catch (Exception ex)
                    {
                        // A failed selection is logged and skipped; the group is still returned,
                        // empty if every selected one failed.
                        GlobalLog.LogError(ex, $"Could not open Raster {name}");
                    }
                }
            }
            else
            {
                userCanceled = true;
                return null;
            }
        }

        string groupName;
        // Paths flagged by RasterHelpers.IsSecretFilePath get the generic group name, rooted paths
        // their file name, and anything else the whole connection string.
        if (RasterHelpers.IsSecretFilePath(connection))
        {
            groupName = ResLibViewerStrings.Layer_Group;
        }
        else
        {
            if (PathEx.IsPathRootedValidNormal(connection))
                groupName = Path.GetFileName(connection);
            else
                groupName = connection;
        }
        var groupLayer = new GroupLayer(this, groupName);
        foreach (var layer in subLayers)
        {
            groupLayer.SubNodes.Add(layer);
        }
        userCanceled = false;
        return groupLayer;
    }

    /// <summary>
    /// Returns a single imported layer unwrapped, and wraps several in a group whose kind follows
    /// the first layer.
    /// </summary>
    public BaseLayer LoadGroupedGraphicsLayersFromXmlFile(string file, ref ISpatRef targetSpatRef)
    {
        var list = LoadGraphicsLayersFromXmlFile(file, ref targetSpatRef);
        if (list == null || list.Length == 0)
        {
            return null;
        }
        else if (list.Length == 1)
        {
            return list[0];
        }
        else
        {
            // Only the first layer's type is checked, and it decides whether all layers go into a
            // graphics group or a plain group.
            bool isGraphics = list[0] is BaseGraphicsLayer;
            string name = Path.GetFileNameWithoutExtension(file);
            BaseLayer item = isGraphics ? new GraphicsGroupLayer(this, name) : new GroupLayer(this, name);
            foreach (var layer in list)
            {
                item.SubNodes.Add(layer);
            }
            return item;
        }
    }

    public BaseLayer[] LoadGraphicsLayersFromXmlFile(string file, ref ISpatRef targetSpatRef)
    {
        var xml = LibGo.Xml.XmlHelper.LoadFromFile(file);
        var settings = new LayerExportImportSettings(this, Path.GetDirectoryName(file), false, true, true)
        { DefaultSpatRef = null, TargetSpatRef = targetSpatRef };
        // Without a MapGraphics node the method returns null and logs nothing.
        var root = xml.SelectSingleNode("MapGraphics");
        if (root != null)
        {
            var errors = new ImportErrorLogger();
            try
            {
                settings.CheckApplicationAndVersion(root, errors, "Application", "Version", "InfoVersion", "LibGoVersion", "MinLibGoVersion");
                string spatialReferenceWkt = null;
                // An optional SpatialReference WKT in the file becomes the settings' default
                // reference before the layers are imported.
                if (XmlHelper.importOptionalValue(settings, root, "SpatialReference", ref spatialReferenceWkt, errors))
                {
                    settings.DefaultSpatRef = QUARONEX.LibGo.CoordinateSystems.SpatRefHelpers.CreateFromWkt(spatialReferenceWkt, true);
                }
                var xmlLayers = root.SelectSingleNode("Layers");
                var layers = new List<BaseLayer>();
                foreach (XmlNode layerXml in xmlLayers.ChildNodes)
                {
                    // Each child of the Layers node is imported together with its sub-layers into
                    // the one list.
                    BaseProject.ImportLayersAndSubLayers(settings, layerXml, layers, null, null, null, errors);
                }
                // The import may have set the target reference, so it is handed back to the
                // caller.
                targetSpatRef = settings.TargetSpatRef;
                return layers.ToArray();
            }
            catch (Exception ex)
            {
                // An exception is logged and the method returns null; the finally block writes any
                // collected errors to the global log on both paths.
                errors.LogException(ex);
            }
            finally
            {
                errors.GlobalLogErrorIfAny();
            }
        }
        return null;
    }

    public BaseGraphicsLayer LoadLayersFromKmlFile(string file, ref ISpatRef targetSpatRef)
    {
        // The KML is read with WGS84 as its source reference and the caller's target reference.
        var kmlImport = new KmlImport(file, this, QUARONEX.LibGo.CoordinateSystems.SpatRefHelpers.GcsWgs84, targetSpatRef);
        var list = kmlImport.ImportLayers();
        // The target reference is copied back before the layer count is checked.
        targetSpatRef = kmlImport.ImportSettings.TargetSpatRef;
        if (list.Count == 1)
        {
            return list[0];
        }
        else if (list.Count > 1)
        {
            var group = new GraphicsGroupLayer(this, Path.GetFileNameWithoutExtension(file));
            foreach (var layer in list)
            {
                group.SubNodes.Add(layer);
            }
            return group;
        }
        // Zero layers throws; when called from LoadLayers, this reaches the caller through the out
        // exception.
        throw new Exception("Could not load any Layers from KML.");
    }

    public BaseLayer LoadLayersFromLayerFile(string file, ref ISpatRef targetSpatRef)
    {
        var xmlDoc = LibGo.Xml.XmlHelper.LoadFromFile(file);
        var settings = new LayerExportImportSettings(this, Path.GetDirectoryName(file), false, true, true)
        { DefaultSpatRef = null, TargetSpatRef = targetSpatRef };
        var errors = new ImportErrorLogger();
        try
        {
            var layers = new List<BaseLayer>();
            var root = xmlDoc.DocumentElement;
            XmlNode layerXml;
            // Accepts a LayerFile wrapper, which is version-checked and holds a Layer child, or a
            // document whose root element is itself the layer.
            if (root.Name == "LayerFile")
            {
                settings.CheckApplicationAndVersion(root, errors, "Application", "Version", "InfoVersion", "LibGoVersion", "MinLibGoVersion");
                layerXml = root.SelectSingleNode("Layer");
            }
            else
            {
                layerXml = root;
            }
            // There is no catch here, so import exceptions propagate after the finally block logs
            // the collected errors.
            BaseProject.ImportLayersAndSubLayers(settings, layerXml, layers, null, null, null, errors);
            targetSpatRef = settings.TargetSpatRef;
            if (layers.Count == 1)
            {
                return layers[0];
            }
            else if (layers.Count > 1)
            {
                bool isGraphics = layers[0] is BaseGraphicsLayer;
                string name = Path.GetFileNameWithoutExtension(file);
                BaseLayer item = isGraphics ? new GraphicsGroupLayer(this, name) : new GroupLayer(this, name);
                foreach (var layer in layers)
                {
                    item.SubNodes.Add(layer);
                }
                return item;
            }
        }
        finally
        {
            errors.GlobalLogErrorIfAny();
        }
        // An import that yields no layers returns null.
        return null;
    }

    /// <summary>
    /// Walks a folder tree depth-first: each non-empty subfolder becomes a group, and files in this
    /// folder are added after the groups. Files can be filtered by the optional rasters list and by
    /// the extent.
    /// </summary>
    public List<BaseLayer> LoadRasterLayersFromFolder(string folder, string searchPatterns, DEnvelope extent, IAskToCreatePyramid askToCreatePyramid, ref ISpatRef targetSpatRef, List<string> rasters = null)
    {
        List<BaseLayer> list = new List<BaseLayer>();
        foreach (string subfolder in Directory.GetDirectories(folder))
        {
            var subLayers = LoadRasterLayersFromFolder(subfolder, searchPatterns, extent, askToCreatePyramid, ref targetSpatRef, rasters);
            if (subLayers.Count > 0)
            {
                // The group is named after the text after the last backslash, e.g. "D:\maps\north"
                // gives "north".
                var group = new GroupLayer(this, subfolder.Substring(subfolder.LastIndexOf('\\') + 1));
                foreach (var layer in subLayers)
                {
                    group.SubNodes.Add(layer);
                }
                list.Add(group);
            }
        }
        foreach (string file in FileHelpers.GetFiles(folder, searchPatterns, null, SearchOption.TopDirectoryOnly))
        {
            // The rasters list matches whole paths exactly as FileHelpers.GetFiles returns them.
            if (rasters != null && !rasters.Contains(file))
                continue;
            if (extent != null)
            {
                // The reader is opened with NeverCreatePyramid only to read the extent, and is
                // disposed before the intersection test.
                var reader = RasterCreator.OpenRasterReader(file, false, NeverCreatePyramid.Instance);
                var env = new DEnvelope(reader.Info.GetExtentPolygon().Extent, reader.Info.SpatRef);
                reader.Dispose();
                try
                {
                    // find out if raster data is in extent
                    if (!GeometryHelpers.EnvelopeIntersects(extent, env))
                        continue;
                }
                catch (Exception)
                {
                    // A raster whose extent cannot be compared is skipped, just like one outside
                    // the extent.
                    continue;
                }
            }
            // The file name is not overridden, and the first raster loaded fills a null target
            // reference for the rest.
            RasterLayer rasterLayer = LoadRasterLayer(file, null, askToCreatePyramid, ref targetSpatRef);
            if (rasterLayer != null)
            {
                list.Add(rasterLayer);
            }
        }
        return list;
    }
    #endregion


    public void AddLayerFromFile(string file)
    {
        // Defaults to LoadLayerMode.All, so every loader may be tried.
        AddLayerFromFile(LoadLayerMode.All, file);
    }

    public void AddLayerFromFile(LoadLayerMode loadLayerMode, string file)
    {
        var layer = LoadLayers(loadLayerMode, file, null);
        if (layer != null)
        {
            AddLayers(layer);
        }
    }

    public void AddLayersFromFile(LoadLayerMode loadLayerMode, params string[] files)
    {
        if (files == null || files.Length == 0)
            return;

        // A batch pyramid prompt is shared only when there are several files; a single file gets
        // the default prompt inside the raster loader.
        IAskToCreatePyramid askToCreatePyramid = null;
        if (files.Length > 1)
        {
            askToCreatePyramid = GetAskToCreatePyramid(true);
        }

        var layers = new List<BaseLayer>();
        // Starts from the data layer reference; if that is null, the first loaded layer sets it
        // and later files use it.
        ISpatRef targetSpatRef = DataLayerSpatialReference;
        foreach (string file in files)
        {
            var layer = LoadLayers(loadLayerMode, file, askToCreatePyramid, ref targetSpatRef);
            if (layer != null)
            {
                layers.Add(layer);
            }
        }
        // Layers that loaded are added in one call, and files that produced no layer are left out.
        AddLayers(layers.ToArray());
    }

    public void AddLayers(params BaseLayer[] layers)
    {
        // Passes a null parent and index -1 to AddLayersToParent, and selects the new layers.
        AddLayersToParent(null, -1, true, layers);
    }

    public void AddLayers(bool selectNewLayers, params BaseLayer[] layers)
    {
        AddLayersToParent(null, -1, selectNewLayers, layers);
    }

    public void AddGraphicsLayers(params BaseGraphicsLayer[] layers)
    {
        AddGraphicsLayers(true, layers);
    }
}
