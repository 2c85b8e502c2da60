/*
 * Adds pen alignment and start and end caps to SinglePen's color, width and pattern length; all
 * are read-only and set once by derived constructors.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace QUARONEX.LibGo.Drawing.Vector
{
    public abstract class NormalSinglePen : SinglePen
    {
        public readonly PenAlignment Alignment;
        public readonly LineCap StartCap;
        public readonly LineCap EndCap;

        protected NormalSinglePen(Color color, float width, float patternLength, PenAlignment alignment, LineCap startCap, LineCap endCap) : base(color, width, patternLength)
        {
            this.Alignment = alignment;
            this.StartCap = startCap;
            this.EndCap = endCap;
        }
    }
}
