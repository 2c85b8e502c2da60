using System;
using System.Drawing;
using System.Windows.Forms;

using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibViewer.MapCommands
{
    /// <summary>
    /// Basic implementation of a Key Control. 
    /// </summary>
    public abstract class BaseKeyControl : IKeyControl
    {
        private readonly string typeString;

        private string text;
        private string toolTipText;
        private string category;
        private Image icon;

        /// <summary>
        /// All flags start true, so before the first UpdateStatus the command counts as licensed,
        /// available, visible and enabled.
        /// </summary>
        private bool _isLicensed = true;
        private bool _isAvailable = true;
        private bool _isVisible = true;
        private bool _isEnabled = true;

        private Keys key1;
        private Keys key2;

        /// <summary>
        /// The text of the object.
        /// </summary>
        public string Text
        {
            get => text;

            set
            {
                // RequiresInternalExtension is fixed at construction, so every later text set is
                // stored in its marked form.
                if (RequiresInternalExtension)
                    value = ExtensionConfig.GetMarkedInternalName(value);

                text = value;
                OnTextChanged();
            }
        }

        /// <summary>
        /// The text of the object used in a tool tip window.
        /// </summary>
        public string ToolTipText
        {
            get => toolTipText;

            set
            {
                // The tooltip is marked the same way as Text.
                if (RequiresInternalExtension)
                    value = ExtensionConfig.GetMarkedInternalName(value);

                toolTipText = value;
                // A tooltip change raises the same hook as a text change.
                OnTextChanged();
            }
        }

        /// <summary>
        /// Called as the <see cref="Text"/> property is changed.
        /// </summary>
        protected virtual void OnTextChanged()
        { }

        /// <summary>
        /// The category of key.
        /// </summary>
        public string Category
        {
            get => category;

            set
            {
                category = value;
                OnCategoryChanged();
            }
        }

        /// <summary>
        /// Called as the <see cref="Category"/> property is changed.
        /// </summary>
        protected virtual void OnCategoryChanged()
        { }

        /// <summary>
        /// The icon of the command.
        /// </summary>
        public Image Icon
        {
            get => icon;

            set
            {
                icon = value;
                OnIconChanged();
            }
        }

        /// <summary>
        /// Called as the <see cref="Icon"/> property is changed.
        /// </summary>
        protected virtual void OnIconChanged()
        { }

        /// <summary>
        /// <see cref="ExtensionRequirement"/> associated with this command.
        /// </summary>
        public ExtensionRequirement ExtensionRequirement { get; }

        /// <summary>
        /// True if this command requires an internal extension to view
        /// </summary>
        public bool RequiresInternalExtension { get; }

        /// <summary>
        /// True if the entire extension was licensed.
        /// </summary>
        public bool IsLicensed => _isLicensed;

        /// <summary>
        /// True if the associated extension is available
        /// </summary>
        public bool IsAvailable => _isAvailable;

        /// <summary>
        /// True if the menu item should be visible
        /// </summary>
        public bool IsVisible => _isVisible;

        /// <summary>
        /// True if the menu item should be enabled
        /// </summary>
        public bool IsEnabled => _isEnabled;

        /// <summary>
        /// Gets the <see cref="Keys"/> used to invoke this command.
        /// </summary>
        public Keys Key1
        {
            get => key1;

            set
            {
                // The hook runs only on a real change; setting the same key does nothing.
                if (key1 != value)
                {
                    key1 = value;
                    keyChanged();
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="Keys"/> used to invoke this command.
        /// </summary>
        public Keys Key2
        {
            get => key2;

            set
            {
                if (key2 != value)
                {
                    key2 = value;
                    keyChanged();
                }
            }
        }

        /// <summary>
        /// Called as <see cref="Key1"/> or <see cref="Key2"/> is changed.
        /// </summary>
        protected virtual void keyChanged()
        { }

        /// <summary>
        /// Gets the default key to use
        /// </summary>
        public virtual Keys DefaultKey1 => Keys.None;

        /// <summary>
        /// Gets the default key to use
        /// </summary>
        public virtual Keys DefaultKey2 => Keys.None;

        /// <summary>
        /// Returns a string representing the object.
        /// </summary>
        /// <returns>A string representing the object.</returns>
        public string GetTypeString()
        { return typeString; }

        protected BaseKeyControl(string name, Image icon, string typeString, ExtensionRequirement extensionRequirement)
        {
            // Fields are set directly rather than through the setters, so the virtual change hooks
            // never run during construction, before a derived constructor has run.
            this.text = name;
            this.icon = icon;

            ExtensionRequirement = extensionRequirement;

            // A null requirement leaves the text unmarked.
            if (extensionRequirement?.RequiresInternalExtension == true)
            {
                RequiresInternalExtension = true;
                this.text = ExtensionConfig.GetMarkedInternalName(this.text);
            }

            if (typeString == null)
            {
                // A null typeString is derived from the runtime type, so each derived class gets
                // its own.
                this.typeString = XmlHelper.GetTypeString(GetType());
            }
            else
            {
                this.typeString = typeString;
            }
        }

        /// <summary>
        /// Gets the current status of the item
        /// </summary>
        public virtual void UpdateStatus()
        {
            // These are cleared first so that if the status call throws before writing them, the
            // command is left hidden and disabled rather than keeping earlier flags. The licensed
            // flag is not cleared and keeps its previous value in that case.
            _isAvailable = false;
            _isVisible = false;
            _isEnabled = false;

            // The fields are passed as out arguments, so the callee writes straight into them.
            GetStatusWrapped(out _isLicensed, out _isAvailable, out _isVisible, out _isEnabled);

            // Each flag is narrowed by the one before it, in this order, so enabled implies
            // visible, visible implies available and available implies licensed. For example,
            // licensed false with the rest true leaves all four false.
            _isAvailable &= _isLicensed;
            _isVisible &= _isAvailable;
            _isEnabled &= _isVisible;
        }

        /// <summary>
        /// Gets the current status of the item
        /// </summary>
        protected virtual void GetStatusWrapped(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            // UpdateStatus goes through this wrapper, so derived classes can surround or replace
            // GetStatus here.
            GetStatus(out licensed, out available, out visible, out enabled);
        }

        /// <summary>
        /// Gets the current status of the item
        /// </summary>
        public virtual void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            if (ExtensionRequirement != null)
            {
                ExtensionRequirement.GetState(out licensed, out available);
            }
            else
            {
                // Without a requirement the command is always licensed and available.
                licensed = available = true;
            }

            // By default visibility and enablement simply follow availability.
            visible = enabled = available;
        }

        public virtual void OnClick(object sender, EventArgs e)
        { }

        /// <summary>
        /// Performs housekeeping tasks when disposing or finalizing the object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        { }
    }
}
