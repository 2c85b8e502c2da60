/*
 * Instance data types supply their input-layout elements through a static abstract property.
 */
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Helpers
{
    public interface IInstance : IVertexData
    {
		static abstract InputElementDescription[] InstanceElements { get; }
	}
}
