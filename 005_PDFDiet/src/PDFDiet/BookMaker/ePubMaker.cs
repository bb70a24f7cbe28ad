/*
 * Builds an EPUB archive from a folder of page images, with one XHTML page for each image. Convert
 * drives the whole run: it reads and sorts the image list into SourceFiles and the index-matched
 * ContentFiles, and loads the text templates into the string fields. It then writes the mimetype,
 * container, stylesheet, OPF, page and NCX files into a Temp subfolder of FolderPath, and Make
 * zips them together with the images. Each Get*Text method fills a template by plain placeholder
 * replacement, so LoadTemplete must run before any of them. Start fires before any work, Progress
 * fires for each packed image when subscribed, and Finished fires only when the archive was saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Diagnostics;
using OpenCvSharp;
using SybeVo;
using SybeVo.Data;
using PDFDiet.Source;

namespace PDFDiet.BookMaker
{
    public class ePubMaker:BookMakerBase
    {
        // ePub必須ファイル定数
        /// <summary>
        /// メタファイル名
        /// </summary>
        public static string MetaFilename = @"epub.opf";
        /// <summary>
        /// コンテンツファイル名
        /// </summary>
        public static string ContentTempleteFilename = @"content.xhtml";
        /// <summary>
        /// 目次ファイル(目次構造記述)ファイル名
        /// </summary>
        public static string TOCDefineFilename = @"toc.ncx";
        /// <summary>
        /// 目次ファイル(XHTML)ファイル名
        /// </summary>
        public static string TOCFilename = @"toc.xhtml";
        /// <summary>
        /// コンテンツファイル拡張子
        /// </summary>
        public static string ContentExtention = @".xhtml";
        /// <summary>
        /// COntainerファイル名
        /// </summary>
        public static string ContainerFilename = @"container.xml";
        /// <summary>
        /// MimeTypeファイル名
        /// </summary>
        public static string MimeTypeFilename = @"mimetype";

        /// <summary>
        /// CSSファイル
        /// </summary>
        public static string StyleSheetFilename = @"style.css";

        //ソース画像一覧（並び替え済み）
        private string[] SourceFiles;
        //コンテンツファイル一覧（並び替え済み）
        private string[] ContentFiles;

        /// <summary>
        /// 変換開始（Command.startevent)
        /// </summary>
        public override event EventHandler Start;
        /// <summary>
        /// 進捗状況遂行イベント
        /// </summary>
        public override event ProgressEventHandler Progress;
        /// <summary>
        /// 変換完了イベント
        /// </summary>
        public override event EventHandler Finished;

        /// <summary>
        /// メタファイルの中身
        /// </summary>
        private string metadata = "";

        /// <summary>
        /// コンテンツページの中身
        /// </summary>
        private string content = "";
        /// <summary>
        /// 目次ファイル定義の中身
        /// </summary>
        private string tocDefine = "";
        /// <summary>
        /// 目次（XHTML）ファイルの中身
        /// </summary>
        private string toc = "";
        /// <summary>
        /// Containerファイルの中身
        /// </summary>
        private string container = "";
        /// <summary>
        /// Mimeフィアルの中身
        /// </summary>
        private string mimetype = "";

        /// <summary>
        /// CSS
        /// </summary>
        private string stylesheet = "";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ePubMaker()
            : base()
        {
            // Blanks FolderPath, Title and Author so a new instance starts empty; GetMetaText and
            // GetTOCText later turn an empty Title or Author into "Unknown".
            Clear();
        }

        /// <summary>
        /// クリア
        /// </summary>
        public void Clear()
        {
            FolderPath = "";
            Title = "";
            Author = "";
        }

        /// <summary>
        /// ソースファイルを読み込む
        /// </summary>
        /// <param name="tempfolder">テンポラリフォルダ</param>
        public void ReadSourceFiles(string tempfolder)
        {
            // Lists every file directly under FolderPath and sorts the list by name, which fixes
            // the page order for the manifest, spine and images; a name sort puts p10 before p2,
            // so page numbers need zero padding to keep their order. Subfolders such as Temp are
            // not returned.
            try
            {
                //ファイル読み込み
                SourceFiles = Directory.GetFiles(FolderPath);
                //ファイル並び替え
                Array.Sort(SourceFiles);
                List<string> contents = new List<string>();
                // ContentFiles[i] always pairs with SourceFiles[i]: the page path is the image's
                // base name plus .xhtml inside the temp folder, so C:\book\p001.jpg gives
                // <temp>\p001.xhtml. Two images that share a base name, such as a.jpg and a.png,
                // map to the same page path.
                foreach (string src in SourceFiles)
                {
                    string cfile = Path.Combine(tempfolder, Path.GetFileNameWithoutExtension(src) + ContentExtention);
                    contents.Add(cfile);
                }
                ContentFiles = contents.ToArray();
            }
            catch(Exception er)
            {
                // Any failure, such as a missing FolderPath, is rethrown as ApplicationException
                // whose text carries the resource message, the original message and the stack
                // trace.
                throw new ApplicationException(PDFDietLibrary.Properties.Resources.BookMakerReadSourceFileError+"\n\n" + er.Message + "\n\n" + er.StackTrace);
            }
        }
        /// <summary>
        /// テンプレートを読み込む
        /// </summary>
        /// <param name="templatepath">テンプレートパス</param>
        public void LoadTemplete(string templatepath)
        {
            try
            {
                // All seven templates are read as UTF-8 from templatepath; a missing file stops
                // loading at that point, and the remaining fields keep whatever they held before.
                metadata = File.ReadAllText(Path.Combine(templatepath, MetaFilename), Encoding.UTF8);
                content = File.ReadAllText(Path.Combine(templatepath, ContentTempleteFilename), Encoding.UTF8);
                tocDefine = File.ReadAllText(Path.Combine(templatepath, TOCDefineFilename), Encoding.UTF8);
                toc = File.ReadAllText(Path.Combine(templatepath, TOCFilename), Encoding.UTF8);
                container = File.ReadAllText(Path.Combine(templatepath, ContainerFilename), Encoding.UTF8);
                mimetype = File.ReadAllText(Path.Combine(templatepath, MimeTypeFilename), Encoding.UTF8);
                stylesheet = File.ReadAllText(Path.Combine(templatepath, StyleSheetFilename), Encoding.UTF8);
            }
            catch(Exception er)
            {
                throw new ApplicationException(PDFDietLibrary.Properties.Resources.BookMakerLoadTemplateError+"\n\n" + er.Message + "\n\n" + er.StackTrace);
            }
        }

        /// <summary>
        /// 変換実行
        /// </summary>
        public override void Convert(TOC toc)
        {
            // Start is raised before anything is read, so a handler sees the run begin even when
            // it then fails.
            if (Start != null)
            {
                Start(this, EventArgs.Empty);
            }
            // The working folder sits inside FolderPath itself; ReadSourceFiles lists only files,
            // so an existing Temp folder never becomes a page.
            string tempfolder = Path.Combine(FolderPath, "Temp");
            // The finally block below deletes tempfolder whether the build succeeds, is cancelled
            // or throws.
            try
            {
                //UUID
                string uuid = string.Format("vendor.example.PDFDiet.{0}", new Random().Next(Int32.MaxValue));
                //ソースファイル読み込み
                ReadSourceFiles(tempfolder);
                //テンプレート読み込み
                string templatepath = Path.Combine(LocalSettings.GetStartupPath, @"template\epub");
                // Templates come from template\epub under the startup path, and they must be
                // loaded before the Get*Text calls below, which all start from those strings.
                LoadTemplete(templatepath);

                //------------------------
                //テンポラリフォルダカレート
                try
                {
                    // The folder is created only when it is absent; files already in it are
                    // overwritten by name rather than removed first.
                    if (!Directory.Exists(tempfolder))
                    {
                        Directory.CreateDirectory(tempfolder);
                    }
                }
                catch (Exception er)
                {
                    throw new ApplicationException(PDFDietLibrary.Properties.Resources.BookMakerMakeTempFolderError+"\n\n" + er.Message + "\n\n" + er.StackTrace);
                }
                
                //MIMETYPE作成
                string mimetypefile;
                try
                {
                    // mimetype is written from its template unchanged; Make later stores it first
                    // and uncompressed in the archive.
                    mimetypefile = Path.Combine(tempfolder, MimeTypeFilename);
                    File.WriteAllText(mimetypefile, mimetype);
                }
                catch (Exception er)
                {
                    throw new ApplicationException(PDFDietLibrary.Properties.Resources.ePubMakerMakeMimetypeError+"\n\n" + er.Message + "\n\n" + er.StackTrace);
                }

                //Container記述
                string containerfile;
                try
                {
                    containerfile = Path.Combine(tempfolder, ContainerFilename);
                    File.WriteAllText(containerfile, container);
                }
                catch (Exception er)
                {
                    throw new ApplicationException(PDFDietLibrary.Properties.Resources.ePubMakerMakeContainerFileError+"\n\n" + er.Message + "\n\n" + er.StackTrace);
                }
                //CSSファイル記述
                string cssfile;
                try
                {
                    cssfile = Path.Combine(tempfolder, StyleSheetFilename);
                    File.WriteAllText(cssfile, stylesheet);
                }
                catch (Exception er)
                {
                    throw new ApplicationException(PDFDietLibrary.Properties.Resources.ePubMakerMakeStyleSheetError+"\n\n" + er.Message + "\n\n" + er.StackTrace);
                }
                //メタファイル記述
                string metatext;
                string metafile;
                try
                {
                    // uuid is a constant prefix plus a random number from 0 to Int32.MaxValue - 1,
                    // and the same value goes into both the OPF and the NCX so their identifiers
                    // match.
                    metatext = GetMetaText(tempfolder, toc != null,uuid);
                    metafile = Path.Combine(tempfolder, MetaFilename);
                    File.WriteAllText(metafile, metatext);
                }
                catch (Exception er)
                {
                    throw new ApplicationException(PDFDietLibrary.Properties.Resources.BookMakerMakeMetafileError+"\n\n" + er.Message + "\n\n" + er.StackTrace);
                }

                //コンテンツページ記述
                string contentfile;
                // Page files are written outside any try, so a failure here, such as an image that
                // System.Drawing cannot open, propagates with its original exception type.
                foreach (string srcfile in SourceFiles)
                {
                    contentfile = Path.Combine(tempfolder, Path.GetFileNameWithoutExtension(srcfile) + ContentExtention);
                    File.WriteAllText(contentfile, GetContentText(srcfile));
                }

                //目次ページ記述
                string tocfile;
                try
                {
                    // When toc is null, GetTOCText substitutes an empty TOC, so the NCX is still
                    // written.
                    tocfile = Path.Combine(tempfolder, TOCDefineFilename);
                    File.WriteAllText(tocfile, GetTOCText(toc,uuid));
                }
                catch (Exception er)
                {
                    throw new ApplicationException(PDFDietLibrary.Properties.Resources.BookMakerMakencxError + "\n\n" + er.Message + "\n\n" + er.StackTrace);
                }

                //------------------------
                // EPUB化
                bool made = Make(tempfolder, Path.GetFileName(OutputPath));

                //イベント発行
                if (made && Finished != null)
                {
                    // Make returns false when a Progress handler cancels, so a cancelled run saves
                    // no archive and raises no Finished; the temp folder is still removed in
                    // finally.
                    Finished(this, EventArgs.Empty);
                }

            }
            finally
            {
                //テンポラリフォルダ削除
                try
                {
                    if (Directory.Exists(tempfolder))
                    {
                        // The recursive delete removes every generated file; an exception thrown
                        // from this finally replaces any exception already leaving the try block.
                        Directory.Delete(tempfolder, true);
                    }
                }
                catch (Exception er)
                {
                    throw new ApplicationException(PDFDietLibrary.Properties.Resources.BookMakerDeleteTempFolderError+"\n\n" + tempfolder +"\n\n"+ er.Message + "\n\n" + er.StackTrace);
                }
            }

        }
        /// <summary>
        /// コンテンツHTML記述を取得する
        /// </summary>
        /// <param name="srcfile">ソースファイル</param>
        /// <returns>記述</returns>
        private string GetContentText(string srcfile)
        {
            // Starts from the page template string; Replace returns new strings, so the content
            // field stays intact for every later page.
            string text = content;
            text = text.Replace(@"%TITLE%", System.Net.WebUtility.HtmlEncode(Title));
            // The image path is relative to the page, which Make puts in OEBPS while the images go
            // to OEBPS\images; for example, C:\book\p001.jpg becomes images/p001.jpg.
            text = text.Replace(@"%IMAGEPATH%", "images/" + Path.GetFileName(srcfile));

            // The bitmap is opened only to read its pixel size for %WIDTH% and %HEIGHT%; disposing
            // it releases the file lock so the image can be zipped later.
            System.Drawing.Image img = new System.Drawing.Bitmap(srcfile);
            text = text.Replace(@"%WIDTH%", img.Width.ToString());
            text = text.Replace(@"%HEIGHT%", img.Height.ToString());
            img.Dispose();
            img = null;
            return text;


        }

        /// <summary>
        /// メタテキスト取得（epub.opf)
        /// </summary>
        /// <param name="tempfolder">テンポラリフォルダ</param>
        /// <param name="enableTOC">目次定義を入れるか</param>
        /// <returns>記述</returns>
        private string GetMetaText(string tempfolder, bool enableTOC,string uid)
        {
            // An empty Title or Author becomes "Unknown"; otherwise the value is HTML-encoded, so
            // characters such as & or < stay valid in the OPF.
            string text = metadata;
            text = text.Replace(@"%TITLE%", (@"".Equals(Title))?"Unknown":System.Net.WebUtility.HtmlEncode(Title));
            text = text.Replace(@"%AUTHOR%", (@"".Equals(Author))?"Unknown":System.Net.WebUtility.HtmlEncode(Author));
            // The date uses the current culture's default DateTime format, so its text depends on
            // the machine settings.
            text = text.Replace(@"%DATE%", DateTime.Now.ToString());
            text = text.Replace(@"%LANGUAGE%",@"ja");
            text = text.Replace(@"%ID%",uid);
            // The page direction is the enum name of Param.PageProgressionDirection, lowercased.
            text = text.Replace(@"%PAGEDIRECTION%", Param.PageProgressionDirection.ToString().ToLower());
            text = text.Replace(@"%TOC%", "\t\t<item id=\"ncx\" href=\"OEBPS/toc.ncx\" media-type=\"text/xml\"/>\n");
            text = text.Replace(@"%SPINETOC%", "toc=\"ncx\"");

            //アイテムと順列配置
            StringBuilder sbitem = new StringBuilder();
            StringBuilder sbspine = new StringBuilder();

            string sfile;
            string cfile; // コンテンツファイル
            int pagenumber =0;
            // Numbers are 1-based and shared by the image and page items: a first source a.png
            // yields image1 at OEBPS/images/a.png, page1 at OEBPS/a.xhtml and spine entry page1.
            // The spine order therefore follows the sorted SourceFiles, and only pages appear in
            // the spine.
            for (int index = 0; index < SourceFiles.Length; index++)
            {
                sfile = SourceFiles[index];
                // Relies on ContentFiles coming from the same ReadSourceFiles call; a shorter
                // array would throw at this index.
                cfile = ContentFiles[index];
                //ページ番号
                pagenumber++;
                
                //image
                sbitem.Append("\t\t<item id=\"image" + pagenumber + "\" href=\"OEBPS/images/" + Path.GetFileName(sfile) + "\" media-type=\"" + Imaging.GetMimetypeFromFilename(sfile) + "\"/>\n");
                //page
                sbitem.Append("\t\t<item id=\"page" + pagenumber + "\"  href=\"OEBPS/" + Path.GetFileName(cfile) + "\" media-type=\"application/xhtml+xml\"/>\n");
                //参照
                sbspine.Append("\t\t<itemref idref=\"page" + pagenumber + "\" />\n");
            }
            text = text.Replace(@"%ITEMS%", sbitem.ToString());
            text = text.Replace(@"%SPINE%", sbspine.ToString());

            return text;
        }

        /// <summary>
        /// 目次定義記述取得OEBPS/toc.ncx
        /// </summary>
        /// <param name="toc">TOC</param>
        /// <param name="uid">UID</param>
        /// <returns>記述</returns>
        private string GetTOCText(TOC toc,string uid)
        {
            // A null toc is replaced by an empty TOC, so every placeholder is still filled and
            // ToNavPoint runs on that empty instance.
            if (toc == null) toc = new TOC();
            string text = this.tocDefine;
            text = text.Replace(@"%TITLE%", (@"".Equals(Title)) ? "Unknown" : System.Net.WebUtility.HtmlEncode(Title));
            
            text = text.Replace(@"%AUTHOR%", (@"".Equals(Author)) ? "Unknown" : System.Net.WebUtility.HtmlEncode(Author));
            text = text.Replace(@"%DATE%", (DateTime.Now.ToString()));
            text = text.Replace(@"%LANGUAGE%", @"ja");
            text = text.Replace(@"%ID%", uid);
            // %DEPTH% is 1 when MaxDepth is below 1, otherwise MaxDepth + 1: MaxDepth 0 gives 1,
            // and MaxDepth 2 gives 3.
            text = text.Replace(@"%DEPTH%", (toc.MaxDepth < 1) ? "1" : (toc.MaxDepth+1).ToString() );
            text = text.Replace(@"%GENERATOR%", @"PDFDiet");
            //ページ数
            text = text.Replace(@"%TOTALPAGECOUNT%", "0");
            // Both page-count placeholders are written as 0, whatever the number of pages.
            text = text.Replace(@"%MAXPAGENUMBER%", "0");


            //NavPoint
            text = text.Replace(@"%NAVPOINTS%", toc.ToNavPoint(ContentFiles,""));

            return text;
        }

        /// <summary>
        /// 目次定義記述取得(toc.html)
        /// </summary>
        /// <param name="toc">TOC</param>
        /// <returns>記述</returns>
        private string GetTOCxhtmlText(TOC toc)
        {
            // Unlike GetTOCText this method has no null check, so toc must be non-null; it fills
            // the toc.xhtml template with the title, the resource heading and the items built by
            // ToTOCXHTML over ContentFiles.
            string text = this.toc;
            text = text.Replace(@"%TITLE%", (@"".Equals(Title)) ? "Unknown" : System.Net.WebUtility.HtmlEncode(Title));
            text = text.Replace(@"%TOCTITLE%", PDFDietLibrary.Properties.Resources.ePubMakerTOCTitle);

            text = text.Replace(@"%ITEMS%", toc.ToTOCXHTML(ContentFiles,""));
            return text;
        }

        /// <summary>
        /// ePUBファイル作成
        /// </summary>
        /// <param name="tempfolder">テンポラリフォルダ</param>
        /// <param name="outputfile">出力ファイル</param>
        private bool Make(string tempfolder, string outputfile)
        {
            // コンテンツファイル一覧取得
            string[] contents = Directory.GetFiles(tempfolder, @"*" + ContentExtention);
            // Collects every .xhtml file in the temp folder, which holds only the page files
            // because the other generated files use different extensions; sorting keeps them in
            // name order in the zip.
            Array.Sort(contents);

            // Entry names are encoded as UTF-8, so non-ASCII image and page names survive in the
            // archive.
            using (Ionic.Zip.ZipFile zf = new Ionic.Zip.ZipFile(System.Text.Encoding.UTF8))
            {
                //mimetypeファイルは無圧縮で最初の1回目に保存する
                zf.CompressionLevel = Ionic.Zlib.CompressionLevel.None;
                // CompressionLevel applies to files added while it is set, so mimetype goes in
                // first and stored, as EPUB readers expect, and the level is restored for every
                // later entry.
                zf.AddFile(Path.Combine(tempfolder, MimeTypeFilename), @"\");

                zf.CompressionLevel = Ionic.Zlib.CompressionLevel.Default;
                zf.AddFile(Path.Combine(tempfolder, ContainerFilename), "META-INF");
                // A directory of \ places the entry at the archive root, which matches the
                // OEBPS/... hrefs written into the OPF.
                zf.AddFile(Path.Combine(tempfolder, MetaFilename), @"\");

                zf.AddFile(Path.Combine(tempfolder, StyleSheetFilename), @"OEBPS");
                zf.AddFile(Path.Combine(tempfolder, TOCDefineFilename), @"OEBPS");

                // CONTENT
                zf.AddFiles(contents, false, @"OEBPS");

                // IMAGE
                for (int index = 0; index < SourceFiles.Length; index++)
                {
                    // Images are added under OEBPS\images in SourceFiles order, matching the
                    // images/ paths used in the pages and the OPF.
                    string s = SourceFiles[index];
                    zf.AddFile(s, @"OEBPS\images");
                    //イベント発行
                    if (Progress != null)
                    {
                        // Progress counts images done against contents.Length, the number of page
                        // files; for example, the third of ten images reports 3 of 10.
                        ProgressEventArgs e = new ProgressEventArgs(index + 1, contents.Length);
                        e.Title = PDFDietLibrary.Properties.Resources.ePubMakerProgressEventArgsTitle;
                        e.Text = PDFDietLibrary.Properties.Resources.ePubMakerProgressEventArgsText;
                        // A handler that returns true cancels the run: the method returns false
                        // before Save, so no archive is written.
                        if (Progress(this, e))
                        {
                            return false;
                        }
                    }
                }
                zf.Save(OutputPath);
            }
            return true;
        }
    }
}
