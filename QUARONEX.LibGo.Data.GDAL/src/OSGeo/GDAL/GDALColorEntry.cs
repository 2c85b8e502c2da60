using QUARONEX.LibGo.Helpers.StringEncoding;

namespace OSGeo.GDAL
{
    /// <summary>
    /// Structure of a Color in a Color Table.
    /// </summary>
    /// <remarks>
    /// <para>This structure assumes GDAL_COMPUTE_VERSION(1,3,0) >= GDAL_COMPUTE_VERSION(1,2,0).</para>
    /// </remarks>
    public readonly struct GDALColorEntry
    {
        /// <summary>
        /// Four colour components as signed 16-bit values. Their meaning follows the palette
        /// interpretation of the colour table that holds the entry.
        /// </summary>
        public readonly short c1;
        public readonly short c2;
        public readonly short c3;
        public readonly short c4;

        public GDALColorEntry(short c1, short c2, short c3, short c4)
        {
            this.c1 = c1;
            this.c2 = c2;
            this.c3 = c3;
            this.c4 = c4;
        }
    }
}
