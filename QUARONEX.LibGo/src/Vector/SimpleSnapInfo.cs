/*
 * Snap info that carries only a name. Its label is the name, ": ", and the localized text of the
 * Snapped value.
 */
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Vector
{
    public sealed class SimpleSnapInfo : ISnapInfo
    {
        public readonly string Name;

        public static string GetSimpleSnapLabelText(string name, Snapped snapped)
        {
            return name + ": " + LocalizedEnums.Default.GetText(snapped);
        }

        public SimpleSnapInfo(string name)
        {
            Name = name;
        }

        public string GetSnapLabelText(Snapped snapped)
        {
            return GetSimpleSnapLabelText(Name, snapped);
        }
    }
}
