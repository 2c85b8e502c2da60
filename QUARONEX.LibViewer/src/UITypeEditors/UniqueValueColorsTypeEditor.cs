/*
 * Edits a UniqueValueColors property in a modal form, seeded with settings built from the current
 * value and an optional computer taken from an attribute on the property. Each SettingsChanged
 * event from the open form builds a value and writes it to the edited instance through the
 * descriptor, using the fields EditValue set beforehand. When the dialog closes, the value built
 * from the form's final settings is returned.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using QUARONEX.LibGo;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;
using static QUARONEX.LibGo.PropertyBag.PropBag;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.UITypeEditors
{
    public class UniqueValueColorsTypeEditor : UITypeEditor
    {
        protected UniqueValueColors classes;
        protected PropertyDescriptor spec;
        protected object instance;

        #region UITypeEditor Members

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Only a descriptor that reports read-only turns editing off; with a null context or
            // descriptor the comparison with true fails, so the modal editor is still offered.
            if (context?.PropertyDescriptor?.IsReadOnly != true)
                return UITypeEditorEditStyle.Modal;

            return UITypeEditorEditStyle.None; 
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            classes = value as UniqueValueColors;
            // A null value, or one of another type, cannot be edited: the user is told and the
            // original value goes back unchanged.
            if (classes == null)
            {
                MessageBoxEx.Show(ResLibViewerStrings.Unique_values_not_yet_computed_, ResLibViewerStrings.Unique_Value_Colors, MessageBoxExButtons.OK, MessageBoxExIcon.Information);
                return value;
            }

            spec = context.PropertyDescriptor;
            PropSpecDescriptor psd = spec as PropSpecDescriptor;
            // Paired with EditingFinished in the finally block, so the descriptor is told the edit
            // ended even if building or showing the form throws.
            psd?.EditingStarted();

            try
            {
                instance = context.Instance;
                IUniqueValueColorsComputer computer = null;
                UniqueValueColorsComputerAttribute vccattr = spec.Attributes[typeof(UniqueValueColorsComputerAttribute)] as UniqueValueColorsComputerAttribute;
                if (vccattr != null)
                    computer = vccattr.Computer;

                UniqueValueColorsForm form = new UniqueValueColorsForm(new UniqueValueColorsSettings(classes), computer);
                form.SettingsChanged += new UniqueValueColorsForm.SettingsChangedEventHandler(form_SettingsChanged);

                GuiHelpers.ShowDialogEx(form);

                classes = form.UniqueValueColors.Create();
                form.Dispose();

                return classes;
            }
            finally
            {
                psd?.EditingFinished();
            }
        }

        private void form_SettingsChanged(UniqueValueColorsSettings settings)
        {
            var t = settings.Create();

            // A value that is not different under != from the last one is skipped, so SetValue
            // runs only when the settings produce a changed value.
            if (t != classes)
            {
                classes = t;
                spec.SetValue(instance, classes);
            }
        }

        #endregion
    }
}
