namespace QUARONEX.LibViewer.View3D.Drawables.Components
{
    public static class VdbSurfaceService
    {
        /// <summary>
        /// Up to this many tiles a surface level keeps all its tiles in one array, created at once;
        /// larger levels create their tiles on demand in a dictionary.
        /// </summary>
        public const int MAX_TILES_IN_ARRAY = 4096;
    }
}
