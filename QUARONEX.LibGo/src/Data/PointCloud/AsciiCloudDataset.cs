/*
 * Reads a delimited text point cloud into memory, mapping the letters of a format string to field
 * positions, and derives the bounding envelope and the mean and standard deviation of z from the
 * points. The settings are kept in public fields so ExportLoaderInfo can write them back to XML
 * for a later reload.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Data.PointCloud;

public class AsciiCloudDataset : CloudDataset
{
    public string delimiter;
    /// <summary>
    /// Each character's position is the field index it reads, so the format needs one character per
    /// field, e.g. "xyzrgb".
    /// </summary>
    public string format;
    public int startLine;
    /// <summary>
    /// Largest value the input colors reach; it is scaled to 255.
    /// </summary>
    public int colorMax;

    public override PointCloudFormat Format => PointCloudFormat.Ascii;

    public AsciiCloudDataset(
      string acsiiFile,
      string delimiter,
      string format,
      ISpatRef spatRef,
      int startLine = 0,
      int colorMax = 255)
      : base(acsiiFile)
    {
      using IDisposable processScope = ProcessInfo.Create(out ProcessInfo info, ResLibGoDataStrings.Loading_Data___, null, null);
      using IProgressBar progressBar = info.Pbc?.Create(ResLibGoDataStrings.Loading_Data___, ProgressStyle.Marquee);
      this.delimiter = delimiter;
      this.format = format;
      this.startLine = startLine;
      this.colorMax = colorMax;
      DBoundingBox boundingBox = DBoundingBox.Empty;
      Points = new HugeList<CloudPoint>();
      // Only the first match of each letter counts, case-insensitive; a missing letter gives -1,
      // and x, y and z must be present because their index is used without a check.
      int xIndex = this.format.IndexOf("x", StringComparison.InvariantCultureIgnoreCase);
      int yIndex = this.format.IndexOf("y", StringComparison.InvariantCultureIgnoreCase);
      int zIndex = this.format.IndexOf("z", StringComparison.InvariantCultureIgnoreCase);
      int classIndex = this.format.IndexOf("c", StringComparison.InvariantCultureIgnoreCase);
      int valueIndex = this.format.IndexOf("v", StringComparison.InvariantCultureIgnoreCase);
      int redIndex = this.format.IndexOf("r", StringComparison.InvariantCultureIgnoreCase);
      int greenIndex = this.format.IndexOf("g", StringComparison.InvariantCultureIgnoreCase);
      int blueIndex = this.format.IndexOf("b", StringComparison.InvariantCultureIgnoreCase);
      using IStreamHandler streamHandler = FS.OpenFile(this.FilePath);
      using StreamReader streamReader = new StreamReader(streamHandler.Stream, Encoding.UTF8, true, 4096, true);
      // Skips header lines before the first data line.
      for (int lineIndex = 0; lineIndex < this.startLine; ++lineIndex)
        streamReader.ReadLine();
      string line = streamReader.ReadLine();
      // E.g. colorMax 65535 gives a scale of about 0.00389, so an input of 65535 maps to 255.
      double colorScale = 255.0 / this.colorMax;
      double sumZ = 0.0;
      double sumZSquared = 0.0;
      while (line != null)
      {
        // StringSplitOptions.None keeps empty fields in place, so two delimiters in a row shift
        // nothing but yield an empty field that fails to parse.
        string[] fields = line.Split(new string[1]
        {
          this.delimiter
        }, StringSplitOptions.None);
        // Any parse failure throws and ends the whole load; no line is skipped.
        CloudPoint point = default;
        point.Coordinate.X = double.Parse(fields[xIndex], CultureInfo.InvariantCulture);
        point.Coordinate.Y = double.Parse(fields[yIndex], CultureInfo.InvariantCulture);
        point.Coordinate.Z = double.Parse(fields[zIndex], CultureInfo.InvariantCulture);
        sumZ += point.Coordinate.Z;
        sumZSquared += point.Coordinate.Z * point.Coordinate.Z;
        boundingBox.Include(point.Coordinate);
        // Points are always opaque.
        point.Color.Alpha = byte.MaxValue;
        if (classIndex > -1)
          point.Classification = byte.Parse(fields[classIndex], CultureInfo.InvariantCulture);
        if (valueIndex > -1)
        {
          double value = double.Parse(fields[valueIndex], CultureInfo.InvariantCulture);
          // A "v" field sets a gray level; r, g or b fields, handled after it, then replace their
          // own channels.
          point.Color.Red = point.Color.Blue = point.Color.Green = (byte) ColorValue.CropBoth(value * colorScale);
        }
        if (redIndex > -1)
        {
          double red = double.Parse(fields[redIndex], CultureInfo.InvariantCulture);
          point.Color.Red = (byte) ColorValue.CropBoth(red * colorScale);
        }
        if (greenIndex > -1)
        {
          double green = double.Parse(fields[greenIndex], CultureInfo.InvariantCulture);
          point.Color.Green = (byte) ColorValue.CropBoth(green * colorScale);
        }
        if (blueIndex > -1)
        {
          double blue = double.Parse(fields[blueIndex], CultureInfo.InvariantCulture);
          point.Color.Blue = (byte) ColorValue.CropBoth(blue * colorScale);
        }
        Points.Add(point);
        line = streamReader.ReadLine();
      }
      this.Envelope = new DEnvelope(boundingBox.getExtent(), boundingBox.Min.Z, boundingBox.Max.Z, spatRef, true);
      this.PointCount = Points.Count;
      double mean;
      // -1 marks mean and deviation as unknown for an empty file.
      double stdDev = mean = -1.0;
      if (PointCount > 0L)
      {
        mean = sumZ / PointCount;
        // Population variance as mean of squares minus square of mean: z values 1 and 3 give 5 - 4
        // = 1, so stdDev is 1.
        stdDev = MiscHelpers.SqrtSafe(sumZSquared / PointCount - mean * mean);
      }
      // With no spatial reference, a tiny extent (diagonal under 1) centred inside longitude and
      // latitude ranges is taken as geographic coordinates and given WGS84.
      if (Envelope.SpatRef == null && this.Envelope.Extent.Diag.Length() < 1.0 && (this.Envelope.Extent.Center.X > -180.0 && this.Envelope.Extent.Center.X < 180.0) && (this.Envelope.Extent.Center.Y > -90.0 && this.Envelope.Extent.Center.Y < 90.0))
        Envelope = Envelope.CreateAdjustedEnvelope(SpatRefHelpers.GcsWgs84, true);
      // Built after the adjustment so it uses the final envelope's z range.
      Stats = new BandStats(true, 0L, Envelope.MinZ, Envelope.MaxZ, mean, stdDev, false);
    }

    public override void ExportLoaderInfo(ExportImportSettings exportSettings, XmlNode xmlNode)
    {
      base.ExportLoaderInfo(exportSettings, xmlNode);
      XmlDocument ownerDocument = xmlNode.OwnerDocument;
      exportSettings.exportAttribute(ownerDocument, xmlNode, "Delimiter", this.delimiter);
      exportSettings.exportAttribute(ownerDocument, xmlNode, nameof (Format), this.format);
      exportSettings.exportAttribute(ownerDocument, xmlNode, "StartLine", this.startLine);
      exportSettings.exportAttribute(ownerDocument, xmlNode, "ColorMax", this.colorMax);
      // No SpatialReference attribute is written when the envelope has none.
      if (Envelope.SpatRef == null)
        return;
      exportSettings.exportAttribute(ownerDocument, xmlNode, "SpatialReference", this.Envelope.SpatRef.GetSpatRefWkt());
    }
}
