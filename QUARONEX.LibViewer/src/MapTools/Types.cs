/*
 * Declares the sketch tool modes, snapping options tied to modifier keys, and a georeferencing
 * form contract for selecting points and updating its transformation.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Settings;
using System;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapTools {
	/// <summary>
	/// The values are powers of two, so modes combine: CreateNew | AddTo is 3.
	/// </summary>
	[Flags]
	public enum SketchToolMode {
		Disabled = 0,
		CreateNew = 1,
		AddTo = 2,
		CutFrom = 4,
	}

	public enum SnappingOption {
		Never,
		Always,
		OnlyWhenShiftPressed,
		OnlyWhenAltPressed,
		OnlyWhenControlPressed,
	}

	public interface IGeoReferencingForm {
		void SetSelectedPoint(int index);
		int GetSelectedPoint();

		void SetSelectedFileCoordinate(DVector2 mapPos);

		void UpdateTransformation();

		CustomTransformationSettings CustomTransformationSettings { get; }
	}
}
