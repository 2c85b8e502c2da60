/*
 * Extends the image loader with SVG support. UseAsDefault installs an instance as
 * ImageLoader.Default on its first call only. LoadImage renders .svg files, matched
 * case-insensitively by extension, into an EMF+ metafile, and passes every other file to the base
 * loader's LoadImageToMemory.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using Svg;

namespace QUARONEX.LibViewer.Helpers
{
   public sealed class ImageLoaderEx : ImageLoader
   {
      static bool wasSetAsDefault = false;
      public static void UseAsDefault()
      {
         if (!wasSetAsDefault)
         {
            ImageLoader.Default = new ImageLoaderEx();
            wasSetAsDefault = true;
         }
      }

      public override string SupportedFormatsFilter => base.SupportedFormatsFilter + ";*.svg";

      public override Image LoadImage(string filePath)
      {
         using (var fs = FS.OpenFile(filePath))
         {
            Stream stream = fs.Stream;
            if (filePath.EndsWith(".svg", StringComparison.InvariantCultureIgnoreCase))
            {
               var svgDocument = SvgDocument.Open<SvgDocument>(stream);

               // A Metafile needs a reference device context, so a throwaway 1 x 1 bitmap supplies
               // one; it is released and disposed as soon as the metafile has been created.
               var bmp = new Bitmap(1, 1, PixelFormat.Format32bppArgb);
               var refGraphics = Graphics.FromImage(bmp);

               IntPtr hdc = refGraphics.GetHdc();
               RectangleF frame;

               // If the viewBox does not have a positive size, the drawing bounds are
               // used with a 2% margin on each side instead. Example: 100 x 50 bounds get a margin
               // of 2, giving a 104 x 54 frame.
               if (svgDocument.ViewBox.Width <= 0 || svgDocument.ViewBox.Height <= 0)
               {
                  frame = svgDocument.Bounds;
                  if (frame.Width <= 0 || frame.Height <= 0)
                  {
                     throw new Exception($"Could not determine bounds of SVG '{filePath}'");
                  }
                  float s = 0.02f * Math.Max(frame.Width, frame.Height);
                  frame.X -= s;
                  frame.Y -= s;
                  frame.Width += 2 * s;
                  frame.Height += 2 * s;
               }
               else
               {
                  frame = new RectangleF(svgDocument.ViewBox.MinX, svgDocument.ViewBox.MinY, svgDocument.ViewBox.Width, svgDocument.ViewBox.Height);
               }

               // The frame, in pixel units, sets the metafile's logical bounds, so SVG coordinates
               // inside the viewBox or the padded bounds map onto it.
               Metafile metafile = new Metafile(hdc, frame, MetafileFrameUnit.Pixel, EmfType.EmfPlusOnly);

               refGraphics.ReleaseHdc(hdc);
               refGraphics.Dispose();
               bmp.Dispose();

               // Drawing through a Graphics on the metafile records the SVG as vector EMF+
               // commands, and disposing metaGraphics completes that recording before the metafile
               // is returned.
               Graphics metaGraphics = Graphics.FromImage(metafile);
               metaGraphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
               metaGraphics.TextContrast = 1;
               metaGraphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;

               var renderer = SvgRenderer.FromGraphics(metaGraphics);
               svgDocument.Draw(renderer);

               renderer.Dispose();
               metaGraphics.Dispose();

               return metafile;
            }
            else
            {
               // Non-SVG files are read from the same open stream, which the using block closes
               // after LoadImageToMemory returns.
               return LoadImageToMemory(stream);
            }
         }
      }
   }
}
