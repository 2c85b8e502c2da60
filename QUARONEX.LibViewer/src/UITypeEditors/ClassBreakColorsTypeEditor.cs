/*
 * Edits ClassBreakColors in a modal form that also previews changes live. EditValue declines to
 * open when the value is not yet a ClassBreakColors. It brackets the dialog with EditingStarted
 * and EditingFinished on a PropSpecDescriptor and passes an optional colour computer from
 * UniqueValueColorsComputerAttribute. While the form is open, each SettingsChanged event rebuilds
 * the classes and writes them straight into the property, so the edited object changes before the
 * dialog closes.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using static QUARONEX.LibGo.PropertyBag.PropBag;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibViewer.UITypeEditors
{
    public class ClassBreakColorsTypeEditor : UITypeEditor
    {
        /// <summary>
        /// Holds the classes last written to the property; Settings_SettingsChanged compares new
        /// results against it to skip unchanged writes.
        /// </summary>
        protected ClassBreakColors classes;
        protected PropertyDescriptor spec;
        protected object instance;

        // Indicates the editor's style with a pop-up dialog window
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext? context)
        {
            if (context?.PropertyDescriptor?.IsReadOnly != true)
            {
                return UITypeEditorEditStyle.Modal;
            }
            else
            {
                return UITypeEditorEditStyle.None;
            }
        }

        // Displays the pop-up dialog window
        public override object? EditValue(ITypeDescriptorContext? context, IServiceProvider? provider, object? value)
        {
            classes = value as ClassBreakColors;
            if (classes is null)
            {
                MessageBoxEx.Show(ResLibViewerStrings.Class_Break_Colors_not_yet_created_, ResLibViewerStrings.Class_Break_Colors, MessageBoxExButtons.Ok, MessageBoxExIcon.Warn);
                return value;
            }
            spec = context.PropertyDescriptor;
            (spec as PropSpecDescriptor)?.EditingStarted();
            try
            {
                instance = context.Instance;
                IUniqueValueColorsComputer? computer = null;
                if (spec.Attributes[typeof(UniqueValueColorsComputerAttribute)] is UniqueValueColorsComputerAttribute attr)
                {
                    computer = attr.Computer;
                }
                var settings = new ClassBreakColorsSettings(classes);
                var frm = new ClassBreakColorsForm(settings, computer);
                frm.SettingsChanged += Settings_SettingsChanged;
                frm.ShowDialogEx();
                // The returned value is created once more from the form's settings after the
                // dialog closes, however it was closed.
                classes = frm.ClassBreakColors.Create();
                frm.Dispose();
                return classes;
            }
            finally
            {
                (spec as PropSpecDescriptor)?.EditingFinished();
            }
        }

        private void Settings_SettingsChanged(ClassBreakColorsSettings settings)
        {
            var newClasses = settings.Create();
            if (newClasses != classes)
            {
                classes = newClasses;
                spec.SetValue(instance, classes);
            }
        }
    }
}
