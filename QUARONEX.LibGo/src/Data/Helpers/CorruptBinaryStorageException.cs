/*
 * Signals a corrupt binary storage, always carrying the fixed message "Binary Storage is corrupt."
 */
using System;

namespace QUARONEX.LibGo.Data.Helpers;

public class CorruptBinaryStorageException : Exception
{
    public CorruptBinaryStorageException()
        : base("Binary Storage is corrupt.")
    {

    }
}
