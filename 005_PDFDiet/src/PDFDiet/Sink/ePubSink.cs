/*
 * Gathers page images in a temporary folder and turns them into an ePub with BookMaker.ePubMaker.
 * Calls go in the order Open, Push for each page, then Close. Open creates TemporaryFolder and
 * hands Param, the folder, the destination and a title to the maker. Push saves images into the
 * folder. Close runs the conversion with TOC, offering retry or cancel on failure, then deletes
 * the folder and can open the result.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Diagnostics;

using PDFDiet.Filter;

namespace PDFDiet.Sink
{
    /// <summary>
    /// ePub出力
    /// </summary>
    public class ePubSink : BaseSink
    {
        /// <summary>
        /// ePub生成イベント
        /// </summary>
        public override event EventHandler Start;

        /// <summary>
        /// 進捗イベント
        /// </summary>
        public override event ProgressEventHandler Progress;

        /// <summary>
        /// 完了イベント
        /// </summary>
        public override event EventHandler Finished;

        public ePubSink()
            : base()
        {
            Maker = new BookMaker.ePubMaker();
        }

        /// <summary>
        /// 出力先開く
        /// </summary>
        /// <returns></returns>
        public override bool Open()
        {
            // Any exception while preparing the folder or the maker makes Open return false
            // instead of throwing.
            try
            {
                // 作成先の一時フォルダ準備
                if (!Directory.Exists(TemporaryFolder))
                {
                    Directory.CreateDirectory(TemporaryFolder);
                }

                Maker.Param = Param;
                Maker.FolderPath = TemporaryFolder;
                Maker.OutputPath = Destination;
                // The title is the destination file name without its extension, e.g.
                // "D:\books\novel.epub" gives "novel".
                Maker.Title = System.IO.Path.GetFileNameWithoutExtension(Destination);

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 画像の出力
        /// 本のページ毎に取り込み
        /// </summary>
        /// <param name="srcImages">入力画像</param>
        /// <param name="name">入力名</param>
        /// <param name="format">出力フォーマット</param>
        /// <param name="resolution">出力解像度</param>
        public override void Push(List<FilterParam> srcImages, string name, ImageFormat format, int resolution)
        {
            for (int i = 0; i < srcImages.Count; i++)
            {
                var src = srcImages[i].Image;

                if (src != null)
                {
                    // A positive resolution changes the DPI of the caller's bitmap itself before
                    // it is saved.
                    if (resolution > 0)
                    {
                        // 解像度の指定がある場合は指定を適用
                        src.SetResolution(resolution, resolution);
                    }

                    // With several images, each is indexed, e.g. "p001.jpg" becomes "p001-0.jpg"
                    // and "p001-1.jpg". Only the file-name part is kept when saving, so any
                    // folders in name are dropped.
                    var n = name;
                    if (srcImages.Count > 1)
                    {
                        // 複数枚ある場合は名前変換
                        n = string.Format("{0}-{1}{2}", Path.GetFileNameWithoutExtension(n), i, Path.GetExtension(n));
                    }

                    src.Save(Path.Combine(TemporaryFolder, Path.GetFileName(n)), format);
                }
            }
        }

        /// <summary>
        /// 出力先閉じる
        /// </summary>
        public override void Close()
        {
            // If nothing was pushed, Close returns at once: no conversion runs, the folder stays,
            // and nothing is opened.
            if (Directory.GetFiles(TemporaryFolder).Length < 1)
            {
                return;
            }

            // The sink's Start and Progress handlers are attached to the maker only for the
            // conversion; Finished is not forwarded.
            Maker.Start += Start;
            Maker.Progress += Progress;
            while (true)
            {
                try
                {
                    // 各章とページとのデータを作成
                    Maker.Convert(TOC);
                }
                catch (Exception ex)
                {
                    // 失敗した時のためのリトライ＆キャンセルの確認
                    var select = System.Windows.Forms.MessageBox.Show(ex.Message, PDFDietLibrary.Properties.Resources.MessageBoxSelect, MessageBoxButtons.RetryCancel);
                    // Retry runs Convert again; Cancel leaves the loop without an ePub being
                    // built.
                    if (select == System.Windows.Forms.DialogResult.Retry)
                    {
                        // リトライしてループ継続
                        continue;
                    }
                    else if (select == System.Windows.Forms.DialogResult.Cancel)
                    {
                        // キャンセルしたらbreakで抜ける
                        break;
                    }
                }
                // Reached after a successful Convert, ending the loop.
                break;
            }
            Maker.Start -= Start;
            Maker.Progress -= Progress;

            // The temporary folder and all its files are deleted whether the conversion succeeded
            // or was cancelled.
            if (Directory.Exists(TemporaryFolder))
            {
                Directory.Delete(TemporaryFolder, true);
            }

            if (Param.OpenContents)
            {
                // コンテンツファイルを開く
                try
                {
                    // Opens the destination with the application the shell associates with it; any
                    // failure is ignored.
                    Process.Start(Destination);
                }
                catch { }
            }
        }
    }
}
