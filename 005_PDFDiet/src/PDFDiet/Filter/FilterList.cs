/*
 * Composite filter that runs a list of child filters one after another over the same list of
 * FilterParam entries and times the whole pass. Cloning and resetting are passed on to every
 * child.
 */
namespace PDFDiet.Filter
{
    using System.Collections.Generic;
    using System.Diagnostics;

    /// <summary>
    /// フィルタリストのフィルタクラス
    /// </summary>
    public class FilterList : BitmapFilterBase
    {
        /// <summary>
        /// フィルタリストのフィルタクラスの新しいインスタンスを初期化する。 
        /// </summary>
        public FilterList()
        {
            // Starts enabled, because FilterListParam sets Enable to true, and with an empty list,
            // so a fresh FilterList leaves images unchanged.
            this.Param = new FilterListParam();
            this.Filters = new List<IBitmapFilter>();
        }
        
        /// <summary>
        /// フィルタリスト
        /// </summary>
        public List<IBitmapFilter> Filters;

        /// <summary>
        /// 名前
        /// </summary>
        public override string Name
        {
            get
            {
                return "FilterList";
            }
        }

        /// <summary>
        /// Clone生成
        /// </summary>
        /// <returns>object型</returns>
        public override object Clone()
        {
            var result = new FilterList();
            // The parameter object is copied, and each child is cloned through its own Clone, so
            // the new list does not share child filter objects with this one.
            result.Param = (FilterListParam)this.Param.Clone();
            result.Verbose = this.Verbose;
            for (int idx = 0; idx < this.Filters.Count; idx++)
            {
                result.Filters.Add((IBitmapFilter)this.Filters[idx].Clone());
            }

            return result;
        }

        /// <summary>
        /// ビットマップ取得
        /// </summary>
        /// <param name="srcImages">送られてきたビットマップ</param>
        public override void GetImage(List<FilterParam> srcImages)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            foreach (IBitmapFilter filter in this.Filters)
            {
                // A disabled child is skipped entirely; the list's own Param.Enable is not
                // consulted in this loop.
                if (filter.Param.Enable)
                {
                    filter.GetImage(srcImages);
                }
            }

            sw.Stop();
            // Elapsed is the wall-clock milliseconds for all enabled children together.
            this.Elapsed = sw.ElapsedMilliseconds;
        }

        /// <summary>
        /// フィルタリストリセット
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            foreach (var filter in this.Filters)
            {
                filter.Reset();
            }
        }
    }
}
