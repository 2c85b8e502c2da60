using System.Runtime.Intrinsics;

namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Vector128 field that gives the struct 16 byte size and alignment.
/// </summary>
public struct Align16 // WARNING! IF YOU CHANGE THE NAME OF ANY FIELD YOU HAVE TO REPEAT THE CHANGES IN THE CORRESPONDING .IL FILE.
{
    public Vector128<int> Value;
}
