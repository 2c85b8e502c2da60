/*
 * Represents one camera keyframe of a flight: a position, a height that drives the position's Z,
 * pitch and yaw, and a choice between two field-of-view values, each clamped to its own range.
 * Static helpers build a point from look and right vectors, write an array of points to XML and
 * read it back, and resolve Z against the manager's DEM layers for points flagged AboveGround.
 * Further helpers spread times along the path by scaled distance, so the flight keeps one speed.
 * Times are derived from Position, so they reflect whatever Z holds when they are computed.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace QUARONEX.LibViewer.Helpers;

public class FlightPoint
{
    /// <summary>
    /// Z is overwritten by the Height setter and by SetHeightsAboveGround, so it is the resolved
    /// height rather than the stored one.
    /// </summary>
    public DVector3 Position;
    /// <summary>
    /// Flight height: an offset over the terrain when AboveGround is set, otherwise the absolute Z,
    /// as SetHeightsAboveGround applies it.
    /// </summary>
    private double height = 0;
    private double fieldOfView = 45.0;
    /// <summary>
    /// Field initialisers bypass the property setters, so these defaults are not clamped.
    /// </summary>
    private double pixelFieldOfView = ViewSettings.DefaultPixelFieldOfView;

    public FlightPoint()
    {
    }


    public static float DefaultFlightTime = 30;
        
    /// <summary>
    /// Height is taken from wpos.Z and AboveGround is false, so the given Z stays absolute; both
    /// field-of-view arguments still pass through their setters' clamps.
    /// </summary>
    public static FlightPoint CreateFlightPoint(double time, DVector3 wpos, DVector3 vLook, DVector3 vRight, bool usePixelFieldOfView, double fieldOfView, double pixelFieldOfView)
    {
        double pitch, yaw;
        GetPitchYaw(vLook, vRight, out pitch, out yaw);
        FlightPoint fp = new FlightPoint();
        
        fp.Time = time;
        fp.Position = wpos;
        fp.Height = wpos.Z;
        fp.AboveGround = false;
        fp.Pitch = pitch;
        fp.Yaw = yaw;

        fp.UsePixelFieldOfView = usePixelFieldOfView;
        fp.FieldOfView = fieldOfView;
        fp.PixelFieldOfView = pixelFieldOfView;
        return fp;
    }

    public static void GetPitchYaw(DVector3 vLook, DVector3 vRight, out double pitch, out double yaw) 
    {
        double yaw0;
        // The look vector is negated before conversion, and the first angle it yields is
        // discarded.
        GeometryHelpers.VectorToAngles2(-vLook, vRight, out yaw0, out pitch, out yaw);
    }
    public double Time { get; set; }

    public double PositionX
    {
        get => Position.X;
        set => Position.X = value;
    }
    public double PositionY
    {
        get => Position.Y;
        set => Position.Y = value;
    }
    /// <summary>
    /// The setter keeps Position.Z equal to the height, which is only right for absolute points;
    /// AboveGround points get their Z corrected later by SetHeightsAboveGround.
    /// </summary>
    public double Height
    {
        get => height;
        set
        {
            height = value;
            Position.Z = value;
        }
    }
    public bool AboveGround { get; set; }

    public double Pitch { get; set; }

    public double Yaw { get; set; }

    public bool UsePixelFieldOfView { get; set; }

    /// <summary>
    /// Reads and writes whichever field of view is active, using the same clamps: with
    /// UsePixelFieldOfView true, setting 5 stores 1 in PixelFieldOfView.
    /// </summary>
    public double UsedFieldOfView
    {
        get => UsePixelFieldOfView ? this.PixelFieldOfView : FieldOfView;
        set
        {
            if (UsePixelFieldOfView)
                this. PixelFieldOfView = value;
            else
                FieldOfView = value;
        }
    }

    public double FieldOfView
    {
        get => fieldOfView;
        // For example, 150 becomes 120 and 0 becomes 0.001.
        set => fieldOfView = value.Clamp(0.001, 120);
    }

    public double PixelFieldOfView
    {
        get => pixelFieldOfView;
        // For example, 2 becomes 1.
        set => pixelFieldOfView = value.Clamp(0.00001, 1);
    }

    /// <summary>
    /// The three flags become attributes of one FlightPoints element, and each point becomes a
    /// child element. Height is written apart from Position so that an import can restore the
    /// offset as well as the resolved Z.
    /// </summary>
    public static void ExportFlightPoints(ExportImportSettings exportSettings, XmlDocument XmlDoc, XmlNode node, FlightPoint[] flightPoints, bool linearInterpolation, bool absoluteYaw, bool absolutePitch)
    {
        var exportNode = XmlDoc.CreateElement("FlightPoints");
        XmlHelper.exportAttribute(exportSettings, XmlDoc, exportNode, "LinearInterpolation", linearInterpolation);
        XmlHelper.exportAttribute(exportSettings, XmlDoc, exportNode, "AbsoluteYaw", absoluteYaw);
        XmlHelper.exportAttribute(exportSettings, XmlDoc, exportNode, "AbsolutePitch", absolutePitch);
        foreach (var flightPoint in flightPoints)
        {
            var ppNode = XmlDoc.CreateElement("FlightPoint");
            XmlHelper.exportValue(exportSettings, XmlDoc, ppNode, "Time", flightPoint.Time);
            XmlHelper.exportDVec3(exportSettings, XmlDoc, ppNode, "Position", flightPoint.Position);
            XmlHelper.exportValue(exportSettings, XmlDoc, ppNode, "Height", flightPoint.Height);
            XmlHelper.exportValue(exportSettings, XmlDoc, ppNode, "AboveGround", flightPoint.AboveGround);
            XmlHelper.exportValue(exportSettings, XmlDoc, ppNode, "Yaw", flightPoint.Yaw);
            XmlHelper.exportValue(exportSettings, XmlDoc, ppNode, "Pitch", flightPoint.Pitch);
            XmlHelper.exportValue(exportSettings, XmlDoc, ppNode, "UsePixelFieldOfView", flightPoint.UsePixelFieldOfView);
            XmlHelper.exportValue(exportSettings, XmlDoc, ppNode, "FieldOfView", flightPoint.FieldOfView);
            XmlHelper.exportValue(exportSettings, XmlDoc, ppNode, "PixelFieldOfView", flightPoint.PixelFieldOfView);
            exportNode.AppendChild(ppNode);
        }

        node.AppendChild(exportNode);
    }
    public static FlightPoint[] ImportFlightPoints(LayerExportImportSettings importSettings, XmlNode node, ImportErrorLogger errorLogger, out bool linearInterpolation, out bool absoluteYaw, out bool absolutePitch, out bool isMissingTimes)
    {
        var flightPoints = new List<FlightPoint>();
                    
        var importNode = node.SelectSingleNode("FlightPoints");

        linearInterpolation = false;
        // The flags are optional and stay false when their attributes are absent.
        XmlHelper.importOptionalAttribute<bool>(importSettings, importNode, "LinearInterpolation", ref linearInterpolation, errorLogger);
        absolutePitch = absoluteYaw = false;
        XmlHelper.importOptionalAttribute<bool>(importSettings, importNode, "AbsoluteYaw", ref absoluteYaw, errorLogger);
        XmlHelper.importOptionalAttribute<bool>(importSettings, importNode, "AbsolutePitch", ref absolutePitch, errorLogger);

         
        // Set to true if any point lacks a Time, so the caller can tell that those zero times need
        // recomputing.
        isMissingTimes = false;

        foreach(XmlNode n in importNode.SelectNodes("FlightPoint"))
        {
            // Try load the time, either because it's missing in the file, or because this is an older file, default to 0
            var flightPoint = new FlightPoint();
            double time = 0;
            if (XmlHelper.importOptionalValue(importSettings, n, "Time", ref time, errorLogger))
            {
                flightPoint.Time = time;
            } 
            else
            {
                isMissingTimes = true;
            }
                                
            flightPoint.Position = XmlHelper.importDVec3(importSettings, n, "Position", errorLogger);
            // Files without Height fall back to the stored Z. The private field is set directly,
            // so Position.Z keeps its exported value instead of being replaced by an above-ground
            // offset.
            double height = flightPoint.Position.Z;
            XmlHelper.importOptionalValue(importSettings, n, "Height", ref height, errorLogger);
            flightPoint.height = height;
            bool aboveGround = false;

                        
            // AboveGround, Yaw and Pitch are read with importValue, unlike Height and the
            // field-of-view values, which use the optional form.
            XmlHelper.importValue(importSettings, n, "AboveGround", ref aboveGround, errorLogger);
            flightPoint.AboveGround = aboveGround;

            double yaw = 0;
            XmlHelper.importValue(importSettings, n, "Yaw", ref yaw, errorLogger);
            flightPoint.Yaw = yaw;

            double pitch = 0;
            XmlHelper.importValue(importSettings, n, "Pitch", ref pitch, errorLogger);
            flightPoint.Pitch = pitch;

            bool usePixelFieldOfView = false;
            XmlHelper.importOptionalValue(importSettings, n, "UsePixelFieldOfView", ref usePixelFieldOfView, errorLogger);
            flightPoint.UsePixelFieldOfView = usePixelFieldOfView;

            // These defaults match the field initialisers; the setters below still clamp whatever
            // the file supplies.
            double fieldOfView = 45;
            XmlHelper.importOptionalValue(importSettings, n, "FieldOfView", ref fieldOfView, errorLogger);
            flightPoint.FieldOfView = fieldOfView;

            double PixelFieldOfView = ViewSettings.DefaultPixelFieldOfView;
            XmlHelper.importOptionalValue(importSettings, n, "PixelFieldOfView", ref PixelFieldOfView, errorLogger);
            flightPoint.PixelFieldOfView = PixelFieldOfView;

            flightPoints.Add(flightPoint);
        }

        return flightPoints.ToArray();
    }

    public static void SetHeightsAboveGround(MapViewerManager main, FlightPoint[] flightPoints)
    {
        // The lock spans copying the DEM list and reading its rasters, and the finally block
        // releases it even if a raster read throws.
        main.EnterLock();
        try
        {
            var demLayers = new List<RasterLayer>(main.DemLayers);
            for (int i = 0; i < flightPoints.Length; i++)
            {
                var fp = flightPoints[i];
                if (fp.AboveGround)
                {
                    // The first DEM in DemLayers order that contains the point and returns a value
                    // other than no-data wins, so that order sets the priority among overlapping
                    // layers.
                    var pos = fp.Position.getVec2();
                    foreach (var dem in demLayers)
                    {
                        if (dem.GetMapExtent().isPointInside(ref pos))
                        {
                            var tpos = pos;
                            // The extent test uses the map position, while the pixel lookup uses
                            // the position mapped through BwTransform when one is set.
                            if (dem.BwTransform != null)
                                tpos = dem.BwTransform.Transform(pos);
                            using (var pixels = dem.RasterLevels.GetFullRaster()[0].GetPixels())
                            {
                                // The bilinear sample is rounded to three decimals: terrain
                                // 412.3456 with Height 50 gives Z = 462.346.
                                var h = Math.Round(pixels.GetBilinear(dem.RasterLevels.FullRasterInfo.MapToDPixelX(tpos.X), dem.RasterLevels.FullRasterInfo.MapToDPixelY(tpos.Y)), 3);
                                if (h != dem.RasterLevels.FullRasterInfo.DoubleNoDataValue)
                                {
                                    fp.Position.Z = fp.Height + h;
                                    break;
                                }
                            }
                        }
                    }
                    // If no DEM covers the point, or every covering DEM gives no-data, Z keeps its
                    // previous value instead of falling back to Height.
                    continue;
                }
                
                // Points that are not AboveGround take Height as their absolute Z.
                fp.Position.Z = fp.Height;
            }
        }
        finally
        {
            main.ExitLock();
        }
    }

    /// <summary>
    /// The length of the flight path through the points, each axis multiplied by its factor of
    /// <paramref name="distScale" />.
    /// </summary>
    public static double GetTotalLength(FlightPoint[] flightPoints, DVector3 distScale)
    {
        double length = 0;
        // Sums the scaled segment lengths. For (0,0,0), (3,4,0) and (3,4,12) with scale (1,1,1)
        // the total is 5 + 12 = 17; with fewer than two points it is 0.
        for (int i = 1; i < flightPoints.Length; i++)
            length += ((flightPoints[i].Position - flightPoints[i - 1].Position) * distScale).Length();
        return length;
    }

    /// <summary>
    /// Spreads <paramref name="totalTime" /> over the points in proportion to the scaled distance
    /// flown, so the flight keeps one speed; the first point gets time 0.
    /// </summary>
    public static void ComputeTimes(FlightPoint[] flightPoints, DVector3 distScale, double totalTime)
    {
        double totalLength = GetTotalLength(flightPoints, distScale);
        double length = 0;
        // The length is accumulated the same way GetTotalLength computes it. With the 17-long path
        // above and totalTime 34, the times are 0, 10 and 34.
        for (int i = 0; i < flightPoints.Length; i++)
        {
            if (i > 0)
                length += ((flightPoints[i].Position - flightPoints[i - 1].Position) * distScale).Length();
            // Points that do not move (zero total length) are spread evenly over the time.
            flightPoints[i].Time = totalLength > 0 ? totalTime * length / totalLength
                : flightPoints.Length > 1 ? totalTime * i / (flightPoints.Length - 1) : 0;
        }
    }

    /// <summary>
    /// Sets the times so the flight runs at <paramref name="speed" /> (scaled length per second).
    /// </summary>
    public static void SetConstantSpeed(FlightPoint[] flightPoints, DVector3 distScale, double speed)
    {
        // The total time is length divided by speed: a length of 17 at speed 2 gives 8.5, so the
        // times are 0, 2.5 and 8.5.
        ComputeTimes(flightPoints, distScale, GetTotalLength(flightPoints, distScale) / speed);
    }
}
