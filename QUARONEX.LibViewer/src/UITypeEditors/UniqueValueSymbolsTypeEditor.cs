/*
 * Edits a UniqueValueSymbols property in a modal form, seeded with settings built from the current
 * value plus the symbol lists and computer named by attributes on the property, either of which
 * may be absent. While the form is open, each SettingsChanged event builds a value and writes it
 * to the edited instance through the descriptor and instance that EditValue saved in the fields.
 * The value built from the form's final settings is returned once the dialog closes.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

using QUARONEX.LibGo;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Drawing.Vector.UITypeEditors;
using QUARONEX.LibGo.Helpers;
using static QUARONEX.LibGo.PropertyBag.PropBag;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.UITypeEditors
{
    public class UniqueValueSymbolsTypeEditor : UITypeEditor
    {
        protected UniqueValueSymbols classes;
        protected PropertyDescriptor spec;
        protected object instance;

        #region UITypeEditor Members

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // A null context or descriptor still yields the modal editor; only a property that
            // explicitly reports read-only gets no editor.
            if (context?.PropertyDescriptor?.IsReadOnly != true)
                return UITypeEditorEditStyle.Modal;

            return UITypeEditorEditStyle.None; 
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            classes = value as UniqueValueSymbols;
            // Without a UniqueValueSymbols value the user is informed and the value is returned
            // untouched, before any attribute is read or the edit bracket is opened.
            if (classes == null)
            {
                MessageBoxEx.Show(ResLibViewerStrings.Unique_values_not_yet_computed_, ResLibViewerStrings.Unique_Value_Symbols, MessageBoxExButtons.OK, MessageBoxExIcon.Information);
                return value;
            }

            SymbolLists symbolLists = null;
            // Read straight from context.PropertyDescriptor before spec is stored; when the
            // attribute is missing the form receives null symbol lists.
            SymbologyListsAttribute symbollistsattr = context.PropertyDescriptor.Attributes[typeof(SymbologyListsAttribute)] as SymbologyListsAttribute;
            if (symbollistsattr != null)
                symbolLists = symbollistsattr.SymbolLists;

            spec = context.PropertyDescriptor;
            PropSpecDescriptor psd = spec as PropSpecDescriptor;
            // EditingFinished in the finally block closes this bracket on both normal return and
            // exception.
            psd?.EditingStarted();

            try
            {
                instance = context.Instance;
                IUniqueValueSymbolsComputer computer = null;
                UniqueValueSymbolsComputerAttribute vccattr = spec.Attributes[typeof(UniqueValueSymbolsComputerAttribute)] as UniqueValueSymbolsComputerAttribute;
                if (vccattr != null)
                    computer = vccattr.Computer;

                UniqueValueSymbolsForm form = new UniqueValueSymbolsForm(new UniqueValueSymbolsSettings(classes), symbolLists, computer);
                form.SettingsChanged += new UniqueValueSymbolsForm.SettingsChangedEventHandler(form_SettingsChanged);

                GuiHelpers.ShowDialogEx(form);

                classes = form.UniqueValueSymbols.Create();
                form.Dispose();

                return classes;
            }
            finally
            {
                psd?.EditingFinished();
            }
        }

        private void form_SettingsChanged(UniqueValueSymbolsSettings settings)
        {
            var t = settings.Create();
            // Only a value that differs by != from the last stored one is assigned and pushed back
            // with SetValue; the field then holds it for the next comparison.
            if (t != classes)
            {
                classes = t;
                spec.SetValue(instance, classes);
            }
        }

        #endregion
    }
}
