/*
 * Exports and imports this feature layer's properties and data as XML. Users can save selected
 * property categories to a file or copy them to other layers, and project export writes a layer
 * node that describes either the current table or a freshly packed copy. Pack-and-go copies the
 * chosen rows, optionally clipped to the pack extent, into a new GeoPackage, which is written to
 * disk or moved from GDAL's in-memory file system into binary storage. On import, a shared feature
 * table is opened through a loader, with a possible user-confirmed retry, and the layer is built
 * from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Linq.Expressions;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.ColumnHelpers;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.Expressions;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.Vector;
using Grendgine.Collada;
using WeifenLuo.WinFormsUI.Docking;
using ResLibViewerStrings = QUARONEX.LibViewer.ResLibViewerStrings;
using Vortice.DXGI;

namespace QUARONEX.LibViewer.Layer
{
    /// <summary>
    /// A <see cref="BaseLayer"/> which uses a feature table as its data source.
    /// </summary>
    public partial class FeatureLayer : BaseFeatureLayer<FeatureRow, FeatureRow, DataColumn>, IFeatureRowList
    {
        /// <summary>
        /// Shows a dialog of exportable property categories and turns the user's choice into a
        /// property filter plus three extra-section flags. Returns false when the dialog is
        /// cancelled, with all outputs reset so callers can stop without using them.
        /// </summary>
        private bool GetSelectedProperties(out Predicate<PropBag.APropSpec> filter, out bool predefinedAttributes,
            out ExportColumnHelpersOptions columnHelpers, out bool editConstraints, string helpTopic)
        {
            // Symbology and Other are always offered; the remaining categories are only listed
            // when the layer has something to write for them.
            UniqueList<string> exportCats = new UniqueList<string>();
            exportCats.Add(ResSettings.Category_Symbology);
            exportCats.Add(ResLibViewerStrings.Other);
            if (PredefinedAttributes.Count > 0)
            {
                exportCats.Add(ResLibViewerStrings.Predefined_Attributes);
            }
            if (FeatureTable.ColumnHelpers.Any())
            {
                exportCats.Add(ResLibViewerStrings.Attribute_Edit_Help);
            }
            if (FeatureEditConstraint != null)
            {
                exportCats.Add(ResLayerProperties.FeatureEditConstraint_DisplayName);
            }
            var nodes = exportCats.ToList();

            List<string> selectedCats = new List<string>();
            var selForm = new MultiSelectFromTreeForm(
                ResLibViewerStrings.Select_Additional_Properties,
                ResLibViewerStrings.Properties,
                nodes,
                nodes,
                helpTopic: helpTopic
            );

            // Out parameters must be assigned on every path, so the cancel branch clears them all
            // before returning false.
            if (selForm.ShowDialogEx() != DialogResult.OK)
            {
                filter = null;
                columnHelpers = ExportColumnHelpersOptions.None;
                editConstraints = false;
                predefinedAttributes = false;
                return false;
            }

            selectedCats.AddRange(selForm.SelectedObjects.Cast<string>());

            // Both property categories selected gives a null filter, so every property spec is
            // exported without filtering.
            if (selectedCats.Contains(ResSettings.Category_Symbology) &&
                selectedCats.Contains(ResLibViewerStrings.Other))
            {
                filter = null;
            }
            else if (selectedCats.Contains(ResSettings.Category_Symbology))
            {
                // Only Symbology keeps the specs whose category key is a symbology key; only Other
                // below keeps the complement.
                var exportCatKeys = GetSymbologyCategoryKeys();
                filter = spec => exportCatKeys.Contains(spec.CategoryKey);
            }
            else if (selectedCats.Contains(ResLibViewerStrings.Other))
            {
                var exportCatKeys = GetSymbologyCategoryKeys();
                filter = spec => !exportCatKeys.Contains(spec.CategoryKey);
            }
            else
            {
                // Neither category selected rejects every spec, so only the extra sections chosen
                // below are written.
                filter = spec => false;
            }
            
            predefinedAttributes = selectedCats.Contains(ResLibViewerStrings.Predefined_Attributes);
            // Column helpers are written only as unlocked helpers when their category is ticked.
            columnHelpers = selectedCats.Contains(ResLibViewerStrings.Attribute_Edit_Help)
                ? ExportColumnHelpersOptions.OnlyUnLocked
                : ExportColumnHelpersOptions.None;
            editConstraints = selectedCats.Contains(ResLayerProperties.FeatureEditConstraint_DisplayName);
            return true;
        }

        /// <summary>
        /// Exports the selected properties into an in-memory XML document and applies that node to
        /// other layers without writing a file.
        /// </summary>
        protected override void OnApplyPropertiesTo(object sender, EventArgs e)
        {
            // Apply Properties to other layers:

            ImportErrorLogger errorLogger = new ImportErrorLogger();

            // Failures are collected in the logger instead of propagating, and are reported once
            // by GlobalLogErrorIfAny after the try block.
            try
            {
                if (GetSelectedProperties(out var filter, out var predefinedAttributes, out var columnHelpers, out var editConstraints, HelpTopicApplyPropertiesTo))
                {
                    XmlDocument XmlDoc = XmlHelper.CreateEmptyDoc();
                    XmlNode parentNode =
                        XmlHelper.createNode(XmlDoc, XmlDoc, "LayerProperties");

                    // Separate settings objects are used for the export step and for the apply
                    // step.
                    var settingReceive = new LayerExportImportSettings(Main, new ExportImportSettings(), true);
                    var settingSent = new LayerExportImportSettings(Main, new ExportImportSettings(), true);

                    ExportFeatureLayerPropertiesToXml(settingReceive, XmlDoc, parentNode, filter, predefinedAttributes, columnHelpers, editConstraints);

                    // Targets every other BaseFeatureLayer whose symbPropType equals this layer's;
                    // the layer itself is excluded.
                    ApplyPropertiesTo(new PredicateLayerClassifier((l =>
                        l != this && (l is BaseFeatureLayer) && ((BaseFeatureLayer) l).symbPropType ==
                        symbPropType)), parentNode, settingSent, errorLogger);
                }
            }
            catch (Exception ex)
            {
                errorLogger.LogException(ex);
            }

            errorLogger.GlobalLogErrorIfAny();
        }

        /// <summary>
        /// Writes the selected properties to a file picked by the user; cancelling either the
        /// category dialog or the file dialog writes nothing.
        /// </summary>
        protected override void OnExportProperties(object sender, EventArgs e)
        {
            // Save Properties to File:

            if (GetSelectedProperties(out var filter, out var predefinedAttributes, out var columnHelpers, out var editConstraints, HelpTopicExportProperties))
            {
                // Open Save File Dialog
                string saveFile = UserBrowseSavePropertyFile();

                if (saveFile != null)
                {
                    // The folder of the chosen file is passed to the settings, together with the
                    // flags used for file export.
                    var setting = new LayerExportImportSettings(Main, Path.GetDirectoryName(saveFile), false, true, true);

                    XmlDocument XmlDoc = XmlHelper.CreateEmptyDoc();
                    XmlNode parentNode =
                        XmlHelper.createNode(XmlDoc, XmlDoc, "LayerProperties");

                    ExportFeatureLayerPropertiesToXml(setting, XmlDoc, parentNode, filter, predefinedAttributes, columnHelpers, editConstraints);
                    
                    XmlDoc.Save(saveFile);
                }
            }
        }

        /// <summary>
        /// Adds to the base layer node the information needed to reopen the data. A pack-and-go
        /// export that includes data packs the features into a new file and points to it; any other
        /// export points to the current table's creation info.
        /// </summary>
        public override XmlNode ExportLayerToXml(LayerExportImportSettings exportSettings, XmlDocument XmlDoc, int ID)
        {
            XmlNode layerNode = base.ExportLayerToXml(exportSettings, XmlDoc, ID);
            if (exportSettings is PackAndGoSettings packAndGoSettings && packAndGoSettings.GetPackAndGoLayerSettings(this).ConnectionInfoOnly == false)
            {
                XmlNode creationInfo1 = this.PackFeatures(packAndGoSettings.ProcessInfo, packAndGoSettings, exportSettings, XmlDoc);
                layerNode.AppendChild(creationInfo1);
            }
            else
            {
                XmlNode creationInfo2 = this.FeatureTable.CreationInfo.ExportToXml(exportSettings, XmlDoc);
                layerNode.AppendChild(creationInfo2);
            }
            return layerNode;
        }

        /// <summary>
        /// Builds a standalone Symbology node holding only symbology-category properties, with no
        /// predefined attributes, column helpers or edit constraint. Path.GetDirectoryName(null)
        /// returns null, so the settings get no folder.
        /// </summary>
        public override XmlNode CreateSymbologyXmlNode()
        {
            var settings = new LayerExportImportSettings(Main, Path.GetDirectoryName(null), true, true, true);

            XmlDocument XmlDoc = XmlHelper.CreateEmptyDoc();
            XmlNode node =
                XmlHelper.createNode(XmlDoc, XmlDoc, "Symbology");

            var exportCatKeys = GetSymbologyCategoryKeys();
            ExportFeatureLayerPropertiesToXml(settings, XmlDoc, node, spec => exportCatKeys.Contains(spec.CategoryKey), false, ExportColumnHelpersOptions.None, false);
            
            return node;
        }

        /// <summary>
        /// An unfiltered export (filter null) also writes predefined attributes and the edit
        /// constraint; a filtered one omits both. Column helpers are exported as unlocked only, or
        /// in Pack mode when this layer's data is being packed.
        /// </summary>
        protected override void ExportLayerPropertiesToXml(LayerExportImportSettings exportSettings, XmlDocument XmlDoc, XmlNode xmlNode, Predicate<PropBag.APropSpec> filter = null)
        {
            ExportColumnHelpersOptions exportColumnHelpersOptions = ExportColumnHelpersOptions.OnlyUnLocked;
            if (exportSettings is PackAndGoSettings packAndGoSettings && packAndGoSettings.GetPackAndGoLayerSettings(this)?.ConnectionInfoOnly == false)
                exportColumnHelpersOptions = ExportColumnHelpersOptions.Pack;
            this.ExportFeatureLayerPropertiesToXml(exportSettings, XmlDoc, xmlNode, filter, filter == null, exportColumnHelpersOptions, filter == null);
        }

        /// <summary>
        /// Writes the base properties followed by the optional predefined attributes, column
        /// helpers and edit constraint sections under xmlNode.
        /// </summary>
        private void ExportFeatureLayerPropertiesToXml(LayerExportImportSettings exportSettings, XmlDocument XmlDoc, XmlNode xmlNode, Predicate<PropBag.APropSpec> filter, bool predefinedAttributes, ExportColumnHelpersOptions exportColumnHelpersOptions, bool editConstraint)
        {
            // uniqueValues is briefly cleared when the renderer is not UniqueValue, so the base
            // export skips unique value symbols; the finally block restores it even if the export
            // throws.
            UniqueValueSymbols oldValues = uniqueValues;

            try
            {
                if (RendererType != FeatureRendererType.UniqueValue)
                    uniqueValues = null;

                base.ExportLayerPropertiesToXml(exportSettings, XmlDoc, xmlNode, filter);

                // The section is written only when requested and when at least one predefined
                // attribute exists; the selected entry name is written only when non-empty.
                if (predefinedAttributes && PredefinedAttributes.Count > 0)
                {
                    var attributesNode = XmlHelper.createNode(XmlDoc, xmlNode, "PredefinedAttributesList");

                    if (!string.IsNullOrEmpty(SelectedPredefinedAttributes))
                    {
                        XmlHelper.exportValue(exportSettings, XmlDoc, attributesNode, "SelectedPredefinedAttributes", SelectedPredefinedAttributes);
                    }

                    // When the target might be a different layer, every entry is exported;
                    // otherwise read-only entries are skipped.
                    PredefinedFeatureAttributes.ExportListToXmlNode(
                        exportSettings.MightBeDifferentLayer
                            ? PredefinedAttributes.Values
                            : PredefinedAttributes.Values.Where(p => !p.IsReadonly), attributesNode, exportSettings);

                }

                // The Locked flag is tested bitwise, so options carrying it export locked helpers
                // too; Pack mode is passed only on an exact match with Pack.
                if (exportColumnHelpersOptions != ExportColumnHelpersOptions.None &&
                    FeatureTable.ColumnHelpers.Any())
                {
                    var colHelpersNode = XmlHelper.createNode(XmlDoc, xmlNode, "ColumnHelpers");
                    foreach (var columnHelper in FeatureTable.ColumnHelpers)
                    {
                        bool isPacked = exportSettings is PackAndGoSettings packAndGoSettings
                                        && packAndGoSettings.GetPackAndGoLayerSettings(this)?.ConnectionInfoOnly == false;
                        // Each helper gets its own ColumnHelper child node under a single
                        // ColumnHelpers node.
                        XmlNode colHelperNode = XmlHelper.createNode(XmlDoc, colHelpersNode, "ColumnHelper");
                        columnHelper.ExportToXml(
                            exportSettings,
                            colHelperNode,
                            (exportColumnHelpersOptions & ExportColumnHelpersOptions.Locked) != 0,
                            exportColumnHelpersOptions == ExportColumnHelpersOptions.Pack);
                    }
                }

                if (editConstraint && FeatureEditConstraint != null)
                {
                    var editNode = XmlHelper.createNode(XmlDoc, xmlNode, "FeatureEdit");
                    FeatureEditConstraint.ExportToXml(exportSettings, editNode);
                }
            }
            finally
            {
                // Restores the unique value symbols cleared above.
                uniqueValues = oldValues;
            }
        }

        /// <summary>
        /// Chooses the rows to pack. Selected features take priority; without the definition-query
        /// option all valid features are used. With it, the query is rebuilt from FeatureTable only
        /// when temporary filters exist; otherwise the layer's own enumeration is used.
        /// </summary>
        private List<FeatureRow> GetPackFeatures(PackAndGoLayerSettings packAndGoLayerSettings)
        {
            IEnumerable<FeatureRow> source = this;
            if (packAndGoLayerSettings.OnlySelectedFeatures)
                source = SelectedFeatures;
            else if (!packAndGoLayerSettings.OnlyFeaturesInDefinitionQuery)
                source = FeatureTable.ValidFeatures;
            else if (temporaryFilterFuncs.Count != 0)
            {
                // Starts from all valid features, then narrows them by the where clause, evaluated
                // per row when it is an expression and otherwise passed to GetFeatures over
                // current rows.
                source = FeatureTable.ValidFeatures;
                try
                {
                    if (useDefinitionQuery)
                    {
                        if (!string.IsNullOrWhiteSpace(definitionQuery?.WhereClause))
                        {
                            if (definitionQuery.IsExpression)
                            {
                                var expression = GenericFieldCalculatorExpression<FeatureRow, FeatureRow, DataColumn>.CreateExpression(definitionQuery.WhereClause, this, true);
                                source = FeatureTable.ValidFeatures.Where(row => expression.EvaluateExpressionFromFeatureAndRow(row, row));
                            }
                            else
                                source = this.featureTable.GetFeatures(definitionQuery.WhereClause, null,
                                    DataViewRowState.CurrentRows);
                        }
                    }

                    if (useDefinitionQuery)
                    {
                        if (definitionQuery?.Envelope != null)
                        {
                            // The query envelope is transformed to the map's spatial reference,
                            // and a row is kept when its geometry extent intersects it.
                            Extent tmpFilterExtent =
                                definitionQuery.Envelope.GetTransformed(Main.SpatialReference)
                                .Extent;
                            source = source.Where(row => row.Geometry.Extent.Intersects(tmpFilterExtent));
                        }
                    }
                }
                catch
                {
                    // If building the query fails, packing falls back to all valid features.
                    source = FeatureTable.ValidFeatures;
                }
            }

            // For a layer with a known shape type, rows without a geometry are left out.
            return (ShapeType != GeometryType.Unknown
                ? source.Where(row => row.Geometry is DGeometry)
                : source).ToList<FeatureRow>();
        }

        /// <summary>
        /// Creates an empty GeoPackage copy of the table's schema, copies the chosen rows into it
        /// with optional clipping and string truncation, and returns the loader XML that reopens
        /// the packed file.
        /// </summary>
        private unsafe XmlNode PackFeatures(ProcessInfo processInfo, PackAndGoSettings packAndGoSettings, ExportImportSettings exportSettings, XmlDocument XmlDoc)
        {
            PackAndGoLayerSettings packAndGoLayerSettings = packAndGoSettings.GetPackAndGoLayerSettings(this);
            DSinglePolygon clipPolygon = null;

            // Clipping applies only with a pack extent and clipping enabled, on layers that are
            // not Z-aware and whose geometry was not converted, and only for Line, Polyline or
            // MultiPolygon shapes.
            if (packAndGoLayerSettings.Extent.HasValue && packAndGoLayerSettings.ClipFeatures && !ZAware && !FeatureTable.GeometryWasConverted)
            {
                if (ShapeType == GeometryType.Line || ShapeType == GeometryType.Polyline || ShapeType == GeometryType.MultiPolygon)
                {
                    clipPolygon = new DSinglePolygon(packAndGoLayerSettings.Extent.Value, Main.SpatialReference);
                }
            }

            // The file name comes from the settings, based on the cleaned layer name under a
            // Vectors folder with a .gpkg extension.
            string filename =
                packAndGoSettings.GetFreeFileName(
                    Path.Combine("Vectors", Path.GetFileNameWithoutExtension(FileHelpers.CleanFileName(Name, false)) + ".gpkg"));
            string path2;
            // For binary storage the package is written to a random /vsimem/ path, GDAL's
            // in-memory file system, and copied out after the table is closed.
            if (packAndGoSettings.IsBinaryStorage)
                path2 = "/vsimem/" + Path.GetRandomFileName() + ".gpkg";
            else
                path2 = Path.Combine(packAndGoSettings.Folder, filename);
            UniqueList<string> warnings = new UniqueList<string>();
            DataColumnMapping[] columnMappings;
            using (IProgressBar pb = processInfo.Pbc?.Create(ResLibGoDataStrings.Processing, ProgressStyle.Plain))
            {
                // columnMappings pairs each source column (A) with its column in the new table (B)
                // and drives the attribute copy below.
                using (FeatureTable featureTable = FeatureTableHelpers.CreateEmptyFeatureTableCopy(
                    this.featureTable, path2, null, ShapeType, ZAware, Main.SpatialReference,
                    null, null, ref warnings, out columnMappings, true, null))
                {
                    using (FeatureTableEditHelpers.Edit(featureTable))
                    {
                        List<FeatureRow> packFeatures = GetPackFeatures(packAndGoLayerSettings);

                        double progressStep = 0;
                        // One unit of progress is shared across features, so 200 features give a
                        // step of 0.005 each.
                        if (processInfo.Pbc is not null)
                            progressStep = 1 / (double) packFeatures.Count;

                        foreach (FeatureRow feat in packFeatures)
                        {
                            bool assignFeature = true;

                            DGeometry newGeom = feat.Geometry;
                            if (clipPolygon is not null && newGeom is not null)
                            {
                                try
                                {
                                    // The intersection is split into components of the target
                                    // shape type; a null result means nothing lies inside the
                                    // extent, so the feature is skipped.
                                    newGeom = DGeometry.GetComponents(featureTable.ShapeType, GeometryOperator.ComputeIntersection(newGeom, clipPolygon));
                                    assignFeature = !(newGeom is null);
                                }
                                catch (Exception ex)
                                {
                                    // If clipping throws, the failure is logged at debug level and
                                    // the feature is still written with its unclipped geometry.
                                    processInfo.LogDebug(ex, $"{Name} {feat} : Could not clip feature to pack extent");
                                }
                            }
                            if (assignFeature)
                            {
                                FeatureRow row = featureTable.CreateAndAttachNewFeature();

                                row.BeginEdit();
                                foreach (DataColumnMapping mapping in columnMappings)
                                {
                                    // Strings longer than the target column's positive MaxLength
                                    // are cut; with MaxLength 10, a 14-character value keeps its
                                    // first 10 characters. Because warnings is a UniqueList,
                                    // repeats for the same column collapse into one message.
                                    if (mapping.B.DataType == typeof(string) &&
                                        !feat.IsNull(mapping.A) && mapping.B.MaxLength > 0 &&
                                        feat[mapping.A].ToString().Length > mapping.B.MaxLength)
                                    {
                                        row[mapping.B] =
                                            feat[mapping.A].ToString().Substring(0,
                                                mapping.B.MaxLength);
                                        warnings.Add(string.Format(ResLibGoStrings.Value_in_field__0__too_long__truncating_, mapping.A.ColumnName));
                                    }
                                    else
                                    {
                                        row[mapping.B] = feat[mapping.A];
                                    }
                                }

                                // The geometry is set after the attribute edit ends, and only when
                                // it is not null.
                                row.EndEdit();
                                if (newGeom is not null)
                                    row.Geometry = newGeom;
                            }

                            pb?.IncrementProgress(progressStep);
                        }
                    }
                }
            }

            // Warnings are logged only after the new table has been disposed.
            foreach (string message in warnings)
                processInfo.LogWarning(message);
            if (packAndGoSettings.IsBinaryStorage)
            {
                // The span constructor takes an int length, so in-memory packages of int.MaxValue
                // bytes or more are rejected.
                byte* memFileBuffer = Singleton<IGdalHelpers>.Instance.GetMemFileBuffer(path2, out long length, false);
                if (length >= int.MaxValue)
                {
                    throw new Exception("FeatureLayer is too large to pack.");
                }
                var size = (int)length;
                using (var bs = packAndGoSettings.GetBinaryStorageUsageOffer().Take())
                {
                    // The package bytes go into a blob under the same relative file name, after
                    // which the in-memory file is removed.
                    new SingleBlob(bs.Resource, filename).Write(new ReadOnlySpan<byte>(memFileBuffer, size), length);
                }
                Singleton<IGdalHelpers>.Instance.VSIUnlink(path2);
            }

            // In both storage modes, the returned loader node refers to the file name combined
            // with the pack folder.
            return FeatureTableLoader.CreateLoader(Path.Combine(packAndGoSettings.Folder, filename)).ExportToXml(exportSettings, XmlDoc);
        }

        public override PackCapabilities PackCapabilities => PackCapabilities.GetDefaultPackCapabilities(this, true);

        /// <summary>
        /// An empty table is never in the pack extent. Otherwise the layer counts when the base
        /// check passes, or when it uses a definition query and any valid feature is flagged by
        /// IsIncompatible.
        /// </summary>
        public override bool IsInPackExtent(PackAndGoLayerSettings packAndGoLayerSettings)
        {
            if (featureTable.FeatureCount == 0)
                return false;

            return base.IsInPackExtent(packAndGoLayerSettings) ||
                   (UsesDefinitionQuery &&
                    featureTable.ValidFeatures.Any(definitionQuery.IsIncompatible));
        }

        /// <summary>
        /// Imports a FeatureTable from an Xml node formatted to as to be loaded by the <see cref="FeatureTableLoader"/> class
        /// </summary>
        /// <param name="importSettings">The <see cref="LayerExportImportSettings"/> used to describe the loading environment</param>
        /// <param name="xmlNode">Xml node describing the <see cref="FeatureTableLoader"/></param>
        /// <param name="main">The <see cref="MapViewerManager"/></param>
        /// <param name="errorLogger">The <see cref="IWorkingUnitLayer.Main"/> <see cref="ImportErrorLogger"/></param>
        /// <returns>A <see cref="FeatureTable"/></returns>
        protected static QUARONEX.LibGo.Helpers.SharedUsage<FeatureTable> ImportFeatureTable(
            LayerExportImportSettings importSettings, XmlNode xmlNode, MapViewerManager main,
            ImportErrorLogger errorLogger, out CustomTransformation customTransformation)
        {
            // The loader built from the XML may be replaced below through the ref calls to
            // ConfirmImportedFeatureLayerLoader.
            FeatureTableLoader importLoader =
                FeatureTableLoader.ImportLoader(importSettings, xmlNode, errorLogger);

            try
            {
                // Loader can be null:
                string layerName = null;
                // The name is optional here and is only passed to the loader confirmation.
                XmlHelper.importOptionalAttribute(importSettings, xmlNode, nameof(Name), ref layerName, errorLogger);
                ICoordTransform transform = null;
                ICoordTransform inverseTransform = null;
                customTransformation = null;
                // A stored custom transformation is re-targeted to the map's spatial reference,
                // and its forward and backward transforms are used when opening the table.
                XmlNode customTransformationNode = xmlNode.SelectSingleNode("Properties/CustomTransformation");
                if (customTransformationNode != null)
                {
                    customTransformation = CustomTransformation.ImportFromXml(importSettings,
                        customTransformationNode, errorLogger);
                    if (customTransformation is not null)
                    {
                        customTransformation = customTransformation.CreateCustomTransformationWithTransformedToPoints(main.SpatialReference);

                        transform = customTransformation.CreateForwardTransform();
                        inverseTransform = customTransformation.CreateBackwardTransform();
                    }
                }

                // First confirmation, made before any open attempt with the flag set to false.
                importSettings.Main.ConfirmImportedFeatureLayerLoader(importSettings, layerName, ref importLoader, false);

                SharedUsage<FeatureTable> table;

                try
                {
                    using (ProcessInfo.Create(out var processInfo, ResLibGoDataStrings.Loading_Data___, CancellationValue.NotAllowed))
                        table = importLoader.OpenExistingShared(processInfo, main.OpenedFeatureTablesCache, main.SpatialReference,
                            transform, inverseTransform);

                    // A null table is turned into an exception so that it goes through the same
                    // recovery path as a failed open.
                    if (table is null)
                        throw new Exception();
                }
                catch (Exception ex)
                {
                        // An Access-driver error on a 64-bit process for a .mdb or .accdb
                        // connection is logged, and null is returned without a second attempt.
                        if ((ex.Message.StartsWith(
                                 "Unable to initialize ODBC connection to DSN for DRIVER=Microsoft Access Driver (*.mdb)"))
                            ||
                            ex.Message.Contains("not registered"))
                        {
                            if (importLoader.Connection.Contains(".mdb") || importLoader.Connection.Contains(".accdb"))
                            {
                                if (Environment.Is64BitProcess)
                                {
                                    GlobalLog.LogError(new Exception(
                                        $"Error at loading {importLoader.Name}: {ResLibViewerStrings.Unable_to_initialize_Microsoft_Access_Driver_for_64_bit_}",
                                        ex));
                                    return null;
                                }
                            }
                        }

                        // The user is asked again with the flag set to true. A null loader aborts
                        // with null, an unchanged loader rethrows the original error, and a new
                        // loader gets exactly one more open attempt.
                        var orignalLoader = importLoader;
                        importSettings.Main.ConfirmImportedFeatureLayerLoader(importSettings, layerName, ref importLoader,
                            true);

                        if (importLoader == null)
                            return null;
                    if (orignalLoader == importLoader)
                        throw;
                    using (ProcessInfo.Create(out var processInfo, ResLibGoDataStrings.Loading_Data___, CancellationValue.NotAllowed))
                        table = importLoader.OpenExistingShared(processInfo, main.OpenedFeatureTablesCache, main.SpatialReference,
                            transform, inverseTransform);
                }

                return table;
            }
            catch (Exception ex)
            {
                // Any failure that is not handled above, including one from the retry, is rethrown
                // wrapped with the loader's name.
                throw new Exception("Error at loading " + importLoader.Name, ex);
            }
        }

        /// <summary>
        /// Creates a new <see cref="FeatureLayer"/> by loading the <see cref="FeatureRow"/>
        /// from the <see cref="LibGo.Data.Feature.FeatureTable"/>
        /// whose name and path are set in an <see cref="XmlNode"/>
        /// </summary>
        /// <param name="importSettings">The <see cref="LayerExportImportSettings"/> used to describe the loading environment</param>
        /// <param name="xmlNode">The <see cref="XmlNode"/> to read the name and path from</param>
        /// <returns>A new <see cref="FeatureLayer"/> loaded with a <see cref="FeatureTable"/> as defined by the xmlNode parameter.
        /// Returns null if the <see cref="FeatureTable"/> was not localized.</returns>
        /// <exception cref="Exception">Thrown if error occurs while opening the <see cref="FeatureTable"/></exception>
        public static BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            // A null table usage, from a cancelled confirmation or the 64-bit Access case, yields
            // no layer. The usage itself is disposed at the end of the block, while the layer is
            // built from a share offered by it.
            using (var featureTableUsage = ImportFeatureTable(importSettings, xmlNode, importSettings.Main, errorLogger, out var customTransformation))
            {
                if (featureTableUsage == null)
                    return null;

                // Create Layer
                string layerName = null;
                // Unlike the optional lookup in ImportFeatureTable, the name is imported here with
                // importAttribute.
                XmlHelper.importAttribute(importSettings, xmlNode, nameof(Name), ref layerName, errorLogger);

                var fl = Create(featureTableUsage.OfferShare(), importSettings.Main, layerName);

                // Properties are imported only after the layer exists, and the custom
                // transformation read with the table is stored on it afterwards.
                fl.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
                fl.customTransformation = customTransformation;

                return fl;
            }
        }
    }
}
