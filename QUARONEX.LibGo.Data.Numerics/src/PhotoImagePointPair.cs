/*
 * Couples one Photo with one ImagePoint: the constructor sets both references and the two getters
 * only read them back.
 */
using QUARONEX.LibGo.CoordinateSystems;

namespace QUARONEX.LibGo.Data.Numerics
{
    public class PhotoImagePointPair
    {
        private Photo photo;
        private ImagePoint imagePoint;

        public PhotoImagePointPair(Photo photoIn, ImagePoint imagePointIn)
        {
            photo = photoIn;
            imagePoint = imagePointIn;
        }

        public Photo getPhoto()
        {
            return photo;
        }

        public ImagePoint getImagePoint()
        {
            return imagePoint;
        }
    }

}
