/*
 * Snaps each vertex coordinate separately to a value seen earlier on the same axis. X and Y values
 * go into their own sorted lists, each tagged with an insertion counter. A value within
 * PointsDuplicateTol of stored values takes the earliest stored one, and an unmatched value is
 * inserted. CheckVertex returns true and reports an UnsnappedVertex problem at the original
 * position when either axis moved; Reset clears both lists and counters.
 */
using System;
using System.Collections.Generic;
using QUARONEX.LibGo.Collections;

namespace QUARONEX.LibGo.Vector.Helpers
{
    public class VertexCleanerXY : IVertexFilter
    {
        public readonly struct Entry
        {
            public readonly long Index;
            public readonly double Value;

            public Entry(long index, double value)
            {
                Index=index;
                Value=value;
            }
        }

        public class EntryComparer : IComparer<Entry>
        {
            public static readonly EntryComparer Instance=new EntryComparer();

            public int Compare(Entry a, Entry b)
            {
                return a.Value.CompareTo(b.Value);
            }
        }

        private SortedBlockedList<Entry> listX=new SortedBlockedList<Entry>(EntryComparer.Instance, 4096);
        private SortedBlockedList<Entry> listY=new SortedBlockedList<Entry>(EntryComparer.Instance, 4096);
        private readonly CoordinatePrecision precision;
        private long countX;
        private long countY;

        public VertexCleanerXY(CoordinatePrecision precision)
        {
            this.precision=precision;
        }

        public void Reset()
        {
            listX=new SortedBlockedList<Entry>(EntryComparer.Instance, 4096);
            countX=0;
            listY=new SortedBlockedList<Entry>(EntryComparer.Instance, 4096);
            countY=0;
        }

        public bool CheckVertex(DVector2 vertex, out DVector2 adjustedPosition, List<ProblemPosition>? problems)
        {
            double tol=precision.PointsDuplicateTol;

            bool result=getSnappedValue(listX, ref countX, tol, vertex.X, out adjustedPosition.X);
            // Using |= still runs the Y lookup when X has already snapped, so the Y value is
            // adjusted or stored as well.
            result|=getSnappedValue(listY, ref countY, tol, vertex.Y, out adjustedPosition.Y);

            if (result)
                problems?.Add(new ProblemPosition(GeometryProblem.UnsnappedVertex, vertex));

            return result;
        }

        /// <summary>
        /// Scans outward from the binary-search position in both directions, stopping at the
        /// tolerance bounds. An exact match found on the way returns false with the value unchanged
        /// and inserts nothing; otherwise the nearby value with the smallest index, the earliest
        /// stored, wins. With tolerance 0.01 and stored values 5.000 (index 0) and 5.008 (index 1),
        /// 5.005 snaps to 5.000. Snapped values are not stored; only unmatched values are inserted,
        /// at the search position, and they advance count.
        /// </summary>
        private static bool getSnappedValue(SortedBlockedList<Entry> list, ref long count, double tolerance, double val, out double adjustedVal)
        {
            double loVal=val-tolerance;
            double hiVal=val+tolerance;

            Entry entry=new Entry(count, val);
            BlockedListIndex idx=list.BinarySearch(entry);

            adjustedVal=val;
            // long.MaxValue marks that no candidate has been found yet.
            long index=long.MaxValue;
            
            foreach (Entry near in list.EnumerateUpFrom(idx))
            {
                double nearVal=near.Value;

                if (nearVal>hiVal)
                    break;

                if (nearVal==val)
                {
                    adjustedVal=val;
                    return false;
                }

                if (near.Index<index && Math.Abs(val-nearVal)<=tolerance)
                {
                    index=near.Index;
                    adjustedVal=nearVal;
                }
            }

            foreach (Entry near in list.EnumerateDownFrom(idx))
            {
                double nearVal=near.Value;

                if (nearVal<loVal)
                    break;

                if (nearVal==val)
                {
                    adjustedVal=val;
                    return false;
                }

                if (near.Index<index && Math.Abs(val-nearVal)<=tolerance)
                {
                    index=near.Index;
                    adjustedVal=nearVal;
                }
            }

            if (index<long.MaxValue)
                return true;

            list.InsertItem(entry, idx);
            count++;
            return false;
        }
    }
}
