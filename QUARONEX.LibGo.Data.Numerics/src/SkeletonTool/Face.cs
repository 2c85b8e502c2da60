/*
 * Holds a face bounded by a pair of lines, links to the face it came from and to faces split from
 * it, and derives a unit normal for a plane rising at 45° from the edge between the two lines'
 * first points.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using System;
using System.Collections.Generic;
using QUARONEX.LibGo.Collections;

namespace QUARONEX.LibGo.Data.Numerics.SkeletonTool
{
    public class Face
    {
        public readonly int index;
        public Pair<Line> line;
        public Face originatingFace;
        public DVector3 norm;
        private List<Face> splittedFaces;

        public Face(int index)
        {
            this.index = index;
        }

        public void AddSplittedFace(Face splittedFace)
        {
            if (splittedFaces == null)
            {
                splittedFaces = new List<Face>();
            }
            splittedFaces.Add(splittedFace);
        }

        /// <summary>
        /// The horizontal part is the edge from line[0]'s first point to line[1]'s first point
        /// turned 90° counter-clockwise, and Z equals the edge length, which tilts the normal 45°.
        /// For example, points (0,0) and (1,0) give (0, 0.707, 0.707), and coincident points give
        /// length 0.
        /// </summary>
        public void CalculateNormVector()
        {
            if (line[0] == null || line[1] == null)
            {
                throw new Exception("No lines in face for CalculateNormVector!");
            }

            var point1 = line[0].point[0];
            var point2 = line[1].point[0];

            double deltaY = point1.coord.Y - point2.coord.Y;
            double deltaX = point2.coord.X - point1.coord.X;
            double deltaZ = Math.Pow(deltaY * deltaY + deltaX * deltaX, 0.5);
            double length = Math.Pow(deltaY * deltaY + deltaX * deltaX + deltaZ * deltaZ, 0.5);

            norm.X = deltaY / length;
            norm.Y = deltaX / length;
            norm.Z = deltaZ / length;
        }
    }


}
