/*
 * Stores a 3-D point of type TP with the photo and image point pairs that observe it. Its height
 * standard deviation is clamped, while its horizontal accuracy and correction values stay null.
 */
using System.Collections.Generic;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Numerics
{
    public class TiePoint : Base3DPoint
    {
        /// <summary>
        /// An instance field set to 0 and raised once in the constructor, so it reads 1 on each new
        /// point rather than a running total.
        /// </summary>
        public int anzahlTiePoint = 0;

        private List<PhotoImagePointPair> pairList = new List<PhotoImagePointPair>();
        private double stddevHeight = 8.0;

        /// <summary>
        /// coordStart is set from the same starting coordinate as coord.
        /// </summary>
        public TiePoint(string tiePointID, DVector3 coord)
        {
            pointID = tiePointID;
            type = "TP";

            this.coord = coord;
            coordStart = coord;

            anzahlTiePoint++;
        }

        public void addPhotoImagePointPair(PhotoImagePointPair pair)
        {
            pairList.Add(pair);
        }

        public void removePairList()
        {
            pairList.Clear();
        }

        /// <summary>
        /// Scans linearly using Photo.Equals. If a photo was added more than once, the first
        /// matching pair wins; null means the photo has no pair.
        /// </summary>
        public ImagePoint getImagePoint(Photo photo)
        {
            foreach (PhotoImagePointPair pair in pairList)
            {
                if (pair.getPhoto().Equals(photo))
                {
                    return pair.getImagePoint();
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the live list, so a caller's changes alter this point's pairs.
        /// </summary>
        public List<PhotoImagePointPair> getPairList()
        {
            return pairList;
        }
        /// <summary>
        /// Horizontal accuracy and correction values are not kept: reads give null and writes are
        /// ignored.
        /// </summary>
        public override double? Lambda_Stddev { get => null; set { } }
        public override double? Phi_Stddev { get => null; set { } }
        public override double? Lambda_Stddev_In_Meter { get => null; set { } }
        public override double? Phi_Stddev_In_Meter { get => null; set { } }

        /// <summary>
        /// Defaults to 8.0. Values at or below 0.001 are stored as 0.001, so setting 0 yields
        /// 0.001.
        /// </summary>
        public override double Height_Stddev
        {
            get => stddevHeight;
            set
            {
                stddevHeight = value;
                if (stddevHeight <= 0.001)
                    stddevHeight = 0.001;
            }
        }

        public override double? PHI_V_METER { get => null; set { } }
        public override double? LAMBDA_V_METER { get => null; set { } }
        public override double? PHI_NV { get => null; set { } }
        public override double? LAMBDA_NV { get => null; set { } }
    }
}
