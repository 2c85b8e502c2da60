using System.Runtime.Intrinsics;

namespace QUARONEX.LibGo.Helpers;
/// <summary>
/// Vector512 field that gives the struct 64 byte size and alignment.
/// </summary>
public struct Align64 // WARNING! IF YOU CHANGE THE NAME OF ANY FIELD YOU HAVE TO REPEAT THE CHANGES IN THE CORRESPONDING .IL FILE.
{
    public Vector512<int> value;
}
