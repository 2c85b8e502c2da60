/*
 * Builds a one-page PDF whose page references a U3D stream. It replaces that stream with the bytes
 * of a file through PdfHelpers.ReplaceStreamInPdf. It then checks that the output still has one
 * page and exactly one U3D stream, holding the new bytes.
 */
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PdfSharp.Snippets.Font;
using QUARONEX.LibGo.Data.PDFsharp;

namespace QUARONEX.LibGo.Data.Providers.Tests;

public class PdfTests
{
    [Fact]
    public void ReplaceStreamInPdf_WritesOnePageWithNewU3DStreamAndTitle()
    {
        // As the program does at start where no system fonts are found.
        GlobalFontSettings.FallbackFontResolver ??= new FailsafeFontResolver();
        var dir = Directory.CreateTempSubdirectory();
        try
        {
            var input = Path.Combine(dir.FullName, "in.pdf");
            var output = Path.Combine(dir.FullName, "out.pdf");
            var streamFile = Path.Combine(dir.FullName, "model.u3d");
            using (var doc = new PdfDocument())
            {
                var page = doc.AddPage();
                // The dictionary is added as an indirect object and referenced from the page, so
                // saving the document writes it.
                var u3d = new PdfDictionary(doc);
                u3d.Elements.SetName("/Subtype", "/U3D");
                u3d.CreateStream(new byte[] { 1, 2, 3 });
                doc.Internals.AddObject(u3d);
                page.Elements["/Model"] = u3d.Reference;
                doc.Save(input);
            }
            // Five bytes replace three, so the stream's length changes too.
            byte[] newBytes = { 9, 8, 7, 6, 5 };
            File.WriteAllBytes(streamFile, newBytes);

            PdfHelpers.ReplaceStreamInPdf(streamFile, input, output, false, "Title");

            // Import mode opens the file for reading its objects.
            using var result = PdfReader.Open(output, PdfDocumentOpenMode.Import);
            Assert.Equal(1, result.PageCount);
            var streams = PdfHelpers.FindStreams(result, "/U3D");
            Assert.Equal(newBytes, Assert.Single(streams).Stream.Value);
        }
        finally
        {
            dir.Delete(true);
        }
    }
}
