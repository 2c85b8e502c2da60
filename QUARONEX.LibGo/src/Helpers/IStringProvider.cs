/*
 * Marks types used as string sources through their ToString result.
 */
namespace QUARONEX.LibGo.Helpers
{
    public interface IStringProvider
    {
        string ToString();
    }
}
