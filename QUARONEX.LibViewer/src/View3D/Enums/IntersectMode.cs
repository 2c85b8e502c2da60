using System;
using QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables;
using QUARONEX.LibViewer.View3D.Enums;

namespace QUARONEX.LibViewer.View3D.Enums
{
	[Flags]
	public enum IntersectMode
	{
		/// <summary>
		/// Bit 0 is never assigned; Approx starts at 1 &lt;&lt; 1.
		/// </summary>
		Normal = 0,
		Approx = 1 << 1,	// ignore "powerline" checks etc
		Labels = 1 << 2,	// also useful for simple-point-drawing (without detailed)
		ViewShedTool = 1 << 3, // also useful for PointCloud without the need for meta data (not loaded by GPU)
    }
}
