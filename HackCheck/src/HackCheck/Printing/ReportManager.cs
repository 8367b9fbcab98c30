using System;
using System.Windows;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Printing;
using System.Windows.Forms;
using System.IO;
using System.IO.Packaging;
using MinoDor;
// PdfSharp XPS converter used to convert generated XPS to PDF

namespace HackCheck.Printing
{
    /// <summary>
    /// Utility methods for generating and printing breach reports.
    /// - Uses the custom BreachReportPaginator to render multi-page documents.
    /// - Exports to XPS and can convert XPS to PDF (see ExportBreachesToPdf).
    /// </summary>
    public static class ReportManager
    {
        /// <summary>
        /// Convenience method: export breaches to a PDF file.
        /// Internally this creates an XPS file first (temporary), then converts it using PdfSharp XpsConverter.
        /// </summary>
        public static string ExportBreachesToPdf(HackCheck.ViewModel.ViewModels.MailViewModel mailViewModel, string fileName)
        {
            // Generate XPS to a temp file
            string tempXps = ReportManager.ExportBreachesToXps(mailViewModel, null);
            // Ensure output directory exists
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));

            // Convert using PdfSharp XPS converter
            AbstractApplication.Log?.Info($"Converting {tempXps} to {fileName} ...");
            // The third argument is passed through to XpsConverter unchanged.
            PdfSharp.Xps.XpsConverter.Convert(tempXps, fileName, 0);
            AbstractApplication.Log?.Info("Conversion to PDF successful.");

            // remove temp xps
            try
            {
                AbstractApplication.Log?.Info("Attempting to delete temporary XPS file...");
                // The temporary XPS is deleted only after a successful conversion; if conversion
                // throws, the temp file is left on disk and the exception propagates.
                File.Delete(tempXps);
            }
            catch ( Exception deleteEx )
            {
                // A failed cleanup is logged only, because the PDF has already been written.
                AbstractApplication.Log?.Error( $"Failed to delete temporary XPS file '{tempXps}': {deleteEx.Message}" );
            }

            return fileName;
        }

        /// <summary>
        /// Generates an XPS file containing the breach report.
        /// If <paramref name="fileName"/> is null or empty, a temp file is created.
        /// Returns the fileName used.
        /// </summary>
        public static string ExportBreachesToXps(HackCheck.ViewModel.ViewModels.MailViewModel mailViewModel, string fileName = null)
        {
            if (String.IsNullOrWhiteSpace(fileName))
            {
                // The random name goes into a HackCheck subfolder of the temp directory, for
                // example a name like "abcd1234.xps".
                fileName = Path.Combine(Path.GetTempPath(), "HackCheck", Path.ChangeExtension(Path.GetRandomFileName(), "xps"));
            }

            // Ensure directory exists
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));

            // The title translation is a format string taking the e-mail as argument 0 and the
            // current time as argument 1.
            string reportTitle = MinoDor.AbstractApplication.Language.GetTranslation("HackCheck.Details.Report.Title");

            // Opened for read and write so that the writer can create the package; an existing
            // file at that path is written over.
            File.Delete(fileName);
            using (var xpsDocument = new XpsDocument(fileName, FileAccess.ReadWrite))
            {
                PackageProperties packageProperties = xpsDocument.CoreDocumentProperties;
                packageProperties.Title = string.Format(reportTitle, mailViewModel.Email, DateTime.Now);
                packageProperties.Creator = MinoDor.AbstractApplication.AppInformation.Title;

                var writer = XpsDocument.CreateXpsDocumentWriter(xpsDocument);
                var paginator = new BreachReportPaginator(mailViewModel);
                writer.Write(paginator);

                // Close is called explicitly before the using block disposes the package, making
                // sure it is flushed before the path is returned.
                xpsDocument.Close();
            }

            return fileName;
        }

        /// <summary>
        /// Prints breaches to a system selected printer using XPS in-memory package
        /// and the custom paginator. Uses PrintDialog from System.Windows.Forms to get printer settings.
        /// </summary>
        public static void PrintBreaches(HackCheck.ViewModel.ViewModels.MailViewModel mailViewModel)
        {
            // Only full-document printing is offered, because the paginator always produces every
            // page.
            PrintDialog printDialog = new PrintDialog()
            {
                AllowCurrentPage = false,
                AllowSelection = false,
                AllowSomePages = false,
                UseEXDialog = false
            };

            MinoDor.AbstractApplication.Log?.Info("Showing print dialog...");
            if (printDialog.ShowDialog() == DialogResult.OK)
            {
                using LocalPrintServer printServer = new LocalPrintServer();
                using PrintQueue printQueue = printServer.GetPrintQueue(printDialog.PrinterSettings.PrinterName);

                var paperSize = printDialog.PrinterSettings.DefaultPageSettings.PaperSize;
                // PrinterSettings sizes are given in hundredths of an inch; for example 827 x 1169
                // becomes about 793.9 x 1122.2 DIPs.
                System.Windows.Size printSize = new System.Windows.Size(paperSize.Width / 100.0 * 96, paperSize.Height / 100.0 * 96);
                // Default page settings report portrait sizes, so width and height are swapped for
                // landscape.
                if (printDialog.PrinterSettings.DefaultPageSettings.Landscape)
                {
                    // swap,
                    (printSize.Width, printSize.Height) = (printSize.Height, printSize.Width);
                }

                MinoDor.AbstractApplication.Log?.Info($"Printing breach report for {mailViewModel.Email}...");
                string reportTitle = MinoDor.AbstractApplication.Language.GetTranslation("HackCheck.Details.Report.Title");
                printQueue.CurrentJobSettings.Description = string.Format(reportTitle, mailViewModel.Email, DateTime.Now);
                var paginator = new BreachReportPaginator(mailViewModel, printSize);
                // Writing goes straight into the selected queue; the paginator lays out its pages
                // before anything is sent.
                XpsDocumentWriter docWriter = PrintQueue.CreateXpsDocumentWriter(printQueue);
                docWriter.Write(paginator);
                return;
            }
            MinoDor.AbstractApplication.Log?.Info("Printing cancelled by user.");
        }
    }
}
