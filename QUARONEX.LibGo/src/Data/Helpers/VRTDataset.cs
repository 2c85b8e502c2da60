/*
 * Builds GDAL VRT XML documents in memory and saves them; the classes mirror VRT elements and
 * attributes through XmlSerializer attributes. A VRTDataset constructor first fills size,
 * GeoTransform, SRS and optional RPC metadata through SetRasterInfo. It then creates one
 * VRTRasterBand per output band, and each band holds one ComplexSource per input file, whose
 * rectangles place that file in the VRT pixel grid. AddMetadata and SetRpc merge metadata domains
 * into the dataset. Save writes the runtime type, so PanSharpeningVRTDataset adds its
 * pansharpening options under the same root. VRTHelpers maps pixel types to VRT data type names.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Misc;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace QUARONEX.LibGo.Data.Helpers
{
	[Serializable]
	public class MDI
	{
		/// <summary>
		/// Serialized as one MDI element with key as an attribute and text as the element content,
		/// for example key LINE_OFF with a number as text.
		/// </summary>
		[XmlAttribute]
		public string key;
		[XmlText]
		public string text;
	}

	[Serializable]
	public class Metadata
	{
		[XmlAttribute]
		public string domain;
		[XmlElement]
		public MDI[] MDI;
	}

	[Serializable]
	public class PansharpeningOptions
	{
		/// <summary>
		/// These defaults are written unless replaced: the WeightedBrovey algorithm with three
		/// equal weights and cubic resampling.
		/// </summary>
		[XmlElement]
		public string Algorithm = "WeightedBrovey";
		[XmlElement]
		public AlgorithmOptions AlgorithmOptions = new AlgorithmOptions() { Weights = "0.3333333333333333,0.3333333333333333,0.3333333333333333" };
		[XmlElement]
		public string NoData;
		[XmlElement]
		public string Resampling = "Cubic";
		[XmlElement]
		public PanchroBand PanchroBand;
		[XmlElement]
		public SpectralBand[] SpectralBand;
	}

	[Serializable]
	public class AlgorithmOptions
	{
		[XmlElement]
		public string Weights;
	}

	[Serializable]
	public class PanchroBand
	{
		[XmlElement]
		public SourceFilename SourceFilename;
		[XmlElement]
		public string SourceBand;
		/// <summary>
		/// Each input opens with NUM_THREADS set to ALL_CPUS unless the options are replaced;
		/// SpectralBand uses the same default.
		/// </summary>
		[XmlElement]
		public GdalRasterOpenOptions OpenOptions = new GdalRasterOpenOptions() { OOI = new OOI[] { new OOI() { key = "NUM_THREADS", text = "ALL_CPUS" } } };
	}

	[Serializable]
	public class SpectralBand
	{
		[XmlAttribute]
		public int dstBand;
		[XmlElement]
		public SourceFilename SourceFilename;
		[XmlElement]
		public string SourceBand;
		[XmlElement]
		public GdalRasterOpenOptions OpenOptions = new GdalRasterOpenOptions() { OOI = new OOI[] { new OOI() { key = "NUM_THREADS", text = "ALL_CPUS" } } };
	}

	[Serializable]
	public class GdalRasterOpenOptions
	{
		[XmlElement]
		public OOI[] OOI;
	}

	[Serializable]
	public class OOI
	{
		[XmlAttribute]
		public string key;
		[XmlText]
		public string text;
	}

	/// <summary>
	/// XmlRoot keeps the root element named VRTDataset, so the saved file differs from the base
	/// only by the subClass attribute and the PansharpeningOptions element.
	/// </summary>
	[Serializable]
	[XmlRoot("VRTDataset")]
	public class PanSharpeningVRTDataset : VRTDataset
	{
		[XmlAttribute]
		public string subClass = "VRTPansharpenedDataset";

		[XmlElement]
		public PansharpeningOptions PansharpeningOptions;
	}

	[Serializable]
	public class VRTDataset
	{
		[XmlAttribute]
		public int rasterXSize;
		[XmlAttribute]
		public int rasterYSize;

		[XmlElement]
		public string SRS;
		[XmlElement]
		public string GeoTransform;

		[XmlElement]
		public VRTRasterBand[] VRTRasterBand;

		[XmlElement]
		public Metadata[] Metadata;

		/// <summary>
		/// XmlSerializer finds this method by name; a null, empty or whitespace SRS leaves the
		/// element out.
		/// </summary>
		public bool ShouldSerializeSRS() => !string.IsNullOrWhiteSpace(SRS);

		public VRTDataset()
		{
		}

		public VRTDataset(RasterInformation rasterInfo)
		{
			SetRasterInfo(rasterInfo);
		}

		/// <summary>
		/// Every output band reads the single original file, using its path as given. Output band i
		/// + 1 takes band GetDefaultMapping(origRasterInfo.BandCount)[i] + 1 of that file.
		/// </summary>
		public VRTDataset(string vrtFile, RasterInformation rasterInfo, string origFilePath, RasterInformation origRasterInfo, ResamplingTypes resamplingType = ResamplingTypes.NearestNeighbor)
		{
			SetRasterInfo(rasterInfo);
			VRTRasterBand = new VRTRasterBand[rasterInfo.BandCount];
			for (int i = 0; i < rasterInfo.BandCount; i++)
			{
				VRTRasterBand[i] = new VRTRasterBand(vrtFile, i + 1, rasterInfo, new string[] { origFilePath },
					false, new RasterInformation[] { origRasterInfo }, RasterHelpers.GetDefaultMapping(origRasterInfo.BandCount), resamplingType);
			}
		}

		/// <summary>
		/// With sourceBands, output band i + 1 reads only rasterfiles[i], at its zero-based band
		/// sourceBands[i], which is turned one-based here; both arrays then need at least BandCount
		/// entries. Example: sourceBands {2, 0} makes band 1 read band 3 of the first file and band
		/// 2 read band 1 of the second. Without sourceBands, every output band mosaics all files
		/// using its own band number.
		/// </summary>
		public VRTDataset(string vrtFile, RasterInformation rasterInfo, DataRaster[] rasterfiles, int[] sourceBands = null, ResamplingTypes resamplingType = ResamplingTypes.NearestNeighbor)
		{
			SetRasterInfo(rasterInfo);
			VRTRasterBand = new VRTRasterBand[rasterInfo.BandCount];
			for (int i = 0; i < rasterInfo.BandCount; i++)
			{
				VRTRasterBand[i] = new VRTRasterBand(vrtFile, i + 1, rasterInfo,
					sourceBands != null ? new DataRaster[] { rasterfiles[i] } : rasterfiles,
					sourceBands != null ? new int[] { sourceBands[i] + 1 } : null, resamplingType);
			}
		}

		public void SetRasterInfo(RasterInformation rasterInfo)
		{
			this.rasterXSize = rasterInfo.Width;
			this.rasterYSize = rasterInfo.Height;
			// A skewed raster writes its corner, then the X and Y parts of its column and row
			// steps, in GDAL geotransform order.
			if (rasterInfo.Skew != null)
			{
				this.GeoTransform = rasterInfo.Skew.Corner.X.ToString("R", CultureInfo.InvariantCulture) + ','
					+ rasterInfo.Skew.ColumnStep.X.ToString("R", CultureInfo.InvariantCulture) + ','
					+ rasterInfo.Skew.RowStep.X.ToString("R", CultureInfo.InvariantCulture) + ','
					+ rasterInfo.Skew.Corner.Y.ToString("R", CultureInfo.InvariantCulture) + ','
					+ rasterInfo.Skew.ColumnStep.Y.ToString("R", CultureInfo.InvariantCulture) + ','
					+ rasterInfo.Skew.RowStep.Y.ToString("R", CultureInfo.InvariantCulture);
			}
			else
			{
				// Otherwise the transform is north-up from the top-left corner with a negative Y
				// step. Example: Extent.Min.X 1000, Extent.Max.Y 2000 and 10 by 10 cells give
				// "1000,10,0,2000,0,-10". The "R" format with the invariant culture writes each
				// double so it parses back exactly, with a dot separator.
				this.GeoTransform = rasterInfo.Extent.Min.X.ToString("R", CultureInfo.InvariantCulture) + ','
					+ rasterInfo.CellSize.X.ToString("R", CultureInfo.InvariantCulture) + ",0,"
					+ rasterInfo.Extent.Max.Y.ToString("R", CultureInfo.InvariantCulture) + ",0,"
					+ (-rasterInfo.CellSize.Y).ToString("R", CultureInfo.InvariantCulture);
			}
			SRS = SpatRefHelpers.GetSpatRefWkt(rasterInfo.SpatRef);
			// RPC metadata is written only when the raster has RPC parameters; otherwise any
			// Metadata already present is kept as it is.
			if (rasterInfo.RpcParameters != null)
				this.SetRpc(rasterInfo.RpcParameters);
		}

		public void SetRpc(RpcParameters rpcParameters)
		{
			// Scalars are written in round-trip form, and each coefficient array becomes one
			// space-separated list in a single MDI.
			var metadata = new MDI[] {
				new MDI(){key="HEIGHT_OFF", text=rpcParameters.HEIGHT_OFF.ToString("R", CultureInfo.InvariantCulture)},
				new MDI(){key="HEIGHT_SCALE", text=rpcParameters.HEIGHT_SCALE.ToString("R", CultureInfo.InvariantCulture)},
				new MDI(){key="LAT_OFF", text=rpcParameters.LAT_OFF.ToString("R", CultureInfo.InvariantCulture)},
				new MDI(){key="LAT_SCALE", text=rpcParameters.LAT_SCALE.ToString("R", CultureInfo.InvariantCulture)},
				new MDI(){key="LINE_DEN_COEFF", text=string.Join(' ', rpcParameters.LINE_DEN_COEFF.Select(s=>s.ToString("R", CultureInfo.InvariantCulture)))},
				new MDI(){key="LINE_NUM_COEFF", text=string.Join(' ', rpcParameters.LINE_NUM_COEFF.Select(s=>s.ToString("R", CultureInfo.InvariantCulture)))},
				new MDI(){key="LINE_OFF", text=rpcParameters.LINE_OFF.ToString("R", CultureInfo.InvariantCulture)},
				new MDI(){key="LINE_SCALE", text=rpcParameters.LINE_SCALE.ToString("R", CultureInfo.InvariantCulture)},
				new MDI(){key="LONG_OFF", text=rpcParameters.LONG_OFF.ToString("R", CultureInfo.InvariantCulture)},
				new MDI(){key="LONG_SCALE", text=rpcParameters.LONG_SCALE.ToString("R", CultureInfo.InvariantCulture)},
				new MDI(){key="SAMP_DEN_COEFF", text=string.Join(' ', rpcParameters.SAMP_DEN_COEFF.Select(s=>s.ToString("R", CultureInfo.InvariantCulture)))},
				new MDI(){key="SAMP_NUM_COEFF", text=string.Join(' ', rpcParameters.SAMP_NUM_COEFF.Select(s=>s.ToString("R", CultureInfo.InvariantCulture)))},
				new MDI(){key="SAMP_OFF", text=rpcParameters.SAMP_OFF.ToString("R", CultureInfo.InvariantCulture)},
				new MDI(){key="SAMP_SCALE", text=rpcParameters.SAMP_SCALE.ToString("R", CultureInfo.InvariantCulture)}
			};
			// Any existing RPC domain, matched ignoring case, is dropped and the new one is
			// appended at the end, so repeated calls leave exactly one RPC entry.
			if (Metadata == null)
				Metadata = new Metadata[] { new Metadata() { domain = "RPC", MDI = metadata } };
			else
				this.Metadata = [.. this.Metadata.Where(p => !"RPC".Equals(p.domain, StringComparison.OrdinalIgnoreCase)).Concat([new Metadata() { domain = "RPC", MDI = metadata }])];
		}

		public void AddMetadata(DataRaster raster)
		{
			var metadata = new List<Metadata>();
			raster.GetMetaDataDomainList().ForEach(domain =>
			{
				var mdis = new List<MDI>();
				var mds = raster.GetMetaData(domain);
				foreach (var md in mds)
				{
					// Each entry is split at its first '=': "a=b=c" gives key a and text b=c.
					// Entries with no '=', an empty key or an empty value are skipped.
					var index = md.IndexOf('=');
					if (index > 0 && index < md.Length - 1)
					{
						var key = md.Substring(0, index);
						var text = md.Substring(index + 1);
						mdis.Add(new MDI() { key = key, text = text });
					}
				}
				// Domains left with no valid entries are not added.
				if (mdis.Count > 0)
					metadata.Add(new Metadata() { domain = domain, MDI = mdis.ToArray() });
			});
			// When merging, domains already on the dataset win. Raster domains whose name is
			// already present, ignoring case, are dropped, and the rest go before the existing
			// ones, so an RPC domain set by SetRpc survives a later AddMetadata.
			if(metadata.Count > 0)
			{
				if (Metadata == null)
					this.Metadata = [.. metadata];
				else
					this.Metadata = [.. metadata.Where(p => !this.Metadata.Any(q => string.Equals(q.domain, p.domain, StringComparison.OrdinalIgnoreCase))).Concat(this.Metadata)];
			}
		}

		public void Save(string filePath)
		{
			FS.CreateDirectory(filePath.GetParentPath());
			// GetType serializes the runtime type, so a subclass such as PanSharpeningVRTDataset
			// also writes its own fields.
			XmlSerializer serializer = new XmlSerializer(this.GetType());
			XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
			// The empty mapping keeps xsi and xsd namespace declarations off the root element.
			ns.Add("", "");
			using (IStreamHandler shandler = FS.CreateFile(filePath))
			{
				// leaveOpen true leaves disposing of the stream to the handler.
				using (StreamWriter writer = new StreamWriter(shandler.Stream, null, -1, true))
				{
					serializer.Serialize(writer, this, ns);
				}
			}
		}
	}

	/// <summary>
	/// One VRT band: band is its one-based index, and ComplexSource holds one entry per input file.
	/// </summary>
	[Serializable]
	public class VRTRasterBand
	{
		[XmlAttribute]
		public string dataType;
		[XmlAttribute]
		public int band;
		[XmlAttribute]
		public string subClass;

		[XmlElement]
		public string PixelFunctionType;
		[XmlElement]
		public ComplexSource[] ComplexSource;

		[XmlElement]
		public string NoDataValue;

		public VRTRasterBand()
		{
		}

		/// <summary>
		/// Band number band (from 1) of a VRT of rasterInfo that takes, from each file, band
		/// bandMapping[band - 1] + 1, placed at the file's position in the VRT grid; file paths are
		/// written relative to the VRT's folder when relativeToVrt is set.
		/// </summary>
		public VRTRasterBand(string vrtFile, int band, RasterInformation rasterInfo, string[] files, bool relativeToVrt,
			RasterInformation[] fileInfos, int[] bandMapping, ResamplingTypes resamplingType)
			: this(vrtFile, band, rasterInfo, files, relativeToVrt, fileInfos, files.Select(_ => bandMapping[band - 1] + 1).ToArray(), resamplingType, true)
		{
		}

		/// <summary>
		/// Band number band of a VRT of rasterInfo over the rasters' files: with sourceBands, raster
		/// i gives its band sourceBands[i] (from 1), without it each raster gives its band number
		/// band.
		/// </summary>
		public VRTRasterBand(string vrtFile, int band, RasterInformation rasterInfo, DataRaster[] rasters, int[] sourceBands, ResamplingTypes resamplingType)
			: this(vrtFile, band, rasterInfo, rasters.Select(r => r.FilePath).ToArray(), false, rasters.Select(r => (RasterInformation)r).ToArray(),
				sourceBands ?? rasters.Select(_ => band).ToArray(), resamplingType, true)
		{
		}

		/// <summary>
		/// The unused trailing bool only gives this constructor a signature distinct from the
		/// public string[] overload, which has the same other parameters.
		/// </summary>
		private VRTRasterBand(string vrtFile, int band, RasterInformation rasterInfo, string[] files, bool relativeToVrt,
			RasterInformation[] fileInfos, int[] sourceBands, ResamplingTypes resamplingType, bool _)
		{
			this.band = band;
			// Band-level NoDataValue comes from the VRT's own info, while each source's NODATA
			// below comes from that file's info.
			dataType = VRTHelpers.GetVRTDataType(rasterInfo.PixelType);
			if (rasterInfo.NullableNoDataValue.HasValue)
				NoDataValue = rasterInfo.NullableNoDataValue.Value.ToString("R", CultureInfo.InvariantCulture);
			var vrtFolder = Path.GetDirectoryName(Path.GetFullPath(vrtFile));
			ComplexSource = new ComplexSource[files.Length];
			for (int i = 0; i < files.Length; i++)
			{
				var info = fileInfos[i];
				// Places the file in VRT pixels from the extents and the VRT cell size, rounded to
				// whole pixels. Example: a VRT with Extent.Min.X 1000, Extent.Max.Y 2000 and 10 by
				// 10 cells, and a file with Extent.Min.X 1100, Extent.Max.Y 1950, width 500 and
				// height 300 map units, give xOff 10, yOff 5, xSize 50 and ySize 30.
				var dst = new Rect
				{
					xOff = (int)Math.Round((info.Extent.Min.X - rasterInfo.Extent.Min.X) / rasterInfo.CellSize.X),
					yOff = (int)Math.Round((rasterInfo.Extent.Max.Y - info.Extent.Max.Y) / rasterInfo.CellSize.Y),
					xSize = (int)Math.Round(info.Extent.Width / rasterInfo.CellSize.X),
					ySize = (int)Math.Round(info.Extent.Height / rasterInfo.CellSize.Y)
				};
				// The whole file is read; its pixel size differs from the destination size when
				// the file's cell size differs from the VRT's.
				var src = new Rect { xOff = 0, yOff = 0, xSize = info.Width, ySize = info.Height };
				// Relative paths are taken from the VRT file's folder after both sides are made
				// absolute, and are flagged with relativeToVRT 1.
				var file = relativeToVrt ? Path.GetRelativePath(vrtFolder, Path.GetFullPath(files[i])) : files[i];
				ComplexSource[i] = new ComplexSource(sourceBands[i], file, relativeToVrt ? 1 : 0, info.NullableNoDataValue, src, dst, resamplingType);
			}
		}
	}

	[Serializable]
	public class ComplexSource
	{
		/// <summary>
		/// Stays nearest for every resampling type other than Bilinear and Bicubic, which the
		/// constructor maps to bilinear and cubic.
		/// </summary>
		[XmlAttribute]
		public string resampling = "nearest";

		[XmlElement]
		public SourceFilename SourceFilename;
		[XmlElement]
		public string SourceBand;

		/// <summary>
		/// Left out of the XML when the source file has no no-data value.
		/// </summary>
		[XmlElement]
		[DefaultValue(null)]
		public string NODATA;

		[XmlElement]
		public Rect SrcRect;
		[XmlElement]
		public Rect DstRect;

		public ComplexSource()
		{
		}

		public ComplexSource(int SourceBand, string SourceFilename, int relativeToVRT, double? noData, Rect SrcRect, Rect DstRect, ResamplingTypes resamplingType)
		{
			this.SourceBand = SourceBand.ToString();
			this.SourceFilename = new SourceFilename(relativeToVRT, SourceFilename);
			if (noData.HasValue)
				this.NODATA = noData.Value.ToString("R", CultureInfo.InvariantCulture);
			this.SrcRect = SrcRect;
			this.DstRect = DstRect;

			if (resamplingType == ResamplingTypes.Bilinear)
				this.resampling = "bilinear";
			if (resamplingType == ResamplingTypes.Bicubic)
				this.resampling = "cubic";
		}
	}

	[Serializable]
	public class SourceFilename
	{
		[XmlAttribute]
		public int relativeToVRT;
		[XmlText]
		public string sourceFilename;

		public SourceFilename()
		{
		}

		public SourceFilename(int relativeToVRT, string sourceFilename)
		{
			this.relativeToVRT = relativeToVRT;
			this.sourceFilename = sourceFilename;
		}
	}

	[Serializable]
	public class Rect
	{
		[XmlAttribute]
		public int xOff;
		[XmlAttribute]
		public int yOff;
		[XmlAttribute]
		public int xSize;
		[XmlAttribute]
		public int ySize;
	}

	public static class VRTHelpers
	{
		/// <summary>
		/// PT_CHAR and PT_UCHAR both map to Byte, and any type not listed falls back to Float64.
		/// </summary>
		public static string GetVRTDataType(RasterPixelType rasterPixelType)
		{
			switch (rasterPixelType)
			{
				case RasterPixelType.PT_CHAR:
					return "Byte";
				case RasterPixelType.PT_UCHAR:
					return "Byte";
				case RasterPixelType.PT_SHORT:
					return "Int16";
				case RasterPixelType.PT_USHORT:
					return "UInt16";
				case RasterPixelType.PT_LONG:
					return "Int32";
				case RasterPixelType.PT_ULONG:
					return "UInt32";
				case RasterPixelType.PT_FLOAT:
					return "Float32";
				case RasterPixelType.PT_DOUBLE:
					return "Float64";
			}
			return "Float64";
		}
	}
}
