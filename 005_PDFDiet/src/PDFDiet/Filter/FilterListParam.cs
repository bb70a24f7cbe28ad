namespace PDFDiet.Filter
{
    using System;

    /// <summary>
    /// フィルタリストのパラメータクラス
    /// </summary>
    public class FilterListParam : IFilterParam, ICloneable
    {
        /// <summary>
        /// フィルタリストのパラメータクラスの新しいインスタンスを初期化する。
        /// </summary>
        public FilterListParam()
        {
            this.Enable = true;
        }
        
        /// <summary>
        /// 有効性
        /// </summary>
        public bool Enable 
        { 
            get; 
            set; 
        }

        /// <summary>
        /// Clone生成
        /// </summary>
        /// <returns>object型</returns>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
