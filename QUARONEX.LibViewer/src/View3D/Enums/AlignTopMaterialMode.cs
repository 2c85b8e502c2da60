using QUARONEX.LibViewer.View3D.Enums;

namespace QUARONEX.LibViewer.View3D.Enums
{
	public enum AlignTopMaterialMode
	{
		Off,
		AttributeValues,
		FirstSegment,
		FirstSegmentAndAttribute,
		/// <summary>The material of older projects is kept the right side up, placed from the polygon's origin.</summary>
		AlwaysAlignedTopOrigin,
		/// <summary>The material of older projects is kept the right side up, placed from the polygon's centre.</summary>
		AlwaysAlignedTopCentered,
		/// <summary>Older projects' name of <see cref="Off"/>.</summary>
		Original = Off
	}
}
