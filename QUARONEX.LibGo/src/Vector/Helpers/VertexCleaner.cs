/*
 * Keeps vertices seen so far in a list sorted by X+Y, where each entry pairs a vertex with a long
 * index and count is a long counter. Closeness is tested by comparing squared distance with the
 * squared tolerance, which avoids a square root. Reset starts a fresh list and count. The
 * interface method returns only the first element of the class's tuple-returning CheckVertex.
 */
using System;
using System.Collections.Generic;
using QUARONEX.LibGo.Collections;

namespace QUARONEX.LibGo.Vector.Helpers
{
    public partial class VertexCleaner : IVertexFilter
    {

        public readonly struct Entry
        {
            public readonly long Index;
            public readonly DVector2 Vertex;

            public Entry(long index, DVector2 vertex)
            {
                Index=index;
                Vertex=vertex;
            }

        }

        public class EntryComparer : IComparer<Entry>
        {
            public int Compare(Entry a, Entry b)
            {
                // Sorting on X+Y allows a window search: two points within distance t have sums
                // that differ by at most t times the square root of 2, about 1.414 t.
                return (a.Vertex.X+a.Vertex.Y).CompareTo(b.Vertex.X+b.Vertex.Y);
            }
        }

        private readonly double tolerance;
        private readonly double squaredTolerance;
        private SortedBlockedList<Entry> list=new SortedBlockedList<Entry>(new EntryComparer(), 4096);
        private long count;

        public VertexCleaner(double tolerance)
        {
            this.tolerance=tolerance;
            squaredTolerance=tolerance*tolerance;
        }

        public void Reset()
        {
            count=0;
            list=new SortedBlockedList<Entry>(new EntryComparer(), 4096);
        }

        private bool PointsWithinTolerance(DVector2 p1, DVector2 p2)
        {
            double dx=p1.X-p2.X;
            double dy=p1.Y-p2.Y;

            return dx*dx+dy*dy<=squaredTolerance;
        }

        bool IVertexFilter.CheckVertex(DVector2 vertex, out DVector2 adjustedPosition, List<ProblemPosition>? problems)
            => CheckVertex(vertex, out adjustedPosition, problems).Item1;
    }
}
