/*
 * Normalises page content rectangles across a book. Pages whose detected content is tiny are
 * widened to the whole page, and pages whose Area falls outside 90% to 110% of the mean
 * RootRect.Bounds area are merged with an averaged rectangle.
 */
namespace PDFDiet.Filter
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;

    /// <summary>
    /// 全丁合わせ
    /// </summary>
    public class PageRectAverage
    {
        /// <summary>
        /// 30％未満の領域幅を調整する
        /// </summary>
        /// <param name="chainparam">チェーンパラメータ</param>
        public static void AreaCorrection(FilterChainParam chainparam)
        {
            // 30％未満の領域はページ全体に広げる
            foreach (PageInfo pInfo in chainparam.BookInfo.Pages)
            {
                // The ratio compares the page's Area with the full source image. For example, a
                // 1000x1500 source (1,500,000 px) with an Area of 400,000 gives 0.267, which is
                // below 0.30, so the page bounds become the whole image.
                int areaValue = pInfo.SourceImageSize.Height * pInfo.SourceImageSize.Width;
                float ratio = pInfo.Area / (float)areaValue;
                if (ratio < 0.30f)
                {
                    // 全体に広げる
                    pInfo.RootRect.Bounds = new Rectangle(
                        new Point(0, 0),
                        pInfo.SourceImageSize);
                }
            }              
        }

        /// <summary>
        /// 再圧縮対象切出し
        /// </summary>
        /// <param name="chainparam">チェーンパラメータ</param>
        public static void SetRecompress(FilterChainParam chainparam)
        {
            // 平均領域での切出し
            var ret = GetExceptPages(chainparam);
            // Both helpers use Enumerable.Average, which throws InvalidOperationException when the
            // book has no pages.
            var calcrect = GetAverageRectangle(chainparam);

            for (int idx = 0; idx < chainparam.BookInfo.Pages.Count; idx++)
            {
                PageInfo pInfo = chainparam.BookInfo.Pages[idx];
                // IsValidPage is true when the page's Area lies inside the band; only pages
                // outside the band are adjusted.
                pInfo.IsValidPage = ret[idx];
                if (!pInfo.IsValidPage)
                {
                    Rectangle rect = pInfo.RootRect.Bounds;
                    // Union only grows the rectangle: bounds of (10,10,100,100) with an average of
                    // (20,5,100,120) become (10,5,110,120). If no page was in the band, the
                    // average is an empty rectangle at the origin, so the union stretches to
                    // (0,0).
                    Rectangle comprect = Rectangle.Union(rect, calcrect);

                    pInfo.RootRect.Bounds = comprect;
                }
            }
        }

        /// <summary>
        /// 各ページが平均面積に合致するかの判定取得
        /// </summary>
        /// <param name="chainparam">チェーンパラメータ</param>
        /// <returns>ページごとの平均面積合致フラグ</returns>
        public static List<bool> GetExceptPages(FilterChainParam chainparam)
        {
            // ページ全体の面積取得.
            var pageareas = chainparam.BookInfo.Pages.Select<PageInfo, int>(p => 
                    p.RootRect.Bounds.Width * p.RootRect.Bounds.Height);

            // 平均サイズを算出する.
            var areaave = pageareas.Average();

            // 各ページが平均面積に合致するかをリストする.
            var ret = from p in chainparam.BookInfo.Pages
                      select (areaave * .90 < p.Area && areaave * 1.10 > p.Area);

            // For example, bounds areas of 100, 100 and 130 give an average of 110 and an open
            // band of 99 to 121, so an Area of 100 yields true and an Area of 130 yields false.
            // The limits are strict, so exactly 99 or 121 also yields false.
            return ret.ToList<bool>();
        }
        
        /// <summary>
        /// ページの平均領域取得
        /// </summary>
        /// <param name="chainparam">チェーンパラメータ</param>
        /// <returns>ページの平均領域</returns>
        public static Rectangle GetAverageRectangle(FilterChainParam chainparam)
        {
            // ページ全体の面積取得.
            var pageareas = chainparam.BookInfo.Pages.Select<PageInfo, int>(p =>
                    p.RootRect.Bounds.Width * p.RootRect.Bounds.Height);

            // 平均サイズを算出する.
            var areaave = pageareas.Average();

            // 平均面積に合致したページのみ抽出する。
            var pages = chainparam.BookInfo.Pages.
                Where(p => (areaave * .90 < p.Area && areaave * 1.10 > p.Area));

            // With no page in the band, Average would throw on the empty sequence, so an empty
            // Rectangle is returned instead.
            if (pages != null && pages.Count() > 0)
            {
                // ページの平均領域を求める
                var posxs = pages.Select<PageInfo, int>(p => p.RootRect.Bounds.X);
                var avex = posxs.Average();
                var posys = pages.Select<PageInfo, int>(p => p.RootRect.Bounds.Y); 
                var avey = posys.Average();
                var widths = pages.Select<PageInfo, int>(p => p.RootRect.Bounds.Width);
                var avewidth = widths.Average();
                var heights = pages.Select<PageInfo, int>(p => p.RootRect.Bounds.Height);
                var aveheight = heights.Average();

                // X, Y, width and height are averaged separately and truncated toward zero by the
                // int cast; for example, widths of 101 and 102 average 101.5 and become 101.
                return new Rectangle((int)avex, (int)avey, (int)avewidth, (int)aveheight);
            }

            return new Rectangle();
        }    

    }
}
