/*
 * Holds every setting of a correlation run as public fields with defaults and persists them as one
 * XML file. ExportToXml writes plain values as child elements of a "CorrelatorProject" root, each
 * named after its field. File lists become repeated "File" children, the spatial reference is
 * stored as WKT, and the pre-correlation settings and each CorrelSettings entry are written
 * through their property bags. ImportFromXml starts from a new project with the same defaults,
 * clears the default correlation entry and reads values back by element name, so element order in
 * the file does not matter. Values read as optional may be missing and then keep their defaults.
 */
namespace QUARONEX.LibGo.Processing.Correlator
{
    using System.Collections.Generic;
    using System.Xml;
    using QUARONEX.LibGo.CoordinateSystems;
    using QUARONEX.LibGo.Helpers;
    using QUARONEX.LibGo.PropertyBag;
    using QUARONEX.LibGo.Raster;
    using QUARONEX.LibGo.Xml;

    /// <summary>
    /// Settings of one correlation job, written to and read from XML by ExportToXml and
    /// ImportFromXml; every field that should survive a save needs a matching entry in both
    /// methods.
    /// </summary>
    public class CorrelatorProject
    {
        public string version;

        /// <summary>
        /// Read with importOptionalValue, so a file without this element keeps ".gpkg".
        /// </summary>
        public string VectorFormat = ".gpkg";

        public string masterFolder;

        public string slaveFolder;

        /// <summary>
        /// Saved as one "File" child per path under "MasterFiles"; import appends each child's
        /// inner text in document order.
        /// </summary>
        public List<string> masterFiles = new List<string>();

        /// <summary>
        /// Stored under "SlaveFiles" in the same way as masterFiles.
        /// </summary>
        public List<string> slaveFiles = new List<string>();

        /// <summary>
        /// Written after masterFileExtension but read after slaveFileExtension; the order does not
        /// matter because each value is found by element name.
        /// </summary>
        public bool useSlaveFilter;

        public string masterFileFilter;

        public string slaveFileFilter;

        public string masterFileExtension;

        public string slaveFileExtension;

        /// <summary>
        /// Both band numbers start at 1 and are saved and loaded as plain integers.
        /// </summary>
        public int m_band = 1;

        public int s_band = 1;

        public string outputFolder;

        public bool allowDiffRes;

        public bool allowDiffProj;

        /// <summary>
        /// Saved as WKT only when not null and rebuilt with SpatRefHelpers.CreateFromWkt only when
        /// that element is present, so a null reference stays null across a save and load.
        /// </summary>
        public ISpatRef spatialReference;

        public double destRes;

        public double noDataValue;

        public bool forceRPCTransformation = true;

        public bool dataExtent;

        public bool ignore1A;

        public double extentBuffer;

        /// <summary>
        /// Saved as the path string given; the DEM itself is not stored in the project file.
        /// </summary>
        public string DEMfile;

        public bool DEMisGeoidal;

        public bool writePixelValue;

        public short maxNoDataPerc;

        public string pairNameSchema;

        public bool sectorizeOnMaster;

        /// <summary>
        /// Sector sizes start at 300.0 in each direction and are read back with importValue.
        /// </summary>
        public double sectorSizeX = 300.0d;

        public double sectorSizeY = 300.0d;

        /// <summary>
        /// minOX and minOY start at 0 and are saved next to the sector sizes.
        /// </summary>
        public double minOX;

        public double minOY;

        public bool equidistant = true;

        /// <summary>
        /// Starts at 4 and is read back with importValue.
        /// </summary>
        public int numSectors = 4;

        public bool numSectorsPer100km2;

        /// <summary>
        /// Loaded from either an "excludeshp" or an "excludeLayer" element but always saved as
        /// "excludeLayer".
        /// </summary>
        public string excludeLayer;

        public bool multiPoints;

        public bool preCorrelation;

        /// <summary>
        /// Replaced on import by a fresh instance only when a "PreCorrelSettings" element exists;
        /// otherwise the instance created here stays.
        /// </summary>
        public PreCorrelSettings preCorrelSettings = new PreCorrelSettings();

        public bool skipOnPreCorrelFail;

        /// <summary>
        /// Starts with one default entry so a new project is usable; ImportFromXml clears it and
        /// rebuilds the list from the file.
        /// </summary>
        public List<CorrelSettings> correlSettings = new List<CorrelSettings>() { new CorrelSettings() };

        /// <summary>
        /// Start at 1 and 100 respectively and are read with importValue.
        /// </summary>
        public int lineScale1 = 1;

        public int lineScale2 = 100;

        /// <summary>
        /// multiCore and keepDataInMemory start as true and, unlike the co-registration values, are
        /// read with importValue.
        /// </summary>
        public bool multiCore = true;

        public bool keepDataInMemory = true;

        public bool writeChips;

        public int maxValPerSector = 1;

        public double minSuccesRate = 1.0d;

        public bool adapt1Acellsize;

        /// <summary>
        /// Last value read with importValue; everything read after it is optional.
        /// </summary>
        public bool completeLog = true;

        /// <summary>
        /// The co-registration fields default to off for coReg and on for both flags after it, with
        /// SixPointTransform and Cubic as the enum defaults.
        /// </summary>
        public bool coReg;

        public bool coRegMasterToSlave = true;

        public bool coRegKeepResolution = true;

        public PointCoordTansformType coRegPointCoordTansformType = PointCoordTansformType.SixPointTransform; // the second-order polynomial (six terms)

        /// <summary>
        /// Read with importOptionalValue, so a file without it keeps Cubic.
        /// </summary>
        public ResamplingTypes coRegResamplingType = ResamplingTypes.Cubic;

        /// <summary>
        /// Writes all settings under a "CorrelatorProject" root element and overwrites the file;
        /// the file's directory is handed to the export settings.
        /// </summary>
        public void ExportToXml(string file)
		{
			// The settings object is built from the target directory before anything is written,
			// and the same instance is used for every value and property bag.
			ExportImportSettings eis = new ExportImportSettings(System.IO.Path.GetDirectoryName(file));
			XmlDocument doc = XmlHelper.CreateEmptyDoc();
			XmlNode rootNode = doc.CreateElement("CorrelatorProject");
			doc.AppendChild(rootNode);

			XmlHelper.exportValue(eis, doc, rootNode, nameof(VectorFormat), VectorFormat);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(masterFolder), masterFolder);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(slaveFolder), slaveFolder);
			// The "MasterFiles" and "SlaveFiles" wrapper elements are created even when the list
			// is empty, giving an element with no children.
			XmlNode mfNode = XmlHelper.createNode(doc, rootNode, "MasterFiles");
			foreach (string fileN in masterFiles)
			{
				// Every path becomes a separate "File" element with the same name, which import
				// reads back with SelectNodes.
				XmlHelper.exportValue(eis, doc, mfNode, "File", fileN);
			}
			XmlNode sfNode = XmlHelper.createNode(doc, rootNode, "SlaveFiles");
			foreach (string fileN in slaveFiles)
			{
				XmlHelper.exportValue(eis, doc, sfNode, "File", fileN);
			}
			XmlHelper.exportValue(eis, doc, rootNode, nameof(masterFileFilter), masterFileFilter);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(masterFileExtension), masterFileExtension);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(useSlaveFilter), useSlaveFilter);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(slaveFileFilter), slaveFileFilter);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(slaveFileExtension), slaveFileExtension);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(outputFolder), outputFolder);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(allowDiffRes), allowDiffRes);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(allowDiffProj), allowDiffProj);
			// Left out when null, so loading such a file keeps spatialReference null.
			if (spatialReference != null)
			{
				XmlHelper.exportValue(eis, doc, rootNode, nameof(spatialReference), spatialReference.GetSpatRefWkt());
			}
			XmlHelper.exportValue(eis, doc, rootNode, nameof(destRes), destRes);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(noDataValue), noDataValue);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(m_band), m_band);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(s_band), s_band);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(dataExtent), dataExtent);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(ignore1A), ignore1A);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(forceRPCTransformation), forceRPCTransformation);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(extentBuffer), extentBuffer);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(DEMfile), DEMfile);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(DEMisGeoidal), DEMisGeoidal);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(writePixelValue), writePixelValue);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(maxNoDataPerc), maxNoDataPerc);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(pairNameSchema), pairNameSchema);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(sectorizeOnMaster), sectorizeOnMaster);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(sectorSizeX), sectorSizeX);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(sectorSizeY), sectorSizeY);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(minOX), minOX);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(minOY), minOY);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(equidistant), equidistant);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(numSectors), numSectors);
            XmlHelper.exportValue(eis, doc, rootNode, nameof(numSectorsPer100km2), numSectorsPer100km2);
            XmlHelper.exportValue(eis, doc, rootNode, nameof(excludeLayer), excludeLayer);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(multiPoints), multiPoints);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(preCorrelation), preCorrelation);
            XmlHelper.exportValue(eis, doc, rootNode, nameof(skipOnPreCorrelFail), skipOnPreCorrelFail);
            // With null preCorrelSettings no "PreCorrelSettings" element is written at all, and
            // loading then keeps the default instance.
            var correlPropBag = preCorrelSettings?.PropBag;
            correlPropBag?.ExportPropertiesToXml(eis, doc, XmlHelper.createNode(doc, rootNode, "PreCorrelSettings"));
            // The wrapper is written even when the list is empty.
            XmlNode csListNode = XmlHelper.createNode(doc, rootNode, "CorrelSettingsList");
			// One "CorrelSettings" element per entry, in list order, so the order survives a round
			// trip.
			foreach (CorrelSettings correlSettings  in correlSettings)
			{
				// Each entry writes its own PropBag into a fresh "CorrelSettings" element, the
				// element that the import loop feeds to a new CorrelSettings.
				correlSettings.PropBag.ExportPropertiesToXml(eis, doc, XmlHelper.createNode(doc, csListNode, "CorrelSettings"));
			}
			XmlHelper.exportValue(eis, doc, rootNode, nameof(lineScale1), lineScale1);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(lineScale2), lineScale2);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(multiCore), multiCore);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(keepDataInMemory), keepDataInMemory);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(writeChips), writeChips);
            XmlHelper.exportValue(eis, doc, rootNode, nameof(maxValPerSector), maxValPerSector);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(minSuccesRate), minSuccesRate);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(adapt1Acellsize), adapt1Acellsize);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(completeLog), completeLog);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(coReg), coReg);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(coRegMasterToSlave), coRegMasterToSlave);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(coRegKeepResolution), coRegKeepResolution);
			// The two enums go through the same exportValue call as the scalars and are read back
			// with importOptionalValue.
			XmlHelper.exportValue(eis, doc, rootNode, nameof(coRegPointCoordTansformType), coRegPointCoordTansformType);
			XmlHelper.exportValue(eis, doc, rootNode, nameof(coRegResamplingType), coRegResamplingType);
			// Saving is the last step, so an exception in any earlier call leaves an existing file
			// unchanged; otherwise doc.Save replaces it.
			doc.Save(file);
		}

		/// <summary>
		/// Builds a project from a file written by ExportToXml. Elements read with
		/// importOptionalValue may be absent and then keep the field defaults; the others go
		/// through importValue with the error logger.
		/// </summary>
		public static CorrelatorProject ImportFromXml(string file)
		{
			// One logger is shared by every value import and by the property-bag imports below.
			ImportErrorLogger iel = new ImportErrorLogger();
			CorrelatorProject correlatorProject = new CorrelatorProject();
			// The default CorrelSettings entry is dropped so the list holds only what the file
			// contains.
			correlatorProject.correlSettings.Clear();
			ExportImportSettings eis;
			// LoadFromFile also hands back the ExportImportSettings that every import call below
			// uses.
			XmlDocument doc = XmlHelper.LoadFromFile(file, out eis);
			// A file whose root element is not "CorrelatorProject" leaves rootNode null.
			XmlNode rootNode = doc.SelectSingleNode("CorrelatorProject");
			// Only VectorFormat among the first values is optional; the folder and filter strings
			// that follow use importValue.
			XmlHelper.importOptionalValue(eis, rootNode, nameof(VectorFormat), ref correlatorProject.VectorFormat, iel);
			XmlHelper.importValue(eis, rootNode, nameof(masterFolder), ref correlatorProject.masterFolder, iel);
			XmlHelper.importValue(eis, rootNode, nameof(slaveFolder), ref correlatorProject.slaveFolder, iel);
			// A missing "MasterFiles" or "SlaveFiles" element leaves the file list empty.
			XmlNode mfNode = rootNode.SelectSingleNode("MasterFiles");
			if (mfNode != null)
			{
				foreach (XmlNode fileNode in mfNode.SelectNodes("File"))
				{
					// Paths are taken as the element's inner text and appended in document order
					// to the empty lists of the new project.
					correlatorProject.masterFiles.Add(fileNode.InnerText);
				}
			}
			XmlNode sfNode = rootNode.SelectSingleNode("SlaveFiles");
			if (sfNode != null)
			{
				foreach (XmlNode fileNode in sfNode.SelectNodes("File"))
				{
					correlatorProject.slaveFiles.Add(fileNode.InnerText);
				}
			}
			XmlHelper.importValue(eis, rootNode, nameof(masterFileFilter), ref correlatorProject.masterFileFilter, iel);
			XmlHelper.importValue(eis, rootNode, nameof(slaveFileFilter), ref correlatorProject.slaveFileFilter, iel);
			XmlHelper.importValue(eis, rootNode, nameof(masterFileExtension), ref correlatorProject.masterFileExtension, iel);
			XmlHelper.importValue(eis, rootNode, nameof(slaveFileExtension), ref correlatorProject.slaveFileExtension, iel);
			XmlHelper.importValue(eis, rootNode, nameof(useSlaveFilter), ref correlatorProject.useSlaveFilter, iel);
			XmlHelper.importValue(eis, rootNode, nameof(outputFolder), ref correlatorProject.outputFolder, iel);
			XmlHelper.importValue(eis, rootNode, nameof(allowDiffRes), ref correlatorProject.allowDiffRes, iel);
			XmlHelper.importValue(eis, rootNode, nameof(allowDiffProj), ref correlatorProject.allowDiffProj, iel);
			string spWkt = null;
			// The WKT is turned into a spatial reference only when the element is present.
			if (XmlHelper.importOptionalValue(eis, rootNode, nameof(spatialReference), ref spWkt, iel))
			{
				correlatorProject.spatialReference = SpatRefHelpers.CreateFromWkt(spWkt, true);
			}
			XmlHelper.importValue(eis, rootNode, nameof(destRes), ref correlatorProject.destRes, iel);
			XmlHelper.importValue(eis, rootNode, nameof(noDataValue), ref correlatorProject.noDataValue, iel);
			XmlHelper.importValue(eis, rootNode, nameof(m_band), ref correlatorProject.m_band, iel);
			XmlHelper.importValue(eis, rootNode, nameof(s_band), ref correlatorProject.s_band, iel);
			XmlHelper.importValue(eis, rootNode, nameof(dataExtent), ref correlatorProject.dataExtent, iel);
			XmlHelper.importValue(eis, rootNode, nameof(ignore1A), ref correlatorProject.ignore1A, iel);
			XmlHelper.importValue(eis, rootNode, nameof(forceRPCTransformation), ref correlatorProject.forceRPCTransformation, iel);
			XmlHelper.importValue(eis, rootNode, nameof(extentBuffer), ref correlatorProject.extentBuffer, iel);
			XmlHelper.importValue(eis, rootNode, nameof(DEMfile), ref correlatorProject.DEMfile, iel);
			XmlHelper.importValue(eis, rootNode, nameof(DEMisGeoidal), ref correlatorProject.DEMisGeoidal, iel);
			XmlHelper.importValue(eis, rootNode, nameof(writePixelValue), ref correlatorProject.writePixelValue, iel);
			XmlHelper.importValue(eis, rootNode, nameof(maxNoDataPerc), ref correlatorProject.maxNoDataPerc, iel);
			XmlHelper.importValue(eis, rootNode, nameof(pairNameSchema), ref correlatorProject.pairNameSchema, iel);
			XmlHelper.importValue(eis, rootNode, nameof(sectorizeOnMaster), ref correlatorProject.sectorizeOnMaster, iel);
			XmlHelper.importValue(eis, rootNode, nameof(sectorSizeX), ref correlatorProject.sectorSizeX, iel);
			XmlHelper.importValue(eis, rootNode, nameof(sectorSizeY), ref correlatorProject.sectorSizeY, iel);
			XmlHelper.importValue(eis, rootNode, nameof(minOX), ref correlatorProject.minOX, iel);
			XmlHelper.importValue(eis, rootNode, nameof(minOY), ref correlatorProject.minOY, iel);
			XmlHelper.importValue(eis, rootNode, nameof(equidistant), ref correlatorProject.equidistant, iel);
			XmlHelper.importValue(eis, rootNode, nameof(numSectors), ref correlatorProject.numSectors, iel);
            // Optional, so a file without it leaves numSectorsPer100km2 false.
            XmlHelper.importOptionalValue(eis, rootNode, nameof(numSectorsPer100km2), ref correlatorProject.numSectorsPer100km2, iel);
            // "excludeshp" is read first and "excludeLayer" second, so when both exist the
            // "excludeLayer" value wins.
            XmlHelper.importOptionalValue(eis, rootNode, "excludeshp", ref correlatorProject.excludeLayer, iel);
            XmlHelper.importOptionalValue(eis, rootNode, nameof(excludeLayer), ref correlatorProject.excludeLayer, iel);
			XmlHelper.importValue(eis, rootNode, nameof(multiPoints), ref correlatorProject.multiPoints, iel);
			XmlHelper.importValue(eis, rootNode, nameof(preCorrelation), ref correlatorProject.preCorrelation, iel);
			XmlHelper.importValue(eis, rootNode, nameof(skipOnPreCorrelFail), ref correlatorProject.skipOnPreCorrelFail, iel);
            var correlPropBagNode = rootNode.SelectSingleNode("PreCorrelSettings");
            if (correlPropBagNode != null)
            {
                correlatorProject.preCorrelSettings = new PreCorrelSettings();
                // Properties are read into the fresh instance with the same settings and logger as
                // the plain values.
                correlatorProject.preCorrelSettings.PropBag.ImportPropertiesFromXml(eis, correlPropBagNode, iel);
            }
			// "CorrelSettingsList" is selected with no null check, so a file without that element
			// makes this line throw.
			foreach (XmlNode correlSettingsNode in rootNode.SelectSingleNode("CorrelSettingsList").SelectNodes("CorrelSettings"))
			{
				// Each element gets its own new CorrelSettings, so the list ends with one entry
				// per element in file order; a wrapper with no children leaves the list empty.
				CorrelSettings correlSettings = new CorrelSettings();
				correlSettings.PropBag.ImportPropertiesFromXml(eis, correlSettingsNode, iel);
				correlatorProject.correlSettings.Add(correlSettings);
			}
			// Read after the correlation settings; like the other plain values, their position in
			// the file makes no difference.
			XmlHelper.importValue(eis, rootNode, nameof(lineScale1), ref correlatorProject.lineScale1, iel);
			XmlHelper.importValue(eis, rootNode, nameof(lineScale2), ref correlatorProject.lineScale2, iel);
			XmlHelper.importValue(eis, rootNode, nameof(multiCore), ref correlatorProject.multiCore, iel);
			XmlHelper.importValue(eis, rootNode, nameof(keepDataInMemory), ref correlatorProject.keepDataInMemory, iel);
			XmlHelper.importValue(eis, rootNode, nameof(writeChips), ref correlatorProject.writeChips, iel);
            XmlHelper.importValue(eis, rootNode, nameof(maxValPerSector), ref correlatorProject.maxValPerSector, iel);
			XmlHelper.importValue(eis, rootNode, nameof(minSuccesRate), ref correlatorProject.minSuccesRate, iel);
			XmlHelper.importValue(eis, rootNode, nameof(adapt1Acellsize), ref correlatorProject.adapt1Acellsize, iel);
			XmlHelper.importValue(eis, rootNode, nameof(completeLog), ref correlatorProject.completeLog, iel);
			// The co-registration values are optional, so files without them load with the field
			// defaults.
			XmlHelper.importOptionalValue(eis, rootNode, nameof(coReg), ref correlatorProject.coReg, iel);
			XmlHelper.importOptionalValue(eis, rootNode, nameof(coRegMasterToSlave), ref correlatorProject.coRegMasterToSlave, iel);
			XmlHelper.importOptionalValue(eis, rootNode, nameof(coRegKeepResolution), ref correlatorProject.coRegKeepResolution, iel);
			XmlHelper.importOptionalValue(eis, rootNode, nameof(coRegPointCoordTansformType), ref correlatorProject.coRegPointCoordTansformType, iel);
			XmlHelper.importOptionalValue(eis, rootNode, nameof(coRegResamplingType), ref correlatorProject.coRegResamplingType, iel);
			// The project is returned as read, with defaults left in place wherever an optional
			// element was missing.
			return correlatorProject;
		}


	}
}
