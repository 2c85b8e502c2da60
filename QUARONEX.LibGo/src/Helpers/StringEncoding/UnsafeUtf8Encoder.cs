using System;
using System.Runtime.InteropServices;
using System.Text;

namespace QUARONEX.LibGo.Helpers.StringEncoding
{
    /// <summary>
    /// Converts between managed strings and the null-terminated UTF-8 strings of native libraries.
    /// A null string maps to a null pointer or array, and back.
    /// </summary>
    public static unsafe class UnsafeUtf8Encoder
    {
        /// <summary>
        /// UTF-8 bytes of the string with a terminating zero, ready to be passed as a const char*.
        /// </summary>
        public static byte[] StringToUtf8Bytes(string value)
        {
            if (value == null)
                return null;

            var bytes = new byte[Encoding.UTF8.GetByteCount(value) + 1];
            Encoding.UTF8.GetBytes(value, 0, value.Length, bytes, 0);
            return bytes;
        }

        /// <summary>
        /// Copies the string as null-terminated UTF-8 into memory from Marshal.AllocHGlobal; the
        /// caller frees it with Marshal.FreeHGlobal.
        /// </summary>
        public static byte* StringToUtf8Pointer(string value)
        {
            if (value == null)
                return null;

            var length = Encoding.UTF8.GetByteCount(value);
            var pointer = (byte*)Marshal.AllocHGlobal(length + 1);
            fixed (char* chars = value)
                Encoding.UTF8.GetBytes(chars, value.Length, pointer, length);
            pointer[length] = 0;
            return pointer;
        }

        /// <summary>
        /// Reads a UTF-8 string up to its terminating zero, or up to maxLength bytes where the
        /// buffer has a fixed size.
        /// </summary>
        public static string Utf8PointerToString(byte* pointer, int maxLength = int.MaxValue)
        {
            if (pointer == null)
                return null;

            var length = 0;
            while (length < maxLength && pointer[length] != 0)
                length++;

            return Encoding.UTF8.GetString(pointer, length);
        }

        /// <summary>
        /// As above, for a pointer held as a native integer.
        /// </summary>
        public static string Utf8PointerToString(nint pointer, int maxLength = int.MaxValue)
        {
            return Utf8PointerToString((byte*)pointer, maxLength);
        }
    }
}
