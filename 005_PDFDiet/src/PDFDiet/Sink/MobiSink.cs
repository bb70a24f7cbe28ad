/*
 * Collects page images in a temporary folder and, on Close, has a MobiMaker turn them into one
 * book at Destination, then deletes the folder. The calls must run in order. Open checks that the
 * external converter executable is present and configures the Maker. Push saves each page, and
 * Close converts with a retry prompt. The sink's Start and Progress handlers are attached to the
 * Maker only while converting.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using PDFDiet.BookMaker;
using PDFDiet.Filter;
using SybeVo.Data;
using System.Windows.Forms;
using System.Diagnostics;
using PDFDietLibrary.Properties;

namespace PDFDiet.Sink
{
    public class MobiSink : BaseSink
    {
        #region IZipSink メンバ

        public override event EventHandler Start;
        public override event ProgressEventHandler Progress;
        public override event EventHandler Finished;

        #endregion

        /// <summary>
        /// Kindle Gen をダウンロードしているかどうかのチェック
        /// </summary>
        bool CheckKindleGen()
        {
            // The converter executable is expected in the application's startup path.
            string commandname = Path.Combine(LocalSettings.GetStartupPath,"kindlegen.exe");
            if (!File.Exists(commandname))
            {
                // Declining the download makes Open fail.
                if(MessageBox.Show(Resources.MobiSinkKindleGenDownloadConfirm, Resources.MessageBoxSelect, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                return false;
                try
                {
                    // Opens the download page through the shell; a failure is only reported, and
                    // the prompt loop below still runs.
                    Process.Start("http://www.amazon.com/gp/feature.html?ie=UTF8&docId=1000234621");
                }
                catch (Exception ex)
                {
                    MessageBox.Show( ex.Message + "\n\n" + ex.StackTrace );
                }
                // Keeps prompting until the executable exists: OK without the file asks again, and
                // Cancel gives up.
                while(true)
                {
                    if(MessageBox.Show(Resources.MobiSinkKindleGenDownloadDescription, Resources.MessageBoxSelect, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel)
                    return false;
                    if (File.Exists(commandname))
                        break;
                }
                return true;
            }
            return true;
        }

        /// <summary>
        /// オープンする
        /// </summary>
        public override bool Open()
        {
            if (!CheckKindleGen()) return false;

            try
            {
                // Any error while creating the folder or configuring the Maker makes Open return
                // false.
                if (!Directory.Exists(TemporaryFolder)) Directory.CreateDirectory(TemporaryFolder);

                Maker.Param = Param;
                Maker.FolderPath = TemporaryFolder;
                Maker.OutputPath = this.Destination;
                // Example: a Destination ending in book.mobi gives the title book.
                Maker.Title = Path.GetFileNameWithoutExtension(this.Destination);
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
            // Uses the same naming as the file sink, but writes into TemporaryFolder and has no
            // retry prompt, so a save error reaches the caller.
            int i = 0;
            foreach (FilterParam f in srcImages)
            {
                var b = f.Image;
                if (b != null)
                {
                    if (resolution > 0) b.SetResolution(resolution, resolution);
                    string fname = name;
                    if (srcImages.Count > 1) fname = string.Format("{0}-{1}{2}", Path.GetFileNameWithoutExtension(fname), i, Path.GetExtension(fname));
                    b.Save(Path.Combine(TemporaryFolder, Path.GetFileName(fname)), format);
                }
                i++;
            }
        }
        public MobiSink() 
            : base()
        {
            // The Maker is fixed at construction, so Open can configure it without a null check.
            this.Maker = new MobiMaker();
        }

        /// <summary>
        /// クローズする
        /// </summary>
        public override void Close()
        {
            // Open must have created the folder, since GetFiles throws when it is missing. With no
            // files, Close returns at once, leaving the folder in place and opening nothing.
            string[] list = Directory.GetFiles(this.TemporaryFolder);
            if (list.Length < 1) return;

            Maker.Start += this.Start;
            Maker.Progress += this.Progress;
            while (true)
            {
                try
                {
                    Maker.Convert(this.TOC);
                }
                catch (Exception ex)
                {
                    // Long messages are cut to 300 characters for the dialog. Retry reruns the
                    // whole conversion; Cancel or any other answer stops.
                    DialogResult r =
                        MessageBox.Show(
                            ex.Message.Length > 300 ? ex.Message.Substring(0, 300) : ex.Message,
                            Resources.MessageBoxSelect,
                            MessageBoxButtons.RetryCancel);
                    if (r == DialogResult.Retry) continue;
                    else if (r == DialogResult.Cancel) break;
                }
                break;
            }
            // Handlers are detached and the temporary folder is deleted recursively whether the
            // conversion succeeded or was cancelled.
            Maker.Start -= this.Start;
            Maker.Progress -= this.Progress;

            // テンポラリを削除
            if (Directory.Exists(TemporaryFolder)) Directory.Delete(TemporaryFolder, true);

            // Reads OpenContents from Param, not from a field of the sink, to decide whether to
            // open the output.
            if (Param.OpenContents)
            {
                try
                {
                    Process.Start(Destination);
                }
                catch
                {
                }
            }
        }
    }
}
