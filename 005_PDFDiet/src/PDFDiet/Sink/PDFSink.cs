/*
 * Collects filtered page images as files in a temporary folder and turns them into one PDF when
 * the sink is closed. Open creates the folder and copies the destination, the parameters and a
 * title taken from the destination file name into the PDFMaker. Push saves each page image into
 * that folder. Close runs the maker with the table of contents, offers a retry dialog on failure,
 * deletes the folder and can open the result. Push and Close both depend on the folder that Open
 * creates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using PDFDiet.BookMaker;
using PDFDiet.Filter;
using System.Windows.Forms;
using PDFDietLibrary.Properties;

namespace PDFDiet.Sink
{
    public class PDFSink : BaseSink
    {
        public PDFSink()
        {
            this.Maker = new PDFMaker();
        }

        public override event EventHandler Start;
        public override event ProgressEventHandler Progress;
        public override event EventHandler Finished;

        public override bool Open()
        {
            try
            {
                if (!Directory.Exists(this.TemporaryFolder))
                {
                    Directory.CreateDirectory(this.TemporaryFolder);
                }
                this.Maker.Param = this.Param;
                this.Maker.FolderPath = this.TemporaryFolder;
                this.Maker.OutputPath = this.Destination;
                this.Maker.Title = Path.GetFileNameWithoutExtension(this.Destination);
                return true;
            }
            catch
            {
                // Any failure while creating the folder or configuring the maker is reported as
                // false instead of being thrown.
                return false;
            }
        }

        public override void Push(List<FilterParam> srcImages, string name, System.Drawing.Imaging.ImageFormat format, int resolution)
        {
            // 1枚以上ある場合は分割して出力
            for (int i = 0; i < srcImages.Count; i++)
            {
                System.Drawing.Bitmap image = srcImages[i].Image;
                if (image != null)
                {
                    // 解像度情報を書き込む
                    if (resolution > 0)
                    {
                        // Resolution is written into the bitmap only when positive; 0 or less
                        // keeps the image's own value.
                        image.SetResolution(resolution, resolution);
                    }

                    string n = name;
                    // もし２枚以上あるなら切り分ける
                    if (srcImages.Count > 1)
                    {
                        // Several images for one name get an index before the extension, so
                        // "p.png" with two images gives "p-0.png" and "p-1.png".
                        n = string.Format("{0}-{1}{2}", Path.GetFileNameWithoutExtension(n), i, Path.GetExtension(n));
                    }

                    // Path.GetFileName drops any directory part of the name, so every file lands
                    // directly in the temporary folder.
                    image.Save(Path.Combine(this.TemporaryFolder, Path.GetFileName(n)), format);
                }
            }
        }

        public override void Close()
        {
            string[] files = Directory.GetFiles(this.TemporaryFolder);
            // With no page files nothing is converted, and the temporary folder is left in place.
            if (files.Length < 1)
            {
                return;
            }

            // The sink's current Start and Progress handlers are attached to the maker so
            // listeners see its conversion events. They are detached again after the loop.
            Maker.Start += this.Start;
            Maker.Progress += this.Progress;
            // ダイアログ表示でリトライ判定を行う
            while (true)
            {
                try
                {
                    Maker.Convert(this.TOC);
                }
                catch (Exception e)
                {
                    DialogResult ret = MessageBox.Show(e.Message, Resources.MessageBoxSelect, MessageBoxButtons.RetryCancel);
                    if (ret == DialogResult.Retry)
                    {
                        continue; // リトライ
                    }
                    else if (ret == DialogResult.Cancel)
                    {
                        break; // 強制終了
                    }
                    // Reached only for a dialog result other than Retry or Cancel, and it also
                    // retries.
                    continue;
                }
                break;
            }
            Maker.Start -= this.Start;
            Maker.Progress -= this.Progress;

            if (Directory.Exists(this.TemporaryFolder))
            {
                // Removes the page images and everything else in the folder, whether the
                // conversion succeeded or was cancelled.
                Directory.Delete(this.TemporaryFolder, true);
            }

            // 出力したファイルを開く
            if (this.Param.OpenContents)
            {
                try
                {
                    // Opens the output with the shell's default handler, and any error doing so is
                    // ignored.
                    System.Diagnostics.Process.Start(this.Destination);
                }
                catch
                {
                }
            }
        }
    }
}
