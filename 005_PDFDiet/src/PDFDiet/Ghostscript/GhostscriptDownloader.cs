/*
 * Offers to fetch a Ghostscript zip when the converter reports Ghostscript unavailable, or when
 * forced, and installs it beside the application. The download runs asynchronously through
 * WebClient. On success, ExtractGS unpacks it into a temporary staging folder, copies the kanji,
 * Resource and iccprofiles folders into gslib under the startup path and the DLL into the startup
 * path itself, then removes the staging folder and the zip. Started, Progress and Finished let a
 * caller follow the work, and Finished is raised whether the user declines, the download fails or
 * is cancelled, or installation ends.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Microsoft.VisualBasic.FileIO;
using Ionic.Zip;
using PDFDietLibrary.Properties;
namespace PDFDiet.Ghostscript
{
    public class GhostscriptDownloader
    {
        /// <summary>
        /// Held in a field so the progress handler can call CancelAsync on it; it is disposed when
        /// the download completes.
        /// </summary>
        WebClient wc;
        private string _TemporaryFolder = "";
        public string TemporaryFolder
        {
            get
            {
                // A null or empty value falls back to the system temp path, which is then cached.
                if (string.IsNullOrEmpty(_TemporaryFolder))
                {
                    _TemporaryFolder = System.IO.Path.GetTempPath();
                }
                return _TemporaryFolder;
            }
            set
            {
                _TemporaryFolder = value;
            }
        }
        /// <summary>
        /// When false, ExtractGS skips its success message box; error messages are still shown.
        /// </summary>
        public bool FireFinishedMessage = true;
        public event EventHandler Started;
        public event ProgressEventHandler Progress;
        public event EventHandler Finished;
        /// <summary>
        /// Returns true only when Ghostscript is already enabled and force is false. Otherwise it
        /// asks the user and returns false both on refusal and after starting the download, because
        /// installation completes later on the WebClient callback; Finished marks the end.
        /// </summary>
        public bool CheckGhostscript(bool force)
        {
            if (force || !PDFDiet.Converter.GhostScriptConverter.Enable)
            {
                // Button2 is the default, so pressing Enter declines.
                DialogResult dr = MessageBox.Show(Resources.GhostscriptDownloaderCheckGhostscriptText,
                   Resources.GhostscriptDownloaderCheckGhostscriptTitle, MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                if (dr != DialogResult.Yes)
                {
                    if (Finished != null)
                    {
                        Finished(this, EventArgs.Empty);
                    }
                    return false;
                }
                string url = "http://www.ring.gr.jp/pub/text/TeX/ptex-win32/gs/gs904w32full-gpl.zip";
                string filename = Path.Combine(TemporaryFolder, "gs904w32full-gpl.zip");
                Download(url, "Ghostscript 9.04", filename);
                return false;
            }
            else
            {
                return true;
            }
        }
        void Download(string url, string title, string filename)
        {
            
            if (Started != null)
            {
                Started(this, EventArgs.Empty);
            }
            try
            {
                wc = new WebClient();
                // A null Proxy makes WebClient connect directly, bypassing any system proxy
                // settings.
                wc.Proxy = null;
                wc.DownloadProgressChanged += (sender, e) =>
                    {
                        ProgressEventArgs pea = new ProgressEventArgs((int)e.BytesReceived, (int)e.TotalBytesToReceive);
                        pea.Title = Resources.GhostscriptDownloaderProgressEventArgsTitle;
                        pea.Text = string.Format(Resources.GhostscriptDownloaderProgressEventArgsText, title, e.BytesReceived, e.TotalBytesToReceive);
                        if (Progress != null)
                        {
                            // A Progress handler returning true cancels the transfer; the
                            // completion handler then sees a RequestCanceled WebException and
                            // deletes the partial file without showing an error.
                            bool cancel = Progress(this, pea);
                            if (cancel)
                            {
                                wc.CancelAsync();
                            }
                        }
                    };
                wc.DownloadFileCompleted += (sender, e) =>
                    {
                        // The client is disposed first because this handler is its last use on
                        // every path.
                        wc.Dispose();
                        if (e.Error != null)
                        {
                            System.Net.WebException we = e.Error as System.Net.WebException;
                            // Cancellation is silent and other web errors are reported; errors of
                            // any other type skip the message but still delete the file.
                            if (we != null && we.Status != System.Net.WebExceptionStatus.RequestCanceled)
                            {
                                MessageBox.Show(Resources.GhostscriptDownloaderDownloadFaild + "\n\n" + e.Error.Message);
                            }
                            try
                            {
                                if (System.IO.File.Exists(filename))
                                {
                                    System.IO.File.Delete(filename);
                                }
                            }
                            catch (Exception exx)
                            {
                                MessageBox.Show(Resources.GhostscriptDownloaderDeleteDownloadedFileError + "\n\n" + exx.Message + "\n\n" + exx.StackTrace);
                            }
                            finally
                            {
                                if (Finished != null)
                                {
                                    Finished(this, EventArgs.Empty);
                                }
                            }
                        }
                        else
                        {
                            //解凍　インストールしてくれる
                            ExtractGS(title, filename);
                            if (Finished != null)
                            {
                                Finished(this, EventArgs.Empty);
                            }
                        }
                    };

                // Failures raised synchronously here, such as a malformed URL or an unusable
                // target path, land in the catch below instead of the completion handler.
                Uri uri = new Uri(url);
                wc.DownloadFileAsync(uri, filename);
            }
            catch (Exception ex1)
            {
                MessageBox.Show(Resources.GhostscriptDownloaderDownloadFaild + "\n\n" + ex1.Message + "\n\n" + ex1.StackTrace);
                if (Finished != null)
                {
                    Finished(this, EventArgs.Empty);
                }
            }

        }
        /// <summary>
        /// Returns false if the zip is missing or any extraction, copy or cleanup step fails; each
        /// failure shows its own message box, and later steps still run.
        /// </summary>
        private bool ExtractGS(string title, string filename)
        {
            if (!System.IO.File.Exists(filename)) { return false; }
            string folder = System.IO.Path.Combine(TemporaryFolder, "PDFDiet-gsinstall");
            string StartupPath = System.Windows.Forms.Application.StartupPath;
            string GhostScriptFolder = Path.Combine(StartupPath, "gslib");
            string srcKanji = System.IO.Path.Combine(folder, "gs9.04\\kanji");
            string srcResource = System.IO.Path.Combine(folder, "gs9.04\\Resource");
            string srcicc = System.IO.Path.Combine(folder, "gs9.04\\iccprofiles");
            string srcdll = System.IO.Path.Combine(folder, "gs9.04\\bin\\gsdll32.dll");
            string dstKanji = System.IO.Path.Combine(GhostScriptFolder, "kanji");
            string dstResource = System.IO.Path.Combine(GhostScriptFolder, "Resource");
            string dsticc = System.IO.Path.Combine(GhostScriptFolder, "iccprofiles");
            string dstdll = System.IO.Path.Combine(StartupPath, "gsdll32.dll");
            bool error = false;

            try
            {
                using (ZipFile zip = ZipFile.Read(filename))
                {
                    // Reports one step per extracted entry; unlike the download, the Progress
                    // return value is ignored, so extraction cannot be cancelled.
                    zip.ExtractProgress += (sender, e) =>
                    {
                        if (e.EventType == ZipProgressEventType.Extracting_AfterExtractEntry)
                        {
                            ProgressEventArgs pea = new ProgressEventArgs(e.EntriesExtracted, e.EntriesTotal);
                            pea.Title = Resources.GhostscriptDownloaderExtractEventArgsTitle;
                            pea.Text = string.Format(Resources.GhostscriptDownloaderExtractEventArgsText, title) + "({0:N0}/{1:N0})";
                            if (Progress != null)
                            {
                                Progress(this, pea);
                            }
                        }
                    };
                    // Existing files in the staging folder are overwritten, so leftovers from an
                    // earlier run do not block extraction.
                    zip.ExtractAll(folder, ExtractExistingFileAction.OverwriteSilently);
                }

            }
            catch (Exception ex)
            {
                error = true;
                MessageBox.Show(Resources.GhostscriptDownloaderExtractError + "\n\n" + folder + "\n\n" + ex.Message + "\n\n" + ex.StackTrace);
            }
            if (!error)
            {
                try
                {
                    // Copies overwrite existing files; a failure part way leaves gslib partly
                    // filled until the cleanup below deletes it.
                    FileSystem.CopyDirectory(srcKanji, dstKanji, true);
                    FileSystem.CopyDirectory(srcResource, dstResource, true);
                    FileSystem.CopyDirectory(srcicc, dsticc, true);
                    File.Copy(srcdll, dstdll, true);
                }
                catch (Exception exx)
                {
                    error = true;

                    MessageBox.Show(Resources.GhostscriptDownloaderCopyError + "\n\n" + folder + "\n\n" + exx.Message + "\n\n" + exx.StackTrace);
                }
            }
            // The staging folder is always removed. When any earlier step failed, the whole gslib
            // folder is deleted too, including files it held before this run.
            try
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
                if (error && Directory.Exists(GhostScriptFolder))
                {
                    Directory.Delete(GhostScriptFolder, true);
                }
            }
            catch (Exception ex)
            {
                error = true;
                MessageBox.Show(Resources.GhostscriptDownloaderDeleteFolderError + "\n\n" + folder + "\n\n" + GhostScriptFolder + "\n\n" + ex.Message + "\n\n" + ex.StackTrace);
            }
            try
            {
                // The downloaded zip is deleted on success and failure alike.
                File.Delete(filename);
            }
            catch (Exception)
            {
                MessageBox.Show(String.Format(Resources.GhostscriptDownloaderDeleteDownloadedZipError, filename));
            }
            if (!error && FireFinishedMessage)
            {
                MessageBox.Show(String.Format(Resources.GhostscriptDownloaderCopyFinished,
                    title, GhostScriptFolder));
            }
            if (!error)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
