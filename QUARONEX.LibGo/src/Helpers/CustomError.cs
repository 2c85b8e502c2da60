using CommandLine;

namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Command line error of our own, carrying its text in Message.
/// </summary>
public abstract class CustomError : Error
{
    protected CustomError() : base(ErrorType.BadFormatConversionError, true)
    {
    }

    public string Message { get; protected set; }
}
