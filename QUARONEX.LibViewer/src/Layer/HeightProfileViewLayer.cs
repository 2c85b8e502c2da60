/*
 * Draws the background of a profile view: horizontal grid lines at round height values with labels
 * at both edges, then vertical dashed red lines at each path vertex's distance, and finally the
 * base layer's background. Map Y is taken as height × Exaggeration × UnitConversion from the
 * MultiProfileSettings, which must be set through SetMultiProfileSettings before drawing. XML
 * import applies the properties to the manager's existing root layer.
 */
using System;

namespace QUARONEX.LibViewer.Layer;

public class HeightProfileViewLayer : RootLayer
{
    /// <summary>
    /// Cumulative distance of each vertex along the path, starting at 0: points (0,0), (3,4),
    /// (3,10) give 0, 5, 11.
    /// </summary>
    private double[] vertXs;
    private QUARONEX.LibGo.Vector.DLine profilePath;
    private QUARONEX.LibViewer.Settings.MultiProfileSettings multiProfileSettings;
    private QUARONEX.LibGo.Drawing.Vector.Symbology vertexSymbology;

    /// <summary>
    /// The vertex lines stand at the distance of each vertex of the profile path along it, drawn
    /// red and dashed as in the single profile.
    /// </summary>
    public HeightProfileViewLayer(MapViewerManager main, string name, QUARONEX.LibGo.Vector.DLine profilePath) : base(main, name)
    {
        this.profilePath = profilePath;
        var points = profilePath.Points;
        vertXs = new double[points.Length];
        for (int i = 1; i < points.Length; i++)
            vertXs[i] = vertXs[i - 1] + (points[i] - points[i - 1]).Length();
        vertexSymbology = new QUARONEX.LibGo.Drawing.Vector.Symbology()
        {
            LinePen = QUARONEX.LibGo.Drawing.Vector.MultiPen.Create("Simple Red Dashed", null,
                QUARONEX.LibGo.Drawing.Vector.SimpleSinglePen.Create(System.Drawing.Color.Red, 1f, [3, 2]))
        };
    }

    /// <summary>
    /// DrawBgGraphics reads these settings without a null check.
    /// </summary>
    public void SetMultiProfileSettings(QUARONEX.LibViewer.Settings.MultiProfileSettings multiProfileSettings)
    {
        this.multiProfileSettings = multiProfileSettings;
    }

    #region draw

    public override void DrawBgGraphics(QUARONEX.LibViewer.Helpers.ILayerCheckStateProvider nodeStates, QUARONEX.LibGo.Drawing.Vector.DrawMapInfo mapInfo, QUARONEX.LibViewer.Rendering.Renderer renderer)
    {
        QUARONEX.LibGo.Vector.Extent e = mapInfo.FullExtent;
        // Turns the visible map Y range back into heights by dividing out exaggeration and unit
        // conversion.
        double yMin = e.Min.Y / multiProfileSettings.Exaggeration / multiProfileSettings.UnitConversion;
        double yMax = e.Max.Y / multiProfileSettings.Exaggeration / multiProfileSettings.UnitConversion;

        double stepSize = multiProfileSettings.StepSize;
        if (multiProfileSettings.AutomaticStepSize)
        {
            // The automatic step is the largest power of ten not above the visible height range:
            // the range 120 to 870 is 750, whose log10 is about 2.87, giving a step of 100.
            int units = (int)Math.Floor(Math.Log10(yMax - yMin));
            stepSize = Math.Pow(10, units);
        }

        // Truncates toward zero to a multiple of the step, then moves up one step if that lies
        // below yMin: yMin 120 with step 100 gives 100, then 200, while yMin −150 gives −100,
        // which is kept.
        double firstValue = (int)(yMin / stepSize) * stepSize;
        if (firstValue < yMin)
            firstValue += stepSize;

        double y = firstValue;
        while (y < yMax)
        {
            QUARONEX.LibGo.Vector.DVector2 p1 = new QUARONEX.LibGo.Vector.DVector2(
                e.Min.X,
                mapInfo.PixelToMapY(mapInfo.MapToPixelY(y * multiProfileSettings.Exaggeration * multiProfileSettings.UnitConversion)));
            QUARONEX.LibGo.Vector.DVector2 p2 = new QUARONEX.LibGo.Vector.DVector2(
                e.Max.X,
                mapInfo.PixelToMapY(mapInfo.MapToPixelY(y * multiProfileSettings.Exaggeration * multiProfileSettings.UnitConversion)));
            QUARONEX.LibGo.Vector.DLine l = new QUARONEX.LibGo.Vector.DLine(System.Collections.Immutable.ImmutableArray.Create(p1, p2), null);
            // Labels show the height value with an "m" suffix.
            string text = y + "m";

            renderer.DrawGeometry(l, mapInfo, multiProfileSettings.Symbology, 1f);
            if (multiProfileSettings.Symbology.ShowLabel)
            {
                // The left label sits 1 pixel inside the left edge and the right label 3 pixels
                // inside the right edge, both just above the line.
                renderer.DrawLabel(text,
                    (float)mapInfo.MapToDPixelX(p1.X) + 1,
                    (float)mapInfo.MapToDPixelY(p1.Y),
                    mapInfo, multiProfileSettings.Symbology, System.Drawing.ContentAlignment.BottomLeft, 1f);
                renderer.DrawLabel(text,
                    (float)mapInfo.MapToDPixelX(p2.X) - 3,
                    (float)mapInfo.MapToDPixelY(p2.Y),
                    mapInfo, multiProfileSettings.Symbology, System.Drawing.ContentAlignment.BottomRight, 1f);
            }

            y += stepSize;
        }

        if (multiProfileSettings.ShowVertices)
        {
            // Each vertex line spans the full visible height at the vertex's distance.
            foreach (double x1 in vertXs)
            {
                double x = mapInfo.PixelToMapX(mapInfo.MapToPixelX(x1));
                QUARONEX.LibGo.Vector.DVector2 p1 = new QUARONEX.LibGo.Vector.DVector2(x, e.Max.Y);
                QUARONEX.LibGo.Vector.DVector2 p2 = new QUARONEX.LibGo.Vector.DVector2(x, e.Min.Y);
                QUARONEX.LibGo.Vector.DLine l = new QUARONEX.LibGo.Vector.DLine(System.Collections.Immutable.ImmutableArray.Create(p1, p2), null);

                renderer.DrawGeometry(l, mapInfo, vertexSymbology, 1f);
            }
        }

        base.DrawBgGraphics(nodeStates, mapInfo, renderer);
    }

    #endregion

    /// <summary>
    /// No new layer is created: the XML properties go onto the existing root layer, which is
    /// returned.
    /// </summary>
    public static BaseLayer ImportLayerFromXml(QUARONEX.LibViewer.Helpers.LayerExportImportSettings importSettings,
        System.Xml.XmlNode xmlNode, QUARONEX.LibGo.Xml.ImportErrorLogger errorLogger)
    {
        importSettings.Main.RootLayer.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
        return importSettings.Main.RootLayer;
    }
}
