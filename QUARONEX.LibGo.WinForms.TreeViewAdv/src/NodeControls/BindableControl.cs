using System;
using System.ComponentModel;
using System.Reflection;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls
{
    /// <summary>
    /// Node control that shows the value of the model node's property named by DataPropertyName.
    /// </summary>
    public abstract class BindableControl : NodeControl
    {
        private string dataPropertyName = string.Empty;

        [DefaultValue("")]
        public string DataPropertyName
        {
            get => dataPropertyName;
            set
            {
                dataPropertyName = value ?? string.Empty;
                Tree?.UpdateView();
            }
        }

        /// <summary>
        /// Null when no property is named or the node's type has no such public property.
        /// </summary>
        protected PropertyInfo GetProperty(TreeNodeAdv node)
        {
            if (string.IsNullOrEmpty(DataPropertyName) || node?.Tag == null)
                return null;
            return node.Tag.GetType().GetProperty(DataPropertyName, BindingFlags.Public | BindingFlags.Instance);
        }

        public virtual object GetValue(TreeNodeAdv node)
        {
            var property = GetProperty(node);
            return property != null && property.CanRead ? property.GetValue(node.Tag) : null;
        }

        /// <summary>
        /// Writes the value to the bound property, converted to its type; a read-only or missing
        /// property is left alone and false returned.
        /// </summary>
        public virtual bool SetValue(TreeNodeAdv node, object value)
        {
            var property = GetProperty(node);
            if (property == null || !property.CanWrite)
                return false;

            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            if (value != null && !type.IsInstanceOfType(value))
                value = TypeDescriptor.GetConverter(type).ConvertFrom(value);
            property.SetValue(node.Tag, value);
            return true;
        }

        protected bool IsPropertyWritable(TreeNodeAdv node)
        {
            var property = GetProperty(node);
            return property != null && property.CanWrite;
        }
    }
}
