/*
 * Holds a point-based coordinate transform together with the control points the user entered, and
 * moves it to another spatial reference or through XML. The base PointCoordTransformInfo keeps the
 * points the transform is computed from. This class adds the entered pairs beside them, so both
 * sets travel together through reprojection and through export and import.
 */
using System.Xml;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibViewer.Layer;

/// <summary>
/// A layer's georeferencing: the point pairs the user entered (null when the fit was made without
/// points, e.g. fitted to the display) beside the pairs the transform is built from.
/// </summary>
public class CustomTransformation : PointCoordTransformInfo, IXmlExportable {
    /// <summary>
    /// May be null. Kept separate from the base class's FromPoints and ToPoints, which are the
    /// points the fit actually uses.
    /// </summary>
    public readonly DVector2[] EnteredFromPoints;
    public readonly DVector2[] EnteredToPoints;

    public CustomTransformation(DVector2[] enteredFromPoints, DVector2[] enteredToPoints, DVector2[] fromPoints, DVector2[] toPoints,
            bool preferForward, ISpatRef spatRef, PointCoordTansformType pointCoordTansformType) :
            base(fromPoints, toPoints, preferForward, spatRef, pointCoordTansformType) {
        EnteredFromPoints = enteredFromPoints;
        EnteredToPoints = enteredToPoints;
    }

    /// <summary>
    /// The same transformation with its target points (entered and used) in newSpatRef.
    /// </summary>
    public CustomTransformation CreateCustomTransformationWithTransformedToPoints(ISpatRef newSpatRef) {
        // The base class moves the used points. If it hands back this same instance, nothing
        // needed moving and the object is returned unchanged.
        var moved = CreateWithTransformedToPoints(newSpatRef);
        if (moved == this) return this;
        DVector2[] enteredToPoints = EnteredToPoints;
        // The entered target points are reprojected only when they exist and the two references
        // differ and can be transformed. Otherwise the existing array is reused as it is.
        if (enteredToPoints != null && !SpatRefHelpers.IsEqualOrCannotTransform(SpatRef, newSpatRef)) {
            using IReprojectionTransform tr = SpatRefHelpers.GetReprojectionTransform(SpatRef, newSpatRef);
            enteredToPoints = new DVector2[EnteredToPoints.Length];
            for (int i = 0; i < enteredToPoints.Length; i++) enteredToPoints[i] = tr.Transform(EnteredToPoints[i]);
        }
        // Only the target side changes spatial reference, so the entered source points are passed
        // through unchanged.
        return new CustomTransformation(EnteredFromPoints, enteredToPoints, moved.FromPoints, moved.ToPoints, PreferForward, newSpatRef, PointCoordTansformType);
    }

    /// <summary>
    /// Null point arrays are not written, so the matching elements are absent from the node. The
    /// spatial reference is stored as WKT.
    /// </summary>
    public void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode) {
        XmlDocument doc = xmlNode.OwnerDocument;
        if (EnteredFromPoints != null) XmlHelper.exportDVec2s(exportSettings, doc, xmlNode, nameof(EnteredFromPoints), EnteredFromPoints);
        if (EnteredToPoints != null) XmlHelper.exportDVec2s(exportSettings, doc, xmlNode, nameof(EnteredToPoints), EnteredToPoints);
        if (FromPoints != null) XmlHelper.exportDVec2s(exportSettings, doc, xmlNode, nameof(FromPoints), FromPoints);
        if (ToPoints != null) XmlHelper.exportDVec2s(exportSettings, doc, xmlNode, nameof(ToPoints), ToPoints);
        XmlHelper.exportValue(exportSettings, doc, xmlNode, nameof(PreferForward), PreferForward);
        XmlHelper.exportValue(exportSettings, doc, xmlNode, nameof(PointCoordTansformType), PointCoordTansformType);
        if (SpatRef != null) XmlHelper.exportValue(exportSettings, doc, xmlNode, nameof(SpatRef), SpatRef.GetSpatRefWkt());
    }

    public static CustomTransformation ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger) {
        // a layer without one is saved as an empty element
        if (!xmlNode.HasChildNodes) return null;
        // These initial values are the defaults passed by ref to the optional imports. A node with
        // no SpatRef element leaves wkt null, and the transformation is then built without a
        // spatial reference.
        bool preferForward = false;
        PointCoordTansformType type = PointCoordTansformType.Automatic;
        string wkt = null;
        XmlHelper.importOptionalValue(importSettings, xmlNode, nameof(PreferForward), ref preferForward, errorLogger);
        XmlHelper.importOptionalValue(importSettings, xmlNode, nameof(PointCoordTansformType), ref type, errorLogger);
        XmlHelper.importOptionalValue(importSettings, xmlNode, nameof(SpatRef), ref wkt, errorLogger);
        return new CustomTransformation(
            XmlHelper.importDVec2s(importSettings, xmlNode, nameof(EnteredFromPoints), errorLogger),
            XmlHelper.importDVec2s(importSettings, xmlNode, nameof(EnteredToPoints), errorLogger),
            XmlHelper.importDVec2s(importSettings, xmlNode, nameof(FromPoints), errorLogger),
            XmlHelper.importDVec2s(importSettings, xmlNode, nameof(ToPoints), errorLogger),
            preferForward, wkt == null ? null : SpatRefHelpers.CreateFromWkt(wkt), type);
    }
}
