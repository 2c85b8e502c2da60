namespace QUARONEX.LibGo.Helpers.NumericConverters;

/// <summary>
/// An exception that is thrown by those implementations of <see cref="INumberConverter{TFrom,T,TTo}"/>
/// that are never used.
/// </summary>
public class DummyGenericImplementationException : NotSupportedException
{
    /// <summary>Constructs an exception.</summary>
    public DummyGenericImplementationException()
    {
    }

    /// <summary>Constructs an exception.</summary>
    public DummyGenericImplementationException(string msg) : base(msg)
    {
    }
}
