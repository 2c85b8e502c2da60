using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Helpers;
using System;
using System.Linq;

using QUARONEX.LibGo.Xml;
using System.Xml;

namespace QUARONEX.LibViewer.FeatureEditConstraints
{
    #region Public Classes

    /// <summary>
    /// Rule that exempts features from splitting when Condition holds against another layer, found
    /// by LayerName or by LayerGuid.
    /// </summary>
    public class SplitException : IXmlExportable
    {
        #region Private Variables

        private FeatureLayer otherLayer = null;

        #endregion

        #region Properties

        private LayerGuid LayerGuid { get; }

        public string LayerName { get; private set; }

        public string Condition { get; internal set; }

        /// <summary>
        /// When subtracting features of the other layer from this layer, when a line that is the boundary line edge of both polygons is subtracted
        /// sometimes it causes these features to be split. When SplitAtStartEnd = true each line that is a continuation of the boundary edge will be split at their start/end points.
        /// Otherwise it will not allow the split.
        /// If the user decides they want to subtract the single layer feature from the other, this setting is not used.
        /// </summary>
        public bool SplitAtStartEnd { get; internal set; } = true;

        #endregion

        #region Constructors

        /// <summary>
        /// Use "SplitException(string layerName, string condition, bool splitAtStartEnd = true)" instead.
        /// </summary>
        /// <param name="layerGuid"></param>
        /// <param name="condition"></param>
        [Obsolete]
        public SplitException(LayerGuid layerGuid, string condition)
        {
            LayerGuid = layerGuid;
            Condition = condition;
        }

        public SplitException(string layerName, string condition, bool splitAtStartEnd = true)
        {
            LayerName = layerName;
            Condition = condition;
            SplitAtStartEnd = splitAtStartEnd;
        }

        #endregion

        #region Public Functions

        public FeatureLayer GetLayer(GroupLayer groupLayer, bool throwException = true)
        {
            // Only the first successful lookup searches; later calls reuse the cached layer until
            // it is cleared.
            if (otherLayer == null)
            {
                // A null group layer returns null without throwing, even when throwException is
                // true, and nothing is cached.
                if (groupLayer == null)
                    return null;

                if (!string.IsNullOrEmpty(LayerName))
                    otherLayer = BaseWithOtherLayerEditConstraint.FindOtherLayer(groupLayer, LayerName);
                else
                {
                    otherLayer = LayerGuid.GetLayer(groupLayer.Main) as FeatureLayer;
                    // The name is filled in from the layer found by id, so later exports write
                    // "LayerName" instead of the id, and later lookups go by name.
                    LayerName = otherLayer?.Name;
                }
            }

            // The cached layer is cleared once it leaves the TOC, so the next call looks it up
            // again instead of returning a removed layer.
            if (otherLayer?.IsCurrentlyInToc == false)
                otherLayer = null;

            // If the layer name is known, it is appended so the message says which layer is
            // missing.
            if ((otherLayer == null) && throwException)
                throw new Exception(ResLibViewerStrings.Other_Layer_not_loaded_in_TOC + (!string.IsNullOrEmpty(LayerName) ? ": " + LayerName : string.Empty));

            return otherLayer;
        }

        public void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            // Exactly one of name or id is written, with the name preferred, matching the order
            // that ImportFromXml reads them back.
            if (!string.IsNullOrEmpty(LayerName))
                XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "LayerName", LayerName);
            else
                XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "Layer", LayerGuid);

            XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "Condition", Condition);
            XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "SplitAtStartEnd", SplitAtStartEnd);
        }

        public static SplitException ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            LayerGuid layerGuid = LayerGuid.Empty;
            string layerName = null;
            string condition = null;

            XmlHelper.importOptionalValue(importSettings, xmlNode, "Layer", ref layerGuid, errorLogger);
            XmlHelper.importOptionalValue(importSettings, xmlNode, "LayerName", ref layerName, errorLogger);
            XmlHelper.importValue(importSettings, xmlNode, "Condition", ref condition, errorLogger);

            // The default stays true when the setting is absent from the XML.
            bool splitAtStartEnd = true;
            XmlHelper.importOptionalValue(importSettings, xmlNode, "SplitAtStartEnd", ref splitAtStartEnd, errorLogger);

            // When the XML holds both a name and an id, the name wins and the id is ignored.
            if (!string.IsNullOrEmpty(layerName))
                return new SplitException(layerName, condition, splitAtStartEnd);
            else
                return new SplitException(layerGuid, condition);
        }

        #endregion
    }
    #endregion
}
