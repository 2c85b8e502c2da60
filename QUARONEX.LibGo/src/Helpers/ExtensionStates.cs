/*
 * Keeps an enabled flag per extension name, loaded from and saved to an XML file of ExtensionState
 * elements with name and enabled attributes. Changes through SetExtensionEnabledIntelligent
 * cascade: enabling pulls in every required extension, disabling switches off optional extensions
 * that require it, and a visited list stops repeats and cycles. CheckConsistency reruns the
 * enabling cascade after a load so saved states cannot leave requirements off. Status queries
 * treat an extension that AppConfig contains as licensed and read activation from the flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Helpers
{
    public class ExtensionStates
    {
        #region Fields

        private readonly AppConfig appConfig;
        /// <summary>
        /// Name to enabled flag; any name can be stored, including ones AppConfig does not know,
        /// and all are written back by SaveToFile.
        /// </summary>
        private readonly Dictionary<string, bool> extensionStates = new Dictionary<string, bool>();

        #endregion

        #region Construction

        public ExtensionStates(AppConfig appConfig)
        {
            this.appConfig = appConfig;
        }

        #endregion

        #region Handling

        public void LoadFromFile(string file)
        {
            try
            {
                if (File.Exists(file))
                {
                    var logger = new ImportErrorLogger();
                    // Parse and import errors are collected by the logger and reported once in
                    // finally; the outer catch covers failures outside it, such as the file check.
                    try
                    {
                        var doc = XmlHelper.LoadFromFile(file, out var settings);
                        var root = doc.SelectNodes("ExtensionStates/ExtensionState");

                        foreach (XmlNode node in root)
                        {
                            string name = "unknown";
                            var enabled = true;
                            // A node is applied only when both attributes import; the initial
                            // values are just the ref defaults.
                            if (XmlHelper.importAttribute(settings, node, "name", ref name, logger) &&
                                    XmlHelper.importAttribute(settings, node, "enabled", ref enabled, logger))
                            {
                                SetExtensionEnabled(name, enabled);
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        logger.LogException(exception);
                    }
                    finally
                    {
                        logger.GlobalLogErrorIfAny(null);
                    }
                }
            }
            catch(Exception ex)
            {
                GlobalLog.LogError(ex);
            }
            // Runs even when the file is missing or failed to parse, enabling the requirements of
            // whatever is already on.
            CheckConsistency();
        }

        public void SaveToFile(string file)
        {
            string dirPath = Path.GetDirectoryName(file);
            // The directory is created first so doc.Save has a place to write.
            FileHelpers.CreateDirectory(dirPath);
            var settings = new ExportImportSettings(dirPath);
            var doc = XmlHelper.CreateEmptyDoc();
            XmlNode root = doc.CreateElement("ExtensionStates");
            doc.AppendChild(root);
            foreach (var kvp in extensionStates)
            {
                XmlNode node = doc.CreateElement("ExtensionState");
                root.AppendChild(node);
                XmlHelper.exportAttribute(settings, doc, node, "name", kvp.Key);
                XmlHelper.exportAttribute(settings, doc, node, "enabled", kvp.Value);
            }
            doc.Save(file);
        }

        public bool IsExtensionEnabled(string extensionName)
        {
            // Unknown extensions return false without touching the map; a known one with no stored
            // state makes the indexer throw KeyNotFoundException.
            return appConfig.ContainsExtension(extensionName) && extensionStates[extensionName];
        }

        public void GetExtensionStatus(string extensionName, out bool licensed, out bool activated)
        {
            if (!appConfig.ContainsExtension(extensionName))
            {
                licensed = activated = false;
            }
            else
            {
                licensed = true;
                activated = extensionStates[extensionName];
            }
        }

        public void GetExtensionStatus(string[] extensionNames, out bool licensed, out bool activated)
        {
            // Starting from true means a null or empty list counts as licensed and activated;
            // activated becomes the AND of all flags.
            licensed = true;
            activated = true;

            if (extensionNames != null)
                foreach (var extensionName in extensionNames)
                {
                    // The first unknown name clears both outputs and stops, discarding any flags
                    // already combined.
                    if (!appConfig.ContainsExtension(extensionName))
                    {
                        licensed = activated = false;
                        return;
                    }
                    activated &= extensionStates[extensionName];
                }
        }

        public void SetExtensionEnabled(string name, bool enabled)
        {
            if (!extensionStates.TryAdd(name, enabled))
            {
                extensionStates[name] = enabled;
            }
        }

        public void SetExtensionEnabledIntelligent(string name, bool enabled, UniqueList<string> cache)
        {
            // The shared cache records every name already visited in this cascade, so each is set
            // once and a requirement cycle terminates.
            if (cache.Contains(name))
            {
                return;
            }

            cache.Add(name);
            SetExtensionEnabled(name, enabled);
            // Names AppConfig does not know are still stored but cascade no further.
            if (appConfig.TryGetExtension(name, out var config))
            {
                if (enabled)
                {
                    // enable all required extensions
                    foreach (var extension in config.Required)
                    {
                        // Example: A requires B and B requires C, so enabling A sets A, B and C
                        // true.
                        SetExtensionEnabledIntelligent(extension, true, cache);
                    }
                }
                else
                {
                    // we disabled an extension, retry disabling all optional features that depend on this extension
                    foreach (var target in appConfig.OptionalExtensions)
                    {
                        // Only targets in appConfig.OptionalExtensions are checked, and each whose
                        // Required list names this extension is disabled in turn.
                        if (target.Requires(config))
                        {
                            SetExtensionEnabledIntelligent(target.ExtensionName, false, cache);
                        }
                    }
                }
            }
        }

        public void SetExtensionEnabledIntelligent(string name, bool enabled)
        {
            SetExtensionEnabledIntelligent(name, enabled, new UniqueList<string>());
        }

        public void CheckConsistency()
        {
            // scan for extensions that are enabled and have missing requirements, if so enable them
            List<string> enabledExtensions = new List<string>();
            // Enabled names are collected first because the cascade can add new keys to
            // extensionStates, which must not change while it is enumerated.
            foreach (var kvp in extensionStates)
            {
                if (kvp.Value)
                {
                    enabledExtensions.Add(kvp.Key);
                }
            }
            // One cache for all names, so each extension is visited once across the whole scan.
            UniqueList<string> cache = new UniqueList<string>();
            foreach (var name in enabledExtensions)
            {
                SetExtensionEnabledIntelligent(name, true, cache);
            }
        }

        public ExtensionStates CreateCopy()
        {
            // The copy shares the same AppConfig but has its own map, so later changes to either
            // do not affect the other.
            ExtensionStates retVal = new ExtensionStates(appConfig);
            foreach (var kvp in extensionStates)
            {
                retVal.extensionStates.Add(kvp.Key, kvp.Value);
            }
            return retVal;
        }

        public void AcceptStates(ExtensionStates states)
        {
            // Entries from states overwrite or add to this map; names present only here are kept,
            // and no consistency pass follows.
            foreach (var kvp in states.extensionStates)
            {
                SetExtensionEnabled(kvp.Key, kvp.Value);
            }
        }

        #endregion
    }
}
