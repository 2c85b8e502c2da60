/*
 * Abstract base for constraints that run while features are edited. Subclasses must react to
 * temporary geometry changes and report consistency as a nullable bool. The other hooks default to
 * doing nothing or returning success. XML export initializes the constraint without error
 * messages, then writes the concrete type name and the checked flag.
 */
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;
using System.Xml;

namespace QUARONEX.LibGo.Data.Feature
{
    public abstract class BaseFeatureEditConstraint
    {
        /// <summary>
        /// Will be called every time a feature geometry changes temporarily.
        /// Be carefull: Use of this method will possibly affect performance of feature editing!
        /// </summary>
        public abstract void GeometryChanged(FeatureRow changedFeature, DGeometry oldGeometry);

        /// <summary>
        /// Nullable result gives three outcomes; the meaning of null is left to each subclass.
        /// </summary>
        public abstract bool? CheckConsistency();

        public virtual bool Initialize(bool showErrorMessage = true)
        {
            return true;
        }

        public virtual bool ReInitialize()
        {
            // Calls Initialize with its default argument, so a re-initialization may show error
            // messages.
            return Initialize();
        }

        public virtual void FeaturesDeleted(params FeatureRow[] deletedFeatures)
        { }

        public virtual void ClearCache()
        { }

        public virtual bool ConsistencyChecked { get; set; }

        public virtual bool ConsistencyCheckedInThisSession { get; set; }

        public virtual void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            // Initializes silently before writing the attributes; the return value is ignored, so
            // export goes ahead even if initialization fails.
            Initialize(false);
            XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "FeatureEditType", XmlHelper.GetTypeString(GetType()));
            XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "ConsistencyChecked", ConsistencyChecked);
            
        }

    }
}
