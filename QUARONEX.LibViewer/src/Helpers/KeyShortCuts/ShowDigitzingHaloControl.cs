/*
 * Special key command that toggles a digitizing halo on the map. Each toggle removes any halo
 * element this control added earlier and flips IsActive. When the halo turns on, the toggle adds a
 * new ellipse element styled with the halo symbology from the feature-editing settings. Every
 * toggle shows an on or off message and refreshes the map graphics.
 */
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.GraphicElements;

namespace QUARONEX.LibViewer.Helpers.KeyShortCuts;

public class ShowDigitzingHaloControl : SpecialKeyControl
{
	public bool IsActive { get; private set; }
	public MultiEllipseElement? EllipseElement;

	public ShowDigitzingHaloControl(KeyControlsList list, string name, string category, System.Drawing.Image icon, string typeStr,
			Keys defaultKey1, Keys defaultKey2, ExtensionRequirement extensionRequirement)
		: base(list, name, category, icon, typeStr, defaultKey1, defaultKey2, extensionRequirement)
	{
	}

	/// <summary>
	/// Shorthand for a single default key; the second key defaults to Keys.None.
	/// </summary>
	public ShowDigitzingHaloControl(KeyControlsList list, string name, string category, System.Drawing.Image icon, string typeStr,
			Keys defaultKey1, ExtensionRequirement extensionRequirement)
		: this(list, name, category, icon, typeStr, defaultKey1, Keys.None, extensionRequirement)
	{
	}

	public void ToggleHalo(MapViewerManager main)
	{
		// Removing before flipping leaves at most one halo element from this control in the
		// graphics.
		if (EllipseElement != null)
			main.GraphicElements.Remove(EllipseElement);

		IsActive = !IsActive;

		if (IsActive)
		{
			// Both coordinate arrays hold a single zero entry. Nothing here sets a real position.
			EllipseElement = new MultiEllipseElement("DigitizingHalo", null, new double[1], new double[1],
				main.FeatureEditingSettings.HaloLineSymbology);
			main.ShowMessage(ResLibViewerStrings.Show_Digitizing_Halo + ": " + ResLibViewerStrings.On, 2000);
			main.GraphicElements.Add(EllipseElement);
		}
		else
			main.ShowMessage(ResLibViewerStrings.Show_Digitizing_Halo + ": " + ResLibViewerStrings.Off, 2000);

		main.RefreshMaps(MapRefresh.Graphics);
	}
}
