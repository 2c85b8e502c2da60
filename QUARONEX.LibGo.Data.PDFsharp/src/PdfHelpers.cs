using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;

using System;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Data.PDFsharp
{
    public static class PdfHelpers
    {
        /// <summary>
        /// Replaces a PDF Stream. If there is more than one found, only the first.
        /// This does not work against FlateDecodes. These must be uncompressed first, then recompressed. 
        /// </summary>
        /// <param name="newStreamFilePath">Just the path to the new stream. seems redundant, but apparently gets rid of locking.</param>
        /// <param name="inputPdfFilePath">The source file path.</param>
        /// <param name="zipStream">should probably always be true for an actual U3d</param>
        public static void ReplaceStreamInPdf(string newStreamFilePath, string inputPdfFilePath, string outputPdfFilePath, bool zipStream, string title = null, string text = null)
        {
            byte[] fileBytes;
            // The whole file is read into memory, and its handle is released when this block ends,
            // before the PDF is opened or saved.
            using (var fs = new System.IO.FileStream(newStreamFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                fileBytes = new byte[fs.Length];
                fs.ForceRead(fileBytes, 0, fileBytes.Length);
                fs.Close();
            }

            PdfDocument doc = PdfReader.Open(inputPdfFilePath, null);

            ReplaceStreamBytes(doc, @"/U3D", fileBytes, zipStream);

            if (!string.IsNullOrWhiteSpace(title) || !string.IsNullOrWhiteSpace(text))
            {
                // Text is drawn only on the first page. This throws if the document has no pages.
                XGraphics gfx = XGraphics.FromPdfPage(doc.Pages[0]);

                // Unicode encoding lets characters outside the standard font encoding print.
                XPdfFontOptions options = new XPdfFontOptions(PdfFontEncoding.Unicode);
                XFont font = new XFont("Times New Roman", 19, XFontStyleEx.Bold, options);

                XFont font2 = new XFont("Times New Roman", 14, XFontStyleEx.Regular, options);

                XTextFormatter tf = new XTextFormatter(gfx);

                
                if (!string.IsNullOrWhiteSpace(title))
                {
                    tf.Alignment = XParagraphAlignment.Center;
                    // XRect takes x, y, width, height in points from the top-left corner. This box
                    // spans x 39 to 804 and y 25 to 105.
                    XRect rect = new XRect(39, 25, 765, 80);
                    tf.DrawString(title, font, XBrushes.Black, rect, XStringFormats.TopLeft);
                }

                if (!string.IsNullOrWhiteSpace(text))
                {
                    tf.Alignment = XParagraphAlignment.Left;
                    // The body box has the same width and sits lower on the page, spanning y 535
                    // to 615. Text that does not fit in the 80-point height is cut off by the
                    // formatter.
                    XRect rect2 = new XRect(39, 535, 765, 80);
                    tf.DrawString(text, font2, XBrushes.Black, rect2, XStringFormats.TopLeft);
                }

            }

            doc.Save(outputPdfFilePath);
            doc.Close();
            doc.Dispose();
        }


        /// <summary>
        /// Just a utility method. 
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="subType">. only "/U3D" has been tested.</param>
        /// <param name="streamBytes">The stream bytes.</param>
        /// <param name="zipStream">Compress or not</param>
        public static void ReplaceStreamBytes(PdfDocument document, string subType, byte[] streamBytes, bool zipStream)
        {
            List<PdfDictionary> streamsFound = FindStreams(document, subType);

            // If no stream matches, the document is left unchanged and no error is raised.
            if (streamsFound.Count > 0)
            {
                // Only the first match in page order is replaced.
                PdfDictionary.PdfStream pdfStream = streamsFound[0].Stream;
                // The stream is decoded in place before its bytes are replaced, so the new raw
                // bytes do not sit under a leftover compression filter.
                pdfStream.TryUncompress();
                pdfStream.Value = streamBytes;

                if (zipStream)
                {
                    // Zip compresses the new bytes and marks the stream as Flate encoded.
                    pdfStream.Zip();
                }
            }
        }


        /// <summary>
        /// Find stream with a Subtype. If Subtype is null all streams found will be returned.
        /// 
        /// Has to loop through all Page items.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="subType">Type of the sub.</param>
        /// <returns>List Of PdfDictionary</returns>
        public static List<PdfDictionary> FindStreams(PdfDocument document, string subType)
        {
            UniqueList<PdfItem> items = new UniqueList<PdfItem>();
            List<PdfDictionary> streamsFound = new List<PdfDictionary>();

            foreach (PdfPage page in document.Pages)
            {
                // The search starts from each page's entries, so streams reachable only from
                // outside the pages are never found.
                foreach (PdfItem pdfItem in page.Elements.Values)
                {
                    findStreams(pdfItem, items, subType, streamsFound);
                }
            }
            return streamsFound;
        }


        /// <summary>
        /// Find streams recurse private copy
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="items">The items.</param>
        /// <param name="subType">Type of the sub.</param>
        /// <param name="streams">The streams.</param>
        private static void findStreams(PdfItem item, UniqueList<PdfItem> items, string subType, List<PdfDictionary> streams)
        {
            // Every visited item is recorded before recursing. PDF objects point back to each
            // other (a page's /Parent links to the page tree), so without this check the walk
            // would never end. It also means a stream shared by several pages is added only once.
            if (item == null || items.Contains(item))
            {
                return;
            }

            items.Add(item);
            PdfDictionary pdfDict = item as PdfDictionary;

            if (pdfDict != null)
            {
                if (pdfDict.Stream != null)
                {
                    // A null subType matches every stream. Otherwise the comparison ignores case
                    // and must include the leading slash, as in "/U3D", because GetName returns
                    // the name with it.
                    if (subType == null || subType.Equals(pdfDict.Elements.GetName("/Subtype"), StringComparison.InvariantCultureIgnoreCase))
                    {
                        streams.Add(pdfDict);
                    }
                }

                foreach (PdfItem pdfItem in pdfDict.Elements.Values)
                {
                    findStreams(pdfItem, items, subType, streams);
                }
            }
            else
            {
                PdfReference reference = item as PdfReference;

                if (reference != null)
                {
                    // A reference whose target is not loaded is skipped.
                    if (reference.Value != null)
                    {
                        findStreams(reference.Value, items, subType, streams);
                        return;
                    }
                }
                else
                {
                    PdfArray array = item as PdfArray;

                    if (array != null)
                    {
                        foreach (PdfItem pdfItem in array.Elements)
                        {
                            findStreams(pdfItem, items, subType, streams);
                        }
                    }
                }
            }
        }
    }
}
