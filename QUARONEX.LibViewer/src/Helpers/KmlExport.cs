/*
 * Builds a KML document in memory and writes it to disk, adding shared Style elements and geometry
 * elements under one Document node. The constructor creates the kml and Document elements and
 * works out a sibling folder for icon images. The style methods append Style elements whose ids
 * come from one shared counter and return those ids to the caller. The static helpers either
 * reproject a geometry to the default spatial reference or keep it and emit its WKT, then write
 * Location, LatLonBox or coordinate elements. Save must be called last, because every other member
 * only changes the in-memory document.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibViewer.Helpers
{
	public class KmlExport
	{
		public readonly XmlDocument xmlDoc;
		public readonly XmlNode docNode;
		public readonly LayerExportImportSettings ExportSettings;
		public readonly string KmlNs = "http://www.opengis.net/kml/2.2";
		/// <summary>
		/// Maps each point symbol already exported to its style id, so a repeated symbol reuses one
		/// Style element and one PNG.
		/// </summary>
		private readonly Dictionary<MultiPointSymbol, string> savedIconStyles = [];
		public readonly string FilePath;
		public readonly string Directory;
		private readonly string iconDirectory;
		private readonly string relativeIconDirectory;
		/// <summary>
		/// Shared by every style method, so ids stay unique within one export (Style0, Style1,
		/// ...).
		/// </summary>
		private int styleCount;

		public KmlExport(string name, string filePath, MapViewerManager mapViewerManager, ISpatRef defaultSpatRef, bool exportApplicationAndVersion = true)
		{
			FilePath = filePath;
			Directory = System.IO.Path.GetDirectoryName(filePath);
			ExportSettings = new LayerExportImportSettings(mapViewerManager, Directory, false, true, false)
			{
				DefaultSpatRef = defaultSpatRef,
				TargetSpatRef = null
			}; // for LibViewer: disable Spatref exporting and instead provide correct LatLon coordinates always

			xmlDoc = XmlHelper.CreateEmptyDoc();
			var kmlNode = XmlHelper.createNode(xmlDoc, xmlDoc, "kml", KmlNs);
			docNode = XmlHelper.createNode(xmlDoc, kmlNode, "Document", KmlNs);
			docNode = xmlDoc.GetElementsByTagName("Document")[0];
			XmlHelper.exportValue(ExportSettings, xmlDoc, docNode, "name", KmlNs, name);
			XmlHelper.exportAttribute(ExportSettings, xmlDoc, docNode, "id", name);
			if(exportApplicationAndVersion)
			{
				ExportSettings.ExportApplicationAndVersion(xmlDoc, docNode, "LibViewerApplication", "LibViewerVersion", "LibViewerInfoVersion", "LibGoVersion", "MinLibGoVersion");
			}
			// For a file path ending in "city.kml" this gives "city_Icons", which becomes the href
			// prefix; iconDirectory is that folder next to the KML file.
			relativeIconDirectory = System.IO.Path.GetFileNameWithoutExtension(filePath) + "_Icons";
			iconDirectory = Directory + @"\" + relativeIconDirectory;
		}

		/// <summary>
		/// Post-increment, so the first call returns "Style0" and the counter then holds 1.
		/// </summary>
		public string GetNewStyleName() => "Style" + (styleCount++).ToString();

		public void Save() => xmlDoc.Save(FilePath);

		/// <summary>
		/// Returns null for a missing or empty point symbol and no Style is written; otherwise
		/// returns the id of a Style whose Icon points at a PNG under the icon folder.
		/// </summary>
		public string ExportIcon(Symbology Symbology)
		{
			if(Symbology.PointSymbol is null || Symbology.PointSymbol.IsEmpty)
				return null;

			// A cache hit returns the earlier id without writing a second Style or PNG.
			if(savedIconStyles.TryGetValue(Symbology.PointSymbol, out var id))
				return id;

			// The icon folder is created only once a symbol actually needs an image.
			if(!System.IO.Directory.Exists(iconDirectory))
			{
				System.IO.Directory.CreateDirectory(iconDirectory);
			}

			id = GetNewStyleName();
			// Skips any name whose PNG already exists in the folder, so images from an earlier
			// export are not overwritten; each skipped name still uses up a counter value.
			while(System.IO.File.Exists(iconDirectory + @"\" + id + ".png"))
			{
				id = GetNewStyleName();
			}
			// The Style, IconStyle and Icon nodes are added before rendering, so when no GDI
			// symbol is produced the Style still exists, with an Icon that has no href.
			XmlNode styleNode = XmlHelper.createNode(xmlDoc, docNode, "Style", KmlNs);
			XmlHelper.exportAttribute(ExportSettings, xmlDoc, styleNode, "id", id);
			XmlNode iconStyleNode = XmlHelper.createNode(xmlDoc, styleNode, "IconStyle", KmlNs);
			XmlNode iconNode = XmlHelper.createNode(xmlDoc, iconStyleNode, "Icon", KmlNs);
			SymbolCacheInstance symbolCacheInstance = SymbolCacheInstance.DefaultSymbolCacheInstance;
			GdiMultiPointSymbol gdiSym = Symbology.PointSymbol.GetGdiMultiPointSymbol(new SymbolSettings(symbolCacheInstance, Symbology.SymbolScale * 96), 0);
			if(gdiSym is not null)
			{
				// The bitmap is square with twice the symbol border as its side, e.g. a border of
				// 12 gives a 24 by 24 image.
				int size = 2 * gdiSym.MaxPointSymbolBorder;
				Image image = new Bitmap(size, size);
				var gfx = Graphics.FromImage(image);
				// Clearing to transparent keeps the area around the symbol see-through in the PNG.
				gfx.Clear(Color.Transparent);
				Symbology.PointSymbol.DrawPreview(symbolCacheInstance, gfx, new Rectangle(0, 0, size, size), 96, 0f);
				// The Graphics object is disposed before saving, so the drawing is complete when
				// the image is written.
				gfx.Dispose();
				image.Save(iconDirectory + @"\" + id + ".png", ImageFormat.Png);

				XmlHelper.exportValue(ExportSettings, xmlDoc, iconNode, "href", KmlNs, relativeIconDirectory + @"\" + id + ".png");
			}
			// A hotSpot of 0.5 by 0.5 in fractions anchors the centre of the icon on the placemark
			// position.
			XmlNode hotSpotNode = XmlHelper.createNode(xmlDoc, iconStyleNode, "hotSpot", KmlNs);
			XmlHelper.exportAttribute(ExportSettings, xmlDoc, hotSpotNode, "x", 0.5);
			XmlHelper.exportAttribute(ExportSettings, xmlDoc, hotSpotNode, "y", 0.5);
			XmlHelper.exportAttribute(ExportSettings, xmlDoc, hotSpotNode, "xunits", "fraction");
			XmlHelper.exportAttribute(ExportSettings, xmlDoc, hotSpotNode, "yunits", "fraction");

			// Cached even when no image was drawn, so later calls for this symbol return the same
			// image-less style.
			savedIconStyles.Add(Symbology.PointSymbol, id);
			return id;
		}

		/// <summary>
		/// Not cached: each call adds a new Style with an empty Icon and a LabelStyle carrying the
		/// label font colour.
		/// </summary>
		public string ExportLabelStyle(Symbology Symbology)
		{
			string id = GetNewStyleName();

			XmlNode styleNode = XmlHelper.createNode(xmlDoc, docNode, "Style", KmlNs);
			XmlHelper.exportAttribute(ExportSettings, xmlDoc, styleNode, "id", id);
			XmlNode iconStyleNode = XmlHelper.createNode(xmlDoc, styleNode, "IconStyle", KmlNs);
			XmlHelper.createNode(xmlDoc, iconStyleNode, "Icon", KmlNs);
			XmlNode labelStyleNode = XmlHelper.createNode(xmlDoc, styleNode, "LabelStyle", KmlNs);
			XmlHelper.exportValue(ExportSettings, xmlDoc, labelStyleNode, "color", KmlNs, ColorToHexString(Symbology.Labeling.FontColor));
			return id;
		}

		public string ExportPolylineStyle(Symbology Symbology)
		{
			string id = GetNewStyleName();

			XmlNode styleNode = XmlHelper.createNode(xmlDoc, docNode, "Style", KmlNs);
			XmlHelper.exportAttribute(ExportSettings, xmlDoc, styleNode, "id", id);
			// Only the first pen is used; any further pens in the symbology do not reach the KML.
			SinglePen pen = Symbology.LinePen[0];
			XmlNode lineStyleNode = XmlHelper.createNode(xmlDoc, styleNode, "LineStyle", KmlNs);
			XmlHelper.exportValue(ExportSettings, xmlDoc, lineStyleNode, "color", KmlNs, ColorToHexString(pen.Color));
			XmlHelper.exportValue(ExportSettings, xmlDoc, lineStyleNode, "width", KmlNs, pen.Width);
			return id;
		}

		public string ExportPolygonStyle(Symbology Symbology)
		{
			string id = GetNewStyleName();

			XmlNode styleNode = XmlHelper.createNode(xmlDoc, docNode, "Style", KmlNs);
			XmlHelper.exportAttribute(ExportSettings, xmlDoc, styleNode, "id", id);
			SinglePen pen = Symbology.LinePen[0];
			XmlNode lineStyleNode = XmlHelper.createNode(xmlDoc, styleNode, "LineStyle", KmlNs);
			XmlHelper.exportValue(ExportSettings, xmlDoc, lineStyleNode, "color", KmlNs, ColorToHexString(pen.Color));
			XmlHelper.exportValue(ExportSettings, xmlDoc, lineStyleNode, "width", KmlNs, pen.Width);

			XmlNode polyStyleNode = XmlHelper.createNode(xmlDoc, styleNode, "PolyStyle", KmlNs);
			// Without a fill brush, fill is set to 0, so the polygon draws only its outline.
			if(Symbology.FillBrush is not null)
			{
				XmlHelper.exportValue(ExportSettings, xmlDoc, polyStyleNode, "color", KmlNs, ColorToHexString(Symbology.FillBrush.GetMainColor()));
			}
			else
			{
				XmlHelper.exportValue(ExportSettings, xmlDoc, polyStyleNode, "fill", KmlNs, 0);
			}
			return id;
		}

		/// <summary>
		/// Writes one Location at the centre of the geometry's extent, with the given z value as
		/// altitude; a null geometry writes nothing.
		/// </summary>
		public static void ExportLatLonLocation(LayerExportImportSettings exportSettings, XmlDocument xmlDoc, XmlNode parentNode, DGeometry exportGeometry, double zCoordinate, string namespaceURI, bool transformToDefaultSpatRef)
		{
			if(exportGeometry is null)
			{
				return;
			}
			exportGeometry = GetExportGeometry(exportSettings, exportGeometry, transformToDefaultSpatRef, out var exportSpatRef);

			if(exportSpatRef is not null)
			{
				XmlHelper.exportValue(exportSettings, xmlDoc, parentNode, "SpatialReference", exportSpatRef.GetSpatRefWkt());
			}
			var extent = exportGeometry.Extent;
			// Only the extent centre is used, so a line or polygon is reduced to the middle of its
			// bounding box.
			var vec2 = extent.Center;
			XmlNode LocationNode = XmlHelper.createNode(xmlDoc, parentNode, "Location", namespaceURI);
			XmlHelper.exportValue(exportSettings, xmlDoc, LocationNode, "longitude", namespaceURI, vec2.X);
			XmlHelper.exportValue(exportSettings, xmlDoc, LocationNode, "latitude", namespaceURI, vec2.Y);
			XmlHelper.exportValue(exportSettings, xmlDoc, LocationNode, "altitude", namespaceURI, zCoordinate);
		}

		/// <summary>
		/// Writes the geometry's bounding box as north/south (max/min Y) and west/east (min/max X);
		/// a null geometry writes nothing.
		/// </summary>
		public static void ExportLatLonBox(LayerExportImportSettings exportSettings, XmlDocument xmlDoc, XmlNode parentNode, DGeometry exportGeometry, string namespaceURI, bool transformToDefaultSpatRef)
		{
			if(exportGeometry is null)
			{
				return;
			}
			exportGeometry = GetExportGeometry(exportSettings, exportGeometry, transformToDefaultSpatRef, out var exportSpatRef);

			if(exportSpatRef is not null)
			{
				XmlHelper.exportValue(exportSettings, xmlDoc, parentNode, "SpatialReference", exportSpatRef.GetSpatRefWkt());
			}
			Extent extent = exportGeometry.Extent;
			XmlNode latLonBoxNode = XmlHelper.createNode(xmlDoc, parentNode, "LatLonBox", namespaceURI);
			XmlHelper.exportValue(exportSettings, xmlDoc, latLonBoxNode, "north", namespaceURI, extent.Max.Y);
			XmlHelper.exportValue(exportSettings, xmlDoc, latLonBoxNode, "south", namespaceURI, extent.Min.Y);
			XmlHelper.exportValue(exportSettings, xmlDoc, latLonBoxNode, "west", namespaceURI, extent.Min.X);
			XmlHelper.exportValue(exportSettings, xmlDoc, latLonBoxNode, "east", namespaceURI, extent.Max.X);
		}

		public static void ExportCoordinates(ExportImportSettings exportSettings, XmlNode parentNode, string namespaceURI, ImmutableArray<DVector2> points)
		{
			// Each point becomes "x,y,0 " with round-trip formatting and the invariant culture, so
			// (7.5, 47.25) gives "7.5,47.25,0 "; z is always 0 and an empty array gives an empty
			// string.
			StringWriter latLonStringWriter = new StringWriter();
			foreach(DVector2 v in points)
			{
				latLonStringWriter.Write(v.X.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
				latLonStringWriter.Write(',');
				latLonStringWriter.Write(v.Y.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
				latLonStringWriter.Write(",0 ");
			}
			XmlHelper.exportValue(exportSettings, parentNode.OwnerDocument, parentNode, "coordinates", namespaceURI, latLonStringWriter.ToString());
		}

		/// <summary>
		/// Same format as ExportCoordinates for a single point, including the trailing space.
		/// </summary>
		public static void ExportCoordinate(ExportImportSettings exportSettings, XmlNode parentNode, string namespaceURI, DVector2 point)
		{
			StringWriter latLonStringWriter = new StringWriter();
			latLonStringWriter.Write(point.X.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
			latLonStringWriter.Write(',');
			latLonStringWriter.Write(point.Y.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
			latLonStringWriter.Write(",0 ");
			XmlHelper.exportValue(exportSettings, parentNode.OwnerDocument, parentNode, "coordinates", namespaceURI, latLonStringWriter.ToString());
		}

		/// <summary>
		/// With transformToDefaultSpatRef, the geometry is reprojected to the default spatial
		/// reference and exportSpatRef stays null; if the references are equal or cannot be
		/// transformed, it is returned unchanged. Without it, the geometry is never changed, and
		/// exportSpatRef is set only when its reference differs from the default, so callers write
		/// that WKT next to it.
		/// </summary>
		public static DGeometry GetExportGeometry(LayerExportImportSettings exportSettings, DGeometry exportGeometry, bool transformToDefaultSpatRef, out QUARONEX.LibGo.CoordinateSystems.ISpatRef exportSpatRef)
		{
			exportSpatRef = null;
			if(exportGeometry is null)
			{
				return null;
			}
			if(transformToDefaultSpatRef)
			{
				if(!QUARONEX.LibGo.CoordinateSystems.SpatRefHelpers.IsEqualOrCannotTransform(exportGeometry.SpatRef, exportSettings.DefaultSpatRef))
				{
					// The transform is disposed when this block ends, after CreateTransformed has
					// used it.
					using var transform = QUARONEX.LibGo.CoordinateSystems.SpatRefHelpers.GetReprojectionTransform(exportGeometry.SpatRef, exportSettings.DefaultSpatRef);
					exportGeometry = exportGeometry.CreateTransformed(transform);
				}
			}
			else
			{
				if(!QUARONEX.LibGo.CoordinateSystems.SpatRefHelpers.IsEqual(exportGeometry.SpatRef, exportSettings.DefaultSpatRef))
				{
					exportSpatRef = exportGeometry.SpatRef; // output spatref will explicitly be different from the kml file global spat ref (default spatial reference)
				}
			}
			return exportGeometry;
		}

		public static void ExportGeometry(LayerExportImportSettings exportSettings, XmlDocument XmlDoc, XmlNode parentNode, DGeometry exportGeometry, string xmlNS, bool transformToDefaultSpatRef = false)
		{
			if(exportGeometry is null)
			{
				return;
			}

			exportGeometry = GetExportGeometry(exportSettings, exportGeometry, transformToDefaultSpatRef, out var exportSpatialReference);

			if(exportSpatialReference is not null)
			{
				XmlHelper.exportValue(exportSettings, XmlDoc, parentNode, "SpatialReference", exportSpatialReference.GetSpatRefWkt());
			}

			// The cast makes overload resolution pick the private overload below, not this method
			// again.
			ExportGeometry((ExportImportSettings)exportSettings, XmlDoc, parentNode, exportGeometry, xmlNS);
		}

		/// <summary>
		/// Chooses the element by geometry type; any other type writes nothing.
		/// </summary>
		private static void ExportGeometry(ExportImportSettings exportSettings, XmlDocument XmlDoc, XmlNode xmlNode, DGeometry exportGeometry, string xmlNS)
		{
			if(exportGeometry is DPoint point)
			{
				var pointNode = XmlDoc.CreateElement("Point", xmlNS);
				xmlNode.AppendChild(pointNode);
				ExportCoordinate(exportSettings, pointNode, xmlNS, point.Vec2);
			}
			else if(exportGeometry is DPolyline polyline)
			{
				// Each line of a polyline becomes its own LineString directly under xmlNode, with
				// no wrapper element.
				foreach(var line in polyline.Lines)
				{
					var lineStringNode = XmlDoc.CreateElement("LineString", xmlNS);
					xmlNode.AppendChild(lineStringNode);
					ExportCoordinates(exportSettings, lineStringNode, xmlNS, line.Points);
				}
			}
			else if(exportGeometry is DMultiPolygon multipolygon)
			{
				// Each polygon gets one outerBoundaryIs from its exterior ring and one
				// innerBoundaryIs per interior ring, all inside its own Polygon element.
				foreach(var poly in multipolygon.Polygons)
				{
					var polygonNode = XmlDoc.CreateElement("Polygon", xmlNS);
					xmlNode.AppendChild(polygonNode);

					var outerBoundaryNode = XmlDoc.CreateElement("outerBoundaryIs", xmlNS);
					polygonNode.AppendChild(outerBoundaryNode);

					var linearRingNode = XmlDoc.CreateElement("LinearRing", xmlNS);
					outerBoundaryNode.AppendChild(linearRingNode);

					ExportCoordinates(exportSettings, linearRingNode, xmlNS, poly.ExRing.Points);

					foreach(var innerRing in poly.InRings)
					{
						var innerBoundaryNode = XmlDoc.CreateElement("innerBoundaryIs", xmlNS);
						polygonNode.AppendChild(innerBoundaryNode);

						linearRingNode = XmlDoc.CreateElement("LinearRing", xmlNS);
						innerBoundaryNode.AppendChild(linearRingNode);

						ExportCoordinates(exportSettings, linearRingNode, xmlNS, innerRing.Points);
					}
				}
			}
			else if(exportGeometry is DEnvelope)
			{
				// An envelope is turned into a multipolygon built from its extent and exported
				// again through this method, so it comes out as a Polygon.
				ExportGeometry(exportSettings, XmlDoc, xmlNode, new DMultiPolygon(exportGeometry.Extent, exportGeometry.SpatRef), xmlNS);
			}
			else if(exportGeometry is DMultiPoint multipoint)
			{
				XmlNode multipointNode = XmlDoc.CreateElement("MultiPoint", xmlNS);
				xmlNode.AppendChild(multipointNode);
				ExportCoordinates(exportSettings, multipointNode, xmlNS, multipoint.Points);
			}
		}

		/// <summary>
		/// KML orders colour bytes as alpha, blue, green, red; opaque red (A 255, R 255, G 0, B 0)
		/// gives "FF0000FF".
		/// </summary>
		public static string ColorToHexString(Color color)
		{
			return color.A.ToString("X2") + color.B.ToString("X2") + color.G.ToString("X2") + color.R.ToString("X2");
		}
	}
}
