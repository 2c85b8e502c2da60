/*
 * Pairs a feature row with one world position, exposing that position as a zero-size bounding box
 * and as a one-point sequence.
 */
using System.Collections.Generic;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables
{
    public readonly partial struct PointFeatureEntry :
        IPointFeatureEntry
    {
        private readonly FeatureRow m_feature;
        public readonly DVector3 Position;


        public FeatureRow Feature { get => this.m_feature; }


        public PointFeatureEntry( FeatureRow feature, DVector3 pos )
        {
            this.m_feature = feature;
            this.Position = pos;
        }


        public DBoundingBox WorldBBox
        {
            // Passing the position as both corners gives a box with no extent; for example,
            // position (1,2,3) yields corners (1,2,3) and (1,2,3).
            get => new DBoundingBox( in this.Position, in this.Position );
        }


        public IEnumerable<DVector3> EnumeratePoints()
        {
            yield return this.Position;
        }
    }
}
