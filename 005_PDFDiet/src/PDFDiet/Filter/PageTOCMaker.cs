/*
 * Scores each page of a book for how much it looks like a table of contents. It groups the page's
 * detected rectangles into text lines, decides whether those lines run vertically or horizontally,
 * and measures the gap beside the first line. SetTOC drives the pass, and SplitLines must run
 * before SetTOCPoint on each page because SetTOCPoint reads the Lines and PageLineDirection that
 * SplitLines stores. The per-page gap in PageTOCInfo.LineSpace is then compared across the book to
 * pick out pages with unusually wide gaps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using OpenCvSharp;
namespace PDFDiet.Filter
{
    public class PageTOCMaker
    {

        /// <summary>
        /// Pages whose LineSpace exceeds twice the book average are returned, and the first page is
        /// always excluded. With gaps 2, 2, 2 and 14 the average is 5, so only the page at 14
        /// passes the threshold of 10.
        /// </summary>
        public static List<PageInfo> SetTOC(BookInfo bi)
        {
            for (int i = 0; i < bi.Pages.Count; i++)
            {
                SplitLines(i, bi.Pages[i]);
                SetTOCPoint(i, bi.Pages[i]);
            }

            var lineSpaceAve = bi.Pages.Average(i => i.PageTOCInfo.LineSpace);
            var CVs = bi.Pages.Select(i => Math.Pow(lineSpaceAve - i.PageTOCInfo.LineSpace, 2));

            double variance = CVs.Sum() / bi.Pages.Count;

            var TOCPages = bi.Pages.Where(p => p.PageIndex != 0 && p.PageTOCInfo.LineSpace > lineSpaceAve * 2);

            return TOCPages.ToList();
        }
        /// <summary>
        /// Builds two candidate line sets with FitEllipseCompress: one merged by CompressY, and one
        /// merged by CompressX within the vertical span of the largest child rectangle. It keeps
        /// the set whose shape suits its direction and records the average gap. Any exception is
        /// swallowed, so fields assigned before the failure keep their new values and the rest stay
        /// as they were.
        /// </summary>
        public static void SplitLines(int pageindex, PageInfo pi)
        {
            try
            {
                if (pi.RootRect.Child.Count < 1) { return; }
                if (pi.Rects == null) { return; }
                // The child with the largest area bounds the CompressX pass below.
                var tmprects = pi.RootRect.Child.OrderByDescending(i => i.ActualBounds.Width * i.ActualBounds.Height);
                var tmprect = tmprects == null || tmprects.Count() < 1 ? new RectImage() : tmprects.First();

                RectImage compRectV = new RectImage(){ SourceImageSize = pi.SourceImageSize};
                RectImage compRectH = new RectImage(){ SourceImageSize = pi.SourceImageSize};

                //横方向に詰める
                FitEllipseCompress.CompressY(compRectV, pi.Rects, 5);
                var srcrects = pi.Rects.OrderBy(r => r.X);
                //縦方向に詰める
                FitEllipseCompress.CompressX(compRectH, srcrects.ToArray(), tmprect.ActualBounds.Top, tmprect.ActualBounds.Bottom, 5);

                double ratioH = GetLineRatio(compRectH.Child.ToArray(), false);
                double ratioV = GetLineRatio(compRectV.Child.ToArray(), true);

                // Vertical is chosen when the CompressX lines contain a larger share of tall lines
                // than the CompressY lines do; a tie selects Horizontal.
                pi.PageLineDirection = ratioH > ratioV ? PageLineDirection.Vertical : PageLineDirection.Horizontal;

                pi.Lines = pi.PageLineDirection == PageLineDirection.Vertical ? compRectH.Child.ToArray() : compRectV.Child.ToArray();

                pi.PageTOCInfo.LineSpaceingAve = GetLineSpace(pi.Lines, pi.PageLineDirection);
                pi.PageTOCInfo.LineSpaceingAvePer = pi.PageTOCInfo.LineSpaceingAve / (pi.SourceImageSize.Width / 100);
            }
            catch (Exception)
            { }
        }
        static double GetLineRatio(RectImage[] lines, bool ishorizontal)
        {
            // Returns the share of lines that are taller than wide, or 0 when there are fewer than
            // two lines; with ishorizontal true, a square line also counts. Three lines with two
            // tall ones give about 0.67.
            if (lines.Length < 2) { return 0; }
            var heightlines = ishorizontal
                ? lines.Sum(i => i.widthPer > i.heightPer ? 0 : 1)
                : lines.Sum(i => i.widthPer < i.heightPer ? 1 : 0);

            var ratio = (double)heightlines / lines.Length;
            return ratio;
        }
        /// <summary>
        /// Population variance (dividing by n) of widthPer or heightPer; LINQ Average throws on an
        /// empty array.
        /// </summary>
        static double GetLineWidthVariance(RectImage[] lines, bool isWidth)
        {
            var ave = lines.Average(i => isWidth ? i.widthPer : i.heightPer);
            var sumOfSquares = lines.Sum(i => Math.Pow((isWidth ? i.widthPer : i.heightPer) - ave, 2));
            var variance = sumOfSquares / lines.Length;
            return variance;
        }
        /// <summary>
        /// Computes exactly the same value as GetLineWidthVariance.
        /// </summary>
        static double GetLineSpaceVariance(RectImage[] lines, bool isWidth)
        {
            var ave = lines.Average(i => isWidth ? i.widthPer : i.heightPer);
            var sumOfSquares = lines.Sum(i => Math.Pow((isWidth ? i.widthPer : i.heightPer) - ave, 2));
            var variance = sumOfSquares / lines.Length;
            return variance;
        }
        /// <summary>
        /// Averages the gaps between consecutive lines in array order, taking each leading edge
        /// minus the previous trailing edge, so overlapping lines add negative gaps. Lines spanning
        /// Y 0 to 10, 14 to 24 and 30 to 40 give gaps 4 and 6, averaging 5. Fewer than two lines
        /// give 0 because the divisor is at least 1.
        /// </summary>
        static double GetLineSpace(RectImage[] lines, PageLineDirection direction)
        {
            double size = 0;
            RectImage lastRect = null;
            foreach (var rect in lines)
            {
                if (lastRect == null) { lastRect = rect; }
                else
                {
                    if (direction == PageLineDirection.Vertical) { size += rect.ActualBounds.X - lastRect.ActualBounds.Right; }
                    else if (direction == PageLineDirection.Horizontal) { size += rect.ActualBounds.Y - lastRect.ActualBounds.Bottom; }
                    lastRect = rect;
                }
            }
            size /= Math.Max(lines.Length - 1, 1);
            return size;
        }
        /// <summary>
        /// For vertical pages, walks from the last line backward, stops once the line held in last
        /// sits left of 70 percent, and records the TOC bounds at the first neighbour gap of 5
        /// percent or more. For horizontal pages, walks forward from the top and stops past 30
        /// percent down or at a gap above 5. LineSpace receives the gap of the last pair compared,
        /// whether or not it passed, and 0 when no pair was compared.
        /// </summary>
        public static void SetTOCPoint(int pageindex, PageInfo pi)
        {
            RectImage first = null;
            RectImage last = null;
            double dx = 0;
            double points = 0;
            if (pi.PageLineDirection == PageLineDirection.Vertical)
            {
                var reslines = pi.Lines.Reverse();
                foreach (var l in reslines)
                {
                    if (last == null) { first = l; last = l; }
                    else
                    {
                        if (last.xPer < 70) { break; }
                        points = GetPointV(last, l);
                        dx = Math.Abs(last.xPer - l.rPer);
                        if (dx >= 5)
                        {
                            pi.PageTOCInfo.Start = first.rPer;
                            pi.PageTOCInfo.End = l.rPer;
                            pi.PageTOCInfo.Size = pi.PageTOCInfo.Start - pi.PageTOCInfo.End;
                            pi.PageTOCInfo.X = last.xPer;
                            pi.PageTOCInfo.Y = last.yPer;
                            break;
                        }
                        last = l;
                    }
                }
            }
            else if (pi.PageLineDirection == PageLineDirection.Horizontal)
            {
                foreach (var l in pi.Lines)
                {
                    if (last == null) { last = l; }
                    else
                    {
                        if (last.yPer > 30) { break; }
                        points = GetPointH(last, l);
                        dx = Math.Abs(last.bPer - l.yPer);
                        if (dx > 5)
                        { break; }
                        last = l;
                    }
                }
            }
            pi.PageTOCInfo.TOCPoints = points;
            pi.PageTOCInfo.LineSpace = dx;
        }

        /// <summary>
        /// Adds 0.25 for each of four tests, so the score runs from 0 to 1. With a.xPer 80, b.rPer
        /// 70, a.widthPer 5 and b.widthPer 3, all four tests pass and the score is 1.0.
        /// </summary>
        static double GetPointV(RectImage a, RectImage b)
        {
            double points = 0;
            //いちばん右からの座標
            points += a.xPer > b.rPer ? 0.25 : 0;
            //いちばん右から少し右に離れている
            points += Math.Abs(a.xPer - b.rPer) > a.widthPer * 1.5 ? 0.25 : 0;
            //右寄せしているのでピクセル数が少なくなる
            points += a.widthPer > b.widthPer * 1.2 ? 0.25 : 0;
            //ページの４分の３以内に含まれている
            points += a.xPer >= 75 ? 0.25 : 0;
            return points;
        }
        /// <summary>
        /// Uses the same four-step scoring along the vertical axis, with bottoms, tops, heights and
        /// the top quarter of the page.
        /// </summary>
        static double GetPointH(RectImage a, RectImage b)
        {
            double points = 0;
            //いちばん下からの座標
            points += a.bPer < b.yPer ? 0.25 : 0;
            //いちばん下から少し下に離れている
            points += Math.Abs(a.bPer - b.yPer) > a.heightPer * 1.5 ? 0.25 : 0;
            //右寄せしているのでピクセル数が少なくなる
            points += a.heightPer > b.heightPer * 1.2 ? 0.25 : 0;
            //ページの４分の３以内に含まれている
            points += a.yPer < 25 ? 0.25 : 0;
            return points;
        }
        /// <summary>
        /// Scores only the last two lines of a vertical page or the first two of a horizontal one,
        /// and missing lines become empty RectImage objects. TOCPoints is written last, so any
        /// exception leaves it unchanged.
        /// </summary>
        public static void SetTOCPage2(int pageindex, PageInfo pi)
        {

            try
            {
                RectImage a = new RectImage(), b = new RectImage();
                double points = 0;
                if (pi.PageLineDirection == PageLineDirection.Vertical)
                {
                    a = pi.Lines == null || pi.Lines.Length < 1 ? new RectImage() : pi.Lines.Last();
                    b = pi.Lines == null || pi.Lines.Length < 2 ? new RectImage() : pi.Lines[pi.Lines.Length - 2];

                    //いちばん右からの座標
                    points += a.xPer > b.rPer ? 0.25 : 0;
                    //いちばん右から少し右に離れている
                    points += Math.Abs(a.xPer - b.rPer) > a.widthPer * 1.5 ? 0.25 : 0;
                    //右寄せしているのでピクセル数が少なくなる
                    points += a.widthPer > b.widthPer * 1.2 ? 0.25 : 0;
                    //ページの４分の３以内に含まれている
                    points += a.xPer > 75 ? 0.25 : 0;
                    pi.PageTOCInfo.LineSpace = Math.Abs(a.xPer - b.rPer);
                }
                else if (pi.PageLineDirection == PageLineDirection.Horizontal)
                {
                    a = pi.Lines == null || pi.Lines.Length < 1 ? new RectImage() : pi.Lines.First();
                    b = pi.Lines == null || pi.Lines.Length < 2 ? new RectImage() : pi.Lines[1];

                    //いちばん下からの座標
                    points += a.bPer < b.yPer ? 0.25 : 0;
                    //いちばん下から少し下に離れている
                    points += Math.Abs(a.bPer - b.yPer) > a.heightPer * 1.5 ? 0.25 : 0;
                    //右寄せしているのでピクセル数が少なくなる
                    points += a.heightPer > b.heightPer * 1.2 ? 0.25 : 0;
                    //ページの４分の３以内に含まれている
                    points += a.yPer < 25 ? 0.25 : 0;
                    pi.PageTOCInfo.LineSpace = Math.Abs(a.bPer - b.yPer);
                }

                pi.PageTOCInfo.TOCPoints = points;
            }
            catch (Exception)
            { }
        }
    }
}
