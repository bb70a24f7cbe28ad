/*
 * Renders a PDF to one image file per page through the Ghostscript wrapper. Extract reads the page
 * count with iTextSharpConverter and raises Start. For each page it raises Progress, where a true
 * return stops the loop, then calls ExtractPage. It raises Finished at the end, including after a
 * cancel. ExtractPage writes the page range into the shared Settings object, and GetOutputExt
 * reads Settings.Device before the loop, so Settings has to be assigned before Extract is called.
 * MakeThumbnail chooses between the thumbnail call and the full settings-driven output.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Security.Permissions;
using System.Text.RegularExpressions;
using System.Reflection;

using GhostscriptSharp;
using GhostscriptSharp.Settings;


namespace PDFDiet.Converter
{
    /// <summary>
    /// GhostScriptを使った画像変換
    /// 結構重い
    /// </summary>
    public class GhostScriptConverter : IConverter
    {
        /// <summary>
        /// 変換イベント
        /// </summary>
        public event EventHandler Start;

        /// <summary>
        /// 進捗イベント
        /// </summary>
        public event ProgressEventHandler Progress;

        /// <summary>
        /// 完了イベント
        /// </summary>
        public event EventHandler Finished;

        /// <summary>
        /// 設定
        /// </summary>
        public GhostscriptSettings Settings;

        /// <summary>
        /// 利用するlibのパス
        /// </summary>
        public string Lib;

        /// <summary>
        /// 排他制御用のオブジェクト
        /// </summary>
        private object syncObject = new object();

        /// <summary>
        /// マルチスレッドでPDFを展開するか
        /// </summary>
        public bool MultithreadExtraction
        {
            get;
            set;
        }

        /// <summary>
        /// GhostScriptの使用可能フラグ
        /// </summary>
        public static bool Enable
        {
            // Checked on every read: true only when both gsdll32.dll and the gslib folder sit next
            // to the executing assembly.
            get
            {
                var assemblyPath = Assembly.GetExecutingAssembly().Location;
                var dllPath = Path.Combine(Path.GetDirectoryName(assemblyPath), "gsdll32.dll");
                var binPath = Path.Combine(Path.GetDirectoryName(assemblyPath), "gslib");
                var existDll = File.Exists(dllPath);
                var existLib = Directory.Exists(binPath);

                return existDll && existLib;
            }
        }

        /// <summary>
        /// サムネイルを作るかどうか
        /// </summary>
        public bool MakeThumbnail = true;

        /// <summary>
        /// マルチバイト文字の判定
        /// </summary>
        private Regex multibyteRegex = new Regex("\\p{IsHiragana}|\\p{IsKatakana}|\\p{IsCJKUnifiedIdeographs}");

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GhostScriptConverter()
        {
            MultithreadExtraction = false;

            // 漢字が含まれるPDFを変換するためのlibを指定
            var builder = new System.Text.StringBuilder();
            // Lib becomes a semicolon-separated list of gslib\Resource\Init and gslib\kanji under
            // the startup folder, with a trailing separator after the last entry.
            builder.Append(System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, "gslib\\Resource\\Init;"));
            builder.Append(System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, "gslib\\kanji;"));
            Lib = builder.ToString();
        }

        /// <summary>
        /// デフォルト設定を取得
        /// </summary>
        public static GhostscriptSettings GetDefaultSetting()
        {
            // Defaults to the JPEG device at 300 x 300 dpi with a manual size of 10 x 10. The page
            // range is left empty here and is filled per page by ExtractPage.
            GhostscriptSettings settings = new GhostscriptSettings();
            settings.Device = GhostscriptDevices.jpeg;
            settings.Resolution = new Size(300, 300);
            settings.Size = new GhostscriptPageSize();
            settings.Size.Manual = new Size(10, 10);
            settings.Page = new GhostscriptPages();

            return settings;
        }

        /// <summary>
        /// PDFを変換してコンバートする
        /// </summary>
        /// <param name="filename">PDFのパス</param>
        /// <param name="outputpath">出力フォルダ</param>
        public void Extract(string filename, string outputpath)
        {
            // With a page count of 0 the loop body never runs, but Start and Finished are still
            // raised.
            var numberOfPages = iTextSharpConverter.Page(filename);
            var ext = GetOutputExt();

            // 変換を開始をイベントで伝える
            if (Start != null)
            {
                Start(this, EventArgs.Empty);
            }

            // Counts finished pages, so for N pages the events report 0 through N-1 of N and none
            // reports N.
            var progress = 0;

            // １ページ目から展開する
            for (int i = 1; i < numberOfPages + 1; i++)
            {
                // 進捗状態をイベントで伝える
                if (Progress != null)
                {
                    var e = new ProgressEventArgs(progress, numberOfPages);
                    e.Title = PDFDietLibrary.Properties.Resources.GhostScriptConverterProgressEventArgsTitle;
                    e.Text = PDFDietLibrary.Properties.Resources.GhostScriptConverterProgressEventArgsText;
                    e.Filename = filename;
                    // A true return means cancel: the loop breaks before this page is rendered,
                    // and Finished still fires after the loop.
                    if (Progress(this, e))
                    {
                        // キャンセルイベントを受け取ったら終了する
                        break;
                    }
                }

                ExtractPage(filename, outputpath, i, numberOfPages, ext);

                progress++;
            }

            // 変換を終了をイベントで伝える
            if (Finished != null)
            {
                Finished(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// ページ単位で出力
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="outputpath"></param>
        /// <param name="pageNumber"></param>
        /// <param name="numberOfPages"></param>
        private void ExtractPage(string filename, string outputpath, int pageNumber, int numberOfPages, string ext)
        {
            // Builds "<outputpath>\<pdf name>-<page>.<ext>", e.g. book.pdf page 3 becomes
            // book-3-style naming in outputpath, with the page text formatted by
            // Imaging.GetFormattedPageNumber from numberOfPages + 1.
            var outputFileName = String.Format("{0}-{1}.{2}",
                Path.Combine(outputpath, Path.GetFileNameWithoutExtension(filename)),
                Imaging.GetFormattedPageNumber(numberOfPages + 1, pageNumber),
                ext);

            // Start and End are both set to this page so GenerateOutput renders exactly one page;
            // this changes the shared Settings object on every call.
            Settings.Page.Start = pageNumber;
            Settings.Page.End = pageNumber;


            try
            {
                if (MakeThumbnail)
                {
                    // The thumbnail path passes only the page number and the resolution, not
                    // Settings, yet the file extension was still taken from Settings.Device.
                    GhostscriptSharp.GhostscriptWrapper.GeneratePageThumb(filename, outputFileName, pageNumber, Settings.Resolution.Width, Settings.Resolution.Height);
                }
                else
                {
                    GhostscriptSharp.GhostscriptWrapper.GenerateOutput(filename, outputFileName, Settings);
                }
            }
            catch (Exception e)
            {
                // Any Ghostscript failure is rethrown as ApplicationException with a localized
                // message built from the PDF version and the original message, keeping the
                // original as the inner exception.
                throw new ApplicationException(String.Format(PDFDietLibrary.Properties.Resources.GhostScriptConverterExtractPageError, iTextSharpConverter.Version(filename), e.Message), e);
            }
        }

        // 出力する拡張子
        private static string[] exts = { "bmp", "epx", "fax", "jpeg", "pcx", "pdf", "png", "psd", "ps", "pxl", "tiff" };

        /// <summary>
        /// 出力する拡張子を取得
        /// </summary>
        /// <returns></returns>
        private string GetOutputExt()
        {
            // The device enum name is matched by prefix in array order, so order matters: "psd" is
            // tested before "ps". For example, the jpeg device gives "jpeg", which is returned as
            // "jpg".
            var device = this.Settings.Device.ToString();

            foreach (var ext in exts)
            {
                if (device.StartsWith(ext))
                {
                    return ext.Replace("jpeg", "jpg");
                }
            }

            // With no prefix match the extension is empty, so output names end in a bare dot, e.g.
            // "book-3.".
            return "";
        }
    }

}
