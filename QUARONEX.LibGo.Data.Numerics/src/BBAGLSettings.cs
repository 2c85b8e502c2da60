/*
 * Holds the settings for one run: lists of photo, image-point and 3D-point settings plus a
 * gross-error threshold. Each photo carries an ID, a refinement method code, RPC parameters and
 * RPC refinement parameters.
 */
using System.Collections.Generic;
using QUARONEX.LibGo.CoordinateSystems;

namespace QUARONEX.LibGo.Data.Numerics
{
    public class BBAGLSettings
    {
        public List<PhotoSettings> Photos = new List<PhotoSettings>();
        public List<ImagePointSettings> ImagePoints = new List<ImagePointSettings>();
        public List<Base3DPointSettings> Base3DPoints = new List<Base3DPointSettings>();

        public double threshold_gross_error;
    }

    public class PhotoSettings
    {
        public string PhotoID;
        public int RefinementMethod;
        public RpcParameters RPC;
        public RpcRefinementParameter RPC_REF;
    }
}
