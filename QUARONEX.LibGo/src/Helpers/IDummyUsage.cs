namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// A usage that does not own its resource: disposing it leaves the resource alone.
/// </summary>
public interface IDummyUsage<out T> : IUsage<T>, IDisposable where T : class, IDisposable
{
}
