using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// A helper class that throws common exception types from a separate function, such that
    /// an optimizer does not need to handle them inline.
    /// This may cause the optimizer produce more efficient code for the faster path.
    /// </summary>
    public static class ThrowHelper
    {
        /// <summary>
        /// NoInlining keeps the throw out of the caller's body. DoesNotReturn lets nullable flow
        /// analysis treat the code after the call as unreachable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DoesNotReturn]
        public static void ThrowNullReferenceException()
        {
            throw new NullReferenceException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DoesNotReturn]
        public static void ThrowIndexOutOfRangeException()
        {
            throw new IndexOutOfRangeException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DoesNotReturn]
        public static void ThrowArgumentOutOfRangeException()
        {
            throw new ArgumentOutOfRangeException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DoesNotReturn]
        public static void ThrowArgumentOutOfRangeException(string argument)
        {
            throw new ArgumentOutOfRangeException(argument);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DoesNotReturn]
        public static void ThrowNotSupportedException(string message)
        {
            throw new NotSupportedException(message);
        }
    }
}
