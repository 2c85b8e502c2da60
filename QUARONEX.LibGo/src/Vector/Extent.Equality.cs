/*
 * Both Equals overloads defer to the == operator, so they always agree.
 */
namespace QUARONEX.LibGo.Vector;

public partial struct Extent
{
	[Pure] public readonly bool Equals(Extent other) => this == other;

	[Pure] public override readonly bool Equals(object obj) => obj is Extent other && this == other;
}
