/*
 * Builds a height profile along a path, either from given (distance, height) points or by sampling
 * a DEM, and draws it as a polyline whose Y is the scaled height. The constructor measures the
 * path length, in meters where possible, and then fills ProfilePoints through SetProfileLine,
 * which CreateProfileLine also ends in. SetProfileLine works out ascent, descent, min, max, mean
 * and standard deviation and then calls setGeometry. Heights of double.MinValue mark missing data:
 * the statistics skip them and the geometry breaks there. The sub nodes are label nodes that show
 * these statistics.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace QUARONEX.LibViewer.Layer;

public partial class HeightProfileLayer : GraphicsElementLayer, ILayerWithSubLayers
{
	/// <summary>
	/// The X of each profile point is a distance along this path.
	/// </summary>
	public readonly QUARONEX.LibGo.Vector.DLine ProfilePath;
	public QUARONEX.LibGo.Vector.DVector2[] ProfilePoints { get; private set; }
	/// <summary>
	/// Set by SetProfileLine and shown as the sub node labels.
	/// </summary>
	private double totalAscent;
	private double totalDescent;
	private double minH;
	private double maxH;
	/// <summary>
	/// In meters when GetMetricMeasures succeeds, otherwise in the path's own units.
	/// </summary>
	private double length;
	private double mean;
	private double stddev;

	/// <summary>
	/// Added to each height in setGeometry before scaling.
	/// </summary>
	private double verticalOffset = 0;

	/// <summary>
	/// Path units per meter, so that plotted heights share the horizontal units: a path 2 units
	/// long that measures 2000 m gives 0.001, and 500 m then plots at 0.5.
	/// </summary>
	private double unitConversion = 1;
	private double exaggeration = 1;

	#region properties

	/// <summary>
	/// Null when Geometry is not a DPolyline.
	/// </summary>
	protected QUARONEX.LibGo.Vector.DPolyline Polyline
	{
		get
		{
			return Geometry as QUARONEX.LibGo.Vector.DPolyline;
		}
	}

	#endregion

	#region constructors and create geometry

	public HeightProfileLayer(QUARONEX.LibViewer.MapViewerManager main, string name,
		QUARONEX.LibGo.Vector.DLine profilePath, QUARONEX.LibGo.Data.Raster.IManagedRasterLevelsItem dem,
		double exaggeration)
		: this(main, name, profilePath, dem, null, exaggeration)
	{ }

	public HeightProfileLayer(QUARONEX.LibViewer.MapViewerManager main, string name,
		QUARONEX.LibGo.Vector.DLine profilePath, QUARONEX.LibGo.Vector.DVector2[] profilePoints,
		double exaggeration)
		: this(main, name, profilePath, null, profilePoints, exaggeration)
	{ }


	/// <summary>
	/// Given profilePoints take precedence over the DEM.
	/// </summary>
	private HeightProfileLayer(QUARONEX.LibViewer.MapViewerManager main, string name,
		QUARONEX.LibGo.Vector.DLine profilePath, QUARONEX.LibGo.Data.Raster.IManagedRasterLevelsItem dem,
		QUARONEX.LibGo.Vector.DVector2[] profilePoints,
		double exaggeration)
		: base(main, name, null, true)
	{
		this.exaggeration = exaggeration;
		this.ProfilePath = profilePath;
		double? lengthOrig, lengthMeters;
		// If this fails, length stays in path units and unitConversion stays 1.
		if (QUARONEX.LibGo.CoordinateSystems.SpatRefHelpers.GetMetricMeasures(ProfilePath, out lengthOrig, out lengthMeters, false))
		{
			this.length = lengthMeters.Value;
			unitConversion = ProfilePath.Length / length;
		}
		else
		{
			this.length = ProfilePath.Length;
		}

		if (profilePoints != null)
			SetProfileLine(profilePoints);
		else if (dem != null)
			CreateProfileLine(dem);

		this.symbology = QUARONEX.LibGo.Drawing.Vector.Symbology.GetDefaultLineSymbology("Symbol", QUARONEX.LibGo.Drawing.ColorHelpers.getRandomColor());

		ReCreateSubLayers();

		UpdateLayerIcon();
	}

	private void SetProfileLine(QUARONEX.LibGo.Vector.DVector2[] profilePoints)
	{
		this.ProfilePoints = profilePoints;

		// Starting at double.MinValue means the first valid height adds no ascent or descent.
		double previousElev = double.MinValue;

		this.minH = double.MaxValue;
		this.maxH = double.MinValue;
		totalAscent = 0;
		totalDescent = 0;
		double sum = 0;
		double sumsq = 0;
		long cnt = 0;
		foreach (QUARONEX.LibGo.Vector.DVector2 p in ProfilePoints)
		{
			double h = p.Y;
			if (p.Y != double.MinValue)
			{
				cnt++;
				sum += h;
				sumsq += h * h;

				if (h > maxH)
					maxH = h;
				if (h < minH)
					minH = h;

				// previousElev is also set for missing heights, so the first valid point after a
				// gap adds nothing: 100, gap, 130 gives an ascent of 0.
				if (previousElev != double.MinValue)
				{
					// Equal heights fall into the descent branch and add 0.
					if (h > previousElev)
						totalAscent += h - previousElev;
					else
						totalDescent += previousElev - h;
				}
			}
			previousElev = h;
		}
		this.mean = sum / cnt;
		// Population standard deviation as the mean of the squares minus the squared mean: heights
		// 10 and 20 give 250 − 225, so the result is 5.
		this.stddev = QUARONEX.LibGo.Helpers.MiscHelpers.SqrtSafe(sumsq / cnt - mean * mean);
		setGeometry();
	}

	/// <summary>
	/// Samples the DEM along ProfilePath at 512 even steps plus its vertices (as the map's
	/// GetProfileLine does): X is the distance along the path in its units, Y the height, or
	/// double.MinValue where the DEM has no data.
	/// </summary>
	private void CreateProfileLine(QUARONEX.LibGo.Data.Raster.IManagedRasterLevelsItem dem)
	{
		const int sampleCount = 512;
		var points = new List<QUARONEX.LibGo.Vector.DVector2>();
		using (var usage = dem.GetSharedUsage())
		{
			QUARONEX.LibGo.Data.Raster.DataRaster raster = usage.Resource.GetFullRaster();
			using (QUARONEX.LibGo.Data.Raster.IBandPixels bandPixels = raster[0].GetPixels())
			{
				double noData = raster[0].Info.DoubleNoDataValue;
				double distance = 0;
				ImmutableArray<QUARONEX.LibGo.Vector.DVector2> pathPoints = ProfilePath.Points;
				for (int i = 0; i < pathPoints.Length; i++)
				{
					int steps = 1;
					double segmentLength = 0;
					if (i > 0)
					{
						segmentLength = (pathPoints[i] - pathPoints[i - 1]).Length();
						// Each segment gets samples in proportion to its share of the path, with
						// at least 1: a 250-unit segment of a 1000-unit path gets ceil(512 × 0.25)
						// = 128.
						steps = Math.Max(1, (int)Math.Ceiling(sampleCount * segmentLength / ProfilePath.Length));
					}
					// For the first vertex, s starts at steps (1), so only the vertex itself is
					// sampled. Later segments start at s = 1, so a segment's start vertex, already
					// taken as the previous segment's end, is not sampled twice.
					for (int s = i > 0 ? 1 : steps; s <= steps; s++)
					{
						QUARONEX.LibGo.Vector.DVector2 p = i > 0 ? pathPoints[i - 1] + (pathPoints[i] - pathPoints[i - 1]) * ((double)s / steps) : pathPoints[i];
						// If the DEM has a BwTransform, it is applied before the point is mapped
						// to fractional pixel coordinates.
						if (dem.BwTransform != null)
							p = dem.BwTransform.Transform(p);
						p = raster.MapToDPixel(p);
						double h = bandPixels.GetBilinear(p.X, p.Y);
						// X is the distance of this sample along the path. A no-data or NaN value
						// becomes double.MinValue.
						points.Add(new QUARONEX.LibGo.Vector.DVector2(distance + segmentLength * s / steps, h == noData || double.IsNaN(h) ? double.MinValue : h));
					}
					distance += segmentLength;
				}
			}
		}
		SetProfileLine(points.ToArray());
	}

	[QUARONEX.LibGo.PropertyBag.Helpers.PropGridAttribute()]
	public double VerticalOffset
	{
		get { return verticalOffset; }
		set
		{
			verticalOffset = value;
			// The offset changes both the plotted heights and whether an offset label is shown.
			setGeometry();
			ReCreateSubLayers();
		}
	}

	/// <summary>
	/// Only the geometry depends on exaggeration, so the sub nodes are left as they are.
	/// </summary>
	public void SetExaggeration(double newExaggeration)
	{
		this.exaggeration = newExaggeration;
		setGeometry();
	}

	/// <summary>
	/// Splits the profile at missing heights into separate lines and drops runs of fewer than two
	/// points: 5, 6, gap, 7, gap, 8, 9 gives two lines, and the lone 7 is lost.
	/// </summary>
	private void setGeometry()
	{
		List<QUARONEX.LibGo.Vector.DLine> lines = new List<QUARONEX.LibGo.Vector.DLine>();
		List<QUARONEX.LibGo.Vector.DVector2> points = new List<QUARONEX.LibGo.Vector.DVector2>();
		foreach (QUARONEX.LibGo.Vector.DVector2 p in ProfilePoints)
		{
			// Leading missing heights don't trigger a split because nothing has been collected
			// yet.
			if (points.Count > 0 && p.Y == double.MinValue)
			{
				if (points.Count > 1)
				{
					lines.Add(new QUARONEX.LibGo.Vector.DLine(points.ToImmutableArray(), null));
				}
				points = new List<QUARONEX.LibGo.Vector.DVector2>();
			}
			if (p.Y != double.MinValue)
				points.Add(new QUARONEX.LibGo.Vector.DVector2(p.X, (p.Y + verticalOffset) * unitConversion * exaggeration));
		}

		if (points.Count > 1)
		{
			lines.Add(new QUARONEX.LibGo.Vector.DLine(points.ToImmutableArray(), null));
		}

		Geometry = QUARONEX.LibGo.Vector.DPolyline.Create(lines.ToImmutableArray());
	}

	#endregion

	public void ReCreateSubLayers()
	{
		Main.ReCreateSubLayersFor(this);
	}

	void ILayerWithSubLayers.ReCreateSubLayersInternal()
	{
		// The finally block makes sure EndTreeUpdate runs even if building the nodes throws.
		Main.BeginTreeUpdate();
		try
		{
			// The old sub nodes are taken out of the selection before they are cleared.
			foreach (BaseLayer b in SubNodes)
				Main.LayerSelection.SelectedLayers.Remove(b);
			ClearSubNodes();
			// The "0.#" format shows at most one decimal.
			SubNodes.Add(new SimpleLabelNode(Main, ResLibViewerStrings.Length + ": " + length.ToString("0.#")));
			SubNodes.Add(new SimpleLabelNode(Main, "Min: " + minH.ToString("0.#")));
			SubNodes.Add(new SimpleLabelNode(Main, "Max: " + maxH.ToString("0.#")));
			SubNodes.Add(new SimpleLabelNode(Main, ResLibViewerStrings.Mean + ": " + mean.ToString("0.#")));
			SubNodes.Add(new SimpleLabelNode(Main, ResLibViewerStrings.StdDev + ": " + stddev.ToString("0.#")));
			if (verticalOffset != 0)
				SubNodes.Add(new SimpleLabelNode(Main, ResLibViewerStrings.Vertical_Offset + ": " + verticalOffset.ToString("0.#")));
		}
		finally
		{
			Main.EndTreeUpdate();
		}
	}

	public override void UpdateLayerIcon()
	{
		System.Drawing.Bitmap bmp = symbology.GetPolylineIcon(QUARONEX.LibGo.Drawing.Vector.SymbolCacheInstance.DefaultSymbolCacheInstance);

		AddOverlayIcon(bmp);

		NodeIcon = new QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing.ImageIconDrawer(bmp, QUARONEX.LibGo.Drawing.Vector.Symbology.GetDefaultIconSize());
	}

	public override void DrawFgGraphics(QUARONEX.LibViewer.Helpers.ILayerCheckStateProvider nodeStates, QUARONEX.LibGo.Drawing.Vector.DrawMapInfo mapInfo, QUARONEX.LibViewer.Rendering.Renderer renderer)
	{
		try
		{
			// Draws only when the layer is checked. Any exception goes to OnDrawException instead
			// of propagating.
			if (Polyline != null && nodeStates.IsChecked(this))
			{
				renderer.DrawGeometry(Polyline, mapInfo, symbology, 1f);
				if (symbology.ShowLabel)
				{
					foreach (QUARONEX.LibGo.Vector.DVector2 p in Polyline.LabelPoints)
						renderer.DrawLabel(GetReplacedText(), mapInfo.MapToPixelX(p.X), mapInfo.MapToPixelY(p.Y), mapInfo, symbology, 1f);
				}
			}
		}
		catch (Exception e)
		{
			OnDrawException(e);
		}
	}

	public override void DrawSelections(QUARONEX.LibViewer.Helpers.ILayerCheckStateProvider nodeStates, QUARONEX.LibGo.Drawing.Vector.DrawMapInfo mapInfo, QUARONEX.LibViewer.Rendering.Renderer renderer)
	{
		try
		{
			if (Polyline != null && base.IsSelected && nodeStates.IsChecked(this))
				renderer.DrawGeometry(Polyline, mapInfo, Main.ViewingSettings.SelectedSymbology, 1f);
		}
		catch (Exception e)
		{
			OnDrawException(e);
		}
	}

	public override QUARONEX.LibGo.Vector.Extent GetMapExtent(QUARONEX.LibViewer.Helpers.ILayerCheckStateProvider nodeStates)
	{
		// A null nodeStates counts as checked.
		if (nodeStates == null || nodeStates.IsChecked(this))
		{
			if (Polyline != null)
				return Polyline.Extent;
		}
		return QUARONEX.LibGo.Vector.Extent.Empty;
	}

	public override QUARONEX.LibGo.Drawing.Vector.SymbologyPropertyType SymbPropType
	{
		get { return QUARONEX.LibGo.Drawing.Vector.SymbologyPropertyType.ALine; }
	}

	public override bool AllowKmlExport
	{
		get
		{
			return false;
		}
	}

	public override bool AllowGpkgShapeExport
	{
		get
		{
			return false;
		}
	}

	protected override string ExportKmlStyle(QUARONEX.LibViewer.Helpers.KmlExport kmlExport)
	{
		throw new NotSupportedException();
	}
}
