/*
 * Holds a stored 3D viewer camera, made of a location with its spatial reference, a direction and
 * a move speed, and pairs it with an extent. Both can be reprojected and round-tripped through
 * XML. Stored3DViewerExtentAndPosition.SetSpatRef projects the extent with a transform built from
 * the position's old spatial reference before delegating to the position. Export wraps the
 * position's Stored3DViewerLocation element and an Extent in one element. Import reads that same
 * layout back and yields null if a piece is missing.
 */
namespace QUARONEX.LibViewer.Layer
{
   using System.Xml;
   using QUARONEX.LibGo.CoordinateSystems;
   using QUARONEX.LibGo.Vector;
   using QUARONEX.LibGo.Vector.Helpers;
   using QUARONEX.LibGo.Xml;
   using QUARONEX.LibViewer.Helpers;

   public class Stored3DViewerPosition
   {
      #region Members

      /// <summary>
      /// Carries its own spatial reference, which SetSpatRef uses as the source.
      /// </summary>
      public DPoint Location;
      /// <summary>
      /// Has no spatial reference of its own; its length is preserved across reprojection.
      /// </summary>
      public DVector3 Direction;
      public float MoveSpeed;

      #endregion

      #region CTORs

      public Stored3DViewerPosition(DVector3 location, DVector3 direction, ISpatRef spatRef, float moveSpeed)
      {
         this.Location = new DPoint(location, spatRef);
         this.Direction = direction;
         this.MoveSpeed = moveSpeed;
      }

      #endregion

      /// <summary>
      /// Re-projects the location into newSpatRef; the direction follows as the re-projected step
      /// from the location to a point a little way along it, kept at its length.
      /// </summary>
      public void SetSpatRef(ISpatRef newSpatRef)
      {
         using (var transform = SpatRefHelpers.GetReprojectionTransform(this.Location.SpatRef, newSpatRef))
         {
            double length = this.Direction.Length();
            DVector3 location = transform.Transform3D(this.Location.Vec3);
            // A zero-length direction is left unchanged, which also avoids dividing by zero.
            if (length > 0)
            {
               // The offset Direction times step always has length 1e-3: for a direction of length
               // 2, step is 0.0005, and the sampled point lies 0.001 units ahead.
               double step = 1e-3 / length;
               DVector3 ahead = transform.Transform3D(this.Location.Vec3 + this.Direction * new DVector3(step, step, step));
               DVector3 direction = ahead - location;
               double newLength = direction.Length();
               // Scales back to the old length: if the reprojected offset has length 0.05 and the
               // old length was 2, each component is multiplied by 40.
               if (newLength > 0)
                  this.Direction = direction * new DVector3(length / newLength, length / newLength, length / newLength);
            }
            // Replaced last, because the steps above read the old Location.Vec3.
            this.Location = new DPoint(location, newSpatRef);
         }
      }

      #region Export/Import XML methods

      /// <summary>
      /// Returns null when GetExportGeometry does not yield a DPoint. Only the location may be
      /// transformed; Direction and MoveSpeed are written as stored.
      /// </summary>
      public XmlNode ExportToXml(LayerExportImportSettings exportSettings, XmlDocument XmlDoc, bool transformToDefaultSpatRef)
      {
         XmlNode rootNode = null;
         ISpatRef spatRef;
         if (KmlExport.GetExportGeometry(exportSettings, this.Location, transformToDefaultSpatRef, out spatRef) is DPoint location)
         {
            rootNode = XmlDoc.CreateElement("Stored3DViewerLocation");

            // SpatialReference is written only when the export returned one; on import its absence
            // falls back to DefaultSpatRef.
            if (spatRef != null)
               XmlHelper.exportValue(exportSettings, XmlDoc, rootNode, "SpatialReference", spatRef.GetSpatRefWkt());
            XmlHelper.exportDVec3(exportSettings, XmlDoc, rootNode, "Location", location.Vec3);
            XmlHelper.exportDVec3(exportSettings, XmlDoc, rootNode, "Direction", Direction);
            XmlHelper.exportValue(exportSettings, XmlDoc, rootNode, "MoveSpeed", MoveSpeed);
         }
         return rootNode;
      }

      public static Stored3DViewerPosition ImportFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
      {
         var spatRef = importSettings.DefaultSpatRef;
         string spatRefWkt = null;
         if (XmlHelper.importOptionalValue(importSettings, xmlNode, "SpatialReference", ref spatRefWkt, errorLogger))
            spatRef = SpatRefHelpers.CreateFromWkt(spatRefWkt, true);
         var location = XmlHelper.importDVec3(importSettings, xmlNode, "Location", errorLogger);
         var direction = XmlHelper.importDVec3(importSettings, xmlNode, "Direction", errorLogger);
         // Used when the MoveSpeed node is absent.
         float moveSpeed = 100;
         XmlHelper.importOptionalValue(importSettings, xmlNode, "MoveSpeed", ref moveSpeed, errorLogger);

         return new Stored3DViewerPosition(location, direction, spatRef, moveSpeed);
      }

      #endregion
   }

   public class Stored3DViewerExtentAndPosition
   {
      #region Members

      public Stored3DViewerPosition Position;

      public Extent Extent;

      #endregion

      #region CTORs

      public Stored3DViewerExtentAndPosition(Stored3DViewerPosition position, Extent extent)
      {
         this.Position = position;
         this.Extent = extent;
      }

      #endregion

      #region reprojecting position and extent

      /// <summary>
      /// Does nothing when the references are equal or cannot be transformed. The transform is
      /// built from the old location reference before Position.SetSpatRef replaces it, so the
      /// extent is projected from the right source.
      /// </summary>
      public void SetSpatRef(ISpatRef newSpatRef)
      {
         if (!SpatRefHelpers.IsEqualOrCannotTransform(newSpatRef, this.Position.Location.SpatRef))
         {
            using (var transform = SpatRefHelpers.GetReprojectionTransform(this.Position.Location.SpatRef, newSpatRef))
            {
               this.Position.SetSpatRef(newSpatRef);
               this.Extent = GeometryHelpers.ProjectExtent(this.Extent, transform, double.NaN);
            }
         }
      }

      #endregion

      #region Export/Import XML methods

      /// <summary>
      /// Returns null when the position yields no element, so an extent is never written on its
      /// own.
      /// </summary>
      public XmlNode ExportToXml(LayerExportImportSettings exportSettings, XmlDocument XmlDoc, bool transformToDefaultSpatRef)
      {
         XmlNode xmlNode = this.Position.ExportToXml(exportSettings, XmlDoc, transformToDefaultSpatRef);

         if (xmlNode != null)
         {
            var rootNode = XmlDoc.CreateElement("Stored3DViewerExtentAndPosition");
            rootNode.AppendChild(xmlNode);

            var extent = this.Extent;
            // The extent is reprojected to the default reference only when asked and when the two
            // references differ and can be transformed; otherwise it is written as stored.
            if (transformToDefaultSpatRef && !SpatRefHelpers.IsEqualOrCannotTransform(exportSettings.DefaultSpatRef, this.Position.Location.SpatRef))
            {
               using (var transform = SpatRefHelpers.GetReprojectionTransform(this.Position.Location.SpatRef, exportSettings.DefaultSpatRef))
                  extent = GeometryHelpers.ProjectExtent(extent, transform, double.NaN);
            }
            XmlHelper.exportDEnvelope(exportSettings, XmlDoc, rootNode, "Extent", new DEnvelope(extent, null));
            return rootNode;
         }
         return null;
      }

      public static Stored3DViewerExtentAndPosition ImportFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
      {
         // Both lookups use relative names, so they match direct children of xmlNode, the layout
         // ExportToXml builds.
         XmlNode positionNode = xmlNode.SelectSingleNode("Stored3DViewerLocation");
         if (positionNode != null)
         {
            Stored3DViewerPosition position = Stored3DViewerPosition.ImportFromXml(importSettings, positionNode, errorLogger);
            if (position != null)
            {

               XmlNode extentNode = xmlNode.SelectSingleNode("Extent");
               if (extentNode != null)
               {
                  var bbox = XmlHelper.importDEnvelope(importSettings, extentNode, errorLogger);
                  // Any missing location, extent node or envelope makes the whole import return
                  // null.
                  if (bbox != null)
                  {
                     return new Stored3DViewerExtentAndPosition(position, bbox.Extent);
                  }
               }
            }
         }
         return null;
      }

      #endregion


   }
}
