/*
 * Holds a window's position, size and state. Location and Size are kept in DPI-scaled pixels and
 * are converted to DPI-unscaled values for XML export and import.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.WinForms.Helpers;

public class FormLocationAndSize
{
	/// <summary>
	/// Set only when the values were loaded or assigned. ExportToXml writes nothing while it is
	/// false.
	/// </summary>
	public bool IsSet;

	public Point Location;

	public Size Size;

	public FormWindowState WindowState;

	public Point LocationInvariant
	{
		get
		{
			return GuiHelpers.GetDpiUnscaledLocation(Location);
		}
		set
		{
			Location = GuiHelpers.GetDpiScaledLocation(value);
		}
	}

	public Size SizeInvariant
	{
		get
		{
			return GuiHelpers.GetDpiUnscaledSize(Size);
		}
		set
		{
			Size = GuiHelpers.GetDpiScaledSize(value);
		}
	}

	public void ExportToXml(XmlNode windowNode, ExportImportSettings exportSettings, XmlDocument xmlDoc)
	{
		if (!IsSet)
		{
			return;
		}
		FormWindowState formWindowState = WindowState;
		if (formWindowState == FormWindowState.Minimized)
		{
			// A minimized state is stored as Normal, so the window is never restored minimized.
			formWindowState = FormWindowState.Normal;
		}
		XmlHelper.exportValue(exportSettings, xmlDoc, windowNode, "Location", LocationInvariant);
		XmlHelper.exportValue(exportSettings, xmlDoc, windowNode, "Size", SizeInvariant);
		XmlHelper.exportValue(exportSettings, xmlDoc, windowNode, "WindowState", formWindowState);
	}

	public static FormLocationAndSize LoadFromXml(XmlNode windowNode, ExportImportSettings importSettings, ImportErrorLogger errorLogger)
	{
		FormLocationAndSize formLocationAndSize = new FormLocationAndSize();
		FormWindowState windowState = formLocationAndSize.WindowState;
		Size sizeInvariant = formLocationAndSize.SizeInvariant;
		Point locationInvariant = formLocationAndSize.Location;
		// IsSet and the loaded values are applied only if all three imports return true, tried in
		// order WindowState, Size, Location. Evaluation stops at the first false, and defaults are
		// returned with IsSet false.
		if (XmlHelper.importOptionalValue(importSettings, windowNode, "WindowState", ref windowState, errorLogger) && XmlHelper.importOptionalValue(importSettings, windowNode, "Size", ref sizeInvariant, errorLogger) && XmlHelper.importOptionalValue(importSettings, windowNode, "Location", ref locationInvariant, errorLogger))
		{
			formLocationAndSize.IsSet = true;
			formLocationAndSize.WindowState = windowState;
			// The setters rescale the loaded values to the current DPI.
			formLocationAndSize.SizeInvariant = sizeInvariant;
			formLocationAndSize.LocationInvariant = locationInvariant;
		}
		return formLocationAndSize;
	}
}
