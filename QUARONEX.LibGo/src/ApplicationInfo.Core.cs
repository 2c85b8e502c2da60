using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics;
using QUARONEX.LibGo.Helpers;
using System.Reflection;
using System.Net;

namespace QUARONEX.LibGo
{
    /// <summary>
    /// Informationen over concrete Assembly.
    /// </summary>
    public static class ApplicationInfo
    {
        /// <summary>
        /// Extract the "clean version" for a given informationalVersion
        /// This removes the second part which contains the commit hash: major.minor.build[.revision]+[commit]
        /// </summary>
        /// <param name="versionStr">string which should be "cleaned"</param>
        /// <returns>The "clean" string without the part after the commit hash</returns>
        public static string GetCleanVersion(string versionStr)
        {
            // Null or empty input is returned unchanged, so a missing attribute still yields null
            // for callers to fall back on.
            if (string.IsNullOrEmpty(versionStr)) {
                return versionStr;
            }

            // Only the part before the first '+' is kept, e.g. "1.2.3+abc" gives "1.2.3"; a string
            // without '+' is returned whole.
            int offset = versionStr.IndexOf(value: '+');

            if (offset >= 0) {
                return versionStr.Substring(startIndex: 0, offset);
            }

            return versionStr;
        }

        /// <summary>
        /// Name des Programms.
        /// </summary>
        public static string Name = "QUARONEX.LibGo";

        /// <summary>
        /// Voller Name.
        /// </summary>
        public static string FullName = "QUARONEX.LibGo";

        /// <summary>
        /// Name Zusatz.
        /// </summary>
        public static string NameAdditional = string.Empty;

        /// <summary>
        /// This reads LibGoVersion, so its static fields are initialized before this one;
        /// MinLibGoVersion and Version start as this same instance.
        /// </summary>
        public static readonly Version LibGoVersion = new Version(QUARONEX.LibGo.LibGoVersion.VersionString);
        public static readonly Version MinLibGoVersion = LibGoVersion;

        /// <summary>
        /// Version.
        /// </summary>
        public static Version Version = LibGoVersion;

        /// <summary>
        /// Info Version.
        /// </summary>
        public static string InfoVersion = QUARONEX.LibGo.LibGoVersion.InformationalVersion;

        /// <summary>
        /// Email für Fehlermeldungen.
        /// </summary>
        public static string ExceptionMailAddress = "devteam@mapping.example";

        /// <summary>
        /// Anzahl an WorkerThreads für Parallelisierung.
        /// </summary>
        public static int WorkerThreadCount {
            get => workerThreadCount;
            set {
                // Zero or negative values are clamped to 1, so the count is always at least one.
                if (value <= 0) {
                    value = 1;
                }
                
                workerThreadCount = value;
            }
        }

        /// <summary>
        /// Runs once on first use of the class; the setter above does not apply here.
        /// </summary>
        private static int workerThreadCount = initWorkerThreadCount();
        
        private static int initWorkerThreadCount() {
            // Leaves cores free on large machines, e.g. 32 cores give 30 workers, 24 give 23, and
            // 16 or fewer use all of them.
            int n = Environment.ProcessorCount;
            if (n >= 30) {
                n -= 2;
            } else if (n >= 20) {
                --n;
            }

            return n;
        }
        
        /// <summary>
        /// Configuration is applied even when assembly is null; only the name and version update
        /// below needs an assembly.
        /// </summary>
        public static void SetFromAssembly(Assembly assembly) {
            try {
                NameValueCollection appSettings = ConfigurationManager.AppSettings;

                // Each setting group has its own try so a failure in one still lets the later
                // groups be applied.
                try {
                    string defaultUserAgent = appSettings.Get("DefaultUserAgent");
                    if (!string.IsNullOrEmpty(defaultUserAgent)) {
                        WebRequestHelper.UserAgent = defaultUserAgent;
                    }
                } catch (Exception ex) {
                    GlobalLog.LogWarning(ex, "Could not get Default UserAgent from Configuration.");
                }

                // proxy settings
                try {
                    string proxyUsage = appSettings["Proxy"];
                    // An absent "Proxy" key leaves the current proxy settings untouched; an
                    // unparsable one only logs a warning.
                    if (proxyUsage != null) {
                        if (Enum.TryParse(proxyUsage, ignoreCase: true, out ProxyUsage usage)) {
                            // Defaults used for SystemProxy, which ignores credentials and
                            // custom proxy keys entirely.
                            ProxyCredentials credentials = ProxyCredentials.None;
                            string customProxyAddress = null;
                            string customProxyCredentials = null;
                            bool customProxyBypassOnLocal = true;

                            if (usage != ProxyUsage.SystemProxy) {
                                // credentials
                                string strCredentials = appSettings["ProxyCredentials"];
                                if (strCredentials != null
                                    && !Enum.TryParse(strCredentials, ignoreCase: true, out credentials)) {
                                    GlobalLog.LogWarning("Could not parse ProxyCredentials from Configuration.");
                                    // TryParse leaves the out value undefined on failure, so the
                                    // default is restored explicitly.
                                    credentials = ProxyCredentials.None;
                                }

                                // manual proxy
                                if (usage == ProxyUsage.CustomProxy) {
                                    customProxyAddress = appSettings["CustomProxyAddress"];
                                    customProxyCredentials = appSettings["CustomProxyCredentials"];

                                    string strCustomProxyBypassOnLocal = appSettings["CustomProxyBypassOnLocal"];
                                    if (strCustomProxyBypassOnLocal != null
                                        && !bool.TryParse(strCustomProxyBypassOnLocal,
                                            out customProxyBypassOnLocal)) {
                                        GlobalLog.LogWarning(
                                            "Could not parse CustomProxyBypassOnLocal from Configuration.");
                                        // An unparsable value falls back to bypassing the proxy
                                        // for local addresses, matching the initial default.
                                        customProxyBypassOnLocal = true;
                                    }
                                }
                            }

                            WebRequestHelper.SetProxySettings(new ProxySettings() {
                                Usage = usage, Credentials = credentials, CustomProxyAddress = customProxyAddress,
                                CustomProxyCredentials = customProxyCredentials,
                                CustomProxyBypassOnLocal = customProxyBypassOnLocal
                            });
                        } else {
                            GlobalLog.LogWarning("Could not parse Proxy setting from Configuration.");
                        }
                    }
                } catch (Exception ex) {
                    GlobalLog.LogWarning(ex, "Could not get Proxy settings from Configuration.");
                }

                // ServicePointManager settings
                try {
                    string defaultConnectionLimit = appSettings["DefaultConnectionLimit"];
                    if (defaultConnectionLimit != null) {
                        // Values are applied only when they parse; a malformed value logs and
                        // keeps the current setting.
                        if (int.TryParse(defaultConnectionLimit, out int connectionLimit)) {
                            ServicePointManager.DefaultConnectionLimit = connectionLimit;
                        } else {
                            GlobalLog.LogWarning("Could not parse DefaultConnectionLimit from Configuration.");
                        }
                    }

                    string expect100Continue = appSettings["Expect100Continue"];
                    if (expect100Continue != null) {
                        if (bool.TryParse(expect100Continue, out bool expect)) {
                            ServicePointManager.Expect100Continue = expect;
                        } else {
                            GlobalLog.LogWarning("Could not parse Expect100Continue from Configuration.");
                        }
                    }

                    string disableCertificateValidation = appSettings["DisableCertificateValidation"];
                    if (disableCertificateValidation != null) {
                        if (bool.TryParse(disableCertificateValidation, out bool disableValidation)) {
                            if (disableValidation) {
                                ServicePointManager.ServerCertificateValidationCallback =
                                    (sender, certificate, chain, sslPolicyErrors) => true;
                            }
                        } else {
                            GlobalLog.LogWarning("Could not parse DisableCertificateValidation from Configuration.");
                        }
                    }
                } catch (Exception ex) {
                    GlobalLog.LogWarning(ex, "Problem with initializing ServicePointManager.");
                }

            } catch (Exception ex) {
                GlobalLog.LogWarning(ex, "Could not get AppSettings.");
            }

            if (assembly == null) {
                return;
            }

            AssemblyName an = assembly.GetName();

            Name = an.Name;
            Version = an.Version;
            // Default shown version, replaced below by the cleaned informational version when a
            // usable one exists.
            InfoVersion = Version.ToString();

            var attrs = (Attribute[])assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), inherit: false);
            if (attrs.Length > 0) {
                var att = (AssemblyProductAttribute)attrs[0];
                if (!string.IsNullOrEmpty(att.Product)) {
                    // The product name wins over the assembly name when it is present and
                    // non-empty.
                    Name = att.Product;
                }
            }

            // Set after the product override so FullName always matches the final Name.
            FullName = Name;

            attrs = (Attribute[])assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), inherit: false);
            if (attrs.Length > 0) {
                var att = (AssemblyInformationalVersionAttribute)attrs[0];
                // Values containing '*' are skipped and the numeric version string from above is
                // kept.
                if (!string.IsNullOrEmpty(att.InformationalVersion) && !att.InformationalVersion.Contains(value: '*')) {
                    InfoVersion = ApplicationInfo.GetCleanVersion(att.InformationalVersion);
                }
            }
        }


        /// <summary>
        /// Tries to set the process priority class to "Above Normal" on Windows.
        /// For the priorities "High" and "RealTime" this is only done if the process is privileged.
        /// On Unix nothing is done since elevating the process priority without the Capability CAP_SYS_NICE is generally not possible
        /// and would/could then result in program exit.
        /// </summary>
        /// <param name="priority">The desired process priority class.</param>
        /// <returns>True if the process priority class was set to "Above Normal", false if the elevation could not be done,
        /// the OS is not Windows, or "High"/"RealTime" was requested without privileges.</returns>
        public static bool TrySetProcessPriorityClass(ProcessPriorityClass priority) {
            bool isOnWin = OperatingSystem.IsWindows();
            bool isPerformancePriority = !isOnWin || priority == ProcessPriorityClass.High ||
                                         priority == ProcessPriorityClass.RealTime;
            // Returns false on every non-Windows platform, and on Windows for High or RealTime
            // when not privileged.
            if (!isOnWin || (isPerformancePriority && !Environment.IsPrivilegedProcess)) {
                // On Linux it's usually not possible to elevate the priority from normal to "High" 
                // without the CAP_SYS_NICE capability (which needs root privileges).
                // Requiring this capability and restarting the process would deny the MapApplication the possibility
                // to use devices (GPUs/CPUs) that are selected as "Auto" or explictly as "Disabled", so don't do this. 
                return false;
            }

            try {
                // On Windows even if the program is run without admin privileges, we can set the process priority class
                // to at most "AboveNormal" ("High" and "RealTime" require admin privileges).
                Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.AboveNormal;
                return true;
            } catch {
                // Any failure setting the priority is reported as false instead of thrown.
                return false;
            }
        }
    }
}
