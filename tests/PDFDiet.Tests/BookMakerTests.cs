/*
 * Runs the book makers end to end and checks what they write. PDFMakerTests drives PDFMaker
 * in-process from an image folder and a sibling "<folder>.txt" table of contents. TOCTests checks
 * the navPoint markup built from such a file. WorkerBookTests saves a profile into the binary
 * folder and runs PDFDietProcess.exe as a child process to build ePub and Mobi files. Each test
 * works inside a TestBook that supplies folders and paths and is disposed when its using block
 * ends; readers then check pages, metadata, bookmarks and package contents.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using iTextSharp.text.pdf;
using PDFDiet.BookMaker;
using PDFDiet.Source;
using Xunit;

namespace PDFDiet.Tests
{
    public class PDFMakerTests
    {
        /// <summary>Sets PDFMaker up as Image2PDF's Start does (with -s) and converts the folder.</summary>
        static string Convert(string folder, ProgressEventHandler progress)
        {
            var source = new FolderSource { Source = folder };
            source.Open();
            var maker = new PDFMaker();
            maker.Progress += progress;
            var param = TestBook.Profile(BookMakerType.PDF);
            param.Producer = "PFU ScanSnap Organizer 4.1.14";
            param.Creator = "Adobe PDF Scan Library 3.2";
            param.VisibleBookmarkTitleNumber = false;
            maker.Param = param;
            maker.Author = "";
            maker.FolderPath = folder;
            maker.Keywords = "";
            // The PDF goes next to the folder, so ".../BookA" gives ".../BookA.pdf", and swapping
            // the extension below finds ".../BookA.txt", the file the tests write as folder +
            // ".txt".
            maker.OutputPath = Path.Combine(Path.GetDirectoryName(folder), Path.GetFileName(folder) + ".pdf");
            maker.Title = Path.GetFileName(folder);
            // The TOC is read with the source's page count, then its page numbers are offset by
            // the profile, and only then is it handed to Convert.
            TOC toc = TOCReader.Read(Path.ChangeExtension(maker.OutputPath, ".txt"), source.MaxPages, param);
            TOCReader.OffsetPageNumber(toc, param);
            maker.Convert(toc);
            return maker.OutputPath;
        }

        [Fact]
        public void ImageFolderBecomesPdfWithPagesBookmarksAndInfo()
        {
            using (var book = new TestBook())
            {
                string folder = book.ImageFolder("BookA", 3);
                // A leading comma puts "Inner part" one level under "Opening": the asserts below
                // find only two top-level bookmarks, with "Inner part" as the single kid of
                // Opening, on page 2.
                File.WriteAllText(folder + ".txt", "1,Opening\n,2,Inner part\n3,Closing\n");
                int calls = 0;
                // The progress handler runs once per page, sees MaxPage 3 each time and returns
                // false to let conversion go on; the call count is checked below.
                var reader = new PdfReader(Convert(folder, (s, e) => { Assert.Equal(3, e.MaxPage); calls++; return false; }));

                Assert.Equal(3, calls);
                Assert.Equal(3, reader.NumberOfPages);
                // 1240 px at 150 dpi is 1240 * 72 / 150 = 595.2 pt, compared to 0 decimal places.
                Assert.Equal(1240 * 72f / 150, reader.GetPageSize(1).Width, 0);
                Assert.Equal("BookA", reader.Info["Title"]);
                Assert.Equal("Adobe PDF Scan Library 3.2", reader.Info["Creator"]);
                var marks = SimpleBookmark.GetBookmark(reader);
                Assert.Equal(new[] { "Opening", "Closing" }, marks.Select(m => ((string)m["Title"]).Trim()).ToArray());
                // A bookmark's "Page" value starts with the page number and a space, so the prefix
                // "2 " matches page 2 but not page 20.
                Assert.StartsWith("2 ", (string)((System.Collections.IList)marks[0]["Kids"]).Cast<System.Collections.Generic.Dictionary<string, object>>().Single()["Page"]);
                Assert.StartsWith("3 ", (string)marks[1]["Page"]);
                reader.Close();
            }
        }

        [Fact]
        public void ProgressReturningTrueStopsEarly()
        {
            using (var book = new TestBook())
            {
                // Returning true from the first progress call stops the maker after the page
                // already done, leaving a 1-page PDF.
                var reader = new PdfReader(Convert(book.ImageFolder("BookB", 3), (s, e) => true));
                Assert.Equal(1, reader.NumberOfPages);
                reader.Close();
            }
        }
    }

    public class TOCTests
    {
        [Fact]
        public void NavPointsOfTextFileAreWellFormedXml()
        {
            using (var book = new TestBook())
            {
                // A heading line without a page, a title with an ampersand, an entry past the last page.
                File.WriteAllText(book.Path("toc.txt"), "Contents\n1,Q & A\n,2,Inner\n9,Appendix\n");
                // With int.MaxValue as the page count nothing is over the limit at read time, yet
                // the navPoints built for two page files must hold only the two entries within
                // them.
                TOC toc = TOCReader.Read(book.Path("toc.txt"), int.MaxValue, TestBook.Profile(BookMakerType.ePub));
                // the NCX template opens the navPoint that the root entry closes
                var ncx = System.Xml.Linq.XElement.Parse("<navMap><navPoint>" + toc.ToNavPoint(new[] { "p1.xhtml", "p2.xhtml" }, "") + "</navMap>");
                // XElement.Parse throws on a raw "&" and Value returns unescaped text, so reading
                // "Q & A" here shows the title was written as an entity.
                Assert.Equal(new[] { "Q & A", "Inner" }, ncx.Descendants("text").Select(t => t.Value).ToArray());
            }
        }
    }

    public class WorkerBookTests
    {
        /// <summary>Runs PDFDietProcess.exe with the shipped profile for the type on a 3-page folder with a TOC file.</summary>
        static string Convert(TestBook book, BookMakerType type, string ext, string comSpec = null, string name = "Book")
        {
            // The settings file name includes the extension, so ePub and Mobi runs write different
            // files; finally deletes it whether the run passes or an assert throws.
            string settings = "settings-" + ext + "-test.xml";
            SybeVo.Data.LocalSettings.Save(TestBook.Profile(type), Path.Combine(TestBook.BinFolder, settings));
            try
            {
                string folder = book.ImageFolder(name, 3);
                File.WriteAllText(folder + ".txt", "1,Opening\n3,Closing\n");
                string outDir = book.Path("out");
                Directory.CreateDirectory(outDir);
                // Paths are quoted; the process gets the image folder, -o with the output folder
                // and -s with the bare settings name, matching where the profile was saved.
                string printed = TestBook.Run("PDFDietProcess.exe", "\"" + folder + "\" -o \"" + outDir + "\" -s " + settings, comSpec);
                // The output is "<name>-converted.<ext>", e.g. "Book-converted.epub"; what the
                // process printed becomes the failure message if it is missing.
                string output = Path.Combine(outDir, name + "-converted." + ext);
                Assert.True(File.Exists(output), printed);
                return output;
            }
            finally
            {
                File.Delete(Path.Combine(TestBook.BinFolder, settings));
            }
        }

        static string Text(Ionic.Zip.ZipEntry e)
        {
            // Reads the entry's whole content as text with the reader's default UTF-8 decoding.
            using (var s = new StreamReader(e.OpenReader())) return s.ReadToEnd();
        }

        [Fact]
        public void EPubProfileWritesValidPackage()
        {
            using (var book = new TestBook())
            using (var zip = Ionic.Zip.ZipFile.Read(Convert(book, BookMakerType.ePub, "epub")))
            {
                var first = zip.Entries.First();
                // EPUB requires "mimetype" as the first entry, stored uncompressed, so the file
                // type can be read from the opening bytes.
                Assert.Equal("mimetype", first.FileName);
                Assert.Equal(Ionic.Zip.CompressionMethod.None, first.CompressionMethod);
                Assert.Equal("application/epub+zip", Text(first).Trim());
                string container = Text(zip["META-INF/container.xml"]);
                // The OPF path is taken from container.xml's full-path attribute instead of being
                // assumed.
                string opfName = System.Text.RegularExpressions.Regex.Match(container, "full-path=\"([^\"]+)\"").Groups[1].Value;
                string opf = Text(zip[opfName]);
                // The title comes from the output file name, and the creator must read "Unknown".
                Assert.Contains("<dc:title>Book-converted</dc:title>", opf);
                Assert.Contains(">Unknown</dc:creator>", opf);
                Assert.Contains("page-progression-direction=\"rtl\"", opf);
                string ncx = Text(zip.Entries.Single(e => e.FileName.EndsWith(".ncx")));
                Assert.Contains("Opening", ncx);
                Assert.Contains("Closing", ncx);
                // Three page images must give three xhtml pages; toc.xhtml is left out of the
                // count.
                Assert.Equal(3, zip.Entries.Count(e => e.FileName.EndsWith(".xhtml") && !e.FileName.EndsWith("toc.xhtml")));
            }
        }

        [Fact]
        public void AmpersandInBookNameKeepsEPubAndMobiXmlValid()
        {
            using (var book = new TestBook())
            using (var zip = Ionic.Zip.ZipFile.Read(Convert(book, BookMakerType.ePub, "epub", name: "Q&A")))
            {
                foreach (var e in zip.Entries.Where(e => e.FileName.EndsWith(".opf") || e.FileName.EndsWith(".ncx") || e.FileName.EndsWith(".xhtml")))
                {
                    // Loading each OPF, NCX and XHTML entry as XML throws on an unescaped "&";
                    // DtdProcessing.Ignore lets files with a DOCTYPE load, where the default
                    // Prohibit would throw.
                    var xml = System.Xml.Linq.XDocument.Load(System.Xml.XmlReader.Create(new StringReader(Text(e)), new System.Xml.XmlReaderSettings { DtdProcessing = System.Xml.DtdProcessing.Ignore }));
                    // Value is unescaped, so "Q&A-converted" here means the OPF held the escaped
                    // title.
                    if (e.FileName.EndsWith(".opf")) Assert.Equal("Q&A-converted", xml.Descendants("{http://purl.org/dc/elements/1.1/}title").Single().Value);
                }
                // The Mobi run with the same ampersand name must also leave its output file, which
                // Convert asserts.
                Convert(book, BookMakerType.Mobi, "mobi", Path.Combine(TestBook.BinFolder, "cmd.exe"), "Q&A");
            }
        }

        [Fact]
        public void MobiProfileWritesMobiThatCalibreReads()
        {
            using (var book = new TestBook())
            {
                string mobi = Convert(book, BookMakerType.Mobi, "mobi", Path.Combine(TestBook.BinFolder, "cmd.exe"));
                // Output is redirected so the title line can be matched; it is read to the end
                // before WaitForExit so a full pipe cannot block the child. ebook-meta must be on
                // the PATH.
                var psi = new ProcessStartInfo("ebook-meta", "\"" + mobi + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
                string meta;
                using (var p = Process.Start(psi)) { meta = p.StandardOutput.ReadToEnd(); p.WaitForExit(); }
                Assert.Matches(@"Title\s*:\s*Book-converted", meta);
            }
        }
    }
}
