/*
 * Finds cut positions along vertical or horizontal test lines, filling a list passed by reference.
 */
namespace QUARONEX.LibGo.Vector.Helpers;

public interface IComputeAxisAlignedLineCuts
{
	Extent Extent { get; }

	int getCutsAtX(ref List<double> cuts, double testx);

	int getCutsAtY(ref List<double> cuts, double testy);
}
