/*
 * Holds the page records of imported images and can reorder them by page index.
 */
using PDFDiet.Filter;
using System;
using System.Collections.Generic;

namespace PDFDiet
{
    /// <summary>
    /// 取り込み画像のページ情報
    /// </summary>
    public class BookInfo
    {
        /// <summary>
        /// ページのインデックス順に並べ直し
        /// </summary>
        public void SortByPageIndex()
        {
            // The comparer puts a non-null page before a null one, so null entries end up at the
            // end of the list.
            Pages.Sort((a, b) => a != null ? b != null ? a.PageIndex.CompareTo(b.PageIndex) : -1 : 1);
        }

        /// <summary>
        /// 各ページ情報
        /// </summary>
        public List<PageInfo> Pages = new List<PageInfo>();
    }
}
