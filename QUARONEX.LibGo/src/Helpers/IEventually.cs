namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// can store an object implementation that might not have been loaded yet if it was never needed
/// </summary>
public interface IEventually
{
    bool IsLoaded { get; }

    /// <summary>
    /// if true the EventuallyFactory getter checks if the file exists at Path
    /// </summary>
    bool CheckPath { get; }

    /// <summary>
    /// returns the path from which the object to create was set, or null if createFunc method was used
    /// </summary>
    string Path { get; }

    /// <summary>
    /// Loads the object on first access, after which IsLoaded is true.
    /// </summary>
    object Get();
}

public interface IEventually<T> : IEventually
where T : class
{
    new T Get();
}
