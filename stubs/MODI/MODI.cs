// Stand-in for MODI (Microsoft Office Document Imaging, COM): the Document, Image, Layout, Word and
// MiRect members this suite calls, doing the OCR with Debian's tesseract (tesseract-ocr, tesseract-ocr-jpn)
// and reading the word boxes from its TSV output.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace MODI
{
    /// <summary>OCR languages, numbered as MODI numbers them.</summary>
    public enum MiLANGUAGES
    {
        miLANG_ENGLISH = 9,
        miLANG_JAPANESE = 17
    }

    /// <summary>Handler of Document.OnOCRProgress: Progress is a percentage.</summary>
    public delegate void _IDocumentEvents_OnOCRProgressEventHandler(int Progress, ref bool Cancel);

    /// <summary>A document of image pages.</summary>
    public class Document
    {
        private string fileName;
        private readonly Images images = new Images();

        /// <summary>Raised while OCR runs, with the percentage done.</summary>
        public event _IDocumentEvents_OnOCRProgressEventHandler OnOCRProgress;

        public Images Images
        {
            get { return images; }
        }

        /// <summary>Opens an image file as the document.</summary>
        public void Create(string FileOpen)
        {
            fileName = FileOpen;
            images.Clear();
        }

        /// <summary>Recognises the text of the document's pages into each Image's Layout.</summary>
        public void OCR(MiLANGUAGES LangId, bool OCROrientImage, bool OCRStraightenImage)
        {
            if (fileName == null)
            {
                throw new InvalidOperationException("No document is open.");
            }
            bool cancel = false;
            RaiseProgress(0, ref cancel);
            if (cancel)
            {
                return;
            }

            string lang = LangId == MiLANGUAGES.miLANG_JAPANESE ? "jpn+eng" : "eng";
            ProcessStartInfo psi = new ProcessStartInfo("tesseract",
                "\"" + fileName + "\" stdout -l " + lang + " tsv")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8,
                CreateNoWindow = true
            };
            string tsv;
            string errors;
            using (Process p = Process.Start(psi))
            {
                var err = p.StandardError.ReadToEndAsync();
                tsv = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                errors = err.Result;
                if (p.ExitCode != 0)
                {
                    throw new InvalidOperationException("OCR failed: " + errors.Trim());
                }
            }

            images.Clear();
            foreach (string row in tsv.Split('\n'))
            {
                // level page_num block_num par_num line_num word_num left top width height conf text
                string[] f = row.TrimEnd('\r').Split('\t');
                int level;
                if (f.Length < 12 || !int.TryParse(f[0], out level))
                {
                    continue;
                }
                int page = int.Parse(f[1]) - 1;
                int left = int.Parse(f[6]);
                int top = int.Parse(f[7]);
                int width = int.Parse(f[8]);
                int height = int.Parse(f[9]);
                while (images.Count <= page)
                {
                    images.Add(new Image());
                }
                if (level == 1)
                {
                    images[page].PixelWidth = width;
                    images[page].PixelHeight = height;
                }
                else if (level == 5 && f[11].Trim().Length > 0)
                {
                    Word w = new Word(f[11].Trim());
                    w.Rects.Add(new MiRect(left, top, left + width, top + height));
                    images[page].Layout.Words.Add(w);
                }
            }
            RaiseProgress(100, ref cancel);
        }

        /// <summary>Closes the document; nothing is saved.</summary>
        public void Close(bool SaveCall)
        {
            fileName = null;
            images.Clear();
        }

        private void RaiseProgress(int progress, ref bool cancel)
        {
            var handler = OnOCRProgress;
            if (handler != null)
            {
                handler(progress, ref cancel);
            }
        }
    }

    /// <summary>The pages of a Document.</summary>
    public class Images : List<Image>
    {
    }

    /// <summary>A page image.</summary>
    public class Image
    {
        private readonly Layout layout = new Layout();

        public int PixelWidth { get; internal set; }
        public int PixelHeight { get; internal set; }

        /// <summary>The recognised text; empty until Document.OCR has run.</summary>
        public Layout Layout
        {
            get { return layout; }
        }
    }

    /// <summary>The recognised text of an Image.</summary>
    public class Layout
    {
        private readonly Words words = new Words();

        public Words Words
        {
            get { return words; }
        }
    }

    /// <summary>The recognised words of a Layout.</summary>
    public class Words : List<Word>
    {
    }

    /// <summary>A recognised word.</summary>
    public class Word
    {
        private readonly MiRects rects = new MiRects();

        internal Word(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }

        /// <summary>The word's bounding rectangles in pixels.</summary>
        public MiRects Rects
        {
            get { return rects; }
        }
    }

    /// <summary>Rectangles of a Word.</summary>
    public class MiRects : List<MiRect>
    {
    }

    /// <summary>A rectangle in pixels.</summary>
    public class MiRect
    {
        internal MiRect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }
    }
}
