/*
 * Writes each page image of a pushed list as its own file in the Destination folder, asking the
 * user to retry or cancel when a write fails. Open must run first: it creates the folder and hands
 * Param to the Maker, which the Maker getter creates on first use. The sink's Start and Progress
 * handlers are attached to the Maker only for the duration of each Push, and Close can open the
 * folder afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using PDFDiet.BookMaker;
using PDFDiet.Filter;
using System.Windows.Forms;
using System.Diagnostics;
using PDFDietLibrary.Properties;

namespace PDFDiet.Sink
{
	/// <summary>
	/// ファイル保存
	/// </summary>
    public class FileSink : BaseSink
    {
        /// <summary>
		/// 開いたやつを表示する
		/// </summary>
		public bool OpenContents = false;

        /// <summary>
        /// メーカーの初期化にも使用する
        /// </summary>
        public override IBookMaker Maker
        {
            get
            {
                // Lazily creates a plain BookMakerBase, so the getter never returns null.
                if (base.Maker == null) base.Maker = new BookMakerBase();
                return base.Maker;
            }
            set
            {
                base.Maker = value;
            }
        }

        #region IZipSink メンバ

        public override event EventHandler Start;
        public override event ProgressEventHandler Progress;
        public override event EventHandler Finished;

        #endregion

        /// <summary>
        /// オープン
        /// </summary>
        public override bool Open()
        {
            try
            {
                // The destination doubles as the temporary folder, so files go straight to their
                // final place. Any failure here makes Open return false instead of throwing.
                this.TemporaryFolder = this.Destination;
                if (!Directory.Exists(Destination)) Directory.CreateDirectory(Destination);

                Maker.Param = this.Param;
                return true;
            }
            catch
            {
                return false;

            }
        }

        /// <summary>
        /// プッシュする
        /// </summary>
        public override void Push(List<Filter.FilterParam> srcImages, string name, ImageFormat format, int resolution)
        {
            if (Maker != null)
            {
                // Adds the handlers attached to this sink at this moment; an event with no
                // handlers adds nothing.
                Maker.Start += Start;
                Maker.Progress += Progress;
            }

            while (true)
            {
                try
                {
                    // i counts every entry, including those without an image, so the numbering
                    // follows list position.
                    int i = 0;
                    foreach (FilterParam f in srcImages)
                    {
                        var b = f.Image;
                        if (b != null)
                    {
                            if (resolution > 0) b.SetResolution(resolution, resolution);
                            string fname = name;
                            // Only lists with more than one entry get an index suffix. Example:
                            // name "page.png" with three entries gives page-0.png, page-1.png and
                            // page-2.png. GetFileName strips any folder part from name.
                            if (srcImages.Count > 1) fname = string.Format("{0}-{1}{2}", Path.GetFileNameWithoutExtension(fname), i, Path.GetExtension(fname));
                        b.Save(Path.Combine(Destination, Path.GetFileName(fname)), format);
                            }
                        i++;
                    }
                    }
                catch (Exception ex)
                {
                    DialogResult r = MessageBox.Show(ex.Message, Resources.MessageBoxSelect, MessageBoxButtons.RetryCancel);
                    // Retry restarts the whole list from the first image, overwriting files
                    // already saved; Cancel or any other answer stops.
                    if (r == DialogResult.Retry) continue;
                    else if (r == DialogResult.Cancel) break;
                    }
                break;
                }
            
            if (Maker != null)
            {
                Maker.Start -= Start;
                Maker.Progress -= Progress;
            }
        }

        /// <summary>
        /// クローズ
        /// </summary>
        public override void Close()
        {
            if (OpenContents)
            {
                try
                {
                    // Opens the destination through the shell; any failure is ignored.
                    Process.Start(Destination);
                }
                catch
                {
                }
            }
        }
    }
}
