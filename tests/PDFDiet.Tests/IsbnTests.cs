/*
 * Checks ISBNDownloader: GetISBN reads an EAN-13 barcode from a generated book's pages, and Start
 * looks up a catalog record through a local SruCatalog service. Book builds a JPEG page folder
 * with TestBook, optionally redraws its last page with the barcode, and returns the opened source
 * from SourceFactory.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using PDFDiet.Source;
using PDFDietLibrary.Misc;
using Xunit;

namespace PDFDiet.Tests
{
    public class IsbnTests
    {
        /// <summary>
        /// Drawn as the barcode and used as the key of the first catalog record.
        /// </summary>
        const string Isbn = "9784000000017";

        /// <summary>An image folder of the given pages, the last one carrying the ISBN barcode when asked.</summary>
        static ISource Book(TestBook book, int pages, bool barcode)
        {
            // Pages are p001.jpg up to the page count. With a barcode, the last one is overwritten
            // below.
            string folder = book.ImageFolder("book", pages);
            if (barcode)
            {
                var writer = new ZXing.BarcodeWriter
                {
                    Format = ZXing.BarcodeFormat.EAN_13,
                    Options = new ZXing.Common.EncodingOptions { Width = 500, Height = 250, Margin = 20 }
                };
                // Regenerates the last page under the same name pattern as ImageFolder, so the
                // barcode page replaces that file.
                using (var page = TestBook.Page(pages))
                using (var code = writer.Write(Isbn))
                {
                    // The text block of a 1240 x 1754 page ends near y 438.5 + 11 × 58.5 ≈ 1082,
                    // so a 250 px high code at y 1350 sits below the text.
                    using (var g = Graphics.FromImage(page)) g.DrawImage(code, 600, 1350, code.Width, code.Height);
                    // SaveJpeg is used, as in ImageFolder, so this page keeps the same 150 dpi as
                    // the others.
                    TestBook.SaveJpeg(page, Path.Combine(folder, string.Format("p{0:000}.jpg", pages)));
                }
            }
            // The source is opened before it is returned, because GetISBN is given a ready source.
            var source = SourceFactory.GetSource(folder);
            source.Open();
            return source;
        }

        [Fact]
        public void GetISBNReadsTheBarcodeOnTheLastPage()
        {
            using (var book = new TestBook()) Assert.Equal(Isbn, ISBNDownloader.GetISBN(Book(book, 4, true)));
        }

        [Fact]
        public void GetISBNIsEmptyWithoutBarcodeOrWithFewerThanThreePages()
        {
            using (var book = new TestBook()) Assert.Equal("", ISBNDownloader.GetISBN(Book(book, 4, false)));
            // The barcode is present here, but two pages must still give an empty result.
            using (var book = new TestBook()) Assert.Equal("", ISBNDownloader.GetISBN(Book(book, 2, true)));
        }

        [Fact]
        public void StartSplitsTheTitleAndDropsBlankedRecords()
        {
            using (var book = new TestBook())
            {
                string catalog = book.Path("catalog.txt");
                // Tab-separated records: ISBN, title, creator, subject, publisher. The first title
                // holds " : ", which Start must split into title and subtitle.
                File.WriteAllText(catalog, Isbn + "\t本の題 : 副題\t著者 一\t分類\t出版社\n"
                    + "9784000000024\t〓\t誰か\t何か\tどこか\n", Encoding.UTF8);
                using (new TestBook.Service("SruCatalog", "\"" + catalog + "\""))
                {
                    var data = ISBNDownloader.Start(Isbn);
                    Assert.Equal("本の題", data.Title);
                    Assert.Equal("副題", data.SubTitle);
                    Assert.Equal("著者 一", data.Creator);
                    Assert.Equal("分類", data.Subject);
                    Assert.Equal("出版社", data.Publisher);

                    // This record's title is a single placeholder character. The whole record must
                    // come back empty, other fields included.
                    var blanked = ISBNDownloader.Start("9784000000024");
                    Assert.True(blanked.IsEmpty);
                    Assert.Equal("", blanked.Creator + blanked.Subject + blanked.Publisher);
                }
            }
        }
    }
}
