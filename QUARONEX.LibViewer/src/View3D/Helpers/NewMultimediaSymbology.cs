/*
 * Defines point symbology for multimedia items. Each instance is built from a shared static
 * default, can then be filled from XML, and hands out copies of its Symbology.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Xml;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace QUARONEX.LibViewer.View3D.Helpers;

public class NewMultimediaSymbology : NewGraphicsSymbology {
    public NewMultimediaSymbology()
        : base(SymbologyPropertyType.Point, defaultSymbology)
    {
    }

    /// <summary>
    /// The 2D symbol is an image read from Icons\multimedia.png under the program folder, with a
    /// blue, underlined 9-point Arial label. The 3D point symbol is empty, but the 3D label is
    /// shown.
    /// </summary>
    private static Symbology defaultSymbology = new() {

        PointSymbol = MultiPointSymbol.CreateSimpleImageSymbol("MultimediaSymbol", "General", MiscHelpers.ProgramFolder +"\\Icons\\multimedia.png"),

        ShowLabel = true,
		Labeling = Labeling.Create( "Link", "General", new Font("Arial", 9, FontStyle.Underline),Color.Blue, ContentAlignment.BottomRight, 0, 0, TextAlignment.Auto),

        PointSymbol3D = MultiPointSymbol3D.Empty,

        ShowLabel3D = true,
        LabelPlacement3D = LabelPlacement3D.Create("Multimedia", "General", LabelType.VariableText, SizeUnit.Pixel, 40, 20, 10, HorizontalAlignment.Right, LabelMonitorAlignment.False, SizeUnit.Pixel, 2, 1, 0.5f, RestrictLabelSizeFlags.None, 0.1f, 2, 0, 0, true, Color.Black, Color.White, true, true)
    };

    /// <summary>
    /// Starts from the defaults, then lets ImportSymbology overwrite them from xmlNode and report
    /// problems to errorLogger.
    /// </summary>
    public static NewMultimediaSymbology ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
    {
        var s = new NewMultimediaSymbology();
        s.ImportSymbology(importSettings, xmlNode, errorLogger);
        return s;
    }

    protected override NewGraphicsSymbology createCopy()
    {
        return new NewMultimediaSymbology() {
            Symbology = this.Symbology.CreateCopy()
        };
    }

    public Symbology Create()
    {
        return Symbology.CreateCopy();
    }

    public override string ToString()
    {
        // Returns the 2D point symbol's name.
        return Symbology.PointSymbol.Name;
    }
}
