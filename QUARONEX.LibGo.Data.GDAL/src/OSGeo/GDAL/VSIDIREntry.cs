/*
 * A readonly mirror of a native directory entry; each b…Known byte says whether the matching mode,
 * size or time field holds data.
 */
namespace OSGeo.GDAL
{
    public readonly struct VSIDIREntry
    {
        public unsafe readonly byte* pszName;
        public readonly int mode;
        public readonly long size;
        public readonly long nMTime;
        public readonly byte bModeKnown;
        public readonly byte bSizeKnown;
        public readonly byte bMTimeKnown;
        public unsafe readonly byte** papszExtra;
    }
}
