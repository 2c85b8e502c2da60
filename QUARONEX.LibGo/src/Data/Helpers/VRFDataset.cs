/*
 * Describes a raster dataset and the VRFItem sources it combines, and writes that description as
 * indented XML. The second constructor copies size, band count, origin, cell size, pixel type,
 * no-data and spatial reference from a RasterInformation. Save then serializes the public fields
 * through XmlSerializer, so each of them is part of the saved format.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using System;
using System.ComponentModel;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace QUARONEX.LibGo.Data.Helpers
{
	[Serializable]
	public class VRFDataset
	{
		[XmlElement]
		public int Width;
		[XmlElement]
		public int Height;
		[XmlElement]
		public int BandCount;
		[XmlElement]
		public double XMin;
		[XmlElement]
		public double YMin;
		[XmlElement]
		public double CellsizeX;
		[XmlElement]
		public double CellsizeY;
		[XmlElement]
		public RasterPixelType PixelType;

		/// <summary>
		/// A null no-data value leaves this element out of the file, as a null SpatialReference
		/// does too.
		/// </summary>
		[XmlElement]
		[DefaultValue(null)]
		public double? NoData;

		[XmlElement] 
		public string SpatialReference;

		[XmlElement]
		public ResamplingTypes ResamplingType;

		/// <summary>
		/// XmlSerializer writes no element when the value equals Medium.
		/// </summary>
		[XmlElement]
		[DefaultValue(Raster.ProjectionQuality.Medium)]
		public Raster.ProjectionQuality ProjectionQuality;

		[XmlElement]
		public VRFItem[] VRFItem;

		public VRFDataset()
		{
		}

		public VRFDataset(RasterInformation rasterInformation, VRFItem[] vrfItems, ResamplingTypes resamplingType, Raster.ProjectionQuality projectionQuality = Raster.ProjectionQuality.Medium)
		{
			this.Width = rasterInformation.Width;
			this.Height = rasterInformation.Height;
			this.BandCount = rasterInformation.BandCount;
			this.XMin = rasterInformation.Origin.X;
			this.YMin = rasterInformation.Origin.Y;
			this.CellsizeX = rasterInformation.CellSize.X;
			this.CellsizeY = rasterInformation.CellSize.Y;
			this.PixelType = rasterInformation.PixelType;
			this.NoData = rasterInformation.NullableNoDataValue;
			// Stays null when the raster has no spatial reference.
			this.SpatialReference = rasterInformation.SpatRef?.GetSpatRefWkt();
			this.ResamplingType = resamplingType;
			this.VRFItem = vrfItems;
			this.ProjectionQuality = projectionQuality;
		}

		public void Save(string filePath)
		{
			FS.CreateDirectory(filePath.GetParentPath());
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.OmitXmlDeclaration = true;

			using (IStreamHandler shandler = FS.CreateFile(filePath))
			{
				// A null encoding and a -1 buffer size take the writer's defaults. leaveOpen true
				// leaves closing the stream to the handler's using block.
				using (StreamWriter writer = new StreamWriter(shandler.Stream, null, -1, true))
				{
					using (XmlWriter xmlWriter = XmlWriter.Create(writer, settings))
					{
						XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
						// The empty prefix mapping keeps the serializer from adding xsi and xsd
						// namespace declarations to the root.
						ns.Add("", "");
						XmlSerializer Serializer = new XmlSerializer(typeof(VRFDataset));
						Serializer.Serialize(xmlWriter, this, ns);
					}
				}
			}
		}
	}
}
