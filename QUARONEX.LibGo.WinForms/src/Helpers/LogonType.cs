namespace QUARONEX.LibGo.WinForms.Helpers;

/// <summary>
/// dwLogonType values of advapi32 LogonUser.
/// </summary>
public enum LogonType
{
    LOGON32_LOGON_NEW_CREDENTIALS = 9,
}
