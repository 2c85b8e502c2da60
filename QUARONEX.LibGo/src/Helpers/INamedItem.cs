/*
 * Declares an item that exposes a read-only name through ItemName.
 */
namespace QUARONEX.LibGo.Helpers;

public interface INamedItem
{
    string ItemName { get; }
}
