using System;
using QUARONEX.LibGo.Drawing.Vector.UI;
using QUARONEX.LibGo.Drawing.Vector.UITypeEditors;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;

namespace QUARONEX.LibGo.Drawing.Vector;

/// <summary>
/// Helpers that build a property bag for a Symbology and show only the properties that fit the
/// geometry type and 3D view.
/// </summary>
public static class SymbologyPropertyBagHelpers
{
    /// <summary>
    /// Обновляет видимость свойств в PropBag формирователя символа на основе текущих настроек.
    /// </summary>
    /// <param name="propBag">пропбэг</param>
    /// <param name="symbology">Параметры настройки формирователя символа.</param>
    /// <param name="propType">Тип объекта, для которого настраивается символ.</param>
    /// <param name="hasView3D">Есть ли 3D-вид.</param>
    public static void UpdatePropertyVisibility(PropBag propBag, Symbology symbology,
        SymbologyPropertyType propType, bool hasView3D = false)
    {
        // Which parts are visible depends on the type, the label flags and the 3D view. The merged
        // flags then drive the Browsable settings below.
        SymbologyPart visibleParts = Symbology.MergeSymbologyParts(Symbology.GetSymbologyParts(propType,
            symbology.ShowLabel, hasView3D, symbology.ShowLabel3D, false, false, false, false));

        UpdatePropertyVisibility(propBag, propType, hasView3D, visibleParts);
    }

    public static void UpdatePropertyVisibility(PropBag propBag, SymbologyPropertyType propType,
        bool hasView3D, SymbologyPart symbologyParts)
    {
        // Changes are suspended so that the many Browsable updates apply as one batch. The finally
        // block resumes them even if a property name lookup throws.
        propBag.SuspendPropBagChanges();
        try
        {
            propBag["LinePen"].Browsable = (symbologyParts & SymbologyPart.LinePen) != 0;
            propBag["FillBrush"].Browsable = (symbologyParts & SymbologyPart.FillBrush) != 0;
            propBag["TopMaterial3D"].Browsable = (symbologyParts & SymbologyPart.TopMaterial3D) != 0;
            propBag["SideMaterial3D"].Browsable = (symbologyParts & SymbologyPart.SideMaterial3D) != 0;
            propBag["LineSymbol3D"].Browsable = (symbologyParts & SymbologyPart.LineSymbol3D) != 0;
            propBag["PointSymbol"].Browsable = (symbologyParts & SymbologyPart.PointSymbol) != 0;
            propBag["PointSymbol3D"].Browsable = (symbologyParts & SymbologyPart.PointSymbol3D) != 0;
            // SymbolScale, ShowLabel and ShowLabel3D depend on the type, not on the part flags.
            // They stay hidden for polygons and text.
            propBag["SymbolScale"].Browsable = propType != SymbologyPropertyType.Polygon &&
                                            propType != SymbologyPropertyType.Text;
            propBag["ShowLabel"].Browsable = propType != SymbologyPropertyType.Polygon &&
                                          propType != SymbologyPropertyType.Text;
            propBag["Labeling"].Browsable = (symbologyParts & SymbologyPart.Labeling) != 0;
            // ShowLabel3D also needs a 3D view, so without one it is always hidden.
            propBag["ShowLabel3D"].Browsable = hasView3D &&
                                            propType != SymbologyPropertyType.Polygon &&
                                            propType != SymbologyPropertyType.Text;
            propBag["LabelPlacement3D"].Browsable = (symbologyParts & SymbologyPart.LabelPlacement3D) != 0;
            // Transparency is hidden only for polygons.
            propBag["Transparency"].Browsable = propType != SymbologyPropertyType.Polygon;
        }
        finally
        {
            propBag.ResumePropBagChanges();
        }
    }

    /// <summary>
    /// Метод для создания пропбэга с настройками символа.
    /// </summary>
    /// <param name="propItem">Обработчик изменений свойств. Если null, используется обработчик,
    /// обновляющий видимость свойств.</param>
    /// <param name="symbology">Параметры настройки формирователя символа.</param>
    /// <param name="propType">Тип объекта, для которого настраивается символ.</param>
    /// <param name="defaultSymbols">Доступные символы. Можно передать и null.</param>
    /// <param name="hasView3D">Есть ли 3D-вид.</param>
    public static PropBag CreateSymbologyPropertyBag(IProperties? propItem, Symbology symbology,
        SymbologyPropertyType propType, SymbolLists defaultSymbols, bool hasView3D = false)
    {
        PropBag propBag = new PropBag();
        if (propItem == null)
        {
            propItem = new SymbologyPropVisibilityUpdater(symbology, propType) { HasView3D = hasView3D };
        }
        // The properties must exist before their visibility can be set, so init comes before
        // update.
        InitSymbologyPropertyBag(propBag, propItem, symbology, propType, defaultSymbols); //init
        UpdatePropertyVisibility(propBag, symbology, propType, hasView3D); //update
        return propBag;
    }

    /// <summary>
    /// Метод для отдельного заполнения пропбэга. Когда прикручивается к чему-то ещё.
    /// </summary>
    /// <param name="propBag">пропбэг</param>
    /// <param name="propItem">Обработчик изменений свойств. Если null, используется обработчик,
    /// обновляющий видимость свойств.</param>
    /// <param name="symbology">Параметры настройки формирователя символа.</param>
    /// <param name="propType">Тип объекта, для которого настраивается символ.</param>
    /// <param name="defaultSymbols">Доступные символы. Можно передать и null.</param>
    public static void InitSymbologyPropertyBag(PropBag propBag, IProperties? propItem, Symbology symbology,
        SymbologyPropertyType propType, SymbolLists defaultSymbols)
    {
        // Without a caller handler, each edit recomputes visibility, so toggling a flag such as
        // ShowLabel shows or hides dependent properties.
        if (propItem == null)
        {
            propItem = new SymbologyPropVisibilityUpdater(symbology, propType);
        }

        propBag.addProperties(symbology, propItem, "Symbology", new Attribute[] { new PropGridAttribute() }, false, false);

        // List attributes are attached only when symbol lists are given. With null, the editors
        // get no SymbologyListsAttribute.
        if (defaultSymbols != null)
        {
            propBag["LinePen"].SetAttribute(new Attribute[] { new SymbologyListsAttribute(defaultSymbols) });
            propBag["FillBrush"].SetAttribute(new Attribute[] { new SymbologyListsAttribute(defaultSymbols) });
            propBag["PointSymbol"].SetAttribute(new Attribute[] { new SymbologyListsAttribute(defaultSymbols) });
            propBag["Labeling"].SetAttribute(new Attribute[] { new SymbologyListsAttribute(defaultSymbols) });
            propBag["PointSymbol3D"].setAttribute(new SymbologyListsAttribute(defaultSymbols));
            propBag["LabelPlacement3D"].setAttribute(new SymbologyListsAttribute(defaultSymbols));
            // LabelPlacement3D also gets the symbology itself, on top of the symbol lists.
            propBag["LabelPlacement3D"].setAttribute(new SymbologyAttribute(symbology));
            propBag["TopMaterial3D"].setAttribute(new SymbologyListsAttribute(defaultSymbols));
            propBag["SideMaterial3D"].setAttribute(new SymbologyListsAttribute(defaultSymbols));
            propBag["LineSymbol3D"].setAttribute(new SymbologyListsAttribute(defaultSymbols));
        }
    }

    /// <summary>
    /// Default change handler that reapplies visibility after every edited value.
    /// </summary>
    private class SymbologyPropVisibilityUpdater : IProperties
    {
        private readonly Symbology symb;
        private readonly SymbologyPropertyType propertyType;
        public bool HasView3D;

        public SymbologyPropVisibilityUpdater(Symbology symb, SymbologyPropertyType propertyType)
        {
            this.symb = symb;
            this.propertyType = propertyType;
        }

        public void PropValueEdited(PropBag.APropSpec name)
        {
            // hasView3D is the value the bag was created with, so 3D-only properties keep their
            // visibility after edits through this handler.
            UpdatePropertyVisibility(name.PropBag, symb, propertyType, HasView3D);
        }

        public void PropValueEditing(PropBag.APropSpec name) { }
    }
}
