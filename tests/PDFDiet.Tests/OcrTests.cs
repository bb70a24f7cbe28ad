using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using iTextSharp.text.pdf;
using Xunit;

namespace PDFDiet.Tests
{
    public class OcrTests
    {
        /// <summary>
        /// PDFTextMaker.Convert reads the TOC with a new Parameter, which needs an entry assembly,
        /// so it runs in the program as PDFDietEasy starts it.
        /// </summary>
        [Fact]
        public void ConvertWritesTextLayerBookmarksAndTextFile()
        {
            using (var book = new TestBook())
            {
                string pdf = book.Pdf("book", 1);
                File.WriteAllText(book.Path("book.txt"), "1,Chapter One\n");
                string output = TestBook.Run("PDF2ClearTextProcess.exe", "\"" + pdf + "\"");
                Assert.Contains(ConvertStatus.DONE.ToString(), output);

                string ocrPdf = book.Path("book-ocr.pdf");
                var reader = new PdfReader(ocrPdf);
                var size = reader.GetPageSize(1);
                Assert.InRange(size.Width, 590, 600);
                Assert.InRange(size.Height, 835, 845);
                var marks = SimpleBookmark.GetBookmark(reader);
                Assert.Contains("Chapter One", (string)marks[0]["Title"]);
                reader.Close();

                Assert.Contains("brown", PdfToText(ocrPdf));
                // The lines' words are written without separators (OutputTextLines, Line.ToString).
                Assert.Contains("thequickbrownfox", Regex.Replace(File.ReadAllText(book.Path("book-ocr.txt")), @"\s", ""));
            }
        }

        [Fact]
        public void PageJpegWithoutResolutionGivesA300DpiPage()
        {
            using (var book = new TestBook())
            {
                // A 600 x 800 px page JPEG saved by Mono's System.Drawing, which writes no resolution.
                string jpeg = book.Path("page.jpg");
                using (var page = TestBook.Page(1, 600, 800)) page.Save(jpeg, System.Drawing.Imaging.ImageFormat.Jpeg);
                string pdf = book.Path("book.pdf");
                var doc = new iTextSharp.text.Document();
                PdfWriter.GetInstance(doc, new FileStream(pdf, FileMode.Create));
                doc.Open();
                var image = iTextSharp.text.Image.GetInstance(jpeg);
                image.ScaleToFit(300, 400);
                doc.Add(image);
                doc.Close();
                Assert.Contains(ConvertStatus.DONE.ToString(), TestBook.Run("PDF2ClearTextProcess.exe", "\"" + pdf + "\""));

                var reader = new PdfReader(book.Path("book-ocr.pdf"));
                Assert.Equal(600 * 72f / 300, reader.GetPageSize(1).Width, 2);
                Assert.Equal(800 * 72f / 300, reader.GetPageSize(1).Height, 2);
                reader.Close();
            }
        }

        /// <summary>The text of a PDF as poppler's pdftotext reads it (iTextSharp.LGPLv2.Core has no text extractor).</summary>
        static string PdfToText(string pdf)
        {
            var psi = new ProcessStartInfo("pdftotext", "\"" + pdf + "\" -") { UseShellExecute = false, RedirectStandardOutput = true };
            using (var p = Process.Start(psi))
            {
                string text = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return text;
            }
        }
    }
}
