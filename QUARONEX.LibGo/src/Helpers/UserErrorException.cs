/*
 * Defines an Exception subclass whose only constructor takes a message string.
 */
using System;

namespace QUARONEX.LibGo.Helpers;

public class UserErrorException : Exception
{
    public UserErrorException(string message) : base(message) { }
}
