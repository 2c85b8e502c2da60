namespace QUARONEX.LibGo.Data.Raster;

using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using System;
using System.Collections.Generic;

/// <summary>
/// A class of helper functions for managing catalogs of georeferenced raster data files.
/// </summary>
public static class RasterCatalogHelpers 
{
    /// <summary>
    /// Returns the number of raster files in a specified folder that meets specified search and intersection criteria.
    /// </summary>
    /// <param name="folder">Folder containing raster files.</param>
    /// <param name="searchPatterns">Wildcard filter for computing folder file count.</param>
    /// <param name="extent">Extent to evaluate intersection.</param>
    public static int GetRasterCount(string folder, string searchPatterns, DEnvelope? extent = null)
        => GetRasters(folder, searchPatterns, extent).Length;

    /// <summary>
    /// Returns an array of raster filenames in a specified folder that meets specified search and intersection criteria.
    /// </summary>
    /// <param name="folder">Folder containing raster files.</param>
    /// <param name="searchPatterns">Wildcard filter for rasters to evaluate.</param>
    /// <param name="extent">Extent to evaluate intersection.</param>
    /// <param name="throwIfDifferentBandCount">Throw <see cref="NotSupportedException"/> if non-null extent is specified determines that files have differing band count . </param>
    public static string[] GetRasters(string folder, string searchPatterns, DEnvelope? extent = null, bool throwIfDifferentBandCount = false)
    {
        // Populate the array of rasters to view
        var rasters = FS.GetFilesEx(folder, searchPatterns);

        // If no extent filter is specified and we don't throw on different band counts, return all files matching the search pattern
        if (extent is null && !throwIfDifferentBandCount)
            return rasters;

        // Get a list of rasters that intersect the specified extent
        List<string> r = [];
        // Until a raster is listed, each raster opened sets the band count, so the first listed
        // raster sets the one every later file is compared with.
        int bandCount = 0;
        foreach (var raster in rasters)
        {
            // Each candidate file is opened to read its metadata, so filtering costs one open per
            // matched file.
            var info = RasterCreator.OpenRasterInfo(raster);

            if (r.Count == 0)
                bandCount = info.BandCount;

            if (extent is { } x)
            {
                DEnvelope rasterExtent = new(info.GetExtentPolygon().Extent, info.SpatRef);

                // The catch lets the band-count NotSupportedException through, so a mismatched
                // raster that intersects aborts the listing.
                try
                {
                    if (GeometryHelpers.EnvelopeIntersects(x, rasterExtent))
                    {
                        if (throwIfDifferentBandCount && bandCount != info.BandCount)
                            throw new NotSupportedException(ResLibGoStrings.All_Rasters_must_have_the_same_band_count);

                        r.Add(raster);
                    }
                }
                catch (Exception e) when (e is not NotSupportedException) { }   // Ignore rasters that don't match the projection
            }
            else
            {
                // Without an extent, every matched file must agree on band count or the whole call
                // throws.
                if (throwIfDifferentBandCount && bandCount != info.BandCount)
                    throw new NotSupportedException(ResLibGoStrings.All_Rasters_must_have_the_same_band_count);

                r.Add(raster);
            }
        }

        return r.ToArray();
    }
}
