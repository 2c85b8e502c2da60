/*
 * Groups items by density. ComputeClusters makes one pass over the points and marks as noise any
 * point with fewer than minPts items within epsilon. From each unvisited dense point it grows a
 * cluster breadth-first through ExpandCluster, and FindNeighbors answers every neighbour query
 * with a full scan. Results land in each DBSCANPoint's ClusterId, which Points exposes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace QUARONEX.LibGo.Helpers;

public class DBSCAN<T>
{
    private readonly List<DBSCANPoint> points;
    private readonly Func<T, T, double> getDistFunc;
    private readonly double epsilon;
    private readonly int minPts;

    public List<DBSCANPoint> Points => points;


    public DBSCAN(IReadOnlyCollection<T> items, Func<T, T, double> getDistFunc, double epsilon, int minPts)
    {
        points = new List<DBSCANPoint>(items.Count);
        points.AddRange(items.Select(item => new DBSCANPoint(item)));

        this.getDistFunc = getDistFunc;
        this.epsilon = epsilon;
        this.minPts = minPts;
    }

    public void ComputeClusters()
    {
        // It is pre-incremented before use, so the first cluster gets id 1 and 0 stays free to
        // mean not yet assigned.
        int clusterID = 0;
        foreach (var point in points)
        {
            if (!point.IsVisited)
            {
                point.IsVisited = true;
                List<DBSCANPoint> neighbors = FindNeighbors(point);

                if (neighbors.Count < minPts)
                {
                    // The noise label is provisional: ExpandCluster overwrites it if the point
                    // lies within epsilon of a later core point.
                    point.ClusterId = -1;//noise
                }
                else
                {
                    ExpandCluster(point, neighbors, ++clusterID);
                }
            }
        }
    }

    private void ExpandCluster(DBSCANPoint p, List<DBSCANPoint> neighbors, int clusterId)
    {
        p.ClusterId = clusterId;
        Queue<DBSCANPoint> pointQueue = new Queue<DBSCANPoint>(neighbors);
        while (pointQueue.Count > 0)
        {
            DBSCANPoint neighbor = pointQueue.Dequeue();

            if (!neighbor.IsVisited)
            {
                neighbor.IsVisited = true;

                // Find neighbors of the neighbor
                List<DBSCANPoint> otherNeighbors = FindNeighbors(neighbor);

                // If the neighbor is a core point, add its neighbors to the queue for exploration
                if (otherNeighbors.Count >= minPts)
                {
                    foreach (var otherNeighbor in otherNeighbors)
                    {
                        // Points are checked for IsVisited only when enqueued, so one point can be
                        // queued twice; the IsVisited check on dequeue keeps it from being
                        // expanded twice.
                        if (!otherNeighbor.IsVisited)
                        {
                            pointQueue.Enqueue(otherNeighbor);
                        }
                    }
                }
            }


            // This takes both unassigned (0) and noise (-1) points, so border points join this
            // cluster, but a point already in an earlier cluster keeps its id.
            if (neighbor.ClusterId <= 0)
            {
                neighbor.ClusterId = clusterId;
            }
        }
    }

    /// <summary>
    /// Scans every point, the query point itself included, so one ComputeClusters run costs on the
    /// order of n² distance calls.
    /// </summary>
    private List<DBSCANPoint> FindNeighbors(DBSCANPoint p)
    {
        List<DBSCANPoint> neighbors = new List<DBSCANPoint>();
        foreach (var points1 in points)
        {
            if (getDistFunc(p.Item, points1.Item) <= epsilon)
            {
                neighbors.Add(points1);
            }
        }

        return neighbors;
    }

    public class DBSCANPoint
    {
        public int ClusterId { get; set; }
        public readonly T Item;
        public bool IsVisited { get; set; }

        public DBSCANPoint(T item)
        {
            Item = item;
        }

        public override string ToString()
        {
            return $"({Item}) -> Cluster: {ClusterId}";
        }
    }
}
