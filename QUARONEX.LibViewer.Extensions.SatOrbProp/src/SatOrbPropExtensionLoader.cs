/*
 * Sets up the satellite orbit propagation extension. Initialization registers help topics, a help
 * menu command, a target layer tool and the day/night command. The class also holds process-wide
 * shared objects: a TLE cache, a weather service and a lazily built list of satellite
 * descriptions. That list combines one built-in XML file from the program folder with every XML
 * file in the user's extension folder. Later callers receive the same list instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Numerics.SatOrbProp.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Extensions.SatOrbProp.Helpers;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.Modules;
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibViewer.Extensions.SatOrbProp
{
    public class SatOrbPropExtensionLoader : ModuleBase
    {
        public const string Name = "SatOrbProp";

        public override string LocalizedCategory => ResLibViewerExtSatOrbPropStrings.Satellite_Orbit_Propagation;
        public override string LocalizedDescription => ResLibViewerExtSatOrbPropStrings.Satellite_Orbit_Propagation;


        public override void Initialize(MapViewerManager manager, PlugInControls plugInControls)
        {
            base.Initialize(manager, plugInControls);

            // Help topics are registered before the help menu command is created. The creator
            // returns early on repeat calls, so calling Initialize more than once does not
            // register topics twice.
            SatOrbPropHelp.HelpProviderCreator.CreateHelpProvider();
            new MapCommands.OpenSatOrbPropHelpCommand(manager, null,
                plugInControls.MenuManager.AddMenuItem(plugInControls.HelpMenuPath + "\\" + ResLibViewerStrings.Help_Extensions, ResLibViewerExtSatOrbPropStrings.Satellite_Orbit_Propagation));
            // The tool and command instances are not kept in fields here, and both get null for
            // their button and menu item.
            new MapTools.AddSopTargetLayerTool(manager, true, null, null);
            new AddDayNightLayerCommand(manager, arrangeable: true, null, null);
        }

        public static readonly TleCache TleCache = new TleCache(360.0d);
        public static readonly IWeatherService WeatherService = new OpenWeatherMapWeatherService("Authentication=ReplaceApiKey:OpenWeatherMap");

        static List<SopLayerSatelliteInformation> satelliteInformationList = null;
        /// <summary>
        /// Builds the list on the first call only. Later calls return the cached instance and
        /// ignore their appConfig argument, so the first caller's user folder decides which user
        /// files are included.
        /// </summary>
        public static List<SopLayerSatelliteInformation> GetSatelliteProperties(AppConfig appConfig)
        {
            if (satelliteInformationList == null)
            {
                // The built-in file is read outside any try/catch, so an error in it reaches the
                // caller, while errors in user files are only logged.
                satelliteInformationList = new List<SopLayerSatelliteInformation>();
                // Internally provided
                satelliteInformationList.AddRange(ReadSatelliteProperties(Path.Combine(MiscHelpers.ProgramFolder, "Extensions", SatOrbPropExtensionLoader.Name, "SatelliteInformation.xml")));
                // User Supplied
                var pathToUseSatInformation = Path.Combine(appConfig.UserFolderPath, SatOrbPropExtensionLoader.Name);
                if (Directory.Exists(pathToUseSatInformation))
                {
                    // Only the top level of the folder is searched, and files are read in the
                    // order Directory.GetFiles returns them. Duplicate satellites across files are
                    // all kept.
                    foreach (var file in Directory.GetFiles(pathToUseSatInformation, "*.xml", SearchOption.TopDirectoryOnly))
                    {
                        try
                        {
                            satelliteInformationList.AddRange(ReadSatelliteProperties(file));
                        }
                        catch (Exception ex)
                        {
                            GlobalLog.LogError(ex, "Problem reading Satellite Information from " + file);
                        }
                    }
                }
            }
            return satelliteInformationList;
        }

        /// <summary>
        /// Returns an empty array when the file does not exist, so a missing built-in file adds
        /// nothing to the list.
        /// </summary>
        private static SopLayerSatelliteInformation[] ReadSatelliteProperties(string file)
        {
            if (File.Exists(file))
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(file);
                var errorLogger = new ImportErrorLogger();
                SopLayerSatelliteInformation[] result = null;
                // The import settings receive the file's directory. Per-item import problems are
                // collected in errorLogger and written to the global log afterwards, not thrown.
                XmlHelper.importValue(new ExportImportSettings(Path.GetDirectoryName(file)), xmlDoc, "SatelliteInformation", ref result, errorLogger);
                errorLogger.GlobalLogErrorIfAny();
                return result;
            }
            return Array.Empty<SopLayerSatelliteInformation>();
        }
    }
}
