/*
 * Receives a file status record written by native code on Linux; only Type and Size are read, and
 * the pad fields, laid out in declaration order, put those two at the offsets the native side
 * writes.
 */
using System;

namespace OSGeo.GDAL
{
    internal struct LinuxVSIStatBufL
    {
        internal long pad0;
        internal long pad1;
        internal long pad2;
        public FileTypes Type;
        internal ushort pad3;
        internal int pad4;
        internal long pad5;
        internal int pad6;
        public long Size;
        internal long pad7;
        internal long pad8;
        internal long pad9;
        internal long pad10;
        internal long pad11;
        internal long pad12;
        internal long pad13;
        internal long pad14;
        internal long pad15;
        internal long pad16;
        internal long pad17;
        internal long pad18;
        internal long pad19;
        /// <summary>
        /// The trailing pads keep the struct at least as large as the native record, so writes past
        /// Size land inside it.
        /// </summary>
        internal long pad20;
    }
}
