using System;

namespace OSGeo.GDAL
{
    /// <summary>
    /// File type bits of the st_mode field of the native stat buffer (the POSIX S_IF* values).
    /// Two bytes wide, as the stat buffer structs read it.
    /// </summary>
    [Flags]
    internal enum FileTypes : ushort
    {
        S_IFDIR = 0x4000
    }
}
