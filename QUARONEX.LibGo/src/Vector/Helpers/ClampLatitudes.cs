/*
 * Keeps X and clamps Y into the range -90 to 90. A vertex whose Y changed is reported as a problem
 * at its original position and makes CheckVertex return true.
 */
using System.Collections.Generic;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Vector.Helpers
{
    public class ClampLatitudes : IVertexFilter
    {
        public bool CheckVertex(DVector2 vertex, out DVector2 adjustedPosition, List<ProblemPosition>? problems)
        {
            adjustedPosition.X=vertex.X;
            adjustedPosition.Y=MiscHelpers.Clamp(vertex.Y, -90, 90);

            if (adjustedPosition.Y!=vertex.Y)
            {
                problems?.Add(new ProblemPosition(GeometryProblem.UnknownProblem, vertex));
                return true;
            }

            return false;
        }

        public void Reset()
        {
        }
    }
}
