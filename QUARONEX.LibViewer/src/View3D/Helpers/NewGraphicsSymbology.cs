/*
 * Wraps a Symbology with the SymbologyPropertyType it edits and gives it XML persistence, a
 * property grid editor and previews. Editing never touches the instance itself: OpenEditUI gets a
 * copy from the subclass through createCopy, builds that copy's property bag and returns the copy
 * once the dialog closes. Equality and hashing look only at the Symbology.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Xml;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Drawing.Vector.UITypeEditors;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.UITypeEditors;
using PropertyBag = QUARONEX.LibGo.PropertyBag.PropBag;

namespace QUARONEX.LibViewer.View3D.Helpers
{
    public abstract class NewGraphicsSymbology : IXmlExportable, IPreviewableEditableObject, IProperties
    {
        public readonly SymbologyPropertyType SymbologyPropertyType;
        /// <summary>
        /// Controls whether View3D-only properties are shown; it is set only on the working copy in
        /// OpenEditUI, before createPropBag runs.
        /// </summary>
        protected bool hasView3D;

        protected abstract NewGraphicsSymbology createCopy();

        protected NewGraphicsSymbology(SymbologyPropertyType symbologyPropertyType, Symbology symbology)
        {
            this.SymbologyPropertyType = symbologyPropertyType;
            this.Symbology = symbology;
        }

        public Symbology Symbology { get; protected set; }

        /// <summary>
        /// Replaces Symbology only when a Symbology child node exists; otherwise the constructor's
        /// default stays.
        /// </summary>
        protected void ImportSymbology(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            var symXmlNode = xmlNode.SelectSingleNode("Symbology");
            if (symXmlNode != null)
            {
                Symbology = Symbology.ImportFromXml(importSettings, symXmlNode, errorLogger);
            }
        }

        /// <summary>
        /// Writes Symbology as a child element; subclasses call this first and then add their own
        /// values.
        /// </summary>
        public virtual void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            var symXmlNode = xmlNode.OwnerDocument.CreateElement("Symbology");
            Symbology.ExportToXml(exportSettings, symXmlNode);
            xmlNode.AppendChild(symXmlNode);
        }


        protected virtual PropertyBag createPropBag(SymbolLists? pointSymbolList)
        {
            return SymbologyPropertyBagHelpers.CreateSymbologyPropertyBag(this, Symbology, SymbologyPropertyType, pointSymbolList, hasView3D);
        }

        public virtual object? OpenEditUI(ITypeDescriptorContext context)
        {
            var workingSymbology = createCopy();
            SymbolLists? pointSymbolList = null;
            // The property descriptor must be non-null. A SymbologyListsAttribute, when present,
            // supplies the point symbols offered in the editor.
            if (context.PropertyDescriptor!.Attributes[typeof(SymbologyListsAttribute)] is SymbologyListsAttribute symbologyListsAttribute)
            {
                pointSymbolList = symbologyListsAttribute.SymbolLists;
            }
            // View3D options become visible only when an AppConfigAttribute is present and its
            // config has the View3D extension enabled.
            workingSymbology.hasView3D = context.PropertyDescriptor!.Attributes[typeof(AppConfigAttribute)] is AppConfigAttribute appConfigAttribute ? appConfigAttribute.AppConfig.IsExtensionEnabled("View3D") : false;
            var propBag = workingSymbology.createPropBag(pointSymbolList);
            propBag.Localize(BaseLayer.LocalizedLayerProperties);
            using (var form = new GetPropertiesForm(ResLibViewerStrings.GraphicsSymbology,
                                                    false, false, propBag))
            {
                form.ShowDialogEx();
            }

            // The working copy is returned after the dialog closes; the dialog's result is not
            // checked here.
            return workingSymbology;
        }

        public virtual void DrawPreview(SymbolCacheInstance cacheInstance, Graphics graphics, Rectangle bounds)
        {
            this.Symbology.DrawPreview(cacheInstance, this.SymbologyPropertyType, graphics, bounds, Symbology.DisplayDpi, 0, true, true);
        }

        public virtual void PropValueEdited(PropBag.APropSpec propSpec)
        {
            // After each edit, visibility is recomputed from the current Symbology with the same
            // hasView3D value used when the bag was built.
            SymbologyPropertyBagHelpers.UpdatePropertyVisibility(propSpec.PropBag, this.Symbology, this.SymbologyPropertyType, hasView3D);
        }


        /// <summary>
        /// This method is called when the prop value is about to be edited.
        /// Gives the opportunity to the implementor to show or hide some
        /// properties conditionally.
        /// For example, configure the visibility of a property depending on
        /// other value.
        /// </summary>
        public virtual void PropValueEditing(PropBag.APropSpec propSpec)
        {
        }


        public override bool Equals(object? obj)
        {
            // Any two NewGraphicsSymbology objects with equal Symbology compare equal, even when
            // their concrete types differ, and GetHashCode matches this by hashing the Symbology
            // alone.
            return obj is NewGraphicsSymbology sym && this.Symbology.IsEqualSymbology(sym.Symbology);
        }

        public override int GetHashCode()
        {
            return Symbology.GetSymbologyHashCode();
        }
    }
}
