/*
 * Flat record of one raster's sensor and image metadata, serialized to XML under SensorMetadata
 * with RasterFile and FileName as attributes and the band lists as nested elements. MetadataExport
 * turns its properties into table columns, and RasterOnlyLoadingInfo fills PixelType, Extent,
 * EPSG, ImageRows, ImageCols and BandCount.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using Newtonsoft.Json;

namespace QUARONEX.LibGo.Data.Raster.MetaData;

[Serializable]
[XmlRoot("SensorMetadata")]
public class SimpleMetaData
{
	private DateTime date;
	
	/// <summary>
	/// Lists start empty, and the angles, RMSE values and FocusHeight start at NaN as the unset
	/// marker, which MetadataExport writes as null. Date starts at DateTime.MinValue.
	/// </summary>
	public SimpleMetaData()
	{
		// Init fields with default values
		BandName = new List<string>();
		WaveLength = new List<double>();
		Gain = new List<double>();
		Bias = new List<double>();
		SolarIR = new List<double>();
		SatAz = double.NaN;
		SatEl = double.NaN;
		OffNadir = double.NaN;
		IncAngle = double.NaN;
		SunEl = double.NaN;
		SunAz = double.NaN;
		RMSEx = double.NaN;
		RMSEy = double.NaN;
		Date = DateTime.MinValue;
		FocusHeight = double.NaN;
	}
	
	[XmlAttribute("raster")]
	public string RasterFile { get; set; }
		
	[XmlAttribute("filename")]
	public string FileName { get; set; }
		
	public string Metadata { get; set; }
	public string MetadataFormat { get; set; }

	public string Satellite { get; set; }
	public string Resolution { get; set; }
		
	public string ProcessingLevel { get; set; }
	public string RadiometricLevel { get; set; }
	public string Enhancement { get; set; }
	public string PixelType { get; set; }

	public int BandCount { get; set; }
		
	public string ImageFormat { get; set; }
	public string ImageID { get; set; }
	public string StripID { get; set; }

	// Planet Order ID
	public string PO_ID { get; set; }
	// Catalog ID
	public string Comp_ID { get; set; }
		
	// WRS-2: PathID
	public string PathID { get; set; }
	// WRS-2: RowID
	public string RowID { get; set; }
	// Orbit Path ID
	public string OrbitID { get; set; }

	public DateTime Date
	{
		get => date;
		// Every assigned value, including the MinValue from the constructor, passes through
		// ConvertKind with DateTimeKind.Utc before it is stored.
		set => date = value.ConvertKind(DateTimeKind.Utc);
	}

	public double SatAz { get; set; }
	public double SatEl { get; set; }
	public double OffNadir { get; set; }
	public double IncAngle { get; set; }
	public double SunEl { get; set; }
	public double SunAz { get; set; }
		
	public int EPSG { get; set; }
	public string Projection { get; set; }
	/// <summary>
	/// Unlike the angles, CloudCover marks an unset value with null instead of NaN; MetadataExport
	/// unwraps it to a double column.
	/// </summary>
	public double? CloudCover { get; set; }
	public double RMSEx { get; set; }
	public double RMSEy { get; set; }

	public int ImageRows { get; set; }
	public int ImageCols { get; set; }
	
	/// <summary>
	/// Ignored by XML and JSON serialization and therefore left out of MetadataExport's columns;
	/// AddDataset writes it as the row geometry instead.
	/// </summary>
	[XmlIgnore][JsonIgnore]
	public DMultiPolygon Extent { get; set; }
		
	[XmlArray(ElementName = "Name")]
	[XmlArrayItem(ElementName = "BandName")]
	public List<string> BandName { get; set; }
		
	[XmlArray(ElementName = "BandWaveLength")]
	[XmlArrayItem(ElementName = "WaveLength")]
	public List<double> WaveLength { get; set; }

	[XmlArray(ElementName = "BandGain")]
	[XmlArrayItem(ElementName = "Gain")]
	public List<double> Gain { get; set; }
		
	[XmlArray(ElementName = "BandBias")]
	[XmlArrayItem(ElementName = "Bias")]
	public List<double> Bias { get; set; }
		
	[XmlArray(ElementName = "BandSolarIR")]
	[XmlArrayItem(ElementName = "SolarIR")]
	public List<double> SolarIR { get; set; }
		
	public double FocusHeight { get; set; }
	public string Groundstation { get; set; }

	public string InstrumentName { get; set; }
}
