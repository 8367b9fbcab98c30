// Stand-in for PdfSharp.Xps (not served here). It does not render the XPS drawing: each page of the chosen
// XPS document becomes a PDF page of the same size holding that page's text runs, one line each, in the
// order the page holds them.
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

namespace PdfSharp.Xps
{
    public static class XpsConverter
    {
        private const double PointsPerXpsUnit = 72.0 / 96.0;
        private const double Margin = 40;
        private const double LineHeight = 14;

        /// <summary>
        /// Writes the document at docIndex of the XPS file's document sequence to a PDF file.
        /// </summary>
        public static void Convert(string xpsFilename, string pdfFilename, int docIndex)
        {
            using var archive = ZipFile.OpenRead(xpsFilename);
            var font = new XFont("Arial", 10);
            var pdf = new PdfDocument();

            var sequencePart = Resolve("/", ReadPart(archive, "/_rels/.rels").Root.Elements()
                .First(e => ((string)e.Attribute("Type"))?.EndsWith("/fixedrepresentation") == true)
                .Attribute("Target").Value);
            var documentPart = Resolve(sequencePart, ReadPart(archive, sequencePart).Root.Elements()
                .Where(e => e.Name.LocalName == "DocumentReference")
                .ElementAt(docIndex).Attribute("Source").Value);

            foreach (var pageContent in ReadPart(archive, documentPart).Root.Elements().Where(e => e.Name.LocalName == "PageContent"))
            {
                var fixedPage = ReadPart(archive, Resolve(documentPart, pageContent.Attribute("Source").Value)).Root;
                var width = XUnit.FromPoint(double.Parse(fixedPage.Attribute("Width").Value, CultureInfo.InvariantCulture) * PointsPerXpsUnit);
                var height = XUnit.FromPoint(double.Parse(fixedPage.Attribute("Height").Value, CultureInfo.InvariantCulture) * PointsPerXpsUnit);
                var lines = fixedPage.Descendants()
                    .Where(e => e.Name.LocalName == "Glyphs")
                    .Select(e => (string)e.Attribute("UnicodeString"))
                    .Where(text => !string.IsNullOrWhiteSpace(text))
                    .Select(text => text.StartsWith("{}") ? text.Substring(2) : text);

                // Text that doesn't fit goes on to another page of the same size.
                XGraphics graphics = null;
                var y = double.MaxValue;
                foreach (var line in lines.DefaultIfEmpty(string.Empty))
                {
                    if (y > height.Point - Margin)
                    {
                        graphics?.Dispose();
                        var page = pdf.AddPage();
                        page.Width = width;
                        page.Height = height;
                        graphics = XGraphics.FromPdfPage(page);
                        y = Margin + LineHeight;
                    }

                    graphics.DrawString(line, font, XBrushes.Black, Margin, y);
                    y += LineHeight;
                }
                graphics?.Dispose();
            }

            pdf.Save(pdfFilename);
        }

        private static XDocument ReadPart(ZipArchive archive, string partName)
        {
            var entry = archive.Entries.First(e => string.Equals("/" + e.FullName, partName, StringComparison.OrdinalIgnoreCase));
            using var stream = entry.Open();
            return XDocument.Load(stream);
        }

        private static string Resolve(string basePart, string source)
        {
            return Uri.UnescapeDataString(new Uri(new Uri("http://xps" + basePart), source).AbsolutePath);
        }
    }
}
