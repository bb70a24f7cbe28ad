/*
 * Writes page bitmaps as individual image files into a temporary folder and, on Close, has a
 * ZipMaker turn that folder into the archive at Destination. Open must run first, because it
 * creates the folder and hands the maker its parameters, folder and output path. Push may then be
 * called any number of times, and Close converts, deletes the folder and optionally opens the
 * result.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;

using SybeVo.Data;

using PDFDiet.Filter;
using PDFDiet.BookMaker;

namespace PDFDiet.Sink
{

    /// <summary>
    /// zipファイル化するSinkクラス
    /// </summary>
    public class ZipSink : BaseSink
    {
        #region Constract
        public ZipSink()
        {
            Maker = new ZipMaker();
        }
        #endregion Constract

        #region メソッド
        #region Open
        /// <summary>
        /// Any exception while creating the folder or setting up the maker makes this return false
        /// instead of throwing.
        /// </summary>
        public override bool Open()
        {
            try
            {
                if (!Directory.Exists(TemporaryFolder))
                {
                    Directory.CreateDirectory(TemporaryFolder);
                }
                Maker.Param = this.Param;
                Maker.FolderPath = TemporaryFolder;
                Maker.OutputPath = this.Destination;
                return true;
            }
            catch
            {
                return false;
            }

        }
        #endregion Open

        #region Push
        public override void Push(List<FilterParam> srcImages, string name, ImageFormat format, int resolution)
        {
            for (int i = 0; i < srcImages.Count; i++)
            {
                var bitmap = srcImages[i].Image;
                if (bitmap != null)
                {

                    // ダミー対応
                    if (resolution > 0)
                    {
                        // Only a positive resolution changes the bitmap's DPI; zero or less keeps
                        // what it has.
                        bitmap.SetResolution(resolution, resolution);
                    }

                    var filename = name;

                    // With several images from one source, an index goes before the extension:
                    // "page.png" with three images gives page-0.png, page-1.png and page-2.png.
                    if (srcImages.Count > 1)
                    {
                        filename = string.Format("{0}-{1}{2}"
                            , Path.GetFileNameWithoutExtension(filename)
                            , i
                            , Path.GetExtension(filename));
                    }

                    // Path.GetFileName keeps only the file name, so every image lands directly in
                    // the temporary folder, and a file with an equal name overwrites the earlier
                    // one.
                    bitmap.Save(Path.Combine(TemporaryFolder, Path.GetFileName(filename)), format);

                }
            }
        }
        #endregion Push

        #region Close
        public override void Close()
        {
            var files = Directory.GetFiles(this.TemporaryFolder);

            // With nothing pushed, Close returns at once, so the maker is not run and the folder
            // is left in place.
            if (files.Length < 1)
            {
                return;
            }

            // The current subscribers of this sink's events are attached to the maker so they
            // receive its start and progress notifications during conversion; they are detached
            // again afterwards.
            Maker.Start += this.Start;
            Maker.Progress += this.Progress;

            while (true)
            {
                try
                {
                    this.Maker.Convert(this.TOC);
                }
                catch (Exception ex)
                {
                    // A failed conversion asks the user what to do: Retry runs Convert again and
                    // Cancel gives up, and either way the cleanup below still runs.
                    var result = MessageBox.Show(ex.Message, PDFDietLibrary.Properties.Resources.MessageBoxSelect, MessageBoxButtons.RetryCancel);
                    if (result == DialogResult.Retry)
                    {
                        continue;
                    }
                    else if (result == DialogResult.Cancel)
                    {
                        break;
                    }
                    else
                    {
                        continue;
                    }

                }
                break;
            }

            Maker.Start -= this.Start;
            Maker.Progress -= this.Progress;

            if (Directory.Exists(this.TemporaryFolder))
            {
                // The folder is deleted recursively together with the image files, whether the
                // conversion succeeded or was cancelled.
                Directory.Delete(this.TemporaryFolder, true);
            }

            if (this.Param.OpenContents)
            {
                try
                {
                    // Opens the output with its associated application, and any failure to launch
                    // is ignored.
                    System.Diagnostics.Process.Start(this.Destination);
                }
                catch
                {
                }
            }
        }
        #endregion Close
        #endregion メソッド

        #region イベント
        public override event EventHandler Start;

        public override event ProgressEventHandler Progress;

        public override event EventHandler Finished;
        #endregion イベント
    }
}
