/*
 * Runs OCR on an image file through a MODI Document and converts the recognised words into a Page
 * holding a single Paragraph. ModiOCREngine creates one Document at type initialisation, and every
 * MODIOcr instance uses it, so OCR and Close act on that shared object. During recognition the
 * document's progress is relayed to Progress. FoundWord is raised for each word, and Finished is
 * raised with 100 at the end.
 */
using System;
using System.Diagnostics;
using System.Windows;
using MODI;

namespace XmlMaker
{
    /// <summary>
    /// Microsoft OfficeDocument Imaging (MODI)のシングルトンクラス
    /// </summary>
    public class ModiOCREngine
    {
        public MODI.Document doc;

        /// <summary>
        /// Created eagerly when the type is initialised, so the MODI Document exists before any OCR
        /// call.
        /// </summary>
        private static ModiOCREngine instance = new ModiOCREngine();

        private ModiOCREngine()
        {
            this.doc = new MODI.Document();
        }

        public static ModiOCREngine Instance
        {
            get
            {
                return instance;
            }
        }
    }

    /// <summary>
    /// Microsoft OfficeDocument Imaging (MODI)のOCRエンジンクラス
    /// </summary>
    public class MODIOcr : OCRBaseClass
    {
        public override event OCRProgressEventHandler Progress;
        public override event FoundWordEventHandler FoundWord;
        public override event OCRProgressEventHandler Finished;

        public MODIOcr()
        {
            
        }

        /// <summary>
        /// 画像ファイルをOCRして、認識した語を一つの段落に入れたページを返す
        /// </summary>
        /// <param name="imagePath">画像のパス</param>
        /// <returns>認識結果のページ</returns>
        public override Page OCR(string imagePath)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            MODI.Document doc = ModiOCREngine.Instance.doc;
            // Subscribed only for this call and removed in finally, so handlers do not pile up on
            // the shared document across calls or after a failure.
            doc.OnOCRProgress += doc_OnOCRProgress;
            try
            {
                doc.Create(imagePath);
                doc.OCR(MiLANGUAGES.miLANG_JAPANESE, true, true);
            }
            finally
            {
                doc.OnOCRProgress -= doc_OnOCRProgress;
            }

            // Only the first image of the document is read.
            MODI.Image image = doc.Images[0];
            Page page = new Page();
            page.Bounds = new Rect(0, 0, image.PixelWidth, image.PixelHeight);
            Paragraph paragraph = new Paragraph();
            for (int i = 0; i < image.Layout.Words.Count; i++)
            {
                MODI.Word w = image.Layout.Words[i];
                // Only a word's first rectangle is used, and its edges become x, y, width and
                // height: Left 10, Top 20, Right 50, Bottom 35 gives Rect(10, 20, 40, 15).
                MiRect r = w.Rects[0];
                Word word = new Word(w.Text, new Rect(r.Left, r.Top, r.Right - r.Left, r.Bottom - r.Top));
                word.Parent = paragraph;
                paragraph.Words.Add(word);
                if (this.FoundWord != null)
                {
                    this.FoundWord(this, new FoundWordEventArgs(word));
                }
            }
            // Bounds are set only when words exist; an image with no recognised words still yields
            // a page with one empty paragraph.
            if (paragraph.Words.Count > 0)
            {
                paragraph.SetBounds();
            }
            page.Paragraphs.Add(paragraph);

            sw.Stop();
            this.Elapsed = sw.ElapsedMilliseconds;
            if (this.Finished != null)
            {
                this.Finished(this, new OCRProgressEventArgs("", 100, true));
            }
            return page;
        }

        /// <summary>
        /// Passes the percentage on to Progress; Cancel is left as received.
        /// </summary>
        private void doc_OnOCRProgress(int Progress, ref bool Cancel)
        {
            if (this.Progress != null)
            {
                 this.Progress(this, new OCRProgressEventArgs("", Progress));
            }
        }

        public void Close(){
            // Closes the single Document that every MODIOcr instance shares.
            ModiOCREngine.Instance.doc.Close(false);
        }
    }
}
