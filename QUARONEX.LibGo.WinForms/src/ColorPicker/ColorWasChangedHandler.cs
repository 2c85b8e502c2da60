using QUARONEX.LibGo.Drawing;

namespace QUARONEX.LibGo.WinForms.ColorPicker;

/// <summary>
/// Raised by the colour controls when the user picks another colour.
/// </summary>
public delegate void ColorWasChangedHandler(object sender, ARGB newColor);
