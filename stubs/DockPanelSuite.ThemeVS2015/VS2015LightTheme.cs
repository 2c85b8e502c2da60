// Stand-in for DockPanelSuite.ThemeVS2015's VS2015LightTheme: a theme with the dock panel library's own default parts.
using System;
using System.Reflection;

namespace WeifenLuo.WinFormsUI.Docking
{
    /// <summary>
    /// A dock panel theme: it takes every part factory of the library's built-in default theme
    /// (internal to DockPanelSuite), so panes, strips, indicators and float windows are drawn in the
    /// library's default style.
    /// </summary>
    public class VS2015LightTheme : ThemeBase
    {
        public VS2015LightTheme()
        {
            var defaultTheme = (ThemeBase)Activator.CreateInstance(typeof(ThemeBase).Assembly.GetType("WeifenLuo.WinFormsUI.Docking.DefaultTheme", true), true);
            foreach (PropertyInfo factory in typeof(DockPanelExtender).GetProperties())
            {
                if (factory.CanWrite && factory.Name.EndsWith("Factory", StringComparison.Ordinal))
                {
                    factory.SetValue(Extender, factory.GetValue(defaultTheme.Extender));
                }
            }
        }
    }
}
