/*
 * Unit tests of the worker library, run in process without starting any program. They cover
 * command-line parsing, status texts and their round trip, the sink chosen for each output type,
 * resource formatting, image conversion into a missing folder, the gray type of an indexed image,
 * the resolution a folder page keeps, and how Paragraph marks line breaks. Each test class stands
 * alone. Profiles come from TestBook.Profile, and the generated pages come from TestBook.Page.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows;
using PDFDiet;
using PDFDiet.Sink;
using PDFDiet.Source;
using PDFDietLibrary.Properties;
using PDFDietProcess.classes;
using Xunit;
using XmlMaker;

namespace PDFDiet.Tests
{
    public class CommandLineParserTests
    {
        [Fact]
        public void SourcesSwitchesAndValuesAreSeparated()
        {
            // Arguments not taken by a switch go to List. A switch takes the next argument as its
            // value, except that "-m", followed by another switch, gets "".
            var p = CommandLineParser.Parse(new[] { "a.pdf", "b.zip", "-o", "out", "-m", "-s", "settings-default.xml" });
            Assert.Equal(new[] { "a.pdf", "b.zip" }, p.List);
            Assert.Equal("out", p.Dic["-o"]);
            Assert.Equal("", p.Dic["-m"]);
            Assert.Equal("settings-default.xml", p.Dic["-s"]);
        }

        [Fact]
        public void RepeatedSwitchGivesNull()
        {
            // A switch given twice makes the whole parse null, not just the second value.
            Assert.Null(CommandLineParser.Parse(new[] { "a.pdf", "-s", "x.xml", "-s", "y.xml" }));
        }
    }

    public class StatusTests
    {
        [Fact]
        public void EveryStatusTheWorkerPrintsReadsBack()
        {
            // The statuses the worker writes on its output lines, each of which the front end
            // reads back.
            var printed = new[] { ConvertStatus.Stopped, ConvertStatus.Opened, ConvertStatus.ReadTOC, ConvertStatus.ChainSettings,
                ConvertStatus.AreaChecking, ConvertStatus.Converting, ConvertStatus.InternalCompresstion, ConvertStatus.FinalizingStart,
                ConvertStatus.Finished, ConvertStatus.Error };
            foreach (var s in printed)
            {
                string text = ConvertStatusConverter.ToString(s);
                // No spaces are allowed, because the worker writes a space between the status and
                // a path, as WorkerTests expects.
                Assert.DoesNotContain(" ", text);
                Assert.Equal(s, ConvertStatusConverter.ToStatus(text));
            }
            // Both completion statuses must print the same text.
            Assert.Equal(ConvertStatusConverter.ToString(ConvertStatus.FileCompleted), ConvertStatusConverter.ToString(ConvertStatus.COMPLETED));
        }

        [Fact]
        public void OcrWorkerStatusNamesParseToTheGuiStatuses()
        {
            ConvertStatus s;
            // Parsing the name DONE yields the member DONE, so DONE and CompleteProcessEnd must
            // share one numeric value.
            Assert.True(Enum.TryParse(ConvertStatus.DONE.ToString(), out s));
            Assert.Equal(ConvertStatus.CompleteProcessEnd, s);
            Assert.True(Enum.TryParse(ConvertStatus.POST_INITIALIZE.ToString(), out s));
            // POST_INITIALIZE, on the other hand, must not be the same value as
            // CompleteProcessEnd.
            Assert.NotEqual(ConvertStatus.CompleteProcessEnd, s);
        }

        [Fact]
        public void PageDirectionPrintsAsPackageValue()
        {
            // The shipped profile reads right to left. The lowercased enum names are the values
            // used in the package.
            Assert.Equal("rtl", TestBook.Profile(BookMakerType.PDF).PageProgressionDirection.ToString().ToLower());
            Assert.Equal("ltr", PageProgressionDirection.LeftToRight.ToString().ToLower());
        }
    }

    public class SinkAndResourceTests
    {
        [Fact]
        public void WorkerNamesPickTheSameSinks()
        {
            // The sink is chosen from the output type alone, so a null Parameter is enough here.
            Parameter p = null;
            Assert.IsType<ZipSink>(SinkFactory.GetSink(BookMakerType.PDFDietBook, p));
            Assert.IsType<ePubSink>(SinkFactory.GetSink(BookMakerType.PDFDietBook_EPub, p));
            Assert.IsType<MobiSink>(SinkFactory.GetSink(BookMakerType.PDFDietBook_Mobi, p));
            Assert.IsType<FileSink>(SinkFactory.GetSink(BookMakerType.HTML, p));
            Assert.IsType<PDFSink>(SinkFactory.GetSink(BookMakerType.PDF, p));
        }

        [Fact]
        public void ResourceFormatsItsArgument()
        {
            // The section title template must put its argument, here 7, into the text.
            Assert.Contains("7", string.Format(Resources.TOCTitle_Section, 7));
            Assert.False(string.IsNullOrEmpty(Resources.Status_Finished));
        }
    }

    public class ImagingTests
    {
        [Fact]
        public void ConversionIntoAMissingFolderReportsFailure()
        {
            using (var book = new TestBook())
            {
                // The folder "none" is never created, so every target path below is unwritable.
                string png = book.Path("p.png"), missing = book.Path("none/p");
                using (var page = TestBook.Page(1, 62, 88)) page.Save(png, ImageFormat.Png);
                // Each conversion must report false instead of throwing.
                Assert.False(Imaging.ImageToTIF(png, missing + ".tif"));
                Assert.False(Imaging.ImageToPNG(png, missing + ".png"));
                Assert.False(Imaging.ImageToJP2(png, missing + ".jp2"));
            }
        }

        [Fact]
        public void SameTypeAsAnIndexedImageIsGray()
        {
            // An 8-bit indexed source must give a one-channel image, whatever the other page's
            // format.
            using (var src = new Bitmap(8, 8, PixelFormat.Format8bppIndexed))
            using (var page = TestBook.Page(1, 62, 88))
            {
                Assert.Equal(1, OpenCVImaging.GetSameTypeImage(src, page).NChannels);
            }
        }
    }

    public class FolderSourceTests
    {
        [Fact]
        public void FolderPageKeepsItsResolution()
        {
            using (var book = new TestBook())
            {
                var source = new FolderSource { Source = book.ImageFolder("scan", 1) };
                source.Open();
                // The image is disposed right away. Only the page's stored resolution is checked.
                var page = source.GetImage(0);
                page.Image.Dispose();
                // 150 is the dpi that TestBook.SaveJpeg writes into each generated page.
                Assert.Equal(150f, page.HorizonalResolution);
            }
        }
    }

    public class ParagraphTests
    {
        [Fact]
        public void ParagraphWithoutWordsScales()
        {
            var p = new XmlMaker.Paragraph();
            // Scaling a paragraph with no lines must not throw, and its bounds stay an empty Rect.
            p.Scale(2);
            Assert.Equal(new Rect(), p.Bounds);
        }

        [Fact]
        public void VerticalLineStartingAtTheTopIsABreak()
        {
            // In wrapped, the second column starts at the top (0) like the first. In continued, it
            // starts 60 lower at the same x.
            var wrapped = new XmlMaker.Paragraph { Lines = new List<Line> { Column(200, 0), Column(170, 0) } };
            var continued = new XmlMaker.Paragraph { Lines = new List<Line> { Column(200, 0), Column(200, 60) } };
            wrapped.SetEnterWord();
            continued.SetEnterWord();
            // The last word of the first line is marked as a break only when the next line starts
            // at the top.
            Assert.True(wrapped.Lines[0].Words.Last().IsEnter);
            Assert.False(continued.Lines[0].Words.Last().IsEnter);
        }

        static Line Column(double x, double top)
        {
            // Three 18 × 18 words at y = top, top + 20 and top + 40, so a column spans top to top
            // + 58.
            return new Line { Words = Enumerable.Range(0, 3).Select(i => new Word("W", new Rect(x, top + i * 20, 18, 18))).ToList() };
        }
    }
}
