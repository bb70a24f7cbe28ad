/*
 * Extracts the images embedded in PDF pages with iTextSharp and either writes them to files or
 * returns them as bitmaps. Extract opens one PdfReader, walks pages 1..N one by one or with
 * Parallel.For, raises Start, Progress (which can cancel) and Finished, and hands each page to
 * ExtractPage. ExtractPage lists the page's image XObjects through FindImageInPDFDictionaries. A
 * lone image is written by SaveImageFromObject in a format chosen by its stream Filter; with
 * several images, each is decoded by GetImageFromObject and only the largest is saved as JPEG. The
 * Flate, RunLength and CCITT data is wrapped unchanged into a one-strip LibTiff TIFF, and JPX data
 * passes through temporary files decoded by OpenCV. GetImage applies the same decoding for callers
 * using a zero-based page index and applies rotation to the returned PdfImageParam.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;


using iTextSharp.text.pdf;

using PDFDiet.Source;

using SybeVo.PDF;

using BitMiracle.LibTiff.Classic;

namespace PDFDiet.Converter
{
    /// <summary>
    /// iTextSharpを使用したコンバータクラス
    /// </summary>
    public class iTextSharpConverter : IConverter
    {
        /// <summary>
        /// iTextSharpライブラリの使用可能判定
        /// </summary>
        /// <remarks>
        /// ライブラリの存在で判定
        /// </remarks>
        public static Boolean Enable
        {
            get
            {
                // Only checks that itextsharp.dll sits in the executing assembly's folder; the
                // library is neither loaded nor inspected.
                string assemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                string libraryPath = Path.Combine(Path.GetDirectoryName(assemblyPath), "itextsharp.dll");
                return File.Exists(libraryPath);
            }
        }


        /// <summary>
        /// マルチスレッド抽出を行うかどうかのフラグ true:マルチスレッド抽出 , false:通常処理
        /// </summary>
        public bool MultithreadExtraction {get;set;}

        /// <summary>
        /// 抽出開始前に発生するイベント
        /// </summary>
        public event EventHandler Start;
        /// <summary>
        /// 抽出処理進行状態イベント
        /// 1ページ抽出の度に発生する
        /// </summary>
        public event ProgressEventHandler Progress;
        /// <summary>
        /// 抽出終了時に発生するイベント
        /// </summary>
        public event EventHandler Finished;

        /// <summary>
        /// Guards totalCount in the parallel branch of Extract; the reader is locked separately, so
        /// the two locks never nest.
        /// </summary>
        private object syncObject = new object();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public iTextSharpConverter()
        {
            // Extraction is sequential unless the caller sets the flag before calling Extract.
            MultithreadExtraction = false;
        }

        #region static functions

        public static int Page(string filename)
        {
            // Opens the whole document just to read its page count; errors from PdfReader reach
            // the caller.
            var reader = new PdfReader(filename);
            var pageCount = reader.NumberOfPages;
            reader.Close();
            return pageCount;
        }

        public static string Version(string filename)
        {
            var reader = new PdfReader(filename);
            // PdfVersion is the single character after "1." in the header, returned as a
            // one-character string.
            var version = reader.PdfVersion.ToString();
            reader.Close();
            return version;
        }

        /// <summary>
        /// PDFにイメージオブジェクトがあるかどうかを調べる。
        /// 各ページに１つ以上入っているかどうかを確認する。
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static bool CheckEmptyImageObjects(string filename)
        {
            //時間計測
            var sw = new System.Diagnostics.Stopwatch();
            // Returns true only when every page yields at least one indirect image XObject; a
            // document with zero pages skips the loop and returns true.
            sw.Start();

            try
            {
                var reader = new PdfReader(filename);
                var random = new RandomAccessFileOrArray(filename);
                var numbers = reader.NumberOfPages;

                for (int i = 1; i <= numbers; i++)
                {

                    var dic = reader.GetPageN(i);
                    List<PdfObject> objs = FindImageInPDFDictionaries(dic);
                    // The first page without an image ends the scan, so later pages are not read.
                    if (objs.Count == 0)
                    {
                        return false;
                    }
                }

                return true;

            }
            catch (Exception)
            {
                // Any exception, including an unreadable file or an unexpected object type, is
                // reported as false rather than thrown; the elapsed time still goes to the debug
                // output.
                return false;
            }
            finally { sw.Stop(); System.Diagnostics.Debug.WriteLine("---EmptyCheckTime ms" + sw.Elapsed); }

        }
		
        #endregion

        /// <summary>
        /// 指定したイメージファイルを出力する
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="dstFilename"></param>
        /// <param name="pageNumber"></param>
        /// <returns></returns>
        public bool SaveImage(string filename, string dstFilename, int pageNumber)
        {
            // pageNumber is 1-based, because it reaches reader.GetPageN unchanged. dstFilename is
            // used as ExtractPage's output folder, so the file lands inside it as "<source
            // name>-<page>.jpg" or ".tif".
            var reader = new PdfReader(filename);
            var random = new RandomAccessFileOrArray(filename);
            var numbers = reader.NumberOfPages;

            ExtractPage(reader, filename, dstFilename, pageNumber, numbers);

            reader.Close();
            // Returns true whenever no exception is thrown; the result of the per-filter writer is
            // not passed back.
            return true;
        }

        /// <summary>
        /// 全ページを順番に抽出
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="outputPath"></param>
        public void Extract(string filename, string outputPath)
        {
            // The reader is opened before the try block, so if PdfReader throws, Start is never
            // raised.
            var reader = new PdfReader(filename);
            var random = new RandomAccessFileOrArray(filename);
            var numberOfPages = reader.NumberOfPages;
            

            //開始イベント発行
            if (Start != null) Start(this, System.EventArgs.Empty);

            //時間計測
            var sw = new System.Diagnostics.Stopwatch();
            sw.Start();

            try
            {


                //出力フォルダがなければ作る
                if (!Directory.Exists(outputPath))
                {
                    Directory.CreateDirectory(outputPath);
                }

                //抽出処理
                var totalCount = 0;
                // Parallel.For takes an exclusive upper bound, so numberOfPages + 1 covers pages
                // 1..N, the same range as the for loop below.
                if (MultithreadExtraction)
                {
                    //並列処理で抽出（メモリの使用率が上昇する可能性あり）
                    Parallel.For(1, numberOfPages + 1, (pageNumber, loopState) =>
                    {
                        // Progress reports the count of pages already finished, before this page
                        // is extracted. With 10 pages the first event carries 0/10 and no event
                        // ever carries 10/10. A handler returning true cancels.
                        if (Progress != null)
                        {
                            var e = new ProgressEventArgs(totalCount, numberOfPages);
                            e.Title = PDFDietLibrary.Properties.Resources.iTextSharpConverterProgressEventArgsTitle;
                            e.Text = PDFDietLibrary.Properties.Resources.iTextSharpConverterProgressEventArgsText;
                            e.Filename = filename;
                            // loopState.Stop prevents new iterations but lets running ones finish;
                            // control then falls through to the finally block and Finished is
                            // still raised.
                            if (Progress(this, e)) { loopState.Stop(); return; } //キャンセル
                        }
                        //1ページ抽出（PdfReaderはスレッドセーフでないのでロックを掛ける）
                        lock (reader) ExtractPage(reader, filename, outputPath, pageNumber, numberOfPages);
                        // Because the whole ExtractPage call runs under lock(reader), pages are
                        // extracted one at a time even in this branch. This separate lock keeps
                        // concurrent totalCount increments from being lost.
                        lock (syncObject) //コアの数だけスレッドが並行するのでロックを掛ける
                        {
                            totalCount++;
                        }
                    });
                }
                else
                {
                    //逐次処理で抽出
                    for (int pageNumber = 1; pageNumber <= numberOfPages; pageNumber++)
                    {
                        if (Progress != null)
                        {
                            // Same report as in the parallel branch; here totalCount is always
                            // exactly the number of pages already written.
                            var e = new ProgressEventArgs(totalCount, numberOfPages);
                            e.Title = PDFDietLibrary.Properties.Resources.iTextSharpConverterProgressEventArgsTitle;
                            e.Text = PDFDietLibrary.Properties.Resources.iTextSharpConverterProgressEventArgsText;
                            e.Filename = filename;
                            // Returning here still runs the finally block that closes the reader,
                            // but it skips the Finished event below.
                            if (Progress(this, e)) return; //キャンセル
                        }
                        //1ページ抽出
                        ExtractPage(reader, filename, outputPath, pageNumber, numberOfPages);
                        totalCount++;
                    }
                }
                sw.Stop();
            }
            catch (Exception ex)
            {
                // Any exception leaves Extract after the finally block closes the reader and the
                // file; Finished is not raised then.
                throw ex;
            }
            finally
            {
                // Both handles are released on every exit path from the try block, including
                // cancellation.
                reader.Close();
                random.Close();
            }

            // Reached only after a normal finish or a parallel cancellation.
            if (Finished != null) Finished(this, System.EventArgs.Empty);
        }

        #region private functions

        /// <summary>
        /// 1ページ分を抽出して保存する処理
        /// </summary>
        /// <param name="reader">PdfReader.上位で１回だけ生成する。それをAPページ分使い回す</param>
        /// <param name="filename">ファイル名</param>
        /// <param name="outputPath">出力先パス</param>
        /// <param name="pageNumber">ページ番号</param>
        /// <param name="numberOfPages">全ページ数</param>
        private void ExtractPage(PdfReader reader, string filename, string outputPath, int pageNumber, int numberOfPages)
        {
            var outputBase = Path.GetFileNameWithoutExtension(filename);
            // For "C:\in\scan.pdf", output folder "C:\out" and page 3, this gives "C:\out\scan-"
            // followed by Imaging's formatted page number and ".jpg". The Flate, RunLength and
            // CCITT writers later swap the extension for ".tif".
            var outputFile = Path.Combine(outputPath,
                string.Format("{0}-{1}.jpg", outputBase, Imaging.GetFormattedPageNumber(numberOfPages, pageNumber)));

            PdfDictionary dic = reader.GetPageN(pageNumber);

            // The images come back in the numeric /ImN name order, which decides ties when
            // choosing the largest image below.
            List<PdfObject> objs = FindImageInPDFDictionaries(dic);
            var rotDeg = PDFUtils.GetRotateDegree(dic);
            var is180Rotate = PDFUtils.IsRotate180(reader, dic);


            // With exactly one image, its source encoding is kept and only is180Rotate is applied;
            // rotDeg is not used on this path. With zero images, the else branch finds nothing to
            // draw and writes no file.
            if (objs.Count == 1)
            {
                SaveImageFromObject(reader, objs[0], dic, outputFile, is180Rotate);
            }
            else
            {
                //分割画像用処理
                var saveFormat = ImageFormat.Jpeg;
                var bmps = new List<Bitmap>();
                foreach (var obj in objs)
                {
                    var param = GetImageFromObject(reader, obj, dic, out saveFormat);
                    bmps.Add(param.Image);
                }
                saveFormat = ImageFormat.Jpeg;

                // Replaces the extension with the JPEG encoder's own filename extension, keeping
                // the folder and base name.
                var ext = Imaging.GetImageEncoderFilenameExtention(Imaging.GetImageCodecInfo(saveFormat.Guid));
                outputFile = Path.Combine(Path.GetDirectoryName(outputFile), Path.GetFileNameWithoutExtension(outputFile) + "." + ext);
                // Only the image with the largest pixel area is written; for 2000x3000 and 100x100
                // the first wins. On equal areas, the stable OrderByDescending keeps the earlier
                // name in sort order. The other images are not combined.
                var drawnImage = bmps.OrderByDescending(a => a.Width * a.Height).FirstOrDefault();
                //出力画像データが無い
                if (drawnImage == null) return;

                // A finite page rotation takes precedence, and is180Rotate is then ignored; the
                // extra 180° turn is used only when rotDeg is NaN or infinite.
                if (!Double.IsNaN(rotDeg) && !Double.IsInfinity(rotDeg))
                {
                    drawnImage.RotateFlip(Imaging.GetRoatateFlipType(rotDeg));
                }
                else if (is180Rotate)
                {
                    drawnImage.RotateFlip(RotateFlipType.Rotate180FlipNone);
                }
                // Saved with the default JPEG encoder settings; the other decoded bitmaps in bmps
                // are left as they are.
                drawnImage.Save(outputFile, saveFormat);
                drawnImage.Dispose();

            }

        }

        /// <summary>
        /// 指定した抽出元から１つ１つの画像を抽出します。
        /// </summary>
        /// <param name="pagenumber">抽出ページ</param>
        /// <param name="reader">Pdfファイル、抽出元</param>
        /// <returns></returns>
        public static PdfImageParam GetImage(int pagenumber, PdfReader reader)
        {
            // Callers pass a zero-based index, so page 0 reads GetPageN(1).
            PdfDictionary dic = reader.GetPageN(pagenumber + 1); //iTexpageは１から開始します。pagenumberは０からなので加算する
            List<PdfObject> objs = FindImageInPDFDictionaries(dic);
            ImageFormat saveFormat;
            
            var rotDeg = PDFUtils.GetRotateDegree(dic);
            var is180Rotate = PDFUtils.IsRotate180(reader, dic);
            var cMatrix = PDFUtils.GetCMatrix(reader, dic);

            // With no image on the page, the else branch adds nothing, drawnImage is null and null
            // is returned.
            PdfImageParam imgbit = null;
            if (objs.Count == 1)
            {
                imgbit = GetImageFromObject(reader, objs[0], dic, out saveFormat);
            }
            else
            {

                //分割画像用処理
                var bmps = new List<Bitmap>();
                foreach (var obj in objs)
                {
                    // imgbit ends up holding the parameters of the last image in name order, while
                    // its Image is replaced below by the largest bitmap. Fields such as Width or
                    // Type may therefore describe a different image than the one returned.
                    imgbit = GetImageFromObject(reader, obj, dic, out saveFormat);
                    bmps.Add(imgbit.Image);
                }

                var drawnImage = bmps.OrderByDescending(a => a.Width * a.Height).FirstOrDefault();
                //出力画像データが無い
                if (drawnImage == null) return imgbit;
                imgbit.Image = drawnImage;
            }
            //画像の回転で0 ~ 360 回転情報が渡される
            if (rotDeg == 180 && is180Rotate != false)
            {
                // A page rotation of exactly 180 combined with is180Rotate gives a single 180°
                // turn. Otherwise both are applied in turn; for example, rotDeg 90 with
                // is180Rotate true calls Rotate(90) and then Rotate(180).
                imgbit.Rotate(180);
            }
            else
            {
                // A NaN or infinite rotDeg is skipped, so only the is180Rotate turn, if any, is
                // applied.
                if (!Double.IsNaN(rotDeg) && !Double.IsInfinity(rotDeg))
                {
                    imgbit.Rotate(rotDeg);
                }
                if (is180Rotate)
                {
                    imgbit.Rotate(180);

                }
            }
            return imgbit;
        }

        /// <summary>
        /// Bitmapを上から下に結合するメソッド
        /// </summary>
        /// <param name="images"></param>
        /// <returns></returns>
        public static Bitmap ImageCombine(List<Bitmap> images)
        {
            // The canvas is as wide as the widest image and as tall as all heights summed. For
            // 100x50 and 80x30 this gives 100x80, with the second image drawn at y = 50. An empty
            // list asks for a 0x0 Bitmap, which GDI+ rejects with an exception.
            var height = 0;
            var width = 0;
            images.ForEach(image =>
            {
                height += image.Height;
                width = width > image.Width ? width : image.Width;
            });

            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            using (var g = Graphics.FromImage(bitmap))
            {
                var dstY = 0;
                images.ForEach(image =>
                {
                    // Images are stacked in list order at x = 0; to the right of narrower images
                    // the canvas keeps its initial pixels.
                    g.DrawImage(image, 0, dstY);
                    dstY += image.Height;
                });
            }
            return bitmap;
        }

        /// <summary>
        /// PDF ページオブジェクト から 画像オブジェクト を探す関数
        /// </summary>
        /// <param name="pg"></param>
        /// <returns></returns>
        public static PdfObject FindImageInPDFDictionary(PdfDictionary pg)
        {
            //ページオブジェクト -> リソースオブジェクト
            PdfDictionary res = (PdfDictionary)PdfReader.GetPdfObject(pg.Get(PdfName.Resources));
            //リソースオブジェクト -> XOBJECTオブジェクト
            PdfDictionary xobj = (PdfDictionary)PdfReader.GetPdfObject(res.Get(PdfName.Xobject));

            // Returns the first qualifying image in dictionary key order, or null when the page
            // has no XObject dictionary or no image.
            if (xobj != null)
            {
                foreach (PdfName name in xobj.Keys)
                {
                    //XOBJECT オブジェクト -> サブオブジェクト
                    PdfObject xo = xobj.Get(name);

                    // XObjects stored directly in the dictionary are skipped; only indirect
                    // references are resolved and checked for an /Image subtype.
                    if (xo.IsIndirect())//　xoがindirect
                    {
                        //indirectオブジェクト ->　画像オブジェクト
                        PdfDictionary dic = (PdfDictionary)PdfReader.GetPdfObject(xo);
                        //の　SUBTYPE 
                        PdfName type = (PdfName)PdfReader.GetPdfObject(dic.Get(PdfName.Subtype));

                        //画像オブジェクトだった
                        if (PdfName.Image.Equals(type))
                        {
                            return xo;
                        }
                    }
                }
            }
            //無かった　時
            return null;

        }

        /// <summary>
        /// Collects every indirect image XObject on the page instead of just the first; the list is
        /// empty, never null, when there are none.
        /// </summary>
        public static List<PdfObject> FindImageInPDFDictionaries(PdfDictionary pg)
        {
            List<PdfObject> objs = new List<PdfObject>();
            //ページオブジェクト -> リソースオブジェクト
            PdfDictionary res = (PdfDictionary)PdfReader.GetPdfObject(pg.Get(PdfName.Resources));
            //リソースオブジェクト -> XOBJECTオブジェクト
            PdfDictionary xobj = (PdfDictionary)PdfReader.GetPdfObject(res.Get(PdfName.Xobject));

            if (xobj != null)
            {
                List<PdfName> names = new List<PdfName>();
                //ソートしてから順番に処理
                foreach (PdfName name in xobj.Keys)
                {
                    names.Add(name);
                }
                // Names of the form "/Im" plus an integer compare numerically, so /Im10, /Im2,
                // /Im1 sort to /Im1, /Im2, /Im10. Any other pair falls back to PdfName.CompareTo.
                names.Sort((a, b) =>
                {
                    var aname = a.ToString();
                    var bname = b.ToString();
                    int aNo;
                    int bNo;
                    if (aname.StartsWith("/Im") && bname.StartsWith("/Im") && int.TryParse(aname.Substring(3), out aNo) && int.TryParse(bname.Substring(3), out bNo))
                    {
                        return aNo.CompareTo(bNo);
                    }
                    else
                    {
                        return a.CompareTo(b);
                    }
                });
                foreach (PdfName name in names)
                {
                    //XOBJECT オブジェクト -> サブオブジェクト
                    PdfObject xo = xobj.Get(name);
                    

                    // As in FindImageInPDFDictionary, only indirect objects count, so every
                    // returned item can be cast to PrIndirectReference by the loaders.
                    if (xo.IsIndirect())//　xoがindirect
                    {
                        //indirectオブジェクト ->　画像オブジェクト
                        PdfDictionary dic = (PdfDictionary)PdfReader.GetPdfObject(xo);
                        //の　SUBTYPE 
                        PdfName type = (PdfName)PdfReader.GetPdfObject(dic.Get(PdfName.Subtype));

                        //画像オブジェクトだった
                        if (PdfName.Image.Equals(type))
                        {
                            objs.Add(xo);
                        }
                    }
                }
            }
            //無かった　時
            return objs;
        }


        #region Parts load functions

        /// <summary>
        /// obj must be an indirect reference, as FindImageInPDFDictionaries returns; the object
        /// number is resolved through the same reader.
        /// </summary>
        private static bool SaveImageFromObject(PdfReader reader, PdfObject obj, PdfDictionary dic, string filename, bool is180Rotate)
        {
            //objからindirectな奴抜いて画像オブジェクトに

            var indReference = (PrIndirectReference)obj;
            var id = indReference.Number;

            PdfObject objC = reader.GetPdfObject(id);

            //画像必要なパラメータ抜き取り
            PdfStream newPdfStream = (iTextSharp.text.pdf.PdfStream)objC;
            //MEMO::Objに 見つかった。
            byte[] bytes = iTextSharp.text.pdf.PdfReader.GetStreamBytesRaw((PrStream)newPdfStream);

            // The raw bytes are still encoded by the stream's Filter; a null stream writes no file
            // and returns false.
            if (bytes == null)
            {
                return false;
            }

            PdfImageParam imageParam = PdfImageParam.GetImageParam(newPdfStream);

            // The writer is chosen by exact match on the Filter name text, and anything unmatched
            // goes to SaveDefaultImage.
            switch (imageParam.Filter)
            {
                // Flate data is written unchanged as a DEFLATE-compressed TIFF next to filename.
                case "/FlateDecode":

                    return SaveFlateDecode(filename, bytes, imageParam.Width, imageParam.Height, imageParam.Bpp, imageParam.ColorSpace, is180Rotate);

                case "/RunLengthDecode":

                    return SaveRunLength(filename, bytes, imageParam.Width, imageParam.Height, imageParam.Bpp, is180Rotate);

                // JPX is decoded through OpenCV and written as JPEG at filename itself.
                case "/JPXDecode":

                    return SaveJP2Decode(filename, bytes, imageParam.Width, imageParam.Height, imageParam.Bpp, is180Rotate);

                case "/CCITTFaxDecode":

                    var decodeParms = (PdfDictionary)newPdfStream.Get(PdfName.Decodeparms);
                    // A missing DecodeParms dictionary or K entry counts as K = 0. K = 0 selects
                    // Group 3 and any other value, negative or positive, selects Group 4 in
                    // SaveCCITTDecode.
                    var k = int.Parse((decodeParms?.Get(PdfName.K) ?? new PdfNumber(0)).ToString());//いる

                    return SaveCCITTDecode(filename, bytes, imageParam.Width, imageParam.Height, imageParam.Bpp, k, is180Rotate);

                default:
                    // Used for any other filter, for example DCTDecode, whose raw bytes are
                    // already a JPEG file.
                    return SaveDefaultImage(filename, bytes, imageParam.Width, imageParam.Height, imageParam.Bpp, is180Rotate);
            }
        }
        /// <summary>
        /// 保存せずにビットマップで返します。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="obj"></param>
        /// <param name="dic"></param>
        /// <param name="saveFormat"></param>
        /// <returns></returns>
        private static PdfImageParam GetImageFromObject(PdfReader reader, PdfObject obj, PdfDictionary dic, out ImageFormat saveFormat)
        {
            //objからindirectな奴抜いて画像オブジェクトに

            var indReference = (PrIndirectReference)obj;
            var id = indReference.Number;

            PdfObject objC = reader.GetPdfObject(id);

            //画像必要なパラメータ抜き取り
            PdfStream newPdfStream = (iTextSharp.text.pdf.PdfStream)objC;
            //MEMO::Objに 見つかった。
            byte[] bytes = iTextSharp.text.pdf.PdfReader.GetStreamBytesRaw((PrStream)newPdfStream);


            if (bytes == null)
            {
                // A null stream gives a null result, and saveFormat is still assigned, as an out
                // parameter must be.
                saveFormat = ImageFormat.MemoryBmp;

                return null;
            }
            PdfImageParam imageParam = PdfImageParam.GetImageParam(newPdfStream);
            
            //以下判別
            switch (imageParam.Filter)
            {
                case "/FlateDecode":
                    imageParam.Type = PDFSourceImageType.FlateDecode;

                    saveFormat = ImageFormat.Tiff;
                    imageParam.Image = GetFlateDecode(bytes, imageParam.Width, imageParam.Height, imageParam.Bpp, imageParam.ColorSpace);

                    return imageParam;

                case "/RunLengthDecode":
                    imageParam.Type = PDFSourceImageType.RunLengthDecode;
                    saveFormat = ImageFormat.Tiff;

                    imageParam.Image = GetRunLength(bytes, imageParam.Width, imageParam.Height, imageParam.Bpp, imageParam.ImageMask);

                    return imageParam;

                case "/JPXDecode":
                    imageParam.Type = PDFSourceImageType.JPXDecode;
                    saveFormat = ImageFormat.Jpeg;

                    imageParam.Image = GetJP2Decode(bytes, imageParam.Width, imageParam.Height, imageParam.Bpp);

                    return imageParam;

                case "/CCITTFaxDecode":
                    imageParam.Type = PDFSourceImageType.CCITTFaxDecode;

                    var decodeParms = (PdfDictionary)newPdfStream.Get(PdfName.Decodeparms);
                    var k = int.Parse((decodeParms?.Get(PdfName.K) ?? new PdfNumber(0)).ToString());//いる
                    saveFormat = ImageFormat.Tiff;

                    imageParam.Image = GetCCITTDecode(bytes, imageParam.Width, imageParam.Height, imageParam.Bpp, k);

                    return imageParam;
            }

           // Every filter not matched above is labelled DCTDecode and handed to GDI+ as is, so
           // decoding succeeds only if the raw bytes are a format Image.FromStream can read.
           imageParam.Type = PDFSourceImageType.DCTDecode;
           saveFormat = ImageFormat.Jpeg;

           BitmapContainer container =  GetDefaultImage(bytes, imageParam.Width, imageParam.Height, imageParam.Bpp);

           // The resolution read from the decoded file is kept on the parameters, so callers can
           // reuse the source DPI.
           imageParam.HorizontalResolution = container.HorizonalResolution;
           imageParam.VerticalResolution = container.VerticalResolution;
           imageParam.Image = container.Image;

            return imageParam;
        }
        private static Bitmap _bitmapFromSource(System.Windows.Media.Imaging.BitmapSource bitmapsource)
        {

            // Encodes the WPF frame as BMP into memory and builds a GDI+ Bitmap from those bytes.
            Bitmap bitmap;
            using (MemoryStream outStream = new MemoryStream())
            {
                System.Windows.Media.Imaging.BitmapEncoder enc = new System.Windows.Media.Imaging.BmpBitmapEncoder();
                enc.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bitmapsource));
                enc.Save(outStream);
                bitmap = new System.Drawing.Bitmap(outStream);
            }
            return bitmap;
        }

        private static BitmapContainer GetDefaultImage(byte[] bytes, int width, int height, int bpp)
        {
            using (MemoryStream ms = new MemoryStream(bytes))
            using (var oldbmp = (Bitmap)Bitmap.FromStream(ms, false, false))
            {
                var data = new BitmapContainer()
                {
                    Image = new Bitmap(oldbmp),
                    HorizonalResolution = oldbmp.HorizontalResolution,
                    VerticalResolution = oldbmp.VerticalResolution

                };

                //元画像の解像度をBitmapに適用させる処理
                if (oldbmp.HorizontalResolution > 0 && oldbmp.VerticalResolution > 0)
                {
                    // new Bitmap(Image) does not keep the source DPI, so it is reapplied when both
                    // axes are positive.
                    data.Image.SetResolution(oldbmp.HorizontalResolution, oldbmp.VerticalResolution);
                }

                return data;
            }
        }

        private static bool SaveDefaultImage(string filename, byte[] bytes, int width, int height, int bpp, bool is180Rotate)
        {
            // Without rotation the original bytes are written unchanged, so there is no decode or
            // quality loss.
            if (is180Rotate == false)
            {
                using (var ms = new MemoryStream(bytes))
                using (var fs = new FileStream(filename, FileMode.Create))
                {
                    fs.Write(bytes, 0, bytes.Length);
                }
                GC.Collect();
            }
            else
            {
                using (var ms = new MemoryStream(bytes))
                {
                    // With rotation the image is decoded by GDI+, turned 180°, and re-encoded with
                    // the JPEG encoder from Imaging.GetImageEncoder.
                    EncoderParameters encoderParameters = new EncoderParameters(1);
                    encoderParameters.Param[0] = new EncoderParameter(Encoder.Compression, (byte)0);
                    ImageCodecInfo encoderInfo = Imaging.GetImageEncoder("JPEG");
                    var image = (Bitmap)System.Drawing.Image.FromStream(ms, false, false);
                    if (is180Rotate)
                    {
                        image.RotateFlip(RotateFlipType.Rotate180FlipNone);
                    }

                    image.Save(filename, encoderInfo, encoderParameters);
                    image.Dispose();
                    GC.Collect();
                }
            }
            return true;
        }

        #region FlateDecode

        private static Bitmap GetFlateDecode(byte[] bytes, int width, int height, int bpp, string colorSpace)
        {
            // TIFF DEFLATE compression uses the same zlib data as PDF FlateDecode. Wrapping the
            // bytes as one raw strip of a TIFF lets GDI+ do the decoding.
            using (var ms = new MemoryStream())
            {

                using (Tiff tif = Tiff.ClientOpen("InMemory", "w", ms, new TiffStream()))
                {
                    tif.SetField(TiffTag.IMAGEWIDTH, width);
                    tif.SetField(TiffTag.IMAGELENGTH, height);
                    tif.SetField(TiffTag.COMPRESSION, Compression.DEFLATE);
                    tif.SetField(TiffTag.BITSPERSAMPLE, bpp);
                    // Only /DeviceGray and /DeviceRGB get photometric and samples-per-pixel tags;
                    // other color spaces are left without them.
                    SetColorSpaceTags(tif, colorSpace);

                    // WriteRawStrip stores the already compressed bytes without re-encoding, so
                    // they must hold the whole image as one strip.
                    tif.WriteRawStrip(0, bytes, bytes.Length);
                    // Flush writes the TIFF directory into ms, which must happen before its buffer
                    // is read.
                    tif.Flush();

                    // GetBuffer returns the whole backing array, which may be longer than the data
                    // written. TIFF offsets are absolute, so the trailing bytes are not read.
                    var buffer = ms.GetBuffer();

                    using (MemoryStream msNew = new MemoryStream(buffer))
                    using (var oldbmp = (Bitmap)Bitmap.FromStream(msNew))
                    {

                        // The copy keeps the result valid after both streams and the Tiff object
                        // are disposed.
                        return new Bitmap(oldbmp);
                    }
                }
            }
        }

        private static bool SaveFlateDecode(string filename, byte[] bytes, int width, int height, int bpp, string colorSpace, bool is180Rotate)
        {
            // Writes beside the intended file with a .tif extension, so "out\scan-3.jpg" becomes
            // "out\scan-3.tif".
            var fileNameTif = Path.Combine(Path.GetDirectoryName(filename), Path.GetFileNameWithoutExtension(filename) + ".tif");
            var tif = Tiff.Open(fileNameTif, "w");
            tif.SetField(TiffTag.IMAGEWIDTH, width);
            tif.SetField(TiffTag.IMAGELENGTH, height);
            tif.SetField(TiffTag.COMPRESSION, Compression.DEFLATE);
            tif.SetField(TiffTag.BITSPERSAMPLE, bpp);
            // One sample per pixel is the default; SetColorSpaceTags raises it to 3 for
            // /DeviceRGB.
            tif.SetField(TiffTag.SAMPLESPERPIXEL, 1);
            SetColorSpaceTags(tif, colorSpace);
            if (is180Rotate == true)
            {
                // The 180° turn is recorded only as TIFF orientation metadata; the pixel data is
                // stored as in the PDF.
                tif.SetField(TiffTag.ORIENTATION, BitMiracle.LibTiff.Classic.Orientation.BOTRIGHT);
            }
            tif.WriteRawStrip(0, bytes, bytes.Length);
            tif.Flush();
            // Close completes the file on disk; the method returns true without checking any step.
            tif.Close();

            return true;
        }

        /// <summary>
        /// PDFの色空間に要るTIFFのタグを設定します。DeviceGrayは0が黒、DeviceRGBは1画素3サンプルです。他の色空間には設定しません。
        /// </summary>
        private static void SetColorSpaceTags(Tiff tif, string colorSpace)
        {
            // For example, /DeviceRGB at 8 bits gives 3 samples with RGB photometric
            // interpretation, /DeviceGray gives 1 sample, and /DeviceCMYK returns before any tag
            // is set.
            if (colorSpace != "/DeviceGray" && colorSpace != "/DeviceRGB") return;
            bool rgb = colorSpace == "/DeviceRGB";
            tif.SetField(TiffTag.SAMPLESPERPIXEL, rgb ? 3 : 1);
            tif.SetField(TiffTag.PHOTOMETRIC, rgb ? Photometric.RGB : Photometric.MINISBLACK);
            tif.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
        }

        #endregion FlateDecode

        #region RunLengthDecode

        private static Bitmap GetRunLength(byte[] bytes, int width, int height, int bpp, bool imagemask)
        {


            using (var ms = new MemoryStream())
            {
                // PDF RunLengthDecode and TIFF PackBits use the same run-length byte scheme, so
                // the raw bytes can become a PackBits strip.
                using (Tiff tif = Tiff.ClientOpen("InMemory", "w", ms, new TiffStream()))
                {
                    tif.SetField(TiffTag.IMAGEWIDTH, width);
                    tif.SetField(TiffTag.IMAGELENGTH, height);
                    // Unlike the Flate path, no color-space tags are set, and one sample per pixel
                    // is assumed.
                    tif.SetField(TiffTag.COMPRESSION, Compression.PACKBITS);
                    tif.SetField(TiffTag.BITSPERSAMPLE, bpp);
                    tif.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                    tif.WriteRawStrip(0, bytes, bytes.Length);
                    tif.Flush();

                    var buffer = ms.GetBuffer();

                    using (MemoryStream msNew = new MemoryStream(buffer))
                    using (var oldbmp = (Bitmap)Bitmap.FromStream(msNew))
                    {

                        return new Bitmap(oldbmp);
                    }
                }
            }


        }

        private static bool SaveRunLength(string filename, byte[] bytes, int width, int height, int bpp, bool is180Rotate)
        {
            // Same .tif renaming and raw-strip approach as SaveFlateDecode, with PackBits
            // compression and a single sample per pixel.
            var fileNameTif = Path.Combine(Path.GetDirectoryName(filename), Path.GetFileNameWithoutExtension(filename) + ".tif");
            var tif = Tiff.Open(fileNameTif, "w");
            tif.SetField(TiffTag.IMAGEWIDTH, width);
            tif.SetField(TiffTag.IMAGELENGTH, height);
            tif.SetField(TiffTag.COMPRESSION, Compression.PACKBITS);
            tif.SetField(TiffTag.BITSPERSAMPLE, bpp);
            tif.SetField(TiffTag.SAMPLESPERPIXEL, 1);
            if (is180Rotate == true)
            {
                tif.SetField(TiffTag.ORIENTATION, BitMiracle.LibTiff.Classic.Orientation.BOTRIGHT);
            }
            tif.WriteRawStrip(0, bytes, bytes.Length);
            tif.Flush();
            tif.Close();

            return true;
        }

        #endregion RunLengthDecode

        #region CCITTFaxDecode

        private static Bitmap GetCCITTDecode(byte[] bytes, int width, int height, int bpp, int k)
        {
            using (var ms = new MemoryStream())
            {

                using (Tiff tif = Tiff.ClientOpen("InMemory", "w", ms, new TiffStream()))
                {
                    tif.SetField(TiffTag.IMAGEWIDTH, width);
                    tif.SetField(TiffTag.IMAGELENGTH, height);
                    // Only K = 0 maps to Group 3; every other K, including negative values, is
                    // written as Group 4.
                    tif.SetField(TiffTag.COMPRESSION, k == 0 ? Compression.CCITTFAX3 : Compression.CCITTFAX4);
                    tif.SetField(TiffTag.BITSPERSAMPLE, bpp);
                    tif.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                    tif.WriteRawStrip(0, bytes, bytes.Length);
                    tif.Flush();

                    var buffer = ms.GetBuffer();

                    using (MemoryStream msNew = new MemoryStream(buffer))
                    using (var oldbmp = (Bitmap)Bitmap.FromStream(msNew))
                    {

                        return new Bitmap(oldbmp);
                    }
                }
            }
        }
        private static bool SaveCCITTDecode(string filename, byte[] bytes, int width, int height, int bpp, int k, bool is180Rotate)
        {
            // Writes a .tif beside filename, choosing the CCITT group from K in the same way as
            // GetCCITTDecode.
            var fileNameTif = Path.Combine(Path.GetDirectoryName(filename), Path.GetFileNameWithoutExtension(filename) + ".tif");
            var tif = Tiff.Open(fileNameTif, "w");
            tif.SetField(TiffTag.IMAGEWIDTH, width);
            tif.SetField(TiffTag.IMAGELENGTH, height);
            tif.SetField(TiffTag.COMPRESSION, k == 0 ? Compression.CCITTFAX3 : Compression.CCITTFAX4);
            tif.SetField(TiffTag.BITSPERSAMPLE, bpp);
            tif.SetField(TiffTag.SAMPLESPERPIXEL, 1);
            if (is180Rotate == true)
            {
                tif.SetField(TiffTag.ORIENTATION, BitMiracle.LibTiff.Classic.Orientation.BOTRIGHT);
            }
            tif.WriteRawStrip(0, bytes, bytes.Length);
            tif.Flush();
            tif.Close();

            return true;
        }

        #endregion CCITTFaxDecode

        #region JP2Decode

        private static Bitmap GetJP2Decode(byte[] bytes, int width, int height, int bpp)
        {
            // SaveJP2Decode writes JPEG data to this path despite its .jp2 name; GDI+ identifies
            // the format from the content.
            var filename = PDFDietEasyParameter.Instance.GetTemporaryFilename("JP2DecodeGet", "jp2");
            SaveJP2Decode(filename, bytes, width, height, bpp, false);

            Bitmap bmp = null;
            // Copying lets the file handle close, so the temporary file can be deleted on the next
            // line.
            using (Bitmap jp2Bmp = new Bitmap(filename))
            {
                //残らないようにdispose!!!
                bmp = new Bitmap(jp2Bmp);
            }
            File.Delete(filename);
            return bmp;
        }
        private static bool SaveJP2Decode(string filename, byte[] bytes, int width, int height, int bpp, bool is180Rotate)
        {
            // OpenCV's LoadImage takes a path, so the raw JPX bytes first go to a separate
            // temporary file.
            var inputFile = PDFDietEasyParameter
                .Instance.GetTemporaryFilename("JP2DecodeSave", "jp2");

            using (FileStream fs = File.Create(inputFile))
            {
                fs.Write(bytes, 0, bytes.Length);
            }

            // LoadMode.Unchanged keeps the decoded channel count and depth as stored in the source
            // image.
            var image = OpenCvSharp.Cv.LoadImage(inputFile, OpenCvSharp.LoadMode.Unchanged);
            var bitmap = image.ToBitmap();


            EncoderParameters encoderParameters = new EncoderParameters(1);
            // The JPEG is saved with a Compression parameter of 95 through the encoder from
            // Imaging.GetImageEncoder; only the input temporary file is deleted afterwards.
            encoderParameters.Param[0] = new EncoderParameter(Encoder.Compression, (byte)95);
            ImageCodecInfo encoderInfo = Imaging.GetImageEncoder("JPEG");
            if (is180Rotate)
            {
                bitmap.RotateFlip(RotateFlipType.Rotate180FlipNone);
            }

            bitmap.Save(filename, encoderInfo, encoderParameters);
            File.Delete(inputFile);
            return true;
        }
        #endregion JP2Decode
        #endregion Parts

        #endregion private functions
    }
}
