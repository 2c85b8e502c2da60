/*
 * Generic editor form that shows an EventualXml<T> item in a property grid, lets the user load it
 * from or save it to an XML file, and offers to save edits when the form closes. LoadPropBag
 * unwraps the item into internalItem and binds it to the grid through a PropBag. The IProperties
 * callbacks set wasChanged. askSaveIfChanged uses that flag on Clear and on closing to write back
 * to the current path or detach the item from it.
 */
namespace QUARONEX.LibViewer.Forms
{
    using System;
    using System.Windows.Forms;

    using QUARONEX.LibGo;
    using QUARONEX.LibGo.Helpers;
    using QUARONEX.LibGo.PropertyBag;
    using QUARONEX.LibGo.PropertyBag.Helpers;
    using QUARONEX.LibGo.WinForms;
    using QUARONEX.LibGo.Xml;

    public class EventualXmlEditorForm<T> : EventualXmlEditorForm, IProperties where T : class, new ()
    {
        /// <summary>
        /// The unwrapped object bound to the grid; every save writes this instance.
        /// </summary>
        private T internalItem;
        public EventualXml<T> EditedItem;
        /// <summary>
        /// Reset on each load and read only by askSaveIfChanged.
        /// </summary>
        private bool wasChanged;

        public EventualXmlEditorForm(string description, EventualXml<T> editedItem)
            : base(description)
        {
            this.LoadPropBag(editedItem);
        }

        private void LoadPropBag(EventualXml<T> editedItem)
        {
            this.EditedItem = editedItem;
            this.wasChanged = false;
            // A null argument becomes a pathless wrapper around a new T, so later code always has
            // an EditedItem.
            if (this.EditedItem == null) this.EditedItem = new EventualXml<T>(null, new T());
            try
            {
                this.internalItem = this.EditedItem.Get();
            }
            catch (Exception ex) 
            {
                // If unwrapping fails, the error is logged and the supplied wrapper is dropped for
                // a fresh, pathless default instance.
                GlobalLog.LogError(ex);
                this.EditedItem = new EventualXml<T>(null, new T());
                this.internalItem = this.EditedItem.Get();
            }
            this.textBoxFilePath.Text = this.EditedItem.Path;
            PropBag mypb = new PropBag();
            // The form itself is passed beside the item; it implements IProperties.
            mypb.addProperties(this.internalItem, this, this.Text);
            this.propertyGrid1.SelectedObject = mypb;
        }

        #region IProperties Members

        public void PropValueEdited(PropBag.APropSpec propSpec)
        {
            this.wasChanged = true;
        }

        public void PropValueEditing(PropBag.APropSpec propSpec)
        {
        }

        #endregion

        #region Buttonclicks

        protected override void buttonLoad_Click(object sender, EventArgs e)
        {
            var filenameLoad = GuiHelpers.BrowseFile("XML File|*.xml", 1, null, initalFile: this.EditedItem.Path);
            if (!string.IsNullOrEmpty(filenameLoad))
            {
                LoadPropBag(new EventualXml<T>(filenameLoad));
            }
        }

        protected override void buttonSave_Click(object sender, EventArgs e)
        {
            var filenameSave = GuiHelpers.BrowseSaveFile("XML File|*.xml", "xml", null, null, this.EditedItem.Path);
            if (!string.IsNullOrEmpty(filenameSave))
            {
                XmlHelper.SaveAsXML(this.internalItem, filenameSave);
                // Rewrapping under the chosen path makes later prompts and the path box refer to
                // the newly saved file.
                this.EditedItem = new EventualXml<T>(filenameSave, this.internalItem);
                this.textBoxFilePath.Text = this.EditedItem.Path;
            }
        }

        protected override void buttonClear_Click(object sender, EventArgs e)
        {
            this.askSaveIfChanged();
            // Setting EditedItem to null makes the closing prompt skip, so Clear asks at most
            // once.
            this.EditedItem = null;
            this.Close();
        }

        #endregion

        private void askSaveIfChanged()
        {
            // Only edited items that have a file path prompt; pathless items close silently.
            if (this.wasChanged && (this.EditedItem != null) && (!string.IsNullOrEmpty(this.EditedItem.Path)))
            {
                if (MessageBoxEx.Show("Do you want to save the changes to \"" + this.EditedItem.Path + "\"?", this.Text, MessageBoxExButtons.YesNo) == MessageBoxExResult.Yes)
                {
                    XmlHelper.SaveAsXML(this.internalItem, this.EditedItem.Path);
                }
                else
                {
                    // Declining keeps the edited object in memory but detaches it from its file.
                    this.EditedItem = new EventualXml<T>(null, this.internalItem);
                }

            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            this.askSaveIfChanged();
            base.OnFormClosing(e);
        }

    }
}
