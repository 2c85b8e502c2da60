/*
 * Chooses how much border information is gathered: none, complete, optimized or mean only.
 */
namespace QUARONEX.LibGo.Vector.Helpers.BorderInfo;

public enum BorderInfoMode
{
	None,
	Complete,
	Optimized,
	MeanOnly
}
