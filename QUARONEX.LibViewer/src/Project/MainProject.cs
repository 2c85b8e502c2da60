/*
 * Extends BaseProject with two extra parts of the project file: a "Settings" element and the view
 * options of each map control. On load, a detached copy of the Settings element is kept in
 * SettingsNode. The settings are applied to the current settings group unless the user's
 * preference says to ignore project settings. On save with that preference on, the kept copy is
 * written back unchanged, so a file opened and saved again keeps its settings. Otherwise the
 * current settings are written and the copy is refreshed. Map-control import applies the flags and
 * grid directly. Window layout values and the base extent are returned in a
 * FallBackMapControlSettings.
 */
using System.Linq.Expressions;
using System.Xml;
using System.Windows.Forms;

using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.ViewerForms;

using QUARONEX.LibGo;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Settings;
using FormWindowState = System.Windows.Forms.FormWindowState;


namespace QUARONEX.LibViewer.Project
{
    public class MainProject : BaseProject
    {

        public const string Extension = ".xmp";
        public const string CmpAuxExtension = ".cmpaux";

        /// <summary>
        /// Deep copy of the project's Settings element, owned by its own empty document so it does
        /// not depend on the document it was read from or written to; null when the project has
        /// none.
        /// </summary>
        public XmlNode SettingsNode;


        public MainProject(MapViewerManager main, string filepath) :
            base(main, filepath)
        {

        }

        protected override void LoadAdditionalProjectSettings(LayerExportImportSettings importSettings, XmlNode projectNode, ImportErrorLogger errorLogger)
        {
            // The relative name matches only a direct child of the project node.
            XmlNode settingsNode = projectNode.SelectSingleNode("Settings");
            if (settingsNode != null)
            {
                XmlDocument doc = XmlHelper.CreateEmptyDoc();
                // The copy is kept even when the settings are ignored below, so
                // SaveAdditionalProjectSettings can write them back.
                this.SettingsNode = doc.ImportNode(settingsNode, true);

                if (main.OtherSettings.IgnoreSettingsSavedInProject)
                {
                    if (main.OtherSettings.ShowWarningWhenIgnoringProjectSettings)
                    {
                        MessageBoxEx.Show(ResLibViewerStrings.This_project_contains_settings_that_are_being_ignored_because_of_your_preference_,
                                          ResLibViewerStrings.Open_Project, MessageBoxExButtons.OK, MessageBoxExIcon.Information);
                    }
                }
                else
                {
                    // The element from the loaded document is passed here, not the copy held in
                    // SettingsNode.
                    main.CurrentSettingsGroup.LoadSettingsFromNode(importSettings, settingsNode, errorLogger, true, LoadPropFlag.None);
                }
            }
            else
            {
                // Cleared so that settings from a previously loaded project are not written into
                // this one on save.
                this.SettingsNode = null;
            }
        }


        protected override void SaveAdditionalProjectSettings(LayerExportImportSettings exportSettings, XmlDocument xmlDoc, XmlNode projectNode)
        {
            // With the ignore preference on, the current settings group is never written; only
            // what was loaded (or last saved) from this project goes back into the file.
            if (main.OtherSettings.IgnoreSettingsSavedInProject)
            {
                if (SettingsNode != null)
                {
                    projectNode.AppendChild(xmlDoc.ImportNode(SettingsNode, true));
                }
            }
            else
            {
                // Without project settings, no Settings element is written and the kept copy is
                // dropped.
                if (main.CurrentSettingsGroup.HasProjectSettings())
                {
                    // A null exportSettings counts as false, so the try block never touches it in
                    // that case.
                    bool useSaveEmbeddedId = exportSettings != null ? exportSettings.UseSaveEmbeddedId : false;

                    try
                    {
                        // The flag is switched off only while the settings are exported; the
                        // finally block turns it back on even if SaveSettingsToNode throws.
                        if (useSaveEmbeddedId)
                        {
                            exportSettings.UseSaveEmbeddedId = false;
                        }

                        XmlNode settingsNode = XmlHelper.createNode(xmlDoc, projectNode, "Settings");
                        main.CurrentSettingsGroup.SaveSettingsToNode(exportSettings, xmlDoc, settingsNode, true);
                        XmlDocument doc = XmlHelper.CreateEmptyDoc();
                        // The copy is refreshed so that a later save with the ignore preference on
                        // writes these same settings.
                        this.SettingsNode = doc.ImportNode(settingsNode, true);
                    }
                    finally
                    {
                        if (useSaveEmbeddedId)
                        {
                            // The flag is restored only when it was true before, so a caller's
                            // false value is never changed.
                            exportSettings.UseSaveEmbeddedId = true;
                        }
                    }
                }
                else
                {
                    this.SettingsNode = null;
                }
            }
        }


        protected override void ExportMapControlSettings(ExportImportSettings exportSettings, XmlDocument XmlDoc, XmlNode mapViewerNode, MapControl mapControl)
        {
            // The element names written here must match those read back in
            // ImportMapControlSettings.
            base.ExportMapControlSettings(exportSettings, XmlDoc, mapViewerNode, mapControl);
    
            XmlHelper.exportValue(exportSettings, XmlDoc, mapViewerNode, "Shading", mapControl.Shading);
            XmlHelper.exportValue(exportSettings, XmlDoc, mapViewerNode, "Shadows", mapControl.Shadows);
            XmlHelper.exportValue(exportSettings, XmlDoc, mapViewerNode, "Anaglyph", mapControl.Anaglyph);
            XmlHelper.exportValue(exportSettings, XmlDoc, mapViewerNode, "ViewShed", mapControl.ViewShed);
            XmlHelper.exportValue(exportSettings, XmlDoc, mapViewerNode, "IsOverview", mapControl.IsOverview);
            XmlHelper.exportValue(exportSettings, XmlDoc, mapViewerNode, "Scalebar", mapControl.ShowScaleBar);

            // The grid's on/off flag and its property bag go under their own CoordinateGrid child
            // element.
            XmlNode coordinateMapNode = XmlDoc.CreateElement("CoordinateGrid");
            mapViewerNode.AppendChild(coordinateMapNode);
            XmlHelper.exportValue(exportSettings, XmlDoc, coordinateMapNode, "ShowGrid", mapControl.ShowGrid);
            mapControl.CoordinateGridSettings.PropBag.ExportPropertiesToXml(exportSettings, XmlDoc, coordinateMapNode, true);
        }

        protected override Helpers.FallBackMapControlSettings ImportMapControlSettings(ExportImportSettings importSettings, XmlNode mapViewerNode, MapControl mapControl, ImportErrorLogger errorLogger)
        {
            // Collects the maximized state, relative position and size, and extent to be returned
            // rather than applied here.
            Helpers.FallBackMapControlSettings isSettings = new Helpers.FallBackMapControlSettings() { mapControl = mapControl };

            bool boolValue = false;
            // Shading, Anaglyph, IsOverview and Scalebar use importValue, while Shadows and
            // ViewShed use importOptionalValue. In every case the control property is set only
            // when the call returns true, so a value that is not read leaves the control
            // unchanged.
            if (XmlHelper.importValue(importSettings, mapViewerNode, "Shading", ref boolValue, errorLogger))
            {
                mapControl.Shading = boolValue;
            }
            boolValue = false;
            if (XmlHelper.importOptionalValue(importSettings, mapViewerNode, "Shadows", ref boolValue, errorLogger))
            {
                mapControl.Shadows = boolValue;
            }
            boolValue = false;
            if (XmlHelper.importValue(importSettings, mapViewerNode, "Anaglyph", ref boolValue, errorLogger))
            {
                mapControl.Anaglyph = boolValue;
            }
            boolValue = false;
            if (XmlHelper.importOptionalValue(importSettings, mapViewerNode, "ViewShed", ref boolValue, errorLogger))
            {
                mapControl.ViewShed = boolValue;
            }
            boolValue = false;
            if (XmlHelper.importValue(importSettings, mapViewerNode, "IsOverview", ref boolValue, errorLogger))
            {
                mapControl.IsOverview = boolValue;
            }
            boolValue = false;
            if (XmlHelper.importValue(importSettings, mapViewerNode, "Scalebar", ref boolValue, errorLogger))
            {
                mapControl.ShowScaleBar = boolValue;
            }

            // Reset first, so a file without a CoordinateGrid element turns the grid off instead
            // of keeping the previous state.
            mapControl.ShowGrid = false;
            XmlNode coordinateGridNode = mapViewerNode.SelectSingleNode("CoordinateGrid");
            if (coordinateGridNode != null)
            {
                boolValue = false;
                if (XmlHelper.importValue(importSettings, coordinateGridNode, "ShowGrid", ref boolValue, errorLogger))
                {
                    mapControl.ShowGrid = boolValue;
                }
                mapControl.CoordinateGridSettings.PropBag.ImportPropertiesFromXml(importSettings, coordinateGridNode, errorLogger, true, null);
                // Called after the property bag import so it works on the imported values.
                mapControl.CoordinateGridSettings.UpdatePropertyVisibility();
            }

            // Window layout is read only when the control sits in a DockableMapViewerForm.
            // Otherwise the returned object keeps its default maximized, position and size fields.
            DockableMapViewerForm form = mapControl.FindForm() as DockableMapViewerForm;
            if (form != null)
            {
                MapViewerForm mapViewerForm = form.UserControl;

                FormWindowState windowState = FormWindowState.Normal;
                XmlHelper.importOptionalValue(importSettings, mapViewerNode, "WindowState", ref windowState, errorLogger);
                boolValue = false;
                // IsMaximized takes priority. When it is absent, the value comes from WindowState:
                // a stored WindowState of Maximized gives true, and a missing WindowState stays
                // Normal and gives false.
                if (!XmlHelper.importOptionalValue(importSettings, mapViewerNode, "IsMaximized", ref boolValue, errorLogger))
                {
                    boolValue = windowState == FormWindowState.Maximized;
                }
                isSettings.maximized = boolValue;

                // Position and size start at (0, 0). If an entry is not read, the variable keeps
                // (0, 0) and that value is copied into left/top or width/height.
                DVector2 relativeLocationvector = new DVector2(0d, 0d);
                XmlHelper.importOptionalValue(importSettings, mapViewerNode, "RelativeLocation", ref relativeLocationvector, errorLogger);
                DVector2 relativeSizeVector = new DVector2(0d, 0d);
                XmlHelper.importOptionalValue(importSettings, mapViewerNode, "RelativeSize", ref relativeSizeVector, errorLogger);

                isSettings.left = relativeLocationvector.X;
                isSettings.top = relativeLocationvector.Y;
                isSettings.width = relativeSizeVector.X;
                isSettings.height = relativeSizeVector.Y;


                // Each initial value here is only what the variable holds before the read; the
                // form property is assigned only when the read returns true.
                boolValue = true;
                if (XmlHelper.importOptionalValue(importSettings, mapViewerNode, "TOCVisible", ref boolValue, errorLogger))
                {
                    mapViewerForm.TOCVisible = boolValue;
                }
                int tocSize = 182;
                if (XmlHelper.importOptionalValue(importSettings, mapViewerNode, "TOCSize", ref tocSize, errorLogger))
                {
                    mapViewerForm.TOCSize = tocSize;
                }

                int layerColumnSize = 70;
                if (XmlHelper.importOptionalValue(importSettings, mapViewerNode, "LayerColumnSize", ref layerColumnSize, errorLogger))
                {
                    mapViewerForm.MapViewerTreeControl.LayerColumnSize = layerColumnSize;
                }
                int selectionCountColumnSize = 30;
                if (XmlHelper.importOptionalValue(importSettings, mapViewerNode, "SelectionCountColumnSize", ref selectionCountColumnSize, errorLogger))
                {
                    mapViewerForm.MapViewerTreeControl.SelectionCountColumnSize = selectionCountColumnSize;
                }
            }

            // The base import runs last, and only its extent is taken; the values gathered above
            // are returned in place of the rest of the base result.
            isSettings.extent = base.ImportMapControlSettings(importSettings, mapViewerNode, mapControl, errorLogger).extent;
            return isSettings;
        }
    }
}
