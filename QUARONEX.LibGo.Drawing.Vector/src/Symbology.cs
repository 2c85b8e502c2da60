/*
 * Holds the style of a vector feature (line pen, fill brush, point symbol and labeling, their 3D
 * counterparts, transparency and symbol scale) and turns it into XML, preview icons and map
 * extents. Every property setter replaces a null with an empty or "none" part. Setters of the 2D
 * parts, ShowLabel, Transparency and SymbolScale clear the cached GDI description through
 * invalidateCachedSymbology; the 3D setters do not. Factory and colouring methods choose which
 * parts to build from SymbologyPart flags. Preview methods draw onto a Graphics, temporarily
 * switching Transparency and restoring it afterwards. XML import and export hand the property walk
 * to XmlHelper and log failures instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Xml;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.WinForms.UITypeEditors;
using QUARONEX.LibGo.Drawing.Vector.UI;
using QUARONEX.LibGo.Drawing.Vector.UITypeEditors;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Drawing.Vector
{
	public partial class Symbology : IXmlExportablePackSize, IXmlExportable
	{
		#region GeoSymbology.считывание/запись в xml

		/// <summary>
		/// Builds a symbology with the field defaults and lets importProperties overwrite whatever
		/// the node holds. If import throws, the error is logged and the partly filled instance is
		/// still returned, so the result is never null.
		/// </summary>
		public static Symbology ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
		{
			Symbology symbology = new Symbology();
			try
			{
				QUARONEX.LibGo.Xml.XmlHelper.importProperties(importSettings, xmlNode, symbology, errorLogger);
			}
			catch (Exception e)
			{
				QUARONEX.LibGo.Helpers.GlobalLog.LogError(e, "Could not import Symbology from XML.");
			}
			return symbology;
		}

		/// <summary>
		/// Записать информацию о символах в XML
		/// </summary>
		/// <param name="exportSettings">настройки экспорта</param>
		/// <param name="xmlNode">упаковочный узел для свойств</param>
		public void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
		{
			// A failure is only logged, not rethrown, so the caller cannot tell from this call
			// whether the node was written completely.
			try
			{
				QUARONEX.LibGo.Xml.XmlHelper.exportProperties(exportSettings, xmlNode.OwnerDocument, xmlNode, this);
			}
			catch (Exception ex)
			{
				QUARONEX.LibGo.Helpers.GlobalLog.LogError(ex, "Could not export Symbology to XML.");
			}
		}

		/// <summary>
		/// The size is computed by the same helper that walks the exported properties; packedFiles
		/// is passed through unchanged for it to consult or fill.
		/// </summary>
		public long GetPackSize(UniqueList<string> packedFiles)
		{
			return QUARONEX.LibGo.Xml.XmlHelper.GetExportPropertiesPackSize(this, packedFiles);
		}
		#endregion

		#region Symbology

		/// <summary>
		/// Key strings used by the Category attributes below to group properties into 2D and 3D
		/// symbology and labeling sections.
		/// </summary>
		public const string CategoryKeySymbology="Symbology";
		public const string CategoryKeySymbology3D="Symbology3D";
		public const string CategoryKeyLabeling="Labeling";
		public const string CategoryKeyLabeling3D="Labeling3D";

		public Symbology()
		{
		}
		/// <summary>
		/// Uses Equals on ten values: the 2D parts, pointSymbol3D, ShowLabel3D, labelPlacement3D,
		/// transparency and symbolScale. lineSymbol3D, topMaterial3D and sideMaterial3D are not
		/// compared, so two symbologies differing only in those count as equal. other must be
		/// non-null unless it is this same instance, because its fields are read directly.
		/// </summary>
		public bool IsEqualSymbology(Symbology other)
		{
			if (this == other)
				return true;
			return
				linePen.Equals(other.linePen) &&
				fillBrush.Equals(other.fillBrush) &&
				pointSymbol.Equals(other.pointSymbol) &&
				pointSymbol3D.Equals(other.pointSymbol3D) &&
				showLabel.Equals(other.showLabel) &&
				ShowLabel3D.Equals(other.ShowLabel3D) &&
				labeling.Equals(other.labeling) &&
				labelPlacement3D.Equals(other.labelPlacement3D) &&
				transparency.Equals(other.transparency) &&
				symbolScale.Equals(other.symbolScale);
		}

		/// <summary>
		/// Folds the same ten values that IsEqualSymbology compares, so equal symbologies give
		/// equal codes. Each step computes h = h*397 ^ next; with hashes 1 and 2 for the first two
		/// parts: 1*397 = 397, and 397 ^ 2 = 399. Under C#'s default unchecked arithmetic the
		/// products wrap instead of throwing.
		/// </summary>
		public int GetSymbologyHashCode()
		{
			return
				((((((((linePen.GetHashCode()*397
					^ fillBrush.GetHashCode())*397
					^ pointSymbol.GetHashCode())*397
					^ pointSymbol3D.GetHashCode())*397
					^ showLabel.GetHashCode())*397
					^ ShowLabel3D.GetHashCode())*397
					^ labeling.GetHashCode())*397
					^ labelPlacement3D.GetHashCode())*397
					^ transparency.GetHashCode())*397
					^ symbolScale.GetHashCode();
		}

		[PropGrid]
		[Category(CategoryKeySymbology)]
		[Editor(typeof(MultiPenEditor), typeof(UITypeEditor))]
		public MultiPen LinePen
		{
			get { return linePen; }
			set
			{
				// A null becomes MultiPen.NoLine. The cache is cleared only when the new value
				// differs by the type's != operator, so assigning the same pen again keeps the
				// cached GDI description.
				if (value == null)
				{
					value = MultiPen.NoLine;
				}
				if (linePen != value)
				{
					linePen = value;
					invalidateCachedSymbology();
				}
			}
		}

		[PropGrid]
		[Browsable(false)]
		[Category(CategoryKeySymbology3D)]
		[Editor(typeof(LineSymbol3DEditor), typeof(UITypeEditor))]
		public LineSymbol3D LineSymbol3D
		{
			get { return lineSymbol3D; }
			set
			{
				// A null becomes LineSymbol3D.Empty. Unlike the 2D setters, no cache invalidation
				// is done here; the same holds for the other 3D setters.
				if (value == null)
				{
					value = LineSymbol3D.Empty;
				}
				if (lineSymbol3D != value)
				{
					lineSymbol3D = value;
				}
			}
		}

		[PropGrid]
		[Category(CategoryKeySymbology)]
		[Editor(typeof(FillBrushEditor), typeof(UITypeEditor))]
		public FillBrush FillBrush
		{
			get { return fillBrush; }
			set
			{
				// A null becomes FillBrush.Hollow, and the cache is cleared only when the brush
				// actually changes.
				if (value == null)
				{
					value = FillBrush.Hollow;
				}
				if (fillBrush != value)
				{
					fillBrush = value;
					invalidateCachedSymbology();
				}
			}
		}

		[PropGrid]
		[Browsable(false)]
		[Category(CategoryKeySymbology3D)]
		[Editor(typeof(Material3DEditor), typeof(UITypeEditor))]
		public Material3D TopMaterial3D
		{
			get { return topMaterial3D; }
			set
			{
				if (value == null)
				{
					value = Material3D.Empty;
				}
				if (topMaterial3D != value)
				{
					topMaterial3D = value;
				}
			}
		}

		[PropGrid]
		[Browsable(false)]
		[Category(CategoryKeySymbology3D)]
		[Editor(typeof(Material3DEditor), typeof(UITypeEditor))]
		public Material3D SideMaterial3D
		{
			get { return sideMaterial3D; }
			set
			{
				if (value == null)
				{
					value = Material3D.Empty;
				}
				if (sideMaterial3D != value)
				{
					sideMaterial3D = value;
				}
			}
		}

		[PropGrid]
		[Category(CategoryKeySymbology)]
		[Editor(typeof(MultiPointSymbolEditor), typeof(UITypeEditor))]
		public MultiPointSymbol PointSymbol
		{
			get { return pointSymbol; }
			set
			{
				if (value == null)
				{
					// A null becomes MultiPointSymbol.Empty; a change clears the cached GDI
					// description.
					value = MultiPointSymbol.Empty;
				}
				if (pointSymbol != value)
				{
					pointSymbol = value;
					invalidateCachedSymbology();
				}
			}
		}

		[PropGrid]
		[Browsable(false)]
		[Category(CategoryKeySymbology3D)]
		[Editor(typeof(MultiPointSymbol3DEditor), typeof(UITypeEditor))]
		public MultiPointSymbol3D PointSymbol3D
		{
			get { return pointSymbol3D; }
			set
			{
				if (value == null)
				{
					value = MultiPointSymbol3D.Empty;
				}
				if (pointSymbol3D != value)
				{
					pointSymbol3D = value;
				}
			}
		}

		[PropGrid]
		[Category(CategoryKeySymbology)]
		public bool ShowLabel
		{
			get { return showLabel; }
			set
			{
				// Label visibility feeds the cached description as well, so a change clears it
				// like the part setters do.
				if (showLabel != value)
				{
					showLabel = value;
					invalidateCachedSymbology();
				}
			}
		}

		/// <summary>
		/// Plain auto-property with no invalidation, yet it takes part in IsEqualSymbology and
		/// GetSymbologyHashCode.
		/// </summary>
		[PropGrid]
		[Browsable(false)]
		[Category(CategoryKeySymbology3D)]
		public bool ShowLabel3D { get; set; }

		[PropGrid]
		[Category(CategoryKeySymbology)]
		[Editor(typeof(LabelingEditor), typeof(UITypeEditor))]
		public Labeling Labeling
		{
			get { return labeling; }
			set
			{
				if (value == null)
				{
					// A null becomes Labeling.NoLabeling before the change check.
					value = Labeling.NoLabeling;
				}
				if (labeling != value)
				{
					labeling = value;
					invalidateCachedSymbology();
				}
			}
		}

		[PropGrid]
		[Browsable(false)]
		[Category(CategoryKeySymbology3D)]
		[Editor(typeof(LabelPlacement3DEditor), typeof(UITypeEditor))]
		public LabelPlacement3D LabelPlacement3D
		{
			get { return labelPlacement3D; }
			set
			{
				if (value == null)
				{
					value = LabelPlacement3D.Empty;
				}
				if (labelPlacement3D != value)
				{
					labelPlacement3D = value;
				}
			}
		}

		[PropGrid]
		[Category(CategoryKeySymbology)]
		[NumberEditorInfo(0, 100, 0)]
		public int Transparency
		{
			get { return transparency; }
			set
			{
				// Values are clamped before comparison: 150 is stored as 100 and -5 as 0. Setting
				// 120 when 100 is already stored therefore changes nothing and keeps the cache.
				value = MiscHelpers.Clamp(value, 0, 100);
				if (transparency != value)
				{
					transparency = value;
					invalidateCachedSymbology();
				}
			}
		}

		[PropGrid]
		[Category(CategoryKeySymbology)]
		[NumberEditorInfo(0.1, 10, 2)]
		public float SymbolScale
		{
			get { return symbolScale; }
			set
			{
				// The comparison uses the raw value, while the stored value is raised to at least
				// 0.1. With 0.1 stored, setting 0.05 still passes the check, stores 0.1 again and
				// clears the cache.
				if (symbolScale != value)
				{
					symbolScale = Math.Max(value, .1f);
					invalidateCachedSymbology();
				}
			}
		}

		/// <summary>
		/// Labeling is created here, but ShowLabel keeps its field default of false, so labels stay
		/// hidden until a caller enables them.
		/// </summary>
		public static Symbology GetDefaultPolygonSymbology(string name, Color lineCol, Color fillCol, Color labelColor)
		{
			return new Symbology
			{
				FillBrush = Vector.FillBrush.CreateSolid(name, null, fillCol),
				LinePen = MultiPen.CreateSimplePen(name, null, lineCol, 1),
				Labeling = Labeling.Create(name, null, labelColor)
			};
		}

		/// <summary>
		/// Labeling and the point symbol keep their field defaults.
		/// </summary>
		public static Symbology GetDefaultPolygonSymbology(string name, Color lineCol, Color fillCol)
		{
			return new Symbology
			{
				FillBrush = Vector.FillBrush.CreateSolid(name, null, fillCol),
				LinePen = MultiPen.CreateSimplePen(name, null, lineCol, 1),
			};
		}

		/// <summary>
		/// Only the fill is set; the line pen stays MultiPen.Default.
		/// </summary>
		public static Symbology GetDefaultPolygonSymbology(string name, Color col)
		{
			return new Symbology
			{
				FillBrush = Vector.FillBrush.CreateSolid(name, null, col),
			};
		}

		/// <summary>
		/// Uses a line width of 1.
		/// </summary>
		public static Symbology GetDefaultLineSymbology(string name, Color col)
		{
			return GetDefaultLineSymbology(name, col, 1);
		}

		/// <summary>
		/// The fill is made hollow so the symbology draws only the line.
		/// </summary>
		public static Symbology GetDefaultLineSymbology(string name, Color col, float lineWidth)
		{
			return new Symbology
			{
				LinePen = MultiPen.CreateSimplePen(name, null, col, lineWidth),
				FillBrush = Vector.FillBrush.Hollow,
			};
		}

		/// <summary>
		/// Uses a circle with a black outline; the other values come from the five-argument
		/// overload.
		/// </summary>
		public static Symbology GetDefaultPointSymbology(string name, Color col, float size)
		{
			return GetDefaultPointSymbology(name, col, Color.Black, SimplePointSymbolType.Circle, size);
		}

		public static Symbology GetDefaultPointSymbology(string name, Color fillColor, Color outlineColor, SimplePointSymbolType symbolType, float size)
		{
			Symbology symbology = new Symbology();
			// Replaces the field default LabelPlacement3D.DefaultTextOnly with
			// LabelPlacement3D.Default, which new point styles also get from
			// CreateSymbolWithColor.
			symbology.PointSymbol = MultiPointSymbol.Create(name, null, new PointSymbol[] { SimplePointSymbol.Create(symbolType, size, 3, fillColor, outlineColor, 1, .5f, .5f, 0) });
			symbology.LabelPlacement3D = LabelPlacement3D.Default;
			return symbology;
		}

		/// <summary>
		/// Builds the same result as GetDefaultLineSymbology with width 1.
		/// </summary>
		public static Symbology GetDefaultQuadSymbology(string name, Color col)
		{
			return new Symbology
			{
				LinePen = MultiPen.CreateSimplePen(name, null, col, 1),
				FillBrush = Vector.FillBrush.Hollow,
			};
		}

		/// <summary>
		/// The only factory that sets ShowLabel to true. The point symbol is emptied and the fill
		/// made hollow, leaving the labels as the visible part.
		/// </summary>
		public static Symbology GetDefaultLabelingSymbology(string name, Color col)
		{
			return new Symbology
			{
				PointSymbol = MultiPointSymbol.Empty,
				LinePen = MultiPen.Default,
				FillBrush = Vector.FillBrush.Hollow,
				Labeling = Labeling.Create(name, null, col),
				ShowLabel = true
			};
		}

		/// <summary>
		/// One random colour is applied to every requested part. The name is null, and
		/// isNewSymbology is true, so point parts also reset LabelPlacement3D.
		/// </summary>
		public static Symbology GetRandomSymbology(SymbologyPart symbologyParts)
		{
			Symbology symbology = new Symbology();
			Color col = ColorHelpers.getRandomColor();
			symbology.CreateSymbolWithColor(col, null/*stp index*/, symbologyParts, true);
			return symbology;
		}

		/// <summary>
		/// The copy starts from the field defaults, and CopyValuesTo then overwrites every stored
		/// value.
		/// </summary>
		public Symbology CreateCopy()
		{
			Symbology copy = new Symbology();
			CopyValuesTo(copy);
			return copy;
		}

		/// <summary>
		/// Writes the target's fields directly, skipping its setters, so the same part objects are
		/// shared with this instance and are not cloned. Because the setters are skipped, the
		/// single invalidateCachedSymbology call at the end is what clears the copy's own cached
		/// GDI description.
		/// </summary>
		public void CopyValuesTo(Symbology copy)
		{
			copy.showLabel = ShowLabel;
			copy.ShowLabel3D = ShowLabel3D;
			copy.labeling = Labeling;
			copy.labelPlacement3D = LabelPlacement3D;
			copy.transparency = transparency;
			copy.symbolScale = symbolScale;
			copy.linePen = LinePen;
			copy.lineSymbol3D = LineSymbol3D;
			copy.fillBrush = FillBrush;
			copy.topMaterial3D = TopMaterial3D;
			copy.sideMaterial3D = SideMaterial3D;
			copy.pointSymbol = PointSymbol;
			copy.pointSymbol3D = PointSymbol3D;
			copy.invalidateCachedSymbology();
		}

		/// <summary>
		/// Returns a square bitmap DefaultIconSize wide, drawn at the display DPI with this
		/// symbology's own transparency. The Graphics is disposed here, and the caller owns the
		/// bitmap. At DpiScaling 1.5 the icon is 36 by 36.
		/// </summary>
		public Bitmap GetPreviewIcon(SymbolCacheInstance cacheInstance, SymbologyPropertyType symbologyType,
			bool simplified, bool centerAndScale)
		{
			Bitmap bmp = new Bitmap(DefaultIconSize, DefaultIconSize);
			Graphics g = Graphics.FromImage(bmp);
			DrawPreview(cacheInstance, symbologyType, g, new Rectangle(0, 0, DefaultIconSize, DefaultIconSize), DisplayDpi, transparency, simplified, centerAndScale);
			g.Dispose();
			return bmp;
		}

		public Bitmap GetPolygonIcon(SymbolCacheInstance cacheInstance)
		{
			Bitmap bmp = new Bitmap(DefaultIconSize, DefaultIconSize);
			Graphics g = Graphics.FromImage(bmp);
			// The polygon preview receives the unscaled DPI, while the line and point icons
			// multiply it by symbolScale.
			DrawPolygonPreview(cacheInstance, g, new Rectangle(0, 0, DefaultIconSize, DefaultIconSize), DisplayDpi, transparency);
			g.Dispose();
			return bmp;
		}

		public Bitmap GetPolylineIcon(SymbolCacheInstance cacheInstance)
		{
			Bitmap bmp = new Bitmap(DefaultIconSize, DefaultIconSize);
			Graphics g = Graphics.FromImage(bmp);
			LinePen.DrawPreview(cacheInstance, g, new Rectangle(0, 0, DefaultIconSize, DefaultIconSize), DisplayDpi * symbolScale, transparency);
			g.Dispose();
			return bmp;
		}

		public Bitmap GetPointIcon(SymbolCacheInstance cacheInstance)
		{
			Bitmap bmp = new Bitmap(DefaultIconSize, DefaultIconSize);
			Graphics g = Graphics.FromImage(bmp);
			// true asks the point symbol to centre and scale itself into the icon, matching the
			// centerAndScale argument of DrawPreview.
			pointSymbol.DrawPreview(cacheInstance, g, new Rectangle(0, 0, DefaultIconSize, DefaultIconSize), DisplayDpi * symbolScale, transparency, true);
			g.Dispose();
			return bmp;
		}
		/// <summary>
		/// Multipoint icons look the same as single point icons.
		/// </summary>
		public Bitmap GetMultiPointIcon(SymbolCacheInstance cacheInstance)
		{
			return GetPointIcon(cacheInstance);
		}

		/// <summary>
		/// Draws three layers onto one bitmap: first the polygon, then the point symbol, then the
		/// line, each over the previous one.
		/// </summary>
		public Bitmap GetUnknownGeometryIcon(SymbolCacheInstance cacheInstance)
		{
			Bitmap bmp = new Bitmap(DefaultIconSize, DefaultIconSize);
			Graphics g = Graphics.FromImage(bmp);
			DrawPolygonPreview(cacheInstance, g, new Rectangle(0, 0, DefaultIconSize, DefaultIconSize), DisplayDpi, transparency);
			pointSymbol.DrawPreview(cacheInstance, g, new Rectangle(0, 0, DefaultIconSize, DefaultIconSize), DisplayDpi * symbolScale, transparency, true);
			LinePen.DrawPreview(cacheInstance, g, new Rectangle(0, 0, DefaultIconSize, DefaultIconSize), DisplayDpi * symbolScale, transparency);
			g.Dispose();
			return bmp;
		}

		public Bitmap GetTextLabelIcon(SymbolCacheInstance cacheInstance)
		{
			Bitmap bmp = new Bitmap(DefaultIconSize, DefaultIconSize);
			Graphics g = Graphics.FromImage(bmp);
			// Both flags are true, which DrawPreview passes as centerAndScale for labels, so the
			// label is centred and scaled into the icon.
			labeling.DrawPreview(cacheInstance, g, new Rectangle(0, 0, DefaultIconSize, DefaultIconSize), DisplayDpi, transparency, true, true);
			g.Dispose();
			return bmp;
		}

		public Bitmap GetCircleIcon(SymbolCacheInstance cacheInstance, bool drawCenterCross)
		{
			Bitmap bmp = new Bitmap(DefaultIconSize, DefaultIconSize);
			Graphics g = Graphics.FromImage(bmp);
			DrawCireclePreview(cacheInstance, g, new Rectangle(0, 0, DefaultIconSize, DefaultIconSize), DisplayDpi, transparency, drawCenterCross);
			g.Dispose();
			return bmp;
		}

		public Bitmap GetRectangleIcon(SymbolCacheInstance cacheInstance)
		{
			Bitmap bmp = new Bitmap(DefaultIconSize, DefaultIconSize);
			Graphics g = Graphics.FromImage(bmp);
			// The graphics are not saved or restored, because they are disposed before returning.
			// The current Transparency is used as it is.
			SetPreviewMode(g);
			GdiSymbology gdiSymbology = GetGdiSymbology(new SymbolSettings(cacheInstance, DisplayDpi));
			// At icon size 24 and DpiScaling 1: w = 18, h = 13, and the outline starts at (3, 4).
			// At DpiScaling 1.5: size 36, w = 27, h = 19, and the origin becomes (4, 6).
			int w = 3 * DefaultIconSize / 4;
			int h = DefaultIconSize / 2 + 1;
			if (gdiSymbology.IsFilled)
			{
				gdiSymbology.FillBrush.SetRenderingOrigin(g, 0, 0);
				// The fill starts half a pixel before the outline and is one pixel larger. For
				// size 24 it spans 2.5 to 21.5 horizontally, while the outline spans 3 to 21, so
				// no gap shows between fill and outline.
				gdiSymbology.FillBrush.FillRectangle(g, (int)(DpiScaling * 3) - .5f, (int)(DpiScaling * 4) - .5f, w + 1, h + 1);
			}
			gdiSymbology.LinePen.DrawRectangle(g, null, (int)(DpiScaling * 3), (int)(DpiScaling * 4), w, h);
			g.Dispose();
			return bmp;
		}
		/// <summary>
		/// вызывается, когда поменялось что-нибудь, что влияет на создание символа
		/// </summary>

		private void invalidateCachedSymbology()
		{
			// Only drops the stored reference; nothing is rebuilt at this point.
			_gdiSymbology = null;
		}
		#endregion

		#region GeoSymbology.кэш описания символа на основе gdi - работа с кэшом, но не сам кэш

		// По договору - каждый раз, когда меняется что-либо в символе, нужно дёрнуть invalidateCachedSymbology
		private GdiSymbology _gdiSymbology;
		#endregion

		/// <summary>
		/// Widens mapInfo.FullExtent by a pixel border converted into map units, so that lines and
		/// symbols overhanging the geometry stay inside the extent.
		/// </summary>
		public Extent GetAdjustedExtent(SymbolCacheInstance cacheInstance, DrawMapInfo mapInfo, float dpiFactor, bool symbolMode)
		{
			DVector2 cellSize = mapInfo.CellSize;
			Extent pixelExtent = mapInfo.FullExtent;
			// The border per unit of line width is symbolScale * DPI * dpiFactor / 96. For
			// example, scale 1, DPI 192 and factor 1 give 2.
			float mappedExtentBorder = symbolScale * mapInfo.DPI * dpiFactor / 96;
			float pixelLineBorder = 1;

			if (LinePen != null)
			{
				// на векторном устройстве мы указываем толщину линий вне масштаба!!!
				// так как масштаб мы заранее рассчитали и использовали при создании GdiSymbology,
				// то и расчет мы здесь производим  в пикселах вывода!
				pixelLineBorder = mappedExtentBorder * LinePen.Width;
			}

			// Adds one spare pixel and rounds to nearest. With border 2 and pen width 3,
			// pixelLineBorder is 6 and maxBorder is (int)(1 + 6 + 0.5) = 7. With no pen the result
			// is (int)2.5 = 2.
			int maxBorder = (int)(1 + pixelLineBorder + 0.5f);

			// хак для точечного символа, который чуть по-другому умеет оценивать размер выступающих за extent частей (а др. символы - нет)
			if (symbolMode && PointSymbol != null && !PointSymbol.IsEmpty)
			{
				// In symbol mode the point symbol is built at symbolScale * dpiFactor * DPI and
				// can enlarge the border with its own maximum overhang. A null GDI symbol counts
				// as 0, so the line border is kept.
				GdiMultiPointSymbol gdiMPSymb = PointSymbol.GetGdiMultiPointSymbol(new SymbolSettings(cacheInstance, symbolScale * dpiFactor * mapInfo.DPI));

				maxBorder = Math.Max(maxBorder, gdiMPSymb == null ? 0 : gdiMPSymb.MaxPointSymbolBorder);
			}

			// Multiplying by the cell size turns the pixel border into map units on each axis. For
			// example, 7 pixels at 0.5 units per cell grows each side by 3.5.
			pixelExtent.Min.X -= maxBorder * cellSize.X;
			pixelExtent.Max.X += maxBorder * cellSize.X;
			pixelExtent.Min.Y -= maxBorder * cellSize.Y;
			pixelExtent.Max.Y += maxBorder * cellSize.Y;
			return pixelExtent;
		}

		/// <summary>
		/// для создания пакетных стилей
		/// </summary>
		/// <param name="color"></param>
		/// <param name="symbologyParts"></param>
		public void CreateSymbolWithColor(Color color, string symbName, SymbologyPart symbologyParts, bool isNewSymbology = false)
		{
			if (symbologyParts.HasFlag(SymbologyPart.LinePen))
			{
				this.LinePen = MultiPen.Create(symbName, null, new SinglePen[] { SimpleSinglePen.Create(color, 1) });
			}
			if (symbologyParts.HasFlag(SymbologyPart.PointSymbol))
			{
				this.PointSymbol = MultiPointSymbol.Create(symbName, null, new PointSymbol[] { SimplePointSymbol.Create(SimplePointSymbolType.Circle, 7, 3, color, Color.Black, 1, .5f, .5f, 0) });
				if (isNewSymbology) LabelPlacement3D = LabelPlacement3D.Default;
			}
			if (symbologyParts.HasFlag(SymbologyPart.Labeling))
			{
				Labeling = Labeling.Create(symbName, null, color);
			}
			if (symbologyParts.HasFlag(SymbologyPart.FillBrush))
			{
				FillBrush = FillBrush.CreateSolid(symbName, null, color);
			}
			if (symbologyParts.HasFlag(SymbologyPart.PointSymbol3D))
			{
				// The 3D point symbol is derived from a null base with the colour applied.
				PointSymbol3D = MultiPointSymbol3D.GetWithAdjustedColor(null, symbName, color,false);
				if (isNewSymbology) LabelPlacement3D = LabelPlacement3D.Default;
			}
			if (symbologyParts.HasFlag(SymbologyPart.LabelPlacement3D))
			{
				LabelPlacement3D = LabelPlacement3D.GetWithAdjustedColor(null, symbName, color);
			}
			// When both material flags are set, one Material3D instance is assigned to both the
			// top and the side. When only one flag is set, only that material is created.
			if (symbologyParts.HasFlag(SymbologyPart.TopMaterial3D) &&
				symbologyParts.HasFlag(SymbologyPart.SideMaterial3D))
			{
				// могут быть 2 разных материала - один сверху, другой - в боковой поверхности
				TopMaterial3D = SideMaterial3D = Material3D.Create(color, symbName, "Simple");
			}

			else if (symbologyParts.HasFlag(SymbologyPart.TopMaterial3D))
			{
				TopMaterial3D = Material3D.Create(color, symbName, "Simple");
			}
			else if (symbologyParts.HasFlag(SymbologyPart.SideMaterial3D))
			{
				SideMaterial3D = Material3D.Create(color, symbName, "Simple");
			}
			if (symbologyParts.HasFlag(SymbologyPart.LineSymbol3D))
			{
				LineSymbol3D = LineSymbol3D.Create(color, symbName, "Simple");
			}
		}

		/// <summary>
		/// Keeps the existing parts and passes each to its GetWithAdjustedColor, so only the colour
		/// changes. Unlike CreateSymbolWithColor, the top and side materials are always handled
		/// separately.
		/// </summary>
		public void SetSymbolColor(Color color, string symbName, SymbologyPart symbologyParts, bool isNewSymbology = false)
		{
			if (symbologyParts.HasFlag(SymbologyPart.LinePen))
			{
				LinePen = MultiPen.GetWithAdjustedColor(LinePen, symbName, color);
			}
			if (symbologyParts.HasFlag(SymbologyPart.PointSymbol))
			{
				PointSymbol = MultiPointSymbol.GetWithAdjustedColor(PointSymbol, symbName, color);
				if (isNewSymbology) LabelPlacement3D = LabelPlacement3D.Default;
			}
			if (symbologyParts.HasFlag(SymbologyPart.Labeling))
			{
				Labeling = Labeling.GetWithAdjustedColor(Labeling, symbName, color);
			}
			if (symbologyParts.HasFlag(SymbologyPart.FillBrush))
			{
				FillBrush = FillBrush.GetWithAdjustedColor(FillBrush, symbName, color);
			}
			if (symbologyParts.HasFlag(SymbologyPart.PointSymbol3D))
			{
				PointSymbol3D = MultiPointSymbol3D.GetWithAdjustedColor(PointSymbol3D, symbName, color, true);
				if (isNewSymbology) LabelPlacement3D = LabelPlacement3D.Default;
			}
			if (symbologyParts.HasFlag(SymbologyPart.LabelPlacement3D))
			{
				LabelPlacement3D = LabelPlacement3D.GetWithAdjustedColor(LabelPlacement3D, symbName, color);
			}
			if (symbologyParts.HasFlag(SymbologyPart.TopMaterial3D))
			{
				TopMaterial3D = Material3D.GetWithAdjustedColor(TopMaterial3D, symbName, color);
			}
			if (symbologyParts.HasFlag(SymbologyPart.SideMaterial3D))
			{
				SideMaterial3D = Material3D.GetWithAdjustedColor(SideMaterial3D, symbName, color);
			}
			if (symbologyParts.HasFlag(SymbologyPart.LineSymbol3D))
			{
				LineSymbol3D = LineSymbol3D.GetWithAdjustedColor(LineSymbol3D, symbName, color);
			}
		}

		/// <summary>
		/// Public and mutable. DefaultIconSize reads it again on every access, so a change affects
		/// all icons made afterwards.
		/// </summary>
		public static int DefaultIconSizeNormalDpi = 24;

		/// <summary>
		/// описывает номер dpi, используемый для создания символов.
		/// т.е. символ создаётся так, как будто он нарисован на графике, имеющем bar 'DefaultDpi'
		/// физический экран может иметь un-RDefaultDpi, но это неважно, перерасчёт масштабной информации произойдёт последующим преобразованием.
		/// В принципе, на DefaultDpi==96 может быть изменён
		/// </summary>
		public const int SYMB_DPI = 96;

		private static ILocalizedProperties localizedProperties;

		/// <summary>
		/// Builds the localized property set lazily on the first read, loading it from the
		/// symbology resource manager. The setter can replace it, and assigning null makes the next
		/// read build it again.
		/// </summary>
		public static ILocalizedProperties LocalizedProperties
		{
			get
			{
				ILocalizedProperties result = localizedProperties;
				if (result == null)
				{
					CachedLocalizedProperties properties = new CachedLocalizedProperties(LocalizedEnums.Default, "LocalizedSymbologyProperties", true);
                    properties.LoadFromResManager(ResSymbologyProperties.ResourceManager);
					result = properties;
					localizedProperties = properties;
				}
				return result;
			}
			set { localizedProperties = value; }
		}

		/// <summary>
		/// Changes the settings of g for all later drawing. The preview methods call it inside a
		/// Save/Restore pair so the caller's settings come back afterwards.
		/// </summary>
		public static void SetPreviewMode(Graphics g)
		{
			g.PixelOffsetMode = PixelOffsetMode.None;
			g.TextRenderingHint = TextRenderingHint.AntiAlias;
			g.SmoothingMode = SmoothingMode.AntiAlias;
		}

		public static float DisplayDpi
		{
			get { return QUARONEX.LibGo.WinForms.GuiHelpers.DisplayDpi; }
		}

		public static float DpiScaling
		{
			get { return QUARONEX.LibGo.WinForms.GuiHelpers.DpiScaling; }
		}

		/// <summary>
		/// The result is truncated: DpiScaling 1.25 gives 30, and 1.3 gives (int)31.2 = 31.
		/// </summary>
		public static int DefaultIconSize
		{
			get
			{
				return (int)(DpiScaling * DefaultIconSizeNormalDpi);
			}
		}

		public static Size GetDefaultIconSize()
		{
			return new Size(DefaultIconSize, DefaultIconSize);
		}

		/// <summary>
		/// Picks one part for previews. Generic always maps to PointSymbol, whatever prefer3D says.
		/// Text and Image both map to Labeling, and unknown types map to None.
		/// </summary>
		public static SymbologyPart GetPrimarySymbologyPart(SymbologyPropertyType symbologyType, bool prefer3D)
		{
			switch (symbologyType)
			{
				case SymbologyPropertyType.Unused:
					return SymbologyPart.None;
				case SymbologyPropertyType.Generic:
					return SymbologyPart.PointSymbol;
				case SymbologyPropertyType.Point:
					return prefer3D ? SymbologyPart.PointSymbol3D : SymbologyPart.PointSymbol;
				case SymbologyPropertyType.Polygon:
					return prefer3D ? SymbologyPart.TopMaterial3D : SymbologyPart.FillBrush;
				case SymbologyPropertyType.Polyline:
					return prefer3D ? SymbologyPart.LineSymbol3D : SymbologyPart.LinePen;
				case SymbologyPropertyType.Text:
				case SymbologyPropertyType.Image:
					return SymbologyPart.Labeling;
				default:
					return SymbologyPart.None;
			}
		}

		/// <summary>
		/// Returns a flag set rather than a single part. Polygon with include3D gives FillBrush |
		/// TopMaterial3D | SideMaterial3D. Polyline with include3D adds both materials next to
		/// LineSymbol3D.
		/// </summary>
		public static SymbologyPart GetPrimarySymbologyParts(SymbologyPropertyType symbologyType, bool include3D)
		{
			switch (symbologyType)
			{
				case SymbologyPropertyType.Unused:
					return SymbologyPart.None;
				case SymbologyPropertyType.Generic:
					return SymbologyPart.LinePen | SymbologyPart.FillBrush | SymbologyPart.PointSymbol;
				case SymbologyPropertyType.Point:
					if (!include3D)
						return SymbologyPart.PointSymbol;
					return SymbologyPart.PointSymbol | SymbologyPart.PointSymbol3D;
				case SymbologyPropertyType.Polygon:
					if (!include3D)
						return SymbologyPart.FillBrush;
					return SymbologyPart.FillBrush | SymbologyPart.TopMaterial3D | SymbologyPart.SideMaterial3D;
				case SymbologyPropertyType.Polyline:
					if (!include3D)
						return SymbologyPart.LinePen;
					return SymbologyPart.LinePen | SymbologyPart.LineSymbol3D | SymbologyPart.TopMaterial3D | SymbologyPart.SideMaterial3D;
				case SymbologyPropertyType.Text:
				case SymbologyPropertyType.Image:
					return SymbologyPart.Labeling;
				default:
					return SymbologyPart.None;
			}
		}

		/// <summary>
		/// Lazy iterator: the flags are read only when the sequence is enumerated, and the yield
		/// order is fixed per type. Labeling appears when includeLabel2D is set, or when include3D
		/// and includeLabel3D are both set. Unknown types and Unused yield nothing.
		/// </summary>
		public static IEnumerable<SymbologyPart> GetSymbologyParts(SymbologyPropertyType symbologyType, bool includeLabel2D, bool include3D = false, bool includeLabel3D = false,
			bool drawPoints3D = false, bool drawLines3D = false, bool drawExtrudedVertical = false, bool drawExtrudedHorizontal = false)
		{
			switch (symbologyType)
			{
				case SymbologyPropertyType.Unused:
					yield break;
				case SymbologyPropertyType.Generic:
					yield return SymbologyPart.PointSymbol;
					yield return SymbologyPart.LinePen;
					yield return SymbologyPart.FillBrush;
					break;
				case SymbologyPropertyType.Point:
					yield return SymbologyPart.PointSymbol;
					if (includeLabel2D || (include3D && includeLabel3D))
						yield return SymbologyPart.Labeling;
					if (include3D)
					{
						yield return SymbologyPart.PointSymbol3D;
						if (includeLabel3D)
							yield return SymbologyPart.LabelPlacement3D;
					}
					break;
				case SymbologyPropertyType.Polygon:
					yield return SymbologyPart.FillBrush;
					yield return SymbologyPart.LinePen;
					if (includeLabel2D || (include3D && includeLabel3D))
						yield return SymbologyPart.Labeling;
					if (include3D)
					{
						yield return SymbologyPart.TopMaterial3D;
						if (drawExtrudedVertical)
							yield return SymbologyPart.SideMaterial3D;
						if (drawLines3D)
							yield return SymbologyPart.LineSymbol3D;
						if (drawPoints3D)
							yield return SymbologyPart.PointSymbol3D;
						if (includeLabel3D)
						{
							yield return SymbologyPart.LabelPlacement3D;
							yield return SymbologyPart.PointSymbol;
						}
					}
					break;
				case SymbologyPropertyType.Polyline:
					yield return SymbologyPart.LinePen;
					if (includeLabel2D || (include3D && includeLabel3D))
						yield return SymbologyPart.Labeling;
					if (include3D)
					{
						// LineSymbol3D is yielded when drawLines3D is set or no extrusion is
						// requested. With include3D alone, a polyline gives LinePen followed by
						// LineSymbol3D.
						if (drawLines3D || !(drawExtrudedVertical || drawExtrudedHorizontal))
							yield return SymbologyPart.LineSymbol3D;
						if (drawPoints3D)
							yield return SymbologyPart.PointSymbol3D;
						if (drawExtrudedVertical)
							yield return SymbologyPart.SideMaterial3D;
						if (drawExtrudedHorizontal)
							yield return SymbologyPart.TopMaterial3D;
						if (includeLabel3D)
						{
							// PointSymbol follows LabelPlacement3D because the 3D label-placement
							// preview draws with PointSymbol and Labeling.
							yield return SymbologyPart.LabelPlacement3D;
							yield return SymbologyPart.PointSymbol;
						}
					}
					break;
				case SymbologyPropertyType.Text:
					yield return SymbologyPart.Labeling;
					if (include3D)
					{
						yield return SymbologyPart.LabelPlacement3D;
						yield return SymbologyPart.PointSymbol;
					}
					break;
				case SymbologyPropertyType.Image:
					yield return SymbologyPart.Labeling;
					break;
			}
		}

		/// <summary>
		/// ORs all parts together. A null or empty sequence gives None, and repeated parts have no
		/// further effect.
		/// </summary>
		public static SymbologyPart MergeSymbologyParts(IEnumerable<SymbologyPart> parts)
		{
			SymbologyPart result = SymbologyPart.None;
			if (parts != null)
			{
				foreach (SymbologyPart part in parts)
				{
					result |= part;
				}
			}
			return result;
		}

		/// <summary>
		/// Starting values for a new instance. The 3D label placement starts as DefaultTextOnly,
		/// while the point factories switch it to Default.
		/// </summary>
		private MultiPen linePen = MultiPen.Default;
		private LineSymbol3D lineSymbol3D = LineSymbol3D.Default;
		private FillBrush fillBrush = FillBrush.Default;
		private Material3D topMaterial3D = Material3D.Default;
		private Material3D sideMaterial3D = Material3D.Default;
		private MultiPointSymbol pointSymbol = MultiPointSymbol.Default;
		private MultiPointSymbol3D pointSymbol3D = MultiPointSymbol3D.Default;
		private Labeling labeling = Labeling.Default;
		private LabelPlacement3D labelPlacement3D = LabelPlacement3D.DefaultTextOnly;
		/// <summary>
		/// Labels start hidden, with transparency 0 and symbol scale 1.
		/// </summary>
		private bool showLabel;
		private int transparency;
		private float symbolScale = 1;

		#region GeoSymbology.рисование символа - isDPIAdaptive описывается истинным кол-вом точек на 1 дюйм, используемых для получения символа (на экранах - 96)

		/// <summary>
		/// Generic draws fill, point and line into the same rectangle in that order, so the line
		/// ends up on top. Every other type draws only its primary 2D part, because prefer3D is
		/// passed as false.
		/// </summary>
		public void DrawPreview(SymbolCacheInstance cacheInstance, SymbologyPropertyType symbologyType,
					Graphics g, Rectangle rectangle, float dpi, float transp, bool simplified, bool centerAndScale)
		{

			if (symbologyType == SymbologyPropertyType.Generic)
			{
				DrawPreview(cacheInstance, SymbologyPart.FillBrush,
					g, rectangle, dpi, transp, simplified, centerAndScale);
				DrawPreview(cacheInstance, SymbologyPart.PointSymbol,
					g, rectangle, dpi, transp, simplified, centerAndScale);
				DrawPreview(cacheInstance, SymbologyPart.LinePen,
					g, rectangle, dpi, transp, simplified, centerAndScale);
			}
			else
			{
				DrawPreview(cacheInstance, GetPrimarySymbologyPart(symbologyType, false), g, rectangle, dpi, transp, simplified, centerAndScale);
			}
		}

		public void DrawPreview(SymbolCacheInstance cacheInstance, SymbologyPart symbologyPart,
			Graphics g, Rectangle rectangle, float dpi, float transp, bool simplified, bool centerAndScale)
		{

			// Line, simplified fill, point and 3D point previews scale dpi by symbolScale; the 3D
			// line, the materials and the labels do not. None and combined flag values match no
			// case and draw nothing.
			switch (symbologyPart)
			{
				case SymbologyPart.LinePen:
					LinePen.DrawPreview(cacheInstance, g, rectangle, dpi * symbolScale, transp);
					break;
				case SymbologyPart.FillBrush:
					if (simplified)
						FillBrush.DrawPreview(cacheInstance, g, rectangle, dpi * symbolScale, transp);
					else
						DrawPolygonPreview(cacheInstance, g, rectangle, dpi, transp);
					break;
				case SymbologyPart.PointSymbol:
					PointSymbol.DrawPreview(cacheInstance, g, rectangle, dpi * symbolScale, transp, centerAndScale);
					break;
				case SymbologyPart.LineSymbol3D:
					LineSymbol3D.DrawPreview(cacheInstance, g, rectangle, dpi, transp);
					break;
				case SymbologyPart.TopMaterial3D:
					TopMaterial3D.DrawPreview(cacheInstance, g, rectangle, dpi, transp);
					break;
				case SymbologyPart.SideMaterial3D:
					SideMaterial3D.DrawPreview(cacheInstance, g, rectangle, dpi, transp);
					break;
				case SymbologyPart.PointSymbol3D:
					PointSymbol3D.DrawPreview(cacheInstance, g, rectangle, dpi * symbolScale, transp);
					break;
				case SymbologyPart.Labeling:
					Labeling.DrawPreview(cacheInstance, g, rectangle, dpi, transp, centerAndScale, centerAndScale);
					break;
				case SymbologyPart.LabelPlacement3D:
					LabelPlacement3D.DrawPreview(cacheInstance, g, rectangle, dpi, transp, centerAndScale, PointSymbol, Labeling);
					break;
			}
		}
		/// <summary>
		/// Saves the graphics state and the current transparency, then clips to r. It sets
		/// Transparency through the setter, which clamps the value, truncates it to int (37.9
		/// becomes 37) and clears the cache, so the GDI symbology is built with the preview
		/// transparency. The finally block restores both, even if drawing throws.
		/// </summary>
		public void DrawPolygonPreview(SymbolCacheInstance cacheInstance, Graphics g, Rectangle r, float dpi, float transp)
		{
			GraphicsState state = g.Save();
			int oldTransparency = transparency;
			try
			{
				g.IntersectClip(r);
				SetPreviewMode(g);
				this.Transparency = (int)transp;
				GdiSymbology symbol = GetGdiSymbology(new SymbolSettings(cacheInstance, dpi));
				PointF[] points = new PointF[5];
				// The five points form a closed ring whose last point repeats the first. For r =
				// (0, 0, 24, 24) they are (6, 4.8), (20.4, 7.2), (13.92, 19.2), (3, 12) and back
				// to (6, 4.8).
				points[0] = new PointF(r.X + 0.25f * r.Width, r.Y + 0.2f * r.Height);
				points[1] = new PointF(r.X + 0.85f * r.Width, r.Y + 0.3f * r.Height);
				points[2] = new PointF(r.X + 0.58f * r.Width, r.Y + 0.8f * r.Height);
				points[3] = new PointF(r.X + 0.125f * r.Width, r.Y + 0.5f * r.Height);
				points[4] = new PointF(r.X + 0.25f * r.Width, r.Y + 0.2f * r.Height);
				if (symbol.IsFilled)
				{
					symbol.FillBrush.SetRenderingOrigin(g, r.X, r.Y);
					symbol.FillBrush.FillPolygon(g, points);
				}
				symbol.LinePen.DrawRing(g, null, points);
			}
			finally
			{
				g.Restore(state);
				this.Transparency = oldTransparency;
			}
		}

		/// <summary>
		/// Same save, clip, temporary-transparency and restore sequence as the polygon preview,
		/// drawn as a closed square from 20% to 80% of r on both axes.
		/// </summary>
		public void DrawRectanglePreview(SymbolCacheInstance cacheInstance, Graphics g, Rectangle r, float dpi, float transp)
		{
			GraphicsState state = g.Save();
			int oldTransparency = transparency;
			try
			{
				g.IntersectClip(r);
				SetPreviewMode(g);
				this.Transparency = (int)transp;
				GdiSymbology symbol = GetGdiSymbology(new SymbolSettings(cacheInstance, dpi));
				PointF[] points = new PointF[5];
				points[0] = new PointF(r.X + 0.2f * r.Width, r.Y + 0.2f * r.Height);
				points[1] = new PointF(r.X + 0.8f * r.Width, r.Y + 0.2f * r.Height);
				points[2] = new PointF(r.X + 0.8f * r.Width, r.Y + 0.8f * r.Height);
				points[3] = new PointF(r.X + 0.2f * r.Width, r.Y + 0.8f * r.Height);
				points[4] = new PointF(r.X + 0.2f * r.Width, r.Y + 0.2f * r.Height);
				if (symbol.IsFilled)
				{
					symbol.FillBrush.SetRenderingOrigin(g, r.X, r.Y);
					symbol.FillBrush.FillPolygon(g, points);
				}
				symbol.LinePen.DrawRing(g, null, points);
			}
			finally
			{
				g.Restore(state);
				this.Transparency = oldTransparency;
			}
		}
		/// <summary>
		/// Same state and transparency handling as the other previews, but the fill origin is (0,
		/// 0) instead of the corner of r.
		/// </summary>
		public void DrawCireclePreview(SymbolCacheInstance cacheInstance, Graphics g, Rectangle r, float dpi, float transp, bool drawCenterCross)
		{
			System.Drawing.Drawing2D.GraphicsState state = g.Save();
			int oldTransparency = transparency;
			try
			{
				g.IntersectClip(r);
				SetPreviewMode(g);
				this.Transparency = (int)transp;
				GdiSymbology symbol = GetGdiSymbology(new SymbolSettings(cacheInstance, dpi));

				// For r = (0, 0, 24, 24): the centre is (12, 12), d = 18 and rr = 9. The outline
				// is the ellipse at (3, 3) with size 18, and the fill at (2.5, 2.5) with size 19
				// overlaps it by half a pixel.
				int cx = r.X + r.Width / 2;
				int cy = r.Y + r.Height / 2;
				int d = 3 * r.Width / 4;
				int rr = d / 2;
				if (symbol.IsFilled)
				{
					symbol.FillBrush.SetRenderingOrigin(g, 0, 0);
					symbol.FillBrush.FillEllipse(g, cx - rr - .5f, cy - rr - .5f, d + 1, d + 1);
				}
				symbol.LinePen.DrawEllipse(g, null, cx - rr, cy - rr, d, d);

				if (drawCenterCross)
				{
					// The cross arms grow with the ratio of the drawing DPI to the display DPI,
					// truncated. Equal DPIs give dd = 2, so each diagonal runs 4 pixels; double
					// the DPI gives dd = 4.
					int dd = (int)(dpi / DisplayDpi * 2);
					symbol.LinePen.DrawLine(g, null, cx - dd, cy - dd, cx + dd, cy + dd);
					symbol.LinePen.DrawLine(g, null, cx + dd, cy - dd, cx - dd, cy + dd);
				}
			}
			finally
			{
				g.Restore(state);
				this.Transparency = oldTransparency;
			}
		}
        #endregion
	}
}
