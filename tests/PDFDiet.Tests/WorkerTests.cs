/*
 * Runs the compression worker both in process, through MainProcess and Compressor, and as
 * PDFDietProcess.exe under Mono. It checks the written books, the progress and completion lines,
 * and the error lines. MainProcess needs Parameter and Files, then Setup, then Run. Every output
 * is named after its source with "-converted" and written beside it. The page-error test reuses
 * the first run's kept analysis for a book that has since gained a page.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using PDFDietProcess.classes;
using Xunit;

namespace PDFDiet.Tests
{
    public class WorkerTests
    {
        [Fact]
        public void MainProcessConvertsZipIntoCroppedScaledPages()
        {
            using (var book = new TestBook())
            {
                string zip = book.Zip("novel", 3);
                var profile = TestBook.Profile(BookMakerType.Zip);
                // Setup must come before Run. Here it is given the book folder.
                var process = new MainProcess { Parameter = profile, Files = new[] { zip } };
                process.Setup(book.Folder);
                process.Run();

                // Named after the ZIP: novel.zip gives novel-converted.zip in the same folder.
                string output = book.Path("novel-converted.zip");
                Assert.True(File.Exists(output));
                using (var z = Ionic.Zip.ZipFile.Read(output))
                {
                    // Three entries, one for each page of the source.
                    Assert.Equal(3, z.Count);
                    using (var s = new MemoryStream())
                    {
                        // Sorted by name, so the entry checked is the first page whatever order
                        // the ZIP stores.
                        z.OrderBy(e => e.FileName).First().Extract(s);
                        using (var page = new Bitmap(s))
                        {
                            // Each page must come out at exactly the selected reader's size, after
                            // cropping and scaling.
                            Assert.Equal(profile.SelectedDocReader.Size, page.Size);
                        }
                    }
                }
            }
        }

        [Fact]
        public void FolderProfileWritesPageFolder()
        {
            using (var book = new TestBook())
            {
                string folder = book.ImageFolder("scan", 2);
                var process = new MainProcess { Parameter = TestBook.Profile(BookMakerType.Folder), Files = new[] { folder } };
                // Setup(null) still puts the output beside the source: folder scan gives
                // scan-converted.
                process.Setup(null);
                process.Run();

                Assert.Equal(2, Directory.GetFiles(book.Path("scan-converted")).Length);
            }
        }

        [Fact]
        public void PageErrorDuringCompressLeavesStatusError()
        {
            using (var book = new TestBook())
            {
                string folder = book.ImageFolder("scan", 2);
                var profile = TestBook.Profile(BookMakerType.Zip);
                // Makes the first run keep its page analysis, which the Compressor below reads
                // again.
                profile.OutputAnalyzeData = true;
                var first = new MainProcess { Parameter = profile, Files = new[] { folder } };
                first.Setup(book.Folder);
                first.Run();
                // the book gains a page, so the kept 2-page analysis has no entry for page 3
                using (var page = TestBook.Page(3)) TestBook.SaveJpeg(page, Path.Combine(folder, "p003.jpg"));
                // Built by hand with the same profile and the folder that now has three pages.
                var compressor = new PDFDietEasy.classes.Compressor { Parameter = profile, Source = PDFDiet.Source.SourceFactory.GetSource(folder), Filter = PDFDiet.Filter.FilterFactory.GetInstance(profile) };
                compressor.Sink = PDFDiet.Sink.SinkFactory.GetSink(BookMakerType.Zip, profile);
                compressor.Sink.Destination = book.Path("scan-converted.zip");
                compressor.Sink.TemporaryFolder = book.Path("sink");
                // Open comes before Start. Start finishes before the status is read.
                compressor.Open();
                compressor.Start();

                // A page with no analysis entry must leave the status at Error.
                Assert.Equal(ConvertStatus.Error, compressor.Status);
            }
        }

        [Fact]
        public void ExePrintsProgressAndCompletionLineWithPath()
        {
            using (var book = new TestBook())
            {
                string pdf = book.Pdf("report", 2);
                // The bare settings name resolves because Run uses the bin folder as the working
                // directory.
                string output = TestBook.Run("PDFDietProcess.exe", "\"" + pdf + "\" -s settings-default.xml");

                // The progress line counts finished pages against all pages: 2/2 for this two-page
                // PDF.
                Assert.Contains("2/2", output);
                // The completion line is the status text, one space, then the full output path.
                Assert.Contains(ConvertStatusConverter.ToString(ConvertStatus.FileCompleted) + " " + book.Path("report-converted.pdf"), output);
                Assert.True(File.Exists(book.Path("report-converted.pdf")));
            }
        }

        [Fact]
        public void ExeReportsArgumentErrorsOnAnErrorLine()
        {
            // Every argument error is printed as the Error status text plus a space, then a
            // resource message.
            string header = ConvertStatusConverter.ToString(ConvertStatus.Error) + " ";
            string missing = TestBook.Run("PDFDietProcess.exe", "/nonexistent/book.pdf -s settings-default.xml");
            Assert.Contains(header + PDFDietProcess.Properties.Resources.InvalidCommandLineSource, missing);

            // Without -s, the error is about the command-line parameter.
            string noProfile = TestBook.Run("PDFDietProcess.exe", "/tmp");
            Assert.Contains(header + PDFDietProcess.Properties.Resources.InvalidCommandLineParameter, noProfile);

            // A named settings file that does not exist gives its own message, separate from a
            // missing -s.
            string badProfile = TestBook.Run("PDFDietProcess.exe", "/tmp -s no-such-settings.xml");
            Assert.Contains(header + PDFDietProcess.Properties.Resources.InvalidParameterFile, badProfile);
        }
    }
}
