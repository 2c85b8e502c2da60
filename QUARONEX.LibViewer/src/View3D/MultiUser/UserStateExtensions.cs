/*
 * Fills a UserState by copying sizeof(UserState) raw bytes from the reader's current position,
 * after checking that enough bytes remain; the reader's position is not advanced.
 */
using System;
using QUARONEX.LibGo.Numerics;
using System.Numerics;
using System.Runtime.CompilerServices;
using QUARONEX.LibViewer;
using LiteNetLib.Utils;

namespace QUARONEX.LibViewer.View3D.MultiUser
{
    public static class UserStateExtensions
    {
        public unsafe static void ReadFrom(ref this UserState _this, NetDataReader reader)
        {
            if (reader.RawData == null || reader.Position < 0 || reader.AvailableBytes < sizeof(UserState)
                || reader.RawData.Length - reader.Position < sizeof(UserState))
                throw new ArgumentException("Not enough data to read a UserState.", nameof(reader));

            // The byte array is pinned so the struct can be copied straight from its bytes, which
            // relies on UserState's sequential, blittable layout.
            fixed (byte* ptrRawData = reader.RawData)
                _this = *(UserState*)(ptrRawData + reader.Position);
        }
    }
}
