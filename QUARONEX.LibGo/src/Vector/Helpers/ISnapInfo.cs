/*
 * Supplies the label text for a given snap kind.
 */
namespace QUARONEX.LibGo.Vector.Helpers;

public interface ISnapInfo
{
	string GetSnapLabelText(Snapped snapped);
}
