/*
 * Reads a KML file, or the KML entry inside a KMZ archive, into an XmlDocument with all namespaces
 * stripped, then walks its elements to build graphics layers. The constructor loads the document
 * and prepares the import settings. ImportLayers checks the application and version info, and
 * importLayers then collects styles and asks ImportGraphicsLayer for a layer per child element,
 * going down a level when nothing is found. ImportGraphicsLayer turns Document and Folder into
 * group layers and Placemark or GroundOverlay into point, text, model, polyline, polygon or image
 * layers, or into a type named in a "Type" child whose ImportGraphicsFromKml is found by
 * reflection and cached. The static helpers parse coordinates, geometries, boxes and KML colors
 * for the layer importers.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibGo.Zip;
using QUARONEX.LibViewer.Layer;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace QUARONEX.LibViewer.Helpers
{
	/// <summary>
	/// Each Document element gets its own instance that shares the document and settings, so styles
	/// are scoped to the Document they appear in.
	/// </summary>
	public class KmlImport
	{
		public readonly MapViewerManager MapViewerManager;

		/// <summary>
		/// Rebuilds the tree recursively under local names only and drops namespace declaration
		/// attributes, so the unqualified XPath queries used below, such as "Style" or "Placemark",
		/// match without a namespace manager. Text and other non-element nodes are carried over as
		/// they are.
		/// </summary>
		public static XElement RemoveAllNamespaces(XElement e)
		{
			return new XElement(e.Name.LocalName,
							(from n in e.Nodes()
							 select ((n is XElement) ? RemoveAllNamespaces(n as XElement) : n)),
							(e.HasAttributes) ? (from a in e.Attributes()
												 where !a.IsNamespaceDeclaration
												 select new XAttribute(a.Name.LocalName, a.Value)) : null);
		}

		/// <summary>
		/// A type without a matching method is cached with a null value, so reflection runs only
		/// once per type either way.
		/// </summary>
		static readonly ConcurrentDictionary<Type, Func<KmlImport, XmlNode, ImportErrorLogger, BaseGraphicsLayer>> cachedImportMethods = new ConcurrentDictionary<Type, Func<KmlImport, XmlNode, ImportErrorLogger, BaseGraphicsLayer>>();

		static readonly Type[] KmlImportParamTypes = [typeof(KmlImport), typeof(XmlNode), typeof(ImportErrorLogger)];

		/// <summary>
		/// Callers must handle a null result, which means the type offers no KML import method.
		/// </summary>
		public static Func<KmlImport, XmlNode, ImportErrorLogger, BaseGraphicsLayer> GetImportMethod(Type type)
		{
			return cachedImportMethods.GetOrAdd(type, CreateImportMethod);
		}

		/// <summary>
		/// Looks up a public method named ImportGraphicsFromKml whose parameters are exactly
		/// KmlImport, XmlNode and ImportErrorLogger, and binds it to the delegate type.
		/// </summary>
		static Func<KmlImport, XmlNode, ImportErrorLogger, BaseGraphicsLayer> CreateImportMethod(Type type)
		{
			var mi = type.GetMethod("ImportGraphicsFromKml", KmlImportParamTypes);
			if (mi != null)
				return mi.CreateDelegate<Func<KmlImport, XmlNode, ImportErrorLogger, BaseGraphicsLayer>>();
			return null;
		}

		/// <summary>
		/// Maps a style id, without the leading '#', to its Symbology. ImportStyles fills it and
		/// TryGetSymbology reads it. Add throws on a repeated id, and ImportStyles catches and logs
		/// that per Style element.
		/// </summary>
		private readonly Dictionary<string, Symbology> symbologies = [];
		public readonly string kmlfile;
		public readonly XmlDocument xmlDoc;
		/// <summary>
		/// Carries the base folder used to resolve resources such as icon hrefs, plus the default
		/// and target spatial references.
		/// </summary>
		public readonly LayerExportImportSettings ImportSettings;
		
		public KmlImport(string kmlfile, MapViewerManager mapViewerManager, ISpatRef defaultSpatRef, ISpatRef targetSpatRef)
		{
			this.kmlfile = kmlfile;
			xmlDoc = new XmlDocument();
			if (kmlfile.EndsWith(".kmz", StringComparison.InvariantCultureIgnoreCase))
			{
				// The name is passed by ref and its directory is used afterwards, so the folder of
				// the entry name that comes back decides where relative resources are looked up.
				string expectedFileName = "doc.kml";
				using (var streamHandler = ZipHelpers.OpenStream(kmlfile, ref expectedFileName, new Regex(@"\.kml", RegexOptions.IgnoreCase)))
				{
					var stream = streamHandler.Stream;
					// For a KMZ the base path joins the archive path with the folder of the KML
					// entry inside it.
					ImportSettings = new LayerExportImportSettings(mapViewerManager, Path.Combine(kmlfile, Path.GetDirectoryName(expectedFileName)), false, true, true);
					var xEl = XElement.Load(stream);
					// The element is stripped of namespaces and reparsed into the XmlDocument
					// because the rest of the import works on XmlNode APIs.
					xEl = RemoveAllNamespaces(xEl);
					xmlDoc.LoadXml(xEl.ToString());
				}
			}
			else
			{
				XmlTextReader reader = new XmlTextReader(this.kmlfile);
				// No external resources, such as DTDs, are resolved while reading the plain file.
				reader.XmlResolver = null;
				var xEl = XElement.Load(reader);
				xEl = RemoveAllNamespaces(xEl);
				xmlDoc.LoadXml(xEl.ToString());
				reader.Close();

				ImportSettings = new LayerExportImportSettings(mapViewerManager, Path.GetDirectoryName(this.kmlfile), false, true, true);
			}
			// DefaultSpatRef applies to any geometry that has no SpatialReference child of its
			// own.
			ImportSettings.DefaultSpatRef = defaultSpatRef;
			ImportSettings.TargetSpatRef = targetSpatRef;
			this.MapViewerManager = mapViewerManager;
		}

		/// <summary>
		/// Shares the document and the same settings object, but starts with an empty style
		/// dictionary.
		/// </summary>
		protected KmlImport(string kmlfile, MapViewerManager mapViewerManager, XmlDocument xmlDoc, LayerExportImportSettings importSettings)
		{
			this.kmlfile = kmlfile;
			this.MapViewerManager = mapViewerManager;
			this.xmlDoc = xmlDoc;
			this.ImportSettings = importSettings;
		}
		
		/// <summary>
		/// Never throws. Any exception is logged, the layers built so far are still returned, and
		/// the collected errors are reported in the finally block. The version check reads the
		/// first child of the root element.
		/// </summary>
		public List<BaseGraphicsLayer> ImportLayers()
		{
			var importedLayers = new List<BaseGraphicsLayer>();
			var errorLogger = new ImportErrorLogger();
			try
			{
				if (xmlDoc.DocumentElement != null && xmlDoc.DocumentElement.ChildNodes.Count > 0)
				{
					ImportSettings.CheckApplicationAndVersion(xmlDoc.DocumentElement.ChildNodes[0], errorLogger, "LibViewerApplication", "LibViewerVersion", "LibViewerInfoVersion", "LibGoVersion", "MinLibGoVersion");
				}
				importLayers(xmlDoc, ref importedLayers, errorLogger);
			}
			catch (Exception ex)
			{
				errorLogger.LogException(ex);
			}
			finally
			{
				errorLogger.GlobalLogErrorIfAny();
			}
			return importedLayers;
		}

		/// <summary>
		/// Reads the Style elements at this level first, so the placemarks below can resolve them,
		/// then tries each child as a layer. The list is shared across the recursion, so once any
		/// layer exists, later siblings are still tried at their own level but not searched below
		/// it.
		/// </summary>
		void importLayers(XmlNode rootNode, ref List<BaseGraphicsLayer> importedLayers, ImportErrorLogger errorLogger)
		{
			ImportStyles(rootNode, errorLogger);
			foreach (XmlNode node in rootNode.ChildNodes)
			{
				var layer = ImportGraphicsLayer(node, errorLogger);
				if (layer != null)
				{
					importedLayers.Add(layer);
				}
			}
			// Example: a root whose only children are unknown wrapper elements yields no layer
			// here, so the search descends one level into each of them.
			if (importedLayers.Count == 0)
			{
				foreach (XmlNode node in rootNode.ChildNodes)
				{
					importLayers(node, ref importedLayers, errorLogger);
				}
			}
		}

		/// <summary>
		/// Separators between coordinate tuples. Commas are kept so each tuple stays whole.
		/// </summary>
		private static readonly char[] splitCoordinatesChars = [' ', '\n'];
		
		/// <summary>
		/// Resolves a "#id" styleUrl by dropping its first character, so "#red" looks up "red". A
		/// copy is returned so the caller can change it without altering the shared style. Returns
		/// false when there is no styleUrl, the id is unknown or the stored value is null.
		/// </summary>
		public bool TryGetSymbology(XmlNode parentNode, out Symbology symb, ImportErrorLogger errorLogger)
		{
			string styleUrl = null;
			if (XmlHelper.importOptionalValue(ImportSettings, parentNode, nameof(styleUrl), ref styleUrl, errorLogger))
			{
				if (symbologies.TryGetValue(styleUrl.Substring(1), out symb))
				{
					if (symb != null)
					{
						symb = symb.CreateCopy();
						return true;
					}
				}
			}
			symb = null;
			return false;
		}

		/// <summary>
		/// Builds one Symbology per Style element that has an id. A failure in one style is logged
		/// with the element name and does not stop the other styles.
		/// </summary>
		public void ImportStyles(XmlNode parentNode, ImportErrorLogger errorLogger)
		{
			var nodes = parentNode.SelectNodes("Style");
			if (nodes == null) return;
			string id = null;
			foreach (XmlNode styleNode in nodes)
			{
				try
				{
					if (XmlHelper.importAttribute(ImportSettings, styleNode, "id", ref id, errorLogger))
					{
						var symb = new Symbology();
						var iconStyleNode = styleNode.SelectSingleNode("IconStyle");
						var iconNode = iconStyleNode?.SelectSingleNode("Icon");
						if (iconNode != null)
						{
							string href = null;
							if (XmlHelper.importOptionalValue(ImportSettings, iconNode, "href", ref href, errorLogger))
							{
								var imgRes = ImageResource.Load(ImportSettings, href);
								// The hot spot defaults to the icon centre and is stored as a
								// fraction of the image size.
								DVector2 hotSpot = new DVector2(0.5, 0.5);
								var hotspotNode = iconStyleNode.SelectSingleNode("hotSpot");
								if (hotspotNode != null)
								{
									XmlHelper.importAttribute(ImportSettings, hotspotNode, "x", ref hotSpot.X, errorLogger);
									XmlHelper.importAttribute(ImportSettings, hotspotNode, "y", ref hotSpot.Y, errorLogger);
									string xunits = null;
									if (XmlHelper.importAttribute(ImportSettings, hotspotNode, "xunits", ref xunits, errorLogger))
									{
										// Pixel units are turned into a fraction, e.g. x = 16 on a
										// 32-pixel-wide icon gives 0.5. Any other unit is taken as
										// a fraction already.
										if (xunits == "pixels") hotSpot.X = hotSpot.X / imgRes.Image.Width;
									}
									string yunits = null;
									if (XmlHelper.importAttribute(ImportSettings, hotspotNode, "yunits", ref yunits, errorLogger))
									{
										if (yunits == "pixels") hotSpot.Y = hotSpot.Y / imgRes.Image.Height;
									}
								}
								// The scale multiplies the image size, e.g. 0.5 on a 64×64 icon
								// gives a 32×32 symbol.
								var scale = 1.0f;
								XmlHelper.importOptionalValue(ImportSettings, iconStyleNode, "scale", ref scale, errorLogger);
								var pointSymb = ImagePointSymbol.Create(imgRes, scale * imgRes.Image.Width, scale * imgRes.Image.Height, (float)hotSpot.X, (float)hotSpot.Y, 0);
								symb.PointSymbol = MultiPointSymbol.Create(imgRes.Name, null, pointSymb);
							}
						}
						var lineStyleNode = styleNode.SelectSingleNode("LineStyle");
						if (lineStyleNode != null)
						{
							string color = null;
							// Without a color the line is black, and without a width it is 1.
							Color lcolor = Color.Black;
							if (XmlHelper.importOptionalValue(ImportSettings, lineStyleNode, "color", ref color, errorLogger))
								lcolor = HexStringToColor(color);
							float width = 1f;
							XmlHelper.importOptionalValue(ImportSettings, lineStyleNode, "width", ref width, errorLogger);
							symb.LinePen = MultiPen.CreateSimplePen(null, null, lcolor, width);
						}
						var polyStyleNode = styleNode.SelectSingleNode("PolyStyle");
						if (polyStyleNode != null)
						{
							string color = null;
							if (XmlHelper.importOptionalValue(ImportSettings, polyStyleNode, "color", ref color, errorLogger))
								symb.FillBrush = FillBrush.CreateSolid(null, null, HexStringToColor(color));
							else
								symb.FillBrush = FillBrush.Hollow;
						}
						var labelStyleNode = styleNode.SelectSingleNode("LabelStyle");
						if (labelStyleNode != null)
						{
							string color = null;
							if (XmlHelper.importOptionalValue(ImportSettings, labelStyleNode, "color", ref color, errorLogger))
								symb.Labeling = Labeling.Create(null, null, HexStringToColor(color));
							else
								symb.Labeling = Labeling.Create("Black Labeling", null, Color.Black);
						}
						// Reached only after every sub-style parsed, so a style that failed
						// part-way is never stored.
						symbologies.Add(id, symb);
					}
				}
				catch
				{
					errorLogger?.LogError(ResLibViewerStrings.Could_not_import_Style + " : " + styleNode.Name);
				}
			}
			// A StyleMap id becomes an alias for the same Symbology as the styleUrl of its first
			// Pair. It only works for styles already read above, and any failure is silently
			// ignored.
			foreach (XmlNode styleMapNode in parentNode.SelectNodes("StyleMap"))
			{
				try
				{
					string id1; id1 = null;
					XmlHelper.importAttribute(ImportSettings, styleMapNode, "id", ref id1, errorLogger);
					var pairNode = styleMapNode.SelectSingleNode("Pair");
					string styleUrl = null;
					XmlHelper.importOptionalValue(ImportSettings, pairNode, nameof(styleUrl), ref styleUrl, errorLogger);
					var key = styleUrl.Substring(1);
					Symbology symbologyValue;
					if (symbologies.TryGetValue(key, out symbologyValue))
					{
						symbologies.Add(id1, symbologyValue);
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Returns null for any element it does not recognise and logs any exception instead of
		/// throwing.
		/// </summary>
		public BaseGraphicsLayer ImportGraphicsLayer(XmlNode node, ImportErrorLogger errorLogger)
		{
			try
			{
				var localName = node.LocalName.ToLower();
				if (localName == "document")
				{
					// A new importer is used for the Document's styles and all of its descendants,
					// so they do not leak into sibling Documents.
					var importer = new KmlImport(kmlfile, MapViewerManager, xmlDoc, ImportSettings);
					importer.ImportStyles(node, errorLogger);
					if (GraphicsGroupLayer.ImportGraphicsFromKml(importer, node, errorLogger) is GraphicsGroupLayer outLayer)
					{
						foreach (XmlNode subNode in node.ChildNodes)
						{
							var subLayer = importer.ImportGraphicsLayer(subNode, errorLogger);
							if (subLayer != null)
								outLayer.SubNodes.Add(subLayer);
						}
						return outLayer;
					}
				}
				if (localName == "folder")
				{
					// A Folder reads no styles of its own, so its children resolve styles from the
					// enclosing importer.
					if (GraphicsGroupLayer.ImportGraphicsFromKml(this, node, errorLogger) is GraphicsGroupLayer outLayer)
					{
						foreach (XmlNode subNode in node.ChildNodes)
						{
							var subLayer = ImportGraphicsLayer(subNode, errorLogger);
							if (subLayer != null)
								outLayer.SubNodes.Add(subLayer);
						}
						return outLayer;
					}
				}
				// A "Type" child names a type resolved by XmlHelper.GetGlobalType. When that type
				// has an import method, its result is returned as it is, even when null. Otherwise
				// the built-in handling below is used, and an unknown type is logged first.
				if (localName == "placemark" || localName == "groundoverlay")
				{
					string type = null;
					if (XmlHelper.importOptionalValue(ImportSettings, node, "Type", ref type, errorLogger))
					{
						var t = XmlHelper.GetGlobalType(type);
						if (t != null)
						{
							var importFunc = GetImportMethod(t);
							if (importFunc != null)
								return importFunc(this, node, errorLogger);
						}
						else
							errorLogger?.LogError($"{ResLibViewerStrings.Could_not_import_element} : {node.Name} {type}");
					}
				}
				if (localName == "placemark")
				{
					if (node.SelectSingleNode("Point") != null)
					{
						// A point whose style has no point symbol, e.g. a style with only a
						// LabelStyle, is imported as a text label. A point without a resolvable
						// style becomes a point layer.
						if (TryGetSymbology(node, out var symb, errorLogger) && symb.PointSymbol == null)
							return TextLayer.ImportGraphicsFromKml(this, node, errorLogger);
						return PointLayer.ImportGraphicsFromKml(this, node, errorLogger);
					}
					else if (node.SelectSingleNode("Model") != null)
					{
						return ModelLayer.ImportGraphicsFromKml(this, node, errorLogger);
					}
					else if ((node.SelectSingleNode("MultiGeometry") is XmlNode multiGeom) && multiGeom != null)
					{
						// Inside a MultiGeometry, polygons or rings win over lines, and lines over
						// points. A MultiGeometry with none of these falls through to the direct
						// child checks below.
						if (multiGeom.SelectSingleNode("Polygon") != null || multiGeom.SelectSingleNode("LinearRing") != null)
						{
							return PolygonLayer.ImportGraphicsFromKml(this, node, errorLogger);
						}
						else if (multiGeom.SelectSingleNode("LineString") != null)
						{
							return PolylineLayer.ImportGraphicsFromKml(this, node, errorLogger);
						}
						else if (multiGeom.SelectSingleNode("Point") != null)
						{
							return PointLayer.ImportGraphicsFromKml(this, node, errorLogger);
						}
					}
					if (node.SelectSingleNode("LineString") != null)
					{
						return PolylineLayer.ImportGraphicsFromKml(this, node, errorLogger);
					}
					else if (node.SelectSingleNode("Polygon") != null)
					{
						return PolygonLayer.ImportGraphicsFromKml(this, node, errorLogger);
					}
					else if (node.SelectSingleNode("LinearRing") != null)
					{
						return PolygonLayer.ImportGraphicsFromKml(this, node, errorLogger);
					}
				}
				if (localName == "groundoverlay")
				{
					return GraphicsImageLayer.ImportGraphicsFromKml(this, node, errorLogger);
				}
			}
			catch (Exception ex)
			{
				// The name lookup has its own fallbacks, so building the message cannot raise a
				// second exception.
				var nodename = GetNodeName(node, errorLogger); // prevent missing name to throw additional exception
				errorLogger?.LogError($"{ResLibViewerStrings.Could_not_import_element} : {node.Name} {nodename} ({ex.Message})");
			}
			return null;
		}

		/// <summary>
		/// Tries the name child, then the id attribute. A missing or whitespace-only value moves to
		/// the next source, and the last fallback is the localized "unnamed" text. The result is
		/// trimmed.
		/// </summary>
		public string GetNodeName(XmlNode node, ImportErrorLogger errorLogger)
		{
			var name = ResLibGoStrings.unnamed;
			if (!XmlHelper.importOptionalValue(ImportSettings, node, "name", ref name, errorLogger) || string.IsNullOrWhiteSpace(name))
			{
				if (!XmlHelper.importOptionalAttribute(ImportSettings, node, "id", ref name, errorLogger) || string.IsNullOrWhiteSpace(name))
				{
					return ResLibGoStrings.unnamed;
				}
			}
			return name.Trim();
		}

		/// <summary>
		/// Parses a whitespace-separated list of "lon,lat[,alt]" tuples into 2D points and drops
		/// the altitude. Returns null when the node has no value.
		/// </summary>
		public static List<DVector2> ImportCoordinates(ExportImportSettings importSettings, XmlNode coordinatesNode, ImportErrorLogger errorLogger)
		{
			string value = null;
			if (XmlHelper.TryGetValueFromXml(importSettings, coordinatesNode, ref value, errorLogger))
			{
				// Spaces next to commas are removed first so that "8.5 , 47.3" stays one tuple.
				// The loop repeats until none are left, e.g. when there are several spaces.
				while(value.Contains(", "))
					value = value.Replace(", ", ",");
				while (value.Contains(" ,"))
					value = value.Replace(" ,", ",");
				var items = value.Split(splitCoordinatesChars, StringSplitOptions.RemoveEmptyEntries);
				var coords = new List<DVector2>(items.Length);
				foreach (var coordString in items)
				{
					var coordValues = coordString.Split(',');
					// A tuple with only one number is skipped. Parsing uses the invariant culture,
					// and a non-numeric value throws, which the layer import catches.
					if (coordValues.Length > 1)
					{
						var coord = new DVector2(double.Parse(coordValues[0], CultureInfo.InvariantCulture), double.Parse(coordValues[1], CultureInfo.InvariantCulture));
						coords.Add(coord);
					}
				}
				return coords;
			}
			return null;
		}

		/// <summary>
		/// Here commas also split, so the first two numbers of the value become the point.
		/// </summary>
		private static readonly char[] splitPointCoordinatesChars = [' ', ',', '\n'];

		/// <summary>
		/// Returns null when the value is missing or holds fewer than two numbers.
		/// </summary>
		public static DVector2? ImportPointCoordinate(ExportImportSettings importSettings, XmlNode coordinatesNode, ImportErrorLogger errorLogger)
		{
			string value = null;
			if (XmlHelper.TryGetValueFromXml<string>(importSettings, coordinatesNode, ref value, errorLogger))
			{
				var points = value.Split(splitPointCoordinatesChars, StringSplitOptions.RemoveEmptyEntries);
				if (points.Length > 1)
				{
					var coord = new DVector2(double.Parse(points[0], CultureInfo.InvariantCulture), double.Parse(points[1], CultureInfo.InvariantCulture));
					return coord;
				}
			}
			return null;
		}

		/// <summary>
		/// A SpatialReference child given as WKT overrides the default reference. The altitude is
		/// optional and stays 0 when absent.
		/// </summary>
		public static DPoint ImportLatLonLocation(LayerExportImportSettings importSettings, XmlNode parentNode, ImportErrorLogger errorLogger)
		{
			var spatRef = importSettings.DefaultSpatRef;
			string spatRefEpsgWkt = null;
			if (XmlHelper.importOptionalValue(importSettings, parentNode, "SpatialReference", ref spatRefEpsgWkt, errorLogger))
				spatRef = SpatRefHelpers.CreateFromWkt(spatRefEpsgWkt);
			var locNode = parentNode.SelectSingleNode("Location");
			DVector3 lonLatAlt = new DVector3();
			XmlHelper.importValue(importSettings, locNode, "longitude", ref lonLatAlt.X, errorLogger);
			XmlHelper.importValue(importSettings, locNode, "latitude", ref lonLatAlt.Y, errorLogger);
			XmlHelper.importOptionalValue(importSettings, locNode, "altitude", ref lonLatAlt.Z, errorLogger);
			return new DPoint(lonLatAlt, spatRef);
		}

		/// <summary>
		/// North, south, west and east become top, bottom, left and right. Each value is required
		/// and defaults to 0 before it is read.
		/// </summary>
		public static DEnvelope ImportLatLonBox(LayerExportImportSettings importSettings, XmlNode parentNode, ImportErrorLogger errorLogger)
		{
			var spatRef = importSettings.DefaultSpatRef;
			string spatRefEpsgWkt = null;
			if (XmlHelper.importOptionalValue(importSettings, parentNode, "SpatialReference", ref spatRefEpsgWkt, errorLogger))
				spatRef = SpatRefHelpers.CreateFromWkt(spatRefEpsgWkt);
			var lonLatNode = parentNode.SelectSingleNode("LatLonBox");
			var left = 0.0; var bottom = 0.0; var right = 0.0; var top = 0.0;

			XmlHelper.importValue(importSettings, lonLatNode, "north", ref top, errorLogger);
			XmlHelper.importValue(importSettings, lonLatNode, "south", ref bottom, errorLogger);
			XmlHelper.importValue(importSettings, lonLatNode, "west", ref left, errorLogger);
			XmlHelper.importValue(importSettings, lonLatNode, "east", ref right, errorLogger);
			left.SwapIfNec(ref right);
			bottom.SwapIfNec(ref top);
			return new DEnvelope(new Extent(left, bottom, right, top), spatRef);
		}

		/// <summary>
		/// The outer ring comes from the given LinearRing. Holes come from each
		/// innerBoundaryIs/LinearRing of polygonNode. A null polygonNode, used for a bare
		/// LinearRing, gives a polygon without holes.
		/// </summary>
		public static DSinglePolygon ImportSinglePolygon(XmlNode linearRingIsNode, XmlNode polygonNode, ISpatRef spatRef, ExportImportSettings importSettings, ImportErrorLogger errorLogger)
		{
			var node = linearRingIsNode.SelectSingleNode("coordinates");
			var coordsList = ImportCoordinates(importSettings, node, errorLogger);
			var coords = new DRing(coordsList.ToImmutableArray(), spatRef);
			var innerCoordsLists = new IntelligentArrayList<DRing>(0);
			if (polygonNode != null)
			{
				var innerCoords = polygonNode.SelectNodes("innerBoundaryIs");
				foreach (var innerCoordsNode in innerCoords)
				{
					linearRingIsNode = ((XmlNode)innerCoordsNode).SelectSingleNode("LinearRing");
					if (linearRingIsNode != null)
						node = linearRingIsNode.SelectSingleNode("coordinates");
					coordsList = ImportCoordinates(importSettings, node, errorLogger);
					innerCoordsLists.Add(new DRing(coordsList.ToImmutableArray(), spatRef));
				}
			}
			return new DSinglePolygon(coords, innerCoordsLists.MoveOrCopyToImmutable());
		}

		/// <summary>
		/// Only the first kind found is returned, in this order: Polygon, LinearRing, LineString,
		/// Point, MultiPoint. A mixed MultiGeometry with polygons and lines therefore yields only
		/// the polygons. Returns null when none is present.
		/// </summary>
		public static DGeometry ImportGeometry(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
		{
			var spatRef = importSettings.DefaultSpatRef;
			string spatRefEpsgWkt = null;
			if (XmlHelper.importOptionalValue(importSettings, xmlNode, "SpatialReference", ref spatRefEpsgWkt, errorLogger))
				spatRef = SpatRefHelpers.CreateFromWkt(spatRefEpsgWkt);
			var multiGeomNode = xmlNode.SelectSingleNode("MultiGeometry");
			if (multiGeomNode != null)
			{
				// The settings object is shared, so the resolved reference is set only for the
				// nested call. It is restored in finally, even when that call throws.
				var outerDefaultSpatRef = importSettings.DefaultSpatRef;
				importSettings.DefaultSpatRef = spatRef;
				try
				{
					return ImportGeometry(importSettings, multiGeomNode, errorLogger);
				}
				finally
				{
					importSettings.DefaultSpatRef = outerDefaultSpatRef;
				}
			}
			var PolygonsNodes = xmlNode.SelectNodes("Polygon");
			if (PolygonsNodes.Count > 0)
			{
				var polys = new List<DSinglePolygon>();
				foreach (XmlNode polyNode in PolygonsNodes)
				{
					// A Polygon without outerBoundaryIs/LinearRing is skipped rather than failing
					// the whole geometry.
					var ringNode = polyNode.SelectSingleNode("outerBoundaryIs")?.SelectSingleNode("LinearRing");
					if (ringNode != null)
						polys.Add(ImportSinglePolygon(ringNode, polyNode, spatRef, importSettings, errorLogger));
				}
				return new DMultiPolygon(polys.ToImmutableArray(), spatRef);
			}
			var LinearRingNodes = xmlNode.SelectNodes("LinearRing");
			if (LinearRingNodes != null && LinearRingNodes.Count > 0)
			{
				var polys = new List<DSinglePolygon>();
				foreach (XmlNode polyNode in LinearRingNodes)
				{
					polys.Add(ImportSinglePolygon(polyNode, null, spatRef, importSettings, errorLogger));
				}
				return new DMultiPolygon(polys.ToImmutableArray(), spatRef);
			}
			var LineStringNodes = xmlNode.SelectNodes("LineString");
			if (LineStringNodes != null && LineStringNodes.Count > 0)
			{
				var Lines = new IntelligentArrayList<DLine>();
				foreach (XmlNode lineNode in LineStringNodes)
				{
					var node = lineNode.SelectSingleNode("coordinates");
					Lines.Add(new DLine(ImportCoordinates(importSettings, node, errorLogger).ToImmutableArray(), spatRef));
				}
				return DPolyline.Create(Lines.MoveOrCopyToImmutable());
			}
			var pointNode = xmlNode.SelectSingleNode("Point");
			if (pointNode != null)
			{
				var node = pointNode.SelectSingleNode("coordinates");
				return new DPoint(ImportPointCoordinate(importSettings, node, errorLogger).Value, spatRef);
			}
			var multiPointNode = xmlNode.SelectSingleNode("MultiPoint");
			if (multiPointNode != null)
			{
				var node = multiPointNode.SelectSingleNode("coordinates");
				return new DMultiPoint(ImportCoordinates(importSettings, node, errorLogger).ToImmutableArray(), spatRef);
			}
			return null;
		}

		/// <summary>
		/// KML colors are in aabbggrr order, e.g. "ff0000ff" gives alpha 255, blue 0, green 0 and
		/// red 255, which is opaque red. A string of the wrong length or with bad hex digits gives
		/// Color.Empty.
		/// </summary>
		public static Color HexStringToColor(string hexColor)
		{
			var trimmedColor = hexColor;
			if (trimmedColor.Length != 8)
				return Color.Empty;
			var alpha = trimmedColor.Substring(0, 2);
			var blue = trimmedColor.Substring(2, 2);
			var green = trimmedColor.Substring(4, 2);
			var red = trimmedColor.Substring(6, 2);
			int a, b, g, r;
			Color outColor = Color.Empty;
			try
			{
				a = int.Parse(alpha, NumberStyles.HexNumber);
				r = int.Parse(red, NumberStyles.HexNumber);
				g = int.Parse(green, NumberStyles.HexNumber);
				b = int.Parse(blue, NumberStyles.HexNumber);
				var c = Color.FromArgb(a, r, g, b);
				outColor = c.ToArgb().GetNamedColorIfPossible();
			}
			catch
			{
				outColor = Color.Empty;
			}
			return outColor;
		}
	}
}
