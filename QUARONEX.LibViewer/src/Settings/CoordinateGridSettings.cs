/*
 * Defines the coordinate grid's editable options (spatial reference, step sizes, tick and label
 * layout) and decides which of them a property grid shows. Changing the spatial reference choice
 * or string turns automatic step size back on. Switching automatic step size off seeds the steps
 * through the virtual setDefaultStepSize. UpdatePropertyVisibility shows or hides named entries of
 * a property bag based on the current options, a grid flag and the map's spatial reference.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Vector;
using System;
using System.ComponentModel;
using System.Drawing;

namespace QUARONEX.LibViewer.Settings;

public abstract class CoordinateGridSettings
{
	public const string CategoryKeyCoordinateGrid = "CoordinateGrid";

	#region fields and props
	protected string? spatialReferenceString;
	/// <summary>
	/// Kept in step with spatialReferenceString by the setters of both SpatialReferenceString and
	/// SpatRef.
	/// </summary>
	protected ISpatRef? spatRef;
	[PropGrid]
	[Category(CategoryKeyCoordinateGrid)]
	public bool UseMapSpatialReference
	{
		get
		{
			return useMapSpatialReference;
		}
		// Any assignment, even of the same value, switches automatic step size back on.
		set
		{
			useMapSpatialReference = value;
			this.automaticStepSize = true;
		}
	}
	protected bool useMapSpatialReference = true;
	[PropGrid]
	[Category(CategoryKeyCoordinateGrid)]
	[Editor(typeof(UITypeEditors.SpatialReferenceSelectorTypeEditor), typeof(global::System.Drawing.Design.UITypeEditor))]
	public string? SpatialReferenceString
	{
		get
		{
			return spatialReferenceString;
		}
		// Parses the WKT into spatRef before storing the string, then re-enables automatic step
		// size.
		set
		{
			spatRef = SpatRefHelpers.CreateFromWkt(value, true);
			spatialReferenceString = value;
			this.automaticStepSize = true;
		}
	}
	[PropGrid]
	[Category(CategoryKeyCoordinateGrid)]
	public bool AutomaticStepSize
	{
		get
		{
			return automaticStepSize;
		}
		// Defaults are computed only on a true-to-false change, so manual steps start from a
		// computed value; a false-to-false assignment keeps the user's values.
		set
		{
			if (automaticStepSize && !value) { setDefaultStepSize(); }
			automaticStepSize = value;
		}
	}
	protected bool automaticStepSize = true;
	protected virtual void setDefaultStepSize()
	{
		stepSizeX = stepSizeY = 100000.0;
	}
	public static double GetGridStepSize(Extent extent)
	{
		return GetGridStepSize(Math.Min(extent.Width, extent.Height));
	}
	/// <summary>
	/// Largest power of ten not above length: 3500 gives log10 3.54, floor 3, result 1000; 0.05
	/// gives -1.3, floor -2, result 0.01.
	/// </summary>
	public static double GetGridStepSize(double length)
	{
		var p = (int)Math.Floor(Math.Log10(length));
		return Math.Pow(10.0, p);
	}
	[PropGrid]
	[Category(CategoryKeyCoordinateGrid)]
	public double StepSizeX
	{
		get
		{
			return stepSizeX;
		}
		// Non-positive values are ignored and the previous step is kept; StepSizeY and TickSize
		// behave the same way.
		set
		{
			if (value > 0.0)
			{
				stepSizeX = value;
			}
		}
	}
	protected double stepSizeX = 100000.0;
	[PropGrid]
	[Category(CategoryKeyCoordinateGrid)]
	public double StepSizeY
	{
		get
		{
			return stepSizeY;
		}
		set
		{
			if (value > 0.0)
			{
				stepSizeY = value;
			}
		}
	}
	protected double stepSizeY = 100000.0;
	[PropGrid]
	[Category("Symbology")]
	public bool VerticalLabeling
	{
		get
		{
			return verticalLabeling;
		}
		set
		{
			verticalLabeling = value;
		}
	}
	protected bool verticalLabeling = true;

	[PropGrid]
	[Category("Symbology")]
	public LabelsOnXAxisMode LabelsOnXAxis { get; set; }
	[PropGrid]
	[Category("Symbology")]
	public LabelsOnYAxisMode LabelsOnYAxis { get; set; }
	[PropGrid]
	[Category("Symbology")]
	public GridMode GridMode {get;set; }
	[Obsolete("Fallback for 1.8.0-alpha16")]
	[PropGrid]
	[Category("Symbology")]
	[NotExportable][Browsable(false)]
	public bool Ticks
	{
		get => false;
		set => GridMode = value ? GridMode.Ticks : GridMode.Lines;
	}
	[PropGrid]
	[Category("Symbology")]
	public float TickSize
	{
		get
		{
			return tickSize;
		}
		set
		{
			if (value > 0.0)
			{
				tickSize = value;
			}
		}
	}
	protected float tickSize = 11f;

	[PropGrid]
	[Category("Symbology")]
	public GeographicCoordinateDisplayFormat CoordinateDisplayFormat { get; set; }

	public readonly Symbology Symbology;
	public ISpatRef? SpatRef
	{
		get
		{
			return spatRef;
		}
		// Also rewrites the string from the object's WKT, and null clears both; unlike the string
		// setter, it leaves automatic step size unchanged.
		set
		{
			spatRef = value;
			spatialReferenceString = spatRef?.GetSpatRefWkt();
		}
	}
	#endregion fields and props
	#region contructors
	protected CoordinateGridSettings()
	{
		Symbology = Symbology.GetDefaultLineSymbology(ResLibViewerStrings.Line, Color.FromArgb(50, 50, 50), 1.0f);
	}
	#endregion contructors
	#region functions
	/// <summary>
	/// Does nothing when propBag is null. Entries are looked up by property-name strings of this
	/// class and of the line symbology, so renaming a property means updating these strings.
	/// </summary>
	public void UpdatePropertyVisibility(PropBag propBag, bool showGrid, bool allowCustomSpatRef, ISpatRef? mapSpatRef)
	{
		if ((propBag != null) && (Symbology != null))
		{
			propBag.SuspendPropBagChanges();
			try
			{
				SymbologyPropertyBagHelpers.UpdatePropertyVisibility(propBag, Symbology, SymbologyPropertyType.Line, false);
				propBag["LinePen"].Browsable = showGrid;
				propBag["ShowLabel"].Browsable = showGrid;
				propBag["Labeling"].Browsable = showGrid && Symbology.ShowLabel;
				propBag["Transparency"].Browsable = false;
				propBag["SymbolScale"].Browsable = false;
				propBag["GridMode"].Browsable = showGrid;
				// Tick size is shown for every grid mode except Lines.
				propBag["TickSize"].Browsable = showGrid && (GridMode != GridMode.Lines);
				propBag["UseMapSpatialReference"].Browsable = showGrid && allowCustomSpatRef;
				propBag["SpatialReferenceString"].Browsable = showGrid && allowCustomSpatRef && !useMapSpatialReference;
				propBag["AutomaticStepSize"].Browsable = showGrid;
				propBag["StepSizeX"].Browsable = propBag["StepSizeY"].Browsable = showGrid && !automaticStepSize;
				// The display format is shown only when labels are on and the spatial reference in
				// effect, the map's or the grid's own, is geographic.
				propBag["CoordinateDisplayFormat"].Browsable = showGrid && Symbology.ShowLabel && ((useMapSpatialReference && mapSpatRef != null && mapSpatRef.IsGeographic()) || (!useMapSpatialReference && SpatRef != null && SpatRef.IsGeographic()));
				propBag["VerticalLabeling"].Browsable = showGrid && Symbology.ShowLabel;
				propBag["LabelsOnXAxis"].Browsable = propBag["LabelsOnYAxis"].Browsable = showGrid && Symbology.ShowLabel;
			}
			finally
			{
				propBag.ResumePropBagChanges();
			}
		}
	}
	#endregion functions
}
