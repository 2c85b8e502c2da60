/*
 * Extends satellite information with point, line and polygon symbology that is shown in the
 * property grid, and handles its XML round trip and copying. Export and import both go through a
 * PropBag built by GetPropBag. That bag holds the object's properties, can attach symbol lists to
 * the three symbol properties, and is localized from a resource-backed table that is created once
 * and cached in a static field. After reading, import resolves the TLE URL against the import
 * settings. Both directions log exceptions instead of throwing them.
 */
#region Using directives
using System;
using System.Xml;
using System.Drawing.Design;
using System.ComponentModel;

using QUARONEX;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Drawing.Vector.UITypeEditors;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.Data.Numerics.SatOrbProp.Helpers;
#endregion

namespace QUARONEX.LibViewer.Extensions.SatOrbProp.Helpers {
	public class SopLayerSatelliteInformation : SatelliteInformation {
		#region private static member
		/// <summary>
		/// Built on first access by LocalizedLayerProperties and then reused for every bag.
		/// </summary>
		private static ILocalizedProperties localizedLayerProperties = null;
		#endregion
		#region public member
		/// <summary>
		/// Forwards to PointSymbology, so replacing that object changes what the grid shows and
		/// edits here.
		/// </summary>
		[PropGrid]
		[Category("Symbology")]
		[Editor(typeof(MultiPointSymbolEditor), typeof(UITypeEditor))]
		public MultiPointSymbol PointSymbol {
			get => PointSymbology.PointSymbol;
			set => PointSymbology.PointSymbol = value;
		}
		/// <summary>
		/// Forwards to LineSymbology in the same way.
		/// </summary>
		[PropGrid]
		[Category("Symbology")]
		[Editor(typeof(MultiPenEditor), typeof(UITypeEditor))]
		public MultiPen LinePen {
			get => LineSymbology.LinePen;
			set => LineSymbology.LinePen = value;
		}
		/// <summary>
		/// Forwards to PolygonSymbology in the same way.
		/// </summary>
		[PropGrid]
		[Category("Symbology")]
		[Editor(typeof(FillBrushEditor), typeof(UITypeEditor))]
		public FillBrush FillBrush {
			get => PolygonSymbology.FillBrush;
			set => PolygonSymbology.FillBrush = value;
		}

		/// <summary>
		/// Each instance starts with its own three symbology objects; CreateCopy duplicates them
		/// through their own CreateCopy.
		/// </summary>
		public Symbology PointSymbology { get; set; } = new Symbology();
		public Symbology LineSymbology { get; set; } = new Symbology();
		public Symbology PolygonSymbology { get; set; } = new Symbology();

		#endregion
		#region public method
		public override void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode) {
			try {
				// A failed export is only logged, and anything already written to the node stays
				// there.
				SopLayerSatelliteInformation.GetPropBag(this).ExportPropertiesToXml(exportSettings,
					xmlNode.OwnerDocument, xmlNode, false);
			}
			catch (Exception eX) {
				GlobalLog.LogError(eX, "Could not export SatelliteInformation to XML.");
			}
		}

		public static SopLayerSatelliteInformation ImportFromXml(ExportImportSettings importSettings,
			XmlNode xmlNode, ImportErrorLogger errorLogger) {
			// Starts from a default instance, so even after a failed import the caller gets an
			// object that holds defaults plus any properties read before the failure.
			SopLayerSatelliteInformation satelliteInformation = new SopLayerSatelliteInformation();
			PropBag bag = SopLayerSatelliteInformation.GetPropBag(satelliteInformation);
			try {
				bag.ImportPropertiesFromXml(importSettings, xmlNode, errorLogger, false, null);
				// Runs only after the bag has filled TleUrl, and is skipped if the bag import
				// throws.
				satelliteInformation.TleUrl = importSettings.GetAbsolutePath(satelliteInformation.TleUrl, false);
			}
			catch (Exception eX) { GlobalLog.LogError(eX, "Could not import SatelliteInformation from XML."); }
			return satelliteInformation;
		}

		public static ILocalizedProperties LocalizedLayerProperties {
			get {
				// The first caller loads the resource strings; later calls return the cached
				// object.
				if(localizedLayerProperties == null) {
					CachedLocalizedProperties locProps = new CachedLocalizedProperties(LocalizedEnums.Default,
							"LocalizedSatOrbPropSettings", true);
					locProps.LoadFromResManager(ResLibViewerExtSatOrbPropSettings.ResourceManager);
					localizedLayerProperties = locProps;
				}
				return localizedLayerProperties;
			}
		}

		public static PropBag GetPropBag(SopLayerSatelliteInformation satelliteInformation, IProperties changeHandler = null, SymbolLists symbolLists = null) {
			PropBag bag = new PropBag();
			// Adds the object's properties under the General category, tagged with a PropGrid
			// attribute and wired to the optional change handler.
			bag.addProperties(satelliteInformation, changeHandler, "General", new Attribute[] { new PropGridAttribute() } );
			// Symbol lists are attached only when they are given, and always to the same three
			// symbology properties.
			if(symbolLists != null) {
				bag["PointSymbol"].SetAttribute(new SymbologyListsAttribute(symbolLists));
				bag["LinePen"].SetAttribute(new SymbologyListsAttribute(symbolLists));
				bag["FillBrush"].SetAttribute(new SymbologyListsAttribute(symbolLists));
			}
			bag.Localize(LocalizedLayerProperties);
			return bag;
		}

		/// <summary>
		/// The three symbologies go through their own CreateCopy, while the remaining members are
		/// assigned as they are.
		/// </summary>
		public SopLayerSatelliteInformation CreateCopy() {
			return new SopLayerSatelliteInformation() {
				//Values of type QUARONEX.LibGo.Data.Numerics.SatOrbProp.Helpers.SatelliteInformation
				Name = Name,
				SatelliteName = SatelliteName,
				TleUrl = TleUrl,
				FOV = FOV,
				IFOV_deg = IFOV_deg,
				MaxOffNadirAngle = MaxOffNadirAngle,
				MinOffNadirAngle = MinOffNadirAngle,
				//Values of type QUARONEX.LibViewer.Extensions.SatOrbProp.Helpers.SopLayerSatelliteInformation
				PointSymbology = PointSymbology.CreateCopy(),
				LineSymbology = LineSymbology.CreateCopy(),
				PolygonSymbology = PolygonSymbology.CreateCopy(),
				//Values of type QUARONEX.LibGo.Data.Numerics.SatOrbProp.Helpers.SatelliteInformation
				Type = Type,
				IsGroup = IsGroup,
			};
		}

		/// <summary>
		/// Displays as Name, so this returns null when Name is null.
		/// </summary>
		public override string ToString() {
			return Name;
		}
		#endregion
	}
}
