/*
 * Creates one TiePoint per ID and adds later observations of the same ID to it as extra photo and
 * image point pairs.
 */
using System.Collections.Generic;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Numerics
{
    public class TiePointFactory
    {
        private readonly Dictionary<string, TiePoint> CREATED_TIE_POINTS = new();

        /// <summary>
        /// On the first call for an ID, the point is made at objectPoint and appended to tpList.
        /// Later calls with that ID ignore objectPoint and tpList and only add a pair. IDs compare
        /// case-sensitively.
        /// </summary>
        public TiePoint createTiePoint(string tiePointID, Photo photo, ImagePoint imagePoint, List<TiePoint> tpList, DVector3 objectPoint)
        {
            if (!CREATED_TIE_POINTS.TryGetValue(tiePointID, out TiePoint tiePoint))
            {
                tiePoint = new TiePoint(tiePointID, objectPoint);
                PhotoImagePointPair pair = new PhotoImagePointPair(photo, imagePoint);
                tiePoint.addPhotoImagePointPair(pair);

                CREATED_TIE_POINTS.Add(tiePointID, tiePoint);
                tpList.Add(tiePoint);
                return tiePoint;
            }

            PhotoImagePointPair doublePair = new PhotoImagePointPair(photo, imagePoint);
            tiePoint.addPhotoImagePointPair(doublePair);
            return tiePoint;
        }

        /// <summary>
        /// Forgets the IDs only. tpList keeps its points, and a repeated ID after this creates a
        /// new TiePoint.
        /// </summary>
        public void Clear()
        {
            CREATED_TIE_POINTS.Clear();
        }
    }
}
