/*
 * Checks an application's expiry date and license key at startup, showing message boxes and
 * prompting the user where needed. CheckLicenseValid first tries a stored, encrypted key file and
 * falls back to prompting until a valid key is entered or the prompt is cancelled.
 * GetLicenseKeyFilePathAndIdentifier supplies both the key file location and the identifier prefix
 * used when reading and writing that file. The identifier ties a stored key to the current user or
 * machine, depending on the license mode.
 */
namespace QUARONEX.LibViewer.Helpers
{
    using QUARONEX.LibGo.Helpers;
    using QUARONEX.LibGo.PropertyBag.Helpers;
    using QUARONEX.LibGo.WinForms;
    using System;
    using System.IO;
    using System.Windows.Forms;

    public static class AppConfigCheck
    {
        /// <summary>
        /// Returns false only when the expiry date has passed. A null expiry date means the
        /// application never expires.
        /// </summary>
        public static bool CheckNotExpired(AppConfig appConfig, int warnBeforeExpiryDays)
        {
            if (appConfig.ExpiryDate != null)
            {
                // The comparison is strict, so an ExpiryDate equal to today is still valid and
                // yields a remaining day count of 0 below.
                if (appConfig.ExpiryDate < DateTime.Today)
                {
                    MessageBoxEx.Show(
                        string.Format(ResLibViewerStrings._0__has_expired_, appConfig.FullAppName),
                        appConfig.FullAppName,
                        icon: MessageBoxExIcon.Stop);
                    return false;
                }
                else
                {
                    // A zero or negative warnBeforeExpiryDays suppresses the warning dialog
                    // entirely.
                    if (warnBeforeExpiryDays > 0)
                    {
                        if ((appConfig.ExpiryDate.Value - DateTime.Today).Days <= 7)
                        {
                            MessageBoxEx.Show(
                                string.Format(ResLibViewerStrings._0__will_expire_in__1__days_, appConfig.FullAppName, (appConfig.ExpiryDate.Value - DateTime.Today).Days),
                                appConfig.FullAppName,
                                icon: MessageBoxExIcon.Warning);
                        }
                    }
                }
            }

            return true;
        }

        public static bool CheckLicenseValid(AppConfig appConfig, Encryption enc)
        {
            if (appConfig.LicenseKeyMode == LicenseKeyMode.NotRequired)
            {
                return true;
            }

            // The identifier is the user and/or machine name for the current license mode; any
            // mode not listed there throws.
            GetLicenseKeyFilePathAndIdentifier(appConfig, out string identifier, out string keyFilePath);

            string licenseKey = string.Empty;
            var firstTry = true;

            // Any failure while opening, reading or decrypting the stored file is swallowed, so a
            // missing, corrupt or foreign key file just leads to the prompt below.
            try
            {
                if (File.Exists(keyFilePath))
                {
                    using (var fs = File.Open(keyFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        byte[] encrypted = fs.ReadRestOfStream();
                        string decrypted = enc.DecryptStringFromBytes(encrypted);
                        // The file holds identifier + "|" + key. For identifier "DOM|bob" and
                        // content "DOM|bob|ABC", the Substring skips the identifier and separator
                        // and yields "ABC". A file written for another user or machine fails the
                        // prefix test.
                        if (decrypted.StartsWith(identifier, StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (appConfig.IsValidLicenseKey(enc, decrypted.Substring(identifier.Length + 1)))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            while (true)
            {
                // The prompt is pre-filled with the last entered value, so a mistyped key can be
                // corrected rather than retyped.
                licenseKey = GuiHelpers.GetUserString(
                    ResLibViewerStrings.License_Key,
                    licenseKey,
                    characterCasing: CharacterCasing.Upper);

                // An empty result is treated as the user cancelling, and the check fails.
                if (string.IsNullOrEmpty(licenseKey))
                {
                    return false;
                }

                if (appConfig.IsValidLicenseKey(enc, licenseKey))
                {
                    if (firstTry)
                    {
                        // A failure to persist the key is only logged; the entered key is still
                        // accepted for this run and is asked for again next time.
                        try
                        {
                            string dir = Path.GetDirectoryName(keyFilePath);
                            if (!Directory.Exists(dir))
                            {
                                Directory.CreateDirectory(dir);
                            }

                            // Written in the same identifier|key layout that the read path above
                            // expects.
                            byte[] bytes = enc.EncryptStringToBytes(identifier + "|" + licenseKey);

                            using (var fs = File.Open(keyFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
                            {
                                fs.Write(bytes, 0, bytes.Length);
                            }
                        }
                        catch (Exception ex)
                        {
                            GlobalLog.LogError(ex, "License Key could not be stored.");
                        }
                    }

                    return true;
                }

                // An invalid key shows a message and loops back to the prompt.
                MessageBoxEx.Show(ResLibViewerStrings.The_entered_license_key_is_not_valid_);
            }
        }

        /// <summary>
        /// Each mode pairs a storage folder with an identifier: the domain user uses the user
        /// folder, the machine uses the common application data folder under InternalName, and
        /// machine plus user uses the local user folder. The key file is
        /// &lt;dir&gt;\License\&lt;ProductCode&gt;.
        /// </summary>
        public static void GetLicenseKeyFilePathAndIdentifier(AppConfig appConfig, out string identifier, out string keyFilePath)
        {
            string dir;
            switch (appConfig.LicenseKeyMode)
            {
                case LicenseKeyMode.PerDomainUser:
                    dir = appConfig.UserFolderPath;
                    identifier = Environment.UserDomainName + "|" + Environment.UserName;
                    break;
                case LicenseKeyMode.PerMachine:
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), appConfig.InternalName);
                    identifier = Environment.MachineName;
                    break;
                case LicenseKeyMode.PerMachineAndUser:
                    dir = appConfig.LocalUserFolderPath;
                    identifier = Environment.MachineName + "|" + Environment.UserName;
                    break;
                default:
                    throw new Exception("Invalid License Key Mode");
            }

            keyFilePath = Path.Combine(
                dir,
                "License",
                appConfig.ProductCode);
        }
    }
}
