/*
 * Reads and writes a map-viewer project as one XML document holding the spatial reference,
 * working-unit settings, layers, map viewers, window layouts and extension settings. Save builds
 * the document with SaveXml and writes it either as a plain file or as a blob inside a binary
 * container. Load opens it through OpenXmlDocument and restores it into the shared
 * MapViewerManager. ExportLayerAndSubLayers walks the layers depth-first and numbers each one it
 * writes. Those numbers tie tree-node states, 3D data and extension data back to their layers, so
 * on load every layer must be imported before any viewer state is applied. Subclasses hook in
 * through the virtual map-control and additional-settings methods.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using WeifenLuo.WinFormsUI.Docking;

namespace QUARONEX.LibViewer.Project
{
    /// <summary>
    /// Holds no layers of its own; it reads and writes the state of the MapViewerManager passed in.
    /// Derived types extend saving and loading through the protected virtual hooks further down.
    /// </summary>
    public abstract class BaseProject
    {
        #region Variablen
        /// <summary>
        /// Manager whose layers, viewers, windows and settings are saved and restored; Load returns
        /// at once without doing anything when it is null.
        /// </summary>
        protected readonly MapViewerManager main;
        /// <summary>
        /// Path the project was opened from or is saved to, and its ending decides the format.
        /// Paths ending in .cmp or .cmpaux are binary containers, a file named layoutproject is a
        /// blob inside a container, and any other path is plain XML.
        /// </summary>
        public readonly string FilePath;
        /// <summary>
        /// Computed once from FilePath by GetProjectFolder. It is the container path for container
        /// projects and the directory for plain files, and it is handed to every import and export
        /// settings object created here.
        /// </summary>
        public readonly string ProjectFolder;
        #endregion // Variablen

        #region Properties
        public string Name => System.IO.Path.GetFileNameWithoutExtension(FilePath);
        /// <summary>
        /// Set only by Load, from whether the project folder container holds a layoutproject entry;
        /// it stays false for plain XML projects.
        /// </summary>
        public bool ContainerHasEmbeddedPrintProject { get; private set; } = false;
        /// <summary>
        /// Worked cases: Map.cmp gives false; Map.x.cmpaux gives false while the AddData extension
        /// is enabled and true otherwise; Map.xml gives true. Both extension checks ignore case.
        /// </summary>
        public bool CanOverwrite => !FilePath.EndsWith(".cmp", StringComparison.InvariantCultureIgnoreCase) && (!FilePath.EndsWith(".cmpaux", StringComparison.InvariantCultureIgnoreCase) || !main.AppConfig.IsExtensionEnabled("AddData"));
        /// <summary>
        /// These four values are read from the file header by Load and overwritten with the running
        /// application's values by every SaveXml call, so after a save they describe the writer,
        /// not the file that was opened.
        /// </summary>
        public Version LibGoVersion { get; protected set; }
        public Version Version { get; protected set; }
        public string InfoVersion { get; protected set; }
        public string Application { get; protected set; }
        #endregion // Properties

        #region Constructors
        protected BaseProject(MapViewerManager main, string filepath)
        {
            this.main = main;
            this.FilePath = filepath;
            this.ProjectFolder = GetProjectFolder(filepath);
        }

        /// <summary>
        /// Maps a project path to the storage root that holds it. Map.cmp returns itself, because
        /// the container acts as the folder. Map.a.cmpaux is turned into Map.cmp, which then
        /// returns itself. A path ending in Map.cmp followed by layoutproject recurses on Map.cmp.
        /// For any other file, the directory that holds it is returned.
        /// </summary>
        public static string GetProjectFolder(string filepath)
        {
            if (filepath.EndsWith(".cmp", StringComparison.InvariantCultureIgnoreCase))
            { return filepath; }

            if (filepath.EndsWith(".cmpaux", StringComparison.InvariantCultureIgnoreCase))
            { return GetProjectFolder(GetProjectFilePath(filepath)); }

            // Unlike the two extension checks above, this file-name match is exact and
            // case-sensitive.
            if (System.IO.Path.GetFileName(filepath) == "layoutproject")
            { return GetProjectFolder(System.IO.Path.GetDirectoryName(filepath)); }
            return System.IO.Path.GetDirectoryName(filepath);
        }

        /// <summary>
        /// Strips .cmpaux, then cuts the rest at its last dot and appends .cmp: Map.v2.cmpaux
        /// becomes Map.v2 and then Map.cmp. The last dot is searched across the whole remaining
        /// path, and when there is none LastIndexOf returns -1 and Substring throws
        /// ArgumentOutOfRangeException. Paths without the .cmpaux ending come back unchanged.
        /// </summary>
        internal static string GetProjectFilePath(string auxProjectFilePath)
        {
            if (auxProjectFilePath.EndsWith(".cmpaux", StringComparison.InvariantCultureIgnoreCase))
            {
                string basePath = auxProjectFilePath.Substring(0, auxProjectFilePath.Length - ".cmpaux".Length);
                return basePath.Substring(0, basePath.LastIndexOf('.')) + ".cmp";
            }
            return auxProjectFilePath;
        }
        #endregion // Constructors

        #region Save
        /// <summary>
        /// Writes the project in the format FilePath implies; both branches build the same document
        /// through SaveXml with identical settings.
        /// </summary>
        public void Save()
        {
            if (FilePath.EndsWith(".cmpaux", StringComparison.InvariantCultureIgnoreCase))
            {
                // Deleting the old file first means the storage is opened on a path with no
                // previous content, so any other entries the old .cmpaux held are discarded with
                // it.
                if (System.IO.File.Exists(FilePath)) System.IO.File.Delete(FilePath);

                using (var fileStorage = BinStoragePool.Default.OpenStorage(FilePath, true))
                using (var ms = new System.IO.MemoryStream())
                {
                    XmlDocument xml = this.SaveXml(new LayerExportImportSettings(main, ProjectFolder, true, true));
                    xml.Save(ms);

                    // The XML is serialized into memory and the stream's buffer is written, with
                    // buffer.Count as its length, as the single blob named project, the name
                    // OpenXmlDocument reads back for container files.
                    var buffer = ms.GetBufferForced();
                    (new SingleBlob(fileStorage.Resource, "project")).Write(buffer, buffer.Count);
                }
            }
            else
            {
                XmlDocument xml = this.SaveXml(new LayerExportImportSettings(main, ProjectFolder, true, true));
                xml.Save(FilePath);
            }
        }

        /// <summary>
        /// Builds the whole document under one Project root, in a fixed order. pExportedLayers is
        /// filled while the layers are exported and is read afterwards by the viewers' tree states,
        /// ExportAdditionalStuff, the 3D extension and every extension loader. Passing
        /// saveSavedWindowLayouts as false leaves out the SavedWindowLayouts element.
        /// </summary>
        public virtual XmlDocument SaveXml(LayerExportImportSettings exportSettings, bool saveSavedWindowLayouts = true)
        {
            XmlDocument xmlDoc = XmlHelper.CreateEmptyDoc();
            XmlNode xmlProject = xmlDoc.createNode(xmlDoc, "Project");

            exportSettings.ExportApplicationAndVersion(xmlDoc, xmlProject, "Application", "Version", "InfoVersion", "LibGoVersion", "MinLibGoVersion");
            XmlHelper.exportValue(exportSettings, xmlDoc, xmlProject, "Name", this.Name);



            // The manager's spatial reference becomes the default for the exported content, and no
            // target reprojection is set. The WKT is written only when a reference exists, so Load
            // leaves its default null otherwise.
            exportSettings.DefaultSpatRef = this.main.SpatialReference;
            exportSettings.TargetSpatRef = null;
            if (exportSettings.DefaultSpatRef != null)
            {
                XmlHelper.exportValue(exportSettings, xmlDoc, xmlProject, "SpatialReference", exportSettings.DefaultSpatRef.GetSpatRefWkt());
            }

            // Each working-unit setting is written with its column, selected unit, optional WKT
            // and buffer. Its units come from a table loader when one exists and otherwise are
            // written as inline WorkingUnit elements keyed by id.
            exportSettings.WorkingUnitSettings = this.main.WorkingUnitSettings;
            if (exportSettings.WorkingUnitSettings != null)
            {
                foreach (var setting in exportSettings.WorkingUnitSettings)
                {
                    var wuSettingNode = xmlDoc.createNode(xmlProject, "WorkingUnitSetting");
                    XmlHelper.exportAttribute(exportSettings, xmlDoc, wuSettingNode, "ColumnName", setting.ColumnName);
                    XmlHelper.exportAttribute(exportSettings, xmlDoc, wuSettingNode, "ColumnValue", setting.SelectedWorkingUnit);
                    if (setting.SpatRef != null)
                    {
                        XmlHelper.exportAttribute(exportSettings, xmlDoc, wuSettingNode, "SpatRef", setting.SpatRef.GetSpatRefWkt());
                    }
                    XmlHelper.exportAttribute(exportSettings, xmlDoc, wuSettingNode, "ExtentBuffer", setting.GeometryBuffer);

                    if (setting.WuTableLoader != null)
                    {
                        XmlNode wuTableSettings = xmlDoc.createNode(wuSettingNode, "WorkingUnitTable");
                        wuTableSettings.AppendChild(setting.WuTableLoader.ExportToXml(exportSettings, xmlDoc));
                    }
                    else
                    {
                        foreach (var wuKeyValue in setting.WorkingUnitGeometries)
                        {
                            XmlNode wuNode = xmlDoc.CreateElement("WorkingUnit");
                            XmlHelper.exportAttribute(exportSettings, xmlDoc, wuNode, "id", wuKeyValue.Key);
                            var geometry = wuKeyValue.Value;
                            // Envelopes are written as WorkingUnitExtent and every other geometry
                            // as WorkingUnitGeometry; Load tries the geometry element first and
                            // falls back to the extent.
                            if (geometry is DEnvelope extent)
                            {
                                XmlHelper.exportDEnvelope(exportSettings, xmlDoc, wuNode, "WorkingUnitExtent", extent);
                            }
                            else
                            {
                                XmlHelper.exportDGeometry(exportSettings, xmlDoc, wuNode, "WorkingUnitGeometry", geometry);
                            }
                            wuSettingNode.AppendChild(wuNode);
                        }
                    }
                }
            }

            // export Dockable Windows
            if (main.DockPanel != null)
            {
                var xmlDockableWindows = xmlDoc.createNode(xmlProject, "DockableWindows");
                // Only contents of the dock panel that are DockableWindow instances are exported;
                // other dock contents are left out.
                DockableWindow.ExportWindowsToXml(exportSettings, xmlDockableWindows, main.DockPanel.Contents.OfType<DockableWindow>());
            }

            // export Layers
            Dictionary<BaseLayer, int> pExportedLayers = new Dictionary<BaseLayer, int>();
            // Numbering of saved layers runs in pre-order: a parent gets its number before its
            // children, and a layer that ExportLayerAndSubLayers skips takes no number. The
            // layer-to-number map is shared with every later export step.
            int index = 0;
            XmlNode xmlLayers = xmlDoc.createNode(xmlProject, "Layers");
            // Only the children of the hidden root are walked, so the hidden root itself is never
            // written.
            foreach (BaseLayer layer in this.main.HiddenRootLayer.SubNodes)
            {
                XmlNode xmlLayer = BaseProject.ExportLayerAndSubLayers(exportSettings, layer, xmlDoc, pExportedLayers, ref index);
                if (xmlLayer != null)
                { xmlLayers.AppendChild(xmlLayer); }
            }

            // prepare data for eventually URL-GraphicsLayers with separate Symbol-Collection
            main.ExportSeparateGraphicsSymbology(exportSettings, xmlProject);

            // export MapViewers
            XmlNode xmlMapViewers = xmlDoc.createNode(xmlProject, "MapViewers");
            // Only controls that are MapControl instances get a MapViewer element.
            foreach (var mapControl in main.MapControls.OfType<MapControl>())
            {
                var xmlMapViewer = xmlDoc.CreateElement("MapViewer");
                xmlMapViewers.AppendChild(xmlMapViewer);

                XmlHelper.exportAttribute(exportSettings, xmlDoc, xmlMapViewer, "ID", mapControl.MapControlIndex);
                // The name is stored only when it differs from the default text built from the
                // localized MapViewer string, a space and the index. An unnamed viewer therefore
                // saves just its ID, and Load then leaves the viewer's name untouched.
                if (mapControl.MapViewerName != ResLibViewerStrings.MapViewer + " " + mapControl.MapControlIndex)
                { XmlHelper.exportAttribute(exportSettings, xmlDoc, xmlMapViewer, "Name", mapControl.MapViewerName); }
                this.ExportMapControlSettings(exportSettings, xmlDoc, xmlMapViewer, mapControl);

                XmlNode xmlTreeNodeStates = xmlDoc.CreateElement("TreeNodeStates");
                // The viewer's LayerNodeStates object serves as both the check-state and the
                // expand-state provider. Every exported layer gets a TreeNodeState entry keyed by
                // its export number.
                ExportLayerStates(exportSettings, mapControl.LayerNodeStates, mapControl.LayerNodeStates, pExportedLayers, xmlTreeNodeStates, xmlDoc);
                xmlMapViewer.AppendChild(xmlTreeNodeStates);
            }

            // export WindowLayout
            var xmlWindowLayout = xmlDoc.createNode(xmlProject, "CurrentWindowLayout");
            // The current dock layout and its state arrive as XML strings. Each is parsed and
            // imported into this document: the layout root is wrapped in a WindowLayout element,
            // and the state root is appended directly, which is why Load reads the layout back as
            // the InnerXml of WindowLayout.
            this.main.GetWindowLayoutXml(out var xmlLayoutXml, out var xmlStateXml);
            if (!string.IsNullOrEmpty(xmlLayoutXml))
            {
                XmlNode xmlLayout = xmlDoc.createNode(xmlWindowLayout, "WindowLayout");
                XmlElement rootLayout = XmlHelper.LoadFromXml(xmlLayoutXml).DocumentElement;
                XmlNode xmlLayoutNode = xmlDoc.ImportNode(rootLayout, true);
                xmlLayout.AppendChild(xmlLayoutNode);
            }
            if (!string.IsNullOrEmpty(xmlStateXml))
            {
                XmlElement rootState = XmlHelper.LoadFromXml(xmlStateXml).DocumentElement;
                XmlNode xmlStateNode = xmlDoc.ImportNode(rootState, true);
                xmlWindowLayout.AppendChild(xmlStateNode);
            }

            // Each saved layout repeats the layout and state shape of the current layout, under
            // its own Name attribute.
            if (saveSavedWindowLayouts)
            {
                // export SavedWindowLayouts
                XmlNode xmlSavedWindowLayouts = xmlDoc.createNode(xmlProject, "SavedWindowLayouts");
                foreach (MapViewerManager.SavedWindowLayout saveLayout in main.SavedWindowLayouts)
                {
                    XmlNode xmlSavedWindowLayout = xmlDoc.createNode(xmlSavedWindowLayouts, "SavedWindowLayout");
                    XmlHelper.exportAttribute(exportSettings, xmlDoc, xmlSavedWindowLayout, "Name", saveLayout.Name);
                    if (!string.IsNullOrEmpty(saveLayout.LayoutXml))
                    {
                        XmlNode xmlLayout = xmlDoc.createNode(xmlSavedWindowLayout, "WindowLayout");
                        XmlElement rootLayout = XmlHelper.LoadFromXml(saveLayout.LayoutXml).DocumentElement;
                        XmlNode xmlLayoutNode = xmlDoc.ImportNode(rootLayout, true);
                        xmlLayout.AppendChild(xmlLayoutNode);
                    }
                    if (!string.IsNullOrEmpty(saveLayout.StatesXml))
                    {
                        XmlElement rootState = XmlHelper.LoadFromXml(saveLayout.StatesXml).DocumentElement;
                        XmlNode xmlStateNode = xmlDoc.ImportNode(rootState, true);
                        xmlSavedWindowLayout.AppendChild(xmlStateNode);
                    }
                }
            }

            // export linked Views
            var linkXmlNode = XmlHelper.exportValue(exportSettings, xmlProject.OwnerDocument, xmlProject, "Linked", main.MapControlsLinked);
            // LinkType is an attribute on the Linked element, and Load reads it only when Linked
            // itself is present.
            XmlHelper.exportAttribute(exportSettings, xmlProject.OwnerDocument, linkXmlNode, "LinkType", main.LinkType);

            XmlHelper.exportValue(exportSettings, xmlProject.OwnerDocument, xmlProject, "MultiCursor", main.ShowMultiCursor);
            // CenterOnGps and Link3DViewer are written only when a GPS device or 3D extension
            // exists, the same conditions under which Load reads them.
            if (main.GpsDevice != null) XmlHelper.exportValue(exportSettings, xmlProject.OwnerDocument, xmlProject, "CenterOnGps", main.GpsDevice.CenterOnGps);

            if (main.View3dExtension != null) XmlHelper.exportValue(exportSettings, xmlProject.OwnerDocument, xmlProject, "Link3DViewer", main.View3dExtension.Link3DViewer);

            //export TypedProjectSettings
            if (main.TypedProjectSettings.Count > 0)
            {
                // Each typed setting is stored with its type name and its serialized object, so
                // Load can resolve the type and rebuild the value. The element is left out when
                // the dictionary is empty.
                var typedSettingsNode = XmlHelper.createNode(xmlProject.OwnerDocument, xmlProject, "TypedSettings");
                foreach (var typedSettingsEntry in main.TypedProjectSettings)
                {
                    var typedSettingNode = XmlHelper.createNode(xmlProject.OwnerDocument, typedSettingsNode, "TypedSetting");
                    XmlHelper.exportAttribute(exportSettings, xmlProject.OwnerDocument, typedSettingNode, "Type", XmlHelper.GetTypeString(typedSettingsEntry.Key));
                    XmlHelper.exportObject(exportSettings, xmlProject.OwnerDocument, typedSettingNode, "Setting", typedSettingsEntry.Value);
                }
            }

            // allow application to export additional stuff
            main.ExportAdditionalStuff(exportSettings, xmlProject, pExportedLayers);
            // These hooks receive pExportedLayers, so they can refer to layers by the same numbers
            // the layer export assigned.
            main.View3dExtension?.ExportAdditionalView3dStuff(exportSettings, xmlProject, pExportedLayers);

            // Extension data is collected in a detached Extensions element that is attached only
            // if some loader wrote a child, so a project with no extension data carries no empty
            // element.
            var extensionsNode = xmlDoc.CreateElement("Extensions");
            foreach (var config in main.AppConfig.AllExtensions)
            {
                (config.ExtensionLoader as ILibViewerExtensionLoaderWithSettings)?.ExportProjectSettings(exportSettings, extensionsNode, pExportedLayers);
            }
            if (extensionsNode.HasChildNodes)
            {
                xmlProject.AppendChild(extensionsNode);
            }

            // The subclass hook runs after all base content, so its elements follow the base
            // elements under Project.
            SaveAdditionalProjectSettings(exportSettings, xmlDoc, xmlProject);

            // The version properties are updated to the running application only after the
            // document is complete.
            LibGoVersion = QUARONEX.LibGo.ApplicationInfo.LibGoVersion;
            Version = QUARONEX.LibGo.ApplicationInfo.Version;
            InfoVersion = QUARONEX.LibGo.ApplicationInfo.InfoVersion;
            Application = QUARONEX.LibGo.ApplicationInfo.Name;

            return xmlDoc;
        }

        /// <summary>
        /// Stores the four corners of the current map extent; ImportMapControlSettings rebuilds an
        /// Extent from them.
        /// </summary>
        protected virtual void ExportMapControlSettings(ExportImportSettings exportSettings, XmlDocument XmlDoc, XmlNode mapViewerNode, MapControl mapControl)
        {
            XmlHelper.exportDVec2s(exportSettings, XmlDoc, mapViewerNode, "Extent", mapControl.MapInfo.Extent.getCorners());
        }
        #endregion // Save

        #region Load
        /// <summary>
        /// Loads the project XML and reports whether the container also holds a print layout and
        /// any protection bytes. For .cmp and .cmpaux the blob named project is read, and for a
        /// layoutproject path the blob named layoutproject is read from the project folder
        /// container. Any storages opened stay open until the caller disposes the returned
        /// disposable; for plain XML files it is null, which a using statement accepts.
        /// </summary>
        public static XmlDocument OpenXmlDocument(string file, string projectFolder, out IDisposable disposable, out bool containsEmbeddedPrintProject, out byte[] projectProtectionBytes)
        {
            XmlDocument xml;
            projectProtectionBytes = null;
            if (file.EndsWith(".cmp", StringComparison.InvariantCultureIgnoreCase)
                || file.EndsWith(".cmpaux", StringComparison.InvariantCultureIgnoreCase)
                || System.IO.Path.GetFileName(file) == "layoutproject")
            {
                string projectName = "project";
                // The layoutproject path is swapped for the container path, so the blob comes from
                // the project folder storage itself.
                if (file.EndsWith("layoutproject", StringComparison.InvariantCultureIgnoreCase))
                {
                    file = projectFolder;
                    projectName = "layoutproject";
                }

                // The project folder container is opened in every container case, because the
                // embedded-print check reads it. A second storage is opened only when file names a
                // different container, as with a .cmpaux beside its .cmp.
                var projectFileStorageTemp = BinStoragePool.Default.OpenStorage(projectFolder, false);
                SharedUsage<BinaryStorage>? fileStorage = null;
                try
                {
                    if (file != projectFolder)
                    { fileStorage = BinStoragePool.Default.OpenStorage(file, false); }
                    else
                    { fileStorage = projectFileStorageTemp; }

                    containsEmbeddedPrintProject = projectFileStorageTemp.Resource.Get("layoutproject") != null;
                    var projectBlob = fileStorage.Resource.Get(projectName) as SingleBlob;
                    var projectProtectionBlob = fileStorage.Resource.Get("projectprotection") as SingleBlob;
                    // The protection blob is optional. When present, its bytes are copied into an
                    // array and the temporary buffer is cleared before it is released, so only the
                    // returned array keeps them.
                    if (projectProtectionBlob != null)
                    {
                        using (var projectProtectionBuffer = BufferHandler.CreateTemp<byte>())
                        {
                            projectProtectionBlob.Read(projectProtectionBuffer);
                            var span = projectProtectionBuffer.GetSpan();
                            projectProtectionBytes = span.ToArray();
                            span.Clear();
                        }
                    }
                    // The project XML is parsed from a temporary buffer, which is released once
                    // the document has been built.
                    using (var buffer = BufferHandler.CreateTemp<byte>())
                    {
                        projectBlob.Read(buffer);
                        using (var ms = new QUARONEX.LibGo.Helpers.FixedLengthMemoryStream(buffer.GetMemory()))
                        {
                            xml = XmlHelper.LoadFromStream(ms);
                        }
                    }
                }
                catch
                {
                    // On any failure both storages are released, the second only when it is a
                    // distinct object so the shared one is not disposed twice, and the exception
                    // continues to the caller.
                    projectFileStorageTemp.Dispose();
                    // ReSharper disable once ExpressionIsAlwaysNull
                    if (fileStorage != null && fileStorage != projectFileStorageTemp)
                        fileStorage.Dispose();
                    throw;
                }

                // On success, ownership passes to the caller: the single storage itself when both
                // references are the same object, otherwise one combined disposable over both.
                if (fileStorage == projectFileStorageTemp)
                {
                    disposable = fileStorage;
                }
                else
                {
                    disposable = Disposer.Create(fileStorage, projectFileStorageTemp);
                }
            }
            else
            {
                disposable = null;
                containsEmbeddedPrintProject = false;
                // Plain XML projects open no storage, so nothing needs disposing and no print
                // project can be embedded.
                xml = XmlHelper.LoadFromFile(file);
            }
            return xml;
        }

        /// <summary>
        /// Restores the project into main in a fixed order: header, spatial reference and working
        /// units (which may show dialogs), then, inside a tree update, layers, map viewers, window
        /// layouts, options, typed settings and extension data. The working-unit step runs before
        /// the try block, so its exceptions leave Load with no layers touched. That includes
        /// OperationCanceledException when the user cancels. Failures after that point are logged,
        /// and the partly loaded state is kept.
        /// </summary>
        public virtual void Load()
        {
            if (main == null)
            {
                return;
            }

            ImportErrorLogger loadLogger = new ImportErrorLogger();

            XmlDocument xmlDoc = OpenXmlDocument(FilePath, ProjectFolder, out IDisposable disposable, out var containsPrintProject, out var projectProtectionBytes);
            // The storages stay open for the whole load and are released when this block ends,
            // whether the load finishes, is canceled or fails.
            using (disposable)
            {
                ContainerHasEmbeddedPrintProject = containsPrintProject;
                // The protection bytes are checked only when the AddData extension is enabled;
                // otherwise they are read and ignored.
                if (projectProtectionBytes != null && main.AppConfig.IsExtensionEnabled("AddData"))
                {
                    PackAndGoSettings.CheckProjectProtection(projectProtectionBytes);
                }

                LayerExportImportSettings importSettings = new LayerExportImportSettings(main, this.ProjectFolder, false, true);

                var projectNode = xmlDoc.SelectSingleNode("Project");
                
                // ProjectChangedWhileLoading is reset after the version check, so whatever that
                // check left in it is discarded. Later import steps can set it again, and the end
                // of the load calls ProjectWasChanged when they did.
                importSettings.CheckApplicationAndVersion(projectNode, loadLogger, "Application", "Version", "InfoVersion", "LibGoVersion", "MinLibGoVersion");
                this.LibGoVersion = importSettings.LibGoVersion;
                this.Version = importSettings.Version;
                this.InfoVersion = importSettings.InfoVersion;
                this.Application = importSettings.Application;
                importSettings.ProjectChangedWhileLoading = false;

                string? wkt = null;
                importSettings.DefaultSpatRef = null;
                if(XmlHelper.importOptionalValue(importSettings, projectNode, "SpatialReference", ref wkt, loadLogger))
                {
                    importSettings.DefaultSpatRef = SpatRefHelpers.CreateFromWkt(wkt!, true);
                }
                // The project's saved reference is used as both the default and the target for
                // imports; without a SpatialReference element, both stay null.
                importSettings.TargetSpatRef = importSettings.DefaultSpatRef;
                importSettings.WorkingUnitSettings = null;
                // The settings object is created only when the first WorkingUnitSetting node
                // appears, so a project without working units leaves main.WorkingUnitSettings
                // null. A node that has no ColumnName, or repeats a column already added, is
                // skipped, so the first setting per column wins.
                foreach (XmlNode wuSetting in projectNode.SelectNodes("WorkingUnitSetting"))
                {
                    if (importSettings.WorkingUnitSettings == null)
                    { importSettings.WorkingUnitSettings = new WorkingUnitSettings(); }

                    string? columnName = null;
                    ISpatRef? spatRef = null;
                    string? selectedWu = null;
                    double wuBuffer = 0;

                    if (XmlHelper.importAttribute(importSettings, wuSetting, "ColumnName", ref columnName, loadLogger) && !importSettings.WorkingUnitSettings.ContainsSetting(columnName))
                    {
                        string? wktUsed = null;
                        if (XmlHelper.importOptionalAttribute(importSettings, wuSetting, "SpatRef", ref wktUsed, loadLogger))
                        {
                            spatRef = SpatRefHelpers.CreateFromWkt(wktUsed!, true);
                        }
                        XmlHelper.importOptionalAttribute(importSettings, wuSetting, "ExtentBuffer", ref wuBuffer, loadLogger);

                        WorkingUnitSetting setting;
                        List<string> wuList;
                        // Units come from a feature table when a WorkingUnitTable element exists
                        // and from inline WorkingUnit elements otherwise, matching the two
                        // branches in SaveXml.
                        var wuTableNode = wuSetting.SelectSingleNode("WorkingUnitTable");
                        if (wuTableNode != null)
                        {
                            var wuTableLoader = FeatureTableLoader.ImportLoader(importSettings, wuTableNode, loadLogger);
                            // If building the setting from the loader throws, the manager is asked
                            // to confirm or replace the loader. The original exception is rethrown
                            // when no loader or the same loader comes back; only a different
                            // loader gets one more attempt.
                            try
                            {
                                setting = new WorkingUnitSetting(wuTableLoader, columnName, spatRef, wuBuffer);
                                wuList = setting.WorkingUnitGeometries.Keys.ToList();
                            }
                            catch
                            {
                                var oldWuTableLoader = wuTableLoader;
                                importSettings.Main.ConfirmImportedFeatureLayerLoader(importSettings, wuTableLoader.Name, ref wuTableLoader, true);
                                if (wuTableLoader == null) throw;
                                if (oldWuTableLoader == wuTableLoader) throw;
                                setting = new WorkingUnitSetting(wuTableLoader, columnName, spatRef, wuBuffer);
                                wuList = setting.WorkingUnitGeometries.Keys.ToList();
                            }
                        }
                        else
                        {
                            // Each WorkingUnit needs an id plus a geometry or an extent; the
                            // geometry wins when both exist, and a unit with neither is dropped. A
                            // repeated id makes Dictionary.Add throw ArgumentException, and
                            // because this runs outside the try block, that ends Load.
                            var geometryDict = new Dictionary<string, DGeometry>();
                            foreach (XmlNode wuNode in wuSetting.SelectNodes("WorkingUnit"))
                            {
                                string? id = null;
                                if (XmlHelper.importAttribute(importSettings, wuNode, "id", ref id, loadLogger))
                                {
                                    DGeometry? geometry = null;
                                    XmlHelper.importOptionalDGeometry(importSettings, wuNode, "WorkingUnitGeometry", ref geometry, loadLogger);
                                    if (geometry == null)
                                    {
                                        DEnvelope? extent = null;
                                        XmlHelper.importOptionalDEnvelope(importSettings, wuNode, "WorkingUnitExtent", ref extent, loadLogger);
                                        geometry = extent;
                                    }
                                    if (geometry != null)
                                    {
                                        geometryDict.Add(id!, geometry);
                                    }
                                }
                            }
                            setting = new WorkingUnitSetting(columnName, spatRef, geometryDict, wuBuffer);
                            wuList = setting.WorkingUnitGeometries.Keys.ToList();
                        }

                        // ColumnValue only preselects a unit in the dialog; the unit actually used
                        // is the one the user confirms.
                        XmlHelper.importOptionalAttribute(importSettings, wuSetting, "ColumnValue", ref selectedWu, loadLogger);

                        // The dialog repeats until the chosen name is a key of
                        // WorkingUnitGeometries. Cancel throws OperationCanceledException and
                        // aborts the whole load. Ignore leaves no selection. Any other result
                        // takes the form's choice, and a name missing from the geometries brings
                        // the dialog back.
                        wuList.Sort(StringLogicalComparer.Compare);
                        do
                        {
                            SelectWorkingUnitForm wuForm = new SelectWorkingUnitForm(columnName!, selectedWu, wuList);
                            DialogResult result = GuiHelpers.ShowDialogEx(wuForm, this.main.Form);
                            if (result == DialogResult.Cancel)
                            {
                                throw new OperationCanceledException();
                            }
                            if (result == DialogResult.Ignore)
                            {
                                selectedWu = null;
                                break;
                            }
                            else
                            {
                                selectedWu = wuForm.SelectedWorkingUnit;
                            }
                        }
                        while (!setting.WorkingUnitGeometries.ContainsKey(selectedWu!));
                        // After Ignore, this stores the null that was set before the loop was
                        // left.
                        setting.SelectedWorkingUnit = selectedWu!;

                        importSettings.WorkingUnitSettings.AddSetting(setting);
                    }
                }
                // Assigned even when null, so working units from a previously loaded project are
                // cleared.
                this.main.WorkingUnitSettings = importSettings.WorkingUnitSettings;

                // BeginTreeUpdate is balanced by EndTreeUpdate in the finally block, so the tree
                // update ends even when a later step throws.
                this.main.BeginTreeUpdate();
                try
                {
                    this.main.SetSpatialReference(null); // to avoid frequent auto-reprojections while loading
                    if (importSettings.TargetSpatRef != null)
                    {
                        this.main.SetSpatialReference(importSettings.TargetSpatRef);
                    }

                    // import Layers
                    var pImportedLayers = new Dictionary<int, BaseLayer?>();
                    // pImportedLayers, declared just above, maps each saved export number to its
                    // new layer. Tree states, the 3D extension, ImportAdditionalStuff and the
                    // extension loaders all resolve layers through it, so it must be complete
                    // before they run. selectedLayers gathers layers flagged IsSelected.
                    LayerCollection selectedLayers = new LayerCollection();
                    XmlNode layersNode = projectNode.SelectSingleNode("Layers")!;

                    List<BaseLayer> importedLayers = new List<BaseLayer>();
                    // Collects cached layer GUIDs across the whole import, so a GUID reused by a
                    // later layer is detected and renewed.
                    Dictionary<Guid, BaseLayer> layerGuids = new Dictionary<Guid, BaseLayer>();
                    if (layersNode != null)
                    {
                        // The layer import runs inside a progress scope named after the project.
                        using (var processInfo = ProcessInfo.Create(out var processInfo2, this.Name))
                        using (processInfo2.Pbc?.Create(ResLibViewerStrings.Loading_Project___))
                        {
                            foreach (XmlNode layerNode in layersNode.ChildNodes)
                            {
                                BaseProject.ImportLayersAndSubLayers(importSettings, layerNode, importedLayers, pImportedLayers, layerGuids, selectedLayers, loadLogger);
                            }
                        }
                    }

                    // Only top-level imported layers are attached here: graphics layers go under
                    // GraphicsGroup and all others under LayerGroup. Nested layers were already
                    // attached to their parents during import.
                    foreach (BaseLayer layer in importedLayers)
                    {
                        if (layer is BaseGraphicsLayer)
                        { this.main.GraphicsGroup.SubNodes.Add(layer); }
                        else
                        { this.main.LayerGroup.SubNodes.Add(layer); }
                    }
                    // The saved selection is applied only after every imported layer is in the
                    // tree.
                    this.main.LayerSelection.AddToSelection(selectedLayers, false, false);

                    XmlNode mapViewerNodes = projectNode.SelectSingleNode("MapViewers")!;
                    var newMapControls = new List<(MapControl mapControl, XmlNode xmlNode)>();
                    // Viewers are created and their tree states applied in this loop. Their
                    // extents follow in a later loop, after the 3D settings and window layout have
                    // been processed.
                    foreach (XmlNode xmlMapViewer in mapViewerNodes.SelectNodes("MapViewer"))
                    {
                        int id = 0;
                        // Without an ID, the viewer takes the current number of map controls plus
                        // one; with two controls present it gets 3.
                        if (!XmlHelper.importOptionalAttribute(importSettings, xmlMapViewer, "ID", ref id, loadLogger))
                        {
                            id = main.MapControls.Count + 1;
                        }
                        string name = null;
                        if (!XmlHelper.importOptionalAttribute(importSettings, xmlMapViewer, "Name", ref name, loadLogger))
                        {
                            name = null!;
                        }

                        MapControl mapControl;
                        // In single-viewer mode every MapViewer element is applied to the same
                        // existing control, so a later element's name, states and extent override
                        // those of earlier ones.
                        if (main.IsSingleMapViewer)
                        { mapControl = main.GetActiveOrFirstMapControl(); }
                        else
                        {
                            mapControl = main.CreateEmptyMapViewer(id);
                            mapControl.TreeViewAdv?.BeginUpdate();
                        }
                        if (name != null) mapControl.SetMapViewerName(name);
                        var xmlMapViewerStates = xmlMapViewer.SelectSingleNode("TreeNodeStates");
                        if (xmlMapViewerStates != null)
                        { ImportLayerStates(importSettings, mapControl.LayerNodeStates, mapControl, xmlMapViewerStates, pImportedLayers, loadLogger); }
                        newMapControls.Add((mapControl, xmlMapViewer));
                    }

                    List<FallBackMapControlSettings> fallBackMapControlSettings = new List<FallBackMapControlSettings>();

                    // The 3D viewer's fallback settings are kept only when a 3D session viewer
                    // exists, and they enter the fallback list ahead of the 2D viewers.
                    if (this.main.View3dExtension != null)
                    {
                        var fallBack3dSettings = this.main.View3dExtension.ImportAdditionalView3dStuff(importSettings, projectNode, loadLogger, pImportedLayers);
                        if (this.main.View3dExtension.Session?.Viewer != null)
                        {
                            fallBack3dSettings.mapControl = this.main.View3dExtension.Session.Viewer;
                            fallBackMapControlSettings.Add(fallBack3dSettings);
                        }
                    }

                    // The saved docking layout is restored only when the manager has a dock panel
                    // and the project has a DockableWindows element. The windows imported from
                    // that element are passed to LoadSavedWindowLayout together with the layout
                    // XML.
                    var dockableWindowsNode = projectNode.SelectSingleNode("DockableWindows");
                    if (this.main.DockPanel != null && dockableWindowsNode != null)
                    {
                        var importedDockableWindows = DockableWindow.ImportWindowsFromXml(importSettings, dockableWindowsNode, loadLogger);
                        var windowLayoutNode = projectNode.SelectSingleNode("CurrentWindowLayout");
                        if (windowLayoutNode != null)
                        {
                            var xmlLayoutNode = windowLayoutNode.SelectSingleNode("WindowLayout");
                            var xmlLayoutStateNode = windowLayoutNode.SelectSingleNode("LayoutStates");
                            if (xmlLayoutNode != null)
                            {
                                this.main.LoadSavedWindowLayout(xmlLayoutNode.InnerXml, xmlLayoutStateNode, importedDockableWindows);
                            }
                        }
                    }

                    // ImportMapControlSettings is virtual, so subclasses decide what each viewer
                    // restores; every result is added to the fallback list.
                    foreach (var bag in newMapControls)
                    {
                        var mapControl = bag.mapControl;
                        var xmlMapViewer = bag.xmlNode;
                        FallBackMapControlSettings fallBackSetting = this.ImportMapControlSettings(importSettings, xmlMapViewer, mapControl, loadLogger);
                        fallBackMapControlSettings.Add(fallBackSetting);
                    }

                    // With a dock panel but no DockableWindows element, a window layout is built
                    // from the collected fallback viewers and extents instead.
                    if (dockableWindowsNode == null && this.main.DockPanel != null)
                    {
                        FallBackMapControlSettings.LoadFallBackWindowLayout(main, fallBackMapControlSettings);
                    }

                    if (this.main.DockPanel != null)
                    {
                        // A floating window whose saved bounds are not on screen is moved to the
                        // top-left corner of the primary screen's working area, keeping its size.
                        foreach (var floatWindow in this.main.DockPanel.FloatWindows)
                        {
                            if (!GuiHelpers.IsOnScreen(floatWindow.Bounds))
                            {
                                floatWindow.Bounds = new System.Drawing.Rectangle(Screen.PrimaryScreen.WorkingArea.Location, floatWindow.Size);
                            }
                        }
                    }

                    // import Saved WindowLayout
                    this.main.SavedWindowLayouts.Clear();
                    // Saved layouts are cleared even when the project has none, so layouts from a
                    // previous project do not remain. An entry without a Name or without a
                    // WindowLayout element is skipped. The layout is kept as the inner XML of
                    // WindowLayout, and the state as the full outer XML of LayoutStates, or null
                    // when that element is absent.
                    var xmlSavedWindowLayouts = projectNode.SelectSingleNode("SavedWindowLayouts");
                    if (xmlSavedWindowLayouts != null)
                    {
                        foreach (XmlNode xmlSavedWindowLayout in xmlSavedWindowLayouts.SelectNodes("SavedWindowLayout"))
                        {
                            string? name = null;
                            if (XmlHelper.importAttribute(importSettings, xmlSavedWindowLayout, "Name", ref name, loadLogger))
                            {
                                var xmlLayoutNode = xmlSavedWindowLayout.SelectSingleNode("WindowLayout");
                                var xmlLayoutStateNode = xmlSavedWindowLayout.SelectSingleNode("LayoutStates");
                                if (xmlLayoutNode != null)
                                {
                                    this.main.SavedWindowLayouts.Add(new MapViewerManager.SavedWindowLayout(name, xmlLayoutNode.InnerXml, xmlLayoutStateNode != null ? xmlLayoutStateNode.OuterXml : null));
                                }
                            }
                        }
                    }

                    // Counterpart of ExportSeparateGraphicsSymbology in SaveXml.
                    this.main.LoadSeparateGraphicsSymbology(importSettings, projectNode, loadLogger);

                    bool linked = false;
                    // Link settings change only when a Linked element exists; otherwise the
                    // current linking stays as it is.
                    if (XmlHelper.importValue(importSettings, projectNode, "Linked", ref linked, out var linkNode, loadLogger))
                    {
                        LinkType linkType = LinkType.Center;    // default-value to be backward compatible
                        XmlHelper.importOptionalAttribute(importSettings, linkNode!, "LinkType", ref linkType, loadLogger);
                        this.main.SetMapControlsLinked(linked, linkType);
                    }

                    bool showMultiCursor = false;
                    // MultiCursor likewise applies only when the element is present; otherwise the
                    // current setting stays.
                    if (XmlHelper.importValue(importSettings, projectNode, "MultiCursor", ref showMultiCursor, loadLogger))
                    {
                        this.main.ShowMultiCursor = showMultiCursor;
                    }

                    // Unlike MultiCursor, CenterOnGps and Link3DViewer are always assigned when
                    // their device or extension exists, with false as the value handed to
                    // importOptionalValue.
                    if (this.main.GpsDevice != null)
                    {
                        bool centerOnGps = false;
                        XmlHelper.importOptionalValue(importSettings, projectNode, "CenterOnGps", ref centerOnGps, loadLogger);
                        this.main.GpsDevice.CenterOnGps = centerOnGps;
                    }

                    if (this.main.View3dExtension != null)
                    {
                        bool link3dViewer = false;
                        XmlHelper.importOptionalValue(importSettings, projectNode, "Link3DViewer", ref link3dViewer, loadLogger);
                        this.main.View3dExtension.Link3DViewer = link3dViewer;
                    }

                    // A typed setting needs a Type attribute that resolves to a type and a Setting
                    // element that deserializes; entries failing either check are skipped. A
                    // repeated type overwrites the earlier value.
                    var xmlTypedSettings = projectNode.SelectSingleNode("TypedSettings");
                    if (xmlTypedSettings != null)
                    {
                        foreach (XmlNode xmlTypedSetting in xmlTypedSettings.SelectNodes("TypedSetting"))
                        {
                            string? typeString = null;
                            if (XmlHelper.importAttribute(importSettings, xmlTypedSetting, "Type", ref typeString, loadLogger))
                            {
                                var type = XmlHelper.GetGlobalType(typeString!);
                                if (type != null)
                                {
                                    var xmlSetting = xmlTypedSetting.SelectSingleNode("Setting");
                                    if (xmlSetting != null)
                                    {
                                        object? setting = null;
                                        if (XmlHelper.TryGetObjectFromXml(importSettings, xmlSetting, ref setting, loadLogger))
                                        {
                                            this.main.TypedProjectSettings[type] = setting!;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The application and extension hooks run in the same order as in SaveXml,
                    // each receiving pImportedLayers to resolve layer numbers.
                    this.main.ImportAdditionalStuff(importSettings, projectNode, pImportedLayers, loadLogger);

                    var extensionsNode = projectNode.SelectSingleNode("Extensions");
                    if (extensionsNode != null)
                    {
                        foreach (var config in main.AppConfig.AllExtensions)
                        {
                            (config.ExtensionLoader as ILibViewerExtensionLoaderWithSettings)?.ImportProjectSettings(importSettings, extensionsNode, pImportedLayers, loadLogger);
                        }
                    }

                    // The subclass hook runs last, after the extension settings have been applied.
                    LoadAdditionalProjectSettings(importSettings, projectNode, loadLogger);

                    // Undo history from the previous project is dropped and the project is marked
                    // saved. It is then marked changed only if an import step set
                    // ProjectChangedWhileLoading.
                    this.main.UndoRedoManager.ClearUndoRedos();
                    this.main.ProjectWasSaved();
                    if (importSettings.ProjectChangedWhileLoading)
                    {
                        this.main.ProjectWasChanged();
                    }
                }
                catch (Exception ex)
                {
                    // Failures here are logged rather than rethrown, so Load returns normally with
                    // whatever was imported before the failure; the undo history is still cleared.
                    loadLogger.LogException(ex);
                    this.main.UndoRedoManager.ClearUndoRedos();
                }
                finally
                {
                    // Runs in every case, so selection listeners and the tree see the final state.
                    // Errors gathered by the logger, including those from layer imports, are
                    // reported once here.
                    this.main.LayerSelectionChanged();
                    this.main.EndTreeUpdate();
                    loadLogger.GlobalLogErrorIfAny();
                }
            }
        }

        /// <summary>
        /// Empty hook that subclasses override to read their own project elements; Load calls it
        /// after all base content.
        /// </summary>
        protected virtual void LoadAdditionalProjectSettings(LayerExportImportSettings importSettings, XmlNode projectNode, ImportErrorLogger errorLogger)
        { }

        /// <summary>
        /// Empty hook that subclasses override to write their own elements; SaveXml calls it after
        /// all base content.
        /// </summary>
        protected virtual void SaveAdditionalProjectSettings(LayerExportImportSettings exportSettings, XmlDocument xmlDoc, XmlNode projectNode)
        { }

        /// <summary>
        /// Reads the saved corners and sets the control's extent to them. When Extent is missing,
        /// the control keeps its current view and the returned fallback carries Extent.Empty.
        /// </summary>
        protected virtual FallBackMapControlSettings ImportMapControlSettings(ExportImportSettings importSettings, XmlNode mapViewerNode, MapControl mapControl, ImportErrorLogger errorLogger)
        {
            DVector2[]? extentCorners = XmlHelper.importDVec2s(importSettings, mapViewerNode, "Extent", errorLogger);
            var extent = Extent.Empty;
            if (extentCorners != null)
            {
                extent = new Extent(extentCorners);
                mapControl.SetMapExtent(extent);
            }

            return new FallBackMapControlSettings
            {
                mapControl = mapControl,
                extent = extent,
            };
        }

        /// <summary>
        /// Exports one layer and, depth-first, its saved sublayers. It returns null, without using
        /// up a number, for a layer not saved to the project, a layer pack-and-go has no settings
        /// for, or a layer whose own export returns null; that layer's whole subtree is then left
        /// out. In pack-and-go mode it also checks for cancellation and logs each packed layer.
        /// </summary>
        public static XmlNode? ExportLayerAndSubLayers(LayerExportImportSettings exportSettings, BaseLayer layer, XmlDocument xmlDoc, Dictionary<BaseLayer, int>? layerIds, ref int index)
        {
            if (!layer.SaveToProject) return null;
            var packAndGoSettings = exportSettings as PackAndGoSettings;
            if (packAndGoSettings != null)
            {
                packAndGoSettings.ProcessInfo.ThrowIfCancellationRequested();
                if (packAndGoSettings.GetPackAndGoLayerSettings(layer) == null)
                {
                    return null;
                }
            }

            XmlNode? xmlLayer = layer.ExportLayerToXml(exportSettings, xmlDoc, index);
            if (xmlLayer != null)
            {
                if (packAndGoSettings != null)
                {
                    packAndGoSettings.ProcessInfo.LogInfo(string.Format(ResLibGoDataStrings.Packed__0_, layer.Name));
                }
                // The number passed to ExportLayerToXml is the one recorded here, and it is then
                // incremented. Root A with children B and C exports as A=0, B=1, C=2, and a
                // following sibling D gets 3. index advances even when layerIds is null, and a
                // layer reached twice makes Dictionary.Add throw.
                layerIds?.Add(layer, index++);
                if (!layer.IsLeaf)
                {
                    XmlNode? xmlSubLayers = xmlDoc.CreateElement("Layers");
                    foreach (BaseLayer subLayer in layer.SubNodes)
                    {
                        XmlNode? xmlSubLayer = ExportLayerAndSubLayers(exportSettings, subLayer, xmlDoc, layerIds, ref index);
                        if (xmlSubLayer != null)
                        {
                            xmlSubLayers.AppendChild(xmlSubLayer);
                        }
                    }
                    // The nested Layers element is appended only when at least one sublayer was
                    // written.
                    if (xmlSubLayers.ChildNodes.Count > 0)
                    {
                        xmlLayer.AppendChild(xmlSubLayers);
                    }
                }
            }
            return xmlLayer;
        }

        /// <summary>
        /// Writes one TreeNodeState per exported layer, in dictionary order. IsChecked is written
        /// only for layers that use a checkbox and IsExpanded only for non-leaf layers, the same
        /// conditions ImportLayerStates checks. A null provider leaves its attribute out.
        /// </summary>
        public static void ExportLayerStates(ExportImportSettings exportSettings, INodeCheckStateProvider checkStates, ILayerCheckStateProvider expandStates, Dictionary<BaseLayer, int> layers, XmlNode parent, XmlDocument xmlDoc)
        {
            foreach (var layer in layers)
            {
                XmlNode xmlState = xmlDoc.CreateElement("TreeNodeState");
                XmlHelper.exportAttribute(exportSettings, xmlDoc, xmlState, "Name", layer.Key.Name);
                XmlHelper.exportAttribute(exportSettings, xmlDoc, xmlState, "LayerID", layer.Value);

                if ((checkStates != null) && layer.Key.UseCheckBox)
                {
                    XmlHelper.exportAttribute(exportSettings, xmlDoc, xmlState, "IsChecked", checkStates.IsChecked(layer.Key));
                }
                if ((expandStates != null) && !layer.Key.IsLeaf)
                {
                    XmlHelper.exportAttribute(exportSettings, xmlDoc, xmlState, "IsExpanded", expandStates.IsExpanded(layer.Key));
                }

                parent.AppendChild(xmlState);
            }
        }

        /// <summary>
        /// Public entry for one top-level Layer element; the recursion starts with no parent, so
        /// the imported layer lands in importedLayers.
        /// </summary>
        public static void ImportLayersAndSubLayers(LayerExportImportSettings importSettings, XmlNode layerNode, List<BaseLayer> importedLayers, Dictionary<int, BaseLayer?>? layerIds, Dictionary<Guid, BaseLayer>? layerGuids, LayerCollection selectedLayers, ImportErrorLogger errorLogger)
        {
            importLayersAndSubLayers(importSettings, layerNode, importedLayers, null, layerIds, layerGuids, selectedLayers, errorLogger);
        }

        /// <summary>
        /// Imports one Layer element and its nested layers. The Type attribute is resolved to a
        /// type and then to its registered import method; a missing attribute, unknown type or
        /// missing method is logged and the element skipped. Exceptions from the import or its
        /// bookkeeping are logged, not thrown, so a failing layer drops itself and its
        /// not-yet-imported children while its siblings continue.
        /// </summary>
        static void importLayersAndSubLayers(LayerExportImportSettings importSettings, XmlNode layerNode, List<BaseLayer> importedLayers, BaseLayer? parentLayer, Dictionary<int, BaseLayer?>? layerIds, Dictionary<Guid, BaseLayer>? layerGuids, LayerCollection selectedLayers, ImportErrorLogger errorLogger)
        {
            // check for attributes
            string? sLayerType = null;
            if (XmlHelper.importAttribute(importSettings, layerNode, "Type", ref sLayerType, errorLogger))
            {
                var layerType = XmlHelper.GetGlobalType(sLayerType);
                if (layerType != null)
                {
                    Func<LayerExportImportSettings, XmlNode, ImportErrorLogger, BaseLayer?>? ImportMethod = BaseLayer.GetImportMethod(layerType);
                    if (ImportMethod != null)
                    {
                        try
                        {
                            BaseLayer? layer = ImportMethod(importSettings, layerNode, errorLogger);
                            if (layer is not null)
                            {
                                if (layerGuids != null)
                                {
                                    // A cached GUID already used by an earlier layer is replaced
                                    // with a new one and a warning is logged, so each GUID in
                                    // layerGuids maps to exactly one layer.
                                    var cachedGuid = layer.GetCachedGuid();
                                    if (cachedGuid != null && !layerGuids.TryAdd(cachedGuid.Value, layer))
                                    {
                                        GlobalLog.LogWarning($"Detected problem with duplicate LayerGuid for Layer {layer.Name}");
                                        layer.SetCachedGuid(Guid.NewGuid());
                                    }
                                }

                                if (layerIds != null)
                                {
                                    int layerId = -1;
                                    // A repeated LayerID makes Dictionary.Add throw. The catch
                                    // below logs it, and the layer is never attached, because
                                    // attaching happens after this step.
                                    if (XmlHelper.importAttribute(importSettings, layerNode, "LayerID", ref layerId, errorLogger))
                                    {
                                        layerIds!.Add(layerId, layer);
                                    }
                                }

                                if (selectedLayers != null)
                                {
                                    bool isSelected = false;
                                    if (XmlHelper.importAttribute(importSettings, layerNode, "IsSelected", ref isSelected, errorLogger) && isSelected)
                                    {
                                        selectedLayers.Add(layer);
                                    }
                                }

                                // The root and the two group layers are never added anywhere.
                                // Setting parentLayer to null sends their children to
                                // importedLayers as top-level layers, which Load then sorts into
                                // GraphicsGroup or LayerGroup. Any other layer is attached to its
                                // parent, or listed as top-level when it has none, and becomes the
                                // parent of its own children. The reassignment affects only this
                                // call's recursion.
                                if (layer == importSettings.Main.RootLayer || layer == importSettings.Main.GraphicsGroup || layer == importSettings.Main.LayerGroup)
                                {
                                    parentLayer = null;
                                }
                                else
                                {
                                    if (parentLayer != null)
                                    { parentLayer.SubNodes.Add(layer); }
                                    else
                                    { importedLayers!.Add(layer); }
                                    parentLayer = layer;
                                }
                                if (!layer.IsLeaf)
                                {
                                    XmlNode? subLayersNode = layerNode.SelectSingleNode("Layers");
                                    if (subLayersNode != null)
                                    {
                                        foreach (XmlNode subLayerNode in subLayersNode.ChildNodes)
                                        {
                                            BaseProject.importLayersAndSubLayers(importSettings, subLayerNode, importedLayers, parentLayer, layerIds, layerGuids, selectedLayers, errorLogger);
                                        }
                                    }
                                }
                            }
                        }
                        catch(Exception ex)
                        {
                            errorLogger?.LogException(ex, $"Could not import Layer of Type '{sLayerType}'.");
                        }
                    }
                    else
                    {
                        errorLogger?.LogError($"Could not import Layer of Type '{sLayerType}'.");
                    }
                }
                else
                {
                    errorLogger?.LogError($"Could not determine LayerType for '{sLayerType}'.");
                }
            }
            else
            {
                errorLogger?.LogError($"Layer is missing Type Attribute '{layerNode.Name}'.");
            }
        }

        /// <summary>
        /// Applies saved check and expand states to layers found through their export numbers.
        /// Entries with a missing LayerID, an unknown number or a null layer are ignored. IsChecked
        /// is read as a required attribute and IsExpanded as an optional one, and each is applied
        /// only when its provider exists and the layer uses a checkbox or has children,
        /// respectively.
        /// </summary>
        public static void ImportLayerStates(ExportImportSettings importSettings, INodeCheckStateProvider checkStates, INodeExpandStateProvider expandStates, XmlNode layerStatesNode, Dictionary<int, BaseLayer?> layerIds, ImportErrorLogger errorLogger)
        {
            var layerStateNodes = layerStatesNode.SelectNodes("TreeNodeState");
            foreach (XmlNode layerNode in layerStateNodes)
            {
                int layerId = -1;
                if (XmlHelper.importAttribute(importSettings, layerNode, "LayerID", ref layerId, errorLogger))
                {
                    if (layerIds.TryGetValue(layerId, out var layer) && layer is not null)
                    {
                        if ((checkStates != null) && layer.UseCheckBox)
                        {
                            bool isChecked = false;
                            if (XmlHelper.importAttribute(importSettings, layerNode, "IsChecked", ref isChecked, errorLogger))
                            {
                                checkStates.SetCheckState(layer, isChecked ? System.Windows.Forms.CheckState.Checked : System.Windows.Forms.CheckState.Unchecked);
                            }
                        }
                        if ((expandStates != null) && !layer.IsLeaf)
                        {
                            bool isExpanded = false;
                            if (XmlHelper.importOptionalAttribute(importSettings, layerNode, "IsExpanded", ref isExpanded, errorLogger))
                            {
                                expandStates.SetExpanded(layer, isExpanded);
                            }
                        }
                    }
                }
            }
        }
        #endregion // Load
    }
}
