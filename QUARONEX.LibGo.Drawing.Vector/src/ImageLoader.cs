using System;
using System.Drawing;
using System.IO;
using QUARONEX.LibGo.Helpers;
namespace QUARONEX.LibGo.Drawing.Vector
{
	/// <summary>
	/// Provides loading of raster image files in to <see cref="System.Drawing.Image"/> class.
	/// </summary>
	/// <seealso cref="Symbol"/>
	/// <seealso cref="DrawingHelper"/>
	public class ImageLoader
	{
		/// <summary>
		/// Static instance of current formatter.
		/// </summary>
		public static ImageLoader Default = new ImageLoader();
		/// <summary>
		/// Loads the image from the specified file.
		/// </summary>
		/// <param name="filePath">The image file full path.</param>
		/// <returns>Returns <see cref="System.Drawing.Image"/>.</returns>
		public static Image LoadImageToMemory(string filePath)
		{
			// The file is closed as soon as the image is decoded, because the bytes are copied
			// into memory first; the file stays free to move or delete.
			using (FileStream fileStream = File.OpenRead(filePath))
			{
				return LoadImageToMemory(fileStream);
			}
		}
		/// <summary>
		/// Loads the image from the input stream.
		/// </summary>
		/// <param name="stream">The input stream.</param>
		/// <returns>Returns <see cref="System.Drawing.Image"/>.</returns>
		/// <see cref="Image"/>
		/// <see cref="Image.FromStream(Stream)"/>
		public static Image LoadImageToMemory(Stream stream)
		{
			// Image.FromStream needs its stream open for the image's lifetime, so the data goes
			// into a private memory stream the caller cannot close or dispose.
			var memoryStream = new MemoryStream();
			stream.CopyTo(memoryStream);
			// CopyTo leaves the position at the end; rewinding makes decoding start at the first
			// byte.
			memoryStream.Position = 0;
			return Image.FromStream(memoryStream);
		}
		/// <summary>
		/// Represents the supported image formats.
		/// </summary>
		public virtual string SupportedFormatsFilter
		{
			// The part before the bar is the dialog's display text and the part after lists the
			// extensions, separated by semicolons.
			get { return ResLibGoStrings.Image_file + "|*.bmp;*.jpg;*.png;*.wmf;*.emf;*.tif"; }
		}
		/// <summary>
		/// Loads the image from the specified file.
		/// </summary>
		/// <param name="filePath">The image file full path.</param>
		/// <returns>Returns <see cref="System.Drawing.Image"/>.</returns>
		public virtual Image LoadImage(string filePath)
		{
			using (IStreamHandler stream = FS.OpenFile(filePath))
			{
				return LoadImageToMemory(stream.Stream);
			}
		}
	}
}
