/*
 * Builds TOC trees from three sources: a plain outline text file, a bookmark dump whose first line
 * starts with InfoBegin, or a list of page infos. Every tree has a root of Depth -1 whose children
 * are the top-level entries. Each builder ends with SetIndex, which numbers siblings 0, 1, 2 under
 * their parent. OffsetPageNumber then rescales page numbers in place when splitting or combining
 * changes how many output pages each source page becomes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using PDFDiet.Filter;

namespace PDFDiet.BookMaker
{
    public class TOCReader
    {
        /// <summary>
        /// 画像データファイルパスから、目次テキストファイルのファイルパスを返す
        /// </summary>
        /// <param name="srcfilename"></param>
        /// <returns></returns>
        public static string GetTOCFilename(string srcfilename)
        {
            // Keeps the path and swaps the extension, e.g. book\scan.pdf gives book\scan.txt.
            return Path.ChangeExtension(srcfilename, ".txt");
        }

        /// <summary>
        /// 目次内のページ番号をオフセットする
        /// </summary>
        /// <param name="toc"></param>
        /// <param name="param"></param>
        public static void OffsetPageNumber(TOC toc, Parameter param)
        {
            var enableAppendPage = param.EnableCombinePage;
            var enableSplitImageFilter = param.EnableSplitImageFilter;
            var enablePostSplitImageFilter = param.EnablePostSplitImageFilter;

            // The factor is output pages per source page: splitting doubles it, combining halves
            // it, post-splitting doubles it again, so split plus combine gives 1 and nothing
            // changes.
            double offset = 1;
            offset *= enableSplitImageFilter ? 2 : 1;
            offset /= enableAppendPage ? 2 : 1;
            offset *= enablePostSplitImageFilter ? 2 : 1;

            if (offset == 1) return;

            var tocArray = toc.AllEntries();
            // Pages are 1-based, so the zero-based index is scaled, floored and shifted back: with
            // factor 2, page 5 → 4*2=8 → page 9; with factor 0.5, page 6 → 2.5 → 2 → page 3. Page
            // 1 always stays 1.
            foreach (var item in tocArray)
            {
                if (item.Page == 1) continue;

                var i = item.Page - 1;
                var p = (int)Math.Floor(i * offset);
                item.Page = p + 1;
            }
        }

        /// <summary>
        /// ファイルを読み込み、TOCを返す
        /// </summary>
        /// <returns></returns>
        public static TOC Read(string filename, int pagesize, Parameter param)
        {
            // A missing file yields an empty TOC rather than an error.
            if (!File.Exists(filename))
            {
                return new TOC();
            }

            TOC ret = null;
            using (var sr = File.OpenText(filename))
            {
                var line = sr.ReadLine();
                sr.BaseStream.Position = 0; // ファイルを閉じずに戻す

                // Only the first line chooses the format; either parser then gets the whole file,
                // read again with File.ReadAllText.
                if (line != null && line.StartsWith("InfoBegin"))
                {
                    ret = ReadMetaTOCString(File.ReadAllText(filename), pagesize);
                }
                else
                {
                    ret = ReadTOCString(File.ReadAllText(filename), pagesize);
                }
            }
            return ret;
        }

        /// <summary>
        /// 取得したMetaDataからTOCに変換
        /// </summary>
        /// <param name="text"></param>
        /// <param name="pagesize"></param>
        /// <returns></returns>
        private static TOC ReadMetaTOCString(string text, int pagesize)
        {
            try
            {
                var t = new TOC();
                t.Depth = -1;

                using(var sr = new StringReader(text))
                {
                    string line = "";

                    // Lines before the first BookmarkBegin are ignored; from that line on, each
                    // line is checked for bookmark keys.
                    var bookmark_valid = false;
                    TOC toc = null;

                    string title = "";
                    int page = 0;
                    int level = 0;
                    int serial = 0;
                    while ((line = sr.ReadLine()) != null)
                    {
                        if(!bookmark_valid && line.StartsWith("BookmarkBegin"))
                        {
                            bookmark_valid = true;
                        }

                        if (bookmark_valid)
                        {
                            // A title line starts a new entry and resets page and level, so the
                            // expected order is title, level, page number; an entry is created
                            // only when its page number line parses.
                            if (line.StartsWith("BookmarkTitle: "))
                            {
                                title = "";
                                page = 0;
                                level = 0;
                                var ss = line.Substring(line.IndexOf(':') + 1);
                                title = ss.Trim().TrimEnd(new char[]{'\r', '\n'});
                            }
                            else if (line.StartsWith("BookmarkLevel: "))
                            {
                                var ss = line.Substring(line.IndexOf(':') + 1);
                                ss = ss.Trim().TrimEnd(new char[]{'\r', '\n'});

                                int l;
                                if (int.TryParse(ss, out l))
                                {
                                    level = l;
                                }
                            }
                            else if (line.StartsWith("BookmarkPageNumber: "))
                            {
                                var ss = line.Substring(line.IndexOf(':') + 1);
                                ss = ss.Trim().TrimEnd(new char[]{'\r', '\n'});

                                int p;
                                if (int.TryParse(ss, out p))
                                {
                                    if (p > pagesize)
                                    {
                                        // A page beyond pagesize aborts the read; the catch below
                                        // wraps it once more in the generic read error.
                                        throw new ApplicationException(PDFDietLibrary.Properties.Resources.TOCPageOverError + "\n\n" + line);
                                    }

                                    page = p;

                                    /* -- TOC作成 -- */
                                    var array = t.AllEntries();
                                    // Level 1 becomes depth 0, and the parent is the latest entry
                                    // one depth up, e.g. a level-3 bookmark hangs under the last
                                    // depth-1 entry; when none exists, it goes under the root.
                                    var parent = array.Where(c => c.Depth == level - 2).LastOrDefault();
                                    toc = new TOC();
                                    toc.Title = title;
                                    toc.Page = page;
                                    toc.Depth = level - 1;
                                    // Serial counts created entries from 0 in file order.
                                    toc.Serial = serial;
                                    serial++;

                                    if(parent == null)
                                    {
                                        toc.Parent = t;
                                        t.Child.Add(toc);
                                    }
                                    else
                                    {
                                        toc.Parent = parent;
                                        parent.Child.Add(toc);
                                    }
                                }
                            }
                        }
                    }
                }

                SetIndex(t);
                return t;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(PDFDietLibrary.Properties.Resources.TOCReadError + "\n\n" + ex.Message + "\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// 目次テキストを読み込む
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private static TOC ReadTOCString(string text, int pagesize)
        {
            try
            {
                var list = new List<TOC>();

                var t = new TOC();
                t.Depth = -1;
                list.Add(t);

                var linenum = 0;

                using(var sr = new StringReader(text))
                {
                    int currentDepth = -1;
                    int maxdepth = -1;
                    string line = "";
                    while ((line = sr.ReadLine()) != null)
                    {
                        // Parse is called on the node from the previous line and returns the node
                        // to continue from, so t walks the tree while list[0] keeps the root that
                        // is returned.
                        t = t.Parse(line, linenum, out currentDepth);
                        linenum++;

                        // maxdepth ends as the deepest depth any line reported and is stored on
                        // the node held in t after the last line.
                        maxdepth = currentDepth > maxdepth ? currentDepth : maxdepth;

                        // Each parsed line's page is checked against pagesize, and the error
                        // carries the offending line.
                        if (t.Page > pagesize)
                        {
                            throw new ApplicationException(PDFDietLibrary.Properties.Resources.TOCPageOverError + "\n\n" + line);
                        }
                    }
                    t.MaxDepth = maxdepth;
                }

                SetIndex(list[0]);

                return list[0];
            }
            catch (Exception ex)
            {
                throw new ApplicationException(PDFDietLibrary.Properties.Resources.TOCReadError + "\n\n" + ex.Message + "\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// TOCエントリにIndexを設定（上から順に0, 1, 2・・・）
        /// </summary>
        /// <param name="t"></param>
        public static void SetIndex(TOC t)
        {
            // Numbering restarts at 0 for each parent's children and the node passed in gets none;
            // recursion is depth-first, e.g. root → A(0) with A1(0), A2(1), then B(1).
            var i = 0;
            if (t.Child != null && t.Child.Count > 0)
            {
                foreach (var item in t.Child)
                {
                    item.Index = i;
                    i++;
                    SetIndex(item);
                }
            }
        }

        /// <summary>
        /// ページ情報からTOCエントリを生成（撮影データ用）
        /// </summary>
        /// <param name="srclist"></param>
        /// <returns></returns>
        public static TOC PageInfo2TOC(List<PageInfo> srclist)
        {
            var t = new TOC();
            t.Depth = -1;
            // The cover entry always comes first, at page 1 with serial 0.
            t.Child.Add(new TOC() { Serial = 0, Depth = 0, Parent = t, Page = 1, Title = PDFDietLibrary.Properties.Resources.TOCTitle_CoverPage });

            for (var i = 0; i < srclist.Count; i++)
            {
                var item = srclist[i];

                // Null items add no entry but keep their position, so serials and section numbers
                // follow list positions: [x, null, y] gives sections 1 and 3.
                if (item != null)
                {
                    // PageIndex is shifted by 1 to match the 1-based Page numbering.
                    var toc = new TOC() { Serial = i + 1, Depth = 0, Parent = t, Page = item.PageIndex + 1, Title = string.Format(PDFDietLibrary.Properties.Resources.TOCTitle_Section, i + 1) };
                    t.Child.Add(toc);
                }
            }

            SetIndex(t);
            return t;
        }
    }
}
