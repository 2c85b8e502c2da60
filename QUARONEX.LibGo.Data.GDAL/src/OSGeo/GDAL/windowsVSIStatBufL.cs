/*
 * A Windows status buffer where a shorter, different pad sequence places Type and Size where the
 * Windows native record holds them.
 */
using System;

namespace OSGeo.GDAL
{
    internal struct WindowsVSIStatBufL
    {
        internal int pad0;
        internal ushort pad1;
        public FileTypes Type;
        internal long pad2;
        internal int pad3;
        public long Size;
        internal long pad4;
        internal long pad5;
        internal long pad6;
        internal long pad7;
        internal long pad8;
        internal long pad9;
        internal long pad10;
        internal long pad11;
        internal long pad12;
    }
}
