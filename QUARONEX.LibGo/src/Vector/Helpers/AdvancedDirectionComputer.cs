/*
 * Holds a diameter, a 9-vertex test path on a circle of radius diameter/2 centred at the origin,
 * and a scratch array of the same length as that path.
 */
using System.Collections.Immutable;

namespace QUARONEX.LibGo.Vector.Helpers
{
    public partial class AdvancedDirectionComputer : IDirectionComputer
    {
        public readonly double Diameter;
        public readonly ImmutableArray<DVector2> TestPath;
        public readonly DVector2[] tempPath;

        public AdvancedDirectionComputer(double diameter)
        {
            this.Diameter = diameter;
            this.TestPath = GeometryHelpers.CreateEllipseVertices(DVector2.Zero, diameter / 2, diameter / 2, 9);
            this.tempPath = new DVector2[TestPath.Length];
        }
    }
}
