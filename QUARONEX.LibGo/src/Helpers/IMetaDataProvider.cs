/*
 * Declares full and short text forms of a metadata description.
 */
namespace QUARONEX.LibGo.Helpers;

public interface IMetaDataProvider
{
    string GetFullString();
    string GetShortString();
}
