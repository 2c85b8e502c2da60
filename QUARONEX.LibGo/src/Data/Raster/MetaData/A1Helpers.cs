/*
 * Finds georeferencing files stored beside a raster and turns them into corner points, an extent
 * polygon or a pair of coordinate transforms. Corner points come from one of three text formats: a
 * METADATA.DIM file next to an IMAGERY.TIF, or an .RPT or .IMD file that shares the raster's path
 * up to its last three characters. Each reader fills four points in UL, UR, LR, LL order, reads
 * them as WGS84 and reprojects them into the requested reference. Get1AExtentPolygon and
 * getCoordTransform first check the raster's RPC parameters and build an RpcTransform when they
 * exist; otherwise they fall back to read1Afile. create1Afile writes corners in the same `NAME =
 * value;` line layout that readIMDfile parses.
 */
using System;
using System.IO;

using Newtonsoft.Json;

using QUARONEX;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.CoordinateSystems;

using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.MetaData
{
    public static class A1Helpers
    {
        /// <summary>
        /// Writes the first four entries of inPoints (UL, UR, LR, LL) as eight lines, first
        /// reprojecting them to WGS84 unless sourceSpaRef already equals it or cannot be
        /// transformed. Fewer than four points throw IndexOutOfRangeException. The path is folder
        /// and file joined with no separator, so folder must end with one. FileMode.Create
        /// overwrites an existing file.
        /// </summary>
        public static void create1Afile(DVector2[] inPoints, string file, string folder, ISpatRef sourceSpaRef)
        {
            FileStream fst = new FileStream(folder + file, FileMode.Create);
            StreamWriter sw = new StreamWriter(fst) { AutoFlush = true };

            DVector2 ul = inPoints[0];
            DVector2 ur = inPoints[1];
            DVector2 lr = inPoints[2];
            DVector2 ll = inPoints[3];

            if (!SpatRefHelpers.IsEqualOrCannotTransform(sourceSpaRef, SpatRefHelpers.GcsWgs84))
            {
                var tr4 = SpatRefHelpers.GetReprojectionTransform(sourceSpaRef, SpatRefHelpers.GcsWgs84);
                ul = tr4.Transform(ul);
                ur = tr4.Transform(ur);
                lr = tr4.Transform(lr);
                ll = tr4.Transform(ll);
                tr4.Dispose();
            }
            // The invariant culture keeps the decimal separator a dot on every locale, which
            // matches how readIMDfile parses the values. LL is written before LR, but readers
            // match by key, so line order does not matter.
            sw.WriteLine("ULLon = " + ul.X.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";");
            sw.WriteLine("ULLat = " + ul.Y.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";");
            sw.WriteLine("URLon = " + ur.X.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";");
            sw.WriteLine("URLat = " + ur.Y.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";");
            sw.WriteLine("LLLon = " + ll.X.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";");
            sw.WriteLine("LLLat = " + ll.Y.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";");
            sw.WriteLine("LRLon = " + lr.X.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";");
            sw.WriteLine("LRLat = " + lr.Y.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";");

            sw.Close();
            fst.Close();
        }

        /// <summary>
        /// This is true when any of the three corner-point file kinds exists. A raster that has
        /// only RPC parameters returns false here.
        /// </summary>
        public static bool has1Afile(string file)
        {
            return (hasDMAPfile(file) || hasRPTfile(file) || hasIMDfile(file));
        }

        public static bool has1AfileOrRPC(string file)
        {
            // Because `||` short-circuits, the raster info is opened only when none of the three
            // files exists. That open is the costly part of this check.
            return (hasDMAPfile(file) || hasRPTfile(file) || hasIMDfile(file) || RasterCreator.OpenRasterInfo(file, null).RpcParameters != null);
        }

        /// <summary>
        /// This overload reuses the raster's loaded RpcParameters instead of reopening the file by
        /// path.
        /// </summary>
        public static bool has1AfileOrRPC(this DataRaster raster)
        {
            return (hasDMAPfile(raster.FilePath) || hasRPTfile(raster.FilePath) || hasIMDfile(raster.FilePath) || raster.RpcParameters != null);
        }

        /// <summary>
        /// IMAGERY.TIF must appear after the first character, matched by upper-casing the path. The
        /// whole upper-cased path is checked with that name swapped for METADATA.DIM, e.g.
        /// c:\x\imagery.tif checks C:\X\METADATA.DIM.
        /// </summary>
        public static bool hasDMAPfile(string file)
        {
            if (string.IsNullOrEmpty(file))
                return false;
            if (file.ToUpper().IndexOf("IMAGERY.TIF") > 0 && File.Exists(file.ToUpper().Replace("IMAGERY.TIF", "METADATA.DIM")))
                return true;
            return false;
        }

        /// <summary>
        /// Every NTF in the upper-cased path becomes RPB, e.g. scene.ntf checks SCENE.RPB. This
        /// check is not part of has1Afile.
        /// </summary>
        public static bool hasRPBfile(string file)
        {
            if (string.IsNullOrEmpty(file))
                return false;
            if (File.Exists(file.ToUpper().Replace("NTF", "RPB")))
                return true;
            return false;
        }

        /// <summary>
        /// .IMG must appear after position 0. Every IMG in the upper-cased path then becomes DIM,
        /// e.g. scene.img checks SCENE.DIM. readDMAPTransformParameters derives its path the same
        /// way.
        /// </summary>
        public static bool hasCopiedDMAPfile(string file)
        {
            if (string.IsNullOrEmpty(file))
                return false;
            if (file.ToUpper().IndexOf(".IMG") > 0 && File.Exists(file.ToUpper().Replace("IMG", "DIM")))
                return true;
            return false;
        }

        /// <summary>
        /// `file[..^3]` drops the last three characters, so scene.tif checks scene.RPT. A non-empty
        /// path shorter than three characters throws ArgumentOutOfRangeException.
        /// </summary>
        public static bool hasRPTfile(string file)
        {
            if (string.IsNullOrEmpty(file))
                return false;
            if (File.Exists(file[..^3] + "RPT"))
                return true;
            return false;
        }

        /// <summary>
        /// This uses the same suffix swap as hasRPTfile, so scene.tif checks scene.IMD.
        /// </summary>
        public static bool hasIMDfile(string file)
        {
            if (string.IsNullOrEmpty(file))
                return false;
            return File.Exists(file[..^3] + "IMD");
        }

        /// <summary>
        /// It matches the exact text `productLevel = "LV2A";`, spacing and semicolon included,
        /// anywhere in the .IMD file. Rasters in edit mode never reach the file.
        /// </summary>
        public static bool isLV2A(this DataRaster raster)
        {
            if (raster.EditMode)
                return false;
            if (raster.RpcParameters != null)
                return false; // Does not fingerprint as old 1a

            if (hasIMDfile(raster.FilePath))
            {
                StreamReader sr = new StreamReader(raster.FilePath[..^3] + "IMD");
                string inLine = sr.ReadToEnd();
                sr.Close();
                return inLine.Contains("productLevel = \"LV2A\";");
            }

            return false;
        }

        /// <summary>
        /// Gets an approximate extent polygon of the real data-extent (no borders and so)
        /// </summary>
        public static DMultiPolygon Get1AExtentPolygon(this DataRaster raster, ISpatRef destSpatialRef, bool dataExtent, double noDataValue, string dem, bool demIsGeoidal)
        {
            // In the RPC branch a polygon is built in the raster's own coordinates and pushed
            // through the reverse RpcTransform. The SpatRef that results then decides whether a
            // final reprojection is needed.
            if (raster.RpcParameters != null)
            {
                DMultiPolygon mapPolygon = null;
                // When dataExtent is true, the outline of valid cells is traced. When false, the
                // full raster rectangle is used.
                if (dataExtent)
                {
                    // The using statement is this if's body, so the else below pairs with the if.
                    // A file-backed raster not in edit mode is scanned through its levels without
                    // building pyramids; otherwise band 0 in memory is traced.
                    if(!raster.EditMode && raster.FilePath != null)
                    using (var rasterLevels = RasterCreator.OpenRasterLevels(raster.FilePath, ResamplingTypes.NearestNeighbor, null, NeverCreatePyramid.Instance, false, null))
                    {
                        // The no-data argument is null when the file declares its own no-data
                        // value, so noDataValue serves only as a fallback.
                        mapPolygon = RasterAlgorithms.GetApproximateDataExtent(rasterLevels, rasterLevels.FullRasterInfo.HasNoDataVal ? null : new double?(noDataValue), 1000, 0);
                    }
                    else
                    {
                            var band = raster[0];
                            // The same no-data fallback applies here, taken from the raster's own
                            // flag.
                            mapPolygon = DataMasks.ComputeOuterDataRings(band, raster.HasNoDataVal ? null : new double?(noDataValue), 0.25);
                            var douglasPeuckerLineSimplifier = new DouglasPeuckerLineSimplifier(false);
                            
                            // The generalization tolerance is 0.9 of the smaller cell side, e.g. 2
                            // by 3 unit cells give 1.8. Douglas–Peucker therefore drops vertices
                            // that deviate by less than about a pixel.
                            mapPolygon = mapPolygon.CreateGeneralizedMultiPolygon(Math.Min(raster.CellSize.X, raster.CellSize.Y) * .9, douglasPeuckerLineSimplifier);
                    }
                }
                else
                {
                    // Edges are densified with a step of one tenth of the shorter extent side,
                    // e.g. 500 by 2000 gives 50. This adds vertices, so the edges can bend under
                    // the transform instead of staying straight between the corners.
                    mapPolygon = new DMultiPolygon(raster.Extent, raster.SpatRef);
                    mapPolygon = mapPolygon.CreateDensifiedMultiPolygon(Math.Min(mapPolygon.Extent.Width, mapPolygon.Extent.Height) / 10);
                }

                // A DEM is opened from the shared pool only when a path is given; otherwise the
                // RpcTransform gets a null offer. All three objects are disposed only after the
                // polygon has been transformed.
                using (var demSharedLevels = !string.IsNullOrWhiteSpace(dem) ? RasterCreator.OpenRasterLevelsShared(SharedRasterLevelsPool.Default, dem, ResamplingTypes.Bilinear, NeverCreatePyramid.Instance) : null)
                using (RpcTransform rpcTransform = new RpcTransform(raster, raster.RpcParameters, demSharedLevels?.OfferShare(), false, demIsGeoidal))
                using (var reverseRpcTransform = rpcTransform.CreateReverse(true, false))
                {
                    mapPolygon = mapPolygon.CreateTransformedMultiPolygon(reverseRpcTransform);
                }

                // When the references are equal or no transform exists, the polygon is returned in
                // its current reference.
                if(!SpatRefHelpers.IsEqualOrCannotTransform(mapPolygon.SpatRef, destSpatialRef))
                using (var tr5 = SpatRefHelpers.GetReprojectionTransform(mapPolygon.SpatRef, destSpatialRef))
                {
                    mapPolygon = mapPolygon.CreateTransformedMultiPolygon(tr5);
                }
                return mapPolygon;
            }

            // In the non-RPC branch, corners come from a sidecar file, already in destSpatialRef.
            // The method returns null when none can be read.
            DVector2[] inPoints;
            if (!read1Afile(raster.FilePath, out inPoints, destSpatialRef))
                return null;
            // This closes the ring by appending a copy of the first point, giving five points: UL,
            // UR, LR, LL, UL.
            var builder = new ImmutableArrayFixedSizeBuilder<DVector2>(inPoints.Length + 1);
            builder.SetRange(System.Collections.Immutable.ImmutableArray.Create(inPoints), 0);
            builder[builder.Length - 1] = builder[0];
            return new DMultiPolygon(builder.MoveToImmutable(), destSpatialRef);
        }

        /// <summary>
        /// The DIM, RPT and IMD readers run in that order, and each file that exists overwrites
        /// both toPoints and ok. The last existing file therefore decides the result, and IMD wins
        /// when several exist. With none, the method returns false and toPoints stays null.
        /// </summary>
        public static bool read1Afile(string file, out DVector2[] toPoints, ISpatRef destSpatialRef)
        {
            bool ok = false;
            toPoints = null;
            if (hasDMAPfile(file))
            {
                ok = readDMAPfile(file, out toPoints, destSpatialRef);
            }
            if (hasRPTfile(file))
            {
                ok = readRPTfile(file, out toPoints, destSpatialRef);
            }
            if (hasIMDfile(file))
            {
                ok = readIMDfile(file, out toPoints, destSpatialRef);
            }
            return ok;
        }

        /// <summary>
        /// Builds the two transforms between raster coordinates and spatialReference, from RPC
        /// parameters when present and from sidecar corner points otherwise. Returns false with
        /// both outputs null when neither source is available.
        /// </summary>
        public static bool getCoordTransform(
            DataRaster raster, 
            ISpatRef spatialReference, 
            SharedUsageOffer<ManagedRasterLevels> dem, 
            bool demIsGeoidal, 
            out ICoordTransform mapToRasterTransformation, 
            out ICoordTransform rasterToMapTransformation)
        {
            mapToRasterTransformation = rasterToMapTransformation = null;

            if (raster.RpcParameters != null)
            {
                // The RpcTransform itself fills the map-to-raster slot and its reverse fills the
                // raster-to-map slot.
                mapToRasterTransformation = new RpcTransform(raster, raster.RpcParameters, dem, true, demIsGeoidal);
                rasterToMapTransformation = ((RpcTransform)mapToRasterTransformation).CreateReverse();
                

                // The RPC ground side is treated as WGS84, so for another target each direction is
                // wrapped: raster to WGS84 to target, and target to WGS84 to raster. Each array
                // lists its steps in the order they apply.
                if (!SpatRefHelpers.IsEqualOrCannotTransform(SpatRefHelpers.GcsWgs84, spatialReference))
                {
                    var tr2 = SpatRefHelpers.GetReprojectionTransform(SpatRefHelpers.GcsWgs84, spatialReference);
                    var tr3 = SpatRefHelpers.GetReprojectionTransform(spatialReference, SpatRefHelpers.GcsWgs84);
                    rasterToMapTransformation = new CombinedCoordTransform(new[] { rasterToMapTransformation, tr2 });
                    mapToRasterTransformation = new CombinedCoordTransform(new[] { tr3, mapToRasterTransformation });
                }
                return true;
            }

            DVector2[] inPoints;
            if (!read1Afile(raster.FilePath, out inPoints, spatialReference))
                return false;
            // The raster.Extent corners UpperLeft, Max, LowerRight and Min pair with inPoints
            // slots 0 to 3. Max stands for upper-right and Min for lower-left, matching the
            // readers' UL, UR, LR, LL order.
            PointCoordTransform.CreateForwardAndBackward(
                    new[] { raster.Extent.UpperLeft, raster.Extent.Max, raster.Extent.LowerRight, raster.Extent.Min },
                    inPoints, false, PointCoordTansformType.Automatic, out rasterToMapTransformation, out mapToRasterTransformation);
            return true;
        }

        /// <summary>
        /// The first four FRAME_LON and FRAME_LAT values, in file order, fill X and Y of slots 0 to
        /// 3. Extra values are ignored, and missing ones stay 0. The text between the line's first
        /// '&gt;' and first '&lt;/' is parsed. Any exception returns false with toPoints null.
        /// </summary>
        public static bool readDMAPfile(string file, out DVector2[] toPoints, ISpatRef destSpatialRef)
        {
            toPoints = new DVector2[4];
            try
            {
                string filename_a1 = file.ToUpper().Replace("IMAGERY.TIF", "METADATA.DIM");

                int index1 = 0, index2 = 0;
                string inLine;

                StreamReader sr = new StreamReader(filename_a1);
                while ((inLine = sr.ReadLine()) != null)
                {
                    if (inLine.IndexOf("<FRAME_LON>") > -1 && index1 < 4)
                    {
                        int start = inLine.IndexOf('>') + 1;
                        int length = inLine.IndexOf("</") - start;
                        string temp = inLine.Substring(start, length);
                        toPoints[index1].X = double.Parse(temp, System.Globalization.CultureInfo.InvariantCulture);
                        index1++;
                    }
                    if (inLine.IndexOf("<FRAME_LAT>") > -1 && index2 < 4)
                    {
                        int start = inLine.IndexOf('>') + 1;
                        int length = inLine.IndexOf("</") - start;
                        string temp = inLine.Substring(start, length);
                        toPoints[index2].Y = double.Parse(temp, System.Globalization.CultureInfo.InvariantCulture);
                        index2++;
                    }
                }
                sr.Close();

                // The values are read as WGS84 longitude and latitude and are reprojected only
                // when destSpatialRef differs and can be reached.
                if (!SpatRefHelpers.IsEqualOrCannotTransform(SpatRefHelpers.GcsWgs84, destSpatialRef))
                {
                    var tr = SpatRefHelpers.GetReprojectionTransform(SpatRefHelpers.GcsWgs84, destSpatialRef);
                    for (int i = 0; i < 4; ++i)
                    {
                        toPoints[i] = tr.Transform(toPoints[i]);
                    }
                    tr.Dispose();
                }

                return true;
            }
            catch
            {
                toPoints = null; return false;
            }
        }

        /// <summary>
        /// Each corner line holds latitude, then a space, then longitude after its label. For
        /// example, "Top left corner Lat/Long: 48.1 11.5" gives Y=48.1 and X=11.5. A corner line
        /// that is missing leaves that point at 0,0. On an exception the method returns false, but
        /// toPoints keeps the allocated array.
        /// </summary>
        public static bool readRPTfile(string file, out DVector2[] toPoints, ISpatRef destSpatialRef)
        {
            toPoints = new DVector2[4];
            try
            {

                string inLine;
                StreamReader sr = new StreamReader(file[..^3] + "RPT");
                while ((inLine = sr.ReadLine()) != null)
                {
                    if (inLine.IndexOf("Top left corner Lat/Long") > -1)
                    {
                        // The offset is the label's length plus one, so it skips the label and the
                        // single character after it. The other three corners follow the same rule.
                        int start = inLine.IndexOf("Top left corner Lat/Long") + 25;
                        string temp = inLine.Substring(start).Trim();
                        string temp1 = temp.Substring(0, temp.IndexOf(' ')).Trim();
                        string temp2 = temp.Substring(temp.IndexOf(' ')).Trim();

                        toPoints[0].Y = double.Parse(temp1, System.Globalization.CultureInfo.InvariantCulture);
                        toPoints[0].X = double.Parse(temp2, System.Globalization.CultureInfo.InvariantCulture);
                    }

                    if (inLine.IndexOf("Top right corner Lat/Long") > -1)
                    {
                        int start = inLine.IndexOf("Top right corner Lat/Long") + 26;
                        string temp = inLine.Substring(start).Trim();

                        // Without Trim, temp2 keeps its leading space, which double.Parse accepts
                        // under the default float number styles.
                        string temp1 = temp.Substring(0, temp.IndexOf(' '));
                        string temp2 = temp.Substring(temp.IndexOf(' '));

                        toPoints[1].Y = double.Parse(temp1, System.Globalization.CultureInfo.InvariantCulture);
                        toPoints[1].X = double.Parse(temp2, System.Globalization.CultureInfo.InvariantCulture);
                    }

                    if (inLine.IndexOf("Bottom right corner Lat/Long") > -1)
                    {
                        int start = inLine.IndexOf("Bottom right corner Lat/Long") + 29;
                        string temp = inLine.Substring(start).Trim();

                        string temp1 = temp.Substring(0, temp.IndexOf(' ')).Trim();
                        string temp2 = temp.Substring(temp.IndexOf(' ')).Trim();

                        // Bottom right is stored in slot 2 and bottom left in slot 3, giving the
                        // UL, UR, LR, LL order.
                        toPoints[2].Y = double.Parse(temp1, System.Globalization.CultureInfo.InvariantCulture);
                        toPoints[2].X = double.Parse(temp2, System.Globalization.CultureInfo.InvariantCulture);
                    }

                    if (inLine.IndexOf("Bottom left corner Lat/Long") > -1)
                    {
                        int start = inLine.IndexOf("Bottom left corner Lat/Long") + 28;
                        string temp = inLine.Substring(start).Trim();
                        string temp1 = temp.Substring(0, temp.IndexOf(' ')).Trim();
                        string temp2 = temp.Substring(temp.IndexOf(' ')).Trim();

                        toPoints[3].Y = double.Parse(temp1, System.Globalization.CultureInfo.InvariantCulture);
                        toPoints[3].X = double.Parse(temp2, System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
                sr.Close();

                if (!SpatRefHelpers.IsEqualOrCannotTransform(SpatRefHelpers.GcsWgs84, destSpatialRef))
                {
                    var tr = SpatRefHelpers.GetReprojectionTransform(SpatRefHelpers.GcsWgs84, destSpatialRef);
                    for (int i = 0; i < 4; ++i)
                    {
                        toPoints[i] = tr.Transform(toPoints[i]);
                    }
                    tr.Dispose();
                }

                return true;

            }
            catch { return false; }
        }

        /// <summary>
        /// Each key is matched anywhere in the line and parsed between the first '=' and the last
        /// ';'. For example, "ULLon = 11.5;" yields " 11.5", and double.Parse accepts the space. LR
        /// goes to slot 2 and LL to slot 3, keeping the UL, UR, LR, LL order.
        /// </summary>
        public static bool readIMDfile(string file, out DVector2[] toPoints, ISpatRef destSpatialRef)
        {
            toPoints = new DVector2[4];
            try
            {
                string inLine;
                StreamReader sr = new StreamReader(file[..^3] + "IMD");
                while ((inLine = sr.ReadLine()) != null)
                {
                    if (inLine.IndexOf("ULLon") > -1)
                    {
                        int start = inLine.IndexOf('=') + 1;
                        int stop = inLine.LastIndexOf(';') - start;
                        string temp = inLine.Substring(start, stop);
                        toPoints[0].X = double.Parse(temp, System.Globalization.CultureInfo.InvariantCulture);
                    }

                    if (inLine.IndexOf("ULLat") > -1)
                    {
                        int start = inLine.IndexOf('=') + 1;
                        int stop = inLine.LastIndexOf(';') - start;
                        string temp = inLine.Substring(start, stop);
                        toPoints[0].Y = double.Parse(temp, System.Globalization.CultureInfo.InvariantCulture);
                    }

                    if (inLine.IndexOf("URLon") > -1)
                    {
                        int start = inLine.IndexOf('=') + 1;
                        int stop = inLine.LastIndexOf(';') - start;
                        string temp = inLine.Substring(start, stop);
                        toPoints[1].X = double.Parse(temp, System.Globalization.CultureInfo.InvariantCulture);
                    }

                    if (inLine.IndexOf("URLat") > -1)
                    {
                        int start = inLine.IndexOf('=') + 1;
                        int stop = inLine.LastIndexOf(';') - start;
                        string temp = inLine.Substring(start, stop);
                        toPoints[1].Y = double.Parse(temp, System.Globalization.CultureInfo.InvariantCulture);
                    }

                    if (inLine.IndexOf("LLLon") > -1)
                    {
                        int start = inLine.IndexOf('=') + 1;
                        int stop = inLine.LastIndexOf(';') - start;
                        string temp = inLine.Substring(start, stop);
                        toPoints[3].X = double.Parse(temp, System.Globalization.CultureInfo.InvariantCulture);
                    }

                    if (inLine.IndexOf("LLLat") > -1)
                    {
                        int start = inLine.IndexOf('=') + 1;
                        int stop = inLine.LastIndexOf(';') - start;
                        string temp = inLine.Substring(start, stop);
                        toPoints[3].Y = double.Parse(temp, System.Globalization.CultureInfo.InvariantCulture);
                    }

                    if (inLine.IndexOf("LRLon") > -1)
                    {
                        int start = inLine.IndexOf('=') + 1;
                        int stop = inLine.LastIndexOf(';') - start;
                        string temp = inLine.Substring(start, stop);
                        toPoints[2].X = double.Parse(temp, System.Globalization.CultureInfo.InvariantCulture);
                    }

                    if (inLine.IndexOf("LRLat") > -1)
                    {
                        int start = inLine.IndexOf('=') + 1;
                        int stop = inLine.LastIndexOf(';') - start;
                        string temp = inLine.Substring(start, stop);
                        toPoints[2].Y = double.Parse(temp, System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
                sr.Close();

                if (!SpatRefHelpers.IsEqualOrCannotTransform(SpatRefHelpers.GcsWgs84, destSpatialRef))
                {
                    var tr = SpatRefHelpers.GetReprojectionTransform(SpatRefHelpers.GcsWgs84, destSpatialRef);
                    for (int i = 0; i < 4; ++i)
                    {
                        toPoints[i] = tr.Transform(toPoints[i]);
                    }
                    tr.Dispose();
                }
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Collects lc values into yparam and pc values into xparam inside Direct_Location_Model,
        /// and into rev_yparam and rev_xparam inside Reverse_Location_Model. A seventh value in a
        /// block throws IndexOutOfRangeException. With no try, a missing file throws from
        /// StreamReader. Otherwise it always returns true.
        /// </summary>
        public static bool readDMAPTransformParameters(string dmapfile, out double[] xparam, out double[] yparam, out double[] rev_xparam, out double[] rev_yparam)
        {
            xparam = new double[6];
            yparam = new double[6];
            rev_xparam = new double[6];
            rev_yparam = new double[6];

            int index1 = 0, index2 = 0;

            bool readingNow = false, rev_readingNow = false;

            string inLine;
            // The path is every IMG in the upper-cased path replaced by DIM, as in
            // hasCopiedDMAPfile.
            StreamReader sr = new StreamReader(dmapfile.ToUpper().Replace("IMG", "DIM"));
            while ((inLine = sr.ReadLine()) != null)
            {
                // Tags are compared after Trim, so they must sit alone on their own lines apart
                // from surrounding whitespace.
                inLine = inLine.Trim();
                if (inLine == "<Direct_Location_Model>")
                {
                    readingNow = true;
                    // Both counters reset at each block start, so the direct and reverse arrays
                    // each fill from index 0.
                    index1 = 0; index2 = 0;
                }

                if (inLine == "</Direct_Location_Model>")
                {
                    readingNow = false;
                }

                if (inLine == "<Reverse_Location_Model>")
                {
                    rev_readingNow = true;
                    index1 = 0; index2 = 0;
                }

                if (inLine == "</Reverse_Location_Model>")
                {
                    rev_readingNow = false;
                }

                // This length check guards Substring(0, 4) against short lines, such as blank
                // ones.
                if (inLine.Length >= 4)
                {
                    if (readingNow && inLine.Substring(0, 4) == "<lc>")
                    {
                        // The text between the four-character opening tag and the last '<' is
                        // parsed, e.g. "<lc>1.5e-3</lc>" gives 1.5e-3.
                        double temp = double.Parse(inLine.AsSpan(4, inLine.LastIndexOf('<') - 4), System.Globalization.CultureInfo.InvariantCulture);
                        yparam[index2] = temp;
                        index2++;
                    }
                    if (readingNow && inLine.Substring(0, 4) == "<pc>")
                    {
                        double temp = double.Parse(inLine.AsSpan(4, inLine.LastIndexOf('<') - 4), System.Globalization.CultureInfo.InvariantCulture);
                        xparam[index1] = temp;
                        index1++;
                    }
                    if (rev_readingNow && inLine.Substring(0, 4) == "<lc>")
                    {
                        double temp = double.Parse(inLine.AsSpan(4, inLine.LastIndexOf('<') - 4), System.Globalization.CultureInfo.InvariantCulture);
                        rev_yparam[index2] = temp;
                        index2++;
                    }
                    if (rev_readingNow && inLine.Substring(0, 4) == "<pc>")
                    {
                        double temp = double.Parse(inLine.AsSpan(4, inLine.LastIndexOf('<') - 4), System.Globalization.CultureInfo.InvariantCulture);
                        rev_xparam[index1] = temp;
                        index1++;
                    }
                }

            }
            sr.Close();

            return true;
        }
    }
}
