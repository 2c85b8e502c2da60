namespace QUARONEX.LibViewer.Rendering.Printing
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using QUARONEX.LibGo.Helpers;

    /// <summary>
    /// Wraps a printer that writes an intermediate XPS file and converts that file into the PDF
    /// target after printing, with VeryDoc xps2pdf or else GhostXPS; the intermediate file is
    /// deleted afterwards.
    /// </summary>
    public class XpsToPdfDocumentPrinter : IDocumentPrinter
    {
        private readonly IDocumentPrinter documentPrinter;
        private readonly string intermediateFile;
        private string filePath;

        public XpsToPdfDocumentPrinter(IDocumentPrinter documentPrinter, string intermediateFile, string filePath)
        {
            this.documentPrinter = documentPrinter;
            this.intermediateFile = intermediateFile;
            this.filePath = filePath;
        }

        /// <summary>
        /// Only the PDF target changes; the wrapped printer keeps writing the intermediate file.
        /// </summary>
        public void SetTargetFile(string filePath)
        {
            this.filePath = filePath;
        }

        public void Print(ProcessInfo processInfo)
        {
            documentPrinter.Print(processInfo);
            try
            {
                var startInfo = File.Exists(MapPrintHelpers.Xps2pdfPath)
                    ? new ProcessStartInfo(MapPrintHelpers.Xps2pdfPath) { ArgumentList = { intermediateFile, filePath } }
                    : new ProcessStartInfo(MapPrintHelpers.GhostXpsPath) { ArgumentList = { "-sDEVICE=pdfwrite", "-sOutputFile=" + filePath, "-dNOPAUSE", intermediateFile } };
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                using (var process = Process.Start(startInfo))
                {
                    process.WaitForExit();
                    if (process.ExitCode != 0 || !File.Exists(filePath))
                        throw new IOException($"Converting '{intermediateFile}' to '{filePath}' failed (exit code {process.ExitCode}).");
                }
            }
            finally
            {
                FileHelpers.DeleteFile(intermediateFile);
            }
        }
    }
}
