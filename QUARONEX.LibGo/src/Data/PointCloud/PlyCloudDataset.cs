/*
 * Reads a PLY file and fills the point list from the element named "vertex" in any case, taking
 * float or double coordinates, colors from red/green/blue or a scaled intensity, and alpha and
 * class with fixed defaults when absent. It also derives the bounding envelope and z mean and
 * standard deviation the same way as the text loader.
 */
using System;
using System.Xml;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Data.PointCloud;

public class PlyCloudDataset : CloudDataset
{
    public int colorMax;

    public override PointCloudFormat Format => PointCloudFormat.Ply;

    public PlyCloudDataset(string file, ISpatRef spatRef, int colorMax = 255)
      : base(file)
    {
      using IDisposable processScope = ProcessInfo.Create(out ProcessInfo info, ResLibGoDataStrings.Loading_Data___, null, null);
      using IProgressBar progressBar = info.Pbc?.Create(ResLibGoDataStrings.Loading_Data___, ProgressStyle.Marquee);
      this.colorMax = colorMax;
      using IStreamHandler streamHandler = FS.OpenFile(this.FilePath);
      PlyFile plyFile = PlyFile.Open(streamHandler.Stream);
      // One point is reused for every item; all its fields are overwritten before it is copied
      // into the list.
      CloudPoint cloudPoint = new CloudPoint();
      double sumZ = 0.0;
      double sumZSquared = 0.0;
      // Other elements are read through and discarded so the stream reaches later elements in file
      // order.
      foreach (PlyElement plyElement in plyFile.EnumerateElements())
      {
        if ("vertex".Equals(plyElement.Name, StringComparison.InvariantCultureIgnoreCase))
        {
          DBoundingBox boundingBox = DBoundingBox.Empty;
          // Sized to the element count up front and filled by index.
          Points = new HugeList<CloudPoint>(plyElement.ElementCount, -1L);
          PlyProperty<float> xFloat = plyElement["x"] as PlyProperty<float>;
          PlyProperty<float> yFloat = plyElement["y"] as PlyProperty<float>;
          PlyProperty<float> zFloat = plyElement["z"] as PlyProperty<float>;
          PlyProperty<double> xDouble = plyElement["x"] as PlyProperty<double>;
          PlyProperty<double> yDouble = plyElement["y"] as PlyProperty<double>;
          PlyProperty<double> zDouble = plyElement["z"] as PlyProperty<double>;
          // The type of x decides for all three coordinates, so y and z must have the same type.
          bool isDouble = xDouble != null;
          // A missing property becomes a dummy with a constant value: 0 for colors and class, 255
          // for alpha.
          PlyProperty<byte> red = plyElement["red"] as PlyProperty<byte> ?? PlyProperty<byte>.CreateDummy("dummy", 0);
          PlyProperty<byte> green = plyElement["green"] as PlyProperty<byte> ?? PlyProperty<byte>.CreateDummy("dummy", 0);
          PlyProperty<byte> blue = plyElement["blue"] as PlyProperty<byte> ?? PlyProperty<byte>.CreateDummy("dummy", 0);
          PlyProperty<byte> alpha = plyElement["alpha"] as PlyProperty<byte> ?? PlyProperty<byte>.CreateDummy("dummy", byte.MaxValue);
          // The intensity property "p" is used only when there is no red property.
          PlyProperty<ushort> intensity = red.Name == "dummy" ? plyElement["p"] as PlyProperty<ushort> : null;
          PlyProperty<byte> classification = plyElement["class"] as PlyProperty<byte> ?? PlyProperty<byte>.CreateDummy("dummy", 0);
          // E.g. colorMax 65535 maps an intensity of 65535 to 255.
          double colorScale = 255.0 / this.colorMax;
          for (long index = 0; index < plyElement.ElementCount; ++index)
          {
            // Advances every property's Current value to the next item.
            plyElement.ReadItem();
            if (isDouble)
            {
              cloudPoint.Coordinate.X = xDouble.Current;
              cloudPoint.Coordinate.Y = yDouble.Current;
              cloudPoint.Coordinate.Z = zDouble.Current;
            }
            else
            {
              cloudPoint.Coordinate.X = xFloat.Current;
              cloudPoint.Coordinate.Y = yFloat.Current;
              cloudPoint.Coordinate.Z = zFloat.Current;
            }
            sumZ += cloudPoint.Coordinate.Z;
            sumZSquared += cloudPoint.Coordinate.Z * cloudPoint.Coordinate.Z;
            if (intensity != null)
              cloudPoint.Color.Red = cloudPoint.Color.Green = cloudPoint.Color.Blue = (byte) ColorValue.CropBoth(intensity.Current * colorScale);
            else
            {
              cloudPoint.Color.Red = red.Current;
              cloudPoint.Color.Green = green.Current;
              cloudPoint.Color.Blue = blue.Current;
            }
            cloudPoint.Color.Alpha = alpha.Current;
            cloudPoint.Classification = classification.Current;
            Points[index] = cloudPoint;
            boundingBox.Include(cloudPoint.Coordinate);
          }
          // Computed once per vertex element, so a later vertex element would replace these
          // values.
          Envelope = new DEnvelope(boundingBox.getExtent(), boundingBox.Min.Z, boundingBox.Max.Z, spatRef, true);
          PointCount = Points.Count;
          double mean;
          // -1 marks mean and deviation as unknown when the element is empty.
          double stdDev = mean = -1.0;
          if (PointCount > 0L)
          {
            mean = sumZ / PointCount;
            stdDev = MiscHelpers.SqrtSafe(sumZSquared / PointCount - mean * mean);
          }
          Stats = new BandStats(true, 0L, Envelope.MinZ, Envelope.MaxZ, mean, stdDev, false);
        }
        else
          plyElement.ReadAllItems();
      }
    }

    public override void ExportLoaderInfo(ExportImportSettings exportSettings, XmlNode xmlNode)
    {
      base.ExportLoaderInfo(exportSettings, xmlNode);
      XmlDocument ownerDocument = xmlNode.OwnerDocument;
      // Only ColorMax and the spatial reference are written back; the reader needs no other
      // settings.
      exportSettings.exportAttribute(ownerDocument, xmlNode, "ColorMax", this.colorMax);
      if (Envelope.SpatRef == null)
        return;
      exportSettings.exportAttribute(ownerDocument, xmlNode, "SpatialReference", this.Envelope.SpatRef.GetSpatRefWkt());
    }
}
