/*
 * Builds a PlyCloudDataset from XML loader settings when the format is PLY, and returns null
 * otherwise so the next loader is tried.
 */
using System.Xml;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Data.PointCloud;

public class PlyCloudDatasetLoader : CloudDatasetLoader
{
    public override CloudDataset TryLoad(
      PointCloudFormat cloudFormat,
      string path,
      ExportImportSettings importSettings,
      XmlNode xmlNode,
      ImportErrorLogger errorLogger)
    {
      if (cloudFormat != PointCloudFormat.Ply)
        return null;
      int colorMax = 255;
      // ColorMax stays 255 if the attribute is missing.
      importSettings.importAttribute<int>(xmlNode, "ColorMax", ref colorMax, errorLogger);
      // Stays null without the attribute; the WKT is parsed only when present.
      ISpatRef spatRef = null;
      string spatRefWkt = null;
      if (importSettings.importOptionalAttribute<string>(xmlNode, "SpatialReference", ref spatRefWkt, errorLogger))
        spatRef = SpatRefHelpers.CreateFromWkt(spatRefWkt, true);
      return new PlyCloudDataset(path, spatRef, colorMax);
    }
}
