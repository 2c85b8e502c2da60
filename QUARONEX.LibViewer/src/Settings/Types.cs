/*
 * Declares the enums for viewer settings: coordinate and grid display, axis labels, location
 * source, selection handling around sketch, cut and explode, and the opening projects tab.
 */
using System.Windows.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Settings {
	/// <summary>
	/// Numbered from MapUnit = 0 upward, so Custom is 5; inserting a member renumbers every later
	/// one.
	/// </summary>
	public enum CoordinateDisplayFormat {
		MapUnit = 0,
		DecimalDegree,
		DegreeMinute,
		DegreeMinuteSecond,
		MGRS,
		Custom
	}

	public enum GeographicCoordinateDisplayFormat {
		DecimalDegree,
		DegreeMinute,
		DegreeMinuteSecond
	}

	public enum GridMode {
		Lines,
		Ticks,
		OnEdge
	}

	public enum LabelsOnXAxisMode {
		Both,
		Top,
		Bottom,
	}

	public enum LabelsOnYAxisMode {
		Both,
		Left,
		Right,
	}

	public enum LocationProviderType {
		ComPort,
		WindowsLocation
	}

	public enum ClearSelectionBeforeSketch {
		EditedLayer,
		AllLayers,
		None
	}

	public enum SelectionAfterCut {
		KeepAll,
		Smallest,
		Biggest,
		None
	}

	public enum SelectionAfterExplodeDissolveRemoveInnerRings {
		KeepAll,
		OnlyChanged,
	}

	public enum OpenProjectsTab {
		Recent,
		Local,
		Central,
		Templates,
	}
}
