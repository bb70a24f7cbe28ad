using System;
using PDFDiet;
using PDFDiet.Sink;
using PDFDietLibrary.Properties;
using PDFDietProcess.classes;
using Xunit;

namespace PDFDiet.Tests
{
    public class CommandLineParserTests
    {
        [Fact]
        public void SourcesSwitchesAndValuesAreSeparated()
        {
            var p = CommandLineParser.Parse(new[] { "a.pdf", "b.zip", "-o", "out", "-m", "-s", "settings-default.xml" });
            Assert.Equal(new[] { "a.pdf", "b.zip" }, p.List);
            Assert.Equal("out", p.Dic["-o"]);
            Assert.Equal("", p.Dic["-m"]);
            Assert.Equal("settings-default.xml", p.Dic["-s"]);
        }

        [Fact]
        public void RepeatedSwitchGivesNull()
        {
            Assert.Null(CommandLineParser.Parse(new[] { "a.pdf", "-s", "x.xml", "-s", "y.xml" }));
        }
    }

    public class StatusTests
    {
        [Fact]
        public void EveryStatusTheWorkerPrintsReadsBack()
        {
            var printed = new[] { ConvertStatus.Stopped, ConvertStatus.Opened, ConvertStatus.ReadTOC, ConvertStatus.ChainSettings,
                ConvertStatus.AreaChecking, ConvertStatus.Converting, ConvertStatus.InternalCompresstion, ConvertStatus.FinalizingStart,
                ConvertStatus.Finished, ConvertStatus.Error };
            foreach (var s in printed)
            {
                string text = ConvertStatusConverter.ToString(s);
                Assert.DoesNotContain(" ", text);
                Assert.Equal(s, ConvertStatusConverter.ToStatus(text));
            }
            Assert.Equal(ConvertStatusConverter.ToString(ConvertStatus.FileCompleted), ConvertStatusConverter.ToString(ConvertStatus.COMPLETED));
        }

        [Fact]
        public void OcrWorkerStatusNamesParseToTheGuiStatuses()
        {
            ConvertStatus s;
            Assert.True(Enum.TryParse(ConvertStatus.DONE.ToString(), out s));
            Assert.Equal(ConvertStatus.CompleteProcessEnd, s);
            Assert.True(Enum.TryParse(ConvertStatus.POST_INITIALIZE.ToString(), out s));
            Assert.NotEqual(ConvertStatus.CompleteProcessEnd, s);
        }

        [Fact]
        public void PageDirectionPrintsAsPackageValue()
        {
            Assert.Equal("rtl", TestBook.Profile(BookMakerType.PDF).PageProgressionDirection.ToString().ToLower());
            Assert.Equal("ltr", PageProgressionDirection.LeftToRight.ToString().ToLower());
        }
    }

    public class SinkAndResourceTests
    {
        [Fact]
        public void WorkerNamesPickTheSameSinks()
        {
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
            Assert.Contains("7", string.Format(Resources.TOCTitle_Section, 7));
            Assert.False(string.IsNullOrEmpty(Resources.Status_Finished));
        }
    }
}
