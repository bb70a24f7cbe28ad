/*
 * Builds a Kindle book from a folder of page images. Each image gets its own XHTML page made from
 * a template. An OPF metadata file lists every image and page. Optional NCX and XHTML tables of
 * contents are built from a TOC tree, and an external batch file turns the OPF into the output
 * file. Convert drives the run: it clears the old output, calls ReadSourceFiles and LoadTemplete
 * to fill the parallel SourceFiles/ContentFiles arrays and the template strings, writes everything
 * into a Temp subfolder of FolderPath, runs Make and finally deletes Temp. The Get*Text helpers
 * read those fields, so they only work after both loaders have run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Windows;
using System.IO;
using SybeVo.Data;


namespace PDFDiet.BookMaker
{
    public class MobiMaker : BookMakerBase
    {
        /// <summary>すべての画像ファイルパス</summary>
        private string[] SourceFiles;
        /// <summary>コンテンツ(XHTML)一時ファイルパス</summary>
        private string[] ContentFiles;

        /// <summary>
        /// When the TOC has children, LoadTemplete reads metadata-wtoc.opf instead, but Convert
        /// still writes the filled result under this name, so the converter always receives
        /// metadata.opf.
        /// </summary>
        public static string MetaFilename = "metadata.opf";
        public static string MetaFilenameWithTOC = "metadata-wtoc.opf";

        public static string ContentTempleteFilename = "content.xhtml";
        public static string TOCDefineFilename = "toc.ncx";
        public static string TOCFilename = "toc.xhtml";
        public static string StylesheetFilename = "style.css";
        public static string ContentExtention = ".xhtml";

        public override event EventHandler Start;
        public override event ProgressEventHandler Progress;
        public override event EventHandler Finished;

        /// <summary>
        /// These template texts are kept between LoadTemplete and the Get*Text helpers; each helper
        /// replaces %NAME% placeholders in a new string, so these originals stay reusable for every
        /// page.
        /// </summary>
        private string metadata = "";
        private string content = "";
        private string tocDefine = "";
        private string toc = "";
        private string css = "";

        public MobiMaker() : base()
        {
            Clear();
        }

        /// <summary>
        /// Resets folder, title and author to empty strings; OutputPath, the file arrays and the
        /// loaded templates keep their values.
        /// </summary>
        public void Clear()
        {
            FolderPath = "";
            Title = "";
            Author = "";
        }

        /// <summary>
        /// ソースファイルを取得する
        /// </summary>
        public void ReadSourceFiles(string tempfolder)
        {
            try
            {
                //// すべてのファイルを取得する・コンテンツ名ID順に並び変えて各フィールドに格納する
                SourceFiles = Directory.GetFiles(this.FolderPath);
                // Uses the default string comparer, so pages follow name order: 001.jpg comes
                // before 002.jpg, but 10.jpg sorts before 9.jpg.
                Array.Sort(SourceFiles);

                var list = new List<string>();
                // ContentFiles is built in step with SourceFiles, so index n in both arrays names
                // the same page, e.g. FolderPath\001.jpg maps to Temp\001.xhtml; a.jpg and a.png
                // would both map to a.xhtml.
                foreach (string f in SourceFiles)
                {
                    var filename = Path.Combine(tempfolder, Path.GetFileNameWithoutExtension(f) + ContentExtention);
                    list.Add(filename);
                }
                this.ContentFiles = list.ToArray();
            }
            catch (Exception ex)
            {
                // Any failure, e.g. a missing FolderPath, becomes an ApplicationException carrying
                // the localized message, the original message and its stack trace, the same shape
                // every step of Convert uses.
                throw new ApplicationException(PDFDietLibrary.Properties.Resources.BookMakerReadSourceFileError + "\n\n" + ex.Message + "\n\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// テンプレートを読み込む
        /// </summary>
        /// <param name="toc"></param>
        /// <param name="templatepath"></param>
        public void LoadTemplete(TOC toc, string templatepath)
        {
            try
            {
                // The metadata variant depends on whether the TOC has at least one child; the
                // other four templates are always read, and any missing one aborts the load.
                metadata = File.ReadAllText(Path.Combine(templatepath, (toc != null && toc.HasChild) ? MetaFilenameWithTOC : MetaFilename), Encoding.UTF8);
                content = File.ReadAllText(Path.Combine(templatepath, ContentTempleteFilename), Encoding.UTF8);
                tocDefine = File.ReadAllText(Path.Combine(templatepath, TOCDefineFilename), Encoding.UTF8);
                this.toc = File.ReadAllText(Path.Combine(templatepath, MobiMaker.TOCFilename), Encoding.UTF8);
                css = File.ReadAllText(Path.Combine(templatepath, StylesheetFilename), Encoding.UTF8);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(PDFDietLibrary.Properties.Resources.BookMakerLoadTemplateError + "\n\n" + ex.Message + "\n\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// ファイルを変換する
        /// </summary>
        /// <param name="toc"></param>
        public override void Convert(TOC toc)
        {
            // Start is raised before any work, even when the run later fails.
            if (this.Start != null) this.Start(this, EventArgs.Empty);

            // Loops until the old output is gone: a failed delete shows a Retry/Cancel box; Retry
            // tries again, while Cancel leaves the loop with the old file in place and conversion
            // carries on.
            while (File.Exists(OutputPath))
            {
                try
                {
                    File.Delete(OutputPath);
                }
                catch (Exception ex)
                {
                    var ret = System.Windows.Forms.MessageBox.Show(ex.Message, PDFDietLibrary.Properties.Resources.MessageBoxSelect, System.Windows.Forms.MessageBoxButtons.RetryCancel);
                    if (ret == System.Windows.Forms.DialogResult.Retry)
                    {
                        continue;
                    }
                    else if (ret == System.Windows.Forms.DialogResult.Cancel)
                    {
                        break;
                    }
                    continue;
                }
                break;
            }

            // All intermediate files go into FolderPath\Temp, which the finally block removes with
            // its contents whether the run succeeds or throws.
            var tempfolder = Path.Combine(this.FolderPath, "Temp");
            try
            {
                ReadSourceFiles(tempfolder);

                // Templates come from template\mobi under the application's startup folder.
                var templatepath = Path.Combine(SybeVo.Data.LocalSettings.GetStartupPath, "template\\mobi");
                this.LoadTemplete(toc, templatepath);

                // 一時ファイルフォルダを作成
                try
                {
                    if(!Directory.Exists(tempfolder)) Directory.CreateDirectory(tempfolder);
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(PDFDietLibrary.Properties.Resources.BookMakerMakeTempFolderError + "\n\n" + ex.Message + "\n\n" + ex.StackTrace);
                }

                // CSS
                #region CSS
                try
                {
                    File.WriteAllText(Path.Combine(tempfolder, StylesheetFilename), css);
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(PDFDietLibrary.Properties.Resources.MobiMakerCopyStylesheetError + "\n\n" + ex.Message + "\n\n" + ex.StackTrace);
                }
                #endregion

                // metadata.opf
                #region metadata.opf
                string metatext, metafilename;
                try
                {
                    // GetMetaText reads SourceFiles[0] and ContentFiles[0], so an empty image
                    // folder fails here with an index error wrapped in the metadata error message.
                    metatext = this.GetMetaText(tempfolder, toc != null && toc.HasChild);
                    metafilename = Path.Combine(tempfolder, MetaFilename);
                    File.WriteAllText(metafilename, metatext);
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(PDFDietLibrary.Properties.Resources.BookMakerMakeMetafileError + "\n\n" + ex.Message + "\n\n" + ex.StackTrace);
                }
                #endregion

                // コンテンツファイルを作成する
                #region コンテンツファイルを作成する
                for (int n = 0; n < SourceFiles.Length; n++)
                {
                    var src = SourceFiles[n];
                    var dest = ContentFiles[n];

                    File.WriteAllText(dest, GetContentText(src));
                }
                #endregion

                // 各コンテンツファイルをコピーする
                #region 各コンテンツファイルをコピーする
                foreach (string srcfile in SourceFiles)
                {
                    // Computes the same Temp\<name>.xhtml path that ReadSourceFiles stored and
                    // writes the page text to it.
                    var dstfile = Path.Combine(tempfolder, Path.GetFileNameWithoutExtension(srcfile) + ContentExtention);
                    File.WriteAllText(dstfile, GetContentText(srcfile));
                }
                #endregion

                // 目次
                #region 目次
                if (toc != null && toc.HasChild)
                { 
                    // toc.ncx
                    try
                    {
                        // ncx要素を挿入する
                        var navpointtext = toc.ToNavPoint(ContentFiles, "");
                        var tocdefinefilename = Path.Combine(tempfolder, MobiMaker.TOCDefineFilename);
                        // %NAVPOINTS% in the NCX template is replaced by the text ToNavPoint
                        // builds from ContentFiles.
                        File.WriteAllText(tocdefinefilename, tocDefine.Replace("%NAVPOINTS%", navpointtext));
                    }
                    catch (Exception ex)
                    {
                        throw new ApplicationException(PDFDietLibrary.Properties.Resources.BookMakerMakencxError + "\n\n" + ex.Message + "\n\n" + ex.StackTrace);
                    }

                    // toc.xhtml
                    try
                    {
                        // 目次を生成する
                        var tocXHTML = toc.ToTOCXHTML(ContentFiles, "");
                        var tocfilename = Path.Combine(tempfolder, MobiMaker.TOCFilename);
                        // GetTocText fills the title placeholders first, then %ITEMS% receives the
                        // generated list.
                        File.WriteAllText(tocfilename, this.GetTocText().Replace("%ITEMS%", tocXHTML));
                    }
                    catch (Exception ex)
                    {
                        throw new ApplicationException(PDFDietLibrary.Properties.Resources.MobiMakerMakeTOCError + "\n\n" + ex.Message + "\n\n" + ex.StackTrace);
                    }
                }
                #endregion

                //// opファイルを作成する
                var opfilename = Path.Combine(tempfolder, MetaFilename);
                // The batch file gets the OPF path, the bare output file name, that name inside
                // Temp, and the final output path.
                var mobifilename = Path.GetFileName(OutputPath);
                var tempmobifile = Path.Combine(tempfolder, mobifilename);
                this.Make(opfilename, mobifilename, tempmobifile, this.OutputPath);

                // If the output path still holds no file after the batch file returns, the file is
                // moved from Temp; a missing temp file surfaces as the move error.
                if (!File.Exists(this.OutputPath))
                {
                    // ファイルコピーがされていなかったら、ファイルコピーを行う
                    try
                    {
                        if (File.Exists(this.OutputPath)) File.Delete(this.OutputPath);
                        File.Move(Path.Combine(tempfolder, Path.GetFileName(this.OutputPath)), this.OutputPath);
                    }
                    catch (Exception ex)
                    {
                        throw new ApplicationException(PDFDietLibrary.Properties.Resources.MobiMakerMoveMobiError + "\n\n" + ex.Message + "\n\n" + ex.StackTrace);
                    }
                }

                // Finished is raised only when every step succeeded, before the temp folder is
                // removed.
                if (this.Finished != null) this.Finished(this, EventArgs.Empty);
            }
            finally
            {
                // 各コンテンツフォルダの削除
                try
                {
                    // 中身ごと削除
                    if(Directory.Exists(tempfolder)) Directory.Delete(tempfolder, true);
                }
                catch (Exception ex)
                {
                    // If this throws while another exception is already leaving the try block, C#
                    // discards the earlier one and callers see only this delete error with the
                    // folder path.
                    throw new ApplicationException(PDFDietLibrary.Properties.Resources.BookMakerDeleteTempFolderError + "\n\n" + tempfolder + "\n\n" + ex.Message + "\n\n" + ex.StackTrace);
                }
            }
        }


        /// <summary>
        /// 目次テキストを生成する
        /// </summary>
        /// <returns></returns>
        private string GetTocText()
        {
            // Works on the toc.xhtml template: the book title is HTML-encoded, while the TOC
            // heading from resources is inserted as is.
            var text = toc;
            text = text.Replace("%TITLE%", System.Net.WebUtility.HtmlEncode(this.Title));
            text = text.Replace("%TOCTITLE%", PDFDietLibrary.Properties.Resources.MobiMakerTOCTitle);
            return text;
        }

        /// <summary>
        /// コンテンツ(XHTML)の中身を作成する
        /// </summary>
        /// <param name="srcfile"></param>
        /// <returns></returns>
        private string GetContentText(string srcfile)
        {
            var text = content;
            text = text.Replace("%TITLE%", System.Net.WebUtility.HtmlEncode(this.Title));
            // The image reference is the full source path, HTML-encoded, so a path containing & is
            // written with &amp;.
            text = text.Replace("%IMAGEPATH%", System.Net.WebUtility.HtmlEncode(srcfile));

            return text;
        }

        /// <summary>
        /// メタデータファイルの中身を作成する
        /// </summary>
        /// <param name="tempfolder"></param>
        /// <param name="enableTOC"></param>
        /// <returns></returns>
        private string GetMetaText(string tempfolder, bool enableTOC)
        {
            var text = metadata;

            text = text.Replace("%TITLE%", System.Net.WebUtility.HtmlEncode(this.Title));
            text = text.Replace("%CREATOR%", System.Net.WebUtility.HtmlEncode(this.Author));
            // The date uses the current culture's default date and time format.
            text = text.Replace("%DATE%", DateTime.Now.ToString());
            text = text.Replace("%LANGUAGE%", "en");
            text = text.Replace("%COVER%", System.Net.WebUtility.HtmlEncode(SourceFiles[0]));
            text = text.Replace("%STARTPAGE%", System.Net.WebUtility.HtmlEncode(ContentFiles[0]));
            text = text.Replace("%STYLESHEETPATH%", System.Net.WebUtility.HtmlEncode(Path.Combine(tempfolder, StylesheetFilename)));
            // Page direction is the configured enum value's name in lowercase.
            text = text.Replace("%PAGEDIRECTION%", Param.PageProgressionDirection.ToString().ToLower());

            StringBuilder list = new StringBuilder();

            // c counts across both items of each page, so page n gets id 2n-1 for its image and 2n
            // for its XHTML: with two images, id1 and id3 are images, id2 and id4 are pages.
            int c = 0;
            for (var n = 0; n < SourceFiles.Length; n++)
            {
                var src = SourceFiles[n];
                var dest = ContentFiles[n];

                c++;
                list.Append(string.Format("\t\t<item id=\"id{0}\" href=\"{1}\"/>\n", c, System.Net.WebUtility.HtmlEncode(src)));
                c++;
                list.Append(string.Format("\t\t<item id=\"id{0}\" href=\"{1}\" media-type=\"application/xhtml+xml\"/>\n", c, System.Net.WebUtility.HtmlEncode(dest)));
            }

            text = text.Replace("%ITEMS%", list.ToString());
            return text;
        }

        /// <summary>
        /// KindleGenを呼び出し、Mobiファイルを作成する
        /// </summary>
        /// <param name="opfile"></param>
        /// <param name="filename"></param>
        /// <param name="tempmobifile"></param>
        /// <param name="outputpath"></param>
        private void Make(string opfile, string filename, string tempmobifile, string outputpath)
        {
            // Runs callKindleGen.bat from the startup folder through the command interpreter named
            // by ComSpec, in a visible window, and blocks until it exits; the exit code is not
            // read, so Convert judges success only by looking for the output file.
            ProcessStartInfo st = new ProcessStartInfo();
            st.FileName = System.Environment.GetEnvironmentVariable("ComSpec");  //コマンドを実行するファイル
            st.RedirectStandardInput = false;   //入力を行うかどうか
            st.RedirectStandardOutput = false;  //出力を取得するかどうか
            st.UseShellExecute = true;          //シェル機能を使用するかどうか
            st.WorkingDirectory = SybeVo.Data.LocalSettings.GetStartupPath;        //作業ディレクトリ
            st.CreateNoWindow = false;          //ウィンドウを表示するかどうか
            // Each argument is wrapped in double quotes so paths containing spaces arrive as
            // single arguments.
            st.Arguments = string.Format("/c callKindleGen.bat \"{0}\" \"{1}\" \"{2}\" \"{3}\"", opfile, filename, tempmobifile, outputpath);

            Process p = Process.Start(st);
            p.WaitForExit();
        }
    }
}
