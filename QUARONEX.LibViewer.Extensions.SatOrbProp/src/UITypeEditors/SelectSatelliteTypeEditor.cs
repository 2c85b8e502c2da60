/*
 * Lets a property grid pick satellites from a supplied list. setSatelliteSelectEditor attaches two
 * attributes to a property: one carries the list of available satellites, the other routes editing
 * to this editor. When the user edits the property, EditValue reads the list back from those
 * attributes and opens a selection dialog. It returns the dialog's selection on OK and the
 * unchanged value otherwise.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using QUARONEX.LibGo.PropertyBag.Helpers;
using static QUARONEX.LibGo.PropertyBag.PropBag;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Extensions.SatOrbProp.Forms;
using QUARONEX.LibViewer.Extensions.SatOrbProp.Helpers;

namespace QUARONEX.LibViewer.Extensions.SatOrbProp.UITypeEditors
{
    [AttributeUsage(AttributeTargets.Property)]
    internal sealed class SatelliteInformationListAttribute : Attribute
    {
        /// <summary>
        /// Carries the list reference from setSatelliteSelectEditor to EditValue through the
        /// property descriptor's attributes.
        /// </summary>
        public readonly System.Collections.Generic.List<SopLayerSatelliteInformation> list;

        public SatelliteInformationListAttribute(System.Collections.Generic.List<SopLayerSatelliteInformation> _list)
        {
            list = _list;
        }
    }

    public class SelectSatelliteTypeEditor : UITypeEditor
    {
        public static void setSatelliteSelectEditor(APropSpec propSpec, System.Collections.Generic.List<SopLayerSatelliteInformation> list)
        {
            propSpec.SetAttribute(new Attribute[] {
                    new SatelliteInformationListAttribute(list),
                    new EditorAttribute(typeof(SelectSatelliteTypeEditor), typeof(UITypeEditor))
                });
        }

        /// <summary>
        /// A null context or descriptor counts as not read-only, so the modal dialog is offered in
        /// that case too.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (!(context?.PropertyDescriptor?.IsReadOnly ?? false))
                return UITypeEditorEditStyle.Modal;
            return UITypeEditorEditStyle.None;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context?.PropertyDescriptor != null)
            {
                // Without this attribute the property was not set up through
                // setSatelliteSelectEditor, and the value is returned untouched.
                var show = context.PropertyDescriptor.Attributes[typeof(SatelliteInformationListAttribute)] as SatelliteInformationListAttribute;
                if (show != null)
                {
                    var NName_ = string.Empty;
                    if (context.PropertyDescriptor != null)
                    {
                        NName_ = context.PropertyDescriptor.DisplayName;
                        if ((context.PropertyDescriptor as PropSpecDescriptor)?.PropItem is INamedProperties properties)
                            NName_ += ": " + properties.Name;
                    }

                    var symbologyListsAttribute = context.PropertyDescriptor.Attributes[typeof(QUARONEX.LibGo.Drawing.Vector.UITypeEditors.SymbologyListsAttribute)] as QUARONEX.LibGo.Drawing.Vector.UITypeEditors.SymbologyListsAttribute;
                    // The current value becomes null when it is not a satellite information array.
                    // Symbol lists come from an optional SymbologyListsAttribute and are null when
                    // that attribute is absent.
                    var editor = new SelectSatelliteForm(value as SopLayerSatelliteInformation[], show.list, symbologyListsAttribute?.SymbolLists, null);
                    if (GuiHelpers.ShowDialogEx(editor) == System.Windows.Forms.DialogResult.OK)
                    {
                        return editor.SelectedSatelliteInformations;
                    }
                }
            }
            // Cancelling the dialog or lacking the attribute leaves the property value as it was.
            return value;
        }
    }
}
