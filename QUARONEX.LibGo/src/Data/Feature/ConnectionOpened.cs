/*
 * Opens the wrapped connection's underlying connection when constructed and closes it on dispose,
 * so a using block bounds its lifetime.
 */
namespace QUARONEX.LibGo.Data.Feature;

public class ConnectionOpened : IDisposable
{
  public readonly WrappedDBConnection Connection;
  
  public ConnectionOpened(WrappedDBConnection connection)
  {
    Connection = connection;
    Connection.Connection.Open();
  }

  public void Dispose() => Connection.CloseConnection();
}
