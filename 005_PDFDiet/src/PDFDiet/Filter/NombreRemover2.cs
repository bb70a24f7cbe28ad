/*
 * Finds margin blocks that repeat at nearly the same place on successive pages of the same parity,
 * treats them as page numbers, and returns one page per detected run. SetIsNombre splits the pages
 * by parity, and for each parity and each edge (top or bottom) GetList collects matching pages,
 * using PerStruct snapshots and Compare. If enough pages match an edge, it flags those blocks as
 * nombre and excluded from output, then widens every page's RootRect. GetGroup then splits the
 * matched lists into runs, and the set with the most runs is used to mark and return pages. All
 * results are written straight onto the shared PageInfo objects, so the calls must run in this
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PDFDiet.Filter
{
    public class NombreRemover2
    {

        /// <summary>
        /// 最终处理页码的代码，返回为页码列表
        /// </summary>
        /// <param name="book"></param>
        /// <param name="iscompressx"></param>
        /// <param name="offset"></param>
        /// <param name="removeThreshold"></param>
        /// <returns></returns>
        public static List<PageInfo> SetIsNombre(BookInfo book, bool iscompressx, int offset, double removeThreshold)
        {
            //1、分离奇数和偶数
            IEnumerable<PageInfo> oddIEnum = from p in book.Pages
                                             where (p.PageIndex + 1) % 2 != 0
                                             select p;
            // PageIndex is zero-based, so this list holds indexes 0, 2, 4… (1-based odd pages) and
            // the next holds 1, 3, 5…; GetList only ever compares a page with earlier pages of its
            // own parity.
            List<PageInfo> oddPageInfoList = oddIEnum.ToList();

            IEnumerable<PageInfo> eveIEnum = from p in book.Pages
                                             where (p.PageIndex + 1) % 2 == 0
                                             select p;
            List<PageInfo> evePageInfoList = eveIEnum.ToList();


            //2、筛选，只找一组，筛选跟每组的关联信息相关
            List<PageInfo> oddTopPageInfoList = new List<PageInfo>();
            List<PageInfo> oddBottomPageInfoList = new List<PageInfo>();
            List<PageInfo> eveTopPageInfoList = new List<PageInfo>();
            List<PageInfo> eveBottomPageInfoList = new List<PageInfo>();
            // Each out call builds a fresh list, replacing the one created above; all four calls
            // only read the source lists and are independent.
            GetList(oddPageInfoList, out oddTopPageInfoList, true, offset);
            GetList(evePageInfoList, out eveTopPageInfoList, true, offset);
            GetList(oddPageInfoList, out oddBottomPageInfoList, false, offset);
            GetList(evePageInfoList, out eveBottomPageInfoList, false, offset);
            // The odd and even lists never share a page index, so the union merges them, and the
            // ordering restores book order for the flagging loops.
            IOrderedEnumerable<PageInfo> topNumberIEnum = (oddTopPageInfoList.Union<PageInfo>(eveTopPageInfoList)).OrderBy(s => s.PageIndex);
            IOrderedEnumerable<PageInfo> bottomNumberIEnum = oddBottomPageInfoList.Union<PageInfo>(eveBottomPageInfoList).OrderBy(s => s.PageIndex);



            //3、判断是否有页码
            bool hasTopNumber = (book.Pages.Count / 2 * removeThreshold) < topNumberIEnum.Count<PageInfo>();
            // Pages.Count / 2 is integer division done before the multiply: with 101 pages and
            // removeThreshold 0.5 the bar is 50 * 0.5 = 25, so at least 26 matched pages are
            // needed for an edge to count as numbered.
            bool hasBottomNumber = (book.Pages.Count / 2 * removeThreshold) < bottomNumberIEnum.Count<PageInfo>();


            // Matched blocks are flagged and kept out of output, and their width is recorded on
            // the page's TOC info.
            if (hasTopNumber)
            {
                foreach (PageInfo p in topNumberIEnum)
                {
                    //设置超出范围边界问题
                    p.TopRect.IsNombre = true;
                    p.TopRect.IsNotOutput = true;
                    p.PageTOCInfo.TopNombreWidth = p.TopRect.widthPer;
                }
            }

            if (hasBottomNumber)
            {
                foreach (PageInfo p in bottomNumberIEnum)
                {
                    p.BottomRect.IsNombre = true;
                    p.BottomRect.IsNotOutput = true;
                    p.PageTOCInfo.BottomNombreWidth = p.BottomRect.widthPer;
                }
            }

            //扩充内容块的范围
            foreach (PageInfo p in book.Pages)
            {
                // Runs on every page, and only after both edges have been flagged.
                p.RootRect.UpdateBounds(iscompressx);
            }

            ///按照数量去重复多少，并且要相邻多个累计
            List<List<PageInfo>>[] lists = new List<List<PageInfo>>[] {
            hasTopNumber?GetGroup(oddTopPageInfoList,true):new List<List<PageInfo>>(),
            hasTopNumber?GetGroup(eveTopPageInfoList,true):new List<List<PageInfo>>(),
            hasBottomNumber?GetGroup(oddBottomPageInfoList,false):new List<List<PageInfo>>(),
            hasBottomNumber?GetGroup(eveBottomPageInfoList,false):new List<List<PageInfo>>() ,
            };

            // Sets with no runs are dropped, and the one with the most runs wins;
            // OrderByDescending is stable, so ties go to the earliest array slot (odd top, even
            // top, odd bottom, even bottom).
            IOrderedEnumerable<List<List<PageInfo>>> mlistO = from ti in lists
                                                               where ti.Count > 0
                                                               orderby ti.Count descending
                                                               select ti;

            List<List<PageInfo>> mlist = mlistO.FirstOrDefault();

            // mlist is null only when every candidate set is empty, for example when neither edge
            // passed the threshold; the caller then gets an empty list.
            List<PageInfo> rlist = new List<PageInfo>();
            //判断不需要执行脚本
            if (mlist == null)
                return rlist;

            // The first page of each run is marked as a point where the number sequence changes.
            foreach (List<PageInfo> ti in mlist)
            {
                if (ti != null && ti.Count >= 1)
                    ti[0].PageTOCInfo.IsNombreChange = true;
            }

            //将章节第1页返回。
            IEnumerable<PageInfo> IEner = from p in book.Pages
                                          where p.TopRect.IsNotOutput == false && p.IsBlankPage == false && p.IsValidPage == false
                                          select p;

            // IEner is a lazy query, re-run for each run, over pages whose top block is still
            // output, that are not blank and have IsValidPage false. For a run starting at index
            // 10, it takes the first such page among indexes 8, 9 and 10 in book order, or falls
            // back to page 10 itself.
            foreach (List<PageInfo> ti in mlist)
            {
                PageInfo max = ti.FirstOrDefault();
                if (max != null)
                {
                    IEnumerable<PageInfo> innerIEnum = from pi in IEner
                                                       where max.PageIndex == pi.PageIndex || max.PageIndex - 1 == pi.PageIndex || max.PageIndex - 2 == pi.PageIndex
                                                       select pi; //会导致边上的内容页1页无法处理的问题

                    if (innerIEnum != null && innerIEnum.Count<PageInfo>() > 0)//保证都有内容页，
                    {
                        rlist.Add(innerIEnum.First<PageInfo>());
                    }
                    else
                    {
                        rlist.Add(max);
                    }
                }
            }

            return rlist;
        }

        /// <summary>
        /// 获取分组信息，将偏移量很大的分开
        /// </summary>
        /// <param name="srclist"></param>
        /// <param name="isTop"></param>
        /// <returns></returns>
        private static List<List<PageInfo>> GetGroup(List<PageInfo> srclist, bool isTop)
        {
            // An empty or null input gives no runs; a single page gives one empty run, because the
            // loop below never runs.
            if (srclist == null || srclist.Count == 0)
                return new List<List<PageInfo>>();
            List<List<PageInfo>> rlist = new List<List<PageInfo>>();
            List<PageInfo> olist = new List<PageInfo>();
            // Walks adjacent pairs. A pair stays in the run when the indexes differ by less than 3
            // (same-parity neighbours differ by 2) and the block widths differ by less than 2.
            // Only the earlier page of each pair is added, and a run is closed, with its last
            // page, at the first pair that fails.
            for (int i = 1; i < srclist.Count; i++)
            {
                PageInfo prior = srclist[i - 1];
                PageInfo next = srclist[i];
                bool sameSeq = Math.Abs(prior.PageIndex - next.PageIndex) < 3;
                if (!sameSeq)
                {
                    if (olist.Count != 0)
                    {
                        olist.Add(prior);
                        rlist.Add(olist);
                        olist = new List<PageInfo>();
                    }
                    continue;
                }
                if (isTop && Math.Abs(prior.TopRect.widthPer - next.TopRect.widthPer) < 2)
                {
                    olist.Add(srclist[i - 1]);
                    continue;
                }

                if (isTop == false && Math.Abs(prior.BottomRect.widthPer - next.BottomRect.widthPer) < 2)
                {
                    olist.Add(srclist[i - 1]);
                    continue;
                }

                if (olist.Count != 0)
                {
                    olist.Add(prior);
                    rlist.Add(olist);
                    olist = new List<PageInfo>();
                }

            }

            // Worked example: indexes 0, 2, 4, 8 with equal widths give [0, 2, 4] closed at the
            // 4→8 gap, then the empty open run; the open run is never already in rlist, so it is
            // appended here even when empty.
            if (!rlist.Contains(olist))
                rlist.Add(olist);
            return rlist;
        }

        /// <summary>
        /// 匹配所有边上信息
        /// </summary>
        /// <param name="srclist"></param>
        /// <param name="dstlist"></param>
        /// <param name="istop"></param>
        /// <param name="offset"></param>
        private static void GetList(List<PageInfo> srclist, out List<PageInfo> dstlist, bool istop, int offset)
        {
            // lastPerStruct is the reference the current page is compared against; alreadyAdd
            // records whether the page that started the current match has been inserted.
            PerStruct lastPerStruct = null;
            bool alreadyAdd = false;
            dstlist = new List<PageInfo>();
            for (int i = 0; i < srclist.Count; i++)
            {
                PerStruct ps = PerStruct.GetInstance(srclist[i], istop);
                RectImage image = istop ? srclist[i].TopRect : srclist[i].BottomRect;

                // Blank pages are never collected, but they still become the new reference.
                if (srclist[i].IsBlankPage)
                {
                    lastPerStruct = ps;
                    continue;
                }

                //跳过顶或者页脚部分内容过大者，如下面代码
                if ((istop == true && image.yPer > 15)
                    || (istop == false && image.yPer < 85)
                    || image.heightPer > 20)
                {
                    // Blocks outside the edge band (a top block with yPer over 15, a bottom block
                    // with yPer under 85) or taller than 20 are skipped and replace the reference.
                    lastPerStruct = ps;
                    continue;
                }


                // The first usable page only seeds the reference and is not added yet.
                if (lastPerStruct == null)
                {
                    lastPerStruct = ps;
                    continue;
                }

                //比较
                if (Compare(lastPerStruct, ps, offset))
                {
                    // On a match the reference becomes the running average of itself and the page.
                    // The first match of a run also inserts srclist[i - 1] just before the current
                    // page: for pages 4 and 6 matching, the list becomes [4, 6].
                    dstlist.Add(srclist[i]);
                    lastPerStruct.Update(ps);
                    if (alreadyAdd == false)
                    {
                        dstlist.Insert(dstlist.Count - 1, srclist[i - 1]);
                        alreadyAdd = true;
                    }
                    continue;
                }
                else
                {
                    //当不符合条件时重新赋值
                    lastPerStruct = ps;
                    // A failed comparison starts a new reference at this page, so the next match
                    // inserts this page too.
                    alreadyAdd = false;
                    continue;
                }
            }
        }

        /// <summary>
        /// Snapshot of the six position and size measures of one page's top or bottom block, used
        /// as the comparison reference in GetList.
        /// </summary>
        private class PerStruct
        {
            public double xper;
            public double rper;
            public double yper;
            public double bper;
            public double wper;
            public double hper;


            /// <summary>
            /// Halves the distance to b on every field, so recent pages weigh most: x = 10 then 12
            /// gives 11, then 14 gives 12.5.
            /// </summary>
            public void Update(PerStruct b)
            {
                xper = (xper + b.xper) / 2;
                rper = (rper + b.rper) / 2;
                yper = (yper + b.yper) / 2;
                bper = (bper + b.bper) / 2;
                wper = (wper + b.wper) / 2;
                hper = (hper + b.hper) / 2;
            }

            public override string ToString()
            {
                string info = String.Format("{0},{1},{2},{3},{4},{5}", xper, rper, yper, bper, wper, hper);
                return info;
            }

            public static PerStruct GetInstance(PageInfo i, bool istop)
            {
                PerStruct ps;
                if (istop)
                {
                    ps = new PerStruct()
                    {
                        xper = i.TopRect.xPer,
                        rper = i.TopRect.rPer,
                        yper = i.TopRect.yPer,
                        bper = i.TopRect.bPer,
                        wper = i.TopRect.widthPer,
                        hper = i.TopRect.heightPer,
                    };
                }
                else
                {
                    ps = new PerStruct()
                    {
                        xper = i.BottomRect.xPer,
                        rper = i.BottomRect.rPer,
                        yper = i.BottomRect.yPer,
                        bper = i.BottomRect.bPer,
                        wper = i.BottomRect.widthPer,
                        hper = i.BottomRect.heightPer,
                    };
                }
                return ps;
            }
        }

        /// <summary>
        /// Matches only when all six measures differ by strictly less than offset; an offset of 0
        /// or below never matches.
        /// </summary>
        private static bool Compare(PerStruct a, PerStruct b, int offset)
        {
            if (Math.Abs(a.xper - b.xper) < offset &&
                Math.Abs(a.rper - b.rper) < offset &&
                Math.Abs(a.yper - b.yper) < offset &&
                Math.Abs(a.bper - b.bper) < offset &&
                Math.Abs(a.wper - b.wper) < offset &&
                Math.Abs(a.hper - b.hper) < offset)
            {
                return true;
            }
            return false;
        }

    }
}
