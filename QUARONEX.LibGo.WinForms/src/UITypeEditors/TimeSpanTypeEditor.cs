/*
 * Edits a TimeSpan property through a drop-down form. The form writes intermediate values straight
 * back through SetValue. The descriptor and target object are kept in fields so that this callback
 * can reach them while editing is in progress.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using static QUARONEX.LibGo.PropertyBag.PropBag;
using QUARONEX.LibGo.WinForms.Forms;

namespace QUARONEX.LibGo.WinForms.UITypeEditors
{
    public class TimeSpanTypeEditor : UITypeEditor
    {
        /// <summary>
        /// Shared state set by EditValue and used by SetValue; it is kept per editor instance and
        /// replaced on each edit.
        /// </summary>
        protected PropertyDescriptor spec;
        protected object instance;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (context?.PropertyDescriptor?.IsReadOnly == true)
            {
                return UITypeEditorEditStyle.None;
            }

            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // context must not be null here, unlike in GetEditStyle.
            spec = context.PropertyDescriptor;

            if (spec is PropSpecDescriptor psd)
            {
                // Paired with EditingFinished in the finally block, so the editing state is ended
                // even when the form or the cast throws.
                psd.EditingStarted();
            }

            try
            {
                instance = context.Instance;

                var dpf = new EditTimeSpanForm();
                // The current value is cast to TimeSpan, so a property of any other type throws
                // here.
                dpf.startEditing(provider, this, (TimeSpan)spec.GetValue(context.Instance));
                dpf.Dispose();

                // The escape flag remains readable after Dispose because it is a plain field.
                // Escape returns the value from before editing; otherwise the value the form last
                // wrote is read back from the property.
                if (dpf.m_EscapePressed)
                {
                    return value;
                }

                return spec.GetValue(instance);
            }
            finally
            {
                if (spec is PropSpecDescriptor ps)
                {
                    ps.EditingFinished();
                }
            }
        }

        public void SetValue(TimeSpan timeSpan)
        {
            spec.SetValue(instance, timeSpan);
        }
    }
}
