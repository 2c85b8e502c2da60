using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Size and index checks for a 2D grid.
/// </summary>
public interface ISpan2D
{
    Index2 GetSize();

    /// <summary>
    /// True when the index lies inside GetSize.
    /// </summary>
    bool IsValidIndex(int x, int y);
    bool IsValidIndex(Index2 index); 

    /// <summary>
    /// throw an exception of x or y are not valid
    /// </summary>
    void CheckIndex(int x, int y);
    void CheckIndex(Index2 index);

    /// <summary>
    /// throw if extent is not valid
    /// </summary>
    void CheckIndexRange(in IndexExtent indexExtent);
}
