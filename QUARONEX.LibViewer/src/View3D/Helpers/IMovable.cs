/*
 * One-method contract for moving an object to a given DVector3 position.
 */
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.View3D.Helpers
{
	public interface IMovable
	{
		void MoveTo(DVector3 newPos);
	}
}
