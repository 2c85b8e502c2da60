/*
 * Flags enum where HorizontalAndVertical is Horizontal | Vertical, since 0x1 | 0x2 = 0x3.
 */
using System;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv
{
    [Flags]
    public enum GridLineStyle
    {
        None = 0x0,
        Horizontal = 0x1,
        Vertical = 0x2,
        HorizontalAndVertical = 0x3
    }
}
