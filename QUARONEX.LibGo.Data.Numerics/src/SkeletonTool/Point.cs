using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Vector;
using System;
using System.Linq;

namespace QUARONEX.LibGo.Data.Numerics.SkeletonTool
{
    // every sloan search triangle represents a point where the continear search began
    // this concerns the starting point of the first main triangle but also just a point on the border of the inner polygon
    // there also determines the continear search a tie point, where to begin the lines bisector search at the input polygon.
    //
    // every sloan search triangle produces a line and two sides are the part of origin polygon.
    // the other two sides link the determined ties that force the cone like expansion of the skeleton
    //
    // there a five cases possible
    //    1 - a line produced by the search continuous the previous line, becomes finished
    //    2 - a line produced by the search continuous the previous line
    //    3 - a line produced by the search split form an earlier line
    //    4 - a line produced by the search merges with an earlier line since there is now an invalid search area left
    //    5 - a line is produced that may end in a local minimum

    public class Point : IComparable<Point>
    {
        // data for sloan search
        public DVector3 coord;
        /// <summary>
        /// Indexed 0..2, one face per slot, filled by the constructor or SetFaces.
        /// </summary>
        public Triple<Face> face;
        /// <summary>
        /// Up to three lines meet at a point; unused slots stay null and InsertLine fills the first
        /// free one.
        /// </summary>
        public Triple<Line> line;

        // data for line gen
        public double confidence;
        // -1 = not visited
        public int visitedByWalker = -1;

        // value for processing marking on location with min radius
        public bool minimumChecked;
        // is distance from the start point, set from the lines
        public double lenghtFromStart = 0;

        public Point(Face i1, Face i2, Face i3)
        {
            face[0] = i1;
            face[1] = i2;
            face[2] = i3;
        }

        public void SetFaces(Face i1, Face i2, Face i3)
        {
            face[0] = i1;
            face[1] = i2;
            face[2] = i3;
        }

        /// <summary>
        /// Points order by Z, the skeleton radius, so sorting puts the narrowest spots first.
        /// </summary>
        public int CompareTo(Point? other)
        {
            return this.coord.Z.CompareTo(other.coord.Z);
        }

        /// <summary>
        /// Counts the attached lines, but returns -1 as soon as any attached line already has a
        /// second endpoint set.
        /// </summary>
        public int CountLinesOfPoint()
        {
            int counter = 0;
            for (int i = 0; i < 3; i++)
            {
                if (line[i] != null)
                {
                    counter++;
                    if (this.line[i].point[1] != null)
                    {
                        return -1;
                    }
                }
            }
            return counter;
        }

        /// <summary>
        /// Counts attached lines flagged as start lines; the width check treats more than one as
        /// the meeting gap of two walkers.
        /// </summary>
        public int CountStartLinesOfPoint()
        {
            int counter = 0;
            for (int i = 0; i < 3; i++)
            {
                if (line[i] != null)
                {
                    if (this.line[i].bStart == true)
                    {
                        counter++;
                    }
                }
            }
            return counter;
        }

        /// <summary>
        /// A line may only join a point whose three faces include both faces the line originates
        /// from, compared by originating face index.
        /// </summary>
        public bool InsertLine(Line l)
        {
            int i1 = l.face[0].originatingFace.index;
            int i2 = l.face[1].originatingFace.index;


            bool found = false;
            for (int i = 0; i < 3; i++)
            {
                if (face[i].originatingFace.index == i1)
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                // The line's first face is not among this point's faces.
                throw new Exception("try to insert line in point, that has not originated from same faces");
            }

            found = false;
            for (int i = 0; i < 3; i++)
            {
                if (face[i].originatingFace.index == i2)
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                // The line's second face is not among this point's faces.
                throw new Exception("try to insert line in point, that has not originated from same faces");
            }

            // Returns false if the line is already attached or all three slots are taken, true
            // only when it is newly stored.
            for (int i = 0; i < 3; i++)
            {
                if (this.line[i] == l)
                {
                    return false;
                }
                else if (this.line[i] == null)
                {
                    this.line[i] = l;
                    return true;
                }
            }
            return false;
        }

        // when we check a line, we search for the index, where both so bisections meet
        // we use the originating faces for identification
        public int FindIntersectionFace(Line l)
        {
            
            // The two originating faces that the line bisects.
            int i1 = l.face[0].originatingFace.index;
            int i2 = l.face[1].originatingFace.index;

            // The intersection face is the one of the three faces that belongs to neither side of
            // the line.
            int tri_index = face[0].originatingFace.index;
            if (tri_index != i1 && tri_index != i2)
            {
                return tri_index;
            }
            tri_index = face[1].originatingFace.index;
            if (tri_index != i1 && tri_index != i2)
            {
                return tri_index;
            }
            tri_index = face[2].originatingFace.index;
            if (tri_index != i1 && tri_index != i2)
            {
                return tri_index;
            }

            // Reached only when all three faces match the line's two, so 0 means no third face was
            // found.
            return 0;
        }
        /// <summary>
        /// With checkMax false, true when no fully connected non-start neighbour lies lower in Z;
        /// with checkMax true, when none lies higher. Dereferences all three line slots, so every
        /// slot must be set.
        /// </summary>
        public bool IsLocalExtremum(bool checkMax = false)
        {
            bool isMinimum = true;
            int connectionCount = 0;
            for (int i = 0; i < 3; i++)
            {
                if (line[i].bStart == false)
                {
                    if (line[i].point[0] != null && line[i].point[1] != null)
                    {
                        connectionCount++;
                        if (line[i].point[0] == this)
                        {
                            // The neighbour is the other endpoint, chosen by which end this point
                            // occupies.
                            if (line[i].point[1].coord.Z < this.coord.Z && checkMax == false)
                            {
                                isMinimum = false;
                                break;
                            }
                            else if ( line[i].point[1].coord.Z > this.coord.Z && checkMax == true)
                            {
                                isMinimum = false;
                                break;
                            }
                        }
                        else
                        {
                            if (line[i].point[0].coord.Z < this.coord.Z && checkMax == false)
                            {
                                isMinimum = false;
                                break;
                            }
                            else if (line[i].point[0].coord.Z > this.coord.Z && checkMax == true)
                            {
                                isMinimum = false;
                                break;
                            }
                        }
                    }
                }
            }
            // A point joined to fewer than two finished lines is never reported as an extremum.
            if (connectionCount < 2)
            {
                isMinimum = false;
            }
            // Marks the point as processed whether or not it qualifies.
            minimumChecked = true;
            return isMinimum;
        }


        /// <summary>
        /// Returns the first unchecked neighbour along a non-start line whose radius Z is below
        /// limit, or null; the width check follows these hops to grow one narrow stretch.
        /// </summary>
        public Point? FindNextMinPoint(double limit)
        {
            for (int i = 0; i < 3; i++)
            {
                if (line[i] != null && line[i].bStart == false)
                {
                    Point p;
                    // Picks the far endpoint of the line, whichever end this point is.
                    if (line[i].point[0] != this)
                    {
                        p = line[i].point[0];
                    }
                    else
                    {
                        p = line[i].point[1];
                    }
                    if (p != null && p.coord.Z < limit && p.minimumChecked == false)
                    {
                        return p;
                    }
                }
            }

            return null;
        }
    }
}
