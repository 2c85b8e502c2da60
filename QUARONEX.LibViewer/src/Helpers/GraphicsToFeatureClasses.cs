/*
 * Saves drawn graphics layers as feature tables, either as named tables inside one GeoPackage or
 * as separate shapefiles in a folder. AddGraphicLayer picks a branch by the layer's runtime type.
 * The first layer of each kind asks GetPathAndTableFilePath where its table goes, creates that
 * table with the layer's spatial reference and starts editing. Every layer of that kind, this one
 * included, then gets a new feature with its geometry and attributes. The open tables live in
 * fields across calls, so the caller must finish with Dispose(ProcessInfo) to commit edits and
 * release them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Helpers
{
   /// <summary>
   /// Writes drawn graphics layers into one feature table per graphic kind, creating each table
   /// lazily on the first layer of that kind and keeping all tables open for editing until Dispose.
   /// </summary>
   public class GraphicsToFeatureClasses
   {
      /// <summary>
      /// When gpkg is true this is the GeoPackage path passed to the loader as is; otherwise it is
      /// the folder that each .shp file name is combined with.
      /// </summary>
      readonly string path;
      /// <summary>
      /// Prefix for every table or file name. For example, name "Site" gives "Site_PointGraphics"
      /// in a GeoPackage, or "Site_PointGraphics.shp" as a shapefile.
      /// </summary>
      readonly string name;
      /// <summary>
      /// Chooses the output form for every table this instance creates; it cannot change after
      /// construction.
      /// </summary>
      readonly bool gpkg;

      /// <summary>
      /// Each table field stays null until the first layer of its kind arrives, and the
      /// null-conditional calls in Dispose rely on that to skip kinds that never appeared.
      /// </summary>
      private FeatureTable points;
      /// <summary>
      /// Shared by PolylineLayer, FlightLineLayer and SightLineLayer, so all three kinds end up in
      /// one line table.
      /// </summary>
      private FeatureTable polylines;
      private FeatureTable polygons;
      private FeatureTable labels;
      private FeatureTable images;
      private FeatureTable multimedias;
      private FeatureTable aois;
      private FeatureTable rectangles;
      private FeatureTable ellipses;
      private FeatureTable models3D;

      /// <summary>
      /// Only stores the settings; no file or table is touched until the first AddGraphicLayer
      /// call.
      /// </summary>
      public GraphicsToFeatureClasses(string path, string name, bool gpkg)
      {
         this.path = path;
         this.name = name;
         this.gpkg = gpkg;
      }

      /// <summary>
      /// For a GeoPackage the first item is the package path and the second the table name inside
      /// it; for shapefiles the first item is the full .shp path and the second is null.
      /// </summary>
      public (string folderOrFilePath, string tableFileNameOrPath) GetPathAndTableFilePath(GraphicsElementLayer layer)
      {
         // Subclasses must be tested before their base types, so this order must match the order
         // in AddGraphicLayer; a layer type not listed throws NotSupportedException.
         if (layer is MultimediaLayer)
         {
            // Example: path "out.gpkg" and name "A" give ("out.gpkg", "A_MultimediaGraphics");
            // with gpkg false and folder "out", the first item is "out" combined with
            // "A_MultimediaGraphics.shp".
            if (gpkg)
               return (path, name + "_MultimediaGraphics");
            else
               return (Path.Combine(path, name + "_MultimediaGraphics.shp"), null);
         }
         else if (layer is ModelLayer)
         {
            if (gpkg)
               return (path, name + "_ModelGraphics");
            else
               return (Path.Combine(path, name + "_ModelGraphics.shp"), null);
         }
         else if (layer is GraphicsImageLayer)
         {
            if (gpkg)
               return (path, name + "_ImageGraphics");
            else
               return (Path.Combine(path, name + "_ImageGraphics.shp"), null);
         }
         else if (layer is TextLayer)
         {
            if (gpkg)
               return (path, name + "_TextGraphics");
            else
               return (Path.Combine(path, name + "_TextGraphics.shp"), null);
         }
         else if (layer is EllipseLayer)
         {
            if (gpkg)
               return (path, name + "_EllipseGraphics");
            else
               return (Path.Combine(path, name + "_EllipseGraphics.shp"), null);
         }
         else if (layer is PolygonLayer)
         {
            if (gpkg)
               return (path, name + "_PolygonGraphics");
            else
               return (Path.Combine(path, name + "_PolygonGraphics.shp"), null);
         }
         else if (layer is PolylineLayer || layer is FlightLineLayer || layer is SightLineLayer)
         {
            // The three line layer kinds resolve to the same "_LineGraphics" name, which is what
            // lets them share the polylines table.
            if (gpkg)
               return (path, name + "_LineGraphics");
            else
               return (Path.Combine(path, name + "_LineGraphics.shp"), null);
         }
         else if (layer is AoiLayer)
         {
            if (gpkg)
               return (path, name + "_AOIGraphics");
            else
               return (Path.Combine(path, name + "_AOIGraphics.shp"), null);
         }
         else if (layer is RectangleLayer)
         {
            if (gpkg)
               return (path, name + "_RectangleGraphics");
            else
               return (Path.Combine(path, name + "_RectangleGraphics.shp"), null);
         }
         else if (layer is PointLayer)
         {
            if (gpkg)
               return (path, name + "_PointGraphics");
            else
               return (Path.Combine(path, name + "_PointGraphics.shp"), null);
         }

         // AddGraphicLayer has no final else branch, so a layer of an unlisted type writes nothing
         // there and never reaches this throw through it.
         throw new NotSupportedException();
      }

      /// <summary>
      /// Appends one feature for the layer to the table of its kind. Calling it twice with the same
      /// layer writes two features.
      /// </summary>
      public void AddGraphicLayer(GraphicsElementLayer layer)
      {
         // Each branch binds a typed variable only where it reads kind-specific members such as
         // URL or ModelFile; the other branches use the base-typed layer.
         if (layer is MultimediaLayer multimediaLayer)
         {
            // The table is created only once; later multimedia layers append to the same table,
            // which uses the spatial reference of the first layer.
            if (multimedias is null)
            {
               // The column list is built only inside the creation block, so the schema is fixed
               // by the first call for each kind.
               var columns = new List<DataColumn>();
               // Text fields are created with length 254, so longer names or URLs must fit that
               // limit.
               columns.Add(DataTableHelpers.CreateColumn("Name", typeof(string), null, true, 254));
               columns.Add(DataTableHelpers.CreateColumn("URL", typeof(string), null, true, 254));

               var (folderOrFilePath, tableFileNameOrPath) = GetPathAndTableFilePath(multimediaLayer);
               // The loader's out result is discarded. Point tables pass false as the second
               // argument to CreateNew, while polygon and line tables pass true.
               multimedias = FeatureTableLoader.CreateLoader(folderOrFilePath, tableFileNameOrPath).CreateNew(GeometryType.Point, false, columns,
                  multimediaLayer.Main.SpatialReference, null, out _, new FeatureTableCreationOptions(true));
               // Editing must be started before CreateAndAttachNewFeature is used below, and it
               // stays open until Dispose stops it.
               multimedias.StartEditing();
            }

            // Each call creates and attaches exactly one new feature row, whose geometry and
            // attribute values are then filled in.
            var mr = multimedias.CreateAndAttachNewFeature();
            // Multimedia, model and point layers are stored as a single point at the upper-left
            // corner of the layer extent.
            mr.Geometry = new DPoint(multimediaLayer.Geometry.Extent.UpperLeft, multimediaLayer.Main.SpatialReference);
            // Values are written by column name, so each key must match a column created above for
            // this table.
            mr["Name"] = multimediaLayer.Name;
            mr["URL"] = multimediaLayer.URL;
         }
         else if (layer is ModelLayer modelLayer)
         {
            // The model table has the richest schema: two text columns and eight numeric ones.
            if (models3D is null)
            {
               var columns = new List<DataColumn>();
               columns.Add(DataTableHelpers.CreateColumn("Name", typeof(string), null, true, 254));
               columns.Add(DataTableHelpers.CreateColumn("File", typeof(string), null, true, 254));
               // Numeric columns are given a default of 0.
               columns.Add(DataTableHelpers.CreateColumn("Height", typeof(double), 0, true));
               columns.Add(DataTableHelpers.CreateColumn("Rel2Gr", typeof(double), 0, true));
               columns.Add(DataTableHelpers.CreateColumn("Heading", typeof(double), 0, true));
               columns.Add(DataTableHelpers.CreateColumn("Tilt", typeof(double), 0, true));
               columns.Add(DataTableHelpers.CreateColumn("Roll", typeof(double), 0, true));
               columns.Add(DataTableHelpers.CreateColumn("ScaleX", typeof(double), 0, true));
               columns.Add(DataTableHelpers.CreateColumn("ScaleY", typeof(double), 0, true));
               columns.Add(DataTableHelpers.CreateColumn("ScaleZ", typeof(double), 0, true));

               // The table name comes from the layer's type, so a ModelLayer always lands in the
               // model table here.
               var (folderOrFilePath, tableFileNameOrPath) = GetPathAndTableFilePath(layer);
               // The base-typed layer is passed here; it is the same object as modelLayer, so the
               // same path and spatial reference result.
               models3D = FeatureTableLoader.CreateLoader(folderOrFilePath, tableFileNameOrPath).CreateNew(GeometryType.Point, false, columns,
                  layer.Main.SpatialReference, null, out _, new FeatureTableCreationOptions(true));
               models3D.StartEditing();
            }

            var r = models3D.CreateAndAttachNewFeature();
            // Only the extent's upper-left corner is kept, so any size or shape of the model's
            // footprint is not stored in this table.
            r.Geometry = new DPoint(layer.Geometry.Extent.UpperLeft, layer.Main.SpatialReference);
            r["Name"] = layer.Name;
            r["File"] = modelLayer.ModelFile;
            // Height, the three angles and the three scales are copied unchanged into double
            // columns.
            r["Height"] = modelLayer.Height;
            // Stored as 1 or 0 because the column is a double, not a boolean.
            r["Rel2Gr"] = modelLayer.RelativeHeights ? 1d : 0d;
            r["Heading"] = modelLayer.ModelHeading;
            r["Tilt"] = modelLayer.ModelTilt;
            r["Roll"] = modelLayer.ModelRoll;
            r["ScaleX"] = modelLayer.ScaleX;
            r["ScaleY"] = modelLayer.ScaleY;
            r["ScaleZ"] = modelLayer.ScaleZ;
         }
         else if (layer is GraphicsImageLayer imageLayer)
         {
            // Images use a Polygon table because their extent is stored, not a single point.
            if (images is null)
            {
               var columns = new List<DataColumn>();
               columns.Add(DataTableHelpers.CreateColumn("Name", typeof(string), null, true, 254));
               columns.Add(DataTableHelpers.CreateColumn("FilePath", typeof(string), null, true, 254));

               var (folderOrFilePath, tableFileNameOrPath) = GetPathAndTableFilePath(layer);
               // Created with the image layer's spatial reference; later image layers in another
               // reference are still written into this table.
               images = FeatureTableLoader.CreateLoader(folderOrFilePath, tableFileNameOrPath).CreateNew(GeometryType.Polygon, true, columns,
                  imageLayer.Main.SpatialReference, null, out _, new FeatureTableCreationOptions(true));
               images.StartEditing();
            }

            var r = images.CreateAndAttachNewFeature();
            // Layers without geometry still get a feature with attributes but no shape; the
            // envelope is saved as a rectangle polygon.
            if (imageLayer.Geometry is not null)
               r.Geometry = new DMultiPolygon(imageLayer.Geometry.Extent, imageLayer.Main.SpatialReference);
            // Name and FilePath are written even when the geometry was skipped above.
            r["Name"] = imageLayer.Name;
            r["FilePath"] = imageLayer.FilePath;
         }
         else if (layer is TextLayer textLayer)
         {
            // Text layers go to the labels table, which is a Point table with an added Text
            // column.
            if (labels is null)
            {
               var columns = new List<DataColumn>();
               columns.Add(DataTableHelpers.CreateColumn("Name", typeof(string), null, true, 254));
               columns.Add(DataTableHelpers.CreateColumn("Text", typeof(string), null, true, 254));

               var (folderOrFilePath, tableFileNameOrPath) = GetPathAndTableFilePath(layer);
               // The table's geometry type is Point, so this relies on a text layer's geometry
               // being a point.
               labels = FeatureTableLoader.CreateLoader(folderOrFilePath, tableFileNameOrPath).CreateNew(GeometryType.Point, false, columns,
                  layer.Main.SpatialReference, null, out _, new FeatureTableCreationOptions(true));
               labels.StartEditing();
            }

            var r = labels.CreateAndAttachNewFeature();
            // Labels keep the layer geometry as it is, unlike points, which are rebuilt from the
            // extent.
            r.Geometry = layer.Geometry;
            r["Name"] = layer.Name;
            // Text goes into a column with a length of 254.
            r["Text"] = textLayer.Text;
         }
         else if (layer is EllipseLayer)
         {
            // Ellipses are stored as polygons in their own table, apart from rectangles and AOIs.
            if (ellipses is null)
            {
               var columns = new List<DataColumn>();
               columns.Add(DataTableHelpers.CreateColumn("Name", typeof(string), null, true, 254));

               var (folderOrFilePath, tableFileNameOrPath) = GetPathAndTableFilePath(layer);
               ellipses = FeatureTableLoader.CreateLoader(folderOrFilePath, tableFileNameOrPath).CreateNew(GeometryType.Polygon, true, columns,
                  layer.Main.SpatialReference, null, out _, new FeatureTableCreationOptions(true));
               ellipses.StartEditing();
            }

            // As with images, a feature is created before the geometry check, so a layer without
            // geometry still leaves a row that has only a name.
            var r = ellipses.CreateAndAttachNewFeature();
            // CreateEllipse builds the stored shape from the layer's geometry taken as a
            // DEnvelope, rather than from its Extent as the rectangle-style branches do.
            if (layer.Geometry is not null)
               r.Geometry = GeometryHelpers.CreateEllipse(layer.Geometry as DEnvelope, 91);
            r["Name"] = layer.Name;
         }
         else if (layer is PolygonLayer)
         {
            // PolygonLayer is tested after EllipseLayer, following the same branch order as
            // GetPathAndTableFilePath.
            if (polygons is null)
            {
               var columns = new List<DataColumn>();
               columns.Add(DataTableHelpers.CreateColumn("Name", typeof(string), null, true, 254));

               var (folderOrFilePath, tableFileNameOrPath) = GetPathAndTableFilePath(layer);
               polygons = FeatureTableLoader.CreateLoader(folderOrFilePath, tableFileNameOrPath).CreateNew(GeometryType.Polygon, true, columns,
                  layer.Main.SpatialReference, null, out _, new FeatureTableCreationOptions(true));
               polygons.StartEditing();
            }

            // Unlike the image, AOI and rectangle branches, there is no null check here; the
            // geometry is passed straight to GetValid.
            var r = polygons.CreateAndAttachNewFeature();
            // The geometry is made valid first, and only polygon parts are kept, so a polygon
            // table never receives other geometry types.
            r.Geometry = DGeometry.GetPolygonComponents(layer.Geometry.GetValid());
            r["Name"] = layer.Name;
         }
         else if (layer is PolylineLayer || layer is FlightLineLayer || layer is SightLineLayer)
         {
            // The first line layer of any of the three kinds decides the spatial reference of the
            // shared line table.
            if (polylines is null)
            {
               var columns = new List<DataColumn>();
               columns.Add(DataTableHelpers.CreateColumn("Name", typeof(string), null, true, 254));

               var (folderOrFilePath, tableFileNameOrPath) = GetPathAndTableFilePath(layer);
               polylines = FeatureTableLoader.CreateLoader(folderOrFilePath, tableFileNameOrPath).CreateNew(GeometryType.Polyline, true, columns,
                  layer.Main.SpatialReference, null, out _, new FeatureTableCreationOptions(true));
               polylines.StartEditing();
            }

            var r = polylines.CreateAndAttachNewFeature();
            // Only line parts of the validated geometry are kept, matching the PolylineZ table
            // type.
            r.Geometry = DGeometry.GetLineComponents(layer.Geometry.GetValid());
            // Only Name is stored, so nothing in the row records which of the three line kinds it
            // came from.
            r["Name"] = layer.Name;
         }
         else if (layer is AoiLayer)
         {
            // AOIs, rectangles and images all store only the bounding rectangle of the layer, so
            // any rotation or finer shape is lost.
            if (aois is null)
            {
               var columns = new List<DataColumn>();
               columns.Add(DataTableHelpers.CreateColumn("Name", typeof(string), null, true, 254));

               var (folderOrFilePath, tableFileNameOrPath) = GetPathAndTableFilePath(layer);
               aois = FeatureTableLoader.CreateLoader(folderOrFilePath, tableFileNameOrPath).CreateNew(GeometryType.Polygon, true, columns,
                  layer.Main.SpatialReference, null, out _, new FeatureTableCreationOptions(true));
               aois.StartEditing();
            }

            // A feature is added even when the layer has no geometry; only the Name is set in that
            // case.
            var r = aois.CreateAndAttachNewFeature();
            if (layer.Geometry is not null)
               r.Geometry = new DMultiPolygon(layer.Geometry.Extent, layer.Main.SpatialReference);
            r["Name"] = layer.Name;
         }
         else if (layer is RectangleLayer)
         {
            // Rectangles get a table separate from AOIs even though both write the same extent
            // polygon and the same Name column.
            if (rectangles is null)
            {
               var columns = new List<DataColumn>();
               columns.Add(DataTableHelpers.CreateColumn("Name", typeof(string), null, true, 254));

               var (folderOrFilePath, tableFileNameOrPath) = GetPathAndTableFilePath(layer);
               rectangles = FeatureTableLoader.CreateLoader(folderOrFilePath, tableFileNameOrPath).CreateNew(GeometryType.Polygon, true, columns,
                  layer.Main.SpatialReference, null, out _, new FeatureTableCreationOptions(true));
               rectangles.StartEditing();
            }

            // Same pattern as the AOI branch: the extent becomes a rectangle polygon in the
            // layer's spatial reference.
            var r = rectangles.CreateAndAttachNewFeature();
            if (layer.Geometry is not null)
               r.Geometry = new DMultiPolygon(layer.Geometry.Extent, layer.Main.SpatialReference);
            r["Name"] = layer.Name;
         }
         else if (layer is PointLayer pointLayer)
         {
            // PointLayer is tested last, after every other listed kind.
            if (points is null)
            {
               var columns = new List<DataColumn>();
               columns.Add(DataTableHelpers.CreateColumn("Name", typeof(string), null, true, 254));

               var (folderOrFilePath, tableFileNameOrPath) = GetPathAndTableFilePath(layer);
               points = FeatureTableLoader.CreateLoader(folderOrFilePath, tableFileNameOrPath).CreateNew(GeometryType.Point, false, columns,
                  layer.Main.SpatialReference, null, out _, new FeatureTableCreationOptions(true));
               points.StartEditing();
            }

            var r = points.CreateAndAttachNewFeature();
            // As in the multimedia and model branches, the point is rebuilt from the extent's
            // upper-left corner in the layer's spatial reference.
            r.Geometry = new DPoint(pointLayer.Geometry.Extent.UpperLeft, pointLayer.Main.SpatialReference);
            r["Name"] = layer.Name;
         }
      }

      /// <summary>
      /// All editing sessions are stopped before any table is disposed, so each table commits its
      /// edits while it is still open.
      /// </summary>
      public void Dispose(ProcessInfo processInfo)
      {
         // The class does not implement IDisposable, so a using statement cannot call this method;
         // the caller must call it explicitly, and the same ProcessInfo is passed to every
         // StopEditing.
         points?.StopEditing(processInfo);
         polylines?.StopEditing(processInfo);
         polygons?.StopEditing(processInfo);
         labels?.StopEditing(processInfo);
         images?.StopEditing(processInfo);
         multimedias?.StopEditing(processInfo);
         aois?.StopEditing(processInfo);
         rectangles?.StopEditing(processInfo);
         ellipses?.StopEditing(processInfo);
         models3D?.StopEditing(processInfo);

         // The fields are not set back to null after disposal, so this instance should not be used
         // for further AddGraphicLayer calls.
         points?.Dispose();
         polylines?.Dispose();
         polygons?.Dispose();
         labels?.Dispose();
         images?.Dispose();
         multimedias?.Dispose();
         aois?.Dispose();
         rectangles?.Dispose();
         ellipses?.Dispose();
         models3D?.Dispose();
      }
   }
}
