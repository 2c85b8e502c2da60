/*
 * Groups an int index, a typed instance vertex buffer and an instance step; TI must be an
 * unmanaged IInstance.
 */
using System;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;

namespace QUARONEX.LibViewer.View3D.Helpers
{
	public struct DrawInstancesInfo<TI> 
		where TI : unmanaged, IInstance
	{
		public int Index;
		public VertexBuffer<TI> Buffer;
		public int InstanceStep;
	}
}
