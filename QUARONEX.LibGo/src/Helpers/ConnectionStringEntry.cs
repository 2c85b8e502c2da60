namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Stored entry that yields a complete database connection string.
/// </summary>
public abstract class ConnectionStringEntry : AuthenticationEntry
{
    public abstract string GetConnectionString();
}
