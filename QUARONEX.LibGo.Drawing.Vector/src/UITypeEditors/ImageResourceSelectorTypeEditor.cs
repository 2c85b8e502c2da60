/*
 * File-selector editor for ImageResource values. It filters the browse dialog to the formats
 * ImageLoader supports and starts in the folder of the current image when that folder can be
 * resolved and found. A chosen file becomes a new ImageResource; cancelling keeps the current
 * value.
 */
using System;
using System.ComponentModel;
using System.IO;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.UITypeEditors;

namespace QUARONEX.LibGo.Drawing.Vector.UITypeEditors
{
	public class ImageResourceSelectorTypeEditor : FileSelectorTypeEditor
	{
		protected override string getFileFilter()
		{
			return ImageLoader.Default.SupportedFormatsFilter;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			string initialDir = null;

			//set initial folder to image resource folder
			if (value is ImageResource res && !string.IsNullOrEmpty(res.FilePath)) {
				try {
					initialDir = Path.GetDirectoryName(FileHelpers.GetFullPath(res.FilePath));
					// An empty path or a failed existence check leaves the start folder unset.
					if (string.IsNullOrEmpty(initialDir) || !FileHelpers.CheckDirectoryExists(initialDir, 2000))
						initialDir = null;
				}
				catch {
					// Any failure resolving the folder only means the dialog opens without a start
					// folder.
					initialDir = null;
				}
			}

			var fileName = GuiHelpers.BrowseFile(getFileFilter(), 1, initialDir, "ImageResources");
			if (fileName != null)
				return ImageResource.Create(fileName);

			return value;
		}
	}
}
