/*
 * Shared localized-property lookup backed by the localized expressions resource manager.
 */
using QUARONEX.LibGo.PropertyBag.Localization;

namespace QUARONEX.LibViewer.Helpers
{
    public static class LocalizedExpressions
    {
        public static readonly LocalizedProperties Localized = new LocalizedProperties(ResLocalizedExpressions.ResourceManager);
    }
}
