/*
 * Fills the lookup dictionary of LookUpColumnInfo from the rows of a separate feature table,
 * taking values and display names from two of its columns. The table is held through a shared
 * usage taken in the constructor and released in Dispose. Reload rebuilds the dictionary from the
 * table's valid rows. AddNewEntry writes a row to the table and adds it to the dictionary only
 * after the edit is stopped. Import opens the table from the XML and falls back to a plain
 * LookUpColumnInfo when the table cannot be opened.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibGo.PropertyBag.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Data;

namespace QUARONEX.LibGo.Data.Feature.ColumnInfos
{
    public class LookUpTableColumnInfo : LookUpColumnInfo
    {
        /// <summary>
        /// Owned by this instance and disposed in Dispose(bool); the lookUpTable property reads the
        /// table through it.
        /// </summary>
        private readonly SharedUsage<FeatureTable> lookUpTableUsage;
        private FeatureTable lookUpTable { get { return lookUpTableUsage?.Resource; } }

        public readonly bool AllowAddLUTEntries;

        private readonly DataColumn valueColumn;

        public string ValueColumnName { get { return valueColumn.ColumnName; } }

        private readonly DataColumn displayNameColumn;

        public string NameColumnName { get { return displayNameColumn.ColumnName; } }

        public LookUpTableColumnInfo(string column, bool useDisplayNames, bool notNull, bool fromSource, bool allowAddLUTEntries, SharedUsageOffer<FeatureTable> lookUpTable, DataColumn valueColumn, DataColumn displayNameColumn) : base(column, new Dictionary<object, LookUpEntry>(), useDisplayNames, notNull, fromSource)
        {
            this.UseDisplayNames = useDisplayNames;
            // Take must come before AllowAddLUTEntries is computed, because that step reads the
            // table through this usage.
            this.lookUpTableUsage = lookUpTable.Take();
            //LookUpTableColumnInfo can't support adding entries in readonly LookUpTables.
            AllowAddLUTEntries = allowAddLUTEntries && !this.lookUpTable.IsReadOnly;
            this.valueColumn = valueColumn;
            this.displayNameColumn = displayNameColumn;
            // Reload needs both columns assigned, so it runs last.
            Reload();
        }

        #region Public methods

        /// <summary>
        /// Refills LookUpDictionary from lookUpTable.ValidFeatures. The constructor calls it, and
        /// it can be called again to pick up changes to the table.
        /// </summary>
        public void Reload()
        {
            // Data is reloaded from the source only when the table is not in an edit session.
            if (!lookUpTable.Editing)
                lookUpTable.ReloadData(ProcessInfo.NoDialog);

            // Cleared in place because this is the same readonly dictionary that was handed to the
            // base constructor.
            LookUpDictionary.Clear();

            foreach (var item in lookUpTable.ValidFeatures)
            {
                // Rows with a null display name never enter the dictionary.
                if (!item.IsNull(displayNameColumn))
                {
                    string displayName = item[displayNameColumn].ToString();
                    // When display names repeat, only the first row is kept. A repeated value with
                    // a new display name is skipped as well.
                    if (!LookUpDictionary.Values.Select(p => p.DisplayName).Contains(displayName) && !LookUpDictionary.ContainsKey(item[valueColumn]))
                        LookUpDictionary.Add(item[valueColumn], new LookUpEntry(item[valueColumn], displayName, null));
                }
            }
        }

        public void AddNewEntry(object value, string displayName)
        {
            // A null value, or one that is already a key, is ignored and nothing is written.
            if (value != null && LookUpDictionary.ContainsKey(value) == false)
            {
                lookUpTable.StartEditing();
                try
                {
                    var newFeature = lookUpTable.CreateNewFeature();
                    newFeature[valueColumn] = value;
                    newFeature[displayNameColumn] = displayName;
                    lookUpTable.AttachNewFeature(newFeature);
                    // The dictionary is updated only after StopEditing returns, so a failed save
                    // leaves it unchanged.
                    lookUpTable.StopEditing(ProcessInfo.NoDialog);
                    LookUpDictionary.Add(value, new LookUpEntry(value, displayName, null));
                }
                catch
                {
                    // Ends the edit session with false and rethrows, so the table is not left in
                    // editing mode.
                    lookUpTable.StopEditing(ProcessInfo.NoDialog, false);
                    throw;
                }
            }
        }

        #endregion

        public new static ColumnInfo ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            string column = null;
            XmlHelper.importAttribute(importSettings, xmlNode, "ColumnName", ref column, errorLogger);
            bool allowAddLUTEntries = false;
            XmlHelper.importOptionalAttribute(importSettings, xmlNode, "AllowAddLUTEntries", ref allowAddLUTEntries, errorLogger);
            bool useDisplayNames = true;
            XmlHelper.importOptionalAttribute(importSettings, xmlNode, "UseDisplayNames", ref useDisplayNames, errorLogger);
            bool notNull = false;
            XmlHelper.importOptionalAttribute(importSettings, xmlNode, "NotNull", ref notNull, errorLogger);
            string valueColumn = "";
            XmlHelper.importAttribute(importSettings, xmlNode, "ValueColumn", ref valueColumn, errorLogger);
            string displayNameColumn = "";
            XmlHelper.importAttribute(importSettings, xmlNode, "DisplayNameColumn", ref displayNameColumn, errorLogger);

            // Any failure while opening the table is logged and leaves lookUpTable null, which
            // triggers the fallback below.
            FeatureTable lookUpTable = null;
            try
            {
                var loader = FeatureTableLoader.ImportLoader(importSettings, xmlNode, errorLogger);
                loader.CheckForSourceLookUpTables = false;
                lookUpTable = loader.OpenExisting(ProcessInfo.NoDialog);
            }
            catch (Exception e)
            {
                errorLogger.LogException(e, "Could not open LookUpTable ColumnInfo Database Connection.");
            }

            // The fallback reads the same node as a plain lookup list. The column and
            // AllowAddLUTEntries attributes are ignored, and the entries come from the LookUpEntry
            // children.
            if (lookUpTable == null)
            {
                //try to open as lookuplist
                return LookUpColumnInfo.ImportFromXml(importSettings, xmlNode, errorLogger);
            }

            // The constructor calls Take on the offer inside this using block, before the shared
            // handle is disposed.
            using (var shared = OpenedFeatureTablesCache.Default.MakeShared(lookUpTable))
                return new LookUpTableColumnInfo(column, useDisplayNames, notNull, false, allowAddLUTEntries, shared.OfferShare(), lookUpTable.Columns[valueColumn], lookUpTable.Columns[displayNameColumn]);
        }

        public override void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            // This calls LookUpColumnInfo.ExportToXml, which also writes the current dictionary as
            // LookUpEntry children. Those children are what the fallback import reads when the
            // table cannot be opened.
            base.ExportToXml(exportSettings, xmlNode);
            XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "UseDisplayNames", UseDisplayNames);
            XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "NotNull", NotNull);
            XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "AllowAddLUTEntries", AllowAddLUTEntries);
            XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "ValueColumn", valueColumn.ColumnName);
            XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "DisplayNameColumn", displayNameColumn.ColumnName);
            // The table's creation info is appended as a child of this node; import hands the same
            // node to FeatureTableLoader.ImportLoader to reopen the table.
            XmlNode lookUpTableNode = lookUpTable.CreationInfo.ExportToXml(exportSettings, xmlNode.OwnerDocument);
            xmlNode.AppendChild(lookUpTableNode);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                // Releases the shared usage taken in the constructor.
                lookUpTableUsage.Dispose();
            }
        }
    }
}
