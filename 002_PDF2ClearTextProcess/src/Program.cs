/*
 * Turns one scanned PDF into a searchable copy with a matching text file. Main checks that exactly
 * one existing source path was given, derives the output paths beside it and hands them to
 * PDFTextMaker.Convert, then opens the result. Convert walks the pages in order: it saves each
 * page image as a JPEG in a temporary folder, sizes a new PDF page to that image, adds any
 * bookmarks from the contents file and places the image. It then runs OCR on the same JPEG, writes
 * every recognised word as invisible text at scaled coordinates and appends the line text to the
 * text file. The fonts and page counters are instance state set by Convert and read by AddLines
 * and the progress handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using iTextSharp.text;
using iTextSharp.text.pdf;
using PDFDiet.Source;
using PDFDiet;
using System.IO;
using XmlMaker;
using PDFDiet.BookMaker;
using System.Reflection;

namespace PDF2ClearTextProcess
{
    class Program
    {
        static void Main(string[] args)
        {
            // Times the whole run; the finally block prints the elapsed seconds even when an
            // argument check throws.
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            try
            {
	            Assembly myAssembly = Assembly.GetExecutingAssembly();
	            AssemblyName myAssemblyName = myAssembly.GetName();
	            Console.WriteLine(string.Format(Properties.Resources.Version, myAssemblyName.Name, myAssemblyName.Version.ToString()));
	
	            // 変換元とファイルのチェック
	            PDFDietProcess.classes.CommandLineParser parser = PDFDietProcess.classes.CommandLineParser.Parse(args);
	            // A null parser means the arguments could not be parsed at all.
	            if (parser == null)
	            {
	                throw new ArgumentException(Properties.Resources.InvalidCommandLineParameter);
	            }
	
	            // Exactly one source is accepted; zero or several give the same message as a
	            // missing file.
	            if (parser.List == null || parser.List.Count != 1)
	            {
	                throw new ArgumentException(Properties.Resources.InvalidCommandLineSource);
	            }
	            string param = parser.List[0];
	
	            // ファイルが存在するか
	            if (!File.Exists(param))
	            {
	                throw new ArgumentException(Properties.Resources.InvalidCommandLineSource);
	            }
	            
	            // 変換を実行
	            string directory = System.IO.Path.GetDirectoryName(param);
	            // For C:\scan\book.pdf the output becomes C:\scan\book-ocr.pdf.
	            string filename = System.IO.Path.GetFileNameWithoutExtension(param) + "-ocr" + System.IO.Path.GetExtension( param);
	            string dstFilename = System.IO.Path.Combine(directory, filename);
	            // The contents file is looked up beside the source, e.g. C:\scan\book.txt; the
	            // recognised text goes to a different file named after the output, e.g.
	            // book-ocr.txt.
	            string tocpath = System.IO.Path.ChangeExtension(param, ".txt");
	            PDFTextMaker maker = new PDFTextMaker();
	            // Convert catches and prints its own exceptions, so control returns here either
	            // way.
	            maker.Convert(param, dstFilename, tocpath);
            	// Opens the output PDF with whatever application the shell associates with its
            	// extension.
            	System.Diagnostics.Process.Start(dstFilename);
            }
            catch (Exception ex)
            {
                // Only the message is shown; argument errors arrive here carrying the resource
                // texts.
                Console.WriteLine(ex.Message);
            }
            finally
            {
                sw.Stop();
                Console.WriteLine(sw.Elapsed.TotalSeconds);
            }
            // Waits for Enter so the console window stays open after the timing line.
            Console.ReadLine();
        }
    }
	
	public class PDFTextMaker
	{
        /// <summary>
        /// Horizontal (Identity-H) and vertical (Identity-V) encodings of the same system font;
        /// Convert creates them before any page is written, and AddLines picks one per line
        /// direction.
        /// </summary>
        private BaseFont hf;
        private BaseFont vf;
        /// <summary>
        /// Page count of the source, shown with FinishedCount in every progress line.
        /// </summary>
        private int TotalCount = 0;

        private int _FinishedCount = 0;
        private int FinishedCount
        {
            get
            {
                return _FinishedCount;
            }
            set
            {
                _FinishedCount = value;
            }
        }

        private ConvertStatus _Status;
        /// <summary>
        /// Every state except CONVERTING and ERROR is echoed to the console, so a full run prints
        /// POST_INITIALIZE, PROCESSED, CLEANING and DONE.
        /// </summary>
        private ConvertStatus Status
        {
            get
            {
                return _Status;
            }
            set
            {
                _Status = value;
                switch (value)
                {
                    case ConvertStatus.CONVERTING:
                        break;
                    case ConvertStatus.ERROR:
                        break;
                    default:
                    Console.WriteLine(_Status);
                        break;
                }
            }
        }

        private bool _Enabled;
        /// <summary>
        /// Set to false when Convert fails, alongside ErrorMessage.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                _Enabled = value;
            }
        }

        private string _ErrorMessage;
        public string ErrorMessage
        {
            get
            {
                return _ErrorMessage;
            }
            set
            {
                _ErrorMessage = value;
            }
        }
        
        /// <summary>
        /// Runs the whole conversion in one pass; on any exception it records the message, sets
        /// Status to ERROR and prints it instead of rethrowing.
        /// </summary>
        public void Convert(string sourceFilename, string dstFilename, string tocpath)
        {
            try
            {
                string msgothic = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "msgothic.ttc");
                // The ",1" suffix selects a font by index inside the collection file; false means
                // the font is not embedded.
                hf = BaseFont.CreateFont(string.Format("{0},1", msgothic), BaseFont.IDENTITY_H, false);
                vf = BaseFont.CreateFont(string.Format("{0},1", msgothic), BaseFont.IDENTITY_V, false);

                // OCR処理がらみのTemporaryディレクトリを作る
                string tempFolder = PDFDietEasyParameter.Instance.GetOutputTemporaryFolder("PDFText", sourceFilename);
                // Holds the per-page JPEGs, which the OCR step reads back from disk.
                System.IO.Directory.CreateDirectory(tempFolder);
                
                // 変換元の取り込み
                ISource source = SourceFactory.GetSource(sourceFilename);
                source.Open();
                Status = ConvertStatus.CONVERTING;
                Console.WriteLine("Opened " + sourceFilename);

                // Metadata defaults stay empty unless the source is a PDFSource, whose info
                // dictionary supplies them.
                string pdfProducer = "";
                string pdfCreator = "";
                string pdfAuthor = "";
                string pdfKeywords = "";
                string pdfSubject = "";
                string pdfTitle = "";
                if (source is PDFSource)
                {
                    PDFSource pdf = source as PDFSource;
                    Dictionary<string, string> pdfinfo = pdf.GetPDFInfo();
                    pdfinfo.TryGetValue("Producer", out pdfProducer);
                    pdfinfo.TryGetValue("Creator", out pdfCreator);
                    pdfinfo.TryGetValue("Author", out pdfAuthor);
                    pdfinfo.TryGetValue("Keywords", out pdfKeywords);
                    pdfinfo.TryGetValue("Subject", out pdfSubject);
                    pdfinfo.TryGetValue("Title", out pdfTitle);
                }
                
                FinishedCount = 0;
                TotalCount = source.MaxPages;

                // The default size only lasts until GetImage sets a page size for the first real
                // page.
                Document doc = new Document(); // サイズは一旦デフォルト値で作っておき、画像入るたびに生成
                PdfWriter writer = PdfWriter.GetInstance(doc, new FileStream(dstFilename, FileMode.Create));
                doc.Open();
                // Zero margins let the image placed at 0,0 fill the page exactly.
                doc.SetMargins(0.0f, 0, 0.0f, 0.0f);
                doc.AddCreator(pdfCreator);
                // Carries the source's Producer value over to the output file.
                doc.AddProducer(pdfProducer);
                doc.AddAuthor(pdfAuthor);
                doc.AddCreationDate();
                doc.AddKeywords(pdfKeywords);
                doc.AddSubject(pdfSubject);
                doc.AddTitle(pdfTitle);

                string txtpath = System.IO.Path.ChangeExtension(dstFilename, ".txt");
                StreamWriter sw = new StreamWriter(txtpath);

                MODIOcr ocr = new MODIOcr();
                ocr.Progress += new OCRProgressEventHandler(ocr_Progress);
                ocr.Finished += new OCRProgressEventHandler(ocr_Finished);
                
                // These carry over between pages, so a depth 1 entry attaches to the latest
                // chapter even if it began on an earlier page; a depth 1 entry needs an earlier
                // depth 0 entry, and deeper entries an earlier depth 1 entry.
                Chapter currentChapter = null;
                Section currentSection = null;
                
                TOC toc = null;
                if(System.IO.File.Exists(tocpath))
                {
                    // Read only when the contents file exists; otherwise the output has no
                    // bookmarks.
                    toc = TOCReader.Read(tocpath, TotalCount, new Parameter());
                }
                
                // Bookmark titles are also added to the page as text, so a near-zero size keeps
                // them from showing over the image.
                iTextSharp.text.Font font = new Font(hf, 0.0001f);
                Status = ConvertStatus.POST_INITIALIZE;
                
                for (int current = 0; current < TotalCount; current++)
                {
                    PDFDiet.Source.BitmapContainer container = source.GetImage(current); // 変換先
                    // The JPEG name comes from the source's name for the page, so every page needs
                    // a distinct name within the temporary folder.
                    string imagefilename = System.IO.Path.GetFileNameWithoutExtension(source.GetName(current)) + ".jpg";
                    string imagefullpath = System.IO.Path.Combine(tempFolder, imagefilename);
                    if( container.Image.HorizontalResolution > 0 && container.Image.VerticalResolution > 0)
                    {
                        container.Image.SetResolution(
                            container.Image.HorizontalResolution,
                            container.Image.VerticalResolution
                        );
                    }
                    // The same JPEG feeds both the PDF page and the OCR, so word coordinates and
                    // the image share one pixel grid.
                    container.Image.Save(imagefullpath, System.Drawing.Imaging.ImageFormat.Jpeg);
                    
                    // GetImage must come before NewPage, because a page size set with SetPageSize
                    // applies only to the next page that is opened.
                    Image image = GetImage(doc, imagefullpath, container.Image.HorizontalResolution);
                    doc.NewPage();
                    // PDFに目次を入れる
                    if(toc != null)
                    {
                        // GetTOC takes 1-based page numbers, so loop index 0 asks for page 1.
                        TOC[] vals = toc.GetTOC(current + 1); //0始まりは+1
                        foreach (TOC val in vals)
                        {
                            if (val.IsEmpty == true)
                            {
                                continue;
                            }
                            if (val.Depth == 0)
                            {
                                // A depth 0 entry starts a new chapter, numbered Index + 1, and
                                // its bookmark is shown expanded.
                                currentChapter = new Chapter(new iTextSharp.text.Paragraph(val.Title, font), val.Index + 1);
                                currentChapter.BookmarkOpen = true;
                                doc.Add(currentChapter);
                            }
                            else if (val.Depth == 1)
                            {
                                currentSection = currentChapter.AddSection(new iTextSharp.text.Paragraph(val.Title, font), val.Index + 1);
                                // NumberDepth of Depth + 1 means a depth 1 entry shows two levels
                                // of numbering in its title.
                                currentSection.NumberDepth = val.Depth + 1;
                                doc.Add(currentSection);
                            }
                            else
                            {
                                Section section = currentSection.AddSection(new iTextSharp.text.Paragraph(val.Title, font), val.Index + 1);
                                section.NumberDepth = val.Depth + 1;
                                doc.Add(section);
                            }
                        }
                    }
                    // PDFにページを入れる
                    AddImage(doc, image);

                    // Counted before OCR, so the progress line shows the page now being read, e.g.
                    // 3/10 while page 3 is processed.
                    FinishedCount++;

                    // OCRで目で見て読む
                    Page page = ocr.OCR(imagefullpath);
                    // A page that yields anything other than exactly one paragraph gets no text
                    // layer and no text output; only the final progress line is printed.
                    if (page == null || page.Paragraphs == null || page.Paragraphs.Count != 1)
                    {
                        ocr_Finished(this, new OCRProgressEventArgs());
                    }
                    else
                    {
                        // BuildLines and then CombineLine must run before AddLines and
                        // OutputTextLines read the Lines list.
                        page.Paragraphs[0].BuildLines();
                        page.Paragraphs[0].CombineLine();
                        AddLines(doc, writer, page);
                        OutputTextLines(sw, page);
                    }
                    
                }
                Status = ConvertStatus.PROCESSED;
				
                
                // PDF閉じる
                doc.Close(); //この行が終わったらファイルへの書き出しが完了している
                // Closing the writer flushes the recognised text to the -ocr.txt file.
                sw.Close();
                // ocr捨てる
                ocr.Close();

                Status = ConvertStatus.CLEANING;
                // 一時ファイルの掃除
                PDFDietEasyParameter.Instance.DeleteTemporaryFolder();
                Status = ConvertStatus.DONE;
            }
            catch (Exception ex)
            {
                Enabled = false;
                ErrorMessage = ex.Message;
                Status = ConvertStatus.ERROR;
                Console.WriteLine(Properties.Resources.ConsoleErrorMessageHeader + ex.Message);
            }
        }
        /// <summary>
        /// Writes each line's ToString output with no separator added; lines without words are
        /// skipped.
        /// </summary>
        private void OutputTextLines(System.IO.StreamWriter sw, Page page)
        {
            foreach (Line line in page.Paragraphs[0].Lines)
            {
                if(line.Words == null || line.Words.Count < 1)
                {
                    continue;
                }
                sw.Write(line.ToString());
            }
        }

        private void AddLines(Document doc, PdfWriter writer, Page page)
        {

            if (page.Paragraphs == null || page.Paragraphs.Count == 0 || page.Paragraphs[0].Lines == null)
            {
                return;
            }
            // Maps OCR pixels to PDF points: a 612 pt wide page over a 2550 px image gives 0.24; a
            // non-positive result falls back to 0.25.
            float zoomFactor = doc.PageSize.Width / (float)page.Bounds.Width;
            if (zoomFactor <= 0)
            {
                zoomFactor = 0.25f;
            }
            foreach (Line ln in page.Paragraphs[0].Lines)
            {
                if (ln.Words == null || ln.Words.Count < 1)
                {
                    continue;
                }
                
                System.Windows.Point lineCenter = ln.CenterPoint;
                double centerX = lineCenter.X;
                double centerY = ln.CenterPoint.Y;
                LineDirection direction = ln.Direction;
                float fontSize = ln.FontSize * zoomFactor;
                foreach (Word word in ln.Words)
                {
                    string text = word.Text;
                    double left = word.Bounds.X;
                    double top = word.Bounds.Y;

                    // Horizontal lines place each word at its own left edge on the line's centre
                    // height; vertical lines place it on the line's centre column at the word's
                    // top.
                    float fLeft = direction == LineDirection.VERTICAL_DOWNWARD ? (float)centerX : (float)left;
                    float fTop = direction == LineDirection.VERTICAL_DOWNWARD ? (float)top : (float)centerY;
                    // For horizontal text the baseline is moved down by the font size, added
                    // before the coordinates are scaled.
                    fTop += direction == LineDirection.VERTICAL_DOWNWARD ? 0 : fontSize;
                    fLeft *= zoomFactor;
                    fTop *= zoomFactor;
                    // OCR measures y downward from the top, while PDF measures upward from the
                    // bottom: with a height of 792 a scaled top of 100 becomes 692.
                    fTop = doc.PageSize.Height - fTop;
                    PdfContentByte cb;
                    // ページに直接言葉を入れる
                    cb = writer.DirectContent;
                    cb.BeginText();
                    cb.SetFontAndSize( direction == LineDirection.VERTICAL_DOWNWARD ? vf : hf, fontSize);
                    // Invisible rendering keeps the words searchable and selectable without
                    // drawing over the image.
                    cb.SetTextRenderingMode(PdfContentByte.TEXT_RENDER_MODE_INVISIBLE);
                    cb.SetTextMatrix(fLeft, fTop);
                    cb.ShowText(text);
                    cb.EndText();
                    
                }
            }
        }

        /// <summary>
        /// Loads the saved JPEG, fixes its position at the page origin and sets the page size that
        /// the next NewPage will use.
        /// </summary>
        private Image GetImage(Document doc, string imagepath, float sourceDpi)
        {
            using (FileStream fs0 = System.IO.File.OpenRead(imagepath))
            {
                Image image = Image.GetInstance(fs0);
                image.Alignment = Image.UNDERLYING;
                // Scales pixels to points by 72 over the horizontal DPI: at 300 DPI this is 24
                // percent, so 2550 px becomes 612 pt, and the same percentage applies to height.
                // A JPEG saved by Mono's libgdiplus carries no DPI; the source page's is used then,
                // and where that has none either, the 300 DPI that PDF output uses.
                image.ScalePercent(72f / (image.DpiX > 0 ? image.DpiX : sourceDpi > 0 ? sourceDpi : PDFMaker.DefaultResolution) * 100f);
                image.SetAbsolutePosition(0, 0);
                // The page is sized to the unscaled PlainWidth and PlainHeight of the image.
                doc.SetPageSize(new Rectangle(image.PlainWidth, image.PlainHeight));
                return image;
            }
        }

        private void AddImage(Document doc, Image image)
        {
            // The image lands at the absolute position 0,0 set in GetImage.
            doc.Add(image);
        }

        /// <summary>
        /// すべての文字（空白は除く）のテキストサイズを合計し、文字数で割ったものの平方根を求めます。
        /// テキストブロックが1行（1回の入稿）前提のいい加減な実装なので要注意
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        private float GetFontSize(Page page)
        {
            // Words whose text equals one of these entries add no area but still count in
            // charCount.
            string[] blankChar = { "!", ",", ".", "/", "'", "_", "-", "、", "。", "ー", "っ" };
            double areaSum = 0;
            int charCount = page.Paragraphs[0].Words.Count;
            foreach (Word word in page.Paragraphs[0].Words)
            {
                if (blankChar.Contains(word.Text))
                {
                    continue;
                }
                areaSum += word.Area;
            }
            // Three words with areas 100, 100 and one listed symbol give sqrt(200 / 3), about
            // 8.16; a paragraph with no words gives sqrt(0 / 0), which is NaN.
            float fontsize = (float)Math.Sqrt(areaSum / charCount);
            return fontsize;
        }

        /// <summary>
        /// Called both by the OCR engine and directly from Convert when a page yields no usable
        /// text, so every page ends its progress line the same way.
        /// </summary>
        private void ocr_Finished(object sender, OCRProgressEventArgs e)
        {
            Console.Write(string.Format("{0}/{1} : {2}\r", FinishedCount, TotalCount, 100));
            Console.WriteLine(""); // 改行しないと次でエラーする
        }

        private void ocr_Progress(object sender, OCRProgressEventArgs e)
        {
            // The carriage return with no newline makes each update overwrite the same console
            // line.
            Console.Write(string.Format("{0}/{1} : {2}\r", FinishedCount, TotalCount, e.Progress));
        }

	}
}
