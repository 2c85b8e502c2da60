/*
 * Turns satellite product metadata files and virtual raster definition files into single
 * multi-band mosaic readers. OpenSatImageryReader picks an opener from the path's name pattern.
 * GetSubDatasets offers matching entries whose suffixes after the product file name, such as
 * ";MUL", ";CLIP" or a band list, the openers parse back. Each opener finds the per-band image
 * files, wraps each in a VirtualRasterItem with a target band index, derives an output
 * RasterInformation from one of them, and passes the items to
 * MosaicRasterReader.CreateMosaicRasterReader. Per call, one RasterCatalogCache holding the
 * pyramid policy from GetItemAskToCreatePyramid and the resampling type is shared by the items and
 * the returned reader.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.Xml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Extent = QUARONEX.LibGo.Vector.Extent;

namespace QUARONEX.LibGo.Data.Helpers;

public static class VRFHelpers
{
    /// <summary>
    /// Returns NeverCreatePyramid.Instance when no asker is given or the given one already is that
    /// instance. Otherwise it wraps the caller's asker in an OnceWrappedAskToCreatePyramid that
    /// carries the item name, so each opener's catalog cache gets its own named wrapper around the
    /// same underlying asker.
    /// </summary>
    public static IAskToCreatePyramid GetItemAskToCreatePyramid(string name, IAskToCreatePyramid origAskToCreatePyramid)
    {
        IAskToCreatePyramid askToCreatePyramid = NeverCreatePyramid.Instance;
        if (origAskToCreatePyramid is not null && origAskToCreatePyramid != NeverCreatePyramid.Instance)
            askToCreatePyramid = new OnceWrappedAskToCreatePyramid(origAskToCreatePyramid, true, new Setting<string>(name), new Setting<RasterInformation>(null), default(Setting<bool>));
        return askToCreatePyramid;
    }

    /// <summary>
    /// Tests the path against name patterns in order, and the first match wins; for example
    /// manifest.safe is tested before the general .xml case. Most tests use substring or IndexOf
    /// checks rather than EndsWith, so a sub-dataset suffix appended after the name, as
    /// GetSubDatasets produces, still routes to the same opener. Any exception thrown while opening
    /// is swallowed, and the method then returns null. It also returns null for an empty path or a
    /// path no test accepts.
    /// </summary>
    public static IRasterReaderWriter? OpenSatImageryReader(string file, IAskToCreatePyramid? askToCreatePyramid)
    {
        if (!string.IsNullOrEmpty(file))
            try
            {
                // A path already in the HDF4_EOS:EOS_SWATH: connection form is excluded, so only a
                // file path, with or without a band suffix, reaches OpenAster.
                if (!file.StartsWith("HDF4_EOS:EOS_SWATH:", StringComparison.InvariantCultureIgnoreCase) && file.ContainsNoCase("AST_L1T_") && file.ContainsNoCase(".hdf"))
                    return OpenAster(file);
                if (file.EndsWith(".xml", StringComparison.InvariantCultureIgnoreCase) && PathEx.GetFileName(file).StartsWith("VRSS", StringComparison.InvariantCultureIgnoreCase))
                    return OpenVRSS(file, askToCreatePyramid);
                // IndexOf > 1 requires "_RE" to start after the first two characters of the file
                // name; a match at position 0 or 1 is not accepted.
                if (file.EndsWith("_metadata.xml", StringComparison.InvariantCultureIgnoreCase) && (PathEx.GetFileName(file).IndexOf("_RE", StringComparison.InvariantCultureIgnoreCase) > 1))
                    return OpenRapidEyeMetadata(file, askToCreatePyramid);
                if (file.EndsWith("_inf.txt", StringComparison.InvariantCultureIgnoreCase))
                    return OpenInfTxt(file, askToCreatePyramid);
                // IndexOf rather than EndsWith lets suffixed paths such as "X_MTL.txt;PAN" or
                // "X_MTL.txt;B5;B4;B3" match.
                if (file.IndexOf("_MTL.txt", StringComparison.InvariantCultureIgnoreCase) > -1)
                    return OpenLandsatMetadata(file, askToCreatePyramid);
                if (file.Contains("_Aux.xml") && PathEx.GetFileName(file).StartsWith('K'))
                    return OpenKompsatMetadata(file, askToCreatePyramid);
                if (file.ContainsNoCase("manifest.safe"))
                    return OpenSentinel2Manifest(file);
                // The last case accepts a name starting with S2, a name containing MTD_TL.xml, or
                // a metadata.xml whose first two lines mention sentinel2. Because && and ||
                // short-circuit, ReadLines runs only when the first two checks fail and the name
                // contains metadata.xml.
                if (file.ContainsNoCase(".xml"))
                    if (PathEx.GetFileName(file).StartsWith("S2", StringComparison.InvariantCultureIgnoreCase) || PathEx.GetFileName(file).ContainsNoCase("MTD_TL.xml") ||
                        (PathEx.GetFileName(file).ContainsNoCase("metadata.xml") && ReadLines(file, 2).ContainsNoCase("sentinel2")))
                        return OpenSentinel2Tile(file);
            }
            catch
            {
            }

        return null;
    }

    /// <summary>
    /// Returns up to nLines lines of the file, each followed by Environment.NewLine, including the
    /// last one read. A shorter file yields fewer lines and an empty file yields an empty string.
    /// This lets an XML header be checked without parsing the whole document.
    /// </summary>
    private static string ReadLines(string file, int nLines)
    {
        // When text follows ".xml", such as a sub-dataset suffix like ";CLIP", the path is cut
        // right after ".xml" and combined with the parent directory, so the real XML file is
        // opened rather than the suffixed string.
        if (file.ContainsNoCase(".xml") && !file.EndsWith(".xml", StringComparison.InvariantCultureIgnoreCase))
            file = PathEx.Combine(PathEx.GetParentPath(file), file.Substring(0, file.IndexOf(".xml", StringComparison.InvariantCultureIgnoreCase) + 4));
        string text = string.Empty;
        // The reader is created with leaveOpen true, so the stream is left to the handler that the
        // outer using disposes. Encoding is detected from byte order marks, and -1 selects the
        // default buffer size.
        using (IStreamHandler streamHandler = FS.OpenFile(file))
        using (StreamReader streamReader = new StreamReader(streamHandler.Stream, null, true, -1, true))
        {
            for (int i = 0; i < nLines; i++)
            {
                string? line = streamReader.ReadLine();
                if (line is null)
                    break;
                text = text + line + Environment.NewLine;
            }
        }

        return text;
    }

    /// <summary>
    /// Lists the sub-datasets a caller can offer for a product path, using the same patterns
    /// OpenSatImageryReader tests. Each entry's connection is the path plus an optional suffix that
    /// the matching opener parses, and its name is the text shown for it. Returns null for an empty
    /// path or a path no test accepts. Unlike OpenSatImageryReader it catches exceptions only
    /// around taking the file name of a suffixed _MTL.txt path.
    /// </summary>
    public static RasterSubDataset[]? GetSubDatasets(string file)
    {
        if (!string.IsNullOrEmpty(file))
        {
            // The HDF case gets an entry only when something follows ".hdf" in the path. A path
            // ending exactly in ".hdf" fails this test and, unless a later test accepts it, yields
            // null.
            if (!file.StartsWith("HDF4_EOS:EOS_SWATH:", StringComparison.InvariantCultureIgnoreCase) && file.ContainsNoCase("AST_L1T_") && file.ContainsNoCase(".hdf") && !file.EndsWith(".hdf", StringComparison.InvariantCultureIgnoreCase))
                return [new RasterSubDataset(file, PathEx.GetFileName(file))];
            // DIM_ XML files get a single entry that is the path itself.
            if (file.EndsWith(".xml", StringComparison.InvariantCultureIgnoreCase) && PathEx.GetFileName(file).StartsWith("DIM_", StringComparison.InvariantCultureIgnoreCase))
                return [new RasterSubDataset(file, PathEx.GetFileName(file))];
            if (file.EndsWith(".xml", StringComparison.InvariantCultureIgnoreCase) && PathEx.GetFileName(file).StartsWith("VRSS", StringComparison.InvariantCultureIgnoreCase))
                return [new RasterSubDataset(file, PathEx.GetFileName(file))];
            if (file.EndsWith("_metadata.xml", StringComparison.InvariantCultureIgnoreCase) && (PathEx.GetFileName(file).IndexOf("_RE", StringComparison.InvariantCultureIgnoreCase) > 1))
                return [new RasterSubDataset(file, PathEx.GetFileName(file))];
            if (file.EndsWith("_inf.txt", StringComparison.InvariantCultureIgnoreCase))
                return [new RasterSubDataset(file, PathEx.GetFileName(file))];
            if (file.IndexOf("_MTL.txt", StringComparison.InvariantCultureIgnoreCase) > -1)
            {
                // A bare _MTL.txt path expands into four choices: the MUL, PAN and ALL keywords
                // that OpenLandsatMetadata recognises, and an explicit list B1 to B11, which that
                // method treats as a custom band list.
                if (file.EndsWith("_MTL.txt", StringComparison.InvariantCultureIgnoreCase))
                    return
                    [
                        new RasterSubDataset(file + ";MUL", PathEx.GetFileName(file) + ";MUL"),
                        new RasterSubDataset(file + ";PAN", PathEx.GetFileName(file) + ";PAN"),
                        new RasterSubDataset(file  + ";ALL", PathEx.GetFileName(file) + ";ALL"),
                        new RasterSubDataset(file  + ";B1;B2;B3;B4;B5;B6;B7;B8;B9;B10;B11", PathEx.GetFileName(file) + ";B1;B2;B3;B4;B5;B6;B7;B8;B9;B10;B11")
                    ];
                string fn;
                // A suffixed path such as "X_MTL.txt;B5;B4" is returned as it is. If taking its
                // file name throws, the display name falls back to the text after "_MTL.txt", here
                // ";B5;B4".
                try
                {
                    fn = PathEx.GetFileName(file);
                }
                catch
                {
                    fn = file.Substring(file.IndexOf("_MTL.txt", StringComparison.InvariantCultureIgnoreCase) + 8);
                }
                return [new RasterSubDataset(file, fn)];
            }
            if (file.EndsWith("_Aux.xml", StringComparison.InvariantCultureIgnoreCase) && PathEx.GetFileName(file).StartsWith("K", StringComparison.InvariantCultureIgnoreCase))
            {
                // MUL and PAN entries are offered only when both the "_P.tif" and "_R.tif"
                // siblings exist; for "K3_x_Aux.xml" these are "K3_x_P.tif" and "K3_x_R.tif".
                // Otherwise the product is one entry, which OpenKompsatMetadata opens with its
                // default nine band codes.
                if (FS.FileExists(file.ReplaceString("_Aux.xml", "_P.tif", StringComparison.InvariantCultureIgnoreCase)) && FS.FileExists(file.ReplaceString("_Aux.xml", "_R.tif", StringComparison.InvariantCultureIgnoreCase)))
                    return
                    [
                        new RasterSubDataset(file + ";MUL", PathEx.GetFileName(file) + ";MUL"),
                        new RasterSubDataset(file + ";PAN", PathEx.GetFileName(file) + ";PAN")
                    ];
                return [new RasterSubDataset(file, PathEx.GetFileName(file))];
            }
            // Both remaining cases take their display name from GetSentinel2Name. That method
            // reads the GRANULE directory or the tile XML, so it can throw when those are missing
            // or malformed.
            if (file.ContainsNoCase("manifest.safe"))
                return [new RasterSubDataset(file, GetSentinel2Name(file))];
            if (file.ContainsNoCase(".xml") &&
                (PathEx.GetFileName(file).StartsWith("S2", StringComparison.InvariantCultureIgnoreCase) || PathEx.GetFileName(file).ContainsNoCase("MTD_TL.xml") ||
                (PathEx.GetFileName(file).ContainsNoCase("metadata.xml") && ReadLines(file, 2).ContainsNoCase("sentinel2"))))
                return [new RasterSubDataset(file, GetSentinel2Name(file))];
        }

        return null;
    }

    /// <summary>
    /// Builds a display name for a product path and keeps any suffix after the product file name,
    /// so different band selections get different names. For manifest.safe the base is the first
    /// subdirectory of the sibling GRANULE directory. For a tile XML it is the text of the TILE_ID
    /// element. Otherwise, or when TILE_ID is absent, it is the file name.
    /// </summary>
    public static string GetSentinel2Name(string file)
    {
        if (file.ContainsNoCase("manifest.safe"))
        {
            string suffix = string.Empty;
            // 13 is the length of "manifest.safe", so ndx is the index just past it.
            // "x/manifest.safe;B04" gives the suffix ";B04", while a path ending in manifest.safe
            // leaves the suffix empty.
            int ndx = file.IndexOf("manifest.safe", StringComparison.InvariantCultureIgnoreCase) + 13;
            if (ndx < file.Length)
                suffix = file.Substring(ndx);

            // Indexing [0] throws when GRANULE has no subdirectories. Names longer than 48
            // characters are cut to their first 48.
            string name = PathEx.GetFileName(FS.GetDirectories(PathEx.Combine(PathEx.GetParentPath(file), "GRANULE"), false)[0]);
            if (name.Length > 48)
                name = name.Substring(0, 48);

            return name + suffix;
        }
        else if (file.ContainsNoCase("metadata.xml") || file.ContainsNoCase("MTD_TL.xml"))
        {
            string tileXml = file;
            string suffix = string.Empty;
            // 4 is the length of ".xml". The XML is loaded from the path up to that point, and the
            // rest becomes the suffix.
            int ndx = file.IndexOf(".xml", StringComparison.InvariantCultureIgnoreCase) + 4;
            if (ndx < file.Length)
            {
                tileXml = tileXml.Substring(0, ndx);
                suffix = file.Substring(ndx);
            }
            XmlDocument xdoc = new XmlDocument();
            xdoc.Load(tileXml);
            XmlNode? node = xdoc.DocumentElement.GetFirstNode("TILE_ID");
            if (node is not null)
                return node.InnerText + suffix;
        }

        return PathEx.GetFileName(file);
    }

    /// <summary>
    /// Opens one tile directory as a band-stacked mosaic. The tile XML path may carry a suffix:
    /// ";CLIP" keeps the default bands and clips them, and anything else is a band list in which
    /// ";HIGH" expands to ten codes and a CLIP token also turns clipping on. For each band code,
    /// the first matching .jp2 under the tile directory, or .tif when no .jp2 matches, becomes the
    /// next target band. The finest band supplies the output grid. With clipping, the output extent
    /// is limited to the data extent of the first band found. Returns null when the directory is
    /// missing or no band file is found.
    /// </summary>
    public static IRasterReaderWriter? OpenSentinel2Tile(string tileXml)
    {
        bool clip = false;
        string bands = "B01;B02;B03;B04;B05;B06;B07;B08;B8A;B09;B10;B11;B12";

        int ndx = tileXml.IndexOf(".xml", StringComparison.InvariantCultureIgnoreCase) + 4;
        string xmlFile = tileXml;
        if (ndx < tileXml.Length)
        {
            xmlFile = tileXml.Substring(0, ndx);
            string suffix = tileXml.Substring(ndx);
            // Semicolons are removed before comparing, so ";CLIP" and "CLIP;" both select
            // clipping. Any other suffix replaces the default band list entirely.
            if (string.Equals(suffix.Replace(";", "").Trim(), "CLIP", StringComparison.InvariantCultureIgnoreCase))
                clip = true;
            else
                bands = suffix;
        }

        string tileDir = PathEx.GetParentPath(xmlFile);
        // Only ";HIGH" with its leading semicolon is expanded, so ";B04;HIGH" expands but a list
        // whose text starts with "HIGH" does not.
        bands = bands.ReplaceString(";HIGH", ";B02;B03;B04;B05;B06;B07;B08;B8A;B11;B12", StringComparison.InvariantCultureIgnoreCase);
        string[] blist = bands.Split([';'], StringSplitOptions.RemoveEmptyEntries);
        // The loop stops at the first CLIP token. Tokens after it are not trimmed here, but each
        // is trimmed again when it is used as a search pattern.
        for (int b = 0; b < blist.Length; b++)
        {
            blist[b] = blist[b].Trim();
            if (string.Equals(blist[b], "CLIP", StringComparison.InvariantCultureIgnoreCase))
            {
                clip = true;
                break;
            }
        }

        if (FS.DirectoryExists(tileDir))
        {
            Extent cubeEx = Extent.Empty;
            RasterInformation? outInfo = null;

            // This cache never builds pyramids and resamples bilinearly. The one cache is shared
            // by every item and, through catUse.OfferShare(), by the returned reader, while this
            // method's own usage ends with the using block.
            RasterCatalogCache catCache = new RasterCatalogCache()
            {
                AskToCreatePyramid = NeverCreatePyramid.Instance,
                OnTheFlyResampleType = ResamplingTypes.Bilinear
            };

            SharedResourcePool<RasterCatalogCache> catPool = new SharedResourcePool<RasterCatalogCache>();
            using (SharedUsage<RasterCatalogCache> catUse = catPool.MakeShared(catCache))
            {
                List<VirtualRasterItem> items = new List<VirtualRasterItem>();
                int outBndCnt = 0;

                foreach (string b in blist)
                {
                    // The search is recursive and the pattern is a plain substring match on the
                    // band code, for example "*B8A*.jp2". Because of that, "*B08*" does not match
                    // a B8A file.
                    string[] files = FS.GetFilesEx(tileDir, "*" + b.Trim() + "*.jp2", true, true);
                    if (files.Length == 0)
                        files = FS.GetFilesEx(tileDir, "*" + b.Trim() + "*.tif", true, true); // old filenames (r1.04 and prior)

                    // Files under a QI_DATA path are ignored. Among the rest, the lexically first
                    // path wins, so the same file is chosen on every run.
                    string? file = files.Where(f => !f.ContainsNoCase("QI_DATA")).OrderBy(f => f).FirstOrDefault();
                    if (file is not null)
                    {
                        // outBndCnt++ assigns target bands in list order and counts only files
                        // that were found. With bands "B04;B99;B03" and no B99 file, B04 becomes
                        // band 0 and B03 band 1, each read from source band 0.
                        VirtualRasterItem item = new VirtualRasterItem(catCache, null, file, null, null, 0, outBndCnt++);
                        RasterInformation info = item.RasterInfo;

                        // Only the first band found drives clipping, because outBndCnt is 1 right
                        // after it has been incremented for that band.
                        if (clip && outBndCnt == 1)
                        {
                            // The level is chosen for 256 × 256 = 65,536 pixels, so
                            // ComputeTileExtent scans a small level rather than the full band. It
                            // is given an override nodata value of 0.0, so zero pixels count as
                            // nodata.
                            using (SharedUsage<ManagedRasterLevels> itemUse = item.GetRasterUsage())
                            {
                                // first determine the band data extent from a full resolution overview
                                cubeEx = ComputeTileExtent(itemUse.Resource.GetLevelRaster(itemUse.Resource.GetSuggestedLevelForPixelCount(256L * 256))[0], 0.0);
                                // When no data extent is found, cubeEx stays empty and the output
                                // keeps the template's full grid. Otherwise the expansion is a
                                // 1/128 share of the raster size; for a 10980-pixel-wide band with
                                // 10-unit cells, Expand receives 10980 / 128 × 10 ≈ 857.8 in X.
                                if (!cubeEx.isEmpty)
                                {
                                    // expand by ~0.5% of the raster extent to mitigate interpolation issues (above nodata) at extent edges
                                    cubeEx.Expand(info.Width / 128d * info.CellSize.X, info.Height / 128d * info.CellSize.Y);
                                    // ensure we don't go outside the raster extent
                                    // preserving all bands, but restricting extents of entire cube now to the first band extent
                                    cubeEx = Extent.Intersect(info.Extent, cubeEx);
                                }
                            }
                        }

                        // The band with the smallest MinCellSize becomes the template, so the
                        // mosaic is built at the finest resolution present. On ties the earlier
                        // band is kept.
                        if (outInfo is null || info.MinCellSize < outInfo.MinCellSize)
                            outInfo = info;

                        items.Add(item);
                    }
                }

                if (items.Count == 0)
                    return null;

                // band is smallest extent mosaiced over itself
                // clipping at all band level is excessive (some bands cloudier than others, for instance)
                // cube is the smallest extent mosaiced over all themes, so all bands can still use nodata to mean nodata
                // - the assumption being that the cloudiest band represents the most likely nodata, and should therefore be excluded from all
                if (cubeEx.isEmpty)
                    outInfo = new RasterInformation(outInfo, outInfo.PixelType, 0.0, items.Count);
                else
                    outInfo = new RasterInformation(Round.Int(cubeEx.Width / outInfo.CellSize.X),
                        Round.Int(cubeEx.Height / outInfo.CellSize.Y), outInfo.PixelType, 0.0, items.Count,
                        RasterHelpers.GetSnappedOrigin(cubeEx.Min, outInfo.CellSize), outInfo.CellSize, outInfo.SpatRef);

                // Without clipping, the template grid is reused with nodata 0 and one band per
                // item. With clipping, the size is the clip extent divided by the template cell
                // size, so 54900 × 54900 units at 10 give 5490 × 5490 cells, anchored at the clip
                // minimum snapped to that cell size. The suffixed tile XML path keys the reader,
                // and GetSentinel2Name gives its display name.
                return MosaicRasterReader.CreateMosaicRasterReader(tileXml, outInfo, catUse.OfferShare(), items, null, GetSentinel2Name(tileXml));
            }
        }

        return null;
    }

    /// <summary>
    /// Opens a product through its manifest.safe as one mosaic across every granule directory under
    /// the sibling GRANULE folder. Text after manifest.safe is a band list in which ";HIGH" expands
    /// as in OpenSentinel2Tile; without it, thirteen default bands are used. When no target spatial
    /// reference is given, the zone shared by the most granules decides it. Each granule's bands
    /// are clipped to that granule's data extent, and the output grid covers the union of those
    /// extents projected into the target. Returns null when GRANULE is missing or has no
    /// subdirectories.
    /// </summary>
    public static IRasterReaderWriter? OpenSentinel2Manifest(string manifestFile, ISpatRef? targetSpatRef = null, ResamplingTypes resamplingType = ResamplingTypes.Bilinear, ProjectionQuality? projectionQuality = null)
    {
        string bands = "B01;B02;B03;B04;B05;B06;B07;B08;B8A;B09;B10;B11;B12";
        int ndx = manifestFile.IndexOf("manifest.safe", StringComparison.InvariantCultureIgnoreCase) + 13;
        if (ndx < manifestFile.Length)
            bands = manifestFile.Substring(ndx);

        bands = bands.ReplaceString(";HIGH", ";B02;B03;B04;B05;B06;B07;B08;B8A;B11;B12", StringComparison.InvariantCultureIgnoreCase);
        string granulesDir = PathEx.Combine(PathEx.GetParentPath(manifestFile), "GRANULE");
        string[] filenameSuffixes = bands.Split([';'], StringSplitOptions.RemoveEmptyEntries);
        for (int b = 0; b < filenameSuffixes.Length; b++)
            filenameSuffixes[b] = "*_" + filenameSuffixes[b].Trim() + "*.jp2";

        if (FS.DirectoryExists(granulesDir))
        {
            string[] granuleDirs = FS.GetDirectories(granulesDir, false);
            // The output cell size is 10 units of the target reference, or 0.00009 when the
            // supplied reference is geographic.
            double cellSize = 10;

            if (targetSpatRef is null)
            {
                Dictionary<int, int> utmDirCounts = new Dictionary<int, int>();
                Dictionary<int, string> utmLastDirs = new Dictionary<int, string>();

                foreach (string tile in granuleDirs)
                {
                    string dirName = PathEx.GetFileName(tile);
                    // Reads a two-digit zone number at index 5 of the directory name, or at index
                    // 50 for names of 45 characters or more. int.Parse throws on non-digits, and
                    // the exception propagates; OpenSatImageryReader turns it into null.
                    int utmZone = int.Parse(dirName.Substring(dirName.Length < 45 ? 5 : 50, 2));

                    // Counts granules per zone and remembers the first directory seen for each
                    // zone.
                    if (utmDirCounts.TryGetValue(utmZone, out int cnt))
                        utmDirCounts[utmZone] = ++cnt;
                    else
                    {
                        utmDirCounts.Add(utmZone, 1);
                        utmLastDirs.Add(utmZone, tile);
                    }
                }

                if (utmLastDirs.Count == 0)
                    return null;

                int[] utmCounts = utmDirCounts.Values.ToArray();
                int[] utmZones = utmDirCounts.Keys.ToArray();
                // Sorting the zone keys by their counts puts the zone with the most granules last.
                // For example, counts {33: 4, 34: 9} sort the zones to [33, 34], and 34 is picked.
                Array.Sort(utmCounts, utmZones);
                string[] utmTileCheck = FS.GetFilesEx(utmLastDirs[utmZones[utmZones.Length - 1]], "*.jp2", true, true);
                // The loop body runs at most once. It takes the spatial reference of the first
                // .jp2 found recursively in that zone's first granule, and leaves targetSpatRef
                // null if there is none.
                for (int tileNdx = 0; tileNdx < utmTileCheck.Length; tileNdx++)
                {
                    targetSpatRef = RasterCreator.OpenRasterInfo(utmTileCheck[tileNdx]).SpatRef;
                    break;
                }
            }
            else if (targetSpatRef.IsGeographic())
                cellSize = 0.00009;

            int outBndCnt = 0;
            Extent outExtent = Extent.Empty;

            List<VirtualRasterItem> matchTargetSpatRefItems = new List<VirtualRasterItem>();
            List<VirtualRasterItem> requireReprojItems = new List<VirtualRasterItem>();

            RasterCatalogCache catCache = new RasterCatalogCache()
            {
                AskToCreatePyramid = NeverCreatePyramid.Instance,
                OnTheFlyResampleType = resamplingType
            };

            SharedResourcePool<RasterCatalogCache> catPool = new SharedResourcePool<RasterCatalogCache>();
            using (SharedUsage<RasterCatalogCache> catUse = catPool.MakeShared(catCache))
            {
                foreach (string tile in granuleDirs)
                {
                    // Band numbering restarts for each granule, so target bands line up across
                    // granules only when each granule has the same set of band files.
                    int itemBndCnt = 0;

                    foreach (string filter in filenameSuffixes)
                    {
                        // The search is recursive, skips QI_DATA paths and takes the lexically
                        // first match, as in OpenSentinel2Tile.
                        string? file = FS.GetFilesEx(tile, filter, true, true).Where(f => !f.ContainsNoCase("QI_DATA")).OrderBy(f => f).FirstOrDefault();
                        if (file is not null)
                        {
                            VirtualRasterItem item = new VirtualRasterItem(catCache, null, file, null, null, 0, itemBndCnt++);
                            RasterInformation itemInfo = item.RasterInfo;

                            // The first band found in each granule sets that granule's share of
                            // the output extent. ComputeTileExtent scans a level of about 65,536
                            // pixels and treats 0 as nodata.
                            if (itemBndCnt == 1)
                            {
                                using (SharedUsage<ManagedRasterLevels> itemUse = item.GetRasterUsage())
                                {
                                    // first determine the band data extent from a full resolution overview
                                    Extent itemEx = ComputeTileExtent(itemUse.Resource.GetLevelRaster(itemUse.Resource.GetSuggestedLevelForPixelCount(256L * 256))[0], 0.0);
                                    // If the first band has no data extent, the band loop for this
                                    // granule ends before the item is added. The granule then
                                    // contributes no items, although itemBndCnt is already 1.
                                    if (itemEx.isEmpty)
                                        break;

                                    // expand by ~0.5% of the raster extent to mitigate interpolation issues (above nodata) at extent edges
                                    itemEx.Expand(itemInfo.Width / 128d * itemInfo.CellSize.X, itemInfo.Height / 128d * itemInfo.CellSize.Y);
                                    // ensure we don't go outside the raster extent
                                    // preserving all bands, but restricting extents of entire cube now to the first band extent
                                    itemEx = Extent.Intersect(itemInfo.Extent, itemEx);
                                    // reproject the extent (if needed) for warp computation
                                    itemEx = itemEx.ProjectExtent(itemInfo.SpatRef, targetSpatRef);
                                    // collect union of (progressively reprojected) extents to prevent unnecessary retrieval of pixels outside the search area by the reader
                                    outExtent.Union(itemEx);
                                }
                            }

                            // Items whose reference equals the target, or cannot be transformed to
                            // it, go into matchTargetSpatRefItems. All others are collected for
                            // reprojection.
                            if (itemInfo.SpatRef.IsEqualOrCannotTransform(targetSpatRef))
                                matchTargetSpatRefItems.Add(item);
                            else
                                requireReprojItems.Add(item);
                        }
                    }

                    // The output band count is the largest per-granule count.
                    if (outBndCnt < itemBndCnt)
                        outBndCnt = itemBndCnt;
                }

                // The combined list holds the reprojected items first and the matching items after
                // them. The mosaic reader receives the items in that order.
                requireReprojItems.AddRange(matchTargetSpatRefItems);

                // Width and height come from the union extent over the chosen cell size; a
                // 109800-unit-wide union at 10 gives 10980 columns. The pixel type is fixed to
                // unsigned 16-bit with nodata 0, and the origin is snapped to the cell grid.
                DVector2 cellExtent = new DVector2(cellSize, cellSize);
                RasterInformation outInfo = new RasterInformation(Round.Int(outExtent.Width / cellSize),
                            Round.Int(outExtent.Height / cellSize), RasterPixelType.PT_USHORT, 0.0, outBndCnt,
                            RasterHelpers.GetSnappedOrigin(outExtent.Min, cellExtent), cellExtent, targetSpatRef);

                // projectionQuality is passed through unchanged. The suffixed manifest path keys
                // the reader, and GetSentinel2Name gives its display name.
                return MosaicRasterReader.CreateMosaicRasterReader(manifestFile, outInfo, catUse.OfferShare(), requireReprojItems, projectionQuality, GetSentinel2Name(manifestFile));
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the band's full extent when no nodata value applies. Otherwise
    /// DataMasks.DetermineDataExtent finds the data region, using the override or, when the
    /// override is null, the band's own nodata value, and the band info converts that region to an
    /// extent. Callers in this class pass 0.0, so for them the scan always runs and zero pixels
    /// count as nodata.
    /// </summary>
    public static Extent ComputeTileExtent(IBand band, double? overrideNoDataValue)
    {
        if (overrideNoDataValue is null && !band.Info.HasNoDataVal)
            return band.Info.Extent;

        return band.Info.getExtent(DataMasks.DetermineDataExtent(band, overrideNoDataValue ?? band.Info.DoubleNoDataValue));
    }

    /// <summary>
    /// Opens a DIMAP XML as a mosaic of its listed data files, but only when METADATA_FORMAT is
    /// exactly "DIMAP". Each DATA_FILE_PATH href is used as a file pattern relative to the XML's
    /// directory and is kept only when it matches exactly one file. The output covers the union of
    /// all kept extents, with the first file's cell size, pixel type, nodata value, band count, RPC
    /// parameters and spatial reference. Returns null when the format differs, no file matches or
    /// any file has skew.
    /// </summary>
    public static IRasterReaderWriter? OpenDIMAP(string dimapFile, IAskToCreatePyramid? askToCreatePyramid)
    {
        // http://catalog.spot.com/files/software/DIMAP/Dimap_download.htm
        XmlDocument xdoc = new XmlDocument();
        xdoc.Load(dimapFile);

        XmlNode? node = xdoc.DocumentElement.SelectSingleNode("Metadata_Identification/METADATA_FORMAT");
        if ((node is not null) && (node.InnerText == "DIMAP"))
        {
            RasterCatalogCache catCache = new RasterCatalogCache()
            {
                AskToCreatePyramid = GetItemAskToCreatePyramid(PathEx.GetFileName(dimapFile), askToCreatePyramid),
                OnTheFlyResampleType = ResamplingTypes.NearestNeighbor
            };

            SharedResourcePool<RasterCatalogCache> catPool = new SharedResourcePool<RasterCatalogCache>();
            using (SharedUsage<RasterCatalogCache> catUse = catPool.MakeShared(catCache))
            {
                XmlNodeList? nodes = xdoc.DocumentElement.SelectNodes("Raster_Data/Data_Access/Data_Files/Data_File/DATA_FILE_PATH");

                RasterInformation? outInfo = null;
                Extent outEx = Extent.Empty;
                List<VirtualRasterItem> items = new List<VirtualRasterItem>();
                foreach (XmlNode item in nodes)
                {
                    // The href text is passed to FS.GetFilesEx as a recursive search pattern. An
                    // entry with zero matches, or with several, is skipped silently.
                    string[] imgFiles = FS.GetFilesEx(PathEx.GetParentPath(dimapFile), item.Attributes["href"].InnerText, true, true);
                    if (imgFiles.Length == 1)
                    {
                        // Source and target band are both -1 here, unlike the other openers, which
                        // map each file to a numbered target band.
                        VirtualRasterItem vri = new VirtualRasterItem(catCache, null, imgFiles[0], null, null, -1, -1);
                        RasterInformation info = vri.RasterInfo;
                        // A single skewed file makes the whole open return null.
                        if (info.Skew is not null)
                            return null;
                        outEx.Union(info.Extent);
                        if (outInfo is null)
                            outInfo = info;
                        items.Add(vri);
                    }
                }

                // The output size is the union extent over the first file's cell size; two
                // adjacent 6000-unit-wide scenes with cell size 1.5 give 12000 / 1.5 = 8000
                // columns. The origin is the union minimum and is not snapped.
                if (outInfo is not null)
                {
                    outInfo = new RasterInformation(Round.Int(outEx.Width / outInfo.CellSize.X),
                        Round.Int(outEx.Height / outInfo.CellSize.Y), outInfo.PixelType, outInfo.NullableNoDataValue, outInfo.BandCount,
                        outEx.Min, outInfo.CellSize, null, outInfo.RpcParameters, outInfo.SpatRef);

                    return MosaicRasterReader.CreateMosaicRasterReader(dimapFile, outInfo, catUse.OfferShare(), items);
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Opens an XML whose sibling images are named after it: "X.xml" gathers "X_*.tif" from the
    /// same directory, not recursively. Each file becomes the next target band, read from source
    /// band 0. The first file's grid is the template, with nodata set to 0 and the band count set
    /// to the number of files. Returns null when no file matches.
    /// </summary>
    public static IRasterReaderWriter? OpenVRSS(string file, IAskToCreatePyramid? askToCreatePyramid)
    {
        RasterInformation? tl = null;
        string[] fileList = FS.GetFilesEx(PathEx.GetParentPath(file), PathEx.GetFileNameWithoutExtension(file) + "_*.tif", false, true);
        if (fileList.Length == 0)
            return null;
        // Sorting fixes the band order by file name, so X_1.tif comes before X_2.tif, but string
        // sorting also puts X_10.tif before X_2.tif.
        Array.Sort(fileList);

        RasterCatalogCache catCache = new RasterCatalogCache()
        {
            AskToCreatePyramid = GetItemAskToCreatePyramid(PathEx.GetFileName(file), askToCreatePyramid),
            OnTheFlyResampleType = ResamplingTypes.NearestNeighbor
        };

        SharedResourcePool<RasterCatalogCache> catPool = new SharedResourcePool<RasterCatalogCache>();
        using (SharedUsage<RasterCatalogCache> catUse = catPool.MakeShared(catCache))
        {
            int outBndCnt = 0;
            List<VirtualRasterItem> items = new List<VirtualRasterItem>();
            foreach (string img in fileList)
            {
                VirtualRasterItem item = new VirtualRasterItem(catCache, null, img, null, null, 0, outBndCnt++);
                RasterInformation info = item.RasterInfo;
                if (tl is null)
                    tl = info;
                items.Add(item);
            }

            if (tl is not null)
            {
                tl = new RasterInformation(tl, tl.PixelType, 0.0, outBndCnt);
                return MosaicRasterReader.CreateMosaicRasterReader(file, tl, catUse.OfferShare(), items);
            }
        }

        return null;
    }

    /// <summary>
    /// Opens an HDF file, with or without a band suffix, as a mosaic of its swath sub-datasets. The
    /// suffix after ".hdf" is either ";Stack" or ";All" for every available band, or a list of keys
    /// such as ";B3N;B2;B1" that sets which bands appear and in what order. The fourteen keys map
    /// to swath connection strings, and keys whose connection is not among the file's sub-datasets
    /// are dropped. The grid comes from the first remaining sub-dataset, with unsigned 16-bit
    /// pixels, nodata 0, and GcsWgs84 when that sub-dataset has no reference.
    /// </summary>
    static IRasterReaderWriter? OpenAster(string file)
    {
        // 4 is the length of ".hdf". LastIndexOf finds its final occurrence, so ndx points just
        // past it.
        int ndx = file.LastIndexOf(".hdf", StringComparison.InvariantCultureIgnoreCase) + 4;
        string[]? items = null;
        string? ilist = null;
        string hdffile = file;

        // H[F|D]4_[SDS|EOS]:SUBDATASET_TYPE:file_name:subdataset_name:object_reference
        // where 'EOS' is EOS_GRID|POINT|SWATH, and SUBDATASET_TYPE is HDF file identifier
        if (ndx < file.Length - 1)
        {
            // A suffix is read only when at least two characters follow ".hdf". For "x.hdf;B1"
            // this gives ilist ";B1", items ["B1"] and hdffile "x.hdf".
            ilist = file.Substring(ndx);
            // The keywords are matched case-insensitively and leave items null, which means every
            // key that survives the filter below.
            if (!ilist.Equals(";Stack", StringComparison.InvariantCultureIgnoreCase) && !ilist.Equals(";All", StringComparison.InvariantCultureIgnoreCase))
                items = ilist.Split([';'], StringSplitOptions.RemoveEmptyEntries);

            hdffile = file.Substring(0, ndx);
        }

        // Lists the file's actual sub-datasets, so the map can be reduced to the bands the file
        // contains.
        RasterSubDataset[]? nameList = RasterCreator.GetSubDatasets(hdffile);

        OrderedListDictionary<string, string> map = new OrderedListDictionary<string, string>();
        map.Add("B1", "HDF4_EOS:EOS_SWATH:\"" + hdffile + "\":VNIR_Swath:ImageData1");
        map.Add("B2", "HDF4_EOS:EOS_SWATH:\"" + hdffile + "\":VNIR_Swath:ImageData2");
        map.Add("B3N", "HDF4_EOS:EOS_SWATH:\"" + hdffile + "\":VNIR_Swath:ImageData3N");
        map.Add("B4", "HDF4_EOS:EOS_SWATH:\"" + hdffile + "\":SWIR_Swath:ImageData4");
        map.Add("B5", "HDF4_EOS:EOS_SWATH:\"" + hdffile + "\":SWIR_Swath:ImageData5");
        map.Add("B6", "HDF4_EOS:EOS_SWATH:\"" + hdffile + "\":SWIR_Swath:ImageData6");
        map.Add("B7", "HDF4_EOS:EOS_SWATH:\"" + hdffile + "\":SWIR_Swath:ImageData7");
        map.Add("B8", "HDF4_EOS:EOS_SWATH:\"" + hdffile + "\":SWIR_Swath:ImageData8");
        map.Add("B9", "HDF4_EOS:EOS_SWATH:\"" + hdffile + "\":SWIR_Swath:ImageData9");
        map.Add("B10", "HDF4_EOS:EOS_SWATH:\"" + hdffile + "\":TIR_Swath:ImageData10");
        map.Add("B11", "HDF4_EOS:EOS_SWATH:\"" + hdffile + "\":TIR_Swath:ImageData11");
        map.Add("B12", "HDF4_EOS:EOS_SWATH:\"" + hdffile + "\":TIR_Swath:ImageData12");
        map.Add("B13", "HDF4_EOS:EOS_SWATH:\"" + hdffile + "\":TIR_Swath:ImageData13");
        map.Add("B14", "HDF4_EOS:EOS_SWATH:\"" + hdffile + "\":TIR_Swath:ImageData14");

        // Iterates a copy of the values, so entries can be removed during the loop. The comparison
        // ignores case.
        foreach (string val in map.Values.ToArray())
            if (!nameList.Any(p => p.Connection.Equals(val, StringComparison.OrdinalIgnoreCase)))
                map.RemoveAt(map.IndexOf(val));

        if (items is null)
            items = map.Keys.ToArray();

        // map[0] is the first surviving entry in insertion order, which is B1 when present. Its
        // information is the template for the whole mosaic.
        RasterInformation tmp = RasterCreator.OpenRasterInfo(map[0]);
        RasterCatalogCache catCache = new RasterCatalogCache()
        {
            AskToCreatePyramid = NeverCreatePyramid.Instance,
            OnTheFlyResampleType = ResamplingTypes.NearestNeighbor
        };

        SharedResourcePool<RasterCatalogCache> catPool = new SharedResourcePool<RasterCatalogCache>();
        using (SharedUsage<RasterCatalogCache> catUse = catPool.MakeShared(catCache))
        {
            int outBndCnt = 0;
            List<VirtualRasterItem> items2 = new List<VirtualRasterItem>();
            // Each requested key becomes the next target band and is named by its index as text.
            // With ";B3N;B2;B1", band 0 reads ImageData3N, band 1 ImageData2 and band 2
            // ImageData1.
            foreach (string item in items)
                items2.Add(new VirtualRasterItem(catCache, outBndCnt.ToString(), map[item], null, null, 0, outBndCnt++));

            // The display name is the HDF file name plus the original suffix, for example
            // "x.hdf;B3N;B2;B1".
            RasterInformation outInfo = new RasterInformation(tmp, RasterPixelType.PT_USHORT, 0, outBndCnt, tmp.SpatRef ?? SpatRefHelpers.GcsWgs84);
            return MosaicRasterReader.CreateMosaicRasterReader(file, outInfo, catUse.OfferShare(), items2, null, PathEx.GetFileName(hdffile) + ilist);
        }
    }

    /// <summary>
    /// Opens a "_metadata.xml" product. For "A_metadata.xml" it gathers "A_band*.ntf" from the same
    /// directory, or "A_band*.tif" when no .ntf matches, in sorted order with one target band per
    /// file. As in OpenVRSS, the first file supplies the grid, with nodata 0 and the band count
    /// equal to the number of files.
    /// </summary>
    public static IRasterReaderWriter? OpenRapidEyeMetadata(string file, IAskToCreatePyramid? askToCreatePyramid)
    {
        RasterInformation? tl = null;
        // Replace is case-sensitive, so the pattern changes only when the name contains
        // "_metadata" in lower case.
        string fn = PathEx.GetFileNameWithoutExtension(file).Replace("_metadata", "_band*.ntf");
        string[] fileList = FS.GetFilesEx(PathEx.GetParentPath(file), fn, false, true);
        if (fileList.Length == 0)
            fileList = FS.GetFilesEx(PathEx.GetParentPath(file), PathEx.GetFileNameWithoutExtension(file).Replace("_metadata", "_band*.tif"), false, true);
        if (fileList.Length == 0)
            return null;
        Array.Sort(fileList);

        RasterCatalogCache catCache = new RasterCatalogCache()
        {
            AskToCreatePyramid = GetItemAskToCreatePyramid(PathEx.GetFileName(file), askToCreatePyramid),
            OnTheFlyResampleType = ResamplingTypes.NearestNeighbor
        };

        SharedResourcePool<RasterCatalogCache> catPool = new SharedResourcePool<RasterCatalogCache>();
        using (SharedUsage<RasterCatalogCache> catUse = catPool.MakeShared(catCache))
        {
            int outBndCnt = 0;
            List<VirtualRasterItem> items = new List<VirtualRasterItem>();
            foreach (string img in fileList)
            {
                VirtualRasterItem item = new VirtualRasterItem(catCache, null, img, null, null, 0, outBndCnt++);
                RasterInformation info = item.RasterInfo;
                if (tl is null)
                    tl = info;
                items.Add(item);
            }

            if (tl is not null)
            {
                tl = new RasterInformation(tl, tl.PixelType, 0.0, outBndCnt);
                return MosaicRasterReader.CreateMosaicRasterReader(file, tl, catUse.OfferShare(), items);
            }
        }

        return null;
    }

    /// <summary>
    /// Opens an "_inf.txt" product. "A_inf.txt" gathers "A*.tif" from the same directory in sorted
    /// order and skips any file ending in "_cloudmask.tif". The remaining files are stacked one
    /// band per file on the first kept file's grid, with nodata 0.
    /// </summary>
    public static IRasterReaderWriter? OpenInfTxt(string file, IAskToCreatePyramid? askToCreatePyramid)
    {
        RasterInformation? tl = null;
        string[] fileList = FS.GetFilesEx(PathEx.GetParentPath(file), PathEx.GetFileNameWithoutExtension(file).Replace("_inf", "*.tif"), false, true);
        if (fileList.Length == 0)
            return null;
        Array.Sort(fileList);

        RasterCatalogCache catCache = new RasterCatalogCache()
        {
            AskToCreatePyramid = GetItemAskToCreatePyramid(PathEx.GetFileName(file), askToCreatePyramid),
            OnTheFlyResampleType = ResamplingTypes.NearestNeighbor
        };

        SharedResourcePool<RasterCatalogCache> catPool = new SharedResourcePool<RasterCatalogCache>();
        using (SharedUsage<RasterCatalogCache> catUse = catPool.MakeShared(catCache))
        {
            int outBndCnt = 0;
            List<VirtualRasterItem> items = new List<VirtualRasterItem>();
            foreach (string img in fileList)
            {
                // Skipped files take no band index, so the remaining bands stay numbered from 0
                // without gaps.
                if (!img.EndsWith("_cloudmask.tif", StringComparison.InvariantCultureIgnoreCase))
                {
                    VirtualRasterItem item = new VirtualRasterItem(catCache, null, img, null, null, 0, outBndCnt++);
                    RasterInformation info = item.RasterInfo;
                    if (tl is null)
                        tl = info;
                    items.Add(item);
                }
            }

            if (tl is not null)
            {
                tl = new RasterInformation(tl, tl.PixelType, 0.0, outBndCnt);
                return MosaicRasterReader.CreateMosaicRasterReader(file, tl, catUse.OfferShare(), items);
            }
        }

        return null;
    }

    /// <summary>
    /// Opens a band-per-file product through its _MTL.txt file. An optional suffix selects the
    /// bands: ";ALL" adds BQA to B1–B11, ";MUL" drops B8, ";PAN" keeps only B8, and any other text
    /// after "_MTL.txt" is a custom list. Without a suffix, B1–B11 are used. Band files sit beside
    /// the MTL file and are named by replacing "_MTL" with "_&lt;band&gt;.tif"; missing ones are
    /// skipped. The finest file is the grid template, with nodata 0 and one band per found file.
    /// </summary>
    public static IRasterReaderWriter? OpenLandsatMetadata(string file, IAskToCreatePyramid? askToCreatePyramid)
    {
        // https://landsat.gsfc.nasa.gov/wp-content/uploads/2019/08/LSDS-1370_L8_C1_Level-1_Product_Definition-v4.0.pdf
        string bands = "B1;B2;B3;B4;B5;B6;B7;B8;B9;B10;B11";

        // https://glovis.usgs.gov/app - open bulk download page for a dataset, and select MTL.txt to get a list of cached urls
        // all range from B1-B11, inc. BQA, but sometimes B9 is missing (eg LT04_L1TP_177022_20090808_20161013_01_T1.tar.gz - IOW the BQA is always included, but not always B9)
        // https://landsat.usgs.gov/landsat_acq - displays a map with shape and file names, but no urls
        string fn = PathEx.GetFileNameWithoutExtension(file).ReplaceString("_MTL", " ", StringComparison.InvariantCultureIgnoreCase);
        // The first ';'-separated part is the MTL path. The keyword comparisons below are
        // case-sensitive, so ";mul" is treated as a custom list.
        string[] mullist = @file.Split([';'], StringSplitOptions.RemoveEmptyEntries);
        if (mullist.Length > 1)
        {
            if (mullist[1] == "ALL")
            {
                bands = "B1;B2;B3;B4;B5;B6;B7;B8;B9;B10;B11;BQA";
                fn = fn + mullist[1];
            }
            else if (mullist[1] == "MUL")
            {
                bands = "B1;B2;B3;B4;B5;B6;B7;B9;B10;B11";
                fn = fn + mullist[1];
            }
            else if (mullist[1] == "PAN")
            {
                bands = "B8";
                fn = fn + mullist[1];
            }
            else // specifies custom list, eg: @"C:\Users\Owner\Downloads\LC08_L1TP_224078_20170528_20180710_02_T1_MTL.txt;B5;B4;B3"
            {
                // 8 is the length of "_MTL.txt". For "X_MTL.txt;B5;B4;B3" the band text is
                // ";B5;B4;B3", and the split drops its empty first entry.
                int ndx = file.IndexOf("_MTL.txt", StringComparison.InvariantCultureIgnoreCase) + 8;
                bands = file.Substring(ndx);
                fn = fn + bands;
            }
        }

        string fileName = mullist[0];

        string[] bandList = bands.Split([';'], StringSplitOptions.RemoveEmptyEntries);
        RasterInformation? tl = null;

        RasterCatalogCache catCache = new RasterCatalogCache()
        {
            AskToCreatePyramid = GetItemAskToCreatePyramid(PathEx.GetFileName(file), askToCreatePyramid),
            OnTheFlyResampleType = ResamplingTypes.Bilinear
        };

        SharedResourcePool<RasterCatalogCache> catPool = new SharedResourcePool<RasterCatalogCache>();
        using (SharedUsage<RasterCatalogCache> catUse = catPool.MakeShared(catCache))
        {
            int outBndCnt = 0;
            List<VirtualRasterItem> items = new List<VirtualRasterItem>();
            foreach (string itm in bandList)
            {
                // For "X_MTL.txt" and band B4 this gives "X_B4.tif" in the MTL file's directory.
                string f = PathEx.Combine(PathEx.GetParentPath(fileName), PathEx.GetFileNameWithoutExtension(fileName).ReplaceString("_MTL", "_" + itm + ".tif", StringComparison.InvariantCultureIgnoreCase));
                if (FS.FileExists(f))
                {
                    VirtualRasterItem item = new VirtualRasterItem(catCache, null, f, null, null, 0, outBndCnt++);
                    RasterInformation info = item.RasterInfo;
                    // Keeping the smallest MinCellSize means that a finer file, such as the PAN
                    // band B8 when it is included, sets the output grid for all bands.
                    if (tl is null || info.MinCellSize < tl.MinCellSize)
                        tl = info;
                    items.Add(item);
                }
            }

            if (tl is not null)
            {
                // The display name fn is the file name with "_MTL" turned into a space, plus the
                // keyword or band text. This gives each choice from GetSubDatasets a distinct
                // name.
                tl = new RasterInformation(tl, tl.PixelType, 0.0, outBndCnt);
                return MosaicRasterReader.CreateMosaicRasterReader(file, tl, catUse.OfferShare(), items, null, fn);
            }
        }

        return null;
    }

    /// <summary>
    /// Opens a product through its "_Aux.xml" file by stacking sibling files named by replacing
    /// "_Aux" with "_&lt;code&gt;.tif". The suffix ";MUL" selects R, G, B and N, ";PAN" selects P,
    /// and any other suffix is a custom list of codes. With no suffix, all nine codes from PR to N
    /// are tried. Missing files are skipped, the finest file is the template, and band indices
    /// follow the code order.
    /// </summary>
    public static IRasterReaderWriter? OpenKompsatMetadata(string file, IAskToCreatePyramid? askToCreatePyramid)
    {
        // https://smg.snu.ac.kr/SMGCatalog/bbs/board.php?bo_table=work_e&wr_id=19
        List<VirtualRasterItem> items = new List<VirtualRasterItem>();
        RasterInformation? tl = null;

        string fileName = PathEx.GetFileNameWithoutExtension(file);

        string[] bands;
        int bc = 0;

        string[] mullist = file.Split([';'], StringSplitOptions.RemoveEmptyEntries);
        if (mullist.Length > 1)
        {
            if (mullist[1] == "MUL")
            {
                bands = ["R", "G", "B", "N"];
                fileName = PathEx.GetFileNameWithoutExtension(mullist[0]) + " " + mullist[1];
            }
            else if (mullist[1] == "PAN")
            {
                bands = ["P"];
                fileName = PathEx.GetFileNameWithoutExtension(mullist[0]) + " " + mullist[1];
            }
            else // specifies custom list, eg: @"C:\Users\Owner\Downloads\K2_007835_L1R_20210810021112_7d22872f_170ms_Aux.xml;R;G;B"
            {
                // Every part after the path is a band code, so ";R;G;B" gives ["R", "G", "B"]. In
                // this case fileName stays the plain name without extension.
                bands = new string[mullist.Length - 1];
                for (int b = 0; b < bands.Length; b++)
                    bands[b] = mullist[b + 1];
            }
        }
        else
            bands = ["PR", "PG", "PB", "PN", "P", "R", "G", "B", "N"];

        RasterCatalogCache catCache = new RasterCatalogCache()
        {
            AskToCreatePyramid = GetItemAskToCreatePyramid(fileName, askToCreatePyramid),
            OnTheFlyResampleType = ResamplingTypes.Bilinear
        };

        SharedResourcePool<RasterCatalogCache> catPool = new SharedResourcePool<RasterCatalogCache>();
        using (SharedUsage<RasterCatalogCache> catUse = catPool.MakeShared(catCache))
        {
            foreach (string band in bands)
            {
                // Replace is case-sensitive on "_Aux". For "K_x_Aux.xml" and code R the file is
                // "K_x_R.tif".
                string f = PathEx.Combine(PathEx.GetParentPath(file), PathEx.GetFileNameWithoutExtension(file).Replace("_Aux", "_" + band + ".tif"));
                if (FS.FileExists(f))
                {
                    VirtualRasterItem item = new VirtualRasterItem(catCache, null, f, null, null, 0, bc++);
                    RasterInformation info = item.RasterInfo;
                    if (tl is null || info.MinCellSize < tl.MinCellSize)
                        tl = info;
                    items.Add(item);
                }
            }

            // This RasterInformation overload receives only the template and the band count,
            // without the nodata value of 0 that the other openers pass.
            if (tl is not null)
            {
                tl = new RasterInformation(tl, bc);
                return MosaicRasterReader.CreateMosaicRasterReader(file, tl, catUse.OfferShare(), items, null, fileName);
            }
        }

        return null;
    }

    /// <summary>
    /// Opens a VRF definition. The XML is deserialized into a VRFDataset that states the output
    /// grid, pixel type, nodata value, band count, WKT spatial reference, resampling type and
    /// projection quality, and lists the source items. RPC parameters are read from the same file.
    /// Each item path is relative to the VRF file's directory, and a path containing '*' expands to
    /// every recursive match. This method has no null return of its own; parse and I/O errors
    /// propagate.
    /// </summary>
    public static IRasterReaderWriter OpenVrf(string file, IAskToCreatePyramid? askToCreatePyramid)
    {
        using (IStreamHandler xmlStream = FS.OpenFile(file))
        using (StreamReader read = new StreamReader(xmlStream.Stream, null, true, -1, true))
        {
            XmlSerializer deser = new XmlSerializer(typeof(VRFDataset));
            VRFDataset info = (VRFDataset)deser.Deserialize(read);

            RpcParameters rpcParams = RpcTransformHelpers.GetRpcParametersFromFile(file);
            RasterInformation info1 = new RasterInformation(info.Width, info.Height, info.PixelType, info.NoData,
                info.BandCount, new DVector2(info.XMin, info.YMin), new DVector2(info.CellsizeX, info.CellsizeY), null, null, rpcParams,
                SpatRefHelpers.CreateFromWkt(info.SpatialReference, true));

            // The catalog cache takes the dataset's resampling type and nodata value, so these
            // come from the file rather than being fixed as in the other openers.
            RasterCatalogCache catCache = new RasterCatalogCache()
            {
                AskToCreatePyramid = GetItemAskToCreatePyramid(PathEx.GetFileName(file), askToCreatePyramid),
                OnTheFlyResampleType = info.ResamplingType,
                CatalogNoDataValue = info.NoData
            };

            SharedResourcePool<RasterCatalogCache> catPool = new SharedResourcePool<RasterCatalogCache>();
            using (SharedUsage<RasterCatalogCache> catUse = catPool.MakeShared(catCache))
            {
                // Pyramid creation is forced only when every item path is literal. A single
                // wildcard item turns it off for the whole mosaic.
                bool forceCreatePyramid = true;
                List<VirtualRasterItem> items = new List<VirtualRasterItem>();
                foreach (VRFItem vitem in info.VRFItem)
                {
                    string fp = PathEx.Combine(PathEx.GetParentPath(file), vitem.FilePath);
                    List<string> flist = new List<string>();
                    if (fp.Contains('*'))
                    {
                        forceCreatePyramid = false;
                        // The wildcard applies to the file name part only. The search runs
                        // recursively under the pattern's parent directory and may match no files,
                        // which leaves that item without sources.
                        flist.AddRange(FS.GetFilesEx(PathEx.GetParentPath(fp), PathEx.GetFileName(fp), true, true));
                    }
                    else
                        flist.Add(fp);

                    foreach (string f in flist)
                    {
                        // Each file keeps the item's source and target band and gets a scale and
                        // offset adjustment built from ValueScale and ValueOffset. All files
                        // expanded from one wildcard therefore feed the same target band.
                        VirtualRasterItem item = new VirtualRasterItem(catCache, null, f, null, null, vitem.SourceBand, vitem.TargetBand)
                        {
                            ValueAdjustments = ValueAdjustments.Create(ScaleOffset.Create(vitem.ValueScale, vitem.ValueOffset))
                        };
                        items.Add(item);
                    }
                }

                return MosaicRasterReader.CreateMosaicRasterReader(file, info1, catUse.OfferShare(), items, info.ProjectionQuality, null, 0, forceCreatePyramid);
            }
        }
    }
}
