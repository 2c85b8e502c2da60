#nullable enable

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Numerics;
using System.Xml;
using System.Xml.Serialization;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster
{
	// ReSharper disable once InconsistentNaming
	[XmlRoot("GDAL_WMS")]
	public class WmsConfig
	{
		// order of properties are order in output xml

		// Service
		[XmlElement]
		public ServiceConfig? Service;

		// DataWindow
		// Used by most drivers to specify the origin, resolution and available extent, also used to describe "DatasetSizeToUse" from the GDAL tutorial
		// e.g. 1024,1024,20,20   No tutorial example
		// e.g. -180,90,180,-90   No tutorial example
		// e.g. 2,2,18            VirtualEarth tiled mode
		// e.g. -2.003750834E7,2.003750834E7,2.003750834E7,-2.003750834E7   VirtualEarth tiled mode
		// e.g. 274877906944,274877906944,-274877906944,-274877906944       TMS tiled mode
		// e.g. 32768                    TileService tiled mode    The driver can now construct upper_left_x and upper_left_y itself, or errors will occur
		// e.g. 1416616.939,5496038.85   TileService tiled mode
		// e.g. 21                       Yet Another (YA) tiled mode
		// e.g. 2.                       Yet Another (YA) tiled mode
		[XmlElement]
		public DataWindowConfig? DataWindow;

		// Cache - Defines a cache for downloaded images

		// Cache Path. Can be relative or absolute. If set to 'none' or empty, no file system cache is used. Caching can be disabled for a given configuration by unsetting the user's write permissions on this directory.
		// Default is 'gdalwmscache' in GDAL config dir (~/.gdal or %USER%\Application Data\GDAL). Set with GDAL_DEFAULT_WMS_CACHE_PATH config option or 'GDAL_DEFAULT_WMS_CACHE_PATH' environment variable.
		//CachePath, "./new_cache"   No tutorial example

		// Cache Depth. Defines how many sub-directories are created (1..4). Default depth is 2, but the normal case will be fine with 1. Set with GDAL_DEFAULT_WMS_CACHE_DEPTH config option or 'GDAL_DEFAULT_WMS_CACHE_DEPTH' environment variable
		//CacheDepth, "1"   No tutorial example

		// Cache Extension. Overrides the file extension used for creating cache filenames. Default is 'TIL' because it is a raw image format with minimal header and no size limits. This extension has no impact on the downloaded data.
		//CacheExtension, "wms"  No tutorial example

		[XmlElement]
		public CacheConfig? Cache;

		// Projection
		[XmlElement] public string? Projection;

		[XmlElement]
		[DefaultValue(-1)]
		public int BlockSizeX = -1;
		[XmlElement]
		[DefaultValue(-1)]
		public int BlockSizeY = -1;


		[XmlElement]
		[DefaultValue(3)]
		public int BandsCount = 3; // Band1, band2,  are uint16   No tutorial example

		[XmlElement]
		[DefaultValue("Byte")]
		public string DataType = "Byte"; // The GDAL datatype for the service, if not supplied the default is Byte. Available choices are Byte, UInt16, Int16, UInt32, Int32, Float32, Float64, CInt16, CInt32, CFloat32 and CFloat64, however the pixel conversion is sometimes buggy.   No tutorial example

		/// <summary>
		/// Lookup ignores case, so "byte" and "BYTE" both match.
		/// </summary>
		static readonly Dictionary<string, RasterPixelType> wmsPixelTypes = new Dictionary<string, RasterPixelType>(StringComparer.InvariantCultureIgnoreCase)
		{
			{"Byte", RasterPixelType.PT_UCHAR},
			{"SByte", RasterPixelType.PT_CHAR},
			{"Int16", RasterPixelType.PT_SHORT},
			{"UInt16", RasterPixelType.PT_USHORT},
			{"Int32", RasterPixelType.PT_LONG},
			{"UInt32", RasterPixelType.PT_ULONG},
			{"Float32", RasterPixelType.PT_FLOAT},
			{"Float64", RasterPixelType.PT_DOUBLE},
		};

		public static bool TryGetPixelType(string dataType, out RasterPixelType pixelType)
		{
			return wmsPixelTypes.TryGetValue(dataType, out pixelType);
		}

		/// <summary>
		/// Reverse lookup goes through the table in order and returns the first name that matches
		/// the pixel type.
		/// </summary>
		public static bool TryGetDataType(RasterPixelType pixelType, out string? dataType)
		{
			foreach (KeyValuePair<string, RasterPixelType> pair in wmsPixelTypes)
			{
				if(pair.Value == pixelType)
				{
					dataType = pair.Key;
					return true;
				}
			}
			dataType = null;
			return false;
		}

		[XmlElement]
		[DefaultValue(null)]
		public string? Statistics; // Aggregate statistics of image expected    No tutorial example

		[XmlElement]
		[DefaultValue(null)]
		public string? UserAgent;

		[XmlElement]
		public string? Referer;// = “http://www.maptiler.org/”   No tutorial example

		[XmlElement]
		public string? UserPwd;//  	Basic authentication to HTTP server in form 'username:password'. The config option GDAL_HTTP_USERPWD can be set to override it. Set empty if UseDefaultCredentials is set.   No tutorial example

		[XmlElement]
		[DefaultValue(false)]
		public bool OfflineMode; //  Set to TRUE to prevent any downloads from taking place, pulling data only from cache   No tutorial example

		[XmlElement]
		[DefaultValue(false)]
		public bool UseGDAL;//  Set to FALSE to enforce not using GDAL lib even if it's available

		[XmlElement]
		[DefaultValue(false)]
		public bool UseDefaultCredentials; // Use default credentials for authentication (NTLM or Kerberos). Or yet basic authentication with UserPwd

		[XmlElement]
		[DefaultValue(false)]
		public bool BypassProxy;//  Skip automatic detection of proxy settings    No tutorial example

		[XmlElement]
		[DefaultValue(false)]
		public bool UnsafeSSL; // TRUE to disable verification of SSL server certificate   No tutorial example

		[XmlElement]
		[DefaultValue(null)]
		public string? ZeroBlockHttpCodes; // ‘400,404,….’ comma separated list if http error codes or ranges that should result in a ZeroBlock being returned. Range example 401-499  No tutorial example

		[XmlElement]
		[DefaultValue(false)]
		public bool ZeroBlockOnServerException; // TRUE to return a ZeroBlock for a service exception or missing tile   No tutorial example

		[XmlElement]
		public string? InvalidTiles; // ‘0 70666 0 78094 …’ Report by the server at higher zoom levels are invalid, so return ZeroBlock directly.  No tutorial example

		[XmlElement]
		public string? UseOtherLevelFallback; // 	0 (default) : partial block created from zero block, -1 : use other best level resulting in upscaling, 1..9 : use other level resulting in downsamplings of 2..10

		[XmlElement]
		public string? CopyrightHeader;
		[XmlElement]
		public string? DateRangeHeader;

		[XmlElement]
		public int MaxConnections = 16; // Maximum number of simultaneous connections to the server   No tutorial example

		[XmlElement]
		public int Timeout = 10; // Default is 300 seconds, but the 2 LibGo services that can be used already have sensible timeouts in place that will use the 300 sec timeout in error cases. Seconds, set as part of <Service>   GDAL.LibGo improvement, separated from the rest of the stuff to control request timeout. These could also be in the <Service> config above, but seemed a bit useless, so i separated them
		[XmlElement]
		public int MaxRetries = 2;

		// URL Options for substitution ${}
		// ${xmin} min x in geospatial crs of request
		// ${ymin} min y in geospatial crs of request
		// ${xmax} max x in geospatial crs of request
		// ${ymax} max y in geospatial crs of request
		// ${width} width of request
		// ${height} height of request
		// used by tms service
		// ${version} => got from service xml element... Version
		// ${layer}
		// ${format}
		// ${x}
		// ${y}
		// ${z}
		// used by virtualearth service
		// ${quadkey}
		// ${server_num}

		public bool TryCreateWebTileRasterReader(string filePath, string name, out IWmsRasterReader webTileRasterReader)
		{
			try
			{
				webTileRasterReader = null!;
				// UseGDAL, a missing service name, or no server URLs means this reader is not
				// used.
				if (UseGDAL || Service?.Name == null || Service.ServerUrl == null || Service.ServerUrl.Length == 0)
				   return false;

				if (TryGetPixelType(DataType, out var pixelType))
				{
					// Calls the generic factory with the element type that matches DataType.
					// DataType values not in the pixel type table return false.
					webTileRasterReader = (IWmsRasterReader) Generics.Call(tryCreateWebTileRasterReader<QUARONEX.LibGo.Helpers.NumericConverters.DummyNumber>, filePath, name, new[] {RasterInformation.GetPixelType(pixelType)})!;
					return webTileRasterReader != null;
				}
			} catch (Exception e)
			{
				GlobalLog.LogWarning(e, "Invalid/Unsupported WMS Config");
			}
			webTileRasterReader = null!;
			return false;
		}

		public bool CanMakeCustomRequests => IsWms || IsImageServer;
		public bool IsWms => "WMS".Equals(Service?.Name, StringComparison.InvariantCultureIgnoreCase);
		public bool IsImageServer => "ImageServer".Equals(Service?.Name, StringComparison.InvariantCultureIgnoreCase);
		public bool IsVirtualEarth => "VirtualEarth".Equals(Service?.Name, StringComparison.InvariantCultureIgnoreCase);
		public bool IsTms => "TMS".Equals(Service?.Name, StringComparison.InvariantCultureIgnoreCase) || "TMSEX".Equals(Service?.Name, StringComparison.InvariantCultureIgnoreCase);
		/// <summary>
		/// Any version starting with "1.1", such as 1.1.1, counts as version 1.1.
		/// </summary>
		public bool IsVersion11 => Service?.Version?.StartsWith("1.1") ?? false;

		/// <summary>
		/// The preferred reference depends on the version, SRS for 1.1 and CRS otherwise; the other
		/// field is used when the preferred one is null.
		/// </summary>
		public string? SpatRef => (IsVersion11 ? Service?.SRS : Service?.CRS) ?? Service?.CRS ?? Service?.SRS;

		public WebRequest GetMapWebRequest(string baseUrl, Extent extent, int width, int height)
		{
			// baseUrl must be a format string from GetMapRequestUrls; invariant culture keeps '.'
			// as the decimal separator. Timeout is in seconds and is turned into milliseconds
			// here.
			var webRequest = WebRequestHelper.CreateWebRequest(new Uri(string.Format(CultureInfo.InvariantCulture, baseUrl, extent.Min.X, extent.Min.Y, extent.Max.X, extent.Max.Y, width, height)), Timeout * 1000);

			if (webRequest is HttpWebRequest httpWebRequest)
			{
				if (UserAgent != null)
					httpWebRequest.UserAgent = UserAgent;
				if(Referer != null)
					httpWebRequest.Referer = Referer;
			}

			var credentials = getCredentials();
			if (credentials != null)
				webRequest.Credentials = credentials;
			// A null proxy makes the request go straight to the server.
			if(BypassProxy)
				webRequest.Proxy = null;

			return webRequest;
		}

		public string[] GetMapRequestUrls(ISpatRef? spatref = null)
		{
			var isWms = IsWms;
			var requestUrls = new string[Service!.ServerUrl!.Length];
			for(int i = 0; i < requestUrls.Length; i++)
			{
			var url = Service.ServerUrl[i];
			if (Service.Change != null)
				foreach (var change in Service.Change)
					url = url.Replace(change.Key!, change.Value);


			var spatRef = SpatRef;
			if (spatref != null)
			{
				// EPSG code 0 means the reference has no EPSG code; that throws, because the
				// request needs an EPSG identifier.
				var epsg = spatref.GetEPSG();
				if (epsg != 0)
					spatRef = "EPSG:" + epsg;
				else
					throw new Exception("unsupported EPSG code");
			}

			
			// Bounding box order is a 4-letter pattern over x, y, X, Y, where lower case is min
			// and upper case is max. WMS 1.1 always uses xyXY.
			var bboxOrder = "xyXY";
			if(!IsVersion11)
			{
				if (spatref != null)
				{
					// Axis mapping starting with 1 means the data x axis is the reference system's
					// second axis, so the box is sent as min y, min x, max y, max x.
					var axisMapping = spatref.GetDataAxisToSRSAxisMapping();
					if (axisMapping != null)
						if (axisMapping.Length > 1 && axisMapping[0] == 1)
							bboxOrder = "yxYX";
				}
				else if(Service.BBoxOrder != null && Service.BBoxOrder.Length == 4)
					bboxOrder = Service.BBoxOrder;
			}

			if (isWms)
			{
				// Parameters are added only when the URL does not already have them, so values
				// written into ServerUrl take priority over config fields.
				if (!url.Contains('?'))
					url += "?";

				if (url.IndexOf("SERVICE=WMS", StringComparison.InvariantCultureIgnoreCase) == -1)
				{
					if (!url.EndsWith('?') && !url.EndsWith('&'))
						url += "&";
					url += "SERVICE=WMS";
				}
				if (url.IndexOf("VERSION=", StringComparison.InvariantCultureIgnoreCase) == -1)
					url += "&VERSION=" + Service.Version;
				// A GetCapabilities URL is turned into a GetMap request before the REQUEST check
				// below.
				url = MiscHelpers.ReplaceString(url, "REQUEST=GetCapabilities", "REQUEST=GetMap", StringComparison.InvariantCultureIgnoreCase);
				if (url.IndexOf("REQUEST=", StringComparison.InvariantCultureIgnoreCase) == -1)
					url += "&REQUEST=GetMap";
				if (!string.IsNullOrWhiteSpace(Service.Layers) && url.IndexOf("LAYERS=", StringComparison.InvariantCultureIgnoreCase) == -1)
					url += "&LAYERS=" + Service.Layers;
				if (!string.IsNullOrWhiteSpace(Service.Styles) && url.IndexOf("STYLES=", StringComparison.InvariantCultureIgnoreCase) == -1)
					url += "&STYLES=" + Service.Styles;
				// Either SRS= or CRS= already in the URL stops both; WMS 1.1 uses SRS, later
				// versions use CRS.
				if (url.IndexOf("SRS=", StringComparison.InvariantCultureIgnoreCase) == -1 && url.IndexOf("CRS=", StringComparison.InvariantCultureIgnoreCase) == -1)
				{
					if (IsVersion11)
						url += "&SRS=" + spatRef;
					else
						url += "&CRS=" + spatRef;
				}
				if (!string.IsNullOrWhiteSpace(Service.ImageFormat) && url.IndexOf("format=", StringComparison.InvariantCultureIgnoreCase) == -1)
					url += "&format=" + Service.ImageFormat;
				if (string.Equals(Service.Transparent, "true", StringComparison.InvariantCultureIgnoreCase) && url.IndexOf("transparent=", StringComparison.InvariantCultureIgnoreCase) == -1)
					url += "&transparent=" + Service.Transparent;

				// WMS spec sets order to be number after identifier in alphabet!
				var dict = new Dictionary<char, int>(4) {{'x', 0}, {'y', 1}, {'X', 2}, {'Y', 3}};
				// The letters map to format slots 0 to 3, matching the argument order of
				// GetMapWebRequest: min x, min y, max x, max y, then width {4} and height {5}.
				url += "&BBOX={" + dict[bboxOrder[0]] + "},{" + dict[bboxOrder[1]] + "},{" + dict[bboxOrder[2]] + "},{" + dict[bboxOrder[3]] + "}";
				url += "&width={4}&height={5}";
			}
			else
			{
				// For non-WMS services the ${} placeholders are turned into the same format slots
				// 0 to 5 that GetMapWebRequest fills.
				url = url.Replace("${xmin}", "{0}");
				url = url.Replace("${ymin}", "{1}");
				url = url.Replace("${xmax}", "{2}");
				url = url.Replace("${ymax}", "{3}");
				url = url.Replace("${width}", "{4}");
				url = url.Replace("${height}", "{5}");
			}
			requestUrls[i] = url;
			}

			return requestUrls;
		}

		private ICredentials? getCredentials()
		{
			ICredentials? credentials = null;
			// Default credentials win over UserPwd. UserPwd is split at its first ':', so the
			// password may contain more colons; with no ':' no credentials are sent.
			if (UseDefaultCredentials)
				credentials = System.Net.CredentialCache.DefaultCredentials;
			else if (UserPwd != null && UserPwd.Contains(':'))
			{
				var index = UserPwd.IndexOf(':');
				var username = UserPwd.Substring(0, index);
				var password = UserPwd.Substring(index + 1);
				credentials = new NetworkCredential(username, password);
			}
			return credentials;
		}

		#region WmsReader

		IWmsRasterReader? tryCreateWebTileRasterReader<TPixelType>(string filePath, string name) where TPixelType : unmanaged, IBinaryNumber<TPixelType>
		{
			SharedUsage<ITileCacheStorage>? tileCacheStorage = null;
			try
			{
				var imageDecoder = ImageDecoderProviderManager.GetImageDecoder<TPixelType>(null, BandsCount, Service!.ImageFormat);
				if (imageDecoder == null)
					return null;

				var pixelType = QUARONEX.LibGo.Helpers.NumericConverters.NumericConverter<TPixelType>.PixelType;
				var isWms = IsWms;
				var isImageServer = IsImageServer;
				var isVirtualEarth = IsVirtualEarth;
				var isTms = IsTms;


				var bandStats = (BandStats[]?)null;

				if (!string.IsNullOrWhiteSpace(Statistics))
				{
					try
					{
						var numerics = Statistics.Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries).Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
						// Statistics holds ';'-separated numbers per band, used in band order.
						// Four per band are taken as min, max, mean and std dev; for 3 bands that
						// is 12 numbers. Any other count leaves bandStats null.
						if ((double)numerics.Length / BandsCount == 4)
						{
							bandStats = new BandStats[BandsCount];
							for (int i = 0; i < bandStats.Length; i++)
							{
								var j = 4 * i;
								bandStats[i] = new BandStats(false, 0, numerics[j], numerics[j + 1], numerics[j + 2], numerics[j + 3], false) {hist = CombinableHistogram.CreateHistogram(pixelType, new MinMax(numerics[j], numerics[j + 1]), BinArrayType.ULong)};
							}
						}
						// With two numbers per band (min, max), the mean is taken as (min + max) /
						// 2 and the std dev as (max - min) / 4; min 0 and max 200 give mean 100
						// and std dev 50.
						if ((double)numerics.Length / BandsCount == 2)
						{
							bandStats = new BandStats[BandsCount];
							for (int i = 0; i < bandStats.Length; i++)
							{
								var j = 2 * i;
								bandStats[i] = new BandStats(false, 0, numerics[j], numerics[j + 1], (numerics[j + 1] + numerics[j]) / 2, (numerics[j + 1] - numerics[j]) / 4, false) {hist = CombinableHistogram.CreateHistogram(pixelType, new MinMax(numerics[j], numerics[j + 1]), BinArrayType.ULong)};
							}
						}
					}
					catch (Exception ex)
					{
						GlobalLog.LogError(ex, "Could not parse Statistics");
					}
				}

				var projection = Projection;
				InvalidTileInfo[]? invalidTileInfos = null;
				try
				{
					if (!string.IsNullOrWhiteSpace(InvalidTiles))
					{
						// InvalidTiles is read as space-separated pairs of a signed and an
						// unsigned integer. A trailing odd item is dropped by the integer
						// division, and any parse failure discards the whole list.
						var array = InvalidTiles.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);
						invalidTileInfos = new InvalidTileInfo[array.Length / 2];
						for (int i = 0; i < invalidTileInfos.Length; i++)
							invalidTileInfos[i] = new InvalidTileInfo(long.Parse(array[i * 2], CultureInfo.InvariantCulture), ulong.Parse(array[2 * i + 1], CultureInfo.InvariantCulture));
					}
				}
				catch (Exception ex)
				{
					invalidTileInfos = null;
					GlobalLog.LogError(ex, "Could not parse InvalidTileInfos");
				}

				if (isVirtualEarth)
				{
					// These are defaults, but GDAL actually places and checks ranges on iRecord in Virtualearthdataset - regardless to the actual geographic extent requested.
					if (DataWindow == null)
					{
						DataWindow = new DataWindowConfig
						{
							UpperLeftX = -2.003750834e+07,
							UpperLeftY = 2.003750834e+07,
							LowerRightX = 2.003750834e+07,
							LowerRightY = -2.003750834e+07,
							TileCountX = 2,
							TileCountY = 2,
							TileLevel = 18,
						};
					}
					// VirtualEarth falls back to web mercator with 256-pixel blocks; other
					// services below fall back to EPSG:4326 with 1024-pixel blocks. -1 means the
					// block size is not set.
					projection ??= "EPSG:3857";
					if (BlockSizeX == -1)
						BlockSizeX = 256; // default is explicitly set to 256, but might be removed later
					if (BlockSizeY == -1)
						BlockSizeY = 256; // default is explicitly set to 256, but might be removed later
				}
				else if (DataWindow == null)
					return null;
				else
				{
					// For WMS and ImageServer, CRS and then SRS override Projection.
					if (isWms || isImageServer)
					{
						if (!string.IsNullOrWhiteSpace(Service!.CRS))
							projection = Service.CRS;
						else if (!string.IsNullOrWhiteSpace(Service!.SRS))
							projection = Service.SRS;
					}
					projection ??= "EPSG:4326";
					if (BlockSizeX == -1)
						BlockSizeX = 1024; // default is explicitly set to 1024, but might be removed later
					if (BlockSizeY == -1)
						BlockSizeY = 1024; // default is explicitly set to 1024, but might be removed later
				}

				// The two branches have opposite defaults. VirtualEarth flips lines only when
				// YOrigin is "bottom"; every other service flips unless YOrigin is "top", so a
				// missing YOrigin flips there.
				var flipLines = isVirtualEarth ? DataWindow.YOrigin != null && DataWindow.YOrigin.Equals("bottom", StringComparison.InvariantCultureIgnoreCase) : DataWindow.YOrigin == null || !DataWindow.YOrigin.Equals("top", StringComparison.InvariantCultureIgnoreCase);

				if (isWms || isImageServer)
				{
					// WMS and ImageServer need a positive pixel size; tiled services need a
					// positive level and tile counts.
					if (DataWindow.SizeX <= 0 || DataWindow.SizeY <= 0)
						return null;
				}
				else if (DataWindow.TileLevel <= 0 || DataWindow.TileCountX <= 0 || DataWindow.TileCountY <= 0)
					return null;

				// Built from the corners and then put in order, so a DataWindow with its Y axis
				// reversed still gives min ≤ max.
				var extent = new Extent(DataWindow.UpperLeftX, DataWindow.LowerRightY, DataWindow.LowerRightX, DataWindow.UpperLeftY);
				MiscHelpers.SwapIfNec(ref extent.Min.X, ref extent.Max.X);
				MiscHelpers.SwapIfNec(ref extent.Min.Y, ref extent.Max.Y);

				ISpatRef? spatRef = null;
				if (!string.IsNullOrEmpty(projection))
					spatRef = SpatRefHelpers.CreateFromWkt(projection, true);

				var credentials = getCredentials();

				var raster_count = BandsCount;

				// The reader gets one level more than DataWindow.TileLevel; the clamps further
				// down can lower it again.
				var tileLevel = DataWindow.TileLevel + 1;

				if (Cache != null)
				{
					var createInCacheMetadata = !string.IsNullOrEmpty(CopyrightHeader) || !string.IsNullOrEmpty(DateRangeHeader);
					tileCacheStorage = TileCacheStorageHelpers.GetTileCacheStorage(!string.IsNullOrWhiteSpace(Cache.Name) ? Cache.Name : name, Cache.Type, createInCacheMetadata);
				}

				if (isVirtualEarth)
				{
					var serverUrls = new List<string>();
					for (int i = 0; i < Service!.ServerUrl!.Length; i++)
					{
						var url = Service.ServerUrl[i];
						if (Service.Change != null)
							foreach (var change in Service.Change)
								url = url.Replace(change.Key!, change.Value);

						// Only URLs that contain ${quadkey} are used. A ${server_num} URL becomes
						// four URLs, one each for 0 to 3, so a single template gives four entries.
						if (url.Contains("${quadkey}"))
						{
							url = url.Replace("${quadkey}", "{0}");
							if (url.Contains("${server_num}"))
							{
								foreach (var ss in new[] {"0", "1", "2", "3"})
									serverUrls.Add(url.Replace("${server_num}", ss));
							}
							else
								serverUrls.Add(url);
						}
					}

					// If no URL had ${quadkey}, nothing is created and the method falls through to
					// return null.
					if (serverUrls.Count > 0)
					{
						// Lowers the tile level until the full pixel width and height, (1 <<
						// level) * tile count * block size, both stay at or below 0x55555554; 1L
						// keeps the shift in 64 bits. With 2 tiles of 256 pixels, level 19 gives
						// 524288 * 512 = 268435456, which passes.
						while (tileLevel > 0 && ((1L << tileLevel) * DataWindow.TileCountX * BlockSizeX > 0x55555554 || (1L << tileLevel) * DataWindow.TileCountY * BlockSizeY > 0x55555554))
							tileLevel--;

						var rasterReaderInfo = new WebTileRasterReaderInfo(raster_count, pixelType, BlockSizeX, BlockSizeY, tileLevel, DataWindow.TileLevelOffset, DataWindow.TileCountX, DataWindow.TileCountY, extent, spatRef);
						// At least one connection is always used, even if MaxConnections is 0 or
						// less.
						return new VirtualEarthRasterReader<TPixelType>(filePath, name, rasterReaderInfo, serverUrls.ToArray(), flipLines, imageDecoder, 0, UserAgent, Referer, credentials, BypassProxy, Math.Max(1, MaxConnections), Timeout * 1000, null, tileCacheStorage?.OfferShare(), OfflineMode, invalidTileInfos, bandStats, this);
					}
				}
				else
				{
					if (isWms || isImageServer)
					{
						var requestUrls = GetMapRequestUrls();

						var rasterReaderInfo = new WebTileRasterReaderInfo(new RasterInformation(DataWindow.SizeX, DataWindow.SizeY, pixelType, null, BandsCount, extent, spatRef));
						return new BBoxWmsRasterReader<TPixelType>(requestUrls, filePath, name, rasterReaderInfo, imageDecoder, 0, UserAgent, Referer, credentials, BypassProxy, Math.Max(1, MaxConnections), Timeout * 1000, null, tileCacheStorage?.OfferShare(), OfflineMode, invalidTileInfos, bandStats, this);
					}
					if (isTms)
					{
						var success = true;
						var serverUrls = new string[Service!.ServerUrl!.Length];
						for (int i = 0; i < serverUrls.Length; i++)
						{
							var url = Service.ServerUrl[i].Trim();
							if (Service.Change != null)
								foreach (var change in Service.Change)
									url = url.Replace(change.Key!, change.Value);

							// A URL with no ${} variable is taken as a raw TMS base. The standard
							// version/layer/z/x/y.format path is appended, with a '/' added first
							// if needed.
							if (!url.Contains("${")) // raw tms without any ${} variables
							{
								if (!url.EndsWith('/'))
									url += "/";
								url += "${version}/${layer}/${z}/${x}/${y}.${format}";
							}

							if (url.Contains("${version}"))
								url = url.Replace("${version}", string.IsNullOrEmpty(Service.Version) ? "1.0.0" : Service.Version);
							if (url.Contains("${layer}"))
								url = url.Replace("${layer}", Service.Layer);
							if (url.Contains("${format}"))
								url = url.Replace("${format}", string.IsNullOrEmpty(Service.Format) ? "jpg" : Service.Format);

							// Format slots are {0}=z, {1}=x, {2}=y. If one URL lacks x, y or z, no
							// reader is created for any URL.
							if (url.Contains("${x}") && url.Contains("${y}") && url.Contains("${z}"))
								url = url.Replace("${x}", "{1}").Replace("${y}", "{2}").Replace("${z}", "{0}");
							else
								success = false;
							serverUrls[i] = url;
						}
						if (success)
						{
							// Same level clamp as the VirtualEarth branch: (1 << level) * tile
							// count * block size must not exceed 0x55555554 in either axis, and
							// the level never drops below 0.
							while (tileLevel > 0 && ((1L << tileLevel) * DataWindow.TileCountX * BlockSizeX > 0x55555554 || (1L << tileLevel) * DataWindow.TileCountY * BlockSizeY > 0x55555554))
								tileLevel--;

							var rasterReaderInfo = new WebTileRasterReaderInfo(raster_count, pixelType, BlockSizeX, BlockSizeY, tileLevel, DataWindow.TileLevelOffset, DataWindow.TileCountX, DataWindow.TileCountY, extent, spatRef);
							return new BasicWebTileRasterReader<TPixelType>(filePath, name, rasterReaderInfo, serverUrls, flipLines, imageDecoder, 0, UserAgent, Referer, credentials, BypassProxy, Math.Max(1, MaxConnections), Timeout * 1000, null, tileCacheStorage?.OfferShare(), OfflineMode, invalidTileInfos, bandStats, this);
						}
					}
				}

				return null;
			}
			catch (Exception ex)
			{
				GlobalLog.LogWarning(ex, "Invalid WMS Config");
				return null;
			}
			finally
			{
				// Runs on every exit, including success. Each reader gets its own share from
				// OfferShare, so this only releases the reference held by this method.
				tileCacheStorage?.Dispose();
			}
		}

		#endregion WmsReader

		public static WmsConfig LoadFromFile(string filePath)
		{
			var serializer = new XmlSerializer(typeof(WmsConfig));
			using var stream = File.Open(filePath, FileMode.Open, FileAccess.Read);
			return (WmsConfig) serializer.Deserialize(stream)!;
		}

		public static WmsConfig LoadFromXmlString(string str)
		{
			var serializer = new XmlSerializer(typeof(WmsConfig));
			using var stream = new StringReader(str);
			return (WmsConfig) serializer.Deserialize(stream)!;
		}

		public static bool TryCreateWebTileRasterReader(string filePathOrXmlString, out IWmsRasterReader webTileRasterReader)
		{
			try
			{
				if (!string.IsNullOrEmpty(filePathOrXmlString))
				{
					string? xmlString;
					string name;
					// A rooted path is read only if it ends in .xml, whatever the case; any other
					// path ends with false. Text that is not a path is taken as the XML itself.
					if (PathEx.IsPathRootedValidNormal(filePathOrXmlString))
					{
						name = Path.GetFileName(filePathOrXmlString);
						if (Path.GetExtension(filePathOrXmlString).Equals(".XML", StringComparison.InvariantCultureIgnoreCase))
						{
							using var stream = FS.OpenFile(filePathOrXmlString);
							using var reader = new StreamReader(stream.Stream);
							xmlString = reader.ReadToEnd();
						}
						else
							xmlString = null;
					}
					else
					{
						xmlString = filePathOrXmlString;
						// Inline XML gets a name made from an encoding of its own text.
						name = "WMS_" + SimplePasswordEncoding.EncodePassword("WMS", xmlString); // maybe this shouldn't be hardcoded here
					}
					// A quick check for the root element name before full deserialization.
					if (!string.IsNullOrEmpty(xmlString) && (xmlString.IndexOf("GDAL_WMS", StringComparison.InvariantCultureIgnoreCase) >= 0))
					{
						var config = LoadFromXmlString(xmlString);
						for (int i = 0; i < config.Service!.ServerUrl!.Length; i++)
						{
							// Each server URL is passed by ref, so open options and authentication
							// can rewrite it before the reader is built.
							var options = WebRequestHelper.GetOpenOptions(ref config.Service.ServerUrl[i]);
							CredentialStore.Instance.ApplyAuthentication(ProcessInfo.NoDialog, ref config.Service.ServerUrl[i], options);
						}
						return config.TryCreateWebTileRasterReader(filePathOrXmlString, name, out webTileRasterReader);
					}
				}
			}
			catch (OperationCanceledException)
			{
				// Cancellation is passed on to the caller; other exceptions are logged and end
				// with false.
				throw; // Rethrow to propagate cancellation
			}
			catch (Exception ex)
			{
				GlobalLog.LogWarning(ex, "Exception while trying to create WebTileRasterReader.");
			}
			webTileRasterReader = null!;
			return false;
		}

		public string ToXml()
		{
			var xmlWriterSettings = new XmlWriterSettings
			{
				Indent = true,
				OmitXmlDeclaration = true
			};

			using var writer = new StringWriter();
			using var xmlWriterEx = XmlWriter.Create(writer, xmlWriterSettings);
			var serializer = new XmlSerializer(typeof(WmsConfig));
			var xmlSerializerNamespaces = new XmlSerializerNamespaces();
			// An empty namespace mapping keeps the xmlns attributes out of the written XML.
			xmlSerializerNamespaces.Add("", "");
			serializer.Serialize(xmlWriterEx, this, xmlSerializerNamespaces);
			return writer.ToString();
		}

		public class CacheConfig
		{
			// Cache Path. Can be relative or absolute. If set to 'none' or empty, no file system cache is used. Caching can be disabled for a given configuration by unsetting the user's write permissions on this directory.  Default is 'gdalwmscache' in GDAL config dir (~/.gdal or %USER%\Application Data\GDAL). Set with GDAL_DEFAULT_WMS_CACHE_PATH config option or 'GDAL_DEFAULT_WMS_CACHE_PATH' environment variable.
			// CachePath, "./new_cache"   No tutorial example
			[XmlElement] public string? Path;

			// Cache Depth. Defines how many sub-directories are created (1..4). Default depth is 2, but the normal case will be fine with 1. Set with GDAL_DEFAULT_WMS_CACHE_DEPTH     config option or 'GDAL_DEFAULT_WMS_CACHE_DEPTH' environment variable
			// CacheDepth, "1"   No tutorial example
			[XmlElement] public string? Depth;

			// Cache Extension. Overrides the file extension used for creating cache filenames. Default is 'TIL' because it is a raw image format with minimal header and no size limits. This extension has no impact on the downloaded data.
			// CacheExtension, "wms"  No tutorial example
			[XmlElement] public string? Extension;

			[XmlElement] public string? Type;

			[XmlElement] public string? Name;
		}

		// No Tutorial Example, but very likely going to take the following form
		// ServerUrl="...?service=wms&crs=epsg:4326&transparent=true" key=”{layer}" value="T29RMP_20211020T172641" - or  <Layers>T29RMP_20211020T172641,T29SLN_20211020T174912</Layers>   The only "known" configs for checking this feature lack the 'change key/value' combination, and implement the layer via <Layers>xxx,xxx</Layers>
		// for now, created a new <Change Key="key">Value</Change> what makes it possible to do: layers=${layer} without string fiddling.
		public class Change
		{
			/// <summary>
			/// Each Key is replaced by its Value in every server URL before any placeholder is
			/// handled.
			/// </summary>
			[XmlAttribute("key")] public string? Key;
			[XmlText] public string? Value;
		}

		public class ServiceConfig // Must appear directly under the root element
		{
			[XmlAttribute("name")] public string? Name; // WMS, etc 
			[XmlElement] public string? Version;
			/// <summary>
			/// Repeated ServerUrl elements become this array; every reader path needs at least one.
			/// </summary>
			[XmlElement] public string[]? ServerUrl;
			[XmlElement] public Change[]? Change;

			[XmlElement] public string? Layers; // only used by WMS&Imageserver, the "Layer" property is used by TMS, etc
			[XmlElement] [DefaultValue(null)] public string? TiledGroupName; // no tutorial example
			[XmlElement] [DefaultValue(null)] public string? Styles; // only used by WMS&Imageserver
			[XmlElement] public string? Layer; // only used by TMS, etc

			[XmlElement] [DefaultValue(null)] public string? SRS;
			[XmlElement] [DefaultValue(null)] public string? CRS;

			[XmlElement] public string? Format; // only used by TMS, maybe this really should be there, since imageformat only string depends on value of "Format"
			[XmlElement] [DefaultValue("image/jpeg")] public string? ImageFormat = "image/jpeg"; // used by WMS&Imageserver
			[XmlElement] [DefaultValue("FALSE")] public string? Transparent = "FALSE"; // used by WMS&Imageserver

			[XmlElement] [DefaultValue("xyXY")] public string? BBoxOrder = "xyXY";
		}

		public class DataWindowConfig
		{
			// Used by most drivers to specify the origin, resolution and available extent, also used to describe "DatasetSizeToUse" from the GDAL tutorial

			[XmlElement] [DefaultValue(0)] public int SizeX; // e.g. 1024 WMS & ImageServer
			[XmlElement] [DefaultValue(0)] public int SizeY; // e.g. 1024 WMS & ImageServer

			[XmlElement] [DefaultValue(0)] public int TileLevel; // e.g. 18 VirtualEarth & TMS
			[XmlElement] [DefaultValue(0)] public int TileLevelOffset; // normally 0, "Can be used to specifiy that the smallest level in the tile server pyramid gives a level different from the 1-tile-per-pixel layer of the smallest size. For example in Microsoft Virtual Earth, you must use level 1 for the lowest level where the 4x4-tile image is available. So, if you specify TileLevelOffset = 1 the reader knows that these images will be off by a factor of 2 in the level computation."
			[XmlElement] [DefaultValue(0)] public int TileCountX; // normally 1, e.g. 2 VirtualEarth   No tutorial except VE
			[XmlElement] [DefaultValue(0)] public int TileCountY; // normally 1, e.g. 2 VirtualEarth   No tutorial except VE

			[XmlElement] public double UpperLeftX = -180; // e.g. -2.003750834E7 VirtualEarth, 0 TMS, 32768 TileService, 3591538.283204 Yet Another (YA)
			[XmlElement] public double UpperLeftY = 90; // e.g. 2.003750834E7 VirtualEarth, 0 TMS, 2036601.292276 TileService, 20815940.832748 Yet Another (YA)
			[XmlElement] public double LowerRightX = 180; // e.g. 2.003750834E7 VirtualEarth, 274877906944 TMS, 29638899.5076251 TileService, 25920357.338277 Yet Another (YA)
			[XmlElement] public double LowerRightY = -90; // e.g. -2.003750834E7 VirtualEarth, -274877906944 TMS, -19786760.907945 TileService, 17570122.154084 Yet Another (YA)

			[XmlElement] public string? YOrigin; // bottom for VirtualEarth not set for TMS,  top for TileService
		}
	}
}
