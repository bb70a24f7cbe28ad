/*
 * Holds one entry of a table-of-contents tree, builds that tree from text lines, and renders it as
 * indented text, EPUB NCX navPoints or a nested XHTML list. Parse is called once per line on the
 * node it returned for the previous line, so that returned node acts as the cursor for where the
 * next entry attaches. An entry's depth is the number of leading empty comma fields in its line.
 * Lines without a leading page number become HTML text on the most recent entry. Page is one-based
 * and becomes a zero-based index into the content file array when rendering.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace PDFDiet.BookMaker
{
    /// <summary>
    /// 目次
    /// </summary>
    public class TOC
    {
        /// <summary>
        /// 順番
        /// </summary>
        public int Index;
        /// <summary>
        /// 連番
        /// </summary>
        public int Serial;
        /// <summary>
        /// ページ数
        /// </summary>
        public int Page;
        /// <summary>
        /// タイトル
        /// </summary>
        public string Title;
        /// <summary>
        /// テキスト
        /// </summary>
        public string Text;
        /// <summary>
        /// 階層
        /// </summary>
        public int Depth;
        /// <summary>
        /// 最大階層数
        /// </summary>
        public int MaxDepth;
        /// <summary>
        /// 親
        /// </summary>
        public TOC Parent;
        /// <summary>
        /// 子
        /// </summary>
        private List<TOC> ChildValue;
        /// <summary>
        /// Created lazily, so reading Child never yields null; assigning null is allowed, and the
        /// next read replaces it with a fresh empty list.
        /// </summary>
        public List<TOC> Child
        {
            get
            {
                if (ChildValue == null)
                    ChildValue = new List<TOC>();
                return ChildValue;
            }
            set
            {
                ChildValue = value;
            }
        }
        /// <summary>
        /// その他の情報
        /// </summary>
        public object Tag;

        /// <summary>
        /// 文字列取得
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Writes one line per node as "Depth,Page,Serial,Title", indented by Depth tabs, then
            // all descendants in order; e.g. a depth-2 entry on page 5 with serial 3 becomes two
            // tabs then "2,5,3,Title".
            var sb = new StringBuilder();

            for (int i = 0; i < Depth; i++)
            {
                sb.Append("\t");
            }
            sb.AppendLine(string.Format("{0},{1},{2},{3}", Depth, Page, Serial, Title));

            foreach (var t in Child)
            {
                sb.Append(t.ToString());
            }

            return sb.ToString();
        }

        /// <summary>
        /// モバイルターゲティング形式ToC(NCXファイル) navPoint取得
        /// </summary>
        /// <returns></returns>
        public string ToNavPoint(string[] contentfiles, string contentFolder)
        {
            var sb = new StringBuilder();
            // Page is one-based and is clamped, so Page 1, Page 0 and negative pages all map to
            // the first content file.
            int pagenum = Page - 1 < 0 ? 0 : Page - 1;

            // Only non-root entries whose page falls inside contentfiles get an opening navPoint;
            // an out-of-range entry is left out, but its children are still visited below.
            if (Parent != null && pagenum < contentfiles.Length)
            {

                // The id is built from the page number, and playOrder turns the zero-based Index
                // into a one-based order.
                sb.AppendLine(string.Format("\t<navPoint id=\"navPoint-{0}\" playOrder=\"{1}\">", Page.ToString(), Index + 1));
                sb.AppendLine("\t\t<navLabel>");
                sb.AppendLine(string.Format("\t\t\t<text>{0}</text>", System.Net.WebUtility.HtmlEncode(Title)));
                sb.AppendLine("\t\t</navLabel>");
                // Only the file name of the content file is kept and combined with contentFolder.
                sb.AppendLine(string.Format("\t\t<content src=\"{0}\"/>", System.IO.Path.Combine(contentFolder, Path.GetFileName(contentfiles[pagenum]))));
            }

            // Children are written before the closing tag, so their navPoints nest inside this
            // one.
            foreach (var t in Child)
            {
                sb.Append(t.ToNavPoint(contentfiles, contentFolder));
            }

            if (Parent == null || pagenum < contentfiles.Length) sb.AppendLine("\t</navPoint>");

            return sb.ToString();
        }

        /// <summary>
        /// EpubのnavFile(XHTMLファイル)取得
        /// </summary>
        /// <param name="contentfiles"></param>
        /// <param name="contentFolder"></param>
        /// <returns></returns>
        public string ToTOCXHTML(string[] contentfiles, string contentFolder)
        {
            var sb = new StringBuilder();
            // Same clamp as in ToNavPoint: Page 0 or less maps to index 0.
            int pagenum = Page - 1 < 0 ? 0 : Page - 1;

            if (Parent != null && pagenum < contentfiles.Length)
            {
                //無理やりだけど、XMLエンコードを使います....
                string title=System.Net.WebUtility.HtmlEncode(this.Title);
                // The "<li/>" is self-closing, so the link follows it rather than sitting inside
                // it; the link text is the encoded title and the page number, e.g. "Intro - 3".
                sb.Append(string.Format("<li/><a href=\"{0}\">{1} - {2}</a>\n", System.IO.Path.Combine(contentFolder, Path.GetFileName(contentfiles[pagenum])), title, this.Page));
                // Parse already stored Text as HTML with <br/> tags, so it is appended without
                // encoding.
                if (this.Text != null && !"".Equals(this.Text))
                {
                    sb.AppendLine(Text);
                }
            }

            // A leaf adds no <ul>, so it contributes only its own link line.
            if (Child.Count > 0)
            {
                sb.Append("<ul>\n");
                foreach (var t in Child)
                {
                    sb.Append(t.ToTOCXHTML(contentfiles, contentFolder));
                }
                sb.Append("</ul>\n");
            }
            return sb.ToString();
        }

        /// <summary>
        /// 1行をパース
        /// </summary>
        /// <param name="line">行</param>
        /// <param name="serial">連番</param>
        /// <param name="refdepth">階層</param>
        /// <returns></returns>
        public TOC Parse(string line, int serial, out int refdepth)
        {
            // refdepth stays -1 for blank and text-only lines, so the caller can tell them apart
            // from entries.
            refdepth = -1;

            //空白なら何もしない
            if ("".Equals(line)) return this;

            //ページ番号を含むか
            var m = pageNumRegex.Match(line);

            //ページ番号がないときは
            //前の項目のテキスト要素扱いにします
            if (!m.Success)
            {
                // Text arriving before any entry under this node is dropped.
                if (Child.Count == 0) return this;
                TOC preEntry=Child[Child.Count - 1];
                // The first text line is prefixed with a break; e.g. "abc" then "def" give
                // "\n<br/>abc<br/>\ndef<br/>\n".
                preEntry.Text = (preEntry.Text == null || "".Equals(preEntry.Text) ? "\n<br/>" : preEntry.Text) + line + "<br/>\n";
                return this;
            }

            m.Result("${page}");
            // The regex accepts only lines that start with digits or commas followed by a comma.
            // Each leading empty field adds one level: ",,12,Scope" splits into "", "", "12",
            // "Scope", giving depth 2, page 12 and title Scope.
            var array = line.Split(',');
            int i = 0;

            //先頭の空文字(タブ扱い)を数えあげます
            for (i = 0; i < array.Length; i++)
            {
                if (!array[i].Equals("")) break;
            }

            TOC toc = new TOC()
            {
                Page = Convert.ToInt32(array[i]),//ページ番号
                Title = array[i + 1],//見出し
                Depth = i,//階層
                Serial = serial//連番
            };

            refdepth = i;

            // If the new entry is exactly one level below this node, it becomes a child here and
            // this node stays the cursor.
            if (i == Depth + 1)
            {
                //下位の階層のとき
                toc.Parent = this;
                this.Child.Add(toc);
                return this;
            }
            else if (i > Depth)
            {
                //2つ以上下位の階層のとき
                TOC t = Child[Child.Count - 1];
                // Two or more levels deeper: the entry goes under this node's last child, which
                // becomes the cursor; the entry keeps Depth i even when that is more than one
                // below its new parent.
                t.Child.Add(toc);
                toc.Parent = t;
                return t;
            }
            else if (i <= Depth)
            {
                //階層を上がるとき
                TOC parent = GetParent(i);
                // Same level or shallower. With the cursor at depth 1 and a new depth-1 line,
                // GetParent(1) passes over the cursor and stops at its depth-0 parent, so the
                // entry becomes the cursor's sibling and that parent becomes the cursor.
                parent.Child.Add(toc);
                toc.Parent = parent;
                return parent;
            }
            return this;
        }

        /// <summary>
        /// 指定した階層の親を取得します
        /// </summary>
        /// <param name="depth"></param>
        /// <returns></returns>
        public TOC GetParent(int depth)
        {
            // Returns this node or the nearest ancestor whose Depth is at most depth - 1. Parent
            // is dereferenced until one is found, so the chain must contain such a node.
            if (this.Depth <= depth - 1)
            {
                return this;
            }
            else
            {
                return Parent.GetParent(depth);
            }
        }

        /// <summary>
        /// ページ番号を含むか
        /// </summary>
        private static Regex pageNumRegex = new Regex(@"^(?<page>(\d|,)+),", RegexOptions.Compiled);

        /// <summary>
        /// 指定したページから目次を取得
        /// 例えば、階層のかぶっている目次はすべて取得します
        /// 完全にはピタッと(ある目次は1ページから40ページで、ある目次は40ページから100ページまで)一致しないと取得できません
        /// </summary>
        /// <param name="pagenumber"></param>
        /// <returns></returns>
        public TOC[] GetTOC(int pagenumber)
        {
            // Page must match exactly. Only descendants are checked, not this node itself, and
            // results come parent-first in depth-first order.
            List<TOC> result = new List<TOC>();

            foreach (var t in Child)
            {
                //同じページなら
                if (t.Page == pagenumber)
                {
                    result.Add(t);
                }

                //子があるか
                if (t.Child != null && t.Child.Count > 0)
                {
                    result.AddRange(t.GetTOC(pagenumber));
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// 子があるかどうか
        /// </summary>
        public bool HasChild
        {
            get 
            {
                return Child != null && Child.Count > 0;
            }
        }

        /// <summary>
        /// 空かどうか
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return Title == null || "".Equals(Title);
            }
        }

        /// <summary>
        /// 目次すべてを取得します
        /// </summary>
        /// <returns></returns>
        public TOC[] AllEntries()
        {
            // Pre-order list of every descendant; this node itself is not included.
            List<TOC> result = new List<TOC>();

            foreach (var t in Child)
            {
                result.Add(t);
                result.AddRange(t.AllEntries());
            }

            return result.ToArray();
        }
    }
}
