using System.Runtime.Intrinsics;

namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Vector256 field that gives the struct 32 byte size and alignment.
/// </summary>
public struct Align32 // WARNING! IF YOU CHANGE THE NAME OF ANY FIELD YOU HAVE TO REPEAT THE CHANGES IN THE CORRESPONDING .IL FILE.
{
    public Vector256<int> value;
}
