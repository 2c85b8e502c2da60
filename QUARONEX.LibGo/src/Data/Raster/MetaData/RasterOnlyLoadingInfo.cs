/*
 * Supplies one shared loading configuration that reads basic facts directly from raster files,
 * plus a helper that dumps a raster's metadata domains as text. Instance is built once. Each of
 * its entries maps a RasterInfoFunction to a SimpleMetaData property, and the extent entry also
 * carries a GeoTransformationCorrection.
 */
using System;
using System.IO;
using QUARONEX.LibGo.Data.Raster.MetaData.Extraction;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster.MetaData;

public static class RasterOnlyLoadingInfo
{
	public static MetadataLoadingInfo Instance { get; } = CreateInstance();
	
	private static MetadataLoadingInfo CreateInstance()
	{
		// MetadataSearchEntries has no new in the initializer, so the entries are added to the
		// collection that the MetadataLoadingInfo already holds.
		return new MetadataLoadingInfo
		{
			RasterFileHint = "*.jp2, *.tif, *.tiff, *.ecw, *.bil, *.sid, *.img, *.safe",
			MetadataSearchEntries =
			{
				new RasterInfoMetadataSearchEntry
				{
					TargetProperty = nameof(SimpleMetaData.PixelType),
					RasterInfoFunction = RasterInfoFunction.PixelType,
				},
				new RasterInfoMetadataSearchEntry
				{
					TargetProperty = nameof(SimpleMetaData.Extent),
					Correction = new GeoTransformationCorrection(),
					RasterInfoFunction = RasterInfoFunction.DataExtent,
				},
				new RasterInfoMetadataSearchEntry
				{
					TargetProperty = nameof(SimpleMetaData.EPSG),
					RasterInfoFunction = RasterInfoFunction.EPSG,
				},
				new RasterInfoMetadataSearchEntry
				{
					TargetProperty = nameof(SimpleMetaData.ImageRows),
					RasterInfoFunction = RasterInfoFunction.Height,
				},
				new RasterInfoMetadataSearchEntry
				{
					TargetProperty = nameof(SimpleMetaData.ImageCols),
					RasterInfoFunction = RasterInfoFunction.Width,
				},
				new RasterInfoMetadataSearchEntry
				{
					TargetProperty = nameof(SimpleMetaData.BandCount),
					RasterInfoFunction = RasterInfoFunction.BandCount,
				}
			},
		};
	}

	public static StringWriter GetDefaultMetadata(IRasterReaderWriter reader)
	{
		// The entry with a null domain is printed under the heading METADATA.
		var types = new[]
		{
			new {domain = (string)null, name = "METADATA"},
			new {domain = "IMAGERY", name = "IMAGERY"},
			new {domain = "IMAGE_STRUCTURE", name = "IMAGE_STRUCTURE"},
			new {domain = "IMD", name = "IMD"},
			new {domain = "PYRAMIDLEVELS", name = "PYRAMIDLEVELS"},
			new {domain = "READERTYPES", name = "READERTYPES"},
			new {domain = "EXPRESSIONS", name = "EXPRESSIONS"},
			new {domain = "COLORINTERPRETATION", name = "COLORINTERPRETATION"}
		};
		var writer = new StringWriter();
		// Each domain is read separately. Empty domains print nothing; the others print their
		// name, then each non-blank line indented by four spaces. A domain that fails is logged,
		// and the remaining domains continue.
		foreach (var typeInfo in types)
			try
			{
				var domainMetadata = reader.GetMetaData(typeInfo.domain);
				if (domainMetadata == null || domainMetadata.Length == 0) continue;
				writer.WriteLine(typeInfo.name);
				foreach (var l in domainMetadata)
					if (!string.IsNullOrWhiteSpace(l))
					{
						writer.Write("    ");
						writer.WriteLine(l);
					}
			}
			catch (Exception ex)
			{
				GlobalLog.LogWarning(ex, "Problem with reading metadata for raster: " + reader.Name);
			}

		return writer;
	}
}
