using QUARONEX.LibGo.PropertyBag.Localization;

namespace QUARONEX.LibGo.PropertyBag.Helpers;

/// <summary>
/// Names are joined into bag namespaces, so spaces in a name end up inside namespace keys.
/// </summary>
public interface INamedProperties:IProperties
{
    
    /// <summary>
    ///   The name is used for multiple purposes, like a parent to the PropertyBags, e.g. GlobalProperties.Name+
    ///   "gf.GlobalProperties.userCredentials" Hence do not use a whitespace, as this will namepace the PropBags with a
    ///   whitespace
    ///   The implementing object also gets the localization from BagManager by the keyword 'NameTranslationKey',
    ///   this way settings objects, that are represented by a tab-page inherits the display-name from tab-page title/text and
    ///   the INamedProperties
    ///   namespaced base-name without the need to provide the name from these sources
    /// </summary>
    string Name { get; }
}
