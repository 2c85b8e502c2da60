/*
 * A dockable window that hosts a TimeLineForm, which is created and disposed on demand. While no
 * control exists, the playback options, group layer and current time stamp live in private fields.
 * saveState copies them off the live control before disposal or export, and createUserControl
 * copies them back onto a new one. Layout state is kept apart and records only the index of the
 * bound map control. The static ImportFromXml fills the fields of the form returned by the
 * timeline command, and those values reach a control only through createUserControl.
 */
using System.Xml;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Attributes;
using QUARONEX.LibGo.Video;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Helpers;

namespace QUARONEX.LibViewer.Extensions.TimeLine;

public class DockableTimeLineForm: DisposingDockableWindow
{
	/// <summary>
	/// The viewer manager builds the control, resolves saved layers back to layer objects and
	/// supplies the map controls to bind to.
	/// </summary>
	private readonly MapViewerManager main;
	/// <summary>
	/// This index picks which map control the timeline binds to; it is -1 when the layout was saved
	/// without a control.
	/// </summary>
	private int mapControlIndex;
	public TimeLineForm UserControl { get; private set; }
	private bool utcToLocal;
	private bool incremental;
	private bool loop;
	private bool equalTimeSteps;
	private bool setLighting;
	private bool addCustomTimeSteps;
	private CustomTimeStepSettings customTimeStepSettings = new CustomTimeStepSettings();
	/// <summary>
	/// The group layer is held as a LayerGuid rather than a layer object, so it can be resolved
	/// again through GetLayer(main) when a new control is built; null means no group layer.
	/// </summary>
	private LayerGuid? layer;
	private DateTime? time;

	public DockableTimeLineForm(MapViewerManager main)
		: base("TimeLineForm")
	{
		this.main = main;
		AutoScaleMode = AutoScaleMode.None;
		HideOnClose = true;  
      Icon = GuiHelpers.DefaultFormIcon;
	}

	/// <summary>
	/// The method does nothing while a control already exists, so repeated calls keep the current
	/// control and its state.
	/// </summary>
	protected override void createUserControl(bool setFormSize)
	{
		if (UserControl == null)
		{
			UserControl = new TimeLineForm(main);
			// The options kept in the fields (or imported from XML) go back onto the new control.
			UserControl.UtcToLocal = utcToLocal;
			UserControl.Incremental = incremental;
			UserControl.Loop = loop;
			UserControl.EqualTimeSteps = equalTimeSteps;
			UserControl.SetLighting = setLighting;
			UserControl.AddCustomTimeSteps = addCustomTimeSteps;
			UserControl.CustomTimeStepSettings = customTimeStepSettings;
			Text = ResLibViewerExtTimeLineStrings.TimeLine;
			if (setFormSize)
			{
				// The window takes its size from the control, two pixels larger in each direction,
				// but only when the caller asks for it.
				ClientSize = UserControl.Size + new Size(2, 2);
			}
			UserControl.Dock = DockStyle.Fill;
			Controls.Add(UserControl);
			// The map control is bound only after the control has been added to the window, and
			// before the saved group layer and time stamp are restored.
			loadLayoutState();
			UserControl.SetGroupLayer(layer?.GetLayer(main));
			UserControl.SetCurrentTimeStampIndex(time);
			this.CheckTabOrder();
		}
	}

	protected override void disposeUserControl()
	{
		// saveState reads from the live control, so it must run before Dispose and before the
		// property is cleared, or the options would be lost.
		if (UserControl != null)
		{
			UserControl.DisposeTools();
			saveState();
			Controls.Remove(UserControl);
			UserControl.Dispose(); 
			UserControl = null;
		}
	}

	/// <summary>
	/// The caller must make sure UserControl is not null; each caller checks this first.
	/// </summary>
	private void saveState()
	{
		utcToLocal = UserControl.UtcToLocal;
		incremental = UserControl.Incremental;
		loop = UserControl.Loop;
		equalTimeSteps = UserControl.EqualTimeSteps;
		setLighting = UserControl.SetLighting;
		addCustomTimeSteps = UserControl.AddCustomTimeSteps;
		customTimeStepSettings = UserControl.CustomTimeStepSettings;
		layer = UserControl.GroupLayer == null
			          ? null
			          : new LayerGuid(UserControl.GroupLayer);
		time = UserControl.GetCurrentTimeStamp();
	}

	private bool isMatchingMapControl(IMapControl m) => m.MapControlIndex == mapControlIndex;

	/// <summary>
	/// The map control is matched by index, with the active map control as the fallback; for
	/// example, a saved index 2 with only controls 0 and 1 open binds to the active one.
	/// </summary>
	private void loadLayoutState()
	{
		var mapControl = main.MapControls.FirstOrDefault(isMatchingMapControl) ?? main.GetActiveMapControl(); 
		UserControl.SetMapControl(mapControl);
	}

	public override XmlNode ExportLayoutStateToXml(
		ExportImportSettings exportSettings,
		XmlDocument              xmlDocument)
	{
		// The index is refreshed from the live control first; without a control, the last stored
		// or imported index is exported.
		if (UserControl != null)
		{
			saveLayoutState();
		}

		var xmlElement = xmlDocument.CreateElement("LayoutState");

		XmlHelper.exportValue(
			exportSettings,
			xmlDocument,
			xmlElement,
			"MapControl",
			mapControlIndex);

		return xmlElement;
	}

	private void saveLayoutState()
	{
		// The null check yields -1 only when there is no control.
		mapControlIndex = UserControl?.MapControl.MapControlIndex ?? -1;
	}

	public override void ImportLayoutStateFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
	{
		// If the read leaves the index unchanged, the current one is kept; an open control is
		// rebound at once, while a closed one picks up the index when it is next created.
		XmlHelper.importOptionalValue(importSettings, xmlNode, "MapControl", ref mapControlIndex, errorLogger);

		if (UserControl != null)
		{
			loadLayoutState();
		}
	}

	public override void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
	{
		// The base data is written before the fields are refreshed from the live control and
		// exported.
		base.ExportToXml(exportSettings, xmlNode);

		if (UserControl != null)
		{
			saveState();
		}

		XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "UtcToLocal", utcToLocal);
		XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "Incremental", incremental);
		XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "Loop", loop);
		XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "EqualTimeSteps", equalTimeSteps);
		XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "Layer", layer);
		XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "Time", time);
		XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "SetLighting", setLighting);
		XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "AddCustomTimeSteps", addCustomTimeSteps);
		XmlHelper.exportValue(exportSettings, xmlNode.OwnerDocument, xmlNode, "CustomTimeStepSettings", customTimeStepSettings);
	}

	public static DockableTimeLineForm ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
	{
		// Import needs the Main from layer import settings to find the timeline command; with
		// other settings, or with no matching command, it returns null.
		if (importSettings is LayerExportImportSettings layerExportImportSettings)
		{
			var timeCommand = layerExportImportSettings.Main.GetMatchingCommand<ControlTimeLineCommand>();
			if (timeCommand != null)
			{
				// GetOrCreateForm supplies the form instance, so the imported values land in its
				// fields and are not used to build a separate window.
				var result = timeCommand.GetOrCreateForm();
				if (result != null)
				{
					bool utcToLocal = false;
					// The first five entries are read with importValue and the later ones with
					// importOptionalValue; each local starts at false, null or a default settings
					// object, which is kept when the read leaves it unchanged.
					XmlHelper.importValue(importSettings, xmlNode, "UtcToLocal", ref utcToLocal, errorLogger);
					result.utcToLocal = utcToLocal;

					bool incremental = false;
					XmlHelper.importValue(importSettings, xmlNode, "Incremental", ref incremental, errorLogger);
					result.incremental = incremental;

					bool loop = false;
					XmlHelper.importValue(importSettings, xmlNode, "Loop", ref loop, errorLogger);
					result.loop = loop;

					bool equalTimeSteps = false;
					XmlHelper.importValue(importSettings, xmlNode, "EqualTimeSteps", ref equalTimeSteps, errorLogger);
					result.equalTimeSteps = equalTimeSteps;

					LayerGuid? layer = null;
					XmlHelper.importValue(importSettings, xmlNode, "Layer", ref layer, errorLogger);
					result.layer = layer;

					DateTime? time = null;
					XmlHelper.importOptionalValue(importSettings, xmlNode, "Time", ref time, errorLogger);
					result.time = time;

					bool setLighting = false;
					XmlHelper.importOptionalValue(importSettings, xmlNode, "SetLighting", ref setLighting, errorLogger);
					result.setLighting = setLighting;

					bool addCustomTimeSteps = false;
					XmlHelper.importOptionalValue(importSettings, xmlNode, "AddCustomTimeSteps", ref addCustomTimeSteps, errorLogger);
					result.addCustomTimeSteps = addCustomTimeSteps;					
					
					CustomTimeStepSettings customTimeStepSettings = new CustomTimeStepSettings();
					XmlHelper.importOptionalValue(importSettings, xmlNode, "CustomTimeStepSettings", ref customTimeStepSettings, errorLogger);
					result.customTimeStepSettings = customTimeStepSettings;
				}

				return result;
			}
		}

		return null;
	}
}
