namespace QUARONEX.LibGo.WinForms.Helpers;

/// <summary>
/// dwLogonProvider values of advapi32 LogonUser.
/// </summary>
public enum LogonProvider
{
    LOGON32_PROVIDER_DEFAULT = 0,
}
