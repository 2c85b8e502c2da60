namespace QUARONEX.LibGo.WinForms.Helpers;

/// <summary>
/// Flags of kernel32 SetThreadExecutionState. Zero (also named None) is what the call returns
/// when it fails.
/// </summary>
[Flags]
public enum EXECUTION_STATE : uint
{
    None = 0,
    Zero = 0,
    ES_SYSTEM_REQUIRED = 0x00000001,
    ES_CONTINUOUS = 0x80000000,
}
