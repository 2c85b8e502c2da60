/*
 * Holds raster geometry plus optional per-band statistics and moves them to and from an XML
 * document rooted at a RasterInfoAndStats element. Save writes the header values, then one
 * BandStats element for each band whose stats are not null, with an optional histogram. Open reads
 * the same names back: it builds a RasterInformation first, then fills a band-indexed stats array
 * through ImportBandStats. Stats can also be gathered from a DataRaster, either computed or only
 * fetched if already available.
 */
using System;
using System.IO;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;
using System.Xml;

namespace QUARONEX.LibGo.Data.Raster;

#region RasterInfoAndStats
public class RasterInfoAndStats : RasterInformation {

	private string? name;
	/// <summary>
	/// Indexed by band. It is null when no stats were given, and single entries are null for bands
	/// without statistics.
	/// </summary>
	private BandStats?[]? stats;

	/// <summary>
	/// Returns null instead of throwing for a negative or too-large band index or a missing stats
	/// array.
	/// </summary>
	public BandStats? getBandStats(int band) {
		if (stats != null && band >= 0 && band < stats.Length) {
			return stats[band];
		}
		return null;
	}

	/// <summary>
	/// Returns null when the file does not exist or anything fails. Inner exceptions are logged,
	/// and the finally block reports everything the logger collected, even when parsing partly
	/// succeeded.
	/// </summary>
	public static RasterInfoAndStats? Open(string filePath) {
		try {
			if (File.Exists(filePath)) {
				var errorLogger = new ImportErrorLogger();
				try {
					ExportImportSettings settings;
					XmlDocument doc = XmlHelper.LoadFromFile(filePath, out settings);
					return Open(settings, doc, errorLogger);
				} catch (Exception e) {
					errorLogger.LogException(e, $"Exception while reading RasterInfo from '{filePath}'");
				} finally {
					errorLogger.GlobalLogErrorIfAny($"The following problems occured while importing '{filePath}':");
				}
			}
		} catch { }
		return null;
	}

	public static RasterInfoAndStats? Open(ExportImportSettings importSettings, XmlDocument doc, ImportErrorLogger errorLogger) {
		XmlNode node = doc.SelectSingleNode("RasterInfoAndStats")!;

		string? name = null;
		XmlHelper.importOptionalAttribute<string>(importSettings, node, "Name", ref name, errorLogger);

		// Sentinel defaults are kept if an element is absent. The no-data value is set only when
		// its optional element is present, so the nullable stays null otherwise.
		int width = -1;
		int height = -1;
		int bandCount = -1;
		RasterPixelType pixelType = RasterPixelType.PT_UNKNOWN;
		double noDataValue = Double.MinValue;
		double? nullableNoDataValue = null;
		DVector2 origin = new DVector2(0, 0);
		DVector2 cellSize = new DVector2(1, 1);
		string? spatialReference = null;
		ISpatRef? spatRef = null;

		XmlHelper.importValue(importSettings, node, "Width", ref width, errorLogger);
		XmlHelper.importValue(importSettings, node, "Height", ref height, errorLogger);
		XmlHelper.importValue(importSettings, node, "BandCount", ref bandCount, errorLogger);
		XmlHelper.importValue(importSettings, node, "PixelType", ref pixelType, errorLogger);
		if (XmlHelper.importOptionalValue(importSettings, node, "NoDataValue", ref noDataValue, errorLogger)) {
			nullableNoDataValue = noDataValue;
		}
		origin = XmlHelper.importDVec2(importSettings, node, "Origin", errorLogger);
		cellSize = XmlHelper.importDVec2(importSettings, node, "CellSize", errorLogger);
		// The spatial reference is stored as WKT text and rebuilt here only when present.
		if (XmlHelper.importOptionalValue(importSettings, node, "SpatialReference", ref spatialReference, errorLogger)) {
			spatRef = QUARONEX.LibGo.CoordinateSystems.SpatRefHelpers.CreateFromWkt(spatialReference, true);
		}

		RasterInformation info = new RasterInformation(width, height, pixelType, nullableNoDataValue, bandCount, origin, cellSize, spatRef);


		BandStats[]? stats = null;

		// Stats are read only when a positive band count was parsed, because that count sizes the
		// stats array.
		if (bandCount > 0) {
			stats = ImportBandStats(importSettings, node, bandCount, errorLogger);
		}
		return new RasterInfoAndStats(name, info, stats);
	}

	/// <summary>
	/// Builds an array of BandCount entries, and bands without a matching valid BandStats element
	/// stay null. An element whose Band attribute is outside 0..BandCount-1 is skipped.
	/// </summary>
	public static BandStats[] ImportBandStats(ExportImportSettings importSettings, XmlNode node, int BandCount, ImportErrorLogger errorLogger) {
		bool allFine = true;
		BandStats[] stats = new BandStats[BandCount];
		foreach (XmlNode statsNode in node.SelectNodes("BandStats")!) {
			int band = -1;
			if (XmlHelper.importAttribute(importSettings, statsNode, "Band", ref band, errorLogger) && band >= 0 && band < BandCount) {
				double min = -1;
				double max = -1;
				double mean = -1;
				double stdDev = -1;
				long noDataValCnt = -1;
				// The non-short-circuit & makes every field read run, so each missing value is
				// logged, not only the first.
				bool bandFine = allFine
					& XmlHelper.importValue(importSettings, statsNode, "Min", ref min, errorLogger)
					& XmlHelper.importValue(importSettings, statsNode, "Max", ref max, errorLogger)
					& XmlHelper.importValue(importSettings, statsNode, "Mean", ref mean, errorLogger)
					& XmlHelper.importValue(importSettings, statsNode, "StdDev", ref stdDev, errorLogger)
					& XmlHelper.importValue(importSettings, statsNode, "NoDataCount", ref noDataValCnt, errorLogger);
				bool noDataValCntIsAccurate = false;
				// Without the flag, the count is treated as accurate when it is non-zero:
				// NoDataCount 0 gives false, 12 gives true.
				if (!XmlHelper.importOptionalValue(importSettings, statsNode, "NoDataCountIsAccurate", ref noDataValCntIsAccurate, errorLogger)) {
					noDataValCntIsAccurate = noDataValCnt != 0;
				}
				bool isApprox = false;
				XmlHelper.importOptionalValue(importSettings, statsNode, "IsApprox", ref isApprox, errorLogger);

				if (bandFine) {
					// An inverted range zeroes the whole summary, e.g. Min 5 and Max 3 become 0,
					// 0, 0 and 0.
					if (min > max) {
						min = max = mean = stdDev = 0;
					}
					stats[band] = new BandStats(noDataValCntIsAccurate, noDataValCnt, min, max, mean, stdDev, isApprox);

					try {
						XmlNode? histNode = statsNode.SelectSingleNode("Histogram");
						if (histNode != null) {
							bool hasAllFine = true;
							int binCnt = -1;
							hasAllFine &= XmlHelper.importAttribute(importSettings, histNode, "BinCount", ref binCnt, errorLogger);
							if (hasAllFine) {
								// BinCount bins need BinCount+1 borders. Each bin supplies its
								// Start and the last bin also supplies End, e.g. 3 bins fill
								// borders 0, 1 and 2 from Start and border 3 from the third bin's
								// End.
								ulong[] counts = new ulong[binCnt];
								double[] binBorders = new double[binCnt + 1];
								int id = 0;
								foreach (XmlNode binNode in histNode.SelectNodes("HistogramBin")!) {
									hasAllFine &= XmlHelper.importAttribute(importSettings, binNode, "Start", ref binBorders[id], errorLogger);
									XmlHelper.TryGetValueFromXml(importSettings, binNode, ref counts[id++], errorLogger);
									if (id == binCnt) {
										hasAllFine &= XmlHelper.importAttribute(importSettings, binNode, "End", ref binBorders[id], errorLogger);
									}
								}
								if (binBorders.Length == 2) {
									if (binBorders[0] == -65536 || binBorders[0] == 65536) {
										hasAllFine = false;
									}
								}
								// The histogram is attached only when every attribute read
								// succeeded and exactly BinCount bins were seen. Otherwise the
								// band keeps its stats without a histogram.
								if (hasAllFine && id == binCnt) {
									stats[band].hist = new CustomHistogram(binBorders, new ULongBinArray(counts));
								}
							}
						}
					} catch (Exception e) {
						errorLogger.LogException(e);
					}
				}
			}
		}
		return stats;
	}

	/// <summary>
	/// With forceStatsComputation each band's stats are computed, optionally with a histogram.
	/// Otherwise only already available stats are taken, which can leave entries null.
	/// </summary>
	public RasterInfoAndStats(ProcessInfo processInfo, DataRaster raster, bool forceStatsComputation, bool withHist, GetStatsMode statsMode)
		: base(raster) {
		name = raster.Name;
		stats = new BandStats[BandCount];
		for (int i = 0; i < BandCount; i++) {
			BandStats? s;
			if (forceStatsComputation) {
				s = raster[i].ComputeStats(processInfo, withHist, statsMode);
			} else {
				s = raster[i].TryGetStats(statsMode);
			}
			if (s == null) {
				stats[i] = null;
			} else {
				stats[i] = s;
			}
		}
	}

	/// <summary>
	/// Copies into a new array, so later changes to the caller's array are not seen. A null or
	/// empty list leaves stats null.
	/// </summary>
	public RasterInfoAndStats(string? name, RasterInformation _info, params BandStats[]? _stats)
		: base(_info) {
		this.name = name;
		if (_stats != null && _stats.Length > 0) {
			int n = _stats.Length;
			stats = new BandStats[n];
			for (int i = 0; i < n; i++) {
				if (_stats[i] == null) {
					stats[i] = null;
				} else {
					stats[i] = _stats[i];
				}
			}
		}
	}

	/// <summary>
	/// Deletes any existing file first and builds the settings from the file's parent directory.
	/// </summary>
	public void Save(string filePath) {
		FS.DeleteFileIfExists(filePath);
		var importSettings = new ExportImportSettings(PathEx.GetParentPath(filePath));

		XmlDocument doc = XmlHelper.CreateEmptyDoc();
		XmlNode node = doc.CreateElement("RasterInfoAndStats");
		doc.AppendChild(node);

		if (name != null)
			XmlHelper.exportAttribute(importSettings, doc, node, "Name", name);

		XmlHelper.exportValue(importSettings, doc, node, "Width", Width);
		XmlHelper.exportValue(importSettings, doc, node, "Height", Height);
		XmlHelper.exportValue(importSettings, doc, node, "BandCount", BandCount);
		XmlHelper.exportValue(importSettings, doc, node, "PixelType", PixelType);
		// Optional entries are written only when they have a value, matching the optional reads in
		// Open.
		if (HasNoDataVal) {
			XmlHelper.exportValue(importSettings, doc, node, "NoDataValue", NullableNoDataValue!.Value);
		}
		XmlHelper.exportDVec2(importSettings, doc, node, "Origin", Origin);
		XmlHelper.exportDVec2(importSettings, doc, node, "CellSize", CellSize);
		if (SpatRef != null) {
			string? ssr = SpatRef.GetSpatRefWkt();
			if (!string.IsNullOrEmpty(ssr))
				XmlHelper.exportValue(importSettings, doc, node, "SpatialReference", ssr);
		}

		if (stats != null) {
			for (int i = 0; i < stats.Length; i++) {
				ExportStats(importSettings, doc, node, i, stats[i]);
			}
		}

		using IStreamHandler stream = FS.CreateFile(filePath);
		doc.Save(stream.Stream);
	}

	/// <summary>
	/// Null stats write nothing, so that band stays null on import. Every bin gets both Start and
	/// End, although Open reads End only from the last bin.
	/// </summary>
	public static void ExportStats(ExportImportSettings exportSettings, XmlDocument doc, XmlNode parent, int id, BandStats? bandStats, bool includeHistIfAvailable = true) {
		if (bandStats == null)
			return;
		XmlNode bsnode = doc.CreateElement("BandStats");
		parent.AppendChild(bsnode);
		XmlHelper.exportAttribute(exportSettings, doc, bsnode, "Band", id);
		XmlHelper.exportValue(exportSettings, doc, bsnode, "Min", bandStats.min);
		XmlHelper.exportValue(exportSettings, doc, bsnode, "Max", bandStats.max);
		XmlHelper.exportValue(exportSettings, doc, bsnode, "Mean", bandStats.mean);
		XmlHelper.exportValue(exportSettings, doc, bsnode, "StdDev", bandStats.stdDev);
		XmlHelper.exportValue(exportSettings, doc, bsnode, "NoDataCount", bandStats.noDataValCnt);
		XmlHelper.exportValue(exportSettings, doc, bsnode, "NoDataCountIsAccurate", bandStats.noDataValCntIsAccurate);
		XmlHelper.exportValue(exportSettings, doc, bsnode, "IsApprox", bandStats.isApprox);

		if (includeHistIfAvailable) {
			var hist = bandStats.hist;
			if (hist != null) {
				XmlNode histNode = doc.CreateElement("Histogram");
				bsnode.AppendChild(histNode);
				XmlHelper.exportAttribute(exportSettings, doc, histNode, "BinCount", hist.BinCount);
				for (int i = 0; i < hist.BinCount; i++) {
					XmlNode binNode = XmlHelper.exportValue(exportSettings, doc, histNode, "HistogramBin", hist.GetCount(i));
					hist.GetBinBorder(i, out double start, out double end);
					XmlHelper.exportAttribute(exportSettings, doc, binNode, "Start", start);
					XmlHelper.exportAttribute(exportSettings, doc, binNode, "End", end);
				}
			}
		}
	}
}
#endregion
