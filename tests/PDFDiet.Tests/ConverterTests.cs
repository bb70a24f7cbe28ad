/*
 * Runs the PDF-to-image converters and the PDF readers against small PDFs each test builds.
 * Extract makes a "<name>-images" folder beside the PDF, lets the converter write into it and
 * returns the sorted file names, which tests compare and reopen to check sizes, TIFF orientation
 * and how many pages a cancel lets through. Other tests call iTextSharpConverter's static helpers,
 * PDFTOCReader and GhostScriptConverter directly on PDFs written with iTextSharp.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using BitMiracle.LibTiff.Classic;
using iTextSharp.text.pdf;
using PDFDiet.Converter;
using PDFDiet.Source;
using Xunit;

namespace PDFDiet.Tests
{
    /// <summary>The converters called as PDF2Image's window calls them, into its "&lt;name&gt;-images" folder.</summary>
    public class ConverterTests
    {
        static string[] Extract(IConverter converter, string pdf)
        {
            // For ".../book.pdf" the folder is ".../book-images", the same path the tests open
            // pages from.
            string outputDir = Path.Combine(Path.GetDirectoryName(pdf), Path.GetFileNameWithoutExtension(pdf) + "-images");
            Directory.CreateDirectory(outputDir);
            converter.Extract(pdf, outputDir);
            // File names only, sorted so the comparison does not rely on directory listing order.
            return Directory.GetFiles(outputDir).Select(Path.GetFileName).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void ITextSharpExtractWritesEachPageImage()
        {
            using (var book = new TestBook())
            {
                string pdf = book.Pdf("book", 2);
                // Each page image is named "<pdf name>-<page from 1>.jpg", and page 2 must come
                // out at 1240 x 1754 pixels.
                Assert.Equal(new[] { "book-1.jpg", "book-2.jpg" }, Extract(new iTextSharpConverter(), pdf));
                using (var image = new Bitmap(book.Path("book-images/book-2.jpg"))) Assert.Equal(new Size(1240, 1754), image.Size);
            }
        }

        [Fact]
        public void ITextSharpMultithreadExtractStopsOnCancel()
        {
            using (var book = new TestBook())
            {
                // Cancelled at the first progress call: only the pages already under way are written, not the other 15.
                string pdf = book.Pdf("book", 16);
                int calls = 0;
                var converter = new iTextSharpConverter { MultithreadExtraction = true };
                // Interlocked.Increment returns the new count, so only the first call, from
                // whichever thread makes it, returns true and cancels; later calls return false.
                converter.Progress += (s, e) => Interlocked.Increment(ref calls) == 1;
                Assert.InRange(Extract(converter, pdf).Length, 0, 7);
            }
        }

        [Fact]
        public void ITextSharpExtractTagsTiffsOfPagesRotated180()
        {
            using (var book = new TestBook())
            {
                // A Flate gray image and a CCITT G3 image, whose DecodeParms leave K at its default 0, on pages rotated 180.
                string pdf = book.Path("book.pdf");
                // Each Rotate swaps width and height and adds 90 degrees, so two calls give a
                // portrait A4 page rotated 180.
                var doc = new iTextSharp.text.Document(iTextSharp.text.PageSize.A4.Rotate().Rotate());
                PdfWriter.GetInstance(doc, new FileStream(pdf, FileMode.Create));
                doc.Open();
                // 8 x 8 pixels, 1 component of 8 bits, so the data must be 8 * 8 = 64 bytes.
                doc.Add(iTextSharp.text.Image.GetInstance(8, 8, 1, 8, Enumerable.Repeat((byte)0x80, 64).ToArray()));
                doc.NewPage();
                // The arguments are width, height, reverse-bits flag, CCITT type, the parameters
                // word and the encoded data.
                doc.Add(iTextSharp.text.Image.GetInstance(8, 8, false, iTextSharp.text.Element.CCITTG3_1D, 0, new byte[] { 0x9C, 0xE7, 0x39, 0xCE, 0x73 }));
                doc.Close();
                // Both pages come out as .tif files, unlike the .jpg pages of the other tests.
                Assert.Equal(new[] { "book-1.tif", "book-2.tif" }, Extract(new iTextSharpConverter(), pdf));
                foreach (var tif in new[] { "book-1.tif", "book-2.tif" })
                {
                    // BOTRIGHT puts row 0 at the bottom and column 0 at the right, the TIFF
                    // orientation for an image turned 180.
                    using (var t = Tiff.Open(book.Path("book-images/" + tif), "r")) Assert.Equal(Orientation.BOTRIGHT, (Orientation)t.GetField(TiffTag.ORIENTATION)[0].ToInt());
                }
            }
        }

        [Fact]
        public void ITextSharpReadsGrayAndRgbFlatePages()
        {
            using (var book = new TestBook())
            {
                // A 3 x 2 DeviceGray page and a 3 x 2 DeviceRGB page, 8 bits a component, which iTextSharp writes with FlateDecode.
                string pdf = book.Path("flate.pdf");
                var doc = new iTextSharp.text.Document();
                PdfWriter.GetInstance(doc, new FileStream(pdf, FileMode.Create));
                doc.Open();
                // 3 x 2 pixels, 1 component: row 0 is 0, 128, 255 and row 1 is all 255; the RGB
                // page below uses 3 bytes a pixel, 18 in all, giving red, green, blue, then black.
                doc.Add(iTextSharp.text.Image.GetInstance(3, 2, 1, 8, new byte[] { 0, 128, 255, 255, 255, 255 }));
                doc.NewPage();
                doc.Add(iTextSharp.text.Image.GetInstance(3, 2, 3, 8, new byte[] { 255, 0, 0, 0, 255, 0, 0, 0, 255, 0, 0, 0, 0, 0, 0, 0, 0, 0 }));
                doc.Close();
                var reader = new PdfReader(pdf);
                // GetImage takes a zero-based page index, so 0 and 1 read pages 1 and 2; both
                // bitmaps are disposed when the using ends.
                using (var gray = iTextSharpConverter.GetImage(0, reader).Image)
                using (var rgb = iTextSharpConverter.GetImage(1, reader).Image)
                {
                    Assert.Equal(new Size(3, 2), gray.Size);
                    Assert.Equal(new Size(3, 2), rgb.Size);
                    // Gray samples come back with equal R, G and B, e.g. 128 gives (128, 128,
                    // 128).
                    Assert.Equal(new[] { Color.FromArgb(0, 0, 0), Color.FromArgb(128, 128, 128), Color.FromArgb(255, 255, 255), Color.FromArgb(255, 255, 255) },
                        new[] { gray.GetPixel(0, 0), gray.GetPixel(1, 0), gray.GetPixel(2, 0), gray.GetPixel(0, 1) });
                    Assert.Equal(new[] { Color.FromArgb(255, 0, 0), Color.FromArgb(0, 255, 0), Color.FromArgb(0, 0, 255), Color.FromArgb(0, 0, 0) },
                        new[] { rgb.GetPixel(0, 0), rgb.GetPixel(1, 0), rgb.GetPixel(2, 0), rgb.GetPixel(0, 1) });
                }
                reader.Close();
            }
        }

        [Fact]
        public void PDFTOCReaderReadsBookmarksWithDestinationOrGoToAction()
        {
            using (var book = new TestBook())
            {
                string pdf = book.Path("toc.pdf");
                var doc = new iTextSharp.text.Document();
                var writer = PdfWriter.GetInstance(doc, new FileStream(pdf, FileMode.Create));
                doc.Open();
                doc.Add(new iTextSharp.text.Paragraph("One"));
                // The first bookmark uses a plain destination and the second a GoTo action to page
                // 2, so the reader must resolve both kinds.
                new PdfOutline(writer.RootOutline, new PdfDestination(PdfDestination.FIT), "One", true);
                doc.NewPage();
                doc.Add(new iTextSharp.text.Paragraph("Two"));
                new PdfOutline(writer.RootOutline, PdfAction.GotoLocalPage(2, new PdfDestination(PdfDestination.FIT), writer), "Two");
                doc.Close();
                var toc = new PDFTOCReader().Parse(pdf);
                // Pages come back zero-based: "One" on page 1 reads 0 and "Two" on page 2 reads 1.
                Assert.Equal(new[] { "One:0", "Two:1" }, toc.Child.Select(c => c.Title + ":" + c.Page).ToArray());
            }
        }

        [Fact]
        public void CheckEmptyImageObjectsTellsImagePdfFromPdfWithTextPage()
        {
            using (var book = new TestBook())
            {
                string images = book.Pdf("book", 1);
                // A PDF of scanned pages alone gives true.
                Assert.True(iTextSharpConverter.CheckEmptyImageObjects(images));

                // The scanned page followed by a page of text only.
                string mixed = book.Path("mixed.pdf");
                var reader = new PdfReader(images);
                var doc = new iTextSharp.text.Document(reader.GetPageSize(1));
                var writer = PdfWriter.GetInstance(doc, new FileStream(mixed, FileMode.Create));
                doc.Open();
                // The scanned page is copied in as an imported template at the origin of a page of
                // the same size; the text-only page after it must turn the check false.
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
                // Enable is asserted first so a disabled converter fails here and not inside
                // Extract.
                Assert.True(GhostScriptConverter.Enable);
                // Thumbnails are off so the folder holds only the two page images compared below;
                // the converter's Lib is copied into the new default settings.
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
