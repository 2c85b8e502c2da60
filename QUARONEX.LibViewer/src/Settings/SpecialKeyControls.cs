/*
 * Builds the full set of named keyboard controls for the map viewer in one pass: the constructor
 * creates every control, hands each one this list as its owner, and stores it in a read-only field
 * so callers reach a control by field name. Each control carries a string resource for its label,
 * a group string (map viewing, common or feature editing), an optional image, a dotted identifier
 * string and a default key. Feature-editing controls also carry an extension requirement built
 * once at the start of the constructor from the application config, so all of them share one of
 * two requirement objects.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.Helpers.KeyShortCuts;

namespace QUARONEX.LibViewer.Settings
{
	/// <summary>
	/// The fields are readonly, so every control is fixed once the constructor returns; callers
	/// change a control's key through the control, never by swapping the field.
	/// </summary>
	public class SpecialKeyControls : KeyControlsList
	{
		#region Instructions

		/// <summary>
		/// Viewer toggles and actions on the selected layers, all in the map viewing or common
		/// groups and none gated by an extension.
		/// </summary>
		public readonly SpecialKeyControl ZoomToSpecificMapScale;
		public readonly SpecialKeyControl InstantPan;
		public readonly SpecialKeyControl ToggleSelected;
		public readonly SpecialKeyControl ToggleSelectedGlobal;
		public readonly SpecialKeyControl ActivateSelected;
		public readonly SpecialKeyControl DeactivateSelected;
		public readonly SpecialKeyControl ToggleLighting;
		public readonly SpecialKeyControl ToggleShadows;
		public readonly SpecialKeyControl ToggleStereo;
		public readonly SpecialKeyControl ToggleScalebar;
		public readonly SpecialKeyControl ToggleGrid;

		/// <summary>
		/// Arrow-key panning, bound by default to Up, Left, Down and Right.
		/// </summary>
		public readonly SpecialKeyControl PanUp;
		public readonly SpecialKeyControl PanLeft;
		public readonly SpecialKeyControl PanDown;
		public readonly SpecialKeyControl PanRight;

		/// <summary>
		/// Sketch and digitizing controls; most of these are given an extension requirement in the
		/// constructor.
		/// </summary>
		public readonly SpecialKeyControl BeginEndSketch;
		public readonly SpecialKeyControl SetSketchConstraint;
		public readonly SpecialKeyControl ToggleKeepLastSketchConstraint;
		public readonly SpecialKeyControl Set90SketchConstraint;
		public readonly SpecialKeyControl Set180SketchConstraint;
		public readonly SpecialKeyControl ToggleSketchTracing;
		public readonly SpecialKeyControl ReverseSketch;
		public readonly SpecialKeyControl ToggleDrawFeatureVertices;
		public readonly SpecialKeyControl TemporaryDisableSnapping;
		public readonly SpecialKeyControl TemporaryDisableTracing;
		public readonly SpecialKeyControl ToggleDrawFeatureLayers;
		public readonly SpecialKeyControl ToggleDrawFeatureLabels;
		public readonly SpecialKeyControl ToggleDrawCommonLineForMultiReshape;

		/// <summary>
		/// The only field of a different control type, though it is built with the same argument
		/// pattern as the others.
		/// </summary>
		public readonly ShowDigitzingHaloControl ShowDigitizingHalo;

		#endregion

		/// <summary>
		/// Dialog openers in the common group, with no default key and no extension requirement.
		/// </summary>
		public readonly SpecialKeyControl ShowSettingsDialog;
		public readonly SpecialKeyControl ShowEditingSettingsDialog;
		public readonly SpecialKeyControl ShowExtensionsDialog;

		public readonly SpecialKeyControl OpenAttributeTable;

		/// <summary>
		/// Both toggles have no default key.
		/// </summary>
		public readonly SpecialKeyControl ToggleUseDefinitionQueries;
		public readonly SpecialKeyControl ToggleShowSnapHint;

		/// <summary>
		/// The only control built without a key argument, so its default comes from the control's
		/// shorter constructor.
		/// </summary>
		public readonly SpecialKeyControl ToggleUseAsDem;

		#region Constructor

		/// <summary>
		/// The manager goes to the base list; the config is read only to build the two extension
		/// requirements below.
		/// </summary>
		public SpecialKeyControls (AppConfig appConfig, KeyShortCutManager manager) : base (manager)
		{
			// Both extension names go into one requirement, shared by eleven editing controls.
			ExtensionRequirement required1 = ExtensionRequirement.Create (appConfig, false, "BasicGraphicsEditTools", "BasicFeatureEditTools");
			// Used by a single control, the multi-reshape common-line toggle.
			ExtensionRequirement required2 = ExtensionRequirement.Create (appConfig, false, "AdvancedFeatureEditTools");

			#region mapping

			// Space is the default for instant pan, so no other control here takes Space.
			InstantPan = new SpecialKeyControl (this, ResLibViewerStrings.Instant_Pan, ResLibViewerStrings.Map_Viewing_Controls, ResLibViewerImages.Pan, "QUARONEX.LibViewer.SpecialKeyControls.InstantPan", System.Windows.Forms.Keys.Space);
			// Arrow keys carry no modifier, so they remain distinct from any Control-modified
			// binding below.
			PanUp = new SpecialKeyControl (this, ResLibViewerStrings.Pan_Up, ResLibViewerStrings.Map_Viewing_Controls, ResLibViewerImages.Pan, "QUARONEX.LibViewer.SpecialKeyControls.PanUp", System.Windows.Forms.Keys.Up);
			PanLeft = new SpecialKeyControl (this, ResLibViewerStrings.Pan_Left, ResLibViewerStrings.Map_Viewing_Controls, ResLibViewerImages.Pan, "QUARONEX.LibViewer.SpecialKeyControls.PanLeft", System.Windows.Forms.Keys.Left);
			PanDown = new SpecialKeyControl (this, ResLibViewerStrings.Pan_Down, ResLibViewerStrings.Map_Viewing_Controls, ResLibViewerImages.Pan, "QUARONEX.LibViewer.SpecialKeyControls.PanDown", System.Windows.Forms.Keys.Down);
			PanRight = new SpecialKeyControl (this, ResLibViewerStrings.Pan_Right, ResLibViewerStrings.Map_Viewing_Controls, ResLibViewerImages.Pan, "QUARONEX.LibViewer.SpecialKeyControls.PanRight", System.Windows.Forms.Keys.Right);

			// No two controls in this constructor share a non-None default key; binding a new
			// control to, for example, G would give it the same default as ToggleGrid.
			ZoomToSpecificMapScale = new SpecialKeyControl (this, ResLibViewerStrings.Zoom_to_specific_map_scale, ResLibViewerStrings.Map_Viewing_Controls, ResLibViewerImages.zoom_specific, "QUARONEX.LibViewer.SpecialKeyControls.ZoomToSpecificMapScale", System.Windows.Forms.Keys.Z);
			// Keys.None is the zero value of the WinForms Keys enum, so this control starts with
			// no key bound until a user assigns one.
			OpenAttributeTable = new SpecialKeyControl (this, ResLibViewerStrings.Open_Attribute_Table, ResLibViewerStrings.Common, ResLibViewerImages.table, "QUARONEX.LibViewer.SpecialKeyControls.OpenAttributeTable", System.Windows.Forms.Keys.None);
			ToggleSelected = new SpecialKeyControl (this, ResLibViewerStrings.Toggle_Selected_Layer_s_, ResLibViewerStrings.Map_Viewing_Controls, ResLibViewerImages.Toggle_Checked, "QUARONEX.LibViewer.SpecialKeyControls.ToggleSelected", System.Windows.Forms.Keys.X);
			ToggleSelectedGlobal = new SpecialKeyControl (this, ResLibViewerStrings.Toggle_Selected_Layer_s__globally, ResLibViewerStrings.Map_Viewing_Controls, ResLibViewerImages.Toggle_Checked, "QUARONEX.LibViewer.SpecialKeyControls.ToggleSelectedGlobal", System.Windows.Forms.Keys.C);
			ActivateSelected = new SpecialKeyControl (this, ResLibViewerStrings.Check_Selected, ResLibViewerStrings.Map_Viewing_Controls, ResLibViewerImages.Check_All, "QUARONEX.LibViewer.SpecialKeyControls.ActivateSelected", System.Windows.Forms.Keys.None);
			DeactivateSelected = new SpecialKeyControl (this, ResLibViewerStrings.UnCheck_Selected, ResLibViewerStrings.Map_Viewing_Controls, ResLibViewerImages.Uncheck_All, "QUARONEX.LibViewer.SpecialKeyControls.DeactivateSelected", System.Windows.Forms.Keys.None);
			ToggleLighting = new SpecialKeyControl (this, ResLibViewerStrings.Toggle_Lighting, ResLibViewerStrings.Map_Viewing_Controls, ResLibViewerImages.Hillshade, "QUARONEX.LibViewer.SpecialKeyControls.ToggleLighting", System.Windows.Forms.Keys.L);
			// Keys.Control | Keys.L is a separate key value from plain L, so Ctrl+L toggles
			// shadows while L alone toggles lighting.
			ToggleShadows = new SpecialKeyControl (this, ResLibViewerStrings.EnableDisableShadows, ResLibViewerStrings.Map_Viewing_Controls, ResLibViewerImages.shadows, "QUARONEX.LibViewer.SpecialKeyControls.ToggleShadows", System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.L);
			ToggleStereo = new SpecialKeyControl (this, ResLibViewerStrings.Toggle_Stereo_Rendering, ResLibViewerStrings.Map_Viewing_Controls, ResLibViewerImages.Anaglyph, "QUARONEX.LibViewer.SpecialKeyControls.ToggleStereo", System.Windows.Forms.Keys.K);
			ToggleScalebar = new SpecialKeyControl (this, ResLibViewerStrings.Toggle_Scalebar, ResLibViewerStrings.Map_Viewing_Controls, ResLibViewerImages.Scalebar, "QUARONEX.LibViewer.SpecialKeyControls.ToggleScalebar", System.Windows.Forms.Keys.B);
			ToggleGrid = new SpecialKeyControl (this, ResLibViewerStrings.Toggle_Grid, ResLibViewerStrings.Map_Viewing_Controls, ResLibViewerImages.Grid, "QUARONEX.LibViewer.SpecialKeyControls.ToggleGrid", System.Windows.Forms.Keys.G);

			// Function keys F2, F3, F4 and F6 go to the sketch controls; F5 is left unbound by
			// this class.
			BeginEndSketch = new SpecialKeyControl (this, ResLibViewerStrings.Begin_End_Sketch, ResLibViewerStrings.Feature_Editing, ResLibViewerImages.FeatureEdit, "QUARONEX.LibViewer.SpecialKeyControls.BeginEndSketch", System.Windows.Forms.Keys.F2, required1);
			SetSketchConstraint = new SpecialKeyControl (this, ResLibViewerStrings.Set_Sketch_Constraint, ResLibViewerStrings.Feature_Editing, ResLibViewerImages.FeatureEdit, "QUARONEX.LibViewer.SpecialKeyControls.SetSketchConstraint", System.Windows.Forms.Keys.F3, required1);
			// The three constraint shortcuts that follow have no default key but still need the
			// first extension requirement.
			ToggleKeepLastSketchConstraint = new SpecialKeyControl (this, ResLibViewerStrings.Toggle_Keep_Last_Sketch_Constraint, ResLibViewerStrings.Feature_Editing, ResLibViewerImages.FeatureEdit, "QUARONEX.LibViewer.SpecialKeyControls.SetLastSketchConstraint", System.Windows.Forms.Keys.None, required1);
			Set90SketchConstraint = new SpecialKeyControl (this, ResLibViewerStrings.Set90SketchConstraint, ResLibViewerStrings.Feature_Editing, ResLibViewerImages.FeatureEdit, "QUARONEX.LibViewer.SpecialKeyControls.Set90SketchConstraint", System.Windows.Forms.Keys.None, required1);
			Set180SketchConstraint = new SpecialKeyControl (this, ResLibViewerStrings.Set180SketchConstraint, ResLibViewerStrings.Feature_Editing, ResLibViewerImages.FeatureEdit, "QUARONEX.LibViewer.SpecialKeyControls.Set180SketchConstraint", System.Windows.Forms.Keys.None, required1);
			ToggleSketchTracing = new SpecialKeyControl (this, ResLibViewerStrings.Toggle_Sketch_Tracing, ResLibViewerStrings.Feature_Editing, ResLibViewerImages.FeatureEdit, "QUARONEX.LibViewer.SpecialKeyControls.ToggleSketchTracing", System.Windows.Forms.Keys.F4, required1);
			ReverseSketch = new SpecialKeyControl (this, ResLibViewerStrings.Reverse_Current_Sketch, ResLibViewerStrings.Feature_Editing, ResLibViewerImages.FeatureEdit, "QUARONEX.LibViewer.SpecialKeyControls.ReverseSketch", System.Windows.Forms.Keys.F6, required1);
			// A null image is passed where a control has no icon; this happens for several
			// controls, both gated and ungated.
			TemporaryDisableSnapping = new SpecialKeyControl (this, ResLibViewerStrings.Temporary_disable_snapping, ResLibViewerStrings.Feature_Editing, null, "QUARONEX.LibViewer.SpecialKeyControls.TemporaryDisableSnapping", System.Windows.Forms.Keys.N, required1);
			TemporaryDisableTracing = new SpecialKeyControl (this, ResLibViewerStrings.Temporary_disable_tracing, ResLibViewerStrings.Feature_Editing, null, "QUARONEX.LibViewer.SpecialKeyControls.TemporaryDisableTracing", System.Windows.Forms.Keys.M, required1);
			// Vertex drawing sits with the feature controls but belongs to the map viewing group
			// and takes no requirement, so it stays available without the editing extensions.
			ToggleDrawFeatureVertices = new SpecialKeyControl (this, ResLibViewerStrings.Toggle_draw_vertices, ResLibViewerStrings.Map_Viewing_Controls, null, "QUARONEX.LibViewer.SpecialKeyControls.ToggleDrawFeatureVertices", System.Windows.Forms.Keys.V);
			ToggleDrawFeatureLayers = new SpecialKeyControl (this, ResLibViewerStrings.Toggle_Vector_Layers, ResLibViewerStrings.Map_Viewing_Controls, null, "QUARONEX.LibViewer.SpecialKeyControls.ToggleDrawFeatureLayers", System.Windows.Forms.Keys.None);
			ToggleDrawFeatureLabels = new SpecialKeyControl (this, ResLibViewerStrings.Toggle_draw_labels, ResLibViewerStrings.Map_Viewing_Controls, null, "QUARONEX.LibViewer.SpecialKeyControls.ToggleDrawFeatureLabels", System.Windows.Forms.Keys.None);
			// This is the one Feature_Editing control gated by the second requirement rather than
			// the first, so it depends on a different extension.
			ToggleDrawCommonLineForMultiReshape = new SpecialKeyControl (this, ResLibViewerStrings.ToogleDrawCommonLineForMultiReshape, ResLibViewerStrings.Feature_Editing, ResLibViewerImages.MultiReshapeTool, "QUARONEX.LibViewer.SpecialKeyControls.ToggleDrawCommonLineForMultiReshape", System.Windows.Forms.Keys.None, required2);
			// Built as ShowDigitzingHaloControl and not SpecialKeyControl, with Ctrl+H and the
			// first requirement.
			ShowDigitizingHalo = new ShowDigitzingHaloControl (this, ResLibViewerStrings.Show_Digitizing_Halo, ResLibViewerStrings.Feature_Editing, null, "QUARONEX.LibViewer.SpecialKeyControls.ShowDigitizingHalo", System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.H, required1);
			// Every control in the common group is built without an extension requirement.
			ShowSettingsDialog = new SpecialKeyControl (this, ResLibViewerStrings.Show_Settings, ResLibViewerStrings.Common, ResLibViewerImages.settings, "QUARONEX.LibViewer.SpecialKeyControls.ShowSettingsDialog", System.Windows.Forms.Keys.None);
			ShowEditingSettingsDialog = new SpecialKeyControl (this, ResLibViewerStrings.Show_Editing_Settings, ResLibViewerStrings.Common, null, "QUARONEX.LibViewer.SpecialKeyControls.ShowEditingSettingsDialog", System.Windows.Forms.Keys.None);
			ShowExtensionsDialog = new SpecialKeyControl (this, ResLibViewerStrings.Show_Extensions, ResLibViewerStrings.Common, null, "QUARONEX.LibViewer.SpecialKeyControls.ShowExtensionsDialog", System.Windows.Forms.Keys.None);
			ToggleUseDefinitionQueries = new SpecialKeyControl (this, ResLibViewerStrings.Toggle_Use_Definition_Queries, ResLibViewerStrings.Common, null, "QUARONEX.LibViewer.SpecialKeyControls.ToggleUseDefinitionQueries", System.Windows.Forms.Keys.None);
			// Ctrl+G differs from plain G used by ToggleGrid, and this one is gated by the first
			// requirement while the grid toggle is not.
			ToggleShowSnapHint = new SpecialKeyControl (this, ResLibViewerStrings.Toggle_Show_Snap_Hint, ResLibViewerStrings.Feature_Editing, null, "QUARONEX.LibViewer.SpecialKeyControls.ToggleShowSnapHint", System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.G, required1);

			// Omitting both the key and the requirement arguments leaves these to the control's
			// constructor defaults.
			ToggleUseAsDem = new SpecialKeyControl (this, ResLibViewerStrings.Toggle_Use_as_DEM, ResLibViewerStrings.Common, ResLibViewerImages.DEM_RasterLayer, "QUARONEX.LibViewer.SpecialKeyControls.ToggleUseAsDem");

			#endregion
		}

		#endregion
	}
}
