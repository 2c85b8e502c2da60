/*
 * Maps the transport model of quicklook parameters back to the QuicklookInfo entity, the reverse
 * of the QuicklookInfoModel constructor.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Vector.GeometryConverters;

namespace QUARONEX.LibGo.SatelliteSceneSearch
{
    public static class QuicklookDtoExtensions
    {

        /// <summary>
        /// ForceRectify has no counterpart in the model, so it keeps its default of false. The two
        /// rectify flags are copied explicitly and so replace their true defaults.
        /// </summary>
        public static QuicklookInfo ToEntity(this QuicklookInfoModel model) => new()
            {
                GeoRefType = model.GeoRefType,
                BackGround = model.BackGround,
                BackGroundTolerance = model.BackGroundTolerance,
                UTM = model.Utm,
                FileExtension = model.FileExtension,
                UseOrbitDirection = model.UseOrbitDirection,
                OrbitDirection = model.OrbitDirection,
                RectifyNeedsSetBackground = model.RectifyNeedsSetBackground,
                RectifyNeedsCutWithPolygon = model.RectifyNeedsCutWithPolygon,
                EncryptedUrl = model.EncryptedUrl
            };

    }
}
