/*
 * Runs a delegate under the Windows identity of a user logged on with the credentials in
 * LogonData, or passes an invalid token when no credentials are given. LogonUser from advapi32
 * yields the token, and WindowsIdentity.RunImpersonated executes the delegate with it. The Func
 * overload returns the delegate's result.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Microsoft.Win32.SafeHandles;
using System.Security.Principal;

// ReSharper disable InconsistentNaming

namespace QUARONEX.LibGo.WinForms.Helpers
{
    public class LogonData
    {
        public LogonType LogonType { get; set; }
        public LogonProvider LogonProvider { get; set; }

        public string UserName { get; set; }
        public string Domain { get; set; }
        public string Password { get; set; }
    }

    public static class Impersonation
    {
        /// <summary>
        /// SetLastError = true keeps the Win32 error code so Marshal.GetLastWin32Error can read it
        /// after a false return.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword,
            int dwLogonType, int dwLogonProvider, out SafeAccessTokenHandle phToken);

        /// <summary>
        /// The delegate runs synchronously before this method returns. A failed logon throws a
        /// Win32Exception carrying the system error code, and the delegate never runs.
        /// </summary>
        public static void RunImpersonated(LogonData logonData, [InstantHandle] Action action)
        {
            SafeAccessTokenHandle safeAccessTokenHandle;
            if (logonData != null)
            {
                // The LogonType and LogonProvider enums are cast to the int values that LogonUser
                // takes.
                if (!LogonUser(logonData.UserName, logonData.Domain, logonData.Password
                    , (int)logonData.LogonType, (int)logonData.LogonProvider, out safeAccessTokenHandle))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
            }
            else
            {
                // With null logonData no logon is attempted, and InvalidHandle is handed to
                // RunImpersonated in place of a user token.
                safeAccessTokenHandle = SafeAccessTokenHandle.InvalidHandle;
            }
            WindowsIdentity.RunImpersonated(safeAccessTokenHandle, action);
        }

        public static T RunImpersonated<T>(LogonData logonData, [InstantHandle] Func<T> func)
        {
            SafeAccessTokenHandle safeAccessTokenHandle;
            if (logonData != null)
            {
                if (!LogonUser(logonData.UserName, logonData.Domain, logonData.Password
                    , (int)logonData.LogonType, (int)logonData.LogonProvider, out safeAccessTokenHandle))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
            }
            else
            {
                safeAccessTokenHandle = SafeAccessTokenHandle.InvalidHandle;
            }
            return WindowsIdentity.RunImpersonated(safeAccessTokenHandle, func);
        }
    }
}
