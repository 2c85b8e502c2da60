/*
 * Concrete symbology wrappers for points, lines, polygons, labels and flight lines. Each one
 * passes its own static default Symbology and a SymbologyPropertyType to the base, copies itself
 * with CreateCopy for editing, and hands out a fresh copy from Create. ImportFromXml builds a new
 * instance and reads the Symbology child, and ToString returns the name of the part of the
 * Symbology that the type draws. The point type adds two flags that are persisted to XML, take
 * part in equality and appear in the property grid only when View3D is enabled.
 */
using System.ComponentModel;
using System.Drawing;
using System.Xml;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibViewer.View3D.Helpers
{
    public class NewPointSymbology : NewGraphicsSymbology
    {
        /// <summary>
        /// Every instance made by the constructor references this one object until an import or a
        /// copy assigns a different Symbology.
        /// </summary>
        private static Symbology defaultSymbology = new();

        /// <summary>
        /// When true, Create for 3D replaces the 2D point symbol with one built from the 3D
        /// symbol's preview image.
        /// </summary>
        [PropGrid]
        [Category("Symbology3D")]
        public bool Generate2DSymbolFrom3DSymbol { get; set; } = true;

        [PropGrid]
        [Category("Symbology3D")]
        public bool UseNewSymbolAsDefault { get; set; } = false;

        public NewPointSymbology() : base(SymbologyPropertyType.Point, defaultSymbology) { }

        public override bool Equals(object? obj)
        {
            // Unlike the base, this also compares the two flags, and only against other
            // NewPointSymbology objects.
            return obj is NewPointSymbology symb && this.Generate2DSymbolFrom3DSymbol == symb.Generate2DSymbolFrom3DSymbol
                   && this.UseNewSymbolAsDefault == symb.UseNewSymbolAsDefault && this.Symbology.IsEqualSymbology(symb.Symbology);
        }

        public override int GetHashCode()
        {
            // Each flag is mixed in as (hash * 397) ^ flag. For example, a symbology hash of 1
            // with both flags true gives (1*397)^1 = 396, then (396*397)^1 = 157213.
            int hashCode = Symbology.GetSymbologyHashCode();
            hashCode = (hashCode * 397) ^ Generate2DSymbolFrom3DSymbol.GetHashCode();
            hashCode = (hashCode * 397) ^ UseNewSymbolAsDefault.GetHashCode();
            return hashCode;
        }

        public static NewPointSymbology ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            var result = new NewPointSymbology();
            var symNode = xmlNode.SelectSingleNode("Symbology");
            if (symNode != null)
            {
                result.Symbology = Symbology.ImportFromXml(importSettings, symNode, errorLogger);
            }
            // The local value is copied only when importOptionalValue returns true, so otherwise
            // the property keeps its initializer value: true here and false for
            // UseNewSymbolAsDefault.
            var generate2DSymbol = false;
            if (XmlHelper.importOptionalValue(importSettings, xmlNode, "Generate2DSymbolFrom3DSymbol", ref generate2DSymbol, errorLogger))
                result.Generate2DSymbolFrom3DSymbol = generate2DSymbol;
            var useNewSymbolAsDefault = false;
            if (XmlHelper.importOptionalValue(importSettings, xmlNode, "UseNewSymbolAsDefault", ref useNewSymbolAsDefault, errorLogger))
                result.UseNewSymbolAsDefault = useNewSymbolAsDefault;
            return result;
        }

        public override void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            base.ExportToXml(exportSettings, xmlNode);
            // The flags are written after the Symbology child that the base adds.
            XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "Generate2DSymbolFrom3DSymbol", Generate2DSymbolFrom3DSymbol);
            XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "UseNewSymbolAsDefault", UseNewSymbolAsDefault);
        }

        public override string ToString()
        {
            return Symbology.PointSymbol.Name;
        }

        protected override NewGraphicsSymbology createCopy()
        {
            // The flags are copied too, so the editor's working copy starts with the same
            // settings.
            return new NewPointSymbology() { Symbology = this.Symbology.CreateCopy(), Generate2DSymbolFrom3DSymbol = this.Generate2DSymbolFrom3DSymbol, UseNewSymbolAsDefault = this.UseNewSymbolAsDefault };
        }

        protected override PropBag createPropBag(SymbolLists? pointSymbolList)
        {
            var propBag = base.createPropBag(pointSymbolList);
            // Adds this object's own PropGrid properties to the bag; both flags are then hidden
            // unless hasView3D was set on this working copy.
            propBag.addProperties(this, this, "Symbology", [new PropGridAttribute()], false, false);
            propBag["Generate2DSymbolFrom3DSymbol"].Browsable = this.hasView3D;
            propBag["UseNewSymbolAsDefault"].Browsable = this.hasView3D;
            return propBag;
        }

        public Symbology Create(bool for3D = false)
        {
            var symbology = this.Symbology.CreateCopy();
            // The 2D symbol is replaced only for 3D use, with the flag on and a 3D preview image
            // present; otherwise the copy is returned as is.
            if (for3D && this.Generate2DSymbolFrom3DSymbol && symbology.PointSymbol3D.Preview != null)
            {
                // The image symbol's size is the preview's pixel size divided by PreviewDpiScaling
                // and truncated, so a 65×64 preview at scaling 2 gives 32×32.
                symbology.PointSymbol = MultiPointSymbol.Create("GeneratedSymbol", null, [ImagePointSymbol.Create(symbology.PointSymbol3D.Preview, (int)(symbology.PointSymbol3D.Preview.Width / symbology.PointSymbol3D.PreviewDpiScaling), (int)(symbology.PointSymbol3D.Preview.Height / symbology.PointSymbol3D.PreviewDpiScaling))]);
            }
            return symbology;
        }
    }

    public class NewLineSymbology : NewGraphicsSymbology
    {
        private static Symbology defaultSymbology = new();

        /// <summary>
        /// Reads only the Symbology child; the constructor's default stays when that child is
        /// absent.
        /// </summary>
        public static new NewLineSymbology ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            var result = new NewLineSymbology();
            result.ImportSymbology(importSettings, xmlNode, errorLogger);
            return result;
        }

        public NewLineSymbology() : base(SymbologyPropertyType.Line, defaultSymbology) { }

        protected override NewGraphicsSymbology createCopy()
        {
            return new NewLineSymbology() { Symbology = this.Symbology.CreateCopy() };
        }

        /// <summary>
        /// Returns a copy, so callers can change it without affecting the Symbology stored here.
        /// </summary>
        public Symbology Create()
        {
            return this.Symbology.CreateCopy();
        }

        public override string ToString()
        {
            return Symbology.LinePen.Name;
        }
    }

    public class NewPolygonSymbology : NewGraphicsSymbology
    {
        private static Symbology defaultSymbology = new();

        public static new NewPolygonSymbology ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            var result = new NewPolygonSymbology();
            result.ImportSymbology(importSettings, xmlNode, errorLogger);
            return result;
        }

        public NewPolygonSymbology() : base(SymbologyPropertyType.Polygon, defaultSymbology) { }

        protected override NewGraphicsSymbology createCopy()
        {
            return new NewPolygonSymbology() { Symbology = this.Symbology.CreateCopy() };
        }

        public Symbology Create()
        {
            return this.Symbology.CreateCopy();
        }

        public override string ToString()
        {
            return Symbology.FillBrush.Name;
        }
    }

    public class NewLabelSymbology : NewGraphicsSymbology
    {
        /// <summary>
        /// The label default has a hollow fill, empty 2D and 3D point symbols, the default pen and
        /// labeling, and labels shown in 2D and 3D with text-only 3D placement.
        /// </summary>
        private static Symbology defaultSymbology = new()
        {
            FillBrush = FillBrush.Hollow,
            PointSymbol = MultiPointSymbol.Empty,
            PointSymbol3D = MultiPointSymbol3D.Empty,
            LinePen = MultiPen.Default,
            ShowLabel = true,
            ShowLabel3D = true,
            LabelPlacement3D = LabelPlacement3D.DefaultTextOnly,
            Labeling = Labeling.Default
        };

        public static new NewLabelSymbology ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            var result = new NewLabelSymbology();
            result.ImportSymbology(importSettings, xmlNode, errorLogger);
            return result;
        }

        public NewLabelSymbology() : base(SymbologyPropertyType.Label, defaultSymbology) { }

        protected override NewGraphicsSymbology createCopy()
        {
            return new NewLabelSymbology() { Symbology = this.Symbology.CreateCopy() };
        }

        public Symbology Create()
        {
            return this.Symbology.CreateCopy();
        }

        public override string ToString()
        {
            // Uses the labeling's name rather than a pen or brush name.
            return Symbology.Labeling.Name;
        }
    }

    public class NewFlightLineSymbology : NewGraphicsSymbology
    {
        /// <summary>
        /// The default pen is a blue simple pen named FlightLine.
        /// </summary>
        private static Symbology defaultSymbology = new()
        {
            LinePen = MultiPen.CreateSimplePen("FlightLine", null, Color.Blue, 1)
        };

        public static new NewFlightLineSymbology ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            var result = new NewFlightLineSymbology();
            result.ImportSymbology(importSettings, xmlNode, errorLogger);
            return result;
        }

        /// <summary>
        /// Reuses the Line property type, so the editor and preview treat this type like a line.
        /// </summary>
        public NewFlightLineSymbology() : base(SymbologyPropertyType.Line, defaultSymbology) { }

        protected override NewGraphicsSymbology createCopy()
        {
            return new NewFlightLineSymbology() { Symbology = this.Symbology.CreateCopy() };
        }

        public Symbology Create()
        {
            return this.Symbology.CreateCopy();
        }

        public override string ToString()
        {
            return Symbology.LinePen.Name;
        }
    }
}
