/*
 * Presents many source raster items as one mosaic raster of a single pixel type, filling each
 * requested block by asking every overlapping item, or a shared overview item at coarse levels, to
 * write its part. The constructor maps each item's extent into this level's pixel grid,
 * reprojecting the extent when spatial references differ, and keeps only items that overlap the
 * grid. Readers for other levels come from GetRasterReaderForLvl and share the catalog cache and
 * the reader cache through shared-usage handles, which each instance releases on dispose. Band
 * readers paint items in list order onto a block pre-filled with no-data, optionally clipping to
 * polygons and blending feathered edges. Band statistics are merged from per-item statistics
 * weighted by covered pixel counts, and persisted in a ".stats" file beside the mosaic path.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.NumericConverters;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;

#nullable enable

namespace QUARONEX.LibGo.Data.Raster
{
	public sealed class MosaicRasterReader<TPixelType, TConverter>
		: RasterReaderWriter<TPixelType>
		where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
		where TConverter : struct, INumericConverter<TPixelType>
	{
		#region CachedRastersUsage

		/// <summary>
		/// Shared handle taken in the constructor; it holds the resample type and overview
		/// settings, and is released in Dispose or when construction fails.
		/// </summary>
		private readonly SharedUsage<RasterCatalogCache> rasterCatalogCache;
		/// <summary>
		/// Full, unfiltered item list, passed on unchanged to readers for other levels so they can
		/// recompute their own ranges.
		/// </summary>
		private readonly List<VirtualRasterItem> rasterItems;
		private readonly SharedUsage<CachedItemManager> readersCacheManager;
		/// <summary>
		/// Only items whose pixel range in this level's grid is non-empty.
		/// </summary>
		private readonly List<MosaicReaderItem<TPixelType, TConverter>> rasterReaders;
		/// <summary>
		/// Set only when overview settings exist and this level reaches their threshold; readBlock
		/// then fills every item's region from it.
		/// </summary>
		private MosaicReaderItem<TPixelType, TConverter>? overviewReader;
		public readonly ProjectionQuality? ProjectionQuality;
		/// <summary>
		/// Scaled down by level: 16 pixels at level 0 become 4 at level 2 (16 &gt;&gt; 2).
		/// </summary>
		public readonly int FeatheringPixels;
		public readonly bool AllowPersistedStats;
		/// <summary>
		/// Null until OnlyLocalData has been evaluated once.
		/// </summary>
		private bool? cachedOnlyLocalData;

		#endregion CachedRastersUsage

		#region Constructors

		public override bool UsesResampleType => true;

		/// <summary>
		/// Stored in the shared catalog cache, so a change made through one level's reader is seen
		/// by every reader sharing that cache.
		/// </summary>
		public override ResamplingTypes ResampleType => rasterCatalogCache.Resource.OnTheFlyResampleType;

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "Exception")]
		public override bool SetResampleType(ResamplingTypes resampleType)
		{
			// Returns true only when the value actually changed.
			if (rasterCatalogCache.Resource.OnTheFlyResampleType != resampleType)
			{
				rasterCatalogCache.Resource.OnTheFlyResampleType = resampleType;
				return true;
			}
			return false;
		}

		public override RasterReaderType ReaderType => RasterReaderType.DataRasterReader;


		/// <summary>
		/// Assigned once in the constructor: true only for rasters with at most four bands.
		/// </summary>
		public override bool UseAdviseRead { get; }

		public override bool OnlyLocalData
		{
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Pass through errors")]
			get
			{
				// Computed on first access by AND-ing over all items; with no items the result is
				// true, and any exception makes it false.
				if (!cachedOnlyLocalData.HasValue)
				{
					var ret = true;
					try
					{
						foreach (var rasterItem in rasterReaders)
						{
							using (var item2 = rasterItem.RasterItem.GetRasterUsage())
							{
								ret &= item2.Resource.OnlyLocalData;
							}
						}
					}
					catch (Exception ex)
					{
						GlobalLog.LogWarning(ex, "Could not determine OnlyLocalData.");
						ret = false;
					}
					cachedOnlyLocalData = ret;
				}
				return cachedOnlyLocalData.Value;
			}
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "checked")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "ignore errors")]
		public override void AdviseRead(UniqueList<IndexExtent> missingBlocks)
		{
			// The overview reader receives the whole list; otherwise each item receives only the
			// missing blocks that intersect its own extent.
			if (UseAdviseRead && missingBlocks.Count > 0)
			{
				// One scratch list is reused for every item and cleared after each forward.
				var tempList = new UniqueList<IndexExtent>(missingBlocks.Count);
				if (overviewReader != null)
				{
					overviewReader.AdviseRead(missingBlocks);
				}
				else
				{
					foreach (var reader in rasterReaders)
					{
						var ext = reader.IndexExtent;
						foreach (var missingBlockExtent in missingBlocks)
						{
							if (IndexExtent.Intersects(in ext, in missingBlockExtent))
							{
								tempList.Add(missingBlockExtent);
							}
						}
						// An exception from one item's advise is swallowed, so the remaining items
						// are still advised.
						if (tempList.Count > 0)
						{
							try
							{
								reader.AdviseRead(tempList);
							}
							catch { }
							tempList.Clear();
						}
					}
				}
			}
		}

		/// <summary>
		/// Takes shares of both caches first; if any later step throws, both shares are released
		/// before the exception is rethrown.
		/// </summary>
		public MosaicRasterReader(string filePath, RasterInformation info, SharedUsageOffer<RasterCatalogCache> rasterCatalogCache, SharedUsageOffer<CachedItemManager> readersCache, List<VirtualRasterItem> items, ProjectionQuality? projectionQuality, string? name = null, int level = 0, int featheringPixels = 0, bool allowPersistedStats = true)
			: base()
		{
			this.info = new RasterInformation(info);
			this.rasterCatalogCache = rasterCatalogCache.Take();
			this.readersCacheManager = readersCache.Take();
			try
			{
				this.rasterItems = items;
				ProjectionQuality = projectionQuality;
				origInfo = null;
				editMode = false;
				isTempRaster = false;
				this.filePath = filePath;
				this.isRealRawFile = false;
				this.isSecretFilePath = RasterHelpers.IsSecretFilePath(filePath);
				FeatheringPixels = featheringPixels >> level;
				AllowPersistedStats = allowPersistedStats;
				if (!string.IsNullOrWhiteSpace(name))
				{
					this.name = name!;
				}
				else
				{
					// Without an explicit name, a secret path yields "Mosaic" instead of the file
					// name.
					this.name = isSecretFilePath ? "Mosaic" : Path.GetFileName(filePath);
				}

				this.rasterReaders = new List<MosaicReaderItem<TPixelType, TConverter>>();
				foreach (var rItem in rasterItems)
				{
					var itemInfo = rItem.RasterInfo;
					IndexExtent range;
					// Same or non-transformable spatial reference: the item's extent maps straight
					// into the grid; otherwise its projected extent is used.
					if (SpatRefHelpers.IsEqualOrCannotTransform(itemInfo.SpatRef, this.info.SpatRef))
					{
						range = this.info.getRelevantPixelRange(itemInfo.Extent);
					}
					else
					{
						try
						{
							// Only the projected extent is needed, so both transforms are disposed
							// right away.
							var projectionInfo = ProjectedRasterReader.GetProjectedRasterInfoIfNeededAndPossible(itemInfo, itemInfo.NullableNoDataValue, this.info.SpatRef, out var invTrafo, out var trafo, out var origPixelDeform);
							range = this.info.getRelevantPixelRange(projectionInfo.Extent);
							invTrafo.Dispose();
							trafo.Dispose();
						}
						catch (Exception ex)
						{
							// Unfortunately there is no way to check for invalid spatial references upfront, do we have to catch the error here.
							GlobalLog.LogWarning(ex, "RasterItem cannot be reprojected.");
							// An empty range makes the check below skip the item.
							range = IndexExtent.Empty;
						}
					}
					if (!range.isEmpty)
					{
						var mosaicItem = new MosaicReaderItem<TPixelType, TConverter>(readersCacheManager.Resource, rItem, this, range, FeatheringPixels);
						rasterReaders.Add(mosaicItem);
					}
				}
				// The overview item spans the whole grid with inclusive end indices, e.g. a 1000 x
				// 800 grid gives (0, 0, 999, 799), and uses no feathering.
				if ((this.rasterCatalogCache.Resource.OverviewRasterSettings != null) && (level >= this.rasterCatalogCache.Resource.OverviewRasterSettings.UseOverviewForLevelsFrom))
				{
					overviewReader = new MosaicReaderItem<TPixelType, TConverter>(readersCacheManager.Resource, this.rasterCatalogCache.Resource.OverviewRasterSettings.RasterItem, this, new IndexExtent(0, 0, this.info.Width - 1, this.info.Height - 1), 0);
				}
				UseAdviseRead = this.info.BandCount <= 4;
			}
			catch
			{
				this.rasterCatalogCache.Dispose();
				readersCacheManager.Dispose();
				throw;
			}
		}
		#endregion Constructors
		#region MyRegion

		public override bool HasPyramids => true;

		/// <summary>
		/// Derives the level's raster info and offers fresh shares of both caches, so the new
		/// reader owns its own handles; the name gets a suffix such as "_lvl3".
		/// </summary>
		public override IRasterReaderWriter<TPixelType> GetRasterReaderForLvl(int newLevelIdx, ResamplingTypes resampleType)
		{
			var info = ManagedRasterLevels.GetLevelRasterInfo(this.info, newLevelIdx);
			return new MosaicRasterReader<TPixelType, TConverter>(filePath, info, rasterCatalogCache.OfferShare(), readersCacheManager.OfferShare(), rasterItems, this.ProjectionQuality, name + "_lvl" + newLevelIdx.ToString(), newLevelIdx, FeatheringPixels, AllowPersistedStats);
		}

		public override void FlushCache()
		{
		}

		/// <summary>
		/// Unloads every loaded item, including the overview item, before releasing the shared
		/// cache handles.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				foreach (var item in rasterReaders)
				{
					if (item.IsLoaded)
					{
						item.Unload();
					}
				}
				if (overviewReader != null)
				{
					if (overviewReader.IsLoaded)
					{
						overviewReader.Unload();
					}
				}
				overviewReader = null;
				rasterReaders.Clear();
				rasterCatalogCache.Dispose();
				readersCacheManager.Dispose();
			}
		}

		public override IBandReaderWriter<TPixelType> GetBandReaderWriter(int i)
		{
			return new MosaicBandReader(i, this);
		}

		/// <summary>
		/// Metadata comes from the first item only; with no items the result is null.
		/// </summary>
		public override string[] GetMetaData(string domain)
		{
			if (rasterReaders != null && rasterReaders.Count > 0)
			{
				return rasterReaders[0].GetMetaData(domain);
			}
			return null!;
		}

		public override string GetMetaDataItem(string name, string domain)
		{
			if (rasterReaders != null && rasterReaders.Count > 0)
			{
				return rasterReaders[0].GetMetaDataItem(name, domain);
			}
			return null!;
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Pass through errors")]
		public override void ClearCachedStats(int bandIdx)
		{
			try
			{
				// Deletes the whole sidecar file, so persisted statistics of every band are
				// dropped, not only those of bandIdx.
				if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
				{
					var statsFilePath = filePath + ".stats";
					if (File.Exists(statsFilePath))
					{
						File.Delete(statsFilePath);
					}
				}
			}
			catch (Exception ex)
			{
				GlobalLog.LogWarning(ex, null);
			}
		}


		[System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Pass through errors")]
		public override BandStats? TryGetBandStats(int band, bool forceStatsComputation, bool forceHistComputation, GetStatsMode statsMode)
		{
			// Persisted statistics are used unless missing, or unless Full mode is requested and
			// the stored ones are approximate.
			var ret = importBandStats(band);
			// A progress dialog appears only when ShowProgress is set and either dimension exceeds
			// 3602 pixels.
			var showDialog = BandStats.ShowProgress && (this.info.Width > 3602 || this.info.Height > 3602);
			// Each item advances progress by an equal share, e.g. 4 items give 0.25 each.
			var itemWeight = 1.0 / rasterReaders.Count;
			var approx = false;
			var allSame = false;
			var pi = ProcessInfo.NoDialog;
			using (showDialog ? ProcessInfo.Create(out pi, ResLibGoStrings.Computing_Band_Statistics) : null!)
			using (var progress = pi.Pbc?.Create(ResLibGoStrings.Computing_Band_Statistics, ProgressStyle.Continuous))
			{
				if (ret == null || (statsMode == GetStatsMode.Full && ret.isApprox))
				{
					// Accumulates count-weighted sums of means and of second moments; q becomes
					// the standard deviation after division.
					var min = double.MaxValue;
					var max = double.MinValue;
					var mean = 0.0;
					var q = 0.0; // q = s^2 + m^2
					long total = 0;
					allSame = true;
					foreach (var item in rasterReaders)
					{
						// Items targeting all bands (-1) are read at this band index; items
						// targeting this band are read at their SourceBand.
						if (item.RasterItem.TargetBand == band || item.RasterItem.TargetBand == -1)
						{
							var itemStatsBand = band;
							if (item.RasterItem.TargetBand == band)
							{
								itemStatsBand = item.RasterItem.SourceBand;
							}
							var stats = item.RasterItem.TryGetBandStats(itemStatsBand, forceStatsComputation, forceHistComputation, statsMode, true);
							if (stats != null)
							{
								approx |= stats.isApprox;
								if (min > stats.min)
								{
									min = stats.min;
								}
								if (max < stats.max)
								{
									max = stats.max;
								}
								// Starts from the item's pixel count in the mosaic grid, scaled by
								// the item's valid-pixel fraction from its histogram: an item of
								// 1000 x 1000 with histogram total 500000 and 200000 grid pixels
								// counts 100000.
								var localCount = (long)item.IndexExtent.TotalNumber;
								if (stats.hist != null)
								{
									localCount = (long)(stats.hist.GetTotalCount() / (double)item.RasterItem.RasterInfo.Width / item.RasterItem.RasterInfo.Height * localCount);
								}
								else
								{
									// allSame stays true only if every contributing item has a
									// histogram, which later forces building a merged histogram.
									allSame = false;
								}
								mean += stats.mean * localCount;
								q += (stats.stdDev * stats.stdDev + stats.mean * stats.mean) * localCount;
								total += localCount;
							}
							else
							{
								// If any contributing item has no statistics, the whole result is
								// null and nothing is persisted.
								return null;
							}
						}
						progress?.IncrementProgress(itemWeight);
					}
					// No contributing pixels: returns zeroed statistics over W x H pixels with an
					// empty histogram, without persisting them.
					if (total == 0)
					{
						// all sources in group empty
						ret = new BandStats(true, (long)info.Width * (long)info.Height, 0, 0, 0, 0, false);
						ret.hist = CombinableHistogram.CreateHistogram(info.PixelType, ret, BinArrayType.ULong);
						return ret;
					}
					// Variance is E[x²] minus mean²: two items of count 1 with means 2 and 4 and
					// zero deviation give q = 10, mean 3, deviation sqrt(10 - 9) = 1.
					mean = mean / total;
					q = MiscHelpers.SqrtSafe(q / (double)total - (mean * mean));
					RasterHelpers.GetPossibleMinMax(info.PixelType, null, out var pTmin, out var pTmax);
					// When the merged range exceeds what the pixel type can hold, the full type
					// range is used, with mean at its midpoint and deviation at a quarter of its
					// width.
					if (min < pTmin || max > pTmax)
					{
						min = pTmin;
						max = pTmax;
						mean = (max + min) / 2;
						q = (max - min) / 4;
					}
					ret = new BandStats(!info.HasNoDataVal, info.HasNoDataVal ? 1 : 0, min, max, mean, q, approx);
				}
				// The single | binds tighter than &&, so a histogram is built when none exists and
				// either forceHistComputation or allSame holds.
				if (ret.hist == null && forceHistComputation | allSame)
				{
					// Constant band: one bin receives all W x H pixels.
					if (ret.min == ret.max)
					{
						var hist = CombinableHistogram.CreateHistogram(this.info.PixelType, ret, BinArrayType.ULong);
						hist.AddToIdx(hist.GetBinIdx(ret.min), (ulong)info.Width * (ulong)info.Height);
						ret.hist = hist;
					}
					else
					{
						// Otherwise 256 equal-width bins span min to max, e.g. min 0 and max 512
						// give a bin width of 2.
						var hist = (Histogram)new FixedBinWidthHistogram(ret.min, (ret.max - ret.min) / 256, BinArray.Create(256, BinArrayType.ULong));
						var mean = 0.0;
						var q = 0.0; // q = s^2 + m^2
						ulong total = 0;
						foreach (var item in rasterReaders)
						{
							if (item.RasterItem.TargetBand == band || item.RasterItem.TargetBand == -1)
							{
								// Fraction of the item's own pixels that fall inside the mosaic
								// grid; each bin count is scaled by it.
								var localFactor = ((double)item.IndexExtent.TotalNumber / (double)item.RasterItem.RasterInfo.Width / item.RasterItem.RasterInfo.Height);
								var itemStatsBand = band;
								if (item.RasterItem.TargetBand == band)
								{
									itemStatsBand = item.RasterItem.SourceBand;
								}
								var stats = item.RasterItem.TryGetBandStats(itemStatsBand, true, true, statsMode, true);
								var localHist = stats?.hist;
								if (localHist != null)
								{
									for (var i = 0; i < localHist.BinCount; i++)
									{
										// Mean and deviation are recomputed from bin centres
										// converted to the pixel type, so they reflect the merged
										// histogram rather than the item statistics.
										var pixelValue = RasterHelpers.ConvertToPixelType(info.PixelType, localHist.GetBinMiddle(i));
										var count = (ulong)(localHist.GetCount(i) * localFactor);
										hist.AddToIdx(hist.GetBinIdx(pixelValue), count);
										mean += pixelValue * count;
										q += pixelValue * pixelValue * count;
										total += count;
									}
								}
							}
						}
						mean /= total;
						var stdDev = MiscHelpers.SqrtSafe(q / total - mean * mean);
						ret = new BandStats(!info.HasNoDataVal, info.HasNoDataVal ? 1 : 0, ret.min, ret.max, mean, stdDev, approx);
						ret.hist = hist;
					}
				}
				// Persists the result, replacing any earlier entry for this band.
				exportBandStats(ret, band);
				return ret;
			}
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Pass through errors")]
		private BandStats? importBandStats(int band)
		{
			try
			{
				if (AllowPersistedStats && !string.IsNullOrEmpty(filePath) && File.Exists(filePath))
				{
					var statsFilePath = filePath + ".stats";
					if (File.Exists(statsFilePath))
					{
						var doc = XmlHelper.LoadFromFile(statsFilePath, out var settings);
						var statsNode = doc.SelectSingleNode("RasterStats");
						var bandStats = RasterInfoAndStats.ImportBandStats(settings, statsNode, info.BandCount, new ImportErrorLogger());
						return bandStats[band];
					}
				}
			}
			catch (Exception ex)
			{
				GlobalLog.LogWarning(ex, null);
			}
			return null;
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Pass through errors")]
		private void exportBandStats(BandStats? bandStats, int band)
		{
			try
			{
				if (AllowPersistedStats && !string.IsNullOrEmpty(filePath) && File.Exists(filePath))
				{
					var statsFilePath = filePath + ".stats";
					ExportImportSettings settings;
					System.Xml.XmlDocument doc;
					System.Xml.XmlNode statsNode;
					if (File.Exists(statsFilePath))
					{
						doc = XmlHelper.LoadFromFile(statsFilePath, out settings);
						statsNode = doc.SelectSingleNode("RasterStats");
						XmlNode? deleteNode = null;
						foreach (XmlNode node in statsNode.SelectNodes("BandStats"))
						{
							if (node.Attributes["Band"].InnerText == band.ToString())
							{
								deleteNode = node;
								break;
							}
						}
						if (deleteNode != null)
						{
							statsNode.RemoveChild(deleteNode);
						}
					}
					else
					{
						settings = new ExportImportSettings(Path.GetDirectoryName(filePath));
						doc = XmlHelper.CreateEmptyDoc();
						statsNode = doc.CreateElement("RasterStats");
						doc.AppendChild(statsNode);
					}
					RasterInfoAndStats.ExportStats(settings, doc, statsNode, band, bandStats, true);
					doc.Save(statsFilePath);
				}
			}
			catch (Exception ex)
			{
				GlobalLog.LogWarning(ex, null);
			}
		}

		#endregion MyRegion

		/// <summary>
		/// Single-band view of the mosaic; its resample type starts from the parent's but is
		/// changed independently afterwards.
		/// </summary>
		public sealed class MosaicBandReader
			: IResampledBandReader, IBandReaderWriter<TPixelType>
		{
			#region CachedLevel

			private readonly int idx;
			private readonly MosaicRasterReader<TPixelType, TConverter> rasterReader;
			private TPixelType noDataValue;

			public IRasterReaderWriter ReaderWriter => rasterReader;

			public ResamplingTypes ResampleType { get; private set; }

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "Exception")]
			public bool SetResampleType(ResamplingTypes resampleType)
			{
				if (ResampleType != resampleType)
				{
					ResampleType = resampleType;
					return true;
				}
				return false;
			}

			public MosaicBandReader(int idx, MosaicRasterReader<TPixelType, TConverter> rasterReader)
				: base()
			{
				this.rasterReader = rasterReader;
				this.idx = idx;
				Info = new RasterInformation(rasterReader.Info, 1);
				ResampleType = rasterReader.ResampleType;
				// Used both to pre-fill blocks and as the value that clipped copies treat as
				// transparent.
				noDataValue = NumericConverter<TPixelType>.GetNoDataValue(Info.NullableNoDataValue);
			}
			#endregion CachedLevel
			public void readBlock(ReaderWriterBlock<TPixelType> dataBlock)
			{
				var blockData = dataBlock.CreateDataArray();
				// Scratch block for clipped items, allocated once per call and re-initialised for
				// each clipped item.
				TPixelType[]? altBlockData = null;
				BlockDataHelpers.InitBlock(blockData, noDataValue);  // pixel with noData by default
				var dataBlockExtent = dataBlock.getIndexExtent();
				IndexExtent cutExtend;
				var srcReader = rasterReader.overviewReader;
				foreach (var item in rasterReader.rasterReaders)
				{
					try
					{
						if (item.RasterItem.TargetBand == -1 || item.RasterItem.TargetBand == idx)
						{
							cutExtend = IndexExtent.Intersect(in item.IndexExtent, in dataBlockExtent);
							if (!cutExtend.isEmpty)
							{
								var clipped = false;
								var curBlockData = blockData;
								DMultiPolygon? clipPoly = null;
								DMultiPolygon? featherPoly = null;
								DPolyline? featherLines = null;
								if (item.ClipPolygonInPixelSpace != null)
								{
									var curClipPoly = item.ClipPolygonInPixelSpace;
									// Widens the pixel indices by half a pixel to cover whole
									// pixel areas: cut 10..19 becomes 9.5..19.5, a width of 10.
									var clipCutOut = new Extent(cutExtend.Start.X - 0.5, cutExtend.Start.Y - 0.5, cutExtend.End.X + 0.5, cutExtend.End.Y + 0.5);
									var clipBoundCutOut = new DSinglePolygon(clipCutOut, (ISpatRef?)null);
									curClipPoly = DGeometry.GetPolygonComponents(GeometryOperator.ComputeIntersection(clipBoundCutOut, curClipPoly, true));
									if (curClipPoly == null)
									{
										// The item's clip polygon misses this block, so the item
										// contributes nothing.
										continue;
									}
									clipPoly = curClipPoly;
									if (item.FeatheringPixels > 0)
									{
										// With feathering, clipPoly becomes the unfeathered core,
										// while curClipPoly keeps the full clip area.
										clipPoly = DGeometry.GetPolygonComponents(GeometryOperator.ComputeIntersection(clipBoundCutOut, item.UnFeatheredPolygonInPixelSpace!, true));
									}
									// The block counts as unclipped only when the intersection is
									// one hole-free rectangle (a closed ring of 5 points) whose
									// area is within 1 of the cut-out; otherwise the item is
									// rendered into the scratch block and copied through the
									// polygon.
									if (clipPoly == null || clipPoly.Polygons.Length != 1 || clipPoly.Polygons[0].InRings.Length != 0 || clipPoly.Polygons[0].ExRing.PointCount != 5 || Math.Abs(clipPoly.Area - clipCutOut.Height * clipCutOut.Width) > 1) // clipped
									{
										clipped = true;
										if (item.FeatheringPixels > 0)
										{
											var globalClipCutOut = clipCutOut;
											globalClipCutOut.Expand(item.FeatheringPixels);
											// featherPoly is the band between the full clip area
											// and the core; featherLines is the clip boundary
											// within the cut-out widened by the feathering width.
											featherPoly = DGeometry.GetPolygonComponents(GeometryOperator.ComputeDifference(curClipPoly, clipPoly, true));
											featherLines = DGeometry.GetLineComponents(GeometryOperator.ComputeIntersection(new DSinglePolygon(globalClipCutOut, this.Info.SpatRef), item.ClipPolygonInPixelSpace.ToPolyline(false, false), true));
										}
										if (altBlockData == null)
										{
											altBlockData = new TPixelType[blockData.Length];
										}
										BlockDataHelpers.InitBlock<TPixelType>(altBlockData, noDataValue);
										curBlockData = altBlockData;
									}
								}
								// Offsets are relative to the block and the end is w - 1 plus the
								// cut's shortfall: a 256-wide block at 0 with the cut ending at
								// 200 gives 255 - 55 = 200.
								var blockInfo = new BlockData<TPixelType>(curBlockData, dataBlock.TotalWidth, dataBlock.startX, dataBlock.startY, cutExtend.Start.X - dataBlockExtent.Start.X, cutExtend.Start.Y - dataBlockExtent.Start.Y, dataBlock.w - 1 + cutExtend.End.X - dataBlockExtent.End.X, dataBlock.h - 1 + cutExtend.End.Y - dataBlockExtent.End.Y);
								// When an overview reader exists it fills the region instead of
								// the item, still limited to each item's extent and clip.
								if (srcReader != null)
								{
									srcReader.FillBlock(idx, blockInfo, false);
								}
								else
								{
									item.FillBlock(idx, blockInfo, false);
								}
								if (clipped)
								{
									CopyClipped(blockInfo, blockData, dataBlock.TotalWidth, noDataValue, clipPoly!, featherPoly!, featherLines!, item.FeatheringPixels);
								}
							}
						}
					}
					catch (Exception ex) //make sure that a failing item does not lead to byClip, e.g., download not available
					{
						RasterReadingWriting.OnReadWriteError(this.ReaderWriter, dataBlock.startX, dataBlock.startY, false, ex);
					}
				}
			}

			/// <summary>
			/// Two scanline passes over the source block: the core polygon copies non-no-data
			/// pixels; the feather band blends them with pixels already present.
			/// </summary>
			private static void CopyClipped(BlockData<TPixelType> sourceBlock, TPixelType[] targetPixels, int blockStride, TPixelType noDataValue, DMultiPolygon unFeatheredPoly, DMultiPolygon featheredPoly, DPolyline featherLine, int featheringPixels)
			{
				var converter = default(TConverter);

				if (unFeatheredPoly != null)
				{
					// Polygon bounding box with maxima rounded up, limited to the source block's
					// full extent.
					var sourceExtent = new IndexExtent((int)unFeatheredPoly.Extent.Min.X, (int)unFeatheredPoly.Extent.Min.Y, (int)Math.Ceiling(unFeatheredPoly.Extent.Max.X), (int)Math.Ceiling(unFeatheredPoly.Extent.Max.Y));
					var full = sourceBlock.GetFullRasterIndexExtent();
					var cutExtent = IndexExtent.Intersect(in sourceExtent, in full);
					if (!cutExtent.isEmpty)
					{
						int curCutCount;
						var roof = new System.Collections.Generic.List<double>(2);

						int startX, endX;

						for (var y = cutExtent.Start.Y; y <= cutExtent.End.Y; y++)
						{
							roof.Clear();
							// Crossing positions of the polygon at row y, sorted and read with the
							// even-odd rule.
							curCutCount = unFeatheredPoly.getCutsAtY(ref roof, y);
							if (curCutCount > 0)
							{
								roof.Sort();
								// The first and last crossings, rounded, bound the scan, clamped
								// to the cut extent.
								startX = (int)(roof[0] + .5);
								endX = (int)(roof[curCutCount - 1] + .5);
								if (startX < cutExtent.Start.X)
								{
									startX = cutExtent.Start.X;
								}
								if (endX > cutExtent.End.X)
								{
									endX = cutExtent.End.X;
								}
								var xoutside = 0;
								var inside = false;
								for (var xPix = startX; xPix <= endX; xPix++)
								{
									// Steps past crossings left of the pixel, toggling inside;
									// after the last crossing the pixel is outside. Crossings 2.3
									// and 7.8 scan 2..8 and mark pixels 3..7 inside.
									while (xoutside < curCutCount && roof[xoutside] < xPix)
									{
										xoutside++;
										inside = !inside;
										if (xoutside == curCutCount)
										{
											inside = false;
										}
									}
									if (inside)
									{
										// Source and target share one layout and stride, so one
										// index serves both arrays.
										var idx = xPix - sourceBlock.BlockOffsetX + (y - sourceBlock.BlockOffsetY) * blockStride;
										var sourceValue = sourceBlock.InternalData[idx];
										// No-data source pixels leave the target untouched.
										if (converter.AreDifferent(sourceValue, noDataValue))
										{
											targetPixels[idx] = sourceValue;
										}
									}
								}
							}
						}
					}
				}
				if (featheredPoly != null && featherLine != null)
				{
					var sourceExtent = new IndexExtent((int)featheredPoly.Extent.Min.X, (int)featheredPoly.Extent.Min.Y, (int)Math.Ceiling(featheredPoly.Extent.Max.X), (int)Math.Ceiling(featheredPoly.Extent.Max.Y));
					var full = sourceBlock.GetFullRasterIndexExtent();
					var cutExtent = IndexExtent.Intersect(in sourceExtent, in full);
					if (!cutExtent.isEmpty)
					{
						int curCutCount;
						var roof = new System.Collections.Generic.List<double>(2);

						int startX, endX;

						for (var y = cutExtent.Start.Y; y <= cutExtent.End.Y; y++)
						{
							roof.Clear();
							curCutCount = featheredPoly.getCutsAtY(ref roof, y);
							if (curCutCount > 0)
							{
								roof.Sort();
								startX = (int)(roof[0] + .5);
								endX = (int)(roof[curCutCount - 1] + .5);
								if (startX < cutExtent.Start.X)
								{
									startX = cutExtent.Start.X;
								}
								if (endX > cutExtent.End.X)
								{
									endX = cutExtent.End.X;
								}
								var xoutside = 0;
								var inside = false;
								for (var xPix = startX; xPix <= endX; xPix++)
								{
									while (xoutside < curCutCount && roof[xoutside] < xPix)
									{
										xoutside++;
										inside = !inside;
										if (xoutside == curCutCount)
										{
											inside = false;
										}
									}
									if (inside)
									{
										var idx = xPix - sourceBlock.BlockOffsetX + (y - sourceBlock.BlockOffsetY) * blockStride;
										var sourceValue = sourceBlock.InternalData[idx];
										if (converter.AreDifferent(sourceValue, noDataValue))
										{
											var ownValue = targetPixels[idx];
											if (converter.AreDifferent(ownValue, noDataValue))
											{
												// The value from the second output, divided by
												// featheringPixels, weights the new pixel, and the
												// existing pixel gets the rest: 0.25 gives 25% new
												// and 75% existing.
												featherLine.getNearestSegment(new DVector2(xPix, y), out _, out var percent, out var _);
												percent = percent / featheringPixels;
												targetPixels[idx] = converter.FromDouble(converter.ToDouble(sourceValue) * percent + converter.ToDouble(ownValue) * (1.0 - percent));
											}
											else
											{
												targetPixels[idx] = sourceValue;
											}
										}
									}
								}
							}
						}
					}
				}
			}

			public void writeBlock(ReaderWriterBlock<TPixelType> dataBlock)
			{
				// The mosaic is read-only; every write throws.
				throw new Exception("Writing to resampled raster not supported!");
			}

			public bool EditMode => rasterReader.EditMode;

			public RasterInformation Info { get; }

			public void ClearCache() { }

			/// <summary>
			/// Statistics are held per band by the parent reader, so these calls pass this band's
			/// index to it.
			/// </summary>
			public void ClearCachedStats()
			{
				rasterReader.ClearCachedStats(idx);
			}

			public void SetCachedStats(BandStats? stats)
			{
				rasterReader.SetCachedStats(idx, stats);
			}

			public BandStats? TryGetBandStats(bool forceStatsComputation, bool forceHistComputation, GetStatsMode statsMode)
			{
				return rasterReader.TryGetBandStats(idx, forceStatsComputation, forceHistComputation, statsMode);
			}

			/// <summary>
			/// Nothing to release here; the parent reader owns the items and caches.
			/// </summary>
			public void Dispose() { }
		}
	}
}
