/*
 * Gives dockable feature-attribute windows a shared base and saves their link to a feature layer
 * through XML. Export writes the base window state plus the layer's GUID. Import reads the persist
 * string and GUID back, looks up the first matching feature layer and asks that layer for its
 * attributes form.
 */
namespace QUARONEX.LibViewer.Forms;

using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using System;
using System.Windows.Forms;
using System.Xml;

public abstract class BaseDockableFeatureAttributesForm : DisposingDockableWindow
{
    #region Protected Fields

    /// <summary>
    /// The layer's GUID is what ties a saved form back to its layer on import.
    /// </summary>
    protected readonly FeatureLayer layer;

    #endregion

    #region Public Properties

    public abstract IFeatureAttributesForm FeatureAttributes { get; }
    
    #endregion

    #region Constructors

    protected BaseDockableFeatureAttributesForm(FeatureLayer layer, string persistString)
        : base(persistString)
    {
        this.layer = layer;
        // KeyPreview makes the form receive key events before its focused child controls.
        KeyPreview = true;
    }

    #endregion

    #region Public Methods

    public override void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
    {
        base.ExportToXml(exportSettings, xmlNode);
        // Only the layer's GUID is stored, and it is created if the layer has none yet.
        XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "Layer", layer.GetOrCreateGuid());
    }

    public static BaseDockableFeatureAttributesForm ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
    {
        // Only layer settings give access to Main for the lookup; any other settings type returns
        // null.
        if (importSettings is LayerExportImportSettings layerExportImportSettings)
        {
            string persistString = null;
            XmlHelper.importAttribute(importSettings, xmlNode, "PersistString", ref persistString, errorLogger);
            var layerGuid = Guid.Empty;
            if (XmlHelper.importValue(importSettings, xmlNode, "Layer", ref layerGuid, errorLogger))
            {
                if (layerExportImportSettings.Main.GetFirstLayer<FeatureLayer>(layerGuid) is { } layer)
                    return layer.GetOrCreateFeatureAttributesForm(persistString);
            }
        }
        // Null also covers a Layer value that failed to import or a GUID matching no feature
        // layer.
        return null;
    }

    #endregion
}
