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
