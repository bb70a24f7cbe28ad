using System.Drawing;
using System.IO;
using System.Linq;
using iTextSharp.text.pdf;
using PDFDiet.Converter;
using Xunit;

namespace PDFDiet.Tests
{
    /// <summary>The converters called as PDF2Image's window calls them, into its "&lt;name&gt;-images" folder.</summary>
    public class ConverterTests
    {
        static string[] Extract(IConverter converter, string pdf)
        {
            string outputDir = Path.Combine(Path.GetDirectoryName(pdf), Path.GetFileNameWithoutExtension(pdf) + "-images");
            Directory.CreateDirectory(outputDir);
            converter.Extract(pdf, outputDir);
            return Directory.GetFiles(outputDir).Select(Path.GetFileName).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void ITextSharpExtractWritesEachPageImage()
        {
            using (var book = new TestBook())
            {
                string pdf = book.Pdf("book", 2);
                Assert.Equal(new[] { "book-1.jpg", "book-2.jpg" }, Extract(new iTextSharpConverter(), pdf));
                using (var image = new Bitmap(book.Path("book-images/book-2.jpg"))) Assert.Equal(new Size(1240, 1754), image.Size);
            }
        }

        [Fact]
        public void CheckEmptyImageObjectsTellsImagePdfFromPdfWithTextPage()
        {
            using (var book = new TestBook())
            {
                string images = book.Pdf("book", 1);
                Assert.True(iTextSharpConverter.CheckEmptyImageObjects(images));

                // The scanned page followed by a page of text only.
                string mixed = book.Path("mixed.pdf");
                var reader = new PdfReader(images);
                var doc = new iTextSharp.text.Document(reader.GetPageSize(1));
                var writer = PdfWriter.GetInstance(doc, new FileStream(mixed, FileMode.Create));
                doc.Open();
                writer.DirectContent.AddTemplate(writer.GetImportedPage(reader, 1), 0, 0);
                doc.NewPage();
                doc.Add(new iTextSharp.text.Paragraph("Only text on this page."));
                doc.Close();
                reader.Close();
                Assert.False(iTextSharpConverter.CheckEmptyImageObjects(mixed));
            }
        }

        [Fact]
        public void GhostScriptExtractRendersEachPageAtTheSettingsResolution()
        {
            using (var book = new TestBook())
            {
                Assert.True(GhostScriptConverter.Enable);
                var converter = new GhostScriptConverter { MakeThumbnail = false, Settings = GhostScriptConverter.GetDefaultSetting() };
                converter.Settings.Lib = converter.Lib;
                Assert.Equal(new[] { "book-1.jpg", "book-2.jpg" }, Extract(converter, book.Pdf("book", 2)));
                // A 1240 x 1754 px page at 150 dpi, rendered at the settings' dpi.
                float scale = converter.Settings.Resolution.Width / 150f;
                using (var image = new Bitmap(book.Path("book-images/book-2.jpg")))
                {
                    Assert.InRange(image.Width, 1240 * scale - 1, 1240 * scale + 1);
                    Assert.InRange(image.Height, 1754 * scale - 1, 1754 * scale + 1);
                }
            }
        }
    }
}
