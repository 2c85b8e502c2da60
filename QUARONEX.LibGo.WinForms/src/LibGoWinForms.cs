/*
 * Provides WinForms helpers and property-grid editors. Two TextBox extensions work through Win32
 * calls and TextBox line APIs, and one list-control extension selects an entry by its value
 * member. Attributes placed on properties carry settings such as a file filter, start folder,
 * restore key, target directory, numeric range or encryption. Each editor's EditValue reads those
 * settings from the descriptor in the context. File and folder editors open browse dialogs through
 * GuiHelpers and return the chosen result, or the incoming value when nothing is chosen. Number
 * editors map the property type to a subclass that converts between that type and decimal for
 * EditNumberForm.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Attributes;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.WinForms.Forms;


namespace QUARONEX.LibGo.WinForms {

    /// <summary>
    /// Extension methods for TextBox that need the native window handle or line lookups.
    /// </summary>
    public static class TextBoxExtension {
        private const int EM_SETTABSTOPS = 0x00CB;

        [DllImport("user32", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr h, int msg, IntPtr wParam, ref int lParam);

        /// <summary>
        /// Returns a 1-based column (X) and line (Y), or (0,0) when the box lacks focus. For
        /// example, caret index 12 on a line starting at index 10, which is line index 1, gives X =
        /// 12 - 10 + 1 = 3 and Y = 2.
        /// </summary>
        public static Point GetCaretPosition(this TextBox textBox) {
            Point point = new Point(0, 0);
            if (textBox.Focused) {
                point.X = textBox.SelectionStart - textBox.GetFirstCharIndexOfCurrentLine() + 1;
                point.Y = textBox.GetLineFromCharIndex(textBox.SelectionStart) + 1;
            }
            return point;
        }

        /// <summary>
        /// Width is in characters: EM_SETTABSTOPS measures in dialog units, and one average
        /// character is 4 horizontal dialog units, so width 4 becomes 16. A wParam of 1 tells the
        /// control the array holds a single stop, applied to every tab. Reading Handle creates the
        /// window if it does not exist yet.
        /// </summary>
        public static void SetTabStopWidth(this TextBox textbox, int width) {
            int[] widthInPixels = { 4 * width };
            SendMessage(textbox.Handle, EM_SETTABSTOPS, new IntPtr(1), ref widthInPixels[0]);
        }
    }


    public static class ListControlExtension {
        /// <summary>
        /// Looks up the ValueMember member on the given item and selects the entry with that value.
        /// When the lookup yields null, SelectedIndex -1 clears the selection rather than leaving
        /// the old one.
        /// </summary>
        public static void SetSelectedItemByValue(this ListControl listControl, object item) {
            object member = MiscHelpers.GetMemberValue(item, listControl.ValueMember);
            if (member != null) {
                listControl.SelectedValue = member;
            } else {
                listControl.SelectedIndex = -1;
            }
        }
    }

    /// <summary>
    /// Plain settings holder grouping a dialog filter, default extension and restore key.
    /// </summary>
    public class FileBrowseObject {
        /// <summary>
        ///     Gets or sets a value indicating the file filter description.
        ///     See FileDialog.Filter property
        /// </summary>
        /// <value>The file filter description.</value>
        public string Filter { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating the default file extension.
        ///     See FileDialog.DefaultExt property
        /// </summary>
        /// <value> 
        ///     The default file extension.
        /// </value>
        public string DefaultExtension { get; set; }

        /// <summary>
        ///     RestoreKey.
        /// </summary>
        /// <value> 
        ///     The restore key.
        /// </value>
        public string RestoreKey { get; set; }
    }
}

namespace QUARONEX.LibGo.WinForms.UITypeEditors {
    /// <summary>
    /// Target directory for CopyFileSelectorTypeEditor: the chosen file is copied there and the
    /// property receives a path relative to it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DirectoryAttribute : Attribute {
        public string Directory;

        public DirectoryAttribute(string directory) {
            Directory = directory;
        }
    }

    /// <summary>
    /// When present, FileSelectorTypeEditor uses this filter instead of its getFileFilter result.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class FileFilterAttribute : Attribute {
        public string FileFilter { get; }

        public FileFilterAttribute(string fileFilter) {
            FileFilter = fileFilter;
        }
    }

    /// <summary>
    /// Range and precision that NumberTypeEditor.EditValue passes to EditNumberForm; the editor
    /// requires this attribute on the property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class NumberEditorInfoAttribute : Attribute, ICombineableAttribute, ISpecialPropBagAttribute {
        public decimal min;
        public decimal max;
        public int decimals;

        /// <summary>
        /// Defaults to 3 decimal places.
        /// </summary>
        public NumberEditorInfoAttribute(double min, double max)
            : this(min, max, 3) {
        }

        /// <summary>
        /// Sets the NumberEditorInfo
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="decimals"></param>
        public NumberEditorInfoAttribute(double min, double max, int decimals) {
            this.decimals = decimals;
            // Bounds are rounded to the requested precision, e.g. min 0.12345 with 3 decimals
            // becomes 0.123. Converting a double to decimal throws OverflowException for NaN,
            // infinity or values outside the decimal range.
            this.min = Math.Round((decimal)min, decimals);
            this.max = Math.Round((decimal)max, decimals);
        }

        /// <summary>
        /// Attaches this info and the matching EditorAttribute. For int properties
        /// getNumberEditorAttribute then sets decimals to 0, after min and max were already rounded
        /// with the original precision.
        /// </summary>
        public void InitPropSpec(PropertyBag.PropBag.APropSpec propSpec) {
            propSpec.setAttribute(this);
            propSpec.setAttribute(NumberTypeEditor.getNumberEditorAttribute(propSpec.PropertyType, this));
        }
    }

    /// <summary>
    /// Key handed to the GuiHelpers browse calls by the file and folder selector editors.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class RestoreKeyAttribute : Attribute {
        public string Key { get; }

        /// <summary>
        ///     Sets
        /// </summary>
        /// <param name="restoreKey"></param>
        public RestoreKeyAttribute(string restoreKey) {
            Key = restoreKey;
        }
    }



    /// <summary>
    /// Initial folder for the browse dialog. FileSelectorTypeEditor uses it only when not blank,
    /// while FolderSelectorTypeEditor uses it whenever the attribute is present.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class StartFolderAttribute : Attribute {
        public string StartFolder { get; }

        public StartFolderAttribute(string startFolder) {
            StartFolder = startFolder;
        }
    }

    public class FileSelectorTypeEditor : UITypeEditor {

        /// <summary>
        /// Fallback filter used when the property carries no FileFilterAttribute.
        /// </summary>
        protected virtual string getFileFilter() {
            return ResLibGoStrings.All_Files + " (*.*)|*.*";
        }

        /// <summary>
        /// Chooses between the single-file and multi-file branches of EditValue.
        /// </summary>
        protected virtual bool getMultiSelect() {
            return false;
        }

        /// <summary>
        /// Modal unless the descriptor reports read-only; a null context or descriptor yields Modal
        /// because GetValueOrDefault gives false.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
            var isReadOnly = context?.PropertyDescriptor?.IsReadOnly;
            return !isReadOnly.GetValueOrDefault() ? UITypeEditorEditStyle.Modal : UITypeEditorEditStyle.None;
        }

        /// <summary>
        /// Expects a context with a PropertyDescriptor, because all three attributes are read from
        /// it before any dialog opens.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            var fff = context.PropertyDescriptor.Attributes[typeof(FileFilterAttribute)] as FileFilterAttribute;
            string fileFilterString;
            if (fff != null) {
                fileFilterString = fff.FileFilter;
            } else {
                fileFilterString = getFileFilter();
            }

            string startFolder = null;
            var sfa = context.PropertyDescriptor.Attributes[typeof(StartFolderAttribute)] as StartFolderAttribute;
            if (sfa != null) {
                startFolder = sfa.StartFolder;
            }

            string restoreKey = null;

            var rka = context.PropertyDescriptor.Attributes[typeof(RestoreKeyAttribute)] as RestoreKeyAttribute;
            if (rka != null) {
                restoreKey = rka.Key;
            }

            if (getMultiSelect()) {
                // The multi-select dialog receives no start directory, so StartFolderAttribute and
                // the current value are ignored here.
                var selectedFiles = GuiHelpers.BrowseFiles(fileFilterString, 1, null, restoreKey);
                if (selectedFiles != null) {
                    var strBld = "";
                    // Joins names with "; " and strips the trailing separator: ["a","b"] builds
                    // "a; b; " and returns "a; b". An empty selection returns "" instead of the
                    // old value.
                    foreach (var selectedFile in selectedFiles) {
                        strBld = strBld + selectedFile + "; ";
                    }

                    if (strBld.Length > 2) {
                        strBld = strBld.Substring(0, strBld.Length - 2);
                    }

                    return strBld;
                }
            } else {
                string dirName = null;

                // ggf alten Dateinamen in den Browser laden
                if (value is string) {
                    // gibt es schon ein Directory von bisheriger Datei?
                    var currValue = (string)value;
                    if (!string.IsNullOrEmpty(currValue)) {
                        try {
                            // The current file's directory is offered only if it exists.
                            // GetDirectoryName returns null for a root such as "C:\" and throws
                            // for invalid path characters, and both cases leave dirName null.
                            dirName = Path.GetDirectoryName(currValue);
                            if (string.IsNullOrEmpty(dirName) || !FileHelpers.CheckDirectoryExists(dirName, 2000)) {
                                // dont wait for directory, it should be local!
                                dirName = null;
                            }
                        } catch {
                            dirName = null;
                        }
                    }
                }

                // Wenn ein Startfolder angegeben ist, immer auf diesen setzen
                if (!string.IsNullOrWhiteSpace(startFolder)) {
                    dirName = startFolder;
                }

                var filename = GuiHelpers.BrowseFile(fileFilterString, 1, dirName, restoreKey, null);
                // A null result, such as from a cancelled dialog, falls through and keeps the old
                // value.
                if (filename != null) {
                    return filename;
                }
            }

            return value; // keine Änderung
        }
    }

    public class MultiFileSelectorTypeEditor : FileSelectorTypeEditor {
        protected override bool getMultiSelect() {
            return true;
        }
    }

    /// <summary>
    /// Editor whose value is the chosen file's bytes. It ignores property attributes and always
    /// uses the fixed restore key "BinaryDataFiles".
    /// </summary>
    public class FileAsByteArraySelectorTypeEditor : UITypeEditor {

        protected virtual string getFileFilter() {
            return ResLibGoStrings.All_Files + " (*.*)|*.*";
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
            var isReadOnly = context?.PropertyDescriptor?.IsReadOnly;
            return !isReadOnly.GetValueOrDefault() ? UITypeEditorEditStyle.Modal : UITypeEditorEditStyle.None;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            var filename = GuiHelpers.BrowseFile(getFileFilter(), 1, null, "BinaryDataFiles", null);
            if (filename != null) {
                // The stream is disposed by the using block after ReadRestOfStream returns.
                using (var sr = File.OpenRead(filename)) {
                    return sr.ReadRestOfStream();
                }
            }
            return value; // keine Änderung
        }
    }

    /// <summary>
    /// Lets the user pick a file and, when the property has a DirectoryAttribute, copies it into
    /// that directory.
    /// </summary>
    public class CopyFileSelectorTypeEditor : UITypeEditor {

        protected virtual string getFileFilter() {
            return ResLibGoStrings.All_Files + " (*.*)|*.*";
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
            var isReadOnly = context?.PropertyDescriptor?.IsReadOnly;
            return !isReadOnly.GetValueOrDefault() ? UITypeEditorEditStyle.Modal : UITypeEditorEditStyle.None;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            // The dialog opens before the attribute is read, so a property without
            // DirectoryAttribute still gets the chosen path.
            var filename = GuiHelpers.BrowseFile(getFileFilter(), 1, null, "CopyFileFiles", null);

            var dirAttrib = context.PropertyDescriptor.Attributes[typeof(DirectoryAttribute)] as DirectoryAttribute;

            if (filename != null) {
                if (dirAttrib != null) {
                    // Asks FileHelpers for a target path in the attribute's directory built from
                    // the chosen name and extension. The copy is made before the relative path is
                    // returned.
                    var newFilename = FileHelpers.getFreeFilePath(dirAttrib.Directory, Path.GetFileNameWithoutExtension(filename), Path.GetExtension(filename), true);
                    File.Copy(filename, newFilename);
                    return PathEx.RelativePathTo(dirAttrib.Directory, newFilename);
                }
                // Without DirectoryAttribute the picked path is returned as is and no copy is
                // made.
                return filename;
            }
            return value; // keine Änderung
        }
    }

    public class FolderSelectorTypeEditor : UITypeEditor {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
            var isReadOnly = context?.PropertyDescriptor?.IsReadOnly;
            return !isReadOnly.GetValueOrDefault() ? UITypeEditorEditStyle.Modal : UITypeEditorEditStyle.None;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            string dirName;

            // ggf alten Dateinamen in den Browser laden
            if (value is string) {
                var currValue = (string)value;
                // The current value is used as the starting directory only when it is non-empty
                // and the existence check passes; exceptions from the check also give null.
                if (!string.IsNullOrEmpty(currValue)) {
                    try {
                        // dont wait for directory, it should be local!
                        dirName = FileHelpers.CheckDirectoryExists(currValue, 2000) ? currValue : null;
                    } catch {
                        dirName = null;
                    }
                } else {
                    dirName = null;
                }
            } else {
                dirName = null;
            }

            var startFolderAttrib = context.PropertyDescriptor.Attributes[typeof(StartFolderAttribute)] as StartFolderAttribute;
            // Any StartFolderAttribute overrides the current value, even one holding an empty
            // string.
            if (startFolderAttrib != null) {
                dirName = startFolderAttrib.StartFolder;
            }

            var restoreKeyAttrib = context.PropertyDescriptor.Attributes[typeof(RestoreKeyAttribute)] as RestoreKeyAttribute;
            string restoreKey = null;
            if (restoreKeyAttrib != null) {
                restoreKey = restoreKeyAttrib.Key;
            }

            var newDir = GuiHelpers.BrowseDirectory(dirName, restoreKey, true, ResLibGoStrings.Select_Directory);

            if (newDir != null) {
                // Only a selected directory is normalized; cancelling returns the original value.
                return PathEx.Normalize(newDir);
            }

            return value; // keine Änderung
        }
    }

    /// <summary>
    /// Editor that hides the property grid's edit button for any property it is attached to.
    /// </summary>
    public class NoUITypeEditor : UITypeEditor {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
            return UITypeEditorEditStyle.None;
        }
    }

    /// <summary>
    /// Base for numeric drop-down editors. EditValue fills spec and instance, and subclass GetValue
    /// and SetValue depend on them, so those two are only meaningful during or after an EditValue
    /// call.
    /// </summary>
    public abstract class NumberTypeEditor : UITypeEditor {
        protected PropertyDescriptor spec;
        protected object instance;

        /// <summary>
        /// Builds a NumberEditorInfoAttribute and attaches it together with the type-matched
        /// EditorAttribute in one call.
        /// </summary>
        public static void setNumberEditor(PropertyBag.PropBag.APropSpec propSpec, double min, double max, int decimals = 3) {
            var editorInfo = new NumberEditorInfoAttribute(min, max, decimals);
            var editorAttrib = getNumberEditorAttribute(propSpec.PropertyType, editorInfo);
            propSpec.SetAttribute(new Attribute[] { editorAttrib, editorInfo });
        }

        /// <summary>
        /// Supports decimal, double, float, int and TimeSpan only; any other type, e.g. long,
        /// throws. For int the passed editorInfo is changed to 0 decimals.
        /// </summary>
        public static EditorAttribute getNumberEditorAttribute(Type type, NumberEditorInfoAttribute editorInfo) {
            EditorAttribute editor = null;
            if (type == typeof(decimal)) {
                editor = new EditorAttribute(typeof(DecimalEditor), typeof(UITypeEditor));
            } else if (type == typeof(double)) {
                editor = new EditorAttribute(typeof(DoubleEditor), typeof(UITypeEditor));
            } else if (type == typeof(float)) {
                editor = new EditorAttribute(typeof(FloatEditor), typeof(UITypeEditor));
            } else if (type == typeof(int)) {
                editorInfo.decimals = 0;
                editor = new EditorAttribute(typeof(IntegerEditor), typeof(UITypeEditor));
            } else if (type == typeof(TimeSpan)) {
                editor = new EditorAttribute(typeof(TimeSpanEditor), typeof(UITypeEditor));
            }
            if (editor == null) {
                throw new Exception("Cannot Create NumberEditor for Type: " + type);
            }
            return editor;
        }

        private static float toFloat(decimal d) {
            return (float)d;
        }

        private static double toDouble(decimal d) {
            return (double)d;
        }

        private static int toInt(decimal d) {
            // The cast truncates toward zero (2.9 gives 2, -2.9 gives -2) and throws
            // OverflowException outside the int range.
            return (int)d;
        }

        public abstract void SetValue(decimal d);

        public abstract decimal GetValue();

        /// <summary>
        /// Drop-down rather than modal, unless the descriptor reports read-only.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
            var isReadOnly = context?.PropertyDescriptor?.IsReadOnly;
            return !isReadOnly.GetValueOrDefault() ? UITypeEditorEditStyle.DropDown : UITypeEditorEditStyle.None;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            spec = context.PropertyDescriptor;
            var propSpecDescriptor = spec as PropertyBag.PropBag.PropSpecDescriptor;
            // Brackets the edit with EditingStarted and EditingFinished; the finally block runs
            // EditingFinished even when the form throws.
            propSpecDescriptor?.EditingStarted();
            try {
                instance = context.Instance;
                // A missing NumberEditorInfoAttribute makes editorInfo null and the next line
                // throws.
                var editorInfo = spec.Attributes[typeof(NumberEditorInfoAttribute)] as NumberEditorInfoAttribute;
                var editForm = new EditNumberForm(editorInfo.min, editorInfo.max, editorInfo.decimals);
                // The editor passes itself and the current value as decimal. Afterwards the result
                // is re-read from the property, not taken from the form.
                editForm.startEditing(provider, this, GetValue());
                editForm.Dispose();
                // The escape flag is still readable after Dispose; when set, the incoming value is
                // returned unchanged.
                if (editForm.m_EscapePressed) {
                    return value;
                }
                return spec.GetValue(instance);
            } finally {
                propSpecDescriptor?.EditingFinished();
            }
        }

        /// <summary>
        /// The decimal property is read and written without conversion; a null value reads as 0.
        /// </summary>
        public class DecimalEditor : NumberTypeEditor {
            public override decimal GetValue() {
                var valObj = spec.GetValue(instance);
                return valObj == null ? 0 : (decimal)valObj;
            }

            public override void SetValue(decimal d) {
                spec.SetValue(instance, d);
            }
        }

        public class DoubleEditor : NumberTypeEditor {
            public override decimal GetValue() {
                var valObj = spec.GetValue(instance);
                // A double that is NaN, infinite or outside the decimal range throws
                // OverflowException here.
                return valObj == null ? 0 : (decimal)(double)valObj;
            }

            public override void SetValue(decimal d) {
                spec.SetValue(instance, toDouble(d));
            }
        }

        public class FloatEditor : NumberTypeEditor {
            public override decimal GetValue() {
                var valObj = spec.GetValue(instance);
                return valObj == null ? 0 : (decimal)(float)valObj;
            }

            public override void SetValue(decimal d) {
                spec.SetValue(instance, toFloat(d));
            }
        }

        public class IntegerEditor : NumberTypeEditor {
            public override decimal GetValue() {
                var valObj = spec.GetValue(instance);
                // The int converts implicitly to decimal; SetValue truncates through toInt.
                return valObj == null ? 0 : (int)valObj;
            }

            public override void SetValue(decimal d) {
                spec.SetValue(instance, toInt(d));
            }
        }

        /// <summary>
        /// Edits a TimeSpan as hours: 90 minutes reads as 1.5, and writing 1.5 stores
        /// TimeSpan.FromHours(1.5), i.e. 1:30:00.
        /// </summary>
        public class TimeSpanEditor : NumberTypeEditor {
            public override decimal GetValue() {
                var valObj = spec.GetValue(instance);
                return valObj == null ? 0 : (decimal)((TimeSpan)valObj).TotalHours;
            }

            public override void SetValue(decimal d) {
                spec.SetValue(instance, TimeSpan.FromHours(toDouble(d)));
            }
        }
    }

    /// <summary>
    /// Carries the Encryption instance that PasswordTypeEditor uses to store entered passwords in
    /// encrypted form.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class EncryptionAttribute : Attribute, ICombineableAttribute {
        private readonly Encryption enc;
        public EncryptionAttribute(Encryption encryption) {
            enc = encryption;
        }

        internal string EncryptString(string str) {
            return enc.EncryptString(str);
        }
    }

    public class PasswordTypeEditor : UITypeEditor {

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
            var isReadOnly = context?.PropertyDescriptor?.IsReadOnly;
            return !isReadOnly.GetValueOrDefault() ? UITypeEditorEditStyle.Modal : UITypeEditorEditStyle.None;
        }

        /// <summary>
        /// An empty entry stores an empty string without encrypting. A non-empty entry requires an
        /// EncryptionAttribute on the property, otherwise the call on the missing attribute throws.
        /// Any result other than OK keeps the old value.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            var gpwd = new GetPasswordForm(null, true, null, null);
            if (GuiHelpers.ShowDialogEx(gpwd) == DialogResult.OK) {
                if (string.IsNullOrEmpty(gpwd.EnteredPassword)) {
                    value = string.Empty;
                } else {
                    value = ((EncryptionAttribute)context.PropertyDescriptor.Attributes[typeof(EncryptionAttribute)]).EncryptString(gpwd.EnteredPassword);
                }
            }
            return value; // keine Änderung
        }
    }
}
