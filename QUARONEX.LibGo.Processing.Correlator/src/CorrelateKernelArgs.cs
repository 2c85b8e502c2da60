using System.Runtime.InteropServices;

namespace QUARONEX.LibGo.Processing.Correlator
{
    /// <summary>
    /// Arguments of the correlate kernel: the master window offset, the slave window offset, the
    /// raster sizes, the search and filter sizes, the no-data values, the allowed no-data share and
    /// the master window mean. Plain layout, as it is handed to a device kernel.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CorrelateKernelArgs
    {
        public int masteroffsetx;
        public int masteroffsety;
        public int slaveoffsetx;
        public int slaveoffsety;
        public int masterwidth;
        public int masterheight;
        public int slavewidth;
        public int slaveheight;
        public int searchsizex;
        public int searchsizey;
        public int filterSize;
        public int unused;
        public float masterNoDataValue;
        public float slaveNoDataValue;
        public float maxNoData;
        public float filterMean;
    }
}
