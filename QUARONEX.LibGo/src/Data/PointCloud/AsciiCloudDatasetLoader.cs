/*
 * Builds an ASCII point cloud dataset from import settings, returning null for any other format so
 * that the format is left unhandled here. It reads the delimiter, column format, start line, color
 * maximum and an optional WKT spatial reference from the XML node, starting from the defaults set
 * just before each call, and passes them all to AsciiCloudDataset.
 */
using System.Xml;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Data.PointCloud;

public class AsciiCloudDatasetLoader : CloudDatasetLoader
{
    public override CloudDataset TryLoad(PointCloudFormat cloudFormat, string path, ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
    {
        if (cloudFormat != PointCloudFormat.Ascii)
            return null;

        var delimiter = " ";
        XmlHelper.importAttribute(importSettings, xmlNode, "Delimiter", ref delimiter, errorLogger);

        var format = "xyz";
        XmlHelper.importAttribute(importSettings, xmlNode, "Format", ref format, errorLogger);

        var startLine = 0;
        XmlHelper.importAttribute(importSettings, xmlNode, "StartLine", ref startLine, errorLogger);

        var colorMax = 255;
        XmlHelper.importAttribute(importSettings, xmlNode, "ColorMax", ref colorMax, errorLogger);

        ISpatRef spatialReference = null;
        string srsWkt = null;
        // The spatial reference stays null unless this optional attribute is present, in which
        // case its WKT text is parsed.
        if (XmlHelper.importOptionalAttribute(importSettings, xmlNode, "SpatialReference", ref srsWkt, errorLogger))
            spatialReference = SpatRefHelpers.CreateFromWkt(srsWkt, true);

        return new AsciiCloudDataset(path, delimiter, format, spatialReference, startLine, colorMax);
    }
}
