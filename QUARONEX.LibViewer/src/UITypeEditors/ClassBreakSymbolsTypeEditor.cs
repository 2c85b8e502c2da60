/*
 * Edits ClassBreakSymbols in a modal form with live preview. EditValue warns and returns the value
 * unchanged when it is not yet a ClassBreakSymbols. It gathers optional symbol lists and
 * class-break info from SymbologyListsAttribute and ClassBreakSymbolsInfoAttribute and wraps the
 * dialog in EditingStarted and EditingFinished calls. Each SettingsChanged event creates new
 * classes and pushes them into the property immediately; after the dialog, the final classes are
 * created from the form once more and returned.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using static QUARONEX.LibGo.PropertyBag.PropBag;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Drawing.Vector.UITypeEditors;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibViewer.UITypeEditors
{
    public class ClassBreakSymbolsTypeEditor : UITypeEditor
    {
        /// <summary>
        /// The last classes sent to the property; the change handler writes only when a newly
        /// created set differs from it.
        /// </summary>
        protected ClassBreakSymbols classes;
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
            classes = value as ClassBreakSymbols;
            if (classes is null)
            {
                MessageBoxEx.Show(ResLibViewerStrings.Class_Break_Symbols_not_yet_created_, ResLibViewerStrings.Class_Break_Symbols, MessageBoxExButtons.Ok, MessageBoxExIcon.Warn);
                return value;
            }
            SymbolLists? lists = null;
            if (context.PropertyDescriptor.Attributes[typeof(SymbologyListsAttribute)] is SymbologyListsAttribute attrLists)
            {
                lists = attrLists.SymbolLists;
            }
            // spec and instance live in fields because the change handler runs from form events,
            // outside this method's locals.
            spec = context.PropertyDescriptor;
            (spec as PropSpecDescriptor)?.EditingStarted();
            try
            {
                instance = context.Instance;
                IClassBreakSymbolsInfo? info = null;
                if (spec.Attributes[typeof(ClassBreakSymbolsInfoAttribute)] is ClassBreakSymbolsInfoAttribute attr)
                {
                    info = attr.Info;
                }
                var settings = new ClassBreakSymbolsSettings(classes);
                var frm = new ClassBreakSymbolsForm(settings, lists, info);
                frm.SettingsChanged += ClassBreakSymbolSettings_SettingsChanged;
                frm.ShowDialogEx();
                classes = frm.ClassBreakSymbols.Create();
                // The handler is detached once the final value has been read and before the form
                // is disposed.
                frm.SettingsChanged -= ClassBreakSymbolSettings_SettingsChanged;
                frm.Dispose();
                return classes;
            }
            finally
            {
                (spec as PropSpecDescriptor)?.EditingFinished();
            }
        }

        private void ClassBreakSymbolSettings_SettingsChanged(ClassBreakSymbolsSettings settings)
        {
            ClassBreakSymbols newClasses = settings.Create();
            if (newClasses != classes)
            {
                classes = newClasses;
                // Writing here means the edited object already holds the newest classes while the
                // dialog is still open.
                spec.SetValue(instance, classes);
            }
        }
    }
}
