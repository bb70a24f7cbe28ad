/*
 * Converts each file in one folder into an image of the format chosen by EncoderType and writes
 * it, under the same base name, into an output folder. Extract raises Start, re-encodes each file
 * through Save, raises Progress after each file, and raises Finished at the end. A Progress
 * handler that returns true stops further files. With MultithreadExtraction set, files go through
 * Parallel.For, so Progress can be raised concurrently and out of order. EncoderType must be set
 * before Extract, because both the output extension and the encoder come from it.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PDFDiet.Converter
{
    /// <summary>
    /// 画像ファイル形式の変換
    /// </summary>
    public class FileFormatConverter : IConverter
    {
        /// <summary>
        /// 開始イベント
        /// </summary>
        public event EventHandler Start;
        /// <summary>
        /// 進捗イベント
        /// </summary>
        public event ProgressEventHandler Progress;
        /// <summary>
        /// 終了イベント
        /// </summary>
        public event EventHandler Finished;

        /// <summary>
        /// マルチスレッドで処理するかどうか
        /// </summary>
        public bool MultithreadExtraction { get; set; }

        /// <summary>
        /// 解像度
        /// </summary>
        public int Resolution { get; set; }

        /// <summary>
        /// 品質
        /// </summary>
        public int Quality { get; set; }

        /// <summary>
        /// エンコーダの型
        /// </summary>
        public Type EncoderType { get; set; }

        /// <summary>
        /// ピクセルフォーマット
        /// </summary>
        public PixelFormat PixelFormat { get; set; }

        /// <summary>
        /// 拡張子
        /// </summary>
        public string FilenameExtension
        {
            get
            {
                // Any encoder type not listed here, such as WmpBitmapEncoder, falls back to
                // ".jpg".
                if (EncoderType.Equals(typeof(JpegBitmapEncoder)))
                    return ".jpg";
                if (EncoderType.Equals(typeof(PngBitmapEncoder)))
                    return ".png";
                if (EncoderType.Equals(typeof(TiffBitmapEncoder)))
                    return ".tif";
                if (EncoderType.Equals(typeof(BmpBitmapEncoder)))
                    return ".bmp";
                if (EncoderType.Equals(typeof(GifBitmapEncoder)))
                    return ".gif";
                return ".jpg";
            }
        }

        private object syncObject = new object();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FileFormatConverter()
        {
        }

        /// <summary>
        /// フォルダ内の画像を変換して出力します
        /// </summary>
        /// <param name="filename">入力フォルダ</param>
        /// <param name="outputPath">出力フォルダ</param>
        public void Extract(string filename, string outputPath)
        {
            // Takes only files directly inside the folder and sorts them with the default string
            // comparer, so sequential mode works in name order. The paths are built on the given
            // folder, which must be absolute because Save creates an absolute Uri from each one.
            string[] srcFiles = Directory.GetFiles(filename);
            Array.Sort(srcFiles);

            if (!Directory.Exists(outputPath))
            {
                Directory.CreateDirectory(outputPath);
            }

            if (Start != null)
            {
                Start(this, EventArgs.Empty);
            }

            // In parallel mode the progress counter is the file's index plus one, not the number
            // finished; e.g. file 7 of 10 can report before file 3 does.
            if (MultithreadExtraction)
            {
                Parallel.For(0, srcFiles.Length, (int i, ParallelLoopState loopState) =>
                {
                    string srcName = srcFiles[i];
                    string dstName = Path.Combine(outputPath, Path.GetFileNameWithoutExtension(srcName) + FilenameExtension);
                    Save(srcName, dstName);

                    if (Progress != null)
                    {
                        var e = new ProgressEventArgs(i + 1, srcFiles.Length);
                        e.Title = PDFDietLibrary.Properties.Resources.FileFormatConverterProgressEventArgsTitle;
                        e.Text = PDFDietLibrary.Properties.Resources.FileFormatConverterProgressEventArgsText;
                        //キャンセルされたら止める
                        if (Progress(this, e))
                        {
                            // Stop prevents new iterations from starting, but files already being
                            // converted still finish and report.
                            loopState.Stop();
                        }
                    }
                });
            }
            else
            {
                for (int i = 0; i < srcFiles.Length; i++)
                {
                    string srcName = srcFiles[i];
                    string dstName = Path.Combine(outputPath, Path.GetFileNameWithoutExtension(srcName) + FilenameExtension);
                    Save(srcName, dstName);

                    if (Progress != null)
                    {
                        var e = new ProgressEventArgs(i + 1, srcFiles.Length);
                        e.Title = PDFDietLibrary.Properties.Resources.FileFormatConverterProgressEventArgsTitle;
                        e.Text = PDFDietLibrary.Properties.Resources.FileFormatConverterProgressEventArgsText;
                        //キャンセルされたら止める
                        if (Progress(this, e))
                        {
                            // Files after this one are left unconverted; Finished is still raised
                            // below.
                            break;
                        }
                    }
                }
            }

            // Finished is raised after a cancellation too, but not if Save throws, because the
            // exception leaves Extract first.
            if (Finished != null)
            {
                Finished(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 画像を指定した形式で保存します
        /// </summary>
        /// <param name="srcName"></param>
        /// <param name="dstName"></param>
        /// <returns></returns>
        private bool Save(string srcName, string dstName)
        {
            BitmapImage srcImage = null;
            try
            {
                srcImage = new BitmapImage();
                srcImage.BeginInit();
                srcImage.UriSource = new Uri(srcName, UriKind.Absolute);
                // OnLoad decodes the whole image into memory at EndInit, so the source file is not
                // kept open afterwards.
                srcImage.CacheOption = BitmapCacheOption.OnLoad;
                srcImage.EndInit();

                //JPEGのときはRgb24にします
                PixelFormat format = PixelFormat;
                // The JPEG encoder always gets Rgb24; e.g. a configured Bgra32 becomes Rgb24 for
                // ".jpg", while other encoders keep PixelFormat as set.
                if (EncoderType.Equals(typeof(JpegBitmapEncoder)) && format != PixelFormats.Rgb24)
                {
                    format = PixelFormats.Rgb24;
                }

                FormatConvertedBitmap converted = new FormatConvertedBitmap();
                converted.BeginInit();
                converted.DestinationFormat = format;
                converted.Source = srcImage;
                converted.EndInit();

                BitmapEncoder encoder = GetEncoder();
                // FileMode.Create overwrites an existing output file of the same name.
                using (FileStream stream = new FileStream(dstName, FileMode.Create))
                {
                    encoder.Frames.Add(BitmapFrame.Create(converted));
                    encoder.Save(stream);
                }
                // Failures surface as exceptions, not false, and Extract ignores this return
                // value.
                return true;
            }
            finally
            {
                srcImage = null;
                // Forces a collection after each file so the decoded bitmap's memory is released
                // before the next file loads.
                GC.Collect();
            }
        }

        /// <summary>
        /// エンコーダを取得します
        /// </summary>
        /// <returns></returns>
        public BitmapEncoder GetEncoder()
        {
            // Creates a new encoder per file because an encoder gathers the frames for one save.
            // EncoderType needs a public parameterless constructor. Quality is applied only to
            // JPEG and must lie in JpegBitmapEncoder's 1–100 range.
            BitmapEncoder encoder = (BitmapEncoder)Activator.CreateInstance(EncoderType);
            if (encoder.GetType().Equals(typeof(JpegBitmapEncoder)))
            {
                ((JpegBitmapEncoder)encoder).QualityLevel = Quality;
            }
            return encoder;
        }
    }
}
