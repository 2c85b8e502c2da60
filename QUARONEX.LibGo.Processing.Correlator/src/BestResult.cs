using System.Runtime.InteropServices;

namespace QUARONEX.LibGo.Processing.Correlator
{
    /// <summary>
    /// The best match in a correlation search map: its correlation value, its sub-pixel position in
    /// the map and the sharpness of the peak. Plain layout, as a device kernel writes it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct BestResult
    {
        public float BestK;
        public float BestShiftX;
        public float BestShiftY;
        public float Quality;
    }
}
