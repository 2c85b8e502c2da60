/*
 * Writes a usage log as an XML file, named after its application, version and a new GUID, into a
 * subfolder for the current day. When a config file is given and found, it is decrypted to read
 * the target folder and optional logon data, and the file is written inside
 * Impersonation.RunImpersonated. If there is no config, or any step of that path throws, the same
 * file is written under the local folder instead. Every exception is logged as a warning through
 * GlobalLog and none leaves SaveUsageLog.
 */
using System;
using System.IO;
using System.Xml;

namespace QUARONEX.LibGo.WinForms.Helpers;

public static class SaveUsageLogHelpers
{
    public static void SaveUsageLog(QUARONEX.LibGo.Helpers.UsageLog usageLog, string usageLogConfigFilePath, string localUsageLogFolder)
    {
        try
        {
            if (usageLog != null)
            {
                // One subfolder per local calendar day, named as year, month and day joined by
                // dots.
                string dirName = DateTime.Today.ToString("yyyy.MM.dd");
                // The "N" format gives 32 hex digits without hyphens, so repeated saves for the
                // same application and version get distinct file names.
                string fileName = usageLog.Application + "_" + usageLog.Version + "_" + Guid.NewGuid().ToString("N") + ".xml";

                // Stays true unless the remote write reaches the assignment below; if anything
                // before it throws, the catch logs the exception and the log is written locally
                // instead.
                bool useLocal = true;

                try
                {
                    if (!String.IsNullOrEmpty(usageLogConfigFilePath) && QUARONEX.LibGo.Helpers.FileHelpers.CheckFileExists(usageLogConfigFilePath, 1000))
                    {
                        QUARONEX.LibGo.Helpers.Encryption enc = new QUARONEX.LibGo.Helpers.Encryption([0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00]);

                        loadLoggingSettings(enc, usageLogConfigFilePath, out var logFolderRoot, out var logonData);

                        Impersonation.RunImpersonated(logonData, () =>
                        {
                            // Creating the folder and writing the file both happen inside the
                            // delegate, so they run under whatever RunImpersonated sets up for
                            // logonData.
                            var logFolder = Path.Combine(logFolderRoot, dirName);
                            QUARONEX.LibGo.Helpers.FileHelpers.CreateDirectorySafe(logFolder);
                            string outputFilePath = Path.Combine(logFolder, fileName);

                            usageLog.SaveToFile(outputFilePath);

                        });

                        useLocal = false;
                    }
                }
                catch (Exception exc)
                {
                    QUARONEX.LibGo.Helpers.GlobalLog.LogWarning(exc);
                }

                // The local write is outside the inner try, so a failure here is caught only by
                // the outer catch and logged.
                if (useLocal)
                {
                    var localLogFolder = Path.Combine(localUsageLogFolder, dirName);
                    QUARONEX.LibGo.Helpers.FileHelpers.CreateDirectorySafe(localLogFolder);
                    string outputFilePath = Path.Combine(localLogFolder, fileName);

                    usageLog.SaveToFile(outputFilePath);

                }
            }
        }
        catch (Exception exc)
        {
            QUARONEX.LibGo.Helpers.GlobalLog.LogWarning(exc);
        }
    }

    /// <summary>
    /// Reads the whole file, decrypts it to an XML string and reads settings from its root element.
    /// Folder defaults to the directory holding the config file and is then passed through
    /// GetUNCPath. Logon data is built only when the imports for user name, domain and password all
    /// report true; otherwise it is null.
    /// </summary>
    private static void loadLoggingSettings(QUARONEX.LibGo.Helpers.Encryption enc, string filePath, out string folder, out LogonData? logonData)
    {
        QUARONEX.LibGo.Xml.ExportImportSettings settings = new QUARONEX.LibGo.Xml.ExportImportSettings(null);
        QUARONEX.LibGo.Xml.ImportErrorLogger importErrorLogger = new QUARONEX.LibGo.Xml.ImportErrorLogger();

        FileStream fs = File.OpenRead(filePath);
        byte[] bytes = QUARONEX.LibGo.Helpers.StreamExtensions.ReadRestOfStream(fs);
        fs.Close();
        fs.Dispose();

        var xmlDoc = QUARONEX.LibGo.Xml.XmlHelper.LoadFromXml(enc.DecryptStringFromBytes(bytes));
        var parent = xmlDoc.DocumentElement;

        folder = null;

        if (!QUARONEX.LibGo.Xml.XmlHelper.importValue(settings, parent, "Folder", ref folder, importErrorLogger))
        {
            folder = Path.GetDirectoryName(filePath);
        }

        folder = QUARONEX.LibGo.Helpers.FileHelpers.GetUNCPath(folder);

        string username = null;
        string domain = null;
        string password = null;

        // The && chain stops at the first import that reports false, so later fields are not read
        // and logonData becomes null.
        if (QUARONEX.LibGo.Xml.XmlHelper.importOptionalValue(settings, parent, "UserName", ref username, importErrorLogger) &&
            QUARONEX.LibGo.Xml.XmlHelper.importOptionalValue(settings, parent, "Domain", ref domain, importErrorLogger) &&
            QUARONEX.LibGo.Xml.XmlHelper.importOptionalValue(settings, parent, "Password", ref password, importErrorLogger))
        {
            logonData = new LogonData()
            {
                UserName = username,
                Domain = domain,
                Password = password,
                LogonType = LogonType.LOGON32_LOGON_NEW_CREDENTIALS,
                LogonProvider = LogonProvider.LOGON32_PROVIDER_DEFAULT,
            };
        }
        else
        {
            logonData = null;
        }
    }
}
