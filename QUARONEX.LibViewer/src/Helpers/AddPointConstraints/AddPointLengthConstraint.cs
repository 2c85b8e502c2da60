/*
 * Sketch point constraint holding a fixed length, readonly once built.
 */
namespace QUARONEX.LibViewer.Helpers.AddPointConstraints;

public partial class AddPointLengthConstraint : IAddPointConstraint
{
    public readonly double Length;
        
    public AddPointLengthConstraint(double length)
    {
        this.Length = length;
    }
}
