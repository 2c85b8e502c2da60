using PdfSharp.Pdf.IO;

/// <summary>
/// Printing to the printer Wine offers, a CUPS-PDF queue "CV-PDF" of a CUPS daemon on this machine
/// (.ci/printer), whose PDFs land in QUARONEX_TEST_PRINTER_OUT (skipped when unset).
/// </summary>
[Collection("Viewer")]
public sealed class ViewerPrinterTests(ViewerFixture viewer)
{
    /// <summary>
    /// Poster Print of an A4 portrait layout (8.27 x 11.69 in) on the queue's A4 sheets (printable 2479 x 3508 dots
    /// at 300 dpi = 826.3 x 1169.3 hundredths of an inch, tiles 15 shorter): portrait takes 2 x 2 tiles (826.3 &lt; 827,
    /// 1154.3 &lt; 1169), landscape 1 x 2 (1169.3 &gt;= 827, 811.3 * 2 &gt;= 1169), fewer, so 2 landscape sheets.
    /// </summary>
    [Fact]
    public void PosterPrintPrintsOneLandscapeSheetPerTile()
    {
        using var pdf = PrintFromLayout("toolStripButton_PosterPrint");
        Assert.Equal(2, pdf.PageCount);
        // an A4 sheet turned a quarter: CUPS-PDF writes landscape as a rotated portrait page
        Assert.Equal((595, 842, 90), ((int)Math.Round(pdf.Pages[0].Width.Point), (int)Math.Round(pdf.Pages[0].Height.Point), pdf.Pages[0].Rotate));
    }

    /// <summary>Print of the A4 portrait layout on the queue's A4 paper: one A4 portrait page.</summary>
    [Fact]
    public void PrintPrintsTheLayoutOnOnePage()
    {
        using var pdf = PrintFromLayout("toolStripButton_Print");
        Assert.Equal(1, pdf.PageCount);
        Assert.Equal((595, 842, 0), ((int)Math.Round(pdf.Pages[0].Width.Point), (int)Math.Round(pdf.Pages[0].Height.Point), pdf.Pages[0].Rotate));
    }

    /// <summary>Create Layout, the layout viewer's button, its print dialog answered with CV-PDF; the PDF CUPS-PDF writes.</summary>
    private PdfSharp.Pdf.PdfDocument PrintFromLayout(string button)
    {
        string? unixOut = Environment.GetEnvironmentVariable("QUARONEX_TEST_PRINTER_OUT");
        Assert.SkipWhen(string.IsNullOrEmpty(unixOut), "QUARONEX_TEST_PRINTER_OUT is unset (no CUPS-PDF printer: .ci/printer)");
        string dir = @"Z:" + unixOut!.Replace('/', '\\');
        var before = Directory.GetFiles(dir, "*.pdf").ToHashSet();
        viewer.Run(() =>
        {
            var layout = ViewerPrintAndExportTests.CreateLayout(viewer);
            ViewerTestHelpers.ChoosePrinterInDialog("CV-PDF");
            ViewerPrintAndExportTests.Items(ViewerPrintAndExportTests.ToolStrips(layout.Form)).Single(i => i.Name == button).PerformClick();
            Ui.Rethrow();
            layout.CloseWithoutAsking = true;
            layout.Form.Close();
        });
        // CUPS-PDF writes the file once the job has run through the queue: read it once it is whole
        for (int i = 0; ; i++)
        {
            Assert.True(i < 600, "no PDF from CUPS-PDF in " + unixOut);
            Thread.Sleep(100);
            var file = Directory.GetFiles(dir, "*.pdf").Except(before).SingleOrDefault();
            try { if (file != null) return PdfReader.Open(file, PdfDocumentOpenMode.Import); }
            catch (Exception) when (i < 599) { }
        }
    }
}
